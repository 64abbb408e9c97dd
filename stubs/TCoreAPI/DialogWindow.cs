// Stand-in for TCoreAPI.DialogWindow (the platform-core message dialog; not rebuilt here): a text,
// an optional "don't show again" box, OK and Cancel. OK closes with DialogResult true, Cancel false.
using System.Windows;
using System.Windows.Controls;

namespace TCoreAPI
{
    public partial class DialogWindow : Window
    {
        public TextBlock txtBlock1 = new TextBlock { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
        public CheckBox checkBox = new CheckBox { Margin = new Thickness(10, 0, 10, 10) };
        public Button btn_ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(5) };
        public Button btn_no = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(5) };

        /// <param name="showCheckBox">Whether the "don't show again" box is shown.</param>
        public DialogWindow(bool showCheckBox)
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            checkBox.Visibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed;
            btn_ok.Click += (s, e) => DialogResult = true;
            btn_no.Click += (s, e) => DialogResult = false;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(btn_ok);
            buttons.Children.Add(btn_no);
            StackPanel root = new StackPanel();
            root.Children.Add(txtBlock1);
            root.Children.Add(checkBox);
            root.Children.Add(buttons);
            Content = root;
        }
    }
}
