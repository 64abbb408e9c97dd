// Stand-in for I4Framework.Define.API_MSG_CODE_QUOTE (the shell library's enum): the quote
// connection's status codes, 0 disconnected / login failed, 1 connected.
namespace I4Framework
{
    public static partial class Define
    {
        public enum API_MSG_CODE_QUOTE
        {
            API_QUOTE_LOGIN_FAIL = 0,
            API_QUOTE_LOGIN_SUCCESS = 1,
        }
    }
}
