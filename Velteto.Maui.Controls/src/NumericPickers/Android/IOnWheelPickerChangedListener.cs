/*
 * Callbacks for wheel picker columns, identified by index, while they scroll and when an item is
 * selected.
 */
namespace Velteto.Maui.Controls.NumericPickers.Android;

internal interface IOnWheelPickerChangedListener
{
    public void OnWheelScrolling(int columnIdx);
    public void OnWheelItemSelected(int columnIdx);
    public int GetActualScrollingPickerColumn();
}
