/*
 * Holds the constants for ASiC containers (signature form, type and validity aliases, error codes,
 * option bits, entry names, MIME types, namespaces and message texts), a few helpers for choosing
 * a signature method and resolving part URIs, and the classes behind a manifest in the
 * OpenDocument manifest namespace. TElOpenDocumentXMLManifest owns a list of
 * TElOpenDocumentXMLManifestFileEntry objects, and both read and write their data as namespaced
 * attributes through LoadFromXML and SaveToXML. A modified flag in the shared base
 * TElOpenDocumentXMLElement is set by entry setters and by list changes, and the manifest rolls it
 * up from its entries. A lookup by path resolves both sides against "/" with
 * ResolveRelativePartURI and compares them with ComparePartURI. TElASiCHashingUnit hashes zip
 * entry data as it streams through and stores the digest in a TElASiCEntryHashInfo, which must be
 * assigned before processing starts.
 */
using System;

namespace SBASiCContainer {
  public static partial class __Global  {
    /// <summary>
    /// These unprefixed aliases repeat the enum members, so callers can name a signature form, type
    /// or validity state through __Global without writing the enum type.
    /// </summary>
    public const TSBASiCSignatureForm asfUnknown = TSBASiCSignatureForm.asfUnknown;
    public const TSBASiCSignatureForm asfSimple = TSBASiCSignatureForm.asfSimple;
    public const TSBASiCSignatureForm asfExtended = TSBASiCSignatureForm.asfExtended;
    public const TSBASiCSignatureType astTimestamp = TSBASiCSignatureType.astTimestamp;
    public const TSBASiCSignatureType astCAdES = TSBASiCSignatureType.astCAdES;
    public const TSBASiCSignatureType astXAdES = TSBASiCSignatureType.astXAdES;
    public const TSBASiCSignatureValidity asvUnknown = TSBASiCSignatureValidity.asvUnknown;
    public const TSBASiCSignatureValidity asvInvalidSignature = TSBASiCSignatureValidity.asvInvalidSignature;
    public const TSBASiCSignatureValidity asvInvalidHash = TSBASiCSignatureValidity.asvInvalidHash;
    public const TSBASiCSignatureValidity asvValidSignature = TSBASiCSignatureValidity.asvValidSignature;
    public const TSBASiCSignatureValidity asvValidSignatureAndHash = TSBASiCSignatureValidity.asvValidSignatureAndHash;
    /// <summary>
    /// ERROR_FACILITY_ASIC and SB_ASIC_ERROR_BASE share the value 737280. The specific codes are
    /// base + 1 through base + 4, and the EElASiCError throws in this document pass those same
    /// numbers as literals (737281 to 737284).
    /// </summary>
    public const Int32 ERROR_FACILITY_ASIC = 737280;
    public const Int32 SB_ASIC_ERROR_BASE = 737280;
    public const Int32 SB_ASIC_ERROR_INVALID_XML_ELEMENT = 737281;
    public const Int32 SB_ASIC_ERROR_NO_XML_ELEMENT_PARAMETER = 737282;
    public const Int32 SB_ASIC_ERROR_NO_XML_DOCUMENT_PARAMETER = 737283;
    public const Int32 SB_ASIC_ERROR_INDEX_OUT_OF_BOUNDS = 737284;
    /// <summary>
    /// The option values 1 and 2 are single bits.
    /// </summary>
    public const Int32 aoUseP7MExtensionForExtendedCAdES = 1;
    public const Int32 aoEncodeIRI = 2;
    /// <summary>
    /// Each container form (S and E) has a long extension, a short extension and a MIME type.
    /// </summary>
    public const string ASiCSContainerExtension = @"asics";
    public const string ASiCSContainerExtensionShort = @"scs";
    public const string ASiCSMimeType = @"application/vnd.etsi.asic-s+zip";
    public const string ASiCEContainerExtension = @"asice";
    public const string ASiCEContainerExtensionShort = @"sce";
    public const string ASiCEMimeType = @"application/vnd.etsi.asic-e+zip";
    /// <summary>
    /// These are entry names inside the archive: the META-INF directory, the mimetype entry, and
    /// the fixed timestamp and signature entry names used by the S form.
    /// </summary>
    public const string ASiCMETAINF = @"META-INF";
    public const string ASiCMimeTypeEntry = @"mimetype";
    public const string ASiCSTimestampName = @"timestamp.tst";
    public const string ASiCSCAdESSignature = @"signature.p7s";
    public const string ASiCSXAdESSignature = @"signatures.xml";
    public const string ASiCPKCS7SignatureMimeType = @"application/x-pkcs7-signature";
    public const string ASiCPKCS7SignatureOtherMimeType = @"application/pkcs7-signature";
    public const string ASiCTimestampTokenMimeType = @"application/vnd.etsi.timestamp-token";
    public const string ASiCXAdESSignatureMimeType = @"text/xml";
    public const string ASiCSignaturesNamespace = @"http://uri.etsi.org/02918/v1.2.1#";
    public const string ASiCXMLDSigNamespace = @"http://www.w3.org/2000/09/xmldsig#";
    public const string odfManifestNamespace = @"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
    public const string odfManifestPrefix = @"manifest";
    /// <summary>
    /// These are the message texts for EElASiCError. SASiCIndexOutOfBounds has a {0} placeholder,
    /// which GetFileEntry and Delete fill with the rejected index.
    /// </summary>
    internal const string SInvalidParameter = @"Invalid parameter";
    internal const string SNotImplemented = @"Requested functionality is not implemented";
    internal const string SASiCOnlyOneTimestampAllowed = @"Only one timestamp is allowed in ASiC";
    internal const string SASiCSOnlyOneCAdESSignatureAllowed = @"Only one CAdES signature is allowed in ASiC-S";
    internal const string SASiCSOnlyOneXAdESSignatureAllowed = @"Only one XAdES signature is allowed in ASiC-S";
    internal const string SASiCTimestampEntryAlreadyExists = @"Archive already contains entry with ASiC-S timestamp path";
    internal const string SASiCSCAdESSignatureEntryAlreadyExists = @"Archive already contains entry with ASiC-S CAdES signature path";
    internal const string SASiCSXAdESSignatureEntryAlreadyExists = @"Archive already contains entry with ASiC-S XAdES signature path";
    internal const string SASiCSCanBeUsedOnlyWithSingleDocument = @"ASiC-S can be used only with single document in archive";
    internal const string SNoSignerForCAdESSignatureSpecified = @"No signers for CAdES signature specified";
    internal const string SNoSignatureEntriesForXAdESSignatureSpecified = @"No signature entries for XAdES signature specified";
    internal const string SInvalidMETAINFDirectory = @"Invalid META-INF directory (or not a directory)";
    internal const string SNoTimestampClient = @"Cannot calculate timestamp : no timestamp client";
    internal const string SSigningFailedHashNotCalculated = @"Signing failed : hash is not calculated";
    internal const string STimestampingFailed = @"Timestamping failed";
    internal const string SUnknownMimeType = @"Unknown MIME type";
    internal const string SInvalidSignatureRootElement = @"Invalid signature root element";
    internal const string SInvalidXAdESSignatureMethod = @"Invalid XAdES signature method";
    internal const string SOperationApplicableOnlyToASiCS = @"Operation is applicable only to ASiC-S signature form";
    internal const string SOperationApplicableOnlyToASiCE = @"Operation is applicable only to ASiC-E signature form";
    internal const string SManifestWithoutSignatureIsNotAllowed = @"Manifest without signature reference is not allowed";
    internal const string SInvalidSignatureTypeInManifest = @"Invalid signature type referenced in manifest";
    internal const string SCannotSignASICEWithoutManifest = @"Cannot calculate ASiC-E signature or timestamp without manifest";
    internal const string SInvalidManifestRootElement = @"Invalid ASiC manifest root element";
    internal const string STooManySignatureReferencesInManifest = @"Too many signature references in manifest";
    internal const string SInvalidManifestSignatureReference = @"Invalid signature reference in manifest";
    internal const string SUnknownSignatureMimeType = @"Unknown signature mime type in manifest";
    internal const string SInvalidDataObjectReference = @"Invalid data object reference";
    internal const string SASiCInvalidXMLElement = @"Invalid XML element";
    internal const string SASiCNoXMLDocumentAvailable = @"No XML document available";
    internal const string SASiCNoXMLElementAvailable = @"No XML element available";
    internal const string SASiCIndexOutOfBounds = @"Index out of bounds ({0})";

    /// <summary>
    /// The signature method comes from the certificate's public-key algorithm plus the digest
    /// method mapped from HashAlgorithm. Any exception inside the try is swallowed, including the
    /// one thrown when Certificate is null, and the fixed value 2 is returned instead, so callers
    /// get a value and never an exception.
    /// </summary>
    internal static short ChooseSignatureMethod(SBX509.TElX509Certificate Certificate, Int32 HashAlgorithm)  {
      try {
        return SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, SBXMLSec.__Global.HashAlgorithmToDigestMethod(HashAlgorithm), false);
      }
      catch (Exception) {
        return 2;
      }
      
    }
    
    /// <summary>
    /// The stream is rewound to position 0 so callers can read it straight away. A null Data gives
    /// an empty stream rather than an error. For example, a 5-byte array gives Length 5 and
    /// Position 0.
    /// </summary>
    internal static System.IO.MemoryStream CreateMemoryStream(Byte[] Data)  {
      System.IO.MemoryStream Result = new System.IO.MemoryStream();
      
      if (Data != null)
        Result.Write(Data, 0, Data.Length);
      Result.Position = 0;
      return Result;
    }
    
    /// <summary>
    /// The namespaced attribute is looked up first. If it is missing or empty, the element indexer
    /// is used with the bare local name, so both prefixed and unprefixed manifests load the same
    /// value.
    /// </summary>
    internal static String GetManifestAttribute(SBXMLCore.TElXMLDOMElement Element, String LocalName)  {
      String Result = Element.GetAttributeNS(odfManifestNamespace, LocalName);
      
      if (((Result != null) ? Result.Length : 0) == 0) {
        Result = Element[LocalName];
      }
      
      return Result;
    }

    /// <summary>
    /// Returns true only for ASCII letters, digits and the four marks - . _ ~. Any letter outside
    /// ASCII returns false.
    /// </summary>
    internal static bool is_unreserved(Char c)
    {
      return ((((((c == '-') || (c == '.'))
        || ((c >= '0') && (c <= '9')))
        || ((c >= 'A') && (c <= 'Z')))
        || ((c >= 'a') && (c <= 'z'))) 
        || (c == '_')) 
        || (c == '~'); 
    }

    /// <summary>
    /// Accepts 0-9, A-F and a-f, so hex digits in either case count.
    /// </summary>
    internal static bool is_hexchar(Char c)
    {
      return (((c >= '0') && (c <= '9'))
        || ((c >= 'A') && (c <= 'F'))) 
        || ((c >= 'a') && (c <= 'f')); 
    }
    
    /// <summary>
    /// The IRI is converted to a URI, normalized as a part URI, then converted back, so the
    /// normalization only ever sees the URI form.
    /// </summary>
    internal static String NormalizePartIRI(String IRI)  {
      String Result = SBXMLUtils.__Global.ConvertURIToIRI(NormalizePartURI(SBXMLUtils.__Global.ConvertIRIToURI(IRI)));
      
      return Result;
    }

    /// <summary>
    /// A relative target is joined onto the base with exactly one '/' between them. For example,
    /// base "/" with "a/b.xml" gives "/a/b.xml", and base "/META-INF" with "x" gives "/META-INF/x".
    /// A target starting with '/', or an empty base or target, is passed on unchanged. The result
    /// always goes through NormalizePartURI, even when the target is null.
    /// </summary>
    internal static String ResolveRelativePartURI(String BaseURI, String TargetURI)
    {
      String Result = null;
      if (((((TargetURI != null) ? TargetURI.Length : 0) > 0)
        && (((BaseURI != null) ? BaseURI.Length : 0) > 0))
        && (TargetURI[0] != '/'))
      {
        if ((BaseURI[BaseURI.Length - 1]) == '/')
          Result = BaseURI + TargetURI;
        else
          Result = BaseURI + '/' + TargetURI;
      }
      else
        Result = TargetURI;
      Result = NormalizePartURI(Result);
      return Result; 
    }

    internal static Int32 ComparePartURI(String X, String Y)
    {
      // The result follows String.Compare semantics under the option stored at index 1 of
      // BoolStringCompareOption. A result of 0 means equal, which is the test
      // GetFileEntryByFullPath relies on.
      Int32 Result = String.Compare(X, Y, SBConstants.__Global.BoolStringCompareOption[1]);
      return Result;
    }
  }
}

namespace SBASiCContainer {
  using SBArcZip;
  using SBASiC;
  using SBASiCUtils;
  using SBBaseClasses;
  using SBConstants;
  using SBCustomCertStorage;
  using SBHashFunction;
  using SBLists;
  using SBMath;
  using SBMathUtils;
  using SBRandom;
  using SBSHA;
  using SBSymLib;
  using SBUtils;
  using SBX509;
  using SBXML;
  using SBXMLConsts;
  using SBXMLCore;
  using SBXMLDefs;
  using SBXMLEnc;
  using SBXMLReader;
  using SBXMLSec;
  using SBXMLTransform;
  using SBXMLUtils;
  
  /// <summary>
  /// This is the manifest root element. It owns its file entries: Delete, Clear and Destroy free
  /// them. It also keeps the manifest's version attribute.
  /// </summary>
  public class TElOpenDocumentXMLManifest : TElOpenDocumentXMLElement {
    /// <summary>
    /// Holds only TElOpenDocumentXMLManifestFileEntry objects, which the manifest owns and frees.
    /// </summary>
    protected internal ArrayList FFileEntries;
    
    protected internal String FVersion;
    
    public TElOpenDocumentXMLManifest() {
      FFileEntries = new ArrayList();
    }
    
    protected internal Int32 GetCount()
    {
      Int32 Result = FFileEntries.Count;
      return Result;
    }
    
    /// <summary>
    /// The index must lie in 0..Count-1. Any other index throws EElASiCError with code 737284 and
    /// the index in the message, so this getter never returns null for a bad index.
    /// </summary>
    protected internal TElOpenDocumentXMLManifestFileEntry GetFileEntry(Int32 Index)  {
      TElOpenDocumentXMLManifestFileEntry Result = null;
      if ((Index >= 0) && (Index < Count)) {
        Result = (TElOpenDocumentXMLManifestFileEntry)FFileEntries[Index];
      }
      else {
        throw new EElASiCError(737284, __Global.SASiCIndexOutOfBounds, Index);
      }
      
      return Result;
    }
    
    /// <summary>
    /// The manifest reports modified if its own flag is set or if any entry's flag is set. The scan
    /// stops at the first modified entry.
    /// </summary>
    protected internal override Boolean GetIsModified()  {
      Boolean Result = base.GetIsModified();
      if (Result)
        return Result;
      var LastIndex = FFileEntries.Count - 1;
      for (var i = 0; i <= LastIndex; i++) {
        if ((((TElOpenDocumentXMLManifestFileEntry)FFileEntries[i])).IsModified) {
          Result = true;
          break;
        }
        
      }
      return Result;
    }
    
    /// <summary>
    /// Setting true only marks the manifest itself. Setting false also clears every entry's flag;
    /// without that, a still-modified entry would keep GetIsModified returning true.
    /// </summary>
    protected internal override void SetIsModified(Boolean Value)  {
      base.SetIsModified(Value);
      if (Value)
        return;
      var LastIndex = FFileEntries.Count - 1;
      for (var i = 0; i <= LastIndex; i++) {
        (((TElOpenDocumentXMLManifestFileEntry)FFileEntries[i])).IsModified = false;
      }
    }
    
    /// <summary>
    /// Entries are freed through Clear first. The list goes through FreeAndNil via an object
    /// variable, because a ref argument must match the parameter type exactly, and the result is
    /// then written back to the field.
    /// </summary>
    public override void Destroy()  {
      Clear();
      object Entries = FFileEntries;
      SBUtils.__Global.FreeAndNil(ref Entries);
      FFileEntries = (ArrayList)Entries;
      base.Destroy();
    }
    
    /// <summary>
    /// Returns the index that ArrayList.Add gives, and the manifest takes ownership of the entry. A
    /// null entry is not added and -1 is returned. The manifest's own flag is set in both cases.
    /// </summary>
    public Int32 Add(TElOpenDocumentXMLManifestFileEntry AFileEntry)  {
      Int32 Result = 0;
      if (AFileEntry != null)
        Result = FFileEntries.Add(AFileEntry);
      else
        Result = -1;
      FModified = true;
      return Result;
    }
    
    /// <summary>
    /// Builds a new entry from the two values; its setters already mark that entry as modified
    /// before it is added.
    /// </summary>
    public Int32 Add(String FullPath, String MediaType)  {
      TElOpenDocumentXMLManifestFileEntry AFileEntry = new TElOpenDocumentXMLManifestFileEntry();
      AFileEntry.FullPath = FullPath;
      AFileEntry.MediaType = MediaType;
      return Add(AFileEntry);
    }
    
    /// <summary>
    /// ArrayList.Insert throws ArgumentOutOfRangeException for an index outside 0..Count. The
    /// inserted entry becomes owned by the manifest like any added one.
    /// </summary>
    public void Insert(Int32 Index, TElOpenDocumentXMLManifestFileEntry AFileEntry)  {
      FFileEntries.Insert(Index, AFileEntry);
    }
    
    /// <summary>
    /// The same range check as GetFileEntry applies, so a bad index throws 737284 and leaves the
    /// list unchanged. The entry is freed before it is removed from the list.
    /// </summary>
    public void Delete(Int32 Index)  {
      if ((Index >= 0) && (Index < Count)) {
        (((TElOpenDocumentXMLManifestFileEntry)FFileEntries[Index])).Free();
        FFileEntries.RemoveAt(Index);
      } else {
        throw new EElASiCError(737284, __Global.SASiCIndexOutOfBounds, Index);
      }
      
      FModified = true;
    }
    
    /// <summary>
    /// base.Clear resets the manifest's flag to false. Each entry is freed and its slot nulled
    /// before the list itself is emptied.
    /// </summary>
    public override void Clear()  {
      base.Clear();
      var LastIndex = FFileEntries.Count - 1;
      for (var i = 0; i <= LastIndex; i++) {
        (((TElOpenDocumentXMLManifestFileEntry)FFileEntries[i])).Free();
        FFileEntries[i] = null;
      }
      
      FFileEntries.Clear();
    }
    
    /// <summary>
    /// Both the requested path and each stored FullPath are converted to URI form and resolved
    /// against "/". This way "a.xml" and "/a.xml" both become "/a.xml" before normalization and can
    /// match. The first match is returned; null means no entry matched.
    /// </summary>
    public TElOpenDocumentXMLManifestFileEntry GetFileEntryByFullPath(String FullPath)  {
      TElOpenDocumentXMLManifestFileEntry Result = null;
      String PartURI1 = __Global.ResolveRelativePartURI(@"/", SBXMLUtils.__Global.ConvertIRIToURI(FullPath));
      var LastIndex = FFileEntries.Count - 1;
      for (var i = 0; i <= LastIndex; i++) {
        if (__Global.ComparePartURI(__Global.ResolveRelativePartURI(@"/", SBXMLUtils.__Global.ConvertIRIToURI((((TElOpenDocumentXMLManifestFileEntry)FFileEntries[i])).FullPath)), PartURI1) == 0) {
          Result = (TElOpenDocumentXMLManifestFileEntry)FFileEntries[i];
          break;
        }
        
      }
      SBUtils.__Global.ReleaseString(ref PartURI1);
      return Result;
    }
    
    /// <summary>
    /// Clear runs first, so entries from an earlier load are freed even if this load then throws. A
    /// null element throws 737282. Anything other than a "manifest" element in the manifest
    /// namespace throws 737281.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)  {
      Clear();
      if (Element == null) {
        throw new EElASiCError(737282, __Global.SASiCNoXMLElementAvailable);
      }
      
      if ((!(Element is TElXMLDOMElement) || ((Element).LocalName != @"manifest")) || ((Element).NamespaceURI != __Global.odfManifestNamespace)) {
        throw new EElASiCError(737281, __Global.SASiCInvalidXMLElement);
      }
      
      // Keeps a reference to the source element, which SaveToXML later replaces.
      FXMLElement = Element;
      FVersion = __Global.GetManifestAttribute(Element, @"version");
      // Only element children with local name "file-entry" become entries; text, comments and
      // other elements are skipped. If an entry fails to load, that entry is freed and the
      // exception rethrown, and the entries loaded before it stay in the list.
      for (TElXMLDOMNode xmlChild = Element.FirstChild; xmlChild != null; xmlChild = xmlChild.NextSibling) {
        if (((xmlChild.NodeType == SBXMLDefs.TXMLNodeType.IntXMLElementNode) && ((xmlChild).LocalName == @"file-entry")) && (Element.NamespaceURI == @"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")) {
          TElOpenDocumentXMLManifestFileEntry FileEntry = new TElOpenDocumentXMLManifestFileEntry();
          try {
            FileEntry.LoadFromXML(xmlChild as TElXMLDOMElement);
            FFileEntries.Add(FileEntry);
          }
          catch (Exception) {
            FileEntry.Free();
            throw;
          }
          
        }
        
      }
    }
    
    /// <summary>
    /// Always builds a new "manifest" element in the given document and declares the manifest
    /// prefix on it. The version attribute is written only when it is non-empty. Each entry is then
    /// appended in list order through the formatter. A null Document throws 737283.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)  {
      if (Document == null) {
        throw new EElASiCError(737283, __Global.SASiCNoXMLDocumentAvailable);
      }
      
      TElXMLDOMElement Result = null;
      Result = Document.CreateElementNS(__Global.odfManifestNamespace, @"manifest");
      SBXMLUtils.__Global.AddPrefixes(Result, __Global.odfManifestPrefix, __Global.odfManifestNamespace);
      // From here on, FXMLElement points at the newly created element instead of the one from
      // LoadFromXML.
      FXMLElement = Result;
      if (((FVersion != null) ? FVersion.Length : 0) > 0) {
        Result.SetAttributeNS(__Global.odfManifestNamespace, @"version", FVersion);
      }
      
      var LastIndex = Count - 1;
      for (var i = 0; i <= LastIndex; i++) {
        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)this[i], Document);
      }
      
      return Result;
    }
    
    public String Version
    {
      get
      {
        return FVersion;
      }
      set {
        FVersion = value;
      }
    }
    
    public Int32 Count
    {
      get
      {
        Int32 Result = GetCount();
        return Result;
      }
    }
    
    /// <summary>
    /// The IndexerName attribute exposes this indexer as FileEntries to other .NET languages. Reads
    /// go through GetFileEntry, so out-of-range indexes throw 737284.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("FileEntries")]
    public TElOpenDocumentXMLManifestFileEntry this[Int32 Index]
    {
      get
      {
        TElOpenDocumentXMLManifestFileEntry Result = GetFileEntry(Index);
        return Result;
      }
    }
    
  }

  /// <summary>
  /// This base class adds the modified flag that setters and list operations raise and Clear
  /// resets. IsModified goes through the virtual Get and Set methods so that the manifest can fold
  /// its entries' state into its own.
  /// </summary>
  public abstract class TElOpenDocumentXMLElement : TElXMLCustomElement {
    protected internal Boolean FModified;
    
    protected TElOpenDocumentXMLElement() : base() {
    }
    
    protected internal virtual Boolean GetIsModified()
    {
      Boolean Result = FModified;
      return Result;
    }
    
    protected internal virtual void SetIsModified(Boolean Value)  {
      FModified = Value;
    }
    
    public override void Clear()  {
      base.Clear();
      FModified = false;
    }
    
    public Boolean IsModified
    {
      get
      {
        return GetIsModified();
      }
      set {
        SetIsModified(value);
      }
    }
    
  }
  
}


namespace SBASiCContainer {
  using SBASiC;
  using SBASiCUtils;
  using SBUtils;
  using SBXMLUtils;
  using SBArcZip;
  using SBXMLTransform;
  using SBXMLCore;
  using SBXMLDefs;
  using SBTypes;
  using SBBaseClasses;
  
  /// <summary>
  /// Models one file-entry element: path, media type, optional preferred view mode, size and
  /// version. Every property setter marks the entry as modified.
  /// </summary>
  public class TElOpenDocumentXMLManifestFileEntry : TElOpenDocumentXMLElement {
    protected internal String FFullPath;
    
    protected internal String FMediaType;
    
    protected internal String FPreferredViewMode;
    
    /// <summary>
    /// A size of -1 means "absent". SaveToXML writes the size only when it is 0 or more.
    /// </summary>
    protected internal Int32 FSize;
    
    protected internal String FVersion;
    
    
    /// <summary>
    /// All string fields start as EmptyXMLString and the size starts at -1, the same state Clear
    /// restores.
    /// </summary>
    public TElOpenDocumentXMLManifestFileEntry() {
      FFullPath = SBXMLDefs.__Global.EmptyXMLString;
      FMediaType = SBXMLDefs.__Global.EmptyXMLString;
      FPreferredViewMode = SBXMLDefs.__Global.EmptyXMLString;
      FVersion = SBXMLDefs.__Global.EmptyXMLString;
      FSize = -1;
    }
    
    protected internal void SetFullPath(String Value)  {
      FFullPath = Value;
      FModified = true;
    }
    
    protected internal void SetMediaType(String Value)  {
      FMediaType = Value;
      FModified = true;
    }
    
    protected internal void SetPreferredViewMode(String Value)  {
      FPreferredViewMode = Value;
      FModified = true;
    }
    
    protected internal void SetSize(Int32 Value)  {
      FSize = Value;
      FModified = true;
    }
    
    protected internal void SetVersion(String Value)  {
      FVersion = Value;
      FModified = true;
    }
    
    /// <summary>
    /// The entry has no children, so this override returns the base flag either way.
    /// </summary>
    protected internal override Boolean GetIsModified()  {
      Boolean Result = base.GetIsModified();
      if (Result)
        return Result;
      return Result;
    }
    
    protected internal override void SetIsModified(Boolean Value)  {
      base.SetIsModified(Value);
      if (Value)
        return;
    }
    
    /// <summary>
    /// Each string field is released before the base class is destroyed.
    /// </summary>
    public override void Destroy()  {
      SBUtils.__Global.ReleaseString(ref FFullPath);
      SBUtils.__Global.ReleaseString(ref FMediaType);
      SBUtils.__Global.ReleaseString(ref FPreferredViewMode);
      SBUtils.__Global.ReleaseString(ref FVersion);
      base.Destroy();
    }
    
    public override void Clear()  {
      base.Clear();
      FFullPath = SBXMLDefs.__Global.EmptyXMLString;
      FMediaType = SBXMLDefs.__Global.EmptyXMLString;
      FPreferredViewMode = SBXMLDefs.__Global.EmptyXMLString;
      FVersion = SBXMLDefs.__Global.EmptyXMLString;
      FSize = -1;
    }
    
    /// <summary>
    /// Validation matches the manifest's: null throws 737282, and anything other than a
    /// "file-entry" element in the manifest namespace throws 737281. Attributes are read through
    /// GetManifestAttribute, so prefixed and unprefixed forms both work.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)  {
      Clear();
      if (Element == null) {
        throw new EElASiCError(737282, __Global.SASiCNoXMLElementAvailable);
      }
      
      if ((!(Element is TElXMLDOMElement) || ((Element).LocalName != @"file-entry")) || ((Element).NamespaceURI != __Global.odfManifestNamespace)) {
        throw new EElASiCError(737281, __Global.SASiCInvalidXMLElement);
      }
      
      FXMLElement = Element;
      FFullPath = __Global.GetManifestAttribute(Element, @"full-path");
      FMediaType = __Global.GetManifestAttribute(Element, @"media-type");
      FPreferredViewMode = __Global.GetManifestAttribute(Element, @"preferred-view-mode");
      // StrToIntDef turns a missing or non-numeric size into -1. For example, "1024" gives 1024
      // and "abc" gives -1.
      FSize = SBStrUtils.__Global.StrToIntDef(__Global.GetManifestAttribute(Element, @"size"), -1);
      FVersion = __Global.GetManifestAttribute(Element, @"version");
    }
    
    /// <summary>
    /// full-path and media-type are always written, even when empty. The preferred view mode and
    /// version are written only when non-empty, and the size only when it is 0 or more, so a size
    /// of 0 is written as "0".
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)  {
      if (Document == null) {
        throw new EElASiCError(737283, __Global.SASiCNoXMLDocumentAvailable);
      }
      
      TElXMLDOMElement Result = Document.CreateElementNS(__Global.odfManifestNamespace, @"file-entry");
      FXMLElement = Result;
      Result.SetAttributeNS(__Global.odfManifestNamespace, @"full-path", FFullPath);
      Result.SetAttributeNS(__Global.odfManifestNamespace, @"media-type", FMediaType);
      if (((FPreferredViewMode != null) ? FPreferredViewMode.Length : 0) > 0) {
        Result.SetAttributeNS(__Global.odfManifestNamespace, @"preferred-view-mode", FPreferredViewMode);
      }
      
      if (FSize >= 0) {
        Result.SetAttributeNS(__Global.odfManifestNamespace, @"size", SBStrUtils.__Global.IntToStr(FSize));
      }
      
      if (((FVersion != null) ? FVersion.Length : 0) > 0) {
        Result.SetAttributeNS(__Global.odfManifestNamespace, @"version", FVersion);
      }
      
      return Result;
    }
    
    public String FullPath
    {
      get
      {
        return FFullPath;
      }
      set {
        SetFullPath(value);
      }
    }
    
    public String MediaType
    {
      get
      {
        return FMediaType;
      }
      set {
        SetMediaType(value);
      }
    }
    
    public String PreferredViewMode
    {
      get
      {
        return FPreferredViewMode;
      }
      set {
        SetPreferredViewMode(value);
      }
    }
    
    public Int32 Size
    {
      get
      {
        return FSize;
      }
      set {
        SetSize(value);
      }
    }
    
    public String Version
    {
      get
      {
        return FVersion;
      }
      set {
        SetVersion(value);
      }
    }
    
  }

  /// <summary>
  /// Pairs a zip directory entry with the digest computed for it, the algorithm to use and an
  /// optional transform chain. Destroy frees the transform chain but leaves the entry alone.
  /// </summary>
  public class TElASiCEntryHashInfo : TSBDisposableBase {
    protected internal TElZipArchiveDirectoryEntry FEntry;
    
    protected internal Byte[] FHash;
    
    protected internal Int32 FHashAlgorithm;
    
    protected internal TElXMLTransformChain FTransformChain;
    
    public TElASiCEntryHashInfo() {
      FEntry = null;
      // The hash stays empty until a TElASiCHashingUnit stores the finished digest.
      FHash = SBUtils.__Global.EmptyArray();
      // This is the default algorithm identifier, kept until the HashAlgorithm property is set.
      FHashAlgorithm = 28932;
      FTransformChain = null;
    }
    
    /// <summary>
    /// An entry counts as transformed whenever any transform chain is assigned.
    /// </summary>
    protected internal Boolean GetEntryTransformed()  {
      Boolean Result = !(FTransformChain == null);
      return Result;
    }
    
    public override void Destroy()  {
      object Chain = FTransformChain;
      SBUtils.__Global.FreeAndNil(ref Chain);
      FTransformChain = (TElXMLTransformChain)Chain;
      base.Destroy();
    }
    
    public TElZipArchiveDirectoryEntry Entry
    {
      get
      {
        return FEntry;
      }
      set {
        FEntry = value;
      }
    }
    
    public Byte[] Hash
    {
      get
      {
        return FHash;
      }
      set {
        FHash = value;
      }
    }
    
    public Int32 HashAlgorithm
    {
      get
      {
        return FHashAlgorithm;
      }
      set {
        FHashAlgorithm = value;
      }
    }
    
    public Boolean EntryTransformed
    {
      get
      {
        Boolean Result = GetEntryTransformed();
        return Result;
      }
    }
    
  }
  
}

namespace SBASiCContainer {
  using SBBaseClasses;
  
  /// <summary>
  /// Each constructor passes its arguments unchanged to the matching base constructor; the error
  /// codes used in this document come from 737281 to 737284.
  /// </summary>
  internal class EElASiCError : ESecureBlackboxError {
    public EElASiCError(String AMessage) : base(AMessage) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    
    /// <summary>
    /// This overload is the one GetFileEntry and Delete use, with SASiCIndexOutOfBounds as the
    /// format and the index as Param1.
    /// </summary>
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }
    
    public EElASiCError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    
    public EElASiCError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
    
  }
  
}

namespace SBASiCContainer {
  using SBHashFunction;
  using SBArcZip;
  using SBUtils;
  
  /// <summary>
  /// This zip processing unit hashes data as it passes and forwards the same bytes unchanged
  /// through DoOutputData. The expected order is InitializeProcessing, then ProcessBlock once per
  /// block, then FinalizeProcessing. HashInfo must be assigned before InitializeProcessing.
  /// </summary>
  public class TElASiCHashingUnit : TElZipProcessingUnit {
    protected TElHashFunction FHashFunction;
    
    protected TElASiCEntryHashInfo FHashInfo;
    
    public TElASiCHashingUnit() {
      FHashFunction = null;
      FHashInfo = null;
    }
    
    /// <summary>
    /// The hash function is freed here in case processing stopped before FinalizeProcessing.
    /// </summary>
    public override void Destroy()  {
      if (FHashFunction != null) {
        FHashFunction.Free();
        FHashFunction = null;
      }
      base.Destroy();
    }
    
    /// <summary>
    /// The algorithm is read from HashInfo only at this point, so changing HashInfo.HashAlgorithm
    /// later does not affect a run already in progress.
    /// </summary>
    public override void InitializeProcessing()  {
      FHashFunction = new TElHashFunction(FHashInfo.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
    }
    
    /// <summary>
    /// The block is hashed first and then forwarded. Size is not changed here, so the next stage
    /// receives the full block.
    /// </summary>
    public override void ProcessBlock(Byte[] Buffer, Int32 Index, ref Int32 Size)  {
      FHashFunction.Update(Buffer, Index, Size);
      DoOutputData(Buffer, Index, Size);
    }
    
    /// <summary>
    /// The finished digest is stored in HashInfo.Hash, and the hash function is then freed and set
    /// to null, so Destroy has nothing left to free.
    /// </summary>
    public override void FinalizeProcessing()  {
      FHashInfo.Hash = FHashFunction.Finish();
      FHashFunction.Free();
      FHashFunction = null;
    }
    
    public TElASiCEntryHashInfo HashInfo
    {
      get
      {
        return FHashInfo;
      }
      set {
        FHashInfo = value;
      }
    }
    
  }
  
}
