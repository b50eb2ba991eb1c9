// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Enum, which can't be had: only the members this project calls.
using PowersoftSDK.Controls.Converters;

namespace PowersoftSDK.ArmoniaProMan.Common.Enum;

// Rack front-panel image sizes in pixels: 480 wide, 44 per rack unit.
public enum RackAmpliImageSize
{
    [WidthHeight(480, 44)] Rack1U,
    [WidthHeight(480, 88)] Rack2U,
    [WidthHeight(480, 132)] Rack3U,
    [WidthHeight(480, 176)] Rack4U,
}

public enum TTMAvailableColorsPaletteEnum
{
    Default,
}

public enum FaultStep
{
    FirmwarePreparation,
    LoadingPreset,
}
