/*
 * Declares the main window's bindable state: title, icon, topmost mode, busy flag, and commands
 * for settings, loading and closing, with change notification through INotifyPropertyChanged.
 */
using Client.GUI.Base.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Input;

namespace TradeEA.Client.ViewModels
{
    public interface IMainWindowViewModel : INotifyPropertyChanged
    {
        string Title { get; }

        Icon Icon { get; }

        TopmostType TopmostType { get; }

        bool IsTopmost { get; }

        ICommand SettingsClick { get; }

        ICommand WindowLoading { get; }

        ICommand WindowClosing { get; }

        bool IsBusy { get; set; }
    }
}
