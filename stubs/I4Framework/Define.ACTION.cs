// Stand-in for I4Framework.Define.ACTION (the shell library's enum): every member spelling the parts use.
namespace I4Framework
{
    public static partial class Define
    {
        public enum ACTION
        {
            NEW,
        }
    }
}
