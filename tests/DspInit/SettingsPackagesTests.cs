/*
 * Round-trips initialization settings packages through DSPInitContext.SaveSettings and
 * LoadSettings. A saved zip must hold the settings, the model and each referenced firmware,
 * module, preset and PAM file, and loading it must put those files back in the settings folders.
 * Loading for another DSP type or model kind, and saving for an unregistered model, must fail.
 * Both failures are checked to leave no working folder behind, by comparing the temporary folders
 * that hold a settings.xml before and after.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Context;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class SettingsPackagesTests
    {
        [Fact]
        public void APackageSavedAndLoadedBackBringsItsSettingsFirmwareModulePresetsPamAndModel()
        {
            // Model STD is registered for DSPA with false as the third argument, the opposite of
            // the custom models other tests register.
            using var program = new DspInitProgram(DspInitProgram.Model<ModelData>("STD", DspType.DSPA, false));
            var package = Path.Combine(program.SettingsPath, "package.zip");
            var files = Files();
            // Presets lists P1 twice and an empty name: the zip holds P1 and P2 once each, yet the
            // loaded list must equal all four entries.
            var settings = new DSPInitSettings { ModelUniqueID = "STD", Firmware = "fw", DefaultPam = "default", Modules = { "MOD" }, Presets = { "P1", "P2", "P1", "" } };

            Assert.True(DSPInitContext.Instance.SaveSettings(true, settings, DspType.DSPA, package));
            // Entry names are normalised to forward slashes, folder entries dropped and the rest
            // sorted ordinally, so the comparison is independent of platform and zip order.
            using (var zip = ZipFile.OpenRead(package))
                Assert.Equal(new[] { "Firmware/fw.bin", "Modules/MOD.xml", "Pam/default.pam2", "Presets/P1.preset", "Presets/P2.preset", "STD.xml", "settings.xml" },
                    zip.Entries.Select(entry => entry.FullName.Replace('\\', '/')).Where(name => !name.EndsWith("/")).OrderBy(name => name, StringComparer.Ordinal));
            // The source files are deleted so that only LoadSettings can make them exist again.
            foreach (var file in files)
                File.Delete(file);
            Assert.True(DSPInitContext.Instance.LoadSettings(true, DspType.DSPA, package, out var loaded));

            Assert.All(files, file => Assert.True(File.Exists(file), file));
            Assert.Equal(("STD", "fw", "default"), (loaded.ModelUniqueID, loaded.Firmware, loaded.DefaultPam));
            Assert.Equal(settings.Modules, loaded.Modules);
            Assert.Equal(settings.Presets, loaded.Presets);
        }

        [Theory]
        [InlineData(true, DspType.DSPB)]
        [InlineData(false, DspType.DSPA)]
        public void APackageLoadsOnlyForItsModelsTypeAndKindAndLeavesNoFolderBehind(bool powersoftModel, DspType type)
        {
            using var program = new DspInitProgram(DspInitProgram.Model<ModelData>("STD", DspType.DSPA, false));
            var package = Path.Combine(program.SettingsPath, "package.zip");
            Assert.True(DSPInitContext.Instance.SaveSettings(true, new DSPInitSettings { ModelUniqueID = "STD" }, DspType.DSPA, package));
            var folders = PackageFolders();

            // The package was saved for DSPA with true; the first row changes only the type, the
            // second only the kind, and both must be refused.
            Assert.False(DSPInitContext.Instance.LoadSettings(powersoftModel, type, package, out _));

            Assert.Equal(folders, PackageFolders());
        }

        [Fact]
        public void APackageOfAModelNoLongerKnownIsNotWrittenAndLeavesNoFolderBehind()
        {
            using var program = new DspInitProgram();
            var package = Path.Combine(program.SettingsPath, "package.zip");
            var folders = PackageFolders();

            // GONE is not registered, so the save must fail and write no zip, even with a PAM and
            // module named.
            Assert.False(DSPInitContext.Instance.SaveSettings(true, new DSPInitSettings { ModelUniqueID = "GONE", DefaultPam = "default", Modules = { "MOD" } }, DspType.DSPA, package));

            Assert.False(File.Exists(package));
            Assert.Equal(folders, PackageFolders());
        }

        // The files a package of model STD bundles, as the settings folder holds them.
        private static string[] Files()
        {
            var settings = SettingsManager.Istance;
            return new[]
            {
                DspInitProgram.Write(Path.Combine(settings.GetFirmwarePath(DspType.DSPA), "fw.bin")),
                DspInitProgram.Store(new ModuleData { Name = "Module" }, settings.GetModulePath(DspType.DSPA, "STD name", "MOD")),
                DspInitProgram.Write(Path.Combine(settings.GetPresetPath(DspType.DSPA), "P1.preset")),
                DspInitProgram.Write(Path.Combine(settings.GetPresetPath(DspType.DSPA), "P2.preset")),
                DspInitProgram.Write(Path.Combine(settings.GetPamPath(true, "STD", DspType.DSPA), "default.pam2")),
            };
        }

        // The temporary folders a package is written into or read from.
        private static string[] PackageFolders() =>
            Directory.GetDirectories(Path.GetTempPath()).Where(folder => File.Exists(Path.Combine(folder, "settings.xml"))).ToArray();
    }
}
