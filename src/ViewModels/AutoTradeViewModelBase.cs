/*
 * Runs automatic trading on top of a shared action view model. When that view model submits a
 * request, OnSubmit records the balance as the cycle's starting point and starts the trade model
 * with the current stop loss and take profit. The trade model reports back through StatusChanged,
 * which mirrors its running state and describes the active request, and through MessageRequest,
 * which is shown as a dialog; StopCommand stops the model.
 */
using System;
using System.Windows.Input;
using Microsoft.Expression.Interactivity.Core;
using Client.GUI.Base.Data;
using Client.GUI.Base.Models;
using TradePlugin.Proxy.Data;
using MahApps.Metro.Controls.Dialogs;
using Client.GUI.Base.Extensions;

namespace TradeEA.Client.ViewModels
{
    public class AutoTradeViewModelBase : AutoBalanceValuesBase
    {
        public IActionViewModel Base { get; private set; }
        protected readonly IAutoTradeModelBase _tradeModel;
        private readonly IDialogCoordinator _dialogCoordinator;

        private bool _isRunning;
        private string _requestDescription;
        private double _initialBalance;

        public AutoTradeViewModelBase(IAutoTradeModelBase tradeModel, IActionViewModel actionViewModel, IDialogCoordinator dialogCoordinator) :base(tradeModel)
        {
            _tradeModel = tradeModel;
            Base = actionViewModel;
            // Marks the shared action view model as automatic before subscribing to its
            // submissions.
            Base.IsAuto = true;
            Base.RequestSubmitted += OnSubmit;
            _dialogCoordinator = dialogCoordinator;

            _tradeModel.MessageRequest += TradeModelMessageRequest;
            _tradeModel.StatusChanged += StatusChanged;

            StopCommand = new ActionCommand(() => _tradeModel.Stop());
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                // Symbol changes are blocked while a cycle runs and allowed again once it stops.
                Base.CanChangeSymbol = !value;
                SetProperty(ref _isRunning, value);
            }
        }

        public string RequestDescription
        {
            get { return _requestDescription; }
            private set { SetProperty(ref _requestDescription, value); }
        }
        /// <summary>
        /// Start balance for cycle
        /// </summary>
        public double InitialBalance
        {
            get { return _initialBalance; }
            protected set { SetProperty(ref _initialBalance, value); }
        }

        public ICommand StopCommand { get; private set; }

        private void TradeModelMessageRequest(object sender, MessageEventArgs e)
        {
            _dialogCoordinator.ShowDefaultMessageAsync(this, e.Title, e.Message);
        }

        private void StatusChanged()
        {
            IsRunning = _tradeModel.IsRunning;
            if (IsRunning)
            {
                var request = _tradeModel.Request.ToStringLocalized();
                // Only a positive ticket is appended, giving e.g. "…: #12345"; while stopped the
                // description is cleared.
                if (_tradeModel.Ticket > 0)
                {
                    request += ": #" + _tradeModel.Ticket;
                }
                RequestDescription = request;
            }
            else
            {
                RequestDescription = null;
            }
        }

        protected virtual void OnSubmit(BoRequest request)
        {
            // Captured before Start, so the cycle's starting balance is the one at the moment of
            // submission.
            InitialBalance = Balance;
            _tradeModel.Start(request, StopLoss, TakeProfit);
        }
    }
}
