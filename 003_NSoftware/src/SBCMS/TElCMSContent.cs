/*
 * Holds message content as an ordered list of data sources that together read as one stream, plus
 * a list of precomputed hashes of that content. Content comes either from the Init overloads,
 * which replace everything with a single stream or buffer source, or from the constructors, which
 * clone the content parts of signed or signed-and-enveloped PKCS#7 data. Read and Size walk the
 * sources in order and treat their sizes as consecutive ranges of one offset space. The object
 * owns its sources and TElCMSHash items and frees them in Clear, which Destroy and both Init
 * methods call first.
 */
using System;

namespace SBCMS
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElCMSContent : SBBaseClasses.TSBDisposableBase
	{
		#region Attributes

		protected internal SBLists.ArrayList FSources;

		protected internal bool FContentIsHash;

		/// <summary>
		/// The signed-and-enveloped constructor never sets this field, and the signed-data
		/// constructor sets it only when multipart raw content exists; Clear releases it.
		/// </summary>
		protected internal byte[] FRawContent;

		protected internal SBLists.ArrayList FKnownHashes;

		#endregion

		#region Lifecycle


		public TElCMSContent() : base()
		{
			FSources = new SBLists.ArrayList();
			FContentIsHash = false;
			SBUtils.__Global.SetLength(ref FRawContent, 0);
			FKnownHashes = new SBLists.ArrayList();
		}

		public TElCMSContent(SBPKCS7.TElPKCS7SignedData Data) : base()
		{
			FSources = new SBLists.ArrayList();
			int i;
			SBASN1Tree.TElASN1DataSource Source;
			int stop = Data.ContentPartCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					Source = new SBASN1Tree.TElASN1DataSource();
					// Each part is cloned into a new source owned by this object, so a later Clear
					// frees only these copies.
					Data.get_ContentParts(i).Clone(Source);
					FSources.Add(Source);
					i++;
				} while (i != stop);
			}

			FContentIsHash = false;
			byte[] RawMultipart = Data.RawMultipartContent;
			// Only a non-empty raw multipart buffer is copied; otherwise FRawContent keeps its
			// null default.
			if ((RawMultipart != null) && (RawMultipart.Length > 0))
			{
				FRawContent = SBUtils.__Global.CloneArray(Data.RawMultipartContent);
			}
			FKnownHashes = new SBLists.ArrayList();
		}

		public TElCMSContent(SBPKCS7.TElPKCS7SignedAndEnvelopedData Data) : base()
		{
			FSources = new SBLists.ArrayList();
			int i;
			SBASN1Tree.TElASN1DataSource Source;
			int stop = Data.EncryptedContent.EncryptedContentPartCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					Source = new SBASN1Tree.TElASN1DataSource();
					Data.EncryptedContent[i].Clone(Source);
					FSources.Add(Source);
					i++;
				} while (i != stop);
			}

			FContentIsHash = false;
			FKnownHashes = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object tmpobj_FSources = FSources;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FSources);
			FSources = (SBLists.ArrayList)tmpobj_FSources;
			object tmpobj_FKnownHashes = FKnownHashes;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FKnownHashes);
			FKnownHashes = (SBLists.ArrayList)tmpobj_FKnownHashes;
			base.Destroy();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clears the object from all content data, as well as from all known hashes.
		/// </summary>
		public void Clear()
		{
			int i;
			int stop = FSources.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					((SBASN1Tree.TElASN1DataSource)(FSources[i])).Free();
					i++;
				} while (i != stop);
			}

			SBUtils.__Global.ReleaseArray(ref FRawContent);
			FSources.Clear();
			ClearKnownHashes();
		}

		/// <summary>
		/// Inits the object with a stream as the content data.
		/// </summary>
		public void Init(System.IO.Stream Stream, long Offset, long Size)
		{
			Clear();
			SBASN1Tree.TElASN1DataSource Tmp;
			Tmp = new SBASN1Tree.TElASN1DataSource();
			Tmp.Init(Stream, Offset, Size);
			FSources.Add(Tmp);
		}

		/// <summary>
		/// Inits the object with a buffer as the content data.
		/// </summary>
		public void Init(byte [] Buffer, int StartIndex, int Size)
		{
			Clear();
			SBASN1Tree.TElASN1DataSource Tmp;
			Tmp = new SBASN1Tree.TElASN1DataSource();
			Tmp.Init(Buffer, StartIndex, Size);
			FSources.Add(Tmp);
		}

		/// <summary>
		/// Copies up to Size bytes, starting at logical Offset, into Buffer from StartIndex and
		/// returns the number of bytes read, without resizing Buffer. For example, with sources of
		/// 10 and 20 bytes, Offset 15 and Size 8, the first source is skipped and the second is
		/// read from its own offset 5, giving 8. An Offset at or past the total Size returns 0.
		/// </summary>
		public int Read(ref byte [] Buffer, int StartIndex, int Size, long Offset)
		{
			int result;
			long CurOffset;
			SBASN1Tree.TElASN1DataSource Source;
			int index;
			int i;
			int read;
			result = 0;
			CurOffset = 0;
			index = StartIndex;
			int stop = FSources.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (Size == 0)
					{
						break;
					}

					Source = (SBASN1Tree.TElASN1DataSource)(FSources[i]);
					// A source is read only when Offset falls inside its range. Offset moves
					// forward after each read, so a request that spans two sources enters the next
					// source at that source's own offset 0.
					if (Offset < CurOffset + Source.Size)
					{
						read = Source.Read(Buffer, index, Size, Offset - CurOffset);
						index += read;
						Offset += read;
						result += read;
						Size -= read;
					}
					// CurOffset advances by the full source size whether or not the source was
					// read, so it always points at the start of the next source.
					CurOffset += Source.Size;
					i++;
				} while (i != stop);
			}

			return result;
		}

		/// <summary>
		/// Adds new uninitialized hash and returns its index.
		/// </summary>
		public int AddKnownHash()
        {
            int result = FKnownHashes.Add(new SBCMS.TElCMSHash());
            return result;
        }

		/// <summary>
		/// Adds new hash and returns its index.
		/// </summary>
		public int AddKnownHash(int AlgID, byte [] HashAlgParams, byte [] Hash)
        {
            int result;
            // The parameters and the hash value are cloned, so the caller may reuse or release its
            // own arrays.
            result = FKnownHashes.Add(new SBCMS.TElCMSHash());
            ((SBCMS.TElCMSHash)FKnownHashes[result]).FHashAlgorithm = AlgID;
            ((SBCMS.TElCMSHash)FKnownHashes[result]).FHashAlgorithmParams = SBUtils.__Global.CloneArray(HashAlgParams);
            ((SBCMS.TElCMSHash)FKnownHashes[result]).FHashValue = SBUtils.__Global.CloneArray(Hash);
            return result;
        }

		/// <summary>
		/// Removes the hash with the provided index from the list of hashes and releases it.
		/// </summary>
		public void RemoveKnownHash(int Index)
        {
            ((SBCMS.TElCMSHash)FKnownHashes[Index]).Free();
            FKnownHashes.RemoveAt(Index);
        }

		/// <summary>
		/// Clears the list of hashes and releases hashes.
		/// </summary>
		public void ClearKnownHashes()
        {
            int i;
			int stop = FKnownHashes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					((SBCMS.TElCMSHash)FKnownHashes[i]).Free();
					i++;
				} while (i != stop);
			}
			FKnownHashes.Clear();
        }

		/// <summary>
		/// Returns the stored source object itself, which stays owned by this object.
		/// </summary>
		protected internal SBASN1Tree.TElASN1DataSource GetSource(int Index)
		{
			SBASN1Tree.TElASN1DataSource result;
			result = FSources[Index] as SBASN1Tree.TElASN1DataSource;
			return result;
		}

		protected internal int GetSourceCount()
		{
			int result;
			result = FSources.Count;
			return result;
		}

		/// <summary>
		/// Sums all source sizes on every call, so each read of Size is a pass over the sources.
		/// </summary>
		protected internal long GetSize()
		{
			long result;
			int i;
			result = 0;
			int stop = FSources.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					result += (((SBASN1Tree.TElASN1DataSource)FSources[i]).Size);
					i++;
				} while (i != stop);
			}

			return result;
		}

		protected internal TElCMSHash GetKnownHash(int Index)
        {
            TElCMSHash result;
            result = FKnownHashes[Index] as TElCMSHash;
            return result;
        }

		protected internal int GetKnownHashCount()
        {
            int result;
            result = FKnownHashes.Count;
            return result;
        }

		#endregion

		#region Properties

		public long Size
		{ 
			get  
			{ 
				return GetSize(); 
			} 
		}

		public bool ContentIsHash
        { 
			get  
			{ 
				return FContentIsHash; 
			} 
			set  
			{ 
				FContentIsHash = value; 
			} 
		}

		/// <summary>
		/// Returns the stored array rather than a copy, and the value may be null.
		/// </summary>
		public byte[] RawContent
		{ 
			get  
			{ 
				return FRawContent; 
			} 
		}

		/// <summary>
		/// This is the class's only indexer; IndexerName makes it appear as KnownHashes to other
		/// .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("KnownHashes")]
		public TElCMSHash this[int Index]
        { 
            get  
            { 
                return GetKnownHash(Index); 
            } 
        }

		public int KnownHashCount 
		{ 
            get  
            { 
                return GetKnownHashCount(); 
            } 
        }

		#endregion
}
}
