/*
 * Defines three ZIP entity extensions that each turn their fields into a raw body of bytes and
 * read them back: a UTF-8 file name guarded by a CRC, an extended timestamp whose flag byte picks
 * which times follow, and a Unix block holding two times and an optional user and group id. Each
 * class sets its extension type code in its constructor and overrides GetBodySize, LoadFromBuffer,
 * SaveToBuffer and Assign from TElZipEntityExtension. In SaveToBuffer, when the buffer is too
 * small, the method returns false and sets Size to the required BodySize, so the caller can grow
 * the buffer and call again. Both timestamp classes read the global UseUTCTimeInNewEntries setting
 * in their constructors to choose the local or UTC clock for new entries.
 */
using System;
using SBArcBase;
using SBZipConst;
using SBCrypto;
using SBZLibrary;
using SBStrUtils;
using SBZipUtils;
using SBUtils;
namespace SBZipEntities
{
	using BytesIO;
	using SBZipArcProp;
	using SBCustomCertStorage;
	using SBDLLLoader;
	
	#pragma warning disable 109, 114, 219, 429, 168, 162
	/// <summary>
	/// Body layout is one version byte, then a four-byte CRC of the name, then the raw name bytes
	/// filling the rest of the body.
	/// </summary>
	public class TElZipEntityUTF8FileNameExtension : SBZipEntities.TElZipEntityExtension
	{
		
		protected uint FVersion;
		
		/// <summary>
		/// Either computed by SetFileName or taken as stored by LoadFromBuffer, so after a load it
		/// may not match FFileName.
		/// </summary>
		protected uint FCRC32;
		
		protected byte[] FFileName;
		
		/// <summary>
		/// Set only by LoadFromBuffer, by the CRC32Valid setter and by the constructor (true);
		/// SetFileName and the CRC32 setter leave it unchanged.
		/// </summary>
		protected bool FCRC32Valid;
		
		/// <summary>
		/// Five fixed bytes plus the name length, with a null name counted as zero; a 10-byte name
		/// gives 15.
		/// </summary>
		protected override int GetBodySize()
		{
			int result = default(int);
			result = 5;
			byte[] Name = this.FFileName;
			int NameLength;
			if (Name != null)
			{
				NameLength = (int) (((System.Array) Name).Length);
			}
			else
			{
				NameLength = 0;
			}
			return result + NameLength;
		}
		
		/// <summary>
		/// Stores the name and recomputes FCRC32 from it, keeping the CRC consistent with the name
		/// written by SaveToBuffer.
		/// </summary>
		protected void SetFileName(byte[] Value)
		{
			this.FFileName = SBUtils.__Global.CloneArray(Value);
			// Seeding with all ones and XORing the result with all ones matches the check in
			// LoadFromBuffer, so a name set here compares valid after a save and reload.
			uint InitialCRC = System.UInt32.MaxValue;
			this.FCRC32 = (uint) (SBCRC.__Global.CRC32(Value, (int) (Value != null?((System.Array) Value).Length:0), (int) (System.Int32) InitialCRC) ^ InitialCRC);
		}
		
		/// <summary>
		/// A new instance has version 1, an empty name and a CRC of 0, with CRC32Valid already
		/// true.
		/// </summary>
		public TElZipEntityUTF8FileNameExtension()
		{
			unchecked
			{
				this.FExtensionType = (ushort) 0x7075;
				this.FVersion = (uint) 1;
				this.FCRC32 = (uint) 0;
				this.FFileName = SBUtils.__Global.EmptyArray();
				this.FCRC32Valid = true;
			}
		}
		
		/// <summary>
		/// The name array is released before the base class is torn down.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref this.FFileName);
			base.Destroy();
		}
		
		/// <summary>
		/// base.Assign runs before the type check, so a source of the wrong type has its base
		/// fields copied before the exception is thrown; FCRC32Valid is not copied from the source.
		/// </summary>
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUTF8FileNameExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			this.FVersion = (uint) (Source as TElZipEntityUTF8FileNameExtension).Version;
			this.FCRC32 = (uint) (Source as TElZipEntityUTF8FileNameExtension).CRC32;
			this.FFileName = SBUtils.__Global.CloneArray((Source as TElZipEntityUTF8FileNameExtension).FileName);
		}
		
		/// <summary>
		/// Needs at least the five fixed bytes; the name takes all remaining bytes, so Size 12
		/// yields a 7-byte name and Size 5 an empty one.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 5)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			this.FVersion = (uint) Buffer[Index];
			Index++;
			Size--;
			this.FCRC32 = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			Index += 4;
			Size -= 4;
			SBUtils.__Global.SetLength(ref this.FFileName, Size);
			SBUtils.__Global.SBMove(Buffer, Index, this.FFileName, 0, Size);
			uint InitialCRC = System.UInt32.MaxValue;
			// A mismatch does not throw; it only clears FCRC32Valid, leaving the caller to decide
			// whether to trust the name.
			this.FCRC32Valid = this.FCRC32 == (uint) (SBCRC.__Global.CRC32(this.FFileName, (int) (this.FFileName != null?((System.Array) this.FFileName).Length:0), (int) (System.Int32) InitialCRC) ^ InitialCRC);
		}
		
		/// <summary>
		/// On success the version byte goes at Index, the CRC at Index+1 and the name at Index+5,
		/// and Size is set to BodySize; on failure nothing is written.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool result = default(bool);
			if (Size < this.BodySize)
			{
				result = false;
				Size = this.BodySize;
				return result;
			}
			Buffer[Index] = (byte) this.FVersion;
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 1, this.FCRC32);
			SBUtils.__Global.SBMove(this.FFileName, 0, Buffer, Index + 5, (int) (this.FFileName != null?((System.Array) this.FFileName).Length:0));
			result = true;
			Size = this.BodySize;
			return result;
		}
		
		public uint Version
		{
			get
			{
				return this.FVersion;
			}
		}
		
		public uint CRC32
		{
			get
			{
				return this.FCRC32;
			}
			// Setting the CRC directly does not recheck it against the name or update CRC32Valid.
			set
			{
				this.FCRC32 = (uint) value;
			}
		}
		
		/// <summary>
		/// Indicates whether the CRC32 field in the entity header is consistent with the filename in it. 
		/// </summary>
		public bool CRC32Valid
		{
			get
			{
				return this.FCRC32Valid;
			}
			set
			{
				this.FCRC32Valid = value;
			}
		}
		
		public byte[] FileName
		{
			get
			{
				return this.FFileName;
			}
			set
			{
				// Routed through SetFileName so the CRC is recomputed.
				this.SetFileName(value);
			}
		}
		
	}
	
	/// <summary>
	/// Flag bit 1 marks a modify time, bit 2 an access time and bit 4 a create time; the times
	/// follow the flag byte in that order as four-byte Unix times.
	/// </summary>
	public class TElZipEntityExtendedTimestampExtension : SBZipEntities.TElZipEntityExtension
	{
		
		protected byte FFlags;
		
		protected uint FModifyTime;
		
		protected uint FAccessTime;
		
		protected uint FCreateTime;
		
		protected uint FOtherTime;
		
		/// <summary>
		/// True when LoadFromBuffer found the body ended after the modify time, which hides access,
		/// create and other times from the availability getters and GetBodySize.
		/// </summary>
		protected bool FCentralHeader;
		
		protected bool GetModifyTimeAvailable()
		{
			bool result = default(bool);
			result = (this.FFlags & 1) == 1;
			return result;
		}
		
		protected void SetModifyTimeAvailable(bool Value)
		{
			if (Value)
			{
				this.FFlags |= 1;
			}
			else
			{
				unchecked
				{
					this.FFlags = (byte) (this.FFlags & (byte) (~ 0x01));
				}
			}
		}
		
		protected bool GetAccessTimeAvailable()
		{
			bool result = default(bool);
			// Requires the flag bit and a non-central form, so a central body loaded with flags 7
			// reports false here while ModifyTimeAvailable stays true.
			result = (this.FFlags & 2) == 2 && !this.FCentralHeader;
			return result;
		}
		
		protected void SetAccessTimeavailable(bool Value)
		{
			if (Value)
			{
				this.FFlags |= 2;
			}
			else
			{
				unchecked
				{
					this.FFlags = (byte) (this.FFlags & (byte) (~ 0x02));
				}
			}
		}
		
		protected bool GetCreateTimeAvailable()
		{
			bool result = default(bool);
			result = (this.FFlags & 4) == 4 && !this.FCentralHeader;
			return result;
		}
		
		protected void SetCreateTimeavailable(bool Value)
		{
			if (Value)
			{
				this.FFlags |= 4;
			}
			else
			{
				unchecked
				{
					this.FFlags = (byte) (this.FFlags & (byte) (~ 0x04));
				}
			}
		}
		
		protected bool GetOtherTimeAvailable()
		{
			bool result = default(bool);
			// Any bit above the low three counts, so flags 0x0F reports true unless the extension
			// is in central form.
			result = (this.FFlags & (~ 0x07)) != 0 && !this.FCentralHeader;
			return result;
		}
		
		/// <summary>
		/// One flag byte plus four per available time: default flags 7 give 13, while a central
		/// body with the same flags gives 5.
		/// </summary>
		protected override int GetBodySize()
		{
			int result = default(int);
			result = 1;
			if (this.ModifyTimeAvailable)
			{
				result += 4;
			}
			if (this.AccessTimeAvailable)
			{
				result += 4;
			}
			if (this.CreateTimeAvailable)
			{
				result += 4;
			}
			return result;
		}
		
		/// <summary>
		/// All three known flag bits start set and all three times start at the current Unix time;
		/// FOtherTime stays 0 and FCentralHeader false.
		/// </summary>
		public TElZipEntityExtendedTimestampExtension()
		{
			unchecked
			{
				this.FExtensionType = (ushort) 0x5455;
				this.FFlags = (byte) 0x07;
				if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				{
					this.FModifyTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
					this.FAccessTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
					this.FCreateTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
				}
				else
				{
					this.FModifyTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
					this.FAccessTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
					this.FCreateTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
				}
				this.FCentralHeader = false;
			}
		}
		
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityExtendedTimestampExtension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			this.FFlags = (byte) (Source as TElZipEntityExtendedTimestampExtension).FFlags;
			this.FModifyTime = (uint) (Source as TElZipEntityExtendedTimestampExtension).FModifyTime;
			this.FAccessTime = (uint) (Source as TElZipEntityExtendedTimestampExtension).FAccessTime;
			this.FCreateTime = (uint) (Source as TElZipEntityExtendedTimestampExtension).FCreateTime;
			this.FCentralHeader = (bool) (Source as TElZipEntityExtendedTimestampExtension).FCentralHeader;
		}
		
		/// <summary>
		/// ReadSize is an absolute buffer position, so each bounds check subtracts Index to compare
		/// consumed bytes against Size.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 1)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			this.FFlags = (byte) Buffer[Index];
			int ReadSize = Index + 1;
			if ((this.FFlags & 1) == 1)
			{
				if (Size < 5)
				{
					throw new SBZipUtils.EElZipError("Extensions parsing error");
				}
				this.FModifyTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, ReadSize);
				ReadSize += 4;
			}
			// A body that ends right after the flag byte and optional modify time is taken as
			// central form; flags 7 with Size 5 lands here, as does any flag value with Size 1 and
			// bit 1 clear.
			if (ReadSize - Index == Size)
			{
				this.FCentralHeader = true;
			}
			else
			{
				this.FCentralHeader = false;
				if ((this.FFlags & 2) == 2)
				{
					if (Size < ReadSize + 4 - Index)
					{
						throw new SBZipUtils.EElZipError("Extensions parsing error");
					}
					this.FAccessTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, ReadSize);
					ReadSize += 4;
				}
				if ((this.FFlags & 4) == 4)
				{
					if (Size < ReadSize + 4 - Index)
					{
						throw new SBZipUtils.EElZipError("Extensions parsing error");
					}
					this.FCreateTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, ReadSize);
					ReadSize += 4;
				}
				// An extra time after the known ones is read only when four more bytes remain;
				// otherwise it becomes 0 without raising an error.
				if ((this.FFlags & (~ 0x07)) != 0)
				{
					if (Size >= ReadSize + 4 - Index)
					{
						this.FOtherTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, ReadSize);
					}
					else
					{
						this.FOtherTime = (uint) 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Writes the flag byte and then only the times whose availability getters return true, in
		/// modify, access, create order; no other-time value is written.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool result = default(bool);
			if (Size < this.BodySize)
			{
				result = false;
				Size = this.BodySize;
				return result;
			}
			// The flag byte is written unchanged, so unknown bits and, in central form, the access
			// and create bits are kept even though those times are not written.
			Buffer[Index] = (byte) this.FFlags;
			int Pos = Index + 1;
			if (this.ModifyTimeAvailable)
			{
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Pos, this.FModifyTime);
				Pos += 4;
			}
			if (this.AccessTimeAvailable)
			{
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Pos, this.FAccessTime);
				Pos += 4;
			}
			if (this.CreateTimeAvailable)
			{
				SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Pos, this.FCreateTime);
				Pos += 4;
			}
			// Equals BodySize, because GetBodySize counts the same available times written above.
			Size = Pos - Index;
			result = true;
			return result;
		}
		
		public bool ModifyTimeAvailable
		{
			get
			{
				return this.GetModifyTimeAvailable();
			}
			set
			{
				this.SetModifyTimeAvailable((bool) value);
			}
		}
		
		public bool AccessTimeAvailable
		{
			get
			{
				return this.GetAccessTimeAvailable();
			}
			set
			{
				this.SetAccessTimeavailable((bool) value);
			}
		}
		
		public bool CreateTimeAvailable
		{
			get
			{
				return this.GetCreateTimeAvailable();
			}
			set
			{
				this.SetCreateTimeavailable((bool) value);
			}
		}
		
		/// <summary>
		/// Returns <c>true</c> when flag bits other than the three known ones are set and the extension does not come from a central header.
		/// </summary>
		public bool OtherTimeAvailable
		{
			get
			{
				return this.GetOtherTimeAvailable();
			}
		}
		
		public uint ModifyTime
		{
			get
			{
				return this.FModifyTime;
			}
			set
			{
				this.FModifyTime = (uint) value;
			}
		}
		
		public uint AccessTime
		{
			get
			{
				return this.FAccessTime;
			}
			set
			{
				this.FAccessTime = (uint) value;
			}
		}
		
		public uint CreateTime
		{
			get
			{
				return this.FCreateTime;
			}
			set
			{
				this.FCreateTime = (uint) value;
			}
		}
		
		public uint OtherTime
		{
			get
			{
				return this.FOtherTime;
			}
			set
			{
				this.FOtherTime = (uint) value;
			}
		}
		
		public bool CentralHeader
		{
			get
			{
				return this.FCentralHeader;
			}
		}
		
	}
	
	/// <summary>
	/// Body is a four-byte modify time and a four-byte access time, optionally followed by two-byte
	/// user and group ids, so it is 8 or 12 bytes.
	/// </summary>
	public class TElZipEntityUnix1Extension : SBZipEntities.TElZipEntityExtension
	{
		
		protected uint FModifyTime;
		
		protected uint FAccessTime;
		
		protected uint FUID;
		
		protected uint FGID;
		
		protected bool FUIDAndGIDAvailable;
		
		protected override int GetBodySize()
		{
			int result = default(int);
			if (this.FUIDAndGIDAvailable)
			{
				result = 12;
			}
			else
			{
				result = 8;
			}
			return result;
		}
		
		/// <summary>
		/// Ids start at 0 and are marked unavailable, so a new instance saves an 8-byte body.
		/// </summary>
		public TElZipEntityUnix1Extension()
		{
			unchecked
			{
				this.FExtensionType = (ushort) 0x5855;
				if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				{
					this.FModifyTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
					this.FAccessTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeNow());
				}
				else
				{
					this.FModifyTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
					this.FAccessTime = (uint) SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.DateTimeUtcNow());
				}
				this.FUID = (uint) 0;
				this.FGID = (uint) 0;
				this.FUIDAndGIDAvailable = false;
			}
		}
		
		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityUnix1Extension))
			{
				throw new SBZipUtils.EElZipError("Invalid type cast");
			}
			this.FModifyTime = (uint) (Source as TElZipEntityUnix1Extension).FModifyTime;
			this.FAccessTime = (uint) (Source as TElZipEntityUnix1Extension).FAccessTime;
			this.FUID = (uint) (Source as TElZipEntityUnix1Extension).FUID;
			this.FGID = (uint) (Source as TElZipEntityUnix1Extension).FGID;
			this.FUIDAndGIDAvailable = (bool) (Source as TElZipEntityUnix1Extension).FUIDAndGIDAvailable;
		}
		
		/// <summary>
		/// Only bodies of exactly 8 or 12 bytes are accepted; with 8 bytes the previous FUID and
		/// FGID values are kept but marked unavailable.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size != 8 && Size != 12)
			{
				throw new SBZipUtils.EElZipError("Extensions parsing error");
			}
			this.FModifyTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
			this.FAccessTime = (uint) SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
			this.FUIDAndGIDAvailable = Size > 8;
			if (this.FUIDAndGIDAvailable)
			{
				// The ids are stored as two-byte values at offsets 8 and 10 and widened into the
				// uint fields.
				this.FUID = (uint) SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 8);
				this.FGID = (uint) SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 10);
			}
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			bool result = default(bool);
			if (Size < this.BodySize)
			{
				result = false;
				Size = this.BodySize;
				return result;
			}
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index, this.FModifyTime);
			SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 4, this.FAccessTime);
			if (this.FUIDAndGIDAvailable)
			{
				// The ids are written as two-byte fields to match the layout read by
				// LoadFromBuffer.
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 8, (uint) this.FUID);
				SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 10, (uint) this.FGID);
			}
			result = true;
			Size = this.BodySize;
			return result;
		}
		
		public uint ModifyTime
		{
			get
			{
				return this.FModifyTime;
			}
			set
			{
				this.FModifyTime = (uint) value;
			}
		}
		
		public uint AccessTime
		{
			get
			{
				return this.FAccessTime;
			}
			set
			{
				this.FAccessTime = (uint) value;
			}
		}
		
		/// <summary>
		/// Switching this flag changes BodySize between 8 and 12 and decides whether SaveToBuffer
		/// writes the ids.
		/// </summary>
		public bool UIDAndGIDAvailable
		{
			get
			{
				return this.FUIDAndGIDAvailable;
			}
			set
			{
				this.FUIDAndGIDAvailable = (bool) value;
			}
		}
		
		public uint UID
		{
			get
			{
				return this.FUID;
			}
			set
			{
				this.FUID = (uint) value;
			}
		}
		
		public uint GID
		{
			get
			{
				return this.FGID;
			}
			set
			{
				this.FGID = (uint) value;
			}
		}
		
	}
	#pragma warning restore 109, 114, 219, 429, 168, 162
}
