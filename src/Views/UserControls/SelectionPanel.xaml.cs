/*
 * Gives its XAML an IActionViewModel through the ViewModel dependency property and hides
 * TypeControl from the start.
 */
namespace TradeEA.Client.Views.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    using global::Client.GUI.Base.Data;

    using TradeEA.Client.ViewModels;

    /// <summary>
    /// Interaction logic for SelectionPanel.xaml
    /// </summary>
    public partial class SelectionPanel : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                "ViewModel",
                typeof(IActionViewModel),
                typeof(SelectionPanel),
                new PropertyMetadata(default(IActionViewModel)));

        public SelectionPanel()
        {
            this.InitializeComponent();
            // TypeControl is collapsed as soon as the XAML is loaded, so this panel never shows it
            // unless something else changes its visibility later.
            this.TypeControl.Visibility = Visibility.Collapsed;
        }

        public IActionViewModel ViewModel
        {
            get
            {
                return (IActionViewModel)this.GetValue(ViewModelProperty);
            }

            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }
    }
}
