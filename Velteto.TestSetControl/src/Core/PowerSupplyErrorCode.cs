namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// This event is sent if the power supply has detected an error condition.
    /// </summary>
    public enum PowerSupplyErrorCode : int
    {
        /// <summary>
        /// The safety earth is missing. The power supply will not output further values.
        /// </summary>
        NoProtectiveEarthDetected = 0,
        /// <summary>
        /// The DC voltage in the power supply could not be activated.
        /// </summary>
        DCLinkCouldNotBeEnabled = 1,
        /// <summary>
        /// The power supply is over temperature. The power supply will not output further values.
        /// </summary>
        EnvironmentalTemperatureOutOfRange = 2,
        /// <summary>
        /// The power supply did track a short overvoltage. This does not result in an error message of the RTS. No record function will be triggered by this event. 
        /// The tracking of the measured voltage is only a technical term and has nothing to do with the recording feature.
        /// </summary>
        MainsOvervoltage = 3,
        /// <summary>
        /// The power supply has stopped the power output because no power was drawn for five minutes or the mains input voltage is not in the defined input voltage range. 
        /// Please resolve all detected errors and call the initialize command.
        /// </summary>
        MainsUndervoltage = 4,
        /// <summary>
        /// The power supply has stopped the power output because no power was drawn for five minutes or the mains input voltage is not in the defined input voltage range. 
        /// Please resolve all detected errors and call the initialize command.
        /// </summary>
        MainsVoltageDipOrPowerChordUnplugged = 5,
        /// <summary>
        /// The power supply fuses are tripped because too much power is drawn by connected amplifiers. Please turn the power supply off and check the connected amplifiers.
        /// </summary>
        TripOfSimulatedFuse = 6,
        /// <summary>
        /// The power supply is over temperature. Driven current and voltages are limited without reaching the requested values.
        /// </summary>
        PowerSupplyOvertemperature = 7,
        /// <summary>
        /// Too much power is drawn by power supply. Driven current and voltages are limited without reaching the requested values.
        /// </summary>
        TooMuchPowerDrawn = 8,
        /// <summary>
        /// Unexpected internal error in the power supply. Please unplug power cord.
        /// </summary>
        InternalError = 9,
        /// <summary>
        /// Humidity condensation on circuit boards. Please wait until the power supply is dry.
        /// </summary>
        MoistureDetected = 10,
        /// <summary>
        /// Communication with power supply brocken.
        /// </summary>
        InternalCommunicationError = 11,
    }
}
