using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Client.GUI.Base.Data;
using Client.GUI.Base.Models;
using MahApps.Metro.Controls.Dialogs;
using TradeEA.Client;
using TradeEA.Client.ViewModels;
using TradePlugin.Proxy;
using TradeServer;
using Unity;

namespace TradeEA.Tests
{
    /// <summary>
    /// The program as App composes it, over the server's stand-in on a clock moved by hand, with
    /// one-click trading on so that no dialog is needed. Only what needs WPF is replaced: the
    /// update view model and the dialog coordinator, which records its messages.
    /// </summary>
    internal sealed class Program : IDisposable
    {
        public readonly TradeServerStub Server;
        public readonly IUnityContainer Container;
        public readonly List<string> Messages = new List<string>();
        public DateTimeOffset Now = new DateTimeOffset(2024, 5, 6, 9, 0, 0, TimeSpan.Zero);

        public Program(bool connect = true)
        {
            Server = new TradeServerStub(() => Now);
            Container = Bootstrapper.Register(new UnityContainer(), Server, Server);
            Container.RegisterType<IUpdateViewModel, UpdateViewModelDummy>();
            Container.RegisterInstance<IDialogCoordinator>(new RecordingDialogCoordinator(Messages));
            if (connect)
            {
                Container.Resolve<ProxyClient>().Connect();
            }
            Container.Resolve<ISettingsModel>().Settings = new Settings { OneClickEnabled = true };
        }

        public T Get<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Moves the clock on and lets the server close what expired.
        /// </summary>
        public void Pass(int seconds)
        {
            Now = Now.AddSeconds(seconds);
            Server.Tick();
        }

        /// <summary>
        /// Waits for what a confirmed request does on another thread.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(5))
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            Container.Dispose();
        }

        private sealed class RecordingDialogCoordinator : IDialogCoordinator
        {
            private readonly List<string> _messages;

            public RecordingDialogCoordinator(List<string> messages)
            {
                _messages = messages;
            }

            public Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog)
            {
                throw new NotSupportedException();
            }

            public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style, MetroDialogSettings settings)
            {
                lock (_messages)
                {
                    _messages.Add(message);
                }
                return Task.FromResult(MessageDialogResult.Affirmative);
            }
        }
    }
}
