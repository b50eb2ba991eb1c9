// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Extensions.SpeakersLibrary.ViewModels.Options, which can't be had: only the members this project calls.
using PowersoftSDK.Plugins;

namespace PowersoftSDK.Audio.Extensions.SpeakersLibrary.ViewModels.Options;

public class LibraryPathsOptionItem
{
    public LibraryPathsOptionItem(PluginConfiguration configuration, SpeakersLibraryService service) { Configuration = configuration; Service = service; }
    public PluginConfiguration Configuration { get; }
    public SpeakersLibraryService Service { get; }
}
