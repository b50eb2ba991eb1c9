// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Operations (answers of the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Operations;

// The device's answer that it refused a command.
public class ReportReject : Operation
{
    public ReportReject(Command command) : base(command)
    {
    }
}
