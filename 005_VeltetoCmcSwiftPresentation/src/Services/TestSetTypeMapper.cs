using System;
using System.Linq;
using static Velteto.TestSetControl.Core.TestSetType;

namespace Velteto.CmcSwift.Presentation.Services
{
    public static class TestSetTypeMapper
    {
        /// <summary>
        /// The list of models the app accepts. IsSupported reads only this array, while FromTsc and
        /// ToTsc keep their own switch arms.
        /// </summary>
        private static readonly Velteto.TestSetControl.Core.TestSetType[] supportedTestSets = {
            Cmc256_6, Cmc353_32, Cmc356_32, Cmc256Plus_12_, Cmc356_42, Cmc356_60 };

        public static bool IsSupported(this Velteto.TestSetControl.Core.TestSetType testSetType) =>
            supportedTestSets.Any(x => testSetType == x);

        public static Velteto.CmcSwift.Domain.Core.TestSetType FromTsc(this Velteto.TestSetControl.Core.TestSetType testSetType)
        {
            // Only the six models in supportedTestSets map; any other value throws
            // NotSupportedException, so call IsSupported first. A model added to supportedTestSets
            // needs an arm here and in ToTsc.
            return testSetType switch
            {
                Cmc256_6 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256_6,
                Cmc256Plus_12_ => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256Plus_12,
                Cmc353_32 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc353_32,
                Cmc356_60 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_60,
                Cmc356_32 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_32,
                Cmc356_42 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_42,
                _ => throw new NotSupportedException(testSetType.ToString())
            };
        }

        public static Velteto.TestSetControl.Core.TestSetType ToTsc(this Velteto.CmcSwift.Domain.Core.TestSetType testSetType)
        {
            // Inverse of FromTsc: a mapping changed in one method must be changed in the other, or
            // a round trip returns a different model.
            return testSetType switch
            {
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256_6 => Cmc256_6,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256Plus_12 => Cmc256Plus_12_,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc353_32 => Cmc353_32,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_60 => Cmc356_60,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_32 => Cmc356_32,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356_42 => Cmc356_42,
                _ => throw new NotSupportedException(testSetType.ToString())
            };
        }
    }
}
