/*
 * Describes the local host when answering a peer's info request, with every field defaulting to
 * empty.
 */
namespace Velteto.WelvaVio.OMBlue
{
    public sealed record OMHostInfo(string Model = "", string SerialNumber = "", string SoftwareVersion = "");
}
