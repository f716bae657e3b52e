namespace Velteto.CmcSwift.Presentation.Views
{
    using Applications.Services;
    using Applications.Views;
    using Controls;
    using Velteto.Maui.Controls;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestView : ExecutionContentPage, ITestView
    {
    }
}
