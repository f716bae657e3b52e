namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class BinaryOutputConfiguration : Freezable
    {
		private string name;

        public BinaryOutputConfiguration(IBinaryOutput binaryOutput)
        {
            this.BinaryOutput = binaryOutput;
        }

        /// <summary>
        /// Gets the associated <see cref="IBinaryOutput"/> object
        /// </summary>
        public IBinaryOutput BinaryOutput { get; }

		/// <summary>
		/// Gets or sets the name of the associated <see cref="IBinaryOutput"/>. If no value is specified, the actual name will be taken from the
		/// internal unit configuration settings.
		/// </summary>
		public string Name
		{
			get => this.name;
			// Null is stored as an empty string, so Name never becomes null after it is set.
			set => SetProperty(ref this.name, value == null ? string.Empty : value);
		}
    }
}
