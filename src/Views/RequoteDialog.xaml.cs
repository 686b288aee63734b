using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using TradeEA.Client.ViewModels;

namespace TradeEA.Client.Views
{
    public partial class RequoteDialog
    {
        public RequoteDialog(RequoteDialogViewModel viewModel)
        {
            // The main window must be a MainWindow, or the cast throws. The hide task is not
            // awaited.
            viewModel.RequestClose += (s, e) => DialogManager.HideMetroDialogAsync((MainWindow)Application.Current.MainWindow, this);
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
