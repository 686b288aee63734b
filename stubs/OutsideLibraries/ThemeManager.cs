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
                MakeAccent("Orange", Color.FromRgb(0xFA, 0x68, 0x00))
            };
            BaseLight = new AppTheme("BaseLight", new ResourceDictionary());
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
            // Frozen, so the brush can be read from any thread.
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            var resources = new ResourceDictionary();
            resources.Add("AccentColorBrush", brush);
            return new Accent(name, resources);
        }
    }
}
