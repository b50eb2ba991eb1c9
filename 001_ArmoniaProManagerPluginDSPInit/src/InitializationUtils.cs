/*
 * Lets the user pick one firmware file and places it in the firmware folder for a given DSP type,
 * reporting the resulting path.
 */
using Microsoft.Win32;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization;

namespace ArmoniaProManager.Plugin.DSPInit
{
    public class InitializationUtils
    {
        public static bool ImportNewFirmware(string filter, DspType dspType, out string firmwarePath)
        {
            firmwarePath = null;
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = filter;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "OEM_InitializationSelectionImportFirmwareFileTitle");
            openFileDialog.ValidateNames = true;
            var v = openFileDialog.ShowDialog();

            // ShowDialog gives false or null when the dialog is cancelled or closed. Both make the
            // method return false with firmwarePath left null.
            if (v != true)
            {
                return false;
            }


            // The destination keeps the picked file's name, so picking fw.bin from anywhere yields
            // fw.bin inside the folder that GetFirmwarePath returns for dspType.
            var outFileName = System.IO.Path.Combine(PowersoftSDK.ArmoniaProMan.Common.Settings.SettingsManager.Istance.GetFirmwarePath(dspType), System.IO.Path.GetFileName(openFileDialog.FileName));
            // A file picked in the firmware folder itself is already in place: it is neither deleted nor copied.
            if (!string.Equals(System.IO.Path.GetFullPath(openFileDialog.FileName), System.IO.Path.GetFullPath(outFileName), System.StringComparison.OrdinalIgnoreCase))
            {
                // File.Copy without overwrite throws when the target exists, so an existing file
                // with the same name is deleted first. IO failures propagate to the caller.
                if (System.IO.File.Exists(outFileName))
                {
                    System.IO.File.Delete(outFileName);
                }

                System.IO.File.Copy(openFileDialog.FileName, outFileName);
            }

            firmwarePath = outFileName;
            return true;

        }
    }

}
