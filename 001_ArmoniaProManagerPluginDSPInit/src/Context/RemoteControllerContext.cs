/*
 * A single process-wide instance, created by the static initializer, holds a remote request: its
 * flags, serial, settings file, device and MAC addresses. Anyone can set these properties, and
 * Reset returns every one of them to false or null.
 */
using System.Collections.Generic;
using ArmoniaProManager.Plugin.DSPInit.Model;

namespace ArmoniaProManager.Plugin.DSPInit.Context
{
    public sealed class RemoteControllerContext
    {
        private static readonly RemoteControllerContext m_istance = new RemoteControllerContext();

        public static RemoteControllerContext Istance
        {
            get { return m_istance; }
        }

        public bool Enable { get; set; }
        public bool OEM { get; set; }
        public string Serial { get; set; }
        public string SettingsFile { get; set; }
        public FindableDevice Device { get; set; }
        public IEnumerable<string> MacAddresses { get; set; }

        /// <summary>
        /// The private constructor keeps Istance the only instance.
        /// </summary>
        private RemoteControllerContext()
        {
        }

        /// <summary>
        /// Back to local mode: the request is forgotten.
        /// </summary>
        public void Reset()
        {
            Enable = false;
            OEM = false;
            Serial = null;
            SettingsFile = null;
            Device = null;
            MacAddresses = null;
        }
    }
}
