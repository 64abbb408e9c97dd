// Stand-in for ProductSelector.MainWindow (the maker's symbol picker window). A plain window: the
// user types a symbol and its name. Type 0 edits the custom product list: OK keeps the list in
// custom_list, writes it to AppUsersRootPath\ProductSelector.custom.txt ("symbol:name" lines) and
// sends "ChangeCustom" with the "symbol,name" entries. Type 1 picks one symbol: OK sends
// "OrderBox_FindSymbol" with { symbol, name }. The real picker's search over the quote server's
// symbol tree is not rebuilt.
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using I4Framework;

namespace ProductSelector
{
    public partial class MainWindow : Window
    {
        public static List<Data> custom_list = new List<Data>();

        private readonly int type;
        private readonly TextBox symbolBox = new TextBox { Margin = new Thickness(2) };
        private readonly TextBox nameBox = new TextBox { Margin = new Thickness(2) };
        private readonly ListBox listBox = new ListBox { Margin = new Thickness(2) };

        public static void ShowWindow(int type, List<Data> list, Window owner, bool modal)
        {
            MainWindow w = new MainWindow(type, list);
            if (owner != null && owner.IsLoaded)
                w.Owner = owner;
            if (modal)
                w.ShowDialog();
            else
                w.Show();
        }

        public MainWindow(int type, List<Data> list)
        {
            this.type = type;
            Title = type == 0 ? "Custom products" : "Find symbol";
            Width = 360;
            Height = type == 0 ? 400 : 160;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (list != null)
                foreach (Data d in list)
                    listBox.Items.Add(new Data(d.Symbol, d.Name));

            StackPanel fields = new StackPanel();
            fields.Children.Add(new Label { Content = "Symbol" });
            fields.Children.Add(symbolBox);
            fields.Children.Add(new Label { Content = "Name" });
            fields.Children.Add(nameBox);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            if (type == 0)
            {
                buttons.Children.Add(MakeButton("Add", Add_Click));
                buttons.Children.Add(MakeButton("Remove", Remove_Click));
            }
            buttons.Children.Add(MakeButton("OK", OK_Click));
            buttons.Children.Add(MakeButton("Cancel", (s, e) => Close()));

            DockPanel root = new DockPanel();
            DockPanel.SetDock(fields, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(fields);
            root.Children.Add(buttons);
            if (type == 0)
                root.Children.Add(listBox);
            Content = root;
        }

        private static Button MakeButton(string text, RoutedEventHandler click)
        {
            Button b = new Button { Content = text, MinWidth = 70, Margin = new Thickness(2) };
            b.Click += click;
            return b;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            string symbol = symbolBox.Text.Trim();
            if (symbol == "")
                return;
            listBox.Items.Add(new Data(symbol, nameBox.Text.Trim()));
            symbolBox.Text = "";
            nameBox.Text = "";
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedIndex >= 0)
                listBox.Items.RemoveAt(listBox.SelectedIndex);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (type == 0)
            {
                Add_Click(sender, e);
                List<Data> list = new List<Data>();
                List<string> fileLines = new List<string>();
                List<string> entries = new List<string>();
                foreach (Data d in listBox.Items)
                {
                    list.Add(d);
                    fileLines.Add(d.Symbol + ":" + d.Name);
                    entries.Add(d.Symbol + "," + d.Name);
                }
                custom_list = list;
                string filename = Prop.AppUsersRootPath + "ProductSelector.custom.txt";
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                File.WriteAllLines(filename, fileLines.ToArray());
                Func.SendMessage(this, Define.MessageType.ShowSelectedValue, entries, "ChangeCustom");
            }
            else
            {
                string symbol = symbolBox.Text.Trim();
                if (symbol == "")
                    return;
                Func.SendMessage(this, Define.MessageType.ShowSelectedValue, new string[] { symbol, nameBox.Text.Trim() }, "OrderBox_FindSymbol");
            }
            Close();
        }
    }
}
