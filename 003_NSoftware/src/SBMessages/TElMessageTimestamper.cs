/*
 * Produces a timestamp over input data, taken from a byte array or a stream, using the list of TSP
 * clients held by the component. The byte-array overloads copy their input into memory streams and
 * funnel into the stream overload. The stream overload hashes the input with the first client's
 * hash algorithm and asks that client for a token. In mttRFC5544 mode it builds a PKCS#7
 * timestamped-data message in which each further client stamps the previous timestamp; other modes
 * write only the token or the full reply. Settings are read from the fields at call time, and the
 * overloads return 0 on success or an integer error code.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using SBTypes;

namespace SBMessages
{
	[PopulateAsyncMethods(true)]
	public partial class TElMessageTimestamper : TElMessageProcessor
	{
		/// <summary>
		/// When false, the stream overload needs DataURI or FileName to be set, or it returns 8228.
		/// When true, only mttRFC5544 mode accepts it; the other modes return 8239.
		/// </summary>
		private bool FIncludeContent;
		/// <summary>
		/// When true, the metadata block is hashed ahead of the content, and MetaDataAvailable is
		/// forced true, so the first token covers both.
		/// </summary>
		private bool FProtectMetadata;
		/// <summary>
		/// DataURI and MediaType are stored through BytesOfString, while FileName is stored as
		/// UTF-8.
		/// </summary>
		private string FDataURI;
		private string FFileName;
		private string FMediaType;
		/// <summary>
		/// Passed straight to the PKCS#7 message as its UseUndefSize setting before it is saved.
		/// </summary>
		private bool FUseUndefSize;
		private TSBMessageTimestamperTimestampType FTimestampType;

		/// <summary>
		/// Returns null for an out-of-range index instead of throwing. The TSPClients indexer goes
		/// through here, so this[0] on an empty list yields null.
		/// </summary>
		protected SBTSPClient.TElCustomTSPClient GetTSPClients(int Index)
		{
			SBTSPClient.TElCustomTSPClient Result;
			if ((Index < 0) || (Index >= FTSPClientList.Count))
				Result = null;
			else
				Result = FTSPClientList[Index] as SBTSPClient.TElCustomTSPClient;
			return Result;
		}

		protected int GetTSPClientsCount()
		{
			int Result;
			Result = FTSPClientList.Count;
			return Result;
		}

		/// <summary>
		/// Returns the first client, or null when the list is empty.
		/// </summary>
		protected SBTSPClient.TElCustomTSPClient GetTSPClient()
		{
			SBTSPClient.TElCustomTSPClient Result;
			Result = this[0];
			return Result;
		}

		/// <summary>
		/// Overwrites slot 0, or appends when the list is empty, so the first client is always at
		/// index 0.
		/// </summary>
		protected void SetTSPClient(SBTSPClient.TElCustomTSPClient Client)
		{
			if (FTSPClientList.Count > 0)
				FTSPClientList[0] = Client;
			else
				AddTSPClient(Client);
		}

		/// <summary>
		/// Fixed headroom of 2048 bytes plus 4096 per client. For example, 1000 input bytes with 2
		/// clients gives 1000 + 2048 + 8192 = 11240.
		/// </summary>
		protected int CalculateEstimatedSize(int InputSize)
		{
			int Result;
			Result = InputSize + 2048 + 4096 * TSPClientsCount;
			return Result;
		}


		public TElMessageTimestamper(SBBaseClasses.Component AOwner)
		{
			FUseUndefSize = true;
			FIncludeContent = true;
			FProtectMetadata = false;
			FDataURI = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FMediaType = SBStrUtils.__Global.EmptyString;
			FTSPClientList = new SBLists.TSBDisposableObjectList();
			FTimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
		}
		
		public TElMessageTimestamper() : this((SBBaseClasses.Component)null) 
		{
		}

		public override void Destroy()
		{
			// The list is passed by ref through a temporary object, and whatever the release call
			// leaves there is written back to the field.
			object Temp = FTSPClientList;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTSPClientList = (SBLists.TSBDisposableObjectList)Temp;
			base.Destroy();
		}

		/// <summary>
		/// Two-pass size protocol. If OutSize is below the estimate, this returns 8196 with OutSize
		/// set to the estimate and nothing written, so the caller can grow its buffer and retry.
		/// </summary>
		public int Timestamp(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int Result;
			int cloneSourceLen;
			int EstSize;
			MemoryStream SInData;
			MemoryStream SOutData;
			object Temp;
			cloneSourceLen = (InBuffer != null ? InBuffer.Length : 0);
			EstSize = CalculateEstimatedSize(cloneSourceLen);
			if (OutSize < EstSize)
			{
				Result = 8196;
				OutSize = EstSize;
				return Result;
			}
			SInData = new MemoryStream();
			SOutData = new MemoryStream();
			try
			{
				SInData.Write(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0);
				SInData.Position = 0;
				// InCount 0 makes the stream overload hash everything from position 0 to the end
				// of the stream.
				Result = Timestamp(SInData, SOutData, 0);
				if (Result == 0)
				{
					// The real output can exceed the estimate. In that case OutSize reports the
					// actual length and 8196 is returned, without copying anything.
					if (SOutData.Length <= OutSize)
					{
						OutSize = (int)SOutData.Length;
						SOutData.Position = 0;
						SOutData.Read(OutBuffer, 0, OutSize);
					}
					else
					{
						OutSize = (int)SOutData.Length;
						Result = 8196;
					}
				}
			}
			finally
			{
				Temp = SInData;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Temp = SOutData;
				SBUtils.__Global.FreeAndNil(ref Temp);
			}
			return Result;
		}

		public int Timestamp(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			int Result;
			byte[] SourceData;
			byte[] ResultData;
			SourceData = null;
			ResultData = null;
			try
			{
				// A slice is copied only when the range is not the whole buffer. For example,
				// InStartIndex 0 with InSize equal to the buffer length takes the clone path
				// instead.
				if ((InStartIndex > 0) || (InSize != (InBuffer != null ? InBuffer.Length : 0)))
                {
					SBUtils.__Global.SetLength(ref SourceData, InSize);
					SBUtils.__Global.SBMove(InBuffer, InStartIndex, SourceData, 0, InSize);
				}
                else
                {
					SourceData = SBUtils.__Global.CloneArray(InBuffer);
                }

				// ResultData is sized from the caller's OutSize, so the estimate check in the
				// delegated call judges the caller's real capacity.
				SBUtils.__Global.SetLength(ref ResultData, OutSize);
				Result = this.Timestamp(SourceData, ref ResultData, ref OutSize);
				// On success, only OutSize bytes are copied into OutBuffer, starting at
				// OutStartIndex.
				if ((Result == 0) && (OutSize > 0))
					SBUtils.__Global.SBMove(ResultData, 0, OutBuffer, OutStartIndex, OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref SourceData, ref ResultData);
			}
			return Result;
		}

		/// <summary>
		/// InCount 0 means the rest of the stream from its current position. The stream is rewound
		/// to that position after hashing in mttRFC5544 mode.
		/// </summary>
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0)
		{
			int Result;
			SBPKCS7.TElPKCS7Message SignedData;
			int k;
			long Position;
			long i, l;
			SBHashFunction.TElHashFunction Hash;
			byte[] Buffer = null;
			byte[] Data = null;
			object Temp;
			int HashAlgorithm = 0;
			int cloneSourceLen = 0;
			byte[] tst = null;
			SBUtils.__Global.CheckLicenseKey();

			if (SBUtils.__Global.GetTimeLen() != 1)
				__Global.TickCounter();

			// Output must carry the content, a data URI or a file name.
			if (!FIncludeContent && (String.IsNullOrEmpty(FDataURI) && String.IsNullOrEmpty(FFileName)))
				Result = 8228; else
			{
				if (TSPClientsCount < 1)
					Result = 8217; else
				{
					if (FTimestampType == TSBMessageTimestamperTimestampType.mttRFC5544)
					{
						SignedData = new SBPKCS7.TElPKCS7Message();
						try
						{
							SignedData.ContentType = SBPKCS7.TSBPKCS7ContentType.ctTimestampedData;
							SignedData.TimestampedData.DataURI = SBUtils.__Global.BytesOfString(FDataURI);
							SignedData.TimestampedData.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
							SignedData.TimestampedData.MediaType = SBUtils.__Global.BytesOfString(FMediaType);
							SignedData.TimestampedData.HashProtected = FProtectMetadata;
							// Metadata is marked present when it is protected or when a file name
							// or media type is set.
							SignedData.TimestampedData.MetaDataAvailable = ((FProtectMetadata) || !String.IsNullOrEmpty(FFileName)) || !String.IsNullOrEmpty(FMediaType);
							SignedData.UseUndefSize = FUseUndefSize;
							try
							{
								// An unsupported hash algorithm returns 8212. The surrounding
								// finally still releases SignedData.
								Hash = new SBHashFunction.TElHashFunction(this[0].HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
							}
							catch (SBHashFunction.EElHashFunctionUnsupportedError)
							{
								return 8212;
							}
							try
							{
								if (SignedData.TimestampedData.MetaDataAvailable && FProtectMetadata)
								{
									Buffer = SignedData.TimestampedData.WriteMetadata();
									Hash.Update(Buffer);
								}
								// The start position is kept so the hashed range can be rewound
								// and later attached as content.
								Position = InStream.Position;
								i = InStream.Position;
								if (InCount == 0)
									InCount = InStream.Length - Position;
								SBUtils.__Global.SetLength(ref Buffer, 32768);
								// Reads in chunks of up to 32768 bytes and stops early if Read
								// returns 0. Progress is reported against the whole stream length
								// rather than InCount, and a false from DoProgress cancels the
								// call.
								while (i < (Position + InCount))
								{
									k = InStream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, Position + InCount - i));
									if (k > 0)
									{
										Hash.Update(Buffer, 0, k);
										i = i + k;
										if (!DoProgress(InStream.Length, i))
											this.RaiseCancelledByUserError();
									}
									else
										break;
								}
								Data = Hash.Finish();
							}
							finally
							{
								Temp = Hash;
								SBUtils.__Global.FreeAndNil(ref Temp);
								SBUtils.__Global.ReleaseArray(ref Buffer);
							}
							// Rewinds because DataSource.Init reads the same range again when
							// content is included.
							InStream.Position = Position;
							Result = this[0].Timestamp(Data, ref HashAlgorithm, ref cloneSourceLen, ref tst);
							// A failed request or an empty token returns 8229. Any tokens already
							// collected are discarded with SignedData.
							if ((Result != 0) || (tst != null ? tst.Length : 0) == 0)
								return 8229;
							SignedData.TimestampedData.AddTimestamp();
							SignedData.TimestampedData[0].EncodedTimestamp = SBUtils.__Global.CloneArray(tst);
							// Builds a chain of timestamps. Client k stamps the hash, in its own
							// algorithm, of timestamp k-1 as written by WriteTimestampAndCRL. With
							// 3 clients, client 1 covers token 0 and client 2 covers token 1.
							l = TSPClientsCount - 1;
							for (k = 1; k <= l; k += 1)
							{
								try
								{
									Hash = new SBHashFunction.TElHashFunction(this[k].HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
								}
								catch (SBHashFunction.EElHashFunctionUnsupportedError)
								{
									return 8212;
								}
								try
								{
									Buffer = SignedData.TimestampedData.WriteTimestampAndCRL(SignedData.TimestampedData[k - 1]);
									Hash.Update(Buffer); Data = Hash.Finish();
								}
								finally
								{
									Temp = Hash;
									SBUtils.__Global.FreeAndNil(ref Temp);
									SBUtils.__Global.ReleaseArray(ref Buffer);
								}
								Result = this[k].Timestamp(Data, ref HashAlgorithm, ref cloneSourceLen, ref tst);
								if ((Result != 0) || (tst != null ? tst.Length : 0) == 0)
									return 8229;
								SignedData.TimestampedData.AddTimestamp();
								SignedData.TimestampedData[k].EncodedTimestamp = SBUtils.__Global.CloneArray(tst);
							}
							if (FIncludeContent)
								SignedData.TimestampedData.DataSource.Init(InStream, Position, InCount);
							SignedData.SaveToStream(OutStream);
							Result = 0;
						}
						finally
						{
							Temp = SignedData;
							SBUtils.__Global.FreeAndNil(ref Temp);
						}
					}
					else
					{
						// Only mttRFC5544 mode can embed content.
						if (FIncludeContent)
							Result = 8239; else
						{
							try
							{
								Hash = new SBHashFunction.TElHashFunction(this[0].HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
							}
							catch (SBHashFunction.EElHashFunctionUnsupportedError)
							{
								return 8212;
							}
							try
							{
								Position = InStream.Position;
								i = InStream.Position;
								if (InCount == 0)
									InCount = InStream.Length - Position;
								// The same chunked hashing as above, but this path never rewinds
								// InStream afterwards.
								SBUtils.__Global.SetLength(ref Buffer, 32768);
								while (i < (Position + InCount))
								{
									k = InStream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, Position + InCount - i));
									if (k > 0)
									{
										Hash.Update(Buffer, 0, k);
										i = i + k;
										if (!DoProgress(InStream.Length, i))
											this.RaiseCancelledByUserError();
									}
									else
										break;
								}
								Data = Hash.Finish();
							}
							finally
							{
								Temp = Hash;
								SBUtils.__Global.FreeAndNil(ref Temp);
								SBUtils.__Global.ReleaseArray(ref Buffer);
							}
							Result = this[0].Timestamp(Data, ref HashAlgorithm, ref cloneSourceLen, ref tst);
							if ((Result != 0) || (tst != null ? tst.Length : 0) == 0)
								Result = 8229;
							else
							{
								// mttCMS writes just the token. Any other type writes the first
								// client's full ReplyBlob.
								if (FTimestampType == TSBMessageTimestamperTimestampType.mttCMS)
									OutStream.Write(tst, 0, tst != null ? tst.Length : 0);
								else
									OutStream.Write(this[0].ReplyBlob, 0, this[0].ReplyBlob != null ? this[0].ReplyBlob.Length : 0);
							}
						}
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the index the list assigns to the new client. Index 0 is the client whose hash
		/// algorithm is applied to the data.
		/// </summary>
		public int AddTSPClient(SBTSPClient.TElCustomTSPClient Client)
		{
			int Result;
			Result = FTSPClientList.Add(Client);
			return Result;
		}

		public void RemoveTSPClient(int Index)
		{
			// An out-of-range index is ignored silently.
			if ((Index >= 0) && (Index < FTSPClientList.Count))
				FTSPClientList.RemoveAt(Index);
		}

		public void RemoveTSPClient(SBTSPClient.TElCustomTSPClient Client)
		{
			FTSPClientList.Remove(Client);
		}

		// Properties
		[IndexerName("TSPClients")]
		public SBTSPClient.TElCustomTSPClient this[int Index] { get { return GetTSPClients(Index); } }
		public int TSPClientsCount { get { return GetTSPClientsCount(); } }
		/// <summary>
		/// Reads and replaces only the first client, leaving any chained clients in place.
		/// </summary>
		public SBTSPClient.TElCustomTSPClient TSPClient { get { return GetTSPClient(); } set { SetTSPClient(value); } }
		public bool IncludeContent { get { return FIncludeContent; } set { FIncludeContent = value; } }
		public bool ProtectMetadata { get { return FProtectMetadata; } set { FProtectMetadata = value; } }
		public string DataURI { get { return FDataURI; } set { FDataURI = value; } }
		public string FileName { get { return FFileName; } set { FFileName = value; } }
		public string MediaType { get { return FMediaType; } set { FMediaType = value; } }
		public bool UseUndefSize { get { return FUseUndefSize; } set { FUseUndefSize = value; } }
		public TSBMessageTimestamperTimestampType TimestampType { get { return FTimestampType; } set { FTimestampType = value; } }

	}
}
