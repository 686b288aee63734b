using System;
using System.Threading.Tasks;
using TradePlugin.Proxy.Data;
using Shared.Public;

namespace TradeEA.Client.ViewModels
{
    /// <summary>
    /// Shows a trade's confirmation, its progress and its result.
    /// </summary>
    public interface IProgressViewModel
    {
        /// <summary>
        /// Call this to make the progress bar disappear and show success message instead.
        /// </summary>
        void Callback(BoRequest request, BoRequestCallback callback);

        /// <summary>
        /// Call this to make the progress bar disappear after submitting an fxrequest.
        /// </summary>
        void Callback(FxRequest request, BoRequestCallback callback);

        /// <summary>
        /// Ask the user whether the specified request should be traded or not.
        /// </summary>
        Task<bool> Confirm(string requestLocalizedString);

        /// <summary>
        /// The guid identifies which request the progress belongs to, so a later Callback can end
        /// it.
        /// </summary>
        void ShowProgress(Guid requestGuid, string requestLocalizedString);
    }
}
