// Stand-in for I4Framework.Define.DialogID (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum DialogID
        {
            Alert_AppManagerWait,
            Alert_LezoIsRunningClose,
            Alert_MCIsRunning,
        }
    }
}
