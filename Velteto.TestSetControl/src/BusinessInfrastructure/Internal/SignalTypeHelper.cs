/*
 * Maps Voltage to the command token "v" and every other signal type to "i".
 */
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class SignalTypeHelper
    {
        public static string ToCmd(this SignalType signalType) => signalType == SignalType.Voltage ? "v" : "i";
    }
}
