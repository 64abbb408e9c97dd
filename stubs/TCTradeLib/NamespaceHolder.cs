// Stand-in for the outside library TCTradeLib: 001_APPManager names only its namespace and uses no member.

namespace TCTradeLib
{
    // A namespace needs a type to exist in a referenced assembly; this one is not used.
    internal static class NamespaceHolder { }
}
