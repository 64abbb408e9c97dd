/*
 * Builds and maintains the quote account list in stackPanel1, where each quote group gets a
 * category label, one header, and a group item for each broker. Each status callback from
 * MainContent.QuoteAccountAPI reads the full quote list into the static maps on the calling
 * thread, then queues the UI rebuild on the dispatcher. Greeks list callbacks do the same for one
 * shared Greeks_ICE entry under a Greeks category placed at the top. All maps are static and
 * shared across instances, and self points to the last constructed instance. A ClearQuoteList
 * framework message empties the headers, group items and panel, so the next callback rebuilds
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using I4Framework;
using static I4Framework.Define;
using Microsoft.Win32;


namespace APPManager.SystemManager
{
    public partial class QuoteAccountEX : UserControl
    {
        /// <summary>
        /// Set by the constructor to the most recently constructed instance.
        /// </summary>
        public static QuoteAccountEX self = null;
        /// <summary>
        /// Headers keyed by the trimmed quote group name, or Greeks; each one sits in stackPanel1
        /// right after its group's category label.
        /// </summary>
        public static Dictionary<string, QuoteListHeader> dict_quoteHeader = new Dictionary<string, QuoteListHeader>();
        /// <summary>
        /// Group items keyed as group, underscore, broker group name, for example Futures_BrokerA
        /// or Greeks_BrokerB, so there is one per group and broker pair.
        /// </summary>
        public static Dictionary<string, QuoteListGroupItemEX> dict_quoteGroupItem = new Dictionary<string, QuoteListGroupItemEX>();

        /// <summary>
        /// A quote ID is removed from this list when its status callback arrives.
        /// </summary>
        public static List<string> list_waiting_connect_quoteid = new List<string>();
        /// <summary>
        /// Greeks ID from the first entry of the last Greeks list parsed; it stays empty until one
        /// is parsed.
        /// </summary>
        public static string default_greeksID = ""; 
        public static Dictionary<string, string> dict_greeks_id = new Dictionary<string, string>();  //GreeksID, Broker

    
        /// <summary>
        /// List items keyed by quote ID, plus the single Greeks_ICE item. ClearQuoteList does not
        /// empty this map, so existing items are reused after a clear.
        /// </summary>
        private static Dictionary<string, QuoteListItemEX> dict_quoteListItem = new Dictionary<string, QuoteListItemEX>();
        /// <summary>
        /// Latest QuoteItem for each quote ID, filled on the status callback thread and read by
        /// UpdateConnectQuoteStatus.
        /// </summary>
        private static Dictionary<string, TCQuoteAccountAPILib.QuoteItem> dict_quoteItem = new Dictionary<string, TCQuoteAccountAPILib.QuoteItem>();

        /// <summary>
        /// Quote items keyed by the raw, untrimmed QuoteGroup and then by QuoteID; each status
        /// callback adds or overwrites entries.
        /// </summary>
        public static Dictionary<string, Dictionary<string, TCQuoteAccountAPILib.QuoteItem>> dict_quote_group_id = new Dictionary<string, Dictionary<string, TCQuoteAccountAPILib.QuoteItem>>();

        public QuoteAccountEX()
        {
            InitializeComponent();
            self = this;

            // NewAppManager modes 1 and 2 hide the group box and remove the scroll viewer margin.
            if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
            {
                groupBox.Visibility = System.Windows.Visibility.Collapsed;
                scrollViewer.Margin = new Thickness(0, 0, 0, 0);
            }
            // Registers for the ClearQuoteList message group that OnFrameworkMessageEx checks for.
            Func.RegisterMessage(this, "ClearQuoteList", false);
        }
        public void OnFrameworkMessageEx(object sender, I4Framework.Define.MessageType MsgType, object MsgData, object Group)
        {
            try
            {
                // Only the ClearQuoteList group is acted on. The list item cache and the quote
                // maps are kept, so a later status callback reuses existing QuoteListItemEX
                // objects while it builds new headers, group items and categories.
                if (Group.ToString() == "ClearQuoteList")
                {
                    dict_quoteHeader.Clear();
                    dict_quoteGroupItem.Clear();
                    stackPanel1.Children.Clear();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        public void QuoteAccountAPIConnect()
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[QuoteAccountAPIConnect]" });
            // The connect work runs on a new thread so the caller returns at once; the thread body
            // is QuoteAccountAPIConnect_ThreadWork.
            Thread thread = new Thread(() => QuoteAccountAPIConnect_ThreadWork());
            thread.Start();
        }

        public void QuoteAdvAPIConnect()
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[QuoteAdvAPIConnect]" });
            // Same pattern as QuoteAccountAPIConnect, with QuoteAdvAPIConnect_ThreadWork as the
            // thread body.
            Thread thread = new Thread(() => QuoteAdvAPIConnect_ThreadWork());
            thread.Start();
        }

        public void StartGreeksEngine()
        {
            try
            {
                // Does nothing when QuoteAdvAPI has not been created; any exception from the
                // engine call is logged, not thrown.
                if (MainContent.QuoteAdvAPI != null)
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "QuoteAdvAPI.StartGreekEngine" });
                    MainContent.QuoteAdvAPI.StartGreekEngine();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        public void StopGreeksEngine()
        {
            try
            {
                // Mirrors StartGreeksEngine, with the same null check and logging.
                if (MainContent.QuoteAdvAPI != null)
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "QuoteAdvAPI.StopGreekEngine" });
                    MainContent.QuoteAdvAPI.StopGreekEngine();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void quoteAdv_OnCommandMsg(int MsgType, int MsgCode, string MsgString)
        {
        }
        private void quoteAdv_OnGreeksListUpadte(string GreeksList)
        {
            try
            {
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "GreeksList=" + GreeksList });
                // All parsing and UI work for the Greeks list happens in AddGreeksQuoteItem.
                AddGreeksQuoteItem(GreeksList);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        private void quoteAcc_OnCommandMsg(int MsgType, int MsgCode, string Msg)
        {
            try
            {
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[quoteAcc_OnCommandMsg] MsgType=" + MsgType + " MsgCode=" + MsgCode + " Msg=" + Msg });
                // Only MsgType 1 raises a tray alert, and only when the SystemAlertMessage
                // property is 1, which is also the default when it is unset.
                if (MsgType == 1 && Func.GetAppCommonProperty("SystemAlertMessage", "1").ToString() == "1")
                {
                    // Queued to the control's dispatcher so the tray message runs on the UI
                    // thread. The outer try has already returned by then, which is why the lambda
                    // has its own catch.
                    this.Dispatcher.BeginInvoke((Action)(() => 
                    {
                        try
                        {
                            MainContent.self.ShowSystemTrayMessage(Func.GetResource("APPM.k918", "Quote Error").ToString(), Msg, "", "", false, 0, 0, "", "", "", "", true);
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
        /// <summary>
        /// Expects GreeksList as semicolon-separated greeksID,broker pairs. For example,
        /// "G1,BrokerA;G2,BrokerB" sets default_greeksID to G1 and dict_greeks_id to {G1: BrokerA,
        /// G2: BrokerB}. It creates group items Greeks_BrokerA and Greeks_BrokerB and leaves the
        /// shared Greeks_ICE item with greeksID G2 and broker BrokerB, taken from the last entry.
        /// </summary>
        private void AddGreeksQuoteItem(string GreeksList)
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[AddGreeksQuoteItem] GreeksList=" + GreeksList });
            // The map is cleared now on the calling thread but refilled only when the dispatched
            // work runs, so readers see an empty map in between.
            dict_greeks_id.Clear();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                try
                {
                    string[] arry1 = GreeksList.Split(';');
                    if (arry1.Length > 0)
                    {
                        // Reuses the Greeks category if it exists; otherwise inserts it at index
                        // 0, above the categories that status callbacks append at the end.
                        QuoteListCategoryItemEX category_greeks = stackPanel1.Children.OfType<QuoteListCategoryItemEX>().FirstOrDefault(c => c.cate == "Greeks");
                        if (category_greeks == null)
                        {
                            category_greeks = new QuoteListCategoryItemEX();
                            category_greeks.cate = "Greeks";
                            category_greeks.text.Text = Func.GetResource("SM.k148", "Greeks Quote Service").ToString();
                            stackPanel1.Children.Insert(0, category_greeks);
                        }
                        
                        for (int i = 0; i < arry1.Length; i++)
                        {
                            // An entry without a comma makes arry2[1] throw, and so does the
                            // single empty entry that an empty GreeksList splits into. The catch
                            // logs it, entries already processed stay applied, and later entries
                            // are skipped.
                            string[] arry2 = arry1[i].Split(',');
                            string greeksid = arry2[0];
                            string broker = arry2[1];
                            if (i == 0)
                            {
                                default_greeksID = greeksid;
                            }
                            dict_greeks_id[greeksid] = broker; 

                            // Every entry shares one list item keyed Greeks_ICE, so each entry
                            // overwrites its greeksID and brokerGroupName and the last entry wins.
                            QuoteListItemEX item = null;
                            if (dict_quoteListItem.ContainsKey("Greeks_ICE"))
                            {
                                item = dict_quoteListItem["Greeks_ICE"];
                            }
                            if (item == null)
                            {
                                item = new QuoteListItemEX();
                                item.quoteid = "Greeks_ICE";
                                dict_quoteListItem["Greeks_ICE"] = item;
                            }
                            item.greeksID = greeksid;
                            item.quotename = "Greeks_ICE";
                            item.group = "Greeks";
                            item.brokerGroupName = broker;


                            // The header is taken from the dictionary, or built and stored when
                            // absent.
                            QuoteListHeader header = null;
                            if (dict_quoteHeader.ContainsKey("Greeks"))
                            {
                                header = dict_quoteHeader["Greeks"];
                            }
                            if (header == null)
                            {
                                header = new QuoteListHeader("Greeks");
                                dict_quoteHeader["Greeks"] = header;
                            }

                            // The loop stops at the first category element, and one always exists
                            // because category_greeks is in the panel. The header is then placed
                            // right after category_greeks.
                            if (!stackPanel1.Children.Contains(header))
                            {
                                foreach (UIElement item_child in stackPanel1.Children)
                                {
                                    QuoteListCategoryItemEX cateItem = item_child as QuoteListCategoryItemEX;
                                    if (cateItem != null && category_greeks.cate == "Greeks")
                                    {
                                        stackPanel1.Children.Insert(stackPanel1.Children.IndexOf(category_greeks) + 1, header);
                                        break;
                                    }
                                }
                            }

                            QuoteListGroupItemEX groupitem = null;
                            // Only a broker not seen since the last clear gets a new group item,
                            // which holds the shared Greeks_ICE item and is added to the header.
                            // An existing Greeks_ group item for that broker is left unchanged.
                            if (!dict_quoteGroupItem.ContainsKey("Greeks_" + broker))
                            {
                                groupitem = new QuoteListGroupItemEX("Greeks", broker);
                                dict_quoteGroupItem["Greeks_" + broker] = groupitem;
                                if (!groupitem.dict_quoteListItem.ContainsKey(item.quotename))
                                {
                                    groupitem.dict_quoteListItem[item.quotename] = item;
                                }
                                header.AddItem(groupitem);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                }

            }));
        }


        /// <summary>
        /// Any status change reloads the whole list from QuoteAccountAPI, not just the reported
        /// QuoteID.
        /// </summary>
        private void quoteAcc_OnQuoteStatus(string QuoteID, int Status)
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "======================" });
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[quoteAcc_OnQuoteStatus] QuoteID=" + QuoteID + " Status=" + Status });
            

            try
            {
                // An ID that is not in the waiting list is simply ignored.
                if (list_waiting_connect_quoteid.Contains(QuoteID))
                {
                    list_waiting_connect_quoteid.Remove(QuoteID);
                }

                List<TCQuoteAccountAPILib.QuoteItem> quotelist = new List<TCQuoteAccountAPILib.QuoteItem>();
                

                // GetList with index -1 and no item returns the count. Each index is then fetched
                // into a new QuoteItem, and only results above zero are kept. The maps are filled
                // here on the calling thread, before any UI work runs.
                int len = MainContent.QuoteAccountAPI.GetList(-1, null);
                for (int i = 0; i < len; i++)
                {
                    TCQuoteAccountAPILib.QuoteItem item = new TCQuoteAccountAPILib.QuoteItem();
                    int ret = MainContent.QuoteAccountAPI.GetList(i, item);
                    if (ret > 0 )
                    {
                        quotelist.Add(item);

                        dict_quoteItem[item.QuoteID] = item;

                        // This map uses the raw QuoteGroup, while the UI code below keys headers
                        // and group items by the trimmed group.
                        if (!dict_quote_group_id.ContainsKey(item.QuoteGroup))
                        {
                            Dictionary<string, TCQuoteAccountAPILib.QuoteItem> dict = new Dictionary<string, TCQuoteAccountAPILib.QuoteItem>();
                            dict_quote_group_id[item.QuoteGroup] = dict;
                        }
                        dict_quote_group_id[item.QuoteGroup][item.QuoteID] = item;
                    }
                }


                // The UI rebuild runs later, at Background priority, over the quotelist captured
                // here. UpdateConnectQuoteStatus below can run before it because it reads only
                // dict_quoteItem.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    try
                    {
                        foreach (TCQuoteAccountAPILib.QuoteItem item in quotelist)
                        {
                            QuoteListItemEX list_item = null;
                            // Existing list items are updated in place, so a quote keeps the same
                            // UI object across callbacks.
                            if (dict_quoteListItem.ContainsKey(item.QuoteID))
                            {
                                list_item = dict_quoteListItem[item.QuoteID];
                            }
                            if (list_item == null)
                            {
                                list_item = new QuoteListItemEX();
                                list_item.quoteid = item.QuoteID;
                                dict_quoteListItem[list_item.quoteid] = list_item;
                            }
                            list_item.quotename = item.QuoteName;
                            list_item.loginid = item.LoginID;
                            // Group and broker names are trimmed here. For example, group Futures
                            // with broker BrokerA gives header key Futures and group item key
                            // Futures_BrokerA.
                            list_item.group = item.QuoteGroup.Trim();
                            list_item.brokerGroupName = item.BrokerGroupName.Trim();
                            list_item.isBackup = item.IsBackup;
                            list_item.isDefault = item.IsDefault;
                            list_item.needpassword = item.NeedPassword;
                            list_item.status = item.Status;
                            list_item.memoCode = item.MemoCode;

                            QuoteListHeader header = null;
                            if (!dict_quoteHeader.ContainsKey(list_item.group))
                            {
                                header = new QuoteListHeader(list_item.group);
                                dict_quoteHeader[list_item.group] = header;
                            }
                            else
                            {
                                header = dict_quoteHeader[list_item.group];
                            }

                            QuoteListGroupItemEX groupitem = null;
                            if (!dict_quoteGroupItem.ContainsKey(list_item.group + "_" + list_item.brokerGroupName))
                            {
                                groupitem = new QuoteListGroupItemEX(list_item.group, list_item.brokerGroupName);
                                dict_quoteGroupItem[list_item.group + "_" + list_item.brokerGroupName] = groupitem;
                            }
                            else
                            {
                                groupitem = dict_quoteGroupItem[list_item.group + "_" + list_item.brokerGroupName];
                            }
                            // Inside a group item, list items are keyed by quote name and the
                            // first one stays. A later quote with the same name in the same group
                            // and broker is not added.
                            if (!groupitem.dict_quoteListItem.ContainsKey(list_item.quotename))
                            {
                                groupitem.dict_quoteListItem[list_item.quotename] = list_item;
                            }
                            header.AddItem(groupitem);


                            // If no category label exists for the group, one is appended at the
                            // end of the panel, and the header is then inserted right after it.
                            // Each new group therefore appears as a label followed by its header.
                            bool hasCategory = false;
                            foreach (UIElement item_child in stackPanel1.Children)
                            {
                                QuoteListCategoryItemEX cateItem = item_child as QuoteListCategoryItemEX;
                                if (cateItem != null && cateItem.cate == list_item.group)
                                {
                                    hasCategory = true;
                                    break;
                                }
                            }
                            if (hasCategory == false)
                            {
                                QuoteListCategoryItemEX category = new QuoteListCategoryItemEX();
                                category.cate = list_item.group;
                                category.text.Text = list_item.group;
                                stackPanel1.Children.Add(category);
                            }


                            if (!stackPanel1.Children.Contains(header))
                            {
                                foreach (UIElement item_child in stackPanel1.Children)
                                {
                                    QuoteListCategoryItemEX cateItem = item_child as QuoteListCategoryItemEX;
                                    if (cateItem != null && cateItem.cate == list_item.group)
                                    {
                                        stackPanel1.Children.Insert(stackPanel1.Children.IndexOf(cateItem) + 1, header);
                                        break;
                                    }
                                }
                            }

                            // Refreshes the open QuoteInfoPageEX only when it shows this quote's
                            // group; this happens once for every matching quote in the list.
                            if (QuoteInfoPageEX.self != null)
                            {
                                if (QuoteInfoPageEX.self.group == list_item.group)
                                {
                                    QuoteInfoPageEX.self.UpdateAccountInfo();
                                }
                            }

                        }

                        // The final pass sets visibility for non-Greeks categories. A label is
                        // collapsed when it is the last child or is directly followed by another
                        // category, meaning no header follows it. For example, [Futures label,
                        // Futures header, Options label] keeps Futures visible and collapses
                        // Options.
                        foreach (UIElement ui in stackPanel1.Children)
                        {
                            QuoteListCategoryItemEX item2 = ui as QuoteListCategoryItemEX;
                            if (item2 != null && item2.cate != "Greeks")
                            {
                                if (stackPanel1.Children.IndexOf(item2) == stackPanel1.Children.Count - 1)
                                {
                                    item2.Visibility = System.Windows.Visibility.Collapsed;
                                }
                                else
                                {
                                    int index = stackPanel1.Children.IndexOf(item2);
                                    object next = stackPanel1.Children[index + 1];
                                    QuoteListCategoryItemEX nextitem = next as QuoteListCategoryItemEX;
                                    if (nextitem != null)
                                    {
                                        item2.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        item2.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                }));

                // Connection entries are synced only when MainWindowPostfix is 4. This runs right
                // away on this thread, using the freshly filled dict_quoteItem.
                if (MainContent.MainWindowPostfix == "4")
                {
                    UpdateConnectQuoteStatus();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Sets QuoteEnable and QuoteChecked on each entry of connDatas and connDatas_login, using
        /// the same rules for both lists. An entry whose Status is not 2 gets both flags false.
        /// Otherwise the first quote whose QuoteID equals SelectBrokerID, or is contained in
        /// BrokerID, decides. Quote status 1 gives checked and enabled, 0 gives checked but
        /// disabled, and any other value gives unchecked but enabled; no match gives both flags
        /// false.
        /// </summary>
        public static void UpdateConnectQuoteStatus()
        {
            try
            {
                foreach (ConnectionData data in ConnectionWindow.connDatas)
                {
                    bool hasfound = false;
                    if (data.Status != 2)
                    {
                        data.QuoteEnable = false;
                        data.QuoteChecked = false;
                    }
                    else
                    {

                        // Iterates a list copy of the values, and the break means only the first
                        // match in dictionary order counts.
                        foreach (TCQuoteAccountAPILib.QuoteItem ditem in dict_quoteItem.Values.ToList())
                        {
                            if (data.SelectBrokerID == ditem.QuoteID || data.BrokerID.Contains(ditem.QuoteID))
                            {
                                hasfound = true;
                                if (ditem.Status == 1)
                                {
                                    data.QuoteChecked = true;
                                    if (data.Status == 2)
                                    {
                                        data.QuoteEnable = true;
                                    }
                                    else
                                    {
                                        data.QuoteEnable = false;
                                    }
                                }
                                else if (ditem.Status == 0)
                                {
                                    data.QuoteChecked = true;
                                    data.QuoteEnable = false;
                                }
                                else
                                {
                                    data.QuoteChecked = false;
                                    if (data.Status == 2)
                                    {
                                        data.QuoteEnable = true;
                                    }
                                    else
                                    {
                                        data.QuoteEnable = false;
                                    }
                                }

                                break;

                            }
                        }
                        if (!hasfound)
                        {
                            data.QuoteChecked = false;
                            data.QuoteEnable = false;
                        }
                    }
                }

                // The same rules applied to the login connection list.
                foreach (ConnectionData data in ConnectionWindow.connDatas_login)
                {
                    bool hasfound = false;
                        if (data.Status != 2)
                        {
                            data.QuoteEnable = false;
                            data.QuoteChecked = false;
                        }
                        else
                        {
                            
                            foreach (TCQuoteAccountAPILib.QuoteItem ditem in dict_quoteItem.Values.ToList())
                            {
                                if (data.SelectBrokerID == ditem.QuoteID || data.BrokerID.Contains(ditem.QuoteID))
                                {
                                    hasfound = true;
                                    if (ditem.Status == 1)
                                    {
                                        data.QuoteChecked = true;
                                        if (data.Status == 2)
                                        {
                                            data.QuoteEnable = true;
                                        }
                                        else
                                        {
                                            data.QuoteEnable = false;
                                        }
                                    }
                                    else if (ditem.Status == 0)
                                    {
                                        data.QuoteChecked = true;
                                        data.QuoteEnable = false;
                                    }
                                    else
                                    {
                                        data.QuoteChecked = false;
                                        if (data.Status == 2)
                                        {
                                            data.QuoteEnable = true;
                                        }
                                        else
                                        {
                                            data.QuoteEnable = false;
                                        }
                                    }

                                    break;

                                }
                            }
                            if (!hasfound)
                            {
                                data.QuoteChecked = false;
                                data.QuoteEnable = false;
                            }
                        }
                }



            }
            catch (Exception ex)
            {
                // The method is static and has no instance, so Application.Current is passed as
                // the log source.
                Func.SystemLogger(LogStatus.ERROR, Application.Current, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
            }
        }
    }
}
