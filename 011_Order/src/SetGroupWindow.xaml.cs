// Order.SetGroupWindow: picks the fields (and their order) a report groups its rows by, and hands
// them to the report that opened it: the order report (UserControl2, parent_report) or a position
// panel (UserControl4 parent_position, UserControl4_1 parent_position2), through its
// SetGroup(properties, labels). One window is kept (self) and shown again; closing only hides it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using I4Framework;
using static I4Framework.Define;

namespace Order
{
    public partial class SetGroupWindow : Window
    {
        /// <summary>
        /// The one window kept and shown again; each new instance replaces it here from its
        /// constructor.
        /// </summary>
        public static SetGroupWindow self = null;

        /// <summary>One groupable field: the row property and its label.</summary>
        public class GroupField
        {
            public string Property { get; set; }
            public string Label { get; set; }
            /// <summary>
            /// Whether the user picked this field; only checked fields go to the report, in their
            /// list order.
            /// </summary>
            public bool Check { get; set; }
        }

        /// <summary>
        /// WindowType number that decides which fields LoadFields lists; the constructor and the
        /// parent setters both set it.
        /// </summary>
        private int type;
        /// <summary>
        /// The report that receives the choice: the last parent set to a non-null value. Setting a
        /// parent to null keeps the earlier target.
        /// </summary>
        private object target;
        private UserControl2 _parent_report;
        private UserControl4 _parent_position;
        private UserControl4_1 _parent_position2;
        private readonly ObservableCollection<GroupField> fields = new ObservableCollection<GroupField>();

        /// <summary>The report the choice goes to is the one set last.</summary>
        public UserControl2 parent_report
        {
            get { return _parent_report; }
            // Setting a parent also switches type, so the next showing lists that report's fields.
            // An already visible window keeps its list until it is shown again.
            set { _parent_report = value; if (value != null) { target = value; type = (int)WindowType.OrderReport; } }
        }
        public UserControl4 parent_position
        {
            get { return _parent_position; }
            set { _parent_position = value; if (value != null) { target = value; type = (int)WindowType.PositionReport; } }
        }
        public UserControl4_1 parent_position2
        {
            get { return _parent_position2; }
            set { _parent_position2 = value; if (value != null) { target = value; type = (int)WindowType.PositionReport; } }
        }

        /// <param name="type">WindowType of the opening report: its rows' fields are listed.</param>
        public SetGroupWindow(int type)
        {
            InitializeComponent();
            self = this;
            this.type = type;
            Title = Func.GetResource("TradeReport.k25", "Group").ToString();
            listBox_fields.ItemsSource = fields;
            // Refilled every time it is shown, for the report that opened it.
            IsVisibleChanged += (s, e) => { if (IsVisible) LoadFields(); };
        }

        private void LoadFields()
        {
            // Clearing here discards the previous order and checks, so each showing starts from
            // the default order with nothing checked.
            fields.Clear();
            // Any type other than OrderReport gets the position fields.
            if (type == (int)WindowType.OrderReport)
            {
                fields.Add(new GroupField { Property = "ShowAccount", Label = Func.GetResource("PositionReport.k03", "Account").ToString() });
                fields.Add(new GroupField { Property = "ProductName", Label = "Product" });
                fields.Add(new GroupField { Property = "BuySell", Label = "Side" });
                fields.Add(new GroupField { Property = "ExecTypeTextString", Label = "Status" });
            }
            else
            {
                fields.Add(new GroupField { Property = "ShowAccount", Label = Func.GetResource("PositionReport.k03", "Account").ToString() });
                fields.Add(new GroupField { Property = "ProductType", Label = "ProductType" });
                fields.Add(new GroupField { Property = "Exchange", Label = "Exchange" });
                fields.Add(new GroupField { Property = "Underlying", Label = "Underlying" });
                fields.Add(new GroupField { Property = "CurrencyToClient", Label = Func.GetResource("PositionReport.k42", "Currency").ToString() });
                fields.Add(new GroupField { Property = "LeftDayString", Label = "LeftDay" });
            }
        }

        /// <summary>
        /// Moves the selected field by step: -1 up, 1 down. No selection, or a move past either end
        /// (e.g. index 0 with step -1), does nothing.
        /// </summary>
        private void Move(int step)
        {
            int index = listBox_fields.SelectedIndex;
            if (index < 0 || index + step < 0 || index + step >= fields.Count)
                return;
            fields.Move(index, index + step);
            // Reselects the moved field, so repeated clicks keep moving the same field.
            listBox_fields.SelectedIndex = index + step;
        }

        private void btn_up_Click(object sender, RoutedEventArgs e)
        {
            Move(-1);
        }

        private void btn_down_Click(object sender, RoutedEventArgs e)
        {
            Move(1);
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Properties and labels are parallel lists: the same index names the same field.
                // With nothing checked, both lists are empty and are still sent, so the report
                // gets no grouping fields.
                List<string> properties = fields.Where(f => f.Check).Select(f => f.Property).ToList();
                List<string> labels = fields.Where(f => f.Check).Select(f => f.Label).ToList();
                // The report's kind decides which SetGroup is called; with no target set, nothing
                // is sent.
                if (target is UserControl2 report)
                    report.SetGroup(properties, labels);
                else if (target is UserControl4 position)
                    position.SetGroup(properties, labels);
                else if (target is UserControl4_1 position2)
                    position2.SetGroup(properties, labels);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // Runs after an error too, which is logged first; Close ends in OnClosing, which only
            // hides the window.
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancelling the close and hiding keeps the window, and self, usable for the next
            // Show.
            e.Cancel = true;
            Hide();
        }
    }
}
