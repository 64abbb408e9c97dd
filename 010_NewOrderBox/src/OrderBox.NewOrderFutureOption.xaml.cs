/*
 * Builds a futures/options new order from this order ticket's controls, checks it against the
 * current quotes, sends it through TradeAPI, and can follow it with stop-loss and take-profit
 * orders. NewOrderFutureOption runs in a fixed order: it resolves the account, fills the common
 * fields, checks stop, touch and limit prices against m_ask/m_bid, sets fields for each order
 * type, and packs a JSON summary into UserKey2. It then submits the entry order and, only if that
 * succeeds, sends the follow-ups. The follow-ups reuse the same order object, so each mutation
 * starts from the previous order's fields. The remaining handlers copy a clicked quote price into
 * the active price box, switch which order-type items are visible, and stop mouse-wheel changes on
 * two combo boxes.
 */
using I4Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TCoreAPI;
using TCTradeWrapperAPILib;

namespace NewOrderBox
{
    public partial class OrderBox : UserControl
    {
        #region 新單功能

        /// <summary>
        /// Side 1 is buy and 2 is sell. The tick argument shifts only the LMT price. A rejected
        /// price check shows a dialog, clears auto_close_order_window and returns before anything
        /// is sent. Any exception is logged and nothing else is reported to the user.
        /// </summary>
        private void NewOrderFutureOption(int qty, int side,
            int PositionEffect, int OrderType, int TimeInForce, int tick, int slicedType,int discloseQty)
        {
            // These defaults from orderData are used when no account item is selected but the
            // account name box is not empty.
            string _BrokerID = orderData.BrokerID, _Account = orderData.Account;
            try
            {
                //檢查帳號
                if (combobox_account.Items.Count > 0 && combobox_account.SelectedItem != null)
                {
                    ComboBoxItem item = combobox_account.SelectedItem as ComboBoxItem;
                    // The item's Tag is the key looked up in both maps. accountMap is checked
                    // second, so if a key appears in both maps its broker and account win.
                    string Account_Group = item.Tag.ToString();
                    if (accountGroupMap.ContainsKey(Account_Group))
                    {
                        _BrokerID = accountGroupMap[Account_Group].BrokerID;
                        _Account = accountGroupMap[Account_Group].Account;
                    }
                    if (accountMap.ContainsKey(Account_Group))
                    {
                        _BrokerID = accountMap[Account_Group].BrokerID;
                        _Account = accountMap[Account_Group].Account;
                    }
                }
                else if (this.textBox_accountname.Text == "")
                {
                    return;
                }
                // An empty account or broker ends the method without any dialog.
                if (_Account == "" || _BrokerID == "") { return; }

                NOPFutOpt order = new NOPFutOpt();
                order.Symbol = orderData.Symbol;
                order.BrokerID = _BrokerID;
                order.Account = _Account;
                order.OrderQty = qty;
                order.UserKey1 = TCoreAPI.Member.MemberID;
                order.UserKey3 = "OrderTicket";
                order.TimeInForce = TimeInForce;
                order.PositionEffect = PositionEffect;
                order.OrderType = OrderType;
                order.SlicedType = slicedType;
                order.DiscloseQty = discloseQty;
                order.Side = side;

                //買價檢查 **************
                if(m_ask > 0 && m_bid > 0)
                {
                    // For these stop and touch types, a buy stop must not be below the ask and a
                    // sell stop must not be above the bid. For example, with an ask of 100 a buy
                    // stop of 99 is rejected with message k53. The check uses the OrderType value
                    // as passed in, so 300 and 400 are checked here before the switch remaps them.
                    if (new int[] { 3, 4, 5, 6, 12, 13, 300, 400 }.Contains(OrderType))
                    {
                        long stopPrice;
                        stopPrice = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        //買單
                        if (order.Side == 1)
                        {
                            // The prices are compared in the units returned by ConvertToTrade, so
                            // m_ask and m_bid must be in the same units for this comparison to
                            // hold.
                            if (stopPrice < m_ask)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k53").ToString().Replace("\\n", "\r\n");
                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;
                            }
                        }
                        //賣單
                        else if (order.Side == 2)
                        {
                            if (stopPrice > m_bid)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k54").ToString().Replace("\\n", "\r\n");
                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;
                            }
                        }
                    }
                    // For types 7 and 8 the touch price comes from the stop-price box, and the
                    // direction is the reverse of the check above. A buy whose touch price is
                    // above the ask is rejected. A sell whose touch price is below the bid is
                    // rejected.
                    if (new int[] { 7, 8 }.Contains(OrderType))
                    {
                        long price;
                        price = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        //買單
                        if (order.Side == 1)
                        {
                            if (price > m_ask)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k55").ToString().Replace("\\n", "\r\n");
                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;
                            }
                        }
                        //賣單
                        else if (order.Side == 2)
                        {
                            if (price < m_bid)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k56").ToString().Replace("\\n", "\r\n");
                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;
                            }
                        }
                    }
                    // A buy limit may not be below its stop and a sell limit may not be above it.
                    // Types 4 and 400 have their own message pair and the other types share another.
                    if (new int[] { 4, 6, 8, 13, 400 }.Contains(OrderType))
                    {
                        // Both prices are parsed again from their text boxes. For example, a buy
                        // with stop 100 and limit 99 fails the test below and is rejected.
                        long stopPrice, limitPrice;
                        stopPrice = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        limitPrice = Util.ConvertToTrade(orderData.Symbol, textBox_limitPrice.Text);
                        //買單
                        if (order.Side == 1)
                        {
                            if (limitPrice < stopPrice)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                if (OrderType == 4 || OrderType == 400)
                                {
                                    dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k57").ToString().Replace("\\n", "\r\n");
                                }
                                else
                                {
                                    dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k59").ToString().Replace("\\n", "\r\n");
                                }

                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;

                            }
                        }
                        //賣單
                        else if (order.Side == 2)
                        {
                            if (limitPrice > stopPrice)
                            {
                                DialogWindow dialog = new DialogWindow(false);
                                dialog.Owner = (Window)this.Parent;
                                if (OrderType == 4 || OrderType == 400)
                                {
                                    dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k58").ToString().Replace("\\n", "\r\n");
                                }
                                else
                                {
                                    dialog.txtBlock1.Text = Func.GetResource("NewOrderBox.k60").ToString().Replace("\\n", "\r\n");
                                }
                                dialog.btn_no.Visibility = Visibility.Collapsed;
                                dialog.ShowDialog();
                                auto_close_order_window = false;
                                return;
                            }
                        }
                    }
                }

                // Fills the price fields each order type needs. A type not listed here leaves
                // Price, StopPrice and TouchPrice at whatever NOPFutOpt starts with.
                switch (OrderType)
                {
                    //MP
                    case 1:
                        order.Price = "0";
                        // The answer is compared case-insensitively with "FALSE". In that case the
                        // user sees a dialog built from the symbol name. The method stops only
                        // when the dialog result is false; a true or null result goes on to
                        // submit.
                        string is_Support = TradeAPI.GetOrderTypeMatrix(order.BrokerID, order.Account, order.Symbol, 6).ToUpper();
                        if (is_Support.ToUpper() == "FALSE")
                        {
                            string Message = Util.GetSymbolName(order.Symbol);
                            Window dialog = Util.ShowDialogMessage(1, Message, Window.GetWindow(this));
                            if (dialog.DialogResult != null)
                            {
                                if (!(bool)dialog.DialogResult)
                                {
                                    auto_close_order_window = false;
                                    return;
                                }
                            }
                        }
                        break;
                    //LMT
                    case 2:
                        long Price;
                        // The LMT price comes from the plain price box, not the stop or limit
                        // boxes used by the other types.
                        Price = Util.ConvertToTrade(orderData.Symbol, textBox_price.Text);
                        if (tick != 0)
                        {
                            decimal tickSize = 0;
                            decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(orderData.Symbol).TickSize, out tickSize);
                            // The tick size is scaled by 10^10 and truncated to long before being
                            // added per tick. For example, a tick size of 0.25 gives
                            // 2,500,000,000, so tick = 2 adds 5,000,000,000 to Price. If the tick
                            // size text does not parse, tickSize stays 0 and no offset is added.
                            long tickSizeTrade = (long)(tickSize * 10000000000M);
                            Price += (tick * tickSizeTrade);
                        }
                        order.Price = Price.ToString();
                        break;
                    //SL
                    case 3:
                        // Types 3 and 4 are sent with Synthetic 0. Types 300 and 400 below are
                        // sent as types 3 and 4 with Synthetic 1 and otherwise get the same
                        // fields.
                        order.Synthetic = 0;
                        long StopPrice;
                        StopPrice = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.StopPrice = StopPrice.ToString();
                        order.Price = "0";
                        order.TouchField = 1;
                        break;
                    //SL-M
                    case 4:
                        order.Synthetic = 0;
                        long StopPrice1;
                        StopPrice1 = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.StopPrice = StopPrice1.ToString();
                        long Price1;
                        Price1 = Util.ConvertToTrade(orderData.Symbol, textBox_limitPrice.Text);
                        // The stop comes from the stop box and the limit price from the limit box;
                        // the plain price box is not used.
                        order.Price = Price1.ToString();
                        order.TouchField = 1;
                        break;
                    //SL-S
                    case 300:
                        // OrderType is overwritten here, so the value logged and sent is 3 rather
                        // than 300.
                        order.OrderType = 3;
                        order.Synthetic = 1;
                        long StopPrice300;
                        StopPrice300 = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.StopPrice = StopPrice300.ToString();
                        order.Price = "0";
                        order.TouchField = 1;
                        break;
                    //SL-MS
                    case 400:
                        // As with 300, the sent OrderType becomes 4 while Synthetic marks the
                        // order as type 400.
                        order.OrderType = 4;
                        order.Synthetic = 1;
                        long StopPrice400;
                        StopPrice400 = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.StopPrice = StopPrice400.ToString();
                        long Price400;
                        Price400 = Util.ConvertToTrade(orderData.Symbol, textBox_limitPrice.Text);
                        order.Price = Price400.ToString();
                        order.TouchField = 1;
                        break;
                    //MIT
                    case 5:
                        // MIT, LIT, MTCP and LTCP only set TouchField in this switch. No price or
                        // stop price is assigned for them here.
                        order.TouchField = 1;
                        break;
                    //LIT
                    case 6:
                        order.TouchField = 1;
                        break;
                    //MOT
                    case 7:
                        long TouchPrice7;
                        // The touch price is read from the stop-price box. The touch direction
                        // follows the buy/sell side.
                        TouchPrice7 = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.TouchPrice = TouchPrice7.ToString();
                        order.TouchField = 1;
                        if (side == 1)
                        {
                            order.TouchCondition = 4; // price falls to or below

                        }
                        else
                        {
                            order.TouchCondition = 2; // price rises to or above

                        }
                        break;
                    //LOT
                    case 8:
                        long TouchPrice8;
                        TouchPrice8 = Util.ConvertToTrade(orderData.Symbol, textBox_stopPrice.Text);
                        order.TouchPrice = TouchPrice8.ToString();
                        long Price8;
                        // LOT takes its touch price from the stop box and its limit price from the
                        // limit box.
                        Price8 = Util.ConvertToTrade(orderData.Symbol, textBox_limitPrice.Text);
                        order.Price = Price8.ToString();
                        order.TouchField = 1;
                        if (side == 1)
                        {
                            order.TouchCondition = 4; // price falls to or below

                        }
                        else
                        {
                            order.TouchCondition = 2; // price rises to or above

                        }
                        break;
                    //MTCP
                    case 12:
                        order.TouchField = 1;
                        break;
                    //LTCP
                    case 13:
                        order.TouchField = 1;
                        break;
                    //ROD
                    case 20:
                        // Types 20 to 24 all send a price of "0" and set nothing else.
                        order.Price = "0";
                        break;
                    //IOD
                    case 21:
                        order.Price = "0";
                        break;
                    //FOK
                    case 22:
                        order.Price = "0";
                        break;
                    //FAK
                    case 23:
                        order.Price = "0";
                        break;
                    //GTX
                    case 24:
                        order.Price = "0";
                        break;

                }
                // The message stays empty for a side other than 1 or 2, so it would read just "
                // Qty=n".
                string msg = "";
                if (side == 1)
                {
                    msg = "Buy";
                }
                else if (side == 2)
                {
                    msg = "Sell";
                }
                msg = msg + " Qty=" + qty;
                Newtonsoft.Json.Linq.JObject joID = new Newtonsoft.Json.Linq.JObject();
                joID["MSG"] = msg;
                string group_id = "";
                List<string> conditional_order_list = new List<string>();
                int stop_loss = 0;
                int stop_profit = 0;
                // A stop loss or take profit is added only when its box is checked and its value
                // is positive. Each accepted value is written to UserKey2 and also kept for the
                // follow-up order sent after a successful entry.
                if (checkBox_stopLoss.IsChecked == true && intUpDown_stopLoss.Value > 0)
                {

                    joID["STOP_LOSS"] = intUpDown_stopLoss.Value.ToString();
                    conditional_order_list.Add("STOP_LOSS=" + intUpDown_stopLoss.Value.ToString());
                    stop_loss = (int)intUpDown_stopLoss.Value;
                }
                if (checkBox_stopProfit.IsChecked == true && intUpDown_stopProfit.Value > 0)
                {
                    joID["STOP_PROFIT"] = intUpDown_stopProfit.Value.ToString();
                    conditional_order_list.Add("STOP_PROFIT=" + intUpDown_stopProfit.Value.ToString());
                    stop_profit = (int)intUpDown_stopProfit.Value;
                }
                if (conditional_order_list.Count > 0)
                {
                    // group_id is always empty at this point, so a new id is fetched whenever at
                    // least one conditional entry exists.
                    if (group_id == "")
                    {
                        group_id = GetGUID();
                    }
                    joID["COND"] = string.Join(",", conditional_order_list.ToArray());
                }
                // For a buy of 3 with stop loss 5 only, UserKey2 becomes {"MSG":"Buy
                // Qty=3","STOP_LOSS":"5","COND":"STOP_LOSS=5"}.
                order.UserKey2 = joID.ToString(Newtonsoft.Json.Formatting.None);

                // When TradeAPI is null, the order is not submitted; it is handed to the message
                // bus in the else branch instead.
                if (TradeAPI != null)
                {
                    if (group_id != "")
                    {
                        // The list holds at most two entries, so one condition groups the order as
                        // OTO and two group it as OTOCO.
                        if (conditional_order_list.Count == 1)
                        {
                            order.GroupID = "OTOID=" + group_id;
                            order.GroupType = 3; //OTO
                        }
                        else if (conditional_order_list.Count == 2)
                        {
                            order.GroupID = "OTOCOID=" + group_id;
                            order.GroupType = 4; //OTOCO
                        }
                    }
                    // The return code decides what happens next: a negative value is an error and
                    // ends the flow after a dialog, and any other value leads on to the follow-up
                    // orders.
                    int ret = TradeAPI.NewOrder2(9, order);
                    Func.SystemLogger(Define.LogStatus.WARN, this, "[New Order] ret=" + ret
                        + " ●[Symbol]" + order.Symbol.ToString()
                        + " ●[BrokerID]" + order.BrokerID.ToString()
                        + " ●[Account]" + order.Account.ToString()
                        + " ●[OrderQty]" + order.OrderQty.ToString()
                        + " ●[UserKey1]" + order.UserKey1.ToString()
                        + " ●[UserKey2]" + order.UserKey2.ToString()
                        + " ●[UserKey3]" + order.UserKey3.ToString()
                        + " ●[Side]" + order.Side.ToString()
                        + " ●[OrderType]" + order.OrderType.ToString()
                        + " ●[PositionEffect]" + order.PositionEffect.ToString()
                        + " ●[TimeInForce]" + order.TimeInForce.ToString()
                        + " ●[Price]" + order.Price.ToString()
                        + " ●[StopPrice]" + order.StopPrice.ToString()
                        + " ●[TouchPrice]" + order.TouchPrice.ToString()
                        + " ●[TouchField]" + order.TouchField.ToString()
                        + " ●[TouchCondition]" + order.TouchCondition.ToString()
                        + " ●[GroupType]" + order.GroupType.ToString()
                        + " ●[GroupID]" + order.GroupID.ToString()
                        + " ●[ExtCommands]" + order.ExtCommands.ToString()
                        + " ●[Synthetic]" + order.Synthetic.ToString()
                        + " ●[SlicedType]" + order.SlicedType.ToString()
                        + " ●[DiscloseQty]" + order.DiscloseQty.ToString()
                        );

                    // On failure no follow-up orders are sent and auto_close_order_window is not
                    // changed, unlike the validation rejections above.
                    if (ret < 0)
                    {
                        string ErrMsg = Util.GetNewOrderErrorMsg(ret);
                        Func.SystemLogger(Define.LogStatus.WARN, this, "[New Order] error message = " + ErrMsg);
                        DialogWindow dialog = new DialogWindow(false);
                        dialog.Owner = (Window)this.Parent;
                        dialog.txtBlock1.Text = ErrMsg;
                        dialog.checkBox.Visibility = Visibility.Collapsed;
                        dialog.btn_no.Visibility = Visibility.Collapsed;
                        dialog.ShowDialog();
                    }
                    else
                    {
                        #region EFH OTO
                        decimal tickSize = 0;
                        decimal.TryParse(TCoreAPI.Util.GetInstrumentInfo(orderData.Symbol).TickSize, out tickSize);
                        long tickSizeTrade = (long)(tickSize * 10000000000M);

                        // The stop-loss order reuses the entry order object, so Symbol, account,
                        // quantity, PositionEffect, UserKeys, GroupID, GroupType, TouchField and
                        // TouchCondition carry over. It is sent as a synthetic type 3 on the
                        // opposite side with TimeInForce 1.
                        if (stop_loss != 0)
                        {
                            order.Synthetic = 1;
                            order.OrderType = 3;
                            order.TimeInForce = 1;
                            string price_str_loss = "";
                            if (side == 1)
                            {
                                order.Side = 2;
                                // The stop sits on the losing side of the fill. After a buy the
                                // sell stop string is "FILLED-5T" for stop_loss = 5, and after a
                                // sell the buy stop is "FILLED+5T".
                                price_str_loss = "FILLED-" + stop_loss + "T";
                            }
                            else
                            {
                                order.Side = 1;
                                price_str_loss = "FILLED+" + stop_loss + "T";
                            }
                            // Price and TouchPrice are cleared so that values left over from the
                            // entry order are not sent with the stop.
                            order.Price = "";
                            order.StopPrice = price_str_loss;
                            order.TouchPrice = "";


                            // ret is overwritten, and the result of the follow-up is only logged;
                            // no dialog is shown if it fails.
                            ret = TradeAPI.NewOrder2(9, order);

                            Func.SystemLogger(Define.LogStatus.WARN, this, "[New Order - StopLoss] ret=" + ret
                                + " ●[Symbol]" + order.Symbol.ToString()
                                + " ●[BrokerID]" + order.BrokerID.ToString()
                                + " ●[Account]" + order.Account.ToString()
                                + " ●[OrderQty]" + order.OrderQty.ToString()
                                + " ●[UserKey1]" + order.UserKey1.ToString()
                                + " ●[UserKey2]" + order.UserKey2.ToString()
                                + " ●[UserKey3]" + order.UserKey3.ToString()
                                + " ●[Side]" + order.Side.ToString()
                                + " ●[OrderType]" + order.OrderType.ToString()
                                + " ●[PositionEffect]" + order.PositionEffect.ToString()
                                + " ●[TimeInForce]" + order.TimeInForce.ToString()
                                + " ●[Price]" + order.Price.ToString()
                                + " ●[StopPrice]" + order.StopPrice.ToString()
                                + " ●[TouchPrice]" + order.TouchPrice.ToString()
                                + " ●[TouchField]" + order.TouchField.ToString()
                                + " ●[TouchCondition]" + order.TouchCondition.ToString()
                                + " ●[GroupType]" + order.GroupType.ToString()
                                + " ●[GroupID]" + order.GroupID.ToString()
                                + " ●[ExtCommands]" + order.ExtCommands.ToString()
                                + " ●[Synthetic]" + order.Synthetic.ToString()
                                );
                        }

                        // The take-profit runs after the stop-loss has already mutated the same
                        // object. Its direction therefore comes from the original side parameter,
                        // not from order.Side, which the stop-loss step may have flipped.
                        if (stop_profit != 0)
                        {
                            order.Synthetic = 1;
                            order.OrderType = 8;
                            order.TimeInForce = 1;
                            string price_str_profit = "";
                            if (side == 1)
                            {
                                // The target is on the winning side of the fill. For stop_profit =
                                // 8, a buy entry gives "FILLED+8T", which is used as both the
                                // limit and the touch price of a synthetic type 8 sell.
                                price_str_profit = "FILLED+" + stop_profit + "T";
                                order.Side = 2;
                            }
                            else
                            {
                                price_str_profit = "FILLED-" + stop_profit + "T";
                                order.Side = 1;
                            }
                            order.Price = price_str_profit;
                            // StopPrice is cleared so that the stop-loss string set just above is
                            // not sent with the take-profit.
                            order.StopPrice = "";
                            order.TouchPrice = price_str_profit;
                            order.TouchField = 1;
                            // The touch condition is chosen from the exit side just assigned: a
                            // sell exit waits for a rise and a buy exit waits for a fall.
                            if (order.Side == 2)
                            {
                                order.TouchCondition = 2; // price rises to or above
                            }
                            else
                            {
                                order.TouchCondition = 4; // price falls to or below
                            }

                            ret = TradeAPI.NewOrder2(9, order);

                            Func.SystemLogger(Define.LogStatus.WARN, this, "[New Order - StopProfit] ret=" + ret
                                + " ●[Symbol]" + order.Symbol.ToString()
                                + " ●[BrokerID]" + order.BrokerID.ToString()
                                + " ●[Account]" + order.Account.ToString()
                                + " ●[OrderQty]" + order.OrderQty.ToString()
                                + " ●[UserKey1]" + order.UserKey1.ToString()
                                + " ●[UserKey2]" + order.UserKey2.ToString()
                                + " ●[UserKey3]" + order.UserKey3.ToString()
                                + " ●[Side]" + order.Side.ToString()
                                + " ●[OrderType]" + order.OrderType.ToString()
                                + " ●[PositionEffect]" + order.PositionEffect.ToString()
                                + " ●[TimeInForce]" + order.TimeInForce.ToString()
                                + " ●[Price]" + order.Price.ToString()
                                + " ●[StopPrice]" + order.StopPrice.ToString()
                                + " ●[TouchPrice]" + order.TouchPrice.ToString()
                                + " ●[TouchField]" + order.TouchField.ToString()
                                + " ●[TouchCondition]" + order.TouchCondition.ToString()
                                + " ●[GroupType]" + order.GroupType.ToString()
                                + " ●[GroupID]" + order.GroupID.ToString()
                                + " ●[ExtCommands]" + order.ExtCommands.ToString()
                                + " ●[Synthetic]" + order.Synthetic.ToString()
                                );
                        }
                        #endregion
                    }
                }
                else
                {
                    // Without a trade API, the fully built order object is sent as a debug message
                    // under the given tag, and no follow-up orders are created.
                    Func.SendMessage(this, Define.MessageType.DebugMessage, order, "Order.UserControl4.CloseFutureOptionPosition");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including missing Tags or failed conversions, end up
                // here. The user sees nothing, and any orders already sent stay sent.
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion


        /// <summary>
        /// Handles a click on one of the five quote price cells. The cell's Tag "1" to "5" picks
        /// the text to copy, and price_list_flag decides which input box receives it.
        /// </summary>
        private void border_price_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border border = sender as Border;
                string price_str = "";
                // A Tag outside "1" to "5" leaves price_str empty, so the target box is cleared. A
                // null sender or Tag throws and is only logged.
                switch (border.Tag.ToString())
                {
                    case "1":
                        price_str = text_price1.Text;
                        break;
                    case "2":
                        price_str = text_price2.Text;
                        break;
                    case "3":
                        price_str = text_price3.Text;
                        break;
                    case "4":
                        price_str = text_price4.Text;
                        break;
                    case "5":
                        price_str = text_price5.Text;
                        break;
                }
                // Flag 1 targets the price box, 2 the stop-price box and 3 the limit-price box.
                // Flag 0 or any other value copies nothing but still closes the tip.
                if (price_list_flag == 1)
                {
                    this.textBox_price.Text = price_str;
                }
                else if (price_list_flag == 2)
                {
                    this.textBox_stopPrice.Text = price_str;
                }
                else if (price_list_flag == 3)
                {
                    this.textBox_limitPrice.Text = price_str;
                }
                // The flag is reset and the popup closed after every click, so each pick needs the
                // flag to be set again before the next click.
                price_list_flag = 0;
                floatingTip.IsOpen = false;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// Opens the order-type list after collapsing items tagged "+" and showing the items tagged
        /// 300 and 400. Entries that are not ComboBoxItem are skipped.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in combobox_OrderType.Items)
                {
                    ComboBoxItem itemBox = item as ComboBoxItem;
                    if (itemBox != null)
                    {
                        // An item with a null Tag throws here, which ends the loop and skips
                        // opening the drop-down; the error is only logged.
                        string typeTag = itemBox.Tag.ToString();
                        if (typeTag == "+")
                        {
                            itemBox.Visibility = Visibility.Collapsed;
                        }
                        else if (typeTag == "300" || typeTag == "400")
                        {
                            itemBox.Visibility = Visibility.Visible;
                        }
                    }
                }
                combobox_OrderType.IsDropDownOpen = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hides the clicked item and reveals the 300 and 400 items. Marking the event handled
        /// keeps the click from going on to select the clicked item.
        /// </summary>
        private void ComboBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ComboBoxItem cbitem = sender as ComboBoxItem;
                cbitem.Visibility = Visibility.Collapsed;
                // Items are cast directly to ComboBoxItem here, so this loop assumes every entry
                // in the list is one, unlike the checked cast in Button_Click.
                foreach (ComboBoxItem item in combobox_OrderType.Items)
                {
                    if (item.Tag != null)
                    {
                        string cbTag = item.Tag.ToString();
                        if (cbTag == "300" || cbTag == "400")
                        {
                            item.Visibility = Visibility.Visible;
                        }
                    }
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
       
        /// <summary>
        /// Marks wheel input as handled so that scrolling over the order-type box does not reach
        /// the combo box and change the selected type.
        /// </summary>
        private void combobox_OrderType_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks wheel input as handled in the same way for the time-in-force box.
        /// </summary>
        private void combobox_TimeInForce_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
    }

}
