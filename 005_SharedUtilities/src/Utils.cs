/*
 * Static helpers for padded and random strings, little-endian conversion between integers and byte
 * arrays, integer parse checks, time tags counted from 1970 and readable file sizes. The random
 * string generator depends on the static chars alphabet, which is filled only by the instance
 * constructor, so randomString creates a throwaway instance while it is still null.
 */
using System;
using System.Text;

namespace Shared.Utilities
{
	public sealed class Utils
	{
		private const int BUFFER_SIZE = 16384;
		public const int INT_SIZE = 32;
		public const int BYTE_SIZE = 8;
		public const int LONG_SIZE = 64;
		static Random random = new Random(DateTime.Now.Millisecond);
		/// <summary>
		/// Alphabet of the 62 ASCII digits and letters; null until a Utils instance has been
		/// constructed.
		/// </summary>
		static char[] chars;
		private static readonly string[] SizeAdjustedUnit = new[] { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

		public Utils()
		{
			// Each construction rebuilds and replaces the static alphabet: 10 digits, then 26
			// lowercase, then 26 uppercase letters.
			StringBuilder sb = new StringBuilder();
			for (char c = '0'; c <= '9'; c++)
				sb.Append(c);
			for (char c = 'a'; c <= 'z'; c++)
				sb.Append(c);
			for (char c = 'A'; c <= 'Z'; c++)
				sb.Append(c);
			chars = sb.ToString().ToCharArray();
		}

		/// <summary>
		/// A null str counts as empty, and a str already len characters or longer comes back
		/// unchanged; leftPad("7", 3, '0') gives "007".
		/// </summary>
		public static String leftPad(String str, int len, char ch)
		{
			StringBuilder sb = new StringBuilder();
			int strLen = (str == null ? 0 : str.Length);
			for (int i = strLen; i < len; i++)
				sb.Append(ch);
			if (str != null)
				sb.Append(str);
			return sb.ToString();
		}

		/// <summary>
		/// Each character is picked uniformly from the alphabet; a len of zero or less yields an
		/// empty string.
		/// </summary>
		public static String randomString(int len)
		{
			if (chars == null)
				new Utils();
			StringBuilder sb = new StringBuilder();
			int charsCount = chars.Length;
			for (int i = 0; i < len; i++)
			{
				int index = random.Next(charsCount);
				sb.Append(chars[index]);
			}
			return sb.ToString();
		}

		public static long max(long value1, long value2)
		{
			return (value1 > value2 ? value1 : value2);
		}

		public static int toInt(byte b)
		{
			return b & 0xff;
		}

		/// <summary>
		/// Least significant byte comes first, so 258 becomes {2, 1, 0, 0, 0, 0, 0, 0}.
		/// </summary>
		public static byte[] toBytes(long value)
		{
			byte[] buffer = new byte[LONG_SIZE / BYTE_SIZE];
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte)value;
				value = value >> BYTE_SIZE;
			}
			return buffer;
		}

		/// <summary>
		/// Same little-endian layout in 4 bytes, which toInt(byte[], int) reads back.
		/// </summary>
		public static byte[] toBytes(int value)
		{
			byte[] buffer = new byte[INT_SIZE / BYTE_SIZE];
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte)value;
				value = value >> BYTE_SIZE;
			}
			return buffer;
		}

		public static int toInt(byte[] buffer, int start)
		{
			int result = 0;
			// Reads at most 4 bytes from start, fewer if the buffer ends sooner, so {0x01, 0x02}
			// from index 0 gives 0x0201, or 513.
			int bufferLength = Math.Min(buffer.Length, start + INT_SIZE / BYTE_SIZE);
			int shifts = 0;
			for (int i = start; i < bufferLength; i++)
			{
				result |= (buffer[i] & 0xff) << (shifts);
				shifts += BYTE_SIZE;
			}
			return result;
		}

		/// <summary>
		/// Any exception from int.Parse, null input included, turns into false.
		/// </summary>
		public static bool isInt(String value)
		{
			try
			{
				int.Parse(value);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		public static long GetTimeTag()
		{
			DateTime epochStart = new DateTime(1970, 1, 1);
			DateTime dt = DateTime.UtcNow;

			// Ticks are 100 ns, so dividing by 1000 counts 100-microsecond units since the start
			// of 1970.
			return (dt.Ticks - epochStart.Ticks)/1000;
		}

		/// <summary>
		/// Takes dateTime's ticks as given, with no conversion to UTC.
		/// </summary>
		public static long GetTimeTag(DateTime dateTime)
		{
			DateTime epochStart = new DateTime(1970, 1, 1);

			return (dateTime.Ticks - epochStart.Ticks) / 1000;
		}

		public static string AdjustedFileSize(double size)
		{
			if (size == 0)
				return null;
			// The whole power of 1024 picks the unit: 1536 gives a log of about 1.06, unit 1,
			// value 1.5, shown as "1.50 KB" in the current culture's number format.
			int unit = (int)Math.Log(size, 1024);
			decimal val = ((decimal)size) / (decimal)Math.Pow(1024, unit);
			return string.Format("{0:n2} {1}", val, SizeAdjustedUnit[unit]);
		}

		// android.os.Build.VERSION.SDK_INT	<= 3	android.os.Build.VERSION_CODES.CUPCAKE
		// android.os.Build.VERSION.SDK_INT <= 4	android.os.Build.VERSION_CODES.DONUT
		// android.os.Build.VERSION.SDK_INT	== 5	android.os.Build.VERSION_CODES.ECLAIR
		// android.os.Build.VERSION.SDK_INT	== 6	android.os.Build.VERSION_CODES.ECLAIR_0_1
		// android.os.Build.VERSION.SDK_INT	== 7	android.os.Build.VERSION_CODES.ECLAIR_MR1
		// android.os.Build.VERSION.SDK_INT	== 8	android.os.Build.VERSION_CODES.FROYO
		// android.os.Build.VERSION.SDK_INT	== 9	android.os.Build.VERSION_CODES.GINGERBREAD
		// android.os.Build.VERSION.SDK_INT	== 10	android.os.Build.VERSION_CODES.GINGERBREAD_MR1
		// android.os.Build.VERSION.SDK_INT	== 11	android.os.Build.VERSION_CODES.HONEYCOMB
		// android.os.Build.VERSION.SDK_INT	== 12	android.os.Build.VERSION_CODES.HONEYCOMB_MR1
		// android.os.Build.VERSION.SDK_INT	== 13	android.os.Build.VERSION_CODES.HONEYCOMB_MR2
		// android.os.Build.VERSION.SDK_INT	== 14	android.os.Build.VERSION_CODES.ICE_CREAM_SANDWICH
		// android.os.Build.VERSION.SDK_INT	== 15	android.os.Build.VERSION_CODES.ICE_CREAM_SANDWICH_MR1
		// android.os.Build.VERSION.SDK_INT	== 16	android.os.Build.VERSION_CODES.JELLY_BEAN
		// android.os.Build.VERSION.SDK_INT	== 17	android.os.Build.VERSION_CODES.JELLY_BEAN_MR1

		public class ANDROID_VERSION_CODE
		{
			/// <summary>
			/// SDK levels matching the list above, from BASE at 1 to JELLY_BEAN_MR1 at 17.
			/// </summary>
			private const int JELLY_BEAN_MR1 = 17;
			private const int JELLY_BEAN = 16;
			private const int ICE_CREAM_SANDWICH_MR1 = 15;
			private const int ICE_CREAM_SANDWICH = 14;
			private const int HONEYCOMB_MR2 = 13;
			private const int HONEYCOMB_MR1 = 12;
			private const int HONEYCOMB = 11;
			private const int GINGERBREAD_MR1 = 10;
			private const int GINGERBREAD = 9;
			private const int FROYO = 8;
			private const int ECLAIR_MR1 = 7;
			private const int ECLAIR_0_1 = 6;
			private const int ECLAIR = 5;
			private const int DONUT = 4;
			private const int CUPCAKE = 3;
			private const int BASE_1_1 = 2;
			private const int BASE = 1;
		}
	}
}
