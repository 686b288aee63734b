/*
 * Connects the shared action view model to the new-order model. Submitted requests go to the
 * model, the model's callbacks return to the action view model, and its message requests are shown
 * as dialogs. Requests published on the event aggregator are routed to the action view model's
 * DoRequest, and the time from the server time model is exposed as ServerTime. Dispose removes the
 * aggregator subscription made in the constructor.
 */
using System;
using Client.GUI.Base.Data;
using Client.GUI.Base.Extensions;
using Client.GUI.Base.Models;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Events;
using TradePlugin.Proxy.Data;
using Unity;

namespace TradeEA.Client.ViewModels
{
    public class NewOrderViewModel : BindableBaseExt, IDisposable
    {
        private readonly IDialogCoordinator _dialogCoordinator;
        public IActionViewModel Base { get; private set; }
        private IEventAggregator _eventAggregator;
        private readonly ServerTimeModel _serverTimeModel;

        private DateTime _serverTime;

        public DateTime ServerTime
        {
            get { return _serverTime; }
            private set { SetPropertyWithoutLogging(ref _serverTime, value); }
        }
        
        public NewOrderViewModel(NewOrderModel model, IActionViewModel baseViewModel, IDialogCoordinator dialogCoordinator,
            IEventAggregator eventAggregator,
            ServerTimeModel serverTimeModel)
        {
            Base = baseViewModel;
            _dialogCoordinator = dialogCoordinator;
            Base.RequestSubmitted += model.SendRequest;
            _eventAggregator = eventAggregator;
            _serverTimeModel = serverTimeModel;

            _serverTimeModel.ServerTimeUpdated += dateTime => ServerTime = dateTime;

            // Matched by Dispose, which unsubscribes this same Base.DoRequest handler.
            _eventAggregator.GetEvent<CompositePresentationEvent<BoRequest>>().Subscribe(Base.DoRequest);

            model.BoCallback += ModelOnCallback;
            model.MessageRequest += Model_MessageRequest;
        }

        private void Model_MessageRequest(object sender, MessageEventArgs e)
        {
            _dialogCoordinator.ShowDefaultMessageAsync(this, e.Title, e.Message);
        }

        private void ModelOnCallback(BoRequest request, BoRequestCallback callback)
        {
            Base.Callback(request, callback);
        }

        public void Dispose()
        {
            _eventAggregator.GetEvent<CompositePresentationEvent<BoRequest>>().Unsubscribe(Base.DoRequest);
        }
    }
}
