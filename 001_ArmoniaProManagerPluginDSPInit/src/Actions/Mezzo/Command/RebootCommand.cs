/*
 * Defines a Set command with no arguments, under the Configuration application code and the Reboot
 * ID; it adds no members of its own.
 */
using PowersoftSDK.Audio.Common.Flexa.Mezzo.Common;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Mezzo.Command
{
    public class RebootCommand : BaseCommand
    {
        public RebootCommand() : base(16, MezzoCommandIds.Reboot,
            MezzoApplicationCodes.Configuration,CommandTypes.Set)
        {

        }
    }
}
