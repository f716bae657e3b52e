/*
 * Base type for factor objects passed into unit conversions, with change notification.
 */
using System.Waf.Foundation;

namespace Velteto.Quantities;

public abstract class UnitFactor : Model
{
}
