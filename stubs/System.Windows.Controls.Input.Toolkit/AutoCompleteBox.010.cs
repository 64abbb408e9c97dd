// Stand-in for the WPF Toolkit's AutoCompleteBox (an outside control library no registry serves):
// a text box with a drop-down list. Typing raises Populating and then lists ItemsSource (filtered
// by StartsWith on the item text unless FilterMode is None); picking an entry sets SelectedItem and
// the text (the ValueMemberPath property of the item, or its ToString), raises DropDownClosing and
// closes the list.
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

namespace System.Windows.Controls
{
    /// <summary>
    /// Builds the box from a TextBox and a Popup holding a ListBox: user typing refills and opens
    /// the list, and a click or Enter on an entry copies it back into the text.
    /// </summary>
    public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);
    public delegate void RoutedPropertyChangingEventHandler<T>(object sender, RoutedPropertyChangingEventArgs<T> e);

    public partial class PopulatingEventArgs : RoutedEventArgs
    {
        public PopulatingEventArgs(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
        public bool Cancel { get; set; }
    }

    public partial class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangingEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public bool Cancel { get; set; }
    }

    public enum AutoCompleteFilterMode
    {
        None,
        StartsWith,
    }

    public partial class AutoCompleteBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        private readonly TextBox textBox = new TextBox();
        private readonly ListBox listBox = new ListBox();
        private readonly Popup popup = new Popup { StaysOpen = false };
        private bool settingText;

        public event PopulatingEventHandler Populating;
        public event RoutedPropertyChangingEventHandler<bool> DropDownClosing;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public AutoCompleteFilterMode FilterMode { get; set; } = AutoCompleteFilterMode.StartsWith;
        public string ValueMemberPath { get; set; }
        public object SelectedItem { get; set; }

        public string Text
        {
            get { return textBox.Text; }
            set { settingText = true; textBox.Text = value ?? ""; settingText = false; }
        }

        public AutoCompleteBox()
        {
            popup.PlacementTarget = textBox;
            popup.Child = listBox;
            popup.Closed += (s, e) => CloseDropDown();
            Grid root = new Grid();
            root.Children.Add(textBox);
            root.Children.Add(popup);
            AddVisualChild(root);
            AddLogicalChild(root);
            this.root = root;
            textBox.TextChanged += (s, e) => { if (!settingText) Populate(); };
            listBox.MouseUp += (s, e) => Pick();
            listBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) Pick(); };
        }

        private readonly Grid root;
        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index) { return root; }
        protected override Size MeasureOverride(Size constraint) { root.Measure(constraint); return root.DesiredSize; }
        protected override Size ArrangeOverride(Size arrangeBounds) { root.Arrange(new Rect(arrangeBounds)); return arrangeBounds; }

        private void Populate()
        {
            PopulatingEventArgs args = new PopulatingEventArgs(textBox.Text);
            Populating?.Invoke(this, args);
            // Cancel here only skips refilling the list, unlike the toolkit's box, which then
            // waits for the handler to call PopulateComplete.
            if (args.Cancel)
                return;
            listBox.Items.Clear();
            if (ItemsSource != null)
                foreach (object item in ItemsSource)
                    if (FilterMode == AutoCompleteFilterMode.None || TextOf(item).StartsWith(textBox.Text, StringComparison.OrdinalIgnoreCase))
                        listBox.Items.Add(item);
            popup.IsOpen = listBox.Items.Count > 0;
        }

        private void Pick()
        {
            if (listBox.SelectedItem == null)
                return;
            SelectedItem = listBox.SelectedItem;
            Text = TextOf(SelectedItem);
            popup.IsOpen = false;
        }

        private void CloseDropDown()
        {
            // Raised only after the popup has closed, so Cancel is ignored, unlike the toolkit,
            // where it keeps the list open.
            DropDownClosing?.Invoke(this, new RoutedPropertyChangingEventArgs<bool>(true, false));
        }

        private string TextOf(object item)
        {
            if (item == null)
                return "";
            if (!String.IsNullOrEmpty(ValueMemberPath))
            {
                Reflection.PropertyInfo p = item.GetType().GetProperty(ValueMemberPath);
                if (p != null)
                    return Convert.ToString(p.GetValue(item, null));
            }
            return item.ToString();
        }
    }
}
