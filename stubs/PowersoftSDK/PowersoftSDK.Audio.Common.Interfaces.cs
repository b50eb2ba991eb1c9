// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Interfaces, which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Entities.Presets;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Interfaces;

public interface IPresetManageable
{
    BaseAggregatedCommand GetPresetImportCommand(PresetEntry preset);
}

public interface ISupportAuxPresetCommand
{
    Command GetAuxPresetCommand(AudioSystemStatusEntity status);
}

public interface ISupportBaseStatusValidation
{
    BaseStatusData CheckBaseStatusData(BaseStatus status);
}
