// Stand-in for TCQuoteAccountAPILib.QuoteItem (a COM type of the platform's server; the server is not rebuilt here).
namespace TCQuoteAccountAPILib
{
    public partial class QuoteItem
    {
    }
}
