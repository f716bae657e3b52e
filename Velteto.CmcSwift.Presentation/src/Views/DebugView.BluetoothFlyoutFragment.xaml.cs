/*
 * Code-behind for a debug tabbed page that builds a flyout listing known Bluetooth test sets,
 * newest connection first, and handles taps on that list. Tap handlers connect the most recently
 * used device, disconnect a named one, or list known sensors for a matched connection. They share
 * the DebugViewModel's TestSets collection and the binding context of the shell's current
 * TestSetTab, updating both so selection stays in step. OnAppearing must run before any handler,
 * because FlyoutListView reaches the list through the FlyoutPage that OnAppearing places in
 * TepHeader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using System.Waf.Applications;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.DeviceDrivers;
using Velteto.CmcSwift.Applications.Serilization.Result;
using Velteto.Applications;
using static Velteto.CmcSwift.DataModel.Common.Constant;
using Autofac.Core;
using Velteto.DomainComposition.DomainCompositionFramework;
using Autofac.Features.OwnedInstances;
using Velteto.TestSetControl.Protocols;
using static Velteto.TestSetControl.Protocols.KeysightBluetooth;
using Velteto.CmcSwift.DeviceDrivers.Boxes;

namespace Velteto.CmcSwift.Presentation.Views;

[XamlFilePath("Views\\DebugView.xaml")]
public partial class DebugView : TabbedPage, IDebugView
{
    public DebugView()
    {
        // The resource dictionary is merged before InitializeComponent so resource references in
        // the XAML can resolve; any exception thrown while building the XAML is caught and
        // discarded.
        Resources.MergedDictionaries.Add(new DebugViewResources());

        try
        {
            InitializeComponent();
        }
        catch (Exception eeee)
        {
        }
    }

    /// <summary>
    /// Connects to the device with the latest LastConnectionTime, opens the result as a new
    /// TestSetViewModel and selects it; any failure, including an empty list making Aggregate
    /// throw, is caught and written to the console.
    /// </summary>
    private async void BLEConnect(object sender, TappedEventArgs e)
    {
        try
        {
            var listview = FlyoutListView();
            {
                // Aggregate keeps whichever of the pair has the later time, returning the second
                // on a tie; with times 10:00, 11:00, 09:00 the 11:00 device wins. Only its address
                // is copied into a fresh BluetoothTestSet.
                var dummy = new BluetoothTestSet()
                {
                    DeviceAddress = listview.ItemsSource.Cast<BluetoothTestSet>().Aggregate((input, tot) => input.LastConnectionTime > tot.LastConnectionTime ? input : tot).DeviceAddress
                };

                var result = await dummy.StartConnectionAsync();

                // The view model takes the connection's name, model and certified details, then
                // becomes the selected set on both the debug view model and the current
                // TestSetTab.
                var testSetVM = new TestSetViewModel();
                testSetVM.Name = dummy.Name;
                testSetVM.Model = await dummy.GetModel();
                testSetVM.Details = await result.GetCertifiedDetailsAsync();
                DebugViewModel.TestSets.Add(testSetVM);
                DebugViewModel.SelectedTestSetName = testSetVM.Name;
                (Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName = testSetVM.Name;

                // Clearing ItemsSource before reassigning forces the ListView to rebind, so the
                // re-run query reflects current LastConnectionTime ordering.
                listview.ItemsSource = null;
                listview.ItemsSource = BluetoothTestSet.All.OrderByDescending(x => x.LastConnectionTime);
                Shell.Current.FlyoutIsPresented = false;
            }
        }
        catch (Exception exec)
        {
            Console.WriteLine(exec);
        }
    }

    /// <summary>
    /// The tapped label's text is the test set name; only a view model with that exact name is
    /// disconnected, and no match leaves everything unchanged.
    /// </summary>
    private async void BLEDisconnect(object sender, TappedEventArgs e)
    {
        var listview = FlyoutListView();
        try
        {
            var dummy = DebugViewModel.TestSets.FirstOrDefault(m => m.Name == (sender as Label).Text);
            if (dummy != null)
            {
                await dummy.EndConnectionAsync();

                // After removal CurrentTestSets is reassigned so the tab sees the shortened list;
                // if the removed set was selected, selection moves to the first set whose
                // OpenStatus is Opened, or to null when none is open.
                DebugViewModel.TestSets.Remove(dummy);
                (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets = DebugViewModel.TestSets;
                if ((Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName == (sender as Label).Text)
                {
                    (Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName =
                        (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets.FirstOrDefault(d => d.OpenStatus == OpenStatus.Opened)?.Name;
                }

                listview.ItemsSource = null;
                listview.ItemsSource = BluetoothTestSet.All.OrderByDescending(x => x.LastConnectionTime);
                Shell.Current.FlyoutIsPresented = false;

            }
        }
        catch (Exception exec)
        {
            // When ending the connection fails, the known device with the tapped name has its pair
            // info deleted and the rest of the success path is repeated, so the view model is
            // still removed and selection and list updated.
            var knownDeviceList = listview.ItemsSource as IEnumerable<BluetoothTestSet>;

            Console.WriteLine(exec.ToString());
            knownDeviceList.Where(x => x.Name == (sender as Label).Text).FirstOrDefault().DeletePairInfo();

            DebugViewModel.TestSets.Remove(DebugViewModel.TestSets.Where(x => x.Name == (sender as Label).Text).First());
            (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets = DebugViewModel.TestSets;
            if ((Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName == (sender as Label).Text)
            {
                (Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName =
                    (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets.FirstOrDefault(d => d.OpenStatus == OpenStatus.Opened)?.Name;
            }

            listview.ItemsSource = null;
            listview.ItemsSource = BluetoothTestSet.All.OrderByDescending(x => x.LastConnectionTime);
            Shell.Current.FlyoutIsPresented = false;
        }
    }

    /// <summary>
    /// Derives a search word from the tapped label: the second space-separated word if there is a
    /// space, otherwise the whole trimmed text; "Test Set" gives "Set".
    /// </summary>
    private async void BLEConnectWrong(object sender, TappedEventArgs e)
    {
        var listview = FlyoutListView();
        var clickedDevice = (sender as Microsoft.Maui.Controls.Label).Text;
        string parts = string.Empty;
        if (clickedDevice.Contains(" "))
        {
            parts = clickedDevice.Split(" ")[1].Trim();
        }
        else
        {
            parts = clickedDevice.Trim();
        }

        var knownDeviceList = listview.ItemsSource.Cast<BluetoothTestSet>();
        // This matches on the connection logger's name containing that word. When no connected
        // set matches, the result is null and "Not Found" is printed.
        var dummy = knownDeviceList.Where(x => x.Connection != null && x.Connection.Logger.Name.Contains(parts)).FirstOrDefault();
        // Null when no known device with a live connection has a logger name containing the word.
        var result = dummy?.Connection;

        try
        {
            if (result != null)
            {
                // A new scanner is created and each of its known sensor addresses is added to
                // SensorCollection, named by the scanner's Information entry for that address.
                BluetoothPortScanner bluetoothPortScanner = new BluetoothPortScanner();
                foreach (var addr in bluetoothPortScanner.KnownSensorAddresses)
                {
                    var model = bluetoothPortScanner.Information[addr];
                    SensorCollection.Add(new Sensor() { ID = addr, Name = model });
                }
            }
            else
                Console.WriteLine("Not Found");
        }
        catch (Exception exec)
        {
            // If a connection was found before the failure, the same sensor listing is attempted
            // again; otherwise the exception is printed.
            if (result != null)
            {
                BluetoothPortScanner bluetoothPortScanner = new BluetoothPortScanner();
                foreach (var addr in bluetoothPortScanner.KnownSensorAddresses)
                {
                    var model = bluetoothPortScanner.Information[addr];
                    SensorCollection.Add(new Sensor() { ID = addr, Name = model });
                }
            }
            else
                Console.WriteLine(exec.ToString());
            
        }
    }

    /// <summary>
    /// Null whenever the binding context is not a DebugViewModel.
    /// </summary>
    public DebugViewModel DebugViewModel => BindingContext as DebugViewModel;

    private Microsoft.Maui.Controls.ListView FlyoutListView()
    {
        // Walks TepHeader's FlyoutPage to its flyout ContentPage's VerticalStackLayout and returns
        // the first ListView there; CreateFlyoutPage puts exactly one ListView in that stack.
        return ((VerticalStackLayout)((TepHeader.Content as FlyoutPage).Flyout as ContentPage).Content).Children.OfType<Microsoft.Maui.Controls.ListView>().First();
    }

    protected override void OnAppearing()
    {
        {
            // Four bold italic column headers are appended to TestSetProbeTitle on every
            // appearance, the first three 120 wide and the last 200.
            TestSetProbeTitle.Children.Add(new Label
            {
                WidthRequest = 120,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                Text = "測試設備"
            });
            TestSetProbeTitle.Children.Add(new Label
            {
                WidthRequest = 120,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                Text = "功能"
            });
            TestSetProbeTitle.Children.Add(new Label
            {
                WidthRequest = 120,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                Text = "數值"
            });
            TestSetProbeTitle.Children.Add(new Label
            {
                WidthRequest = 200,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                Text = "狀態"
            });
        }
        
        // Detail and Flyout each get their own page from CreateFlyoutPage, so two ListViews exist;
        // the handlers act only on the one inside Flyout.
        var newPage = new FlyoutPage { Detail = this.CreateNavigateFlyoutPage() };
        var newFlyoutMenuPage = this.CreateFlyoutPage();

        // SplitOnLandscape shows the flyout beside the detail in landscape orientation.
        newPage.FlyoutLayoutBehavior = FlyoutLayoutBehavior.SplitOnLandscape;
        newPage.WidthRequest = 1000;
        newPage.Flyout = newFlyoutMenuPage;
        TepHeader.Content = newPage;

        try
        {
            // After the shell replaces the main page, its current page is treated as a TestSetTab
            // and given the shared TestSets, an address converter, and the first set's name; with
            // no test sets the name lookup throws and is caught below.
            Microsoft.Maui.Controls.Application.Current.MainPage = new CmcSwiftAppShell();

            (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets = DebugViewModel.TestSets;
            (Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetConverter = (input) => (input.Details == null) ? "" : input.Details.FirstOrDefault().InstrumentDetail.Address;
            (Shell.Current.CurrentPage as TestSetTab).BindingContext.SelectedTestSetName = (Shell.Current.CurrentPage as TestSetTab).BindingContext.CurrentTestSets.FirstOrDefault().Name;
        }
        catch(Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    private MenuMetadata<string> CreateMenuItem(TestSetTab testSet)
    {
        // Wraps the tab's title as the menu name.
        return new MenuMetadata<string>(testSet.Title);
    }

    public IEnumerable<MenuMetadata<string>> MenuItems
    {
        // Projects each test set name lazily, so every enumeration reflects the collection at that
        // moment.
        get => this.DebugViewModel.TestSets.Select(testSet => new MenuMetadata<string>(testSet.Name));
    }

    public Microsoft.Maui.Controls.NavigationPage CreateNavigateFlyoutPage() 
    {
        return new Microsoft.Maui.Controls.NavigationPage(this.CreateFlyoutPage())
        {
            BarBackgroundColor = Colors.Transparent,
            BarTextColor = Colors.Black
        };
    }

    /// <summary>
    /// Builds a stack of three buttons, a fourth button wired to ChangeSensor, a ListView of known
    /// test sets sorted newest connection first, and a Picker filled from a snapshot of MenuItems
    /// taken when the page is built.
    /// </summary>
    public Microsoft.Maui.Controls.Page CreateFlyoutPage()
    {
        var btn = new Microsoft.Maui.Controls.Button()
        {
            Text = "Save and Reconnect",
            VerticalOptions = LayoutOptions.End
        };
        btn.Clicked += ChangeSensor;

        return new ContentPage
        {
            BackgroundColor = Colors.Transparent,
            Title = "",
            Content = new VerticalStackLayout
            {
                Children = {
                    new Microsoft.Maui.Controls.Button { Text = "Save and Reconnect" },
                    new Microsoft.Maui.Controls.Button { Text = "Next or Main"},
                    new Microsoft.Maui.Controls.Button { Text = "References" },

                    btn,

                    new Microsoft.Maui.Controls.ListView
                    {
                        ItemsSource = BluetoothTestSet.All.OrderByDescending(x => x.LastConnectionTime),
                        ItemTemplate = new DataTemplate(() =>
                        {
                            var nameLabel = new Microsoft.Maui.Controls.Label();
                            // Each row shows the bound device's Name property.
                            nameLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, "Name");

                            return new ViewCell
                            {
                                View = new VerticalStackLayout
                                {
                                    Children = { nameLabel }
                                }
                            };
                        })
                    },
                    new Microsoft.Maui.Controls.Picker
                    {
                        ItemsSource = MenuItems.ToList()
                    }
                }
            }
        };
    }

    private void ChangeSensor(object sender, EventArgs e)
    {
        // The wired button's click returns here at once and changes nothing.
        return;
    }

    #region Protocol Cell of Devices
    /// <summary>
    /// A cell whose whole view is one label showing the menu entry's name, exposed through a
    /// property so callers can reach the label.
    /// </summary>
    public class CmcSensorTwoCell : ViewCell
    {
        public Label DeviceNameCannotBeContained { get; }

        public CmcSensorTwoCell(MenuMetadata<string> menuType) : base()
        {
            DeviceNameCannotBeContained = new Label
            {
                Text = menuType.Name
            };

            this.View = DeviceNameCannotBeContained;
        }
    }
    #endregion


}
