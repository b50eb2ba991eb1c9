using System.IO;
using System.Reflection;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    public class PamRestampTests
    {
        // A save copies the model's PAM files and restamps each with the model's id and the family id of its series,
        // family and type, in its own status and its children's; a PAM that carries no family id is left as it is.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ACopiedPamTakesTheModelsIdAndFamilyId(bool stamped)
        {
            using var builder = new ModelBuilderSupport();
            var pam = Path.Combine(builder.Folder, "default.pam");
            var status = new AudioSystemStatusEntity { ModelId = "BASE" };
            status.ChildrenStatus.Add(new BaseStatus());
            if (stamped)
            {
                status.Status.Registry["DeviceFamilyId"] = 1;
                status.ChildrenStatus[0].Registry["DeviceFamilyId"] = 1;
            }
            ArmoniaPamHelper.Export(status, pam);
            var mezzo = new NewMezzoModelViewModel(builder.Root, null);

            Call(mezzo, "changePamFamilyAndModel", pam, "MODEL", "Series", "Family", DspType.Mezzo);

            ArmoniaPamHelper.Import(pam, out var restamped);
            var familyId = (int)Call(mezzo, "getCategoryFamilyId", "Series", "Family", DspType.Mezzo);
            Assert.Equal(stamped ? "MODEL" : "BASE", restamped.ModelId);
            Assert.Equal(stamped ? (object)familyId : null, restamped.Status.Registry.TryGetValue("DeviceFamilyId", out var id) ? id : null);
            Assert.Equal(stamped ? (object)familyId : null, restamped.ChildrenStatus[0].Registry.TryGetValue("DeviceFamilyId", out var childId) ? childId : null);
        }

        private static object Call(object target, string method, params object[] args) =>
            typeof(NewModelBaseViewModel).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }
}
