namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// Index byte of a GetInfo/GetInfoResp entry. ISB1 to ISB64 name the ports a device supports.
    /// </summary>
    internal enum InfoIndex : byte
    {
        Model = 0,
        SerialNumber = 1,
        FriendlyName = 2,
        FWVersion = 3,
        Mode = 4,
        MinClientVersion = 5,
        ISB1 = 0x40,
        ISB64 = ISB1 + 63,
    }
}
