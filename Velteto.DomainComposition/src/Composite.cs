/*
 * Forms the base of a parent-linked tree of domain objects whose children are found through
 * [Contained] properties, registered contained lists and objects created through NewContained.
 * Each composite gets a parent once through SetParent, is initialized once and is attached once.
 * Attaching runs top-down from an attached Root, and a subtree linked into an already attached
 * tree is attached as soon as its parent is set. Reflection results are cached per runtime type
 * and drive child discovery, parent assignment on property changes and lookup of validatable
 * properties. Serialization hooks check the tree before writing and restore parent links and
 * initialization after reading.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Waf.Foundation;

namespace Velteto.DomainComposition
{
    [DataContract]
    public abstract class Composite(bool isDeserializing) : ValidatableModel, IParentProvider
    {
        /// <summary>
        /// Set once by Initialize; a second call throws, so OnInitialize runs at most once per
        /// instance.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set by Attach after OnAttached returns; SetParent reads it on the new parent to decide
        /// whether a newly linked child must be attached at once.
        /// </summary>
        private bool isAttached;
        /// <summary>
        /// Filled by AddContainedList; GetChildren reads these lists in order of registration,
        /// after the [Contained] property children.
        /// </summary>
        private readonly List<IReadOnlyContainedList<Composite>> containedLists = [];
        /// <summary>
        /// Holds objects created via NewContained until the first Attach. That Attach also attaches
        /// them even if no property or list reaches them, then sets this to null so later
        /// NewContained calls stop recording.
        /// </summary>
        private List<Composite>? setThisAsParent = [];

        /// <summary>
        /// This instance was created from deserialization.
        /// </summary>
        protected bool IsDeserialized { get; } = isDeserializing;

        /// <summary>
        /// Keyed by runtime type and shared by all instances; the arrays hold [Contained]
        /// properties, contained-list properties and the remaining ValidatableModel properties.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, (PropertyInfo[] Contained, PropertyInfo[] ContainedList, PropertyInfo[] PropertyModel)>
            propertiesCache = [];

        // ReSharper disable once MemberCanBePrivate.Global
        protected internal Composite? Parent { get; private set; }
        /// <summary>
        /// Exposes the same parent through the IParentProvider interface.
        /// </summary>
        IParentProvider? IParentProvider.Parent => Parent;

        /// <summary>
        /// GetOrAdd builds the reflection arrays on first use for a concrete type, and later calls
        /// reuse them.
        /// </summary>
        private (PropertyInfo[] Contained, PropertyInfo[] ContainedList, PropertyInfo[] PropertyModel) PropertiesCache => 
            propertiesCache.GetOrAdd(GetType(), GetPropertiesCache);

        /// <summary>
        /// Parents the new object to this composite at once. That initializes it unless it was
        /// deserialized, and attaches it if this tree is already attached. Giving the same object
        /// to a second owner makes SetParent throw.
        /// </summary>
        protected T NewContained<T>(T containedObject) where T : Composite
        {
            ArgumentNullException.ThrowIfNull(containedObject, nameof(containedObject));

            containedObject.SetParent(this);
            
            setThisAsParent?.Add(containedObject);
            return containedObject;
        }
        
        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnAttached()
        {
        }
        
        /// <summary>
        /// When a [Contained] property reports a change, its new value is parented to this
        /// composite before listeners run. A null value or an object already parented here is
        /// ignored.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyInfo? propertyInfo = PropertiesCache.Contained.FirstOrDefault(x => x.Name == e.PropertyName);
            if(propertyInfo != null)
            {
                Composite? temp = GetChild(propertyInfo);
                temp?.SetParent(this);
            }
            
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Yields [Contained] property children first, then the items of each registered list; the
        /// enumeration is lazy and reads current values each time it runs.
        /// </summary>
        internal IEnumerable<ChildItem> GetChildren()
        {
            // Contained
            foreach (ChildItem child in GetPropertyChildren())
            {
                yield return child;
            }

            // ContainedList
            foreach (IReadOnlyContainedList<Composite> list in containedLists)
            {
                // Finds the property whose current value is this very list instance, compared by
                // reference; if no property exposes it, the name is null.
                string? propertyName = PropertiesCache.ContainedList.FirstOrDefault(x => x.GetValue(this) == list)?.Name;

                foreach (var cp in list)
                {
                    yield return new ChildItem(cp, this, propertyName, list);
                }
            }
        }

        /// <summary>
        /// A parent can be set only once. The same parent returns early, a different one throws,
        /// and null throws unless the parent is already null.
        /// </summary>
        internal void SetParent(Composite? newParent)
        {
            if (Parent == newParent)
            {
                return;
            }

            if (newParent != null && Parent != null)
            {
                throw new InvalidOperationException("Inconsistency: Object has already a parent. " + GetType().Name);
            }

            Parent = newParent ?? throw new ArgumentNullException(nameof(newParent));
            
            // Deserialized objects skip this because their OnDeserialized hook initializes them
            // once their data is read.
            if(!IsDeserialized)
            {
                Initialize();
            }
            
            RaisePropertyChanged(nameof(Parent));
            
            // Attaching happens here only when both the new parent and the root above it are
            // attached. So a subtree linked into a live tree is attached immediately, while a tree
            // under construction waits for the root's CreationFinished.
            if (Parent.isAttached)
            {
                if(CompositeTreeHelper.GetRoot(this)?.isAttached == true)
                {
                    Attach();
                }
            }
        }

        /// <summary>
        /// Any second call throws, so callers must check or rely on the flows that initialize
        /// exactly once.
        /// </summary>
        private protected void Initialize()
        {
            if (isInitialized)
            {
                throw new InvalidOperationException("Inconsistency: Composite is already initialized. " + GetType().Name);
            }

            isInitialized = true;
            OnInitialize();
        }

        private protected void Attach()
        {
            // Every non-root must reach an attached Root through its parents, so attaching only
            // works top-down from an attached root.
            if(this is not Root)
            {
                if(CompositeTreeHelper.GetRoot(this)?.isAttached != true)
                {
                    throw new InvalidOperationException("Inconsistency: Root is not set or not attached while calling Attach. " + GetType().Name);
                }
            }

            if (isAttached)
            {
                throw new InvalidOperationException("Inconsistency: Object is already attached. " + GetType().Name);
            }

            // Initialization always precedes OnAttached, even for objects that reach Attach
            // uninitialized.
            if(!isInitialized)
            {
                Initialize();
            }
            
            OnAttached();
            // The flag is set before recursing because each child's Attach requires the root to
            // report attached; for the root itself this line is what makes that true.
            isAttached = true;

            // The reference-equality union merges discovered children with those created via
            // NewContained, so an object reachable both ways is attached only once.
            var children = GetChildren()
                .Select(x => x.Instance)
                .Union(setThisAsParent!, ReferenceEqualityComparer.Instance);
            
            foreach (Composite cp in children)
            {
                cp.Attach();
            }

            setThisAsParent = null;
        }

        /// <summary>
        /// Yields the non-null values of non-[Contained] properties typed as ValidatableModel,
        /// paired with property names, for validation and error reporting.
        /// </summary>
        internal IEnumerable<(ValidatableModel Instance, string PropertyName)> GetValidatableProperties()
        {
            foreach (PropertyInfo info in PropertiesCache.PropertyModel)
            {
                ValidatableModel? child = (ValidatableModel?)info.GetValue(this);
                if(child != null)
                {
                    yield return (child, info.Name);
                }
            }
        }

        internal void AddContainedList(IReadOnlyContainedList<Composite> containedList)
        {
            containedLists.Add(containedList);
        }

        /// <summary>
        /// Only the root runs the tree-wide parent and constructor check; every node then requires
        /// that it was attached.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (this is Root)
            {
                CompositeTreeHelper.DataConsistencyCheck(this);
            }

            if (!isAttached)
            {
                throw new InvalidOperationException("Inconsistency: Composite was never attached. " + GetType().Name);
            }
            
            // Attach sets this list to null, so any attached composite passes this check.
            if (setThisAsParent?.Any() == true)
            {
                throw new InvalidOperationException("Inconsistency: setThisAsParent must be empty. " + GetType().Name);
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Only instances constructed with isDeserializing true may pass through this hook.
            if (!IsDeserialized)
            {
                throw new InvalidOperationException("Inconsistency: IsDeserialized is set to false but OnDeserialized is called. " + GetType().Name);
            }
            
            // Rebuilds parent links for [Contained] properties only. SetParent does not initialize
            // deserialized children, because each one initializes itself in its own hook.
            foreach (var child in GetPropertyChildren())
            {
                child.Instance.SetParent(this);
            }
            Initialize();
            // Attach is called in root
        }
        
        /// <summary>
        /// This method is used to find [Contained] properties using reflection
        /// </summary>
        private IEnumerable<ChildItem> GetPropertyChildren()
        {
            foreach (PropertyInfo info in PropertiesCache.Contained)
            {
                Composite? child = GetChild(info);
                if (child != null)
                {
                    yield return new ChildItem(child, this, info.Name);
                }
            }
        }
        
        /// <summary>
        /// The value is cast, so a [Contained] property holding a non-Composite value throws
        /// InvalidCastException.
        /// </summary>
        private Composite? GetChild(PropertyInfo property)
        {
            return (Composite?)property.GetValue(this);
        }

        private static (PropertyInfo[] Contained, PropertyInfo[] ContainedList, PropertyInfo[] PropertyModel) GetPropertiesCache(Type type)
        {
            // Type.GetProperties() returns public properties only, so non-public [Contained] or
            // list properties are not discovered.
            PropertyInfo[] properties = type.GetProperties();

            PropertyInfo[] cachedContained = properties
                .Where(x => x.GetCustomAttribute<ContainedAttribute>() != null)
                .ToArray();

            // A property counts as a contained list when its type implements a constructed
            // IReadOnlyContainedList<>.
            PropertyInfo[] cachedContainedList = properties
                .Where(x => x.PropertyType.GetInterfaces()!.Any(y => y.IsGenericType && y.GetGenericTypeDefinition() == typeof(IReadOnlyContainedList<>)))
                .ToArray();

            // Excluding [Contained] properties keeps child composites, which are ValidatableModel
            // too, out of this set, so they are handled as tree nodes and not twice.
            PropertyInfo[] cachedPropertyModel = properties
                .Except(cachedContained)
                .Where(x => typeof(ValidatableModel).IsAssignableFrom(x.PropertyType))
                .ToArray();

            return (cachedContained, cachedContainedList, cachedPropertyModel);
        }
    }
}
