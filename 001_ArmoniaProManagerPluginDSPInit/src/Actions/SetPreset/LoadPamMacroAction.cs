/*
 * Macro action that loads a PAM file onto a device. It keeps the file path and the audio system
 * the device will be linked into, and creates a LoadPamMacroActionToken that does the work.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Macroing;
using System;
using System.IO;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class LoadPamMacroAction : DeviceMacroAction
    {
        public String PamPath { get; private set; }
        public AudioSystem CurrentAudioSystem { get; private set; }
        public LoadPamMacroAction(DeviceViewModel device, AudioSystem audioSystem, String pamPath, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device,0, isSupportedBy, canExecute)
        {
            // The label shows only the file name, so "C:\shows\Hall.pam" gives "Load pam Hall".
            String basicMessage = string.Format("Load pam {0}", Path.GetFileNameWithoutExtension(pamPath)); ;
            m_Name = basicMessage;
            m_Description = basicMessage;
            PamPath = pamPath;
            CurrentAudioSystem = audioSystem;
       }
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new LoadPamMacroActionToken(this, macro);
        }
    }
}
