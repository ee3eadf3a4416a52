/*
 * Reads a loaded PDF file's object graph into document-level state, and encrypts or decrypts that
 * graph in place. LoadFromStream parses the file and then either decrypts before extracting file
 * information, or extracts file information and then security information. ExtractPagesInformation
 * flattens the page tree into FPageInfos, and ExtractSignatureInformation looks a signature's page
 * number up in that list. Decryption and encryption pass DecryptCallback or EncryptCallback to the
 * string and stream enumeration, and those callbacks use the shared FHandler and FDecryptionMode.
 * DecodeFilterStack runs a stream's bytes through a chain of encoding handlers, feeding each
 * handler's output to the next.
 */
using System;
using System.IO;
using Math = System.Math;

using SBPDFCore;
using SBUtils;
using SBConstants;
using SBStringList;
using SBLists;
using SBBaseClasses;

using static SBUtils.__Global;
using static SBConstants.__Global;

namespace SBPDF
{
    public partial class TElPDFDocument : TSBControlBase
    {
        /// <summary>
        /// Signature type codes stored in Entry.FSignatureType and passed to the security handler's
        /// property loaders; Unknown is used when the first signature reference has an unrecognised
        /// transform method.
        /// </summary>
        private const short SignatureTypeDocument = 1;
        private const short SignatureTypeMDP = 2;
        private const short SignatureTypeTimestamp = 3;
        private const short SignatureTypeUsageRights = 4;
        private const short SignatureTypeUnknown = 255;

        /// <summary>
        /// Transform method codes compared with FTransformMethod of the signature reference
        /// entries; Custom is grouped with RFC3161 and classified as a timestamp.
        /// </summary>
        private const short TransformMethodDocMDP = 1;
        private const short TransformMethodRFC3161 = 2;
        private const short TransformMethodFieldMDP = 3;
        private const short TransformMethodUR = 4;
        private const short TransformMethodCustom = 5;

        /// <summary>
        /// Values compared with FDecryptionMode: Full decrypts streams eagerly, and PDF3 keeps the
        /// trailer's Encrypt entry and skips XrefAdd on decrypted objects.
        /// </summary>
        private const short DecryptionModeFull = 0;
        private const short DecryptionModePDF3 = 2;

        /// <summary>
        /// Fills Entry from a signature dictionary and its widget, searching the form for the
        /// widget when none is given. It throws EElPDFDocumentError when Contents is not a string,
        /// or when ByteRange has an odd count or non-numeric items. The finally block releases the
        /// local strings and byte arrays on every path.
        /// </summary>
        protected internal void ExtractSignatureInformation(TElPDFDictionary Dictionary, TElPDFDictionary SigWidget, TElPDFSignature Entry)
        {
            string type = default(string), filter = default(string), subFilter = default(string);
            byte[] name = default(byte[]), reason = default(byte[]), location = default(byte[]), contactInfo = default(byte[]), contents = default(byte[]), cert = default(byte[]);
            
            // Context object carrying the signature dictionary and this document; it is passed by
            // ref to ReadSignatureReferences, FindSignatureFieldInForm and MapPermissionLevel.
            var sigContext = new adz();
            sigContext.Dictionary = Dictionary;
            sigContext.gwl = this;
            try 
            {
                type = SBPDFCore.__Global.GetNameObjectFromDictionary(sigContext.Dictionary, "Type", "Sig");
                filter = SBPDFCore.__Global.GetNameObjectFromDictionary(sigContext.Dictionary, "Filter", "", true);
                subFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(sigContext.Dictionary, "SubFilter", "");
                
                contents = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "Contents", true);
                // Contents is fetched again as an object so the entry keeps the string object
                // itself rather than only its bytes; a reference is followed one level to the
                // object it points at.
                TElPDFObject obj = sigContext.Dictionary.GetItemByName("Contents");
                if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                    obj = (obj as TElPDFRef).Obj.Obj;
                if (obj is TElPDFString)
                    Entry.FContentsObj = (obj as TElPDFString);
                else
                    throw new EElPDFDocumentError(721186, "Invalid signature information");             
                
                // The array-form Cert lookup is tried only when Cert is absent or empty as a
                // string, and its flag argument is true only for this subfilter.
                bool isPKCS1withSHA1 = (subFilter == "adbe.x509.rsa_sha1");
                cert = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "Cert", false);
                if ((cert == null) || (cert.Length == 0)) {
                    SBPDFCore.__Global.GetArrayObjectFromDictionary(sigContext.Dictionary, "Cert", isPKCS1withSHA1);
                }

                // ByteRange is checked further down, after the widget and metadata have been read.
                TElPDFArray byteRange = SBPDFCore.__Global.GetArrayObjectFromDictionary(sigContext.Dictionary, "ByteRange", true);

                obj = sigContext.Dictionary.GetItemByName("Reference");
                if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                    obj = (obj as TElPDFRef).Obj.Obj;
                if (obj is TElPDFArray)
                    ReadSignatureReferences(ref sigContext, obj as TElPDFArray, Entry);

                // When no widget is given, it is searched for in the form; it may still be null
                // afterwards, and later steps then keep their defaults.
                if (SigWidget == null)
                    SigWidget = FindSignatureFieldInForm(ref sigContext);
                
                // Classification looks only at the first reference entry. No entries gives
                // Document, FieldMDP or DocMDP gives MDP, RFC3161 or Custom gives Timestamp, UR
                // gives UsageRights, and anything else gives Unknown. For example, entries [UR,
                // DocMDP] are classified as usage rights.
                short transformType;
                if (Entry.SigRefEntryCount == 0)
                    transformType = SignatureTypeDocument;
                else if ((Entry.get_SigRefEntries(0).FTransformMethod == TransformMethodFieldMDP) || (Entry.get_SigRefEntries(0).FTransformMethod == TransformMethodDocMDP))
                    transformType = SignatureTypeMDP;
                else if ((Entry.get_SigRefEntries(0).FTransformMethod == TransformMethodRFC3161) || (Entry.get_SigRefEntries(0).FTransformMethod == TransformMethodCustom))
                    transformType = SignatureTypeTimestamp;
                else if (Entry.get_SigRefEntries(0).FTransformMethod == TransformMethodUR)
                    transformType = SignatureTypeUsageRights;
                else transformType = SignatureTypeUnknown;

                Entry.FExplicitElementSignature = false;
                // Refines an MDP signature by recording the last FieldMDP index in idx and the
                // last DocMDP index in idx2. Only FieldMDP entries with no DocMDP entry make it an
                // explicit-element signature, which is then demoted to Document. For example,
                // [FieldMDP] gives idx=0 and idx2=-1, so the signature becomes a Document
                // signature; [DocMDP, FieldMDP] stays MDP.
                if (transformType == SignatureTypeMDP) 
                {
                    int idx = -1, idx2 = -1;                    

                    for (int i = 0; i <= Entry.SigRefEntryCount-1; i++)
                    {
                        if (Entry.get_SigRefEntries(i).FTransformMethod == TransformMethodFieldMDP)
                            idx = i;
                        else if (Entry.get_SigRefEntries(i).FTransformMethod == TransformMethodDocMDP)
                            idx2 = i;
                    }
                    if ((idx >= 0) && (idx2 == -1))
                    {
                        Entry.FExplicitElementSignature = true;
                        Entry.FExplicitElement = Entry.get_SigRefEntries(idx).FData;
                        Entry.LockAction = Entry.get_SigRefEntries(idx).FieldMDPAction;
                        // Copies the field names through Text, so the entry's list receives the
                        // lines and is not replaced by the reference entry's list object.
                        Entry.LockFields.Text = Entry.get_SigRefEntries(idx).FieldMDPFields.Text; 
                        transformType = SignatureTypeDocument;

                        if (SigWidget != null) 
                        {
                            obj = SigWidget.GetItemByName("Lock");
                            if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                                obj = (obj as TElPDFRef).Obj.Obj;
                            // The widget's Lock dictionary supplies P, which defaults to 3 when
                            // missing; the value is mapped into LockAllowedChanges. Without a Lock
                            // dictionary, LockAllowedChanges is left untouched.
                            if (obj is TElPDFDictionary)
                                Entry.LockAllowedChanges = MapPermissionLevel(ref sigContext,
                                    SBPDFCore.__Global.GetIntObjectFromDictionary(obj as
                                    TElPDFDictionary, "P", 3));
                        }
                    }
                }
                
                SBPDFCore.__Global.GetArrayObjectFromDictionary(sigContext.Dictionary, "Changes", false); 
                name = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "Name", false);
                // The M string is decoded as a text string first, and the result is parsed as a
                // PDF date.
                Entry.FSigningTime = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "M", false)));
                location = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "Location", false);
                reason = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "Reason", false);
                contactInfo = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, "ContactInfo", false);
                // Custom data is read under the key held in FSignatureCustomDataName, so a
                // different name changes which entry is picked up.
                Entry.CustomData = SBPDFCore.__Global.GetStringObjectFromDictionary(sigContext.Dictionary, FSignatureCustomDataName, false);
                SBPDFCore.__Global.GetIntObjectFromDictionary(sigContext.Dictionary, "R", 0);
                SBPDFCore.__Global.GetIntObjectFromDictionary(sigContext.Dictionary, "V", 0);

                TElPDFDictionary buildInfo =
                    SBPDFCore.__Global.GetDictionaryObjectFromDictionary(sigContext.Dictionary,
                    "Prop_Build");
                SBPDFCore.__Global.GetIntObjectFromDictionary(sigContext.Dictionary, "Prop_AuthTime", 0);
                SBPDFCore.__Global.GetNameObjectFromDictionary(sigContext.Dictionary, "Prop_AuthType", "");
 
                // Without a widget, the entry ends up on page -1 and marked invisible.
                int pageNo = -1;
                bool invisible = true;
                if (SigWidget != null) 
                {
                    TElPDFDictionary apDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(SigWidget, "AP");
                    // A widget without an appearance dictionary (AP) counts as invisible.
                    invisible = (apDict == null);
                    TElPDFDictionary pageObj = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(SigWidget, "P");
                    // The page number is the index of the FPageInfos entry whose page dictionary
                    // is the same object as the widget's P. FPageInfos must therefore be filled
                    // before this runs, or the page number stays -1.
                    for (int i = 0; i <= FPageInfos.Count-1; i++)
                    {
                        if (((FPageInfos[i] as TElPDFPageInfo).FPageObj) == pageObj)
                        {
                            pageNo = i;
                            break;
                        }
                    }
                    TElPDFArray rect = SBPDFCore.__Global.GetArrayObjectFromDictionary(SigWidget, "Rect");
                    // Rect must hold exactly four numeric items, which are truncated to int. For
                    // example, Rect [100 200 300 250] gives OffsetX 100, OffsetY 200, Width 200
                    // and Height 50. A zero width or height marks the signature invisible even
                    // when AP exists.
                    if ((rect != null) && (rect.Count == 4) && (rect[0] is TElPDFReal) &&
                         (rect[1] is TElPDFReal) && (rect[2] is TElPDFReal) && (rect[3] is TElPDFReal))
                    {
                        Entry.WidgetProps.AutoSize = false;
                        Entry.WidgetProps.AutoPos = false;
                        Entry.WidgetProps.OffsetX = (int)((rect[0] as TElPDFReal).IntValue);
                        Entry.WidgetProps.OffsetY = (int)((rect[1] as TElPDFReal).IntValue);
                        Entry.WidgetProps.Width = (int)((rect[2] as TElPDFReal).IntValue - Entry.WidgetProps.OffsetX);
                        Entry.WidgetProps.Height = (int)((rect[3] as TElPDFReal).IntValue -
                            Entry.WidgetProps.OffsetY);
                        if ((Entry.WidgetProps.Width == 0) || (Entry.WidgetProps.Height == 0))
                            invisible = true;

                    }
                }

                // The byte strings read earlier are decoded to text here, before the finally block
                // releases them.
                Entry.FAuthorName = SBPDFCore.__Global.DecodeTextString(name);
                Entry.FContactInfo = SBPDFCore.__Global.DecodeTextString(contactInfo);
                Entry.FLocation = SBPDFCore.__Global.DecodeTextString(location);
                Entry.FReason = SBPDFCore.__Global.DecodeTextString(reason);
                Entry.FSignatureType = transformType;
                Entry.FInvisible = invisible;
                Entry.Page = pageNo;
                if (buildInfo != null)
                    Entry.BuildProperties.LoadFromDict(buildInfo);

                // ByteRange holds pairs of start and length. For example, [0 840 960 240] adds the
                // ranges (0,840) and (960,240); an odd count or a non-numeric item throws.
                if (byteRange.Count % 2 != 0)
                    throw new EElPDFDocumentError(721186, "Invalid signature information"); 
                for (int i = 0; i <= byteRange.Count-1; i+= 2)
                 {
                    TElPDFObject start = byteRange[i], len = byteRange[i+1];
                    if (!(start is TElPDFReal) || !(len is TElPDFReal))
                        throw new EElPDFDocumentError(721186, "Invalid signature information");
                    Entry.AddByteRange((int)((start as TElPDFReal).IntValue), (int)((len as TElPDFReal).IntValue));
                }

                // A signature security handler is chosen from filter and subfilter only when
                // activation is enabled. A chosen handler is also recorded in
                // FActivatedSecurityHandlers. An exception rethrows if DefaultExceptionHandler
                // returns true; otherwise the entry gets no handler.
                if (FActivateSecurityHandlers)
                {
                    TElPDFSecurityHandler handler;
                    try 
                    {
                        handler = __Global.GetSignatureSecurityHandler(filter, subFilter);
                        if (handler != null)
                            FActivatedSecurityHandlers.Add(handler);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            throw;
                        handler = null;
                    }
                    Entry.Handler = handler;
                    if (handler != null)
                    {
                        // The handler gets its document before the base and then the custom
                        // signature properties are loaded with the computed type. Failures while
                        // loading are swallowed unless DefaultExceptionHandler asks for a rethrow.
                        handler.FDocument = this;
                        try 
                        {
                            handler.LoadBaseSignatureProps(sigContext.Dictionary, transformType);
                            handler.LoadCustomSignatureProps(sigContext.Dictionary, transformType);
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                throw;
                            /*ignore errors*/
                        }
                    }
                }
                else
                    Entry.Handler = null;
            }
            finally 
            {
                // Runs on success and on the throws above, so no local buffer outlives the call.
                ReleaseString(ref  type);
                ReleaseString(ref  filter);
                ReleaseString(ref  subFilter);

                ReleaseArray(ref  contents);
                ReleaseArray(ref  name);
                ReleaseArray(ref  location);
                ReleaseArray(ref  reason);
                ReleaseArray(ref  contactInfo);
                ReleaseArray(ref  cert);
            }
        }

        /// <summary>
        /// Rebuilds FDocumentRequirements from the document requirements array; nothing is added
        /// when the array is absent. Each dictionary item with a non-empty S name becomes a
        /// requirement. Each dictionary in that item's RH array becomes a handler holding its S
        /// name and its decoded Script string. Non-dictionary items are skipped, and references are
        /// followed one level.
        /// </summary>
        protected internal void ExtractRequirementsInformation()
        {
            ClearDocumentRequirements();
            TElPDFArray arr = GetDocumentRequirementsArray();
            if (arr == null)
                return;

            string type = null;

            try 
            {
                for (int i = 0; i <= arr.Count-1; i++)
                {
                    TElPDFObject obj = arr[i];
                    if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj!= null))
                        obj = (obj as TElPDFRef).Obj.Obj;
                    if (obj is TElPDFDictionary) 
                    {
                        
                        type = SBPDFCore.__Global.GetNameObjectFromDictionary(obj as TElPDFDictionary, "S", "");
                        if (!string.IsNullOrEmpty(type))
                        {
                            TElPDFRequirement req = new TElPDFRequirement();
                            req.FReqType = type;
                            FDocumentRequirements.Add(req);
                            TElPDFArray arr2 = SBPDFCore.__Global.GetArrayObjectFromDictionary(obj as TElPDFDictionary, "RH");
                            if (arr2 != null)
                            {
                                for (int j = 0; j <= arr2.Count-1; j++)
                                {
                                    // obj is reused for the handler entries because the
                                    // requirement dictionary is no longer needed once its RH array
                                    // has been fetched.
                                    obj = arr2[j];
                                    if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                                        obj = (obj as TElPDFRef).Obj.Obj;
                                    if (obj is TElPDFDictionary) 
                                    {
                                        TElPDFRequirementHandler handler = new TElPDFRequirementHandler();
                                        handler.FHandlerType = SBPDFCore.__Global.GetNameObjectFromDictionary(obj as
                                            TElPDFDictionary, "S", "");
                                        handler.FScriptName = SBPDFCore.__Global.DecodeTextString(
                                            SBPDFCore.__Global.GetStringObjectFromDictionary(obj as
                                            TElPDFDictionary, "Script", false));
                                        req.FReqHandlers.Add(handler);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                ReleaseString(ref  type);
            }
        }

        /// <summary>
        /// Flattens the page tree into FPageInfos, in tree order. Each page's size, rotation and
        /// boxes are resolved through inherited values. A missing catalog or Pages dictionary
        /// leaves the list empty.
        /// </summary>
        protected internal void ExtractPagesInformation()
        {
            ClearPageInfos();
            TElPDFDictionary catalog = GetDocumentCatalog();
            if (catalog == null)
                return;
            TElPDFObject obj = catalog.GetItemByName("Pages");
            if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                obj = (obj as TElPDFRef).Obj.Obj;
            if (!(obj is TElPDFDictionary))
                return;

            // Work list seeded with the root Pages node. A Pages node is replaced in place by its
            // kids, so only leaf pages remain when the loop ends.
            var queue = new ArrayList();

            string type = null;

            try 
            {
                queue.Add(obj);
                int i = 0;
                while (i < queue.Count)
                {
                    TElPDFDictionary page_obj = queue[i] as TElPDFDictionary;
                    // Type defaults to Pages, so a node without Type is expanded like an
                    // intermediate node; if it has no Kids array, it is simply dropped.
                    type = SBPDFCore.__Global.GetNameObjectFromDictionary(page_obj, "Type", "Pages");

                    if (CompareStr(type, "Pages") == 0)
                    {
                        obj = SBPDFCore.__Global.GetArrayObjectFromDictionary(page_obj, "Kids");

                        if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                            obj = (obj as TElPDFRef).Obj.Obj;

                        if (obj is TElPDFArray)
                        {
                            // Kids are inserted right after the current node, in order, and the
                            // node is then removed without advancing i, so its first kid is
                            // examined next. For example, [root] becomes [A, p3] and then [p1, p2,
                            // p3] when A is a Pages node with kids p1 and p2.
                            int k = i + 1;
                            for (int j = 0; j <= (obj as TElPDFArray).Count-1; j++)
                            {
                                TElPDFObject pageEntry = (obj as TElPDFArray)[j];
                                if ((pageEntry is TElPDFRef) && ((pageEntry as TElPDFRef).Obj != null))
                                    pageEntry = (pageEntry as TElPDFRef).Obj.Obj;
                                // Only dictionaries are queued, so the later cast to
                                // TElPDFDictionary never yields null for a queued item.
                                if (pageEntry is TElPDFDictionary) 
                                {
                                    queue.Insert(k, pageEntry);
                                    k++;
                                }
                            }
                        }
                        queue.RemoveAt(i);						
                    }
                    else i++;
                }

                for (int j = 0; j <= queue.Count-1; j++)
                {
                    TElPDFPageInfo info = new TElPDFPageInfo();
                    info.FPageObj = queue[j] as TElPDFDictionary;
                    // The inheritance walk starts at the page dictionary itself.
                    obj = queue[j] as TElPDFObject;
                    TElPDFArray mediaBox = null;
                    TElPDFArray cropBox = null;
                    int rotate = 0;
                    bool rotateSet = false;

                    // UserUnit defaults to 1 when the page does not set it; it is read only from
                    // the page, not from its ancestors.
                    info.FUserUnit = SBPDFCore.__Global.GetRealObjectFromDictionary(info.FPageObj, "UserUnit", 1);

                    // Walks up through Parent links until a node supplies MediaBox, since page
                    // boxes are inheritable; the walk stops at the first MediaBox or at a node
                    // whose Type is neither "Page" nor "Pages". CropBox and Rotate are taken from
                    // the nearest node that supplies them.
                    while (obj != null) 
                    {
                        if (obj is TElPDFDictionary) 
                        {
                            type = SBPDFCore.__Global.GetNameObjectFromDictionary(obj as TElPDFDictionary,
                                "Type", "");
                            mediaBox = SBPDFCore.__Global.GetArrayObjectFromDictionary(obj as TElPDFDictionary,
                                "MediaBox");
                            if (cropBox == null)
                                cropBox = SBPDFCore.__Global.GetArrayObjectFromDictionary(obj as TElPDFDictionary,
                                    "CropBox");
                            if (!rotateSet && ((obj as TElPDFDictionary).GetItemByName("Rotate") != null))
                            {
                                rotate = SBPDFCore.__Global.GetIntObjectFromDictionary(obj as TElPDFDictionary,
                                    "Rotate", 0);
                                rotateSet = true;
                            }
                            if (mediaBox != null)
                                break;

                            if ((CompareStr(type, "Page") == 0) || (CompareStr(type, "Pages") == 0))
                                obj = (obj as TElPDFDictionary).GetItemByName("Parent");
                            else
                                break;
                        }
                        else if ((obj is TElPDFRef) && ((obj as TElPDFRef).Obj != null))
                            obj = (obj as TElPDFRef).Obj.Obj;
                        else break;
                    }
                                
                    // Normalises rotation to the range 0..359. For example, -90 % 360 is -90 and
                    // becomes 270 after adding 360, and 450 becomes 90.
                    rotate %= 360;
                    if (rotate < 0)
                        rotate+= 360;

                    // MediaBox must hold four numeric items. The width and height use the
                    // truncated ints with Abs, so reversed corners still give positive sizes; for
                    // example, [0 0 612 792] gives 612 by 792. FRotate is set only when the
                    // MediaBox is valid.
                    if ((mediaBox != null) && (mediaBox.Count == 4)) 
                    {
                        if ((mediaBox[0] is TElPDFReal) && (mediaBox[1] is TElPDFReal)  && 
                             (mediaBox[2] is TElPDFReal) && (mediaBox[3] is TElPDFReal))
                        {
                            info.FMediaLLX = (mediaBox[0] as TElPDFReal).RealValue;
                            info.FMediaLLY = (mediaBox[1] as TElPDFReal).RealValue;
                            info.FMediaURX = (mediaBox[2] as TElPDFReal).RealValue;
                            info.FMediaURY = (mediaBox[3] as TElPDFReal).RealValue;
                            info.FWidth = (int)Math.Abs(((mediaBox[2] as TElPDFReal).IntValue - 
                                (mediaBox[0] as TElPDFReal).IntValue));
                            info.FHeight = (int)Math.Abs(((mediaBox[3] as TElPDFReal).IntValue - 
                                (mediaBox[1] as TElPDFReal).IntValue));
                            info.FRotate = rotate;
                        }
                    }

                    // Only the real values of the crop box are stored; with no valid CropBox, the
                    // crop fields stay at their defaults.
                    if ((cropBox != null) && (cropBox.Count == 4)) 
                    {
                        if ((cropBox[0] is TElPDFReal) && (cropBox[1] is TElPDFReal)  && 
                            (cropBox[2] is TElPDFReal) && (cropBox[3] is TElPDFReal))
                        {
                            info.FCropLLX = (cropBox[0] as TElPDFReal).RealValue;
                            info.FCropLLY = (cropBox[1] as TElPDFReal).RealValue;
                            info.FCropURX = (cropBox[2] as TElPDFReal).RealValue;
                            info.FCropURY = (cropBox[3] as TElPDFReal).RealValue;
                        }
                    }

                    FPageInfos.Add(info);
                }
            }
            finally
            {
                // The queue goes through an object variable because FreeAndNil takes an object by
                // reference.
                object o = queue;
                FreeAndNil(ref  o);
                queue =  (ArrayList)o;
                ReleaseString(ref  type);
            }
        }
    
        /// <summary>
        /// Decrypts the whole loaded file in place with FHandler. It requires an encrypted
        /// document, no performed signature update and an encryption-capable handler, and throws
        /// otherwise. Afterwards the document counts as decrypted.
        /// </summary>
        protected internal void InternalDecrypt()
        {
            if (!Encrypted)
                throw new EElPDFDocumentError(721166, "Document is not encrypted");

            if (FSignatureUpdatePerformed)
                throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");

            if ((FHandler == null)||!(FHandler.IsEncryptionHandler()))
                throw new EElPDFDocumentError(721154, "Security handler not found");


            // Existing decrypt-stream handlers are cleared first, so only DecryptCallback is
            // attached to the file.
            FPDFFile.FOnDecryptStream = null;
            FPDFFile.OnDecryptStream += DecryptCallback;
            // Full mode decrypts strings and streams now; other modes decrypt only strings now and
            // leave streams to the file's stream callback. The enumeration in decryption mode
            // detaches that callback, so it is attached again here, once.
            if (FDecryptionMode == DecryptionModeFull)
                EnumerateStringsAndStreams(DecryptCallback, true, true, 0, false, null, true);
            else 
            {
                EnumerateStringsAndStreams(DecryptCallback, true, false, 0, false, null, true);
                FPDFFile.OnDecryptStream+= DecryptCallback;
            }
            // Every mode except PDF3 removes the Encrypt entry from the trailer and frees the
            // referenced indirect object from the cross-reference table.
            if (FDecryptionMode != DecryptionModePDF3) 
            {
                /* cleanup */
                TElPDFObject ed = FPDFFile.Trailer.GetItemByName("Encrypt");

                if (ed != null)
                {
                    FPDFFile.Trailer.Remove(ed);
                    if ((ed is TElPDFRef) && ((ed as TElPDFRef).Obj !=null))
                        ((ed as TElPDFRef).Obj).XrefFree();
                }
            }

            FEncrypted = false;
            FDecrypted = true;
            // Records the number of root objects present when decryption finished.
            FDecryptedObjectsCount = (int)DocumentRoot.Count;
        }

        /// <summary>
        /// Encrypts every string and stream with FHandler, then appends the encryption dictionary
        /// as a new indirect object referenced from the trailer's Encrypt key. It throws when the
        /// document is already encrypted or when no encryption-capable handler is set.
        /// </summary>
        protected internal void InternalEncrypt()
        {
            if (Encrypted)
                throw new EElPDFDocumentError(721168, "Cannot encrypt encrypted document");

            if ((FHandler == null)||!(FHandler.IsEncryptionHandler()))
                throw new EElPDFDocumentError(721154, "Security handler not found");

            RefreshAttachedFiles();

            // The handler is initialised with the file before any object is encrypted.
            FHandler.InitializeEncryption(FPDFFile);

            EnumerateStringsAndStreams(EncryptCallback, true, true, 0, false, null, false);

            // The encryption dictionary is formatted with CRLF separators, and
            // SaveEncryptionInformation fills it.
            var encryptInfo = new TElPDFDictionary(FPDFFile);
            encryptInfo.Between = CRLFByteArray;
            encryptInfo.After = CRLFByteArray;

            SaveEncryptionInformation(encryptInfo);

            // The new object number is FLastObjectNum + 1, and FLastObjectNum is raised only at
            // the end, so the indirect object and the reference agree. For example, 41 gives
            // object 42, an object count of 43, and a final FLastObjectNum of 42.
            var indirect = new TElPDFIndirect(FPDFFile);			
            indirect.Obj = encryptInfo;
            indirect.ObjNumber = FLastObjectNum + 1;
            indirect.GenNumber  = 0;
            FPDFFile.Add(indirect);

            var reff = new TElPDFRef(FPDFFile);
            reff.Between = BytesOfString(" ");
            reff.SetNumbers(FLastObjectNum + 1, 0);

            // Trailer rendering is switched on so the added Encrypt entry is written out.
            FPDFFile.Trailer.Render = true;
            FPDFFile.Trailer.Add(BytesOfString("Encrypt"), reff);
            SetObjectCount(FLastObjectNum + 2);

            FLastObjectNum++;
        }

        /// <summary>
        /// Writes the handler's encryption properties into Dictionary, custom properties first and
        /// base properties second; without a handler it does nothing.
        /// </summary>
        protected internal void SaveEncryptionInformation(TElPDFDictionary Dictionary)
        {
            if (FHandler == null)
                return;

            Dictionary.Render = true;
            Dictionary.Between = CRLFByteArray;
            FHandler.SaveCustomEncryptionProps(Dictionary);
            FHandler.SaveBaseEncryptionProps(Dictionary);
        }

        protected internal void EncodeFilterStack(TElStringList Filters, TElPDFObject Obj) {}

        /// <summary>
        /// Decodes a stream's bytes through Filters in list order, each filter reading the previous
        /// filter's output, and stores the result back on the stream. A non-stream object throws
        /// EElPDFDocumentError. Null contents count as length 0.
        /// </summary>
        protected internal void DecodeFilterStack(TElStringList Filters, TElPDFObject Obj)
        {
            byte[] dest = null;
            byte[] decodedParams = null;
            try
            {
                if (Obj is TElPDFStream)
                {
                    var contents = (Obj as TElPDFStream).Stream;
                    var handlers = new ArrayList();
                    try 
                    {
                        for (int i = 0; i <= Filters.Count-1; i++)
                        {
                            // Each filter handler loads its parameters from the stream dictionary
                            // before decoding begins.
                            var handler = __Global.GetEncodingHandler(Filters[i]);
                            handler.LoadCustomEncodingProps((Obj as TElPDFStream).Dict);
                            handler.BeginDecode();
                            int poutl = 0;
                            decodedParams = EmptyArray();
                            // A sizing pass into an empty buffer only sets poutl to the needed
                            // output length.
                            handler.DecodeBlock(contents, 0, (contents == null ? 0 : contents.Length), ref  decodedParams, 0, ref  poutl);
                            SetLength(ref  dest, poutl);
                            // The real pass decodes into dest, now sized to poutl; a false result
                            // throws an internal error.
                            if (!handler.DecodeBlock(contents, 0, (contents == null ? 0 : contents.Length), ref  dest, 0, ref  poutl))
                                throw new EElPDFDocumentError(720897, "Internal error {0}", "ElPDFDocument.DecodeFilterStack.1");
                            
                            SetLength(ref  contents, poutl);
                            SBMove(dest, 0, contents, 0, poutl);
                            int offset = poutl;

                            // The same sizing-then-filling pattern is used for EndDecode's
                            // trailing bytes. For example, 100 decoded bytes plus 4 flushed bytes
                            // give 104 bytes for the next filter.
                            poutl = 0;
                            decodedParams = EmptyArray();
                            handler.EndDecode(ref decodedParams, 0, ref poutl);
                            SetLength(ref  dest, poutl);
                            if (!handler.EndDecode(ref  dest, 0, ref  poutl))
                                throw new EElPDFDocumentError(720897, "Internal error {0}", "ElPDFDocument.DecodeFilterStack.2");

                            // Offset is the decoded length, so bytes flushed by EndDecode are
                            // appended to the decoded block.
                            SetLength(ref  contents, (offset + poutl));
                            SBMove(dest, 0, contents, offset, poutl);
                        }

                        (Obj as TElPDFStream).Stream = contents;
                    }
                    finally
                    {
                        // Frees every handler left in the handlers list, then the list itself,
                        // even when decoding throws.
                        for (int i = 0; i <= handlers.Count-1; i++)
                        {
                            (handlers[i] as TElPDFEncodingHandler).Free();
                            handlers[i] = null;
                        }
                        object o = handlers;
                        FreeAndNil(ref  o);
                        handlers =  (ArrayList)o;
                    }
                }
                else 
                    throw new EElPDFDocumentError(721183, "Cannot decode object {0}", Obj.GetType().Name);
            }
            finally
            {
                // Both scratch buffers are released on every path, including errors.
                ReleaseArray(ref  dest);
                ReleaseArray(ref  decodedParams);
            }
        }

        /// <summary>
        /// Replaces the file's contents by parsing Stream. Progress is forwarded only while
        /// loading, and the progress handler is cleared in the finally block even if Load throws.
        /// </summary>
        protected internal void LoadFromStream(Stream Stream, int Count = 0)
        {
            FPDFFile.Clear(true);
            FPDFFile.Stream = Stream;
            FPDFFile.OnProgress += HandlePDFFileProgress;
            try
            {
                FPDFFile.Load();
            }
            finally
            {
                FPDFFile.FOnProgress = null;
            }

            // Objects packed in object streams cannot be parsed until their stream is decrypted,
            // so such files are decrypted before file and signature information is extracted.
            // FOnDecryptionInfoNeeded is raised after the security information is read and before
            // InternalDecrypt.
            if (FPDFFile.Encrypted && FPDFFile.ContainsObjectStreams)
            {
                ExtractSecurityInformation(true);
                if (FOnDecryptionInfoNeeded != null)
                    FOnDecryptionInfoNeeded(this);
                InternalDecrypt();
                ExtractFileInformation();
                ExtractFileSignatureInformation();
            }
            else
            {
                // Files without object streams are read as is, and decryption is not started here.
                ExtractFileInformation();
                ExtractSecurityInformation(true);
            }
        }

        /// <summary>
        /// Decrypts one string or stream with FHandler and returns true. Unless the mode is PDF3,
        /// it marks an indirect parent with XrefAdd. Without a handler, or for any other object
        /// type, it returns false and changes nothing.
        /// </summary>
        protected internal bool DecryptCallback(TElPDFObject Obj)
        {
            bool result = true;
            if (Obj is TElPDFStream)
            {
                if (FHandler != null)
                {
                    FHandler.DecryptObject(Obj);
                    if ((((Obj as TElPDFStream).Parent is TElPDFIndirect)) && (FDecryptionMode != DecryptionModePDF3))
                        ((Obj as TElPDFStream).Parent as TElPDFIndirect).XrefAdd();
                }
                else
                    result = false;
            }
            else if (Obj is TElPDFString)
            {
                if (FHandler != null)
                {
                    FHandler.DecryptObject(Obj);
                    if ((((Obj as TElPDFString).Parent is TElPDFIndirect)) && (FDecryptionMode != DecryptionModePDF3))
                        ((Obj as TElPDFString).Parent as TElPDFIndirect).XrefAdd();
                }
                else
                    result = false;
            }
            else
                result = false;

            return result;
        }

        /// <summary>
        /// Same as DecryptCallback but encrypts, and an indirect parent is always marked with
        /// XrefAdd, with no mode check.
        /// </summary>
        protected internal bool EncryptCallback(TElPDFObject Obj)
        {
            bool result = true;
            if (Obj is TElPDFStream)
            {
                if (FHandler != null)
                {
                    FHandler.EncryptObject(Obj);
                    if (((Obj as TElPDFStream).Parent is TElPDFIndirect)) 
                        ((Obj as TElPDFStream).Parent as TElPDFIndirect).XrefAdd();
                }
                else
                    result = false;
            }
            else if (Obj is TElPDFString)
            {
                if (FHandler != null)
                {
                    FHandler.EncryptObject(Obj);
                    if (((Obj as TElPDFString).Parent is TElPDFIndirect))
                        ((Obj as TElPDFString).Parent as TElPDFIndirect).XrefAdd();
                }
                else
                    result = false;
            }
            else 
                result = false;

            return result;
        }
    }    
}
