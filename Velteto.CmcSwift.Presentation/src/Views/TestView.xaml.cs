/*
 * Switches the page between a wide layout, where a second grid column shows the events view bound
 * to the view model's events view model, and a narrow layout, where that column collapses, a
 * 48-unit row appears and an events button takes its place. Which layout applies depends on page
 * width against a minimum width, rechecked on each size allocation and on each execution page
 * state update. The view model is taken once from the binding context and is dereferenced during
 * size allocation. Header colours follow the base default and executing styles.
 */
using System;
using System.Collections.Generic;
using System.Waf.Applications;
using System.Windows.Input;
using Autofac;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;
using BindableObject = Microsoft.Maui.Controls.BindableObject;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using OButton = Velteto.Maui.Controls.OButton;


#pragma warning disable CS8073

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    /// <summary>
    /// The events view is built on first access of Value and then reused, so it survives being
    /// detached in the narrow layout.
    /// </summary>
    private readonly Lazy<EventsContentView> eventsContentView;
    /// <summary>
    /// The page counts as landscape only when its width is strictly greater than this value.
    /// </summary>
    private readonly double minLandscapeLayoutWidth;
    private readonly DelegateCommand openPrimSecCommand;
    private readonly DelegateCommand closePrimSecCommand;
    private readonly DelegateCommand openStatesCommand;
    private readonly DelegateCommand closeStatesCommand;

    private TestViewModel? viewModel;

    public ICommand OpenPrimSecCommand => openPrimSecCommand;
    public ICommand ClosePrimSecCommand => closePrimSecCommand;
    public ICommand OpenStatesCommand => openStatesCommand;
    public ICommand CloseStatesCommand => closeStatesCommand;
    
    public IReadOnlyList<FaultType> AvailableFaultTypes { get; }
    

    public bool IsLandscapeLayout
    {
        get => (bool)GetValue(IsLandscapeLayoutProperty);
        private set => SetValue(IsLandscapeLayoutPropertyKey, value);
    }

    public override void UpdateExecutionPageState()
    {
        base.UpdateExecutionPageState();

        UpdateIsLandscapeLayout();

    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // The ??= keeps the first view model; later binding-context changes don't replace it.
        viewModel ??= (TestViewModel)BindingContext;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The events view is told it is appearing after the base call, and it is told it is
        // disappearing before the base call below.
        eventsContentView.Value.ViewAppearing();
    }

    protected override void OnDisappearing()
    {
        eventsContentView.Value.ViewDisappearing();
        base.OnDisappearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        UpdateIsLandscapeLayout();

        if (IsLandscapeLayout)
        {
            // An already star-sized column means the wide layout is in place, so repeated size
            // allocations return here and skip both rework and the seen-events reset.
            if (pageLayout.ColumnDefinitions[1].Width.Equals(
                new GridLength(1, GridUnitType.Star))) return;
            pageLayout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            pageLayout.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
            var contentView = eventsContentView.Value;
            // The binding context is assigned only when it differs from the current one, so an
            // unchanged context is not set again.
            if (!ReferenceEquals(contentView.BindingContext, viewModel!.EventsViewModel))
            {
                contentView.BindingContext = viewModel.EventsViewModel;
            }
            if (secondPage.Content is null)
            {
                secondPage.Content = contentView;
            }

            eventsButton.IsVisible = false;
            systemConfigButton.SetValue(Grid.ColumnProperty, 1);
            binaryInputsMonitor.SetValue(Grid.ColumnProperty, 1);
            primSecStatesHeader.SetValue(Grid.RowProperty, 0);
            primSecHeader.SetValue(Grid.RowProperty, 0);
            statesHeader.SetValue(Grid.RowProperty, 0);
        }
        else
        {
            // A zero-width column means the narrow layout is already applied, so the method
            // returns without changes.
            if (pageLayout.ColumnDefinitions[1].Width.Equals(
                new GridLength(0, GridUnitType.Absolute))) return;
            pageLayout.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
            pageLayout.RowDefinitions[1].Height = new GridLength(48, GridUnitType.Absolute);
            // Detaching the content doesn't dispose the lazily created view; the next wide layout
            // reattaches the same instance.
            secondPage.Content = null;

            eventsButton.IsVisible = true;
            systemConfigButton.SetValue(Grid.ColumnProperty, 0);
            binaryInputsMonitor.SetValue(Grid.ColumnProperty, 0);
            primSecStatesHeader.SetValue(Grid.RowProperty, 1);
            primSecHeader.SetValue(Grid.RowProperty, 1);
            statesHeader.SetValue(Grid.RowProperty, 1);

        }
        
        // Reached only when the layout actually switched between wide and narrow.
        viewModel!.EventsViewModel.ResetSeenEventsCount();
    }

    public override void SetDefaultColorStyles()
    {
        base.SetDefaultColorStyles();

        primSecStatesHeader.BackgroundColor = PageInfo.HeaderColor;
        primSecHeader.BackgroundColor = PageInfo.HeaderColor;
        statesHeader.BackgroundColor = PageInfo.HeaderColor;
    }

    public override void SetExecutingColorStyles()
    {
        base.SetExecutingColorStyles();

        primSecStatesHeader.BackgroundColor = PageInfo.HeaderExecutionColor;
        primSecHeader.BackgroundColor = PageInfo.HeaderExecutionColor;
        statesHeader.BackgroundColor = PageInfo.HeaderExecutionColor;
    }

    private void UpdateIsLandscapeLayout()
    {
        // With a minimum of 800, a width of 1024 gives true and a width of exactly 800 gives
        // false.
        IsLandscapeLayout = Width > minLandscapeLayoutWidth;
    }
}
