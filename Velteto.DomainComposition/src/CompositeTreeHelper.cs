/*
 * Gives static access to the composite tree: parent and child lookup, climbing to the Root, and a
 * lazy pre-order depth-first traversal that the other operations build on. Validation and error
 * collection walk the tree through ISuppressSelfOrChildValidation, which a node uses to exclude
 * itself, its children or its model properties. A separate check, run by Composite before a root
 * is serialized, verifies parent links and parameterless constructors across the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Waf.Foundation;

namespace Velteto.DomainComposition
{
    public static class CompositeTreeHelper
    {
        public static Composite? GetParent(Composite item)
        {
            return item.Parent;
        }

        public static IEnumerable<ChildItem> GetChildren(Composite item)
        {
            return item.GetChildren();
        }

        /// <summary>
        /// Walks up the Parent chain and returns the first Root met, which may be the item itself;
        /// a chain ending without a Root yields null.
        /// </summary>
        public static Composite? GetRoot(Composite item)
        {
            ArgumentNullException.ThrowIfNull(item, nameof(item));

            Composite? temp = item;
            while (temp != null)
            {
                if(temp is Root)
                {
                    return temp;
                }
                
                temp = temp.Parent!;
            }

            return null;
        }

        /// <summary>
        /// Every non-suppressed node and model property is validated even after a failure, so all
        /// error lists are refreshed; the result is true only if none failed.
        /// </summary>
        public static bool ValidateWithChildren(this Composite item)
        {
            bool hasNoErrors = true;
            foreach (ChildItem child in DepthFirstSearch(item, GetValidatableChildren))
            {
                ISuppressSelfOrChildValidation? suppress = child.Instance as ISuppressSelfOrChildValidation;
                // The node is asked about itself. A node suppressing itself skips its own
                // validation and that of its properties, while its children are filtered
                // separately by GetValidatableChildren.
                if (suppress is null ||
                    !suppress.SuppressSelfOrChildValidation(child.Instance))
                {
                    if (!child.Instance.Validate())
                    {
                        hasNoErrors = false;
                    }

                    foreach ((ValidatableModel propertyInstance, _) in child.Instance.GetValidatableProperties()
                        .Where(_ => suppress is null || !suppress.SuppressSelfOrChildValidation(_.Instance)))
                    {
                        if (!propertyInstance.Validate())
                        {
                            hasNoErrors = false;
                        }
                    }
                }
            }
            return hasNoErrors;
        }
        
        /// <summary>
        /// Reads the Errors already present without calling Validate, so results reflect the last
        /// validation; traversal and suppression follow ValidateWithChildren.
        /// </summary>
        public static IEnumerable<ErrorItem> GetErrorsWithChildren(this Composite item)
        {
            foreach (ChildItem child in DepthFirstSearch(item, GetValidatableChildren))
            {
                ISuppressSelfOrChildValidation? suppress = child.Instance as ISuppressSelfOrChildValidation;
                if (suppress is null ||
                    !suppress.SuppressSelfOrChildValidation(child.Instance))
                {
                    foreach (var error in child.Instance.Errors)
                    {
                        // Errors of a tree node carry its parent, property name and list from the
                        // traversal; for the starting item all three are null.
                        yield return new ErrorItem(child.Instance, error, child.Parent, child.PropertyName, child.ContainedList);
                    }
                    
                    foreach ((ValidatableModel propertyInstance, string propertyName) in child.Instance.GetValidatableProperties()
                        .Where(_ => suppress is null || !suppress.SuppressSelfOrChildValidation(_.Instance)))
                    {
                        foreach (var error in propertyInstance.Errors)
                        {
                            // Errors of a model property name the owning composite as parent and
                            // the property's name, with no list.
                            yield return new ErrorItem(propertyInstance, error, child.Instance, propertyName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the whole tree without suppression and throws on the first failure.
        /// </summary>
        public static void DataConsistencyCheck(Composite root)
        {
            foreach (ChildItem child in DepthFirstSearch(root))
            {
                Composite? parent = GetParent(child.Instance);

                // Compares the parent implied by the traversal with the stored Parent; for the
                // starting item the expected parent is null, so a root with a parent fails.
                if (child.Parent != parent)
                {
                    throw new InvalidOperationException("Consistency failure: Wrong parent of item: " +
                        child.Instance?.ToString() + " Expected: " + child.Parent?.ToString() + " Actual: " + parent?.ToString());
                }

                Type type = child.Instance.GetType();
                // Only types declaring [DataContract] themselves, not through inheritance, must
                // have a parameterless constructor, whatever its visibility.
                if (type.GetCustomAttribute<DataContractAttribute>(false) != null &&
                    type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                        Type.EmptyTypes, null) == null)
                {
                    throw new InvalidOperationException("No default constructor found for: " + child.Instance.ToString());
                }
            }
        }

        /// <summary>
        /// Pre-order traversal with an explicit stack instead of recursion. Children are pushed in
        /// reverse so they pop in their original order: a root with children A and B, where A holds
        /// A1, yields root, A, A1, B. Each node is yielded before its children are read, so changes
        /// made during enumeration are seen.
        /// </summary>
        public static IEnumerable<ChildItem> DepthFirstSearch(Composite item, Func<Composite, IEnumerable<ChildItem>>? getChildren = null)
        {
            getChildren ??= GetChildren;

            Stack<ChildItem> stack = new();
            // The start node carries no parent or property name in its ChildItem.
            stack.Push(new ChildItem(item, null, null));
            while (stack.Count > 0)
            {
                ChildItem next = stack.Pop();
                yield return next;
                foreach (ChildItem child in getChildren(next.Instance).Reverse())
                {
                    stack.Push(child);}
            }
        }

        /// <summary>
        /// A node implementing the suppression interface drops the children it suppresses, which
        /// removes their whole subtrees from the traversal.
        /// </summary>
        private static IEnumerable<ChildItem> GetValidatableChildren(Composite item)
        {
            IEnumerable<ChildItem> children = GetChildren(item);
            if(item is not ISuppressSelfOrChildValidation suppress)
            {
                return children;
            }
            return children.Where(x => !suppress.SuppressSelfOrChildValidation(x.Instance));
        }
    }
}
