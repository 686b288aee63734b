/*
 * Wraps a labelled ComboBox that tries to keep the user's choice when ItemsSource is replaced.
 * Each selection is remembered in _previousSelectedItem. When ItemsSource changes, SelectSomething
 * reselects an equal item if the new list has one, and otherwise queues a selection of the first
 * item on the dispatcher. The box is disabled when it holds one item or none, and once the control
 * is loaded the logger is renamed with its Name.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Client.GUI.Base.Extensions;
using NLog;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for ComboBoxPanel.xaml
    /// </summary>
    public partial class ComboBoxPanel
    {
        /// <summary>
        /// Replaced in OnLoaded with a logger that includes the control's Name.
        /// </summary>
        private Logger _logger = LogManager.GetLogger("ComboBoxPanel");
        private object _previousSelectedItem;

        public ComboBoxPanel()
        {
            InitializeComponent();
            // Set here, so it overrides the registered default of 0.
            ComboBoxWidth = 120;

            ItemsSourceProperty.AddValueChangedHandler(this, ItemsSourceChanged);
            ComboBox.SelectionChanged += ComboBoxOnSelectionChanged;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _logger = LogManager.GetLogger("ComboBoxPanel " + Name);
        }

        private void ComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // Events that only remove items, such as a cleared list, leave the remembered item in
            // place so it can be restored later.
            if(args.AddedItems.Count > 0)
                _previousSelectedItem = args.AddedItems[0];
        }

        private void ItemsSourceChanged(object sender, EventArgs eventArgs)
        {
            if(ItemsSource == null)
                return;
            
            _logger.Debug("Items: " + string.Join(", ",ItemsSource.Cast<object>()));
            SelectSomething();

            // With 0 or 1 items there is nothing to choose, so the box is enabled only for 2 or
            // more.
            ComboBox.IsEnabled = ComboBox.Items.Count > 1;
        }

        private void SelectSomething()
        {
            if (_previousSelectedItem != null)
            {
                // Matching calls Equals on the remembered item, so a different but equal object in
                // the new list still counts as a match.
                var resultItem = ComboBox.Items.Cast<object>().FirstOrDefault(_previousSelectedItem.Equals);

                if (resultItem != null)
                {
                    // Clearing first turns the next assignment into a real change even if the box
                    // already held this item.
                    ComboBox.SelectedItem = null;
                    ComboBox.SelectedItem = resultItem;
                }
            }

            // Reached when nothing was remembered or no equal item exists in a non-empty list.
            if (ComboBox.SelectedIndex == -1 && ComboBox.Items.Count > 0)
            {
                _logger.Debug("Selecting first item");

                // Sets this control's own SelectedItem rather than the inner ComboBox's, and
                // queues it on the dispatcher instead of running it now.
                Action action = () => SelectedItem = ComboBox.Items.Cast<object>().First();
                Dispatcher.BeginInvoke(action);
            }
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof (string), typeof (ComboBoxPanel), new PropertyMetadata(default(string)));


        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof (IEnumerable), typeof (ComboBoxPanel),
            new PropertyMetadata(default(IEnumerable)));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof (object), typeof(ComboBoxPanel));

        public  object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty,value); }
        }

        public static readonly DependencyProperty ComboBoxWidthProperty = DependencyProperty.Register("ComboBoxWidth", typeof (int), typeof (ComboBoxPanel), new PropertyMetadata(0));

        public int ComboBoxWidth
        {
            get { return (int) GetValue(ComboBoxWidthProperty); }
            set { SetValue(ComboBoxWidthProperty, value); }
        }
    }
}
