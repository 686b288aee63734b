/*
 * Hosts an editing copy of the user's settings inside a metro dialog. On load it copies
 * OneClickEnabled and TopmostType from the view model into its own dependency properties, which
 * the XAML can bind to. Save builds a new Settings object from those two properties, assigns it to
 * the view model and hides the dialog. Cancel only hides the dialog, so edits reach the view model
 * only through Save.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Client.GUI.Base.Data;
using Microsoft.Expression.Interactivity.Core;
using MahApps.Metro.Controls.Dialogs;
using TradeEA.Client.ViewModels;

namespace TradeEA.Client.Views
{
    public partial class SettingsControl
    {
        private readonly ISettingsViewModel _viewModel;

        /// <summary>
        /// Lists every TopmostType enum value as the choices for a picker; the array is rebuilt on
        /// each read.
        /// </summary>
        public TopmostType[] TopmostTypes { get { return Enum.GetValues(typeof(TopmostType)).Cast<TopmostType>().ToArray(); } }

        public static readonly DependencyProperty TopmostTypeProperty = DependencyProperty.Register("TopmostType",    typeof(TopmostType), typeof (SettingsControl), new PropertyMetadata(default(TopmostType)));
        public static readonly DependencyProperty OneClickEnabledProperty = DependencyProperty.Register("OneClickEnabled",    typeof(bool), typeof (SettingsControl), new PropertyMetadata(false));

        public TopmostType TopmostType
        {
            get { return (TopmostType)GetValue(TopmostTypeProperty); }
            set { SetValue(TopmostTypeProperty,value); }
        }

        public bool OneClickEnabled
        {
            get { return (bool) GetValue(OneClickEnabledProperty); }
            set { SetValue(OneClickEnabledProperty,value); }
        }

        public ICommand Save { get; private set; }

        public ICommand Cancel { get; private set; }

        public SettingsControl(ISettingsViewModel vm)
        {
            _viewModel = vm;
            Save = new ActionCommand(OnSave);
            Cancel = new ActionCommand(OnCancel);
            // Settings are read in OnLoaded rather than here, so each time the control is loaded
            // it starts again from the view model's current values.
            Loaded += OnLoaded;
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var settings = _viewModel.Settings;
            OneClickEnabled = settings.OneClickEnabled;
            TopmostType = settings.TopmostType;
        }

        private void OnCancel()
        {
            // The main window must be a MainWindow; the cast throws otherwise.
            DialogManager.HideMetroDialogAsync((MainWindow) Application.Current.MainWindow, this);
        }

        private void OnSave()
        {
            // Only these two members are set, so any other Settings members keep their defaults in
            // the new object.
            var settings = new Settings {OneClickEnabled = OneClickEnabled, TopmostType = TopmostType};
            _viewModel.Settings = settings;
            DialogManager.HideMetroDialogAsync((MainWindow)Application.Current.MainWindow, this);
        }
    }
}
