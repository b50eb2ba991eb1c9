/*
 * Queued is the first member, so a default value reads as Queued.
 */
namespace ArmoniaProManager.Plugin.DSPInit.Model
{
    public enum InitializationStatus
    {
        Queued,
        Progress,
        Success,
        Failed
    }
}
