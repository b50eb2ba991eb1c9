using PowersoftSDK.AutoUpdate;
using System.ComponentModel.Composition;

namespace Armonia.Framework
{
	/// <summary>
	/// Download manger class of ProMan
	/// </summary>
	[Export(typeof(PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdaterDownloadManager))]
	public class ProManUpdateDownloadManger : AutoUpdaterDownloadManager
	{ }
}
