/*
 * Declares update state for the UI: an update command, availability and request flags, and a
 * version string. It also declares a method that shows the update dialog for the main window view
 * model passed in.
 */
using System;
using System.Windows.Input;
using Client.GUI.Base.Data;
using MahApps.Metro.Controls;
using TradePlugin.Shared.Public.Dtos;
using System.Windows.Threading;
using System.Windows;
using System.Net.NetworkInformation;
using Client.Core.EventStateMachines;
using NLog;
using System.Windows.Controls;
using System.Windows.Forms;

namespace TradeEA.Client.ViewModels
{
    public interface IUpdateViewModel
    {
        ICommand UpdateClick { get; }

        bool UpdateAvailable { get; }

        bool UpdateRequested { get; }

        string Version { get; }

        void ShowUpdateDialogAsync(IMainWindowViewModel viewModel);
    }
}
