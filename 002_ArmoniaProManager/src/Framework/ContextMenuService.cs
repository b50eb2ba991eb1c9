/*
 * Links view models that supply context menus to their WPF views and shows those menus as popups
 * through the window manager. InitializeWithViewModelBinder appends the static Bind delegate to
 * Caliburn.Micro's ViewModelBinder, so every binding passes through it. For IHaveContextMenu
 * models, OnBind attaches a listener to the view's ContextMenuOpening event. When that event
 * fires, the listener calls ShowContextMenu, which builds the menu from the provider, appends
 * shared items gathered from ancestors, and raises created, activated and deactivated events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Armonia.UI.Menu;
using Armonia.UI.ViewModels.Menu;
using Caliburn.Micro;
using PowersoftSDK.Extensions;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ContextMenu;

namespace ArmoniaProManager.Framework;

[Export(typeof(IContextMenuService))]
public class ContextMenuService : IContextMenuService
{
	/// <summary>
	/// Holds the service and provider only through weak references, so the subscription on the view
	/// does not keep them alive. The view's event handler list keeps the listener itself alive,
	/// which is why OnBind can discard the new instance.
	/// </summary>
	private class ContextMenuOpeningListener
	{
		private readonly object m_Context;

		private readonly WeakReference<IHaveContextMenu> m_Provider;

		private readonly WeakReference<ContextMenuService> m_Service;

		public ContextMenuOpeningListener(ContextMenuService service, IHaveContextMenu provider, object view, object context)
		{
			m_Service = new WeakReference<ContextMenuService>(service);
			m_Provider = new WeakReference<IHaveContextMenu>(provider);
			m_Context = context;
			if (view is FrameworkElement frameworkElement)
			{
				frameworkElement.ContextMenuOpening += OnContextMenuOpening;
				return;
			}
			if (view is FrameworkContentElement frameworkContentElement)
			{
				frameworkContentElement.ContextMenuOpening += OnContextMenuOpening;
				return;
			}
			// For any other kind of view no handler is attached, so no menu opens for it.
			LogManager.GetLog(typeof(ContextMenuService)).Warn("The view {0} associated to {1} is not supported by service {2}", view, provider, service);
		}

		private void OnContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{
			// Once the service or provider has been collected, the handler unsubscribes itself
			// from the element that raised the event instead of showing a menu.
			if (!m_Service.TryGetTarget(out ContextMenuService service) || !m_Provider.TryGetTarget(out IHaveContextMenu provider))
			{
				if (sender is FrameworkElement frameworkElement)
				{
					frameworkElement.ContextMenuOpening -= OnContextMenuOpening;
					return;
				}
				if (sender is FrameworkContentElement frameworkContentElement)
				{
					frameworkContentElement.ContextMenuOpening -= OnContextMenuOpening;
					return;
				}
				throw new InvalidOperationException(string.Format("Unable to un-hook context menu opening event for {0}", sender));
			}
			service.ShowContextMenu(provider, sender, m_Context);
			// Marking the event handled stops WPF from also opening the element's own ContextMenu
			// alongside the popup.
			e.Handled = true;
		}
	}

	protected static readonly ILog Log = LogManager.GetLog(typeof(IContextMenuService));
	/// <summary>
	/// Runs on each view model binding once hooked, and models without context menus are ignored. A
	/// model that is IContextMenuServiceAware with a non-null Service uses that service; otherwise
	/// the exported one is resolved from IoC.
	/// </summary>
	public static Action<object, DependencyObject, object> Bind = delegate(object viewModel, DependencyObject view, object context)
	{
		IHaveContextMenu haveContextMenu = viewModel as IHaveContextMenu;
		if (haveContextMenu != null)
		{
			((haveContextMenu as IContextMenuServiceAware)?.Service ?? IoC.Get<IContextMenuService>()).Bind(haveContextMenu, view, context);
		}
	};
	private readonly IWindowManagerEx m_WindowManager;

	public static void InitializeWithViewModelBinder()
	{
		// Combines with the existing binder rather than replacing it, so Caliburn.Micro's normal
		// binding still runs first.
		ViewModelBinder.Bind = (Action<object, DependencyObject, object>)Delegate.Combine(ViewModelBinder.Bind, Bind);
	}

	public event EventHandler<ContextMenuEventArgs> ContextMenuCreated;

	public event EventHandler<ContextMenuEventArgs> ContextMenuActivated;

	public event EventHandler<ContextMenuDeactivatedEventArgs> ContextMenuDeactivated;

	[ImportingConstructor]
	public ContextMenuService(IWindowManagerEx windowManager)
	{
		if (windowManager == null)
		{
			throw new ArgumentNullException("windowManager");
		}
		m_WindowManager = windowManager;
	}

	void IContextMenuService.Bind(IHaveContextMenu provider, object view, object context)
	{
		OnBind(provider, view, context);
	}

	public void ShowContextMenu(IHaveContextMenu provider, object context = null)
	{
		if (provider == null)
		{
			throw new ArgumentNullException("provider");
		}
		// The provider's view, when the provider is IViewAware, becomes the popup placement
		// target; otherwise the popup gets no placement settings.
		object parentView = (provider as IViewAware)?.GetView(context);
		ShowContextMenu(provider, parentView, context);
	}

	protected virtual void OnBind(IHaveContextMenu provider, object view, object context)
	{
		new ContextMenuOpeningListener(this, provider, view, context);
	}

	private void ShowContextMenu(IHaveContextMenu provider, object parentView, object context = null)
	{
		m_WindowManager.ShowPopup(CreateContextMenu(provider, context), context, (parentView != null) ? new Dictionary<string, object>
		{
			{ "PlacementTarget", parentView }
		} : null);
	}

	/// <summary>
	/// Returns null when the provider makes no menu, and in that case raises no events.
	/// </summary>
	protected virtual IContextMenu CreateContextMenu(IHaveContextMenu provider, object context)
	{
		IContextMenu contextMenu = provider.CreateContextMenu(context);
		if (contextMenu != null)
		{
			contextMenu.Parent = provider;
			EventHandler<ActivationEventArgs> activated = delegate(object s, ActivationEventArgs e)
			{
				IContextMenu menu = (IContextMenu)s;
				OnContextMenuActivated(new ContextMenuEventArgs(menu.Parent, menu, context));
			};
			contextMenu.Activated += activated;
			// Declared before it is assigned so the anonymous handler can refer to itself and
			// unsubscribe.
			EventHandler<DeactivationEventArgs> deactivated = null;
			deactivated = delegate(object s, DeactivationEventArgs e)
			{
				IContextMenu menu = (IContextMenu)s;
				OnContextMenuDeactivated(new ContextMenuDeactivatedEventArgs(menu.Parent, menu, context, e.WasClosed));
				// Handlers are removed only when the menu is really closed, not merely
				// deactivated, so a menu that is reactivated keeps reporting.
				if (e.WasClosed)
				{
					menu.Activated -= activated;
					menu.Deactivated -= deactivated;
				}
			};
			contextMenu.Deactivated += deactivated;
			if (contextMenu.AcceptsSharedItems)
			{
				IChild parent = provider as IChild;
				if (parent != null)
				{
					// Walks ancestors from the provider upward. Each non-empty contribution is
					// preceded by a Separator when the menu already has items. For example, own
					// items plus two contributing ancestors yields: own items, separator, first
					// ancestor's items, separator, second ancestor's items.
					foreach (IHaveSharedContextMenuItems item in parent.FindUp<IHaveSharedContextMenuItems>())
					{
						IEnumerable<IMenuItem> sharedItems = item.CreateSharedContextMenuItems(context);
						if (sharedItems != null && sharedItems.Any())
						{
							if (contextMenu.Items.Count > 0)
							{
								contextMenu.Items.Add(new Separator());
							}
							foreach (IMenuItem sharedItem in sharedItems)
							{
								contextMenu.Items.Add(sharedItem);
							}
						}
						// A contributor that breaks sharing still adds its own items but stops the
						// ancestors above it.
						if (item.BreaksContextMenuItemsSharing)
						{
							break;
						}
					}
				}
			}
			OnContextMenuCreated(new ContextMenuEventArgs(provider, contextMenu, context));
		}
		return contextMenu;
	}

	protected virtual void OnContextMenuActivated(ContextMenuEventArgs args)
	{
		this.ContextMenuActivated?.Invoke(this, args);
	}

	protected virtual void OnContextMenuDeactivated(ContextMenuDeactivatedEventArgs args)
	{
		this.ContextMenuDeactivated?.Invoke(this, args);
	}

	protected virtual void OnContextMenuCreated(ContextMenuEventArgs args)
	{
		this.ContextMenuCreated?.Invoke(this, args);
	}
}
