using System;
using System.Windows.Input;

namespace TradeEA.Client.ViewModels
{
    public interface IRequoteDialogViewModel
    {
        ICommand Cancel { get; }

        ICommand TradeAgain { get; }

        /// <summary>
        /// Fires only if Cancel or Closing action is called (like X on Window)
        /// </summary>
        event EventHandler RequestClose;

        /// <summary>
        /// Builds the text shown in Message for the requote.
        /// </summary>
        string RequestStringFormat();

        string Message { get; }

        /// <summary>
        /// Action run when the user chooses TradeAgain; it must be set before that command is used.
        /// </summary>
        Action TradeAction { get;  set; }
    }
}
