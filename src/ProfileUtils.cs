using System;

public static class ProfileUtils
{
    /// <summary>
    /// The bytes of a Base64 string, or null when the string is not Base64.
    /// </summary>
    public static byte[] GetBytesFromBase64(string text)
    {
        try
        {
            return Convert.FromBase64String(text);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
