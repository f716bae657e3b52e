/*
 * Adds nothing to OQuantityEntry; its constructor is empty.
 */
using System.Waf.Foundation;
using Velteto.Quantities;

namespace Velteto.Maui.Controls;

public class OPickerQuantityEntry : OQuantityEntry
{
    public OPickerQuantityEntry()
    {
    }
}
