// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Windows.InstallActions, which can't be had: only the members this project calls.
using PowersoftSDK.PackageManager;

namespace PowersoftSDK.Audio.Windows.InstallActions;

public class LoadSpeakerPresetAction : IInstallAction { }
public class LoadActiveSpeakerPresetAction : IInstallAction { }
public class RefreshFpspkLibraryAction : IInstallAction { }
public class RefreshPspkLibraryAction : IInstallAction { }
public class RefreshSpkLibraryAction : IInstallAction { }
