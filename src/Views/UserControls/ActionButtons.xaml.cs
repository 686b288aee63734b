/*
 * Holds the inputs for a pair of trade-action buttons as dependency properties: the action type, a
 * command, an optional label prefix and a current price that defaults to zero. The class itself
 * only stores these values and sets nothing on child controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Client.GUI.Base.Extensions;
using Shared.Public;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for ActionButtons.xaml
    /// </summary>
    public partial class ActionButtons
    {        
        /// <summary>
        /// Registered without metadata, so the value starts at the enum's default and no callback
        /// runs when it changes.
        /// </summary>
        public static readonly DependencyProperty TradeActionTypeProperty = DependencyProperty.Register("TradeActionType", typeof(TradeActionType), typeof(ActionButtons));
        /// <summary>
        /// The default must be written as 0M; a plain int 0 would not match the registered decimal
        /// type and registration would fail.
        /// </summary>
        public static readonly DependencyProperty CurrentPriceProperty = DependencyProperty.Register("CurrentPrice", typeof(decimal), typeof(ActionButtons),new PropertyMetadata(0M));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ActionButtons));
        public static readonly DependencyProperty PrefixProperty = DependencyProperty.Register("Prefix", typeof(string), typeof(ActionButtons));

        public TradeActionType TradeActionType
        {
            get { return (TradeActionType) GetValue(TradeActionTypeProperty); }
            set { SetValue(TradeActionTypeProperty, value); }
        }

        public decimal CurrentPrice
        {
            get { return (decimal) GetValue(CurrentPriceProperty); }
            set { SetValue(CurrentPriceProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Prefix
        {
            get { return (string) GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }

        public ActionButtons()
        {
            InitializeComponent();
        }
    }
}
