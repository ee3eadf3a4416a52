/*
 * Models an X.509 attribute certificate in two layers: TElAttributeCertificateInfo holds the
 * signed body (version, holder, issuer, signature algorithm, serial number, validity, attributes,
 * optional issuer unique ID and extensions) and converts it to and from an ASN.1 tag tree.
 * TElAttributeCertificate reads a whole certificate from a stream or file. It passes the first
 * element to the info object, keeps that element's encoded bytes in FData, and stores the outer
 * signature algorithm and signature value. Validate then checks the signature over FData with the
 * issuer certificate's key. The info object owns and frees the attribute and extension objects in
 * its lists.
 */
using System;
using System.IO;

using SBAttrCert;
using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBUtils;
using SBLists;
using SBX509;
using SBBaseClasses;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBTypes;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;

namespace SBAttrCert {

////////////////////////////////////////////////////////////////////////////////
// TElAttributeCertificateInfo

public class TElAttributeCertificateInfo : TSBDisposableBase {
	



/// <summary>
/// Only version value 1 is accepted by LoadFromTag, and the constructor starts from that value.
/// </summary>
protected internal int FVersion;
protected internal TElACHolder FHolder;
protected internal TElACIssuer FIssuer;
/// <summary>
/// Left null by the constructor; SaveToTag calls into it, so it must be set by loading or through
/// Signature before saving.
/// </summary>
protected internal TElAlgorithmIdentifier FSignature;
protected internal byte[] FSerialNumber;
protected internal TElACValidityPeriod FValidityPeriod;
/// <summary>
/// Holds TElACAttribute objects that this instance owns: Destroy and a reload call Free on each
/// one.
/// </summary>
protected internal ArrayList FAttributes;
protected internal byte[] FIssuerUniqueID;
protected internal ArrayList FExtensions;


/// <summary>
/// Returns null instead of throwing when Index is outside 0..Count-1.
/// </summary>
protected internal TElACAttribute GetAttribute(int Index) {
    if ((Index >= 0) && (Index < FAttributes.Count)) {
        return ((FAttributes[Index]) as TElACAttribute);
    } else {
        return null;
    }
}



protected internal int GetAttributeCount() {
    int result = FAttributes.Count;
    return result;
}



protected internal TElACExtension GetExtension(int Index) {
    if ((Index >= 0) && (Index < FExtensions.Count)) {
        return ((FExtensions[Index]) as TElACExtension);
    } else {
        return null;
    }
}



protected internal int GetExtensionCount() {
    int result = FExtensions.Count;
    return result;
}

public TElAttributeCertificateInfo () : base() {
    FVersion = 1;
    FHolder = new TElACHolder();
    FIssuer = new TElACIssuer();
    FSignature = null;
    FSerialNumber = ((byte[])(BytesOfString("\0")));
    FValidityPeriod = new TElACValidityPeriod();
    FAttributes = new ArrayList();
    FIssuerUniqueID = EmptyArray();
    FExtensions = new ArrayList();
}

public override void Destroy() {
        object copyOfInt0;
        int cnt, i;
    
 // With an empty list cnt is -1, so the i <= cnt guard skips the do-while; with 3 items cnt is 2
 // and the loop runs for i = 0, 1 and 2.
 i = 0;
    cnt = FAttributes.Count - 1;
    if (i <= cnt)
    do {
            ((FAttributes[i]) as TElACAttribute).Free();
    	i++;
	} while(!(i == cnt + 1));
    
 i = 0;
    cnt = FExtensions.Count - 1;
    if (i <= cnt)
    do {
            ((FExtensions[i]) as TElACExtension).Free();
    	i++;
	} while(!(i == cnt + 1));
    
    // The lists are freed only after their items, because the items are reached through the lists.
    copyOfInt0 = FAttributes;
    FreeAndNil(ref copyOfInt0); FAttributes = (ArrayList)copyOfInt0;
    copyOfInt0 = FExtensions;
    FreeAndNil(ref copyOfInt0); FExtensions = (ArrayList)copyOfInt0;
    copyOfInt0 = FHolder;
    FreeAndNil(ref copyOfInt0); FHolder = (TElACHolder)copyOfInt0;
    copyOfInt0 = FIssuer;
    FreeAndNil(ref copyOfInt0); FIssuer = (TElACIssuer)copyOfInt0;
    copyOfInt0 = FValidityPeriod;
    FreeAndNil(ref copyOfInt0); FValidityPeriod = (TElACValidityPeriod)copyOfInt0;
    copyOfInt0 = FSignature;
    FreeAndNil(ref copyOfInt0); FSignature = (TElAlgorithmIdentifier)copyOfInt0;
    ReleaseArray(ref FIssuerUniqueID);
    base.Destroy();
}

/// <summary>
/// Expects a SEQUENCE (0x30) of at least 7 fields in a fixed order: version, holder, issuer,
/// signature algorithm, serial number, validity period and the attribute sequence. Fields from
/// index 7 on are optional.
/// </summary>
public void LoadFromTag(TElASN1ConstrainedTag Tag) {
    TElASN1ConstrainedTag cTag, cTag1;
    TElASN1SimpleTag Field;
    int i, cnt;
    TElACAttribute Attribute;
    TElACExtension Extension;
    byte[] Attr_Bytes;
    

    if (!Tag.CheckType(0x30, true))
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
    
    if (Tag.Count < 7)
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");


    Field = (TElASN1SimpleTag)Tag.GetField(0);
    FVersion = ASN1ReadInteger(Field);
    if (FVersion != 1)
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

        // Fields 1–6 are cast to their expected tag kind with no further check, so a field of the
        // wrong kind fails at the cast.
        cTag = (TElASN1ConstrainedTag)Tag.GetField(1);
    FHolder.LoadFromTag(cTag);
        cTag = (TElASN1ConstrainedTag)Tag.GetField(2);
    FIssuer.LoadFromTag(cTag);
    

    cTag = (TElASN1ConstrainedTag)Tag.GetField(3);
    FSignature = TElAlgorithmIdentifier.CreateFromTag(cTag);
    Field = (TElASN1SimpleTag)Tag.GetField(4);
    FSerialNumber = Field.Content;


        cTag = (TElASN1ConstrainedTag)Tag.GetField(5);
    Attr_Bytes = null;
    FValidityPeriod.LoadFromTag(cTag);
    

    cTag = (TElASN1ConstrainedTag)Tag.GetField(6);

    // Old attributes, extensions and issuer ID are dropped only at this point, after holder,
    // issuer, signature, serial and validity have already been overwritten.
    for (i = 0; i < FAttributes.Count; i++)
        ((FAttributes[i]) as TElACAttribute).Free();
    FAttributes.Clear();
    for (i = 0; i < FExtensions.Count; i++)
        ((FExtensions[i]) as TElACExtension).Free();
    FExtensions.Clear();
    FIssuerUniqueID = EmptyArray();


    i = 0;
    cnt = cTag.Count - 1;
    if (i <= cnt)
    do {
        cTag1 = (TElASN1ConstrainedTag)cTag.GetField(i);

        // The attribute's OID picks the concrete TElACAttribute type through CreateInstance; a
        // missing or empty OID rejects the whole certificate.
        Attr_Bytes = TElACAttribute.ExtractOID(cTag1);
        if ( (System.Array) Attr_Bytes == null || ((System.Array)Attr_Bytes).Length == 0)
            throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
        Attribute = TElACAttribute.CreateInstance(Attr_Bytes);
        ReleaseArray(ref Attr_Bytes);
        try {
            Attribute.LoadFromTag(cTag1);
            FAttributes.Add(Attribute);
        }catch(Exception){
            object copyOfInt0 = Attribute;
            FreeAndNil(ref copyOfInt0); Attribute = (TElACAttribute)copyOfInt0;
            throw;}
    	i++;
	} while(!(i == cnt + 1));

    i = 7;
    cnt = Tag.Count - 1;
    if (i <= cnt)
    do {
        // Each optional trailing field is handled by tag id: a BIT STRING (0x03) becomes the
        // issuer unique ID and a SEQUENCE (0x30) is read as the extension list. Fields with other
        // ids are skipped.
        if (Tag.GetField(i).TagId == 0x03)
        {
            Field = (TElASN1SimpleTag)Tag.GetField(i);
            FIssuerUniqueID = __Global.ACReadBitString(Field.Content);
        } else
   	if (Tag.GetField(i).TagId == 0x30)
	{
	    cTag = (TElASN1ConstrainedTag)Tag.GetField(i);
	    int i0 = 0, cnt0 = cTag.Count - 1;
	    if (i0 <= cnt0)
	        do
	        {
                    cTag1 = (TElASN1ConstrainedTag)cTag.GetField(i0);
        	    Attr_Bytes = TElACExtension.ExtractOID(cTag1);
        	    if ((System.Array) Attr_Bytes == null || ((System.Array)Attr_Bytes).Length == 0)
        		throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
        	    Extension = TElACExtension.CreateInstance(Attr_Bytes);
        	    ReleaseArray(ref Attr_Bytes);
		    try
        	    {
	                Extension.LoadFromTag(cTag1);
	                FExtensions.Add(Extension);
		    }catch(Exception){
        		object copyOfInt0 = Extension;
			FreeAndNil(ref copyOfInt0); Extension = (TElACExtension)copyOfInt0;
			throw;}
		    i0++;
	        } while(!(i0 == cnt0 + 1));
	}
    	i++;
	} while(!(i == cnt + 1));
 }







/// <summary>
/// Writes fields in the same order LoadFromTag reads them, so a saved tag can be loaded back. The
/// optional issuer ID and extensions are written only when present.
/// </summary>
public void SaveToTag(TElASN1ConstrainedTag Tag) {
    TElASN1ConstrainedTag cTag, cTag1;
    TElASN1SimpleTag Field;
    int i, cnt;
    

    Tag.TagId = 0x30;

    Field = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    ASN1WriteInteger(Field, FVersion);

        cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    FHolder.SaveToTag(cTag);
        cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    FIssuer.SaveToTag(cTag);

    cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    FSignature.SaveToTag(cTag);

    Field = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
    // 0x02 is the ASN.1 INTEGER tag; the serial bytes are stored as given, with no re-encoding.
    Field.TagId = 0x02;
    Field.Content = FSerialNumber;

        cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
    FValidityPeriod.SaveToTag(cTag);

    // At least one attribute is required. The exception comes after the earlier fields have
    // already been added to Tag, so Tag is left partly filled.
    if (FAttributes.Count > 0)
    {
        cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        cTag.TagId = 0x30;
        cnt = FAttributes.Count - 1; i = 0;
        if (i <= cnt)
        do
        {
            cTag1 = (TElASN1ConstrainedTag)cTag.GetField(cTag.AddField(true));
            (FAttributes[i] as TElACAttribute).SaveToTag(cTag1);
    	    i++;
	} while(!(i == cnt + 1));
    } else {
        throw new EElAttrCertificateError(37378, "Mandatory certificate field is missing");
    }


    if ((System.Array) FIssuerUniqueID != null && ((System.Array)FIssuerUniqueID).Length > 0)
    {
        Field = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
        Field.TagId = 0x03;
        Field.Content = __Global.ACWriteBitString(FIssuerUniqueID);
    }

    if (FExtensions.Count > 0)
    {
        cTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
        cTag.TagId = 0x30;
        cnt = FExtensions.Count - 1; i = 0;
        if (i <= cnt)
        do
        {
            cTag1 = (TElASN1ConstrainedTag)cTag.GetField(cTag.AddField(true));
            (FExtensions[i] as TElACExtension).SaveToTag(cTag1);
    	    i++;
	} while(!(i == cnt + 1));
    }
}




/// <summary>
/// The list keeps the passed object itself, and Destroy will Free it.
/// </summary>
public int AddAttribute(TElACAttribute Value) {
    int result = FAttributes.Add(Value);
    return result;
}





/// <summary>
/// Removes the item from the list without calling Free on it; an out-of-range index is ignored.
/// </summary>
public void RemoveAttribute(int Index) {
    if (Index >= 0 && Index < FAttributes.Count)
        FAttributes.RemoveAt(Index);
}





// Adds an extension to extensions list
public int AddExtension(TElACExtension Value) {
    int result = FExtensions.Add(Value);
    return result;
}





public void RemoveExtension(int Index) {
    if (Index >= 0 && Index < FExtensions.Count)
        FExtensions.RemoveAt(Index);
}






/// <summary>
/// Setting any value other than 1 makes the saved form unreadable by LoadFromTag.
/// </summary>
public int Version {
    get {
    return FVersion;
}
    set {
    FVersion = value;
}
}



public TElACHolder Holder {
    get {
    return FHolder;
}
}



public TElACIssuer Issuer {
    get {
    return FIssuer;
}
}



public TElAlgorithmIdentifier Signature {
    get {
    return FSignature;
}
    set {
    FSignature = value;
}
}



public byte[] SerialNumber {
    get {
    return FSerialNumber;
}
    set {
    FSerialNumber = value;
}
}



public TElACValidityPeriod ValidityPeriod {
    get {
    return FValidityPeriod;
}
}



public byte[] IssuerUniqueID {
    get {
    return FIssuerUniqueID;
}
    set {
    FIssuerUniqueID = value;
}
}



// Indexed access to attributes in the list. Use Add/RemoveAttribute
// to add or remove items.

[System.Runtime.CompilerServices.IndexerName("Attributes")]
public TElACAttribute this[int Index] {
    get {
 return GetAttribute(Index );
}
}



public int AttributeCount {
    get {
    return GetAttributeCount() ;
}
}



public TElACExtension get_Extensions(int Index) {
    return GetExtension(Index) ;
}



public int ExtensionCount {
    get {
    return GetExtensionCount() ;
}
}



} // class TElAttributeCertificateInfo


////////////////////////////////////////////////////////////////////////////////
// TElAttributeCertificate

[PopulateAsyncMethodsAttribute(true)]
public class TElAttributeCertificate : TSBControlBase {

protected internal TElCustomCryptoProvider FCryptoProvider;
protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
protected internal TElAttributeCertificateInfo FCertInfo;
protected internal TElAlgorithmIdentifier FSignatureAlg;
protected internal byte[] FSignatureValue;
protected internal byte[] FData;

/// <summary>
/// Tag is the root produced by LoadFromStream and must hold exactly one child: a SEQUENCE of the
/// info body, the signature algorithm and the signature BIT STRING.
/// </summary>
protected internal void LoadFromTag(TElASN1ConstrainedTag Tag) 
{
    TElASN1ConstrainedTag cTag;
    TElASN1SimpleTag sTag;

    if (Tag.Count != 1)
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

    Tag = (TElASN1ConstrainedTag)Tag.GetField(0);
    if (!Tag.CheckType(0x30, true))
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
    if (Tag.Count != 3)
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

    cTag = (TElASN1ConstrainedTag)Tag.GetField(0);
    FCertInfo.LoadFromTag(cTag);



    // Backup original data - needed for certificate verification

        int tmpStreamPosition0 = 0;
        // FData is filled from the info element that was just parsed. The resize trims it to the
        // length reported in tmpStreamPosition0, and Validate verifies the signature over exactly
        // these bytes.
        cTag.SaveToBuffer(ref FData, 0, ref tmpStreamPosition0);
        SetLength(ref FData, tmpStreamPosition0);
        cTag.SaveToBuffer(ref FData, 0, ref tmpStreamPosition0);
        SetLength(ref FData, tmpStreamPosition0);
    




        cTag = (TElASN1ConstrainedTag)Tag.GetField(1);
    FSignatureAlg = TElAlgorithmIdentifier.CreateFromTag(cTag);

    sTag = (TElASN1SimpleTag)Tag.GetField(2);
    if (!sTag.CheckType(0x03, false))
        throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

    // The BIT STRING content is decoded by ACReadBitString before it is stored as the raw
    // signature.
    FSignatureValue = __Global.ACReadBitString(sTag.Content);
}






//SaveToTag makes no sense here because we can't sign
//at this point
public TElAttributeCertificate () : base() {
    FCertInfo = new TElAttributeCertificateInfo();
    FSignatureAlg = null;
    FSignatureValue = EmptyArray();
    FCryptoProviderManager = null;
    FCryptoProvider = null;
}

public override void Destroy() {
    object copyOfInt0;
    copyOfInt0 = FCertInfo;
    FreeAndNil(ref copyOfInt0); FCertInfo = (TElAttributeCertificateInfo)copyOfInt0;
    copyOfInt0 = FSignatureAlg;
    FreeAndNil(ref copyOfInt0); FSignatureAlg = (TElAlgorithmIdentifier)copyOfInt0;
    ReleaseArray(ref FSignatureValue);
    base.Destroy();
}

/// <summary>
/// The temporary tag tree is freed in finally, so it is released even when parsing throws.
/// </summary>
public void LoadFromStream(Stream Strm) {
    TElASN1ConstrainedTag Tag;
    

    Tag = TElASN1ConstrainedTag.CreateInstance();
    try {
        Tag.LoadFromStream(Strm, 0);
        LoadFromTag(Tag);
    } finally {
	object copyOfInt0 = Tag;
    FreeAndNil(ref copyOfInt0); Tag = (TElASN1ConstrainedTag)copyOfInt0;}
}

public void LoadFromFile(string Filename) {
    FileStream Strm;
    

    // The file is opened read-only and other readers are allowed, so a file already opened for
    // reading elsewhere can still be loaded.
    Strm = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
    try {
        LoadFromStream(Strm);
    } finally {
	Strm.Close();
        object copyOfInt0 = Strm;
        FreeAndNil(ref copyOfInt0); Strm = (FileStream)copyOfInt0;
    }
}

/// <summary>
/// Returns true only when the stored signature verifies over FData with the issuer's key. The
/// algorithm and parameters come from CertInfo.Signature, and a certificate without that identifier
/// returns false.
/// </summary>
public bool Validate(SBX509.TElX509Certificate IssuerCert) {
    bool result = false;
    TElPublicKeyCryptoFactory factory;
    TElPublicKeyCrypto pkcrypto;

    CheckLicenseKey();

    try
    {
	if (FCertInfo.FSignature == null)
		return result;

	// FCryptoProviderManager and FCryptoProvider may still be null here; they are passed through
	// to the factory as they stand.
	factory = new TElPublicKeyCryptoFactory(FCryptoProviderManager, FCryptoProvider);
	object copyOfInt0;
	try {
	// The factory is freed as soon as the crypto instance exists; pkcrypto is freed in its own
	// finally block.
	pkcrypto = factory.CreateInstance(FCertInfo.FSignature.Algorithm);
	} finally {
	copyOfInt0 = factory;
	FreeAndNil(ref copyOfInt0); factory = (TElPublicKeyCryptoFactory)copyOfInt0;}

	try {
	    pkcrypto.KeyMaterial = IssuerCert.KeyMaterial;
	    pkcrypto.LoadParameters(FCertInfo.FSignature);
	    // InputIsHash false makes the verifier take FData as the whole message rather than as a
	    // ready digest.
	    pkcrypto.InputIsHash = false;
	    // A VerifyDetached result of 0 means the signature verified; a null FData or
	    // FSignatureValue is passed with length 0.
	    result = (pkcrypto.VerifyDetached(FData, 0, (FData == null) ? 0 : FData.Length, FSignatureValue, 0, (FSignatureValue == null) ? 0 : FSignatureValue.Length) == 0);
	} finally {
	copyOfInt0 = pkcrypto;
	FreeAndNil(ref copyOfInt0); pkcrypto = (TElPublicKeyCrypto)copyOfInt0;}
    }catch(Exception E){
        // DefaultExceptionHandler decides per exception whether it is rethrown; otherwise the
        // failure counts as an invalid signature.
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
            throw;
        result = false;
    }
    return result;
}

public TElCustomCryptoProvider CryptoProvider {
    get {
    return FCryptoProvider;
}
    set {
    FCryptoProvider = value;
}
}



public TElCustomCryptoProviderManager CryptoProviderManager {
    get {
    return FCryptoProviderManager;
}
    set {
    FCryptoProviderManager = value;
}
}



/// <summary>
/// Empty until a certificate has been loaded; these are the signed bytes that Validate checks.
/// </summary>
public byte[] Data {
    get {
    return FData;
}
}



public TElAttributeCertificateInfo CertInfo {
    get {
    return FCertInfo;
}
}



public TElAlgorithmIdentifier SignatureAlg {
    get {
    return FSignatureAlg;
}
}



public byte[] SignatureValue {
    get {
    return FSignatureValue;
}
}



} // class TElAttributeCertificate
} // namespace SBAttrCert
