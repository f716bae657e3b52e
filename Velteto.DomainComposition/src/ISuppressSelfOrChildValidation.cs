/*
 * Answers yes or no for a given ValidatableModel whether validation is suppressed.
 */
using System.Waf.Foundation;

namespace Velteto.DomainComposition;

public interface ISuppressSelfOrChildValidation
{
    bool SuppressSelfOrChildValidation(ValidatableModel item);
}
