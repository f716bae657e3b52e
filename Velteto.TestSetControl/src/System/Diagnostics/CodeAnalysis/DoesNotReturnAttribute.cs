namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Indicates that a method never returns.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class DoesNotReturnAttribute : Attribute
    {
        /// <summary>
        /// A local definition of the nullable-analysis attribute, for a target framework that lacks
        /// it.
        /// </summary>
        public DoesNotReturnAttribute() { }
    }
}
