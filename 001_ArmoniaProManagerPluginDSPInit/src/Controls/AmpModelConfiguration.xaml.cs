/*
 * Provides the bindable state of a model-and-configuration picker for one amplifier slot. It keeps
 * a list of configurations that can be offered, plus the selection indexes. A change to Model,
 * AmplifiersConnected or ReadOnly rebuilds that list through updateItems. A slot is active only
 * while Index is below AmplifiersConnected. When the picker is editable, its configuration choices
 * come from a static table keyed by amplifier count, then by model. When it is read-only, every
 * configuration value is listed, so that any stored value can be shown.
 */
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace ArmoniaProManager.Plugin.DSPInit.Controls
{
    /// <summary>
    /// Interaction logic for AmpModelConfiguration.xaml
    /// </summary>
    public partial class AmpModelConfiguration : UserControl
    {
        /// <summary>
        /// ConfigurationText and ModelText are plain stored strings with no change callback, so
        /// setting them never rebuilds the list.
        /// </summary>
        public static readonly DependencyProperty ConfigurationTextProperty = DependencyProperty.Register("ConfigurationText", typeof(string), typeof(AmpModelConfiguration));
        public string ModelText
        {
            get
            {
                return (string)GetValue(ModelTextProperty);
            }
            set
            {
                SetValue(ModelTextProperty, value);
            }
        }

        public string ConfigurationText
        {
            get
            {
                return (string)GetValue(ConfigurationTextProperty);
            }
            set
            {
                SetValue(ConfigurationTextProperty, value);
            }
        }
        /// <summary>
        /// Model binds two-way by default. Each change rebuilds the configuration list and, when
        /// editable, resets the configuration selection.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(LotosAmpModelsEnum?), typeof(AmpModelConfiguration), new FrameworkPropertyMetadata(OnModelChanged) { BindsTwoWayByDefault = true });
        /// <summary>
        /// Configuration binds two-way but has no callback. This class never writes it, so it is
        /// only set through binding.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(LotosAmpConfigurationsEnum?), typeof(AmpModelConfiguration), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });
        public static readonly DependencyProperty ModelTextProperty = DependencyProperty.Register("ModelText", typeof(string), typeof(AmpModelConfiguration));
        /// <summary>
        /// A change to the connected-amplifier count can turn this slot on or off, so the callback
        /// recomputes both selection indexes and the list.
        /// </summary>
        public static readonly DependencyProperty AmplifiersConnectedProperty = DependencyProperty.Register("AmplifiersConnected", typeof(int), typeof(AmpModelConfiguration),new PropertyMetadata(OnAmplifierConnectedChanged));
        /// <summary>
        /// Index is compared with AmplifiersConnected to decide whether this slot's pickers are
        /// active.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(AmpModelConfiguration));
        public static readonly DependencyProperty ConfigurationSelectionIndexProperty = DependencyProperty.Register("ConfigurationSelectionIndex", typeof(int), typeof(AmpModelConfiguration));
        /// <summary>
        /// A selection index of -1 means nothing is selected, which is the state used while the
        /// slot is inactive.
        /// </summary>
        public static readonly DependencyProperty ModelSelectionIndexProperty = DependencyProperty.Register("ModelSelectionIndex", typeof(int), typeof(AmpModelConfiguration));
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(BindableCollection<LotosAmpConfigurationsEnum>), typeof(AmpModelConfiguration));
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(AmpModelConfiguration),new PropertyMetadata(OnReadOnlyChanged));
        /// <summary>
        /// This table is loaded once by the static constructor and shared by every instance. It is
        /// indexed first by amplifier count and then by model, and its keys are the allowed
        /// configurations.
        /// </summary>
        private static readonly LotoConfigurations m_combo;

        static AmpModelConfiguration()
        {
            m_combo = Utils.GetLotoConfigurations();
        }

        public AmpModelConfiguration()
        {

            InitializeComponent();
            // Each instance needs its own collection. The property has no default value, so
            // without this line updateItems would call Clear on null.
            Items = new BindableCollection<LotosAmpConfigurationsEnum>();
            ModelSelectionIndex = -1;
        }

        public LotosAmpModelsEnum? Model
        {
            get
            {
                return (LotosAmpModelsEnum?)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        public LotosAmpConfigurationsEnum? Configuration
        {
            get
            {
                return (LotosAmpConfigurationsEnum?)GetValue(ConfigurationProperty);
            }
            set
            {
                SetValue(ConfigurationProperty, value);
            }
        }

        public int AmplifiersConnected
        {
            get
            {
                return (int)GetValue(AmplifiersConnectedProperty);
            }
            set
            {
                SetValue(AmplifiersConnectedProperty, value);
            }
        }
        public int Index
        {
            get
            {
                return (int)GetValue(IndexProperty);
            }
            set
            {
                SetValue(IndexProperty, value);
            }
        }
        private int ConfigurationSelectionIndex
        {
            get
            {
                return (int)GetValue(ConfigurationSelectionIndexProperty);
            }
            set
            {
                SetValue(ConfigurationSelectionIndexProperty, value);
            }
        }
        private int ModelSelectionIndex
        {
            get
            {
                return (int)GetValue(ModelSelectionIndexProperty);
            }
            set
            {
                SetValue(ModelSelectionIndexProperty, value);
            }
        }
        private BindableCollection<LotosAmpConfigurationsEnum> Items
        {
            get
            {
                return (BindableCollection<LotosAmpConfigurationsEnum>)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return (bool)GetValue(ReadOnlyProperty);
            }
            set
            {
                SetValue(ReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// The list is cleared first, so an inactive slot or a null Model leaves it empty rather
        /// than stale.
        /// </summary>
        private void updateItems()
        {
            Items.Clear();

            if (!areComboboxEnabled() || !Model.HasValue)
            {
                return;
            }
            if (ReadOnly)
            {
                Items.AddRange(Enum.GetValues(typeof(LotosAmpConfigurationsEnum)).Cast<LotosAmpConfigurationsEnum>());
            }
            else
            {
                // The allowed configurations depend on both how many amplifiers are connected and
                // which model is selected.
                Items.AddRange(m_combo[AmplifiersConnected][Model.Value].Keys);
            }
        }

        /// <summary>
        /// The slot is active when Index is below the count. For example, with 2 amplifiers
        /// connected, Index 0 and Index 1 are active and Index 2 is not.
        /// </summary>
        private bool areComboboxEnabled()
        {
            return this.AmplifiersConnected > Index;
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as AmpModelConfiguration;
            if (c == null)
            {
                return;
            }
            c.updateItems();
            if (!c.ReadOnly)
            {
                // When editable, the configuration selection resets to the first item, or to -1
                // when the slot is inactive. Read-only mode keeps whatever selection it already
                // had.
                c.ConfigurationSelectionIndex = c.areComboboxEnabled() ? 0 : -1;
            }
        }


        private static void OnAmplifierConnectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as AmpModelConfiguration;
            if (c == null)
            {
                return;
            }
            // An active slot keeps its model selection, but -1 is raised to 0. For example, when
            // the count goes from 2 to 3, slot 2 moves from -1 to the first model. This runs
            // before updateItems, which only reads Model and the count.
            c.ModelSelectionIndex = c.areComboboxEnabled() ? Math.Max(c.ModelSelectionIndex, 0) : -1;
            c.updateItems();

            if (!c.ReadOnly)
            {
                c.ConfigurationSelectionIndex = c.areComboboxEnabled() ? 0 : -1;
            }
        }

        /// <summary>
        /// Switching ReadOnly only swaps the list source. Neither selection index is touched.
        /// </summary>
        private static void OnReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as AmpModelConfiguration;
            if (c == null)
            {
                return;
            }
            c.updateItems();
        }

    }
}
