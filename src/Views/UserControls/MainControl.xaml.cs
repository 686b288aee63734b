/*
 * Changes the application's accent colour to match the selected tab. Tab 0 and tab 1 each get an
 * accent from ThemeManagerWrapper, and the current base theme detected from the application is
 * kept.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro;
using TradeEA.Client.Themes;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl
    {
        public MainControl()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events bubble up from nested selectors, so only events whose source is a
            // TabControl are handled.
            var tabControl = e.Source as TabControl;

            if (tabControl != null)
            {
                var accent = GetAccent(tabControl.SelectedIndex);

                if (accent != null)
                {
                    ThemeManager.ChangeAppStyle(Application.Current, accent, ThemeManager.DetectAppStyle(Application.Current).Item1);
                }
            }
        }

        private static Accent GetAccent(int index)
        {
            switch (index)
            {
                case 0:
                    return ThemeManagerWrapper.GetManualTabAccent();
                case 1:
                    return ThemeManagerWrapper.GetAutomaticTabAccent();
                // Any other index, including -1 when nothing is selected, returns null and leaves
                // the style unchanged.
                default:
                    return null;
            }
        }
    }
}
