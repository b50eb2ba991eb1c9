/*
 * Tests of the Mezzo form of the model builder. A theory leaves out one field at a time and checks
 * that CanSave holds only when every field is filled. Another test edits a model that
 * ModelBuilderSupport.Store wrote and checks that its name, family, series, base model and image
 * reach the form.
 */
using System.IO;
using System.Linq;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    // As for TTM, the save itself sits behind a WPF message box.
    public class MezzoModelTests
    {
        /// <summary>
        /// A null case fills every field; each other case leaves out the field it names.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("ProductName")]
        [InlineData("SelectedSerie")]
        [InlineData("Description")]
        [InlineData("MezzoBasedModel")]
        [InlineData("ModelImageFilePath")]
        public void ANewMezzoModelCanBeSavedOnlyWithEveryFieldFilled(string missing)
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.List.NewModel();
                builder.NewModel.SelectedDspType = DspType.Mezzo;
                var form = (NewMezzoModelViewModel)builder.NewModel.NewSpecificModel;

                if (missing != "ProductName") form.ProductName = "Mezzo One";
                if (missing != "SelectedSerie") form.SelectedSerie = "Install";
                if (missing != "Description") form.Description = "Four channels";
                // The base model is taken from the form's own MezzoModels list, so it is one the
                // form accepts.
                if (missing != "MezzoBasedModel") form.MezzoBasedModel = form.MezzoModels[0];
                // Any existing picture passes as the image; here it is 150 by 20.
                if (missing != "ModelImageFilePath") form.ModelImageFilePath = ModelBuilderSupport.Picture(Path.Combine(builder.Folder, "front.png"), 150, 20);

                Assert.Equal(missing == null, builder.NewModel.CanSave);
            }
        }

        [Fact]
        public void EditingAMezzoModelFromTheListLoadsItIntoItsForm()
        {
            using (var builder = new ModelBuilderSupport())
            {
                builder.Store(new MezzoModelData(), DspType.Mezzo, "Mezzo One");
                builder.List.RefreshButton();

                builder.List.SelectedModel = builder.List.Models.Single();
                builder.List.Edit();

                var form = Assert.IsType<NewMezzoModelViewModel>(builder.NewModel.NewSpecificModel);
                Assert.True(form.Editing);
                Assert.Equal(new[] { "Mezzo One", "Acme Line", "Line", "BASE" }, new[] { form.ProductName, form.Family, form.SelectedSerie, form.MezzoBasedModel });
                // The image path set on the form points to a file that exists.
                Assert.True(File.Exists(form.ModelImageFilePath));
                Assert.True(builder.NewModel.CanSave);
            }
        }
    }
}
