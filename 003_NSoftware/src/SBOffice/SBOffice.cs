/*
 * Opens an Office Open XML package and manages the digital signatures in it, and defines the base
 * handler classes for signatures in Open XML and binary compound-file documents. Open either takes
 * a ready package or wraps a stream in a zip package. It routes the package's temporary-stream
 * events to this object's own events, then follows the package-level origin relationship and loads
 * one handler for each part the origin part relates to. Handlers found on open, and handlers added
 * with ownership, sit in both FSignatureHandlers and FOwnSignatureHandlers; only the second list
 * decides what Close and RemoveSignature free. AddSignature creates the origin part if none
 * exists, and handlers loaded from an existing part are marked calculated, which blocks attaching
 * them to a signature view or detaching them from one.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBOfficeBinaryCore;
using SBCompoundFile;
using SBCustomCertStorage;
using SBCryptoProv;
using SBDC;

namespace SBOffice
{
    /// <summary>
    /// Holds at most one open package at a time, because both Open overloads call Close first.
    /// Close frees FPackage even when it came in through Open(TElOfficePackage), so passing a
    /// package in hands over ownership of it.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElOfficeOpenXMLPackage : TSBDisposableBase
    {
        /// <summary>
        /// Null before Open and after Close; the property getters that need it throw "Document is
        /// not opened" while it is null.
        /// </summary>
        protected SBOfficePackage.TElOfficePackage FPackage;
        /// <summary>
        /// Signature origin part, or null when the package has none or its content type doesn't
        /// match. AddSignature creates it on first use and passes it to every added handler.
        /// </summary>
        protected SBOfficePackage.TElOfficePackagePart FOriginPart;
        /// <summary>
        /// Every handler reachable through the indexer, in index order, whether or not this object
        /// owns it.
        /// </summary>
        protected ArrayList FSignatureHandlers; // of TElOfficeOpenXMLCustomSignatureHandler
        /// <summary>
        /// The subset of FSignatureHandlers that Close and RemoveSignature free; handlers added
        /// with OwnHandler false never enter it.
        /// </summary>
        protected ArrayList FOwnSignatureHandlers; // of TElOfficeOpenXMLCustomSignatureHandler
        /// <summary>
        /// Subscriber delegates that HandleCloseTemporaryStream and HandleCreateTemporaryStream
        /// forward the package's events to.
        /// </summary>
        protected SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
        protected SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;
        /// <summary>
        /// Passed to GetOpenXMLSignatureHandler when a handler is chosen for a signature part; the
        /// constructor sets it to OpenXML.
        /// </summary>
        protected SBOfficeCommon.TSBOfficeDocumentFormat FDocumentFormat;
        /// <summary>
        /// True from Open until Close; Close returns at once while it is false, so calling Close
        /// twice is harmless.
        /// </summary>
        protected bool FOpened;

        /// <summary>
        /// Runs in both Open overloads once the package is in place; the base version only loads
        /// signatures, and subclasses can override it to read more of the document.
        /// </summary>
        protected virtual void ExtractDocumentInfo()
        {
            ExtractSignatureInfo();
        }

        protected void ExtractSignatureInfo()
        {
            SBOfficeXMLCore.TElOfficeOpenXMLRelationship Rel;
            SBOfficePackage.TElOfficePackagePart Part;
            TElOfficeOpenXMLCustomSignatureHandler SignatureHandler;
            int i;
            // Checks every package-level relationship. If there are several origin relationships,
            // the last one decides: a later target with the wrong content type sets FOriginPart
            // back to null and discards an earlier match.
            for (i = 0; i <= FPackage.Relationships.Count - 1; i++)
            {
                if (Convert.ToString(FPackage.Relationships[i].RelationshipType) == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin")
                {
                    Rel = FPackage.Relationships[i];
                    // An origin relationship with an empty target is skipped without error.
                    if (Rel.Target == null || Convert.ToString(Rel.Target).Length == 0)
                        continue;

                    // An external target is not skipped but raises a security error, which aborts
                    // Open.
                    if (Rel.TargetMode != SBOfficeXMLCore.TSBOfficeXMLRelationshipTargetMode.Internal)
                        throw new SBOfficeCommon.EElOfficeSecurityError(733230, "Package signature corrupted");
                    // The target is an IRI, so it is converted to a URI and resolved against the
                    // root "/". This reverses AddSignature, which stores the origin URI relative
                    // to "/".
                    FOriginPart = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Rel.Target)));
                    if (FOriginPart == null)
                        throw new SBOfficeCommon.EElOfficeSecurityError(733231, "Digital Signature Origin part not found");
                    // A part with the wrong content type is dropped silently rather than rejected.
                    if (Convert.ToString(FOriginPart.ContentType) != "application/vnd.openxmlformats-package.digital-signature-origin")
                        FOriginPart = null;
                }
            }
            if (FOriginPart == null)
                return;
            // Each relationship of the origin part is resolved against the origin part's own
            // folder, and its type is not filtered here, unlike in RemoveSignature.
            for (i = 0; i <= FOriginPart.Relationships.Count - 1; i++)
            {
                Part = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FOriginPart.Relationships[i].Target)));
                // Relationships whose target part is missing from the package are skipped, so they
                // add no handler.
                if (Part == null)
                    continue;
                // The factory picks a handler class from the relationship type and the document
                // format; null means no handler supports that type.
                SignatureHandler = __Global.GetOpenXMLSignatureHandler(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FOriginPart.Relationships[i].RelationshipType), FDocumentFormat);
                if (SignatureHandler != null)
                {
                    try
                    {
                        SignatureHandler.LoadFromPart(Part);
                        SignatureHandler.FOriginPart = FOriginPart;
                    }
                    catch (Exception E)
                    {
                        // When the default exception handler asks for it, the error propagates and
                        // Open fails. Otherwise the broken signature is swapped for an
                        // invalid-signature handler, so one bad signature doesn't stop the
                        // document from opening.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }

                        object tmpHandler = SignatureHandler;
                        SBUtils.__Global.FreeAndNil(ref tmpHandler);
                        SignatureHandler = (TElOfficeOpenXMLCustomSignatureHandler)tmpHandler;
                        // The replacement loads the same part so it still reports SignaturePart
                        // and counts toward IsSigned. Its message is set after LoadFromPart,
                        // because LoadFromPart calls Reset, which empties FErrorMessage.
                        SignatureHandler = new TElOfficeOpenXMLInvalidSignatureHandler((TSBComponentBase)null);
                        SignatureHandler.LoadFromPart(Part);
                        (SignatureHandler as TElOfficeOpenXMLInvalidSignatureHandler).FErrorMessage = E.Message;

                    }

                }
                else
                {
                    // Unknown signature types still get a handler, so they stay listed and can be
                    // removed through RemoveSignature.
                    SignatureHandler = new TElOfficeOpenXMLUnsupportedSignatureHandler((TSBComponentBase)null);
                    SignatureHandler.LoadFromPart(Part);
                }
                // Every handler created here goes into both lists, so this object owns it and
                // Close frees it.
                FSignatureHandlers.Add(SignatureHandler);
                FOwnSignatureHandlers.Add(SignatureHandler);
            }
        }

        /// <summary>
        /// Forwards the package's request to subscribers; with none, Stream and FreeOnClose come
        /// back exactly as the package passed them in.
        /// </summary>
        protected void HandleCreateTemporaryStream(Object Sender, Int64 ExpectedSize, ref Stream Stream, ref bool FreeOnClose)
        {
            if (FOnCreateTemporaryStream != null)
            {
                FOnCreateTemporaryStream(Sender, ExpectedSize, ref Stream, ref FreeOnClose);
            }
        }

        /// <summary>
        /// Forwards the package's close notice to subscribers, if any.
        /// </summary>
        protected void HandleCloseTemporaryStream(Object Sender, Stream Stream)
        {
            if (FOnCloseTemporaryStream != null)
            {
                FOnCloseTemporaryStream(Sender, Stream);
            }
        }

        /// <summary>
        /// Links Handler to View, replacing any handler the view already has, and a null Handler
        /// only detaches. Handler must be listed in this package, not yet calculated and not
        /// attached to another view; passing the view's current handler does nothing.
        /// </summary>
        protected internal void AttachSignatureHandlerToSignatureView(TElOfficeOpenXMLCustomSignatureHandler Handler, TElOfficeOpenXMLSignatureView View)
        {
            if (View.SignatureHandler == Handler)
                return;
            if (Handler != null)
            {
                if (Handler.IsCalculated)
                    throw new SBOfficeCommon.EElOfficeDocumentError(733204, "Cannot attach (signature already calculated)");
                if (FSignatureHandlers.IndexOf(Handler) < 0)
                    throw new SBOfficeCommon.EElOfficeDocumentError(733205, "The signature handler is not attached to a document");
                if (Handler.FSignatureView != null)
                    throw new SBOfficeCommon.EElOfficeDocumentError(733206, "Cannot attach (signature already attached)");
            }
            // The old handler is detached before the new one is checked further. A calculated old
            // handler blocks the change, including a plain detach with a null Handler.
            if (View.SignatureHandler != null)
            {
                if (View.SignatureHandler.IsCalculated)
                    throw new SBOfficeCommon.EElOfficeDocumentError(733207, "Cannot detach (signature already calculated)");
                View.SignatureHandler.DetachFromSignatureView(View);
                View.FSignatureHandler = null;
            }
            if (Handler == null)
                return;
            // The handler is attached before the view field is set, so if AttachToSignatureView
            // throws (the base class always does), the view is left with no handler, since the old
            // one is already detached.
            Handler.AttachToSignatureView(View);
            View.FSignatureHandler = Handler;
        }

        /// <summary>
        /// The base class reports false; subclasses that support encryption override this.
        /// </summary>
        protected virtual bool GetEncryptable()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Any listed handler counts, including invalid, unsupported and newly added ones not yet
        /// signed.
        /// </summary>
        protected bool GetIsSigned()
        {
            bool result = SignatureHandlerCount > 0;
            return result;
        }

        /// <summary>
        /// The base class always reports true.
        /// </summary>
        protected bool GetSignable()
        {
            bool result = true;
            return result;
        }

        protected int GetSignatureHandlerCount()
        {
            int result = FSignatureHandlers.Count;
            return result;
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1; any other index throws a document error that
        /// carries the index.
        /// </summary>
        protected TElOfficeOpenXMLCustomSignatureHandler GetSignatureHandler(int Index)
        {
            TElOfficeOpenXMLCustomSignatureHandler result;
            if (Index >= 0 && Index < FSignatureHandlers.Count)
                result = FSignatureHandlers[Index] as TElOfficeOpenXMLCustomSignatureHandler;
            else
                throw new SBOfficeCommon.EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
            return result;
        }

        /// <summary>
        /// Throws while no package is open instead of returning null.
        /// </summary>
        protected SBOfficeXMLCore.TElOfficeOpenXMLCoreProperties GetCoreProperties()
        {
            if (FPackage == null)
                throw new SBOfficeCommon.EElOfficeDocumentError(733195, "Document is not opened");
            var result = FPackage.CoreProperties;
            return result;
        }

        /// <summary>
        /// Looks up a part through a package-level relationship of the given type, and throws while
        /// no package is open.
        /// </summary>
        protected SBOfficePackage.TElOfficePackagePart GetPackageRelatedPartByType(string RelType)
        {
            if (FPackage == null)
                throw new SBOfficeCommon.EElOfficeDocumentError(733195, "Document is not opened");
            var result = FPackage.GetPackageRelatedPartByType(RelType);
            return result;
        }

        protected SBOfficePackage.TElOfficePackagePart GetThumbnailPart()
        {
            // Found through the package-level thumbnail relationship, so it throws when no package
            // is open.
            SBOfficePackage.TElOfficePackagePart result = GetPackageRelatedPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
            return result;
        }

        /// <summary>
        /// The accessors store the combined delegate in FOnCloseTemporaryStream, which
        /// HandleCloseTemporaryStream reads on each call.
        /// </summary>
        public event SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream
        {
            add
            {
                FOnCloseTemporaryStream = Delegate.Combine(FOnCloseTemporaryStream, value) as SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent;
            }

            remove
            {
                FOnCloseTemporaryStream = Delegate.Remove(FOnCloseTemporaryStream, value) as SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent;
            }
        }

        /// <summary>
        /// Stored in FOnCreateTemporaryStream, which HandleCreateTemporaryStream reads on each
        /// call.
        /// </summary>
        public event SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream
        {
            add
            {
                FOnCreateTemporaryStream = Delegate.Combine(FOnCreateTemporaryStream, value) as SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent;
            }

            remove
            {
                FOnCreateTemporaryStream = Delegate.Remove(FOnCreateTemporaryStream, value) as SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent;
            }
        }

        /// <summary>
        /// Both handler lists live until Destroy; Close only empties them.
        /// </summary>
        public TElOfficeOpenXMLPackage()
        {
            FSignatureHandlers = new ArrayList();
            FOwnSignatureHandlers = new ArrayList();
            FDocumentFormat = SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML;
            FOpened = false;
        }

        /// <summary>
        /// Close runs first so that owned handlers and the package are freed while the lists still
        /// exist; then the lists themselves are freed.
        /// </summary>
        public override void Destroy()
        {
            if (FOpened)
                Close();
            object tmpList = FSignatureHandlers;
            SBUtils.__Global.FreeAndNil(ref tmpList);
            FSignatureHandlers = (ArrayList)tmpList;
            tmpList = FOwnSignatureHandlers;
            SBUtils.__Global.FreeAndNil(ref tmpList);
            FOwnSignatureHandlers = (ArrayList)tmpList;
            base.Destroy();
        }

        /// <summary>
        /// The event handlers are hooked up and FOpened is set before ExtractDocumentInfo. If
        /// extraction throws, a later Close or Destroy still frees the package.
        /// </summary>
        public void Open(SBOfficePackage.TElOfficePackage APackage)
        {
            Close();
            FPackage = APackage;
            FPackage.OnCreateTemporaryStream += HandleCreateTemporaryStream;
            FPackage.OnCloseTemporaryStream += HandleCloseTemporaryStream;
            FOpened = true;
            ExtractDocumentInfo();
        }

        /// <summary>
        /// Same as Open(Stream, false, false): the stream stays the caller's, and the package can
        /// be written.
        /// </summary>
        public void Open(Stream Stream)
        {
            Open(Stream, false, false);
        }

        /// <summary>
        /// Same as Open(Stream, OwnStream, false), so the package can be written.
        /// </summary>
        public void Open(Stream Stream, bool OwnStream)
        {
            Open(Stream, OwnStream, false);
        }

        /// <summary>
        /// FOpened is set and the events are hooked up before the zip package reads the stream.
        /// Temporary streams made while loading go through this object's events, and a failed load
        /// is still cleaned up by Close. OwnStream is passed through to the zip package.
        /// </summary>
        public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
        {
            Close();
            FPackage = new SBOfficePackage.TElOfficeZipPackage();
            FPackage.OnCreateTemporaryStream += HandleCreateTemporaryStream;
            FPackage.OnCloseTemporaryStream += HandleCloseTemporaryStream;
            FOpened = true;
            (FPackage as TElOfficeZipPackage).Open(Stream, OwnStream, ReadOnly);
            ExtractDocumentInfo();
        }

        /// <summary>
        /// Frees owned handlers before the package whose parts they point to, empties both lists
        /// and drops the origin part. Handlers the caller owns stay alive but are no longer listed.
        /// </summary>
        public virtual void Close()
        {
            int i;
            if (!FOpened)
                return;
            for (i = 0; i <= FOwnSignatureHandlers.Count - 1; i++)
            {
                (FOwnSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler).Free();
                // The slot is cleared after Free so the list never holds a freed handler, even for
                // the moment before Clear.
                FOwnSignatureHandlers[i] = null;
            }
            FOwnSignatureHandlers.Clear();
            FSignatureHandlers.Clear();
            FOriginPart = null;
            object tmpPackage = FPackage;
            SBUtils.__Global.FreeAndNil(ref tmpPackage);
            FPackage = (SBOfficePackage.TElOfficePackage)tmpPackage;
            FOpened = false;
        }

        /// <summary>
        /// Passes the flush to the package; throws while no package is open.
        /// </summary>
        public void Flush()
        {
            if (FPackage == null)
                throw new SBOfficeCommon.EElOfficeDocumentError(733195, "Document is not opened");
            FPackage.Flush();
        }

        /// <summary>
        /// Adds the handler without ownership, so the caller must free it.
        /// </summary>
        public int AddSignature(TElOfficeOpenXMLCustomSignatureHandler Handler)
        {
            int result = AddSignature(Handler, false);
            return result;
        }

        /// <summary>
        /// Lists Handler for signing and returns its index. The handler is reset, then given the
        /// package and the origin part, which is created here if the package has none. With
        /// OwnHandler true, Close or RemoveSignature frees it later.
        /// </summary>
        public int AddSignature(TElOfficeOpenXMLCustomSignatureHandler Handler, bool OwnHandler)
        {
            int result = 0;
            string Name = "";
            // Throws a license error when a license key is set but doesn't include this feature.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
            {
                __Global.TickCounter();
            }

            {
                int i;
                // Picks a free folder name: "/_xmlsignatures", then "/_xmlsignatures1",
                // "/_xmlsignatures2" and so on. For example, if only "/_xmlsignatures/origin.sigs"
                // exists, the loop stops at i = 1 and creates "/_xmlsignatures1/origin.sigs".
                if (FOriginPart == null)
                {
                    i = 0;
                    Name = "/_xmlsignatures";
                    while (FPackage.GetPart(Name) != null || FPackage.GetPart(Name + "/origin.sigs") != null)
                    {
                        i++;
                        Name = "/_xmlsignatures" + SBStrUtils.__Global.IntToStr(i);
                    }
                    FOriginPart = FPackage.CreatePart(Name + "/origin.sigs", "application/vnd.openxmlformats-package.digital-signature-origin");
                    // Registers the new origin part under a package relationship with a unique id
                    // and a root-relative target, which is what ExtractSignatureInfo resolves the
                    // next time the package is opened.
                    FPackage.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(FPackage.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(FOriginPart.URI, "/"), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin");
                    SBUtils.__Global.ReleaseString(ref Name);
                }
                // Reset clears any earlier calculated state and part, so a handler can be reused.
                // It must come before the fields are set, because Reset also nulls FPackage.
                Handler.Reset();
                Handler.FPackage = Package;
                Handler.FOriginPart = FOriginPart;
                // The returned value is the handler's position in FSignatureHandlers and can be
                // passed to the indexer or to RemoveSignature.
                result = FSignatureHandlers.Add(Handler);
                if (OwnHandler)
                    FOwnSignatureHandlers.Add(Handler);
                return result;
            }
        }


        /// <summary>
        /// Removes the handler at Index. If it has a signature part, that part and the origin
        /// relationships pointing to it are deleted and the handler is reset. An owned handler is
        /// also freed; one the caller owns survives in its reset state.
        /// </summary>
        public void RemoveSignature(int Index)
        {
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
            {
                __Global.TickCounter();
            }
            // The indexer throws on a bad index before anything changes.
            TElOfficeOpenXMLCustomSignatureHandler Handler = this[Index];

            // A handler that was added but never signed has no part, so only the list entries are
            // removed.
            if (Handler.SignaturePart != null)
            {
                if (FOriginPart != null)
                {
                    // Walks backwards so that Delete doesn't shift relationships not yet visited.
                    // A target counts as a match whether it is stored as an absolute URI or
                    // relative to the origin part's folder.
                    for (int i = FOriginPart.Relationships.Count - 1; i >= 0; i--)
                    {
                        if (FOriginPart.Relationships[i].TargetMode == SBOfficeXMLCore.TSBOfficeXMLRelationshipTargetMode.Internal && FOriginPart.Relationships[i].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature" && (FOriginPart.Relationships[i].Target == Handler.SignaturePart.URI || FOriginPart.Relationships[i].Target == SBOfficeXMLCore.__Global.GetRelativePartURI(Handler.SignaturePart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(FOriginPart.URI))))
                            FOriginPart.Relationships.Delete(i);
                    }
                }
                // Deleting the part first and then calling Reset clears FSignaturePart and the
                // calculated flag, so a caller-owned handler can be attached or signed again.
                FPackage.DeletePart(Handler.SignaturePart.URI);
                Handler.Reset();

            }
            FSignatureHandlers.RemoveAt(Index);
            // Only a handler in the owned list is freed; Handler is not used after this.
            int OwnIndex = FOwnSignatureHandlers.IndexOf(Handler);
            if (OwnIndex >= 0)
            {
                FOwnSignatureHandlers.RemoveAt(OwnIndex);
                object tmpHandler = Handler;
                SBUtils.__Global.FreeAndNil(ref tmpHandler);
                Handler = (TElOfficeOpenXMLCustomSignatureHandler)tmpHandler;
            }
        }


        /// <summary>
        /// Hands the asynchronous state to the handler; the base handler class throws "Not
        /// implemented".
        /// </summary>
        public void CompleteAsyncSign(TElOfficeOpenXMLCustomSignatureHandler Handler, SBDC.TElDCAsyncState State)
        {
            Handler.CompleteAsyncSign(State);
        }

        public int SignatureHandlerCount
        {
            get
            {
                return GetSignatureHandlerCount();
            }
        }
        /// <summary>
        /// Sets the compiled name of this indexer to SignatureHandlers, which is the name other
        /// .NET languages see.
        /// </summary>
        [IndexerName("SignatureHandlers")]
        public TElOfficeOpenXMLCustomSignatureHandler this[int Index]
        {
            get
            {
                return GetSignatureHandler(Index);
            }
        }

        public bool Encryptable
        {
            get
            {
                return GetEncryptable();
            }
        }

        public bool Signable
        {
            get
            {
                return GetSignable();
            }
        }

        public bool IsSigned
        {
            get
            {
                return GetIsSigned();
            }
        }

        /// <summary>
        /// Null while no package is open, unlike CoreProperties and ThumbnailPart, which throw.
        /// </summary>
        public SBOfficePackage.TElOfficePackage Package
        {
            get
            {
                return FPackage;
            }
        }

        public SBOfficeXMLCore.TElOfficeOpenXMLCoreProperties CoreProperties
        {
            get
            {
                return GetCoreProperties();
            }
        }

        public SBOfficePackage.TElOfficePackagePart ThumbnailPart
        {
            get
            {
                return GetThumbnailPart();
            }
        }
    }

    /// <summary>
    /// Base class for Open XML signature handlers, holding the package, signature part, origin part
    /// and view they belong to. The base attach and detach methods throw, so only subclasses that
    /// override them can be linked to a signature view.
    /// </summary>
    public abstract class TElOfficeOpenXMLCustomSignatureHandler : TElOfficeCustomSignatureHandler
    {
        /// <summary>
        /// Set by LoadFromPart from the part, or by AddSignature; cleared by Reset.
        /// </summary>
        internal protected TElOfficePackage FPackage;
        internal protected TElOfficePackagePart FSignaturePart;
        /// <summary>
        /// Set by the package after loading or adding; Reset leaves it in place.
        /// </summary>
        internal protected TElOfficePackagePart FOriginPart;
        /// <summary>
        /// Read by AttachSignatureHandlerToSignatureView to refuse a second attach; this class only
        /// clears it in Destroy.
        /// </summary>
        internal protected TElOfficeOpenXMLSignatureView FSignatureView;

        /// <summary>
        /// Throws unless overridden, so AttachSignatureHandlerToSignatureView fails for handlers
        /// without view support.
        /// </summary>
        internal protected virtual void AttachToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
        {
            throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
        }

        internal protected virtual void DetachFromSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
        {
            throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
        }

        /// <summary>
        /// The base class always reports false.
        /// </summary>
        internal protected virtual bool IsAttachedToSignatureView(TElOfficeOpenXMLSignatureView ASignatureView)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Reset runs first and would otherwise wipe the fields set afterwards. The handler is then
        /// marked calculated so it counts as an existing signature; FOriginPart is left to the
        /// caller.
        /// </summary>
        internal protected virtual void LoadFromPart(SBOfficePackage.TElOfficePackagePart Part)
        {
            Reset();
            FSignaturePart = Part;
            FPackage = Part.Package;
            FCalculated = true;
        }

        /// <summary>
        /// Only drops references; the package and parts belong to the package object and are not
        /// freed here.
        /// </summary>
        public override void Destroy()
        {
            FPackage = null;
            FSignaturePart = null;
            FOriginPart = null;
            FSignatureView = null;
            base.Destroy();
        }

        /// <summary>
        /// Clears the package and signature part but keeps FOriginPart and FSignatureView.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FPackage = null;
            FSignaturePart = null;
        }

        public SBOfficePackage.TElOfficePackage Package
        {
            get
            {
                return FPackage;
            }
        }

        public SBOfficePackage.TElOfficePackagePart SignaturePart
        {
            get
            {
                return FSignaturePart;
            }
        }
        #region run-time class info implementation 
        /// <summary>
        /// Returns the shared run-time class descriptor for this type.
        /// </summary>
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeOpenXMLCustomSignatureHandler.MetaClass.Instance;
        }

        public new class MetaClass : TElOfficeCustomSignatureHandler.MetaClass
        {
            public static readonly TElOfficeOpenXMLCustomSignatureHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeOpenXMLCustomSignatureHandler.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElOfficeOpenXMLCustomSignatureHandler);
            }

            public override Object @new(TSBComponentBase Owner)
            {
                throw new Exception("abstract method");
            }

            public override Object @new()
            {
                throw new Exception("abstract method");
            }
        }


        protected TElOfficeOpenXMLCustomSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {

        }

        protected TElOfficeOpenXMLCustomSignatureHandler() : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// Base for both the Open XML and binary handler families; it adds the calculated flag and the
    /// asynchronous-completion entry point.
    /// </summary>
    public abstract class TElOfficeCustomSignatureHandler : TElOfficeCustomSecurityHandler
    {

        /// <summary>
        /// True once the handler holds an existing or finished signature; it blocks attaching or
        /// detaching views.
        /// </summary>
        protected bool FCalculated;

        /// <summary>
        /// Subclasses call this first and then clear their own fields.
        /// </summary>
        public override void Reset()
        {
            FCalculated = false;
        }

        /// <summary>
        /// Throws unless a subclass supports asynchronous signing.
        /// </summary>
        public virtual void CompleteAsyncSign(TElDCAsyncState State)
        {
            throw new SBOfficeCommon.EElOfficeDocumentError(733186, "Not implemented");
        }

        public bool IsCalculated
        {
            get
            {
                return FCalculated;
            }
        }
        #region run-time class info implementation 
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeCustomSignatureHandler.MetaClass.Instance;
        }

        public new class MetaClass : TElOfficeCustomSecurityHandler.MetaClass
        {
            public static readonly TElOfficeCustomSignatureHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeCustomSignatureHandler.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElOfficeCustomSignatureHandler);
            }

            public override Object @new(TSBComponentBase Owner)
            {
                throw new Exception("abstract method");
            }

            public override Object @new()
            {
                throw new Exception("abstract method");
            }
        }


        protected TElOfficeCustomSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {

        }

        protected TElOfficeCustomSignatureHandler() : base()
        {

        }
        #endregion
    }


    /// <summary>
    /// Root of all Office security handlers: it holds an optional crypto provider manager and gives
    /// a name plus support queries for encryption versions and signature types.
    /// </summary>
    public abstract class TElOfficeCustomSecurityHandler : TSBControlBase
    {

        internal protected TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// Each concrete handler returns a fresh handler of its own type.
        /// </summary>
        internal protected abstract TElOfficeCustomSecurityHandler NewInstance();

        public abstract void Reset();

        /// <summary>
        /// Delegates to the virtual GetName, so HandlerName shows a subclass's override.
        /// </summary>
        internal protected string GetHandlerName()
        {
            return GetName();
        }

        /// <summary>
        /// The base class reports false for every version and format; handlers that support
        /// encryption override it.
        /// </summary>
        internal protected virtual bool IsEncryptionVersionSupported(SBOfficeCommon.TSBOfficeVersion Version, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// The base class reports false for every signature type and format.
        /// </summary>
        internal protected virtual bool IsSignatureTypeSupported(string SigType, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Virtual so subclasses can react when the manager changes; the CryptoProviderManager
        /// setter goes through here.
        /// </summary>
        internal protected virtual void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        /// <summary>
        /// The base name is empty; concrete handlers return a fixed name.
        /// </summary>
        public virtual String GetName()
        {
            String result = "";
            return result;
        }


        public TElOfficeCustomSecurityHandler(TSBComponentBase Owner)
        {

        }

        public TElOfficeCustomSecurityHandler() : this((TSBComponentBase)null)
        {

        }

        public String HandlerName
        {
            get
            {
                return GetHandlerName();
            }
        }

        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                SetCryptoProviderManager(value);
            }
        }
        #region run-time class info implementation 
        public virtual TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeCustomSecurityHandler.MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly TElOfficeCustomSecurityHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeCustomSecurityHandler.MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElOfficeCustomSecurityHandler);
            }

            public virtual Object @new(TSBComponentBase Owner)
            {
                throw new Exception("abstract method");
            }

            public virtual Object @new()
            {
                throw new Exception("abstract method");
            }
        }
        #endregion
    }


    /// <summary>
    /// Stands in for an Open XML signature part whose handler failed to load, and keeps the failure
    /// message.
    /// </summary>
    public class TElOfficeOpenXMLInvalidSignatureHandler : TElOfficeOpenXMLCustomSignatureHandler
    {
        /// <summary>
        /// Filled by ExtractSignatureInfo after LoadFromPart, because LoadFromPart's Reset empties
        /// it.
        /// </summary>
        internal String FErrorMessage;

        /// <summary>
        /// Returns a new handler with no owner.
        /// </summary>
        internal protected override TElOfficeCustomSecurityHandler NewInstance()
        {
            TElOfficeCustomSecurityHandler result = new TElOfficeOpenXMLInvalidSignatureHandler();
            return result;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FErrorMessage);
            base.Destroy();
        }

        /// <summary>
        /// Empties the message along with the base state, so a reused handler carries no old error.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FErrorMessage = "";
        }

        public override String GetName()
        {
            String result = "Invalid Open XML Signature Handler";
            return result;
        }

        public String ErrorMessage
        {
            get
            {
                return FErrorMessage;
            }
        }
        #region run-time class info implementation 
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeOpenXMLInvalidSignatureHandler.MetaClass.Instance;
        }

        public new class MetaClass : TElOfficeOpenXMLCustomSignatureHandler.MetaClass
        {
            public static readonly TElOfficeOpenXMLInvalidSignatureHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeOpenXMLInvalidSignatureHandler.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElOfficeOpenXMLInvalidSignatureHandler);
            }

            /// <summary>
            /// Unlike the abstract descriptors, this one creates a real instance with the given
            /// owner.
            /// </summary>
            public override Object @new(TSBComponentBase Owner)
            {
                return new TElOfficeOpenXMLInvalidSignatureHandler(Owner);
            }

            public override Object @new()
            {
                return new TElOfficeOpenXMLInvalidSignatureHandler();
            }
        }


        public TElOfficeOpenXMLInvalidSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {

        }

        public TElOfficeOpenXMLInvalidSignatureHandler() : base()
        {

        }
        #endregion
    }


    /// <summary>
    /// Binary compound-file counterpart of the invalid Open XML handler: it carries an error
    /// message, which Reset empties.
    /// </summary>
    public class TElOfficeBinaryInvalidSignatureHandler : TElOfficeBinaryCustomSignatureHandler
    {
        internal String FErrorMessage;

        internal protected override TElOfficeCustomSecurityHandler NewInstance()
        {
            // Returns a new handler with no owner.
            TElOfficeCustomSecurityHandler result = new TElOfficeBinaryInvalidSignatureHandler();
            return result;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FErrorMessage);
            base.Destroy();
        }

        /// <summary>
        /// Empties the message along with the base state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FErrorMessage = "";
        }

        public override String GetName()
        {
            String result = "Invalid Binary Signature Handler";
            return result;
        }

        public String ErrorMessage
        {
            get
            {
                return FErrorMessage;
            }
        }
        #region run-time class info implementation 
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeBinaryInvalidSignatureHandler.MetaClass.Instance;
        }

        public new class MetaClass : TElOfficeBinaryCustomSignatureHandler.MetaClass
        {
            public static readonly TElOfficeBinaryInvalidSignatureHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeBinaryInvalidSignatureHandler.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElOfficeBinaryInvalidSignatureHandler);
            }

            /// <summary>
            /// Creates a real instance with the given owner.
            /// </summary>
            public override Object @new(TSBComponentBase Owner)
            {
                return new TElOfficeBinaryInvalidSignatureHandler(Owner);
            }

            public override Object @new()
            {
                return new TElOfficeBinaryInvalidSignatureHandler();
            }
        }


        public TElOfficeBinaryInvalidSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {

        }

        public TElOfficeBinaryInvalidSignatureHandler() : base()
        {

        }
        #endregion
    }


    /// <summary>
    /// Base class for signatures in binary compound-file documents, holding the storage, the
    /// signature stream entry and a storage of intermediate certificates.
    /// </summary>
    public abstract class TElOfficeBinaryCustomSignatureHandler : TElOfficeCustomSignatureHandler
    {

        /// <summary>
        /// Taken from the stream entry when loading; cleared by Reset.
        /// </summary>
        internal protected TElCompoundFileStorage FStorage;

        internal protected TElCompoundFileStreamEntry FSignatureStreamEntry;

        /// <summary>
        /// Kept by Reset and only dropped in Destroy.
        /// </summary>
        internal protected TElCustomCertStorage FIntermediateCertificatesStorage;

        /// <summary>
        /// The base class has no certificate info and returns null.
        /// </summary>
        internal protected virtual TElOfficeCertificateInfo CreateCertificateInfo()
        {
            TElOfficeCertificateInfo result = null;
            return result;
        }

        /// <summary>
        /// In the base class, CertInfo is ignored: it records the entry and its storage and marks
        /// the signature calculated, the same as LoadFromStream. Reset comes first so that it
        /// doesn't wipe these fields.
        /// </summary>
        internal protected virtual void LoadFromCertificateInfo(TElOfficeCertificateInfo CertInfo, TElCompoundFileStreamEntry StreamEntry)
        {
            Reset();
            FSignatureStreamEntry = StreamEntry;
            FStorage = StreamEntry.Storage;
            FCalculated = true;
        }

        /// <summary>
        /// Stream is ignored in the base class; only the entry, its storage and the calculated flag
        /// are set, after Reset.
        /// </summary>
        internal protected virtual void LoadFromStream(Stream Stream, TElCompoundFileStreamEntry StreamEntry)
        {
            Reset();
            FSignatureStreamEntry = StreamEntry;
            FStorage = StreamEntry.Storage;
            FCalculated = true;
        }

        /// <summary>
        /// Only drops references; the storage and certificate storage are not freed here.
        /// </summary>
        public override void Destroy()
        {
            FStorage = null;
            FSignatureStreamEntry = null;
            FIntermediateCertificatesStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Clears the storage and entry but keeps FIntermediateCertificatesStorage.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FStorage = null;
            FSignatureStreamEntry = null;
        }

        public TElCompoundFileStorage Storage
        {
            get
            {
                return FStorage;
            }
        }

        public TElCompoundFileStreamEntry SignatureStreamEntry
        {
            get
            {
                return FSignatureStreamEntry;
            }
        }
        #region run-time class info implementation 
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeBinaryCustomSignatureHandler.MetaClass.Instance;
        }

        public new class MetaClass : TElOfficeCustomSignatureHandler.MetaClass
        {
            public static readonly TElOfficeBinaryCustomSignatureHandler.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new TElOfficeBinaryCustomSignatureHandler.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElOfficeBinaryCustomSignatureHandler);
            }

            public override Object @new(TSBComponentBase Owner)
            {
                throw new Exception("abstract method");
            }

            public override Object @new()
            {
                throw new Exception("abstract method");
            }
        }


        protected TElOfficeBinaryCustomSignatureHandler(TSBComponentBase Owner) : base(Owner)
        {

        }

        protected TElOfficeBinaryCustomSignatureHandler() : base()
        {

        }
        #endregion
    }
}
