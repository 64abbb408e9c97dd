// Order.UserControl2: the order report grid, two of which OrderReport shows: every order, and (with
// WorkingOnly) the orders still working. It lists Common.reportDatas (filled by ToggleButtons),
// narrowed to the symbols of the position rows marked by a click (OrderManager_FilterPositionSymbol);
// it can be grouped (SetGroupWindow).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using I4Framework;
using static I4Framework.Define;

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
    }
}
