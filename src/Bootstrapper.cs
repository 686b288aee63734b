using System.Configuration;
using System.Reflection;
using Client.GUI.Base;
using Client.GUI.Base.Communication;
using Client.GUI.Base.Hooking;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Events;
using TradeEA.Client.ViewModels;
using TradePlugin.Proxy;
using TradePlugin.Proxy.Data;
using Unity;
using Unity.Lifetime;

namespace TradeEA.Client
{
    /// <summary>
    /// The program's composition, kept apart from App so that it is reachable without WPF.
    /// </summary>
    public static class Bootstrapper
    {
        public static IUnityContainer Register(IUnityContainer container, ITradeServer server, ISymbolSpy symbolSpy)
        {
            // Exactly one ProxyClient subscribes to the server's events. Every model shares it
            // through this registration.
            container.RegisterInstance(new ProxyClient(server));
            container.RegisterInstance(symbolSpy);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IDialogCoordinator, DialogCoordinator>();
            container.RegisterGuiBase();
            // No lifetime is given, so each resolve reads the current AccountInfo. The proxy
            // replaces it when an account arrives.
            container.RegisterFactory<AccountInfo>(c => c.Resolve<ProxyClient>().ClientInfo.AccountInfo);
            // The version is that of the assembly holding Bootstrapper. A missing UpdateManifest
            // setting gives null, and a check then fails with UpdateNotAvailableException.
            container.RegisterFactory<IUpdateService>(
                c => new UpdateService(ConfigurationManager.AppSettings["UpdateManifest"], Assembly.GetExecutingAssembly().GetName().Version),
                new ContainerControlledLifetimeManager());

            // Each form resolves its own ActionViewModel.
            container.RegisterType<IActionViewModel, ActionViewModel>();
            container.RegisterSingleton<IProgressViewModel, ProgressViewModel>();
            container.RegisterSingleton<NewOrderViewModel>();
            container.RegisterSingleton<AutoTradeViewModelBase, AutoTradeViewModel>();
            container.RegisterSingleton<MidlineTradingViewModel>();
            container.RegisterSingleton<OrdersViewModel>();
            // A new settings view model on each resolve.
            container.RegisterType<ISettingsViewModel, SettingsViewModel>();
            container.RegisterSingleton<IUpdateViewModel, UpdateViewModel>();
            container.RegisterSingleton<MainWindowViewModel>();
            // Resolves the MainWindowViewModel singleton, so both names give one instance.
            container.RegisterFactory<IMainWindowViewModel>(c => c.Resolve<MainWindowViewModel>());
            return container;
        }
    }
}
