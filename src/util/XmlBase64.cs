/*
 * Converts strings to and from a Base64 text form that uses the standard 64-character alphabet and
 * marks encoded values with a leading "~". Decode(string) strips the marker. DecodeToByte turns
 * the rest into signed bytes through Decode(String, List), which looks up each character with
 * Decode(char, int), and Utf8_decode rebuilds text from one-, two- and three-byte UTF-8 sequences.
 * Encode(sbyte[], ...) works the other way on raw bytes without adding padding, while
 * Encode(string) returns its text as is. NeedBase64 reports whether a string starts with the
 * marker or holds any character outside ASCII letters, digits and '-'.
 */
using System.Collections.Generic;
using System;

namespace LORVILIA.Code.util
{
    public class XmlBase64
    {

        /// <summary>
        /// Null stays null and text without a leading "~" passes through unchanged; only marked
        /// text is decoded.
        /// </summary>
        public static string Decode(string str)
        {
            if (str == null)
            {
                return null;
            }
            if (!str.StartsWith("~"))
            {
                return str;
            }
            // The "~" marker is not part of the data.
            sbyte[] b = DecodeToByte(str.Substring(1));

            // DecodeToByte returns null when decoding throws, and so does this.
            return b == null ? null : Utf8_decode(b, 0, b.Length);
        }

        /// <summary>
        /// Returns its argument unchanged; it adds no "~" marker and does no encoding.
        /// </summary>
        public static string Encode(string str)
        {
            return str;
        }

        /// <summary>
        /// A null data throws on data.Length before any encoding starts.
        /// </summary>
        public static string Encode(sbyte[] data)
        {
            return Encode(data, 0, data.Length, null).ToString();
        }

        /// <summary>
        /// Standard 64-char alphabet with no '=' padding; a null buf starts empty.
        /// </summary>
        public static string Encode(sbyte[] data, int start, int len, string buf)
        {
            // key selects the alphabet in baseSting, which holds a single entry, so 0 is its only
            // valid index.
            int key = 0;
            char[] char_key = baseSting[key].ToCharArray();

            if (buf == null)
            {
                buf = "";
            }

            int end = start + len - 3;
            int i = start;
            int n;

            // Each pass packs three bytes into a 24-bit n and emits four 6-bit indices; for bytes
            // 0x41 0x42 0x43, n is 0x414243 and the indices 16, 20, 9, 3 give "QUJD".
            for (; i <= end; )
            {
                n = ((((int)data[i]) & 0xff) << 16) | ((((int)data[i + 1]) & 0xff) << 8) | (((int)data[i + 2]) & 0xff);

                buf += char_key[(n >> 18) & 0x3f];
                buf += char_key[(n >> 12) & 0x3f];
                buf += char_key[(n >> 6) & 0x3f];
                buf += char_key[n & 0x3f];

                i += 3;
            }
            // Two leftover bytes yield three characters and one leftover byte yields two; no '='
            // is appended, so the output length is not always a multiple of four.
            if (i == start + len - 2)
            {
                n = ((((int)data[i]) & 0xff) << 16) | ((((int)data[i + 1]) & 0xff) << 8);
                buf += char_key[(n >> 18) & 0x3f];
                buf += char_key[(n >> 12) & 0x3f];
                buf += char_key[(n >> 6) & 0x3f];
            }
            else if (i == start + len - 1)
            {
                n = ((((int)data[i]) & 0xff) << 16);
                buf += (char_key[(n >> 18) & 0x3f]);
                buf += (char_key[(n >> 12) & 0x3f]);
            }

            return buf;
        }

        /// <summary>
        /// Returns the alphabet index, 0 for '*' and the '=' padding, and -1 for unknown chars,
        /// which corrupts the shifted sum.
        /// </summary>
        public  static int Decode(char c, int key)
        {
            char[] char_key = baseSting[key].ToCharArray();
            if (c == '*' || c == '=')
            {
                return 0;
            }
            for (int i = 0; i < 64; i++)
            {
                if (char_key[i] == c)
                {
                    return i;
                }
            }
            return -1;
        }

        public static sbyte[] DecodeToByte(string s)
        {
            if (s != null)
            {
                // Only leading and trailing whitespace is trimmed here; whitespace between groups
                // is skipped in Decode(String, List).
                s = s.Trim();
            }
            sbyte[] decoderBytes = null;
            
            List<sbyte> bos = new List<sbyte>();
            if (s == null)
            {
                return null;
            }
            // Any exception during decoding is caught, its message goes to Util.D, and null is
            // returned rather than the bytes gathered so far.
            try
            {
                Decode(s, bos);
                decoderBytes = bos.ToArray();
                bos.Clear();
               

            }
            catch(Exception e)
            {
                Util.D(e.Message);
            }
            return decoderBytes;
        }

        /// <summary>
        /// Expects the data without the "~" marker, which Decode(string) strips; decoding stops at
        /// the first '='.
        /// </summary>
        public static void Decode(String s, List<sbyte> bos)
        {


            int i = 0;

            int len = s.Length;

            int key_len = 0;

            // Pads s with '=' up to a multiple of four so the last group can always read four
            // characters; len keeps the unpadded length, so no group starts beyond the original
            // text.
            int r = s.Length % 4;

            if (r > 0)
            {

                r = (4 - r);

            }

            while (r > 0)
            {

                s = s + '=';

                r--;

            }

            while (i < len)
            {

                // Characters at or below ' ' are skipped only before a group, not inside one.
                while (i < len && (s[i] <= ' '))
                {

                    i++;

                }

                if (i == len)
                {
                    
                    return;

                }

                // Four 6-bit values form a 24-bit group; for "QUI", padded to "QUI=", the values
                // 16, 20, 8, 0 give tri 0x414200, which adds 0x41 and 0x42 and then stops at the
                // '=' in fourth place.
                int tri = (Decode(s[i], key_len) << 18)


                + (Decode(s[i + 1], key_len) << 12)


                + (Decode(s[i + 2], key_len) << 6)


                + (Decode(s[i + 3], key_len));

                bos.Add((sbyte)((tri >> 16) & 255));

               


                // A '=' in third place means the group carried one byte, and in fourth place two;
                // either ends decoding, so nothing after the first padded group is read.
                if (s[i + 2] == '=')
                {
                    break;
                }

                bos.Add((sbyte)((tri >> 8) & 255));

                if (s[i + 3] == '=')
                {
                    break;
                }

                bos.Add((sbyte)(tri & 255));

                i += 4;
            }
        }


        /// <summary>
        /// Works on sbyte values, so lead bytes are negative: a shift right by 5 giving -2 matches
        /// 110xxxxx and a shift by 4 giving -2 matches 1110xxxx. Any other byte, such as a stray
        /// continuation byte or a four-byte lead, adds no character.
        /// </summary>
        public static string Utf8_decode(sbyte[] bytes, int start, int len)
        {
            string ret = "";
            int j = start;
            while (j < start + len)
            {
                sbyte c = bytes[j++];
                if (System.Convert.ToInt16(c) >> 7 == 0)
                {
                    ret += ((char)c);
                }
                else if (System.Convert.ToInt16(c) >> 5 == -2)
                {
                    ret += ((char)((c & 0x1f) << 6 | bytes[j++] & 0x3f));
                }
                else if ((c >> 4) == -2)
                {
                    ret += ((char)((c & 0x0f) << 12 | (bytes[j++] & 0x3f) << 6 | bytes[j++] & 0x3f));
                }
            }
            return ret;
        }




        /// <summary>
        /// Returns true for a "~"-prefixed string longer than two characters, and for any character
        /// that is not '-', an ASCII letter or a digit; "a b" is true because of the space, while
        /// "abc-9" is false. An empty string is false.
        /// </summary>
        public static bool NeedBase64(string s)
        {
            if ((s.Length > 2) && s.StartsWith("~"))
            {
                return true;
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (!(s[i] == '-'))
                {
                    if (s[i] > 'z')
                    {
                        return true;
                    }
                    else
                    {
                        if (s[i] < 'a' & s[i] > 'Z')
                        {
                            return true;
                        }
                        else
                        {
                            if (s[i] < 'A' & s[i] > '9')
                            {
                                return true;
                            }
                            else
                            {
                                if (s[i] < '0')
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private static string[] baseSting = {
		"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/"
	};
    }



}
