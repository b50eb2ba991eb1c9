/*
 * Wraps a manufacturer model string in a Configuration Set command and exposes it through Value,
 * so callers can handle it as an IBaseSetCommand.
 */
using PowersoftSDK.Audio.Common.Commands;
using PowersoftSDK.Audio.Common.Flexa.Mezzo.Common;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Mezzo.Command
{
    public class SetManufacturerModelCommand : BaseCommand, IBaseSetCommand
    {
        public SetManufacturerModelCommand(string value) : base(64, MezzoCommandIds.ManufacturerModel,
            MezzoApplicationCodes.Configuration, CommandTypes.Set)
        {
            this.Value = value;
        }

        /// <summary>
        /// Holds the constructor's string as an object; the setter is private, so nothing outside
        /// this class can change it later.
        /// </summary>
        public object Value { get; private set; }
    }
}
