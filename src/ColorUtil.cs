using System;
using System.Globalization;
using UnityEngine;

public class ColorUtil
{
    /// <summary>
    /// Reads "#RRGGBB" or "#AARRGGBB" (alpha first, as on Android); "0x" may stand for "#".
    /// </summary>
    public static Color HexToColor(string hex)
    {
        if (hex.StartsWith("#"))
        {
            hex = hex.Substring(1);
        }
        else if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            hex = hex.Substring(2);
        }
        uint argb = uint.Parse(hex, NumberStyles.HexNumber);
        if (hex.Length <= 6)
        {
            argb |= 0xFF000000;
        }
        return new Color(((argb >> 16) & 0xFF) / 255f, ((argb >> 8) & 0xFF) / 255f, (argb & 0xFF) / 255f,
            (argb >> 24) / 255f);
    }
}
