using System;
using System.Runtime.Serialization;

namespace Velteto.DomainComposition
{
    /// <summary>
    /// Represents the root element of a composite tree. All structures start from a root element.
    /// </summary>
    [DataContract]
    public abstract class Root(bool isDeserializing) : Composite(isDeserializing)
    {
        /// <summary>
        /// Call this method to properly initialize and attach the root element and its children after it has been fully constructed.
        /// </summary>
        public void CreationFinished()
        {
            if(!IsDeserialized)
            {
                Initialize();
            }
            // Deserialized roots were initialized in OnDeserialized, so only Attach runs for them
            // here.
            Attach();
        }
        
        protected static T Create<T>(Func<T> factory) where T : Root
        {
            T root = factory();
            root.CreationFinished();
            return root;
        }
    }
}
