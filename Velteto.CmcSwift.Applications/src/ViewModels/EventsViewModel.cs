/*
 * Presents the test result's event list, filtered by an app setting, and tracks how many relative
 * events are new since the user last looked. Root can be set only once, and setting it builds the
 * filtered view and subscribes to changes of the event list. Each change recomputes the upcoming
 * event and the new-event count, which is the current relative count minus the baseline saved by
 * ResetSeenEventsCount. When the setting for showing all analog output events changes, the filter
 * is reapplied.
 */
using System.ComponentModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class EventsViewModel : ViewModelCore<IEventsView>, IBinaryInputsMonitorService
{
    private readonly INavigationService navigationService;
    private readonly IAppInfoService appInfoService;
    private DomainRoot root = null!;
    private ObservableListViewCore<EventItem> eventList = null!;
    private EventItem? upcomingEventItem;
    private int lastSeenEventsCount;
    private int newlyEvents;

    public EventsViewModel(IEventsView view, INavigationService navigationService, IAppInfoService appInfoService): base(view, false)
    {
        this.navigationService = navigationService;
        this.appInfoService = appInfoService;
        this.appInfoService.PropertyChanged += AppInfoServicePropertyChanged;
    }

    public required IExecutionService ExecutionService { get; init; }
    public required ITestSetService TestSetService { get; init; }
    public ICommand ShowAuxDCCommand { get; internal set; } = null!;

    public int NewlyEvents
    {
        get => newlyEvents;
        private set => SetProperty(ref newlyEvents, value);
    }

    public DomainRoot Root
    {
        get => root;
        set
        {
            // Root is write-once, because a second assignment would leave the subscription to the
            // earlier list in place.
            if (root is not null) { throw new InvalidOperationException("Root is already set"); }

            root = value;
            // Hidden events pass the filter only while ShowAllAnalogOutputEvents is on; the
            // setting is read each time the filter runs.
            eventList = new ObservableListViewCore<EventItem>(Root.TestResult.EventList, null, x => appInfoService.ShowAllAnalogOutputEvents || !x.Hide, null);
            Root.TestResult.EventList.CollectionChanged += EventListCollectionChanged;
        }
    }

    public void ResetSeenEventsCount()
    {
        NewlyEvents = 0;
        // Saves the baseline: 5 relative events now and 8 after later changes gives NewlyEvents of
        // 3.
        lastSeenEventsCount = Root.TestResult.EventList.Count(x => x.IsRelativeEvent);
    }

    public IReadOnlyObservableList<EventItem> EventList => eventList;

    public EventItem? UpcomingEventItem
    {
        get => upcomingEventItem;
        private set => SetProperty(ref upcomingEventItem, value);
    }

    private Task NavigateBack()
    {
        // Leaving the page marks all current events as seen.
        ResetSeenEventsCount();
        return navigationService.NavigateBack();
    }

    private void EventListCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var firstEvent = Root.TestResult.EventList.FirstOrDefault();
        // The first event counts as upcoming only when it is hidden; otherwise the upcoming event
        // is cleared.
        UpcomingEventItem = firstEvent?.Hide == true ? firstEvent : null;

        // The count goes negative if relative events drop below the saved baseline.
        NewlyEvents = Root.TestResult.EventList.Count(x => x.IsRelativeEvent) - lastSeenEventsCount;
    }

    private void AppInfoServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Reapplies the filter so events appear or disappear as the setting changes.
        if (e.PropertyName == nameof(IAppInfoService.ShowAllAnalogOutputEvents)) { eventList.Update(); }
    }
}
