/*
 * Models a text/plain MIME body part on top of TElMultiPartList, holding its body as a byte array
 * (FData with FDataSize) or as a referenced stream (fDataStream). Parse runs internalParse and
 * then, for a non-attachment body with data, decodes it through GetConvertedData. Status codes are
 * merged into fParsingResult, which keeps the first nonzero code. GetDataSize measures a body of
 * unknown or delayed size by decoding it into a null stream. The part counts as one attachment or
 * none, depending on its Content-Disposition header, and the nested MetaClass singleton builds new
 * instances.
 */
using System;
using System.IO;
using SBMIMEStream;
using SBUtils;
using SBStrUtils;

namespace SBMIME
{
    public class TElPlainTextPart : TElMultiPartList
    {
        /// <summary>
        /// Fixes the content type to text and the subtype to plain, so a new part is text/plain
        /// before any header is parsed.
        /// </summary>
        public TElPlainTextPart() {
            SetContentType("text", true);
            SetContentSubtype("plain", true);
        }

        /// <summary>
        /// Passes the owning message and optional parent to the base before fixing text/plain, so
        /// the part is attached to a message tree from the start.
        /// </summary>
        public TElPlainTextPart(TElMessage AMessage, TElMessagePart AParent = null) : base(AMessage, AParent) {
            SetContentType("text", true);
            SetContentSubtype("plain", true);
        }
        public override TElMessagePart Clone() {
            // The copy shares the source's message and parent; CopyParam then carries over the
            // part's own parameters.
            TElMessagePart result = new TElPlainTextPart(fMessage, fParent);
            // If copying fails, the half-built copy goes through FreeAndNil, and the caller gets
            // back whatever that call leaves in the reference.
            if (!CopyParam((result as TElPlainTextPart))) {
                object freed = result;
                SBUtils.__Global.FreeAndNil(ref freed);
                result = (TElMessagePart) freed;
            }
            return result;
        }

        public override void Assign(TElMessagePart Source) {
            // Only another plain-text part is copied field by field after Clear; any other kind of
            // part, or null, goes to the base Assign.
            if ((Source != null) && (Source is TElPlainTextPart)) {
                Clear();
                CopyParam((Source as TElPlainTextPart));
            }
            else
                base.Assign(Source);
        }

        public override int Parse(TElMessageHeader Header, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers) {
            string S = null;
            Clear();
            SetOptions(AOptions);
            string wideStr = "";
            // The body text is only decoded further down, so internalParse is given an empty
            // string and false here.
            int parsingResult = internalParse(Header, Source, Boundary, HeaderCharset, BodyCharset, fOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ref wideStr, false, bActivatePartHandlers);
            // A code already in fParsingResult is not overwritten, so the first error recorded
            // wins.
            if (fParsingResult == 0)
                fParsingResult = parsingResult;
            // Attachments keep their raw encoded body; only inline text is decoded here, with the
            // result written nowhere because no output stream is passed.
            if ((FDataSize > 0) && !IsAttachment()) {
                wideStr = "";
                fParsingResult = GetConvertedData(fHeader, null, fStreamPosBegin, fBodyLen, null, ref wideStr, ref S, true, true, fDelayedData);
                SBUtils.__Global.ReleaseString(ref S);
                // For example, if internalParse returned 3 and the conversion returned 0,
                // fParsingResult becomes 3 again; the method still returns the internalParse code.
                if (fParsingResult == 0)
                    fParsingResult = parsingResult;
            }
            return parsingResult;
        }

        public override int Assemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource) {
            // Passes an empty string and true as the two extra arguments of internalAssemble;
            // everything else is forwarded unchanged.
            int result = internalAssemble(Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding, "", true, bAssembleSource);
            return result;
        }

        protected override string GetCharset() {
            TElMessageHeaderField field;
            string result = "";
            // Yields an empty string when there is no header, no Content-Type field or no charset
            // parameter.
            if (fHeader != null) {
                field = fHeader.GetField("Content-Type", TElHeaderFieldKind.hfkCustom);
                if (field != null)
                    result = field.GetParamValue("charset");
            }
            return result;
        }

        /// <summary>
        /// Unlike GetCharset, this reads fHeader without a null check, so a header must exist
        /// before it is called.
        /// </summary>
        protected override void SetCharset(string Charset) {
            TElMessageHeaderField field = fHeader.GetField("Content-Type", TElHeaderFieldKind.hfkCustom);
            if (field != null) {
                // The old parameter is deleted first so the field ends up with a single charset
                // value.
                field.DeleteParam("charset");
                field.AddParam("charset", Charset);
            }
            else {
                // With no Content-Type field, one is created as text/plain so the charset has a
                // field to attach to.
                field = fHeader.AddField("Content-Type", "text/plain", false);
                if (field != null)
                    field.AddParam("charset", Charset);
            }
        }

        public override int GetText(ref string AText) {
            AText = "";
            string S = "";
            // The true flag and the order of the two string arguments distinguish this text read
            // from GetData(ref string), which passes false and puts the result in the first
            // argument.
            int result = internalGetData(ref S, ref AText, true);
            return result;
        }

        public override void SetText(string AText) {
            // Stores the text as WideBytesOf bytes and drops any referenced stream. Unlike
            // SetData(string), it leaves the option bits alone.
            FData = SBUtils.__Global.WideBytesOf(AText);
            FDataSize = (FData != null) ? FData.Length : 0;
            fDataStream = null;
        }

        public override bool IsText() {
            bool result = true;
            return result;
        }

        public override bool IsTextPlain() {
            string S;
            bool result = IsText();
            if (result) {
                S = GetContentSubtype();
                // An empty or missing subtype counts as not plain, even though the type is always
                // text.
                result = !(string.IsNullOrEmpty(S)) && __Global.WideSameText(S, "plain");
                SBUtils.__Global.ReleaseString(ref S);
            }
            return result;
        }

        public override bool IsMessage() {
            bool result = false;
            return result;
        }

        public override bool IsImage() {
            bool result = false;
            return result;
        }

        public override bool IsAudio() {
            bool result = false;
            return result;
        }

        public override bool IsVideo() {
            bool result = false;
            return result;
        }

        public override bool IsMultipart() {
            bool result = false;
            return result;
        }

        public override bool IsAttachment() {
            TElMessageHeaderField field;
            bool result = false;
            if (fHeader == null)
                return result;
            field = fHeader.GetField("Content-Disposition", TElHeaderFieldKind.hfkCustom);
            if (field != null) {
                // A Content-Disposition of attachment qualifies, and so does an empty disposition
                // value when the parent's content type is multipart/related. A part with no such
                // field is never an attachment.
                if (__Global.WideSameText(field.Value, "attachment"))
                    result = true;
                else if (string.IsNullOrEmpty(field.Value) && (Parent != null) && __Global.WideSameText(TElPlainTextPart.MetaClass.Instance.GetContentTypeForPart(Parent), "multipart/related"))
                    result = true;
            }
            return result;
        }

        protected override string GetContentType() {
            string result = base.GetContentType();
            // Falls back to text when the header gives no content type.
            if (SBStrUtils.__Global.StringIsEmpty(result))
                result = "text";
            return result;
        }

        protected override string GetContentSubtype() {
            string result = base.GetContentSubtype();
            return result;
        }

        public override int GetDataSize(ref int Size) {
            TNullMIMEStream stream;
            string encoding = null;
            Stream mStream;
            string sEncoding;
            int parsingResult = 0;
            // A negative FDataSize means the size is unknown; delayed data is not decoded yet. In
            // both cases the decoded length is measured by running the conversion into a
            // TNullMIMEStream and reading its Size.
            if ((FDataSize < 0) || fDelayedData) {
                mStream = null;
                stream = new TNullMIMEStream(0);
                try {
                    if (fStream != null)
                        mStream = fStream;
                    else {
                        // Without a source stream, the in-memory bytes are copied into a temporary
                        // memory stream so GetConvertedData has a stream to read.
                        mStream = new SBMIMEStream.TElMemoryMIMEStream();
                        mStream.Write(FData, 0, (FData != null) ? FData.Length : 0);
                    }
                    sEncoding = "";
                    // An unknown size forces the delayed-data flag to true for this conversion,
                    // whatever fDelayedData holds.
                    parsingResult = GetConvertedData(fHeader, mStream, fStreamPosBegin, fBodyLen, stream, ref sEncoding, ref encoding, false, false, (FDataSize >= 0) ? fDelayedData : true);
                    FDataSize = (int) stream.Size;
                    Size = FDataSize;
                }
                finally {
                    object freed = stream;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    stream = (TNullMIMEStream) freed;
                    // Only the temporary memory stream is freed; fStream belongs to the part and
                    // is left open.
                    if (fStream == null) {
                        freed = mStream;
                        SBUtils.__Global.FreeAndNil(ref freed);
                        mStream = (Stream) freed;
                    }
                }
            }
            else
                Size = (FData != null) ? FData.Length : 0;
            if (fParsingResult == 0)
                fParsingResult = parsingResult;
            parsingResult = fParsingResult;
            return parsingResult;
        }

        public override int GetData(ref string wsData) {
            wsData = "";
            string S = "";
            int result = internalGetData(ref wsData, ref S, false);
            return result;
        }

        public override int GetData(ref byte[] Buffer, ref int BufferSize) {
            string S = "";
            int result = internalGetData(ref Buffer, ref BufferSize, ref S, false);
            return result;
        }

        public override void SetData(Stream Stream, int DataSize = int.MaxValue, bool bMakeCopy = false) {
            SBUtils.__Global.SetLength(ref this.FData, 0);
            FDataSize = 0;
            // Sets option bit 2 on every SetData overload, even when the stream is null and the
            // data ends up empty.
            this.fOptions = (short)(this.fOptions | 2);
            if (Stream == null)
                return;
            // Without a copy, the part only keeps a reference to the caller's stream and trusts
            // DataSize, which defaults to int.MaxValue.
            if (!bMakeCopy) {
                fDataStream = Stream;
                FDataSize = DataSize;
            }
            else if ((Stream.Length > 0) && (DataSize > 0)) {
                // The copy is clamped to what remains after the current position: with Length 100,
                // Position 40 and DataSize 1000, 60 bytes are allocated.
                if (DataSize > Stream.Length - Stream.Position)
                    DataSize = (int) (Stream.Length - Stream.Position);
                SBUtils.__Global.SetLength(ref this.FData, DataSize);
                FDataSize = (int) Stream.Position;
                Stream.Read(this.FData, 0, DataSize);
                // FDataSize is taken from how far the stream position moved, so it records the
                // bytes actually read even if Read returns fewer than requested.
                FDataSize = (int) (Stream.Position - FDataSize);
            }
        }

        public override void SetData(string wsData) {
            this.fOptions = (short)(this.fOptions | 2);
            FData = SBUtils.__Global.WideBytesOf(wsData);
            FDataSize = ((FData != null) ? FData.Length : 0);
        }

        public override void SetData(byte[] Buffer, int Offset, int Count) {
            this.fOptions = (short)(this.fOptions | 2);
            SBUtils.__Global.SetLength(ref this.FData, 0);
            FDataSize = 0;
            // A zero count or a range past the buffer end leaves the data empty: with a buffer of
            // 10, Offset 4 and Count 7, 4 + 7 = 11 exceeds 10, so nothing is stored.
            if ((Count == 0) || ((Buffer != null) ? Buffer.Length : 0) < Offset + Count)
                return;
            // When the whole buffer is requested, the part keeps the caller's array itself, so
            // later changes to that array show up in the part's data.
            if (Offset == 0 && Count == ((Buffer != null) ? Buffer.Length : 0))
                FData = Buffer;
            else {
                FData = SBStrUtils.__Global.Copy(Buffer, Offset, Count);
            }
            FDataSize = ((FData != null) ? FData.Length : 0);
        }

        protected override int GetAttachmentsCount() {
            int result;
            // A plain-text part can only be its own attachment, so the count is either 0 or 1.
            if (IsAttachment())
                result = 1;
            else
                result = 0;
            return result;
        }

        public override TElMessagePart GetAttachment(int Index) {
            TElMessagePart result;
            // Index 0 returns this part when it is an attachment; every other index, and any index
            // on a non-attachment, returns null.
            if (Index >= 0 && Index < AttachmentsCount)
                result = this;
            else
                result = null;
            return result;
        }

        public override TElMessagePart.MetaClass GetMetaClass() {
            return TElPlainTextPart.MetaClass.Instance;
        }

        public class MetaClass : TElMultiPartList.MetaClass {
            protected MetaClass() {}

            /// <summary>
            /// The single shared MetaClass instance, which GetMetaClass returns and IsAttachment
            /// uses to look up the parent's content type.
            /// </summary>
            public static readonly TElPlainTextPart.MetaClass Instance = new TElPlainTextPart.MetaClass();
            public override Type ActualType() {
                return typeof(TElPlainTextPart);
            }

            /// <summary>
            /// Builds a part with no message or parent, through the parameterless constructor.
            /// </summary>
            public override object @new() {
                return new TElPlainTextPart();
            }

            public override object @new(TElMessage AMessage, TElMessagePart AParent) {
                return new TElPlainTextPart(AMessage, AParent);
            }
        }
    }
}
