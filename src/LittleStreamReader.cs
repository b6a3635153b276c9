using System;
using System.Buffers.Binary;
using System.Text;

/// <summary>
/// Reads the old packed save: little-endian 4-byte ints, 1-byte bools and strings as a 4-byte
/// byte length followed by UTF-8. A read past the end sets hasError and returns a default.
/// </summary>
public class LittleStreamReader
{
    readonly byte[] data;
    int pos;
    public bool hasError;

    public LittleStreamReader(ref byte[] bytes)
    {
        data = bytes;
    }

    bool Take(int count)
    {
        if (hasError || count < 0 || pos + count > data.Length)
        {
            hasError = true;
        }
        return !hasError;
    }

    public int ReadInt()
    {
        if (!Take(4)) return 0;
        int value = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos, 4));
        pos += 4;
        return value;
    }

    public bool ReadBool()
    {
        if (!Take(1)) return false;
        return data[pos++] != 0;
    }

    public string ReadString()
    {
        int length = ReadInt();
        if (!Take(length)) return string.Empty;
        string value = Encoding.UTF8.GetString(data, pos, length);
        pos += length;
        return value;
    }
}
