// Stand-in for I4Framework.Define.DialogType (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum DialogType
        {
            KILLING_APPS,
            KILL_RUNNING_APP,
            LOGIN,
        }
    }
}
