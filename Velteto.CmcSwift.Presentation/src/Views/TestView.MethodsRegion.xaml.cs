using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Applications.Models;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using System.Net.NetworkInformation;


#if ANDROID
using Android.Graphics.Drawables;
#endif

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class TestView : ExecutionContentPage, ITestView
    {

        #region Methods

        #endregion
    }
}
