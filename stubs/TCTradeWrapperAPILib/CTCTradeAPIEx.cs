// Stand-in for TCTradeWrapperAPILib.CTCTradeAPIEx (a COM type of the platform's server; the server is not rebuilt here).
namespace TCTradeWrapperAPILib
{
    public partial class CTCTradeAPIEx
    {
    }
}
