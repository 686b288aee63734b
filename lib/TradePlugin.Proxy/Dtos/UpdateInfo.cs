namespace TradePlugin.Shared.Public.Dtos
{
    /// <summary>
    /// The update manifest: the newest version, what it brings and where to get it.
    /// </summary>
    public class UpdateInfo
    {
        public string Version { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }
    }
}
