using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Defines the behavior of a binary output signal.
    /// </summary>
    /// <seealso cref="Velteto.DomainComposition.Composite" />
    [DataContract]
    public class BinaryOutputSignal : Composite
    {
        [DataMember]
        private readonly BinaryOutputConfig config = null!;

        [DataMember]
        private string name = null!;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputSignal"/> class.
        /// </summary>
		public BinaryOutputSignal(bool isDeserializing, BinaryOutputConfig config, string name = "") : base(isDeserializing)
		{
			this.config = config;
			this.name = name;
		}

		/// <summary>
		/// Parameterless constructor used for deserialization; config is filled by the serializer.
		/// </summary>
		private BinaryOutputSignal() : this(true, null!) { }

		/// <summary>
		/// Gets the binary output channel configuration.
		/// </summary>
		/// <value>
		/// The config.
		/// </value>
		public BinaryOutputConfig Config => config;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
        {
            get => name;
            // A name equal to the current one raises no change notification.
            set => SetProperty(ref name, value);
        }
    }
}
