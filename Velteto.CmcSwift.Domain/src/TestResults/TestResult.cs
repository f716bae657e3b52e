/*
 * Collects the events of one test run in a list kept newest first, and stamps the run with the
 * local time of its first cause event. Each effect event is timed relative to the newest cause
 * event in the list. Inserting an event keeps those offsets, and the hide flags of service menu
 * cause events, consistent with the neighbouring entries.
 */
namespace Velteto.CmcSwift.Domain.TestResults;

using System.Runtime.Serialization;
using DomainComposition;

[DataContract]
public class TestResult : Composite
{
    [DataMember] private readonly ContainedList<EventItem> eventList;
    [DataMember] private DateTime? date;

    public TestResult(bool isDeserializing)
        : base(isDeserializing)
    {
        eventList = new ContainedList<EventItem>(this);
    }

    private TestResult()
        : this(true)
    {
    }

    public IReadOnlyContainedList<EventItem> EventList
    {
        get { return eventList; }
    }

    public DateTime? Date
    {
        get { return date; }
        private set { SetProperty(ref date, value); }
    }

    public EventItem AddCauseEvent(TimeSpan timestamp, EventItemType eventItemType, string name, string value = "", bool serviceMenuEvent = false)
    {
        Date ??= DateTime.Now;

        // Service menu events are the ones that may be hidden.
        var eventItem = new EventItem(false, timestamp, null, eventItemType, name, value, serviceMenuEvent);
        InsertSorted(eventItem);
        return eventItem;
    }
    
    public EventItem AddEffectEvent(TimeSpan timestamp, EventItemType eventItemType, string name, string value = "")
    {
        // The list is newest first, so this picks the most recent cause event; First throws
        // InvalidOperationException when no cause event exists yet.
        var cause = eventList.First(x => !x.IsRelativeEvent);
        var eventItem = new EventItem(false, timestamp, cause, eventItemType, name, value);
        InsertSorted(eventItem);
        return eventItem;
    }

    public void Clear()
    {
        Date = null;
        eventList.Clear();
    }

    private void InsertSorted(EventItem item)
    {
        var time = item.Timestamp;
        var i = 0;
        // Stops at the first entry that is not newer than the new item. For example, timestamps
        // 10, 5, 2 and a new 7 give i = 1, and an equal timestamp goes before the existing entry.
        for (; i < eventList.Count; ++i)
        {
            if (time >= eventList[i].Timestamp)
                break;
        }
        if (item.IsRelativeEvent)
        {
            // An effect reveals the nearest older cause event if that cause is hideable.
            for (var j = i; j < eventList.Count; ++j)
            {
                var nextItem = eventList[j];
                if (nextItem.IsRelativeEvent)
                    continue;

                if (nextItem.CanHide)
                    nextItem.Hide = false;
                break;
            }
        }
        else
        {
            if (item.CanHide)
            {
                // A hideable cause stays hidden unless the entry just newer than it is an effect.
                if (i < 1 || !eventList[i - 1].IsRelativeEvent)
                    item.Hide = true;
                else
                    item.Hide = false;
            }

            // Newer effects, up to the next newer cause, are rebased onto this cause.
            for (var j = i-1; j >= 0; --j)
            {
                var previousItem = eventList[j];
                if (!previousItem.IsRelativeEvent)
                    break;
                previousItem.UpdateRelativeTime(item);
            }
        }
        eventList.Insert(i, item);
    }
}
