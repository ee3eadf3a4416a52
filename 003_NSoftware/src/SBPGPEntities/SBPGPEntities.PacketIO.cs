using System;
using SBPGPExceptions;

namespace SBPGPEntities
{
	// Packet framing of TElPGPEntity (RFC 4880, 4.2): the header octet, old-format lengths (1, 2, 4
	// octets or indeterminate) and new-format lengths (1, 2, 5 octets or partial body lengths).
	public partial class TElPGPEntity
	{
		private bool FPartialChunk;

		private int ReadExact(byte[] Buffer, int Count, ref bool Last)
		{
			int Total = 0;
			byte[] Part = new byte[Count];
			Last = false;
			while ((Total < Count) && !Last)
			{
				int Written = 0;
				DoRead(ref Part, Count - Total, ref Written, ref Last);
				SBUtils.__Global.SBMove(Part, 0, Buffer, Total, Written);
				Total += Written;
				if ((Written == 0) && !Last && AsyncMode)
					break;
			}
			return Total;
		}

		private uint ReadLengthOctets(int Count)
		{
			byte[] Buf = new byte[Count];
			bool Last = false;
			if (ReadExact(Buf, Count, ref Last) < Count)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			uint Result = 0;
			for (int i = 0; i < Count; i++)
				Result = (Result << 8) | Buf[i];
			return Result;
		}

		private void ReadNewLength()
		{
			uint First = ReadLengthOctets(1);
			FPartialChunk = false;
			if (First < 192)
				FBytesNeeded = First;
			else if (First < 224)
				FBytesNeeded = ((First - 192) << 8) + ReadLengthOctets(1) + 192;
			else if (First == 255)
				FBytesNeeded = ReadLengthOctets(4);
			else
			{
				FBytesNeeded = (uint)1 << (int)(First & 0x1F);
				FPartialChunk = true;
			}
			FPacketSize += (int)FBytesNeeded;
			FLoadState = TSBPGPLoadState.lsChunk;
		}

		private void FinishLoad()
		{
			FLoadState = TSBPGPLoadState.lsFinished;
			FLoading = false;
			if (FOnFinish != null)
				FOnFinish(this);
		}

		private void LoadStep()
		{
			bool Last = false;
			switch (FLoadState)
			{
				case TSBPGPLoadState.lsHeader:
				{
					byte[] Hdr = new byte[1];
					if (ReadExact(Hdr, 1, ref Last) < 1)
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					if ((Hdr[0] & 0x80) == 0)
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					FOldPacket = (Hdr[0] & 0x40) == 0;
					FPacketType = FOldPacket ? (byte)((Hdr[0] & 0x3C) >> 2) : (byte)(Hdr[0] & 0x3F);
					if (!IsValidType(FPacketType))
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					FPacketSize = 0;
					if (!FOldPacket)
						ReadNewLength();
					else
					{
						int LenType = Hdr[0] & 0x03;
						if (LenType == 3)
							FLoadState = TSBPGPLoadState.lsUndefSizeChunk;
						else
						{
							FBytesNeeded = ReadLengthOctets(1 << LenType);
							FPacketSize = (int)FBytesNeeded;
							FPartialChunk = false;
							FLoadState = TSBPGPLoadState.lsChunk;
						}
					}
					if ((FLoadState == TSBPGPLoadState.lsChunk) && (FBytesNeeded == 0) && !FPartialChunk)
					{
						LoadBodyChunk(new byte[0], true);
						FinishLoad();
					}
					break;
				}
				case TSBPGPLoadState.lsChunk:
				{
					int Size = (int)Math.Min(FBytesNeeded, (uint)__Global.SB_PGP_BLOCK_SIZE);
					byte[] Data = new byte[Size];
					int Got = ReadExact(Data, Size, ref Last);
					if ((Got < Size) && !AsyncMode)
						throw new EElPGPInvalidPacketException("Invalid PGP packet");
					SBUtils.__Global.SetLength(ref Data, Got);
					FBytesNeeded -= (uint)Got;
					bool Done = (FBytesNeeded == 0) && !FPartialChunk;
					LoadBodyChunk(Data, Done);
					if (Done)
						FinishLoad();
					else if (FBytesNeeded == 0)
						ReadNewLength();
					break;
				}
				case TSBPGPLoadState.lsUndefSizeChunk:
				{
					byte[] Data = new byte[__Global.SB_PGP_BLOCK_SIZE];
					int Got = ReadExact(Data, Data.Length, ref Last);
					SBUtils.__Global.SetLength(ref Data, Got);
					FPacketSize += Got;
					LoadBodyChunk(Data, Last);
					if (Last)
						FinishLoad();
					break;
				}
			}
		}

		/// <summary>
		/// Reads one packet (header, length, body) through OnRead. In async mode only the state is
		/// set; each DataAvailable call then takes the next step.
		/// </summary>
		public virtual void Load(object AReadUserData, object AWriteUserData)
		{
			FReadUserData = AReadUserData;
			FWriteUserData = AWriteUserData;
			FLoading = true;
			FPartialChunk = false;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			BeforeLoad();
			FLoadState = TSBPGPLoadState.lsHeader;
			if (!AsyncMode)
			{
				while (FLoadState != TSBPGPLoadState.lsFinished)
					LoadStep();
			}
		}

		public virtual void DataAvailable()
		{
			if (FLoading && (FLoadState != TSBPGPLoadState.lsFinished))
				LoadStep();
		}

		/// <summary>
		/// Writes the packet through OnWrite: the body from BeforeSave/SaveBodyChunk behind an
		/// old-format header (OldPacket, tags below 16) or a new-format header.
		/// </summary>
		public virtual void Save(object AReadUserData, object AWriteUserData)
		{
			FReadUserData = AReadUserData;
			FWriteUserData = AWriteUserData;
			FLoading = false;
			// WriteFlags bit 2 with bit 1: the form a signature hashes (RFC 4880, 5.2.4): a key packet
			// as its public part behind 0x99 and a 2-octet length, a user ID / attribute behind 0xB4 /
			// 0xD1 and a 4-octet length; bit 1 alone: the body without a header.
			bool HashForm = (FWriteFlags & 1) != 0;
			bool HashPrefix = HashForm && ((FWriteFlags & 2) != 0);
			if (HashPrefix && (this is TElPGPPublicKeyEntity))
				(this as TElPGPPublicKeyEntity).SavePublicKeyFields();
			else
				BeforeSave();
			byte[] Body = new byte[0];
			byte[] Chunk = new byte[__Global.SB_PGP_BLOCK_SIZE];
			bool Last = false;
			while (!Last)
			{
				int Size = SaveBodyChunk(ref Chunk, Chunk.Length, ref Last);
				int Old = Body.Length;
				SBUtils.__Global.SetLength(ref Body, Old + Size);
				SBUtils.__Global.SBMove(Chunk, 0, Body, Old, Size);
			}
			byte[] Hdr;
			if (!HashForm)
				Hdr = MakePacketHeader(FPacketType, Body.Length, FOldPacket && (FPacketType < 16));
			else if (!HashPrefix)
				Hdr = new byte[0];
			else if ((FPacketType == 13) || (FPacketType == 17))
				Hdr = new byte[] { (byte)(FPacketType == 13 ? 0xB4 : 0xD1), (byte)(Body.Length >> 24), (byte)(Body.Length >> 16), (byte)(Body.Length >> 8), (byte)Body.Length };
			else
				Hdr = new byte[] { 0x99, (byte)(Body.Length >> 8), (byte)Body.Length };
			if (Hdr.Length > 0)
				DoWrite(Hdr, 0, Hdr.Length);
			if (Body.Length > 0)
				DoWrite(Body, 0, Body.Length);
			FLoadState = TSBPGPLoadState.lsFinished;
			if (FOnFinish != null)
				FOnFinish(this);
		}

		internal static byte[] MakePacketHeader(byte PacketType, int Length, bool OldFormat)
		{
			uint Len = (uint)Length;
			if (OldFormat)
			{
				int LenType = Len < 0x100 ? 0 : (Len < 0x10000 ? 1 : 2);
				int Octets = 1 << LenType;
				byte[] Res = new byte[1 + Octets];
				Res[0] = (byte)(0x80 | (PacketType << 2) | LenType);
				for (int i = 0; i < Octets; i++)
					Res[Octets - i] = (byte)(Len >> (8 * i));
				return Res;
			}
			if (Len < 192)
				return new byte[] { (byte)(0xC0 | PacketType), (byte)Len };
			if (Len < 8384)
				return new byte[] { (byte)(0xC0 | PacketType), (byte)(((Len - 192) >> 8) + 192), (byte)((Len - 192) & 0xFF) };
			return new byte[] { (byte)(0xC0 | PacketType), 0xFF, (byte)(Len >> 24), (byte)(Len >> 16), (byte)(Len >> 8), (byte)Len };
		}
	}
}

namespace SBPGPEntities
{
	// Streaming save (RFC 4880, 4.2.2.4): the packet header is written once; data whose end is not
	// known yet goes out in partial body lengths (powers of two, the first at least 512 octets), the
	// rest behind a definite length when the last chunk comes.
	public partial class TElPGPStreamingEntity
	{
		private byte[] FPendingOut;

		protected internal void SaveBodyChunk(byte[] Buffer, bool Last)
		{
			int BufLen = Buffer == null ? 0 : Buffer.Length;
			int Old = FPendingOut == null ? 0 : FPendingOut.Length;
			if (!FHeaderWritten && (FBuffer != null) && (FBuffer.Length > 0) && (Old == 0))
			{
				FPendingOut = SBUtils.__Global.CloneArray(FBuffer);
				SBUtils.__Global.SetLength(ref FBuffer, 0);
				Old = FPendingOut.Length;
			}
			SBUtils.__Global.SetLength(ref FPendingOut, Old + BufLen);
			if (BufLen > 0)
				SBUtils.__Global.SBMove(Buffer, 0, FPendingOut, Old, BufLen);
			if (!FHeaderWritten && Last)
			{
				byte[] Hdr = MakePacketHeader(FPacketType, FPendingOut.Length, false);
				DoWrite(FWriteUserData, Hdr, 0, Hdr.Length);
				FHeaderWritten = true;
			}
			else if (!FHeaderWritten && (FPendingOut.Length >= 512))
			{
				DoWrite(FWriteUserData, new byte[] { (byte)(0xC0 | FPacketType) }, 0, 1);
				FHeaderWritten = true;
			}
			if (!FHeaderWritten)
				return;
			int Pos = 0;
			int Left = FPendingOut.Length;
			if (!Last)
			{
				while (Left >= 512)
				{
					int Power = 9;
					while ((Power < 30) && ((1 << (Power + 1)) <= Left))
						Power++;
					DoWrite(FWriteUserData, new byte[] { (byte)(224 + Power) }, 0, 1);
					DoWrite(FWriteUserData, FPendingOut, Pos, 1 << Power);
					Pos += 1 << Power;
					Left -= 1 << Power;
				}
				byte[] Rest = new byte[Left];
				SBUtils.__Global.SBMove(FPendingOut, Pos, Rest, 0, Left);
				FPendingOut = Rest;
				return;
			}
			byte[] Len = MakePacketHeader(FPacketType, Left, false);
			DoWrite(FWriteUserData, Len, 1, Len.Length - 1);
			if (Left > 0)
				DoWrite(FWriteUserData, FPendingOut, 0, Left);
			FPendingOut = null;
		}
	}
}

namespace SBPGPEntities
{
	// Public-key packet body (RFC 4880, 5.5.2; RFC 6637 for EC): version, creation time, (v2/v3:
	// validity days,) algorithm, then the algorithm's MPIs; each slot of FKeyMaterial keeps the MPI
	// with its bit-count prefix, as SavePublicKeyFields writes it back.
	public partial class TElPGPPublicKeyEntity
	{
		private byte[] TakeMPI(ref int pos, ref int len)
		{
			int Size = SBPGPUtils.__Global.MPIntSize(FBuffer, pos, len);
			if ((Size < 2) || (Size > len))
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			byte[] Res = new byte[Size];
			SBUtils.__Global.SBMove(FBuffer, pos, Res, 0, Size);
			pos += Size;
			len -= Size;
			return Res;
		}

		private byte[] TakeOID(ref int pos, ref int len)
		{
			if (len < 1)
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			int Size = FBuffer[pos];
			if ((Size == 0) || (Size == 255) || (Size > len - 1))
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			byte[] Res = new byte[Size];
			SBUtils.__Global.SBMove(FBuffer, pos + 1, Res, 0, Size);
			pos += Size + 1;
			len -= Size + 1;
			return Res;
		}

		protected internal void LoadPublicKeyFields(ref int pos, ref int len)
		{
			if (len < 1)
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			FVersion = FBuffer[pos];
			int Fixed = (FVersion == 4) ? 6 : (((FVersion == 2) || (FVersion == 3)) ? 8 : 0);
			if ((Fixed == 0) || (len < Fixed))
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			FOrigTimestamp = ((uint)FBuffer[pos + 1] << 24) | ((uint)FBuffer[pos + 2] << 16) | ((uint)FBuffer[pos + 3] << 8) | FBuffer[pos + 4];
			FTimestamp = DateTimeOffset.FromUnixTimeSeconds(FOrigTimestamp).UtcDateTime;
			if (Fixed == 8)
			{
				FExpires = (FBuffer[pos + 5] << 8) | FBuffer[pos + 6];
				FPublicKeyAlgorithm = FBuffer[pos + 7];
			}
			else
			{
				FExpires = 0;
				FPublicKeyAlgorithm = FBuffer[pos + 5];
			}
			pos += Fixed;
			len -= Fixed;
			for (int i = 0; i < FKeyMaterial.Length; i++)
				FKeyMaterial[i] = null;
			int Count;
			if (Fixed == 8)
				Count = 2;
			else
			{
				switch (FPublicKeyAlgorithm)
				{
					case 1: case 2: case 3: Count = 2; break;
					case 17: Count = 4; break;
					case 16: case 20: Count = 3; break;
					case 18: case 19: case 22:
						FCurveOID = TakeOID(ref pos, ref len);
						Count = 1;
						break;
					default:
						throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
				}
			}
			for (int i = 0; i < Count; i++)
				FKeyMaterial[i] = TakeMPI(ref pos, ref len);
			if ((Fixed == 6) && (FPublicKeyAlgorithm == 18))
			{
				// KDF parameters: size 3, reserved 0x01, hash algorithm, key-wrap algorithm.
				if ((len < 4) || (FBuffer[pos] != 3) || (FBuffer[pos + 1] != 1))
					throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
				FKDFHashAlgorithm = FBuffer[pos + 2];
				FKEKSymmetricAlgorithm = FBuffer[pos + 3];
				pos += 4;
				len -= 4;
			}
		}
	}
}

namespace SBPGPEntities
{
	// Skipping a packet no handler takes (RFC 4880, 4.2): the header octet is already read into
	// FBuffer[0]; the length octets and the body are read and dropped. Found reports the end of input.
	public partial class TElPGPStreamProcessor
	{
		private bool SkipRead(int Count, ref bool Found)
		{
			byte[] Buf = new byte[Math.Max(Count, 1)];
			while ((Count > 0) && !Found)
			{
				int Written = 0;
				DoRead(ref Buf, Math.Min(Count, Buf.Length), ref Written, ref Found);
				if (Written <= 0)
					return false;
				Count -= Written;
			}
			return Count == 0;
		}

		private long SkipReadLength(int Octets, ref bool Found)
		{
			byte[] Buf = new byte[Octets];
			int Got = 0;
			while ((Got < Octets) && !Found)
			{
				int Written = 0;
				byte[] Part = new byte[Octets - Got];
				DoRead(ref Part, Octets - Got, ref Written, ref Found);
				if (Written <= 0)
					break;
				SBUtils.__Global.SBMove(Part, 0, Buf, Got, Written);
				Got += Written;
			}
			if (Got < Octets)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			long Res = 0;
			for (int i = 0; i < Octets; i++)
				Res = (Res << 8) | Buf[i];
			return Res;
		}

		protected void SkipPacket(byte Header, ref bool Found)
		{
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			if ((Header & 0x40) == 0)
			{
				int LenType = Header & 0x03;
				if (LenType == 3)
				{
					while (!Found && SkipRead(TElPGPEntity.MaxSkipChunk, ref Found)) { }
					Found = true;
					return;
				}
				long Len = SkipReadLength(1 << LenType, ref Found);
				if (!SkipRead((int)Len, ref Found) && (Len > 0))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				return;
			}
			while (true)
			{
				long First = SkipReadLength(1, ref Found);
				long Len;
				bool Partial = false;
				if (First < 192)
					Len = First;
				else if (First < 224)
					Len = ((First - 192) << 8) + SkipReadLength(1, ref Found) + 192;
				else if (First == 255)
					Len = SkipReadLength(4, ref Found);
				else
				{
					Len = 1L << (int)(First & 0x1F);
					Partial = true;
				}
				if (!SkipRead((int)Len, ref Found) && (Len > 0))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				if (!Partial)
					return;
			}
		}
	}

	public partial class TElPGPEntity
	{
		internal const int MaxSkipChunk = 65536;
	}
}

namespace SBPGPEntities
{
	// Signature packet body (RFC 4880, 5.2.2 version 3, 5.2.3 version 4): the inverse of BeforeSave.
	public partial class TElPGPSignatureEntity
	{
		internal static TElPGPSignatureSubpacket CreateSubpacket(byte SubpacketType)
		{
			switch (SubpacketType)
			{
				case 2: return new TElPGPCreationTimeSignatureSubpacket();
				case 3: return new TElPGPExpirationTimeSignatureSubpacket();
				case 4: return new TElPGPExportableCertificationSignatureSubpacket();
				case 5: return new TElPGPTrustSignatureSubpacket();
				case 6: return new TElPGPRegularExpressionSignatureSubpacket();
				case 7: return new TElPGPRevocableSignatureSubpacket();
				case 9: return new TElPGPKeyExpirationTimeSignatureSubpacket();
				case 11: return new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
				case 12: return new TElPGPRevocationKeySignatureSubpacket();
				case 16: return new TElPGPIssuerKeyIDSignatureSubpacket();
				case 20: return new TElPGPNotationDataSignatureSubpacket();
				case 21: return new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
				case 22: return new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
				case 23: return new TElPGPKeyServerPreferencesSignatureSubpacket();
				case 24: return new TElPGPPreferredKeyServerSignatureSubpacket();
				case 25: return new TElPGPPrimaryUserIDSignatureSubpacket();
				case 26: return new TElPGPPolicyURLSignatureSubpacket();
				case 27: return new TElPGPKeyFlagsSignatureSubpacket();
				case 28: return new TElPGPSignersUserIDSignatureSubpacket();
				case 29: return new TElPGPReasonForRevocationSignatureSubpacket();
				case 30: return new TElPGPFeaturesSignatureSubpacket();
				case 31: return new TElPGPTargetSignatureSubpacket();
				case 32: return new TElPGPEmbeddedSignatureSignatureSubpacket();
				case 33: return new TElPGPIssuerFPRSignatureSubpacket();
				case 100: return new TElPGPX509SignatureSubpacket();
				default: return new TElPGPUnknownSignatureSubpacket(SubpacketType);
			}
		}

		private void LoadSubpackets(int Pos, int Size, bool Hashed)
		{
			int End = Pos + Size;
			while (Pos < End)
			{
				int Len, LenType;
				byte O1 = FBuffer[Pos];
				if (O1 < 192)
				{
					Len = O1; LenType = 1; Pos += 1;
				}
				else if (O1 < 255)
				{
					if (Pos + 1 >= End)
						throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
					Len = ((O1 - 192) << 8) + FBuffer[Pos + 1] + 192; LenType = 2; Pos += 2;
				}
				else
				{
					if (Pos + 4 >= End)
						throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
					Len = (FBuffer[Pos + 1] << 24) | (FBuffer[Pos + 2] << 16) | (FBuffer[Pos + 3] << 8) | FBuffer[Pos + 4];
					LenType = 3; Pos += 5;
				}
				if ((Len < 1) || (Pos + Len > End))
					throw new EElPGPInvalidSignatureSubpacketsException("Invalid signature subpackets");
				byte Type = FBuffer[Pos];
				byte[] Body = new byte[Len - 1];
				SBUtils.__Global.SBMove(FBuffer, Pos + 1, Body, 0, Len - 1);
				TElPGPSignatureSubpacket SP = CreateSubpacket((byte)(Type & 0x7F));
				SP.FHashed = Hashed;
				SP.FCritical = (Type & 0x80) != 0;
				SP.FLengthType = LenType;
				SP.LoadFromBuffer(Body, Body.Length);
				FSubpackets.Add(SP);
				Pos += Len;
			}
		}

		private int LoadSignatureMPIs(int Pos, int Size, int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				int Len = SBPGPUtils.__Global.MPIntSize(FBuffer, Pos, Size);
				if ((Len < 2) || (Len > Size))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				byte[] M = new byte[Len];
				SBUtils.__Global.SBMove(FBuffer, Pos, M, 0, Len);
				if (i == 0)
					FSignatureMaterial.Value0 = M;
				else
					FSignatureMaterial.Value1 = M;
				Pos += Len;
				Size -= Len;
			}
			return Pos;
		}

		protected internal override void BodyLoaded()
		{
			int Size = FBuffer == null ? 0 : FBuffer.Length;
			if (Size < 1)
				throw new EElPGPInvalidPacketException("Invalid PGP packet");
			FSubpackets.Clear();
			FSignatureMaterial.Value0 = null;
			FSignatureMaterial.Value1 = null;
			FVersion = FBuffer[0];
			if ((FVersion == 2) || (FVersion == 3))
			{
				if ((Size < 19) || (FBuffer[1] != 5))
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FSignatureClass = FBuffer[2];
				uint T = ((uint)FBuffer[3] << 24) | ((uint)FBuffer[4] << 16) | ((uint)FBuffer[5] << 8) | FBuffer[6];
				FCreationTime = new DateTime(1970, 1, 1).AddSeconds(T);
				FKeyID = new byte[8];
				SBUtils.__Global.SBMove(FBuffer, 7, FKeyID, 0, 8);
				FPublicKeyAlgorithm = FBuffer[15];
				FHashAlgorithm = FBuffer[16];
				FLeftBits = (ushort)((FBuffer[17] << 8) | FBuffer[18]);
				LoadSignatureMPIs(19, Size - 19, ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3)) ? 1 : 2);
			}
			else if (FVersion == 4)
			{
				if (Size < 6)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FSignatureClass = FBuffer[1];
				FPublicKeyAlgorithm = FBuffer[2];
				FHashAlgorithm = FBuffer[3];
				int HLen = (FBuffer[4] << 8) | FBuffer[5];
				if (6 + HLen + 2 > Size)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				FHashedSubpacketsData = new byte[HLen];
				SBUtils.__Global.SBMove(FBuffer, 6, FHashedSubpacketsData, 0, HLen);
				LoadSubpackets(6, HLen, true);
				int Pos = 6 + HLen;
				int ULen = (FBuffer[Pos] << 8) | FBuffer[Pos + 1];
				Pos += 2;
				if (Pos + ULen + 2 > Size)
					throw new EElPGPInvalidPacketException("Invalid PGP packet");
				LoadSubpackets(Pos, ULen, false);
				Pos += ULen;
				FLeftBits = (ushort)((FBuffer[Pos] << 8) | FBuffer[Pos + 1]);
				Pos += 2;
				LoadSignatureMPIs(Pos, Size - Pos, ((FPublicKeyAlgorithm == 1) || (FPublicKeyAlgorithm == 3) || (FPublicKeyAlgorithm == 100)) ? 1 : 2);
			}
			else
				throw new EElPGPInvalidPacketException("Unknown PGP signature version");
		}

		/// <summary>
		/// The octets a signature adds to its hash after the signed data (RFC 4880, 5.2.3/5.2.4):
		/// class and creation time for version 3; the hashed part and the 0x04 0xFF length trailer
		/// for version 4.
		/// </summary>
		internal byte[] GetHashTrailer()
		{
			if ((FVersion == 2) || (FVersion == 3))
			{
				uint T = SBPGPUtils.__Global.DateTimeToTimestamp(FCreationTime);
				return new byte[] { FSignatureClass, (byte)(T >> 24), (byte)(T >> 16), (byte)(T >> 8), (byte)T };
			}
			if (FVersion != 4)
				throw new EElPGPInvalidPacketException("Unknown PGP signature version");
			if (FHashedSubpacketsData == null)
			{
				uint OldFlags = FWriteFlags;
				FWriteFlags = 9;
				try { BeforeSave(); } finally { FWriteFlags = OldFlags; }
			}
			int HLen = FHashedSubpacketsData.Length;
			int Len = 6 + HLen;
			byte[] Res = new byte[Len + 6];
			Res[0] = 4; Res[1] = FSignatureClass; Res[2] = (byte)FPublicKeyAlgorithm; Res[3] = (byte)FHashAlgorithm;
			Res[4] = (byte)(HLen >> 8); Res[5] = (byte)HLen;
			SBUtils.__Global.SBMove(FHashedSubpacketsData, 0, Res, 6, HLen);
			Res[Len] = 4; Res[Len + 1] = 0xFF;
			Res[Len + 2] = (byte)(Len >> 24); Res[Len + 3] = (byte)(Len >> 16); Res[Len + 4] = (byte)(Len >> 8); Res[Len + 5] = (byte)Len;
			return Res;
		}
	}
}

namespace SBPGPEntities
{
	// Literal data header (RFC 4880, 5.9): format octet, name length and name, 4-octet date; the
	// rest of the body is the data, passed on once the header is whole.
	public partial class TElPGPLiteral
	{
		protected internal override bool LoadHeader()
		{
			int Len = FBuffer == null ? 0 : FBuffer.Length;
			if (Len < 2)
				return false;
			int NLen = FBuffer[1];
			if (Len < 6 + NLen)
				return false;
			FTextMode = (FBuffer[0] == (byte)'t') || (FBuffer[0] == (byte)'u');
			FFilename = System.Text.Encoding.UTF8.GetString(FBuffer, 2, NLen);
			uint T = ((uint)FBuffer[2 + NLen] << 24) | ((uint)FBuffer[3 + NLen] << 16) | ((uint)FBuffer[4 + NLen] << 8) | FBuffer[5 + NLen];
			FTimestamp = new DateTime(1970, 1, 1).AddSeconds(T);
			if (FOnHeaderProcessed != null)
				FOnHeaderProcessed(this);
			DoWrite(FWriteUserData, FBuffer, 6 + NLen, Len - 6 - NLen);
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			return true;
		}
	}
}

namespace SBPGPEntities
{
	// Subpacket bodies read back (RFC 4880, 5.2.3.4 creation time, 5.2.3.10 signature expiration,
	// 5.2.3.6 key expiration, 5.2.3.16 notation data): the inverse of each SaveToBuffer.
	internal static class SubpacketBody
	{
		internal static uint BigEndian32(byte[] Buffer, int Size)
		{
			if ((Buffer == null) || (Size < 4))
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			return ((uint)Buffer[0] << 24) | ((uint)Buffer[1] << 16) | ((uint)Buffer[2] << 8) | Buffer[3];
		}
	}

	public partial class TElPGPCreationTimeSignatureSubpacket
	{
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FCreationTime = new DateTime(1970, 1, 1).AddSeconds(SubpacketBody.BigEndian32(Buffer, Size));
		}
	}

	public partial class TElPGPExpirationTimeSignatureSubpacket
	{
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FExpirationTime = (int)SubpacketBody.BigEndian32(Buffer, Size);
		}
	}

	public partial class TElPGPKeyExpirationTimeSignatureSubpacket
	{
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			FExpires = (int)SubpacketBody.BigEndian32(Buffer, Size);
		}
	}

	public partial class TElPGPNotationDataSignatureSubpacket
	{
		protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
		{
			if ((Buffer == null) || (Size < 8))
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			int NLen = (Buffer[4] << 8) | Buffer[5];
			int VLen = (Buffer[6] << 8) | Buffer[7];
			if (8 + NLen + VLen > Size)
				throw new EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
			FHumanReadable = (Buffer[0] & 0x80) != 0;
			FName = System.Text.Encoding.UTF8.GetString(Buffer, 8, NLen);
			FValue = System.Text.Encoding.UTF8.GetString(Buffer, 8 + NLen, VLen);
		}
	}
}
