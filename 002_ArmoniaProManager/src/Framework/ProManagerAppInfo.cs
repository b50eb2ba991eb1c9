/*
 * Supplies application identity to BaseApplicationInfo and picks the version type: RC when a
 * _promanager_rc.bin marker file exists in the base path, otherwise Release.
 */
using System.IO;
using PowersoftSDK.Utilities;
using PowersoftSDK.Versioning;

namespace ArmoniaProManager.Framework;

internal class ProManagerAppInfo : BaseApplicationInfo
{
	public ProManagerAppInfo()
		: base("UnknownApp", "Powersoft")
	{
	}

	protected override string GetAppDataDirectory()
	{
		string appDataDirectory = base.GetAppDataDirectory();
		switch (VersionHandler.Type)
		{
		case VersionType.Ripple:
		case VersionType.Alpha:
			// Ripple and Alpha builds get a suffixed folder, for example the base directory plus "
			// Alpha", keeping their data apart.
			appDataDirectory = appDataDirectory + " " + VersionHandler.Type;
			break;
		}
		return appDataDirectory;
	}

	protected override VersionType GetVersionType()
	{
		return File.Exists(Path.Combine(base.BasePath, "_promanager_rc.bin")) ? VersionType.RC : VersionType.Release;
	}
}
