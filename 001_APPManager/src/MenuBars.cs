// The page menus of the newer layouts and the status line: MenuBar (layout "1": static buttons),
// MenuBar2 (layout "2": each entry a selected/unselected pair), StatusBar and UserInfo (the member
// id). Written for the build from their callers (MainContent.ShowPage, the update checks);
// MainContent.CreatePages places them.
using System.Windows;
using System.Windows.Controls;
using I4Framework;

namespace APPManager
{
    static class MenuButtons
    {
        /// <summary>A menu button: Tag 1-3 shows that page, "update" asks for the system update.</summary>
        public static Button Make(string text, string tag, string style)
        {
            Button b = new Button { Content = text, Tag = tag, Margin = new Thickness(2), Style = Func.GetResource(style, null) as Style };
            b.Click += (s, e) =>
            {
                if (tag == "update")
                {
                    MainContent.self.UpdateConfirmDialogCount++;
                    DialogWindow d = new DialogWindow(1, true, "", "", true);
                    d.ShowDialog();
                }
                else
                {
                    MainContent.self.ShowPage(int.Parse(tag));
                }
            };
            return b;
        }
    }

    public class MenuBar : UserControl
    {
        public static Button btn1;
        public static Button btn2;
        public static Button btn3;
        /// <summary>The system update button, shown when an update is ready.</summary>
        public static Button btn4;

        public MenuBar()
        {
            btn1 = MenuButtons.Make(Func.GetResource("APPM.MenuApps", "Apps").ToString(), "1", "APPM.MenuItem1");
            btn2 = MenuButtons.Make(Func.GetResource("APPM.k804", "Apps management").ToString(), "2", "APPM.MenuItem2");
            btn3 = MenuButtons.Make(Func.GetResource("APPM.k803", "Settings").ToString(), "3", "APPM.MenuItem3");
            btn4 = MenuButtons.Make(Func.GetResource("APPM.k401", "System update").ToString(), "update", "RedButtonSquare");
            btn4.Visibility = Visibility.Collapsed;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(btn1);
            panel.Children.Add(btn2);
            panel.Children.Add(btn3);
            panel.Children.Add(btn4);
            Content = panel;
        }
    }

    public class MenuBar2 : UserControl
    {
        public static MenuBar2 self;
        public Button btn1, btn1_2, btn2, btn2_2, btn3, btn3_2, btn4;

        public MenuBar2()
        {
            self = this;
            btn1 = MenuButtons.Make(Func.GetResource("APPM.MenuApps", "Apps").ToString(), "1", "APPM.MenuItem1_Selected");
            btn1_2 = MenuButtons.Make(Func.GetResource("APPM.MenuApps", "Apps").ToString(), "1", "APPM.MenuItem1");
            btn2 = MenuButtons.Make(Func.GetResource("APPM.k804", "Apps management").ToString(), "2", "APPM.MenuItem2_Selected");
            btn2_2 = MenuButtons.Make(Func.GetResource("APPM.k804", "Apps management").ToString(), "2", "APPM.MenuItem2");
            btn3 = MenuButtons.Make(Func.GetResource("APPM.k803", "Settings").ToString(), "3", "APPM.MenuItem3_Selected");
            btn3_2 = MenuButtons.Make(Func.GetResource("APPM.k803", "Settings").ToString(), "3", "APPM.MenuItem3");
            btn4 = MenuButtons.Make(Func.GetResource("APPM.k401", "System update").ToString(), "update", "RedButtonSquare");
            btn4.Visibility = Visibility.Collapsed;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (Button[] pair in new[] { new[] { btn1, btn1_2 }, new[] { btn2, btn2_2 }, new[] { btn3, btn3_2 } })
            {
                // The two buttons of an entry share one cell; ShowPage shows one of them.
                Grid cell = new Grid();
                cell.Children.Add(pair[0]);
                cell.Children.Add(pair[1]);
                pair[0].Visibility = Visibility.Hidden;
                panel.Children.Add(cell);
            }
            panel.Children.Add(btn4);
            Content = panel;
        }
    }

    /// <summary>The member id shown in the status line (postfix "4" layout).</summary>
    public class StatusBar : UserControl
    {
        public static StatusBar self;
        readonly TextBlock text_id = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };

        public StatusBar()
        {
            self = this;
            Content = text_id;
        }

        public void ChangeLoginID(string id) => text_id.Text = id;
    }

    /// <summary>The logged-in member's id beside the menu.</summary>
    public class UserInfo : UserControl
    {
        public static UserInfo self;
        readonly TextBlock text_id = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };

        public UserInfo()
        {
            self = this;
            Content = text_id;
        }

        public void ChangeLoginID(string id) => text_id.Text = id;
    }
}
