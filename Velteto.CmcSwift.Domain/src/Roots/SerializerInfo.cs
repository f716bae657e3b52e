/*
 * Creates the domain serializer with a version of major.minor whose build and revision are 0.
 * KnownTypes is passed as the serializer's type list, and the migration holds a single step at
 * LastCompatibleVersion.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition.Json;
using Velteto.Quantities;

#endregion

namespace Velteto.CmcSwift.Domain.Roots
{
	public static class SerializerInfo
	{
		public static readonly Version LastCompatibleVersion = new Version(1, 0, 1977);

		/// <summary>
		/// Creates a new serializer with the specified major and minor version
		/// </summary>
		public static DomainSerializer CreateSerializer(int major, int minor)
		{
			var migration = new DomainMigrationBuilder()
				.AddMigrationStep(new MigrationStep(LastCompatibleVersion, x => false))
				.Build();

            // Example: CreateSerializer(2, 3) gives version 2.3.0.0.
            return new DomainSerializer(new Version(major, minor, 0, 0), KnownTypes, migration);
        }

        #region Types used to filter unknown types
        /// <summary>
        /// Closed generic types need one entry each: PolarityCheckValue&lt;Volt&gt; and
        /// PolarityCheckValue&lt;Ampere&gt; match the two kinds PolarityCheck builds, and any other
        /// T would be a type absent from this list.
        /// </summary>
        static IReadOnlyList<Type> KnownTypes { get; } = new[]
        {
            typeof(SystemSignal<Volt, VoltSqr3, Volt3>),
            typeof(SystemSignal<Ampere, Ampere, Ampere>),

            typeof(V3DirectSetting),
            typeof(I3DirectSetting),
            typeof(V1DirectSetting),
            typeof(I1DirectSetting),
            typeof(V3I3DirectSetting),
            typeof(V3BalancedSetting),
            typeof(I3BalancedSetting),
            typeof(V3I3BalancedSetting),
            typeof(V3FaultSetting),
            typeof(I3FaultSetting),
            typeof(V3I3FaultSetting),

            typeof(Quantity<Volt>),
            typeof(Quantity<Ampere>),
            typeof(PolarityCheckValue<Volt>),
            typeof(PolarityCheckValue<Ampere>)
        };
        #endregion
    }
}
