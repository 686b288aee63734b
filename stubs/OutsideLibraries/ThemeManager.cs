// Stand-in for the MahApps.Metro 1.x ThemeManager (not served by any registry): accent and theme ResourceDictionaries merged into the application.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, ResourceDictionary resources)
        {
            Name = name;
            Resources = resources;
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public class AppTheme
    {
        public AppTheme(string name, ResourceDictionary resources)
        {
            Name = name;
            Resources = resources;
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public static class ThemeManager
    {
        private static readonly Accent[] Accents;

        private static readonly AppTheme BaseLight;

        static ThemeManager()
        {
            Accents = new[]
            {
                MakeAccent("Blue", Color.FromRgb(0x1B, 0xA1, 0xE2)),
                MakeAccent("Green", Color.FromRgb(0x60, 0xA9, 0x17)),
                MakeAccent("Orange", Color.FromRgb(0xFA, 0x68, 0x00)),
                MakeAccent("Red", Color.FromRgb(0xE5, 0x14, 0x00)),
                MakeAccent("Purple", Color.FromRgb(0x64, 0x59, 0xDF))
            };
            var theme = new ResourceDictionary();
            theme.Add("WhiteBrush", Frozen(Colors.White));
            theme.Add("BlackBrush", Frozen(Colors.Black));
            BaseLight = new AppTheme("BaseLight", theme);
        }

        public static Accent GetAccent(string name)
        {
            return Accents.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // Removes the accent and theme dictionaries merged before, then merges the given ones.
        public static void ChangeAppStyle(Application app, Accent accent, AppTheme theme)
        {
            var merged = app.Resources.MergedDictionaries;
            foreach (var old in merged.Where(IsOurs).ToList())
            {
                merged.Remove(old);
            }

            merged.Add(accent.Resources);
            merged.Add(theme.Resources);
        }

        // Reads the pair back from the merged dictionaries; BaseLight and the first accent until a change.
        public static Tuple<AppTheme, Accent> DetectAppStyle(Application app)
        {
            var merged = app.Resources.MergedDictionaries;
            var accent = Accents.FirstOrDefault(a => merged.Contains(a.Resources)) ?? Accents[0];
            return Tuple.Create(BaseLight, accent);
        }

        private static bool IsOurs(ResourceDictionary dictionary)
        {
            return dictionary == BaseLight.Resources || Accents.Any(a => a.Resources == dictionary);
        }

        private static Accent MakeAccent(string name, Color color)
        {
            var darker = Color.FromRgb((byte)(color.R * 0.8), (byte)(color.G * 0.8), (byte)(color.B * 0.8));
            var resources = new ResourceDictionary();
            resources.Add("AccentColor", color);
            resources.Add("AccentColorBrush", Frozen(color));
            resources.Add("HighlightBrush", Frozen(darker));
            return new Accent(name, resources);
        }

        // Frozen brushes can be read from any thread.
        private static SolidColorBrush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
