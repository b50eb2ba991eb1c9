// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Models.Flexa (the Flexa-platform amplifier as an entity), which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Components.Base;
using PowersoftSDK.Entities.Components.Generic;

namespace PowersoftSDK.Audio.Models.Flexa;

public enum WayState
{
    Normal,
    BridgeMaster,
    BridgeSlave,
}

public class SourceSelectorPriority
{
    public EditableProperty<int> SourceIndex { get; } = new("SourceIndex");
}

public class SourceSelectorSource
{
    public EditableProperty<object> Source { get; } = new("Source");
}

public class SourceSelector
{
    public SourceSelector(int sources)
    {
        Priorities = Enumerable.Range(0, sources).Select(_ => new SourceSelectorPriority()).ToList();
        Sources = Enumerable.Range(0, sources).Select(_ => new SourceSelectorSource()).ToList();
    }

    public EditableProperty<bool> BackupStrategyEnable { get; } = new("BackupStrategyEnable");
    public EditableProperty<int> DefaultPriority { get; } = new("DefaultPriority");
    public List<SourceSelectorPriority> Priorities { get; }
    public List<SourceSelectorSource> Sources { get; }
    public SourceSelectorSource FirstSource => Sources.FirstOrDefault();
}

public class SignalProcessingLine
{
    public SignalProcessingLine(int globalIndex)
    {
        GlobalIndex = globalIndex;
    }

    public int GlobalIndex { get; }
}

public class SourceSelectorSignalProcessingLine : SignalProcessingLine
{
    public SourceSelectorSignalProcessingLine(int globalIndex, int sources) : base(globalIndex)
    {
        SourceSelector = new SourceSelector(sources);
    }

    public SourceSelector SourceSelector { get; }
}

// The input stage: one source-selecting line per input channel, over the analog and digital sources.
public class InputSource
{
    private readonly int m_sources;

    public InputSource(int channels, int sources)
    {
        m_sources = sources;
        ProcessingLines = Enumerable.Range(0, channels).Select(i => (SignalProcessingLine)new SourceSelectorSignalProcessingLine(i, sources)).ToList();
    }

    public List<SignalProcessingLine> ProcessingLines { get; }

    // The source that feeds a channel by default: source index within the channel's own group.
    public object GetSourceFromIndex(int index, int channel) => index < m_sources ? $"Source_{channel}_{index}" : null;
}

public class SignalLink : ISignalLink
{
    public EditableProperty<double> Weight { get; } = new("Weight");
}

public class MatrixInput
{
    public MatrixInput(int outputs)
    {
        Links = Enumerable.Range(0, outputs).Select(_ => (ISignalLink)new SignalLink()).ToList();
    }

    public List<ISignalLink> Links { get; }
}

public class InputMatrix
{
    public InputMatrix(int inputs, int outputs)
    {
        Inputs = Enumerable.Range(0, inputs).Select(_ => new MatrixInput(outputs)).ToList();
    }

    public List<MatrixInput> Inputs { get; }
}

public class WayMute
{
    public EditableProperty<bool> Mute { get; } = new("Mute");
}

// One output way of the amplifier with the values a model may override.
public class Way
{
    public EditableProperty<double> OverrideMaxVrms { get; } = new("OverrideMaxVrms");
    public EditableProperty<double> OverrideMaxVpeak { get; } = new("OverrideMaxVpeak");
    public EditableProperty<double> OverrideMaxClipLimiter { get; } = new("OverrideMaxClipLimiter");
    public EditableProperty<double> OverrideMaxArms { get; } = new("OverrideMaxArms");
    public EditableProperty<double> OverrideMaxWavg { get; } = new("OverrideMaxWavg");
    public EditableProperty<bool> SupportsPowerMeter { get; } = new("SupportsPowerMeter");
    public EditableProperty<bool> SupportsCurrentMeter { get; } = new("SupportsCurrentMeter");
    public EditableProperty<bool> SupportsTruePowerLimiter { get; } = new("SupportsTruePowerLimiter");
    public EditableProperty<bool> SupportsCurrentLimiter { get; } = new("SupportsCurrentLimiter");
    public EditableProperty<bool> SupportsDamping { get; } = new("SupportsDamping");
    public EditableProperty<bool> SupportsLiveImpedance { get; } = new("SupportsLiveImpedance");
    public EditableProperty<bool> SupportsDiagnostic { get; } = new("SupportsDiagnostic");
    public EditableProperty<bool> SupportsLoadMonitor { get; } = new("SupportsLoadMonitor");
    public EditableProperty<bool> SupportsNominalImpedanceDetection { get; } = new("SupportsNominalImpedanceDetection");
    public EditableProperty<bool> ShowDbuLimitersAndVmeters { get; } = new("ShowDbuLimitersAndVmeters");
    public EditableProperty<bool> SupportsVpeakMeter { get; } = new("SupportsVpeakMeter");
    public EditableProperty<double> HardwareGain { get; } = new("HardwareGain");
    public EditableProperty<WayState> State { get; } = new("State");
    public EditableProperty<string> OutputConfiguration { get; } = new("OutputConfiguration");
    public EditableProperty<string> ConnectedAmplifier { get; } = new("ConnectedAmplifier");
    public WayMute Mute { get; } = new();
}

public class Flexa : BaseEntity
{
    public Flexa(Guid uniqueId, int channels = 2, int sources = 4, int ways = 4)
    {
        UniqueId = uniqueId;
        InputSource = new InputSource(channels, sources);
        InputMatrix = new InputMatrix(channels, ways);
        Ways = Enumerable.Range(0, ways).Select(_ => new Way()).ToList();
    }

    public EditableProperty<double> GlobalSensitivity { get; } = new("GlobalSensitivity");
    public InputSource InputSource { get; }
    public InputMatrix InputMatrix { get; }
    public List<Way> Ways { get; }

    // The edited values of the entity, flat by name: Name, GlobalSensitivity, Way_<i>_<value>, Link_<input>_<output>.
    public AudioSystemStatusEntity GetStatusTree(string name, StatusOperation operation)
    {
        var registry = new Dictionary<string, object> { ["Name"] = Name, ["GlobalSensitivity"] = GlobalSensitivity.EditableState };
        for (var i = 0; i < Ways.Count; i++)
        {
            foreach (var property in typeof(Way).GetProperties().Where(p => p.Name != nameof(Way.Mute)))
                registry[$"Way_{i}_{property.Name}"] = property.PropertyType.GetProperty("EditableState").GetValue(property.GetValue(Ways[i]));
            registry[$"Way_{i}_Mute"] = Ways[i].Mute.Mute.EditableState;
        }
        for (var i = 0; i < InputMatrix.Inputs.Count; i++)
            for (var o = 0; o < InputMatrix.Inputs[i].Links.Count; o++)
                registry[$"Link_{i}_{o}"] = InputMatrix.Inputs[i].Links[o].Weight.EditableState;
        return new AudioSystemStatusEntity { ModelId = name, Status = new BaseStatus { Registry = registry } };
    }
}
