using System.ComponentModel;
#if ANDROID
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Runtime;
#endif
using Microsoft.Maui.Platform;
using System.Runtime.CompilerServices;

namespace Velteto.Maui.Controls
{
    /// <summary>
    /// Hidden from IntelliSense; used only as the "entry" template part of OQuantityEntry.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OQuantityInnerEntry : Entry
    {

    }
}
