// Stand-in for MahApps.Metro 1.x MetroWindow and NumericUpDown (not served by any registry): a plain Window and a code-built TextBox with +/- RepeatButtons.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// An empty Window in this stub. MahApps' MetroWindow adds its own chrome and the layer its
    /// dialogs are shown in.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    public delegate void NumericUpDownChangedRoutedEventHandler(object sender, NumericUpDownChangedRoutedEventArgs args);

    public class NumericUpDownChangedRoutedEventArgs : RoutedEventArgs
    {
        public NumericUpDownChangedRoutedEventArgs(RoutedEvent routedEvent, double interval)
            : base(routedEvent)
        {
            Interval = interval;
        }

        public double Interval { get; set; }
    }

    /// <summary>
    /// Built in code in this stub. It steps only through its buttons, while MahApps' NumericUpDown
    /// also steps on arrow keys and the mouse wheel.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, OnBoundChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, OnBoundChanged));

        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval", typeof(double), typeof(NumericUpDown), new PropertyMetadata(1d));

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat", typeof(string), typeof(NumericUpDown), new PropertyMetadata(null, (d, e) => ((NumericUpDown)d).ShowValue()));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(NumericUpDown));

        public static readonly RoutedEvent ValueIncrementedEvent = EventManager.RegisterRoutedEvent(
            "ValueIncremented", RoutingStrategy.Bubble, typeof(NumericUpDownChangedRoutedEventHandler), typeof(NumericUpDown));

        public static readonly RoutedEvent ValueDecrementedEvent = EventManager.RegisterRoutedEvent(
            "ValueDecremented", RoutingStrategy.Bubble, typeof(NumericUpDownChangedRoutedEventHandler), typeof(NumericUpDown));

        private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public NumericUpDown()
        {
            var panel = new DockPanel();
            panel.Children.Add(MakeButton("+", ValueIncrementedEvent, 1));
            panel.Children.Add(MakeButton("\u2212", ValueDecrementedEvent, -1));
            panel.Children.Add(_textBox);
            Content = panel;
            _textBox.LostKeyboardFocus += (s, e) => CommitText();
            _textBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    CommitText();
                }
            };
        }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event NumericUpDownChangedRoutedEventHandler ValueIncremented
        {
            add { AddHandler(ValueIncrementedEvent, value); }
            remove { RemoveHandler(ValueIncrementedEvent, value); }
        }

        public event NumericUpDownChangedRoutedEventHandler ValueDecremented
        {
            add { AddHandler(ValueDecrementedEvent, value); }
            remove { RemoveHandler(ValueDecrementedEvent, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (NumericUpDown)d;
            var value = (double?)baseValue;
            return value.HasValue ? Math.Max(control.Minimum, Math.Min(control.Maximum, value.Value)) : value;
        }

        private static void OnBoundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.ShowValue();
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedEvent));
        }

        private RepeatButton MakeButton(string text, RoutedEvent routedEvent, int direction)
        {
            var button = new RepeatButton { Content = text, Width = 22, Focusable = false };
            DockPanel.SetDock(button, Dock.Right);
            button.Click += (s, e) =>
            {
                CommitText();
                var args = new NumericUpDownChangedRoutedEventArgs(routedEvent, Interval);
                RaiseEvent(args);
                SetCurrentValue(ValueProperty, (Value ?? 0) + direction * args.Interval);
            };
            return button;
        }

        // Parses the typed text without the literal parts of a "{0:...}" format; empty or unparsable text gives null.
        private void CommitText()
        {
            if (_textBox.Text == Format(Value))
            {
                return;
            }

            var format = StringFormat ?? string.Empty;
            var literals = format.Contains("{") ? string.Format(format, string.Empty) : string.Empty;
            var text = _textBox.Text.Trim((literals + " ").ToCharArray());
            double parsed;
            var ok = double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out parsed);
            SetCurrentValue(ValueProperty, ok ? parsed : (double?)null);
            ShowValue();
        }

        private void ShowValue()
        {
            _textBox.Text = Format(Value);
        }

        private string Format(double? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            var format = StringFormat;
            if (string.IsNullOrEmpty(format))
            {
                return value.Value.ToString(CultureInfo.CurrentCulture);
            }

            return format.Contains("{")
                ? string.Format(CultureInfo.CurrentCulture, format, value.Value)
                : value.Value.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
