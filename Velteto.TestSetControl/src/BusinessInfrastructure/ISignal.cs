namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// One amplifier's signal. Each Set method replaces the current signal form and returns the new
    /// one to configure.
    /// </summary>
    public interface ISignal
    {
        /// <summary>
        /// Gets or sets the signal form.
        /// </summary>
        ISignalForm SignalForm { get; set; }

        /// <summary>
        /// Sets the signal form to sinus signal form.
        /// </summary>
        /// <returns>A sinus signal form.</returns>
        ISinusSignalForm SetSinusSignalForm();

        /// <summary>
        /// Sets the signal form to DC signal form.
        /// </summary>
        /// <returns>A DC signal form.</returns>
        IDCSignalForm SetDCSignalForm();

        /// <summary>
        /// Sets the signal form to square signal form.
        /// </summary>
        /// <returns>A square signal form.</returns>
        ISquareSignalForm SetSquareSignalForm();

        /// <summary>
        /// Sets the signal form to periodic user defined signal form.
        /// </summary>
        /// <returns>A user defined signal form.</returns>
        IPeriodicUserSignalForm SetPeriodicUserSignalForm();

        /// <summary>
        /// Sets the signal form to transient user defined signal form.
        /// </summary>
        /// <returns>A user defined signal form.</returns>
        ITransientUserSignalForm SetTransientUserSignalForm();

        /// <summary>
        /// Sets the signal form to triangle signal form.
        /// </summary>
        /// <returns>A triangle signal form.</returns>
        ITriangleSignalForm SetTriangleSignalForm();
        
        /// <summary>
        /// Sets the signal form to harmonics signal form.
        /// </summary>
        /// <returns>A harmonics signal form.</returns>
        IHarmonicsSignalForm SetHarmonicsSignalForm();

        /// <summary>
        /// Sets the signal form to exponential signal form.
        /// </summary>
        /// <returns>An exponential signal form.</returns>
        IExponentialSignalForm SetExponentialSignalForm();

        /// <summary>
        /// Sets the signal form to CPOL signal form.
        /// </summary>
        /// <param name="phaseIndex">The phase index. Set null in case of non mixed mode.</param>
        /// <returns>A signal form for CPOL functionality.</returns>
        ICpolSignalForm SetCpolSignalForm(int? phaseIndex = null);
    }
}
