/*
 * Translates test set models between the TestSetControl core enum and the CmcSwift domain enum
 * through extension methods. IsSupported checks a four-model allow-list, FromTsc maps into the
 * domain and ToTsc maps back. All three list the same models, and any value outside them throws
 * NotSupportedException.
 */
using System;
using System.Linq;
using static Velteto.TestSetControl.Core.TestSetType;

namespace Velteto.CmcSwift.Presentation.Services
{
    public static class TestSetTypeMapper
    {
        /// <summary>
        /// This is the allow-list IsSupported checks. Order does not matter because it is only
        /// tested for membership.
        /// </summary>
        private static readonly Velteto.TestSetControl.Core.TestSetType[] supportedTestSets = {
            Cmc353, Cmc356, Cmc256Plus, Cmc500 };

        /// <summary>
        /// Linear scan over four entries. For example, Cmc500 returns true and any model not listed
        /// returns false.
        /// </summary>
        public static bool IsSupported(this Velteto.TestSetControl.Core.TestSetType testSetType) =>
            supportedTestSets.Any(x => testSetType == x);

        public static Velteto.CmcSwift.Domain.Core.TestSetType FromTsc(this Velteto.TestSetControl.Core.TestSetType testSetType)
        {
            // Only the models in supportedTestSets map; any other value throws
            // NotSupportedException, so call IsSupported first. A model added to supportedTestSets
            // needs an arm here and in ToTsc.
            return testSetType switch
            {
                Cmc256Plus => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256Plus,
                Cmc353 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc353,
                Cmc356 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356,
                Cmc500 => Velteto.CmcSwift.Domain.Core.TestSetType.Cmc500,
                _ => throw new NotSupportedException(testSetType.ToString())
            };
        }

        /// <summary>
        /// Inverse of FromTsc: for the four listed models, ToTsc(FromTsc(x)) returns x. A domain
        /// value without an arm throws NotSupportedException carrying its name.
        /// </summary>
        public static Velteto.TestSetControl.Core.TestSetType ToTsc(this Velteto.CmcSwift.Domain.Core.TestSetType testSetType)
        {
            return testSetType switch
            {
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256Plus => Cmc256Plus,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc353 => Cmc353,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc356 => Cmc356,
                Velteto.CmcSwift.Domain.Core.TestSetType.Cmc500 => Cmc500,
                _ => throw new NotSupportedException(testSetType.ToString())
            };
        }
    }
}
