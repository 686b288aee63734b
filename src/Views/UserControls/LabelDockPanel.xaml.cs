/*
 * Exposes two string properties, Label and Text, that start as null. The code-behind has no logic
 * beyond registering them.
 */
using System.Windows;

namespace TradeEA.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for LabelDockPanel.xaml
    /// </summary>
    public partial class LabelDockPanel
    {
        public LabelDockPanel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof (string), typeof (LabelDockPanel), new PropertyMetadata(default(string)));

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof (string), typeof (LabelDockPanel),
            new PropertyMetadata(default(string)));

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
