using System.Collections.Generic;
using System.Linq;

namespace Velteto.DomainComposition.Json
{
    /// <summary>
    /// Collects the migration steps for a <see cref="DomainSerializer"/>.
    /// </summary>
    public sealed class DomainMigrationBuilder
    {
        private readonly List<MigrationStep> steps = [];

        public DomainMigrationBuilder AddMigrationStep(MigrationStep step)
        {
            steps.Add(step);
            return this;
        }

        /// <summary>
        /// The steps ordered by version, the order in which they run.
        /// </summary>
        public IReadOnlyList<MigrationStep> Build() => steps.OrderBy(x => x.Version).ToArray();
    }
}
