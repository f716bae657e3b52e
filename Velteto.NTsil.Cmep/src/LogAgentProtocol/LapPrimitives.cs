namespace Velteto.NTsil.Cmep.LogAgentProtocol;

using Velteto.NTsil.Cmep.Engine;

internal class LapPrimitives
{
    private static readonly System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

    public static byte[] GetBytes(string value) => encoding.GetBytes(value);
    public static string ReadString(byte[] source) => encoding.GetString(source);

    /// <summary>
    /// What a request parameter takes on the wire; a string goes out after its 4-byte length.
    /// </summary>
    public static int GetByteCount(object value)
    {
        if (value is string str)
            return sizeof(int) + encoding.GetByteCount(str);
        return BinaryPrimitives.GetByteCount(value);
    }

    public static byte[] GetBytes(object value)
    {
        if (value is string str)
            return GetBytes(str);
        return BinaryPrimitives.GetBytesBigEndian(value);
    }
}
