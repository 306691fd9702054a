// Stand-in for MahApps.Metro (not served by the package registry here): maps the library's XAML
// namespace URI onto the stand-in's controls namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
