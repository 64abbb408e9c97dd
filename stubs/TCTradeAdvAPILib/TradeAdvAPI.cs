// Stand-in for TCTradeAdvAPILib.TradeAdvAPI, the client object of the platform's advanced-trade COM
// server (order security limits, order-status alerts, MCgo monitor settings); the server is not
// rebuilt here. Settings are kept in memory.
using System.Collections.Generic;

namespace TCTradeAdvAPILib
{
    public delegate void _ITradeAdvAPIEvents_OnCommandMsgEventHandler(int MsgType, int MsgCode, string Msg);

    public partial class TradeAdvAPI
    {
        public event _ITradeAdvAPIEvents_OnCommandMsgEventHandler OnCommandMsg;

        readonly object gate = new object();
        readonly Dictionary<string, OrderSecurityItem> orderSecurity = new Dictionary<string, OrderSecurityItem>();
        readonly MCGORTMonitorSettingItem monitorSetting = new MCGORTMonitorSettingItem();
        readonly OrderStatusItems orderStatus = new OrderStatusItems();
        bool connected;
        int nextAlertId;

        public int Connect()
        {
            connected = true;
            return 1;
        }

        public void Disconnect() => connected = false;

        /// <summary>Stores the item by AlertID (a new id is given to one without); Action 3 deletes it.</summary>
        public void SetOrderSecurity(OrderSecurityItem item)
        {
            lock (gate)
            {
                if (string.IsNullOrEmpty(item.AlertID))
                    item.AlertID = "OS" + (++nextAlertId);
                if (item.Action == 3)
                    orderSecurity.Remove(item.AlertID);
                else
                    orderSecurity[item.AlertID] = item;
            }
        }

        /// <summary>The stored order-security items.</summary>
        public List<OrderSecurityItem> GetOrderSecurityList()
        {
            lock (gate) return new List<OrderSecurityItem>(orderSecurity.Values);
        }

        public void GetMCGORTMonitorSetting(MCGORTMonitorSettingItem item)
        {
            lock (gate) monitorSetting.CopyTo(item);
        }

        public void SetMCGORTMonitorSetting(MCGORTMonitorSettingItem item)
        {
            lock (gate) item.CopyTo(monitorSetting);
        }

        public void GetOrderStatusAlert(OrderStatusItems item)
        {
            lock (gate) orderStatus.CopyTo(item);
        }

        public void SetOrderStatusAlert(OrderStatusItems item)
        {
            lock (gate) item.CopyTo(orderStatus);
        }

        public bool IsConnected => connected;

        /// <summary>Server side of the stand-in: raises OnCommandMsg as the server would.</summary>
        public void RaiseCommandMsg(int msgType, int msgCode, string msg) => OnCommandMsg?.Invoke(msgType, msgCode, msg);
    }
}
