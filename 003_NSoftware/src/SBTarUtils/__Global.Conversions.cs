/*
 * Date, time and number helpers for the tar code. DecodeTime and EncodeTime split a DateTime into
 * hour, minute, second and millisecond, or build one from those parts on day 1 of year 1.
 * EncodeDate builds a date, Dec2Oct renders an octal string and TruncArray drops trailing zero
 * bytes.
 */
using SBUtils;
using SBStrUtils;
	
namespace SBTarUtils 
{
	public partial class __Global
	{
		public static void DecodeTime(System.DateTime TD, ref ushort /* word */ H, ref ushort /* word */ M, ref ushort /* word */ S, ref ushort /* word */ MS)
		{

			H = (ushort)(TD.Hour);
			M = (ushort)(TD.Minute);
			S = (ushort)(TD.Second);
			MS = (ushort)(TD.Millisecond);
		}

		public static System.DateTime EncodeTime(ushort /* word */ H, ushort /* word */ M, ushort /* word */ S, ushort /* word */ MS)
		{
			System.DateTime result = default(System.DateTime);
			result = new System.DateTime(1, 1, 1, H, M, S, MS);
			return result;
		}

		public static System.DateTime EncodeDate(ushort /* word */ Y, ushort /* word */ M, ushort /* word */ D)
		{
			System.DateTime result = default(System.DateTime);
			result = new System.DateTime(Y, M, D);
			return result;
		}

		/// <summary>
		/// For example, Dec2Oct(8, 4) produces the digits "10" and pads them to "0010". A result
		/// longer than Len is kept whole, and 0 gives Len zeros.
		/// </summary>
		public static string Dec2Oct(long /* int64 */ Dec, int /* integer */ Len)
		{
			string result = default(string);
			result = "";
			while (Dec != 0)
			{
				result = SBStrUtils.__Global.IntToStr(Dec % 8) + result;
				Dec >>= 3;
			}
			while ((result != null ? result.Length : 0) < Len)
			{
				result = "0" + result;
			}
			return result;
		}

		/// <summary>
		/// For example, [0x41, 0, 0] becomes [0x41]; null or all-zero input gives an empty array.
		/// </summary>
		public static byte[] TruncArray(byte[] /* array */ B)
		{
			byte[] result = default(byte[]);
			int /* integer */ I = (B != null ? B.Length : 0) - 1;
			while (I >= 0 && B[I] == 0)
			{
				I--;
			}
			SBUtils.__Global.SetLength(ref result, (I + 1));
			SBUtils.__Global.SBMove(B, 0, result, 0, (I + 1));
			return result;
		}
	}
}
