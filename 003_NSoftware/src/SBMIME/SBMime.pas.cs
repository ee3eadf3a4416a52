/*
 * Defines a MIME error type, a registry of message-part handler classes and a character-set
 * converter. TElConverter wraps TPlConverter: its stream Convert reports failure as false, and its
 * byte-array overload returns a string. TPlConverter pairs a source and a destination charset,
 * each bound to its own conversion buffer. Its stream Convert loop decodes source bytes to one UCS
 * code point at a time and encodes that into the destination, flushing after every character. The
 * byte-array and Unicode helpers borrow pooled in-memory streams, call the stream Convert, and
 * return the streams to their pools in finally blocks.
 */
namespace SBMIME
{
    using SBASN1Tree;
    using SBBaseClasses;
    using SBBinaryTreeBase;
    using SBCEncoding;
    using SBChSConv;
    using SBChSConvBase;
    using SBColAlgs;
    using SBConstants;
    using SBConverters;
    using SBEncoding;
    using SBEncodingTypes;
    using SBHTML;
    using SBHTMLInterfaces;
    using SBIO;
    using SBLists;
    using SBMD5;
    using SBMIMEHandlers;
    using SBMIMEInterfaces;
    using SBMIMEReplacements;
    using SBMIMEStream;
    using SBMemTree;
    using SBMessages;
    using SBMultipartParser;
    using SBStrUtils;
    using SBSystem;
    using SBTextCoder;
    using SBUtils;

    /// <summary>
    /// MIME error type; every constructor forwards its arguments unchanged to ESecureBlackboxError.
    /// </summary>
    public class EElMIMEError : ESecureBlackboxError
    {
        public EElMIMEError(string AMessage) : 
                base(AMessage)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessage) : 
                base(AErrorCode, AMessage)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessage, System.Exception InnerException) : 
                base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElMIMEError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Registry of part-handler metaclasses kept in insertion order with no duplicates, so an index
    /// from GetHandlerClass stays valid until a handler is removed.
    /// </summary>
    public class TElRegisteredMessagePartHandlers : TSBDisposableBase
    {   
        /// <summary>
        /// Holds TElMessagePartHandler.MetaClass references; the registry owns the list and
        /// releases it in Destroy.
        /// </summary>
        protected ArrayList fList;

        public TElRegisteredMessagePartHandlers()
        {
            fList = new ArrayList();
        }   
        
        /// <summary>
        /// Passes the list through FreeAndNil and stores back the reference it leaves before
        /// running base cleanup, so the registry is not meant to be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            object o_fList = fList;
            SBUtils.__Global.FreeAndNil(ref o_fList);
            fList = (ArrayList)o_fList;
            base.Destroy();
        }

        /// <summary>
        /// IndexOf compares with Equals, so adding the same metaclass twice leaves a single entry
        /// and the second call changes nothing.
        /// </summary>
        public virtual void AddHandler(TElMessagePartHandler.MetaClass hc)
        {
            if (this.fList.IndexOf(hc) >= 0)
                return;

            this.fList.Add(hc);
        }   

        public virtual int GetHandlersCount()
        {
            int ret = fList.Count;
            return ret;
        }   

        /// <summary>
        /// The ArrayList indexer throws for an index below 0 or at least GetHandlersCount(); the
        /// "as" cast gives null for an entry that is not a metaclass.
        /// </summary>
        public virtual TElMessagePartHandler.MetaClass GetHandlerClass(int Index)
        {
            TElMessagePartHandler.MetaClass ret = fList[Index] as TElMessagePartHandler.MetaClass;
            return ret;
        }   

        /// <summary>
        /// ArrayList.Remove deletes only the first matching entry and does nothing when the
        /// metaclass is absent.
        /// </summary>
        public virtual void RemoveHandler(TElMessagePartHandler.MetaClass hc)
        {
            fList.Remove(hc);
        }   
    }

    public class TElConverter : TPlConverter
    {
        /// <summary>
        /// Runs the base stream conversion and turns any exception into false, unless
        /// DefaultExceptionHandler (given a location tag) answers true, in which case the exception
        /// is rethrown.
        /// </summary>
        public bool Convert(System.IO.Stream Source, System.IO.Stream Dest, short Options = (short)0, int MaxChars = (int)0)
        {
            try
            {
                base.Convert(Source, Dest, Options, MaxChars);

                return true;
            }
            catch (System.Exception __exception_e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception_e, "Source\\SBMime.pas.363.9"))
                    throw;
                return false;
            }
        }
        
        /// <summary>
        /// Decodes Source into a string; an empty array gives "" and true without touching the
        /// charsets.
        /// </summary>
        public bool Convert(byte[] Source, ref string Dest, short Options = (short)0)
        {
            TElConverter conv = this;
            bool ret;
            if (SBUtils.__Global.Length(Source) == 0)
            {
                Dest = "";
                ret = true;
                return ret;
            }

            // CompareText ignores case, so names such as "UTF-8" and "utf-8" count as equal, and
            // the bytes are widened directly by AnsiStringToByteWideString with no charset
            // conversion.
            if (SBStrUtils.__Global.CompareText(conv.SrcCharsetName, conv.DstCharsetName) == 0)
            {
                Dest = SBStrUtils.__Global.AnsiStringToByteWideString(Source);
                ret = true;
                return ret;
            }
            
            TWideStringMIMEStream wstrm = null;
            TAnsiStringMIMEStream astrm = new TAnsiStringMIMEStream(Source);
            try
            {
                // Passes Length(Source) * sizeof(char) to the wide stream, so 10 source bytes give
                // 20.
                wstrm = new TWideStringMIMEStream(SBUtils.__Global.Length(Source) * sizeof(char));
                // Calls the bool stream overload above, so a swallowed conversion error returns
                // false while Dest still receives whatever the wide stream had collected.
                ret = conv.Convert(astrm, wstrm, (short)0, (int)0);
                Dest = wstrm.WideData;
            }
            finally
            {
                // Both streams are freed even when conversion throws, so the caller never owns
                // either stream.
                object __tmpvar__0;
                __tmpvar__0 = wstrm;
                SBUtils.__Global.FreeAndNil(ref __tmpvar__0);
                wstrm = (TWideStringMIMEStream)__tmpvar__0;
                __tmpvar__0 = astrm;
                SBUtils.__Global.FreeAndNil(ref __tmpvar__0);
                astrm = (TAnsiStringMIMEStream)__tmpvar__0;
            }
            return ret;
        }

        
        public TElConverter()
        {
        }
        
        public TElConverter(string SrcCharset, string DstCharset) : 
                base(SrcCharset, DstCharset)
        {
        }
        
        public TElConverter(IPlCharset SrcCharset, IPlCharset DstCharset) : 
                base(SrcCharset, DstCharset)
        {
        }
    }
}

namespace SBChSConv
{
    using SBBaseClasses;
    using SBChSConvBase;
    using SBChSConvCharsets;
    using SBConstants;
    using SBConverters;
    using SBSystem;
    using SBUtils;

    public partial class TPlConverter : TSBDisposableBase
    {
        /// <summary>
        /// Bound to fSrc; holds the bytes of the character being decoded and is cleared after each
        /// character.
        /// </summary>
        private IPlConvBuffer fInBuffer;

        /// <summary>
        /// Bound to fDst; receives each encoded character and is flushed to the output stream after
        /// every character.
        /// </summary>
        private IPlConvBuffer fOutBuffer;

        /// <summary>
        /// Tracks whether a line begin or a line end was written last, so each is emitted once per
        /// transition rather than once per character.
        /// </summary>
        private TElSet fLineStates;

        private IPlCharset fSrc;

        private IPlCharset fDst;   

        protected string GetDstName()
        {
            string ret = fDst.GetName();
            return ret;
        }
        
        protected string GetSrcName()
        {
            string ret = fSrc.GetName();
            return ret;
        }

        /// <summary>
        /// Builds a new charset from the name and binds it to the existing output buffer, so the
        /// buffers outlive any change of charset.
        /// </summary>
        protected void SetDstName(string Value)
        {
            IPlCharset NewCharset = __Global.CreateCharset(Value);

            NewCharset.SetBuffer(fOutBuffer);
            fDst = NewCharset;
        }
        
        /// <summary>
        /// Same as SetDstName but for the source side and the input buffer.
        /// </summary>
        protected void SetSrcName(string Value)
        {
            IPlCharset NewCharset = __Global.CreateCharset(Value);

            NewCharset.SetBuffer(fInBuffer);
            fSrc = NewCharset;
        }   
        
        /// <summary>
        /// Both sides start with the system default charset name.
        /// </summary>
        public TPlConverter() : 
                this(__Global.GetSystemDefaultCharsetName(), __Global.GetSystemDefaultCharsetName())
        {
        }
        
        /// <summary>
        /// Each side gets its own fresh buffer, and the line state starts empty, so the first
        /// non-newline character triggers WriteLineBegin.
        /// </summary>
        public TPlConverter(IPlCharset SrcCharset, IPlCharset DstCharset)
        {
            fInBuffer = new TPlConvBuffer();

            fOutBuffer = new TPlConvBuffer();

            fSrc = SrcCharset;
            fSrc.SetBuffer(fInBuffer);
            fDst = DstCharset;
            fDst.SetBuffer(fOutBuffer);
            fLineStates = new TElSet(typeof(TPlConverterLineState), new TPlConverterLineState[] {  });
        }   
        
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// An empty source gives an empty array. When fSrc and fDst are the same object (a
        /// reference check, not a name check), the bytes are copied unchanged.
        /// </summary>
        public void Convert(byte[] Source, out byte[] Dest, short Options)
        {
            TPlConverter conv = this;
            Dest = null;
            if (SBUtils.__Global.Length(Source) == 0)
            {
                SBUtils.__Global.SetLength(ref Dest, 0);
                return;
            }
            
            if ((object)fSrc == (object)fDst)
            {
                SBUtils.__Global.SetLength(ref Dest, SBUtils.__Global.Length(Source));
                System.Array.Copy(Source, 0, Dest, 0, SBUtils.__Global.Length(Source));
                return;
            }

            // Pooled streams must be returned; the finally block releases both even when Convert
            // throws.
            TPlAnsiStringStream InStream = __Global.GetAnsiStringStreamPool().AcquireStream();
            InStream.Data = Source;

            TPlAnsiStringStream OutStream = __Global.GetAnsiStringStreamPool().AcquireStream();
            OutStream.Clear();

            try
            {
                conv.Convert(InStream, OutStream, Options, 0);

                Dest = OutStream.Data;

                // The streams are cleared only after Dest is taken and only on success; after an
                // exception they go back to the pool uncleared.
                InStream.Clear();
                OutStream.Clear();
            }
            finally
            {
                __Global.GetAnsiStringStreamPool().ReleaseStream(OutStream);

                __Global.GetAnsiStringStreamPool().ReleaseStream(InStream);
            }
        }

        /// <summary>
        /// Option bits: 1 restarts only the input buffer and keeps charset state; 2 skips bad
        /// characters silently; 4 throws EPlConvError on them; 8 forces a file header; 16 writes a
        /// line begin first; 32 writes a final line end. MaxChars 0 means no limit.
        /// </summary>
        public void Convert(System.IO.Stream Source, System.IO.Stream Dest, short Options, int MaxChars = (int)0)
        {
            // Returns without writing anything for null streams, an empty source or a source
            // already at its end.
            if ((Source is null) || (Dest is null) || (Source.Length == 0) || (Source.Length - Source.Position == 0))
                return;

            if (MaxChars == 0)
                MaxChars = System.Int32.MaxValue;

            uint ch = 0;
            int i;
            int j = 0;
            // Without bit 1, both charsets are reset, which drops any decoding state carried over
            // from an earlier call.
            if ((Options & 1) != 0)
            {
                fInBuffer.Restart();
            }
            else
            {
                fSrc.Reset();
                fDst.Reset();
            }

            // A FileStream at position 0 gets the header even without bit 8.
            if (((Options & 8) != 0) || ((Dest is System.IO.FileStream) && (Dest.Position == 0)))
                fDst.WriteFileHeader();

            if ((Options & 16) != 0)
            {
                fDst.WriteLineBegin();
                fLineStates = new TElSet(typeof(TPlConverterLineState), new TPlConverterLineState[] { TPlConverterLineState.lsStarted });
            }   

            while (true)
            {
                // ConvertToUCS returning 0 with U+FFFD means decoding failed. GetByte is then
                // tried: if no byte can be read, the input is exhausted and the loop ends, which
                // is its only end-of-input exit.
                if ((fSrc.ConvertToUCS(Source, out ch) == 0) && (ch == 0xFFFDu))
                {
                    bool bytesRead = false;
                    
                    ch = fInBuffer.GetByte(Source, ref bytesRead);
                    if (!bytesRead)
                        break;

                    // With bit 4, the error is raised against fSrc when ch is U+FFFD and against
                    // fDst otherwise.
                    if ((Options & 4) != 0)
                    {
                        if (ch == 0xFFFDu)
                            throw new EPlConvError(false, fSrc, "Illegal character");
                        else
                            throw new EPlConvError(true, fDst, "Illegal character");
                    }
                    else
                    {
                        // Without bit 2, the bad input becomes one default character and counts
                        // toward MaxChars. With bit 2, control falls through and ch, now the value
                        // from GetByte, goes through the steps below.
                        if ((Options & 2) == 0)
                        {
                            fDst.WriteDefaultChar();
                            fInBuffer.Clear(true);
                            fOutBuffer.Flush(Dest);
                            j++;
                            if (j >= MaxChars)
                                break;
                            continue;
                        }
                    }
                }


               
                // For "a\r\nb": 'a' writes a line begin; '\r' writes a line end and sets
                // lsFinished; '\n' writes nothing more; 'b' writes a new line begin. The newline
                // characters themselves are still encoded below.
                if (((ch == 13u) || (ch == 10u)))
                {
                    if (!TElSet.op_In(TPlConverterLineState.lsFinished, fLineStates))
                    {
                        fDst.WriteLineEnd();
                        fLineStates = new TElSet(typeof(TPlConverterLineState), new TPlConverterLineState[] { TPlConverterLineState.lsFinished });
                    }
                }
                else
                {
                    if (!TElSet.op_In(TPlConverterLineState.lsStarted, fLineStates))
                    {
                        fDst.WriteLineBegin();
                        fLineStates = new TElSet(typeof(TPlConverterLineState), new TPlConverterLineState[] { TPlConverterLineState.lsStarted });
                    }
                }


                // U+FFFD is forced to -1 (illegal) and U+FFFF to 0 (nothing written but still
                // counted); any other code point is encoded, and a negative result means fDst
                // cannot represent it.
                if (ch == 0xFFFDu)
                    i = -1;
                else
                    if (ch == 0xFFFFu)
                        i = 0;
                    else
                        i = fDst.ConvertFromUCS(ch);

                // Same policy as for undecodable input: bit 4 throws, otherwise a default
                // character is written unless bit 2 is set.
                if (i < 0)
                {
                    if ((Options & 4) != 0)
                    {
                        if (ch == 0xFFFDu)
                            throw new EPlConvError(false, fSrc, "Illegal character");
                        else
                            throw new EPlConvError(true, fDst, "Illegal character");
                    }
                    else
                        if ((Options & 2) == 0)
                            fDst.WriteDefaultChar();
                }

                // Per-character cleanup: the consumed bytes are dropped, the output is flushed and
                // the count is checked, so MaxChars 3 stops after three characters with Source
                // positioned just past them.
                fInBuffer.Clear(true);
                fOutBuffer.Flush(Dest);
                j++;
                if (j >= MaxChars)
                    break;
            }

            // Bit 32 adds a closing line end and flushes it, since the loop's own flush has
            // already run.
            if ((Options & 32) != 0)
            {
                fDst.WriteLineEnd();
                fLineStates = new TElSet(typeof(TPlConverterLineState), new TPlConverterLineState[] { TPlConverterLineState.lsFinished });
                fOutBuffer.Flush(Dest);
            }
        }
        
        /// <summary>
        /// Forces bit 4 so that any bad character throws EPlConvError, which becomes false with
        /// Dest null; other exception types still propagate.
        /// </summary>
        public bool IsConvert(byte[] Source, out byte[] Dest, short Options)
        {
            TPlConverter converter = this;
            try
            {
                converter.Convert(Source, out Dest, (short)(Options | 4));

                return true;
            }
            catch (EPlConvError)
            {
                Dest = null;
                return false;
            }
        }
        
        /// <summary>
        /// Output written before the failing character stays in Dest even when false is returned.
        /// </summary>
        public bool IsConvert(System.IO.Stream Source, System.IO.Stream Dest, short Options, int MaxChars = (int)0)
        {
            TPlConverter converter = this;
            try
            {
                converter.Convert(Source, Dest, (short)(Options | 4), MaxChars);

                return true;
            }
            catch (EPlConvError)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Unlike the byte-array Convert, there is no empty-input shortcut here; an empty string
        /// makes the stream Convert return at once, and Dest takes the cleared output stream's
        /// Data.
        /// </summary>
        public void ConvertFromUnicode(string Source, out byte[] Dest, short Options)
        {
            TPlConverter conv = this;
            TPlWideStringStream InStream = __Global.GetWideStringStreamPool().AcquireStream();
            InStream.Data = Source;

            TPlAnsiStringStream OutStream = __Global.GetAnsiStringStreamPool().AcquireStream();
            OutStream.Clear();

            try
            {    
                conv.Convert(InStream, OutStream, Options, 0);
                Dest = OutStream.Data;
            
                InStream.Clear();
                OutStream.Clear();
            }
            finally
            {
                __Global.GetAnsiStringStreamPool().ReleaseStream(OutStream);

                __Global.GetWideStringStreamPool().ReleaseStream(InStream);
            }
        }
        
        /// <summary>
        /// Mirror of ConvertFromUnicode: pooled ANSI input and pooled wide output, each returned to
        /// its own pool.
        /// </summary>
        public void ConvertToUnicode(byte[] Source, out string Dest, short Options)
        {
            TPlConverter conv = this;
            TPlAnsiStringStream InStream = __Global.GetAnsiStringStreamPool().AcquireStream();
            InStream.Data = Source;

            TPlWideStringStream OutStream = __Global.GetWideStringStreamPool().AcquireStream();
            OutStream.Clear();

            try
            {
                conv.Convert(InStream, OutStream, Options, 0);

                Dest = OutStream.Data;
            
                InStream.Clear();
                OutStream.Clear();
            }
            finally
            {
                __Global.GetAnsiStringStreamPool().ReleaseStream(InStream);

                __Global.GetWideStringStreamPool().ReleaseStream(OutStream);
            }
        }
        
        /// <summary>
        /// Forces bit 4; any exception goes to DefaultExceptionHandler, and if it is not rethrown,
        /// Dest is emptied and false is returned.
        /// </summary>
        public bool IsConvertFromUnicode(string Source, out byte[] Dest, short Options)
        {
            TPlConverter conv = this;
            Dest = null;
            try
            {
                conv.ConvertFromUnicode(Source, out Dest, (short)(Options | 4));

                return true;
            }
            catch (System.Exception __exception_e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception_e, "Source\\SBMime.pas.6366.6"))
                    throw;
                SBUtils.__Global.SetLength(ref Dest, 0);
                return false;
            }
        }

        
        /// <summary>
        /// Same pattern as IsConvertFromUnicode, with Dest set to "" on failure.
        /// </summary>
        public bool IsConvertToUnicode(byte[] Source, out string Dest, short Options)
        {
            TPlConverter conv = this;
            try
            {
                conv.ConvertToUnicode(Source, out Dest, (short)(Options | 4));

                return true;
            }
            catch (System.Exception __exception_e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception_e, "Source\\SBMime.pas.6451.6"))
                    throw;
                Dest = "";

                return false;
            }
        }

        public IPlCharset DstCharset
        {
            get {
                return fDst;
            }
        }

        /// <summary>
        /// Setting the name replaces fDst through SetDstName; reading it asks the current charset
        /// for its name.
        /// </summary>
        public string DstCharsetName
        {
            get {
                TPlConverter conv = this;
                return conv.GetDstName();
            }
            
            set {
                TPlConverter conv = this;
                conv.SetDstName(value);
            }
        }

        public IPlCharset SrcCharset
        {
            get {
                return fSrc;
            }
        }

        /// <summary>
        /// Setting the name replaces fSrc through SetSrcName, keeping fInBuffer.
        /// </summary>
        public string SrcCharsetName
        {
            get {
                TPlConverter conv = this;
                return conv.GetSrcName();
            }
            
            set {
                TPlConverter conv = this;
                conv.SetSrcName(value);
            }
        }
    }
}
