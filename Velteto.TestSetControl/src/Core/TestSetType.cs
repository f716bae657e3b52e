namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// Identifies the type of test set.
    /// </summary>
    public enum TestSetType : int
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// CMC 256-6
        /// </summary>
        Cmc256_6,
        /// <summary>
        /// CMC 256-6 Combo
        /// </summary>
        Cmc256Plus,
        /// <summary>
        /// CMC 356
        /// </summary>
        Cmc356,
        /// <summary>
        /// CMC 353
        /// </summary>
        Cmc353,
        /// <summary>
        /// CMC 850
        /// </summary>
        Cmc850,
        /// <summary>
        /// CMC 430
        /// </summary>
        Cmc430,
        /// <summary>
        /// CMC 500
        /// </summary>
        Cmc500,
        /// <summary>
        /// ARCO400
        /// </summary>
        Arco400,
    }
}
