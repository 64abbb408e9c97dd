// Stand-in for TCoreAPI.Member (the platform-core member session): the member's account-executive id
// and request/approval rights, which the app manager (001) copies from the member service.
namespace TCoreAPI
{
    public static partial class Member
    {
        public static string AE_USER { get; set; } = "";
        public static string User_Request { get; set; } = "";
        public static string User_Approval { get; set; } = "";
    }
}
