/*
 * Keeps an order box's account, account-group and position state in step with trading-API
 * callbacks, and releases its quote subscriptions. Each account-type push is read item by item
 * into maps keyed by broker and account. The current order's fields are patched when its broker
 * and account match, and the account combobox is refreshed on the UI thread through
 * Dispatcher.Invoke. Quote unsubscription and socket closing each run on a new thread that the
 * caller joins, so the caller blocks until that work returns. Three price-list buttons share one
 * popup, and quote login messages set the connection flag.
 */
using I4Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TCoreAPI;
using TCTradeWrapperAPILib;

namespace NewOrderBox
{
    /// <summary>
    /// OrderBox.xaml 的互動邏輯
    /// </summary>
    public partial class OrderBox : UserControl
    {
        #region Variables

        /// <summary>
        /// dataType picks the payload: 1 is accounts, 7 is positions and 31 is account groups; any
        /// other value is ignored. Items are fetched one at a time by index from 0 to itemCount -
        /// 1. Any exception outside the per-position catch is logged and ends the update at that
        /// point.
        /// </summary>
        private void TradeAPI_OnAccountUpdate(int dataType, string accMask, int itemCount)
        {
            try
            {
                switch (dataType)
                {
                    // Account Data
                    case 1:
                        // The map is emptied first so that accounts missing from this push drop
                        // out; keys take the form "BrokerID-Account".
                        accountMap.Clear();
                        for (int i = 0; i < itemCount; i++)
                        {
                            ADIAccount account = new ADIAccount();
                            // GetAccountData fills the object passed in for item i; no account
                            // mask is used for plain account data.
                            TradeAPI.GetAccountData(dataType, i, "", account);

                            accountMap[account.BrokerID + "-" + account.Account] = account;
                            Func.SystemLogger(Define.LogStatus.INFO, this, "[TradeAPI_OnAccountUpdate] BrokerID=" + account.BrokerID + " Account=" + account.Account + " AccountName=" + account.AccountName);

                            // check existed account
                            if (this.orderData.BrokerID == account.BrokerID && this.orderData.Account == account.Account)
                            {
                                // Keeps the name shown for the order's current account up to date.
                                this.orderData.AccountName = account.AccountName;
                            }

                            // update combobox data
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                // Combobox items belong to the UI thread, so they are touched
                                // inside Dispatcher.Invoke, which waits for the delegate to
                                // finish. Every account scans all items and rewrites the one whose
                                // Tag equals its key.
                                foreach (ComboBoxItem item in combobox_account.Items)
                                {
                                    if (item.Tag.ToString() == account.BrokerID + "-" + account.Account)
                                    {
                                        // Accounts starting with 1999_ or 1998_ are shown in full.
                                        // Others drop everything up to and including the first
                                        // '-': "A-123" becomes "123". With no '-', IndexOf returns
                                        // -1, Substring(0) keeps the whole string.
                                        if (account.Account.StartsWith("1999_") || account.Account.StartsWith("1998_"))
                                        {
                                            item.Content = account.Account + " (" + account.AccountName + ")";
                                        }
                                        else
                                        {
                                            item.Content = account.Account.Substring(account.Account.IndexOf("-") + 1) + " (" + account.AccountName + ")";
                                        }
                                    }
                                }
                            }));
                        }

                        // The list is rebuilt once, after every account in the push has been
                        // stored.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            UpdateComboboxAccount();
                        }));

                        break;
                    // Position Data
                    case 7:
                        List<string> list_temp = new List<string>();

                        for (int i = 0; i < itemCount; i++)
                        {
                            try
                            {
                                // An empty mask skips every item, but the lookup for the current
                                // order below still runs.
                                if (accMask != "")
                                {
                                    ADIPosition position = new ADIPosition();
                                    TradeAPI.GetAccountData(dataType, i, accMask, position);

                                    // Rows with a blank symbol are skipped.
                                    if (position.Symbol == "")
                                    {
                                        continue;
                                    }
                                    list_temp.Add(position.Symbol);

                                    PositionData positionData = new PositionData();
                                    positionData.BrokerID = position.BrokerID;
                                    positionData.Account = position.Account;
                                    positionData.Symbol = position.Symbol;
                                    // Quantity is signed by side. Side 1 stays positive; any other
                                    // side is negated, so Side 2 with Quantity 5 becomes -5.
                                    positionData.Qty = position.Side == 1 ? position.Quantity : -position.Quantity;
                                    // Today's and yesterday's quantities are net long minus short.
                                    // For example, 3 long and 1 short today gives TQty 2.
                                    positionData.TQty = position.TodayLongQty - position.TodayShortQty;
                                    positionData.YQty = position.YdLongQty - position.YdShortQty;
                                    positionData.Available = position.LongAvailable;

                                    // The key is "BrokerID-Account,Symbol". The dictionary is not
                                    // cleared per push, so a key is overwritten and entries from
                                    // earlier pushes remain.
                                    dict_position[positionData.BrokerID + "-" + positionData.Account + "," + positionData.Symbol] = positionData;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The catch is per item, so one failing row does not stop the rest
                                // from loading.
                                Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                        }

                        // After the loop, the current order takes its today and yesterday
                        // quantities from the matching position. With no match, its sums and
                        // quantities are zeroed.
                        if (dict_position.ContainsKey(orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol))
                        {
                            PositionData temp = dict_position[orderData.BrokerID + "-" + orderData.Account + "," + orderData.Symbol];

                            orderData.TQty = temp.TQty;
                            orderData.YQty = temp.YQty;
                        }
                        else
                        {
                            orderData.SumBuyQty = 0;
                            orderData.SumSellQty = 0;
                            orderData.Qty = 0;
                            orderData.TQty = 0;
                            orderData.YQty = 0;
                        }

                        break;
                    case 31:
                        // Both group maps are rebuilt from scratch on each group push.
                        accountGroupMap.Clear();
                        accountGroupDetail.Clear();

                        for (int i = 0; i < itemCount; i++)
                        {
                            ADIAccount account = new ADIAccount();
                            TradeAPI.GetAccountData(dataType, i, "", account);

                            accountGroupMap[account.BrokerID + "-" + account.Account] = account;
                            Func.SystemLogger(Define.LogStatus.INFO, this, "[TradeAPI_OnAccountUpdate] (Group) BrokerID=" + account.BrokerID + " Account=" + account.Account + " AccountName=" + account.AccountName);

                            // check existed account
                            if (this.orderData.BrokerID == account.BrokerID && this.orderData.Account == account.Account)
                            {
                                this.orderData.Account = account.Account;
                            }

                            // update combobox data
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                foreach (ComboBoxItem item in combobox_account.Items)
                                {
                                    if (item.Tag.ToString() == account.BrokerID + "-" + account.Account)
                                    {
                                        // Group entries show the bare account, without the name or
                                        // prefix trimming used for plain accounts.
                                        item.Content = account.Account;
                                    }
                                }
                            }));

                            int subCount = account.GetSubAccountCount();

                            List<string> list_subAcc = new List<string>();

                            for (int x = 0; x < subCount; x++)
                            {
                                // Each sub-account entry is split on ':' into broker and
                                // sub-account. An entry without ':' makes split[1] throw, which
                                // the outer catch logs, abandoning the rest of the push.
                                string data = account.GetSubAccountData(x);
                                string[] split = data.Split(':');

                                string broker = split[0];
                                string subAcc = split[1];

                                // Re-joined as "broker-subAcc": "B1:S9" becomes "B1-S9", the same
                                // key format accountMap uses.
                                list_subAcc.Add(broker + "-" + subAcc);
                            }

                            // The group's sub-account list replaces any earlier list under the
                            // same group key.
                            accountGroupDetail[account.BrokerID + "-" + account.Account] = list_subAcc;
                        }

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            UpdateComboboxAccount();
                        }));

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion Variables

        #region 報價中心訂單雙向追價功能

        /// <summary>
        /// On finalization, UnSubAll runs on the finalizer thread and waits there for the socket
        /// close.
        /// </summary>
        ~OrderBox()
        {
            UnSubAll();
        }

        public void UnSubAll()
        {
            // Join makes UnSubAll return only after CloseQuoteSocket has finished on the new
            // thread.
            Thread thread = new Thread(CloseQuoteSocket);
            thread.Start();
            thread.Join();
        }

        /// <summary>
        /// Unsubscribes the order's symbol and then its underlying, each only when it is non-empty
        /// and still tracked in m_list_subSymbol. Each symbol is removed from the list before its
        /// unsubscribe thread starts, and each thread is joined in turn. ClearData runs only when
        /// orderData exists.
        /// </summary>
        public void UnSubProduct()
        {
            try
            {
                if (orderData != null)
                {
                    if (orderData.Symbol != "" && m_list_subSymbol.Contains(orderData.Symbol))
                    {
                        m_list_subSymbol.Remove(orderData.Symbol);
                        Thread thread = new Thread(UnSubProductSymbol);
                        thread.Start();
                        thread.Join();
                    }

                    if (symbol_underlying != "" && m_list_subSymbol.Contains(symbol_underlying))
                    {
                        m_list_subSymbol.Remove(symbol_underlying);
                        Thread thread = new Thread(UnSubProductSymbolUnderlying);
                        thread.Start();
                        thread.Join();
                    }

                    ClearData();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.FAIL, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion 報價中心訂單雙向追價功能

        #region 浮動視窗事件

        /// <summary>
        /// The popup closes as soon as the pointer leaves it.
        /// </summary>
        private void floatingTip_MouseLeave(object sender, MouseEventArgs e)
        {
            floatingTip.IsOpen = false;
        }

        private void btn_priceList3_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons anchor the popup to btn_priceList1; only price_list_flag records
            // which button opened it.
            floatingTip.PlacementTarget = btn_priceList1;
            price_list_flag = 3;
            // If the popup is already open it stays open, and only the flag changes.
            if (floatingTip.IsOpen == false)
            {
                floatingTip.IsOpen = true;
            }
        }

        private void btn_priceList2_Click(object sender, RoutedEventArgs e)
        {
            floatingTip.PlacementTarget = btn_priceList1;
            price_list_flag = 2;

            if (floatingTip.IsOpen == false)
            {
                floatingTip.IsOpen = true;
            }
        }

        private void btn_priceList1_Click(object sender, RoutedEventArgs e)
        {
            floatingTip.PlacementTarget = btn_priceList1;
            price_list_flag = 1;
            if (floatingTip.IsOpen == false)
            {
                floatingTip.IsOpen = true;
            }
        }
        #endregion 浮動視窗事件

        #region Events
        /// <summary>
        /// Only quote-type messages are handled. Login success sets Bconn to true and login failure
        /// sets it to false; other codes leave it unchanged.
        /// </summary>
        private void QuoteAPI_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
            if (MsgType == (int)Define.API_MSG_TYPE.API_MSG_Qoute)
            {
                switch ((Define.API_MSG_CODE_QUOTE)MsgCode)
                {
                    case Define.API_MSG_CODE_QUOTE.API_QUOTE_LOGIN_SUCCESS:
                        Bconn = true;
                        break;
                    case Define.API_MSG_CODE_QUOTE.API_QUOTE_LOGIN_FAIL:
                        Bconn = false;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion Events
    }
}
