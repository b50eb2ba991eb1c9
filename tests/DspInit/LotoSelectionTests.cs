/*
 * Drives the Loto selection pane from amplifier choices to the session's initialization settings.
 * A manual configuration is expanded by ApplyConfiguration into per-way details, edited, and
 * carried by Next into DSPInitContext.Instance.Session.CurrentSettings; a custom model made by the
 * model builder fills the same pane when selected. Every offered amplifier count, model and
 * configuration is tried for a complete set of ways, and the offline firmware list is checked
 * against the device's firmware version. Each test gets its pane through DspInitProgram.Select on
 * a Loto device and reads results only after the calls that produce them.
 */
using System;
using System.IO;
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using PowersoftSDK.Mathematics;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class LotoSelectionTests
    {
        [Fact]
        public void AConfigurationAppliedEndsInTheSessionWithItsModesGainsAndCompensations()
        {
            using var program = new DspInitProgram();
            // The device is made with Dante; the settings below are expected to report HasAES3 as
            // true.
            var loto = program.Select<InitializationSelectionLoto>(program.Device(DspType.LOTO, dante: true), powersoftModel: true);
            // Two amplifiers: the first stereo, the second bridged; the way configurations below
            // follow from this pair.
            loto.TotalAmpsConnected = 2;
            loto.Configuration[0].AmpModel = LotosAmpModelsEnum.AmplifierA;
            loto.Configuration[0].AmpConfiguration = LotosAmpConfigurationsEnum.Stereo;
            loto.Configuration[1].AmpModel = LotosAmpModelsEnum.AmplifierB;
            loto.Configuration[1].AmpConfiguration = LotosAmpConfigurationsEnum.Bridged;

            // ApplyConfiguration must run before ConfigurationDetailed is touched: it builds the
            // ways that the next two lines edit.
            loto.ApplyConfiguration();
            loto.ConfigurationDetailed[1].Gain = 2;
            loto.ConfigurationDetailed[3].OutputMode = loto.ConfigurationDetailed[3].AvailableOutputModes[1];
            loto.SkipFirmwareUpdate = true;
            loto.Next();

            var result = DSPInitContext.Instance.Session.CurrentSettings;
            Assert.IsType<DoInitialization>(program.Root.ActiveItem);
            // The whole tuple is compared at once; FirmwareInfo stays null because the update is
            // skipped.
            Assert.Equal(($"D_2_1_{(int)DspType.LOTO}_2_0_0_1_1_0_1", true, true, null), (result.ModelUniqueID, result.HasAES3, result.SkipFirmwareUpdate, result.FirmwareInfo));
            // One module index per amplifier connected, here 0 and 1.
            Assert.Equal(new[] { 0, 1 }, result.LotoModules);
            // The four ways read 2, 2, 32 and 32 dB; the stereo ways carry no WayConfiguration,
            // the bridged ones NVersusNBridged.
            Assert.Equal(new[] { 2.0, 2, 32, 32 }, result.OutConfigurationsDetailed.Select(way => way.Gain));
            Assert.Equal(new WayConfiguration?[] { null, null, WayConfiguration.NVersusNBridged, WayConfiguration.NVersusNBridged }, result.OutConfigurationsDetailed.Select(way => way.Configuration));
            // One compensation per amplifier, 2 dB and 32 dB turned linear, and Gains holds the
            // opposite, -2 dB and -32 dB.
            Assert.Equal(new[] { ConversionHelper.DbToLinear(2), ConversionHelper.DbToLinear(32) }, result.Compensations);
            Assert.Equal(new[] { ConversionHelper.DbToLinear(-2), ConversionHelper.DbToLinear(-32) }, result.Gains);
            // Sensitivity is never set here, so the pane's 4 dBu is expected, converted with
            // DbuVToLinear.
            Assert.Equal(ConversionHelper.DbuVToLinear(4), result.GlobalSensitivity);
        }

        [Fact]
        public void ACustomModelFromTheModelBuilderBringsItsConfigurationGainsAndSensitivity()
        {
            LotoModelData custom;
            // The builder support is disposed before the program is built; only the Loto settings
            // object it made is kept.
            using (var builder = new ModelBuilder.ModelBuilderSupport())
            {
                builder.List.NewModel();
                builder.NewModel.SelectedDspType = DspType.LOTO;
                custom = ((NewLotoModelViewModel)builder.NewModel.NewSpecificModel).LotoSettings;
            }
            // The form's save sits behind a WPF message box: what it sets on its Loto settings before storing them is set here.
            (custom.UniqueId, custom.Name, custom.DSPType, custom.IsCustom, custom.BasedOn) = ("LC", "LC name", DspType.LOTO, true, "DLPX");
            custom.ConfigurationUniqueId = $"DLPXND_1_0_{(int)DspType.LOTO}_1_0_0_0_1";
            custom.IsBasic = true;
            custom.IsUserInteractionDisplay = true;
            // Sensitivity 8 and gains at indexes 0 and 2 are expected back as the session's
            // sensitivity and its two compensations.
            custom.GlobalSensitivity = 8;
            custom.Gains[0] = 5;
            custom.Gains[2] = 7;
            // A second custom model based on DLPX is registered too, yet the pane below is
            // expected to offer exactly one.
            using var program = new DspInitProgram(custom, DspInitProgram.Model<LotoModelData>("DANTE", DspType.LOTO, true, basedOn: "DLPX"));
            var loto = program.Select<InitializationSelectionLoto>(program.Device(DspType.LOTO), powersoftModel: false);

            loto.SelectedCustomModel = loto.AvailableCustomModels.Single();
            // Selecting the model alone fills the pane: configured, one amplifier, one analog
            // source, no AES3 and sensitivity 8 (the property is spelled GlobalSensivity).
            Assert.Equal((true, 1, 1, false, 8), (loto.OutConfigurated, loto.TotalAmpsConnected, loto.AnalogSourceCount, loto.HasAES3, loto.GlobalSensivity));
            // Ways 2 and 3 take output mode value 1 from the model.
            Assert.Equal(new[] { 1, 1 }, loto.ConfigurationDetailed.Skip(2).Select(way => way.OutputMode.Value.Value));
            loto.SkipFirmwareUpdate = true;
            loto.Next();

            var result = DSPInitContext.Instance.Session.CurrentSettings;
            Assert.Equal(("LC", true), (result.ModelUniqueID, result.IsUserInteractionDisplay));
            Assert.Equal(new[] { 0, 1 }, result.LotoModules);
            Assert.Equal(new[] { ConversionHelper.DbToLinear(5), ConversionHelper.DbToLinear(7) }, result.Compensations);
            Assert.Equal(ConversionHelper.DbuVToLinear(8), result.GlobalSensitivity);
        }

        [Fact]
        public void EachAmplifierCountModelAndConfigurationOfferedGivesFourWaysWithTheirModes()
        {
            using var program = new DspInitProgram();
            var loto = program.Select<InitializationSelectionLoto>(program.Device(DspType.LOTO), powersoftModel: true);

            // The pane is reused across all combinations, so each pass overwrites the amplifiers
            // of the one before; only the first amplifiers count are set.
            foreach (var amplifiers in loto.AmpsCanBeConnected)
                foreach (LotosAmpModelsEnum model in Enum.GetValues(typeof(LotosAmpModelsEnum)))
                    foreach (LotosAmpConfigurationsEnum configuration in Enum.GetValues(typeof(LotosAmpConfigurationsEnum)))
                    {
                        loto.TotalAmpsConnected = amplifiers;
                        foreach (var amplifier in loto.Configuration.Take(amplifiers))
                            (amplifier.AmpModel, amplifier.AmpConfiguration) = (model, configuration);
                        loto.ApplyConfiguration();

                        Assert.True(loto.OutConfigurated);
                        // After each apply every way's output mode is reset to its first available
                        // one, whatever the last pass chose.
                        Assert.All(loto.ConfigurationDetailed, way => Assert.Equal(way.AvailableOutputModes.First(), way.OutputMode));
                    }
        }

        // Imported Loto firmware lands in the firmware folder, whence it is offered when named -vX.X.X.X from 1.10.0.76 on.
        [Theory]
        [InlineData("1.10.0.76", true)]
        [InlineData("1.10.0.75", false)]
        public void OfflineFirmwareIsOfferedFrom_1_10_0_76AndAnOlderDeviceMayNotSkipTheUpdate(string deviceFirmware, bool canSkip)
        {
            using var program = new DspInitProgram();
            var folder = SettingsManager.Istance.GetFirmwarePath(DspType.LOTO);
            var offered = DspInitProgram.Write(Path.Combine(folder, "loto-v1.10.0.80.bin"));
            DspInitProgram.Write(Path.Combine(folder, "loto-v1.9.0.0.bin"));
            DspInitProgram.Write(Path.Combine(folder, "loto.bin"));

            var loto = program.Select<InitializationSelectionLoto>(program.Device(DspType.LOTO, firmware: deviceFirmware), powersoftModel: true);
            loto.SkipFirmwareUpdate = true;

            Assert.Equal(new[] { offered }, loto.AvailableFirmwares.Select(firmware => firmware.FileName));
            Assert.True(loto.AvailableFirmwares.Single().Offline);
            Assert.Equal((canSkip, canSkip), (loto.CanSkipFirmwareUpdate, loto.SkipFirmwareUpdate));
        }
    }
}
