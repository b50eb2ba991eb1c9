// Stand-in for the vendor SDK namespace Armonia.UI.ViewModels.Menu, which can't be had: only the members this project calls.
using System;
using Armonia.UI.Menu;
using Caliburn.Micro;

namespace Armonia.UI.ViewModels.Menu;

public class Menu : PropertyChangedBase, IMenu
{
    public Menu(Guid id) { Id = id; }
    public Guid Id { get; }
}

public class Separator : IMenuItem { }
