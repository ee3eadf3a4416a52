using System;
using System.Collections;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace SBChSConvBase
{
	/// <summary>
	/// Class factory for the TPlMixedCharset's meta class
	/// </summary>
	public class TPlMixedCharset : TPlCharset
	{
		/// <summary>
		/// Number of member charsets actually created and used; only the first FCount slots of
		/// FCharsets are filled, and every loop below stops at FCount.
		/// </summary>
		protected internal int FCount;

		/// <summary>
		///  Returns a charset's meta class by index
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		protected internal virtual TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			// Base returns null, so a subclass that reports a nonzero count must override this, or
			// InitOnCreate fails when it calls @new() on the result.
			TPlCharset.MetaClass result = null;

			return result;
		}

		/// <summary>
		///  Returns number of charsets to be use in this combinational charset
		/// </summary>
		/// <returns></returns>
		protected internal virtual int GetCharsetsCount()
		{
			// Zero members means CanConvert returns false and the conversions return 0 and leave
			// Char at 0xFFFD.
			int result = 0;

			return result;
		}

		/// <summary>
		///  Returns the shift of a charset according to its index
		/// </summary>
		/// <param name="Index"></param>
		/// <returns></returns>
		protected internal virtual int GetCharsetShift(int Index)
		{
			// The returned shift is written into the member's fShift before the member is
			// initialized, so the member sees it during its own InitOnCreate.
			int result = 0;

			return result;
		}

		/// <summary>
		/// Fixed capacity of 16; GetCharsetsCount must not return more, or filling the members in
		/// InitOnCreate runs past the array.
		/// </summary>
		protected internal TPlCharset[] FCharsets = new TPlCharset[16];

		/// <summary>
		///  Produces the buffer's setter method
		/// </summary>
		/// <param name="Value"></param>
		protected internal override void SetBuffer(IPlConvBuffer Value)
		{
			// Members share this charset's buffer, so bytes written or taken back by one member
			// are seen by the mixed charset and by the other members.
			base.SetBuffer(Value);
			int i = 0;
			int i_End = FCount - 1;
			if(i <= i_End)
				do
				{
                    // Assumes InitOnCreate has already created the first FCount members; a null
                    // slot here throws.
                    FCharsets[i].Buffer = Value;
					++i;
				}
				while(i != i_End + 1);
		}

		protected internal static bool AllowSerializationData()
		{
            bool result = IsSerializationAllowed(TPlMixedCharset.MetaClass.Instance);

			return result;
		}

		public TPlMixedCharset()
		{
		}

		/// <summary>
		///  Tells whether the current charset is defined to be used during the current session
		/// </summary>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override bool CanConvert(uint Char)
		{
			// Members are asked in index order and the first one that accepts the character stops
			// the search.
			int i = 0;
			bool result = false;
			while(i < FCount && !result)
			{
                result = FCharsets[i].CanConvert(Char);
				++i;
			}

			return result;
		}

		/// <summary>
		/// Initializes the class instance using the source data
		/// </summary>
		/// <param name="Source"></param>
		public override void InitOnCreate(int Source)
		{
			int i;
			TPlCharset charset;

			base.InitOnCreate(Source);
            // Source 0 or 1 builds the member set; any other value keeps the existing members.
            if ((Source == 0) || (Source == 1))
            {
                // The member count is read once here; later changes to GetCharsetsCount do not
                // resize the set.
                FCount = GetCharsetsCount();
                int i_End = FCount - 1;
                i = 0;
                if (i <= i_End)
                {
                    i_End++;
                    do
                    {
                        charset = GetCharsetClass(i).@new() as TPlCharset;
                        FCharsets[i] = charset;
                        charset.fShift = GetCharsetShift(i);
                        // Members always get Source 1 regardless of the Source passed in here.
                        charset.InitOnCreate(1);
                        i++;
                    } while (i != i_End);
                }
            }
            // With Source 1 this charset's own shift is added on top of each member's shift.
            // Example: member shift 2 with own shift 3 gives 5.
            if (Source == 1)
            {
				int i_End = FCount - 1;
				i = 0;
				if(i <= i_End)
					do
					{
						FCharsets[i].fShift = (FCharsets[i].fShift + fShift);
						++i;
					}
					while(i != i_End + 1);
			}
		}

		/// <summary>
		/// Converts from an internal 16-bit representation to a byte-based external representation for the current charset
		/// </summary>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertFromUCS(uint Char)
		{
			int i = 0;
			int result = 0;
			// The first member that can convert the character decides the result; 0 means no
			// member took it.
			while(i < FCount)
			{
				if(FCharsets[i].CanConvert(Char))
				{
					// ASCII members are skipped for codes above 127, so those go to a later member
					// even when the ASCII member reports it can convert them.
					if(Char > 127 && FCharsets[i].GetType() == typeof(TPlASCII))
					{
						++i;
						continue;
					}

					result = FCharsets[i].ConvertFromUCS(Char);
					break;
				}

				++i;
			}

			return result;
		}

		/// <summary>
		/// Converts from a byte-based external to a 16-bit internal UCS representation for the current charset
		/// </summary>
		/// <param name="Stream"></param>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			int i = 0;
			int result = 0;
			// Stays 0xFFFD when there are no members or none recognises the input.
			Char = 0xFFFD;
			while(i < FCount)
			{
				// Each member reads from the same stream in turn, so a member that fails must
				// leave the stream ready for the next member.
				result = FCharsets[i].ConvertToUCS(Stream, out Char);
				// A positive result together with a replacement character still counts as a
				// failure, and the next member is tried.
				if(result > 0 && Char != 0xFFFD)
					break;
				++i;
			}

			return result;
		}

		/// <summary>
		/// Converts from a byte-based external buffer to a 16-bit internal UCS representation for the current charset
		/// </summary>
		/// <param name="Buffer"></param>
		/// <param name="Offset"></param>
		/// <param name="Count"></param>
		/// <param name="IsLastChunk"></param>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int i = 0;
			int result = 0;
			Char = 0xFFFD;
			while(i < FCount)
			{
				// Every member sees the same offset and count; the first result that gives a real
				// character is returned.
				result = FCharsets[i].ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
				if(result > 0 && Char != 0xFFFD)
					break;
				++i;
			}

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlMixedCharset";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override TPlCharset.MetaClass GetMetaClass()
		{
		    return TPlMixedCharset.MetaClass.Instance;
		}
		/// <summary>
		/// Always allows serialization for any meta class passed in.
		/// </summary>
		protected internal static bool IsSerializationAllowed(TPlCharset.MetaClass metaClass)
		{
			bool allowed = true;

			return allowed;
		}

		/// <summary>
		///  Class to create instances of TPlMixedCharset
		/// </summary>
		public class MetaClass : TPlCharset.MetaClass
		{
			public static readonly TPlMixedCharset.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlMixedCharset.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlMixedCharset);
			}

			/// <summary>
			/// Tells whether objects of this kind should be de/serialized
			/// </summary>
			/// <returns></returns>
			protected internal override bool AllowSerializationData()
			{
				return TPlMixedCharset.IsSerializationAllowed(this);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlMixedCharset();
			}
		}
	}

	/// <summary>
	/// Base class to implement multi-byte charsets
	/// </summary>
	public class TPlConvertingCharset : TPlCharset
	{
		/// <summary>
		/// Charset that does the real mapping; the two bytes are remapped to and from it with
		/// ConvertTo and ConvertFrom.
		/// </summary>
		protected internal TPlCharset fBase;

		/// <summary>
		///  Performs conversion of two bytes encoded in the current charset to two bytes encoded in base charset
		/// </summary>
		/// <param name="C1"></param>
		/// <param name="C2"></param>
		protected internal virtual void ConvertFrom(ref int C1, ref int C2)
		{
			TPlConvertingCharset thisInstance = this;
			__Global.AbstractError(thisInstance.GetType().Name, "ConvertFrom");
		}

		/// <summary>
		///  Performs conversion of two bytes encoded in the base charset to two bytes encoded in the current charset
		/// </summary>
		/// <param name="C1"></param>
		/// <param name="C2"></param>
		protected internal virtual void ConvertTo(ref int C1, ref int C2)
		{
			TPlConvertingCharset thisInstance = this;
			__Global.AbstractError(thisInstance.GetType().Name, "ConvertTo");
		}

		/// <summary>
		///  Returns the base charset's meta class
		/// </summary>
		/// <returns></returns>
		protected internal virtual TPlCharset.MetaClass GetBaseCharsetClass()
		{
			TPlConvertingCharset thisInstance = this;
			__Global.AbstractError(thisInstance.GetType().Name, "GetBaseCharsetClass");
			TPlCharset.MetaClass result = null;

			return result;
		}

		protected internal override void SetBuffer(IPlConvBuffer Value)
		{
			base.SetBuffer(Value);
            // The base charset must write into the same buffer so that ConvertFromUCS can take
            // back its two bytes.
            fBase.Buffer = Value;
		}

		/// <summary>
		/// Tells whether the current charset is defined to be used during the current session
		/// </summary>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override bool CanConvert(uint Char)
		{
			bool result = fBase.CanConvert(Char);

			return result;
		}

		/// <summary>
		/// Initializes the class instance using the source data
		/// </summary>
		/// <param name="Source"></param>
		public override void InitOnCreate(int Source)
		{
			// The base is created only for Source 0 or 1 and always initialized with Source 0;
			// other Source values leave fBase unset.
			if(Source == 0 || Source == 1)
			{
				fBase = (GetBaseCharsetClass().@new() as TPlCharset);
				fBase.InitOnCreate(0);
			}
		}

		public TPlConvertingCharset()
		{
		}

		/// <summary>
		/// Converts from an internal 16-bit representation to a byte-based external representation for the current charset
		/// </summary>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertFromUCS(uint Char)
		{
			int first, second;

			int result = fBase.ConvertFromUCS(Char);
			// Only two-byte results are remapped; single-byte output from the base passes through
			// unchanged.
			if(result == 2)
			{
				// Bytes are taken back last first, so the second byte comes off the buffer before
				// the first.
				second = (int)fBuffer.RevokeByte();
				first = (int)fBuffer.RevokeByte();
				ConvertFrom(ref first, ref second);
				if((first < 0) || (second < 0))
				{
					// Returns -1 without putting the bytes back, so the base's two bytes are no
					// longer in the buffer.
					result = -1;
					return result;
				}
				else
				{
					fBuffer.PutByte((byte)first);
					fBuffer.PutByte((byte)second);
				}
			}

			return result;
		}

		/// <summary>
		/// Converts from a byte-based external representation to a 16-bit internal UCS representation for the current charset
		/// </summary>
		/// <param name="Stream"></param>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
            TPlConvertingCharset threadSelf = this;

            bool moreBits;

            int B1, B2, BC1, BC2;

            int result = 0;
            moreBits = false;
            Char = 0xFFFD;

            // moreBits reports whether a byte was read; with fewer than two bytes nothing is
            // converted and 0 is returned.
            B1 = threadSelf.Buffer.GetByte(Stream, ref moreBits);
            if (moreBits)
            {
                B2 = threadSelf.Buffer.GetByte(Stream, ref moreBits);
                if (moreBits)
                {
                    BC1 = B1;
                    BC2 = B2;
                    ConvertTo(ref BC1, ref BC2);
                    if ((BC1 < 0) || (BC2 < 0))
                    {
                        Char = 0xFFFD;
                    }
                    else
                    {
                        // Bytes are returned in reverse so the base reads BC1 first, then BC2.
                        threadSelf.Buffer.ReturnByte((byte)BC2);
                        threadSelf.Buffer.ReturnByte((byte)BC1);

                        result = fBase.ConvertToUCS(Stream, out Char);
                        if (Char == 0xFFFD)
                        {
                            // The base left the remapped pair in the buffer, so those two bytes
                            // are read and thrown away before the original bytes are restored.
                            BC1 = threadSelf.Buffer.GetByte(Stream, ref moreBits);
                            BC2 = threadSelf.Buffer.GetByte(Stream, ref moreBits);
                        }
                    }

                    if (Char == 0xFFFD)
                    {
                        result = 0;
                        // Restores the original bytes, B2 first, so a caller such as the mixed
                        // charset can try another decoder on them.
                        threadSelf.Buffer.ReturnByte((byte)B2);
                        threadSelf.Buffer.ReturnByte((byte)B1);
                    }
                }
                else
                    threadSelf.Buffer.ReturnByte();
            }

            return result;
        }

		/// <summary>
		/// Converts from a byte-based external chunk to a 16-bit internal UCS representation for the current charset
		/// </summary>
		/// <param name="Buffer"></param>
		/// <param name="Offset"></param>
		/// <param name="Count"></param>
		/// <param name="IsLastChunk"></param>
		/// <param name="Char"></param>
		/// <returns></returns>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			byte[] B = null;
			int B1, B2;

			int result;
			// A pair needs at least two bytes; a single trailing byte gives 0 and 0xFFFD whatever
			// IsLastChunk says.
			if(Count > 1)
			{
				B1 = (int)Buffer[Offset];
				B2 = (int)Buffer[Offset + 1];
				ConvertTo(ref B1, ref B2);
				if((B1 < 0) || (B2 < 0))
				{
					result = 0;
					Char = 0xFFFD;
					return result;
				}
				else
				{
					B = new byte[ 2 ];
					B[ 0 ] = (byte)B1;
					B[ 1 ] = (byte)B2;
				}

				// The remapped pair is decoded alone as the last chunk; any result other than 2
				// bytes counts as a failure.
				result = fBase.ConvertBufferToUCS(B, 0, 2, true, out Char);
				if(result != 2)
				{
					result = 0;
					Char = 0xFFFD;
				}
			}
			else
			{
				Char = 0xFFFD;
				result = 0;
			}

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlConvertingCharset";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlConvertingCharset.MetaClass.Instance;
		}

		/// <summary>
		///  Class to create instances of TPlConvertingCharset
		/// </summary>
		public class MetaClass : TPlCharset.MetaClass
		{
			public static readonly TPlConvertingCharset.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlConvertingCharset.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlConvertingCharset);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlConvertingCharset();
			}
		}
	}

	/// <summary>
	/// Class factory for the TPlISO_8859_1's meta class
	/// </summary>
	public partial class TPlISO_8859_1 : SBChSConvBase.TPlASCII
	{
		static TPlISO_8859_1()
		{
			// Runs on first use of the type, so the charset registers itself under its aliases
			// without an explicit Initialize call.
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_1.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated names under which the charset is registered.
			string result = "iso-8859-1,CP819,IBM819,iso_8859-1,iso_8859-1:1987,iso8859-1,iso-ir-100,latin1,l1,csISOLatin1,x-ansi,28591";

			return result;
		}

		/// <summary>
		/// Returns category of the current charset, for example, "Unicode"
		/// </summary>
		/// <returns></returns>
		public override string GetCategory()
		{
			string result = "Western European";

			return result;
		}

		/// <summary>
		/// Returns the description of the current charset, for example, "UCS-2 (Unicode)"
		/// </summary>
		/// <returns></returns>
		public override string GetDescription()
		{
			string result = "Western European (ISO-8859-1)";

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlISO_8859_1";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_1.MetaClass.Instance;
		}

		public TPlISO_8859_1()
		{
		}

		/// <summary>
		///  Class to create instances of TPlISO_8859_1
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_1.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlISO_8859_1.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlISO_8859_1);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlISO_8859_1();
			}
		}
	}

	/// <summary>
	///  Static calls inside the class
	/// </summary>
	public class TElNativeStreamHelper
	{
		protected static long GetSize(System.IO.Stream Stream)
		{
 			long result = Stream.Length;

			return result;
		}

		protected static void SetSize(System.IO.Stream Stream, long NewSize)
		{
    		Stream.SetLength(NewSize);
		}

		public static int WriteEx(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
		{
    		// Counts the bytes the stream's position moved, so it needs a seekable stream.
    		long savePos = Stream.Position;
    		Stream.Write(Buffer, Offset, Count);
    		// Cast to int; a write longer than int.MaxValue bytes would overflow this count.
    		int result = (int)(Stream.Position - savePos);

			return result;
		}

		public static void WriteBuffer(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
		{
		    // A zero or negative count writes nothing and does not throw.
		    if ((Count > 0) && (WriteEx(Stream, Buffer, Offset, Count) != Count))
    		    throw new Exception("Stream write error");
		}

		public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Offset, int Count)
		{
		    // Throws when a single Read returns fewer bytes than asked for, even if the rest would
		    // come on a later read.
		    if ((Count > 0) && (Stream.Read(Buffer, Offset, Count) != Count))
    		    throw new Exception("Stream read error");
		}

		public static void ReadBuffer(System.IO.Stream Stream, byte[] Buffer, int Count)
		{
		    ReadBuffer(Stream, Buffer, 0, Count);
		}
	}

	/// <summary>
	/// Definition of TPlConversionTable
	/// </summary>
	public struct TPlConversionTable
	{
		public int MaxDirectMapped;
		public int PagesCount;
		public TPlConversionPage[] Pages;
		public uint BackItemsCount;
		public byte[] ToSingleByte;

		public TPlConversionTable(int aMaxDirectMapped, int aPagesCount, TPlConversionPage[] aPages, uint aBackItemsCount, byte[] aToSingleByte)
		{
			MaxDirectMapped = aMaxDirectMapped;
			PagesCount = aPagesCount;
			Pages = aPages;
			BackItemsCount = aBackItemsCount;
			ToSingleByte = aToSingleByte;
		}
	}

	/// <summary>
	///  Static calls inside the class
	/// </summary>
	public class TCriticalSection
	{
		public TCriticalSection()
		{
		}

		/// <summary>
		/// Locks on this instance, so other code that locks the same object is serialized with it;
		/// calls must pair with Leave on the same thread.
		/// </summary>
		public void Enter()
		{
	      System.Threading.Monitor.Enter(this);
		}

		public void Leave()
		{
	      System.Threading.Monitor.Exit(this);
		}
	}

    /// <summary>
    /// Definition of TPlConversionPage
    /// </summary>
    public struct TPlConversionPage
    {
        public ushort[] Chars;
        public byte[] HiBytes;
        public BitArray Prefixes;
        public byte CharsLoIndex;
        public byte CharsHiIndex;
        public byte PriorPageIndex;
        public byte PriorPageChar;

        /// <summary>
        /// Plain holder; the arrays and bit set are stored by reference, not copied.
        /// </summary>
        public TPlConversionPage(ushort[] aChars, byte[] aHiBytes, BitArray aPrefixes, byte aCharsLoIndex, byte aCharsHiIndex, 
          byte aPriorPageIndex, byte aPriorPageChar)
        {
            Chars = aChars;
            HiBytes = aHiBytes;
            Prefixes = aPrefixes;
            CharsLoIndex = aCharsLoIndex;
            CharsHiIndex = aCharsHiIndex;
            PriorPageIndex = aPriorPageIndex;
            PriorPageChar = aPriorPageChar;
        }
    }
}
