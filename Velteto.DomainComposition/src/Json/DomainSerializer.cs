using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Velteto.DomainComposition.Json
{
    /// <summary>
    /// Writes a <see cref="Root"/> as JSON, <c>{ "Version": ..., "Root": ... }</c>, and reads it back. Objects
    /// referenced more than once are written once and stay shared; type names are written where the declared type
    /// differs and on reading only the known types are accepted. Reading runs the migration steps whose version is
    /// newer than the document's and refuses the document when one of them fails, then calls
    /// <see cref="Root.CreationFinished"/>.
    /// </summary>
    public sealed class DomainSerializer
    {
        private const string VersionName = "Version";
        private const string RootName = "Root";
        private readonly IReadOnlyList<MigrationStep> migrationSteps;
        private readonly JsonSerializer serializer;

        public DomainSerializer(Version version, IReadOnlyList<Type> knownTypes, IReadOnlyList<MigrationStep> migrationSteps)
        {
            Version = version ?? throw new ArgumentNullException(nameof(version));
            this.migrationSteps = migrationSteps ?? throw new ArgumentNullException(nameof(migrationSteps));
            serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new KnownTypesBinder(knownTypes ?? throw new ArgumentNullException(nameof(knownTypes))),
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            });
        }

        /// <summary>
        /// The version written with the root.
        /// </summary>
        public Version Version { get; }

        public void Serialize(Stream stream, Root root)
        {
            ArgumentNullException.ThrowIfNull(root, nameof(root));
            using var writer = new JsonTextWriter(new StreamWriter(stream, new UTF8Encoding(false), 4096, leaveOpen: true));
            writer.WriteStartObject();
            writer.WritePropertyName(VersionName);
            writer.WriteValue(Version.ToString());
            writer.WritePropertyName(RootName);
            serializer.Serialize(writer, root, root.GetType());
            writer.WriteEndObject();
        }

        /// <exception cref="NotSupportedException">The document is older than a migration step that cannot migrate it.</exception>
        /// <exception cref="JsonException">The document is no valid JSON or names a type that is not known.</exception>
        public T Deserialize<T>(Stream stream) where T : Root
        {
            JObject document;
            using (var reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8, true, 4096, leaveOpen: true)) { DateParseHandling = DateParseHandling.None })
            {
                document = JObject.Load(reader);
            }

            // A document without a version is older than every step.
            Version documentVersion = Version.TryParse((string?)document[VersionName], out Version? parsed) ? parsed : new Version(0, 0);
            JObject rootJson = document[RootName] as JObject ?? throw new JsonSerializationException("The document holds no root.");
            foreach (MigrationStep step in migrationSteps.Where(x => documentVersion < x.Version))
            {
                if (!step.Migrate(rootJson))
                {
                    throw new NotSupportedException($"The document version {documentVersion} is older than {step.Version} and cannot be migrated.");
                }
            }

            T root = rootJson.ToObject<T>(serializer) ?? throw new JsonSerializationException("The document holds no root.");
            root.CreationFinished();
            return root;
        }

        private sealed class KnownTypesBinder(IReadOnlyList<Type> knownTypes) : ISerializationBinder
        {
            /// <remarks>
            /// The type name comes without the version details of generic arguments, as it was written.
            /// </remarks>
            public Type BindToType(string? assemblyName, string typeName) =>
                knownTypes.FirstOrDefault(x => x.Assembly.GetName().Name == assemblyName &&
                    Regex.Replace(x.FullName!, @", (Version|Culture|PublicKeyToken)=[^,\]]+", "") == typeName)
                ?? throw new JsonSerializationException($"The type {typeName}, {assemblyName} is not a known type.");

            public void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
            {
                assemblyName = serializedType.Assembly.GetName().Name;
                typeName = serializedType.FullName;
            }
        }
    }
}
