// Stand-in for I4Framework.Define.LogStatus (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum LogStatus
        {
            CRITICAL,
            DBG,
            DEBUG,
            Debug,
            ERR,
            ERROR,
            EVENT,
            EXCEPTION,
            Error,
            Exception,
            FAIL,
            FATAL,
            FAULT,
            Fail,
            Fatal,
            INFO,
            Info,
            Information,
            LOGDEBUG,
            LOG_DEBUG,
            LOG_ERROR,
            LOG_I4MGR,
            LOG_INFO,
            MESSAGE,
            Message,
            NOTE,
            Normal,
            Print,
            Routine,
            STEP,
            SUCCESS,
            SYS,
            SYSTEM,
            TRACE,
            Trace,
            WARN,
        }
    }
}
