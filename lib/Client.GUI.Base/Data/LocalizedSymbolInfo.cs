using TradePlugin.Proxy.Data;

namespace Client.GUI.Base.Data
{
    /// <summary>
    /// A binary-option symbol with the name shown for it. Two instances are equal when they
    /// stand for the same symbol, so a rebuilt list can reselect the same item.
    /// </summary>
    public class LocalizedSymbolInfo
    {
        private string _localizedName;

        public LocalizedSymbolInfo(SymbolConfiguration configuration)
        {
            Configuration = configuration;
        }

        public SymbolConfiguration Configuration { get; }

        public string LocalizedName
        {
            get { return _localizedName ?? Configuration.Name; }
            set { _localizedName = value; }
        }

        public override string ToString()
        {
            return LocalizedName;
        }

        public override bool Equals(object obj)
        {
            var other = obj as LocalizedSymbolInfo;
            return other != null && other.Configuration.Name == Configuration.Name;
        }

        public override int GetHashCode()
        {
            return Configuration.Name?.GetHashCode() ?? 0;
        }
    }
}
