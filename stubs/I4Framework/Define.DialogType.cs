// Stand-in for I4Framework.Define.DialogType (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum DialogType
        {
            // Values are the app manager's DialogWindow types for the same dialogs (its AppList
            // opens 8, 5 and 6 where appmanagement2 names these).
            KILLING_APPS = 6,
            KILL_RUNNING_APP = 5,
            LOGIN = 8,
        }
    }
}
