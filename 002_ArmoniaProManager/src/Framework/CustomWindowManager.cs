/*
 * Acts as the application's window manager on top of Caliburn.Micro's WindowManager, turning view
 * models into modal windows, message and prompt boxes, file and folder pickers, popups and context
 * menus. Many public entry points build a view model through a factory delegate taken from IoC and
 * then go through CreateWindow, which adds culture, flow direction and icon bindings, before
 * showing the window modally with an owner found by GetDialogParent. Callbacks hang on the
 * window's Closed event and detach themselves, so each one runs once after its dialog closes. Path
 * pickers map the view model's mode to a dialog object, show it, and write the chosen paths and
 * filter index back into the view model. Popups pass through EnsurePopupable,
 * EnsurePopupableSettings and ShowPopupable, which wrap, configure and open the element and tie
 * view model activation to opening and closing.
 */
using Caliburn.Micro;
using PowersoftSDK.Extensions;
using PowersoftSDK.MVVM;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.MVVM.Windows.MessageBoxes;
using PowersoftSDK.Controls.Converters;
using PowersoftSDK.Windows;
using PowersoftSDK.Windows.Dialogs;
using PowersoftSDK.Windows.Extensions;
using PowersoftSDK.Windows.Input;
using PowersoftSDK.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Action = System.Action;

namespace ArmoniaProManager.Framework
{
	using Localization = PowersoftSDK.Windows.AttachedBehaviours.Localization;

	/// <summary>
	/// Implementa un <see cref="IWindowManager"/> con il pieno supporto alla localizzazione e di base per l'applicazione <see cref="Application.Current"/>.
	/// </summary>
	public class CustomWindowManager : WindowManager, IWindowManagerEx
	{
		/// <summary>
		/// Applies popup settings by reflection: each key is looked up as a public property name on
		/// the element's runtime type and set to its value, and keys with no matching property are
		/// ignored. Only Popup and ContextMenu are handled; any other element is left untouched.
		/// Defaults are applied after the loop and only for keys the caller did not supply, so
		/// explicit values win.
		/// </summary>
		private static void EnsurePopupableSettings( UIElement popupable, IDictionary<string, object> settings = null )
		{
			Popup lPopup = popupable as Popup;
			if( lPopup != null )
			{
				if( settings != null )
				{
					Type lType = lPopup.GetType();
					foreach( KeyValuePair<string, object> pair in settings )
					{
						var lProperty = lType.GetProperty( pair.Key );
						if( lProperty != null )
							lProperty.SetValue( lPopup, pair.Value );
					}

					// Placement defaults to the mouse pointer unless the caller positions the
					// popup itself with either a target or a placement mode; for example, settings
					// holding only StaysOpen still end up with MousePoint.
					if( !settings.ContainsKey( "PlacementTarget" ) && !settings.ContainsKey( "Placement" ) )
						lPopup.Placement = PlacementMode.MousePoint;
					if( !settings.ContainsKey( "AllowsTransparency" ) )
						lPopup.AllowsTransparency = true;
				}
				else
				{
					// With no settings at all, both defaults apply.
					lPopup.Placement = PlacementMode.MousePoint;
					lPopup.AllowsTransparency = true;
				}
			}
			else
			{
				ContextMenu lContextMenu = popupable as ContextMenu;
				if( lContextMenu != null )
				{
					if( settings != null )
					{
						Type lType = lContextMenu.GetType();
						foreach( KeyValuePair<string, object> pair in settings )
						{
							var lProperty = lType.GetProperty( pair.Key );
							// For a context menu a failing property set is swallowed and the loop
							// moves on to the next key, while in the Popup branch above the
							// exception propagates to the caller.
							try
							{
								if( lProperty != null )
									lProperty.SetValue( lContextMenu, pair.Value );
							}
							catch( Exception ) { }
						}

						// A ContextMenu gets only the placement default; transparency is not
						// touched here.
						if( !settings.ContainsKey( "PlacementTarget" ) && !settings.ContainsKey( "Placement" ) )
							lContextMenu.Placement = PlacementMode.MousePoint;
					}
					else
					{
						lContextMenu.Placement = PlacementMode.MousePoint;
					}
				}
			}
		}

		/// <summary>
		/// Maps the view model's Mode to a dialog object that the private ShowSelectPathDialog
		/// later shows. File and Files give an open dialog, with multi-select only for Files; Save
		/// gives a save dialog; Directory gives a folder browser titled with DisplayName. Title,
		/// filter, filter index and initial path come from the view model, and any other mode
		/// throws InvalidOperationException before anything is shown.
		/// </summary>
		private static object CreateSelectPathDialog( ISelectPathDialog viewModel )
		{
			object result;
			if( viewModel.Mode == SelectPathDialogMode.File || viewModel.Mode == SelectPathDialogMode.Files )
			{
				var dialog = new OpenFileDialog()
				{
					Title = viewModel.DisplayName,
					Multiselect = viewModel.Mode == SelectPathDialogMode.Files,
					Filter = viewModel.Filter,
					FilterIndex = viewModel.FilterIndex,
					FileName = viewModel.SelectedPath
				};

				result = dialog;
			}
			else if( viewModel.Mode == SelectPathDialogMode.Save )
			{
				var dialog = new SaveFileDialog()
				{
					Title = viewModel.DisplayName,
					Filter = viewModel.Filter,
					FilterIndex = viewModel.FilterIndex,
					FileName = viewModel.SelectedPath
				};

				result = dialog;
			}
			else if( viewModel.Mode == SelectPathDialogMode.Directory )
			{
				var dialog = new FolderBrowserDialog()
				{
					Description = viewModel.DisplayName,
					UseDescriptionForTitle = true,
					SelectedPath = viewModel.SelectedPath,
				};

				result = dialog;
			}
			else
				throw new InvalidOperationException( $"Unsupported file path select dialog mode {viewModel.Mode}" );

			return result;
		}

		/// <summary>
		/// Marked as MEF's importing constructor so the composition container can create this
		/// manager; it takes no imports.
		/// </summary>
		[ImportingConstructor]
		public CustomWindowManager()
		{

		}

		/// <summary>
		/// Shows the view models as non-modal windows one at a time: only the first is created now,
		/// and each later one is opened while the previous window is closing. An empty array makes
		/// First() throw InvalidOperationException, and with a single view model this is a plain
		/// Show with no chaining.
		/// </summary>
		public void ShowWindowSequence( Object[] viewModels, Boolean areDialogs = false, Object context = null )
		{
			var viewModel = viewModels.First();
			Window window = CreateWindow( viewModel, false, context );
			if( viewModels.Length > 1 )
			{
				RoutedEventHandler loaded = null;

				// Chaining is wired on Loaded, and the handler removes itself, so it runs once per
				// window. Handlers are stored in locals first so that the lambdas can refer to
				// themselves to unsubscribe.
				loaded = ( sender, args ) =>
				{
					Window wnd = (Window)sender;
					wnd.Loaded -= loaded;

					// Clearing MainWindow stops a chained window from being the application's main
					// window, so closing it is not subject to WPF's main-window shutdown rule.
					if( Application.Current.MainWindow == wnd )
						Application.Current.MainWindow = null;

					System.ComponentModel.CancelEventHandler closing = null;

					closing = ( s, e ) =>
					{
						Window closingWindow = (Window)s;
						closingWindow.Closing -= closing;
						// Recurses with the sub-array taken from index 1; for example, with A, B
						// and C, closing A shows B, closing B shows C, and C gets no chaining
						// handlers.
						ShowWindowSequence( viewModels.ToSubArray( 1 ), areDialogs, context );
					};

					((Window)sender).Closing += closing;
				};

				window.Loaded += loaded;
			}

			window.Show();
		}

		/// <summary>
		/// Shows an existing message box view model modally. The callback, if any, runs from the
		/// window's Closed event and receives the same view model, so it can read the result.
		/// </summary>
		public void ShowMessageBox( Object rootViewModel, IMessageBox viewModel, Action<IMessageBox> callback = null, Object context = null )
		{
			Window window = CreateWindow( viewModel, true, context );
			if( callback != null )
			{
				EventHandler closed = null;

				closed = ( s, e ) =>
				{
					Window wnd = (Window)s;
					wnd.Closed -= closed;
					callback( viewModel );
				};

				window.Closed += closed;
			}

			var owner = GetDialogParent( rootViewModel, context );
			// If the parent lookup returns this same window, Owner is left null, because WPF does
			// not allow a window to own itself.
			window.Owner = owner != window ? owner : null;
			window.ShowDialog();
		}

		/// <summary>
		/// All prompt box overloads end in the five-argument version; missing arguments become
		/// false for isMultiLine, an empty warning message and no validator.
		/// </summary>
		public String ShowPromptBox( String message, Boolean isPassword, Boolean isMultiLine )
		{
			return ShowPromptBox( message, isPassword, isMultiLine, String.Empty, null );
		}

		public String ShowPromptBox( String message, Boolean isPassword )
		{
			return ShowPromptBox( message, isPassword, String.Empty, null );
		}

		public String ShowPromptBox( String message, Boolean isPassword, String warningMessage, Predicate<String> validator )
		{
			return ShowPromptBox( message, isPassword, false, warningMessage, validator );
		}

		/// <summary>
		/// Builds the prompt through the CreatePromptBox factory with OK and Cancel buttons,
		/// configures it, shows it as a modal window and returns its Result once that call has come
		/// back.
		/// </summary>
		public String ShowPromptBox( String message, Boolean isPassword, Boolean isMultiLine, String warningMessage, Predicate<String> validator )
		{
			var promptBox = IoC.Get<CreatePromptBox>()( message, MessageBoxButton.OKCancel );

			promptBox.IsPassword = isPassword;
			promptBox.WarningMessage = warningMessage;
			promptBox.Validator = validator;
			promptBox.IsMultiLine = isMultiLine;

			ShowPromptBox( promptBox );

			return promptBox.Result;
		}

		public void ShowPromptBox( IPromptBox viewModel )
		{
			// Passes no root view model, so the owner comes from owner inference in
			// GetDialogParent.
			ShowWindowFromViewModel( null, viewModel, null, null );
		}

		/// <summary>
		/// Creates the box through the CreateMessageBox factory, shows it modally and returns
		/// GetResult() after the window has closed.
		/// </summary>
		public MessageBoxResult ShowMessageBox( Object rootViewModel, String message, String title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK, Action<IMessageBox> callback = null, Object context = null )
		{
			var viewModel = IoC.Get<CreateMessageBox>()( message, title, buttons, image, defaultResult );
			ShowMessageBox( rootViewModel, viewModel, callback, context );
			return viewModel.GetResult();
		}

		/// <summary>
		/// Same flow as the overload above, without a callback.
		/// </summary>
		public MessageBoxResult ShowMessageBox( Object rootViewModel, String message, String title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK, Object context = null )
		{
			var viewModel = IoC.Get<CreateMessageBox>()( message, title, buttons, image, defaultResult );
			ShowMessageBox( rootViewModel, viewModel, null, context );
			return viewModel.GetResult();
		}
		
		/// <summary>
		/// Builds the dialog object for the view model's mode and hands both to the private
		/// overload, which shows the dialog and fills in the view model.
		/// </summary>
		public void ShowSelectPathDialog( Object rootViewModel, ISelectPathDialog viewModel, Action<ISelectPathDialog> callback, Object context = null )
		{
			var dialog = CreateSelectPathDialog( viewModel );
			ShowSelectPathDialog( rootViewModel, viewModel, dialog, callback, context );
		}

		public void ShowSelectPathDialog( Object rootViewModel, SelectPathDialogMode mode, String title = null, String filter = null, Action<ISelectPathDialog> callback = null, Object context = null )
		{
			// Creates the picker view model through the CreateSelectPathDialog factory from mode,
			// title and filter.
			ShowSelectPathDialog( rootViewModel, IoC.Get<CreateSelectPathDialog>()( mode, title, filter ), callback, context );
		}

		/// <summary>
		/// Blocking variant that returns the selected paths, or null when the dialog result is
		/// missing or false or when no path was selected.
		/// </summary>
		public String[] ShowSelectPathDialog( Object rootViewModel, SelectPathDialogMode mode, String title = null, String filter = null, Object context = null )
		{
			var viewModel = IoC.Get<CreateSelectPathDialog>()( mode, title, filter );
			ShowSelectPathDialog( rootViewModel, viewModel, null, context );

			var selected = viewModel.Result;
			var paths = viewModel.SelectedPaths;

			if( !selected.HasValue || !selected.Value || !paths.Any() )
				return null;

			return paths;
		}

		/// <summary>
		/// Forwards to ShowWindowFromViewModel, so the view model is shown as a modal window with
		/// the callback run on close.
		/// </summary>
		public void ShowViewFromViewModel( Object rootViewModel, Object viewModel, Action<Object> callback, Object context )
		{
			ShowWindowFromViewModel( rootViewModel, viewModel, callback, context );
		}

		public void ShowPowersoftLoginBox()
		{
			// Creates the login view model through its factory and shows it modally with no root
			// view model and no callback.
			var viewModel = IoC.Get<CreatePowersoftLoginBox>()();

			ShowWindowFromViewModel( viewModel, null, null );
		}

		public void ShowAccessManagerLoginBox()
		{
			throw new NotImplementedException();
		}

		public void ShowOfflineObjectsFinder( OfflineObjFinderMode mode )
		{
			throw new NotImplementedException();
		}

		public LicenseBoxReturn ShowLicenseBox( out String unlockCode )
		{
			unlockCode = "";
			return LicenseBoxReturn.Close;
		}

		public TemplateRecentBoxReturn ShowTemplateRecentBox( TemplateRecentBoxTab tab = TemplateRecentBoxTab.BuiltIn )
		{
			throw new NotImplementedException();
		}

		public AcceptLicenseBoxReturn ShowAcceptNewLicenseBox()
		{
			return AcceptLicenseBoxReturn.Refuse;
		}

		/// <summary>
		/// Locates the view for the view model, makes sure it is a Popup or ContextMenu, binds view
		/// and view model, and then opens it through ShowPopupable. The mouse is captured on the
		/// element only after ShowPopupable has set it open.
		/// </summary>
		public override void ShowPopup( object viewModel, object context = null, IDictionary<string, object> settings = null )
		{
			UIElement view = ViewLocator.LocateForModel( viewModel, null, context );

			FrameworkElement popup = EnsurePopupable( view );

			ViewModelBinder.Bind( viewModel, popup, null );

			ShowPopupable( viewModel, popup, settings );

			popup.CaptureMouse();
		}

		#region Utility methods.

		/// <summary>
		/// Shows the dialog built by CreateSelectPathDialog with the parent from GetDialogParent,
		/// then copies the outcome into the view model: the filter index and, for open and save
		/// dialogs, all file names when the dialog returned true, or null otherwise. The callback,
		/// if given, runs right after the dialog closes. A view of any other type throws
		/// InvalidOperationException.
		/// </summary>
		private void ShowSelectPathDialog( Object rootViewModel, ISelectPathDialog viewModel, Object view, Action<ISelectPathDialog> callback, Object context )
		{
			var parent = GetDialogParent( rootViewModel, context );
			if( view is OpenFileDialog )
            {
                var dialog = (OpenFileDialog)view;
                var result = dialog.ShowDialog(parent);
                viewModel.FilterIndex = dialog.FilterIndex;
                viewModel.SetResult(result.HasValue && result.Value ? dialog.FileNames : null);
                if( callback != null )
                    callback(viewModel);
            }
			else if( view is SaveFileDialog )
			{
				var dialog = (SaveFileDialog)view;
				var result = dialog.ShowDialog( parent );
				viewModel.FilterIndex = dialog.FilterIndex;
				viewModel.SetResult( result.HasValue && result.Value ? dialog.FileNames : null );
				if( callback != null )
					callback( viewModel );
			}
			else if( view is FolderBrowserDialog )
			{
				var dialog = (FolderBrowserDialog)view;
				var result = dialog.ShowDialog( parent );
				// A folder browser has no filters, so the index is reset to 0. The result is a
				// one-element array holding the chosen folder, with null as that element when the
				// dialog was not confirmed.
				viewModel.FilterIndex = 0;
				viewModel.SetResult( new String[] { result.HasValue && result.Value ? dialog.SelectedPath : null } );
				if( callback != null )
					callback( viewModel );
			}
			else
				throw new InvalidOperationException( $"Unable to show dialog view {view}" );
		}

		/// <summary>
		/// Finds the owner for a dialog. If the root view model is IViewAware, it takes the nearest
		/// Window above its view for the given context. Otherwise, or when no such window is found,
		/// it falls back to Caliburn.Micro's InferOwnerOf with no window excluded.
		/// </summary>
		private Window GetDialogParent( object rootViewModel, object context )
		{
			Window parent = null;

			var aware = rootViewModel as IViewAware;
			if( aware != null )
				parent = VisualTreeHelper.FindParent<Window>( aware.GetView( context ) as DependencyObject, null, -1 );

            return parent ?? ( GetParentWindow( null ));
		}

		/// <summary>
		/// Mostra un popupable collegato alla visualizzazione.
		/// </summary>
		/// <remarks>
		/// Sottoclassale per personalizzare la messa in scena del popup.
		/// </remarks>
		/// <param name="viewModel"></param>
		/// <param name="popupable"></param>
		/// <param name="settings"></param>
		protected virtual void ShowPopupable( Object viewModel, FrameworkElement popupable, IDictionary<string, object> settings = null )
		{
			// Settings are applied first, so placement and transparency are in place before the
			// element is opened below.
			EnsurePopupableSettings( popupable, settings );

			// The Culture binding is added only when the view model is ILocalized and the element
			// has no Culture binding yet, so a binding declared in the view is kept.
			ILocalized localizedModel = viewModel as ILocalized;
			if( localizedModel != null && !ConventionManager.HasBinding( popupable, Localization.CultureProperty ) )
				popupable.SetBinding( Localization.CultureProperty, nameof( localizedModel.Culture ) );

			var activable = viewModel as IActivate;
			var deactivable = viewModel as IDeactivate;

			// Activation handlers are attached before IsOpen is set, so the first Opened event
			// already activates the view model. Closed deactivates with true, which in
			// Caliburn.Micro asks for a close rather than a plain deactivation.
			if( popupable is ContextMenu )
			{
				var contextMenu = (ContextMenu)popupable;
				if( activable != null )
					contextMenu.Opened += ( s, e ) => { activable.Activate(); };
				if( deactivable != null )
					contextMenu.Closed += ( s, e ) => { deactivable.Deactivate( true ); };

				contextMenu.IsOpen = true;
			}
			else if( popupable is Popup )
			{
				var popup = (Popup)popupable;
				if( activable != null )
					popup.Opened += ( s, e ) => { activable.Activate(); };
				if( deactivable != null )
					popup.Closed += ( s, e ) => { deactivable.Deactivate( true ); };

				popup.IsOpen = true;
			}
			else
				LogManager.GetLog( GetType() ).Warn( $"The specified view {popupable} is not supported" );
		}

		/// <summary>
		/// Assicura che la visualizzazione sia incapsulata in un popupable.
		/// <para>
		/// Se non lo è, la imposta come contenuto di un popup.
		/// </para>
		/// </summary>
		/// <param name="view"></param>
		/// <returns>Ritorna la visualizzazione come istanza di <see cref="FrameworkElement"/>.</returns>
		protected FrameworkElement EnsurePopupable( UIElement view )
		{
			// A ContextMenu or an existing Popup is returned as it is.
			var contextMenu = view as ContextMenu;
			if( contextMenu != null )
				return contextMenu;

			var popup = view as Popup;
			if( popup == null )
			{
				// StaysOpen false lets the wrapper close when the user clicks outside it. Marking
				// it as generated tells Caliburn.Micro that the Popup is a framework wrapper
				// rather than the located view.
				popup = new Popup()
				{
					Child = view,
					StaysOpen = false,
				};

				popup.SetValue( View.IsGeneratedProperty, true );
			}

			return popup;
		}

		/// <summary>
		/// Thin wrapper over Caliburn.Micro's InferOwnerOf; GetDialogParent calls it with null.
		/// </summary>
		private Window GetParentWindow(Window window = null)
        {
            return InferOwnerOf(window);

        }
        #endregion

        /// <summary>
        /// Crea il contenitore per il <paramref name="viewModel"/>.
        /// <para>
        /// In questo metodo viene realizzato l'assolvimento dell'interfaccia <see cref="ILocalized"/>.
        /// </para>
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Page CreatePage( Object viewModel, Object context, IDictionary<string, object> settings )
		{
			// The base page is built first, and the Culture binding is then added only when the
			// view model is ILocalized and the page has none yet.
			Page page = base.CreatePage( viewModel, context, settings );

			ILocalized localized = viewModel as ILocalized;
			if( localized != null && !ConventionManager.HasBinding( page, Localization.CultureProperty ) )
				page.SetBinding( Localization.CultureProperty, nameof( localized.Culture ) );

			return page;
		}

		/// <summary>
		/// Crea il contenitore per il <paramref name="viewModel"/>.
		/// <para>
		/// In questo metodo viene realizzato l'assolvimento dell'interfaccia <see cref="ILocalized"/>.
		/// </para>
		/// </summary>
		/// <param name="viewModel"></param>
		/// <param name="isDialog"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		protected override System.Windows.Window CreateWindow( object viewModel, Boolean isDialog, Object context, IDictionary<string, object> settings = null )
		{
			// Bindings are added only where the created window has none for that property, so
			// bindings from the view itself are kept. For an ILocalized view model, both Culture
			// and FlowDirection bind to its Culture, the latter through
			// CultureToFlowDirectionConverter, so a change of culture updates both.
			Window window = base.CreateWindow( viewModel, isDialog, context, settings );

			ILocalized localized = viewModel as ILocalized;
			if( localized != null )
			{
				if( !ConventionManager.HasBinding( window, Localization.CultureProperty ) )
					window.SetBinding( Localization.CultureProperty, nameof( localized.Culture ) );

				if( !ConventionManager.HasBinding( window, FrameworkElement.FlowDirectionProperty ) )
					window.SetBinding( FrameworkElement.FlowDirectionProperty, new System.Windows.Data.Binding( nameof( localized.Culture ) ) { Converter = CultureToFlowDirectionConverter.Default } );
			}

			// For IHaveImageResource view models, the window icon binds to ImageUri through
			// UriToImageSourceConverter.
			IHaveImageResource resource = viewModel as IHaveImageResource;
			if( resource != null && !ConventionManager.HasBinding( window, Window.IconProperty ) )
				window.SetBinding( Window.IconProperty, "ImageUri", UriToImageSourceConverter.Default, null, System.Windows.Data.BindingMode.Default );

			return window;
		}
		
		/// <summary>
		/// Creates the box through the CreateAdvancedMessageBox factory, shows it modally without a
		/// callback and returns its result once the window has closed.
		/// </summary>
		public AdvancedMessageBoxResult ShowAdvancedMessageBox( Object rootViewModel, String message, String title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK, Object context = null )
		{
			var viewModel = IoC.Get<CreateAdvancedMessageBox>()( message, title, buttons, image, defaultResult );

			ShowAdvancedMessageBox( rootViewModel, viewModel, null, context );

			return viewModel.GetResult();
		}
		
		/// <summary>
		/// Builds the desync view model through its factory; the cast throws InvalidCastException
		/// if the factory returns something that is not an IAdvancedWindow.
		/// </summary>
		public void ShowDesynchWindow( Object rootViewModel, Object item, String title = null )
		{
			var viewModel = IoC.Get<CreateDesyncCloudWindow>()( item, title );
			ShowDesynchWindow( rootViewModel, (IAdvancedWindow)viewModel, null, null );
		}

		public void ShowDesynchWindow( Object rootViewModel, IAdvancedWindow viewModel, Action<IAdvancedWindow> callback, Object context )
		{
			ShowWindowFromViewModel( rootViewModel, viewModel, callback, context );
		}

		/// <summary>
		/// Shows the view model with no root view model, so the owner is inferred.
		/// </summary>
		public void ShowWindowFromViewModel<T>( T viewModel, Action<T> callback = null, Object context = null )
		{
			ShowWindowFromViewModel( null, viewModel, callback, context );
		}

		/// <summary>
		/// Main path for modal windows. A null view model returns at once without showing anything
		/// or calling the callback. Everything else runs through Execute.OnUIThread, so a call from
		/// a worker thread still creates and shows the window on the UI thread.
		/// </summary>
		public void ShowWindowFromViewModel<T>( Object rootViewModel, T viewModel, Action<T> callback = null, Object context = null )
		{
			if( viewModel == null )
				return;

			Execute.OnUIThread( () =>
			{
				// The cursor is set to Arrow while the modal dialog is open, and the handle is
				// disposed when ShowDialog returns.
				using( var cursors = CursorHandler.SetCursor( System.Windows.Input.Cursors.Arrow ) )
				{

					Window window = CreateWindow( viewModel, true, context );

					if( callback != null )
					{
						EventHandler closed = null;

						// The Closed handler unsubscribes itself before calling back, so the
						// callback runs once, after the window has closed.
						closed = ( s, e ) =>
						{
							Window wnd = (Window)s;
							wnd.Closed -= closed;
							callback( viewModel );
						};
						window.Closed += closed;
					}

					window.Owner = GetDialogParent( rootViewModel, context );
					window.ShowDialog();
				}
			} );
		}

		/// <summary>
		/// Builds the view model through the CreateAdvancedMessageBox factory and shows it through
		/// the overload below.
		/// </summary>
		public void ShowAdvancedMessageBox( Object rootViewModel, String message, String title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK, Action<IAdvancedMessageBox> callback = null, Object context = null )
		{
			ShowAdvancedMessageBox( rootViewModel, IoC.Get<CreateAdvancedMessageBox>()( message, title, buttons, image, defaultResult ), callback, context );
		}

		/// <summary>
		/// Shows the advanced box modally with the owner from GetDialogParent. The callback runs
		/// once from Closed and gets the view model to read its result.
		/// </summary>
		public void ShowAdvancedMessageBox( Object rootViewModel, IAdvancedMessageBox viewModel, Action<IAdvancedMessageBox> callback = null, Object context = null )
		{
			Window window = CreateWindow( viewModel, true, context );
			if( callback != null )
			{
				EventHandler closed = null;

				closed = ( s, e ) =>
				{
					Window wnd = (Window)s;
					wnd.Closed -= closed;
					callback( viewModel );
				};
				window.Closed += closed;
			}

			window.Owner = GetDialogParent( rootViewModel, context );
			window.ShowDialog();
		}

		/// <summary>
		/// Explicit interface version of the blocking picker. A missing, false or empty outcome,
		/// including null paths, yields a result that carries only the filter; otherwise the result
		/// also carries the filter index and the paths.
		/// </summary>
		SelectedPathDialogResult IWindowManagerEx.ShowSelectPathDialog( Object rootViewModel, SelectPathDialogMode mode, String title, String filter, Object context )
		{
			var viewModel = IoC.Get<CreateSelectPathDialog>()( mode, title, filter );
			ShowSelectPathDialog( rootViewModel, viewModel, null, context );

			var selected = viewModel.Result;
			var paths = viewModel.SelectedPaths;

			if( !selected.HasValue || !selected.Value || paths == null || !paths.Any() )
				return new SelectedPathDialogResult( viewModel.Filter );

			return new SelectedPathDialogResult( viewModel.Filter, viewModel.FilterIndex, paths );
		}
		
		public AdvancedMessageBoxResult ShowDesyncMessageBox( Object rootViewModel, String message, String title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK, Object context = null )
		{
			throw new NotImplementedException();
		}
		
		public MessageBoxResult ShowLoginBox( Object rootViewModel, String message, System.Net.NetworkCredential credentials, String title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK, Object context = null )
		{
			throw new NotImplementedException();
		}
		
		public AutoUpdateMessageBoxResult ShowAutoUpdateMessageBox( IEnumerable<PowersoftSDK.AutoUpdate.VersionDetails> versions )
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Creates the exception box view model through its factory and shows it modally, with the
		/// owner inferred because no root view model is given.
		/// </summary>
		public void ShowExceptionBox( Exception ex, String title = null, String message = null )
		{
			var lViewModel = IoC.Get<CreateExceptionBox>()( ex, title, message );

			ShowWindowFromViewModel( lViewModel, null, null );
		}
		
		public CardedMessageBox.CardedMessageBoxResult ShowCardedMessageBox( string title = null, string message = null, List<CardedMessageBox.CardedMessageBoxCard> cards = null, string confirmButton = null, string confirmedResult = null )
		{
			throw new NotImplementedException();
		}

	}

}
