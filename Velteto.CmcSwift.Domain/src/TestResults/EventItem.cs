/*
 * Holds one recorded test event: its timestamp, type, name and value, plus an optional offset from
 * a cause event that marks it as an effect event. Everything except the relative time and the hide
 * flag is fixed at construction. Those two change only through internal members, and each raises a
 * property change through the base class.
 */
namespace Velteto.CmcSwift.Domain.TestResults;

using System.Runtime.Serialization;
using DomainComposition;

[DataContract]
public partial class EventItem : Composite
{
    [DataMember] private readonly TimeSpan timestamp;
    [DataMember] private readonly EventItemType eventItemType;
    [DataMember] private readonly string name;
    [DataMember] private readonly string value;
    [DataMember] private readonly bool canHide;

    [DataMember] private TimeSpan? relativeTime;
    [DataMember] private bool hide;
    
    public EventItem(bool isDeserializing, TimeSpan timestamp, EventItem? referenceEvent, EventItemType eventItemType, string name, string value, bool canHide = false)
        : base(isDeserializing)
    {
        this.timestamp = timestamp;
        // A null reference leaves relativeTime null, which marks a cause event. Otherwise the
        // offset is stored; for example, a timestamp of 00:00:05 with a reference at 00:00:02
        // gives 00:00:03.
        relativeTime = referenceEvent == null ? null : timestamp - referenceEvent.Timestamp;
        this.eventItemType = eventItemType;
        this.name = name;
        this.value = value;
        this.canHide = canHide;
    }

    private EventItem()
        : this(true, TimeSpan.MinValue, null, EventItemType.Start, null!, null!)
    {
    }

    public TimeSpan Timestamp
    {
        get { return timestamp; }
    }

    public TimeSpan? RelativeTime
    {
        get { return relativeTime; }
    }

    public EventItemType EventItemType
    {
        get { return eventItemType; }
    }

    public string Name
    {
        get { return name; }
    }

    public string Value
    {
        get { return value; }
    }

    public bool CanHide
    {
        get { return canHide; }
    }

    /// <summary>
    /// Effect events are relative to a cause event; cause events have no relative time.
    /// </summary>
    public bool IsRelativeEvent => relativeTime.HasValue;

    public bool Hide
    {
        get { return hide; }
        internal set { SetProperty(ref hide, value); }
    }

    internal void UpdateRelativeTime(EventItem referenceEvent)
    {
        // Cause events keep a null relative time, so rebasing one would turn it into an effect.
        // The change is raised by hand because the field is set without SetProperty.
        if (!IsRelativeEvent)
            throw new InvalidOperationException("Only relative events are allowed to be updated");
        relativeTime = timestamp - referenceEvent.Timestamp;
        RaisePropertyChanged(nameof(RelativeTime));
    }

    public override string ToString()
    {
        // Effect events print [Ef] and cause events print [Ca]. hh is the TimeSpan hours
        // component, so 1 min 2.5 s prints as 00:01:02.5000.
        return $"EventItem: {(IsRelativeEvent ? "[Ef]" : "[Ca]")} {Timestamp:hh\\:mm\\:ss\\.ffff} [{EventItemType}] {Name} {Value}";
    }
}
