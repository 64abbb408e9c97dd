// Stand-in for the I4Framework shell library: namespaces that 001_APPManager names only in `using` lines.

namespace I4Framework.Collections { internal static class NamespaceHolder { } }
namespace I4Framework.Extension { internal static class NamespaceHolder { } }
namespace I4Framework.Interface { internal static class NamespaceHolder { } }
namespace I4Framework.View { internal static class NamespaceHolder { } }
namespace I4Framework.WebAPI { internal static class NamespaceHolder { } }
namespace I4Framework.WPF.Component { internal static class NamespaceHolder { } }
