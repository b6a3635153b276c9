/*
 * Parses hex colours: each two-digit pair becomes a channel divided by 255, and alpha is 1 unless
 * eight digits are given. "FF8000" gives (1, 0.502, 0, 1).
 */
using System.Globalization;
using UnityEngine;

public static class ColorTools
{
    /// <summary>
    /// "#RRGGBB" or "RRGGBBAA", with or without the '#'.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        float r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
        float g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
        float b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
        float a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(r, g, b, a);
    }
}
