namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the logical combination of normally open and normally
    /// closed contacts of a binary output
    /// </summary>
    public enum BinaryOutputRouting
    {
        /// <summary>
        /// And is the default (0) combination of the normally open and normally closed contacts.
        /// </summary>
        And = 0,
        Or
    }
}
