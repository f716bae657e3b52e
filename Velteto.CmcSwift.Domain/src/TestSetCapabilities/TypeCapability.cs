using Velteto.CmcSwift.Domain.Core;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    /// <summary>
    /// One subclass per test set type, each exposed as a shared singleton; results can vary with
    /// the info passed in, for example the CMC 500 output options.
    /// </summary>
    internal abstract class TypeCapability
    {
        /// <summary>
        /// Gets a value indicating whether safety features are supported.
        /// </summary>
        public virtual bool SupportsSafety => false;

        /// <summary>
        /// Gets all available <see cref="AnalogOutputGroup"/> per available signal type.
        /// </summary>
        /// <param name="info">Available test set type information.</param>
        /// <param name="signalType">Available signal types.</param>
        /// <returns>An ordered read only list of analog output groups.</returns>
        public abstract IReadOnlyList<AnalogOutputGroup> GetGroups(ITestSetTypeInfo info, SignalType signalType);

        /// <summary>
        /// Gets all available <see cref="AnalogOutputMapping"/> per available signal type.
        /// </summary>
        /// <param name="info">Available test set type information.</param>
        /// <param name="signalType">Available signal types.</param>
        /// <returns>An ordered read only list of analog output mappings.</returns>
        public abstract IReadOnlyList<AnalogOutputMapping> GetMappings(ITestSetTypeInfo info, SignalType signalType);

        /// <summary>
        /// Gets the default output config for the given signal type.
        /// </summary>
        /// <param name="info">Available test set type information.</param>
        /// <param name="signalType">Available signal types.</param>
        public abstract AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType);

        /// <summary>
        /// Gets the nominal DC range for the auxiliary DC output.
        /// </summary>
        public abstract (double Min, double Max)? GetSupportsAuxDC(ITestSetTypeInfo info);

        /// <summary>
        /// Gets custom voltage group names, or null if there are none.
        /// </summary>
        public virtual string GetCustomVGroupsName(ITestSetTypeInfo info, int wiringImageIndex, int channelIndex)
        {
            // Null means "use the default joined group names"; an override returns a string only
            // for the wiring and channel that need one.
            return null;
        }
    }
}
