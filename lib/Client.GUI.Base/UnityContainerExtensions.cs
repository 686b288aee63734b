/*
 * One call wires the library into a Unity container. Each type is built on first resolve and then
 * shared, so every consumer that resolves QuotesModel, for example, gets the same instance and one
 * set of ProxyClient subscriptions.
 */
using Client.Core.EventStateMachines;
using Client.GUI.Base.Hooking;
using Client.GUI.Base.Models;
using Client.GUI.Base.Storages;
using Unity;
using Unity.Lifetime;

namespace Client.GUI.Base
{
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// Registers the library's models, storages and services as singletons. ProxyClient and
        /// IEventAggregator must be registered before.
        /// </summary>
        public static IUnityContainer RegisterGuiBase(this IUnityContainer container)
        {
            container.RegisterType<ISettingsModel, SettingsModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<OrdersModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<QuotesModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<NewOrderModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<AutoTradeModel>(new ContainerControlledLifetimeManager());
            // The factory returns the AutoTradeModel singleton, so both registrations hand out one
            // shared instance.
            container.RegisterFactory<IAutoTradeModelBase>(c => c.Resolve<AutoTradeModel>());
            container.RegisterType<ForexTradeModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<ServerTimeModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<IBoConfigurationStorage, BoConfigurationStorage>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISymbolsTranslationStorage, SymbolsTranslationStorage>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFxConfigurationStorage, FxConfigurationStorage>(new ContainerControlledLifetimeManager());
            // Shared as well, so Start on the tracker from any resolve starts the single timer.
            container.RegisterType<ForegroundTracker>(new ContainerControlledLifetimeManager());
            // Registration alone subscribes nothing: ConnectionStateMachine hooks
            // ConnectionStartEvent only when it is first resolved.
            container.RegisterType<ConnectionStateMachine>(new ContainerControlledLifetimeManager());
            return container;
        }
    }
}
