// Stands in for the grid library's DevAge.Shell namespace (not served). 008's views/MenuUpdatable.cs imports the
// namespace and uses nothing from it, so it holds only this empty internal class.
namespace DevAge.Shell
{
	internal static class NamespaceHolder
	{
	}
}
