/*
 * Exposes one settable Settings object for a settings view to bind.
 */
using Client.GUI.Base.Data;

namespace TradeEA.Client.ViewModels
{
    public interface ISettingsViewModel
    {
        Settings Settings { get; set; }
    }
}
