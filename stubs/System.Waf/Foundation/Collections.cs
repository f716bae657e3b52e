// Stand-in for WAF (System.Waf.Foundation): observable list types and CollectionHelper, only the members the project calls.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Waf.Foundation;

public interface IReadOnlyObservableList<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
{
}

/// <summary>ObservableCollection that also raises <see cref="CollectionChanging"/> before each change.</summary>
public class ObservableList<T> : ObservableCollection<T>, IReadOnlyObservableList<T>
{
    public event NotifyCollectionChangedEventHandler? CollectionChanging;

    protected virtual void OnCollectionChanging(NotifyCollectionChangedEventArgs e) => CollectionChanging?.Invoke(this, e);

    protected override void InsertItem(int index, T item)
    {
        OnCollectionChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        OnCollectionChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, this[index], index));
        base.RemoveItem(index);
    }

    protected override void SetItem(int index, T item)
    {
        OnCollectionChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, this[index], index));
        base.SetItem(index, item);
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        OnCollectionChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, this[oldIndex], newIndex, oldIndex));
        base.MoveItem(oldIndex, newIndex);
    }

    protected override void ClearItems()
    {
        OnCollectionChanging(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        base.ClearItems();
    }
}

public class ReadOnlyObservableList<T>(ObservableCollection<T> list) : ReadOnlyObservableCollection<T>(list), IReadOnlyObservableList<T>
{
    /// <summary>The wrapped list, which derived lists change.</summary>
    private protected ObservableCollection<T> InnerList => (ObservableCollection<T>)Items;
}

/// <summary>
/// Read-only view of a list, filtered and sorted, that follows the original list's changes (weakly subscribed) and
/// is recomputed by <see cref="Update"/>.
/// </summary>
public class ObservableListViewCore<T> : ReadOnlyObservableList<T>
{
    private readonly IEnumerable<T> originalList;
    private readonly IEqualityComparer<T>? comparer;
    private readonly Predicate<T>? filter;
    private readonly Func<IEnumerable<T>, IOrderedEnumerable<T>>? sort;

    public ObservableListViewCore(IEnumerable<T> originalList, IEqualityComparer<T>? comparer, Predicate<T>? filter,
        Func<IEnumerable<T>, IOrderedEnumerable<T>>? sort) : base([])
    {
        this.originalList = originalList ?? throw new ArgumentNullException(nameof(originalList));
        this.comparer = comparer;
        this.filter = filter;
        this.sort = sort;
        if (originalList is INotifyCollectionChanged observable) { WeakEvent.CollectionChanged.Add(observable, OriginalCollectionChanged); }
        Update();
    }

    public void Update()
    {
        IEnumerable<T> items = filter is null ? originalList : originalList.Where(x => filter(x));
        if (sort is not null) { items = sort(items); }
        CollectionHelper.Merge(InnerList, items.ToArray(), comparer);
    }

    private void OriginalCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Update();
}

/// <summary>
/// Read-only list of items created by a factory, one per item of the original list, in the same order. It follows every
/// change of the original (Reset included); items of originals that stay are kept.
/// </summary>
public class SynchronizingList<T, TOriginal> : ReadOnlyObservableList<T>
{
    private readonly IEnumerable<TOriginal> originalCollection;
    private readonly Func<TOriginal, T> factory;
    private List<(TOriginal Original, T Item)> pairs = [];

    public SynchronizingList(IEnumerable<TOriginal> originalCollection, Func<TOriginal, T> factory) : base([])
    {
        this.originalCollection = originalCollection ?? throw new ArgumentNullException(nameof(originalCollection));
        this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
        if (originalCollection is INotifyCollectionChanged observable) { WeakEvent.CollectionChanged.Add(observable, OriginalCollectionChanged); }
        Synchronize();
    }

    private void OriginalCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Synchronize();

    private void Synchronize()
    {
        var oldPairs = pairs;
        var comparer = EqualityComparer<TOriginal>.Default;
        pairs = originalCollection.Select(original =>
        {
            int index = oldPairs.FindIndex(x => comparer.Equals(x.Original, original));
            if (index < 0) { return (original, factory(original)); }
            var pair = oldPairs[index];
            oldPairs.RemoveAt(index);
            return pair;
        }).ToList();
        CollectionHelper.Merge(InnerList, pairs.Select(x => x.Item).ToArray());
    }
}

public static class CollectionHelper
{
    public static int IndexOf<T>(this IEnumerable<T> collection, T item)
    {
        int index = 0;
        foreach (T x in collection)
        {
            if (EqualityComparer<T>.Default.Equals(x, item)) { return index; }
            index++;
        }
        return -1;
    }

    /// <summary>
    /// Makes target equal to source with few changes: items of target that the comparer finds in source stay (the
    /// target's instances), the others are removed, missing ones inserted, and the order becomes that of source.
    /// </summary>
    public static void Merge<T>(this IList<T> target, IReadOnlyList<T> source, IEqualityComparer<T>? comparer = null)
    {
        comparer ??= EqualityComparer<T>.Default;
        for (int i = target.Count - 1; i >= 0; i--)
        {
            if (!source.Contains(target[i], comparer)) { target.RemoveAt(i); }
        }
        for (int i = 0; i < source.Count; i++)
        {
            if (i < target.Count && comparer.Equals(target[i], source[i])) { continue; }
            int oldIndex = -1;
            for (int j = i + 1; j < target.Count && oldIndex < 0; j++)
            {
                if (comparer.Equals(target[j], source[i])) { oldIndex = j; }
            }
            if (oldIndex < 0) { target.Insert(i, source[i]); }
            else if (target is ObservableCollection<T> observable) { observable.Move(oldIndex, i); }
            else
            {
                T item = target[oldIndex];
                target.RemoveAt(oldIndex);
                target.Insert(i, item);
            }
        }
        while (target.Count > source.Count) { target.RemoveAt(target.Count - 1); }
    }
}
