// Stand-in for I4Framework.Define.API_MSG_TYPE (the shell library's enum): OnCommandMsg message
// types; 2 is the quote connection's status, as the embedded order box also tests.
namespace I4Framework
{
    public static partial class Define
    {
        public enum API_MSG_TYPE
        {
            API_MSG_Qoute = 2,
        }
    }
}
