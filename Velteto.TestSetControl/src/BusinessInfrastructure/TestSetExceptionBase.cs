using System;
using Velteto.NTsil.Core;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Base class for test set exceptions carrying an <see cref="EngineErrorCode"/>.
    /// </summary>
    public abstract class TestSetExceptionBase : Exception
    {
        /// <summary>
        /// Every test set error carries an engine error code, so handlers can branch on it without
        /// checking the concrete type.
        /// </summary>
        protected TestSetExceptionBase(string message, Exception inner, EngineErrorCode engineErrorCode)
            : base(message, inner)
        {
            EngineErrorCode = engineErrorCode;
        }

        public EngineErrorCode EngineErrorCode { get; }
    }

    /// <summary>
    /// Represents a <see cref="TestSetControl.BusinessInfrastructure.ITestSetController"/> or a <see cref="TestSetControl.BusinessInfrastructure.ITestSet"/> exception.
    /// </summary>
    /// <remarks>
    /// Includes <see cref="EngineErrorCode"/>.
    /// </remarks>
    public class TestSetException : TestSetExceptionBase
    {
        /// <summary>
        /// Hardware is the default code when none is given, and the message defaults to an empty
        /// string.
        /// </summary>
        public TestSetException(
            string message = "", Exception inner = null, EngineErrorCode engineErrorCode = EngineErrorCode.Hardware)
            : base(message, inner, engineErrorCode)
        {
        }
    }

    /// <summary>
    /// Represents a <see cref="TestSetControl.BusinessInfrastructure.ITestSetController"/> or a <see cref="TestSetControl.BusinessInfrastructure.ITestSet"/> fatal exception.
    /// </summary>
    /// <remarks>
    /// Includes <see cref="EngineErrorCode"/> but is not related to the test set power supply.
    /// </remarks>
    public class TestSetFatalException : TestSetExceptionBase
    {
        /// <summary>
        /// Same defaults as TestSetException, but kept as a separate type so fatal errors can be
        /// caught on their own.
        /// </summary>
        public TestSetFatalException(
            string message = "", Exception inner = null, EngineErrorCode engineErrorCode = EngineErrorCode.Hardware)
            : base(message, inner, engineErrorCode)
        {
        }
    }

    /// <summary>
    /// Represents a <see cref="TestSetControl.BusinessInfrastructure.ITestSetController"/> or a <see cref="TestSetControl.BusinessInfrastructure.ITestSet"/> power supply exception.
    /// </summary>
    /// <remarks>
    /// Includes <see cref="EngineErrorCode"/> and <see cref="PowerSupplyErrorCode"/>.
    /// </remarks>
    public class TestSetPowerSupplyException : TestSetException
    {
        /// <summary>
        /// The engine code is always PowerSupplyError here; the caller only picks the power supply
        /// detail, by default NoProtectiveEarthDetected.
        /// </summary>
        public TestSetPowerSupplyException(string message = "", Exception inner = null,
            PowerSupplyErrorCode powerSupplyErrorCode = PowerSupplyErrorCode.NoProtectiveEarthDetected) : base(message,
            inner, EngineErrorCode.PowerSupplyError)
        {
            PowerSupplyErrorCode = powerSupplyErrorCode;
        }

        public PowerSupplyErrorCode PowerSupplyErrorCode { get; }
    }
}
