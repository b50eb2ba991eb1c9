/*
 * Entry point that builds the App and runs it, reporting any exception through Bootstrapper with a
 * localized message. A failure to construct and a failure while running map to separate exit
 * codes; otherwise the result of Run is the process exit code.
 */
using ArmoniaProManager.Framework;
using PowersoftSDK.Globalization;
using System;
using System.Diagnostics;

namespace ArmoniaProManager
{
	public static class Startup
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		[DebuggerNonUserCode]
		[LoaderOptimization(LoaderOptimization.DomainMask)]
		public static int Main(params string[] args)
		{
			App application;

			try
			{

				application = new App();
			}
			catch (Exception ex)
			{

				Bootstrapper.ReportException(
					ex,
					LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, Localization.TextKeys.ApplicationCreationError),
					null);

				// The application variable is unassigned on this path, so returning here is
				// required before the run step.
				return (int)ApplicationExitCodes.CannotCreateApplication;
			}

			try
			{
				return application.Run();
			}
			catch (Exception ex)
			{

				Bootstrapper.ReportException(
					ex,
					LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, Localization.TextKeys.UnhandledApplicationException),
					null);

				return (int)ApplicationExitCodes.UnhandledApplicationException;
			}

		}
	}

}
