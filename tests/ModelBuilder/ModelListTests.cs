/*
 * Tests of the model builder's list pane. They cover listing stored models and speaker presets,
 * opening the new model pane and choosing each form, deleting with or without resources, exporting
 * a model to a zip and publishing speaker presets. Each test takes a fresh ModelBuilderSupport,
 * stores what it needs through Store or by writing files, and calls RefreshButton before reading
 * the lists.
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
    public class ModelListTests
    {
        [Fact]
        public void TheHomePaneListsTheCustomModelsByNameAndTheSpeakerLibrary()
        {
            using (var builder = new ModelBuilderSupport())
            {
                // Zeta is stored before Alpha, yet the list orders the models by name.
                builder.Store(new TTMModelData(), DspType.TTM, "Zeta");
                builder.Store(new MezzoModelData(), DspType.Mezzo, "Alpha");
                // An .spk2 file in the custom speaker library is listed as a speaker preset, with
                // its file name without extension as its model.
                File.WriteAllText(Path.Combine(SettingsManager.Istance.CustomSpeakerLibraryPath, "Cabinet.spk2"), "preset");

                builder.List.RefreshButton();

                Assert.Same(builder.List, builder.Root.ActiveItem);
                Assert.Equal(new[] { "Alpha", "Zeta" }, builder.List.Models.Select(m => m.Name));
                Assert.Equal("Cabinet", builder.List.SpeakerPresets.Single().Model);
            }
        }

        [Fact]
        public void NewModelOpensTheNewModelPaneOfferingTheDspTypesOfItsForms()
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.List.NewModel();

                Assert.Same(builder.NewModel, builder.Root.ActiveItem);
                // The pane offers these types in this order, joined here into one string to
                // compare.
                Assert.Equal("LOTO TTM Mezzo FLEXA Armonia ArmoniaC ArmoniaPlus ArmoniaBridge Network8 Network12 DspModule", string.Join(" ", builder.NewModel.DspTypes));
            }
        }

        [Theory]
        [InlineData(DspType.LOTO, typeof(NewLotoModelViewModel))]
        [InlineData(DspType.TTM, typeof(NewTTMModelViewModel))]
        [InlineData(DspType.Mezzo, typeof(NewMezzoModelViewModel))]
        public void ChoosingADspTypeShowsItsFormActiveAndEmpty(DspType type, System.Type form)
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.List.NewModel();
                builder.NewModel.SelectedDspType = type;

                Assert.IsType(form, builder.NewModel.NewSpecificModel);
                Assert.True(builder.NewModel.NewSpecificModel.IsActive);
                Assert.Equal(type, builder.NewModel.NewSpecificModel.SelectedDspType);
                Assert.True(builder.NewModel.NewSpecificModel.ProductNameEnabled);
                Assert.False(builder.NewModel.CanSave);
            }
        }

        // The save paths drop the stored copy of a model they rewrite; TTM, Mezzo and Loto drop all of it, the other forms keep
        // the PAM folder, which they empty and fill again.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteModelRemovesTheModelFromTheList(bool deleteResources)
        {
            using (var builder = new ModelBuilderSupport())
            {
                var model = builder.Store(new ModelData(), DspType.Network8, "Eight");
                // A PAM file is written into the model's PAM folder, so the test can see whether
                // the delete keeps it.
                string pam = Path.Combine(SettingsManager.Istance.GetPamPath(false, model.UniqueId, model.DSPType), "default.pam");
                File.WriteAllText(pam, "pam");

                // DeleteModel is static and works on the model object alone, without the list's
                // selection.
                ModelList.DeleteModel(model, deleteResources);
                builder.List.RefreshButton();

                Assert.Empty(builder.List.Models);
                // The images folder goes in both cases; only the PAM depends on deleteResources.
                Assert.False(Directory.Exists(Path.Combine(builder.Folder, "CustomModels", "Network8", model.UniqueId, "Images")));
                Assert.Equal(!deleteResources, File.Exists(pam));
            }
        }

        // An export packs the selected model alone: its XML and its own folder, not the other models of its type.
        [Fact]
        public void AnExportedModelHoldsItsXmlAndItsFolderAlone()
        {
            using (var builder = new ModelBuilderSupport())
            {
                var model = builder.Store(new ModelData(), DspType.Network8, "Eight");
                builder.Store(new ModelData(), DspType.Network8, "Other");
                File.WriteAllText(Path.Combine(SettingsManager.Istance.GetPamPath(false, model.UniqueId, model.DSPType), "default.pam"), "pam");
                string file = Path.Combine(builder.Folder, "export.zip");
                // A file already at the target path does not survive: the zip afterwards holds
                // only the model's entries.
                File.WriteAllText(file, "an earlier file");

                ModelList.ExportModel(model, file);

                using (var zip = System.IO.Compression.ZipFile.OpenRead(file))
                    Assert.Equal(new[] { "ACM_EIGHT.xml", "ACM_EIGHT/Images/front.png", "ACM_EIGHT/Pam/default.pam" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n, System.StringComparer.Ordinal));
            }
        }

        [Fact]
        public void PublishingTheSpeakerPresetsAsksTheCloudToSync()
        {
            using (var builder = new ModelBuilderSupport())
            {
                // One publish starts exactly one cloud sync.
                builder.List.PublishSpeakerPreset();

                Assert.Equal(1, builder.Syncs);
            }
        }
    }
}
