/*
 * Parses hex colour text such as "#RRGGBB" or "#AARRGGBB" into four byte channels and wraps them
 * in a SolidColorBrush.
 */
using System;
using System.Windows.Media;
using System.Globalization;

namespace LORVILIA.Code.util.tools
{
    public class ARGB
    {
        public byte a, r, g, b;
        public ARGB()
        {
            // The default is opaque black. getARGB returns it when the text, without the leading
            // '#', is neither 6 nor 8 characters long.
            a = 255; r = 0; g = 0; b = 0;
        }
        public ARGB(byte a, byte r, byte g, byte b)
        {
            this.a = a;
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static ARGB getARGB(String s)
        {
            ARGB argb = new ARGB();

            if (s.StartsWith("#"))
            {
                s = s.Substring(1);
            }
            // Six digits get full alpha: "#FF8000" gives a 255, r 255, g 128, b 0. Non-hex digits
            // make byte.Parse throw a FormatException.
            if (s.Length == 6)
            {
                argb = new ARGB(255,
                    byte.Parse(s.Substring(0, 2), NumberStyles.HexNumber),
                    byte.Parse(s.Substring(2, 2), NumberStyles.HexNumber),
                    byte.Parse(s.Substring(4, 2), NumberStyles.HexNumber));
            }
            else if (s.Length == 8)
            {
                // Eight digits put alpha first: "80FF0000" is red at alpha 128.
                argb = new ARGB(byte.Parse(s.Substring(0, 2), NumberStyles.HexNumber),
                    byte.Parse(s.Substring(2, 2), NumberStyles.HexNumber),
                    byte.Parse(s.Substring(4, 2), NumberStyles.HexNumber),
                    byte.Parse(s.Substring(6, 2), NumberStyles.HexNumber));
            }
            return argb;
        }
        public static SolidColorBrush getColor(String s)
        {
            ARGB argb = ARGB.getARGB(s);
            SolidColorBrush solidColorBrush = new SolidColorBrush(
                Color.FromArgb(argb.a, argb.r, argb.g, argb.b));
            return solidColorBrush;
        }

    }
}
