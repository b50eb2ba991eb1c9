/*
 * Wraps a macro action for binding to a list row. The row's name comes from the action, and its
 * state is read from the macro each time it is asked for. Any property change the macro raises is
 * passed on as a change of that state.
 */
using System.ComponentModel;
using ArmoniaProManager.Plugin.DSPInit.Device;
using Caliburn.Micro;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    /// <summary>
    /// One row of the initialization list: an action of a macro, its device and its state while the macro plays.
    /// </summary>
    public class ActionViewModel : PropertyChangedBase
    {
        private readonly Macro m_macro;
        private readonly MacroAction m_action;

        public ActionViewModel(Macro macro, MacroAction action, DeviceViewModel device = null)
        {
            m_macro = macro;
            m_action = action;
            var deviceAction = action as IDeviceAction;
            // A device passed in takes precedence. Otherwise the device comes from the action when
            // it implements IDeviceAction; if not, Device stays null.
            Device = device ?? (deviceAction != null ? deviceAction.Device : null);
            m_macro.PropertyChanged += OnMacroPropertyChanged;
        }

        public DeviceViewModel Device { get; private set; }

        public string Name
        {
            get { return m_action.Name; }
        }

        public MacroActionState MacroActionState
        {
            get { return m_macro.GetActionState(m_action); }
        }

        private void OnMacroPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every macro change, whatever property it names, refreshes MacroActionState, because
            // the state is never stored here.
            NotifyOfPropertyChange(() => MacroActionState);
        }
    }
}
