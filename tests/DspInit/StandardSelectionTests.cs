/*
 * Tests of the initialization selection pane for standard and custom models. Each test builds a
 * DspInitProgram from a few models, writes module, preset, PAM and firmware files into the folders
 * SettingsManager reports, and opens the pane for a device with Select. It then drives the pane's
 * selection properties and checks which lists are offered and when CanNext turns true. After Next
 * it reads the choices from DSPInitContext.Instance.Session. All files are written before Select,
 * so they are on disk when the pane is opened.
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
    public class StandardSelectionTests
    {
        [Fact]
        public void AStandardModelWithItsModuleFirmwarePresetsAndSerialEndsInTheSession()
        {
            var model = DspInitProgram.Model<ModelData>("STD", DspType.ADAU, false);
            model.Modules.Add("SUB18");
            using var program = new DspInitProgram(model, DspInitProgram.Model<ModelData>("CUSTOM", DspType.ADAU, true), DspInitProgram.Model<ModelData>("OTHER", DspType.DSPA, false));
            var settings = SettingsManager.Istance;
            // The module's FilterPresetByName of "SUB" narrows the presets. Of SUB-1, SUB-2 and
            // TOP-1 written below, every preset slot offers only the two SUB ones.
            DspInitProgram.Store(new ModuleData { Name = "Sub 18", UniqueID = "S18", FilterPresetByName = "SUB" }, settings.GetModulePath(DspType.ADAU, model.Name, "SUB18"));
            foreach (var preset in new[] { "SUB-1", "SUB-2", "TOP-1" })
                DspInitProgram.Write(Path.Combine(settings.GetPresetPath(DspType.ADAU), preset + ".preset"));
            DspInitProgram.Write(Path.Combine(settings.GetFirmwarePath(DspType.ADAU), "adau-1.0.bin"));
            var device = program.Device(DspType.ADAU);
            device.Serial = "A1234";
            var selection = program.Select<InitializationSelection>(device, powersoftModel: true);

            selection.SelectedAvailableModel = selection.AvailableModels.Single();
            Assert.Equal(("STD", "SUB18", false), (selection.SelectedAvailableModel.UniqueId, selection.Module1SelectedItem, selection.EnableModule1Selection));
            Assert.All(selection.Presets, preset => Assert.Equal(new[] { "SUB-1", "SUB-2" }, preset.AvailablePresets));
            selection.SelectedAvailableFirmware = selection.AvailableFirmwares.Single();
            // A model and a firmware are not enough: CanNext waits until the preset slots have
            // presets.
            Assert.False(selection.CanNext);
            for (var i = 0; i < 4; i++)
                selection.Presets[i].SelectedPreset = i % 2 == 0 ? "SUB-1" : "SUB-2";
            Assert.True(selection.CanNext);
            // Next moves the root to DoInitialization and leaves the choices in the shared
            // session, which the asserts below read.
            selection.Next();

            var session = DSPInitContext.Instance.Session;
            var result = session.CurrentSettings;
            Assert.IsType<DoInitialization>(program.Root.ActiveItem);
            Assert.Equal(("A1234", "STD", "STD name", "adau-1.0", false, false), (session.DeviceSerialNumber, result.ModelUniqueID, result.ModelName, result.Firmware, result.SkipFirmwareUpdate, result.OnlyFirmwareUpdate));
            Assert.Equal(new[] { "SUB18" }, result.Modules);
            Assert.Equal(new[] { "SUB-1", "SUB-2", "SUB-1", "SUB-2" }, result.Presets);
        }

        /// <summary>
        /// A custom model of each family, with the given serial and with firmware skipped. The
        /// serials "" (ADAU) and "12345" (IPAL) are refused; "A1" (DSPC), "123456" (M_DRIVE) and
        /// "F1" (FLEXA) are accepted.
        /// </summary>
        [Theory]
        [InlineData(DspType.ADAU, "", false)]
        [InlineData(DspType.DSPC, "A1", true)]
        [InlineData(DspType.IPAL, "12345", false)]
        [InlineData(DspType.M_DRIVE, "123456", true)]
        [InlineData(DspType.FLEXA, "F1", true)]
        public void ACustomModelNeedsASerialOfTheFamilysFormAModuleOfItsTypeAndAFirmwareOrSkip(DspType type, string serial, bool canNext)
        {
            using var program = new DspInitProgram(DspInitProgram.Model<ModelData>("CUSTOM", type, true));
            // The module is stored under an empty model name, and the pane still lists it as the
            // one module for the type.
            DspInitProgram.Store(new ModuleData { Name = "Module" }, SettingsManager.Istance.GetModulePath(type, string.Empty, "MOD"));
            var selection = program.Select<InitializationSelection>(program.Device(type), powersoftModel: false);

            selection.SelectedAvailableModel = selection.AvailableModels.Single();
            selection.Module1SelectedItem = selection.AvailableModules.Single();
            selection.SerialNumber = serial;
            // In every case CanNext is false while no firmware is chosen and the skip is off.
            Assert.False(selection.CanNext);
            selection.SkipFirmwareUpdate = true;

            Assert.Equal(canNext, selection.CanNext);
        }

        [Fact]
        public void AStandardIpalModelNeedsItsDefaultPamAndAFirmwareOnlyUpdateJustAFirmware()
        {
            var model = DspInitProgram.Model<ModelData>("IP", DspType.IPAL, false);
            model.Modules.Add("MOD");
            using var program = new DspInitProgram(model);
            var settings = SettingsManager.Istance;
            DspInitProgram.Store(new ModuleData { Name = "Module" }, settings.GetModulePath(DspType.IPAL, model.Name, "MOD"));
            // The default PAM goes in the folder GetPamPath(true, "IP", IPAL) names, and the pane
            // offers it as the single default PAM.
            DspInitProgram.Write(Path.Combine(settings.GetPamPath(true, "IP", DspType.IPAL), "default.pam2"));
            DspInitProgram.Write(Path.Combine(settings.GetFirmwarePath(DspType.IPAL), "Ipal-1.2.3.bin"));
            var selection = program.Select<InitializationSelection>(program.Device(DspType.IPAL), powersoftModel: true);
            selection.SelectedAvailableModel = selection.AvailableModels.Single();
            selection.SerialNumber = "123456";
            selection.SelectedAvailableFirmware = selection.AvailableFirmwares.Single();
            // For a standard IPAL model, the model, serial and firmware are not enough without the
            // default PAM.
            Assert.False(selection.CanNext);

            selection.SelectedAvailableDefaultPam = selection.AvailableDefaultPams.Single();
            Assert.True(selection.CanNext);
            // With no model but OnlyFirmwareUpdate on, the firmware alone satisfies CanNext;
            // clearing the firmware turns it off again.
            selection.SelectedAvailableModel = null;
            selection.OnlyFirmwareUpdate = true;
            Assert.True(selection.CanNext);
            selection.SelectedAvailableFirmware = null;
            Assert.False(selection.CanNext);
        }

        // An imported firmware lands in the type's firmware folder, whence the list offers it: DSPL files by their header.
        [Theory]
        [InlineData("2.1.0", "new")]
        [InlineData("1.9.0", "old")]
        public void DsplFirmwareIsOfferedByItsHeaderAgainstTheDevicesFirmware(string deviceFirmware, string offered)
        {
            using var program = new DspInitProgram();
            var folder = SettingsManager.Istance.GetFirmwarePath(DspType.DSPL);
            // Both files carry their header in their content. The 2.0.0 one is marked encrypted
            // and the 1.9.0 one plain; which of them is offered depends on the device's firmware.
            DspInitProgram.Write(Path.Combine(folder, "new.bin"), "DSPL-2.0.0 encrypted");
            DspInitProgram.Write(Path.Combine(folder, "old.bin"), "DSPL-1.9.0 plain");
            var device = program.Device(DspType.DSPL, firmware: deviceFirmware);
            var selection = program.Select<InitializationSelection>(device, powersoftModel: true);

            Assert.Equal(new[] { offered }, selection.AvailableFirmwares);
            // DecryptFirmware is on only when the encrypted file is offered, while the bytes to
            // skip are 10 in both cases.
            Assert.Equal((offered == "new", 10), (device.DecryptFirmware, device.FirmwareBytesToSkipBeforeDecrypt));
        }
    }
}
