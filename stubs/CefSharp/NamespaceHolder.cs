// Stand-in for the outside library CefSharp: 001_APPManager names only its namespaces and uses no member.

namespace CefSharp
{
    // A namespace needs a type to exist in a referenced assembly; this one is not used.
    internal static class NamespaceHolder { }
}

namespace CefSharp.Wpf
{
    // A namespace needs a type to exist in a referenced assembly; this one is not used.
    internal static class NamespaceHolder { }
}
