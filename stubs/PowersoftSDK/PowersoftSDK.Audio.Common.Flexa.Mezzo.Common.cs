// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Flexa.Mezzo.Common (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Flexa.Mezzo.Common;

public enum MezzoCommandIds
{
    Reboot,
    ManufacturerID,
    ManufacturerModel,
    EnableWriteReadOnlyArea,
}

public enum MezzoApplicationCodes
{
    Configuration,
}

public enum CommandTypes
{
    Set,
}

public abstract class BaseCommand : Command
{
    protected BaseCommand(int size, MezzoCommandIds commandId, MezzoApplicationCodes applicationCode, CommandTypes commandType)
    {
        Size = size;
        MezzoCommandId = commandId;
        ApplicationCode = applicationCode;
        CommandType = commandType;
    }

    public int Size { get; }
    public MezzoCommandIds MezzoCommandId { get; }
    public MezzoApplicationCodes ApplicationCode { get; }
    public CommandTypes CommandType { get; }
}
