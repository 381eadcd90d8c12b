/*
 * Static helpers that read big-endian integers of two, four and eight bytes from an array at a
 * given index, and that decode a UTF-8 slice of a byte array into a string.
 */
using System;

namespace LORVILIA.Code.util
{
	public class DecodeData
	{
		public static String DecodeString(Byte[] data, int index, int length)
		{
			Byte[] a = new Byte[length];
			// Copies length bytes starting at index. Array.Copy throws if that range goes past the
			// end of data.
			Array.Copy(data, index, a, 0, length);
			String s = System.Text.Encoding.UTF8.GetString(a, 0, length);
			return s;
		}
        public static double DecodeDouble(sbyte[] b) 
		{
            return 0;
		}
		public static double DecodeInt(sbyte[] ds,int index)
		{
            int i;
			sbyte[] bs = new sbyte[4];
			bs[0] = ds[index++];
			bs[1] = ds[index++];
			bs[2] = ds[index++];
			bs[3] = ds[index++];
			// Big-endian order: the bytes 00 00 01 02 give 258. Each byte is masked with 0xff, so
			// the sign of an sbyte does not spread into the higher bits. The int result is
			// returned widened to double.
			i = ( (bs[0] & 0xff) << 24 | (bs[1] & 0xff) << 16 |
					(bs[2] & 0xff) <<  8 | (bs[3] & 0xff) );
			return i;
		}
		public static long DecodeLong(sbyte[] ds, int index) 
		{
            long ii;
			sbyte[] bs = new sbyte[8];
			bs[0] = ds[index++];
			bs[1] = ds[index++];
			bs[2] = ds[index++];
			bs[3] = ds[index++];
			bs[4] = ds[index++];
			bs[5] = ds[index++];
			bs[6] = ds[index++];
			bs[7] = ds[index++];

			// Masking with 0xFFL turns each byte into a long before the shift, so shifts of up to
			// 56 bits keep the high bytes.
			ii = ( (bs[0] & 0xFFL) << 56 | (bs[1] & 0xFFL) << 48 |
					(bs[2] & 0xFFL) << 40 | (bs[3] & 0xFFL) << 32 |
					(bs[4] & 0xFFL) << 24 | (bs[5] & 0xFFL) << 16 |
					(bs[6] & 0xFFL) <<  8 | (bs[7] & 0xFFL) );
			return ii;
		}
        public static int DecodeShort(Byte[] ds, int index)
		{
            int i;
			Byte[] bs = new Byte[2];
			bs[0] = ds[index++];
			bs[1] = ds[index++];
            // The cast to short sign-extends the result, so the bytes FF FE give -2 and the bytes
            // 01 00 give 256.
            i = ((short)((bs[0] & 0xFF) << 8 | (bs[1] & 0xFF)));
			return i;
		}
        public static int DecodeUShort(Byte[] ds, int index)
        {
            int v = DecodeShort(ds, index);
            // A negative short is read back as unsigned, so 0xFF 0xFE gives 65534.
            if (v < 0)
            {
                return v + 0x10000;
            }

            return v;
        }
        public static long DecodeLong(sbyte[] b) 
		{
			return 0;
		}
		
		public static int byteArrayToInt(sbyte[] b)  
		{
			// Unlike the other three bytes, b[0] is not masked. Its sign carries into the result,
			// so 0x80 00 00 00 gives int.MinValue.
			return (b[0] << 24)
					+ ((b[1] & 0xFF) << 16) + ((b[2] & 0xFF) << 8)
					+ (b[3] & 0xFF);
		}
	}
}
