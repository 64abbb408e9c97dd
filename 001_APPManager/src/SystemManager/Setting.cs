// The settings page (MainContent.page5 system settings, page8 plug-in settings: AddSystemSetting adds
// one tab per controller to tabControl) and the advanced-trade settings shared with the risk pages:
// the order-security items per "broker-account", the order-status alert seconds, and keeping the
// computer awake while logged in. Written for the build from its callers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using I4Framework;
using TCTradeAdvAPILib;

namespace APPManager.SystemManager
{
    public class Setting : UserControl
    {
        /// <summary>"broker-account" to its order-security items.</summary>
        public static Dictionary<string, List<OrderSecurityItem>> dict_orderSecurityItem = new Dictionary<string, List<OrderSecurityItem>>();
        /// <summary>Set when the order-security items were asked for before the trade alerts were loaded.</summary>
        public static bool waiting_get_orderSecurity = false;

        public TabControl tabControl = new TabControl();

        public Setting()
        {
            Content = tabControl;
        }

        /// <summary>Connects the advanced-trade service and loads its order-security items.</summary>
        public static void TradeAdvAPIConnect()
        {
            try
            {
                if (MainContent.TradeAdvAPI == null)
                    MainContent.TradeAdvAPI = new TradeAdvAPI();
                MainContent.TradeAdvAPI.Connect();
                GetOrderSecurity();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>Loads the service's order-security items into dict_orderSecurityItem and the trade
        /// page's alert-id map; waits for the trade alerts when they are not loaded yet.</summary>
        public static void GetOrderSecurity()
        {
            if (!TradeAccount.tradeAlertItemReady)
            {
                waiting_get_orderSecurity = true;
                return;
            }
            waiting_get_orderSecurity = false;
            if (MainContent.TradeAdvAPI == null)
                return;
            foreach (OrderSecurityItem item in MainContent.TradeAdvAPI.GetOrderSecurityList())
            {
                if (!dict_orderSecurityItem.ContainsKey(item.Account))
                    dict_orderSecurityItem[item.Account] = new List<OrderSecurityItem>();
                if (!dict_orderSecurityItem[item.Account].Exists(i => i.AlertID == item.AlertID))
                    dict_orderSecurityItem[item.Account].Add(item);
                TradeAccount.dict_orderSecurityID[item.AlertID] = item;
            }
        }

        public static OrderSecurityItem NewOrderSecurityItem(string broker_acc, string symbol)
        {
            return new OrderSecurityItem { Account = broker_acc, Symbol = symbol, Action = 0 };
        }

        /// <summary>The order-timeout alert seconds (common properties OrderTimeOutSecond and
        /// OrderTimeOutFilledSecond).</summary>
        public static OrderStatusItems GetOrderStatusAlert()
        {
            OrderStatusItems items = new OrderStatusItems();
            int v;
            if (int.TryParse(Func.GetAppCommonProperty("OrderTimeOutSecond", "0").ToString(), out v)) items.TimeOutSecond = v;
            if (int.TryParse(Func.GetAppCommonProperty("OrderTimeOutFilledSecond", "0").ToString(), out v)) items.TimeOutFilledSecond = v;
            return items;
        }

        /// <summary>Hands the saved order-timeout alert seconds to the advanced-trade service after a login.</summary>
        public static void RestoreOrderStatusAlert()
        {
            if (MainContent.TradeAdvAPI != null)
                MainContent.TradeAdvAPI.SetOrderStatusAlert(GetOrderStatusAlert());
        }

        [DllImport("kernel32.dll")]
        static extern uint SetThreadExecutionState(uint esFlags);
        const uint ES_CONTINUOUS = 0x80000000;
        const uint ES_SYSTEM_REQUIRED = 0x00000001;

        /// <summary>Keeps the computer from sleeping while the member is logged in.</summary>
        public static void SetNoSystemSuspend()
        {
            try { SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED); }
            catch (Exception) { }
        }

        public static void DisableNoSystemSuspend()
        {
            try { SetThreadExecutionState(ES_CONTINUOUS); }
            catch (Exception) { }
        }
    }
}
