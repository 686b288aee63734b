/*
 * Holds the inputs of a labelled numeric editor: an AmountInfo, a label and a double Value that
 * defaults to zero. The code-behind only registers these dependency properties; it does not check
 * Value against AmountInfo or react when either changes.
 */
using System.Windows;
using Client.GUI.Base;
using Client.GUI.Base.Wpf;
using TradePlugin.Proxy.Data;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for NumericUpDownHelper.xaml
    /// </summary>
    public partial class NumericUpDownHelper
    {
        public static readonly DependencyProperty AmountInfoProperty = DependencyProperty.Register("AmountInfo", typeof(AmountInfo), typeof(NumericUpDownHelper));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(NumericUpDownHelper));
        /// <summary>
        /// The default is written as 0D because the registered type is double; an int literal would
        /// not match that type and registration would fail.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDownHelper), new PropertyMetadata(0D));

        public AmountInfo AmountInfo
        {
            get { return (AmountInfo) GetValue(AmountInfoProperty); }
            set { SetValue(AmountInfoProperty, value); }
        }

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public double Value
        {
            get { return (double) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public NumericUpDownHelper()
        {
            InitializeComponent();
        }
    }
}
