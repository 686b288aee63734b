/*
 * Keeps two accent names as static, process-wide properties and resolves each through MahApps
 * ThemeManager on every call, so a changed name takes effect on the next lookup.
 */
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;

namespace TradeEA.Client.Themes
{
    internal static class ThemeManagerWrapper
    {
        public static string ManualAccentName { get; set; }

        public static string AutomaticAccentName { get; set; }

        public static Accent GetManualTabAccent()
        {
            return ThemeManager.GetAccent(ManualAccentName);
        }

        public static Accent GetAutomaticTabAccent()
        {
            return ThemeManager.GetAccent(AutomaticAccentName);
        }
    }
}
