using System.ComponentModel;
using System.Windows;
using TradeEA.Client.ViewModels;

namespace TradeEA.Client.Views
{
    public partial class MainWindow
    {
        private readonly IMainWindowViewModel _viewModel;

        public MainWindow(IMainWindowViewModel viewModel)
        {
            _viewModel = viewModel;
            // DataContext is set before InitializeComponent, so the XAML bindings find the view
            // model from the start.
            DataContext = viewModel;
            InitializeComponent();
            // Runs once the window is loaded, not in the constructor. CanExecute is not asked.
            Loaded += (s, e) => _viewModel.WindowLoading.Execute(null);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The window stays open while the close rule forbids it.
            e.Cancel = !_viewModel.WindowClosing.CanExecute(null);
            // Only CanExecute is asked; WindowClosing itself is not executed here.
            base.OnClosing(e);
        }
    }
}
