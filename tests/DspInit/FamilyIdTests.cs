using System.Reflection;
using System.Runtime.Serialization;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class FamilyIdTests
    {
        // The model builder stamps a custom model's PAM files with its family id; the initializer stamps the presets it
        // writes for that model with the id it computes: the two must be one id for the device to take both.
        [Fact]
        public void TheInitializerAndTheModelBuilderComputeOneFamilyIdForAModel()
        {
            using var support = new DspInitSupport();
            var initializer = Id(typeof(DoInitialization), "Series", "Family", DspType.DSPL);
            var builder = Id(typeof(NewMezzoModelViewModel), "Series", "Family", DspType.DSPL);

            Assert.Equal(builder, initializer);
            Assert.NotEqual(Id(typeof(NewMezzoModelViewModel), "Series", "Other family", DspType.DSPL), initializer);
        }

        private static int Id(System.Type type, params object[] model)
        {
            var method = type.GetMethod("getCategoryFamilyId", BindingFlags.Instance | BindingFlags.NonPublic);
            return (int)method.Invoke(FormatterServices.GetUninitializedObject(type), model);
        }
    }
}
