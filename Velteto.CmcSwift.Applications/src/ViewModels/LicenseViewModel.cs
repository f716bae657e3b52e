/*
 * Gives its view the app info service, which must be supplied at creation.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class LicenseViewModel : ViewModelCore<ILicenseView>
{
    public LicenseViewModel(ILicenseView view) : base(view) { }
    public required IAppInfoService AppInfoService { get; init; }
}
