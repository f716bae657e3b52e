/*
 * Declares a partial MAUI ResourceDictionary subclass with a nested private sealed class whose
 * constructor is empty.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources {
    public partial class OStyles : ResourceDictionary {
        
        private sealed partial class am {
            public am() {
            }
        }
    }
}
