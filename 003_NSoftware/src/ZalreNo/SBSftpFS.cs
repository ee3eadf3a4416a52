/*
 * Defines the SFTP error type and objects that hold SFTP extended-reply payloads and client-side
 * SFTP settings. Each reply subclass keeps its decoded fields alongside the raw bytes in
 * ReplyData. LoadFromBuffer decodes ReplyData into those fields, and SaveToBuffer (run by Write)
 * encodes the fields back into ReplyData. Copying between replies of one type first makes the
 * source re-encode itself, then clones and re-parses its bytes. TElSftpFileInfo holds one named
 * entry with its attributes. TElSftpExtendedProperties holds request options and optional
 * extension objects, and turns attribute flags into a per-version request mask.
 */
using System;
using System.Text;
	namespace SBSftpCommon
	{
		/// <summary>
		/// Exception raised by these classes, for example when Assign or AssignTo is handed an
		/// object of the wrong reply type.
		/// </summary>
		public class EElSFTPError : SBBaseClasses.ESecureBlackboxError
		{
			/// <summary>
			/// Errors built from a message alone carry error code 0.
			/// </summary>
			public EElSFTPError(string Comment)
			: base(0, Comment) { }

			public EElSFTPError(int AErrorCode, string Comment)
			: base(AErrorCode, Comment) { }

			/// <summary>
			/// Static factory that hides the base class one, so callers that name this type get an
			/// EElSFTPError with the given code.
			/// </summary>
			public new static EElSFTPError CreateCode(int AErrorCode, string Comment)
			{
				EElSFTPError Result = new EElSFTPError(AErrorCode, Comment);
				return Result;
			}
		}

		/// <summary>
		/// Check-file reply: an algorithm name followed by one or more fixed-size hash values laid
		/// end to end.
		/// </summary>
		public class TElSftpCheckFileReply : TElSftpExtendedReply
		{
			/// <summary>
			/// Private algorithm identifiers that map the wire names to numbers and back;
			/// SB_ALGORITHM_UNKNOWN marks any name not in this list.
			/// </summary>
			private const int SB_ALGORITHM_DGST_SHA1 = 28929;
			private const int SB_ALGORITHM_DGST_MD5 = 28930;
			private const int SB_ALGORITHM_DGST_SHA256 = 28932;
			private const int SB_ALGORITHM_DGST_SHA384 = 28933;
			private const int SB_ALGORITHM_DGST_SHA512 = 28934;
			private const int SB_ALGORITHM_DGST_SHA224 = 28935;
			private const int SB_ALGORITHM_DGST_CRC32 = 28938;
			private const int SB_ALGORITHM_UNKNOWN = 32767;

			/// <summary>
			/// Hash values split out of the payload, each HashSize bytes long, in payload order; it
			/// is filled only when the algorithm is recognised.
			/// </summary>
			internal SBLists.TElByteArrayList FHashes;
			/// <summary>
			/// Every byte after the algorithm name, kept whole even when the algorithm is unknown
			/// or the tail is not a whole number of hashes.
			/// </summary>
			internal Byte[] FRawHashes;
			internal int FHashAlgorithm;
			/// <summary>
			/// Converts the digest size reported in bits to bytes, e.g. 256 bits &gt;&gt; 3 = 32
			/// bytes; a -1 from the lookup is passed through unchanged.
			/// </summary>
			internal int GetHashSize()
			{
				int Result = SBUtils.__Global.GetDigestSizeBits(FHashAlgorithm);
				if (Result != -1)
					Result >>= 3;
				return Result;
			}


			/// <summary>
			/// Makes the source re-encode its current properties before its bytes are cloned and
			/// parsed here, so edits made through its properties are not lost. Only reply data
			/// moves; this object's encoding settings stay as they were.
			/// </summary>
			public override void Assign(TElSftpExtendedReply Source)
			{
				if (!(Source is TElSftpCheckFileReply))
					throw new EElSFTPError("Invalid parameter");
				(Source as TElSftpCheckFileReply).SaveToBuffer();
				FReplyData = SBUtils.__Global.CloneArray((Source as TElSftpCheckFileReply).ReplyData);
				LoadFromBuffer();
			}

			/// <summary>
			/// Hands the work to the destination's Assign, so the copy always goes through
			/// re-encode and re-parse.
			/// </summary>
			public override void AssignTo(TElSftpExtendedReply Dest)
			{
				if (!(Dest is TElSftpCheckFileReply))
					throw new EElSFTPError("Invalid parameter");
				(Dest as TElSftpCheckFileReply).Assign(this);
			}

			public TElSftpCheckFileReply()
			: base()
			{
				FHashes = new SBLists.TElByteArrayList();
				FRawHashes = SBUtils.__Global.EmptyArray();
			}

			/// <summary>
			/// Frees the hash list before the base class releases the shared buffers.
			/// </summary>
			public override void Destroy()
			{
				Object Obj = FHashes;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FHashes = (SBLists.TElByteArrayList)Obj;
				base.Destroy();
			}

			/// <summary>
			/// Parses ReplyData as a length-prefixed algorithm name followed by packed hashes.
			/// Returns false if the buffer is under 4 bytes or if parsing throws and the handler
			/// does not rethrow.
			/// </summary>
			public override bool LoadFromBuffer()
			{
				TElSftpCheckFileReply self = this;  string Algorithm;
				uint p, pend, hashsz;  bool Result = false;
				pend = (uint)FReplyData_Length; p = 0;
				// Four bytes is the smallest buffer that can hold the length prefix of the name;
				// on this early return the previous hashes and algorithm are left untouched.
				if (FReplyData_Length < 4)
					return Result;
				// Clears before parsing so a re-parse never adds to hashes left from an earlier
				// call.
				FHashes.Clear();
				try
				{
					Algorithm = SBSSHUtils.__Global.ReadString(FReplyData, 0, (int)pend);
					// Skips the name: its length plus the 4-byte length prefix. For "sha1" that is
					// 4 + 4, so hashes start at offset 8.
					p = p + SBSSHUtils.__Global.ReadLength(FReplyData, 0, (int)pend) + 4;
					if (Algorithm == "md5")
						FHashAlgorithm = SB_ALGORITHM_DGST_MD5;
					else
						if (Algorithm == "sha1")
							FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
							else
								if (Algorithm == "sha224")
									FHashAlgorithm = SB_ALGORITHM_DGST_SHA224;
									else
										if (Algorithm == "sha256")
											FHashAlgorithm = SB_ALGORITHM_DGST_SHA256;
											else
												if (Algorithm == "sha384")
													FHashAlgorithm = SB_ALGORITHM_DGST_SHA384;
													else
														if (Algorithm == "sha512")
															FHashAlgorithm = SB_ALGORITHM_DGST_SHA512;
															else
																if (Algorithm == "crc32")
																	FHashAlgorithm = SB_ALGORITHM_DGST_CRC32;
																	else
																		FHashAlgorithm = SB_ALGORITHM_UNKNOWN;
					// Captured before splitting, so RawHashes is filled for unknown algorithms
					// too.
					self.FRawHashes = SBUtils.__Global.CloneArray(FReplyData, (int)p, (int)(FReplyData_Length - p));
					if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
					{
						hashsz = (uint)self.HashSize;
						// Takes only whole hashes. Example: a 48-byte sha1 reply has 40 bytes
						// after offset 8, which gives two 20-byte entries; any leftover bytes
						// short of a full hash stay only in RawHashes.
						while (p + self.HashSize <= pend)
						{
							self.Hashes.Add(SBStrUtils.__Global.Copy(FReplyData, (int)(p + 0), (int)hashsz));
							p = p + hashsz;
						}
					}
					Result = true;
				}
				catch (Exception E)
				{
					// The shared handler decides whether the exception propagates; if it does not,
					// the method returns false and keeps whatever was parsed before the failure.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
				}
				return Result;
			}

			/// <summary>
			/// Rebuilds ReplyData from HashAlgorithm and Hashes. An unrecognised algorithm leaves
			/// ReplyData empty, because the buffer is cleared before the name lookup returns.
			/// </summary>
			public override void SaveToBuffer()
			{
				TElSftpCheckFileReply self = this;  int i, pos, itemsize;  string Algorithm;
				
				SBUtils.__Global.SetLength(ref FReplyData, 0);
				if (FHashAlgorithm == SB_ALGORITHM_DGST_MD5)
					Algorithm = "md5";
				else
					if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA1)
						Algorithm = "sha1";
						else
							if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA224)
								Algorithm = "sha224";
								else
									if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA256)
										Algorithm = "sha256";
										else
											if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA384)
												Algorithm = "sha384";
												else
													if (FHashAlgorithm == SB_ALGORITHM_DGST_SHA512)
														Algorithm = "sha512";
														else
															if (FHashAlgorithm == SB_ALGORITHM_DGST_CRC32)
																Algorithm = "crc32";
																else
																	return;
				// The name is written as a length-prefixed string, the same layout LoadFromBuffer
				// reads back.
				Byte[] AlgorithmBytes = SBUtils.__Global.BytesOfString(Algorithm);
				FReplyData = SBSSHUtils.__Global.WriteString(AlgorithmBytes, false);
				SBUtils.__Global.ReleaseArray(ref AlgorithmBytes);
				// pos marks where the hashes start, just after the encoded name.
				pos = FReplyData_Length;
				itemsize = self.HashSize;
				// Grows the buffer once to fit every hash; each entry then contributes exactly
				// HashSize bytes at pos + i*HashSize, whatever its own length.
				SBUtils.__Global.SetLength(ref FReplyData, pos + FHashes.Count*itemsize);
				for (i = 0; i <= FHashes.Count - 1; i++)
				{
					SBUtils.__Global.SBMove((Byte[])self.Hashes[i], 0, FReplyData, pos + i*itemsize, itemsize);
				}
			}

			public SBLists.TElByteArrayList Hashes
			{
				get { return FHashes; }
			}

			public Byte[] RawHashes
			{
				get { return FRawHashes; }
			}

			public int HashAlgorithm
			{
				get { return FHashAlgorithm; }
				set { FHashAlgorithm = value; }
			}

			public int HashSize
			{
				get
				{
				TElSftpCheckFileReply self = this;
					return self.GetHashSize();
				}
			}
		}

		/// <summary>
		/// Base for extended replies: it owns the raw reply bytes and the charset settings. Its own
		/// parse and encode do nothing beyond clearing, and subclasses override them.
		/// </summary>
		public class TElSftpExtendedReply : SBBaseClasses.TSBDisposableBase
		{
			internal Byte[] FReplyData;
			internal bool FUseUTF8;
			internal Encoding FCustomEncoding;
			internal String FRemoteCharset;
			internal SBChSConv.TPlConverter FRemoteEncodingToLocal;
			internal SBChSConv.TPlConverter FRemoteEncodingFromLocal;

			/// <summary>
			/// Length of the reply buffer, counting a null buffer as 0, so size checks need no
			/// separate null test.
			/// </summary>
			internal int FReplyData_Length
			{
				get { return FReplyData != null ? FReplyData.Length : 0; }
			}

			/// <summary>
			/// A null or empty name frees both converters and resets the charset to "". Any other
			/// name sets up a converter pair between that charset and "unicode".
			/// </summary>
			internal void SetRemoteCharset(String Value)
			{
				String v = Value;
				bool IsEmpty = (v == null) || (v != null && v.Length == 0);
				if (IsEmpty)
				{
					if (FRemoteEncodingToLocal != null)
					{
						Object Obj = FRemoteEncodingToLocal;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FRemoteEncodingToLocal = (SBChSConv.TPlConverter)Obj;
						Obj = FRemoteEncodingFromLocal;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FRemoteEncodingFromLocal = (SBChSConv.TPlConverter)Obj;
					}
					FRemoteCharset = "";
					return;
				}
				// Both converters are created and freed together, so testing only
				// FRemoteEncodingToLocal is enough to know whether the pair exists.
				if (FRemoteEncodingToLocal == null)
				{
					FRemoteEncodingToLocal = new SBChSConv.TPlConverter();
					FRemoteEncodingFromLocal = new SBChSConv.TPlConverter();
					FRemoteEncodingToLocal.DstCharsetName = "unicode";
					FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
				}
				FRemoteCharset = Value;
				// Only the remote side of each converter changes on later calls; the "unicode"
				// side is set once when the pair is created.
				FRemoteEncodingToLocal.SrcCharsetName = Value;
				FRemoteEncodingFromLocal.DstCharsetName = Value;
			}


			public TElSftpExtendedReply() : base()
			{
				FUseUTF8 = true;
				FCustomEncoding = null;
				FRemoteEncodingToLocal = null;
				FRemoteEncodingFromLocal = null;
				FRemoteCharset = "";
			}

			public override void Destroy()
			{
				// Frees the converter pair if it exists, then releases the reply buffer and
				// charset string before the base cleanup.
				if (FRemoteEncodingToLocal != null)
				{
					Object Obj = FRemoteEncodingToLocal;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FRemoteEncodingToLocal = (SBChSConv.TPlConverter)Obj;
					Obj = FRemoteEncodingFromLocal;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FRemoteEncodingFromLocal = (SBChSConv.TPlConverter)Obj;
				}
				SBUtils.__Global.ReleaseArray(ref FReplyData);
				SBUtils.__Global.ReleaseString(ref FRemoteCharset);
				base.Destroy();
			}

			/// <summary>
			/// Copies a clone of the bytes plus the encoding settings; RemoteCharset goes through
			/// its setter, so this object gets its own converter pair instead of sharing the
			/// source's.
			/// </summary>
			public virtual void Assign(TElSftpExtendedReply Source)
			{
				TElSftpExtendedReply self = this;
				if (!(Source is TElSftpExtendedReply))
					throw new EElSFTPError("Invalid parameter");
				FReplyData = SBUtils.__Global.CloneArray(Source.FReplyData);
				FUseUTF8 = Source.FUseUTF8;
				FCustomEncoding = Source.FCustomEncoding;
				self.RemoteCharset = Source.RemoteCharset;
			}

			/// <summary>
			/// Does nothing at this level; the typed subclasses override it to forward to the
			/// destination's Assign.
			/// </summary>
			public virtual void AssignTo(TElSftpExtendedReply Dest)
			{
			}

			/// <summary>
			/// Has no format to parse, so it always reports failure.
			/// </summary>
			public virtual bool LoadFromBuffer()
			{
				bool Result = false;
				return Result;
			}

			public virtual void SaveToBuffer()
			{
				SBUtils.__Global.SetLength(ref FReplyData, 0);
			}

			/// <summary>
			/// Encodes the current properties and returns the buffer object itself, not a copy. If
			/// encoding throws and the handler does not rethrow, it returns an empty array.
			/// </summary>
			public Byte[] Write()
			{
				Byte[] Result = default(Byte[]);
				try
				{
					SaveToBuffer();
					Result = FReplyData;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					SBUtils.__Global.SetLength(ref Result, 0);
				}
				return Result;
			}

			public bool UseUTF8
			{
				get { return FUseUTF8; }
				set { FUseUTF8 = value; }
			}

			public Encoding CustomEncoding
			{
				get { return FCustomEncoding; }
				set { FCustomEncoding = value; }
			}

			public String RemoteCharset
			{
				get { return FRemoteCharset; }
				set
				{
				TElSftpExtendedReply self = this;
					self.SetRemoteCharset(value);
				}
			}

			public Byte[] ReplyData
			{
				get { return FReplyData; }
				set { FReplyData = value; }
			}
		}

		/// <summary>
		/// Space-available reply: four 64-bit byte counts followed by one 32-bit allocation-unit
		/// size, 36 bytes in total.
		/// </summary>
		public class TElSftpSpaceAvailableReply : TElSftpExtendedReply
		{
			internal long FBytesOnDevice;
			internal long FUnusedBytesOnDevice;
			internal long FBytesAvailableToUser;
			internal long FUnusedBytesAvailableToUser;
			internal uint FBytesPerAllocationUnit;

			/// <summary>
			/// Re-encodes the source, then clones and parses its bytes, in the same way as the
			/// other reply types.
			/// </summary>
			public override void Assign(TElSftpExtendedReply Source)
			{
				if (!(Source is TElSftpSpaceAvailableReply))
					throw new EElSFTPError("Invalid parameter");
				(Source as TElSftpSpaceAvailableReply).SaveToBuffer();
				FReplyData = SBUtils.__Global.CloneArray((Source as TElSftpSpaceAvailableReply).ReplyData);
				LoadFromBuffer();
			}

			public override void AssignTo(TElSftpExtendedReply Dest)
			{
				if (!(Dest is TElSftpSpaceAvailableReply))
					throw new EElSFTPError("Invalid parameter");
				(Dest as TElSftpSpaceAvailableReply).Assign(this);
			}

			/// <summary>
			/// Reads fields at fixed offsets 0, 8, 16, 24 and 32, using the buffer length as the
			/// read limit.
			/// </summary>
			public override bool LoadFromBuffer()
			{
				int p;  bool Result = false;
				p = FReplyData_Length; 
				// 4*8+4 = 36 is the exact size of the layout; shorter buffers return false and
				// leave the fields as they were, while longer ones are accepted and the extra
				// bytes are ignored.
				if (FReplyData_Length < 4*8+4)
					return Result;
				try
				{
					FBytesOnDevice = SBSSHUtils.__Global.ReadUINT64(FReplyData, 0, p);
					FUnusedBytesOnDevice = SBSSHUtils.__Global.ReadUINT64(FReplyData, 8, p);
					FBytesAvailableToUser = SBSSHUtils.__Global.ReadUINT64(FReplyData, 16, p);
					FUnusedBytesAvailableToUser = SBSSHUtils.__Global.ReadUINT64(FReplyData, 24, p);
					FBytesPerAllocationUnit = SBSSHUtils.__Global.ReadLength(FReplyData, 32, p);
					Result = true;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
				}
				return Result;
			}

			/// <summary>
			/// Writes the fields in the same order and widths that LoadFromBuffer reads, giving a
			/// 36-byte buffer, then releases the temporary pieces.
			/// </summary>
			public override void SaveToBuffer()
			{
				Byte[][] Parts = new Byte[5][];
				Parts[0] = SBUtils.__Global.GetBytes64(FBytesOnDevice);
				Parts[1] = SBUtils.__Global.GetBytes64(FUnusedBytesOnDevice);
				Parts[2] = SBUtils.__Global.GetBytes64(FBytesAvailableToUser);
				Parts[3] = SBUtils.__Global.GetBytes64(FUnusedBytesAvailableToUser);
				Parts[4] = SBUtils.__Global.GetBytes32(FBytesPerAllocationUnit);
				FReplyData = SBUtils.__Global.SBConcatMultipleArrays(Parts);
				for (int j = 0; j <= 4; j++)
				{
					SBUtils.__Global.ReleaseArray(ref Parts[j]);
				}
			}

			/// <summary>
			/// Bytes on device.
			/// </summary>
			public long BytesOnDevice
			{
				get { return FBytesOnDevice; }
				set { FBytesOnDevice = value; }
			}

			/// <summary>
			/// Unused bytes on device.
			/// </summary>
			public long UnusedBytesOnDevice
			{
				get { return FUnusedBytesOnDevice; }
				set { FUnusedBytesOnDevice = value; }
			}

			/// <summary>
			/// Bytes available to user.
			/// </summary>
			public long BytesAvailableToUser
			{
				get { return FBytesAvailableToUser; }
				set { FBytesAvailableToUser = value; }
			}

			/// <summary>
			/// Unused bytes available to user.
			/// </summary>
			public long UnusedBytesAvailableToUser
			{
				get { return FUnusedBytesAvailableToUser; }
				set { FUnusedBytesAvailableToUser = value; }
			}

			/// <summary>
			/// Bytes per allocation unit.
			/// </summary>
			public uint BytesPerAllocationUnit
			{
				get { return FBytesPerAllocationUnit; }
				set { FBytesPerAllocationUnit = value; }
			}

			public TElSftpSpaceAvailableReply()
			: base()
			{
			}
		}


		/// <summary>
		/// Statvfs-style reply made of eleven consecutive 64-bit values, 88 bytes.
		/// </summary>
		public class TElSftpStatVFSReply : TElSftpExtendedReply
		{
			internal UInt64 FBSize;
			internal UInt64 FFRSize;
			internal UInt64 FBlocks;
			internal UInt64 FBFree;
			internal UInt64 FBAvail;
			internal UInt64 FFiles;
			internal UInt64 FFFree;
			internal UInt64 FFAvail;
			internal UInt64 FFSid;
			internal UInt64 FFlag;
			internal UInt64 FNamemax;
			/// <summary>
			/// Reads 8 bytes at CurPos and moves CurPos past them, so calls must run in field
			/// order.
			/// </summary>
			internal UInt64 ReadNextUInt64(ref int CurPos)
			{
				UInt64 Result = (UInt64)SBSSHUtils.__Global.ReadUINT64(FReplyData, CurPos, FReplyData_Length);
				CurPos = CurPos + 8;
				return Result;
			}

			public override void Assign(TElSftpExtendedReply Source)
			{
				if (!(Source is TElSftpStatVFSReply))
					throw new EElSFTPError("Invalid parameter");
				(Source as TElSftpStatVFSReply).SaveToBuffer();
				FReplyData = SBUtils.__Global.CloneArray((Source as TElSftpStatVFSReply).ReplyData);
				LoadFromBuffer();
			}

			public override void AssignTo(TElSftpExtendedReply Dest)
			{
				if (!(Dest is TElSftpStatVFSReply))
					throw new EElSFTPError("Invalid parameter");
				(Dest as TElSftpStatVFSReply).Assign(this);
			}

			public override bool LoadFromBuffer()
			{
				TElSftpStatVFSReply self = this;  int p;  bool Result = false;
				// 11*8 = 88 bytes are needed; a shorter buffer returns false without touching any
				// field.
				if (FReplyData_Length >= 11*8)
				{
					p = 0;
					try
					{
						FBSize = self.ReadNextUInt64(ref p);
						FFRSize = self.ReadNextUInt64(ref p);
						FBlocks = self.ReadNextUInt64(ref p);
						FBFree = self.ReadNextUInt64(ref p);
						FBAvail = self.ReadNextUInt64(ref p);
						FFiles = self.ReadNextUInt64(ref p);
						FFFree = self.ReadNextUInt64(ref p);
						FFAvail = self.ReadNextUInt64(ref p);
						FFSid = self.ReadNextUInt64(ref p);
						FFlag = self.ReadNextUInt64(ref p);
						FNamemax = self.ReadNextUInt64(ref p);
						Result = true;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				return Result;
			}

			/// <summary>
			/// Encodes the eleven values in the order LoadFromBuffer reads them, each cast to long
			/// for GetBytes64, and joins them into an 88-byte buffer.
			/// </summary>
			public override void SaveToBuffer()
			{
			TElSftpStatVFSReply self = this;
				Byte[][] Parts = new Byte[11][];
				Parts[0] = SBUtils.__Global.GetBytes64((long)self.BSize);
				Parts[1] = SBUtils.__Global.GetBytes64((long)self.FRSize);
				Parts[2] = SBUtils.__Global.GetBytes64((long)self.Blocks);
				Parts[3] = SBUtils.__Global.GetBytes64((long)self.BFree);
				Parts[4] = SBUtils.__Global.GetBytes64((long)self.BAvail);
				Parts[5] = SBUtils.__Global.GetBytes64((long)self.Files);
				Parts[6] = SBUtils.__Global.GetBytes64((long)self.FFree);
				Parts[7] = SBUtils.__Global.GetBytes64((long)self.FAvail);
				Parts[8] = SBUtils.__Global.GetBytes64((long)self.FSid);
				Parts[9] = SBUtils.__Global.GetBytes64((long)self.Flag);
				Parts[10] = SBUtils.__Global.GetBytes64((long)self.Namemax);
				FReplyData = SBUtils.__Global.SBConcatMultipleArrays(Parts);
				for (int j = 0; j <= 10; j++)
				{
					SBUtils.__Global.ReleaseArray(ref Parts[j]);
				}
			}

			public UInt64 BSize
			{
				get { return FBSize; }
				set { FBSize = value; }
			}

			public UInt64 FRSize
			{
				get { return FFRSize; }
				set { FFRSize = value; }
			}

			public UInt64 Blocks
			{
				get { return FBlocks; }
				set { FBlocks = value; }
			}

			public UInt64 BFree
			{
				get { return FBFree; }
				set { FBFree = value; }
			}

			public UInt64 BAvail
			{
				get { return FBAvail; }
				set { FBAvail = value; }
			}

			public UInt64 Files
			{
				get { return FFiles; }
				set { FFiles = value; }
			}

			public UInt64 FFree
			{
				get { return FFFree; }
				set { FFFree = value; }
			}

			public UInt64 FAvail
			{
				get { return FFAvail; }
				set { FFAvail = value; }
			}

			public UInt64 FSid
			{
				get { return FFSid; }
				set { FFSid = value; }
			}

			public UInt64 Flag
			{
				get { return FFlag; }
				set { FFlag = value; }
			}

			public UInt64 Namemax
			{
				get { return FNamemax; }
				set { FNamemax = value; }
			}

			public TElSftpStatVFSReply()
			: base()
			{
			}
		}

	}

	namespace SBSftpCommon
	{
		/// <summary>
		/// One named entry with its long name, path and an owned attributes object that is freed
		/// with it.
		/// </summary>
		public class TElSftpFileInfo : SBBaseClasses.TSBDisposableBase
		{
			String FName;
			String FLongName;
			String FPath;
			TElSftpFileAttributes FAttributes;

			/// <summary>
			/// Name and LongName start empty; Path is not set here and starts null.
			/// </summary>
			public TElSftpFileInfo() : base()
			{
				FName = "";
				FLongName = "";
				FAttributes = new TElSftpFileAttributes();
			}

			public override void Destroy()
			{
				Object Obj = FAttributes;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FAttributes = (TElSftpFileAttributes)Obj;
				SBUtils.__Global.ReleaseString(ref FName);
				SBUtils.__Global.ReleaseString(ref FLongName);
				base.Destroy();
			}

			/// <summary>
			/// Overwrites the target's strings and copies the attributes into the target's existing
			/// Attributes object rather than swapping the reference.
			/// </summary>
			public void CopyTo(TElSftpFileInfo FileInfo)
			{
				FileInfo.FName = FName;
				FileInfo.FLongName = FLongName;
				FileInfo.FPath = FPath;
				FAttributes.CopyTo(FileInfo.Attributes);
			}

			public String Name
			{
				get { return FName; }
				set { FName = value; }
			}

			public String LongName
			{
				get { return FLongName; }
				set { FLongName = value; }
			}

			public String Path
			{
				get { return FPath; }
				set { FPath = value; }
			}

			public TElSftpFileAttributes Attributes
			{
				get { return FAttributes; }
			}
		}


		/// <summary>
		/// Client-side SFTP request options plus optional extension objects, each with a flag
		/// recording whether it is available.
		/// </summary>
		public class TElSftpExtendedProperties : SBBaseClasses.TSBDisposableBase
		{
			private String FFilenameCharset;
			private UInt32 FDesiredAccess;
			private bool FAutoAdjustDesiredAccess;
			private int FRenameFlags;
			private int FRequestAttributes;
			private bool FAutoAdjustRequestAttributes;

			private bool FSupportedAvailable;
			private TElSftpSupportedExtension FSupportedExtension;
			private bool FNewlineAvailable;
			private TElSftpNewlineExtension FNewlineExtension;
			private bool FVersionsAvailable;
			private TElSftpVersionsExtension FVersionsExtension;
			private bool FVendorIDAvailable;
			private TElSftpVendorIDExtension FVendorIDExtension;

			/// <summary>
			/// Converts the rename flags through the shared __Global.RenameFlagsToUInt32.
			/// </summary>
			private UInt32 GetRenameFlagsUInt32()
			{
				UInt32 Result = __Global.RenameFlagsToUInt32(FRenameFlags);
				return Result;
			}

			/// <summary>
			/// Maps each known RequestAttributes bit to a request-mask bit; unlisted bits are
			/// dropped. Some inputs share an output, e.g. 2 and 4 both set 0x80, so the mapping
			/// cannot be reversed. Example: 33 (1|32) gives 0x1|0x4 = 5.
			/// </summary>
			private UInt32 GetRequestAttributesUInt32()
			{
				UInt32 Result = 0;
				if ((FRequestAttributes & 1) != 0)
					Result |= 0x1;
				if ((FRequestAttributes & 2) != 0)
					Result |= 0x80;
				if ((FRequestAttributes & 4) != 0)
					Result |= 0x80;
				if ((FRequestAttributes & 8) != 0)
					Result |= 0x2;
				if ((FRequestAttributes & 16) != 0)
					Result |= 0x2;
				if ((FRequestAttributes & 32) != 0)
					Result |= 0x4;
				if ((FRequestAttributes & 64) != 0)
					Result |= 0x8;
				if ((FRequestAttributes & 128) != 0)
					Result |= 0x20;
				if ((FRequestAttributes & 256) != 0)
					Result |= 0x10;
				if ((FRequestAttributes & 8192) != 0)
					Result |= 0x8000;
				if ((FRequestAttributes & 512) != 0)
					Result |= 0x100;
				if ((FRequestAttributes & 1024) != 0)
					Result |= 0x200;
				if ((FRequestAttributes & 2048) != 0)
					Result |= 0x40;
				if ((FRequestAttributes & 4096) != 0)
					Result |= 0x80000000;
				if ((FRequestAttributes & 16384) != 0)
					Result |= 0x400;
				if ((FRequestAttributes & 32768) != 0)
					Result |= 0x800;
				if ((FRequestAttributes & 65536) != 0)
					Result |= 0x1000;
				if ((FRequestAttributes & 131072) != 0)
					Result |= 0x2000;
				if ((FRequestAttributes & 262144) != 0)
					Result |= 0x4000;
				return Result;
			}

			public TElSftpExtendedProperties()
			: base()
			{
				// Defaults: both auto-adjust options are on, no flags are set and no extension
				// objects exist.
				FDesiredAccess = 0;
				FAutoAdjustDesiredAccess = true;
				FRequestAttributes = 0;
				FRenameFlags = 0;
				FAutoAdjustRequestAttributes = true;
				FSupportedAvailable = false;
				FSupportedExtension = null;
				FNewlineAvailable = false;
				FNewlineExtension = null;
				FVersionsAvailable = false;
				FVersionsExtension = null;
				FFilenameCharset = "";
				FVendorIDAvailable = false;
				FVendorIDExtension = null;
			}

			public override void Destroy()
			{
				SBUtils.__Global.ReleaseString(ref FFilenameCharset);
				base.Destroy();
			}

			/// <summary>
			/// Copies plain settings, then deep-copies each extension that exists in the source
			/// into an object owned by this instance.
			/// </summary>
			public void Assign(TElSftpExtendedProperties Source)
			{
				if (!(Source is TElSftpExtendedProperties))
					throw new EElSFTPError("Invalid parameter");
				FFilenameCharset = Source.FFilenameCharset;
				FDesiredAccess = Source.FDesiredAccess;
				FAutoAdjustDesiredAccess = Source.FAutoAdjustDesiredAccess;
				FRenameFlags = Source.FRenameFlags;
				FRequestAttributes = Source.FRequestAttributes;
				FAutoAdjustRequestAttributes = Source.FAutoAdjustRequestAttributes;
				FSupportedAvailable = Source.FSupportedAvailable;
				// An extension object is created here only if the source has one. If the source
				// has none, this object keeps any extension it already holds, even though the
				// availability flag is still copied.
				if (FSupportedExtension == null && Source.FSupportedExtension != null)
					FSupportedExtension = new TElSftpSupportedExtension();
				if (Source.FSupportedExtension != null)
					FSupportedExtension.Assign(Source.FSupportedExtension);
				FNewlineAvailable = Source.FNewlineAvailable;
				if (FNewlineExtension == null && Source.FNewlineExtension != null)
					FNewlineExtension = new TElSftpNewlineExtension();
				if (Source.FNewlineExtension != null)
					FNewlineExtension.Assign(Source.FNewlineExtension);
				FVersionsAvailable = Source.FVersionsAvailable;
				if (FVersionsExtension == null && Source.FVersionsExtension != null)
					FVersionsExtension = new TElSftpVersionsExtension();
				if (Source.FVersionsExtension != null)
					FVersionsExtension.Assign(Source.FVersionsExtension);
				FVendorIDAvailable = Source.FVendorIDAvailable;
				if (FVendorIDExtension == null && Source.FVendorIDExtension != null)
					FVendorIDExtension = new TElSftpVendorIDExtension();
				if (Source.FVendorIDExtension != null)
					FVendorIDExtension.Assign(Source.FVendorIDExtension);
			}

			public void AssignTo(TElSftpExtendedProperties Dest)
			{
				if (!(Dest is TElSftpExtendedProperties))
					throw new EElSFTPError("Invalid parameter");
				Dest.Assign(this);
			}

			/// <summary>
			/// Builds the attribute mask to request for a protocol version. Versions below 4 always
			/// get 0.
			/// </summary>
			public UInt32 RequestAttributesByVersion(int Version)
			{
				TElSftpExtendedProperties self = this;
				
				UInt32 Result = 0;
				if (Version < 4)
					return Result;
				// With auto-adjust on, the mask comes from the version alone: 509 for 4, 1021 for
				// 5, and 33789 for later versions unless RequestAttributes is exactly 1, which
				// gives 1.
				if (FAutoAdjustRequestAttributes)
				{
					if (Version == 4)
						Result = 509;
						else
							if (Version == 5)
								Result = 1021;
								else
									if (FRequestAttributes == 1)
										Result = 1;
										else
											Result = 33789;
				}
				else
				{
					// Without auto-adjust, the translated flags are masked per version; versions
					// above 6 keep them unmasked. Example: 5 passes the version 4 mask unchanged
					// as 5.
					Result = self.RequestAttributesUInt32;
					if (Version == 4)
						Result &= 2147484157;
						else
							if (Version == 5)
								Result &= 2147484669;
								else
									if (Version == 6)
										Result &= 2147549181;
				}
				return Result;
			}

			public UInt32 DesiredAccess
			{
				get { return FDesiredAccess; }
				set { FDesiredAccess = value; }
			}

			public bool AutoAdjustDesiredAccess
			{
				get { return FAutoAdjustDesiredAccess; }
				set { FAutoAdjustDesiredAccess = value; }
			}

			public int RenameFlags
			{
				get { return FRenameFlags; }
				set { FRenameFlags = value; }
			}

			public UInt32 RenameFlagsUInt32
			{
				get
				{
				TElSftpExtendedProperties self = this;
					return self.GetRenameFlagsUInt32();
				}
			}

			public int RequestAttributes
			{
				get { return FRequestAttributes; }
				set { FRequestAttributes = value; }
			}

			public UInt32 RequestAttributesUInt32
			{
				get
				{
				TElSftpExtendedProperties self = this;
					return self.GetRequestAttributesUInt32();
				}
			}

			public bool AutoAdjustRequestAttributes
			{
				get { return FAutoAdjustRequestAttributes; }
				set { FAutoAdjustRequestAttributes = value; }
			}

			public bool SupportedAvailable
			{
				get { return FSupportedAvailable; }
				set { FSupportedAvailable = value; }
			}

			public TElSftpSupportedExtension SupportedExtension
			{
				get { return FSupportedExtension; }
				set { FSupportedExtension = value; }
			}

			public bool NewlineAvailable
			{
				get { return FNewlineAvailable; }
				set { FNewlineAvailable = value; }
			}

			public TElSftpNewlineExtension NewlineExtension
			{
				get { return FNewlineExtension; }
				set { FNewlineExtension = value; }
			}

			public bool VersionsAvailable
			{
				get { return FVersionsAvailable; }
				set { FVersionsAvailable = value; }
			}

			public TElSftpVersionsExtension VersionsExtension
			{
				get { return FVersionsExtension; }
				set { FVersionsExtension = value; }
			}

			public bool VendorIDAvailable
			{
				get { return FVendorIDAvailable; }
				set { FVendorIDAvailable = value; }
			}

			public TElSftpVendorIDExtension VendorIDExtension
			{
				get { return FVendorIDExtension; }
				set { FVendorIDExtension = value; }
			}

			public String FilenameCharset
			{
				get { return FFilenameCharset; }
				set { FFilenameCharset = value; }
			}
		}
	}
