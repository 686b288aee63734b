/*
 * Exposes bindable Amount, IntervalPayout and Currency for a profit display and switches its
 * template to the SecondControl resource.
 */
namespace TradeEA.Client.Views.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    using TradePlugin.Proxy.Data;

    public partial class ProfitPanel : UserControl
    {
        public static readonly DependencyProperty AmountProperty =
            DependencyProperty.Register("Amount", typeof(double), typeof(ProfitPanel), new PropertyMetadata(0d));

        public static readonly DependencyProperty IntervalPayoutProperty =
            DependencyProperty.Register(
                "IntervalPayout",
                typeof(IntervalPayout),
                typeof(ProfitPanel),
                new PropertyMetadata());

        public static readonly DependencyProperty CurrencyProperty = DependencyProperty.Register(
            "Currency",
            typeof(string),
            typeof(ProfitPanel),
            new PropertyMetadata());

        public ProfitPanel()
        {
            this.InitializeComponent();
            // The template lookup must come after InitializeComponent, because that call is what
            // fills Resources from the XAML. The lookup replaces whatever template the control had
            // before.
            this.Template = (ControlTemplate)this.Resources["SecondControl"];
        }

        public double Amount
        {
            get
            {
                return (double)this.GetValue(AmountProperty);
            }

            set
            {
                this.SetValue(AmountProperty, value);
            }
        }

        public IntervalPayout IntervalPayout
        {
            get
            {
                return (IntervalPayout)this.GetValue(IntervalPayoutProperty);
            }

            set
            {
                this.SetValue(IntervalPayoutProperty, value);
            }
        }

        public string Currency
        {
            get
            {
                return (string)this.GetValue(CurrencyProperty);
            }

            set
            {
                this.SetValue(CurrencyProperty, value);
            }
        }
    }
}
