// The handler of the topic data that the member service delivers for the topics memberAPI_OnCommandMsg
// subscribes (TopicSub). Written for the build: no receiver of that data was in the project; each
// topic is handed to the MainContent method that does its job. Fields in the data are separated by
// "[,]", as in the topics the app manager publishes itself.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using I4Framework;
using static I4Framework.Define;

namespace APPManager
{
    public partial class MainContent : UserControl
    {
        private void memberAPI_OnTopicData(string Topic, int lParam, string strParam)
        {
            Func.SystemLogger(LogStatus.Info, this, string.Format("[memberAPI_OnTopicData] Topic={0}, lParam={1}, strParam={2}", Topic, lParam, strParam));
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    string data = strParam ?? "";
                    string[] fields = data.Split(new[] { "[,]" }, StringSplitOptions.None);
                    string Field(int i) => i < fields.Length ? fields[i] : "";
                    switch (Topic)
                    {
                        case "App_SystemTrayMessage": // title[,]message[,]appid[,]appver
                            ShowSystemTrayMessage(Field(0), Field(1), Field(2), Field(3), false, lParam);
                            break;
                        case "App_UpdateApp": // appid: download the app again
                            if (data != "")
                                ReDownloadErrorApp(data);
                            break;
                        case "App_CheckAppUpdate":
                            CheckUpdate(null);
                            break;
                        case "App_ShowSettlement": // broker-account: show its statement
                            if (data != "" && !list_do_not_show_margin_center_url.Contains(data.Split(',')[0]))
                                ShowSettlementWindow(data.Split(',')[0]);
                            break;
                        case "CTP_SETTLEMENT":
                            // The core's answers: lParam 2 "account[@yyyyMMdd]:text" (the statement
                            // asked for), 3 "account@yyyyMMdd@path@charset" (a statement file of a
                            // chosen date). The requests published with lParam 0 are not answers.
                            if (lParam == 2 || lParam == 3)
                                ShowSettlementResult(data, lParam == 3 ? 1 : 0);
                            break;
                        case "App_ShowMainWindow":
                            ShowMainWindow(false);
                            break;
                        case "App_ShowAppStore":
                            ShowPage(1, 1);
                            break;
                        case "App_ExecApp": // appid[,]parameters
                            ExecRunAsApp(Field(0), Field(1), true);
                            break;
                        case "App_AppManagerConsole": // 1 show, 0 hide the main window
                            if (lParam == 0)
                                Prop.MainWindow?.Hide();
                            else
                                ShowMainWindow(false);
                            break;
                        case "App_MCFunction": // name[,]exe[,]type
                            int type;
                            int.TryParse(Field(2), out type);
                            ExecMCApp(Field(0), Field(1) == "" ? "MC" : Field(1), type);
                            break;
                        case "TRADE.FIRSTNEEDCHANGE": // the trade password must be changed first
                            // Mode 0 (old, new, again) is the one whose cancel answers the core.
                            // It sets its DialogResult, so it is shown modally; while it is up,
                            // ShowMainWindow waits (firstNeedChange_win).
                            if (firstNeedChange_win == null)
                            {
                                firstNeedChange_win = new DialogWindow_ChangePassword(0);
                                // Mode 0 reads "brokerName:broker-account"; the topic gives "broker-account".
                                string broker_acc = data.Split(',')[0], brokerid = broker_acc.Split('-')[0];
                                firstNeedChange_win.broker_account = (SystemManager.TradeAccount.dict_broker_name.TryGetValue(brokerid, out string brokerName) ? brokerName : brokerid) + ":" + broker_acc;
                                firstNeedChange_win.ShowDialog();
                                firstNeedChange_win = null;
                            }
                            else
                                firstNeedChange_win.Activate();
                            break;
                        case "PASSWORD_UPDATE": // the answer to TRADE.CHANGE_PASSWORD: login,..,..,code,info
                            Func.SendMessage(this, MessageType.Send, data, "ChangePwdResult");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }
    }
}
