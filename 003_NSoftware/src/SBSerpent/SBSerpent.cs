/*
 * Provides bitwise Boolean functions that each map four 32-bit input words to four output words
 * through ref parameters, plus static holders for byte and word arrays. Every step uses only AND,
 * OR, XOR and NOT, so bit i of each output depends only on bit i of the four inputs. One call
 * therefore applies the same 4-bit-to-4-bit mapping to 32 bit positions at once. The functions
 * read no shared state, while the holder classes expose public static arrays that stay null until
 * some caller assigns them.
 */
namespace SBSerpent
{
    public class __Global
	{
		#region ================== Static helper methods ==================

		/// <summary>
		/// Internal constant on the base class, so code in this assembly can also reach it through
		/// Unit.
		/// </summary>
		internal const uint PHI = 0x9E3779B9;


		//
		// S-Box implementations
		//

		internal static void SBox0(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			// Inputs are passed by value, so a caller may pass the same variables as a..d and as
			// w..z without spoiling later steps. z is produced first because the y step reads it.
			z = b ^ c ^ (a | d);
			var t = a ^ d;
			var u = b | c;
			var t1 = (a ^ b) & u;
			// C# binds & tighter than ^, and ^ tighter than |, so this is t1 ^ (d & (c | z)).
			// Every S-box line below relies on the same precedence.
			y = t1 ^ d & (c | z);
			// Worked case: a=b=c=d=0 gives z=0, t=u=t1=0 and y=0, then w=~0=0xFFFFFFFF and
			// x=0xFFFFFFFF. An all-zero nibble at any bit position therefore maps to w=x=1 and
			// y=z=0.
			w = ~(t ^ u ^ t1 & y);
			x = c ^ d ^ w ^ b & t;
		}

		internal static void SBox0Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = c ^ d;
			var u = b | c;
			var t1 = (a | b) ^ t;
			// y is set from t1 here because t3 below reads it, and t3 in turn feeds both z and w.
			y = ~t1;

			x = u & (b ^ d) ^ (a | c & t);
			var t2 = x ^ (a | t1);
			var t3 = u ^ (d | y);
			z = t3 ^ t2;
			w = a ^ c ^ (t3 | t1 & t2);
		}

		internal static void SBox1(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a | d;
			var t1 = c ^ d;
			// ~b sets every bit where b is 0. With all inputs 0, t2 is 0xFFFFFFFF, and y, z, x and
			// w all come out 0xFFFFFFFF.
			var t2 = a | ~b;
			y = t1 ^ t2;
			var t3 = t & t1 ^ (b | d & (a ^ c));
			z = ~t3;
			x = b & d ^ y ^ t ^ t3;
			w = c ^ t2 & (t3 | x);
		}

		internal static void SBox1Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a ^ b;
			var t1 = a & c;
			var t2 = c ^ (b | d);
			var t3 = t & (a | t2);
			y = ~((d | t1) ^ t3);
			x = (t2 | t1) ^ d & (b ^ t3);
			z = t ^ t2;
			w = (a | y) ^ c ^ t3 ^ x;
		}

		internal static void SBox2(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a | c;
			var t1 = a ^ b;
			var t2 = d ^ t;
			w = t1 ^ t2;
			var t3 = c ^ w;
			var t4 = t2 ^ (b | t3);
			x = (t1 | t4) ^ t & (b ^ t3);
			z = ~t4;
			y = (a | d) ^ b ^ t4 ^ x;
		}

		internal static void SBox2Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = c ^ d;
			w = a ^ d ^ (b | t);
			var t1 = a | c;
			// Parses as ~d | (a & c), and this value is reused for both z and y.
			var t2 = ~d | a & c;
			z = b & t1 ^ t2;
			x = t1 & t ^ b & (d | w);
			y = w ^ x ^ t2 ^ c & z;
		}

		internal static void SBox3(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a | d;
			var t1 = (a ^ c) & t;
			var t2 = b | a & d;
			var t3 = d ^ t1;
			var t4 = c | a & b;
			z = t4 ^ b ^ t3;
			y = t4 ^ t ^ d & t2;
			w = (a | t3) ^ b & (d | z);
			x = t2 ^ t1;
		}

		internal static void SBox3Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = c | d;
			var t1 = a | d;
			var t2 = c ^ t1;
			var t3 = a ^ d;
			y = t3 ^ (b ^ t1) & t2;
			w = b & t ^ t2;
			x = b ^ (a ^ t2) & (w | t3);
			z = t ^ t3 ^ (b | a & y);
		}


		internal static void SBox4(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a ^ (b | c);
			var t1 = b ^ d;
			var t2 = d | t;
			var t3 = d & (a | b);
			z = t ^ t3;
			var t4 = z & t1;
			var t5 = b & c;
			y = (t5 | t) ^ t4;
			x = a & t2 ^ (t5 | t1 ^ t4);
			// The NOT covers the whole XOR, and w is computed last because it needs t1, t2 and t3.
			w = ~(c ^ t3 ^ t1 & t2);
		}

		internal static void SBox4Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = b | d;
			var t1 = a & t;
			var t2 = b ^ (c | d);
			var t3 = a & t2;
			x = c ^ d ^ t3;
			var t4 = x | ~t1;
			z = t1 ^ d ^ t2;
			y = t ^ t4 ^ (c | (a ^ t3));
			w = a ^ t2 ^ t4;
		}

		internal static void SBox5(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = b ^ d;
			var t1 = a & t;
			var t2 = t1 ^ c ^ (b | d);
			// w must be ready before t4 and z, which both read it.
			w = ~t2;
			var t3 = a ^ t;
			var t4 = d | w;
			y = (b | t2) ^ (t3 | d ^ t4);
			x = t3 ^ t4;
			z = (t1 | w) ^ t ^ (b | t3);
		}

		internal static void SBox5Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a & d;
			var t1 = c ^ t;
			w = a ^ d ^ b & t1;
			x = t ^ w ^ (b | a & c);
			z = t1 ^ (~b | a & w);
			y = b ^ d ^ t1 ^ (w | x);
		}

		internal static void SBox6(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a ^ d;
			x = ~(a & d ^ b ^ c);
			var t1 = t & (b | c);
			y = ~((a | c) ^ t1 ^ b & x);
			z = c ^ (b | d) ^ t1;
			w = a ^ b ^ y ^ x & t;
		}

		internal static void SBox6Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a ^ c;
			var t1 = ~c;
			var t2 = d | b & t;
			var t3 = a & (b | t1);
			x = b ^ d ^ (a | t1);
			w = ~(t3 ^ t2);
			z = a ^ x ^ t3 ^ t & t2;
			y = (d | t1) ^ t ^ b & w;
		}

		internal static void SBox7(uint a, uint b, uint c, uint d,
		                           ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a & c;
			var t1 = ~d;
			var t2 = b | t;
			var t3 = a & b;
			z = a & t1 ^ c ^ t2;
			x = (d | t3) ^ a ^ (c | z);
			w = c ^ t3 ^ (t1 | t ^ x);
			y = a ^ (t2 & z | b ^ x);
		}

		internal static void SBox7Inv(uint a, uint b, uint c, uint d,
		                              ref uint w, ref uint x, ref uint y, ref uint z)
		{
			var t = a & b;
			var t1 = d & (a | b);
			z = (c | t) ^ t1;
			var t2 = b ^ t1;
			x = a ^ (t2 | ~(d ^ z));
			w = c ^ t2 ^ (d | x);
			y = c & (a | d) ^ (t | b ^ d);
		}

		#endregion
	}

	/// <summary>
	/// Empty subclass of __Global, so code in this assembly can call the static helpers as
	/// Unit.SBox0 and so on.
	/// </summary>
	public class Unit : __Global
	{
	}

	/**
	* Serpent key
	*/
    internal static class TSerpentKey
	{
		/// <summary>
		/// Process-wide array that is null until assigned, and every reader of TSerpentKey.Data
		/// sees the same reference.
		/// </summary>
		public static byte[] Data;
	}

	/**
	* Serpent buffer
	*/
    internal static class TSerpentBuffer
	{
		/// <summary>
		/// Shared static byte array that is null until some caller allocates or assigns it.
		/// </summary>
		public static byte[] Data;
	}

	/**
	* Serpent expanded key
	* (generated with keying process)
	*/
    internal static class TSerpentExpandedKey
	{
		/// <summary>
		/// Two-dimensional word array indexed as Data[i, j]. This class does not allocate it, so
		/// its dimensions come from whoever assigns it.
		/// </summary>
		public static uint[,] Data;
	}
}
