// Stand-in for TCoreAPI.DialogWindow (the platform-core message dialog; not rebuilt here): the
// dialogs picked by a message number. The text comes from the application resource
// "TCoreAPI.DialogWindow.k<number>" (with {0}/{1} filled from the two arguments), else from the few
// numbers the parts show without their own text; text1 holds a caller's own message under it.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TCoreAPI
{
    public partial class DialogWindow
    {
        public TextBlock text1 = new TextBlock { Margin = new Thickness(10, 0, 10, 10), TextWrapping = TextWrapping.Wrap };

        static readonly Dictionary<int, string> texts = new Dictionary<int, string>
        {
            { 8, "The position query timed out." },
            { 9, "A short position cannot be exercised or given up." },
            { 10, "There is no quantity available to exercise." },
        };

        /// <param name="type">The message number; 6 (DialogStatus.OK) shows only text1.</param>
        /// <param name="okOnly">true shows OK alone, false OK and Cancel.</param>
        public DialogWindow(int type, bool okOnly = true, string arg1 = "", string arg2 = "") : this(false)
        {
            string text = Application.Current?.TryFindResource("TCoreAPI.DialogWindow.k" + type) as string;
            if (text == null)
                texts.TryGetValue(type, out text);
            txtBlock1.Text = string.Format(text ?? "", arg1, arg2);
            txtBlock1.Visibility = string.IsNullOrEmpty(txtBlock1.Text) ? Visibility.Collapsed : Visibility.Visible;
            btn_no.Visibility = okOnly ? Visibility.Collapsed : Visibility.Visible;
            ((StackPanel)Content).Children.Insert(1, text1);
        }
    }
}
