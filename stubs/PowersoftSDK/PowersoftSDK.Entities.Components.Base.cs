// Stand-in for the vendor SDK namespace PowersoftSDK.Entities.Components.Base, which can't be had: only the members this project calls.
using PowersoftSDK.Entities.Components.Generic;

namespace PowersoftSDK.Entities.Components.Base;

// A connection of a matrix input to an output, with its weight.
public interface ISignalLink
{
    EditableProperty<double> Weight { get; }
}
