/*
 * Builds the GOOSE configuration XML document from a GooseConfig, shaped by the requested
 * GooseVersion. The static entry point creates a private Serializer that holds the version. The
 * Serializer writes the root element, then one element per subscription and per simulation, each
 * made of a shared header, a recursive data set and a trailing data set name. Version 1.0 puts a
 * single Ethernet adapter at the root, while later versions put one in each GOOSE header and also
 * emit default values. Extension methods at the bottom turn addresses and value types into
 * document text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseFunction;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseFunction
{
	internal static class GooseSerializer
	{
		public static XDocument Serialize(GooseConfig config, GooseVersion version)
		{
			return new Serializer(version).Serialize(config);
		}

		private class Serializer
		{
			private static readonly XNamespace XsiNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");

			private static readonly XNamespace XsdNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema");

			/// <summary>
			/// Set once per Serializer and read by every create method to pick version-specific
			/// elements.
			/// </summary>
			private GooseVersion Version { get; }

			public Serializer(GooseVersion version)
			{
				Version = version;
			}

			public XDocument Serialize(GooseConfig config)
			{
				int? adapterToUse = null;

				// V1.0 writes the adapter once at the root, so all GOOSEs must share it. For
				// example, adapters 1, 1 and 2 reduce to {1, 2} and throw.
				if (Version == GooseVersion.V1_0)
				{
					int[] ethernetAdapters =
						(from x in config.Subscriptions.Concat<GooseData>(config.Simulations) select x.Info.EthernetAdapter).Distinct()
						.ToArray();

					if (ethernetAdapters.Length > 1)
					{
						throw new ArgumentException("GOOSE config V1 requires that all GOOSEs use the same Ethernet Adapter.");
					}

					// With no subscriptions or simulations at all, adapter 1 is written.
					adapterToUse = ethernetAdapters.Any() ? ethernetAdapters[0] : 1;
				}

				// Entries not needed for this version are null and get filtered out before the
				// root is built. Version text is "2.1" only for V2_1; any other version writes
				// "1.0".
				return new XDocument(
					new XElement("GOOSEConfig",
						new object[]
						{
							new XAttribute(XNamespace.Xmlns + "xsi", XsiNamespace),
							new XAttribute(XNamespace.Xmlns + "xsd", XsdNamespace),
							new XElement("Version", Version == GooseVersion.V2_1 ? "2.1" : "1.0"),
							adapterToUse.HasValue ? new XElement("EthernetAdapter", adapterToUse) : null,
							new XElement("GeneralSimulationFlag", config.GeneralSimulationFlag ? 1 : 0),
							new XElement("GOOSESubscriptions", config.Subscriptions.Select(CreateSubscription)),
							new XElement("GOOSESimulations", config.Simulations.Select(CreateSimulation))
						}.Where(x => !(x is null)).ToArray()));
			}

			/// <summary>
			/// Child order is header, then data set, then the data set name last.
			/// </summary>
			private XElement CreateSubscription(GooseSubscription subscription)
			{
				return new XElement(
					"GOOSESubscription",
					CreateGooseDataHeader(subscription).Concat(
						CreateInputDataSet(subscription).Concat(
							CreateGooseDataHeader2(subscription))).ToArray());
			}

			/// <summary>
			/// Simulations insert VLAN, configuration revision and repetition timing between the
			/// header and the data set; the repetition multiplier is always written as 2.
			/// </summary>
			private XElement CreateSimulation(GooseSimulation simulation)
			{
				return new XElement(
					"GOOSESimulation",
					CreateGooseDataHeader(simulation).Concat(
						new object[]
						{
							new XElement("VLAN", new object[]
							{
								new XElement("ID", simulation.Info.DestinationAddress.VirtualLanId),
								new XElement("Priority", simulation.Info.DestinationAddress.VirtualLanPriority)
							}),
							new XElement("ConfigurationRevision", simulation.Info.ConfigurationRevision),
							new XElement("Repetition", new object[]
							{
								new XElement("Initial", simulation.Info.MinTime),
								new XElement("Multiplier", 2),
								new XElement("Final", simulation.Info.MaxTime)
							})
						}).Concat(CreateOutputDataSet(simulation).Concat(CreateGooseDataHeader2(simulation))).ToArray());
			}

			/// <summary>
			/// The address uses the MAC when it is non-null, and otherwise the IP, split into IPv4
			/// or IPv6 by AddressFamily. The per-GOOSE adapter relies on enum ordering (any version
			/// above V1_0) and is filtered out when null.
			/// </summary>
			private object[] CreateGooseDataHeader(GooseData gooseData)
			{
				return
					new object[]
					{
						new XAttribute("Enable", gooseData.IsEnabled),
						new XElement("SimulateFlag", (int)gooseData.SimulateFlag),
						new XElement("Address", gooseData.Info.DestinationAddress.MacAddress != null ? new XElement("MACAddress", gooseData.Info.DestinationAddress.MacAddress.Format()) : new XElement("IPAddress", new XElement("Address", gooseData.Info.DestinationAddress.IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork ? new XElement("IPv4Address", gooseData.Info.DestinationAddress.IPAddress.Format()) : new XElement("IPv6Address", gooseData.Info.DestinationAddress.IPAddress.Format())))),
						Version > GooseVersion.V1_0 ? new XElement("EthernetAdapter", gooseData.Info.EthernetAdapter) : null,
						new XElement("ApplicationID", gooseData.Info.DestinationAddress.ApplicationId),
						new XElement("GOOSEID", gooseData.Info.GooseId),
						new XElement("GOOSEControlBlockReference", gooseData.Info.GooseControlBlockReference),
					}.Where(x => !(x is null)).ToArray();
			}

			private static object[] CreateGooseDataHeader2(GooseData gooseData)
			{
				return
					new object[]
					{
						new XElement("DataSetName", gooseData.Info.DataSetReference)
					};
			}

			private object[] CreateInputDataSet(GooseSubscription gooseData)
			{
				return
					new object[]
					{
						new XElement("DataSet", gooseData.DataSetItems.Select(CreateInputDataSetItem))
					};
			}

			private object[] CreateOutputDataSet(GooseSimulation gooseData)
			{
				return
					new object[]
					{
						new XElement("DataSet", gooseData.DataSetItems.Select(CreateOutputDataSetItem))
					};
			}

			/// <summary>
			/// Nested items are built recursively first, then appended in this order: child items,
			/// a CMCMappings element (only if there are mappings), then the length, default and
			/// enum data.
			/// </summary>
			private XElement CreateInputDataSetItem(InputDataSetItem item)
			{
				var children = item.Children.Select(CreateInputDataSetItem).ToArray();
				var result = CreateDataSetItemCore(item);

				foreach (var child in children)
				{
					result.Add(child);
				}

				if (item.CmcMappings.Any())
				{
					result.Add(new XElement("CMCMappings", item.CmcMappings.Select(CreateInputCmcMapping)));
				}

				AddDataSetItemData(result, item);

				return result;
			}

			private XElement CreateOutputDataSetItem(OutputDataSetItem item)
			{
				var children = item.Children.Select(CreateOutputDataSetItem).ToArray();
				var result = CreateDataSetItemCore(item);

				foreach (var child in children)
				{
					result.Add(child);
				}

				if (item.CmcMappings.Any())
				{
					result.Add(new XElement("CMCMappings", item.CmcMappings.Select(CreateOutputCmcMapping)));
				}

				AddDataSetItemData(result, item);

				return result;
			}

			/// <summary>
			/// The xsi:type is GOOSEEnum whenever an enum type is set; otherwise it comes from
			/// Format, which throws for unlisted value types and aborts the whole document.
			/// </summary>
			private static XElement CreateDataSetItemCore(DataSetItem item)
			{
				return new XElement(
					"Item",
					new XAttribute(XsiNamespace + "type", item.EnumType != null ? "GOOSEEnum" : item.DataValueType.Format()),
					new XAttribute("Name", item.Name));
			}

			/// <summary>
			/// Length is written only for bit strings, and Default only outside V1.0 and when
			/// non-null. Each enum entry becomes a Values element whose Name holds the entry's
			/// Value and whose Value holds its Key.
			/// </summary>
			private void AddDataSetItemData(XElement dataSetItemElement, DataSetItem item)
			{
				if (item.DataValueType == DataValueType.BitString)
				{
					dataSetItemElement.Add(new XElement("Length", item.Length));
				}

				if (Version != GooseVersion.V1_0 && item.DefaultValue != null)
				{
					dataSetItemElement.Add(new XElement("Default", FormatDefaultValue(item.DefaultValue)));
				}

				if (item.EnumType != null)
				{
					dataSetItemElement.Add(new XElement("EnumName", item.EnumType.EnumName));
					
					foreach (var entry in item.EnumType.EnumList)
					{
						dataSetItemElement.Add(new XElement("Values", new object[]
						{
							new XElement("Name", entry.Value),
							new XElement("Value", entry.Key)
						}));
					}
				}
			}

			private static XElement CreateInputCmcMapping(InputCmcMapping mapping)
			{
				var binaryInput = (BinaryInput)(object)mapping.BinaryInput;

				// Inputs are numbered from 1 with 24 per module. For example, ModuleIndex 2 and
				// BitmaskIndex 3 give 1*24+3+1 = 28.
				var ioNumber = (uint)((binaryInput.ModuleIndex - 1) * 24 + binaryInput.BitmaskIndex + 1);

				return CreateCmcMappingCore(mapping, ioNumber);
			}

			private static XElement CreateOutputCmcMapping(OutputCmcMapping mapping)
			{
				var binaryOutput = (BinaryOutput)(object)mapping.BinaryOutput;

				// When FirstVirtualModuleIndex is 2, numbering uses 24 per module. Otherwise
				// modules 1 and 2 use 10 each (module 2, bit 9 gives 20), and higher modules
				// continue at 24 per module counted from module 2 (module 3, bit 0 gives 25).
				var ioNumber = (uint)(binaryOutput.FirstVirtualModuleIndex == 2 ? (binaryOutput.ModuleIndex - 1) * 24 + binaryOutput.BitmaskIndex + 1 : binaryOutput.ModuleIndex <= 2 ? (binaryOutput.ModuleIndex - 1) * 10 + binaryOutput.BitmaskIndex + 1 : (binaryOutput.ModuleIndex - 2) * 24 + binaryOutput.BitmaskIndex + 1);

				return CreateCmcMappingCore(mapping, ioNumber);
			}

			private static XElement CreateCmcMappingCore(CmcMapping mapping, uint ioNumber)
			{
				return new XElement(
					"CMCMapping",
					new XAttribute("Name", ""),
					new XElement("IONumber", ioNumber),
					new XElement("Bit", mapping.Bit),
					new XElement("Value", mapping.Value),
					new XElement("Inverted", mapping.Inverted));
			}

			/// <summary>
			/// Byte arrays become contiguous uppercase hex, so {0x0A, 0xFF} goes from "0A-FF" to
			/// "0AFF". Any other value is passed to XElement unchanged.
			/// </summary>
			private static object FormatDefaultValue(object defaultValue)
			{
				if (defaultValue is byte[] byteArray)
				{
					return BitConverter.ToString(byteArray).Replace("-", "");
				}

				return defaultValue;
			}
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits joined by dashes, so bytes 0x01 and 0x0C
		/// give "01-0C".
		/// </summary>
		private static string Format(this PhysicalAddress physicalAddress)
		{
			return string.Join(
				"-",
				physicalAddress.GetAddressBytes().Select(
					x => x.ToString("X2", CultureInfo.InvariantCulture)).ToArray());
		}

		private static string Format(this IPAddress ipAddress)
		{
			return ipAddress.ToString();
		}

		/// <summary>
		/// Maps each supported value type to the xsi:type name written on data set items.
		/// </summary>
		private static string Format(this DataValueType valueType)
		{
			switch (valueType)
			{
				case DataValueType.Struct:
					return "GOOSEStructure";
				case DataValueType.Boolean:
					return "GOOSEBoolean";
				case DataValueType.BitString:
					return "GOOSEBitString";
				case DataValueType.Integer:
					return "GOOSEInteger";
				case DataValueType.Unsigned:
					return "GOOSEUnsigned";
				case DataValueType.Float:
					return "GOOSEFloatingPointData";
				case DataValueType.VisibleString:
					return "GOOSEVisibleString";
				case DataValueType.OctetString:
					return "GOOSEOctetString";
				case DataValueType.UtcTime:
					return "GOOSEUTCTime";
				default:
					throw new NotSupportedException();
			}
		}
	}
}
