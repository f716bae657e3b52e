using Microsoft.Maui.Controls;

// The URIs under which the screens' XAML names these controls, their converters and the quantities.
[assembly: XmlnsDefinition("http://schemas.veltetoenergy.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls")]
[assembly: XmlnsDefinition("http://schemas.veltetoenergy.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls.Converters")]
[assembly: XmlnsDefinition("http://schemas.veltetoenergy.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls.Resources")]
[assembly: XmlnsDefinition("http://schemas.fendatra.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls")]
[assembly: XmlnsDefinition("http://schemas.fendatra.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls.Converters")]
[assembly: XmlnsDefinition("http://schemas.fendatra.com/dotnet/2023/maui/controls", "Velteto.Maui.Controls.Resources")]
[assembly: XmlnsDefinition("http://schemas.veltetoenergy.com/dotnet/2023/maui/controls/quantities", "Velteto.Quantities", AssemblyName = "Velteto.Quantities")]
