// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common, which can't be had: only the members this project calls.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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

    public static int GetModelModules(DspType dspType) => dspType == DspType.Network8 ? 2 : dspType is DspType.Armonia or DspType.ArmoniaC or DspType.Flexa ? 0 : 1;
}
