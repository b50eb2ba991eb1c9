/*
 * Tests of the Loto form of the model builder. A new model is filled in field by field and checked
 * for its preset-list revision, its bank count and CanSave. A stored model is written with a bank
 * and a slot, plus a numbered PAM revision folder and a splash file. It is then edited from the
 * list, and the test checks that these are loaded into the form.
 */
using System.IO;
using System.Linq;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    // Slots are added through a file dialog and the save sits behind a WPF message box; a stored model brings its slots along.
    public class LotoModelTests
    {
        [Fact]
        public void ANewLotoModelCountsItsPresetListRevisionAndWantsASlotBeforeItCanBeSaved()
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.List.NewModel();
                builder.NewModel.SelectedDspType = DspType.LOTO;
                var form = (NewLotoModelViewModel)builder.NewModel.NewSpecificModel;

                form.ProductName = "Loto One";
                form.SelectedSerie = "Portable";
                form.Description = "Powered speaker";
                form.LotoBasedModel = "LOTO";
                form.ConfigurationUniqueId = "CFG1";
                form.ModelImageFilePath = ModelBuilderSupport.Picture(Path.Combine(builder.Folder, "front.png"), 200, 200);
                // One call leaves the preset-list revision at 1.
                form.IncrementRevision();

                Assert.Equal(1u, form.CurrentPresetListRevision);
                // A new form comes with six Loto banks already in place.
                Assert.Equal(6, form.LotoSettings.LotoBanks.Count);
                // Every field is filled, yet CanSave stays false because no slot has been added.
                Assert.False(builder.NewModel.CanSave);
            }
        }

        [Fact]
        public void EditingALotoModelFromTheListLoadsItsSlotsAndSplashFromCopies()
        {
            using (var builder = new ModelBuilderSupport())
            {
                // The stored model has ASPKLibraryRevision 2 and one enabled bank holding a slot
                // named Voice.
                var stored = new LotoModelData { ConfigurationUniqueId = "CFG1", ASPKLibraryRevision = 2, FirmwareDisplaySplashScreen = "boot" };
                stored.LotoBanks.Add(new LotoBank { IsEnabled = true });
                stored.LotoBanks[0].LotoSlots.Add(new LotoSlotBase { FileName = "Voice" });
                builder.Store(stored, DspType.LOTO, "Loto One");
                // The PAM folder gets a subfolder named after the revision, 2, holding Voice.fw.
                string revision = Directory.CreateDirectory(Path.Combine(SettingsManager.Istance.GetPamPath(false, stored.UniqueId, DspType.LOTO), "2")).FullName;
                File.WriteAllText(Path.Combine(revision, "Voice.fw"), "aspk");
                File.WriteAllText(Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(stored.UniqueId, DspType.LOTO), "boot.ppm"), "P6");
                // RefreshButton rereads the stored models, so the list shows the one written
                // above.
                builder.List.RefreshButton();

                builder.List.SelectedModel = builder.List.Models.Single();
                builder.List.Edit();

                var form = Assert.IsType<NewLotoModelViewModel>(builder.NewModel.NewSpecificModel);
                Assert.True(form.Editing);
                Assert.Equal("Voice", form.LotoSettings.LotoBanks[0].LotoSlots.Single().FileName);
                // The form takes its preset-list revision, 2, from the stored ASPKLibraryRevision.
                Assert.Equal(2u, form.CurrentPresetListRevision);
                Assert.True(File.Exists(form.FirmwareDisplaySplashScreenPath));
                // The splash path lies outside the test's settings folder, so the form works on a
                // copy of the stored splash.
                Assert.False(form.FirmwareDisplaySplashScreenPath.StartsWith(builder.Folder));
                Assert.True(builder.NewModel.CanSave);
            }
        }
    }
}
