/*
 * Small WPF and MahApps helpers for dialogs, dependency-property change hooks and outcome colours;
 * none of them keeps state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Client.GUI.Base.Properties;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Client.GUI.Base.Extensions
{
    /// <summary>
    /// Extensions that touch WPF, kept apart from those that tests run without it.
    /// </summary>
    public static class GuiExtensions
    {
        /// <summary>
        /// Shows a message over the main window; callable from any thread.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this string title, string message, MetroDialogSettings settings)
        {
            var application = Application.Current;
            // Dispatcher.Invoke runs the call on the UI thread and hands back the dialog's Task,
            // which the caller can await from its own thread. The main window must be a
            // MetroWindow, or the cast throws.
            return application.Dispatcher.Invoke(() =>
                ((MetroWindow)application.MainWindow).ShowMessageAsync(title, message, MessageDialogStyle.Affirmative, settings));
        }

        public static Task<MessageDialogResult> ShowDefaultMessageAsync(this IDialogCoordinator dialogCoordinator, object context, string title, string message)
        {
            // The dialog always has a single affirmative button labelled with the localized Ok
            // text.
            return dialogCoordinator.ShowMessageAsync(context, title, message, MessageDialogStyle.Affirmative,
                new MetroDialogSettings { AffirmativeButtonText = Translations.Ok });
        }

        public static void AddValueChangedHandler(this DependencyProperty property, DependencyObject owner, EventHandler handler)
        {
            // The descriptor is taken for the owner's runtime type, and the handler fires only for
            // changes on that one owner instance.
            DependencyPropertyDescriptor.FromProperty(property, owner.GetType()).AddValueChanged(owner, handler);
        }

        public static Brush ToBrush(this TradeResult result)
        {
            switch (result)
            {
                case TradeResult.Win:
                    return Brushes.Green;
                case TradeResult.Loss:
                    return Brushes.Red;
                // Draw, and any other value, is shown in gray.
                default:
                    return Brushes.Gray;
            }
        }
    }
}
