/*
 * Turns a device options string into a read-only set of hardware options. The text must contain
 * exactly one '-'. Each character before it maps to one analog output option. The first four
 * characters after it give, in order, the net board version digit, analog or binary inputs, DC
 * inputs and precision. Each private parser returns null for a character it does not know, and
 * TryParse returns false at the first null. Only a fully parsed string reaches the private
 * constructor, which keeps the original text as given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Device options.
    /// </summary>
    public class DeviceOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceOptions"/> class.
        /// </summary>
        /// <param name="optionsText">Options text.</param>
        /// <param name="analogOutputs">Analog outputs.</param>
        /// <param name="netBoard">Net Board version.</param>
        /// <param name="analogInputs">Analog/Binary Inputs.</param>
        /// <param name="dcInputs">DC Inputs.</param>
        /// <param name="precision">Precision.</param>
        private DeviceOptions(string optionsText, IReadOnlyList<AnalogOutputOption> analogOutputs, NetBoardVersion netBoard, AnalogInputsOption analogInputs, DCInputsOption dcInputs, PrecisionOption precision)
        {
            OptionsText = optionsText;
            AnalogOutputs = analogOutputs;
            NetBoard = netBoard;
            AnalogInputs = analogInputs;
            DCInputs = dcInputs;
            Precision = precision;
        }

        /// <summary>
        /// Gets the options text.
        /// </summary>
        public string OptionsText { get; }

        /// <summary>
        /// Gets the analog outputs.
        /// </summary>
        public IReadOnlyList<AnalogOutputOption> AnalogOutputs { get; }

        /// <summary>
        /// Gets the Net Board version.
        /// </summary>
        public NetBoardVersion NetBoard { get; }

        /// <summary>
        /// Gets the Analog/Binary Inputs.
        /// </summary>
        public AnalogInputsOption AnalogInputs { get; }

        /// <summary>
        /// Gets the DC Inputs.
        /// </summary>
        public DCInputsOption DCInputs { get; }

        /// <summary>
        /// Gets the precision.
        /// </summary>
        public PrecisionOption Precision { get; }

        /// <summary>
        /// Tries to parse <see cref="DeviceOptions"/> from string.
        /// </summary>
        public static bool TryParse(string optionsText,
            [NotNullWhen(true)]
            out DeviceOptions? deviceOptions)
        {
            // Cleared first so that every false return leaves the out value null, as the
            // NotNullWhen attribute promises.
            deviceOptions = null;

            if (string.IsNullOrEmpty(optionsText))
            {
                return false;
            }

            // No dash or more than one dash gives a length other than 2 and fails; for example,
            // "UV-nBXE" splits into "UV" and "nBXE".
            var splitOptionsText = optionsText.Split('-');
            if (splitOptionsText.Length != 2)
            {
                return false;
            }

            var otherOptions = splitOptionsText[1];
            // Only the first four characters after the dash are read, so anything after them is
            // ignored: "nBXE99" parses the same as "nBXE".
            if (otherOptions.Length < 4)
            {
                return false;
            }

            // One option is produced per character, in order: "UV" gives Convertible4 then
            // Voltage3Convertible1. An empty part before the dash gives zero analog outputs and
            // still passes.
            var analogOptions = splitOptionsText[0].Select(ParseAnalogOutputOption).ToArray();
            if (analogOptions.Any(x => !x.HasValue))
            {
                return false;
            }

            // The check above has already rejected every null entry, so unwrapping each value here
            // cannot throw.
            var analogs = analogOptions.Select(x => x!.Value).ToArray();

            // Only one character is passed, so the net board version is limited to a single
            // decimal digit.
            var netBoardOption = ParseNetBoard(otherOptions[0].ToString());
            if (!netBoardOption.HasValue)
            {
                return false;
            }

            var analogInputsOption = ParseAnalogInputsOption(otherOptions[1]);
            if (!analogInputsOption.HasValue)
            {
                return false;
            }

            var dcInputsOption = ParseDCInputsOption(otherOptions[2]);
            if (!dcInputsOption.HasValue)
            {
                return false;
            }

            var precisionOption = ParsePrecisionOption(otherOptions[3]);
            if (!precisionOption.HasValue)
            {
                return false;
            }

            // The unsplit input is stored, including any characters beyond the fourth option.
            deviceOptions = new DeviceOptions(optionsText, analogs, netBoardOption.Value, analogInputsOption.Value, dcInputsOption.Value, precisionOption.Value);

            return true;
        }

        /// <summary>
        /// Matching is case-sensitive, so a lowercase letter returns null and makes TryParse fail.
        /// </summary>
        private static AnalogOutputOption? ParseAnalogOutputOption(char c)
        {
            switch (c)
            {
                case 'X': return AnalogOutputOption.None;
                case 'U': return AnalogOutputOption.Convertible4;
                case 'V': return AnalogOutputOption.Voltage3Convertible1;
                case 'S': return AnalogOutputOption.Convertible3;
                case 'H': return AnalogOutputOption.HighCurrent;
            }

            return null;
        }

        private static NetBoardVersion? ParseNetBoard(string version)
        {
            // NumberStyles.None rejects signs and whitespace, so only a plain digit gets past this
            // point.
            if (!int.TryParse(version, NumberStyles.None, CultureInfo.InvariantCulture, out var intVersion))
            {
                return null;
            }

            // The cast accepts any int, so IsDefined is the step that rejects digits with no
            // matching NetBoardVersion member.
            var netBoardOption = (NetBoardVersion)intVersion;
            if (!Enum.IsDefined(typeof(NetBoardVersion), netBoardOption))
            {
                return null;
            }

            return netBoardOption;
        }

        private static AnalogInputsOption? ParseAnalogInputsOption(char c)
        {
            switch (c)
            {
                case 'A': return AnalogInputsOption.AnalogInputs;
                case 'B': return AnalogInputsOption.BinaryInputs;
            }

            return null;
        }

        private static DCInputsOption? ParseDCInputsOption(char c)
        {
            switch (c)
            {
                case 'X': return DCInputsOption.None;
                case 'D': return DCInputsOption.DCInputs;
            }

            return null;
        }

        private static PrecisionOption? ParsePrecisionOption(char c)
        {
            switch (c)
            {
                case 'S': return PrecisionOption.Standard;
                case 'E': return PrecisionOption.Extended;
            }

            return null;
        }
    }
}
