// Stand-in for I4Framework.Define.Status (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum Status
        {
            ComponentsReady,
            DOWNLOAD_FAIL,
            Error,
            FAIL_EACH_OTHER,
            FailStopError,
            MainWindowActived,
            MainWindowReady,
            PAGECREATE,
            WEB_REQ_FAIL,
        }
    }
}
