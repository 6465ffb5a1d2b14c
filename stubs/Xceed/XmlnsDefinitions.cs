// Stand-in for the Xceed Extended WPF Toolkit (not served here): maps the toolkit's XAML namespace to its CLR
// namespace, as the real assembly does, so 003's xmlns:xctk="http://schemas.xceed.com/wpf/xaml/toolkit" resolves.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]
