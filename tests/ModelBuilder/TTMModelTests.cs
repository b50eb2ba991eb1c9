/*
 * Drives the custom model builder through its list and new-model panes to check the TTM form. A
 * new model whose SelectedDspType is TTM yields a NewTTMModelViewModel, and once its fields are
 * filled the pane can save. The tests also check that the image's width-to-height ratio picks the
 * rack size, that a family already used by another DSP type blocks saving, and that editing a
 * stored model loads it into the same form on a copy of its images. Each test builds its own
 * ModelBuilderSupport in a using block, so its state is disposed when the test ends.
 */
using System.IO;
using System.Linq;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    // Saving is asked for with a WPF message box, whose answer runs onSave (model XML, image, splash, cloud sync): under Mono the
    // tests stop at the form being ready to save.
    public class TTMModelTests
    {
        /// <summary>
        /// Order matters here. NewModel on the list opens the new-model pane, and only setting
        /// SelectedDspType makes NewSpecificModel the TTM form. The cast throws
        /// InvalidCastException if another form comes back.
        /// </summary>
        private static NewTTMModelViewModel newForm(ModelBuilderSupport builder)
        {
            builder.List.NewModel();
            builder.NewModel.SelectedDspType = DspType.TTM;
            return (NewTTMModelViewModel)builder.NewModel.NewSpecificModel;
        }

        [Fact]
        public void ANewTTMModelCanBeSavedOnceItsFormIsFilled()
        {
            using (var builder = new ModelBuilderSupport())
            {
                var form = newForm(builder);

                form.ProductName = "Rack One";
                form.SelectedSerie = "Touring";
                form.Description = "Two rack units";
                // Any entry of TTMModels serves as the base model; the first is taken so that the
                // form has one chosen.
                form.TTMBasedModel = form.TTMModels[0];
                form.ModelImageFilePath = ModelBuilderSupport.Picture(Path.Combine(builder.Folder, "front.png"), 480, 90);

                // Family is never set by the test: the form derives it from SelectedSerie, giving
                // the series name after a prefix. The 480 by 90 image has a ratio of about 5.3,
                // which gives Rack2U.
                Assert.Equal("Acme Touring", form.Family);
                Assert.Equal(RackAmpliImageSize.Rack2U, form.SelectedResizeTo);
                Assert.True(builder.NewModel.CanSave);
            }
        }

        /// <summary>
        /// The rows trace the ratio rule. 480/40 = 12 gives Rack1U, 480/140 ≈ 3.4 gives Rack3U and
        /// 300/120 = 2.5 gives Rack4U. With 480/90 ≈ 5.3 giving Rack2U above, a wider picture means
        /// fewer rack units.
        /// </summary>
        [Theory]
        [InlineData(480, 40, RackAmpliImageSize.Rack1U)]
        [InlineData(480, 140, RackAmpliImageSize.Rack3U)]
        [InlineData(300, 120, RackAmpliImageSize.Rack4U)]
        public void TheImageChoosesTheRackSizeOfTheNearestRatio(int width, int height, RackAmpliImageSize size)
        {
            using (var builder = new ModelBuilderSupport())
            {
                var form = newForm(builder);

                form.ModelImageFilePath = ModelBuilderSupport.Picture(Path.Combine(builder.Folder, "front.png"), width, height);

                Assert.Equal(size, form.SelectedResizeTo);
            }
        }

        [Fact]
        public void AFamilyThatAModelOfAnotherDspTypeUsesKeepsTheModelFromBeingSaved()
        {
            using (var builder = new ModelBuilderSupport())
            {
                // A Mezzo model stored under series "Touring" already holds that family. The TTM
                // form, filled exactly as in the first test, must therefore fail the preset
                // manager ID check and cannot be saved.
                builder.Store(new MezzoModelData(), DspType.Mezzo, "Mezzo One", "Touring");
                var form = newForm(builder);

                form.ProductName = "Rack One";
                form.SelectedSerie = "Touring";
                form.Description = "Two rack units";
                form.TTMBasedModel = form.TTMModels[0];
                form.ModelImageFilePath = ModelBuilderSupport.Picture(Path.Combine(builder.Folder, "front.png"), 480, 90);

                Assert.False(form.IsValidPresetManagerID);
                Assert.False(builder.NewModel.CanSave);
            }
        }

        [Fact]
        public void EditingATTMModelFromTheListLoadsItIntoItsFormOnACopyOfItsImages()
        {
            using (var builder = new ModelBuilderSupport())
            {
                // The stored model names a splash file and a Rack2U ratio. The splash image is
                // then written where the settings place splash screens for this model's UniqueId,
                // and RefreshButton reloads the list so that it shows the stored model.
                var stored = builder.Store(new TTMModelData { FirmwareDisplaySplashScreen = "logo.png", ImageAspectRatio = RackAmpliImageSize.Rack2U }, DspType.TTM, "Zeta");
                ModelBuilderSupport.Picture(Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(stored.UniqueId, DspType.TTM), "logo.png"), 480, 272);
                builder.List.RefreshButton();

                // Edit acts on SelectedModel, so Single both picks the model and checks that the
                // list holds exactly this one.
                builder.List.SelectedModel = builder.List.Models.Single();
                builder.List.Edit();

                var form = Assert.IsType<NewTTMModelViewModel>(builder.NewModel.NewSpecificModel);
                Assert.Same(builder.NewModel, builder.Root.ActiveItem);
                Assert.False(builder.NewModel.DspTypeEnabled);
                Assert.True(form.Editing);
                Assert.False(form.ProductNameEnabled);
                // The family follows the series "Line" as in the new-model test, and the name can
                // no longer be changed while editing.
                Assert.Equal(new[] { "Zeta", "Acme Line", "Line", "BASE" }, new[] { form.ProductName, form.Family, form.SelectedSerie, form.TTMBasedModel });
                Assert.Equal(RackAmpliImageSize.Rack2U, form.SelectedResizeTo);
                // The image path must lie outside builder.Folder yet exist, so the form works on a
                // copy rather than on the stored file.
                Assert.False(form.ModelImageFilePath.StartsWith(builder.Folder));
                Assert.True(File.Exists(form.ModelImageFilePath));
                Assert.True(File.Exists(form.FirmwareDisplaySplashScreenPath));
                Assert.True(builder.NewModel.CanSave);
            }
        }

        [Fact]
        public void ANewModelStartedAfterAnEditIsNoLongerAnEditAndTheEditsCopyAndSplashAreGone()
        {
            using (var builder = new ModelBuilderSupport())
            {
                var stored = builder.Store(new TTMModelData { FirmwareDisplaySplashScreen = "logo.png" }, DspType.TTM, "Zeta");
                ModelBuilderSupport.Picture(Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(stored.UniqueId, DspType.TTM), "logo.png"), 480, 272);
                builder.List.RefreshButton();
                builder.List.SelectedModel = builder.List.Models.Single();
                builder.List.Edit();
                var form = (NewTTMModelViewModel)builder.NewModel.NewSpecificModel;
                // The folder of the edit's image copy is kept so that its removal can be checked
                // after the pane is left.
                string copy = Path.GetDirectoryName(form.ModelImageFilePath);

                // MoveBack leaves the edit. Starting a new TTM model then reuses the same form
                // object, which must come back reset: copy folder deleted, edit flags cleared,
                // name and splash emptied, and nothing to save.
                builder.NewModel.MoveBack();
                builder.List.NewModel();
                builder.NewModel.SelectedDspType = DspType.TTM;

                Assert.Same(form, builder.NewModel.NewSpecificModel);
                Assert.False(Directory.Exists(copy));
                Assert.False(form.Editing);
                Assert.True(form.ProductNameEnabled);
                Assert.Equal("", form.ProductName);
                Assert.Equal((null, null), (form.FirmwareDisplaySplashScreen, form.FirmwareDisplaySplashScreenPath));
                Assert.False(builder.NewModel.CanSave);
            }
        }
    }
}
