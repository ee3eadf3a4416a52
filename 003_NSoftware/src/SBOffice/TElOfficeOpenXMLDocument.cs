/*
 * Reads and writes document-level features of an Office Open XML package. When a package is
 * opened, ExtractDocumentInfo finds the main document part through its package relationship,
 * records the document type from the part's content type, and parses VML signature line elements
 * into signature line objects. Those objects are then paired with the package's signature
 * handlers. The workbook calculation mode is read from, and written back into, the calcPr element
 * of a spreadsheet's main part. EncryptTo writes the package as a compound file whose data space
 * streams describe the encryption transform, while the encryption handler produces the encrypted
 * payload and its description. The signature lines, document type and encryption handler are
 * shared state that Close resets.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using SBBaseClasses;
using SBCompoundFile;
using SBLists;
using SBMD;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBPDF;
using SBSHA;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;
using SBX509Encryption;
using SBXMLCore;
using SBZip;

namespace SBOffice
{
[PopulateAsyncMethods(true)]
public class TElOfficeOpenXMLDocument : TElOfficeOpenXMLPackage
{
/// <summary>
/// Holds TElOfficeOpenXMLSignatureLine objects in the order the signatureline query returned them;
/// ExtractSignatureLines fills it, and Close frees each item.
/// </summary>
protected ArrayList FSignatureLines;
protected TElOfficeCustomEncryptionHandler FEncryptionHandler;
/// <summary>
/// When true, Close frees the handler; when false, Close only drops the reference. Close resets it
/// to false either way.
/// </summary>
protected bool FOwnEncryptionHandler;
/// <summary>
/// Stays Unknown until ExtractDocumentInfo finds a main part; signature line parsing and both
/// calculation mode accessors check it first.
/// </summary>
protected SBOfficeCommon.TSBOfficeOpenXMLDocumentType FDocumentType;

/// <summary>
/// The document type must be assigned before ExtractSignatureLines runs, because that method
/// returns at once while the type is Unknown.
/// </summary>
protected override void ExtractDocumentInfo()
{
    TElOfficeOpenXMLDocument _ = this;

    base.ExtractDocumentInfo();

    // With no main part, the type keeps its earlier value and no signature lines are read.
    SBOfficePackage.TElOfficePackagePart documentpart = _.GetOfficeDocumentPart();

    if (documentpart == null)
        return;

    FDocumentType = SBOfficeXMLCore.__Global.GetOpenXMLDocumentTypeFromContentType(documentpart.ContentType);

    _.ExtractSignatureLines();
}

/// <summary>
/// Parses every o:signatureline element of the main part into a signature line, then links each
/// line to at most one signature handler.
/// </summary>
protected void ExtractSignatureLines()
{
    TElOfficeOpenXMLDocument _ = this;

    // Signature lines are not looked for in presentations or in documents of unknown type.
    if ((FDocumentType == SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Unknown) ||
        (FDocumentType == SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Presentation))
        return;

    SBOfficePackage.TElOfficePackagePart documentpart = _.GetOfficeDocumentPart();

    if (documentpart == null)
        return;

    TElOfficeOpenXMLSignatureLine sigline;

    Stream s = documentpart.GetStream();

    try
    {
        // The part stream is rewound so the XML loads from its start whatever position an earlier
        // reader left.
        s.Position = 0;

        SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();

        try
        {
            doc.LoadFromStream(s);

            SBXMLCore.TElXMLNamespaceMap ns = new SBXMLCore.TElXMLNamespaceMap();

            try
            {
                // The XPath prefix "o" is bound to the office namespace, and "//" matches
                // signatureline elements at any depth.
                ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");

                SBXMLCore.TElXMLNodeSet nodes = doc.SelectNodes("//o:signatureline", ns);

                SBXMLCore.TElXMLDOMElement element;

                for (int i = 0; i <= nodes.Count - 1; i++)
                {
                    if (nodes[i] is SBXMLCore.TElXMLDOMElement)
                    {
                        element = nodes[i] as SBXMLCore.TElXMLDOMElement;

                        // The line is added to the list before its fields are read, so if a later
                        // read throws, the list still owns it and Close frees it.
                        sigline = new TElOfficeOpenXMLSignatureLine(this);

                        FSignatureLines.Add(sigline);

                        sigline.FID = element["id"];
                        // Each text attribute is looked up first in the office namespace; when
                        // that gives null or an empty string, the indexer is tried with the plain
                        // name. The same pattern repeats for the provider URL, instructions and
                        // suggested signer fields.
                        sigline.FAdditionalSignatureInfo = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "addlxml");

                        if (((sigline.FAdditionalSignatureInfo != null) ? sigline.FAdditionalSignatureInfo.Length : 0) == 0)
                            sigline.FAdditionalSignatureInfo = element["addlxml"];

                        // The line's current values act as defaults; with a true default, only a
                        // missing or empty attribute keeps true.
                        sigline.FAllowComments = GetBoolValue(element["allowcomments"], sigline.FAllowComments);
                        sigline.FShowSignDate = GetBoolValue(element["showsigndate"], sigline.FShowSignDate);
                        sigline.FSignatureProviderId = element["provid"];
                        sigline.FSignatureProviderUrl = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "sigprovurl");

                        if (((sigline.FSignatureProviderUrl != null) ? sigline.FSignatureProviderUrl.Length : 0) == 0)
                            sigline.FSignatureProviderUrl = element["sigprovurl"];

                        // Signing instructions are read only when signinginstructionsset is "t",
                        // "true" or "1" in any letter case; when that attribute is absent, they
                        // are skipped.
                        if (GetBoolValue(element["signinginstructionsset"], false))
                        {
                            sigline.FSigningInstructions = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "signinginstructions");

                            if (((sigline.FSigningInstructions != null) ? sigline.FSigningInstructions.Length : 0) == 0)
                                sigline.FSigningInstructions = element["signinginstructions"];
                        };

                        sigline.FSuggestedSigner = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigner");

                        if (((sigline.FSuggestedSigner != null) ? sigline.FSuggestedSigner.Length : 0) == 0)
                            sigline.FSuggestedSigner = element["suggestedsigner"];

                        sigline.FSuggestedSigner2 = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigner2");

                        if (((sigline.FSuggestedSigner2 != null) ? sigline.FSuggestedSigner2.Length : 0) == 0)
                            sigline.FSuggestedSigner2 = element["suggestedsigner2"];

                        sigline.FSuggestedSignerEmail = element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigneremail");

                        if (((sigline.FSuggestedSignerEmail != null) ? sigline.FSuggestedSignerEmail.Length : 0) == 0)
                            sigline.FSuggestedSignerEmail = element["suggestedsigneremail"];

                        // The image reference is looked up only when issignatureline is absent or
                        // true, and only when the parent is a VML shape element.
                        if (GetBoolValue(element["issignatureline"], true) && (element.ParentNode is SBXMLCore.TElXMLDOMElement) &&
                            (element.ParentNode.NamespaceURI == "urn:schemas-microsoft-com:vml") &&
                            (element.ParentNode.LocalName == "shape"))
                        {
                            // Walks the shape's children, which include the signatureline element
                            // itself, looking for the first VML imagedata element.
                            for (SBXMLCore.TElXMLDOMNode node = element.ParentNode.FirstChild; node != null; node = node.NextSibling)
                            {
                                if (((node.NodeType == SBXMLCore.TXmlNodeType.Element) && (node.LocalName == "imagedata")) &&
                                    (node.NamespaceURI == "urn:schemas-microsoft-com:vml"))
                                {
                                    // The loop variable is reused to hold the
                                    // relationships-namespace id attribute; the break that follows
                                    // ends the loop, so the reassignment never drives iteration.
                                    node = (node as SBXMLCore.TElXMLDOMElement).Attributes.GetNamedItemNS("http://schemas.openxmlformats.org/officeDocument/2006/relationships", "id");

                                    if (node != null)
                                        sigline.FImageDataID = node.NodeValue;

                                    // The loop stops at the first imagedata element even when it
                                    // has no id, so any later imagedata elements are never
                                    // examined.
                                    break;
                                }
                            }
                        }
                    }
                }

                object nodesobj = nodes;
                // FreeAndNil takes an object by reference, so each typed variable is passed
                // through an object local and cast back.
                SBUtils.__Global.FreeAndNil(ref nodesobj);
                nodes = (SBXMLCore.TElXMLNodeSet)nodesobj;
            }
            finally
            {
                object nsobj = ns;
                SBUtils.__Global.FreeAndNil(ref nsobj);
                ns = (SBXMLCore.TElXMLNamespaceMap)nsobj;
            };
        }
        finally
        {
            object docobj = doc;
            SBUtils.__Global.FreeAndNil(ref docobj);
            doc = (SBXMLCore.TElXMLDOMDocument)docobj;
        };
    }
    finally
    {
        // Pairs with the GetStream call above and runs even when loading or querying the XML
        // throws.
        documentpart.CloseStream();
    };

    // Handlers are tried in list order. Each handler is linked both ways to the first unassigned
    // line it reports as attached, and the break stops it from taking a second line. Lines that
    // already have a handler are skipped, so a line gets at most one handler. Example: if H0 and
    // H1 both match L0 and L1, H0 takes L0 and H1 takes L1.
    for (int i = 0; i <= FSignatureHandlers.Count - 1; i++)
    {
        for (int j = 0; j <= FSignatureLines.Count - 1; j++)
        {
            sigline = (FSignatureLines[j] as TElOfficeOpenXMLSignatureLine);

            if (sigline.FSignatureHandler != null)
                continue;

            if ((FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler).IsAttachedToSignatureView(sigline))
            {
                sigline.FSignatureHandler = FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler;
                (FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler).FSignatureView = sigline;
                break;
            }
        }
    }
}

/// <summary>
/// Encryption is reported as available for every document of this class.
/// </summary>
protected override bool GetEncryptable()
{
    bool result = true;
    return result;
}

protected int GetSignatureLineCount()
{
    int result = FSignatureLines.Count;

    return result;
}

protected SBOfficePackage.TElOfficePackagePart GetOfficeDocumentPart()
{
    TElOfficeOpenXMLDocument _ = this;

    // The main part is the target of the package-level relationship of the officeDocument type.
    SBOfficePackage.TElOfficePackagePart result = _.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");

    return result;
}

/// <summary>
/// Returns Unknown when the document is not a workbook, has no main part or has no root element,
/// and returns Auto when calcPr is missing. A manual calcMode takes priority over fullCalcOnLoad.
/// For example, calcMode="manual" with fullCalcOnLoad="1" gives Manual, while
/// calcMode="autoNoTable" with fullCalcOnLoad="true" gives FullCalculationOnLoad. Values are
/// compared case-sensitively.
/// </summary>
protected TSBOfficeWorkbookCalculationMode GetWorkbookCalculationMode()
{
    TElOfficeOpenXMLDocument _ = this;

    TSBOfficeWorkbookCalculationMode result = TSBOfficeWorkbookCalculationMode.Unknown;

    if (FDocumentType != SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Workbook)
        return result;

    SBOfficePackage.TElOfficePackagePart documentpart = _.OfficeDocumentPart;

    if (documentpart == null)
        return result;

    Stream s = documentpart.GetStream(true);
    SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();

    try
    {
        doc.LoadFromStream(s);

        // Returning from inside the try still runs the finally block, which closes the part
        // stream.
        if (doc.DocumentElement == null)
            return result;

        SBXMLCore.TElXMLDOMElement calcpr = SBXMLUtils.__Global.FindElementByName(doc.DocumentElement, "calcPr", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");

        if (calcpr == null)
        {
            result = TSBOfficeWorkbookCalculationMode.Auto;
            return result;
        };

        string mode = calcpr["calcMode"];

        if (mode == "manual")
        {
            result = TSBOfficeWorkbookCalculationMode.Manual;
        }
        else if (((calcpr["fullCalcOnLoad"] == "1") || (calcpr["fullCalcOnLoad"] == "true")))
        {
            result = TSBOfficeWorkbookCalculationMode.FullCalculationOnLoad;
        }
        else if (mode == "autoNoTable")
        {
            result = TSBOfficeWorkbookCalculationMode.AutoNoTable;
        }
        else
        {
            result = TSBOfficeWorkbookCalculationMode.Auto;
        };
    }
    finally
    {
        object docobj = doc;
        SBUtils.__Global.FreeAndNil(ref docobj);
        doc = (SBXMLCore.TElXMLDOMDocument)docobj;
        documentpart.CloseStream();
    };

    return result;
}

protected void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value)
{
    FEncryptionHandler = Value;
}

/// <summary>
/// The checks run in this order: the document must be a workbook, the value must not be Unknown,
/// and no signature handler may be present. Each failure throws before the part stream is opened.
/// </summary>
protected void SetWorkbookCalculationMode(TSBOfficeWorkbookCalculationMode Value)
{
    TElOfficeOpenXMLDocument _ = this;

    if (FDocumentType != SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Workbook)
        throw new SBOfficeCommon.EElOfficeDocumentError(733200, "Invalid document type");

    if (Value == TSBOfficeWorkbookCalculationMode.Unknown)
        throw new SBOfficeCommon.EElOfficeDocumentError(733237, "Invalid parameter value");

    if (_.SignatureHandlerCount > 0)
        throw new SBOfficeCommon.EElOfficeDocumentError(733239, "Cannot modify calculation properties for signed spreadsheet");

    SBOfficePackage.TElOfficePackagePart documentpart = _.OfficeDocumentPart;

    if (documentpart == null)
        throw new SBOfficeCommon.EElOfficeDocumentError(733238, "No office document part");

    Stream s = documentpart.GetStream(false);

    SBXMLCore.TElXMLDOMDocument doc = new SBXMLCore.TElXMLDOMDocument();

    try
    {
        doc.LoadFromStream(s);

        if (doc.DocumentElement == null)
            throw new SBOfficeCommon.EElOfficeDocumentError(734210, "Invalid XML element");

        SBXMLCore.TElXMLDOMElement calcpr = SBXMLUtils.__Global.FindElementByName(doc.DocumentElement, "calcPr", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");

        // A missing calcPr is created as the last child of the root element with calcId "0".
        if (calcpr == null)
        {
            calcpr = doc.CreateElementNS("http://schemas.openxmlformats.org/spreadsheetml/2006/main", "calcPr");
            doc.DocumentElement.AppendChild(calcpr);
            calcpr["calcId"] = "0";
        };

        // FullCalculationOnLoad falls through this chain without changing calcMode, because the
        // next block handles it.
        if (Value == TSBOfficeWorkbookCalculationMode.Manual)
        {
            calcpr["calcMode"] = "manual";
        }
        else if (Value == TSBOfficeWorkbookCalculationMode.Auto)
        {
            calcpr["calcMode"] = "auto";
        }
        else if (Value == TSBOfficeWorkbookCalculationMode.AutoNoTable)
        {
            calcpr["calcMode"] = "autoNoTable";
        };

        // Full calculation removes calcMode and sets fullCalcOnLoad to "1", so the getter reads it
        // back as FullCalculationOnLoad. Every other mode removes fullCalcOnLoad; otherwise Auto
        // or AutoNoTable would read back as FullCalculationOnLoad.
        if (Value == TSBOfficeWorkbookCalculationMode.FullCalculationOnLoad)
        {
            calcpr.RemoveAttribute("calcMode");
            calcpr["fullCalcOnLoad"] = "1";
        }
        else
        {
            calcpr.RemoveAttribute("fullCalcOnLoad");
        };

        // The XML is rewritten from the start and the stream is cut at the end of the new content,
        // so no bytes remain from a longer old version.
        s.Position = 0;
        doc.SaveToStream(s);
        s.SetLength(s.Position);
    }
    finally
    {
        object docobj = doc;
        SBUtils.__Global.FreeAndNil(ref docobj);
        doc = (SBXMLCore.TElXMLDOMDocument)docobj;
        documentpart.CloseStream();
    };
}

protected TElOfficeOpenXMLSignatureLine GetSignatureLine(int Index)
{
    TElOfficeOpenXMLSignatureLine result;

    // Valid indexes run from 0 to SignatureLineCount - 1; any other index throws with the index in
    // the message.
    if (Index >= 0 && Index < FSignatureLines.Count)
        result = FSignatureLines[Index] as TElOfficeOpenXMLSignatureLine;
    else
        throw new SBOfficeCommon.EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);

    return result;
}

// Public

public TElOfficeOpenXMLDocument() : base()
{
    FSignatureLines = new ArrayList();
    FOwnEncryptionHandler = false;
    FDocumentType = SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Unknown;
}

/// <summary>
/// The document is closed first because Close frees the signature lines held in the list that is
/// freed next.
/// </summary>
public override void Destroy()
{
    if (FOpened)
        Close();

    object linesobj = FSignatureLines;
    SBUtils.__Global.FreeAndNil(ref linesobj);
    FSignatureLines = (ArrayList)linesobj;

    base.Destroy();
}

/// <summary>
/// Does nothing when the document is not open. After the base close, it frees the signature lines,
/// releases or drops the encryption handler by the ownership flag, and resets the document type.
/// </summary>
public override void Close()
{
    if (!(FOpened))
        return;

    base.Close();

    for (int i = 0; i <= FSignatureLines.Count - 1; i++)
    {
        (FSignatureLines[i] as TElOfficeOpenXMLSignatureLine).Free();
        // Each slot is nulled after its line is freed, before the list itself is cleared.
        FSignatureLines[i] = null;
    };

    FSignatureLines.Clear();

    if (FOwnEncryptionHandler)
    {
        object handlerobj = FEncryptionHandler;
        SBUtils.__Global.FreeAndNil(ref handlerobj);
        FEncryptionHandler = (TElOfficeCustomEncryptionHandler)handlerobj;
    }
    else
        FEncryptionHandler = null;

    FOwnEncryptionHandler = false;
    FDocumentType = SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Unknown;
}

/// <summary>
/// Requires FEncryptionHandler to be a TElOfficeOpenXMLCustomEncryptionHandler and throws
/// otherwise. It builds a new compound file in NewStream that holds a DataSpaces storage, with the
/// version, data space map, data space definition and transform info streams, plus the
/// EncryptedPackage and EncryptionInfo streams.
/// </summary>
public void EncryptTo(Stream NewStream)
{
    SBUtils.__Global.CheckLicenseKey();

    // A set license key that lacks the checked package stops the call before any output is
    // written.
    if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(21)))
        throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

    if (SBUtils.__Global.GetTimeLen() != 1)
    {
        __Global.TickCounter();
    };

    // Only the Open XML handler type supplies the transform info, stream encryption and version
    // info used below.
    if (!((FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler)))
        throw new SBOfficeCommon.EElOfficeDocumentError(733202, "Invalid encryption handler");

    SBCompoundFile.TElCompoundFileStorage cdoc = new SBCompoundFile.TElCompoundFileStorage();

    try
    {
        cdoc.CreateNew(NewStream, 3);
        SBCompoundFile.TElCompoundFileStorageEntry dsentry = cdoc.RootEntry.CreateSubStorage("\u0006DataSpaces");
        SBCompoundFile.TElCompoundFileVirtualStream s = dsentry.CreateStream("Version").Stream;
        SBOfficeBinaryCore.TElOfficeDataSpaceVersionInfo dsver = new SBOfficeBinaryCore.TElOfficeDataSpaceVersionInfo();

        try
        {
            dsver.SaveToStream(s);
        }
        finally
        {
            object dsverobj = dsver;
            SBUtils.__Global.FreeAndNil(ref dsverobj);
            dsver = (SBOfficeBinaryCore.TElOfficeDataSpaceVersionInfo)dsverobj;
            s.Close();
        };

        // The map has one entry that binds the EncryptedPackage stream, by reference component
        // type 0, to the StrongEncryptionDataSpace data space.
        SBOfficeBinaryCore.TElOfficeDataSpaceMap dsmap = new SBOfficeBinaryCore.TElOfficeDataSpaceMap();

        try
        {
            SBOfficeBinaryCore.TElOfficeDataSpaceMapEntry mapentry = new SBOfficeBinaryCore.TElOfficeDataSpaceMapEntry();
            dsmap.Add(mapentry);

            mapentry.DataSpaceName = "StrongEncryptionDataSpace";

            mapentry.Add(new SBOfficeBinaryCore.TElOfficeDataSpaceReferenceComponent());
            mapentry[0].ReferenceComponentType = 0U;
            mapentry[0].ReferenceComponent = "EncryptedPackage";

            s = dsentry.CreateStream("DataSpaceMap").Stream;

            try
            {
                dsmap.SaveToStream(s);
            }
            finally
            {
                s.Close();
            };
        }
        finally
        {
            object dsmapobj = dsmap;
            SBUtils.__Global.FreeAndNil(ref dsmapobj);
            dsmap = (SBOfficeBinaryCore.TElOfficeDataSpaceMap)dsmapobj;
        };

        s = dsentry.CreateSubStorage("DataSpaceInfo").CreateStream("StrongEncryptionDataSpace").Stream;

        // The data space definition names its single transform, StrongEncryptionTransform.
        SBOfficeBinaryCore.TElOfficeDataSpaceDefinition dsdef = new SBOfficeBinaryCore.TElOfficeDataSpaceDefinition();

        try
        {
            dsdef.Add("StrongEncryptionTransform");

            dsdef.SaveToStream(s);
        }
        finally
        {
            object dsdefobj = dsdef;
            SBUtils.__Global.FreeAndNil(ref dsdefobj);
            dsdef = (SBOfficeBinaryCore.TElOfficeDataSpaceDefinition)dsdefobj;
            s.Close();
        };

        // The transform info stream holds the fixed header written first, followed by the
        // handler's own transform data in the same stream.
        s = dsentry.CreateSubStorage("TransformInfo").CreateSubStorage("StrongEncryptionTransform").CreateStream("\u0006Primary").Stream;

        SBOfficeBinaryCore.TElOfficeTransformInfoHeader theader = new SBOfficeBinaryCore.TElOfficeTransformInfoHeader();

        try
        {
            theader.TransformID = "{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}";
            theader.TransformName = "Microsoft.Container.EncryptionTransform";
            theader.TransformType = 1U;

            SBOfficeCommon.TSBOfficeVersion tv;

            // Reader, writer and updater versions are all given as 1.0.
            tv.Major = 1;
            tv.Minor = 0;

            theader.ReaderVersion = tv;
            theader.WriterVersion = tv;
            theader.UpdaterVersion = tv;

            theader.SaveToStream(s);

            (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).WriteEncryptionTransformInfo(s);
        }
        finally
        {
            object theaderobj = theader;
            SBUtils.__Global.FreeAndNil(ref theaderobj);
            theader = (SBOfficeBinaryCore.TElOfficeTransformInfoHeader)theaderobj;
            s.Close();
        };

        // The handler encrypts the package's zip stream into EncryptedPackage. The zip stream is
        // closed in a finally block even when encryption throws.
        s = cdoc.RootEntry.CreateStream("EncryptedPackage").Stream;

        try
        {
            try
            {
                (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).EncryptStream(FPackage.GetZipPackageStream(), s);
            }
            finally
            {
                FPackage.CloseZipPackageStream();
            };
        }
        finally
        {
            s.Close();
        };

        s = cdoc.RootEntry.CreateStream("EncryptionInfo").Stream;

        SBOfficeBinaryCore.TElOfficeEncryptionInfo einfo = new SBOfficeBinaryCore.TElOfficeEncryptionInfo();

        try
        {
            // EncryptionInfo starts with the handler's version info, and the handler then appends
            // its own encryption data after it in the same stream.
            einfo.EncryptionVersionInfo = (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).GetEncryptionVersionInfo();

            einfo.SaveToStream(s);

            (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).SaveToStream(s);
        }
        finally
        {
            object einfoobj = einfo;
            SBUtils.__Global.FreeAndNil(ref einfoobj);
            einfo = (SBOfficeBinaryCore.TElOfficeEncryptionInfo)einfoobj;
            s.Close();
        };
    }
    finally
    {
        object cdocobj = cdoc;
        SBUtils.__Global.FreeAndNil(ref cdocobj);
        cdoc = (SBCompoundFile.TElCompoundFileStorage)cdocobj;
    };
}

public SBOfficeCommon.TSBOfficeOpenXMLDocumentType DocumentType
{
    get
    {
        return FDocumentType;
    }
}

public SBOfficePackage.TElOfficePackagePart OfficeDocumentPart
{
    get
    {
        TElOfficeOpenXMLDocument _ = this;

        return _.GetOfficeDocumentPart();
    }
}

public TSBOfficeWorkbookCalculationMode WorkbookCalculationMode
{
    get
    {
        TElOfficeOpenXMLDocument _ = this;

        return _.GetWorkbookCalculationMode();
    }

    set
    {
        TElOfficeOpenXMLDocument _ = this;

        _.SetWorkbookCalculationMode(value);
    }
}

public TElOfficeCustomEncryptionHandler EncryptionHandler
{
    get
    {
        return FEncryptionHandler;
    }

    set
    {
        TElOfficeOpenXMLDocument _ = this;

        _.SetEncryptionHandler(value);
    }
}

public bool OwnEncryptionHandler
{
    get
    {
        return FOwnEncryptionHandler;
    }

    set
    {
        FOwnEncryptionHandler = value;
    }
}

public int SignatureLineCount
{
    get
    {
        TElOfficeOpenXMLDocument _ = this;

        return _.GetSignatureLineCount();
    }
}

[System.Runtime.CompilerServices.IndexerName("SignatureLines")]
public TElOfficeOpenXMLSignatureLine this[int Index]
{
    get
    {
        TElOfficeOpenXMLDocument _ = this;

        return _.GetSignatureLine(Index);
    }
}

/// <summary>
/// Lowercases the input, then returns true for "t", "true" or "1". Any other value is false, except
/// that a null or empty input returns Default. Examples: "TRUE" gives true; "yes" with Default true
/// gives false; "" with Default true gives true.
/// </summary>
private static bool GetBoolValue(string s, bool Default)
{
    s = SBStrUtils.__Global.StringToLowerInvariant(s);

    bool result;

    if ((s == "t") || (s == "true") || (s == "1"))
        result = true;
    else if (Default)
        result = ((s != null) ? s.Length : 0) == 0;
    else
        result = false;

    return result;
}
}
}
