// Assembly attributes of AlviZo: its internals (Workspace, the tree view's expand-state serialization)
// are opened to the test project tests/DormeMex.Tests.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DormeMex.Tests")]
