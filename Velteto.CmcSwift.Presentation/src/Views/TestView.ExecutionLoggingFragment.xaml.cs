/*
 * Builds the test page's XAML content, then sets Chg.Execution.IsLoggingEnabled to true.
 */
using System;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Models;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        try
        {
            InitializeComponent();
            // Reached only when InitializeComponent returns without throwing; an exception there
            // skips this assignment.
            Chg.Execution.IsLoggingEnabled = true;
        }
        catch (Exception)
        {
        }
    }
}
