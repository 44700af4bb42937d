// Stands in for Prism.Forms' XAML namespace mapping (http://prismlibrary.com).
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.DryIoc")]
