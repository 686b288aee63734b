/*
 * Lets a parent pass an AutoTradeViewModelBase through the ViewModel dependency property, which
 * starts as null. The code-behind adds no logic and does not set its DataContext from it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Expression.Interactivity.Core;
using TradeEA.Client.ViewModels;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for LimitsControl.xaml
    /// </summary>
    public partial class LimitsControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof (AutoTradeViewModelBase), typeof (LimitsControl), new PropertyMetadata(default (AutoTradeViewModelBase)));

        public AutoTradeViewModelBase ViewModel
        {
            get { return (AutoTradeViewModelBase) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty,value); }
        }

        public LimitsControl()
        {
            InitializeComponent();
        }
    }
}
