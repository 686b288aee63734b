/*
 * WPF binding converters: boolean negation in both directions, a System.Drawing icon turned into a
 * bitmap source, and a profit figure from an amount and a payout percentage. The icon and profit
 * converters work one way only, and their ConvertBack throws NotSupportedException.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Wpf
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a bool or the cast throws. ConvertBack applies the same negation,
            // so a two-way binding round-trips.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }

    /// <summary>
    /// Turns a System.Drawing icon into the image a window shows.
    /// </summary>
    public class IconToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value as Icon;
            // Any non-icon value, including null, gives null. Int32Rect.Empty takes the whole icon
            // at its own size.
            return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The possible gain of an amount (first value) at an interval's payout (second value).
    /// </summary>
    public class ProfitConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Until a payout is selected, the cell shows an empty string instead of a number.
            var payout = values[1] as IntervalPayout;
            // values[0] must be a boxed double, unboxed before it becomes decimal. The gain is
            // amount times WinPayout divided by 100, rounded to two places: 150 at 85 gives 127.5.
            return payout == null ? string.Empty : Math.Round((decimal)(double)values[0] * payout.PayoutInfo.WinPayout / 100, 2).ToString(culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
