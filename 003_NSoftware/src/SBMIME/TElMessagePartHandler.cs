/*
 * Defines the base handler that a MIME message part uses to decode its body and assemble output,
 * and keeps the error state of the last parse. The public Decode reads charsets and options from
 * the owning part and runs OnParseSafe, which calls the virtual OnParse and turns its result code
 * or exception into fIsError, fErrorText and fResultCode. The internal Decode marks the part as
 * activated when parsing returns 0 or 1, then may pass on to the handler of the decoded part. The
 * static and MetaClass query methods both end in Crack* functions, which here always return
 * "Unknown", false or null.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBMIMEStream;
using SBTypes;

namespace SBMIME
{
/// <summary>
/// Base handler whose OnParse and OnAssemble do nothing but return an OK code, so subclasses supply
/// the real work; fElMessagePart must be set before parsing, and the handler owns fDecodedPart,
/// which Destroy frees.
/// </summary>
[PopulateAsyncMethods(true)]
public class TElMessagePartHandler : SBBaseClasses.TSBDisposableBase
{
    /// <summary>
    /// Part this handler works on; when it is null, OnParseSafe returns 9 and the internal Decode
    /// returns 1.
    /// </summary>
    protected internal TElMessagePart fElMessagePart;

    /// <summary>
    /// Part produced by decoding; owned by this handler and freed in Destroy.
    /// </summary>
    protected internal TElMessagePart fDecodedPart;

    /// <summary>
    /// Set to true only when OnParse returns a code above 1 or throws; while true, later parses
    /// return the stored code instead of parsing again, unless the state is pstActivate.
    /// </summary>
    protected internal bool fIsError;

    /// <summary>
    /// Stays empty on success; filled by an exception message, by SetError, or by the missing-part
    /// message.
    /// </summary>
    protected internal string fErrorText;

    /// <summary>
    /// Result of the last OnParse call, or the error code taken from an ESecureBlackboxError.
    /// </summary>
    protected internal int fResultCode;

    /// <summary>
    /// A part counts as having a body if it holds one or more bytes of Data, or if it has a Stream
    /// with BodyLen zero or more; for example, empty Data plus a stream with BodyLen 0 gives true,
    /// and a null part gives false.
    /// </summary>
    protected internal bool IsBody()
    {
            bool result;
        if (fElMessagePart != null) 
            result = fElMessagePart.Data != null && fElMessagePart.Data.Length > 0 || fElMessagePart.Stream != null && fElMessagePart.BodyLen >= 0;
        else
            result = false;
        return result;
    }

    /// <summary>
    /// Decodes the part once and, on success, may go down into the decoded part's handler;
    /// bIsHandled and bStopParse come back from the deepest call that ran.
    /// </summary>
    protected internal int Decode
        (
        Stream Source,
        string Boundary, 
        string HeaderCharset, 
        string BodyCharset, 
        short AOptions, 
        bool IgnoreHeaderNativeCharset, 
        bool IgnoreBodyNativeCharset, 
        bool bActivatePartHandlers,
        ref bool bIsHandled,
        ref bool bStopParse
        )
    {
            int result = default(int);
        // A missing or already activated part returns 1, which callers treat like the non-error
        // result 1 from parsing, and the part is not parsed a second time.
        if (fElMessagePart == null || fElMessagePart.fIsActivatedMessagePartHandler)
        {
            result = 1;
            return result;
        }

        {
            bIsHandled = false;
            bStopParse = false;
            // At this level bActivatePartHandlers is passed as false, so OnParse itself does not
            // activate child handlers; going down happens only through the recursive call below.
            result = OnParseSafe(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, false, TElOnParseState.pstDecode, -1, ref bIsHandled, ref bStopParse);
            // parseSucceeded ends as 1 for result 0 or 1 and as 0 for any other code, so results
            // such as 2 or 9 leave the part unactivated.
            int parseSucceeded = 0;
            if (result == 0)
                parseSucceeded = 1;
            else
            {
            int resultIsOne = 0;
            if (result == 1)
                resultIsOne = 1;
            parseSucceeded = resultIsOne;
            }
            if (parseSucceeded == 1)
            {
                // Marking the part before the recursion means a nested path that leads back to
                // this part returns 1 at the guard above instead of looping.
                fElMessagePart.fIsActivatedMessagePartHandler = true;
                // The recursive call passes true, so every decoded part in the chain that has a
                // handler is decoded in turn, and its result replaces this level's result.
                if (bActivatePartHandlers && fDecodedPart != null && fDecodedPart.fMessagePartHandler != null)
                {
                    result = fDecodedPart.fMessagePartHandler.Decode(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, true, ref bIsHandled, ref bStopParse);
                }

            }

        }

        return result;
    }

    /// <summary>
    /// Public entry point that starts a fresh decode of the owning part without a source stream or
    /// boundary; fElMessagePart must be non-null here, because its fields are read before
    /// OnParseSafe runs its own null check.
    /// </summary>
    public virtual int Decode
        (
        bool bActivatePartHandlers
        )
    {
            int result = default(int);
        // Clearing the error state first lets a handler that failed before be tried again, since
        // OnParseSafe skips parsing while fIsError is set.
        fIsError = false;
        fErrorText = SBStrUtils.__Global.EmptyString;
        fResultCode = 0;
        {
            bool bIsHandled = false; 
            bool bStopParse = false; 
            // The charsets, options and ignore flags all come from the part itself, and Item -1 is
            // passed as in the internal Decode.
            result = OnParseSafe(null, "", fElMessagePart.fHeaderCharset, fElMessagePart.fBodyCharset, fElMessagePart.fOptions, fElMessagePart.fIgnoreHeaderNativeCharset, fElMessagePart.fIgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstDecode, -1, ref bIsHandled, ref bStopParse);
        }

        return result;
    }

    /// <summary>
    /// Wraps OnParse so that the stored state controls whether it runs at all, and records its
    /// result code, error flag and error text.
    /// </summary>
    protected internal int OnParseSafe
        (
        Stream Source,
        string Boundary, 
        string HeaderCharset, 
        string BodyCharset, 
        short AOptions, 
        bool IgnoreHeaderNativeCharset, 
        bool IgnoreBodyNativeCharset, 
        bool bActivatePartHandlers,
        TElOnParseState State, 
        int Item,
        ref bool bIsHandled,
        ref bool bStopParse
        )
    {
            int result = default(int);
        // bIsHandled is reset before any early return, so callers never see a stale true from an
        // earlier call.
        bIsHandled = false;
        if (fElMessagePart == null)
        {
            result = 9;
            fErrorText = "Message part for message part handler was not specified";
        } else
        if (fElMessagePart.fIsActivatedMessagePartHandler)
        {
            // An activated part is not parsed again; the last stored code is returned instead.
            result = fResultCode;
        } else
        if (fIsError && State != TElOnParseState.pstActivate)
        {
            // After an error, only the pstActivate state runs OnParse again; other states get the
            // stored failing code back.
            result = fResultCode;
        } else
        {
            try
            {
                // The code is stored before it is checked, so ResultCode shows the outcome even
                // when it is 0.
                fResultCode = OnParse(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, State, Item, ref bIsHandled, ref bStopParse);
                result = fResultCode;
                if (result >= 1)
                {
                    // Only codes above 1 count as errors: 2 sets fIsError to true, 1 sets it to
                    // false, and 0 leaves it unchanged.
                    fIsError = result > 1;
                    // For codes of 1 or more with no text from OnParse, SetError adds a generic
                    // message that names this handler.
                    if (SBStrUtils.__Global.StringIsEmpty(fErrorText))
                        SetError();
                }
            } catch (Exception E) {
                // The global handler can rethrow the exception; if it does not, the exception is
                // recorded and the call returns 9.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw ;
                fIsError = true;
                fErrorText = E.Message;
                // The error code is used when it is nonzero, and SupplErrorCode otherwise; other
                // exception types leave fResultCode at its last value.
                if (E is ESecureBlackboxError ) {
                    if (((E)as ESecureBlackboxError ).ErrorCode != 0)
                        fResultCode = ((E)as ESecureBlackboxError ).ErrorCode;
                    else
                        fResultCode = ((E)as ESecureBlackboxError ).SupplErrorCode;
                }
                // When the value 8 is set in the part's options, the exception is rethrown after
                // the error state has been recorded.
                if ((8 & fElMessagePart.fOptions) == 8)
                    throw ;
                result = 9;
            }

        }

        return result;
    }

    protected internal bool GetIsDecoderActivated()
    {
            bool result;
        result = fElMessagePart != null && fElMessagePart.fIsActivatedMessagePartHandler;
        return result;
    }

    /// <summary>
    /// Static description that always uses the base MetaClass, so here it returns "Unknown".
    /// </summary>
    public static string GetDescription
        (
        
        )
        {
        return CrackGetDescription(MetaClass.Instance);
    }

    /// <summary>
    /// Returns the handler's type name when the description is empty or equals MetaClass.Instance's
    /// description, and also when the lookup throws and the global handler does not rethrow.
    /// </summary>
    public string GetPartHandlerDescription
        (
        
        )
    {
            string result = default(string);
        try
        {
            result = MetaClass.Instance.GetDescription();
            if (SBStrUtils.__Global.StringIsEmpty(result) || result == MetaClass.Instance.GetDescription())
                result = GetType().Name;
        } catch (Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw ;
            result = GetType().Name;
        }
        return result;
    }

    /// <summary>
    /// Like the other static Is* wrappers below, this passes the base MetaClass.Instance, so it
    /// gives the base answer, false.
    /// </summary>
    protected internal static bool IsSupportedThisContentType
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsSupportedThisContentType(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    /// <summary>
    /// The base answer is false, and CreateParams is set to null.
    /// </summary>
    protected internal static bool IsSupportedThisBody
        (
        TElMessagePart mp, 
        ref object CreateParams
        )
    {
        return CrackIsSupportedThisBody(MetaClass.Instance, mp, ref CreateParams);

    }

    protected internal static bool IsText
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsText(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsTextPlain
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsTextPlain(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsMessage
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsMessage(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsImage
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsImage(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsAudio
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsAudio(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsVideo
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsVideo(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsMultipart
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsMultipart(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsAttachment
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsAttachment(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    protected internal static bool IsInline
        (
        string wsContentType,
        TElMessageHeaderField ContentTypeField,
        TElMessageHeader Header
        )
    {
        return CrackIsInline(MetaClass.Instance, wsContentType, ContentTypeField, Header);

    }

    /// <summary>
    /// Resets only the error state; the part, the decoded part and the activation flag are kept.
    /// </summary>
    protected internal virtual void Clear
        (
        
        )
    {
        fIsError = false;
        fResultCode = 0;
        fErrorText = "";
    }

    /// <summary>
    /// Returns a new base handler built with null params; no state or part is copied.
    /// </summary>
    protected internal virtual TElMessagePartHandler Clone
        (
        
        )
        {
            TElMessagePartHandler result = default(TElMessagePartHandler);
        {
            result = new TElMessagePartHandler(null) ;
        }

        return result;
    }

    /// <summary>
    /// The base handler asks for no multipart source data to be kept.
    /// </summary>
    protected internal virtual bool MustStoreMultiPartSourceData
        (
        
        )
        {
            bool result = default(bool);
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Base assembly step that writes nothing to Destination.
    /// </summary>
    protected internal virtual int OnAssemble
        (
        TAnsiStringMIMEStream Destination, 
        string Charset, 
        TElHeaderEncoding HeaderEncoding, 
        string BodyEncoding, 
        string AttachEncoding, 
        TElOnAssembleState State, 
        int Item,
        string sBoundary,
        ref bool bIsHandled,
        ref bool bStopAssemble
        )
    {
            int result = default(int);
        // A stop request that is already set returns OK without touching bIsHandled.
        if (bStopAssemble)
        {
            result = CONST_SBMIMEERR.SBMIMEERR_OK;
            return result;
        }

        {
            bIsHandled = false;
            bStopAssemble = false;
        }

        return result;
    }

    /// <summary>
    /// Base parse step that reads nothing from Source and reports the part as not handled.
    /// </summary>
    protected internal virtual int OnParse
        (
        Stream Source,
        string Boundary, 
        string HeaderCharset, 
        string BodyCharset, 
        short AOptions, 
        bool IgnoreHeaderNativeCharset, 
        bool IgnoreBodyNativeCharset, 
        bool bActivatePartHandlers,
        TElOnParseState State, 
        int Item,
        ref bool bIsHandled,
        ref bool bStopParse
        )
    {
            int result = default(int);
        // A stop request that is already set returns OK and leaves bIsHandled as the caller set
        // it; OnParseSafe has already reset it to false.
        if (bStopParse)
        {
            result = CONST_SBMIMEERR.SBMIMEERR_OK;
            return result;
        }

        {
            bIsHandled = false;
            result = CONST_SBMIMEERR.SBMIMEERR_OK;
        }

        return result;
    }

    /// <summary>
    /// Builds a generic error text from the same description lookup as GetPartHandlerDescription,
    /// falling back to the type name.
    /// </summary>
    protected internal virtual void SetError
        (
        
        )
    {
            string s = default(string);
        try
        {
            s = MetaClass.Instance.GetDescription();
            if (SBStrUtils.__Global.StringIsEmpty(s) || s == MetaClass.Instance.GetDescription())
                s = GetType().Name;
        } catch (Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw ;
            s = GetType().Name;
        }
        // The resulting message has the form MessagePartHandler "X" internal error, where X is the
        // name worked out above.
        fErrorText = "MessagePartHandler \"" + s + "\" internal error";
        SBUtils.__Global.ReleaseString(ref s);
    }

    /// <summary>
    /// aParams is not used by the base constructor.
    /// </summary>
    public TElMessagePartHandler(object aParams)
    {
    }

    /// <summary>
    /// Frees the owned decoded part before the base cleanup runs.
    /// </summary>
    public override void Destroy
        (
        
        )
    {
            // The object local is needed because FreeAndNil takes a ref object argument; the cast
            // stores the reference it leaves back into the field.
            object fDecodedPartAsTObject = fDecodedPart;
        SBUtils.__Global.FreeAndNil(ref fDecodedPartAsTObject);
        fDecodedPart = (TElMessagePart)fDecodedPartAsTObject;
        base.Destroy();
    }

    /// <summary>
    /// Setting a new value does not free the part held before; Destroy frees only the part held at
    /// that time.
    /// </summary>
    public TElMessagePart DecodedPart
    {
        get {
            return fDecodedPart;
        }

        set {
            fDecodedPart = value;
        }
    }

    /// <summary>
    /// True only when a part is attached and its activation flag has been set by Decode.
    /// </summary>
    public bool IsDecoderActivated
    {
        get {
            return GetIsDecoderActivated();
        }
    }

    public bool IsError
    {
        get {
            return fIsError;
        }
    }

    public string ErrorText
    {
        get {
            return fErrorText;
        }
    }

    public int ResultCode
    {
        get {
            return fResultCode;
        }
    }

    public class MetaClass
    {
        /// <summary>
        /// Created once in the static constructor; the protected constructor stops other code from
        /// creating more base instances.
        /// </summary>
        public static readonly TElMessagePartHandler.MetaClass Instance;
        static MetaClass() {
            Instance = new TElMessagePartHandler.MetaClass();
        }
        protected MetaClass() {}
        public virtual Type ActualType() {
            return typeof(TElMessagePartHandler);
        }
        public virtual string GetDescription() {
            return CrackGetDescription(this);
        }
        protected internal virtual bool IsSupportedThisContentType(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsSupportedThisContentType(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsSupportedThisBody(TElMessagePart mp, ref object CreateParams) {
            return CrackIsSupportedThisBody(this, mp, ref CreateParams);
        }
        protected internal virtual bool IsText(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsText(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsTextPlain(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsTextPlain(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsMessage(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsMessage(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsImage(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsImage(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsAudio(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsAudio(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsVideo(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsVideo(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsMultipart(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsMultipart(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsAttachment(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsAttachment(this, wsContentType, ContentTypeField, Header);
        }
        protected internal virtual bool IsInline(string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
            return CrackIsInline(this, wsContentType, ContentTypeField, Header);
        }
        /// <summary>
        /// The parameters are passed to the constructor, which the base class ignores.
        /// </summary>
        public virtual object @new(object aParams) {
            return new TElMessagePartHandler(aParams);
        }
    }

    /// <summary>
    /// Returns the base singleton; nothing here depends on the runtime type.
    /// </summary>
    public virtual TElMessagePartHandler.MetaClass GetMetaClass() {
        return TElMessagePartHandler.MetaClass.Instance;
    }

    /// <summary>
    /// The MetaClass argument is ignored, so every caller gets "Unknown".
    /// </summary>
    public static string CrackGetDescription(TElMessagePartHandler.MetaClass _) {
        string result;
        {
            result = "Unknown";
        }

        return result;
    }

    /// <summary>
    /// Like the other Crack* queries, this ignores all its arguments and returns false.
    /// </summary>
    protected internal static bool CrackIsSupportedThisContentType(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Also sets CreateParams to null before returning false, so callers never get back the value
    /// they passed in.
    /// </summary>
    protected internal static bool CrackIsSupportedThisBody(TElMessagePartHandler.MetaClass _, TElMessagePart mp, ref object CreateParams) {
        CreateParams = null;
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsText(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsTextPlain(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsMessage(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsImage(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsAudio(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsVideo(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsMultipart(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsAttachment(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

    protected internal static bool CrackIsInline(TElMessagePartHandler.MetaClass _, string wsContentType, TElMessageHeaderField ContentTypeField, TElMessageHeader Header) {
        bool result;
        {
            result = false;
        }

        return result;
    }

} // TElMessagePartHandler
} // SBMIME
