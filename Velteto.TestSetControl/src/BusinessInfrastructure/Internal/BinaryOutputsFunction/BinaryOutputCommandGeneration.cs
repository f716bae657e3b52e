using System.Collections.Generic;
using System.Linq;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Methods that build actual engine request command strings from <see cref="T:Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction.BinaryOutputCommand"/>.
    /// </summary>
    internal static class BinaryOutputCommandGeneration
    {
        /// <summary>
        /// Builds engine command strings from a list of <see cref="BinaryOutputCommand"/>s.
        /// </summary>
        /// <param name="commands">The commands.</param>
        /// <returns>The engine commands.</returns>
        public static IReadOnlyList<string> BuildCommands(IReadOnlyList<BinaryOutputCommand> commands)
        {
            List<string> engineCommands = new List<string>();
            foreach (var c in commands)
            {
                switch (c)
                {
                    case BinaryOutputSetCommand cmd:
                        engineCommands.AddRange(BuildBinaryOutputSetCommand(cmd));
                        break;
                }
            }
            // Command kinds other than BinaryOutputSetCommand are passed over and produce no
            // string.
            return engineCommands.ToArray();
        }

        /// <summary>
        /// Builds engine commands for <see cref="BinaryOutputSetCommand"/>.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>The engine commands.</returns>
        private static IReadOnlyList<string> BuildBinaryOutputSetCommand(BinaryOutputSetCommand command)
        {
            var onOffCmd = command.IsClosed ? "out:bin({0}):on({1})" : "out:bin({0}):off({1})";
            // One engine command per module, so outputs on the same module are switched together;
            // the device numbers bits from 1, hence BitmaskIndex + 1 (index 0 becomes 1).
            var engineCommands = command.BinaryOutputs
                .Cast<BinaryOutput>().ToArray()
                .GroupBy(b => b.ModuleIndex)
                .Select(g => SC.Format(onOffCmd, g.Key, string.Join(",", g.Select(b => b.BitmaskIndex + 1))))
                .ToArray();

            return engineCommands;
        }
    }
}
