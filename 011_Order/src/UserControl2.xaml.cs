// Order.UserControl2: the order report grid, two of which OrderReport shows: every order, and (with
// WorkingOnly) the orders still working. It lists Common.reportDatas (filled by ToggleButtons),
// narrowed to the symbols of the position rows marked by a click (OrderManager_FilterPositionSymbol);
// it can be grouped (SetGroupWindow), exported to CSV and have its columns chosen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using I4Framework;
using static I4Framework.Define;
using ColumnSettingWindow = TQuote.ColumnSettingWindow;

namespace Order
{
    public partial class UserControl2 : UserControl
    {
        /// <summary>Show only orders that still work (quantity left and cancellable).</summary>
        public bool WorkingOnly { get; set; }

        private readonly ListCollectionView view;

        public UserControl2()
        {
            InitializeComponent();

            view = new ListCollectionView(Common.reportDatas);
            view.Filter = obj =>
            {
                ReportData data = obj as ReportData;
                if (data == null)
                    return false;
                if (WorkingOnly && (data.LeavesQty <= 0 || !data.BtnEnable))
                    return false;
                List<string> symbols = Common.list_filter_position_symbol.ToList();
                return symbols.Count == 0 || symbols.Contains(data.Symbol);
            };
            myDataGrid.ItemsSource = view;

            btn_group.Click += btn_group_Click;
            myDataGrid.ContextMenu = CreateContextMenu();
            Loaded += (s, e) =>
            {
                txt_title.Text = WorkingOnly ? Func.GetResource("TradeReport.k02", "Working Orders").ToString()
                                             : Func.GetResource("TradeReport.k01", "Orders").ToString();
                view.Refresh();
            };

            Func.RegisterMessage(this, "OrderManager_FilterPositionSymbol", false);
        }

        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            if (Group.ToString() == "OrderManager_FilterPositionSymbol")
            {
                Dispatcher.BeginInvoke(new Action(() => view.Refresh()));
            }
        }

        private ContextMenu CreateContextMenu()
        {
            ContextMenu menu = new ContextMenu();
            MenuItem csv = new MenuItem { Header = Func.GetResource("TradeReport.k62", "Export CSV").ToString() };
            csv.Click += (s, e) => Common.ExportCsv(myDataGrid, Func.GetResource("TradeReport.k01", "Orders").ToString(), 1);
            menu.Items.Add(csv);
            MenuItem columns = new MenuItem { Header = Func.GetResource("ColumnSettingWindow.k0100", "Column Setting").ToString() };
            columns.Click += (s, e) =>
            {
                ColumnSettingWindow window = new ColumnSettingWindow(this);
                Point point = PointToScreen(Mouse.GetPosition(this));
                window.Top = point.Y - 100;
                window.Left = point.X - 70;
                window.ShowDialog();
            };
            menu.Items.Add(columns);
            return menu;
        }

        private void btn_group_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SetGroupWindow.self == null)
                {
                    new SetGroupWindow((int)WindowType.OrderReport) { Owner = Prop.MainWindow, parent_report = this }.ShowDialog();
                }
                else
                {
                    SetGroupWindow.self.parent_report = this;
                    SetGroupWindow.self.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Groups the rows by the properties in list, labelled by grouplist.</summary>
        public void SetGroup(List<string> list, List<string> grouplist)
        {
            view.GroupDescriptions.Clear();
            foreach (string property in list)
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription(property));
            }
            txt_group.Text = grouplist.Count == 0 ? "" : "（" + string.Join(" > ", grouplist) + "）";
        }

        /// <summary>Shows the columns ticked in the column window (matched by header).</summary>
        public void ModifyColumnSetting()
        {
            foreach (DataGridColumn col in myDataGrid.Columns)
            {
                TQuote.ColumnData data = ColumnSettingWindow.colDatas.FirstOrDefault(c => c.Name == (col.Header ?? "").ToString());
                if (data != null)
                {
                    col.Visibility = data.Check ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
