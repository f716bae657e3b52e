using System;

namespace Velteto.Quantities;

public static class QMath
{
    /// <summary>
    /// Decimal exponent of the value: 0.001 gives -3, 12.3 gives 1. Zero, NaN and infinity give 0. Log10 is rounded
    /// before the floor, so 0.01 computed as 0.0099999999999999 still gives -2.
    /// </summary>
    public static int Exponent(this double value)
    {
        if (value == 0 || !double.IsFinite(value))
        {
            return 0;
        }
        return (int)Math.Floor(Math.Round(Math.Log10(Math.Abs(value)), 10));
    }

    public static double ToDegree(this double radian) => radian * 180 / Math.PI;

    public static double ToRadian(this double degree) => degree * Math.PI / 180;

    /// <summary>
    /// Wraps an angle in degrees into (-180, 180]: 190 gives -170, -180 gives 180.
    /// </summary>
    public static double Degree180(this double degree)
    {
        double result = degree % 360;
        if (result > 180)
        {
            result -= 360;
        }
        else if (result <= -180)
        {
            result += 360;
        }
        return result;
    }

    /// <summary>
    /// Rounds to a multiple of the resolution (an absolute step, not significant digits) and drops the floating point
    /// noise that the multiplication leaves: 0.1 + 0.2 with resolution 0.1 gives 0.3.
    /// </summary>
    public static double RoundAbsolute(this double value, double resolution)
    {
        if (!(resolution > 0) || !double.IsFinite(resolution))
        {
            return value;
        }
        double rounded = Math.Round(value / resolution) * resolution;
        return Math.Round(rounded, Math.Clamp(6 - Exponent(resolution), 0, 15));
    }
}
