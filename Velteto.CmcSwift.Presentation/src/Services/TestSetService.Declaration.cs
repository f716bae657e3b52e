using Velteto.CmcSwift.Applications.Services;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Presentation.Services
{
    internal partial class TestSetService : Model, ITestSetService
    {
    }
}
