// The three tabs of the app detail page (AppInfoPage2): description and screenshots (AppDetail1),
// highlights (AppDetail2), version history (AppDetail3 with VersionUpdateInfo rows). Written for the
// build from AppInfoPage2, which creates them, fills them and clears them.
using System.Windows;
using System.Windows.Controls;

namespace APPManager
{
    /// <summary>
    /// AppDetail1 stacks a screenshot strip above two copies of the description: a short one,
    /// capped at 120 px high and cut with an ellipsis, and a full one that starts collapsed.
    /// </summary>
    public class AppDetail1 : UserControl
    {
        public static AppDetail1 self;
        /// <summary>
        /// When the description is taller than MaxHeight, the visible text ends in "…" instead of
        /// growing the panel.
        /// </summary>
        public TextBlock text_description = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxHeight = 120, TextTrimming = TextTrimming.CharacterEllipsis };
        public TextBlock text_description_all = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        public StackPanel stackPanel_screenShot = new StackPanel { Orientation = Orientation.Horizontal };

        public AppDetail1()
        {
            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            // Vertical scrolling is disabled, so the screenshots stay in one row and a horizontal
            // scroll bar appears only when they are wider than the view.
            root.Children.Add(new ScrollViewer { Content = stackPanel_screenShot, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled });
            root.Children.Add(text_description);
            root.Children.Add(text_description_all);
            // A click on the short description shows it whole.
            text_description.MouseLeftButtonUp += (s, e) =>
            {
                // The swap goes one way only; nothing here brings the short form back except
                // ClearData.
                text_description.Visibility = Visibility.Collapsed;
                text_description_all.Visibility = Visibility.Visible;
            };
            // The outer ScrollViewer lets the whole tab scroll once the full description makes it
            // taller than the view.
            Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// ClearData returns the control to its constructed state, with the short text visible
        /// again, so the next app does not open already expanded.
        /// </summary>
        public void ClearData()
        {
            text_description.Text = "";
            text_description_all.Text = "";
            text_description.Visibility = Visibility.Visible;
            text_description_all.Visibility = Visibility.Collapsed;
            // This removes every screenshot element the caller added to the strip.
            stackPanel_screenShot.Children.Clear();
        }
    }

    /// <summary>
    /// AppDetail2 shows one wrapping highlight text inside a vertical scroll viewer.
    /// </summary>
    public class AppDetail2 : UserControl
    {
        public static AppDetail2 self;
        public TextBlock text_highlight = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };

        public AppDetail2()
        {
            Content = new ScrollViewer { Content = text_highlight, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Only the text is reset; the control keeps no other state.
        /// </summary>
        public void ClearData() => text_highlight.Text = "";
    }

    /// <summary>
    /// AppDetail3 shows the newest version first, then a "..." link, then a collapsed panel for the
    /// older versions.
    /// </summary>
    public class AppDetail3 : UserControl
    {
        public static AppDetail3 self;
        /// <summary>The newest version; the older ones are in stackPanel_all, shown by text_showAll.</summary>
        public VersionUpdateInfo versionUpdateInfo = new VersionUpdateInfo();
        public StackPanel stackPanel_all = new StackPanel { Visibility = Visibility.Collapsed };
        /// <summary>
        /// The link starts collapsed and nothing in this class makes it visible, so it appears only
        /// if the filling code shows it.
        /// </summary>
        public TextBlock text_showAll = new TextBlock { Text = "...", Visibility = Visibility.Collapsed, Cursor = System.Windows.Input.Cursors.Hand };

        public AppDetail3()
        {
            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            // This order places the older versions below the link, so expanding them lengthens the
            // list downward.
            root.Children.Add(versionUpdateInfo);
            root.Children.Add(text_showAll);
            root.Children.Add(stackPanel_all);
            // Clicking the link shows the older versions and hides the link itself; only ClearData
            // collapses them again.
            text_showAll.MouseLeftButtonUp += (s, e) =>
            {
                stackPanel_all.Visibility = Visibility.Visible;
                text_showAll.Visibility = Visibility.Collapsed;
            };
            Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// ClearData empties the newest row, drops every older row and collapses both the link and
        /// the panel, matching the state after construction.
        /// </summary>
        public void ClearData()
        {
            versionUpdateInfo.text_version.Text = "";
            versionUpdateInfo.text_info.Text = "";
            stackPanel_all.Children.Clear();
            stackPanel_all.Visibility = Visibility.Collapsed;
            text_showAll.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>One version of an app and what changed in it.</summary>
    public class VersionUpdateInfo : UserControl
    {
        /// <summary>
        /// The version line is bold.
        /// </summary>
        public TextBlock text_version = new TextBlock { FontWeight = FontWeights.Bold };
        /// <summary>
        /// The bottom margin of 8 keeps stacked VersionUpdateInfo rows apart.
        /// </summary>
        public TextBlock text_info = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 8) };

        public VersionUpdateInfo()
        {
            StackPanel root = new StackPanel();
            root.Children.Add(text_version);
            root.Children.Add(text_info);
            Content = root;
        }
    }
}
