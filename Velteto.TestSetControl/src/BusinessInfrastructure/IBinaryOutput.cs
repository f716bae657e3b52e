namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the interface for binary output.
    /// </summary>
    public interface IBinaryOutput
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        int Id { get; }
        /// <summary>
        /// Gets the index of the module.
        /// </summary>
        int ModuleIndex { get; }
        /// <summary>
        /// Gets the index of the group.
        /// </summary>
        int GroupIndex { get; }
        /// <summary>
        /// Gets the index of the output.
        /// </summary>
        int OutputIndex { get; }
        /// <summary>
        /// Flag, which shows whether the output is virtual or not.
        /// </summary>
        bool IsVirtual { get; }
    }
}
