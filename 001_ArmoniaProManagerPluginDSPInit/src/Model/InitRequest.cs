/*
 * Carries one initialization request's targets, OEM flag, settings file and serial.
 */
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using System.Collections.Generic;

namespace ArmoniaProManager.Plugin.DSPInit.Model
{
    public class InitRequest : BaseRequest
    {
        public IEnumerable<string> MacAddresses { get; set; }
        public FindableDevice Device { get; set; }
        public bool OEM { get; set; }
        public string SettingsFile { get; set; }
        public string Serial { get; set; }

        /// <summary>
        /// Adds no checks: these properties pass whenever the base request is valid.
        /// </summary>
        public override bool ValidateRequest()
        {
            return base.ValidateRequest();
        }
    }
}
