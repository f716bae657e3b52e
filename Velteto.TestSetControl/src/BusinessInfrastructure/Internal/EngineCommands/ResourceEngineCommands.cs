/*
 * Keeps a local table of which owners hold which engine resources and sends lock and unlock
 * commands through the engine's task queue. Each resource maps to a list of owner objects, so
 * several owners can share one lock; outside the "all" case, an unlock command goes out only once
 * the last owner lets go. Before the first lock, registration info is sent once, guarded by the
 * engine's ResourceInfoSent flag. After each change the constructor's callback is told whether any
 * resource is still held. Going offline empties the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands
{
    /// <summary>
    /// Responsible for high-level engine resource commands.
    /// </summary>
    internal class ResourceEngineCommands
    {
        private readonly IEngine engine;
        private readonly Action<bool> anyResourceLockedChangedAction;
        /// <summary>
        /// Owners per locked resource, keyed by group and index through ResourceComparer; every
        /// read and write happens under a lock on this dictionary, including from the Offline
        /// handler.
        /// </summary>
        private readonly Dictionary<Resource, List<object>> lockedResources;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceEngineCommands"/> class.
        /// </summary>
        public ResourceEngineCommands(IEngine engine, Action<bool> anyResourceLockedChangedAction)
        {
            this.engine = engine;
            this.anyResourceLockedChangedAction = anyResourceLockedChangedAction;
            lockedResources = new Dictionary<Resource, List<object>>(ResourceComparer.Default);

            // Offline clears the table, because lock state held by the engine does not survive the
            // connection.
            this.engine.Offline += OnOffline;
        }

        public Task<bool> IsResourceUnlockedAsync(Resource resource) => LockStateCoreAsync("sys:res:get?(1, {0})", resource);

        public Task<bool> IsResourceLockedByClientAsync(Resource resource) => LockStateCoreAsync("sys:res:get?(2, {0})", resource);

        /// <summary>
        /// Locks the given resources. If a resource is already locked, nothing happens.
        /// </summary>
        public Task LockResourcesAsync(object owner, params Resource[] resources) => LockResourcesAsync(owner, (IReadOnlyList<Resource>)resources);

        /// <summary>
        /// Locks the given resources. If a resource is already locked, nothing happens.
        /// </summary>
        public Task LockResourcesAsync(object owner, IReadOnlyList<Resource> resources) =>
            engine.EnqueueTask(c => LockResources(c, owner, resources));

        public Task LockAllResourcesAsync(object owner) => engine.EnqueueTask(c => LockResources(c, owner, null));

        public Task<bool> LockResourceIdentifierAsync(int variant) => engine.EnqueueTask(client =>
        {
            var commandIdBase64 = Convert.ToBase64String(engine.GetResourceInfo(0, variant));
            // The first value parsed from the reply decides the result: above zero sends the
            // forced registration for this variant and returns true, otherwise nothing more is
            // sent.
            var index = client.Exec($"sys:set?(\"{commandIdBase64}\")").ParseResult()[0].ParseInt();
            if (index > 0)
            {
                CheckResource(client, variant, true);
                return true;
            }

            return false;
        });

        private void CheckResource(IEngineClient client, int index, bool force)
        {
            const string Response = "sys:chlg?";
            // The first value of this reply becomes the test set id passed to GetResourceInfo
            // along with the index.
            var response = client.Exec(Response).ParseResult();
            var testSetId = response[0].ParseInt();

            var publicId = Convert.ToBase64String(engine.GetResourceInfo(testSetId, index));
            var logCommand = $"sys:set(\"{publicId}\"{(force ? ", force" : "")})";
            client.Exec(logCommand);
            // Setting the flag here makes later LockResources calls skip registration.
            engine.ResourceInfoSent = true;
        }

        /// <summary>
        /// Locks the given resources. If a resource is already locked, nothing happens.
        /// </summary>
        private void LockResources(IEngineClient client, object owner, IReadOnlyList<Resource> resources)
        {
            // Registration uses index 0 and no force, and is sent only while ResourceInfoSent is
            // still false.
            if (!engine.ResourceInfoSent)
            {
                // Send registration info now, lock will be send by LockResourcesCore
                CheckResource(client, 0, false);
            }

            LockResourcesCore(client, owner, resources);
        }

        /// <summary>
        /// Locks the given resources. If a resource is already locked, nothing happens.
        /// </summary>
        private void LockResourcesCore(IEngineClient client, object owner, IReadOnlyList<Resource> resources)
        {
            bool all = false;
            if (resources == null)
            {
                // A null list stands for every group, as built in AllResources.
                resources = AllResources;
                all = true;
            }

            IReadOnlyList<Resource> toLock;
            IReadOnlyList<Resource> toRelock;
            lock (lockedResources)
            {
                // Splits the request under the lock: resources with no entry yet must be locked on
                // the engine, those already held only gain an owner; e.g. request {A, B} with A
                // held by X gives toLock {B}, toRelock {A}.
                toLock = resources.Except(lockedResources.Keys, ResourceComparer.Default).ToArray();
                toRelock = resources.Intersect(lockedResources.Keys, ResourceComparer.Default).ToArray();
            }

            if (all)
            {
                // In the "all" case one lock(all) command is sent even if some resources were
                // already held; toLock and toRelock still drive the bookkeeping below.
                client.Exec("sys:res:lock(all)");
            }
            else
            {
                client.Exec(toLock.OrderBy(x => x.ResourceGroup).ThenBy(x => x.ResourceIndex)
                                  .Select(x => $"sys:res:lock({(int)x.ResourceGroup}, {x.ResourceIndex})").ToArray());
            }

            // The table is updated only after the commands ran, so an exception from Exec leaves
            // it unchanged.
            lock (lockedResources)
            {
                foreach (var resource in toRelock)
                {
                    // The same owner locking twice is stored once, so one unlock by that owner
                    // releases its share.
                    AddIfNotExists(lockedResources[resource], owner);
                }

                foreach (var resource in toLock)
                {
                    lockedResources.Add(resource, new List<object> { owner });
                }

                // Called inside the lock after every lock request, whether or not anything
                // changed.
                anyResourceLockedChangedAction(lockedResources.Any());
            }
        }

        private static void AddIfNotExists<T>(ICollection<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Unlocks the given resources. If a resource is already unlocked, nothing happens.
        /// </summary>
        public Task UnlockResourcesAsync(object owner, params Resource[] resources) => UnlockResourcesAsync(owner, (IReadOnlyList<Resource>)resources);

        /// <summary>
        /// Unlocks the given resources. If a resource is already unlocked, nothing happens.
        /// </summary>
        public Task UnlockResourcesAsync(object owner, IReadOnlyList<Resource> resources) =>
            engine.EnqueueTask(c => UnlockResources(c, owner, resources));

        public Task UnlockAllResourcesAsync(object owner) => engine.EnqueueTask(c => UnlockResources(c, owner, null));

        /// <summary>
        /// The formatted command carries the group's integer value; a first parsed reply value
        /// above zero yields true.
        /// </summary>
        private Task<bool> LockStateCoreAsync(string command, Resource resource) =>
            engine.EnqueueTask(c => c.Exec(command.Format((int)resource.ResourceGroup)).ParseResult()[0].ParseInt() > 0);

        /// <summary>
        /// Unlocks the given resources. If a resource is already unlocked, nothing happens.
        /// </summary>
        private void UnlockResources(IEngineClient client, object owner, IReadOnlyList<Resource> resources)
        {
            bool all = false;
            if (resources == null)
            {
                resources = AllResources;
                all = true;
            }

            IReadOnlyList<Resource> unlocked;
            lock (lockedResources)
            {
                var toUnlock = resources.Intersect(lockedResources.Keys, ResourceComparer.Default).ToArray();
                foreach (var resource in toUnlock)
                {
                    // Removing an owner that does not hold the resource does nothing.
                    lockedResources[resource].Remove(owner);
                }

                // Scans the whole table, not only the requested resources, so any entry left with
                // no owners is dropped; e.g. A held by X and Y: X unlocking keeps A and sends
                // nothing, Y unlocking then removes A and sends its unlock.
                var toRemove = lockedResources.Where(x => !x.Value.Any()).ToArray();
                foreach (var x in toRemove)
                {
                    lockedResources.Remove(x.Key);
                }

                unlocked = toRemove.Select(x => x.Key).ToArray();
                // The callback fires only when at least one resource lost its last owner.
                if (unlocked.Any())
                {
                    anyResourceLockedChangedAction(lockedResources.Any());
                }
            }

            if (all)
            {
                // unlock(all) is sent whatever the table held, even if other owners still have
                // entries for some resources.
                client.Exec($"sys:res:unlock(all)");
            }
            else
            {
                // Only resources that lost their last owner are unlocked, sorted by group then
                // index like the lock commands.
                client.Exec(unlocked
                                  .OrderBy(x => x.ResourceGroup)
                                  .ThenBy(x => x.ResourceIndex)
                                  .Select(x => $"sys:res:unlock({(int)x.ResourceGroup}, {x.ResourceIndex})")
                                  .ToArray());
            }
        }

        private void OnOffline(object sender, EventArgs e)
        {
            lock (lockedResources)
            {
                lockedResources.Clear();
                // Reported as false right away since the table is now empty.
                anyResourceLockedChangedAction(false);
            }
        }

        /// <summary>
        /// One resource per ResourceGroup value, each with index 1.
        /// </summary>
        private static IReadOnlyList<Resource> AllResources { get; } = Enum.GetValues(typeof(ResourceGroup))
                                                                           .Cast<ResourceGroup>()
                                                                           .Select(x => new Resource(x, 1))
                                                                           .ToArray();

        private class ResourceComparer : IEqualityComparer<Resource>
        {
            public static readonly ResourceComparer Default = new ResourceComparer();

            public bool Equals(Resource x, Resource y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x is null || y is null)
                {
                    return false;
                }

                // Two resources are equal when group and index match, whatever their instances;
                // GetHashCode uses the same tuple to stay consistent.
                return (x.ResourceGroup, x.ResourceIndex) == (y.ResourceGroup, y.ResourceIndex);
            }

            public int GetHashCode(Resource obj) => (obj.ResourceGroup, obj.ResourceIndex).GetHashCode();
        }
    }
}
