using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using I4Framework;
using static I4Framework.Define;

namespace TQuote
{
    /// <summary>
    /// Column settings dialog shared by the T-quote board and the grids of the quote list and the
    /// order reports. It lists the owner's columns in colDatas, where the owner reads the choice
    /// back after the dialog.
    /// - T-quote board owner: Call/Put visibility per column, font size, column sync and symmetry;
    ///   OK sends OptionTrader_ChangeFontSize and OptionTrader_ChangeColumnShowHide, which the
    ///   boards apply. The board keeps one window and shows it again, so it hides instead of closing.
    /// - Other owners (one grid, "myDataGrid" or the first DataGrid found): Check per column; OK sets
    ///   DialogResult and calls the owner's public ModifyColumnSetting() when it has one.
    /// A column with an empty header is listed under the localized "K-Bar" name, as the owners match it.
    /// </summary>
    public partial class ColumnSettingWindow : Window
    {
        public static List<ColumnData> colDatas = new List<ColumnData>();

        private readonly FrameworkElement owner;
        private readonly TQuoteUC board;

        public ColumnSettingWindow(FrameworkElement owner)
        {
            InitializeComponent();
            this.owner = owner;
            this.board = owner as TQuoteUC;
            Title = Func.GetResource("ColumnSettingWindow.k0100", "Column Setting").ToString();
            Window ownerWindow = owner == null ? null : Window.GetWindow(owner);
            if (ownerWindow != null && ownerWindow.IsLoaded)
                Owner = ownerWindow;

            bool isBoard = board != null;
            dataGrid_columns.Columns[1].Visibility = isBoard ? Visibility.Visible : Visibility.Collapsed;
            dataGrid_columns.Columns[2].Visibility = isBoard ? Visibility.Visible : Visibility.Collapsed;
            dataGrid_columns.Columns[3].Visibility = isBoard ? Visibility.Collapsed : Visibility.Visible;
            panel_board.Visibility = isBoard ? Visibility.Visible : Visibility.Collapsed;

            // Reloaded every time the window is shown, so a reused window shows the current state.
            IsVisibleChanged += (s, e) => { if (IsVisible) LoadColumns(); };
            LoadColumns();
        }

        private void LoadColumns()
        {
            try
            {
                List<ColumnData> list = new List<ColumnData>();
                if (board != null)
                {
                    foreach (DataGridColumn col in board.dataGrid_Call.Columns)
                    {
                        string name = HeaderName(col);
                        DataGridColumn put = board.dataGrid_Put.Columns.FirstOrDefault(c => HeaderName(c) == name);
                        list.Add(new ColumnData { Name = name, Call = col.Visibility == Visibility.Visible, Put = put != null && put.Visibility == Visibility.Visible });
                    }
                    int_fontsize.Value = TQuoteUC.fontsize;
                    checkbox_sync.IsChecked = board.ColumnSync == "1";
                    checkbox_symmetry.IsChecked = board.ColumnSymmetry == "1";
                }
                else
                {
                    DataGrid grid = FindGrid(owner);
                    if (grid != null)
                        foreach (DataGridColumn col in grid.Columns)
                            list.Add(new ColumnData { Name = HeaderName(col), Check = col.Visibility == Visibility.Visible });
                }
                colDatas = list;
                dataGrid_columns.ItemsSource = colDatas;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private static string HeaderName(DataGridColumn col)
        {
            string header = col.Header == null ? "" : col.Header.ToString();
            return header == "" ? Func.GetResource("Quote.k19", "K-Bar").ToString() : header;
        }

        private static DataGrid FindGrid(FrameworkElement element)
        {
            if (element == null)
                return null;
            if (element.FindName("myDataGrid") is DataGrid named)
                return named;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DataGrid grid)
                    return grid;
                DataGrid found = FindGrid(child as FrameworkElement);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGrid_columns.CommitEdit(DataGridEditingUnit.Row, true);
                if (board != null)
                {
                    Func.SendMessage(this, MessageType.Default, null, "OptionTrader_ChangeFontSize");
                    Func.SendMessage(this, MessageType.Default, null, "OptionTrader_ChangeColumnShowHide");
                    Hide();
                }
                else
                {
                    owner?.GetType().GetMethod("ModifyColumnSetting", Type.EmptyTypes)?.Invoke(owner, null);
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            if (board != null)
                Hide();
            else
                DialogResult = false;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The board's window is shown again by the next ShowSettingWindow, so it must not close.
            if (board != null)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }
    }
}
