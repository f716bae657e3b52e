using System.ComponentModel;
using Velteto.CmcSwift.Applications.Services;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// A page of the execution screens, which hold an ExecutionBar: while the test set executes, the page takes the
/// execution colours, its OK and Cancel buttons are disabled and its header (named pageHeader) offers no way back.
/// </summary>
public class ExecutionContentPage : OContentPage
{
    private readonly ITestSetService testSetService;

    public ExecutionContentPage()
    {
        testSetService = DependencyService.Resolve<ITestSetService>();
    }

    /// <summary>
    /// Whether the page has what a connection needs; a page with a choice to make first overrides it.
    /// </summary>
    public virtual bool CanConnect => true;

    protected virtual Button? OKButton => null;

    protected virtual Button? CancelButton => null;

    /// <summary>
    /// Brings the page in line with the test set's execution.
    /// </summary>
    public virtual void UpdateExecutionPageState()
    {
        var isExecuting = testSetService.IsExecuting;
        if (isExecuting)
        {
            SetExecutingColorStyles();
        }
        else
        {
            SetDefaultColorStyles();
        }

        if (FindByName("pageHeader") is PageHeader pageHeader)
        {
            pageHeader.HasBackNavigation = !isExecuting || pageHeader.AlwaysBackNavigation;
        }

        if (OKButton is not null)
        {
            OKButton.IsEnabled = !isExecuting;
        }

        if (CancelButton is not null)
        {
            CancelButton.IsEnabled = !isExecuting;
        }
    }

    public virtual void SetDefaultColorStyles()
    {
        TopBarColor = OColors.VeltetoBlue;
    }

    public virtual void SetExecutingColorStyles()
    {
        TopBarColor = OColors.Pomegranate35;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        testSetService.PropertyChanged += TestSetServicePropertyChanged;
        UpdateExecutionPageState();
    }

    protected override void OnDisappearing()
    {
        testSetService.PropertyChanged -= TestSetServicePropertyChanged;
        base.OnDisappearing();
    }

    private void TestSetServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ITestSetService.IsExecuting))
        {
            UpdateExecutionPageState();
        }
    }
}
