// Stand-in for TCMemberLoginAPILib.MEMBERLOGIN_API_FUNCTION (an enum of the platform's member-login COM server).
namespace TCMemberLoginAPILib
{
    public enum MEMBERLOGIN_API_FUNCTION
    {
        FUNC_SHOW_MEMBERLOGIN_INFO,
    }
}
