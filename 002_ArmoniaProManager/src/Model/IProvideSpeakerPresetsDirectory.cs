/*
 * Exposes the folder path where loudspeaker presets are stored, as a read-only string.
 */
namespace ArmoniaProManager.Model;

public interface IProvideSpeakerPresetsDirectory
{
    string SpeakerPresetsDirectory { get; }
}
