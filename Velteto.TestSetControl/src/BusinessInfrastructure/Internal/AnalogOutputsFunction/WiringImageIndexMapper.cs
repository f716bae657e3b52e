/*
 * Maps an amplifier configuration uid and its amplifier names, joined with commas in order, to a
 * wiring image index. It is used when the device reply carries no wiring_id. Some uids map
 * differently depending on the names, and others ignore the names.
 */
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction {
    static class WiringImageIndexMapper {
        public static int GetWiringImageIndex(string uid, IReadOnlyList<string> ampNames) {
            // The tuple switch takes the first matching case, so for a uid listed both ways the
            // exact name list is tried before its wildcard. ("3IiA0iB0par3", "THR1CVA,THR1CVA")
            // gives 1511, and the same uid with any other names gives 1516. The joined names must
            // match exactly, so the order of the names matters.
            switch ((uid, string.Join(",", ampNames))) {
                case ("3IiB0std", "THR1CVA"): return 2503;
                case ("1IiB0par1", "THR1CVA"): return 2505;
                case ("1IiB0ser12", "THR1CVA"): return 2506;
                case ("3IiB0std", "THR1CA"): return 2507;
                case ("1IiB0ser12", "THR1CA"): return 2508;
                case ("1IiB0par1", "THR1CA"): return 2509;

                case ("3IiA0iB0par3", "THR1CVA,THR1CVA"): return 1511;
                case ("1IiA0iB0par1", "THR1CVA,THR1CVA"): return 1514;
                case ("3IiA0iB0par3", _): return 1516;
                case ("1IiA0iB0par1", _): return 1517;
                case ("3IiB0iC0par3", "THR1CVA,THR1CA"): return 2518;
                case ("1IiB0iC0par1", "THR1CVA,THR1CA"): return 2519;

                case ("3IiA0iB0iC0par3", "THR1CVA,THR1CVA,THR1CA"): return 1520;
                case ("1IiA0iB0iC0par1", "THR1CVA,THR1CVA,THR1CA"): return 1521;
                case ("3IiB0iC0par3", _): return 2523;
                case ("3IiA0iB0iC0par3", _): return 1525;
                case ("1IiA0iB0iC0par1", _): return 1526;
                case ("1IiB0iC0par1", _): return 2527;

                case ("3ViA0std", _): return 1002;
                case ("3ViB0std", _): return 2002;
                case ("1ViA0par1", _): return 1003;
                case ("1ViB0par1", _): return 2003;
                case ("1ViA0ser12", _): return 1004;
                case ("1ViB0ser12", _): return 2004;
                case ("1ViA1std", _): return 1006;
                case ("2ViA0iA1ser2", _): return 1007;
                case ("3ViA0iB0ser3", _): return 1008;
                case ("3ViA0iB0par3", _): return 1009;
                case ("1IiA1std", _): return 1501;
                case ("3IiA0std", _): return 1503;
                case ("1IiA0par1", _): return 1505;
                case ("1IiA0ser12", _): return 1506;
                case ("3IiC0std", _): return 3507;
                case ("1IiC0ser12", _): return 3508;
                case ("1IiC0par1", _): return 3509;

                case ("3IiA0iB0ser3", _): return 1512;
                case ("1IiA0iB0ser4", _): return 1513;
                case ("1IiB0iC0ser4", _): return 2524;
                case ("3IiB0iC0ser3", _): return 2528;

                // Any pair not listed throws NotSupportedException naming the uid and the joined
                // names. This includes name-specific uids such as 3IiB0std with other names. The
                // exception passes out through ParseAmplifierConfigurations.
                default:
                    throw new NotSupportedException($"Amp cfg ID: {(uid, string.Join(",", ampNames))}");
            }
        }
    }
}
