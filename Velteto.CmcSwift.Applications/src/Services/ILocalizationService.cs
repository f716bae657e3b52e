/*
 * Single entry point that sets up localization through Initialize.
 */
namespace Velteto.CmcSwift.Applications.Services;

public interface ILocalizationService
{
    void Initialize();
}
