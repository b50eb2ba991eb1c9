// Stand-in for the vendor SDK namespace IPALProtocol.Operations (answers of IPAL amplifiers), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace IPALProtocol.Operations;

public class GetSpareAreaValidationHeaderOperation : Operation
{
    public GetSpareAreaValidationHeaderOperation(Command command, bool isHeaderValid) : base(command)
    {
        IsHeaderValid = isHeaderValid;
    }

    public bool IsHeaderValid { get; }
}
