// Small windows MainContent opens: the announcements list, the risk disclosure to accept after a
// manual login, the first-use guide (layout "2") and the price display setting. Written for the
// build from their callers; their texts come from the shell's resources.
using System;
using System.Windows;
using System.Windows.Controls;
using I4Framework;

namespace APPManager
{
    /// <summary>
    /// Gives every small window the same layout: 480 wide, height fitted to content, centred on the
    /// screen, buttons right-aligned along the bottom and the body filling the rest.
    /// </summary>
    static class SimpleWindow
    {
        public static void Init(Window w, string title, UIElement body, params Button[] buttons)
        {
            w.Title = title;
            w.Width = 480;
            // The height follows the body. The ScrollViewers that callers pass with MaxHeight 400
            // keep long texts from growing the window past that.
            w.SizeToContent = SizeToContent.Height;
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (Button b in buttons)
            {
                b.Margin = new Thickness(6);
                b.MinWidth = 80;
                bar.Children.Add(b);
            }
            DockPanel root = new DockPanel { Margin = new Thickness(8) };
            // The button bar is added before the body. The body is then the DockPanel's last child
            // and fills the remaining space above the bar.
            DockPanel.SetDock(bar, Dock.Bottom);
            root.Children.Add(bar);
            root.Children.Add(body);
            w.Content = root;
        }
    }

    /// <summary>The announcements of the member service, newest first; closing only hides it.</summary>
    public class AnnouncementWindow : Window
    {
        readonly StackPanel list = new StackPanel();

        public AnnouncementWindow()
        {
            Button close = new Button { Content = Func.GetResource("APPM.k922", "Close").ToString() };
            // Close only hides, like the Closing handler below. The same instance and its messages
            // can then be shown again.
            close.Click += (s, e) => Hide();
            SimpleWindow.Init(this, Func.GetResource("APPM.Announcement", "Announcement").ToString(),
                new ScrollViewer { Content = list, MaxHeight = 400, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }, close);
            // Cancelling Closing turns the title-bar close into a hide, so the window object
            // survives for the next Show.
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        public void AddMessage(string date, string time, string msg)
        {
            StackPanel item = new StackPanel { Margin = new Thickness(0, 0, 0, 8) };
            item.Children.Add(new TextBlock { Text = date + " " + time, FontWeight = FontWeights.Bold });
            item.Children.Add(new TextBlock { Text = msg, TextWrapping = TextWrapping.Wrap });
            // Each message is inserted at the top. Messages added oldest first therefore appear
            // newest first.
            list.Children.Insert(0, item);
        }

        /// <summary>
        /// Removes every message, so callers can refill the list from scratch.
        /// </summary>
        public void ClearMessage() => list.Children.Clear();
    }

    /// <summary>The risk disclosure; DialogResult is true only when the member agrees.</summary>
    public class RiskDisclosureWindow : Window
    {
        public RiskDisclosureWindow()
        {
            // IsDefault makes Enter press Agree; IsCancel on Disagree makes Esc press it. Setting
            // DialogResult closes a window opened with ShowDialog, so any close other than Agree
            // yields false.
            Button agree = new Button { Content = Func.GetResource("APPM.RiskDisclosure.Agree", "Agree").ToString(), IsDefault = true };
            Button disagree = new Button { Content = Func.GetResource("APPM.RiskDisclosure.Disagree", "Disagree").ToString(), IsCancel = true };
            agree.Click += (s, e) => DialogResult = true;
            disagree.Click += (s, e) => DialogResult = false;
            // The resource text holds literal backslash-n pairs, which are turned into real line
            // breaks here.
            TextBlock text = new TextBlock { Text = Func.GetResource("APPM.RiskDisclosure.Text", "Trading involves risk.").ToString().Replace("\\n", Environment.NewLine), TextWrapping = TextWrapping.Wrap };
            SimpleWindow.Init(this, Func.GetResource("APPM.RiskDisclosure", "Risk disclosure").ToString(),
                new ScrollViewer { Content = text, MaxHeight = 400, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }, agree, disagree);
        }
    }

    /// <summary>The first-use guide; "don't show again" clears ShowTeachWindow.</summary>
    public class TeachWindow : Window
    {
        public TeachWindow()
        {
            CheckBox noMore = new CheckBox { Content = Func.GetResource("APPM.Teach.NoMore", "Don't show again").ToString(), Margin = new Thickness(0, 8, 0, 0) };
            Button ok = new Button { Content = Func.GetResource("APPM.k940", "OK").ToString(), IsDefault = true };
            ok.Click += (s, e) =>
            {
                // The setting is only written when the box is ticked. Leaving it unticked keeps
                // whatever ShowTeachWindow already holds.
                if (noMore.IsChecked == true)
                    Func.SetAppCommonProperty("ShowTeachWindow", "0", false, null);
                Hide();
            };
            StackPanel body = new StackPanel();
            body.Children.Add(new TextBlock { Text = Func.GetResource("APPM.Teach.Text", "").ToString().Replace("\\n", Environment.NewLine), TextWrapping = TextWrapping.Wrap });
            body.Children.Add(noMore);
            SimpleWindow.Init(this, Func.GetResource("App.Name", "APP Manager").ToString(), body, ok);
            // MainContent shows the same window again at the next login, so it is only hidden.
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }
    }

    /// <summary>How quote prices are shown: the multiplier and denominator handed to the member
    /// service (QuoteMultiplier, QuoteDenominator).</summary>
    public class PriceDisplayWindow : Window
    {
        public PriceDisplayWindow()
        {
            // The boxes are filled once, when the window is built, from the stored values
            // (defaults "4" and "5"). Later shows of the hidden window keep whatever text the
            // boxes hold.
            TextBox multiplier = new TextBox { Text = Func.GetAppGlobalPermanentData("QuoteMultiplier", "4", false), Margin = new Thickness(0, 2, 0, 6) };
            TextBox denominator = new TextBox { Text = Func.GetAppGlobalPermanentData("QuoteDenominator", "5", false), Margin = new Thickness(0, 2, 0, 6) };
            Button ok = new Button { Content = Func.GetResource("APPM.k940", "OK").ToString(), IsDefault = true };
            Button cancel = new Button { Content = Func.GetResource("APPM.k968", "Cancel").ToString(), IsCancel = true };
            ok.Click += (s, e) =>
            {
                // The trimmed text is stored as it is, with no numeric check. It goes to the
                // permanent data first and then, only when a member service object exists, to that
                // service.
                Func.SetAppGlobalPermanentData("QuoteMultiplier", multiplier.Text.Trim());
                Func.SetAppGlobalPermanentData("QuoteDenominator", denominator.Text.Trim());
                if (MainContent.memberAPI != null)
                {
                    MainContent.memberAPI.SetGeneralService("QuoteMultiplier", multiplier.Text.Trim());
                    MainContent.memberAPI.SetGeneralService("QuoteDenominator", denominator.Text.Trim());
                }
                Hide();
            };
            // Cancel hides without writing anything.
            cancel.Click += (s, e) => Hide();
            StackPanel body = new StackPanel();
            body.Children.Add(new TextBlock { Text = "QuoteMultiplier" });
            body.Children.Add(multiplier);
            body.Children.Add(new TextBlock { Text = "QuoteDenominator" });
            body.Children.Add(denominator);
            SimpleWindow.Init(this, Func.GetResource("APPM.PriceDisplay", "Price display").ToString(), body, ok, cancel);
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }
    }
}
