using System;
using System.Windows;
using Client.Core.EventStateMachines;
using Client.GUI.Base.Communication;
using Client.GUI.Base.Hooking;
using MahApps.Metro;
using NLog;
using TradeEA.Client.Themes;
using TradeEA.Client.Views;
using TradePlugin.Proxy;
using TradeServer;
using Unity;

namespace TradeEA.Client
{
    /// <summary>
    /// The start: builds the container over the trading server's stand-in, connects, and shows
    /// the main window.
    /// </summary>
    public partial class App
    {
        private static readonly Logger Logger = LogManager.GetLogger("App");

        private IUnityContainer _container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The stand-in answers after a network's round trip, so a trade's progress dialog is
            // up before its answer comes, as with the real server.
            var server = new TradeServerStub(latency: TimeSpan.FromMilliseconds(300));
            _container = Bootstrapper.Register(new UnityContainer(), server, server);
            _container.Resolve<ConnectionStateMachine>();
            _container.Resolve<ProxyClient>().Connect();
            server.Start();

            ThemeManagerWrapper.ManualAccentName = "Blue";
            ThemeManagerWrapper.AutomaticAccentName = "Orange";
            ThemeManager.ChangeAppStyle(this, ThemeManagerWrapper.GetManualTabAccent(), ThemeManager.DetectAppStyle(this).Item1);

            _container.Resolve<ForegroundTracker>().Start();
            try
            {
                _container.Resolve<IUpdateService>().CheckForUpdate();
            }
            catch (UpdateNotAvailableException ex)
            {
                Logger.Warn("Update check failed", ex);
            }

            MainWindow = _container.Resolve<MainWindow>();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _container.Dispose();
            base.OnExit(e);
        }
    }
}
