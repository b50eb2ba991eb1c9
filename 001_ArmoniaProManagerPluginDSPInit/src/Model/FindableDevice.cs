/*
 * Plain holder pairing a device's communication ID with its MAC address; both start null.
 */
namespace ArmoniaProManager.Plugin.DSPInit.Model
{
    public class FindableDevice
    {
        public string CommunicationID { get; set; }
        public string MacAddress { get; set; }
    }
}
