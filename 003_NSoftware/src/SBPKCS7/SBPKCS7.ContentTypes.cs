/*
 * Models several PKCS#7 content types in memory. Compressed data and timestamped data keep their
 * payload as an ordered list of ASN.1 data-source parts, while digested data and timestamp-and-CRL
 * entries keep plain byte arrays. Content goes in either as one buffer, which replaces every
 * existing part, or part by part, and comes back out concatenated in list order. Each container
 * owns the parts and timestamp entries in its lists and frees them in Destroy, so objects obtained
 * through the indexers or DataSource stay owned by the container. The timestamped-data class also
 * encodes its metadata and one timestamp-and-CRL entry into ASN.1 bytes through the tag tree.
 */
using System;
using System.IO;
using SBUtils;

namespace SBPKCS7
{
    /// <summary>
    /// Compressed-data content: a version, a content type, and the compressed bytes held as
    /// data-source parts in FCompressedContentParts. That list is the only store for the payload:
    /// CompressedContent joins it, DataSource exposes its first entry, and Destroy frees every part
    /// before freeing the list.
    /// </summary>
    public class TElPKCS7CompressedData : SBBaseClasses.TSBDisposableBase
    {
        internal int FVersion;
        internal byte[] FContentType;
        internal SBLists.ArrayList FCompressedContentParts;
        internal TElPKCS7Message FOwner;
        internal int FFragmentSize;
        /// <summary>
        /// Clones DataSource into a new data source and appends the clone, so the list owns its own
        /// object and the caller still owns and frees the argument. Returns the new index from Add;
        /// for example, it returns 2 when two parts already exist.
        /// </summary>
        internal int AddContentPart(SBASN1Tree.TElASN1DataSource DataSource)
        {
            SBASN1Tree.TElASN1DataSource DS;
            int Result;
            DS = new SBASN1Tree.TElASN1DataSource();
            DataSource.Clone(DS);
            Result = FCompressedContentParts.Add(DS);
            return Result;

        }

        /// <summary>
        /// Wraps the whole buffer in a new data source through Init and appends it. The returned
        /// index is the new part's position in the list.
        /// </summary>
        internal int AddContentPart(byte[] Value)
        {
            SBASN1Tree.TElASN1DataSource DS;
            int Result;
            DS = new SBASN1Tree.TElASN1DataSource();

            DS.Init(Value);

            Result = FCompressedContentParts.Add(DS);
            return Result;

        }

        /// <summary>
        /// Each part is freed before the list is emptied, because Clear alone would drop the
        /// references without freeing the data sources this class owns. On an empty list stop is
        /// -1, so the loop body never runs.
        /// </summary>
        internal void ClearContentParts()
        {
            for (int stop = FCompressedContentParts.Count - 1, i = 0; i <= stop; i++)
                ((SBASN1Tree.TElASN1DataSource)(FCompressedContentParts[i])).Free();
            FCompressedContentParts.Clear();
        }

        internal int GetCompressedContentPartCount()
        {
            int Result = FCompressedContentParts.Count;
            return Result;

        }

        /// <summary>
        /// Builds the full payload by concatenating each part's ToBuffer in list order, starting
        /// from an empty array. With no parts the result is therefore an empty array, not null.
        /// Parts of 3 and 5 bytes yield one 8-byte array.
        /// </summary>
        internal byte[] GetCompressedContent()
        {
            byte[] Result;
            Result = SBUtils.__Global.EmptyArray();
            for (int stop = FCompressedContentParts.Count - 1, i = 0; i <= stop; i++)
                Result = SBUtils.__Global.SBConcatArrays(Result, ((SBASN1Tree.TElASN1DataSource)(FCompressedContentParts[i])).ToBuffer());
            return Result;

        }

        /// <summary>
        /// Replaces all existing parts with exactly one part holding Value, so the part count is 1
        /// afterwards whatever it was before.
        /// </summary>
        internal void SetCompressedContent(byte[] Value)
        {
            ClearContentParts();
            AddContentPart(Value);
        }

        /// <summary>
        /// Creates an empty data source when the list is empty, so this never returns null. Reading
        /// DataSource can therefore raise the part count from 0 to 1. Parts added later go after
        /// this one, and it is always part 0 that comes back.
        /// </summary>
        internal SBASN1Tree.TElASN1DataSource GetDataSource()
        {
            SBASN1Tree.TElASN1DataSource Result;
            if (GetCompressedContentPartCount() == 0)
            {
                FCompressedContentParts.Add(new SBASN1Tree.TElASN1DataSource());
            }
            Result = GetCompressedContentPart(0);
            return Result;
        }

        internal void SetContentType(byte[] V)
        {
            FContentType = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// An index outside 0..Count-1, including a negative one, yields null instead of an
        /// element; the indexer passes this straight through.
        /// </summary>
        internal SBASN1Tree.TElASN1DataSource GetCompressedContentPart(int Index)
        {
            SBASN1Tree.TElASN1DataSource Result;
            if ((Index >= 0) && (Index < FCompressedContentParts.Count))
                Result = ((SBASN1Tree.TElASN1DataSource)(FCompressedContentParts[Index]));
            else
                Result = null;
            return Result;

        }

        /// <summary>
        /// Version starts at 0, the content type as an empty array and FragmentSize at 65536, and
        /// FOwner is left null.
        /// </summary>
        public TElPKCS7CompressedData()
        {
            FVersion = 0;
            FContentType = SBUtils.__Global.EmptyArray();
            FCompressedContentParts = new SBLists.ArrayList();
            FFragmentSize = 65536;
            FOwner = null;
        }

        /// <summary>
        /// Parts are freed first and the list itself only afterwards, since freeing the list first
        /// would lose the references to the parts. FreeAndNil takes an object temporary because a
        /// ref argument must match its declared type exactly, and the cast back stores whatever
        /// FreeAndNil left in the temporary into the field.
        /// </summary>
        public override void Destroy()
        {
            ClearContentParts();
            object Temp = FCompressedContentParts;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FCompressedContentParts = (SBLists.ArrayList)Temp;
            SBUtils.__Global.ReleaseArray(ref FContentType);
            base.Destroy();
        }

        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool Result = false;
            return Result;

        }

        public int Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }

        /// <summary>
        /// The getter returns the stored array itself, while the setter stores the result of
        /// CloneArray on value.
        /// </summary>
        public byte[] ContentType
        {
            get
            {
                return FContentType;
            }
            set
            {
                SetContentType(value);
            }
        }

        /// <summary>
        /// Each read concatenates all parts into a new array. A write replaces all parts with a
        /// single one.
        /// </summary>
        public byte[] CompressedContent
        {
            get
            {
                return GetCompressedContent();
            }
            set
            {
                SetCompressedContent(value);
            }
        }

        /// <summary>
        /// Read-only access to the parts, named CompressedContentParts for other .NET languages
        /// through IndexerName. An out-of-range index gives null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CompressedContentParts")]
        public SBASN1Tree.TElASN1DataSource this[int Index]
        {
            get
            {
                return GetCompressedContentPart(Index);
            }
        }

        public int CompressedContentPartCount
        {
            get
            {
                return GetCompressedContentPartCount();
            }
        }

        public int FragmentSize
        {
            get
            {
                return FFragmentSize;
            }
            set
            {
                FFragmentSize = value;
            }
        }

        /// <summary>
        /// Unlike CompressedContentParts[0], this getter creates part 0 when the list is empty.
        /// </summary>
        public SBASN1Tree.TElASN1DataSource DataSource
        {
            get
            {
                return GetDataSource();
            }
        }
    }

    /// <summary>
    /// Timestamped-data content. It holds the payload as data-source parts, a list of owned
    /// timestamp-and-CRL entries, and metadata: a data URI, a file name, a media type and a
    /// hash-protected flag. WriteMetadata and WriteTimestampAndCRL turn the metadata and a single
    /// entry into ASN.1 bytes.
    /// </summary>
    public class TElPKCS7TimestampedData : SBBaseClasses.TSBDisposableBase
    {
        internal byte[] FContentType;
        internal byte[] FDataURI;
        internal bool FHashProtected;
        internal byte[] FFileName;
        internal byte[] FMediaType;
        internal bool FMetaDataAvailable;
        internal SBLists.ArrayList FTimestamps;
        internal SBLists.ArrayList FContentParts;
        internal void SetDataURI(byte[] V)
        {
            FDataURI = SBUtils.__Global.CloneArray(V);
        }

        internal void SetFileName(byte[] V)
        {
            FFileName = SBUtils.__Global.CloneArray(V);
        }

        internal void SetMediaType(byte[] V)
        {
            FMediaType = SBUtils.__Global.CloneArray(V);
        }

        internal int GetTimestampCount()
        {
            int Result = FTimestamps.Count;
            return Result;

        }

        /// <summary>
        /// Appends a clone of DataSource, so the caller keeps ownership of the argument and the
        /// list owns the copy it stores.
        /// </summary>
        internal int AddContentPart(SBASN1Tree.TElASN1DataSource DataSource)
        {
            SBASN1Tree.TElASN1DataSource DS;
            int Result;
            DS = new SBASN1Tree.TElASN1DataSource();
            DataSource.Clone(DS);
            Result = FContentParts.Add(DS);
            return Result;

        }

        internal int AddContentPart(byte[] Value)
        {
            SBASN1Tree.TElASN1DataSource DS;
            int Result;
            DS = new SBASN1Tree.TElASN1DataSource();

            DS.Init(Value);

            Result = FContentParts.Add(DS);
            return Result;

        }

        /// <summary>
        /// Initializes the data source from Size bytes of Buffer starting at StartIndex, so a slice
        /// of a larger buffer can be added as one part.
        /// </summary>
        internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1DataSource DS;
            int Result;

            DS = new SBASN1Tree.TElASN1DataSource();
            DS.Init(Buffer, StartIndex, Size);

            Result = FContentParts.Add(DS);

            return Result;

        }

        /// <summary>
        /// Same rule as in the compressed class: each part is freed, then the list is cleared.
        /// </summary>
        internal void ClearContentParts()
        {
            for (int stop = FContentParts.Count - 1, i = 0; i <= stop; i++)
                ((SBASN1Tree.TElASN1DataSource)(FContentParts[i])).Free();
            FContentParts.Clear();
        }

        internal int GetContentPartCount()
        {
            int Result = FContentParts.Count;
            return Result;

        }

        /// <summary>
        /// Concatenates the parts in order through get_ContentParts. After each step the previous
        /// accumulated array, held in V, goes to ReleaseArray once the longer one exists. With
        /// parts of 2, 4 and 1 bytes the result grows through 0, 2, 6 and 7 bytes.
        /// </summary>
        internal byte[] GetContent()
        {
            byte[] Result;
            byte[] V;

            Result = SBUtils.__Global.EmptyArray();
            for (int stop = ContentPartCount - 1, i = 0; i <= stop; i++)
            {
                V = Result;
                Result = SBUtils.__Global.SBConcatArrays(Result, (get_ContentParts(i)).ToBuffer());
                SBUtils.__Global.ReleaseArray(ref V);
            }

            return Result;

        }

        internal void SetContent(byte[] Value)
        {
            ClearContentParts();
            AddContentPart(Value);
        }

        /// <summary>
        /// As in the compressed class, an empty list gets one new empty data source so that part 0
        /// exists, and the count then reads 1.
        /// </summary>
        internal SBASN1Tree.TElASN1DataSource GetDataSource()
        {
            SBASN1Tree.TElASN1DataSource Result;
            if (GetContentPartCount() == 0)
                FContentParts.Add(new SBASN1Tree.TElASN1DataSource());
            Result = GetContentPart(0);
            return Result;

        }

        /// <summary>
        /// An index outside 0..Count-1 gives null here.
        /// </summary>
        internal TElPKCS7TimestampAndCRL GetTimestamps(int Index)
        {
            TElPKCS7TimestampAndCRL Result;
            if ((Index >= 0) && (Index < FTimestamps.Count))
                Result = ((TElPKCS7TimestampAndCRL)(FTimestamps[Index]));
            else
                Result = null;
            return Result;

        }

        /// <summary>
        /// This method has no bounds check, unlike GetTimestamps, so an out-of-range index goes
        /// straight to the FContentParts indexer.
        /// </summary>
        public SBASN1Tree.TElASN1DataSource GetContentPart(int Index)
        {
            SBASN1Tree.TElASN1DataSource Result = ((SBASN1Tree.TElASN1DataSource)(FContentParts[Index]));
            return Result;

        }

        /// <summary>
        /// All byte-array fields start as empty arrays and both flags start false, so the length
        /// checks in WriteMetadata see zero on a fresh object.
        /// </summary>
        public TElPKCS7TimestampedData()
        {
            FTimestamps = new SBLists.ArrayList();
            FContentParts = new SBLists.ArrayList();
            FContentType = SBUtils.__Global.EmptyArray();
            FDataURI = SBUtils.__Global.EmptyArray();
            FHashProtected = false;
            FFileName = SBUtils.__Global.EmptyArray();
            FMediaType = SBUtils.__Global.EmptyArray();
            FMetaDataAvailable = false;
        }

        /// <summary>
        /// Timestamps are removed one at a time from index 0 until none remain, and RemoveTimestamp
        /// frees each entry. Then the parts are freed, both lists are freed, and the metadata
        /// arrays are released.
        /// </summary>
        public override void Destroy()
        {
            object Temp;
            while (TimestampCount > 0)
                RemoveTimestamp(0);
            ClearContentParts();
            Temp = FContentParts;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FContentParts = (SBLists.ArrayList)Temp;
            Temp = FTimestamps;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FTimestamps = (SBLists.ArrayList)Temp;
            SBUtils.__Global.ReleaseArrays(ref FContentType, ref FDataURI, ref FFileName, ref FMediaType, ref FContentType);
            base.Destroy();
        }

        /// <summary>
        /// Appends a new, empty timestamp-and-CRL entry owned by this object and returns its index.
        /// The caller fills the entry in through the Timestamps indexer.
        /// </summary>
        public int AddTimestamp()
        {
            int Result = FTimestamps.Add(new TElPKCS7TimestampAndCRL());
            return Result;

        }

        /// <summary>
        /// An index outside 0..Count-1 returns false and changes nothing. The entry leaves the list
        /// before it is freed, so the list never holds a freed object. Later entries shift down by
        /// one, so the old index 3 becomes 2.
        /// </summary>
        public bool RemoveTimestamp(int Index)
        {
            TElPKCS7TimestampAndCRL Ts;
            object Temp;
            bool Result;
            if ((Index < FTimestamps.Count) && (Index >= 0))
            {
                Ts = ((TElPKCS7TimestampAndCRL)(FTimestamps[Index]));
                FTimestamps.RemoveAt(Index);
                Temp = Ts;
                SBUtils.__Global.FreeAndNil(ref Temp);
                Ts = (TElPKCS7TimestampAndCRL)Temp;
                Result = true;
            }
            else
                Result = false;
            return Result;

        }

        /// <summary>
        /// Frees every entry in place, then empties the list in one Clear call. The loop bound is
        /// read once from the count before any freeing.
        /// </summary>
        public void ClearTimestamps()
        {
            TElPKCS7TimestampAndCRL Ts;
            object Temp;
            for (int stop = FTimestamps.Count - 1, i = 0; i <= stop; i++)
            {
                Ts = ((TElPKCS7TimestampAndCRL)(FTimestamps[i]));
                Temp = Ts;
                SBUtils.__Global.FreeAndNil(ref Temp);
                Ts = (TElPKCS7TimestampAndCRL)Temp;
            }
            FTimestamps.Clear();
        }

        /// <summary>
        /// Builds an ASN.1 SEQUENCE (tag 48) whose first field is always the HashProtected boolean.
        /// FileName follows as a UTF8String (tag 12) and MediaType as an IA5String (tag 22), each
        /// only when it holds at least one byte. With FileName set and MediaType empty, the
        /// sequence has two fields.
        /// </summary>
        public byte[] WriteMetadata()
        {
            byte[] Result = null;
            SBASN1Tree.TElASN1ConstrainedTag ExtendedAttributes;
            int TempSize;
            SBASN1Tree.TElASN1SimpleTag Tag;

            ExtendedAttributes = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                ExtendedAttributes.TagId = 48;
                // AddField(false) adds a field that is then cast to a simple tag, and GetField
                // fetches it by the index AddField returned.
                Tag = ((SBASN1Tree.TElASN1SimpleTag)((ExtendedAttributes.GetField(ExtendedAttributes.AddField(false)))));
                SBASN1Tree.__Global.ASN1WriteBoolean(Tag, this.HashProtected);
                if ((FileName != null ? FileName.Length : 0) > 0)
                {
                    Tag = ((SBASN1Tree.TElASN1SimpleTag)((ExtendedAttributes.GetField(ExtendedAttributes.AddField(false)))));
                    Tag.TagId = 12;
                    Tag.Content = this.FileName;
                }
                if ((MediaType != null ? MediaType.Length : 0) > 0)
                {
                    Tag = ((SBASN1Tree.TElASN1SimpleTag)((ExtendedAttributes.GetField(ExtendedAttributes.AddField(false)))));
                    Tag.TagId = 22;
                    Tag.Content = this.MediaType;
                }
                // Encoding takes two passes. The first SaveToBuffer gets a null Result and a
                // TempSize of 0, and is used to obtain the needed size in TempSize. SetLength
                // allocates that many bytes, the second call writes into them, and the final
                // SetLength trims Result to the size written.
                TempSize = 0;
                ExtendedAttributes.SaveToBuffer(ref Result, 0, ref TempSize);
                SBUtils.__Global.SetLength(ref Result, TempSize);
                ExtendedAttributes.SaveToBuffer(ref Result, 0, ref TempSize);
                SBUtils.__Global.SetLength(ref Result, TempSize);
                // The return sits inside the try, so the finally frees the tag tree only after the
                // bytes are already in Result.
                return Result;
            }
            finally
            {
                object Temp = ExtendedAttributes;
                SBUtils.__Global.FreeAndNil(ref Temp);
                ExtendedAttributes = (SBASN1Tree.TElASN1ConstrainedTag)Temp;
            }

        }

        /// <summary>
        /// Encodes one entry. Field is a constrained SEQUENCE created through TST.AddField(true);
        /// it receives the timestamp through LoadFromBufferSingle and then, when present, the CRL
        /// through LoadFromBuffer. Only Field is saved, so TST's own tag never appears in the
        /// output, and TST is freed in the finally. A null Ts throws at the first property read.
        /// </summary>
        public byte[] WriteTimestampAndCRL(TElPKCS7TimestampAndCRL Ts)
        {
            byte[] Result = null;
            SBASN1Tree.TElASN1ConstrainedTag TST;
            SBASN1Tree.TElASN1ConstrainedTag Field;
            byte[] TSData;
            int TempSize;
            TST = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            TST.TagId = 48;
            try
            {
                Field = ((SBASN1Tree.TElASN1ConstrainedTag)((TST.GetField(TST.AddField(true)))));
                Field.TagId = 48;
                TSData = Ts.EncodedTimestamp;
                // A null EncodedTimestamp is passed with length 0.
                Field.LoadFromBufferSingle(TSData, 0, (TSData != null ? TSData.Length : 0));

                // The CRL follows the timestamp in the same sequence only when EncodedCRL holds at
                // least one byte, so an empty array and a null both leave it out.
                if ((Ts.EncodedCRL != null ? Ts.EncodedCRL.Length : 0) > 0)
                {
                    TSData = Ts.EncodedCRL;
                    Field.LoadFromBuffer(TSData, 0, (TSData != null ? TSData.Length : 0));
                }
                TempSize = 0;
                // Field is the TimeStampAndCRL sequence: the timestamp, then the CRL when EncodedCRL
                // is non-empty. The two-pass size query works as in WriteMetadata.
                Field.SaveToBuffer(ref Result, 0, ref TempSize);
                SBUtils.__Global.SetLength(ref Result, TempSize);
                Field.SaveToBuffer(ref Result, 0, ref TempSize);
                SBUtils.__Global.SetLength(ref Result, TempSize);
                return Result;
            }
            finally
            {
                object Temp = TST;
                SBUtils.__Global.FreeAndNil(ref Temp);
                TST = (SBASN1Tree.TElASN1ConstrainedTag)Temp;
            }

        }

        /// <summary>
        /// The getter returns the stored array itself. The setter stores CloneArray's result, like
        /// the other metadata setters here.
        /// </summary>
        public byte[] DataURI
        {
            get
            {
                return FDataURI;
            }
            set
            {
                SetDataURI(value);
            }
        }

        public bool HashProtected
        {
            get
            {
                return FHashProtected;
            }
            set
            {
                FHashProtected = value;
            }
        }

        public byte[] FileName
        {
            get
            {
                return FFileName;
            }
            set
            {
                SetFileName(value);
            }
        }

        public byte[] MediaType
        {
            get
            {
                return FMediaType;
            }
            set
            {
                SetMediaType(value);
            }
        }

        /// <summary>
        /// A plain flag: the constructor sets it to false, and nothing in this class changes it or
        /// reads it.
        /// </summary>
        public bool MetaDataAvailable
        {
            get
            {
                return FMetaDataAvailable;
            }
            set
            {
                FMetaDataAvailable = value;
            }
        }

        /// <summary>
        /// Timestamps indexer: an out-of-range index gives null through GetTimestamps. The returned
        /// entry stays owned by this object and is freed by RemoveTimestamp, ClearTimestamps or
        /// Destroy.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Timestamps")]
        public TElPKCS7TimestampAndCRL this[int Index]
        {
            get
            {
                return GetTimestamps(Index);
            }
        }

        public int TimestampCount
        {
            get
            {
                return GetTimestampCount();
            }
        }

        public byte[] Content
        {
            get
            {
                return this.GetContent();
            }
            set
            {
                this.SetContent(value);
            }
        }

        /// <summary>
        /// A method-style accessor for the parts, marked SpecialName as indexer accessors are. It
        /// goes straight to GetContentPart, with no bounds check.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBASN1Tree.TElASN1DataSource get_ContentParts(int Index)
        {
            SBASN1Tree.TElASN1DataSource Result = this.GetContentPart(Index);
            return Result;
        }

        public int ContentPartCount
        {
            get
            {
                return this.GetContentPartCount();
            }
        }

        /// <summary>
        /// Creates part 0 on the first read when there are no parts.
        /// </summary>
        public SBASN1Tree.TElASN1DataSource DataSource
        {
            get
            {
                return this.GetDataSource();
            }
        }

    }

    /// <summary>
    /// One timestamp entry: an encoded timestamp, an optional encoded CRL and an encoded value, all
    /// starting as empty arrays. Each setter stores CloneArray's result, and Destroy releases all
    /// three arrays. WriteTimestampAndCRL reads EncodedTimestamp and EncodedCRL.
    /// </summary>
    public class TElPKCS7TimestampAndCRL : SBBaseClasses.TSBDisposableBase
    {
        internal byte[] FEncodedTimestamp;
        internal byte[] FEncodedCRL;
        internal byte[] FEncodedValue;
        internal void SetEncodedTimestamp(byte[] V)
        {
            FEncodedTimestamp = SBUtils.__Global.CloneArray(V);
        }

        internal void SetEncodedCRL(byte[] V)
        {
            FEncodedCRL = SBUtils.__Global.CloneArray(V);
        }

        internal void SetEncodedValue(byte[] V)
        {
            FEncodedValue = SBUtils.__Global.CloneArray(V);
        }

        public TElPKCS7TimestampAndCRL()
        {
            FEncodedCRL = SBUtils.__Global.EmptyArray();
            FEncodedTimestamp = SBUtils.__Global.EmptyArray();
            FEncodedValue = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FEncodedCRL, ref FEncodedTimestamp, ref FEncodedValue);
            base.Destroy();
        }

        public byte[] EncodedTimestamp
        {
            get
            {
                return FEncodedTimestamp;
            }
            set
            {
                SetEncodedTimestamp(value);
            }
        }

        public byte[] EncodedCRL
        {
            get
            {
                return FEncodedCRL;
            }
            set
            {
                SetEncodedCRL(value);
            }
        }

        public byte[] EncodedValue
        {
            get
            {
                return FEncodedValue;
            }
            set
            {
                SetEncodedValue(value);
            }
        }

    }

    /// <summary>
    /// Digested-data content: a version, a digest algorithm and its parameters, the content, and
    /// the digest, all held as plain fields. The class has no constructor, so the arrays stay null
    /// and Version stays 0 until set, whereas the other content classes here start their arrays
    /// empty.
    /// </summary>
    public class TElPKCS7DigestedData : SBBaseClasses.TSBDisposableBase
    {
        internal int FVersion;
        internal byte[] FDigestAlgorithm;
        internal byte[] FDigestAlgorithmParams;
        internal byte[] FContent;
        internal byte[] FDigest;
        internal void SetDigestAlgorithm(byte[] V)
        {
            FDigestAlgorithm = SBUtils.__Global.CloneArray(V);
        }

        internal void SetDigestAlgorithmParams(byte[] V)
        {
            FDigestAlgorithmParams = SBUtils.__Global.CloneArray(V);
        }

        internal void SetContent(byte[] V)
        {
            FContent = SBUtils.__Global.CloneArray(V);
        }

        internal void SetDigest(byte[] V)
        {
            FDigest = SBUtils.__Global.CloneArray(V);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContent, ref FDigest);
            base.Destroy();
        }

        public byte[] DigestAlgorithm
        {
            get
            {
                return FDigestAlgorithm;
            }
            set
            {
                SetDigestAlgorithm(value);
            }
        }

        public byte[] DigestAlgorithmParams
        {
            get
            {
                return FDigestAlgorithmParams;
            }
            set
            {
                SetDigestAlgorithmParams(value);
            }
        }

        public byte[] Content
        {
            get
            {
                return FContent;
            }
            set
            {
                SetContent(value);
            }
        }

        public byte[] Digest
        {
            get
            {
                return FDigest;
            }
            set
            {
                SetDigest(value);
            }
        }

        public int Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }
    }

    /// <summary>
    /// Each constructor passes its arguments unchanged to the base error class. They cover a plain
    /// message, error codes, a supplementary code, an inner exception, and format strings with up
    /// to four string or int parameters.
    /// </summary>
    public class EElPKCS7Error : SBBaseClasses.ESecureBlackboxError
    {
        public EElPKCS7Error(string AMessage) : base(AMessage)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPKCS7Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPKCS7Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

    }

    public class Unit : __Global
    {
    }

    /// <summary>
    /// One piece of content that comes either from the FContent array or, when FStream is set, from
    /// FSize bytes of the stream starting at FOffset. FStream alone decides which source is used.
    /// </summary>
    internal class TElPKCS7ContentPart : SBBaseClasses.TSBDisposableBase
    {
        private Stream FStream = null;
        private int FOffset = 0;
        private int FSize = 0;
        private byte[] FContent = null;
        /// <summary>
        /// With no stream the size is the array length, or 0 for a null array; with a stream it is
        /// FSize.
        /// </summary>
        private int GetSize()
        {
            int Result;

            if (FStream == null)
            {
                Result = (FContent != null ? FContent.Length : 0);
            }
            else
            {
                Result = FSize;
            }
            return Result;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FContent);
            base.Destroy();
        }

        /// <summary>
        /// Copies up to Count bytes to Buffer at StartIndex, starting StartOffset bytes into the
        /// part, and returns how many it took. In the array case, 10 bytes of content with
        /// StartOffset 4 and Count 100 give min(100, 6) = 6 bytes.
        /// </summary>
        public int Read(ref byte[] Buffer, int StartIndex, int Count, int StartOffset = 0)
        {
            int Result;
            int SavedPos;
            if (FStream == null)
            {
                Result = (int)SBUtils.__Global.Min((long)Count, (long)((FContent != null ? FContent.Length : 0) - StartOffset));
                SBUtils.__Global.SBMove(FContent, StartOffset, Buffer, StartIndex, Result);
            }
            else
            {
                // The stream position is saved and restored in the finally, so a read leaves the
                // stream where it was even if Read throws. The seek goes to FOffset + StartOffset,
                // and the request is capped at FSize - StartOffset. Stream.Read may still return
                // fewer bytes than requested.
                SavedPos = (int)FStream.Position;
                try
                {
                    FStream.Position = StartOffset + FOffset;
                    Result = FStream.Read(Buffer, StartIndex, (int)SBUtils.__Global.Min((long)Count, (long)(FSize - StartOffset)));
                }
                finally
                {
                    FStream.Position = SavedPos;
                }
            }
            return Result;
        }

        public int Size
        {
            get
            {
                return GetSize();
            }
        }
    }
}
