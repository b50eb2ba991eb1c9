using Caliburn.Micro;
using PowersoftSDK.AutoUpdate;
using PowersoftSDK.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.IO;

namespace Armonia.Framework
{
	/// <summary>
	/// The FeedManagerImplementation class which can be used between the application and windows feed update service
	/// </summary>
	[Export(typeof(PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdaterFeedManager))]
	public class ProManFeedManager : AutoUpdaterFeedManager
	{

		/// <summary>
		/// The last skip version
		/// </summary>
		private const string LAST_SKIP_VERSION = "skipVersion.txt";

		// CI feeds
		/// <summary>
		/// The update feed URL alpha
		/// </summary>
		private const string UPDATE_FEED_URL_ALPHA = @"https://download.vendor.example/Lab/promanager/ProManagerPlusAlphaFeed_{platform}.xml";

		/// <summary>
		/// The update feed URL beta
		/// </summary>
		private const string UPDATE_FEED_URL_BETA = @"https://download.vendor.example/Lab/promanager/ProManagerPlusBetaFeed_{version:1}_{platform}.xml";

		// RC feeds
		/// <summary>
		/// The update feed URL release candidate
		/// </summary>
		private const string UPDATE_FEED_URL_RC = @"https://download.vendor.example/RCBuild/ProManager/ProManagerPlusRcFeed_{version:2}_{platform}.xml";


		/// <summary>
		/// The update feed URL official
		/// </summary>
		private const string UPDATE_FEED_URL_OFFICIAL = @"https://www.vendor.example/0/promanagerupdate/ProManagerPlusFeed_{platform}.xml";

		/// <summary>
		/// Gets a value indicating whether [supports public beta].
		/// </summary>
		/// <value>
		/// <c>true</c> if [supports public beta]; otherwise, <c>false</c>.
		/// </value>
		protected override bool SupportsPublicBeta => false;

		/// <summary>
		/// Gets alphas the feed URL.
		/// </summary>
		/// <returns>
		/// The feed URL
		/// </returns>
		protected override string GetAlphaFeedUrlFormat() => UPDATE_FEED_URL_ALPHA;

		/// <summary>
		/// Gets betas the feed URL.
		/// </summary>
		/// <returns>The feed URL</returns>
		protected override string GetBetaFeedUrlFormat() => UPDATE_FEED_URL_BETA;

		/// <summary>
		/// Gets the last skipped version file.
		/// </summary>
		/// <returns></returns>
		protected override string GetLastSkippedVersionFile() => Path.Combine(IoC.Get<IApplicationInfo>().AppDataDirectory, LAST_SKIP_VERSION);

		/// <summary>
		/// Gets the official feed URL.
		/// </summary>
		/// <returns></returns>
		protected override string GetOfficialFeedUrlFormat() => UPDATE_FEED_URL_OFFICIAL;

		/// <summary>
		/// Gets the public beta feed URL.
		/// </summary>
		/// <returns></returns>
		protected override string GetPublicBetaFeedUrlFormat() => throw new NotSupportedException("Public beta is not supported for this application");

		/// <summary>
		/// Gets the release candidate feed URL.
		/// </summary>
		/// <returns></returns>
		protected override string GetRcFeedUrlFormat() => UPDATE_FEED_URL_RC;
	}
}
