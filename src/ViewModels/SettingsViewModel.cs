/*
 * Exposes the settings model's Settings for binding, passing reads and writes straight to the
 * model and raising no change notification of its own.
 */
using Client.GUI.Base.Data;
using Client.GUI.Base.Models;

namespace TradeEA.Client.ViewModels
{
    internal class SettingsViewModel : ISettingsViewModel
    {
         private readonly ISettingsModel _model;

        public SettingsViewModel(ISettingsModel model)
        {
            _model = model;
        }

        public Settings Settings
        {
            get { return _model.Settings; }
            set { _model.Settings = value; }
        }
    }
}
