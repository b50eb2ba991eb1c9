// Stand-in for the vendor SDK namespace Armonia.Common, which can't be had: only the members this project calls.
using System.IO;
using Microsoft.Win32;

namespace Armonia.Common;

public static class ArmoniaPathHelper
{
    public static bool TryGetArmoniaInstallationPath(out string path)
    {
        var executable = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ArmoniaPlus.exe", string.Empty, null) as string;
        path = File.Exists(executable) ? Path.GetDirectoryName(executable) : string.Empty;
        return path.Length > 0;
    }
}
