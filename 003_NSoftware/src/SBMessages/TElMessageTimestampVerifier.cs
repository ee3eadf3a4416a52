using System;
using System.IO;

using SBASN1Tree;
using SBPKCS7;
using SBTSPClient;

namespace SBMessages
{
	/// <summary>
	/// Reads what TElMessageTimestamper writes: an RFC 5544 TimeStampedData message, a bare time-stamp
	/// token (CMS) or a whole time-stamp reply (RFC 3161 TimeStampResp), and checks that the tokens
	/// cover the data: the first token the (hash-protected metadata and the) content, every later
	/// token the encoded TimeStampAndCRL before it. The tokens' own CMS signatures are not judged
	/// here (they are parsed even when their signature fails); the caller checks them.
	/// </summary>
	public class TElMessageTimestampVerifier : TElMessageProcessor
	{
		private const int ERROR_INVALID_FORMAT = 8198;
		private const int ERROR_UNSUPPORTED_HASH_ALGORITHM = 8212;
		private const int ERROR_INVALID_TIMESTAMP = 8218;
		private const int ERROR_NO_DATA = 8231;

		private SBLists.ArrayList FTimestamps;
		private string FDataURI;
		private string FFileName;
		private string FMediaType;
		private TSBMessageTimestamperTimestampType FTimestampType;

		public TElMessageTimestampVerifier(SBBaseClasses.Component AOwner)
		{
			FTimestamps = new SBLists.ArrayList();
			FDataURI = "";
			FFileName = "";
			FMediaType = "";
			FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
		}

		public TElMessageTimestampVerifier() : this((SBBaseClasses.Component)null)
		{
		}

		public override void Destroy()
		{
			ClearTimestamps();
			base.Destroy();
		}

		private void ClearTimestamps()
		{
			if (FTimestamps == null)
				return;
			for (int i = 0; i < FTimestamps.Count; i++)
				((TElClientTSPInfo)FTimestamps[i]).Free();
			FTimestamps.Clear();
		}

		private void Reset()
		{
			ClearTimestamps();
			FDataURI = "";
			FFileName = "";
			FMediaType = "";
			FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
		}

		/// <summary>
		/// Splits an encoded MessageImprint (SEQUENCE { AlgorithmIdentifier, OCTET STRING }) into the
		/// hash algorithm OID and the hashed value.
		/// </summary>
		public static bool ParseMessageImprint(byte[] MessageImprint, ref byte[] AlgorithmOID, ref byte[] Imprint)
		{
			if (MessageImprint == null || MessageImprint.Length == 0)
				return false;
			TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				try
				{
					if (!Root.LoadFromBuffer(MessageImprint) || Root.Count != 1 || !Root.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
						return false;
				}
				catch (Exception)
				{
					return false;
				}
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Root.GetField(0);
				if (Seq.Count != 2 || !Seq.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) ||
					!Seq.GetField(1).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
					return false;
				TElASN1ConstrainedTag AlgID = (TElASN1ConstrainedTag)Seq.GetField(0);
				if (AlgID.Count < 1 || !AlgID.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
					return false;
				AlgorithmOID = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)AlgID.GetField(0)).Content);
				Imprint = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)Seq.GetField(1)).Content);
				return true;
			}
			finally
			{
				Root.Free();
			}
		}

		/// <summary>
		/// Verifies a message that carries its data (RFC 5544 with content); the content is written to
		/// OutStream. A bare token or reply holds no data: it is only read (VerifyDetached checks it).
		/// </summary>
		public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
		{
			SBUtils.__Global.CheckLicenseKey();
			int Result = Load(InStream, InCount, out TElPKCS7Message Msg);
			try
			{
				if (Result != 0 || Msg == null)
					return Result;
				TElPKCS7TimestampedData Data = Msg.TimestampedData;
				if (Data.ContentPartCount == 0 && (Data.Content == null || Data.Content.Length == 0))
					return ERROR_NO_DATA;
				SBHashFunction.TElHashFunction Hash;
				Result = StartHash(Data, out Hash);
				if (Result != 0)
					return Result;
				try
				{
					byte[] Buffer = new byte[32768];
					if (Data.ContentPartCount > 0)
					{
						for (int p = 0; p < Data.ContentPartCount; p++)
						{
							TElASN1DataSource Part = Data.get_ContentParts(p);
							long Offset = 0;
							while (Offset < Part.Size)
							{
								int k = Part.Read(Buffer, 0, (int)Math.Min(Buffer.Length, Part.Size - Offset), Offset);
								if (k <= 0)
									break;
								Hash.Update(Buffer, 0, k);
								if (OutStream != null)
									OutStream.Write(Buffer, 0, k);
								Offset += k;
							}
						}
					}
					else
					{
						Hash.Update(Data.Content);
						if (OutStream != null)
							OutStream.Write(Data.Content, 0, Data.Content.Length);
					}
					return CheckChain(Data, Hash.Finish());
				}
				finally
				{
					Hash.Free();
				}
			}
			finally
			{
				if (Msg != null)
					Msg.Free();
			}
		}

		/// <summary>
		/// Verifies a time-stamp kept apart from its data: InStream holds the RFC 5544 message (without
		/// content), the token or the reply; DataStream the data it covers (DataCount 0: to its end).
		/// </summary>
		public int VerifyDetached(Stream InStream, Stream DataStream, long InCount = 0, long DataCount = 0)
		{
			SBUtils.__Global.CheckLicenseKey();
			int Result = Load(InStream, InCount, out TElPKCS7Message Msg);
			try
			{
				if (Result != 0)
					return Result;
				SBHashFunction.TElHashFunction Hash;
				if (Msg != null)
					Result = StartHash(Msg.TimestampedData, out Hash);
				else
					Result = NewHash(((TElClientTSPInfo)FTimestamps[0]).HashAlgorithm, out Hash);
				if (Result != 0)
					return Result;
				try
				{
					long Position = DataStream.Position;
					if (DataCount == 0)
						DataCount = DataStream.Length - Position;
					byte[] Buffer = new byte[32768];
					long Done = 0;
					while (Done < DataCount)
					{
						int k = DataStream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, DataCount - Done));
						if (k <= 0)
							break;
						Hash.Update(Buffer, 0, k);
						Done += k;
						if (!DoProgress(DataCount, Done))
							RaiseCancelledByUserError();
					}
					byte[] Digest = Hash.Finish();
					if (Msg != null)
						return CheckChain(Msg.TimestampedData, Digest);
					return SBUtils.__Global.CompareContent(Digest, ((TElClientTSPInfo)FTimestamps[0]).HashedData) ? 0 : ERROR_INVALID_TIMESTAMP;
				}
				finally
				{
					Hash.Free();
				}
			}
			finally
			{
				if (Msg != null)
					Msg.Free();
			}
		}

		/// <summary>
		/// Reads the input and its tokens. Msg is the RFC 5544 message (null for a token or reply).
		/// </summary>
		private int Load(Stream InStream, long InCount, out TElPKCS7Message Msg)
		{
			Msg = null;
			Reset();
			if (InCount == 0)
				InCount = InStream.Length - InStream.Position;
			byte[] Input = new byte[InCount];
			int Read = 0;
			while (Read < InCount)
			{
				int k = InStream.Read(Input, Read, (int)(InCount - Read));
				if (k <= 0)
					break;
				Read += k;
			}
			SBUtils.__Global.SetLength(ref Input, Read);

			TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				try
				{
					if (!Root.LoadFromBuffer(Input) || Root.Count < 1 || !Root.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
						return ERROR_INVALID_FORMAT;
				}
				catch (Exception)
				{
					return ERROR_INVALID_FORMAT;
				}
				TElASN1ConstrainedTag Outer = (TElASN1ConstrainedTag)Root.GetField(0);
				if (Outer.Count < 1)
					return ERROR_INVALID_FORMAT;
				if (Outer.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
				{
					// TimeStampResp ::= SEQUENCE { status PKIStatusInfo, timeStampToken ContentInfo OPTIONAL }
					FTimestampType = TSBMessageTimestamperTimestampType.mttTSPReply;
					TElASN1ConstrainedTag Status = (TElASN1ConstrainedTag)Outer.GetField(0);
					if (Status.Count < 1 || !Status.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
						return ERROR_INVALID_FORMAT;
					int PKIStatus = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)Status.GetField(0));
					// granted (0) and grantedWithMods (1) carry a token
					if ((PKIStatus != 0 && PKIStatus != 1) || Outer.Count < 2 || !Outer.GetField(1).IsConstrained)
						return ERROR_INVALID_TIMESTAMP;
					return AddToken(Encode(Outer.GetField(1)));
				}
				if (!Outer.GetField(0).CheckType((byte)SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
					return ERROR_INVALID_FORMAT;
				if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Outer.GetField(0)).Content, (byte[])SBPKCS7.__Global.SB_OID_PKCS7_TIMESTAMPED_DATA))
				{
					FTimestampType = TSBMessageTimestamperTimestampType.mttCMS;
					return AddToken(Input);
				}
			}
			finally
			{
				Root.Free();
			}

			FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
			Msg = new TElPKCS7Message();
			int Result = Msg.LoadFromBuffer(Input);
			if (Result != 0 || Msg.ContentType != TSBPKCS7ContentType.ctTimestampedData)
				return Result != 0 ? Result : ERROR_INVALID_FORMAT;
			TElPKCS7TimestampedData Data = Msg.TimestampedData;
			FDataURI = SBUtils.__Global.StringOfBytes(Data.DataURI);
			FFileName = SBStrUtils.__Global.UTF8ToStr(Data.FileName);
			FMediaType = SBUtils.__Global.StringOfBytes(Data.MediaType);
			if (Data.TimestampCount == 0)
				return ERROR_INVALID_TIMESTAMP;
			for (int i = 0; i < Data.TimestampCount; i++)
			{
				Result = AddToken(Data[i].EncodedTimestamp);
				if (Result != 0)
					return Result;
			}
			return 0;
		}

		private static byte[] Encode(TElASN1CustomTag Tag)
		{
			byte[] Buf = null;
			int Size = 0;
			Tag.SaveToBuffer(ref Buf, ref Size);
			Buf = new byte[Size];
			Tag.SaveToBuffer(ref Buf, ref Size);
			SBUtils.__Global.SetLength(ref Buf, Size);
			return Buf;
		}

		private int AddToken(byte[] Token)
		{
			TElClientTSPInfo Info = new TElClientTSPInfo();
			// the token's signature is the caller's to judge; its TSTInfo is read regardless
			Info.IgnoreBadSignature = true;
			int Result = Info.ParseCMS(Token);
			if (Result != 0 && Info.LastValidationResult == 0)
			{
				Info.Free();
				return ERROR_INVALID_FORMAT;
			}
			FTimestamps.Add(Info);
			return 0;
		}

		private int NewHash(int Algorithm, out SBHashFunction.TElHashFunction Hash)
		{
			Hash = null;
			try
			{
				Hash = new SBHashFunction.TElHashFunction(Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			catch (Exception)
			{
				return ERROR_UNSUPPORTED_HASH_ALGORITHM;
			}
			return 0;
		}

		/// <summary>The first token's hash, primed with the metadata when the message protects it.</summary>
		private int StartHash(TElPKCS7TimestampedData Data, out SBHashFunction.TElHashFunction Hash)
		{
			int Result = NewHash(((TElClientTSPInfo)FTimestamps[0]).HashAlgorithm, out Hash);
			if (Result == 0 && Data.MetaDataAvailable && Data.HashProtected)
				Hash.Update(Data.WriteMetadata());
			return Result;
		}

		/// <summary>Token 0 must cover Digest; token k the encoded TimeStampAndCRL k-1.</summary>
		private int CheckChain(TElPKCS7TimestampedData Data, byte[] Digest)
		{
			if (!SBUtils.__Global.CompareContent(Digest, ((TElClientTSPInfo)FTimestamps[0]).HashedData))
				return ERROR_INVALID_TIMESTAMP;
			for (int k = 1; k < FTimestamps.Count; k++)
			{
				TElClientTSPInfo Info = (TElClientTSPInfo)FTimestamps[k];
				SBHashFunction.TElHashFunction Hash;
				int Result = NewHash(Info.HashAlgorithm, out Hash);
				if (Result != 0)
					return Result;
				try
				{
					Hash.Update(Data.WriteTimestampAndCRL(Data[k - 1]));
					if (!SBUtils.__Global.CompareContent(Hash.Finish(), Info.HashedData))
						return ERROR_INVALID_TIMESTAMP;
				}
				finally
				{
					Hash.Free();
				}
			}
			return 0;
		}

		public TElClientTSPInfo this[int Index]
		{
			get { return (Index < 0 || Index >= FTimestamps.Count) ? null : (TElClientTSPInfo)FTimestamps[Index]; }
		}

		public int TimestampCount
		{
			get { return FTimestamps.Count; }
		}

		public string DataURI
		{
			get { return FDataURI; }
		}

		public string FileName
		{
			get { return FFileName; }
		}

		public string MediaType
		{
			get { return FMediaType; }
		}

		public TSBMessageTimestamperTimestampType TimestampType
		{
			get { return FTimestampType; }
		}
	}
}
