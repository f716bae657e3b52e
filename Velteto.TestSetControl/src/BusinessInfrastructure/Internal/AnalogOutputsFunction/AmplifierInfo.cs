/*
 * Describes one amplifier by a number fixed at construction and two settable attributes: its
 * signal type and whether it is internal. Both attributes are stored through the inherited
 * SetProperty helper.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    using Velteto.TestSetControl.Core;

    internal class AmplifierInfo : Freezable
    {
        private SignalType signalType;
        private bool isInternal;

        public AmplifierInfo(int number)
        {
            Number = number;
        }

        /// <summary>
        /// Read-only after construction; only SignalType and IsInternal pass through SetProperty.
        /// </summary>
        public int Number { get; }

        public SignalType SignalType
        {
            get
            {
                return signalType;
            }
            set
            {
                SetProperty(ref signalType, value);
            }
        }

        public bool IsInternal
        {
            get
            {
                return isInternal;
            }
            set
            {
                SetProperty(ref isInternal, value);
            }
        }
    }
}
