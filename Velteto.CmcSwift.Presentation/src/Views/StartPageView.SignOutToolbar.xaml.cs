using Microsoft.Maui.Layouts;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Extensions;
using System;
using System.Linq;
using System.Waf.Applications;
using Velteto.Maui.Controls;
using static Microsoft.Maui.Controls.LayoutOptions;
using Grid = Microsoft.Maui.Controls.Grid;
using RowDefinition = Microsoft.Maui.Controls.RowDefinition;
using ColumnDefinition = Microsoft.Maui.Controls.ColumnDefinition;
using GridLength = Microsoft.Maui.GridLength;
using Microsoft.Maui.Controls;

using static Microsoft.Maui.Controls.StackOrientation;
using velteto = Velteto.Maui.Controls;
using static Velteto.CmcSwift.Presentation.Extensions.SelfBuildExtensions;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications;
using static Velteto.CmcSwift.Presentation.Configuration;


namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class StartPageView : OContentPage, IStartPageView, IView
    {
        public StartPageView()
        {
            InitializeComponent();
            this.ToolbarItems.Where(o => o.Text == "サインアウト").First().Command = 
                new DelegateCommand(() => ((ISignOutCommand)Application.Current.Windows[0].Page.BindingContext)?.SignOut());

            ContentGrid = this.FindByName<Grid>("ContentGrid")!;
            ErrorMessageLabelElement = this.FindByName<velteto.OLabel>("ErrorMessageLabel")!;
            if (this.Content is Layout layout)
                HorizontalThreshold = layout.Width;
            this.SegmentedControl.OnToggleButtonEvent += (s, e) => this.OnToggleButtonEvent(e);
            this.CloseButton.Clicked += CloseButton_Clicked;
            this.SignOutButton.Clicked += SignOutButton_Clicked;
            this.Loaded += (s, e) =>
            {
                mCloseCommand = ((ICloseableViewModel)this.GetViewModel()).Close;
                mSignOutCommand = (ISignOutCommand)this.GetViewModel();
                if (!mLoadedHandlersAdded)
                {
                mLoadedHandlersAdded = true;
                ((OBasePageViewModel)this.GetViewModel()).PropertyChanged += (s, e) =>
                {
                    switch (this.GetViewModel())
                    {
                        case TestOptionsViewModel testOptionsViewModel:
                            switch (e.PropertyName)
                            {
                                case nameof(testOptionsViewModel.Subtitle):
                                    TestOptionsView_SubtitleUpdated(s, e);
                                    break;
                            }
                            break;
                        case TestViewModel testViewModel:
                            switch (e.PropertyName)
                            {
                                case nameof(testViewModel.Subtitle):
                                    TestOptionsView_SubtitleUpdated(s, e);
                                    break;
                                case nameof(testViewModel.IsVisibleCloseButton):
                                    if (App.Current!.Windows.Count > 0 && App.Current.Windows[0].GetViewModel() is TestWindowViewModel)
                                        this.CloseButton.IsVisible = testViewModel.IsVisibleCloseButton;
                                    break;
                            }
                            break;
                        case ManualViewModel manualViewModel:
                            switch (e.PropertyName)
                            {
                                case nameof(manualViewModel.Subtitle):
                                    TestOptionsView_SubtitleUpdated(s, e);
                                    break;
                            }
                            break;
                    }
                };
                SubtitleLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new DelegateCommand(() => {
                        switch (this.GetViewModel())
                        {
                            case TestOptionsViewModel testOptionsViewModel:
                                testOptionsViewModel.SubtitleClickCommand.Execute(null);
                                break;
                            case TestViewModel testViewModel:
                                testViewModel.SubtitleClickCommand.Execute(null);
                                break;
                            case ManualViewModel manualViewModel:
                                manualViewModel.SubtitleClickCommand.Execute(null);
                                break;
                        };
                    }),
                });
                }
                CloseButton.IsVisible =
                    App.Current!.Windows.Count > 0 && App.Current.Windows[0].GetViewModel() is TestWindowViewModel;
                switch (this.GetViewModel())
                {
                    case HelpViewModel _:
                    case SettingsViewModel _:
                        CloseButton.IsVisible = true;
                        break;
                }
            };
        }

        private bool mLoadedHandlersAdded;

        private void CloseButton_Clicked(object? sender, EventArgs e)
        {
            if (App.Current!.Windows.Count > 0 && App.Current.Windows[0].GetViewModel() is TestWindowViewModel windowViewModel)
            {
                windowViewModel.CloseCommand.Execute(null);
            }
            else
            {
                if (mCloseCommand != null) mCloseCommand();
            }
        }

        private void SignOutButton_Clicked(object? sender, EventArgs e)
        {
            ApplicationHelper.SelectedChannelIndex = default;
            ApplicationHelper.SelectedPanelIndex = default;
            if (App.Current!.Windows.Count > 0 && App.Current.Windows[0].GetViewModel() is TestWindowViewModel windowViewModel)
            {
                windowViewModel.CloseCommand.Execute(null);
                if (mSignOutCommand != null) mSignOutCommand.SignOut();
            }
            else if (App.Current!.Windows.Count > 0)
            {
                if (mSignOutCommand != null) mSignOutCommand.SignOut();
            }
        }


        private void TestOptionsView_SubtitleUpdated(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (this.GetViewModel())
            {
                case TestOptionsViewModel testOptionsViewModel:
                    SubtitleLabel.SetBinding(velteto.OLabel.TextProperty, nameof(testOptionsViewModel.Subtitle));
                    break;
                case TestViewModel testViewModel:
                    SubtitleLabel.SetBinding(velteto.OLabel.TextProperty, nameof(testViewModel.Subtitle));
                    break;
                case ManualViewModel manualViewModel:
                    SubtitleLabel.SetBinding(velteto.OLabel.TextProperty, nameof(manualViewModel.Subtitle));
                    break;
            }
#if WINDOWS
            CloseButton.IsVisible = false;
#endif
        }

        void OnToggleButtonEvent(StartPageToggleButtonEventArgs e)
        {
            int _SelectedChannelIndex;
            int _SelectedPanelIndex;
            switch (DeviceInfo.Idiom == DeviceIdiom.Desktop ? ChannelSegmentMode.All : ChannelPanelMode) {
                case ChannelSegmentMode.Channel:
                    _SelectedChannelIndex = (sbyte)e.Index switch { 0 or 1 => 0, 2 or 3 => 1, 4 or 5 => 2, _ => throw new Exception() };
                    if (_SelectedChannelIndex != ApplicationHelper.SelectedChannelIndex)
                    {
                        ApplicationHelper.SelectedChannelIndex = -1;
                    }
                    break;
                case ChannelSegmentMode.Panel:
                    _SelectedPanelIndex = (sbyte)e.Index;
                    if (_SelectedPanelIndex != ApplicationHelper.SelectedPanelIndex)
                        ApplicationHelper.SelectedPanelIndex = -1;
                    break;
                case ChannelSegmentMode.All:
                    _SelectedChannelIndex = (sbyte)e.Index switch { 0 or 4 => 0, 1 or 5 => 1, 2 or 6 => 2, _ => throw new Exception() };
                    _SelectedPanelIndex = (sbyte)e.Index switch { 0 or 1 or 2 => 0, 3 or 4 or 5 => 1, 6 => 2, 7 => 3, _ => throw new Exception() };
                    if (_SelectedChannelIndex != ApplicationHelper.SelectedChannelIndex)
                        ApplicationHelper.SelectedChannelIndex = -1;
                    if (_SelectedPanelIndex != ApplicationHelper.SelectedPanelIndex)
                        ApplicationHelper.SelectedPanelIndex = -1;
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > HorizontalThreshold)
            {
                if (IsHorizontal == false)
                {
                    IsHorizontal = true;
                }
            }
            else
            {
                if (IsHorizontal == true)
                {
                    IsHorizontal = false;
                }
            }
        }

        private sealed class ClosureState
        {
            public ClosureState()
            {
            }
        }
    }
}
