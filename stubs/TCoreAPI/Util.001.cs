// Stand-in for TCoreAPI.Util (the platform-core helper library): the text of an order reject, as the
// app manager's order alert (001) shows it.
namespace TCoreAPI
{
    public static partial class Util
    {
        /// <summary>The reject reason: the execution-type text with the error code when there is one.</summary>
        public static string ExecTypeTextToErrorMessage(string execTypeText, int errorCode)
        {
            string text = execTypeText ?? "";
            return errorCode == 0 ? text : (text == "" ? "" : text + " ") + "(" + errorCode + ")";
        }
    }
}
