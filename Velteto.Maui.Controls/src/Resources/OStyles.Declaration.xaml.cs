using System.Runtime.CompilerServices;

namespace Velteto.Maui.Controls.Resources;

#pragma warning disable CA1812 // Avoid uninstantiated internal classes
public partial class OStyles : global::Microsoft.Maui.Controls.ResourceDictionary
{
}
