// Stand-in for Prism (Prism.Wpf): maps the XAML namespace http://prismlibrary.com/ to the stand-in's namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
