namespace Velteto.NTsil.Cmep.LogAgentProtocol;

using Velteto.NTsil.Cmep.Engine;

internal class LapPrimitives
{
    /// <summary>
    /// Non-ASCII characters become '?' when encoded, so such strings do not round-trip.
    /// </summary>
    private static readonly System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

    public static byte[] GetBytes(string value) => encoding.GetBytes(value);
    public static string ReadString(byte[] source) => encoding.GetString(source);

    public static int GetByteCount(object value)
    {
        if (value is string str)
            return encoding.GetByteCount(str);
        return BinaryPrimitives.GetByteCount(value);
    }

    /// <summary>
    /// Strings are written without a length prefix; other values are written big-endian.
    /// </summary>
    public static byte[] GetBytes(object value)
    {
        if (value is string str)
            return GetBytes(str);
        return BinaryPrimitives.GetBytesBigEndian(value);
    }
}
