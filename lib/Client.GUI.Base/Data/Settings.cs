namespace Client.GUI.Base.Data
{
    /// <summary>
    /// When the main window stays on top: never, while the terminal or the client is in the
    /// foreground, or always.
    /// </summary>
    public enum TopmostType
    {
        No,
        AfterHover,
        Always
    }

    public class Settings
    {
        /// <summary>
        /// Trades go out without the confirmation and progress dialogs.
        /// </summary>
        public bool OneClickEnabled { get; set; }

        public TopmostType TopmostType { get; set; }
    }
}
