// Stand-in for CommunityToolkit.Maui (not served by any registry): the XAML namespace the project's pages use for it.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
