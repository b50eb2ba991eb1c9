/*
 * Saves and loads setting packages as password-protected zip archives. SaveSettings serializes the
 * settings to settings.xml in a temporary folder and copies in the referenced firmware, modules,
 * presets, PAM file and model configuration file. It then zips that folder to the target file.
 * LoadSettings extracts such an archive, deserializes settings.xml and checks that the referenced
 * model fits the requested DSP type and model flag. It then copies the bundled files into the
 * local folders without overwriting existing ones. A single shared instance also holds the current
 * session.
 */
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Xml.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
#pragma warning disable 1591
namespace ArmoniaProManager.Plugin.DSPInit.Context
{
    internal sealed class DSPInitContext
    {
        /// <summary>
        /// The same password is used both to zip and to unzip, so packages written by SaveSettings
        /// can be read by LoadSettings.
        /// </summary>
        const string ZIP_PASSWORD = "ZIP_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// The nested holder creates the single instance the first time Instance is read.
        /// </summary>
        private class NestedSingleton
        {
            internal static readonly DSPInitContext singleton = new DSPInitContext();
        }

        public DSPInitActiveSession Session
        {
            get;
            set;
        }

        /// <summary>
        /// Any exception inside this method is logged and turns into a false return with settings
        /// set to null. A return of true means the settings were read and the bundled files were
        /// installed.
        /// </summary>
        public bool LoadSettings(bool powersoftModel, DspType dspType, string fileName, out DSPInitSettings settings)
        {
            String tempDirPath = null;
            try
            {
                tempDirPath = Utils.GetTemporaryDirectory();
                Utils.ExtractZipFile(fileName, ZIP_PASSWORD, tempDirPath);
                XmlSerializer serializer = XmlSerializerCache.Default.GetSerializer(typeof(DSPInitSettings));

                using (XmlReader r = XmlReader.Create(Path.Combine(tempDirPath, "settings.xml")))
                {
                    settings = (DSPInitSettings)serializer.Deserialize(r);
                }

                string modelUniqueId = settings.ModelUniqueID;
                ModelData model = SettingsManager.Istance.KnownModels.Where(p => p.UniqueId == modelUniqueId).FirstOrDefault();

                // The package is accepted in two cases. The first is when no model is known, the
                // type is LOTO and the flag is true. The second is when the model is found,
                // its DSPType matches, and the flag differs from IsCustom. For example, a known
                // model with IsCustom false and a matching type is accepted with the flag true and
                // rejected with it false.
                if (!(model == null && dspType == DspType.LOTO && powersoftModel)
                    &&
                    (model == null || model.DSPType != dspType || powersoftModel == model.IsCustom))
                {
                    // On this path settings still holds the deserialized object, even though the
                    // result is false.
                    Directory.Delete(tempDirPath, true);
                    return false;
                }

                // Bundled firmware is only added: a file with the same name already in the
                // firmware folder is kept.
                if (Directory.Exists(Path.Combine(tempDirPath, "Firmware")))
                {
                    foreach (string f in Directory.GetFiles(Path.Combine(tempDirPath, "Firmware")))
                    {
                        if (!File.Exists(Path.Combine(SettingsManager.Istance.GetFirmwarePath(dspType), Path.GetFileName(f))))
                        {
                            File.Copy(f, Path.Combine(SettingsManager.Istance.GetFirmwarePath(dspType), Path.GetFileName(f)));
                        }
                    }
                }

                if (Directory.Exists(Path.Combine(tempDirPath, "Presets")))
                {
                    foreach (string f in Directory.GetFiles(Path.Combine(tempDirPath, "Presets")))
                    {
                        if (!File.Exists(Path.Combine(SettingsManager.Istance.GetPresetPath(dspType), Path.GetFileName(f))))
                        {
                            File.Copy(f, Path.Combine(SettingsManager.Istance.GetPresetPath(dspType), Path.GetFileName(f)));
                        }
                    }
                }

                // Modules belong to a model's folder, so a package accepted without a known model
                // installs none.
                if (model != null && Directory.Exists(Path.Combine(tempDirPath, "Modules")))
                {
                    foreach (string f in Directory.GetFiles(Path.Combine(tempDirPath, "Modules")))
                    {
                        // A module's existence is checked by its name without the extension, but
                        // the file is copied under its full archive file name.
                        if (!File.Exists(SettingsManager.Istance.GetModulePath(dspType, model.Name, Path.GetFileNameWithoutExtension(f))))
                        {
                            File.Copy(f, Path.Combine(SettingsManager.Istance.GetModuleFolderPath(dspType, model.Name), Path.GetFileName(f)));
                        }
                    }
                }

                if (Directory.Exists(Path.Combine(tempDirPath, "Pam")))
                {
                    foreach (string f in Directory.GetFiles(Path.Combine(tempDirPath, "Pam")))
                    {
                        // The PAM folder is created on demand, because it depends on the model
                        // flag, the model id and the DSP type.
                        var folder = SettingsManager.Istance.GetPamPath(powersoftModel, modelUniqueId, dspType);
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }

                        var pamFile = Path.Combine(folder, Path.GetFileName(f));
                        if (!File.Exists(pamFile))
                        {
                            File.Copy(f, pamFile);
                        }

                    }
                }

                // A failure to delete the temporary folder is ignored, so a completed import still
                // reports success.
                try
                {
                    Directory.Delete(tempDirPath, true);
                }
                catch { }
                return true;
            }
            catch (Exception ex)
            {
                ex.LogAsError();
                settings = null;
                // The extracted files are not left behind after a failed load.
                try
                {
                    if (tempDirPath != null)
                        Directory.Delete(tempDirPath, true);
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Unlike LoadSettings, this method catches nothing, so a missing source file makes
        /// File.Copy throw to the caller.
        /// </summary>
        public bool SaveSettings(bool powersoftModels, DSPInitSettings settings, DspType dspType, string fileName)
        {
            // Without a model id no package is written, and no temporary folder is created.
            if (settings.ModelUniqueID == null)
            {
                return false;
            }

            var model = (from p in SettingsManager.Istance.KnownModels
                         where p.UniqueId == settings.ModelUniqueID
                         select p).FirstOrDefault();

            // For every type except LOTO a model that cannot be found makes the method return false, before
            // anything is written.
            if (model == null && dspType != DspType.LOTO)
            {
                return false;
            }
            String tempDirPath = Utils.GetTemporaryDirectory();
            // All four subfolders are always created, even when empty, using the same names
            // LoadSettings looks for.
            Directory.CreateDirectory(Path.Combine(tempDirPath, "Presets"));
            Directory.CreateDirectory(Path.Combine(tempDirPath, "Firmware"));
            Directory.CreateDirectory(Path.Combine(tempDirPath, "Modules"));
            Directory.CreateDirectory(Path.Combine(tempDirPath, "Pam"));

            XmlSerializer serializer = XmlSerializerCache.Default.GetSerializer(settings.GetType());
            using (XmlWriter r = XmlWriter.Create(Path.Combine(tempDirPath, "settings.xml")))
            {
                serializer.Serialize(r, settings);
            }

            //Copy firmware
            if (!string.IsNullOrEmpty(settings.Firmware))
            {
                // DspLinkAura8 and LOTO firmware is stored as .zip and all other types as
                // .bin. For example, Firmware "abc" on LOTO copies abc.zip.
                if (dspType == DspType.DspLinkAura8 || dspType == DspType.LOTO)
                {
                    File.Copy(Path.Combine(SettingsManager.Istance.GetFirmwarePath(dspType), settings.Firmware + ".zip"), Path.Combine(tempDirPath,
                        "Firmware", settings.Firmware) + ".zip");
                }
                else
                {
                    File.Copy(Path.Combine(SettingsManager.Istance.GetFirmwarePath(dspType),
                        settings.Firmware + ".bin"), Path.Combine(tempDirPath,
                        "Firmware", settings.Firmware + ".bin"));
                }
            }

            // Duplicates are removed because File.Copy without overwrite throws when the
            // destination already exists.
            foreach (var fpModule in settings.Modules.Distinct())
            {
                if (!string.IsNullOrWhiteSpace(fpModule))
                {
                    // Each module is stored in the archive as its name plus ".xml".
                    File.Copy(SettingsManager.Istance.GetModulePath(dspType, model.Name, fpModule), Path.Combine(tempDirPath, "Modules", fpModule) + ".xml");
                }
            }

            //Copy Presets
            foreach (var preset in settings.Presets.Distinct())
            {
                if (!string.IsNullOrEmpty(preset))
                {
                    File.Copy(Path.Combine(SettingsManager.Istance.GetPresetPath(dspType), preset + ".preset"), Path.Combine(tempDirPath, "Presets", preset + ".preset"));
                }
            }

            if (!string.IsNullOrEmpty(settings.DefaultPam))
            {
                var origin = Path.Combine(SettingsManager.Istance.GetPamPath(powersoftModels, model.UniqueId, model.DSPType), settings.DefaultPam + ".pam2");
                var dest = Path.Combine(tempDirPath, "Pam", settings.DefaultPam + ".pam2");
                // When no .pam2 file exists for the default PAM, the .pam file is used instead.
                if (!File.Exists(origin))
                {
                    origin = Path.Combine(SettingsManager.Istance.GetPamPath(powersoftModels, model.UniqueId, model.DSPType), settings.DefaultPam + ".pam");
                    dest = Path.Combine(tempDirPath, "Pam", settings.DefaultPam + ".pam");
                }
                File.Copy(origin, dest);
            }

            // For every type except LOTO, the model's configuration file is added at the root
            // of the archive.
            if (dspType != DspType.LOTO)
            {
                var configurationFileName = Path.GetFileName(model.FileName);
                File.Copy(Path.Combine(SettingsManager.Istance.getSettingsPath(powersoftModels, dspType), configurationFileName), Path.Combine(tempDirPath, configurationFileName));
            }


            Thread.Sleep(100);
            // The whole temporary folder, including settings.xml, is zipped with the shared
            // password into the target file.
            Utils.ZipFolder(fileName, ZIP_PASSWORD, tempDirPath);
            Thread.Sleep(100);
            Directory.Delete(tempDirPath, true);
            return true;

        }

        public static DSPInitContext Instance
        {
            get
            {
                return NestedSingleton.singleton;
            }
        }

        /// <summary>
        /// The constructor is private, so the nested holder is the only place an instance is
        /// created, and the session is created once with it.
        /// </summary>
        DSPInitContext()
        {
            this.Session = new DSPInitActiveSession();
        }
    }
}
