/*
 * Represents a file embedded in a PDF: its names, description, subtype, dates, size, checksum and
 * associated-file data, plus the file content itself. Content comes either from Init, which copies
 * a caller's stream into an in-memory buffer and hashes it, or from a PDF stream object that Save
 * decodes on first use. Save always writes from the in-memory buffer, so once that buffer is
 * filled, later Save calls skip decoding. Every metadata setter raises FModified, as does Init, so
 * the owner can tell the attachment needs rewriting.
 */
using System;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBHashFunction;
using SBCryptoProv;
using SBStreams;
using SBZlib;
using SBPDFCore;

#pragma warning disable 219

namespace SBPDF
{
	public class TElPDFFileAttachment : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FObjectName;
		protected internal string FFilename;
		protected internal string FUnicodeFilename;
		protected internal string FDescription;
		/// <summary>
		/// PDF objects behind this attachment; they are only referenced, and Destroy sets them to
		/// null without freeing them.
		/// </summary>
		protected internal TElPDFDictionary FAttObj;
		protected internal TElPDFStream FStreamObj;
		protected internal TElPDFArray FNamesObj;
		/// <summary>
		/// Collects decompressed data during Save; HandleZlibOutput appends each chunk to it.
		/// </summary>
		protected internal byte[] FZlibOutputBuf;
		protected internal string FSubType;
		protected internal long FSize;
		protected internal DateTime FCreationDate;
		protected internal DateTime FModificationDate;
		protected internal byte[] FMD5Checksum;
		/// <summary>
		/// In-memory copy of the file content, owned by this object; null until Init runs or Save
		/// decodes FStreamObj.
		/// </summary>
		protected internal MemoryStream FDataStream;
		protected internal TElPDFDictionary FAssociatedFilePDFObject;
		protected internal short FAssociatedFileRelationship;
		protected internal string FAssociatedFileRelationshipName;
		protected internal bool FModified;

		/// <summary>
		/// Decompression callback: grows FZlibOutputBuf by Size and copies the chunk to its old
		/// end. With 100 bytes held and a 40-byte chunk, the buffer becomes 140 bytes, with the
		/// chunk at offset 100.
		/// </summary>
		protected internal bool HandleZlibOutput(byte[] Buffer, int Size, object Param)
		{
			bool result;
			int OldSize = (FZlibOutputBuf != null) ? (((byte[])(FZlibOutputBuf)).Length) : (0);
			SBUtils.Unit.SetLength(ref FZlibOutputBuf, OldSize + Size);
			SBUtils.Unit.SBMove(Buffer, 0, FZlibOutputBuf, OldSize, Size);
			result = true;
			return result;
		}

		protected internal void SetObjectName(string Value)
		{
			FObjectName = Value;
			FModified = true;
		}

		protected internal void SetFilename(string Value)
		{
			FFilename = Value;
			FModified = true;
		}

		protected internal void SetUnicodeFilename(string Value)
		{
			FUnicodeFilename = Value;
			FModified = true;
		}

		protected internal void SetDescription(string Value)
		{
			FDescription = Value;
			FModified = true;
		}

		protected internal void SetSubType(string Value)
		{
			FSubType = Value;
			FModified = true;
		}

		protected internal void SetCreationDate(DateTime Value)
		{
			FCreationDate = Value;
			FModified = true;
		}

		protected internal void SetModificationDate(DateTime Value)
		{
			FModificationDate = Value;
			FModified = true;
		}

		protected internal void SetAssociatedFilePDFObject(TElPDFDictionary Value)
		{
			FAssociatedFilePDFObject = Value;
			FModified = true;
		}

		protected internal void SetAssociatedFileRelationship(short Value)
		{
			FAssociatedFileRelationship = Value;
			FModified = true;
		}

		protected internal void SetAssociatedFileRelationshipName(string Value)
		{
			// Setting a name also forces the relationship code to 5, replacing any value set
			// earlier through AssociatedFileRelationship.
			FAssociatedFileRelationship = 5;
			FAssociatedFileRelationshipName = Value;
			FModified = true;
		}

		public TElPDFFileAttachment() 
			: base()
		{
			FDataStream = null;
			FModified = false;
			FObjectName = SBStrUtils.Unit.EmptyString;
			FFilename = SBStrUtils.Unit.EmptyString;
			FUnicodeFilename = SBStrUtils.Unit.EmptyString;
			FDescription = SBStrUtils.Unit.EmptyString;
			FAttObj = null;
			FStreamObj = null;
			FNamesObj = null;
			SBUtils.Unit.SetLength(ref FZlibOutputBuf, 0);
			FSubType = SBStrUtils.Unit.EmptyString;
			FSize = 0;
			FCreationDate = SBUtils.Unit.EmptyDateTime();
			FModificationDate = SBUtils.Unit.EmptyDateTime();
			SBUtils.Unit.SetLength(ref FMD5Checksum, 0);
			FAssociatedFileRelationship = 0;
			FAssociatedFilePDFObject = null;
		}

		public override void Destroy()
		{
			if (FDataStream != null)
			{
				{
					object Obj = FDataStream;
					SBUtils.Unit.FreeAndNil(ref Obj);
					FDataStream = (MemoryStream)(Obj);
				}
			}

			SBUtils.Unit.ReleaseString(ref FObjectName);
			SBUtils.Unit.ReleaseString(ref FFilename);
			SBUtils.Unit.ReleaseString(ref FUnicodeFilename);
			SBUtils.Unit.ReleaseString(ref FDescription);
			SBUtils.Unit.ReleaseString(ref FSubType);
			SBUtils.Unit.ReleaseArray(ref FZlibOutputBuf);
			SBUtils.Unit.ReleaseArray(ref FMD5Checksum);
			FAttObj = null;
			FStreamObj = null;
			FNamesObj = null;
			FAssociatedFilePDFObject = null;
			base.Destroy();
		}

		public void Init(Stream Stream)
		{
			{
				object Obj = null;
				TElHashFunction LokMD5 = null;
				// Any previous content is freed first, so Init replaces the content rather than
				// appending to it.
				if (FDataStream != null)
				{
					{
						Obj = FDataStream;
						SBUtils.Unit.FreeAndNil(ref Obj);
						FDataStream = (MemoryStream)(Obj);
					}
				}

				FDataStream = new MemoryStream();
				SBStreams.Unit.CopyStream(Stream, FDataStream, 0, Stream.Length, true);
				// Rewinds after the copy so hashing reads the data from its start.
				FDataStream.Position = 0;
				try
				{
					LokMD5 = new TElHashFunction(28930, (TElCustomCryptoProvider)null);
					try
					{
						LokMD5.UpdateStream(FDataStream, 0);
						FMD5Checksum = LokMD5.Finish();
					}
					finally
					{
						{
							Obj = LokMD5;
							SBUtils.Unit.FreeAndNil(ref Obj);
							LokMD5 = (TElHashFunction)(Obj);
						}
					}

				}
				catch (Exception E)
				{
					// If the default handler declines to rethrow, a failed hash leaves an empty
					// checksum while the content and size are still stored.
					if ((SBBaseClasses.Unit.DefaultExceptionHandler(E, "SBPDFAttachments.pas")))
					{
						throw;
					}
					else
					{
						FMD5Checksum = SBUtils.Unit.EmptyArray();
					}
				}
				// Size is taken from the source stream's Length, which requires a stream that
				// supports it.
				FSize = Stream.Length;
				FModified = true;
			}
		}

		/// <summary>
		/// Writes the attachment content to Stream. Without in-memory data, it first decodes
		/// FStreamObj. The Filter entry, after resolving an indirect reference, must be absent, a
		/// name, an empty array or a one-name array, else error 720920. Only FlateDecode or no
		/// filter is accepted. If neither FDataStream nor FStreamObj exists, nothing is written.
		/// </summary>
		public void Save(Stream Stream)
		{
			TZlibContext ZlibContext = default(TZlibContext);
			string Filter = null;
			TElPDFDictionary DecodeParms = null;
			TElPDFObject FilterObj = null;
			Filter = "";
			byte[] InputBuf = null;
			int Predictor = 0;
			int Columns = 0;
			if (FDataStream == null)
			{
				SBUtils.Unit.SetLength(ref InputBuf, 0);
				try
				{
					Columns = 0;
					if (FStreamObj != null)
					{
						FilterObj = FStreamObj.Dict.GetItemByName("Filter");
						if ((FilterObj is TElPDFRef))
						{
							FilterObj = ((TElPDFRef)(FilterObj)).Obj.Obj;
						}
						Filter = "";
						if ((FilterObj is TElPDFName))
						{
							Filter = ((TElPDFName)(FilterObj)).Name;
						}
						else
						{
							if ((FilterObj is TElPDFArray))
							{
								if (((TElPDFArray)(FilterObj)).Count == 1)
								{
									if ((((TElPDFArray)(FilterObj))[0] is TElPDFName))
									{
										Filter = ((TElPDFName)(((TElPDFArray)(FilterObj))[0])).Name;
									}
									else
									{
										throw new EElPDFError(720920, "Unsupported encoding filter");
									}
								}
								else
								{
									if (((TElPDFArray)(FilterObj)).Count > 1)
									{
										throw new EElPDFError(720920, "Unsupported encoding filter");
									}
								}
							}
							else
							{
								if (FilterObj != null)
								{
									throw new EElPDFError(720920, "Unsupported encoding filter");
								}
							}
						}
						// Flate data is inflated chunk by chunk into FZlibOutputBuf. Errors the
						// handler does not rethrow are wrapped as error 720924, carrying the
						// original message.
						if (SBUtils.Unit.CompareStr(Filter, "FlateDecode") == 0)
						{
							InputBuf = FStreamObj.Stream;
							SBZlib.Unit.InitializeDecompressionEx(ref ZlibContext, true);
							try
							{
								try
								{
									SBUtils.Unit.SetLength(ref FZlibOutputBuf, 0);
									SBZlib.Unit.DecompressEx(ref ZlibContext, InputBuf, (uint)((InputBuf != null) ? (((byte[])(InputBuf)).Length) : (0)), new SBZlib.TSBZLibOutputFunc(HandleZlibOutput), null);
								}
								finally
								{
									SBZlib.Unit.FinalizeDecompressionEx(ref ZlibContext);
								}

							}
							catch (Exception E)
							{
								if ((SBBaseClasses.Unit.DefaultExceptionHandler(E, "SBPDFAttachments.pas")))
								{
									throw;
								}
								else
								{
									throw new EElPDFError(720924, "Decompression error: {0}", E.Message);
								}
							}
							// Predictor is 1 when DecodeParms is absent; otherwise it is read with
							// 1 passed as the default. Columns is read, also with 1 as the
							// default, only for a predictor above 1. Any predictor other than 1
							// must be a PNG predictor, else error 720927.
							DecodeParms = SBPDFCore.Unit.GetDictionaryObjectFromDictionary(FStreamObj.Dict, "DecodeParms", false);
							if (DecodeParms != null)
							{
								Predictor = SBPDFCore.Unit.GetIntObjectFromDictionary(DecodeParms, "Predictor", 1, false);
								if (Predictor > 1)
								{
									Columns = SBPDFCore.Unit.GetIntObjectFromDictionary(DecodeParms, "Columns", 1, false);
								}
							}
							else
							{
								Predictor = 1;
							}
							if (Predictor != 1)
							{
								if (SBPDFUtils.Unit.IsPNGPredictor(Predictor))
								{
									FZlibOutputBuf = SBPDFUtils.Unit.DecodePNG(FZlibOutputBuf, 0, (FZlibOutputBuf != null) ? (((byte[])(FZlibOutputBuf)).Length) : (0), Columns);
								}
								else
								{
									throw new EElPDFError(720927, "Unsupported predictor algorithm: {0}", Predictor);
								}
							}
						}
						else
						{
							if (((Filter != null) ? (Filter.Length) : (0)) > 0)
							{
								throw new EElPDFError(720920, "Unsupported encoding filter");
							}
							// With no filter, the raw stream bytes are used as they are.
							FZlibOutputBuf = FStreamObj.Stream;
						}
						FDataStream = new MemoryStream();
						FDataStream.Write(FZlibOutputBuf, 0, (FZlibOutputBuf != null) ? (((byte[])(FZlibOutputBuf)).Length) : (0));
					}
				}
				finally
				{
					SBUtils.Unit.ReleaseString(ref Filter);
				}
			}
			if (FDataStream != null)
			{
				// Rewinds because the Write in the decode path leaves the position at the end; the
				// whole buffer is then copied to Stream on every call.
				FDataStream.Position = 0;
				SBStreams.Unit.CopyStream(FDataStream, Stream, 0, FDataStream.Length, true);
			}
		}

		public string ObjectName
		{
			get
			{
				return FObjectName;
			}

			set
			{
				SetObjectName(value);
			}
		}

		public string Filename
		{
			get
			{
				return FFilename;
			}

			set
			{
				SetFilename(value);
			}
		}

		public string UnicodeFilename
		{
			get
			{
				return FUnicodeFilename;
			}

			set
			{
				SetUnicodeFilename(value);
			}
		}

		public string Description
		{
			get
			{
				return FDescription;
			}

			set
			{
				SetDescription(value);
			}
		}

		public string SubType
		{
			get
			{
				return FSubType;
			}

			set
			{
				SetSubType(value);
			}
		}

		/// <summary>
		/// Set only by Init; decoding in Save does not update it.
		/// </summary>
		public long Size
		{
			get
			{
				return FSize;
			}

		}

		public DateTime CreationDate
		{
			get
			{
				return FCreationDate;
			}

			set
			{
				SetCreationDate(value);
			}
		}

		public DateTime ModificationDate
		{
			get
			{
				return FModificationDate;
			}

			set
			{
				SetModificationDate(value);
			}
		}

		/// <summary>
		/// Filled only by Init; empty for content decoded from a PDF stream or when hashing failed.
		/// </summary>
		public byte[] MD5Checksum
		{
			get
			{
				return FMD5Checksum;
			}

		}

		public TElPDFDictionary AssociatedFilePDFObject
		{
			get
			{
				return FAssociatedFilePDFObject;
			}

			set
			{
				SetAssociatedFilePDFObject(value);
			}
		}

		public short AssociatedFileRelationship
		{
			get
			{
				return FAssociatedFileRelationship;
			}

			set
			{
				SetAssociatedFileRelationship(value);
			}
		}

		public string AssociatedFileRelationshipName
		{
			get
			{
				return FAssociatedFileRelationshipName;
			}

			set
			{
				SetAssociatedFileRelationshipName(value);
			}
		}
	}
}
