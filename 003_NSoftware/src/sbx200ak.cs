/*
 * Holds read-only summaries of signatures in an ASiC container and of timestamps, filled from the
 * container and TSP library objects. ASiCSignature.loadFrom is the entry point. The base overload
 * resets all state, maps the signature kind to an integer code, keeps the contents and gathers the
 * signed file names. The CAdES, XAdES and timestamp overloads call it first and then add signer
 * identity details. ASiCSignatureList creates ASiCSignature items and returns them through a typed
 * indexer, while TimestampInfo adds setters, fills itself from a TSP client info object and maps
 * CMS timestamp kinds to integer codes.
 */
using System;

// -------------------------------------------------------------------------------------------------

[sbx200jd("ASiCSignature", 8195, "")]
public class ASiCSignature : sbx200hl
{
    /// <summary>
    /// Returns a fresh ASiCSignature with the constructor's defaults, not a copy of this one;
    /// copying is done by j.
    /// </summary>
    public override sbx200hl i()
    {
        var t = new ASiCSignature();
        return t;
    }

    /// <summary>
    /// Copies every field from another ASiCSignature; byte arrays pass through CloneArray and the
    /// file list through Assign, while strings, integers and the time are plain assignments.
    /// </summary>
    public override void j(sbx200hl source)
    {
        // Only an ASiCSignature source gets past this check; any other type, including null, goes
        // to sbx200jo.c before the casts below.
        if (!(source is ASiCSignature))
        {
            sbx200jo.c();
        }

        sigType = ((ASiCSignature)((source is ASiCSignature) ? source : null)).sigType;
        sigContents = SBUtils.__Global.CloneArray(((ASiCSignature)((source is ASiCSignature) ? source : null)).sigContents);
        objectName = ((ASiCSignature)((source is ASiCSignature) ? source : null)).objectName;
        signedFiles.Assign(((ASiCSignature)((source is ASiCSignature) ? source : null)).signedFiles);
        signerIssuerRDN = ((ASiCSignature)((source is ASiCSignature) ? source : null)).signerIssuerRDN;
        signerSerialNumber = SBUtils.__Global.CloneArray(((ASiCSignature)((source is ASiCSignature) ? source : null)).signerSerialNumber);
        signerSKI = SBUtils.__Global.CloneArray(((ASiCSignature)((source is ASiCSignature) ? source : null)).signerSKI);
        signatureTime = ((ASiCSignature)((source is ASiCSignature) ? source : null)).signatureTime;

        // Validation results and the log are copied as well, so the copy reports the same outcome
        // as its source.
        validationResult = ((ASiCSignature)((source is ASiCSignature) ? source : null)).validationResult;
        validationLog = ((ASiCSignature)((source is ASiCSignature) ? source : null)).validationLog;
        chainValidationResult = ((ASiCSignature)((source is ASiCSignature) ? source : null)).chainValidationResult;
        chainValidationDetails = ((ASiCSignature)((source is ASiCSignature) ? source : null)).chainValidationDetails;

        qualified = ((ASiCSignature)((source is ASiCSignature) ? source : null)).qualified;
    }

    /// <summary>
    /// Like every property of this class it is read-only; values come from loadFrom, j or the
    /// public fields.
    /// </summary>
    public int SignatureType
    {
        get
        {
            var t = this;
            return t.getSignatureType();
        }
    }

    public byte[] Contents
    {
        get
        {
            var t = this;
            return t.getContents();
        }
    }

    public string FileName
    {
        get
        {
            var t = this;
            return t.getFileName();
        }
    }

    /// <summary>
    /// Gives all signed file names as one semicolon-separated string, built by getSignedFiles.
    /// </summary>
    public string SignedFiles
    {
        get
        {
            var t = this;
            return t.getSignedFiles();
        }
    }

    public string IssuerRDN
    {
        get
        {
            var t = this;
            return t.getIssuerRDN();
        }
    }

    public byte[] SerialNumber
    {
        get
        {
            var t = this;
            return t.getSerialNumber();
        }
    }

    public byte[] SubjectKeyID
    {
        get
        {
            var t = this;
            return t.getSubjectKeyID();
        }
    }

    /// <summary>
    /// The stored DateTime is turned into a string by sbx200jo.d in getTime.
    /// </summary>
    public string Time
    {
        get
        {
            var t = this;
            return t.getTime();
        }
    }

    [sbx200jl("QualifiedStatus")]
    public int Qualified
    {
        get
        {
            var t = this;
            return t.getQualified();
        }
    }

    [sbx200jl("SignatureValidity")]
    public int SignatureValidationResult
    {
        get
        {
            var t = this;
            return t.getSignatureValidationResult();
        }
    }

    public string ValidationLog
    {
        get
        {
            var t = this;
            return t.getValidationLog();
        }
    }

    [sbx200jl("ChainValidity")]
    public int ChainValidationResult
    {
        get
        {
            var t = this;
            return t.getChainValidationResult();
        }
    }

    public int ChainValidationDetails
    {
        get
        {
            var t = this;
            return t.getChainValidationDetails();
        }
    }

    /// <summary>
    /// Kind code set by loadFrom: 1 for CAdES, 2 for XAdES, 3 for a timestamp and 0 for anything
    /// else.
    /// </summary>
    public int sigType;
    public byte[] sigContents;
    public string objectName;
    /// <summary>
    /// Created in the constructor before reset runs, because reset calls Clear on it; reset and
    /// loadFrom then clear and refill this same instance.
    /// </summary>
    public SBStringList.TElStringList signedFiles;
    public string signerIssuerRDN;
    public byte[] signerSerialNumber;
    public byte[] signerSKI;
    /// <summary>
    /// Only the timestamp overload of loadFrom sets this; otherwise it keeps the value reset
    /// assigns.
    /// </summary>
    public System.DateTime signatureTime;
    /// <summary>
    /// Starts at 1 after reset, while chainValidationResult starts at 3; no loadFrom overload
    /// changes the validation fields.
    /// </summary>
    public int validationResult;
    public int chainValidationResult;
    public int chainValidationDetails;
    public string validationLog;
    public int qualified;

    /// <summary>
    /// Fills the fields common to every ASiC signature kind; the CAdES, XAdES and timestamp
    /// overloads call this first.
    /// </summary>
    public void loadFrom(SBASiCContainer.TElASiCSignature signature, string fileName)
    {
        var t = this;
        // Clears everything first, validation fields included, so data from an earlier load never
        // mixes into this one.
        t.reset();

        // A signature type outside the three listed cases yields 0.
        switch (signature.SignatureType)
        {
            case SBASiCContainer.TSBASiCSignatureType.astCAdES:
                t.sigType = 1;
                break;
            case SBASiCContainer.TSBASiCSignatureType.astXAdES:
                t.sigType = 2;
                break;
            case SBASiCContainer.TSBASiCSignatureType.astTimestamp:
                t.sigType = 3;
                break;
            default:
                t.sigType = 0;
                break;
        }

        t.sigContents = SBUtils.__Global.CloneArray(signature.Contents);
        t.objectName = signature.FileName;

        // With a manifest, its references decide the signed files and the fileName argument is
        // ignored; without one, fileName alone is used.
        if (signature.Manifest != null)
        {
            // A reference count of 0 gives target -1, so the loop body never runs.
            int target = (int)(signature.Manifest.ReferenceCount - 1);
            for (int i = 0; i <= target; i++)
            {
                // References without an entry are skipped, and a name already listed is not added
                // again, so two references to the same file give one list item.
                if (signature.Manifest[i].Entry != null && t.signedFiles.IndexOf(signature.Manifest[i].Entry.FileName) < 0)
                {
                    t.signedFiles.Add(signature.Manifest[i].Entry.FileName);
                }
            }
        }
        else if (!String.IsNullOrEmpty(fileName) && t.signedFiles.IndexOf(fileName) < 0)
        {
            // Reached only without a manifest, right after reset emptied the list, so the IndexOf
            // check always passes here; a null or empty fileName adds nothing.
            t.signedFiles.Add(fileName);
        }
    }

    /// <summary>
    /// After the common fields, takes the issuer DN, serial number and subject key identifier from
    /// the CAdES signer when entry, its Signature and its Signer are all present; otherwise those
    /// stay at reset's empty values.
    /// </summary>
    public void loadFrom(SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string fileName)
    {
        var t = this;
        // Runs the base overload first; because it resets, the signer fields must be set after it.
        t.loadFrom((SBASiCContainer.TElASiCSignature)signature, fileName);
        if (entry != null && entry.Signature != null && entry.Signature.Signer != null)
        {
            t.signerIssuerRDN = entry.Signature.Signer.Issuer.SaveToDNString();
            t.signerSerialNumber = SBUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
            t.signerSKI = SBUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
        }
    }

    public void loadFrom(SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string fileName)
    {
        var t = this;
        t.loadFrom((SBASiCContainer.TElASiCSignature)signature, fileName);

        // The entry's own references are merged with the manifest names from the base call; e.g.
        // manifest a.xml plus references a.xml and b.xml give a.xml;b.xml.
        if (entry != null)
        {
            int target = entry.ReferenceCount - 1;
            for (int i = 0; i <= target; i++)
            {
                if (entry[i].Entry != null && t.signedFiles.IndexOf(entry[i].Entry.FileName) < 0)
                {
                    t.signedFiles.Add(entry[i].Entry.FileName);
                }
            }
        }

        // Searches KeyInfo in order for the first X509 data item and takes signer details only
        // from it.
        if (entry != null && entry.Verifier != null && entry.Verifier.Signature != null && entry.Verifier.Signature.KeyInfo != null)
        {
            int target = entry.Verifier.Signature.KeyInfo.Count - 1;
            for (int i = 0; i <= target; i++)
            {
                if (entry.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                {
                    var di = ((SBXMLSec.TElXMLKeyInfoX509Data)((entry.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data) ? entry.Verifier.Signature.KeyInfo[i] : null));
                    // Only the first issuer/serial pair and the first SKI are used; issuer and
                    // serial both come from index 0.
                    if (di.IssuerSerialCount > 0)
                    {
                        t.signerIssuerRDN = di[0].SaveToDNString();
                        t.signerSerialNumber = SBUtils.__Global.CloneArray(di.get_SerialNumbers(0));
                    }

                    if (di.SKICount > 0)
                    {
                        t.signerSKI = SBUtils.__Global.CloneArray(di.get_SKIs(0));
                    }

                    // Stops at the first X509 data item even if it had neither issuer-serial pairs
                    // nor SKIs, so later items are never consulted.
                    break;
                }
            }
        }
    }

    public void loadFrom(SBASiCContainer.TElASiCTimestamp timestamp, string fileName)
    {
        var t = this;
        t.loadFrom((SBASiCContainer.TElASiCSignature)timestamp, fileName);
        if (timestamp.TSPInfo != null)
        {
            // The timestamp's own serial number fills the signer serial field and its time fills
            // signatureTime; issuer DN and SKI keep reset's empty values, and without TSPInfo the
            // time stays at reset's value.
            t.signerSerialNumber = SBUtils.__Global.CloneArray(timestamp.TSPInfo.SerialNumber);
            t.signatureTime = timestamp.TSPInfo.Time;
        }
    }

    public ASiCSignature()
    {
        var t = this;
        // The list must exist before reset, which calls Clear on it.
        t.signedFiles = new SBStringList.TElStringList();
        t.reset();
    }

    public override void cj()
    {
        // A ref argument must match the parameter type exactly, so the list goes through an object
        // variable and whatever sbx200jo.a leaves there is cast back to TElStringList.
        object tempRef_signedFiles = this.signedFiles;
        sbx200jo.a(ref tempRef_signedFiles);
        this.signedFiles = (SBStringList.TElStringList)tempRef_signedFiles;
        base.cj();
    }

    /// <summary>
    /// Defaults: empty arrays, empty strings, codes 0, validation result 1 and chain result 3, the
    /// same values TimestampInfo's constructor and reset use.
    /// </summary>
    public void reset()
    {
        this.sigType = 0;
        this.sigContents = SBUtils.__Global.EmptyArray();
        this.objectName = "";
        this.signedFiles.Clear();
        this.signerIssuerRDN = "";
        this.signerSerialNumber = SBUtils.__Global.EmptyArray();
        this.signerSKI = SBUtils.__Global.EmptyArray();
        this.signatureTime = sbx200jo.g();
        this.validationResult = 1;
        this.validationLog = "";
        this.chainValidationResult = 3;
        this.chainValidationDetails = 0;
        this.qualified = 0;
    }

    /// <summary>
    /// Passes 1, 2 and 3 through and turns any other stored value into 0, so a value written
    /// directly to sigType outside that range still reads as 0.
    /// </summary>
    public int getSignatureType()
    {
        var t = this;
        switch (t.sigType)
        {
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes it changes this object's contents.
    /// </summary>
    public byte[] getContents()
    {
        var t = this;
        return t.sigContents;
    }

    public string getFileName()
    {
        var t = this;
        return t.objectName;
    }

    /// <summary>
    /// Joins the names in list order with ";" and no trailing separator; an empty list gives "".
    /// </summary>
    public string getSignedFiles()
    {
        var t = this;
        string s;

        if (t.signedFiles.Count > 0)
        {
            s = t.signedFiles[0];
            int max = t.signedFiles.Count - 1;
            for (int i = 1; i <= max; i++)
            {
                // E.g. a.xml, b.txt and c.bin give a.xml;b.txt;c.bin.
                s = "" + s + "" + ";" + "" + t.signedFiles[i];
            }
        }
        else
        {
            s = "";
        }

        return s;
    }

    public string getIssuerRDN()
    {
        var t = this;
        return t.signerIssuerRDN;
    }

    public byte[] getSerialNumber()
    {
        var t = this;
        return t.signerSerialNumber;
    }

    public byte[] getSubjectKeyID()
    {
        var t = this;
        return t.signerSKI;
    }

    public string getTime()
    {
        var t = this;
        return sbx200jo.d(t.signatureTime);
    }

    public int getChainValidationDetails()
    {
        var t = this;
        return t.chainValidationDetails;
    }

    public int getChainValidationResult()
    {
        var t = this;
        return t.chainValidationResult;
    }

    public int getSignatureValidationResult()
    {
        var t = this;
        return t.validationResult;
    }

    public string getValidationLog()
    {
        var t = this;
        return t.validationLog;
    }

    public int getQualified()
    {
        var t = this;
        return t.qualified;
    }
}

// -------------------------------------------------------------------------------------------------
[sbx200jf("ASiCSignatureList", "ASiCSignature")]
public class ASiCSignatureList : sbx200jp, System.Collections.IList
{
    /// <summary>
    /// Returns a new empty list; b below returns a new default ASiCSignature, the item type this
    /// list holds.
    /// </summary>
    public override sbx200jp a()
    {
        var t = new ASiCSignatureList();
        return t;
    }

    public override sbx200hl b()
    {
        var t = new ASiCSignature();
        return t;
    }

    /// <summary>
    /// IndexerName makes the indexer appear as Signatures to languages that call indexers by name;
    /// each access goes through getSignature.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Signatures")]
    public ASiCSignature this[int index]
    {
        get
        {
            var t = this;
            return t.getSignature(index);
        }
    }

    public ASiCSignature getSignature(int index)
    {
        var t = this;
        // The value from j is cast to ASiCSignature, so an item of another type throws
        // InvalidCastException here.
        return (ASiCSignature)t.j(index);
    }

    public ASiCSignatureList()
    {
    }

    public override void cj()
    {
        base.cj();
    }

    /// <summary>
    /// Accepts only another ASiCSignatureList; any other type goes to sbx200jo.c before base.c
    /// runs.
    /// </summary>
    public override void c(sbx200jp source)
    {
        if (!(source is ASiCSignatureList))
        {
            sbx200jo.c();
        }

        base.c(source);
    }
}

// -------------------------------------------------------------------------------------------------
[sbx200jd("TimestampInfo", 1798, "")]
public partial class TimestampInfo : sbx200hl
{
    /// <summary>
    /// A null source resets this object instead of copying; otherwise the base part is copied
    /// first, then each field.
    /// </summary>
    public override void j(sbx200hl source)
    {
        var t = this;
        if (source == null)
        {
            t.reset();
            return;
        }

        if (!(source is TimestampInfo))
        {
            sbx200jo.c();
        }

        base.j(source);

        // Arrays are assigned by reference, unlike ASiCSignature.j, so this object and source
        // share the same byte arrays afterwards.
        t.bytes = ((TimestampInfo)((source is TimestampInfo) ? source : null)).bytes;
        t.hashAlgorithm = ((TimestampInfo)((source is TimestampInfo) ? source : null)).hashAlgorithm;
        t.serialNumber = ((TimestampInfo)((source is TimestampInfo) ? source : null)).serialNumber;
        t.time = ((TimestampInfo)((source is TimestampInfo) ? source : null)).time;
        t.tsaName = ((TimestampInfo)((source is TimestampInfo) ? source : null)).tsaName;
        t.accuracy = ((TimestampInfo)((source is TimestampInfo) ? source : null)).accuracy;
        t.chainValidationDetails = ((TimestampInfo)((source is TimestampInfo) ? source : null)).chainValidationDetails;
        t.chainValidationResult = ((TimestampInfo)((source is TimestampInfo) ? source : null)).chainValidationResult;
        t.qualified = ((TimestampInfo)((source is TimestampInfo) ? source : null)).qualified;
        t.timestampType = ((TimestampInfo)((source is TimestampInfo) ? source : null)).timestampType;
        t.validationResult = ((TimestampInfo)((source is TimestampInfo) ? source : null)).validationResult;
        t.validationLog = ((TimestampInfo)((source is TimestampInfo) ? source : null)).validationLog;
        t.signerIssuerRDN = ((TimestampInfo)((source is TimestampInfo) ? source : null)).signerIssuerRDN;
        t.signerSerialNumber = ((TimestampInfo)((source is TimestampInfo) ? source : null)).signerSerialNumber;
        t.signerSKI = ((TimestampInfo)((source is TimestampInfo) ? source : null)).signerSKI;
    }

    /// <summary>
    /// Returns a new default TimestampInfo, not a copy.
    /// </summary>
    public override sbx200hl i()
    {
        var t = new TimestampInfo();
        return t;
    }

    public byte[] getBytes()
    {
        var t = this;
        return t.bytes;
    }

    /// <summary>
    /// Stores the result of sbx200jo.a rather than value itself, as setSerialNumber does.
    /// </summary>
    public void setBytes(byte[] value)
    {
        var t = this;
        t.bytes = sbx200jo.a(value);
    }

    public string getHashAlgorithm()
    {
        var t = this;
        return t.hashAlgorithm;
    }

    public void setHashAlgorithm(string value)
    {
        var t = this;
        t.hashAlgorithm = value;
    }

    public byte[] getSerialNumber()
    {
        var t = this;
        return t.serialNumber;
    }

    public void setSerialNumber(byte[] value)
    {
        var t = this;
        t.serialNumber = sbx200jo.a(value);
    }

    /// <summary>
    /// Time is held as a DateTime and converted by sbx200jo.d here and sbx200jo.w in setTime;
    /// setTimeValue stores a DateTime without conversion.
    /// </summary>
    public string getTime()
    {
        var t = this;
        return sbx200jo.d(t.time);
    }

    public void setTime(string value)
    {
        var t = this;
        t.time = sbx200jo.w(value);
    }

    public string getTSAName()
    {
        var t = this;
        return t.tsaName;
    }

    public void setTSAName(string value)
    {
        var t = this;
        t.tsaName = value;
    }

    /// <summary>
    /// Accuracy in microseconds, as loadFrom computes it.
    /// </summary>
    public long getAccuracy()
    {
        var t = this;
        return t.accuracy;
    }

    public void setAccuracy(long value)
    {
        var t = this;
        t.accuracy = value;
    }

    public int getQualified()
    {
        var t = this;
        return t.qualified;
    }

    public void setQualified(int value)
    {
        var t = this;
        t.qualified = value;
    }

    public int getTimestampType()
    {
        var t = this;
        return t.timestampType;
    }

    public void setTimestampType([sbx200jl("TimestampTypeEnum")] int value)
    {
        var t = this;
        t.timestampType = value;
    }

    public int getValidationResult()
    {
        var t = this;
        return t.validationResult;
    }

    public void setValidationResult([sbx200jl("SignatureValidity")] int value)
    {
        var t = this;
        t.validationResult = value;
    }

    public int getChainValidationResult()
    {
        var t = this;
        return t.chainValidationResult;
    }

    public void setChainValidationResult([sbx200jl("ChainValidity")] int value)
    {
        var t = this;
        t.chainValidationResult = value;
    }

    public int getChainValidationDetails()
    {
        var t = this;
        return t.chainValidationDetails;
    }

    public void setChainValidationDetails(int value)
    {
        var t = this;
        t.chainValidationDetails = value;
    }

    public string getValidationLog()
    {
        var t = this;
        return t.validationLog;
    }

    public void setValidationLog(string value)
    {
        var t = this;
        t.validationLog = value;
    }

    /// <summary>
    /// Sets exactly the values reset sets, so both lists must be kept in step when a field is
    /// added.
    /// </summary>
    public TimestampInfo()
    {
        var t = this;
        t.bytes = sbx200jo.h();
        t.hashAlgorithm = "";
        t.serialNumber = sbx200jo.h();
        t.time = sbx200jo.g();
        t.tsaName = "";
        t.accuracy = 0;
        t.chainValidationResult = 3;
        t.chainValidationDetails = 0;
        t.timestampType = 0;
        t.qualified = 0;
        t.validationResult = 1;
        t.validationLog = "";
        t.signerIssuerRDN = "";
        t.signerSerialNumber = sbx200jo.h();
        t.signerSKI = sbx200jo.h();
    }

    public override void cj()
    {
        base.cj();
    }

    public void reset()
    {
        var t = this;
        t.bytes = sbx200jo.h();
        t.hashAlgorithm = "";
        t.serialNumber = sbx200jo.h();
        t.time = sbx200jo.g();
        t.tsaName = "";
        t.accuracy = 0;
        t.chainValidationResult = 3;
        t.chainValidationDetails = 0;
        t.timestampType = 0;
        t.qualified = 0;
        t.validationResult = 1;
        t.validationLog = "";
        t.signerIssuerRDN = "";
        t.signerSerialNumber = sbx200jo.h();
        t.signerSKI = sbx200jo.h();
    }

    /// <summary>
    /// A null info returns at once and leaves every field as it was; there is no reset here, so the
    /// validation, qualified and type fields keep their earlier values in all cases.
    /// </summary>
    public void loadFrom(SBTSPClient.TElClientTSPInfo info)
    {
        var t = this;
        if (info == null)
        {
            return;
        }

        // The CMS bytes, serial number and signer arrays are stored as received, without the
        // sbx200jo.a step that setBytes and setSerialNumber apply.
        t.bytes = info.CMS;
        t.hashAlgorithm = sbx200kj.d(info.HashAlgorithm);
        t.serialNumber = info.SerialNumber;
        t.time = info.Time;
        // The TSA name is kept only when set, non-empty and a URI general name; any other name
        // type gives an empty string.
        if (info.TSANameSet && !info.TSAName.IsEmpty)
        {
            switch (info.TSAName.NameType)
            {
                case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
                    t.tsaName = info.TSAName.UniformResourceIdentifier;
                    break;
                default:
                    t.tsaName = "";
                    break;
            }
        }
        else
        {
            t.tsaName = "";
        }

        if (info.AccuracySet)
        {
            // Folds seconds, milliseconds and microseconds into microseconds: 1 s, 500 ms and 20
            // µs give 1,000,000 + 500,000 + 20 = 1,500,020.
            t.accuracy = info.AccuracySec * 1000000 + info.AccuracyMilli * 1000 + info.AccuracyMicro;
        }
        else
        {
            t.accuracy = 0;
        }

        t.signerIssuerRDN = info.GetSignerIssuerRDN();
        t.signerSerialNumber = info.GetSignerSerialNumber();
        t.signerSKI = info.GetSignerSubjectKeyIdentifier();
    }

    public void setTimeValue(DateTime value)
    {
        var t = this;
        t.time = value;
    }

    /// <summary>
    /// Maps CMS timestamp kinds to codes 3 to 9; a content timestamp gets 5 although it is listed
    /// last, an unknown kind gives 0, and codes 1 and 2 are never produced here.
    /// </summary>
    public void loadTimestampType(SBCMS.TSBCMSTimestampType value)
    {
        var t = this;
        switch (value)
        {
            case SBCMS.TSBCMSTimestampType.cvtGeneric:
                t.timestampType = 3;
                break;
            case SBCMS.TSBCMSTimestampType.cvtESC:
                t.timestampType = 4;
                break;
            case SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs:
                t.timestampType = 6;
                break;
            case SBCMS.TSBCMSTimestampType.cvtArchive:
                t.timestampType = 7;
                break;
            case SBCMS.TSBCMSTimestampType.cvtArchive2:
                t.timestampType = 8;
                break;
            case SBCMS.TSBCMSTimestampType.cvtArchive3:
                t.timestampType = 9;
                break;
            case SBCMS.TSBCMSTimestampType.cvtContent:
                t.timestampType = 5;
                break;
            default:
                t.timestampType = 0;
                break;
        }
    }

    /// <summary>
    /// Setting goes through setBytes, so sbx200jo.a is applied to the value as well.
    /// </summary>
    public byte[] Bytes
    {
        get
        {
            var t = this;
            return t.getBytes();
        }
        set
        {
            var t = this;
            t.setBytes(value);
        }
    }

    public string HashAlgorithm
    {
        get
        {
            var t = this;
            return t.getHashAlgorithm();
        }
        set
        {
            var t = this;
            t.setHashAlgorithm(value);
        }
    }

    public byte[] SerialNumber
    {
        get
        {
            var t = this;
            return t.getSerialNumber();
        }
        set
        {
            var t = this;
            t.setSerialNumber(value);
        }
    }

    public string Time
    {
        get
        {
            var t = this;
            return t.getTime();
        }
        set
        {
            var t = this;
            t.setTime(value);
        }
    }

    public string TSAName
    {
        get
        {
            var t = this;
            return t.getTSAName();
        }
        set
        {
            var t = this;
            t.setTSAName(value);
        }
    }


    public long Accuracy
    {
        get
        {
            var t = this;
            return t.getAccuracy();
        }
        set
        {
            var t = this;
            t.setAccuracy(value);
        }
    }

    /// <summary>
    /// The three signer properties have no setters; only loadFrom and j change their fields.
    /// </summary>
    public string SignerIssuerRDN
    {
        get
        {
            return signerIssuerRDN;
        }
    }

    public byte[] SignerSerialNumber
    {
        get
        {
            return signerSerialNumber;
        }
    }

    public byte[] SignerSubjectKeyIdentifier
    {
        get
        {
            return signerSKI;
        }
    }


    [sbx200jl("QualifiedStatus")]
    public int Qualified
    {
        get
        {
            var t = this;
            return t.getQualified();
        }
        set
        {
            var t = this;
            t.setQualified(value);
        }
    }

    [sbx200jl("TimestampTypeEnum")]
    public int TimestampType
    {
        get
        {
            var t = this;
            return t.getTimestampType();
        }
        set
        {
            var t = this;
            t.setTimestampType(value);
        }
    }

    [sbx200jl("SignatureValidity")]
    public int ValidationResult
    {
        get
        {
            var t = this;
            return t.getValidationResult();
        }
        set
        {
            var t = this;
            t.setValidationResult(value);
        }
    }

    [sbx200jl("ChainValidity")]
    public int ChainValidationResult
    {
        get
        {
            var t = this;
            return t.getChainValidationResult();
        }
        set
        {
            var t = this;
            t.setChainValidationResult(value);
        }
    }

    public int ChainValidationDetails
    {
        get
        {
            var t = this;
            return t.getChainValidationDetails();
        }
        set
        {
            var t = this;
            t.setChainValidationDetails(value);
        }
    }

    public string ValidationLog
    {
        get
        {
            var t = this;
            return t.getValidationLog();
        }
        set
        {
            var t = this;
            t.setValidationLog(value);
        }
    }
    /// <summary>
    /// Backing fields are protected internal, so subclasses and code in the same assembly can write
    /// them without the setters.
    /// </summary>
    protected internal byte[] bytes;
    protected internal string hashAlgorithm;
    protected internal byte[] serialNumber;
    protected internal DateTime time;
    protected internal string tsaName;
    protected internal long accuracy;
    protected internal int chainValidationResult;
    protected internal int chainValidationDetails;
    protected internal int qualified;
    protected internal int timestampType;
    protected internal int validationResult;
    protected internal string validationLog;
    protected internal string signerIssuerRDN;
    protected internal byte[] signerSerialNumber;
    protected internal byte[] signerSKI;
}
