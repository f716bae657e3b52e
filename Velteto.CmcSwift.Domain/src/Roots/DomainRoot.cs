/*
 * Builds the domain root and its contained children and registers an AnalogOutputChangedService
 * under the root in the ServiceLocator. On initialization it wires collection-change handlers so
 * edits flow downstream: test set config lists update the signal pool, analog signal lists update
 * the output manager's systems, and systems and binary output signals update the sequence.
 * OnInitialize also assigns the children's cross references, including PolarityCheck.SignalPool.
 * GetExecutionErrors gathers errors across the whole tree.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Domain.TestResults;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.DomainComposition;

#endregion

namespace Velteto.CmcSwift.Domain.Roots
{
    /// <summary>
    /// Domain root object to which entities or value objects are contained.
    /// </summary>
    [DataContract]
    public class DomainRoot : Root
	{
        #region Fields
        [DataMember] private readonly TestSetConfig testSetConfig;
        [DataMember] private readonly SignalPool signalPool;
        [DataMember] private readonly AnalogOutputManager analogOutputManager;
        [DataMember] private readonly Sequence sequence;
        [DataMember] private readonly TestResult testResult;
        [DataMember] private readonly PolarityCheck polarityCheck;

		[DataMember] private string minFirmwareVersion;

		/// <summary>
		/// Not a data member; every construction creates a new service.
		/// </summary>
		private readonly AnalogOutputChangedService analogOutputChangedService;
        #endregion

		/// <summary>
		/// Factory method for the domain object.
		/// </summary>
		public static DomainRoot Create()
		{
			// The factory path builds a non-deserializing root through Root.Create.
			return Root.Create(
				() => new DomainRoot(false));
		}

		#region Constructors
		/// <summary>
		/// Constructor for the domain object.
		/// </summary>
		/// <param name="isDeserializing">Indicates creation mode - true, if the object is deserializing.</param>
		private DomainRoot(bool isDeserializing) :
			base(isDeserializing)
		{
			// Order matters: each later child receives earlier ones in its constructor, and a
			// field read before its assignment would still be null.
			this.testSetConfig = NewContained<TestSetConfig>(
                new TestSetConfig(isDeserializing));

            this.signalPool = NewContained<SignalPool>(
                new SignalPool(isDeserializing, this.testSetConfig));

            this.analogOutputManager = NewContained<AnalogOutputManager>(
	            new AnalogOutputManager(isDeserializing, this.signalPool));

            this.sequence = NewContained<Sequence>(
                new Sequence(isDeserializing, this.signalPool, this.analogOutputManager));

            this.testResult = NewContained<TestResult>(
                new TestResult(isDeserializing));

			this.polarityCheck = NewContained<PolarityCheck>(
				new PolarityCheck(isDeserializing));

			// Registered under this root so contained objects such as PolarityCheckValue can fetch
			// it with ServiceLocator.Get when attached.
			this.analogOutputChangedService = new AnalogOutputChangedService();

			ServiceLocator.Add(this, this.analogOutputChangedService);
		}

		/// <summary>
		/// Constructor for the domain object.
		/// </summary>
		private DomainRoot() :
			this(true)
		{ }
		#endregion

		#region Properties

		[Contained]
		public TestSetConfig TestSetConfig
        {
            get { return this.testSetConfig; }
        }

        [Contained]
        public SignalPool SignalPool
        {
            get { return this.signalPool; }
        }

        [Contained]
        public AnalogOutputManager AnalogOutputManager
        {
	        get { return this.analogOutputManager; }
        }

        [Contained]
        public Sequence Sequence
        {
            get { return this.sequence; }
        }

        [Contained]
        public TestResult TestResult
        {
            get { return this.testResult; }
        }

		[Contained]
        public PolarityCheck PolarityCheck
		{
	        get { return this.polarityCheck; }
		}

        /// <summary>
        /// Exposes the service only through its interface.
        /// </summary>
        public IAnalogOutputChangedService AnalogOutputChangedService
		{
			get { return this.analogOutputChangedService; }
		}

		public string MinFirmwareVersion
		{
			get { return this.minFirmwareVersion; }
			set { this.SetProperty(ref this.minFirmwareVersion, value); }
		}

		#endregion

		public IReadOnlyList<ErrorItem> GetExecutionErrors()
		{
			// Collects errors from the whole tree, drops those whose source is
			// TestSetConfig.AuxDCVoltage, and copies the rest into an array so later changes do
			// not alter the result.
			return this.GetErrorsWithChildren()
				.Where(x => x.Source != this.TestSetConfig.AuxDCVoltage)
				.ToArray();
		}

		#region Event Handlers
		private void AnalogOutputConfigsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.signalPool.UpdateAnalogOutputSignals();
		}

		private void BinaryInputConfigsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.signalPool.UpdateBinaryInputSignals();
		}

		private void BinaryOutputConfigsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.signalPool.UpdateBinaryOutputSignals();
		}

		private void AnalogOutputSignalsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			analogOutputManager.UpdateSystems();
		}

		/// <summary>
		/// Last link of the analog chain, config then signals then systems then sequence values,
		/// where each step runs when the list before it raises CollectionChanged.
		/// </summary>
		private void AnalogOutputSystemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.sequence.UpdateAnalogOutputSystemValues();
		}

		private void BinaryOutputSignalsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			this.sequence.UpdateBinaryOutputValues();
		}

		#endregion

		protected override void OnInitialize()
		{
			base.OnInitialize();

			this.testSetConfig.VOutputConfigs.CollectionChanged += this.AnalogOutputConfigsCollectionChanged;
			this.testSetConfig.IOutputConfigs.CollectionChanged += this.AnalogOutputConfigsCollectionChanged;
			this.testSetConfig.BinaryInputConfigs.CollectionChanged += this.BinaryInputConfigsCollectionChanged;
			this.testSetConfig.BinaryOutputConfigs.CollectionChanged += this.BinaryOutputConfigsCollectionChanged;

			this.signalPool.VOutputSignals.CollectionChanged += this.AnalogOutputSignalsCollectionChanged;
			this.signalPool.IOutputSignals.CollectionChanged += this.AnalogOutputSignalsCollectionChanged;
			this.signalPool.BinaryOutputSignals.CollectionChanged += this.BinaryOutputSignalsCollectionChanged;

			this.analogOutputManager.Systems.CollectionChanged += this.AnalogOutputSystemsCollectionChanged;

			// Registers the config as the test set capability provider under this root.
			ServiceLocator.Add<ITestSetCapabilityProvider>(this, this.testSetConfig);

			// References the children already got through their constructors are set again here,
			// and PolarityCheck gets its SignalPool only here, which its OnAttached requires.
			this.signalPool.TestSetConfig = this.testSetConfig;
			this.analogOutputManager.SignalPool = this.signalPool;
			this.sequence.SignalPool = this.signalPool;
			this.sequence.AnalogOutputManager = this.analogOutputManager;
			this.polarityCheck.SignalPool = this.signalPool;
		}
	}
}
