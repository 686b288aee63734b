/*
 * Renders one button of a trade-action pair. TradeActionType.GetActions yields two actions, and
 * IsFirst picks the first or the second. RefreshView writes that action's localized text,
 * optionally prefixed, into the inner Button, makes the action its command parameter and applies
 * the up or down styles from resources. RefreshView runs on Loaded and whenever TradeActionType
 * changes; a change to Prefix or IsFirst alone does not re-render the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Client.GUI.Base.Extensions;
using Shared.Public;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for ActionButton.xaml
    /// </summary>
    public partial class ActionButton
    {
        public static readonly DependencyProperty PrefixProperty = DependencyProperty.Register("Prefix", typeof (string), typeof (ActionButton), new PropertyMetadata(default(string)));
        public  string Prefix
        {
            get { return (string) GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }
        /// <summary>
        /// A fixed brush rather than a dependency property, so it cannot be bound or changed.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return Brushes.LightBlue; }
        }

        /// <summary>
        /// Each change re-renders the button through OnTradeActionTypeChanged.
        /// </summary>
        public static readonly DependencyProperty TradeActionTypeProperty = DependencyProperty.Register("TradeActionType", typeof(TradeActionType), typeof(ActionButton),new PropertyMetadata(default(TradeActionType), OnTradeActionTypeChanged));

        private static void OnTradeActionTypeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((ActionButton)dependencyObject).RefreshView();
        }

        public TradeActionType TradeActionType
        {
            get { return (TradeActionType)GetValue(TradeActionTypeProperty); }
            set { SetValue(TradeActionTypeProperty, value);}
        }

        public static readonly DependencyProperty IsFirstProperty = DependencyProperty.Register("IsFirst", typeof (bool), typeof (ActionButton), new PropertyMetadata(default(bool)));

        public bool IsFirst
        {
            get { return (bool) GetValue(IsFirstProperty); }
            set { SetValue(IsFirstProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof (ActionButton), new PropertyMetadata(default(ICommand)));
        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Recomputed on every read: IsFirst true selects Item1 of the pair, false selects Item2.
        /// </summary>
        public TradeAction TradeAction
        {
            get
            {
                var actions = TradeActionType.GetActions();

                if (IsFirst)
                    return actions.Item1;
                
                return actions.Item2;
            }
        }

        public ActionButton()
        {
            InitializeComponent();

            // Rendering on load covers buttons whose TradeActionType stays at its default, because
            // the change callback fires only on an actual change.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            RefreshView();
        }

        private void RefreshView()
        {
            var trAction = TradeAction;
            // A null Prefix adds nothing, not even a space; a Prefix of "Close" gives "Close "
            // followed by the localized action text.
            var prefix = Prefix != null ? Prefix + " " : null;
            Button.Content = prefix + trAction.ToStringLocalized() ;
            // The selected TradeAction itself becomes the parameter passed to the button's
            // command.
            Button.CommandParameter = trAction;
                        
            // IsFirst selects the up resources and otherwise the down resources; FindResource
            // throws if a key cannot be found.
            if (IsFirst)
            {
                Button.Style = (Style) FindResource("ActionUpButtonStyle");
                Button.Background = (Brush) FindResource("ButtonUpColorBackground");
                Button.BorderBrush = (Brush) FindResource("ButtonUpColorBorder");
            }
            else
            {
                Button.Style = (Style) FindResource("ActionDownButtonStyle");
                Button.Background = (Brush) FindResource("ButtonDownColorBackground");
                Button.BorderBrush = (Brush) FindResource("ButtonDownColorBorder");
            }
        }
    }
}
