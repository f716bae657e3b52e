/*
 * Holds the fixed description of one binary input or output: an id, its module, group, IO and
 * bitmask indexes, a Resource and whether it is virtual; every value is set once in the
 * constructor and is read-only afterwards.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class BinaryIO
    {
        /// <summary>
        /// Positional callers must pass groupIndex before ioIndex.
        /// </summary>
        public BinaryIO(
            int id,
            int moduleIndex,
            int groupIndex,
            int ioIndex,
            int bitmaskIndex,
            Resource resource,
            bool isVirtual)
        {
            this.Id = id;
            this.ModuleIndex = moduleIndex;
            this.IOIndex = ioIndex;
            this.GroupIndex = groupIndex;
            this.BitmaskIndex = bitmaskIndex;
            this.Resource = resource;
            this.IsVirtual = isVirtual;
        }

        public int Id { get; }

        public int ModuleIndex { get; }

        public int GroupIndex { get; }

        public int IOIndex { get; }

        public int BitmaskIndex { get; }

        public Resource Resource { get; }

        public bool IsVirtual { get; }
    }
}
