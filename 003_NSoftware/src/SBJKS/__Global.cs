/*
 * Defines numeric error codes for JKS keystore failures and small internal helpers for date
 * arithmetic and big-endian integer encoding.
 */
using System;
namespace SBJKS
{
	public class __Global
	{
		public const int E_JKS_FORMAT_ERROR = 1;
		public const int E_JKS_READ_ERROR = 2;
		public const int E_JKS_WRITE_ERROR = 3;
		public const int E_JKS_VERSION_ERROR = 4;
		public const int E_JKS_KEY_FORMAT_ERROR = 5;
		public const int E_JKS_UNKNOWN_CERT = 6;
		public const int E_JKS_CHECKSUM = 7;
		public const int E_JKS_SIGNATURE = 8;
		public const int E_JKS_NO_SPACE = 9;

		internal static DateTime IncDay(DateTime ADate, int Delta)
		{
			DateTime resultResult = ADate.AddDays(Delta);
			return resultResult;
		}

		internal static DateTime IncMilliSecond(DateTime ATime, int Delta)
		{
			DateTime resultResult = ATime.AddMilliseconds(Delta);
			return resultResult;
		}

		internal static int DaysBetween(DateTime ADate1, DateTime ADate2)
		{
			int result;
			TimeSpan diff;
			diff = ADate1.Subtract(ADate2);
			// Days truncates toward zero, so a 36-hour gap counts as 1, and the sign is dropped so
			// argument order does not matter.
			result = diff.Days;
			if (result < 0)
			{
				result = -result;
			}
			return result;
		}

		internal static int MilliSecondOfTheDay(DateTime ADate)
		{
			// Milliseconds elapsed since midnight, range 0 to 86399999.
			int result = (int)ADate.TimeOfDay.TotalMilliseconds;
			return result;
		}

		/// <summary>
		/// Writes the low Len bytes of Data into Buffer[0..Len-1], most significant first: Data
		/// 0x0102 with Len 3 gives 00 01 02; Len below 1 writes nothing.
		/// </summary>
		internal static void Int2BEData(uint Data, ref byte[] Buffer, int Len)
		{
			int i;
			int @base;
			@base = 1;
			i = Len;
			if (i >= @base)
			{
				@base--;
				do
				{
					Buffer[i - 1] = (byte)(Data & 255);
					Data = Data >> 8;
					i--;
				}
				while (!(i == @base));
			}
		}
	}
}
