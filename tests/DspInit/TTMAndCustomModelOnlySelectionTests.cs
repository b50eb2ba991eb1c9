/*
 * Tests of the TTM selection pane and of the custom-model-only pane, here with Mezzo devices. Each
 * test builds custom models of the device's type beside ones the pane must leave out, and opens
 * the pane with powersoftModel false. It then checks the lists, CanNext and the session settings
 * after Next. Private steps such as getInitSettings and setDspSettings are reached by name through
 * Program.ProgramSupport.Call. One test round-trips the settings through SaveSettings and
 * LoadSettings to a zip under the program's SettingsPath.
 */
using System.IO;
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class TTMAndCustomModelOnlySelectionTests
    {
        [Fact]
        public void ATtmCustomModelAndAnOfflineFirmwareEndInTheSession()
        {
            // T2, based on OTHER, is left out of AvailableCustomModels, so only T1 is offered.
            using var program = new DspInitProgram(DspInitProgram.Model<TTMModelData>("T1", DspType.TTM, true), DspInitProgram.Model<TTMModelData>("T2", DspType.TTM, true, basedOn: "OTHER"));
            var file = DspInitProgram.Write(Path.Combine(SettingsManager.Istance.GetFirmwarePath(DspType.TTM), "ttm-1.bin"));
            var ttm = program.Select<InitializationSelectionTTM>(program.Device(DspType.TTM), powersoftModel: false);

            ttm.SelectedCustomModel = ttm.AvailableCustomModels.Single();
            // A custom model alone does not satisfy CanNext on the TTM pane; a firmware is needed
            // too.
            Assert.False(ttm.CanNext);
            ttm.SelectedFirmware = ttm.AvailableFirmwares.Single();
            // A firmware found in the folder is listed as Offline, with FileName equal to the full
            // path Write returned.
            Assert.Equal((file, true, true), (ttm.SelectedFirmware.FileName, ttm.SelectedFirmware.Offline, ttm.CanNext));
            ttm.Next();

            var result = DSPInitContext.Instance.Session.CurrentSettings;
            Assert.IsType<DoInitialization>(program.Root.ActiveItem);
            // The session keeps the selected firmware entry as FirmwareInfo, and both firmware
            // flags stay off.
            Assert.Equal(("T1", false, false, ttm.SelectedFirmware), (result.ModelUniqueID, result.SkipFirmwareUpdate, result.OnlyFirmwareUpdate, result.FirmwareInfo));
        }

        // ImportNewFirmware copies the chosen file (the dialog is WPF) into the firmware folder, lists it again and selects
        // the entry whose file name is the path it copied to.
        [Fact]
        public void AnImportedTtmFirmwareIsListedUnderThePathItWasCopiedTo()
        {
            using var program = new DspInitProgram(DspInitProgram.Model<TTMModelData>("T1", DspType.TTM, true));
            var ttm = program.Select<InitializationSelectionTTM>(program.Device(DspType.TTM), powersoftModel: false);
            // The firmware list is built when the pane opens, so a file written afterwards is not
            // in it until the list is rebuilt.
            Assert.Empty(ttm.AvailableFirmwares);

            var imported = DspInitProgram.Write(Path.Combine(SettingsManager.Istance.GetFirmwarePath(DspType.TTM), "ttm-2.bin"));
            // updateFirmwares relists the firmware folder, the step ImportNewFirmware takes after
            // copying a file there.
            ttm.updateFirmwares();

            Assert.True(ttm.AvailableFirmwares.Single(firmware => firmware.FileName == imported).Offline);
        }

        // Settings saved before a firmware or a model is chosen (ImportSettings and SaveSettings open WPF dialogs around these steps).
        [Fact]
        public void SettingsSavedWithoutAFirmwareAreImportedWithoutOne()
        {
            using var program = new DspInitProgram(DspInitProgram.Model<TTMModelData>("T1", DspType.TTM, true));
            DspInitProgram.Write(Path.Combine(SettingsManager.Istance.GetFirmwarePath(DspType.TTM), "ttm-1.bin"));
            var ttm = program.Select<InitializationSelectionTTM>(program.Device(DspType.TTM), powersoftModel: false);
            ttm.SelectedCustomModel = ttm.AvailableCustomModels.Single();
            var file = Path.Combine(program.SettingsPath, "ttm.zip");
            // getInitSettings gives the pane's current settings, which SaveSettings writes to the
            // zip and reports success with true.
            Assert.True(DSPInitContext.Instance.SaveSettings(false, (DSPInitSettings)Program.ProgramSupport.Call(ttm, "getInitSettings"), DspType.TTM, file));
            Assert.True(DSPInitContext.Instance.LoadSettings(false, DspType.TTM, file, out var settings));

            // setDspSettings restores the saved model. The firmware stays unselected even though
            // ttm-1.bin is in the folder, and the skip stays off.
            Program.ProgramSupport.Call(ttm, "setDspSettings", settings);

            Assert.Equal(("T1", false, null), (ttm.SelectedCustomModel.UniqueId, ttm.SkipFirmwareUpdate, ttm.SelectedFirmware));
        }

        // SaveSettings takes them before its dialog opens.
        [Fact]
        public void SettingsOfNoCustomModelYetHoldNoModel()
        {
            using var program = new DspInitProgram(DspInitProgram.Model<MezzoModelData>("M1", DspType.Mezzo, true));
            var pane = program.Select<InitializationSelectionCustomModelOnly>(program.Device(DspType.Mezzo), powersoftModel: false);

            // Asked before any model is chosen, the settings hold a null ModelUniqueID rather than
            // failing.
            var settings = (DSPInitSettings)Program.ProgramSupport.Call(pane, "getInitSettings");

            Assert.Null(settings.ModelUniqueID);
        }

        [Fact]
        public void AMezzoCustomModelBasedOnTheDeviceEndsInTheSessionWithoutFirmware()
        {
            // M2 is based on OTHER and M3 is a LIS200 model, so neither is offered to a Mezzo
            // device.
            using var program = new DspInitProgram(DspInitProgram.Model<MezzoModelData>("M1", DspType.Mezzo, true), DspInitProgram.Model<MezzoModelData>("M2", DspType.Mezzo, true, basedOn: "OTHER"),
                DspInitProgram.Model<MezzoModelData>("M3", DspType.LIS200, true));
            var pane = program.Select<InitializationSelectionCustomModelOnly>(program.Device(DspType.Mezzo), powersoftModel: false);

            // This pane has no firmware step: choosing the model is all CanNext waits for.
            Assert.False(pane.CanNext);
            pane.SelectedCustomModel = pane.AvailableCustomModels.Single();
            Assert.True(pane.CanNext);
            pane.Next();

            var result = DSPInitContext.Instance.Session.CurrentSettings;
            Assert.IsType<DoInitialization>(program.Root.ActiveItem);
            // The session records SkipFirmwareUpdate as true although the test never set it, and
            // OnlyFirmwareUpdate as false.
            Assert.Equal(("M1", false, true), (result.ModelUniqueID, result.OnlyFirmwareUpdate, result.SkipFirmwareUpdate));
        }
    }
}
