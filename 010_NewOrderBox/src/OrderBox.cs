/*
 * Reconfigures the order entry panel whenever the user picks a different order type in
 * combobox_OrderType. The selected item's Tag string selects a switch case. Most cases look up the
 * allowed time-in-force codes for that type in dict_orderTypeMatrix, turn each code into a Visible
 * or Collapsed flag on orderData, and pick a default entry in combobox_TimeInForce from those
 * flags. Each case then shows or hides the price, tick, stop, market and limit grids and pre-fills
 * price boxes from orderData's Ask, Bid or TradingPrice according to m_side. The handler also
 * writes the shared OrderType field, clears needSetPrice for the market-style types, and logs any
 * exception instead of letting it leave the event.
 */
using I4Framework;
using static I4Framework.Define;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Linq;

namespace NewOrderBox
{ 
    public partial class OrderBox : UserControl
    {
        #region ComboBox
        /// <summary>
        /// 選項切換 Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combobox_OrderType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The whole handler runs inside one try block. If a step fails partway through a case,
            // the controls changed before it keep their new state, the rest of that case is
            // skipped, and the catch only logs the failure.
            try
            {
                // SelectedIndex is -1 when nothing is selected, and then nothing at all is
                // changed. Otherwise the stop label is first reset to its Stop text because cases
                // 7 and 8 rename it to Touch. Without that reset, moving from an MIT type back to
                // Stop would keep the Touch label.
                if (combobox_OrderType.SelectedIndex > -1)
                {
                    //重設text_stopPrice
                    text_stopPrice.Text = Func.GetResource("NewOrderBox.k08", "Stop").ToString();
                    //TIF Control
                    ComboBoxItem selectedItem = combobox_OrderType.SelectedItem as ComboBoxItem;
                    // OrderType stores the raw Tag text, such as "1" or "300", not a name. It is
                    // written before the switch, so a Tag that matches no case still updates
                    // OrderType while every control keeps the state the previous selection left.
                    // If the item is not a ComboBoxItem or its Tag is null, this dereference
                    // throws before OrderType changes, and the catch logs it.
                    OrderType = selectedItem.Tag.ToString();

                    // Tags are compared as exact strings, so "01" or " 1" matches no case. The
                    // fifteen cases fall into three groups. Market-style types (1, 10, 11, 20 to
                    // 24) lock the price box. The limit type (2) opens the price box. Stop and
                    // touch types (3, 4, 7, 8, 300, 400) swap the price row for the stop, market
                    // and limit rows.
                    switch (selectedItem.Tag.ToString())
                    {
                        // Market is one of only two cases, the other being 20, that prefer IOC
                        // over ROD when choosing the default time in force.
                        case "1":  //Market
                            // needSetPrice is only ever cleared in this handler; no case sets it
                            // back to true. The limit, stop and touch cases leave it as an earlier
                            // selection left it.
                            needSetPrice = false;
                            // If the matrix has no MARKET entry, this block is skipped. All six
                            // visibility flags then keep whatever the previously selected type
                            // set, and the default pick below reads those carried-over values.
                            if (dict_orderTypeMatrix.ContainsKey("MARKET"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["MARKET"];

                                // Each of the six codes is tested on its own, so the order of the
                                // list and any duplicates in it make no difference. A listed code
                                // shows its option. Any code left out becomes Collapsed, the
                                // Visibility value that takes no layout space. Example:
                                // ["IOC","FOK"] shows IOC and FOK and collapses ROD, OPG, GTC and
                                // GTD. List.Contains on strings is case-sensitive, so "ioc" would
                                // not match.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                // IOC is tested second here, but it is the first flag the Market
                                // default pick looks at. Its visibility therefore decides whether
                                // SelectedIndex becomes 1.
                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                // OPG, GTC and GTD are set here but play no part in the default
                                // pick below, which reads only the ROD, IOC and FOK flags.
                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;

                                // The default pick below tries IOC first, then FOK, then ROD,
                                // pairing SelectedIndex 1 with IOC, 2 with FOK and 0 with ROD.
                                // Example: a list of ["ROD","FOK"] collapses IOC, so the FOK test
                                // wins and index 2 is selected. If none of the three is visible,
                                // for instance with a list of only ["GTC"], SelectedIndex stays
                                // where the previous selection put it.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;
                            else if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // These grids are set to Hidden rather than Collapsed, so each keeps
                            // its layout slot and the panel does not shift as order types change.
                            // The tick grid goes with the locked price box: it is hidden whenever
                            // the price cannot be typed.
                            grid_tick.Visibility = Visibility.Hidden;
                            // The market-style types use only the single price row, so the stop,
                            // market and limit rows are all hidden. Any stop or limit values typed
                            // earlier remain in their text boxes, just out of view.
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            // textBox_price_market and textBox_price share grid_price and are
                            // always toggled as a pair, so only one of them shows. The stop and
                            // touch cases leave both untouched.
                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // Only plain Market shows a looked-up label in the read-only box. The
                            // other market-style cases (10, 11, 20 to 24) show a literal "-".
                            textBox_price_market.Text = Func.GetResource("NewOrderBox.k09", "Market").ToString();

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Limit is the only case that re-enables the price spinner and shows the
                        // tick grid. It does not touch needSetPrice, so the flag keeps whatever a
                        // market-style selection set.
                        case "2":  //限價指令
                            // With no LIMIT entry, the flags from the previous type survive and
                            // drive the ROD-first default below.
                            if (dict_orderTypeMatrix.ContainsKey("LIMIT"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["LIMIT"];

                                // The six tests below match the Market block code for code. Only
                                // the key read from the matrix differs, so the same list would
                                // produce the same flags.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below tries ROD first, then IOC, then FOK,
                                // unlike Market, which tries IOC first. Example: with
                                // ["IOC","FOK"], ROD is collapsed, so IOC wins and index 1 is
                                // selected. With ["ROD","IOC"], ROD wins and index 0 is selected.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }

                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // Of the cases that set grid_tick, only this one makes it visible. The
                            // stop and touch cases never touch it.
                            grid_tick.Visibility = Visibility.Visible;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            // This undoes the market-style swap: the read-only box is hidden and
                            // the editable price box returns, so whatever text the market case
                            // showed is no longer seen.
                            textBox_price_market.Visibility = Visibility.Hidden;
                            textBox_price.Visibility = Visibility.Visible;
                            //允許輸入
                            buttonSpinner_price.IsEnabled = true;

                            // A nonzero price takes priority over market data and is written with
                            // price.ToString(). Only when price is 0 is the box pre-filled from
                            // the quote. For example, price 0 on a buy order shows orderData.Ask,
                            // while any nonzero price shows that value whatever the side.
                            if (price == 0)
                            {
                                // A buy fills the ask and a sell fills the bid. Any other side
                                // value falls back to TradingPrice.
                                if (m_side == Define.ORDER_BUYSELL.BUY)
                                    textBox_price.Text = orderData.Ask;
                                else if (m_side == Define.ORDER_BUYSELL.SELL)
                                    textBox_price.Text = orderData.Bid;
                                else
                                    textBox_price.Text = orderData.TradingPrice;
                            }
                            else
                                textBox_price.Text = price.ToString();
                            break;
                        // Stop replaces the price row with the stop and market rows. It leaves
                        // needSetPrice, the price spinner, the tick grid and both price text boxes
                        // exactly as the previous selection set them.
                        case "3": //Stop Loss
                            // With no STOP key, the time-in-force flags carry over from the
                            // previous type, and the ROD-first default below runs on them.
                            if (dict_orderTypeMatrix.ContainsKey("STOP"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["STOP"];

                                // Same six independent Contains tests as the other matrix-driven
                                // cases. A missing code collapses its option, and a listed one
                                // shows it.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default for Stop tries ROD, then IOC, then FOK. Example:
                                // ["FOK","GTC"] leaves only FOK of the three visible, so index 2
                                // is selected.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }

                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Hidden;
                            // Stop pairs the stop row with the market row. Stop limit (case 4)
                            // pairs the stop row with the limit row instead, and the two cases
                            // differ only in which of these rows is visible.
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Visible;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            // Same side rule as Limit: ask for buy, bid for sell, TradingPrice for
                            // anything else.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                                textBox_stopPrice.Text = orderData.Ask;
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                                textBox_stopPrice.Text = orderData.Bid;
                            else
                                textBox_stopPrice.Text = orderData.TradingPrice;
                            // Unlike Limit, Stop fills the stop box from the quote every time,
                            // with no check of the price field, so a value typed earlier in
                            // textBox_stopPrice is overwritten on each selection.
                            break;
                        // Stop limit reads the STPLMT matrix entry and shows both the stop and
                        // limit rows, pre-filling both boxes from the same side-based quote.
                        case "4":  //stop limit
                            // A missing STPLMT key skips the flag updates, so the time-in-force
                            // options shown are the ones the prior order type allowed.
                            if (dict_orderTypeMatrix.ContainsKey("STPLMT"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["STPLMT"];

                                // As in the other cases, each code maps on its own to Visible or
                                // Collapsed, so an empty list collapses all six options.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default for stop limit follows the ROD, IOC, FOK order.
                                // Example: an empty list collapses all three, so no test passes
                                // and SelectedIndex is left unchanged.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Hidden;
                            // The market row is hidden and the limit row shown. This is the
                            // reverse of case 3, so that in both cases exactly two of the three
                            // lower rows show next to the stop row.
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Visible;

                            // Stop and limit both start from the same quote. For example, a buy
                            // with an ask of 100 puts 100 in both fields.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                            {
                                textBox_stopPrice.Text = orderData.Ask;
                                textBox_limitPrice.Text = orderData.Ask;
                            }
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                            {
                                // A sell fills both boxes with the bid, mirroring the buy branch.
                                textBox_stopPrice.Text = orderData.Bid;
                                textBox_limitPrice.Text = orderData.Bid;
                            }
                            else
                            {
                                // Any m_side other than BUY or SELL reaches this branch. Both
                                // boxes then take TradingPrice, the same fallback every side-based
                                // fill in this handler uses.
                                textBox_stopPrice.Text = orderData.TradingPrice;
                                textBox_limitPrice.Text = orderData.TradingPrice;
                            }

                            break;
                        // Best Market at TCLOSE shares Market's IOC-first default ordering but
                        // shows "-" instead of a looked-up Market label.
                        case "20":  //Best Market at TCLOSE
                            // Cleared like the other market-style types, since the price box is
                            // locked below.
                            needSetPrice = false;
                            // The matrix key for this type is BST. When it is absent, the previous
                            // flags stay in effect for the IOC-first pick below.
                            if (dict_orderTypeMatrix.ContainsKey("BST"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["BST"];

                                // Same per-code mapping: listed codes are shown, unlisted ones
                                // collapsed.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The pick below tries IOC, then FOK, then ROD. Example:
                                // ["ROD","IOC","FOK"] has IOC visible, so index 1 is chosen even
                                // though ROD is also allowed.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;
                            else if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // The layout matches Market's: only the price row is visible, holding
                            // the read-only box, and the tick row is hidden.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // A literal dash appears in place of a price because the spinner is
                            // disabled and no price is typed for this type.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Case 21 reads the BSTL entry, locks the price box like Market, but uses
                        // the ROD-first default ordering.
                        case "21":  //Best Market Limit at TOPEN & TCLOSE
                            needSetPrice = false;
                            // An absent BSTL key leaves the six flags as the previous selection
                            // set them.
                            if (dict_orderTypeMatrix.ContainsKey("BSTL"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["BSTL"];

                                // Each code is tested separately, so a list such as ["GTC","GTD"]
                                // shows those two and collapses ROD, IOC, FOK and OPG.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below is ROD, then IOC, then FOK. With
                                // ["GTC","GTD"], none of the three is visible and SelectedIndex
                                // does not change.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // The tick row is hidden along with the stop, market and limit rows,
                            // leaving only the read-only price box in view.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // The dash is written each time this type is selected, replacing any
                            // label an earlier market-style selection put in the box.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Case 22 reads the 5LVLMKT entry. Apart from that key it behaves exactly
                        // like cases 21, 23, 24, 10 and 11.
                        case "22":  //5 Level Market
                            needSetPrice = false;
                            // Without a 5LVLMKT entry, the time-in-force options and the default
                            // pick below rely on the previous type's flags.
                            if (dict_orderTypeMatrix.ContainsKey("5LVLMKT"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["5LVLMKT"];

                                // The six tests run in sequence, and later tests never undo
                                // earlier ones, since each writes a different flag.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below is ROD first. Example: ["IOC"] alone
                                // collapses ROD and FOK, so index 1 is selected.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // Only grid_price stays visible for this type, and it holds the
                            // read-only market box.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // The read-only box shows "-" because this type takes no typed price.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Case 23 reads the 5LVLMTL entry. The rest of the case matches the other
                        // ROD-first market-style cases.
                        case "23":  //5 Level Market Limit
                            needSetPrice = false;
                            // When 5LVLMTL is missing, the options from the previous selection
                            // remain and feed the default below.
                            if (dict_orderTypeMatrix.ContainsKey("5LVLMTL"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["5LVLMTL"];

                                // A listed code makes its option Visible, and every other code is
                                // Collapsed.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below is ROD, then IOC, then FOK. Example:
                                // ["FOK","OPG"] selects index 2, because FOK is the first of the
                                // three that is visible.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // The tick row is hidden since the price spinner is locked for this
                            // type.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // The dash marks the locked price field, as in the other non-Market
                            // market-style cases.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Case 24 reads the MTL entry and, like the other market-style cases,
                        // clears needSetPrice and locks the price box.
                        case "24":  //Market to Limit Order
                            needSetPrice = false;
                            // With no MTL key, the flags from the prior selection drive the
                            // ROD-first default below.
                            if (dict_orderTypeMatrix.ContainsKey("MTL"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["MTL"];

                                // Same per-code mapping as every matrix-driven case. A code not in
                                // the list is Collapsed.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The pick below tries ROD, then IOC, then FOK. Example: ["ROD"]
                                // alone selects index 0 and collapses the other five options.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // Only the price row shows, and it holds the read-only box.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // A literal dash fills the read-only box, as in cases 10, 11 and 20 to
                            // 23.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Case 300 does not consult dict_orderTypeMatrix. It forces ROD, IOC, FOK
                        // and OPG visible and leaves GTC and GTD as the previous selection set
                        // them. It does not touch needSetPrice, the spinner or the two price
                        // boxes.
                        case "300":
                            orderData.RODVisibility = Visibility.Visible;
                            orderData.IOCVisibility = Visibility.Visible;
                            orderData.FOKVisibility = Visibility.Visible;
                            orderData.OPGVisibility = Visibility.Visible;
                            // Index 0 is chosen outright. Since ROD was just made visible, the
                            // default is always ROD for this type.
                            combobox_TimeInForce.SelectedIndex = 0;
                            // The rows match case 3: the stop and market rows show, and the price
                            // and limit rows are hidden.
                            grid_price.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Visible;
                            grid_limitPrice.Visibility = Visibility.Hidden;
                            // The stop box takes the ask for a buy, the bid for a sell, and
                            // TradingPrice for any other side.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                                textBox_stopPrice.Text = orderData.Ask;
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                                textBox_stopPrice.Text = orderData.Bid;
                            else
                                textBox_stopPrice.Text = orderData.TradingPrice;
                            break;
                        // Case 400 mirrors case 300, including the forced options and index 0, but
                        // shows the limit row instead of the market row, as case 4 does.
                        case "400":
                            // As in case 300, only four flags are set here; GTC and GTD keep their
                            // previous values.
                            orderData.RODVisibility = Visibility.Visible;
                            orderData.IOCVisibility = Visibility.Visible;
                            orderData.FOKVisibility = Visibility.Visible;
                            orderData.OPGVisibility = Visibility.Visible;
                            combobox_TimeInForce.SelectedIndex = 0;
                            // The stop and limit rows are shown, and the price and market rows are
                            // hidden.
                            grid_price.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Visible;
                            // Both the stop and the limit box are filled from the same quote, so
                            // with a bid of 50 on a sell order both read 50.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                            {
                                textBox_stopPrice.Text = orderData.Ask;
                                textBox_limitPrice.Text = orderData.Ask;
                            }
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                            {
                                textBox_stopPrice.Text = orderData.Bid;
                                textBox_limitPrice.Text = orderData.Bid;
                            }
                            else
                            {
                                textBox_stopPrice.Text = orderData.TradingPrice;
                                textBox_limitPrice.Text = orderData.TradingPrice;
                            }
                            break;
                        // Hit reads the HIT entry and behaves like the other ROD-first
                        // market-style cases: needSetPrice is cleared, the price box is locked and
                        // "-" is shown.
                        case "10":  //Hit
                            needSetPrice = false;
                            // A missing HIT key keeps the previous type's options and feeds them
                            // to the default pick below.
                            if (dict_orderTypeMatrix.ContainsKey("HIT"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["HIT"];

                                // Each code's presence in the list alone decides its flag,
                                // independent of the other codes.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below is ROD, then IOC, then FOK. Example:
                                // ["OPG","IOC"] selects index 1, since ROD is collapsed and IOC is
                                // visible.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }

                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // Tick, stop, market and limit rows are all hidden, leaving only the
                            // read-only price box.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // The dash replaces any earlier text in the read-only box.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // Join matches Hit step for step, except that it reads the JOIN entry.
                        case "11":  //Join
                            needSetPrice = false;
                            // If JOIN is absent, the option flags from the prior selection stay in
                            // effect.
                            if (dict_orderTypeMatrix.ContainsKey("JOIN"))
                            {
                                //設定輸入框可用性 ROD,IOC,FOK
                                List<string> list_arraySideAValue = dict_orderTypeMatrix["JOIN"];

                                // Same six independent tests. An empty JOIN list collapses every
                                // option.
                                if (list_arraySideAValue.Contains("ROD"))
                                    orderData.RODVisibility = Visibility.Visible;
                                else
                                    orderData.RODVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("IOC"))
                                    orderData.IOCVisibility = Visibility.Visible;
                                else
                                    orderData.IOCVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("FOK"))
                                    orderData.FOKVisibility = Visibility.Visible;
                                else
                                    orderData.FOKVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("OPG"))
                                    orderData.OPGVisibility = Visibility.Visible;
                                else
                                    orderData.OPGVisibility = Visibility.Collapsed;

                                if (list_arraySideAValue.Contains("GTC"))
                                    orderData.GTCVisibility = Visibility.Visible;
                                else
                                    orderData.GTCVisibility = Visibility.Collapsed;
                                // The default pick below is ROD first. With an empty list none of
                                // the three tests passes, so SelectedIndex keeps its earlier
                                // value.
                                if (list_arraySideAValue.Contains("GTD"))
                                    orderData.GTDVisibility = Visibility.Visible;
                                else
                                    orderData.GTDVisibility = Visibility.Collapsed;
                            }
                            //設定預設值
                            if (orderData.RODVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 0;
                            else if (orderData.IOCVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 1;
                            else if (orderData.FOKVisibility == Visibility.Visible)
                                combobox_TimeInForce.SelectedIndex = 2;

                            //自動選擇適當的對應 textbox
                            grid_price.Visibility = Visibility.Visible;
                            // The price row stays visible to hold the read-only box, while the
                            // tick row is hidden.
                            grid_tick.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Hidden;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Hidden;

                            textBox_price_market.Visibility = Visibility.Visible;
                            textBox_price.Visibility = Visibility.Hidden;
                            // The read-only box gets "-" because Join takes no typed price.
                            textBox_price_market.Text = "-";

                            //設定 order price 關閉輸入
                            buttonSpinner_price.IsEnabled = false;
                            break;
                        // MIT reads no matrix entry and leaves all six flags untouched. It selects
                        // index 0 even if the previous type collapsed ROD, so the selected entry
                        // may be one whose option was collapsed.
                        case "7":  //Mit
                            // This overrides the Stop label set at the top of the handler. Because
                            // that reset runs on every selection, Touch shows only while case 7 or
                            // 8 is selected.
                            text_stopPrice.Text = Func.GetResource("NewOrderBox.k52", "Touch").ToString();
                            combobox_TimeInForce.SelectedIndex = 0;
                            // The rows match Stop (case 3): the trigger price goes in
                            // textBox_stopPrice and the market row is shown.
                            grid_price.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Visible;
                            grid_limitPrice.Visibility = Visibility.Hidden;
                            // The trigger box is filled with the ask for a buy, the bid for a
                            // sell, and otherwise TradingPrice.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                                textBox_stopPrice.Text = orderData.Ask;
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                                textBox_stopPrice.Text = orderData.Bid;
                            else
                                textBox_stopPrice.Text = orderData.TradingPrice;
                            break;
                        // MIT-limit pairs the Touch-labelled trigger row with the limit row, as
                        // stop limit does, and also skips the matrix lookup.
                        case "8":  //Mit-limit
                            // The label is renamed again here because the top of the handler
                            // always restores Stop first.
                            text_stopPrice.Text = Func.GetResource("NewOrderBox.k52", "Touch").ToString();
                            // Index 0 is forced regardless of the visibility flags, which this
                            // case does not change.
                            combobox_TimeInForce.SelectedIndex = 0;
                            grid_price.Visibility = Visibility.Hidden;
                            grid_stopPrice.Visibility = Visibility.Visible;
                            grid_marketPrice.Visibility = Visibility.Hidden;
                            grid_limitPrice.Visibility = Visibility.Visible;
                            // Both the trigger and the limit boxes start at the same side-based
                            // quote. Example: an ask of 100 on a buy puts 100 in each.
                            if (m_side == Define.ORDER_BUYSELL.BUY)
                            {
                                textBox_stopPrice.Text = orderData.Ask;
                                textBox_limitPrice.Text = orderData.Ask;
                            }
                            else if (m_side == Define.ORDER_BUYSELL.SELL)
                            {
                                textBox_stopPrice.Text = orderData.Bid;
                                textBox_limitPrice.Text = orderData.Bid;
                            }
                            else
                            {
                                textBox_stopPrice.Text = orderData.TradingPrice;
                                textBox_limitPrice.Text = orderData.TradingPrice;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message and stack trace are joined with a newline into one log
                // entry. The error does not leave the event, so the panel stays as far as the
                // failing case got before the exception.
                Func.SystemLogger(LogStatus.Exception, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        #endregion
    }
}
