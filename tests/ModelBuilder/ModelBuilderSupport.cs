/*
 * Sets up the model builder plug-in for tests. It redirects SettingsManager to a new temporary
 * folder, signs in an account with a workspace, and answers IoC lookups for the login manager, the
 * cloud data manager and the shell. It places two root panes in the shell's browser and activates
 * the second, whose panels give the model list and the new model pane. Store writes a model with
 * its image the way the tests expect to find it, and Picture draws blank bitmaps. Dispose undoes
 * the sign-in and the settings path and deletes the folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OAuth.Responses;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;
using ShellViewModel = PowersoftSDK.UI.ViewModels.Shell.Shell;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    // The model builder as the program joins it: a signed-in workspace, a fresh settings folder, and the plug-in's root pane
    // active in the shell's browser (behind another root pane, so that going home has somewhere to go).
    public class ModelBuilderSupport : IDisposable
    {
        /// <summary>
        /// One Host is shared by every instance and every test, and each root pane is built from
        /// it.
        /// </summary>
        private static readonly Host s_host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);
        /// <summary>
        /// The settings path is read when the object is built, before the constructor changes it,
        /// so Dispose can restore it.
        /// </summary>
        private readonly string m_settingsPath = SettingsManager.Istance.SettingsPath;

        public ModelBuilderSupport()
        {
            // A GUID-named folder per instance keeps tests from seeing each other's models and
            // files.
            Folder = Path.Combine(Path.GetTempPath(), "modelbuilder-" + Guid.NewGuid().ToString("N"));
           
            // From here on, every SettingsManager path the tests use lands under Folder.
            SettingsManager.Istance.SettingsPath = Folder;
            SignInService.Istance.Account = new UserInfo { UserName = "builder@example.org" };
            SignInService.Istance.Workspace = new OemWorkspace
            {
                CompanyUserRole = new BusinessCompanyUserRole { BusinessCompany = new BusinessCompany { CompanyName = "Acme" } },
                OemCompany = new OEMCompany { ManufacturerCode = "ACM01", ManufacturerCodeDisplayed = "ACM" },
            };
            Shell = new ShellViewModel(null, null, null);
            // Only these three types resolve; any other IoC lookup gets null.
            IoC.GetInstance = (type, key) =>
                type == typeof(IOemLoginManager) ? ProManagerLoginManager.Instance
                : type == typeof(ICloudDataManager) ? CloudDataManager.Istance
                : type == typeof(ShellViewModel) ? Shell
                : (object)null;
            // Logging in after setting the account and workspace makes the login manager pick them
            // up; Dispose logs in again after clearing them.
            ProManagerLoginManager.Instance.Login(false, CancellationToken.None).Wait();
            // Each sync start the cloud data manager raises adds one to Syncs, which the publish
            // test checks.
            CloudDataManager.Istance.OnSyncStarted += countSync;

            // Other is added before Root, so going home or back from the plug-in has a root pane
            // to land on.
            Other = new RootShellPaneViewModel(s_host, null);
            Root = new RootShellPaneViewModel(s_host, null);
            Shell.Browser.Roots.Add(Other);
            Shell.Browser.Roots.Add(Root);
            ((IActivate)Shell.Browser).Activate();
            Shell.Browser.ActivateItem(Root);
        }

        public string Folder { get; }
        public ShellViewModel Shell { get; }
        public RootShellPaneViewModel Other { get; }
        public RootShellPaneViewModel Root { get; }
        /// <summary>
        /// The list is panel 0 of the root and the new model pane is panel 1.
        /// </summary>
        public ModelList List => (ModelList)Root.Panels[0];
        public NewModel NewModel => (NewModel)Root.Panels[1];
        public int Syncs { get; private set; }

        private void countSync(object sender, EventArgs e) => Syncs++;

        // A model stored as the save paths store it, with an image (and a splash for TTM) in its folders.
        public T Store<T>(T model, DspType type, string name, string category = "Line") where T : ModelData
        {
            // The id is a prefix plus the upper-cased name: "Eight" becomes "ACM_EIGHT", as the
            // export test expects.
            model.UniqueId = "ACM_" + name.ToUpperInvariant();
            model.Name = name;
            model.Category = category;
            model.Family = "Acme " + category;
            model.Description = name + " amplifier";
            model.DSPType = type;
            model.BasedOn = "BASE";
            model.Image = new ModelImage { Source = "front.png", Width = "480", Height = "88", IsRackable = "True" };
            // A 480 by 88 front.png matching the stored ModelImage is drawn in the model's image
            // folder.
            Picture(Path.Combine(SettingsManager.Istance.GetImagePath(false, model.UniqueId, type), "front.png"), 480, 88);
            // The model's XML is written as its id plus .xml in the folder CreateModelPath gives.
            ModelDataProvider.StoreModelData(model, Path.Combine(SettingsManager.Istance.CreateModelPath(type, model.UniqueId), model.UniqueId + ".xml"));
            return model;
        }

        /// <summary>
        /// Returns the path, so a call can be assigned straight to an image property.
        /// </summary>
        public static string Picture(string path, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
                bitmap.Save(path);
            return path;
        }

        public void Dispose()
        {
            // Unsubscribing first stops later syncs from counting against a disposed object.
            CloudDataManager.Istance.OnSyncStarted -= countSync;
            SignInService.Istance.Account = null;
            SignInService.Istance.Workspace = null;
            ProManagerLoginManager.Instance.Login(false, CancellationToken.None).Wait();
            SettingsManager.Istance.SettingsPath = m_settingsPath;
            // An IOException while deleting is ignored, so a file still open does not fail the
            // test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
