/*
 * Test set selection view that can be notified when a test set is selected.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

public interface IChooseTestSetView : IView
{
    void NotifyTestSetSelected();
}
