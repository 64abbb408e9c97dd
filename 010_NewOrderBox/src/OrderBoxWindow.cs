using System.ComponentModel;
using System.Windows;

namespace NewOrderBox
{
    /// <summary>
    /// The window that hosts one OrderBox as its Content. Callers keep a single instance and show
    /// it again after each use, so closing it only hides it: the ticket's own error paths call
    /// Close and the instance stays usable for the next ShowDialog.
    /// </summary>
    public class OrderBoxWindow : Window
    {
        public OrderBoxWindow()
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            this.Hide();
        }
    }
}
