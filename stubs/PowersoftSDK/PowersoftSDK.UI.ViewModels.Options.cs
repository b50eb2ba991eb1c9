// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.Options, which can't be had: only the members this project calls.
using System;
using Caliburn.Micro;
using PowersoftSDK.UI.Options;

namespace PowersoftSDK.UI.ViewModels.Options;

public class OptionsPane : Screen, IOptionsPane
{
    public OptionsPane(Guid id) { Id = id; }
    public Guid Id { get; }
}
