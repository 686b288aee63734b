/*
 * Shows a trade's progress as a percentage Value driven by the TradeViewModel in Model, animated
 * from the already-elapsed share up to 100 over the remaining time. For example, 30 seconds
 * elapsed of a 120-second interval starts Value at 25 and animates it to 100 over the remaining 90
 * seconds.
 */
namespace TradeEA.Client.Views.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using global::Client.GUI.Base.Data;
    using global::Client.GUI.Base.Extensions;
    using global::Client.GUI.Base.Models;

    using NLog;

    using TradeEA.Client.ViewModels;

    using TradePlugin.Proxy.Data;

    /// <summary>
    /// Interaction logic for ProgressBlock.xaml
    /// </summary>
    public partial class ProgressBlock : UserControl
    {
        private static readonly Logger Logger = LogManager.GetLogger("GUI." + typeof(ProgressBlock).Name);


        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model",
            typeof(TradeViewModel),
            typeof(ProgressBlock),
            new PropertyMetadata());

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(ProgressBlock), new PropertyMetadata(0D));

        public ProgressBlock()
        {
            // The handler is attached before InitializeComponent. Model must be set by the time
            // Loaded fires, because OnLoaded reads it without a null check.
            this.Loaded += this.OnLoaded;
            this.InitializeComponent();
            this.Template = (ControlTemplate)this.Resources["SecondControlTemplate"];
        }

        public TradeViewModel Model
        {
            get
            {
                return (TradeViewModel)this.GetValue(ModelProperty);
            }

            set
            {
                this.SetValue(ModelProperty, value);
            }
        }

        public double Value
        {
            get
            {
                return (double)this.GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Elapsed as a share of the whole interval, scaled to 0–100.
            this.Value = this.Model.Elapsed.TotalSeconds / this.Model.Interval.TotalSeconds * 100;
            // With negative remaining time, the computed Value is kept as is and no animation
            // runs.
            if (this.Model.Remaining.Ticks < 0)
            {
                return;
            }

            var animation = new DoubleAnimation { From = this.Value, To = 100, Duration = this.Model.Remaining };
            this.BeginAnimation(ValueProperty, animation);
        }
    }
}
