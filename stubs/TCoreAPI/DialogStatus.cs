// Stand-in for TCoreAPI.DialogStatus (the platform-core dialog numbers): 6 is the plain OK message
// whose text the caller puts in text1 (the position report writes the same number as a literal).
namespace TCoreAPI
{
    public enum DialogStatus
    {
        OK = 6,
    }
}
