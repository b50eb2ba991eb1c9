using PowersoftSDK.AutoUpdate;
using System.ComponentModel.Composition;

namespace Armonia.Framework
{
	/// <summary>
	/// Update check class of ProMan
	/// </summary>
	[Export(typeof(PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdater))] // it is possible to override the default implementation of IAutoUpdater
	public class ProManAutoUpdater : AutoUpdater
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProManAutoUpdater"/> class.
		/// </summary>
		/// <param name="feedManager">The feed manager.</param>
		/// <param name="downloadManager">Download manger instance</param>
		[ImportingConstructor]
		public ProManAutoUpdater(PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdaterFeedManager feedManager, PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdaterDownloadManager downloadManager)
			: base(feedManager, downloadManager)
		{ }
	}
}
