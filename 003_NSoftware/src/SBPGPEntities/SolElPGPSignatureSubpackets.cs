/*
 * Each class here is one kind of signature subpacket. Each one reports a fixed type code through
 * GetPacketType and converts between its properties and a raw byte body through SaveToBuffer and,
 * in most classes, LoadFromBuffer. SaveToBuffer uses a size-query protocol. When Buffer is null or
 * Size is smaller than needed, it only sets Size to the required byte count and returns, so a
 * caller asks once for the size and calls again with a buffer at least that large. Assign copies
 * state from another instance of the same class after the base class has copied its part. AssignTo
 * routes through the destination's Assign, and a mismatched type raises
 * EElPGPInvalidTypeCastException. Destroy releases owned strings or arrays before calling the base
 * Destroy.
 */
using System;
namespace SBPGPEntities
{
	using SBUtils;
	using SBStrUtils;
	using SBPGPExceptions;

	public partial class TElPGPNotationDataSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Notation name, written as UTF-8 right after the 8-byte header.
		/// </summary>
		internal string FName;
		internal string FValue;
		/// <summary>
		/// When true, SaveToBuffer sets the top bit (128) of the first flag byte; the other three
		/// flag bytes are always written as zero.
		/// </summary>
		internal bool FHumanReadable;
		/// <summary>
		/// Fixed type code for this subpacket kind. Every class in this file returns its own
		/// constant, from 20 here up to 29.
		/// </summary>
		internal override byte GetPacketType()
		{
			byte Result = (byte)20;
			return Result;
		}
		/// <summary>
		/// Body layout: four flag bytes, a two-byte big-endian name length, a two-byte big-endian
		/// value length, then the name bytes and the value bytes. For example, name "ab", value
		/// "xyz" and HumanReadable true give Size 13: bytes 128,0,0,0,0,2,0,3, then the 2 name
		/// bytes at offset 8 and the 3 value bytes at offset 10.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			int Nam_size;
			int Val_size;
			byte[] Nam = null;
			byte[] Val = null;
			try
			{
				Nam = SBStrUtils.__Global.StrToUTF8(FName);
				// A null encoding counts as zero length, so an empty name still yields a valid
				// header.
				if (Nam == null)
					Nam_size = 0;
				else
					Nam_size = Nam.Length;
				Val = SBStrUtils.__Global.StrToUTF8(FValue);
				if (Val == null)
					Val_size = 0;
				else
					Val_size = Val.Length;
				// The 8 is the fixed header. An empty name and value need exactly 8 bytes.
				_tmp_pgpSig_Buf = 8 + Nam_size + Val_size;
				// Size query: report the required length and write nothing.
				if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
				{
					Size = _tmp_pgpSig_Buf;
					return;
				}
				// Each length must fit in two bytes. This check comes after the size query, so a
				// query call still reports a total even for oversized strings; the exception is
				// raised on the writing call.
				if (Nam_size > 65535)
					throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
				if (Val_size > 65535)
					throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
				if (FHumanReadable)
					Buffer[0] = 128;
				else
					Buffer[0] = 0;
				Buffer[1] = 0;
				Buffer[2] = 0;
				Buffer[3] = 0;
				// Big-endian split of the length. For example, 300 gives byte 4 = 1 and byte 5 =
				// 44, since 1*256+44 = 300.
				Buffer[4] = (byte)(Nam_size >> 8);
				Buffer[5] = (byte)(Nam_size & 255);
				Buffer[6] = (byte)(Val_size >> 8);
				Buffer[7] = (byte)(Val_size & 255);
				// The strings are encoded again here. The copy lengths come from the sizes
				// measured above, so FName and FValue must not change between the two encodings.
				Nam = SBStrUtils.__Global.StrToUTF8(FName);
				SBUtils.__Global.SBMove(Nam, 0, Buffer, 8, Nam_size);
				Val = SBStrUtils.__Global.StrToUTF8(FValue);
				SBUtils.__Global.SBMove(Val, 0, Buffer, (8 + Nam_size), Val_size);
				Size = _tmp_pgpSig_Buf;
			}
			finally
			{
				// The finally block runs on every exit, including the early size-query return and
				// the length exceptions, so both encoded arrays are released in each case.
				SBUtils.__Global.ReleaseArray(ref Nam);
				SBUtils.__Global.ReleaseArray(ref Val);
			}
		}
		/// <summary>
		/// Empty strings make a fresh instance save as an 8-byte header with both lengths zero.
		/// </summary>
		public TElPGPNotationDataSignatureSubpacket()
		{
			FName = "";
			FValue = "";
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			// The base part is copied before the type check, so a wrong Source type throws only
			// after base.Assign has already run.
			base.Assign(Source);
			if (!(Source is TElPGPNotationDataSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FHumanReadable = (Source as TElPGPNotationDataSignatureSubpacket).FHumanReadable;
			FName = (Source as TElPGPNotationDataSignatureSubpacket).FName;
			FValue = (Source as TElPGPNotationDataSignatureSubpacket).FValue;
		}
		public override void AssignTo(object Dest)
		{
			// Delegating to Dest.Assign(this) means the type checks and field copying live only in
			// Assign.
			if (!(Dest is TElPGPNotationDataSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPNotationDataSignatureSubpacket).Assign(this);
		}
		public bool HumanReadable
		{
			get
			{
				return FHumanReadable;
			}
			set
			{
				FHumanReadable = value;
			}
		}
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}
		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}

	public class TElPGPPreferredHashAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// One byte per algorithm identifier, in preference order. The raw body is exactly this
		/// array, with no header or count byte.
		/// </summary>
		internal byte[] FPreferred;
		internal override byte GetPacketType()
		{
			byte Result = (byte)21;
			return Result;
		}
		/// <summary>
		/// Resizes the list. Growing zero-fills the new tail, so going from 2 to 4 entries keeps
		/// entries 0 and 1 and sets entries 2 and 3 to 0. Shrinking drops trailing entries.
		/// </summary>
		protected void SetPreferredCount(int Value)
		{
			int OldSize;
			if (FPreferred == null)
				OldSize = 0;
			else
				OldSize = FPreferred.Length;
			SBUtils.__Global.SetLength(ref FPreferred, Value);
			if (Value > OldSize)
				SBUtils.__Global.FillChar(FPreferred, (Value - OldSize), (byte)0, OldSize);
		}
		protected int GetPreferredCount()
		{
			int Result;
			if (FPreferred == null)
				Result = 0;
			else
				Result = FPreferred.Length;
			return Result;
		}
		/// <summary>
		/// An index at or past the current count is ignored silently, and the list does not grow.
		/// Raise PreferredCount first to add entries.
		/// </summary>
		public void SetPreferred(int Index, byte Value)
		{
			int tmp_PreferredCount;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			if (Index < tmp_PreferredCount)
				FPreferred[Index] = Value;
		}
		/// <summary>
		/// Returns 0 for an index at or past the count, which a caller cannot tell apart from a
		/// stored zero identifier.
		/// </summary>
		public byte GetPreferred(int Index)
		{
			int tmp_PreferredCount;
			byte Result;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			if (Index < tmp_PreferredCount)
				Result = FPreferred[Index];
			else
				Result = (byte)0;
			return Result;
		}
		/// <summary>
		/// The whole body becomes the list. A Size of 3 gives three entries, and no other
		/// validation is done.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			SBUtils.__Global.SetLength(ref FPreferred, Size);
			SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			int tmp_PreferredCount;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			// The needed size equals the entry count, so an empty list needs 0 bytes.
			_tmp_pgpSig_Buf = tmp_PreferredCount;
			if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
			{
				Size = _tmp_pgpSig_Buf;
				return;
			}
			SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, _tmp_pgpSig_Buf);
			Size = _tmp_pgpSig_Buf;
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPreferred);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPreferredHashAlgorithmsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FPreferred = SBStrUtils.__Global.Copy((Source as TElPGPPreferredHashAlgorithmsSignatureSubpacket).FPreferred);
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPreferredHashAlgorithmsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPreferredHashAlgorithmsSignatureSubpacket).Assign(this);
		}
		/// <summary>
		/// IndexerName exposes the indexer as "Preferred" to languages that call indexers by name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Preferred")]
		public byte this[int Index] {
			get { return GetPreferred(Index); }
			set { SetPreferred(Index, value); }
		}
		public int PreferredCount {
			get { return GetPreferredCount(); }
			set { SetPreferredCount(value); }
		}
	}

	public class TElPGPPreferredCompressionAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Same byte-per-identifier list as the hash preferences class, with the same load and save
		/// layout.
		/// </summary>
		internal byte[] FPreferred;
		internal override byte GetPacketType()
		{
			byte Result = (byte)22;
			return Result;
		}
		/// <summary>
		/// Same resize rule as the hash preferences class. Here a loop zero-fills the new entries,
		/// from index OldSize to Value-1.
		/// </summary>
		protected void SetPreferredCount(int Value)
		{
			int I;
			int OldSize;
			if (FPreferred == null)
				OldSize = 0;
			else
				OldSize = FPreferred.Length;
			SBUtils.__Global.SetLength(ref FPreferred, Value);
			if (Value > OldSize)
			{
				for (I = 0; I <= Value - OldSize - 1; I++)
					FPreferred[OldSize + I] = 0;
			}
		}
		protected int GetPreferredCount()
		{
			int Result;
			if (FPreferred == null)
				Result = 0;
			else
				Result = FPreferred.Length;
			return Result;
		}
		public void SetPreferred(int Index, byte Value)
		{
			int tmp_PreferredCount;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			if (Index < tmp_PreferredCount)
				FPreferred[Index] = Value;
		}
		public byte GetPreferred(int Index)
		{
			int tmp_PreferredCount;
			byte Result;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			if (Index < tmp_PreferredCount)
				Result = FPreferred[Index];
			else
				Result = (byte)0;
			return Result;
		}
		/// <summary>
		/// The whole body is taken as the list, entry for entry, without checks.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			SBUtils.__Global.SetLength(ref FPreferred, Size);
			SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			int tmp_PreferredCount;
			if (FPreferred == null)
				tmp_PreferredCount = 0;
			else
				tmp_PreferredCount = FPreferred.Length;
			_tmp_pgpSig_Buf = tmp_PreferredCount;
			if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
			{
				Size = _tmp_pgpSig_Buf;
				return;
			}
			SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, _tmp_pgpSig_Buf);
			Size = _tmp_pgpSig_Buf;
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPreferred);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPreferredCompressionAlgorithmsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FPreferred = SBStrUtils.__Global.Copy((Source as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket).FPreferred);
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPreferredCompressionAlgorithmsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket).Assign(this);
		}
		[System.Runtime.CompilerServices.IndexerName("Preferred")]
		public byte this[int Index] {
			get { return GetPreferred(Index); }
			set { SetPreferred(Index, value); }
		}
		public int PreferredCount {
			get { return GetPreferredCount(); }
			set { SetPreferredCount(value); }
		}
	}

	public class TElPGPKeyServerPreferencesSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal bool FNoModify;
		/// <summary>
		/// Number of body bytes that SaveToBuffer writes. The constructor sets it to 1.
		/// LoadFromBuffer does not change it, and Assign copies it.
		/// </summary>
		internal int FOctets;
		internal override byte GetPacketType()
		{
			byte Result = (byte)23;
			return Result;
		}
		/// <summary>
		/// The body must be at least one byte long, and every byte after the first must be zero, or
		/// the subpacket is rejected.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			int I;
			if (Size < 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			for (I = 1; I <= (Size - 1); I++)
			{
				if (Buffer[I] != 0)
					throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			}
			// Only the top bit of the first byte is kept. Any other set bits are dropped, so
			// saving writes 128 or 0.
			FNoModify = (Buffer[0] & 128) == 128;
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int I;
			if ((Buffer == null) || (Size < FOctets))
			{
				Size = FOctets;
				return;
			}
			if (FNoModify)
				Buffer[0] = 128;
			else
				Buffer[0] = 0;
			// Bytes after the first are padded with zeros up to FOctets.
			for (I = 1; I <= (FOctets - 1); I++)
				Buffer[I] = 0;
			Size = FOctets;
		}
		public TElPGPKeyServerPreferencesSignatureSubpacket()
		{
			FOctets = 1;
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPKeyServerPreferencesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FNoModify = (Source as TElPGPKeyServerPreferencesSignatureSubpacket).FNoModify;
			FOctets = (Source as TElPGPKeyServerPreferencesSignatureSubpacket).FOctets;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPKeyServerPreferencesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPKeyServerPreferencesSignatureSubpacket).Assign(this);
		}
		public bool NoModify
		{
			get
			{
				return FNoModify;
			}
			set
			{
				FNoModify = value;
			}
		}
	}

	public class TElPGPPreferredKeyServerSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Key server location, held as text and saved as its UTF-8 bytes with no length prefix.
		/// </summary>
		internal string FURL;
		internal override byte GetPacketType()
		{
			byte Result = (byte)24;
			return Result;
		}
		/// <summary>
		/// The bytes passed in Buffer are decoded as UTF-8 into FURL.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FURL = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			byte[] URLval = null;
			// The body is just the UTF-8 encoding, so its length is the size reported to a size
			// query.
			URLval = SBStrUtils.__Global.StrToUTF8(FURL);
			if (URLval == null)
				_tmp_pgpSig_Buf = 0;
			else
				_tmp_pgpSig_Buf = URLval.Length;
			if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
			{
				Size = _tmp_pgpSig_Buf;
				return;
			}
			SBUtils.__Global.SBMove(URLval, 0, Buffer, 0, _tmp_pgpSig_Buf);
			Size = _tmp_pgpSig_Buf;
			SBUtils.__Global.ReleaseArray(ref URLval);
		}
		public TElPGPPreferredKeyServerSignatureSubpacket()
		{
			FURL = "";
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPreferredKeyServerSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FURL = (Source as TElPGPPreferredKeyServerSignatureSubpacket).FURL;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPreferredKeyServerSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPreferredKeyServerSignatureSubpacket).Assign(this);
		}
		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}
	}

	public class TElPGPPrimaryUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Saved as a single byte, 1 for true and 0 for false.
		/// </summary>
		internal bool FPrimary;
		internal override byte GetPacketType()
		{
			byte Result = (byte)25;
			return Result;
		}
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// The body must be exactly one byte long.
			if (Size != 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			// Any nonzero byte counts as primary. A loaded 2 is therefore written back as 1.
			FPrimary = !(Buffer[0] == 0);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			// Size query: this body always needs one byte.
			if ((Buffer == null) || (Size < 1))
			{
				Size = 1;
				return;
			}
			if (FPrimary)
				Buffer[0] = 1;
			else
				Buffer[0] = 0;
			Size = 1;
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPrimaryUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FPrimary = (Source as TElPGPPrimaryUserIDSignatureSubpacket).FPrimary;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPrimaryUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPrimaryUserIDSignatureSubpacket).Assign(this);
		}
		public bool Primary
		{
			get
			{
				return FPrimary;
			}
			set
			{
				FPrimary = value;
			}
		}
	}

	public class TElPGPPolicyURLSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Policy location text, saved as bare UTF-8 bytes.
		/// </summary>
		internal string FURL;
		internal override byte GetPacketType()
		{
			byte Result = (byte)26;
			return Result;
		}
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FURL = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			byte[] URLval = null;
			try
			{
				// The encoded length is both the required size and the number of bytes copied.
				URLval = SBStrUtils.__Global.StrToUTF8(FURL);
				if (URLval == null)
					_tmp_pgpSig_Buf = 0;
				else
					_tmp_pgpSig_Buf = URLval.Length;
				if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
				{
					Size = _tmp_pgpSig_Buf;
					return;
				}
				SBUtils.__Global.SBMove(URLval, 0, Buffer, 0, _tmp_pgpSig_Buf);
				Size = _tmp_pgpSig_Buf;
			}
			finally
			{
				URLval = null;
			}
		}
		public TElPGPPolicyURLSignatureSubpacket()
		{
			FURL = "";
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPPolicyURLSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FURL = (Source as TElPGPPolicyURLSignatureSubpacket).FURL;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPolicyURLSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPolicyURLSignatureSubpacket).Assign(this);
		}
		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}
	}

	/// <summary>
	/// Key flags subpacket: five flags are taken from the low five bits of the first byte and the
	/// group key flag from its top bit; bits 32 and 64 are written back as loaded.
	/// </summary>
	public class TElPGPKeyFlagsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal bool FCertifyOtherKeys;
		internal bool FSignData;
		internal bool FEncryptData;
		internal bool FEncryptStorage;
		internal bool FSplitKey;
		internal bool FGroupKey;
		internal byte FOtherFlags;
		/// <summary>
		/// Number of body bytes to write. It starts at 1 and is replaced by the loaded Size, so a
		/// longer body keeps its length when saved again.
		/// </summary>
		internal int FOctets;
		internal override byte GetPacketType()
		{
			byte Result = (byte)27;
			return Result;
		}
		/// <summary>
		/// An empty body leaves every flag and FOctets unchanged. For example, first byte 35
		/// (1+2+32) sets CertifyOtherKeys and SignData and keeps 32 in FOtherFlags.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			byte Value;
			if (Size > 0)
			{
				Value = Buffer[0];
				FCertifyOtherKeys = (Value & 1) == 1;
				FSignData = (Value & 2) == 2;
				FEncryptData = (Value & 4) == 4;
				FEncryptStorage = (Value & 8) == 8;
				FSplitKey = (Value & 16) == 16;
				FGroupKey = (Value & 128) == 128;
				// Bits no property covers (32, authentication, and 64) are kept for saving.
				FOtherFlags = (byte)(Value & 96);
				FOctets = Size;
			}
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int I;
			byte Value;
			if ((Buffer == null) || (Size < FOctets))
			{
				Size = FOctets;
				return;
			}
			// Building the byte starts from the preserved bits so they survive a load and save.
			// With the example above, 32|1|2 gives 35 again.
			Value = FOtherFlags;
			if (FCertifyOtherKeys)
				Value = (byte)((int)Value | 1);
			if (FSignData)
				Value = (byte)((int)Value | 2);
			if (FEncryptData)
				Value = (byte)((int)Value | 4);
			if (FEncryptStorage)
				Value = (byte)((int)Value | 8);
			if (FSplitKey)
				Value = (byte)((int)Value | 16);
			if (FGroupKey)
				Value = (byte)((int)Value | 128);
			Buffer[0] = Value;
			// Only the first byte carries flags. Any extra octets kept from loading are written as
			// zeros.
			for (I = 1; I <= FOctets - 1; I++)
				Buffer[I] = 0;
			Size = FOctets;
		}
		public TElPGPKeyFlagsSignatureSubpacket()
		{
			FOctets = 1;
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPKeyFlagsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FCertifyOtherKeys = (Source as TElPGPKeyFlagsSignatureSubpacket).FCertifyOtherKeys;
			FSignData = (Source as TElPGPKeyFlagsSignatureSubpacket).FSignData;
			FEncryptData = (Source as TElPGPKeyFlagsSignatureSubpacket).FEncryptData;
			FEncryptStorage = (Source as TElPGPKeyFlagsSignatureSubpacket).FEncryptStorage;
			FSplitKey = (Source as TElPGPKeyFlagsSignatureSubpacket).FSplitKey;
			FGroupKey = (Source as TElPGPKeyFlagsSignatureSubpacket).FGroupKey;
			FOtherFlags = (Source as TElPGPKeyFlagsSignatureSubpacket).FOtherFlags;
			FOctets = (Source as TElPGPKeyFlagsSignatureSubpacket).FOctets;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPKeyFlagsSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPKeyFlagsSignatureSubpacket).Assign(this);
		}
		public bool CertifyOtherKeys
		{
			get
			{
				return FCertifyOtherKeys;
			}
			set
			{
				FCertifyOtherKeys = value;
			}
		}
		public bool SignData
		{
			get
			{
				return FSignData;
			}
			set
			{
				FSignData = value;
			}
		}
		public bool EncryptData
		{
			get
			{
				return FEncryptData;
			}
			set
			{
				FEncryptData = value;
			}
		}
		public bool EncryptStorage
		{
			get
			{
				return FEncryptStorage;
			}
			set
			{
				FEncryptStorage = value;
			}
		}
		public bool SplitKey
		{
			get
			{
				return FSplitKey;
			}
			set
			{
				FSplitKey = value;
			}
		}
		public bool GroupKey
		{
			get
			{
				return FGroupKey;
			}
			set
			{
				FGroupKey = value;
			}
		}
	}

	public class TElPGPSignersUserIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Signer's user ID text, saved as bare UTF-8 bytes.
		/// </summary>
		internal string FUserID;
		internal override byte GetPacketType()
		{
			byte Result = (byte)28;
			return Result;
		}
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			// The bytes passed in Buffer are decoded as UTF-8 into FUserID.
			FUserID = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			byte[] uidVal = null;
			try
			{
				// The UTF-8 length is the full body size, and the finally block releases the
				// encoded array on both exits.
				uidVal = SBStrUtils.__Global.StrToUTF8(FUserID);
				if (uidVal == null)
					_tmp_pgpSig_Buf = 0;
				else
					_tmp_pgpSig_Buf = uidVal.Length;
				if (((Buffer == null)) || (Size < _tmp_pgpSig_Buf))
				{
					Size = _tmp_pgpSig_Buf;
					return;
				}
				SBUtils.__Global.SBMove(uidVal, 0, Buffer, 0, _tmp_pgpSig_Buf);
				Size = _tmp_pgpSig_Buf;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref uidVal);
			}
		}
		public TElPGPSignersUserIDSignatureSubpacket()
		{
			FUserID = "";
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FUserID);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSignersUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FUserID = (Source as TElPGPSignersUserIDSignatureSubpacket).FUserID;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPSignersUserIDSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPSignersUserIDSignatureSubpacket).Assign(this);
		}
		public string UserID
		{
			get
			{
				return FUserID;
			}
			set
			{
				FUserID = value;
			}
		}
	}

	public class TElPGPReasonForRevocationSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// Internal reason code from 0 to 4, not the wire byte. Wire bytes 1, 2 and 3 map to
		/// themselves, wire byte 32 maps to 4, and every other byte maps to 0.
		/// </summary>
		internal int FReason;
		internal string FComment;
		internal override byte GetPacketType()
		{
			byte Result = (byte)29;
			return Result;
		}
		/// <summary>
		/// The first byte is the reason and any remaining bytes are a UTF-8 comment. A one-byte
		/// body is valid, but an empty body is rejected.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			if (Size < 1)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			switch (Buffer[0])
			{
				case 1:
					FReason = 1;
					break;
				case 2:
					FReason = 2;
					break;
				case 3:
					FReason = 3;
					break;
				case 32:
					FReason = 4;
					break;
				default:
					FReason = 0;
					break;
			}
			// The comment is set only when text follows the reason byte. Otherwise the previous
			// FComment is kept, which starts as "".
			if (Size > 1)
				FComment = SBStrUtils.__Global.UTF8ToStr(SBStrUtils.__Global.Copy(Buffer, 1, Size - 1));
		}
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int _tmp_pgpSig_Buf;
			byte[] URLval = null;
			try
			{
				URLval = SBStrUtils.__Global.StrToUTF8(FComment);
				// One reason byte plus the comment's UTF-8 length. For example, a Reason of 4 with
				// the comment "key lost" needs 1+8 = 9 bytes.
				_tmp_pgpSig_Buf = 1 + ((URLval == null)? 0 : URLval.Length);
				if ((Buffer == null) || (Size < _tmp_pgpSig_Buf))
				{
					Size = _tmp_pgpSig_Buf;
					return;
				}
				// Inverse of the load mapping: 4 is written as 32, and any value outside 0 to 4 is
				// written as 0.
				switch (FReason)
				{
					case 0:
						Buffer[0] = 0;
						break;
					case 1:
						Buffer[0] = 1;
						break;
					case 2:
						Buffer[0] = 2;
						break;
					case 3:
						Buffer[0] = 3;
						break;
					case 4:
						Buffer[0] = 32;
						break;
					default:
						Buffer[0] = 0;
						break;
				}
				// The comment bytes go right after the reason byte. An empty comment writes only
				// the reason. In the example above, Buffer[0] is 32 and the 8 comment bytes fill
				// offsets 1 to 8.
				if (((FComment == null) ? 0 : FComment.Length) > 0)
					SBUtils.__Global.SBMove(URLval, 0, Buffer, 1, _tmp_pgpSig_Buf - 1);
				Size = _tmp_pgpSig_Buf;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref URLval);
			}
		}
		public TElPGPReasonForRevocationSignatureSubpacket()
		{
			FComment = "";
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FComment);
			base.Destroy();
		}
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPReasonForRevocationSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FReason = (Source as TElPGPReasonForRevocationSignatureSubpacket).FReason;
			FComment = (Source as TElPGPReasonForRevocationSignatureSubpacket).FComment;
		}
		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPReasonForRevocationSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPReasonForRevocationSignatureSubpacket).Assign(this);
		}
		/// <summary>
		/// The setter accepts any int. Values other than 0 to 4 are saved as reason byte 0.
		/// </summary>
		public int Reason
		{
			get
			{
				return FReason;
			}
			set
			{
				FReason = value;
			}
		}
		public string Comment
		{
			get
			{
				return FComment;
			}
			set
			{
				FComment = value;
			}
		}
	}
}
