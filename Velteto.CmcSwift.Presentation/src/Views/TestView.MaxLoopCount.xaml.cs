/*
 * Gives the partial TestView page a settable loop-count limit.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;


namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class TestView : ExecutionContentPage, ITestView
    {
        /// <summary>
        /// The setter stores any double as given; the value starts at 1.0 until set.
        /// </summary>
        public double MaxLoopCount { get; set; } = 1.0D;
    }
}
