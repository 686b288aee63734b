/*
 * Backs the requote dialog with its message and two commands. Cancel only asks the view to close.
 * Trade again asks to close and then runs the resend action the caller assigned. The caller builds
 * the request text and hands it over through Message.
 */
using System;
using System.Windows.Input;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Prism;
using Microsoft.Expression.Interactivity.Core;
using Shared.Public;
using TradeEA.Client.Properties;
using TradePlugin.Proxy.Data;
using Translations = Client.GUI.Base.Properties.Translations;

namespace TradeEA.Client.ViewModels
{
    public class RequoteDialogViewModel : BindableBase, IRequoteDialogViewModel
    {
        public BoRequest Request;

        public ICommand Cancel
        {
            get;
            private set;
        }

        public ICommand TradeAgain
        {
            get;
            private set;
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                // Stores the translated requote notice, a space, a line break and then the value.
                // Reading Message therefore returns more than was assigned, and setting it again
                // prefixes only the new value.
                _message = string.Format("{0} {1}{2}", Translations.TradeDisabledRequote, Environment.NewLine, value);

                OnPropertyChanged("Message");
            }
        }

        public Action TradeAction
        {
            get;
            set;
        }

        public RequoteDialogViewModel()
        {
            Cancel = new ActionCommand(OnRequestClose);
            TradeAgain = new ActionCommand(OnTrade);
        }

        public event EventHandler RequestClose;

        private void OnTrade()
        {
            // Close is requested before the resend runs; with no TradeAction set, the command only
            // closes.
            OnRequestClose();
            if (TradeAction != null)
            {
                TradeAction();
            }
        }

        protected void OnRequestClose()
        {
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public string RequestStringFormat()
        {
            // Returns empty text when Request is null.
            return Request == null ? "" : string.Format("{0},Amount: {1},Symbol: {2},Interval: {3},Slippage: {4},Payout: {5}.",
                Request.Action,
                Request.Amount,
                Request.Symbol,
                TimeSpan.FromSeconds(Request.Interval).ToStringExt(),
                Request.Slippage,
                Request.Payout);
        }
    }
}
