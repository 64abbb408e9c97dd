// Stand-in for I4Framework.Define.ORDER_BUYSELL (the shell library's side constants). The order
// ticket compares them with its int side, so they are int constants: 1 buy, 2 sell, the side codes
// the trade server takes.
namespace I4Framework
{
    public static partial class Define
    {
        public static class ORDER_BUYSELL
        {
            public const int BUY = 1;
            public const int SELL = 2;
        }
    }
}
