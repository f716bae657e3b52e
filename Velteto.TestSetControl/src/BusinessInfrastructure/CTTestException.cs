/*
 * Defines an exception that carries a CTTestError code, and four immutable result holders for
 * winding resistance, burden, ratio and knee-point measurements. The exception keeps the error
 * value beside the usual message and inner exception, so callers can branch on Error instead of
 * parsing text. The result classes only store the values passed to their constructors. None of
 * them computes or checks anything, so a derived figure such as WindingResistance is taken as
 * given.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class CTTestException : Exception
    {
        /// <summary>
        /// Message and inner exception are optional, and a null message lets Exception fall back to
        /// its default text. Error is always set.
        /// </summary>
        public CTTestException(CTTestError error, string message = null, Exception innerException = null)
            : base(message, innerException)
        {
            Error = error;
        }

        public CTTestError Error { get; }
    }

    public sealed class WindingResistanceResult
    {
        /// <summary>
        /// Every property is fixed once the constructor runs, because none has a setter.
        /// </summary>
        public WindingResistanceResult(double iInjected, double iMeasured, double vMeasured, double windingResistance)
        {
            IInjected = iInjected;
            IMeasured = iMeasured;
            VMeasured = vMeasured;
            WindingResistance = windingResistance;
        }

        public double IInjected { get; }
        public double IMeasured { get; }
        public double VMeasured { get; }
        public double WindingResistance { get; }
    }

    public sealed class BurdenResult
    {
        public BurdenResult(double burden, double cosPhi, double vMeasured, double iMeasured)
        {
            Burden = burden;
            CosPhi = cosPhi;
            VMeasured = vMeasured;
            IMeasured = iMeasured;
        }

        public double Burden { get; }
        public double CosPhi { get; }
        public double VMeasured { get; }
        public double IMeasured { get; }
    }

    public sealed class RatioResult
    {
        public RatioResult(double iSecCalculated, double phase, double ratioDeviation, double vSecMeasured, double vPrimMeasured)
        {
            ISecCalculated = iSecCalculated;
            Phase = phase;
            RatioDeviation = ratioDeviation;
            VSecMeasured = vSecMeasured;
            VPrimMeasured = vPrimMeasured;
        }

        public double ISecCalculated { get; }
        public double Phase { get; }
        public double RatioDeviation { get; }
        public double VSecMeasured { get; }
        public double VPrimMeasured { get; }
    }

    public sealed class KneePointResult
    {
        public KneePointResult(double vKneePoint, double iKneePoint)
        {
            VKneePoint = vKneePoint;
            IKneePoint = iKneePoint;
        }

        public double VKneePoint { get; }
        public double IKneePoint { get; }
    }
}
