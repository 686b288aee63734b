using System.Collections.Generic;
using System.Drawing;

namespace TradeEA.Client
{
    /// <summary>
    /// The window icon of each server. Every server has the same blank placeholder for now.
    /// </summary>
    internal static class IconFactory
    {
        private static readonly Dictionary<string, Icon> Icons = new Dictionary<string, Icon>();

        public static Icon GetIcon(string serverName)
        {
            lock (Icons)
            {
                Icon icon;
                if (!Icons.TryGetValue(serverName, out icon))
                {
                    using (var bitmap = new Bitmap(32, 32))
                    {
                        icon = Icon.FromHandle(bitmap.GetHicon());
                    }
                    Icons[serverName] = icon;
                }
                return icon;
            }
        }
    }
}
