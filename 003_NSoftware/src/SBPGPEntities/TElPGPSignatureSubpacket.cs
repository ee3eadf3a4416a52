/*
 * Models OpenPGP signature subpackets as one class per type, each reporting its type number
 * through GetPacketType and moving its body to and from a byte array. SaveToBuffer uses a two-call
 * sizing protocol: a null Buffer, or a Size below the body length, only sets Size to the needed
 * length. A second call with a large enough buffer writes the body and sets Size to the bytes
 * written. LoadFromBuffer parses a body of Size bytes, and the fixed-length types reject any other
 * size. Assign copies the base flags and then the subclass fields, and AssignTo runs the
 * destination's Assign, so the most derived copy logic applies.
 */
using System;
using System.Security;

using SBUtils;
using SBConstants;
using SBTypes;
using SBPGPCommon;
using System.Security.Cryptography.X509Certificates;
using SBPGPKeys;
using SBPGPEncoding;
using SBStrUtils;
using SBPGPUtils;

namespace SBPGPEntities
{
	//Base Signature subpacket
	public class TElPGPSignatureSubpacket : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Header state kept beside the body. The LoadFromBuffer and SaveToBuffer methods in these
		/// classes read and write only the body, never these flags. A new packet is hashed and not
		/// critical.
		/// </summary>
		internal bool FHashed;
		internal bool FCritical;
		internal int FLengthType;
		
		/// <summary>
		/// The base returns 0. Each subclass overrides it with its OpenPGP subpacket type number,
		/// which SubpacketType exposes and TElPGPSignatureSubpackets searches on.
		/// </summary>
		internal virtual byte GetPacketType()
		{
			byte result = (byte)0;
			return result;
		}
		
		/// <summary>
		/// The base parser ignores the data. Subclasses override it to read a body of Size bytes
		/// starting at Buffer[0].
		/// </summary>
		protected internal virtual void LoadFromBuffer( byte[] Buffer, int Size)
		{
		}
		
		/// <summary>
		/// The base body is empty, so Size is 0 whatever buffer is passed.
		/// </summary>
		protected internal virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			Size = 0;
		}
		
		public TElPGPSignatureSubpacket ()
		{
			FHashed = true;
			FCritical = false;
			FLengthType = 0;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Throws EElPGPInvalidTypeCastException for anything that is not a signature subpacket,
		/// null included, before any field is touched.
		/// </summary>
		public virtual void Assign(object Source)
		{
			if ( !(Source is TElPGPSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			// Copies only the shared header state. Subclass overrides call this first and then
			// copy their own fields.
			FHashed = (bool)((Source as TElPGPSignatureSubpacket).FHashed);
			FCritical = (bool)((Source as TElPGPSignatureSubpacket).FCritical);
			FLengthType = (int)((Source as TElPGPSignatureSubpacket).FLengthType);
		}
		
		/// <summary>
		/// Dispatches through Dest.Assign, so Dest's override decides what is copied and checks
		/// that this object's type matches its own.
		/// </summary>
		public virtual void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPSignatureSubpacket).Assign(this);
		}
		
		public bool Hashed
		{
			get
			{
				return FHashed;
			}
			set
			{
				FHashed = value;
			}
		}
		
		public bool Critical
		{
			get
			{
				return FCritical;
			}
			set
			{
				FCritical = value;
			}
		}
		
		/// <summary>
		/// Read-only. The value comes from GetPacketType of the runtime class, e.g. 16 for an
		/// issuer key ID subpacket.
		/// </summary>
		public byte SubpacketType
		{
			get
			{
				return (byte)((byte)(GetPacketType()));
			}
		}
	}

	public partial class TElPGPCreationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		/// <summary>
		/// Turned into a 32-bit timestamp only at save time, through DateTimeToTimestamp.
		/// </summary>
		internal DateTime FCreationTime;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)2;
			return result;
		}
		
		/// <summary>
		/// Example: with Buffer null the call returns Size 4. Called again with a 4-byte buffer, a
		/// timestamp of 0x12345678 is written as 12 34 56 78, most significant byte first.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 4) )
			{
				Size = 4;
				return;
			}
			
			UInt32 TimeStamp = SBPGPUtils.__Global.DateTimeToTimestamp(FCreationTime);
			
			Buffer[0] = (byte)((TimeStamp >> 24) & 0xFF);
			Buffer[1] = (byte)((TimeStamp >> 16) & 0xFF);
			Buffer[2] = (byte)((TimeStamp >> 8) & 0xFF);
			Buffer[3] = (byte)(TimeStamp & 0xFF);
			Size = 4;
		}
		
		
		
		public override void Assign(object Source)
		{
			// Base fields are copied before this type check. A Source of another subpacket class
			// therefore still overwrites Hashed, Critical and the length type before the exception
			// is thrown.
			base.Assign(Source);

			if ( !(Source is TElPGPCreationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FCreationTime = (DateTime)((Source as TElPGPCreationTimeSignatureSubpacket).FCreationTime);
		}



		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPCreationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPCreationTimeSignatureSubpacket).Assign(this);
		}



		public DateTime CreationTime
		{
			get
			{
				return FCreationTime;
			}
			set
			{
				FCreationTime = value;
			}
		}
	}

	public class TElPGPIssuerKeyIDSignatureSubpacket : TElPGPSignatureSubpacket
	{
		/// <summary>
		/// The getter returns the stored array itself and the setter stores the given array, so
		/// changes made through it change this packet's key ID.
		/// </summary>
		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
			set
			{
				FKeyID = value;
			}
		}

		/// <summary>
		/// Starts as 8 zero bytes, the fixed body length this subpacket reads and writes.
		/// </summary>
		internal byte[] FKeyID = new byte[8];

		internal override byte GetPacketType()
		{
			byte result = (byte)16;
			return result;
		}

		/// <summary>
		/// The body must be exactly 8 bytes. Any other length throws
		/// EElPGPInvalidSignatureSubpacketException before anything is copied into FKeyID.
		/// </summary>
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			if (Size != 8)
				throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");

			SBUtils.__Global.SBMove(Buffer, 0, FKeyID, 0, 8);
		}

	

		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || (Size < 8))
			{
				Size = 8;
				return;
			}

			SBUtils.__Global.SBMove(FKeyID, 0, Buffer, 0, 8);
			Size = 8;
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);

			if (!(Source is TElPGPIssuerKeyIDSignatureSubpacket))
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			// Copies the array reference, so the source and this packet share one key ID array
			// afterwards.
			FKeyID = (byte[])((Source as TElPGPIssuerKeyIDSignatureSubpacket).FKeyID);
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPIssuerKeyIDSignatureSubpacket))
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPIssuerKeyIDSignatureSubpacket).Assign(this);
		}
	}

	public partial class TElPGPExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		/// <summary>
		/// Stored as a signed int and saved as four bytes. A negative value is written in its
		/// two's-complement form, so -1 becomes FF FF FF FF.
		/// </summary>
		internal int FExpirationTime;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)3;
			return result;
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 4) )
			{
				Size = 4;
				return;
			}
			
			// Each shift-and-mask takes one byte, high byte first: 3600 (0x00000E10) becomes 00 00
			// 0E 10.
			Buffer[0] = (byte)((FExpirationTime >> 24) & 0xFF);
			Buffer[1] = (byte)((FExpirationTime >> 16) & 0xFF);
			Buffer[2] = (byte)((FExpirationTime >> 8) & 0xFF);
			Buffer[3] = (byte)(FExpirationTime & 0xFF);
			Size = 4;
		}
		
		
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPExpirationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FExpirationTime = (int)((Source as TElPGPExpirationTimeSignatureSubpacket).FExpirationTime);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPExpirationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPExpirationTimeSignatureSubpacket).Assign(this);
		}
		
		public int ExpirationTime
		{
			get
			{
				return FExpirationTime;
			}
			set
			{
				FExpirationTime = value;
			}
		}
	}
	
	public class TElPGPExportableCertificationSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		internal bool FExportable;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)4;
			return result;
		}
		
		/// <summary>
		/// The body is one byte, and any nonzero value reads as true. SaveToBuffer always writes 1
		/// or 0, so a loaded 0x02 saves back as 0x01.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			if ( Size != 1 )
				throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			
			FExportable = !(Buffer[0] == 0);
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 1) )
			{
				Size = 1;
				return;
			}
			
			if (FExportable)
				Buffer[0] = 1;
			else
				Buffer[0] = 0;
			
			Size = 1;
		}
		
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPExportableCertificationSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FExportable = (bool)((Source as TElPGPExportableCertificationSignatureSubpacket).FExportable);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPExportableCertificationSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPExportableCertificationSignatureSubpacket).Assign(this);
		}
		
		public bool Exportable
		{
			get
			{
				return FExportable;
			}
			set
			{
				FExportable = value;
			}
		}
	}

	public class TElPGPTrustSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		internal byte FLevel;
		internal byte FAmount;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)5;
			return result;
		}
		
		/// <summary>
		/// Two-byte body: Buffer[0] is the level and Buffer[1] the amount, stored unchanged and
		/// written back in the same order.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			if ( Size != 2 )
				throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			
			FLevel = (byte)(Buffer[0]);
			FAmount = (byte)(Buffer[1]);
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 2) )
			{
				Size = 2;
				return;
			}
			
			Buffer[0] = FLevel;
			Buffer[1] = FAmount;
			Size = 2;
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPTrustSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FLevel = (byte)((Source as TElPGPTrustSignatureSubpacket).FLevel);
			FAmount = (byte)((Source as TElPGPTrustSignatureSubpacket).FAmount);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPTrustSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPTrustSignatureSubpacket).Assign(this);
		}
		
		public byte Level
		{
			get
			{
				return FLevel;
			}
			set
			{
				FLevel = value;
			}
		}
		
		public byte Amount
		{
			get
			{
				return FAmount;
			}
			set
			{
				FAmount = value;
			}
		}
	}
	
	public class TElPGPRegularExpressionSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		internal string FExpression;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)6;
			return result;
		}
		
		/// <summary>
		/// Decodes the whole Buffer as UTF-8 and ignores Size, so the array passed in must hold
		/// exactly the body.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			FExpression = SBStrUtils.__Global.UTF8ToStr(Buffer);
		}
		
		/// <summary>
		/// Length is the UTF-8 byte count, not the character count, so an expression of "é" needs
		/// Size 2. A null encoding result counts as length 0.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			byte[] buf = SBStrUtils.__Global.StrToUTF8(FExpression);
			int length = buf != null ? buf.Length : 0;

			if (Buffer == null || Size < length)
			{
				Size = length;
				return;
			}

			// Replaces the caller's array through the ref parameter instead of filling it, so the
			// caller reads the body from the Buffer reference it gets back.
			Buffer = SBStrUtils.__Global.StrToUTF8(FExpression);
			Size = length;
		}
		
		/// <summary>
		/// A new packet holds an empty expression rather than null.
		/// </summary>
		public TElPGPRegularExpressionSignatureSubpacket ()
		{
			FExpression = "";
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPRegularExpressionSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FExpression = (string)((Source as TElPGPRegularExpressionSignatureSubpacket).FExpression);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPRegularExpressionSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPRegularExpressionSignatureSubpacket).Assign(this);
		}
		
		public string Expression
		{
			get
			{
				return FExpression;
			}
			set
			{
				FExpression = value;
			}
		}
	}

	
	public class TElPGPRevocableSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		internal bool FRevocable;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)7;
			return result;
		}
		
		/// <summary>
		/// Same one-byte rule as the exportable flag: nonzero reads as true, and saving writes 1 or
		/// 0.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			if ( Size != 1 )
				throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			
			FRevocable = !(Buffer[0] == 0);
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 1) )
			{
				Size = 1;
				return;
			}
			
			if (FRevocable)
				Buffer[0] = 1;
			else
				Buffer[0] = 0;
			
			Size = 1;
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPRevocableSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FRevocable = (bool)((Source as TElPGPRevocableSignatureSubpacket).FRevocable);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPRevocableSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPRevocableSignatureSubpacket).Assign(this);
		}
		
		public bool Revocable
		{
			get
			{
				return FRevocable;
			}
			set
			{
				FRevocable = value;
			}
		}
	}

	
	public partial class TElPGPKeyExpirationTimeSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		/// <summary>
		/// Written as four big-endian bytes like the other time values, and any int, 0 included, is
		/// stored as is.
		/// </summary>
		internal int FExpires;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)9;
			return result;
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 4) )
			{
				Size = 4;
				return;
			}
			Buffer[0] = (byte)((FExpires >> 24) & 0xFF);
			Buffer[1] = (byte)((FExpires >> 16) & 0xFF);
			Buffer[2] = (byte)((FExpires >> 8) & 0xFF);
			Buffer[3] = (byte)(FExpires & 0xFF);
			Size = 4;
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPKeyExpirationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FExpires = (int)((Source as TElPGPKeyExpirationTimeSignatureSubpacket).FExpires);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPKeyExpirationTimeSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPKeyExpirationTimeSignatureSubpacket).Assign(this);
		}
		
		public int Expires
		{
			get
			{
				return FExpires;
			}
			set
			{
				FExpires = value;
			}
		}
	}
	
	
	public class TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		/// <summary>
		/// One byte per entry. Null and an empty array both count as zero entries.
		/// </summary>
		internal byte[] FPreferred;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)11;
			return result;
		}
		
		/// <summary>
		/// Writes only inside the current length. An index at or past PreferredCount is ignored and
		/// does not grow the array, so set PreferredCount first.
		/// </summary>
		public void SetPreferred( int Index,  byte Value)
		{
			if (Index < (FPreferred != null ? FPreferred.Length : 0))
				FPreferred[Index] = Value;
		}
		
		/// <summary>
		/// Returns 0 for an index at or past the end instead of throwing.
		/// </summary>
		public byte GetPreferred( int Index)
		{
			byte result;
			if (Index < (FPreferred != null ? FPreferred.Length : 0))
				result = FPreferred[Index];
			else
				result = (byte)(0);
			
			return result;
		}
		
		/// <summary>
		/// Resizes to Value and zero-fills only the new tail. Going from 3 to 5 entries gives t = 3
		/// and stop = 1, and the loop clears indices 3 and 4. Existing entries keep their values.
		/// </summary>
		protected internal void SetPreferredCount( int Value)
		{
			int t;
			int i;
			
			t = FPreferred != null ? FPreferred.Length : 0;
			
			SBUtils.__Global.SetLength(ref FPreferred, Value);
			if (Value > t)
			{
				int stop = Value - t - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						FPreferred[t + i] = 0;
						i++;
					} while (!(i == stop));
				}
			}
		}
		
		protected internal int GetPreferredCount()
		{
			int result = FPreferred != null ? FPreferred.Length : 0;
			return result;
		}
		
		/// <summary>
		/// Takes the whole body as the list: the array is sized to Size and the first Size bytes of
		/// Buffer are copied, so an empty body gives zero entries.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			SBUtils.__Global.SetLength(ref FPreferred, Size);
			SBUtils.__Global.SBMove(Buffer, 0, FPreferred, 0, Size);
		}
		
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int length = FPreferred != null ? FPreferred.Length : 0;
			if ( (Buffer == null) || (Size < length) )
			{
				Size = length;
				return;
			}
			SBUtils.__Global.SBMove(FPreferred, 0, Buffer, 0, length);
			Size = length;
		}

		
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPreferred);
			base.Destroy();
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			// Stores the result of Copy on the source array, not the source reference itself as
			// the issuer key ID Assign does.
			FPreferred = (byte[])(SBStrUtils.__Global.Copy((Source as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket).FPreferred));
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket).Assign(this);
		}
		
		/// <summary>
		/// IndexerName exposes this indexer as Preferred to other .NET languages. Get and set go
		/// through GetPreferred and SetPreferred with their bounds rules.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Preferred")]
		public byte this[int Index]
		{
			get
			{
				TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Self = this; 
				return (byte)(Self.GetPreferred(Index));
			}
			set
			{
				TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Self = this; 
				Self.SetPreferred(Index, value);
			}
		}
		
		/// <summary>
		/// Setting this resizes through SetPreferredCount, which zero-fills any added slots.
		/// </summary>
		public int PreferredCount
		{
			get
			{
				TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Self = this; 
				return (int)(Self.GetPreferredCount());
			}
			set
			{
				TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Self = this; 
				Self.SetPreferredCount(value);
			}
		}
	}
	
	public class TElPGPRevocationKeySignatureSubpacket : TElPGPSignatureSubpacket
	{
		
		internal byte FRevClass;
		internal byte FAlgID;
		/// <summary>
		/// Filled by LoadFromBuffer and written after the class and algorithm bytes.
		/// </summary>
		internal byte[] FFingerprint;
		
		internal override byte GetPacketType()
		{
			byte result = (byte)12;
			return result;
		}
		
		/// <summary>
		/// The body is fixed at 22 bytes: byte 0 is the revocation class, byte 1 the algorithm ID
		/// and bytes 2 to 21 the fingerprint. Any other size throws.
		/// </summary>
		protected internal override void LoadFromBuffer( byte[] Buffer, int Size)
		{
			if ( Size != 22 )
				throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			
			FRevClass = (byte)(Buffer[0]);
			FAlgID = (byte)(Buffer[1]);
			SBUtils.__Global.SetLength(ref FFingerprint, 20);
			SBUtils.__Global.SBMove(Buffer, 2, FFingerprint, 0, 20);
		}
		
		/// <summary>
		/// Copies 20 bytes from FFingerprint into Buffer[2..21], so FFingerprint must hold at least
		/// 20 bytes before saving.
		/// </summary>
		protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			if ( (Buffer == null) || (Size < 22) )
			{
				Size = 22;
				return;
			}
			
			Buffer[0] = FRevClass;
			Buffer[1] = FAlgID;
			SBUtils.__Global.SBMove(FFingerprint, 0, Buffer, 2, 20);
			Size = 22;
		}
		
		
		public override void Assign(object Source)
		{
			base.Assign(Source);

			if ( !(Source is TElPGPRevocationKeySignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			FRevClass = (byte)((Source as TElPGPRevocationKeySignatureSubpacket).FRevClass);
			FAlgID = (byte)((Source as TElPGPRevocationKeySignatureSubpacket).FAlgID);
			// Shares the fingerprint array with Source, as the issuer key ID Assign shares its key
			// ID.
			FFingerprint = (byte[])((Source as TElPGPRevocationKeySignatureSubpacket).FFingerprint);
		}
		
		public override void AssignTo(object Dest)
		{
			if ( !(Dest is TElPGPRevocationKeySignatureSubpacket) )
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");

			(Dest as TElPGPRevocationKeySignatureSubpacket).Assign(this);
		}
		
		
		public byte RevClass
		{
			get
			{
				return FRevClass;
			}
			set
			{
				FRevClass = value;
			}
		}
		
		public byte AlgID
		{
			get
			{
				return FAlgID;
			}
			set
			{
				FAlgID = value;
			}
		}
		
		public byte[] Fingerprint
		{
			get
			{
				return FFingerprint;
			}
			set
			{
				FFingerprint = value;
			}
		}
	}
}
