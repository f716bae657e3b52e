/*
 * Binary input identity: id, module, group and input indices, virtual flag.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IBinaryInput
    {
        int Id { get; }
        int ModuleIndex { get; }
        int GroupIndex { get; }
        int InputIndex { get; }
        bool IsVirtual { get; }
    }
}
