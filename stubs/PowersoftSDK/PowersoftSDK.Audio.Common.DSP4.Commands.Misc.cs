// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.Misc (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.Misc;

/// <summary>
/// The commands only store their arguments. Each enum here has just one member, so
/// SetSystemParametersData can carry only those values in this stub; the gain double is stored
/// unchecked.
/// </summary>
public class SetTemperatureCorrection : Command
{
    public SetTemperatureCorrection(ModuleIdentifier module, double value)
    {
        Module = module;
        Value = value;
    }

    public ModuleIdentifier Module { get; }
    public double Value { get; }
}

public class SetActiveChannels : Command
{
    public SetActiveChannels(bool channel1, bool channel2, bool channel1B, bool channel2B)
    {
        Channel1 = channel1;
        Channel2 = channel2;
        Channel1B = channel1B;
        Channel2B = channel2B;
    }

    public bool Channel1 { get; }
    public bool Channel2 { get; }
    public bool Channel1B { get; }
    public bool Channel2B { get; }
}

public enum RoutingModeEnum
{
    Point,
}

public enum InputChannelSelectionEnum
{
    Single,
}

public enum ReproductionModeEnum
{
    Monophonic,
}

public enum DigitalBackupEnum
{
    Channel2,
}

public class SetSystemParametersData : Command
{
    public SetSystemParametersData(RoutingModeEnum routingModeA, RoutingModeEnum routingModeB, InputChannelSelectionEnum inputChannelSelection, ReproductionModeEnum reproductionMode, DigitalBackupEnum digitalBackup, double gain)
    {
        RoutingModeA = routingModeA;
        RoutingModeB = routingModeB;
        InputChannelSelection = inputChannelSelection;
        ReproductionMode = reproductionMode;
        DigitalBackup = digitalBackup;
        Gain = gain;
    }

    public RoutingModeEnum RoutingModeA { get; }
    public RoutingModeEnum RoutingModeB { get; }
    public InputChannelSelectionEnum InputChannelSelection { get; }
    public ReproductionModeEnum ReproductionMode { get; }
    public DigitalBackupEnum DigitalBackup { get; }
    public double Gain { get; }
}
