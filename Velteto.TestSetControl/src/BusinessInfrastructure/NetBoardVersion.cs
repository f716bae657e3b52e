namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Version of the network board of the test set.
    /// </summary>
    public enum NetBoardVersion : int
    {
        /// <summary>
        /// There is no zero member, so a default NetBoardVersion matches no named version.
        /// </summary>
        NET1 = 1,
        NET2 = 2,
        NET3 = 3,
    }
}
