using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Event arguments for the <see cref="ITestSetController.TestSetAdded"/>  event.
    /// </summary>
    /// <typeparam name="T">The test set type</typeparam> 
    public class TestSetAddedEventArgs<T> : EventArgs where T : ITestSet
    {
        /// <summary>
        /// Raised once per newly discovered test set; the instance is passed on unchanged.
        /// </summary>
        public TestSetAddedEventArgs(T testSet)
        {
            TestSet = testSet;
        }

        /// <summary>
        /// Get the newly discovered test set.
        /// </summary>
        public T TestSet { get; }
    }
}
