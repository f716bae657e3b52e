using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Defines the behavior of a binary input signal.
    /// </summary>
    /// <seealso cref="Velteto.DomainComposition.Composite" />
    [DataContract]
    public class BinaryInputSignal : Composite
    {
        [DataMember]
        private readonly BinaryInputConfig config = null!;

        [DataMember]
        private string name = null!;
        
        [DataMember]
        private bool switchOffTrigger;

        /// <summary>
        /// The closed state is not persisted; null means unknown.
        /// </summary>
        private bool? isClosed;

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryInputSignal"/> class.
		/// </summary>
		public BinaryInputSignal(bool isDeserializing, BinaryInputConfig config, string name = "") : base(isDeserializing)
		{
			this.config = config;
			this.name = name;
		}

		/// <summary>
		/// Parameterless constructor used for deserialization.
		/// </summary>
		private BinaryInputSignal() : this(true, null!) { }

		/// <summary>
		/// Gets the binary input channel configuration.
		/// </summary>
		/// <value>
		/// The config.
		/// </value>
		public BinaryInputConfig Config => config;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the binary input signal on/off switching triggers the associated test module.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [switch off trigger]; otherwise, <c>false</c>.
        /// </value>
        public bool SwitchOffTrigger
        {
            get => switchOffTrigger;
            set
            {
                if (!SetProperty(ref switchOffTrigger, value))
					return;
				// Notification fires only when the trigger is switched on, never when it is
				// switched off.
				if (SwitchOffTrigger)
                    ServiceLocator.Get<ITriggerChangedService>(this).NotifyTriggerActivated();
			}
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is closed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is closed; otherwise, <c>false</c>.
        /// </value>
        public bool? IsClosed
        {
            get => isClosed;
            set => SetProperty(ref isClosed, value);
        }
    }
}
