/*
 * Page that loads its markup and lets code holding only the view interface set the data its
 * bindings read.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;
using IView = System.Waf.Applications.IView;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class DebounceDeglitchView : OContentPage, IDebounceDeglitchView
    {
        /// <summary>
        /// Forwards both get and set to the page's own BindingContext, so a value assigned through
        /// the interface reaches the markup bindings.
        /// </summary>
        object IView.BindingContext { get => base.BindingContext; set { base.BindingContext = value; } }
        public DebounceDeglitchView()
        {
            InitializeComponent();
        }
    }
}
