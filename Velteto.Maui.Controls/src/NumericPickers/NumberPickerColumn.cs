using System.Collections.Generic;

namespace Velteto.Maui.Controls.NumericPickers;

/// <summary>
/// Create the data structure for NumberPickerColumns
/// </summary>
internal class NumberPickerColumn
{
    /// <summary>
    /// Entries keep insertion order, and the picker UI addresses them by index, so order here is
    /// the order shown in the wheel.
    /// </summary>
    private readonly List<NumberPickerEntry> pickerEntries = [];

    /// <summary>
    /// List with NumberPickerEntries
    /// </summary>
    public IReadOnlyList<NumberPickerEntry> PickerEntries => this.pickerEntries;

    /// <summary>
    /// Add a new NumberPickerEntry to the column
    /// </summary>
    /// <param name="entry"></param>
    internal void AddPickerEntry(NumberPickerEntry entry)
    {
        this.pickerEntries.Add(entry);
    }

    /// <summary>
    /// Insert NumberPickerEntry with index
    /// </summary>
    /// <param name="position"></param>
    /// <param name="entry"></param>
    internal void InsertPickerEntry(int position, NumberPickerEntry entry)
    {
        // Used when an entry must sit at a given wheel position; position must lie in 0..Count or
        // List.Insert throws.
        this.pickerEntries.Insert(position, entry);
    }

    /// <summary>
    /// Remove the given entries from the column
    /// </summary>
    /// <param name="entries"></param>
    public void RemovePickerEntriesRange(IReadOnlyList<NumberPickerEntry> entries)
    {
        foreach (NumberPickerEntry entry in entries)
        {
            // Remove drops only the first equal reference per entry; entries missing from the
            // column are ignored.
            _ = this.pickerEntries.Remove(entry);
        }
    }
}
