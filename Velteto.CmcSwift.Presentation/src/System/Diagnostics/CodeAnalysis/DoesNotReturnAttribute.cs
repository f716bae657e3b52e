using System;

#pragma warning disable CS8618, CS0626

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Specifies that a method that will never return under any circumstance.</summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Method, Inherited = false)]
    sealed class DoesNotReturnAttribute : global::System.Attribute
    {
        /// <summary>Initializes the attribute.</summary>
        public DoesNotReturnAttribute() { }
    }
}
