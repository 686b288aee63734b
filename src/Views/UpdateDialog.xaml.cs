/*
 * Shows an UpdateViewModel in a metro dialog and hides the dialog from the application's main
 * window whenever the view model raises RequestClose.
 */
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using TradeEA.Client.ViewModels;

namespace TradeEA.Client.Views
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog
    {
        public UpdateDialog(UpdateViewModel viewModel)
        {
            viewModel.RequestClose += (s, e) => Close();

            InitializeComponent();
            DataContext = viewModel;
        }

        private void Close()
        {
            DialogManager.HideMetroDialogAsync((MainWindow)Application.Current.MainWindow, this);
        }
    }
}
