/*
 * Defines a Set command with no arguments, under the Configuration application code and the
 * EnableWriteReadOnlyArea command ID.
 */
using PowersoftSDK.Audio.Common.Flexa.Mezzo.Common;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Mezzo.Command
{
    public class EnableWriteReadOnlyAreaCommand : BaseCommand
    {
        public EnableWriteReadOnlyAreaCommand() : base(16, MezzoCommandIds.EnableWriteReadOnlyArea,
            MezzoApplicationCodes.Configuration,CommandTypes.Set)
        {

        }
    }
}
