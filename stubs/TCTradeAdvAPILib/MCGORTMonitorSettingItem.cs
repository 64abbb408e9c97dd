// Stand-in for TCTradeAdvAPILib.MCGORTMonitorSettingItem (a COM type of the platform's server; the server is not rebuilt here).
namespace TCTradeAdvAPILib
{
    public partial class MCGORTMonitorSettingItem
    {
    }
}
