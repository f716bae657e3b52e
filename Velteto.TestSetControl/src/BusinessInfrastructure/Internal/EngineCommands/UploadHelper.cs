/*
 * Tells the engine with sys:data:down which data type is coming, as its integer value, and then
 * sends the bytes over the same client.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands
{
    /// <summary>
    /// Helper for upload commands.
    /// </summary>
    internal static class UploadHelper
    {
        public static void UploadData(IEngineClient client, DataType dataType, byte[] data)
        {
            client.Exec($"sys:data:down({(int)dataType})");
            client.Upload(dataType, data);
        }
    }
}
