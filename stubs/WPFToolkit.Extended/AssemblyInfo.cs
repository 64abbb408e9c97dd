// Stand-in for the Extended WPF Toolkit assembly (WPFToolkit.Extended, namespace Xceed.Wpf.Toolkit):
// maps the toolkit's XAML namespace so both xmlns forms used by the parts resolve here.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]
