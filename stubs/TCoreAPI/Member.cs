// Stand-in for TCoreAPI.Member (the platform-core member session; not rebuilt here): the signed-in
// member's id, which the tickets stamp on orders. The shell sets it at sign-in.
namespace TCoreAPI
{
    public static partial class Member
    {
        public static string MemberID { get; set; } = "";
    }
}
