// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common, which can't be had: only the members this project calls.
// The Loto table (GetLotoConfigurations) holds plain stand-in values, not the vendor's.
using System.Drawing;
using System.Drawing.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Entities;

namespace PowersoftSDK.ArmoniaProMan.Common;

public static class Utils
{
    public static string GetTemporaryDirectory()
    {
        var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    // Copies the folder with all its sub-folders; an existing target file is replaced only when overwrite is true.
    public static void DirectoryCopy(string sourceDirName, string destDirName, bool overwrite)
    {
        Directory.CreateDirectory(destDirName);
        foreach (var file in Directory.GetFiles(sourceDirName))
            File.Copy(file, Path.Combine(destDirName, Path.GetFileName(file)), overwrite);
        foreach (var folder in Directory.GetDirectories(sourceDirName))
            DirectoryCopy(folder, Path.Combine(destDirName, Path.GetFileName(folder)), overwrite);
    }

    public static void GenerateBitmapFile(string sourceFile, string targetFile, PixelFormat pixelFormat, int width, int height)
    {
        using var source = Image.FromFile(sourceFile);
        using var bitmap = new Bitmap(width, height, pixelFormat);
        using (var graphics = Graphics.FromImage(bitmap))
            graphics.DrawImage(source, 0, 0, width, height);
        bitmap.Save(targetFile, ImageFormat.Bmp);
    }

    public static string GetBasedOnIdentifier(DspType dspType, string moduleUniqueId) => moduleUniqueId;

    public static int GetModelModules(DspType dspType) => dspType == DspType.Network8 ? 2 : dspType is DspType.Armonia or DspType.ArmoniaC or DspType.FLEXA ? 0 : 1;

    public static bool HavePresets(DspType dspType) => dspType is DspType.DSPA or DspType.DSPB or DspType.DSPC or DspType.DSPD or DspType.ADAU or DspType.DSPL;

    public static bool HaveDefaultPam(DspType dspType) => dspType is DspType.IPAL or DspType.M_DRIVE;

    // The password protects the package on the vendor's side; System.IO.Compression writes plain zips.
    public static void ZipFolder(string fileName, string password, string folder)
    {
        if (File.Exists(fileName))
            File.Delete(fileName);
        ZipFile.CreateFromDirectory(folder, fileName);
    }

    public static void ExtractZipFile(string fileName, string password, string folder) => ZipFile.ExtractToDirectory(fileName, folder);

    // A resource embedded under a relative path such as assets/x is named <root namespace>.assets.x.
    public static Stream GetEmbeddedStream(string path, Assembly assembly)
    {
        var suffix = "." + path.Replace('\\', '.').Replace('/', '.');
        var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
        return name == null ? throw new FileNotFoundException("Embedded resource not found", path) : assembly.GetManifestResourceStream(name);
    }

    public static string GetEmbeddedResource(string path, Assembly assembly)
    {
        using var reader = new StreamReader(GetEmbeddedStream(path, assembly));
        return reader.ReadToEnd();
    }

    // The Loto table: amplifiers connected -> amplifier model -> configuration -> its four ways. Plain stand-in values: one or
    // two amplifiers, each model with its own way gain, the bridged configuration bridging the ways, each way bypassed or bridged.
    public static LotoConfigurations GetLotoConfigurations()
    {
        var gains = new Dictionary<LotosAmpModelsEnum, double> { [LotosAmpModelsEnum.AmplifierA] = 26, [LotosAmpModelsEnum.AmplifierB] = 32 };
        var table = new LotoConfigurations();
        foreach (var amplifiers in new[] { 1, 2 })
            table[amplifiers] = gains.ToDictionary(model => model.Key, model => System.Enum.GetValues(typeof(LotosAmpConfigurationsEnum)).Cast<LotosAmpConfigurationsEnum>()
                .ToDictionary(configuration => configuration, configuration => Enumerable.Range(0, 4).Select(way => new OutConfigurationDetailed(way)
                {
                    Gain = model.Value,
                    Configuration = configuration == LotosAmpConfigurationsEnum.Bridged ? WayConfiguration.NVersusNBridged : null,
                    AvailableOutputModes =
                    {
                        new SerializableKeyValuePair<WayMode, int> { Key = WayMode.Bypass, Value = 0 },
                        new SerializableKeyValuePair<WayMode, int> { Key = WayMode.Bridge, Value = 1 },
                    },
                }).ToList()));
        return table;
    }

    // Reads a Loto model id "{D|ND}_{analog inputs}_{AES3 0|1}_{dsp type}_{amps}[_{amp model}_{configuration}]..._{mode 0}_{mode 1}".
    public static IDictionary<string, object> ParseLotoConfiguration(string uniqueId)
    {
        var parts = (uniqueId ?? string.Empty).Trim('_').Split('_');
        if (parts.Length < 7 || (parts.Length - 7) % 2 != 0 || (parts[0] != "D" && parts[0] != "ND"))
            return null;
        var numbers = new int[parts.Length];
        for (var i = 1; i < parts.Length; i++)
            if (!int.TryParse(parts[i], out numbers[i]))
                return null;
        var configuration = new List<OutConfiguration>();
        for (var i = 5; i < parts.Length - 2; i += 2)
            configuration.Add(new OutConfiguration(configuration.Count) { AmpModel = (LotosAmpModelsEnum)numbers[i], AmpConfiguration = (LotosAmpConfigurationsEnum)numbers[i + 1] });
        return new Dictionary<string, object>
        {
            ["IsDante"] = parts[0] == "D",
            ["AnalogSourceCount"] = numbers[1],
            ["HasAES3"] = numbers[2] == 1,
            ["DspType"] = (DspType)numbers[3],
            ["TotalAmpsConnected"] = numbers[4],
            ["Configuration"] = configuration,
            ["Module0"] = numbers[parts.Length - 2],
            ["Module1"] = numbers[parts.Length - 1],
        };
    }
}
