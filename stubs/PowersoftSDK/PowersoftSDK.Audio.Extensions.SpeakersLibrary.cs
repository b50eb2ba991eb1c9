// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Extensions.SpeakersLibrary, which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Extensions.SpeakersLibrary.ViewModels.Options;

namespace PowersoftSDK.Audio.Extensions.SpeakersLibrary;

public interface IProvideSpeakerPresetLibrary { }

public class SpeakersLibraryService : IProvideSpeakerPresetLibrary
{
    private static SpeakersLibraryService m_instance;
    public static SpeakersLibraryService Instance => m_instance ??= new SpeakersLibraryService();
    public LibraryPathsOptionItem PluginConfig { get; private set; }
    public bool IsInitialized { get; private set; }
    public void SetPluginConfig(LibraryPathsOptionItem config) => PluginConfig = config;
    public void Init() => IsInitialized = true;
}
