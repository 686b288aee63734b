/*
 * Wraps a numeric up/down editor with bindable label, range, step, value, tooltip, help text and a
 * percent-format flag, and snaps the value to a grid of allowed values. When Minimum, Maximum or
 * Interval changes, the grid Minimum, Minimum+Interval, ... up to Maximum is rebuilt and the
 * current value is rechecked against it. Any value that is not on the grid is replaced by the grid
 * entry FindClosest returns. Snapping applies only while all three bounds are positive. Focus
 * handling drops keyboard focus after a step button press and moves focus to the Dummy element
 * when the editor loses it.
 */
namespace TradeEA.Client.Views.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using global::Client.GUI.Base.Extensions;

    using MahApps.Metro.Controls;

    /// <summary>
    /// Interaction logic for NumericUpDownPanel.xaml
    /// </summary>
    public partial class NumericUpDownPanel : UserControl
    {
        public static readonly DependencyProperty LabelProperty =
          DependencyProperty.Register(
            "Label",
            typeof(string),
            typeof(NumericUpDownPanel),
            new PropertyMetadata());

        public static readonly DependencyProperty MinimumProperty =
          DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(NumericUpDownPanel),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty MaximumProperty =
          DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(NumericUpDownPanel),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register(
              "Interval",
              typeof(double),
              typeof(NumericUpDownPanel),
              new PropertyMetadata(0d));

        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register(
            "Value",
            typeof(double),
            typeof(NumericUpDownPanel),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty ToolTipTextProperty =
          DependencyProperty.Register(
            "ToolTipText",
            typeof(string),
            typeof(NumericUpDownPanel),
            new PropertyMetadata());

        public static readonly DependencyProperty HelpTextProperty =
          DependencyProperty.Register(
            "HelpText",
            typeof(string),
            typeof(NumericUpDownPanel),
            new PropertyMetadata());

        public static readonly DependencyProperty IsPercentageProperty =
          DependencyProperty.Register(
            "IsPercentage",
            typeof(bool),
            typeof(NumericUpDownPanel),
            new PropertyMetadata(false));

        /// <summary>
        /// Starts empty and is replaced as a whole on each rebuild; being sorted is what
        /// FindClosest works on.
        /// </summary>
        private SortedSet<decimal> _allowedValues = new SortedSet<decimal>();

        public NumericUpDownPanel()
        {
            this.InitializeComponent();
            // Only range and step changes rebuild the grid; Value changes arrive through
            // AmountUpDown.ValueChanged instead.
            MinimumProperty.AddValueChangedHandler(this, this.AmountInfoChangedHandler);
            MaximumProperty.AddValueChangedHandler(this, this.AmountInfoChangedHandler);
            IntervalProperty.AddValueChangedHandler(this, this.AmountInfoChangedHandler);
            this.AmountUpDown.ValueChanged += this.OnValueChanged;
            this.AmountUpDown.Loaded += this.OnLoaded;
            this.AmountUpDown.LostKeyboardFocus += this.AmountUpDownOnLostKeyboardFocus;
            this.AmountUpDown.ValueIncremented += AmountUpDownOnIncrementDecrement;
            this.AmountUpDown.ValueDecremented += AmountUpDownOnIncrementDecrement;
        }

        private static void AmountUpDownOnIncrementDecrement(object sender, NumericUpDownChangedRoutedEventArgs args)
        {
            // Clears keyboard focus after each increment or decrement click.
            Keyboard.ClearFocus();
        }

        private void AmountUpDownOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            // Moves focus onto the Dummy element instead of leaving it unassigned.
            this.Dummy.Focus();
        }

        public string Label
        {
            get
            {
                return (string)this.GetValue(LabelProperty);
            }

            set
            {
                this.SetValue(LabelProperty, value);
            }
        }

        public double Minimum
        {
            get
            {
                return (double)this.GetValue(MinimumProperty);
            }

            set
            {
                this.SetValue(MinimumProperty, value);
            }
        }

        public double Maximum
        {
            get
            {
                return (double)this.GetValue(MaximumProperty);
            }

            set
            {
                this.SetValue(MaximumProperty, value);
            }
        }

        public double Interval
        {
            get
            {
                return (double)this.GetValue(IntervalProperty);
            }

            set
            {
                this.SetValue(IntervalProperty, value);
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

        public string ToolTipText
        {
            get
            {
                return (string)this.GetValue(ToolTipTextProperty);
            }

            set
            {
                this.SetValue(ToolTipTextProperty, value);
            }
        }

        public string HelpText
        {
            get
            {
                return (string)this.GetValue(HelpTextProperty);
            }

            set
            {
                this.SetValue(HelpTextProperty, value);
            }
        }

        public bool IsPercentage
        {
            get
            {
                return (bool)this.GetValue(IsPercentageProperty);
            }

            set
            {
                this.SetValue(IsPercentageProperty, value);
            }
        }

        private bool CheckAllowedValues
        {
            get
            {
                // Default bounds are 0, so with any of them unset or non-positive no grid is built
                // and no snapping happens.
                return this.Maximum > 0 && this.Interval > 0 && this.Minimum > 0;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // A positive Minimum replaces the default 0 (or any non-positive value) when the
            // editor loads.
            if (this.Minimum > 0 && this.Value <= 0)
            {
                this.Value = this.Minimum;
            }

            if (this.IsPercentage)
            {
                // The format shows the value with no decimals and a percent sign, so 12.6 is
                // displayed as 13%.
                this.AmountUpDown.StringFormat = "{0:0}%";
            }
        }

        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> args)
        {
            if (!args.NewValue.HasValue)
            {
                // An emptied editor yields no value, and that is turned back into Minimum.
                this.Value = this.Minimum;
                return;
            }

            this.CheckValue(args.NewValue.Value);
        }

        private void AmountInfoChangedHandler(object sender, EventArgs eventArgs)
        {
            if (!this.CheckAllowedValues)
            {
                return;
            }

            SortedSet<decimal> newList = new SortedSet<decimal>();

            // The grid is built in decimal so that membership checks in CheckValue compare exact
            // values. For example, Minimum 10, Maximum 50 and Interval 15 give 10, 25 and 40; 55
            // exceeds 50, so Maximum itself is only included when a step lands on it.
            var current = (decimal)this.Minimum;
            var max = (decimal)this.Maximum;
            var step = this.Interval;

            while (current <= max)
            {
                newList.Add(current);
                current += (decimal)step;
            }

            this._allowedValues = newList;
            // The current value is re-snapped against the new grid, and the tooltip is set to show
            // the range.
            this.CheckValue(this.Value);
            this.ToolTipText = $"{this.Minimum} - {this.Maximum}";
        }

        private void CheckValue(double value)
        {
            if (!this.CheckAllowedValues)
            {
                return;
            }

            var decimalValue = (decimal)value;
            // A value already on the grid is left alone, which also stops setting Value here from
            // looping through ValueChanged.
            if (!this._allowedValues.Contains(decimalValue))
            {
                double newValue = decimal.ToDouble(this._allowedValues.FindClosest(decimalValue));
                this.Value = newValue;
            }
        }
    }
}
