using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// End part of data settings configuration.
    /// </summary>
    public abstract class DataSetItem
    {
        /// <summary>
        /// This table maps each value type to the exact runtime type a default value must have.
        /// Struct maps to null, so any non-null default on a Struct item fails the type check.
        /// </summary>
        private readonly Dictionary<DataValueType, Type?> defaultValueTypes = new()
        {
            { DataValueType.Struct, null },
            { DataValueType.Boolean, typeof(bool) },
            { DataValueType.BitString, typeof(byte[]) },
            { DataValueType.Integer, typeof(int) },
            { DataValueType.Unsigned, typeof(uint) },
            { DataValueType.Float, typeof(float) },
            { DataValueType.VisibleString, typeof(string) },
            { DataValueType.OctetString, typeof(byte[]) },
            { DataValueType.UtcTime, typeof(DateTime) }
        };

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string? Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the data value.
        /// </summary>
        /// <value>
        /// The type of the data value.
        /// </value>
        public DataValueType DataValueType { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public uint? Length { get; set; }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public object? DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets enum parameters.
        /// </summary>
        /// <value>
        /// Enum type.
        /// </value>
        public EnumType? EnumType { get; set; }

        /// <summary>
        /// Validates the data set item.
        /// </summary>
        internal virtual void Validate()
        {
            // Enums must be integer-typed, whether or not a default value is set.
            if (EnumType is not null && DataValueType != DataValueType.Integer)
            {
                throw new TestSetException("Enum requires: DataValueType.Integer", null, Core.EngineErrorCode.GooseConfigError);
            }

            if (DefaultValue is not null)
            {
                if (EnumType is not null)
                {
                    // For enums, the default value must be a string, presumably a name from
                    // EnumList. Whether the name is actually in that list is not checked.
                    if (DefaultValue is not string)
                    {
                        throw new TestSetException("For Enums the DefaultValue must be string.", null, Core.EngineErrorCode.GooseConfigError);
                    }
                }
                else if (defaultValueTypes[DataValueType] != DefaultValue.GetType())
                {
                    // The runtime type must match exactly, with no conversion. For example, an int
                    // default on an Unsigned item fails because int is not uint.
                    throw new TestSetException($"For {DataValueType} the DefaultValue must be {defaultValueTypes[DataValueType]?.ToString() ?? "null"}", null, Core.EngineErrorCode.GooseConfigError);
                }
            }
        }
    }

    /// <summary>
    /// Enum type.
    /// </summary>
    public class EnumType
    {
        /// <summary>
        /// Gets the name of the enum.
        /// </summary>
        public string EnumName { get; }

        /// <summary>
        /// Gets the enum list.
        /// </summary>
        public IReadOnlyDictionary<long, string> EnumList { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumType"/> class.
        /// </summary>
        /// <param name="enumName">Name of the enum.</param>
        /// <param name="enumList">The enum list.</param>
        public EnumType(string enumName, IReadOnlyDictionary<long, string> enumList)
        {
            // Both arguments are required.
            EnumName = enumName ?? throw new ArgumentNullException(nameof(enumName));
            EnumList = enumList ?? throw new ArgumentNullException(nameof(enumList));
        }
    }
}
