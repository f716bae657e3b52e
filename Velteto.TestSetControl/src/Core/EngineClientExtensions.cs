/*
 * Lets commands be passed to Exec one by one; they go on as a read-only list, with null as the
 * second argument.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.Core
{

    public static class EngineClientExtensions
    {

        public static string[] Exec(this IEngineClient engineClient, params string[] commands)
        {
            return engineClient.Exec((IReadOnlyList<string>)commands, null);
        }
    }
}
