/*
 * Holds one Settings object and raises Updated on every assignment, even when the same instance is
 * assigned again.
 */
using System;
using Client.GUI.Base.Data;

namespace Client.GUI.Base.Models
{
    public interface ISettingsModel
    {
        Settings Settings { get; set; }

        event Action<Settings> Updated;
    }

    /// <summary>
    /// Keeps the settings in memory, starting from the defaults.
    /// </summary>
    public class SettingsModel : ISettingsModel
    {
        /// <summary>
        /// Starts from a fresh Settings, so OneClickEnabled is false and TopmostType is No until a
        /// value is assigned.
        /// </summary>
        private Settings _settings = new Settings();

        public event Action<Settings> Updated = s => { };

        public Settings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                Updated(value);
            }
        }
    }
}
