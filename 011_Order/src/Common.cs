// Order.Common: the order manager's shared state. ToggleButtons (the data layer) fills the account
// maps, the position, margin and order collections from the trade API; the position panels, the
// order report grid and the dialogs read them. Also the display settings the panels share and the
// grid helpers (column order restore, CSV export, price colours).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using I4Framework;
using Microsoft.Win32;
using TCTradeWrapperAPILib;
using static I4Framework.Define;

namespace Order
{
    public static class Common
    {
        /// <summary>Rows UserControl4 shows: list_all_position after its filters (its SetFilter).</summary>
        public static ObservableCollection<PositionData> positionDatas = new ObservableCollection<PositionData>();
        /// <summary>Every position row, the source of UserControl4_1's filtered view.</summary>
        public static ObservableCollection<PositionData> positionDatas2 = new ObservableCollection<PositionData>();
        /// <summary>Every position row the trade API reported, in its order.</summary>
        public static List<PositionData> list_all_position = new List<PositionData>();
        /// <summary>Margin rows, one per account and currency.</summary>
        public static ObservableCollection<MarginData> marginData = new ObservableCollection<MarginData>();
        /// <summary>Order report rows, newest first.</summary>
        public static ObservableCollection<ReportData> reportDatas = new ObservableCollection<ReportData>();

        /// <summary>Accounts and group accounts by "broker-account".</summary>
        public static ConcurrentDictionary<string, ADIAccount> accountMap = new ConcurrentDictionary<string, ADIAccount>();
        public static ConcurrentDictionary<string, ADIAccount> accountGroupMap = new ConcurrentDictionary<string, ADIAccount>();
        /// <summary>The "broker-account" keys a panel shows, by the panel's groupID: "" lists every
        /// account, a group account's key lists its members.</summary>
        public static ConcurrentDictionary<string, List<string>> dict_groupID_showAcc = new ConcurrentDictionary<string, List<string>>();
        /// <summary>Account names by "broker-account".</summary>
        public static ConcurrentDictionary<string, string> dict_accountName = new ConcurrentDictionary<string, string>();
        /// <summary>Symbols of the position rows marked by a click (PositionData.IsFilter).</summary>
        public static List<string> list_filter_position_symbol = new List<string>();

        /// <summary>Last totals published per "broker-account-currency": day P&amp;L, its futures
        /// part, option and stock market value.</summary>
        public static ConcurrentDictionary<string, decimal> m_dict_AccPL = new ConcurrentDictionary<string, decimal>();
        public static ConcurrentDictionary<string, decimal> m_dict_AccPLFuture = new ConcurrentDictionary<string, decimal>();
        public static ConcurrentDictionary<string, decimal> m_dict_AccMVO = new ConcurrentDictionary<string, decimal>();
        public static ConcurrentDictionary<string, decimal> m_dict_AccMVS = new ConcurrentDictionary<string, decimal>();

        /// <summary>Decimals shown for volatilities and the greeks.</summary>
        public static int frac_IV = 4;
        public static int frac_Delta = 4;
        public static int frac_Gamma = 4;
        public static int frac_Theta = 4;
        public static int frac_Vega = 4;
        public static int frac_Rho = 4;

        /// <summary>The currency code of the summary row an account in several currencies reports
        /// besides its per-currency rows; the totals go to that row.</summary>
        public static string BaseCurrencyString = "BASE";

        /// <summary>The skin the shell runs ("Dark" for the dark one).</summary>
        public static string AppExtendedResources
        {
            get { return Func.GetAppCommonProperty("AppExtendedResources", "").ToString(); }
        }

        /// <summary>Risk ratio mode of the margin rows: "1" margin over equity, otherwise equity
        /// over margin.</summary>
        public static string MarginLevelCal
        {
            get { return Func.GetAppCommonProperty("OrderManager_MarginLevelCal", "0").ToString(); }
        }

        /// <summary>Puts the grid's columns back in the order saved under key: a comma list holding,
        /// per column in the Columns collection, its DisplayIndex. A list that does not fit the
        /// grid (count or values) is ignored.</summary>
        public static void RestoreDataGridColumnInfo(DataGrid grid, string key, object owner)
        {
            try
            {
                string saved = Func.GetAppCommonProperty(key, "").ToString();
                if (saved == "")
                    return;
                string[] arr = saved.Split(',');
                if (arr.Length != grid.Columns.Count)
                    return;
                int[] columnAt = Enumerable.Repeat(-1, arr.Length).ToArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (!int.TryParse(arr[i], out int display) || display < 0 || display >= arr.Length || columnAt[display] != -1)
                        return;
                    columnAt[display] = i;
                }
                // Placing the display slots in ascending order lands every column in its place.
                for (int display = 0; display < columnAt.Length; display++)
                    grid.Columns[columnAt[display]].DisplayIndex = display;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, owner, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Writes the grid's visible text columns, in display order, and its rows to a CSV
        /// file the user picks (default name: title and date). reportType only tags the log line
        /// (1 orders, 2 positions).</summary>
        public static void ExportCsv(DataGrid grid, string title, int reportType)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "CSV (*.csv)|*.csv";
                dialog.FileName = title + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
                if (dialog.ShowDialog() != true)
                    return;

                List<DataGridBoundColumn> columns = grid.Columns.OfType<DataGridBoundColumn>()
                    .Where(c => c.Visibility == Visibility.Visible && c.Binding is Binding)
                    .OrderBy(c => c.DisplayIndex).ToList();
                StringBuilder csv = new StringBuilder();
                csv.AppendLine(string.Join(",", columns.Select(c => CsvField(c.Header == null ? "" : c.Header.ToString()))));
                foreach (object item in grid.Items)
                {
                    if (item == null || item == CollectionView.NewItemPlaceholder)
                        continue;
                    csv.AppendLine(string.Join(",", columns.Select(c => CsvField(ReadPath(item, ((Binding)c.Binding).Path.Path)))));
                }
                File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
                Func.SystemLogger(LogStatus.INFO, grid, "[ExportCsv] type=" + reportType + " rows=" + grid.Items.Count + " file=" + dialog.FileName);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, grid, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private static string ReadPath(object item, string path)
        {
            object value = item;
            foreach (string name in (path ?? "").Split('.'))
            {
                if (value == null || name == "")
                    break;
                value = value.GetType().GetProperty(name)?.GetValue(value, null);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
        }

        private static string CsvField(string text)
        {
            text = text ?? "";
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return text;
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Price colour code, the order ticket's rule (NewOrderBox.OrderBox.getColorType):
        /// 0 none (no value, zero or equal to the reference), 1 above and 2 below the reference; with
        /// type 1 and both limits known, 3 at or over the upper limit and 4 at or under the lower one;
        /// with both limits known, any type other than 0 and 1 gives 0.</summary>
        public static int getColorType(int type, long value, long reference, long upper, long lower)
        {
            return NewOrderBox.OrderBox.getColorType(type, value, reference, upper, lower);
        }
    }
}
