// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ContextMenu, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using Armonia.UI.Menu;
using Caliburn.Micro;

namespace PowersoftSDK.UI.ContextMenu;

public interface IContextMenu : IActivate, IDeactivate, IChild
{
    bool AcceptsSharedItems { get; }
    IList<IMenuItem> Items { get; }
}

public interface IHaveContextMenu { IContextMenu CreateContextMenu(object context); }

public interface IHaveSharedContextMenuItems
{
    IEnumerable<IMenuItem> CreateSharedContextMenuItems(object context);
    bool BreaksContextMenuItemsSharing { get; }
}

public interface IContextMenuService
{
    event EventHandler<ContextMenuEventArgs> ContextMenuCreated;
    event EventHandler<ContextMenuEventArgs> ContextMenuActivated;
    event EventHandler<ContextMenuDeactivatedEventArgs> ContextMenuDeactivated;
    void Bind(IHaveContextMenu provider, object view, object context);
    void ShowContextMenu(IHaveContextMenu provider, object context = null);
}

public interface IContextMenuServiceAware { IContextMenuService Service { get; } }

public class ContextMenuEventArgs : EventArgs
{
    public ContextMenuEventArgs(object parent, IContextMenu menu, object context) { Parent = parent; Menu = menu; Context = context; }
    public object Parent { get; }
    public IContextMenu Menu { get; }
    public object Context { get; }
}

public class ContextMenuDeactivatedEventArgs : ContextMenuEventArgs
{
    public ContextMenuDeactivatedEventArgs(object parent, IContextMenu menu, object context, bool wasClosed) : base(parent, menu, context) { WasClosed = wasClosed; }
    public bool WasClosed { get; }
}
