// Stand-in for TCMemberLoginAPILib.TopicPub (an enum of the platform's member-login COM server).
namespace TCMemberLoginAPILib
{
    public enum TopicPub
    {
        finish_start,
    }
}
