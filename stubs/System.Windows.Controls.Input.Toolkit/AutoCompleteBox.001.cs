// Stand-in for the WPF Toolkit's AutoCompleteBox (an outside control library no registry serves):
// what the risk-setting symbol picker (001) sets in XAML: the list's item template, the prefix
// length, and a TextChanged event raised whenever the box's text changes.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public partial class AutoCompleteBox
    {
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

        static AutoCompleteBox()
        {
            // The inner text box's change bubbles up here and is raised again as the box's own event.
            EventManager.RegisterClassHandler(typeof(AutoCompleteBox), TextBoxBase.TextChangedEvent,
                new TextChangedEventHandler((s, e) => ((AutoCompleteBox)s).RaiseEvent(new RoutedEventArgs(TextChangedEvent, s))));
        }

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        /// <summary>Characters typed before the list is filled (kept for the caller; the list fills from the first one).</summary>
        public int MinimumPrefixLength { get; set; } = 1;

        public DataTemplate ItemTemplate
        {
            get { return listBox.ItemTemplate; }
            set { listBox.ItemTemplate = value; }
        }
    }
}
