/*
 * A list of quote sources split into two panels. Sources with status 1 go in stackPanel1 and all
 * others in stackPanel2, each under a category header for its group. quoteAcc_OnQuoteStatus reads
 * the full list from QuoteAccountAPI on the calling thread, then updates the panels on the
 * dispatcher. QuoteListItem controls are kept in a static dictionary keyed by QuoteID, so the same
 * control moves between panels as its status changes. quoteAcc_OnCommandMsg logs each message and,
 * for type 1, shows a tray alert.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using I4Framework;

namespace APPManager.SystemManager
{
	/// <summary>
	/// QuoteAccount.xaml 的互動邏輯
	/// </summary>
	public partial class QuoteAccount : UserControl
	{
		/// <summary>
		/// Last constructed instance.
		/// </summary>
		public           static QuoteAccount self                = null;
        /// <summary>
        /// Shared by all instances and keyed by QuoteID. The shown code only adds entries, so each
        /// source keeps one control for the process lifetime.
        /// </summary>
        private          static Dictionary<string,QuoteListItem>  dict_quoteItem = new Dictionary<string,QuoteListItem>(); 

        private bool isFirstLoad = true;

		public QuoteAccount()
		{
			InitializeComponent();

			self = this;

			// For NewAppManager "1" or "2" the group box is hidden and the scroll viewer's margin
			// is cleared, so the list fills the space.
			if(MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")//1期改造增加行情介面
            { 
                 this.groupBox.Visibility = System.Windows.Visibility.Collapsed;//檢視區寫在visibility=false
                 this.scrollViewer.Margin = new Thickness(0);
            }

			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(QuoteAccount_IsVisibleChanged);
		}
		      

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

        void quoteAcc_OnCommandMsg(int MsgType, int MsgCode, string Msg)
        {
            try
            {
                Func.SystemLogger(Define.LogStatus.Fail, this, "[quoteAcc_OnCommandMsg] MsgType=" + MsgType + " MsgCode=" + MsgCode + " Msg=" + Msg);

                // Only type 1 raises an alert; other types are just logged above.
                if (MsgType == 1)
                {
                    // The setting defaults to "1", so alerts show unless SystemAlertMessage is set
                    // to something else.
                    if (( Func.GetAppCommonProperty("SystemAlertMessage","1")).ToString() == "1")
                    {
                        // The tray call is queued on this control's dispatcher and has its own
                        // catch, because it runs after this try has exited.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
                            {
                                try
                                {
                                    MainContent.self.ShowSystemTrayMessage(( Func.GetResource("APPM.k918", "Quote Error")).ToString(),
                                        Msg, "", "", false, 0, 0, "", "", "", "", true);
                                }
                                catch (Exception err)
                                {
                                    I4Framework.Func.SystemLogger(Define.LogStatus.Error, this, err.Message + Environment.NewLine + err.StackTrace);
                                }
                            }));
                    }
                }
            }
            catch (Exception err)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.Error, this, err.Message + Environment.NewLine + err.StackTrace);
            }
        }
		
		void quoteAcc_OnQuoteStatus(string QuoteID, int Status1)
		{
		    Func.SystemLogger(Define.LogStatus.Fail, this, "======================");            
            Func.SystemLogger(Define.LogStatus.Fail, this, "[quoteAcc_OnQuoteStatus] QuoteID=" + QuoteID + " Status=" + Status1);
            
            try
            {
                // The list is copied into local QuoteItem objects here, so the queued UI work only
                // reads these copies.
                List<TCQuoteAccountAPILib.QuoteItem> quotelist = new List<TCQuoteAccountAPILib.QuoteItem>();

                // Calling GetList with -1 and null returns the count. Each index is then fetched
                // into a fresh item, and indexes where GetList returns 0 or less are dropped.
                int quoteCount = MainContent.QuoteAccountAPI.GetList(-1, null);
                Func.SystemLogger(Define.LogStatus.Fail, this, "[quoteAcc_OnQuoteStatus] quoteCount=" + quoteCount);


                for (int i = 0; i < quoteCount; i++)
                {

                    TCQuoteAccountAPILib.QuoteItem item = new TCQuoteAccountAPILib.QuoteItem();

                    if (MainContent.QuoteAccountAPI.GetList(i, item) > 0)
                    {
                        quotelist.Add(item);
                    }
                }

                // Background priority lets pending input and rendering run before this refresh.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate()
                    {
                        try
                        {
                            
                            foreach (TCQuoteAccountAPILib.QuoteItem item in quotelist)
                            {
                                //將資料放到dicitem，之後狀態停更新會使用到
                                QuoteListItem litem = null;
                                // The existing control is reused if known; otherwise a new one is
                                // created and registered, so one QuoteID never yields two
                                // controls.
                                if (dict_quoteItem.ContainsKey(item.QuoteID))
                                {
                                    litem = dict_quoteItem[item.QuoteID];
                                }
                                if (litem == null)
                                {
                                    litem = new QuoteListItem();
                                    litem.quoteid = item.QuoteID;

                                    dict_quoteItem[litem.quoteid] = litem;
                                }

                              
                                litem.quotename = item.QuoteName;
                                litem.loginid = item.LoginID;
                                litem.group = item.QuoteGroup;
                               

                                //檢查是否有創立項目分類
                                bool item1_has_cate = false;
                                bool item2_has_cate = false;
                                foreach (object obj in this.stackPanel1.Children)
                                {
                                    QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                    if (ci != null && ci.cate == litem.group)
                                    {
                                        item1_has_cate = true;
                                        break;
                                    }
                                }
                                foreach (object obj in this.stackPanel2.Children)
                                {
                                    QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                    if (ci != null && ci.cate == litem.group)
                                    {
                                        item2_has_cate = true;
                                        break;
                                    }
                                }

                                if (!item1_has_cate)
                                {
                                    QuoteListCategoryItem cateItem = new QuoteListCategoryItem();
                                    cateItem.cate = litem.group;
                                    cateItem.text.Text = litem.group;

                                    this.stackPanel1.Children.Add(cateItem);
                                }
                                if (!item2_has_cate)
                                {
                                    QuoteListCategoryItem cateItem = new QuoteListCategoryItem();
                                    cateItem.cate = litem.group;
                                    cateItem.text.Text = litem.group;

                                    this.stackPanel2.Children.Add(cateItem);
                                }

                                if (item.Status == 1)
                                {
                                    litem.status = item.Status;

                                    // The control is removed from the other panel first, because a
                                    // WPF element can have only one parent panel.
                                    if (stackPanel2.Children.Contains(litem))
                                        stackPanel2.Children.Remove(litem);

                                    if (!stackPanel1.Children.Contains(litem))
                                    {
                                        //尋找分類
                                        foreach (object obj in stackPanel1.Children)
                                        {
                                            QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                            if (ci != null && ci.cate == litem.group)
                                            {
                                                // The item goes directly after its group header, so
                                                // the newest placement comes first. For example, [A,
                                                // x] becomes [A, y, x] when y joins group A. If no
                                                // header matches, the item is not added.
                                                stackPanel1.Children.Insert(stackPanel1.Children.IndexOf(ci) + 1, litem);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    litem.status = item.Status;

                                    if (stackPanel1.Children.Contains(litem))
                                        stackPanel1.Children.Remove(litem);

                                    if (!stackPanel2.Children.Contains(litem))
                                    {
                                        //尋找分類
                                        foreach (object obj in stackPanel2.Children)
                                        {
                                            QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                            if (ci != null && ci.cate == litem.group)
                                            {
                                                stackPanel2.Children.Insert(stackPanel2.Children.IndexOf(ci) + 1, litem);
                                                break;
                                            }
                                        }
                                    }
                                }

                                litem.needpassword = item.NeedPassword;

                                // Only sources with no password and an empty LoginID get the
                                // hidden arrow and a status-based IsEnabled. Disabled when status
                                // is 1, enabled otherwise. Other items keep whatever these were
                                // set to before.
                                if (item.NeedPassword == 0 && item.LoginID == "")
                                {
                                    litem.image_arrow.Visibility = System.Windows.Visibility.Hidden;
                                    if (item.Status == 1)
                                        litem.IsEnabled = false;
                                    else
                                        litem.IsEnabled = true;
                                }
                                

                                //更新行情資訊

                                if (QuoteInfoPage.self != null && QuoteInfoPage.self.quoteid == item.QuoteID && QuoteInfoPage.self.loginid == item.LoginID)
                                {
                                    QuoteInfoPage.self.status = item.Status;
                                    QuoteInfoPage.self.UpdateAccountInfo();
                                }
                            }


                            //處理分類標題
                            foreach (object obj in stackPanel1.Children)
                            {
                                QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                if (ci != null)
                                {
                                    if (stackPanel1.Children.IndexOf(ci) == stackPanel1.Children.Count - 1)
                                    {
                                        ci.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        int idx = stackPanel1.Children.IndexOf(ci);
                                        object obj2 = stackPanel1.Children[idx + 1];
                                        QuoteListCategoryItem ci2 = obj2 as QuoteListCategoryItem;
                                        if (ci2 != null)
                                        {
                                            ci.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            ci.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }
                                }
                            }
                            foreach (object obj in stackPanel2.Children)
                            {
                                QuoteListCategoryItem ci = obj as QuoteListCategoryItem;
                                if (ci != null)
                                {
                                    if (stackPanel2.Children.IndexOf(ci) == stackPanel2.Children.Count - 1)
                                    {
                                        ci.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        int idx = stackPanel2.Children.IndexOf(ci);
                                        object obj2 = stackPanel2.Children[idx + 1];
                                        QuoteListCategoryItem ci2 = obj2 as QuoteListCategoryItem;
                                        if (ci2 != null)
                                        {
                                            ci.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            ci.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }
                                }
                            }


                            // Count includes category headers, so the title and border collapse
                            // only while stackPanel2 has no children at all.
                            if (stackPanel2.Children.Count == 0)
                            {
                                text_title2.Visibility = System.Windows.Visibility.Collapsed;
                                border2.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                text_title2.Visibility = System.Windows.Visibility.Visible;
                                border2.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        catch (Exception err)
                        {
                            I4Framework.Func.SystemLogger(Define.LogStatus.Error, this, err.Message + Environment.NewLine + err.StackTrace);
                        }
                    }));


            }
            catch (Exception err)
            {
                I4Framework.Func.SystemLogger(Define.LogStatus.Error, this, err.Message + Environment.NewLine + err.StackTrace);
            }
		}
    }
}
