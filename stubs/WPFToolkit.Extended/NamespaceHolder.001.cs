// Stand-in for the Xceed toolkit: a namespace that 001_APPManager names only in a `using` line.

namespace Xceed.Wpf.Toolkit.Primitives { internal static class NamespaceHolder { } }
