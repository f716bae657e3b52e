namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Base of CMC mapping.
    /// </summary>
    public abstract class CmcMapping
    {
        /// <summary>
        /// Gets or sets the bit.
        /// </summary>
        public uint Bit { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inverted.
        /// </summary>
        public bool Inverted { get; set; }
    }
}
