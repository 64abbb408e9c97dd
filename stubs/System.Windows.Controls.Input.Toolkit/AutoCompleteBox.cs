// Stand-in for the WPF Toolkit's AutoCompleteBox (assembly System.Windows.Controls.Input.Toolkit,
// an outside control library no registry serves). Members are added by the parts that use it.
namespace System.Windows.Controls
{
    public partial class AutoCompleteBox : Control
    {
    }
}
