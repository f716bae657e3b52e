namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the type of an Edsi device
    /// </summary>
    public enum EdsiDeviceType
    {
        /// <summary> Unknown </summary>
        Unknown = 0,
        /// <summary> LLX1 </summary>
        Llx1 = 1,
        /// <summary> LLX2 </summary>
        Llx2 = 2,
        /// <summary> LLX3 </summary>
        Llx3 = 3,
        /// <summary> LLX4 </summary>
        Llx4 = 4,
        /// <summary> TWx1 </summary>
        Twx1 = 5
    }
}
