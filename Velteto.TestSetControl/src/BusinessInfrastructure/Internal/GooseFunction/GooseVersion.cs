namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseFunction
{
    /// <summary>
    /// V1_0 is 0, so it is the default version.
    /// </summary>
    internal enum GooseVersion : int
    {
      V1_0 = 0,  // According IEC 61850-8-1 Ed.1 2004
      V2_1 = 1   // According IEC 61850-8-1 Ed.2 2011
    }
}
