/*
 * Tests that the DSP initializer plays each device family's macro on a simulated amplifier, and
 * that steps the amplifier refuses, or that cannot be built, end in the expected states. Each test
 * builds a DspInitSupport, which supplies the host, temporary settings and a loopback link, and
 * registers amplifiers with it. Most tests then use arrange to store a model and select the
 * amplifier in the session. They either run the whole wizard through Initialize or play a
 * hand-built Macro and wait for it to leave Running. Results are read from the amplifier's
 * Received list, in which refused items also appear. They are compared as a flattened string or as
 * command types.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ArmoniaProManager.Plugin.DSPInit.Actions;
using ArmoniaProManager.Plugin.DSPInit.Actions.IPAL;
using ArmoniaProManager.Plugin.DSPInit.Actions.Flexa;
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using IPALProtocol.Commands;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using Xunit;
using Adau = PowersoftSDK.Audio.Common.Adau.Commands;
using DSP4 = PowersoftSDK.Audio.Common.DSP4.Commands;

namespace ArmoniaProManager.Tests.DspInit
{
    /// <summary>
    /// Every test creates its own DspInitSupport and disposes it. DspInitSupport replaces
    /// process-wide state, such as the settings path, XDG_CONFIG_HOME and IoC.GetInstance, and
    /// restores it on dispose.
    /// </summary>
    public class DoInitializationTests
    {
        /// <summary>
        /// Identifier of the standard Loto configuration, built from the numeric value of
        /// DspType.LOTO. The custom Loto model points its ConfigurationUniqueId at it.
        /// </summary>
        private static readonly string LotoId = string.Format("ND_2_0_{0}_1_0_0", (int)DspType.LOTO);

        // The program is started for the custom models plug-in it loads from its folder, where a Loto macro adds its model.
        [Theory]
        [InlineData("Loto", "ls /opt/device/bin/remove_model.sh mount /opt/device/static/model_settings1 mount /opt/device/static/default.csv touch /sbin/shutdown")]
        [InlineData("custom Loto", "ls /opt/device/bin/remove_model.sh mount /opt/device/static/model_settings1 /opt/device/bin/x8-write_oem_manufacter mount /opt/device/static/default_firmware_display_splash.ppm mount /opt/device/static/default.csv /opt/device/static/aspk/0.aspk echo touch /sbin/shutdown")]
        [InlineData("Mezzo", "AggregatedCommand")]
        [InlineData("Flexa", "ls /opt/device/bin/remove_model.sh /opt/device/bin/x8-write_oem_manufacter /sbin/shutdown")]
        public void EachFamilysMacroIsPlayedOnTheSelectedAmplifier(string family, string received)
        {
            // DspInitProgram must be created before DspInitSupport, because each sets
            // SettingsManager's path and the later one wins. The `using var` declarations dispose
            // in reverse order, so each restores the path the other saw.
            using var program = new DspInitProgram();
            using var support = new DspInitSupport();
            // arrange stores the family's model, fills the settings and selects the amplifier.
            // powersoftModel comes back true only for the standard "Loto".
            var amplifier = arrange(support, family, out var powersoftModel, out var settings);

            // Initialize returns only once the status has left Progress, or it fails the test
            // after 20 seconds.
            var initialization = support.Initialize(powersoftModel, settings, out _);

            Assert.Equal(InitializationStatus.Success, initialization.Status);
            Assert.All(initialization.Actions, action => Assert.Equal(MacroActionState.Completed, action.MacroActionState));
            // Received reduces shell lines to their first word, uploads to their remote path and
            // commands to their type name. For Mezzo, the whole exchange is a single
            // AggregatedCommand.
            Assert.Equal(received, DspInitSupport.Received(amplifier));
        }

        [Fact]
        public void AStepTheAmplifierRefusesFailsTheInitialization()
        {
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "TTM", out var powersoftModel, out var settings);
            // Only the shutdown line is refused, so every earlier step succeeds. This isolates how
            // one failing step affects the rest.
            amplifier.Refuse = item => item is string line && line.StartsWith("/sbin/shutdown");

            var initialization = support.Initialize(powersoftModel, settings, out _);

            Assert.Equal(InitializationStatus.Failed, initialization.Status);
            // The refused line still shows in Received. Nothing after it is sent, so the macro
            // stops at the failing step.
            Assert.Equal("ls rm /opt/device/bin/x8-write_oem_manufacter LoginConditionedCommand /sbin/shutdown", DspInitSupport.Received(amplifier));
            // Of seven actions, the first four complete and the fifth, which sends the refused
            // shutdown line, fails. The two after it never start.
            Assert.Equal("Completed Completed Completed Completed Failed NotStarted NotStarted", string.Join(" ", initialization.Actions.Select(action => action.MacroActionState)));
        }

        [Fact]
        public void AMacroThatCannotBeBuiltEndsFailedAndResumesTheProbe()
        {
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "TTM", out var powersoftModel, out var settings);
            // An id that matches no stored model, so no macro can be built from the settings.
            settings.ModelUniqueID = "unknown";

            var initialization = support.Initialize(powersoftModel, settings, out var root);

            Assert.Equal(InitializationStatus.Failed, initialization.Status);
            Assert.False(support.AudioSystem.ProbeIsPaused);
            // After the failure the wizard has gone back to the device list, with the root's
            // active item being RemoteEntities.
            Assert.IsType<RemoteEntities>(root.ActiveItem);
            Assert.Empty(amplifier.Received);
        }

        [Fact]
        public void ACustomLotoModelWhoseSpeakerFileIsMissingFailsWithoutSendingIt()
        {
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "custom Loto", out var powersoftModel, out var settings);
            // arrange wrote exactly one spk.fw, under the library folder "3". Single fails the
            // test if that ever changes.
            File.Delete(Directory.GetFiles(SettingsManager.Istance.GetPamPath(false, settings.ModelUniqueID, DspType.LOTO), "spk.fw", SearchOption.AllDirectories).Single());

            var initialization = support.Initialize(powersoftModel, settings, out _);

            Assert.Equal(InitializationStatus.Failed, initialization.Status);
            // SpinUntil returns false if "aspk" never appears within 500 ms. This confirms the
            // missing file is not uploaded after the failure is reported.
            Assert.False(System.Threading.SpinWait.SpinUntil(() => DspInitSupport.Received(amplifier).Contains("aspk"), 500));
        }

        [Fact]
        public void ALotoModelThatCannotBeSavedIsNotAddedToTheCustomModels()
        {
            using var program = new DspInitProgram();
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "Loto", out var powersoftModel, out var settings);
            // A folder occupies the path where the custom Loto model file would be written, so
            // saving it fails. DspInitSupport points XDG_CONFIG_HOME at Folder.
            Directory.CreateDirectory(Path.Combine(support.Folder, @"Powersoft\ArmoniaPlus\CustomModels", "Powersoft", "Loto.xml"));

            var initialization = support.Initialize(powersoftModel, settings, out _);

            Assert.Equal(InitializationStatus.Failed, initialization.Status);
            // The custom-models plug-in, loaded by DspInitProgram, must hold no model after the
            // failed save.
            Assert.Empty(program.Host.Plugins.OfType<PowersoftSDK.Audio.CustomModels.CustomModelsPlugin>().Single().Models);
        }

        // The steps every classic device gets before its family's own (InitMacros, whose body shows message boxes and so
        // cannot be compiled here): firmware, spare area (IPAL/M-Drive) or discovery string, vendor string, device name.
        [Theory]
        [InlineData(DspType.ADAU, typeof(Adau.UpdateFirmwareCommand), typeof(Adau.SetDiscoveryString), typeof(Adau.SetVendorString), typeof(Adau.SetDeviceNameCommand))]
        [InlineData(DspType.DSPL, typeof(DSP4.UpdateFirmware), typeof(DSP4.SetDiscoveryString), typeof(DSP4.SetVendorString), typeof(DSP4.SetName))]
        [InlineData(DspType.IPAL, typeof(FirmwareUpdateCommand), typeof(GetSpareAreaValidationHeaderCommand), typeof(EmptySpareAreaCommand), typeof(SetVendorStringCommand), typeof(SetNameCommand))]
        [InlineData(DspType.M_DRIVE, typeof(FirmwareUpdateCommand), typeof(GetSpareAreaValidationHeaderCommand), typeof(EmptySpareAreaCommand), typeof(SetVendorStringCommand), typeof(SetNameCommand))]
        public void TheClassicStepsReachTheAmplifierAsItsFamilysCommands(DspType type, params System.Type[] received)
        {
            using var support = new DspInitSupport();
            var amplifier = support.Amplifier(type, "classic");
            // Only the IPAL and M-Drive paths send GetSpareAreaValidationHeaderCommand. Refusing
            // it makes the validate step go on to EmptySpareAreaCommand, as the expected types
            // show, and the macro still completes.
            amplifier.Refuse = item => item is GetSpareAreaValidationHeaderCommand;
            var device = support.Select(amplifier);
            // IPAL and M-Drive devices get a spare-area validation in place of the discovery
            // string.
            var ipal = type == DspType.IPAL || type == DspType.M_DRIVE;
            var macro = new Macro(device.Entity);
            macro.Import(new MacroAction[]
            {
                new SetFirmwareMacroAction(device, 0, new byte[] { 1, 2, 3 }),
                ipal ? new ValidateSpareAreaMacroAction(device) : new SetDiscoveryStringMacroAction(device, 0, "Northwind", type.ToString(), "model", ""),
                new SetVendorStringMacroAction(device, 0, "Northwind", type.ToString(), "model", "123456"),
                new SetDeviceNameMacroAction(device, "Stage left"),
            });

            macro.Play();
            DspInitSupport.WaitFor(() => macro.OverallState != MacroState.Running);

            Assert.Equal(MacroState.Completed, macro.OverallState);
            // The types are compared in order. The ADAU and DSPL cases expect four commands, while
            // the IPAL and M-Drive cases expect five, because validation sends two.
            Assert.Equal(received, amplifier.Received.Select(command => command.GetType()));
        }

        [Fact]
        public void ASpeakerLibraryTheAmplifierRefusesFailsItsStep()
        {
            using var support = new DspInitSupport();
            // One file in the custom speaker library, so the step has something to upload.
            File.WriteAllText(Path.Combine(SettingsManager.Istance.CustomSpeakerLibraryPath, "speaker.spk"), "preset");
            var amplifier = support.Amplifier(DspType.TTM, "DTTM");
            // Every upload is refused; uploads arrive as pairs of local and remote path.
            amplifier.Refuse = item => item is KeyValuePair<string, string>;
            var device = support.Select(amplifier);
            var macro = new Macro(device.Entity);
            macro.Import(new MacroAction[] { new LoadSpeakerLibraryOnBoardMacroAction(device, new TTMModelData()) });

            macro.Play();
            DspInitSupport.WaitFor(() => macro.OverallState != MacroState.Running);

            Assert.Equal(MacroState.Failed, macro.OverallState);
            // The rm line arrives first, then the refused upload to /sp/upload/flash twice, before
            // the step fails.
            Assert.Equal("rm /sp/upload/flash /sp/upload/flash", DspInitSupport.Received(amplifier));
        }

        /// <summary>
        /// Returns the registered amplifier for a family name. Any name other than Loto, custom
        /// Loto, TTM or Mezzo falls through to Flexa.
        /// </summary>
        private static Amplifier arrange(DspInitSupport support, string family, out bool powersoftModel, out DSPInitSettings settings)
        {
            powersoftModel = family == "Loto";
            // Firmware updates are skipped so the macros hold only the family's own steps.
            settings = new DSPInitSettings { SkipFirmwareUpdate = true };
            Amplifier amplifier;
            switch (family)
            {
                case "Loto":
                case "custom Loto":
                    amplifier = support.Amplifier(DspType.LOTO, "DLPX_ND");
                    settings.ModelUniqueID = LotoId;
                    // Two Loto modules, each with a gain and a compensation of 1.0, plus four
                    // detailed output configurations (0–3).
                    settings.LotoModules.AddRange(new[] { 0, 0 });
                    settings.Gains.AddRange(new[] { 1.0, 1.0 });
                    settings.Compensations.AddRange(new[] { 1.0, 1.0 });
                    settings.OutConfigurationsDetailed.AddRange(Enumerable.Range(0, 4).Select(i => new OutConfigurationDetailed(i)));
                    // The standard Loto needs no stored model. The custom Loto goes on to save one
                    // with its files.
                    if (powersoftModel)
                        break;
                    // Save marks the model custom and stores it. The bank is added afterwards, so
                    // it takes the second Save to store it.
                    var loto = DspInitSupport.Save(new LotoModelData { UniqueId = "ACME_loto", Name = "Loto", DSPType = DspType.LOTO, BasedOn = "DLPX_ND", ConfigurationUniqueId = LotoId, ASPKLibraryRevision = 3, FirmwareDisplaySplashScreen = "splash" });
                    loto.LotoBanks.Add(new LotoBank { IsEnabled = true, LotoSlots = { new PamLotoSlot { FileName = "spk" } } });
                    DspInitSupport.Save(loto);
                    File.WriteAllText(Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(loto.UniqueId, DspType.LOTO), "splash.ppm"), "P3");
                    // The library folder is named after ASPKLibraryRevision (3). This folder is
                    // where the initializer is expected to find the slot's files.
                    var library = Directory.CreateDirectory(Path.Combine(SettingsManager.Istance.GetPamPath(false, loto.UniqueId, DspType.LOTO), "3")).FullName;
                    // The slot's FileName "spk" gives spk.fw, the speaker file uploaded as aspk,
                    // and spk.pam.fw beside it.
                    File.WriteAllText(Path.Combine(library, "spk.fw"), "aspk");
                    File.WriteAllText(Path.Combine(library, "spk.pam.fw"), "snapshot");
                    settings.ModelUniqueID = loto.UniqueId;
                    break;
                case "TTM":
                    amplifier = support.Amplifier(DspType.TTM, "DTTM12K4-TTM12K4");
                    // BasedOn uses the amplifier's own model id, so the custom model matches the
                    // selected device.
                    settings.ModelUniqueID = DspInitSupport.Save(new TTMModelData { UniqueId = "ACME_ttm", Name = "Stage", DSPType = DspType.TTM, BasedOn = amplifier.ModelId }).UniqueId;
                    break;
                case "Mezzo":
                    amplifier = support.Amplifier(DspType.Mezzo, "MEZZO602");
                    settings.ModelUniqueID = DspInitSupport.Save(new MezzoModelData { UniqueId = "ACME_mezzo", Name = "Mezzo", DSPType = DspType.Mezzo, BasedOn = amplifier.ModelId }).UniqueId;
                    break;
                default:
                    amplifier = support.Amplifier(DspType.FLEXA, "FLEXA");
                    settings.ModelUniqueID = DspInitSupport.Save(new ModelData { UniqueId = "ACME_flexa", Name = "Flexa", DSPType = DspType.FLEXA, BasedOn = amplifier.ModelId }).UniqueId;
                    break;
            }
            // Select runs discovery and puts the amplifier's DeviceViewModel in the session as the
            // selected device.
            support.Select(amplifier);
            return amplifier;
        }

        // Steps that do not apply to the amplifier they are given: failed without an error, or passed over.
        [Fact]
        public void AFlexaFirmwareUpdateWithoutTheAmplifiersModelFailsWithoutAnError()
        {
            using var support = new DspInitSupport();
            // Captures the program's log lines, so the test can check that no line starting with
            // "Error" was written.
            using var log = new Program.ProgramSupport.Log();
            var device = support.Select(support.Amplifier(DspType.FLEXA, "FLEXA"));
            var macro = new Macro(device.Entity);
            // An empty FirmwareInfo carries no entry for the amplifier's model, so the step cannot
            // apply.
            macro.Import(new MacroAction[] { new UpdateFlexaFirmwareMacroAction(device, support.AudioSystem, new FirmwareInfo(), "flexa.fw") });

            macro.Play();
            DspInitSupport.WaitFor(() => macro.OverallState != MacroState.Running);

            Assert.Equal(MacroState.Failed, macro.OverallState);
            Assert.DoesNotContain(log.Lines, line => line.StartsWith("Error"));
        }

        [Theory]
        [InlineData(DspType.ADAU, "SetPresetLoadProtection")]
        [InlineData(DspType.DSPL, "")]
        public void PresetLoadProtectionIsNotSentToADsp4Amplifier(DspType type, string received)
        {
            using var support = new DspInitSupport();
            var amplifier = support.Amplifier(type, "classic");
            var device = support.Select(amplifier);
            var macro = new Macro(device.Entity);
            // Protection for preset slot 0, with serials 123456, matching the amplifier's serial.
            macro.Import(new MacroAction[] { new SetPresetLoadProtectionMacroAction(device, 0, "2", "2", 123456, 123456) });

            macro.Play();
            DspInitSupport.WaitFor(() => macro.OverallState != MacroState.Running);

            Assert.Equal(MacroState.Completed, macro.OverallState);
            // For DSPL nothing is sent, yet the step completes, which is why Received is empty.
            Assert.Equal(received, DspInitSupport.Received(amplifier));
        }

        [Fact]
        public void ACustomLotoModelWithNoSpeakerFileIsInitializedWithoutUploadingOne()
        {
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "custom Loto", out var powersoftModel, out var settings);
            var loto = SettingsManager.Istance.GetKnownModels(loadModels: true).OfType<LotoModelData>().Single(model => model.UniqueId == settings.ModelUniqueID);
            // An empty file name in the only slot means there is no speaker file to upload. The
            // model is saved again so the initializer reads the change.
            loto.LotoBanks[0].LotoSlots[0].FileName = string.Empty;
            DspInitSupport.Save(loto);

            var initialization = support.Initialize(powersoftModel, settings, out _);

            Assert.Equal(InitializationStatus.Success, initialization.Status);
            Assert.DoesNotContain("aspk", DspInitSupport.Received(amplifier));
        }

        [Fact]
        public void TheLotoGainsReachTheAmplifierWithADecimalPointOnACommaCulture()
        {
            using var support = new DspInitSupport();
            var amplifier = arrange(support, "Loto", out _, out var settings);
            string configuration = null;
            // ReadAllText never returns null, so the predicate never refuses. It only records the
            // text of each uploaded local file for the assertion.
            amplifier.Refuse = item => item is KeyValuePair<string, string> file && (configuration = File.ReadAllText(file.Key)) == null;
            // The device arrange left in the session.
            var device = DSPInitContext.Instance.Session.SelectedDevice;
            var macro = new Macro(device.Entity);
            var culture = CultureInfo.CurrentCulture;
            // it-IT uses a comma as its decimal separator. Only Import runs under it, and finally
            // restores the previous culture even if Import throws.
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            try
            {
                macro.Import(new MacroAction[] { new ConfigureDeviceMacroAction(device, settings) });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            macro.Play();
            DspInitSupport.WaitFor(() => macro.OverallState != MacroState.Running);

            Assert.Equal(MacroState.Completed, macro.OverallState);
            // Each gain and compensation of 1.0 must appear as 1.0000000, with a point and seven
            // decimals, whatever the culture was while building.
            Assert.Contains("out_gain_module_0=1.0000000\nout_gain_module_1=1.0000000\ngain_compensation_0=1.0000000\ngain_compensation_1=1.0000000\n", configuration);
        }

        // The ADAU steps (built by InitMacros, which cannot be compiled here, so called as it calls them): only the preset
        // slots the custom model locks are locked on the amplifier.
        [Fact]
        public void OnlyTheLockedPresetSlotsOfACustomAdauModelAreLocked()
        {
            using var support = new DspInitSupport();
            support.Select(support.Amplifier(DspType.ADAU, "classic"));
            // Four EEPROM presets, of which only the first (locked.pam) is locked.
            var model = DspInitSupport.Save(new ModelData { UniqueId = "ACME_adau", Name = "Adau", DSPType = DspType.ADAU, BasedOn = "classic", EEPromPresetsList = { new EEPromPreset("locked.pam", true), new EEPromPreset("", false), new EEPromPreset("", false), new EEPromPreset("", false) } });
            // An empty module stored under the name "MOD", which the settings below list in
            // Modules.
            DspInitProgram.Store(new ModuleData(), SettingsManager.Istance.GetModulePath(DspType.ADAU, model.Name, "MOD"));
            var pam = new AudioSystemStatusEntity();
            // A 200-byte Module_0 registry entry, so the exported preset file carries module data.
            pam.Status.Registry["Module_0"] = new byte[200];
            // The file name matches the locked preset, placed in the model's preset folder.
            ArmoniaPamHelper.Export(pam, Path.Combine(SettingsManager.Istance.GetPamPath(false, model.UniqueId, DspType.ADAU), "locked.pam"));
            DSPInitContext.Instance.Session.PowersoftModel = false;
            DSPInitContext.Instance.Session.CurrentSettings = new DSPInitSettings { ModelUniqueID = model.UniqueId, Modules = { "MOD" } };
            // Reloads the known models so the stored custom model is found by its id.
            SettingsManager.Istance.GetKnownModels(loadModels: true);
            // Arguments for initAdauBased: a uint 0, the list it fills with actions, and null for
            // the third parameter.
            var arguments = new object[] { 0u, new List<MacroAction>(), null };

            // initAdauBased is private, so reflection calls it on a DoInitialization whose first
            // constructor argument is null.
            typeof(DoInitialization).GetMethod("initAdauBased", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new DoInitialization(null, support), arguments);

            // The last slot-locking action must carry 0x1111, the value expected when only the
            // first preset is locked.
            Assert.Equal(0x1111, ((List<MacroAction>)arguments[1]).OfType<SetSlotLockingMacroAction>().Last().SlotLocking);
        }
    }
}
