using System;
using Newtonsoft.Json.Linq;

namespace Velteto.DomainComposition.Json
{
    /// <summary>
    /// Brings a document older than <paramref name="Version"/> up to that version. Migrate changes the root's JSON in
    /// place and returns false when the document cannot be migrated; the document is then refused.
    /// </summary>
    public sealed record MigrationStep(Version Version, Func<JObject, bool> Migrate);
}
