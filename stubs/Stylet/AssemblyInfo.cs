// Stand-in for Stylet (not served by the package registry here): maps Stylet's XAML namespace URI
// (xmlns:s="https://github.com/canton7/Stylet") onto the stand-in's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet")]
