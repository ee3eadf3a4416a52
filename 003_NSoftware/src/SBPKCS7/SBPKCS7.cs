namespace SBPKCS7
{

using System;
using SBUtils;
using SBBaseClasses;
using SBPKCS7Utils;
using SBASN1Tree;
using SBLists;


/// <summary>
/// Holds the encrypted content as an ordered list of ASN.1 data sources that it owns; each part is
/// freed when the parts are cleared or the object is destroyed.
/// </summary>
public class TElPKCS7EncryptedContent : TSBDisposableBase
{
    internal byte[] FContentType;
    internal byte[] FContentEncryptionAlgorithm;
    internal byte[] FContentEncryptionAlgorithmParams;
    internal bool FUseImplicitContentEncoding;
    internal ArrayList FEncryptedContentParts;
    
    internal int AddContentPart(TElASN1DataSource DataSource)
    {
        int  Result = 0;
        TElASN1DataSource TempDataSource = default(TElASN1DataSource);
        TempDataSource = new TElASN1DataSource();
        // The caller's data source is cloned into a new instance, so the list owns its part and
        // the caller keeps ownership of DataSource.
        DataSource.Clone(TempDataSource);
        Result = FEncryptedContentParts.Add(TempDataSource);
        return Result;
    }
    
    internal int AddContentPart(byte[] Value)
    {
        int  Result = 0;
        TElASN1DataSource TempDataSource = default(TElASN1DataSource);
        TempDataSource = new TElASN1DataSource();
        TempDataSource.Init(Value);
        Result = FEncryptedContentParts.Add(TempDataSource);
        return Result;
    }
    
    public int AddContentPart()
    {
        int  Result;
        // Adds an empty part and returns its index, which the caller can pass to
        // GetEncryptedContentPart to fill it.
        Result = FEncryptedContentParts.Add(new TElASN1DataSource());
        return Result;
    }
    
    internal int GetEncryptedContentPartCount()
    {
        int  Result;
        Result = FEncryptedContentParts.Count;
        return Result;
    }
    
    /// <summary>
    /// Concatenates the parts in list order; with no parts the result is an empty array. For parts
    /// of 3 and 5 bytes the result is 8 bytes.
    /// </summary>
    internal byte[] GetEncryptedContent()
    {
        byte[] Result = SBUtils.__Global.EmptyArray();
        int i = 0;
        int tmp1 = FEncryptedContentParts.Count - 1;
        i = 0;
        // The do-while is guarded so nothing runs when the list is empty, where tmp1 is -1.
        if (i <= tmp1)
        do
        {
            Result = SBUtils.__Global.SBConcatArrays(Result, (FEncryptedContentParts[i] as TElASN1DataSource).ToBuffer());
            i++;
        }
        while (i != tmp1 + 1);
        return Result;
    }
    
    /// <summary>
    /// Replaces all existing parts with one part holding Value.
    /// </summary>
    internal void SetEncryptedContent(byte[] Value)
    {
        TElPKCS7EncryptedContent __self = this;
        __self.ClearContentParts();
        __self.AddContentPart(Value);
    }
    
    /// <summary>
    /// Ensures at least one part exists and returns the first one; reading this on an empty object
    /// therefore adds a part as a side effect.
    /// </summary>
    internal TElASN1DataSource GetDataSource()
    {
        TElASN1DataSource  Result;
        TElPKCS7EncryptedContent __self = this;
        if (__self.GetEncryptedContentPartCount() == 0)
        {
            FEncryptedContentParts.Add(new TElASN1DataSource());
        }
        Result = __self.GetEncryptedContentPart(0);
        return Result;
    }
    
    /// <summary>
    /// Setters store a clone, so later changes to the caller's array do not affect this object;
    /// getters return the stored array itself.
    /// </summary>
    internal void SetContentType(byte[] V)
    {
        FContentType =  SBUtils.__Global.CloneArray(V);
    }
    
    internal void SetContentEncryptionAlgorithm(byte[] V)
    {
        FContentEncryptionAlgorithm =  SBUtils.__Global.CloneArray(V);
    }
    
    internal void SetContentEncryptionAlgorithmParams(byte[] V)
    {
        FContentEncryptionAlgorithmParams =  SBUtils.__Global.CloneArray(V);
    }
    
    /// <summary>
    /// Index must be within 0 to EncryptedContentPartCount - 1; the ArrayList indexer rejects
    /// anything else.
    /// </summary>
    public TElASN1DataSource GetEncryptedContentPart(int Index)
    {
        TElASN1DataSource  Result;
        Result = (FEncryptedContentParts[Index] as TElASN1DataSource);
        return Result;
    }
    
    public TElPKCS7EncryptedContent()
            :
            base()
    {
        FEncryptedContentParts = new ArrayList();
        FUseImplicitContentEncoding = false;
    }
    
    public override void Destroy()
    {
        TElPKCS7EncryptedContent __self = this;
        // Parts are freed before the list itself, since freeing the list does not free its
        // elements.
        __self.ClearContentParts();
        object TempObject = FEncryptedContentParts;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FEncryptedContentParts = null;
        SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentEncryptionAlgorithm, ref FContentEncryptionAlgorithmParams);
        base.Destroy();
    }
    
    /// <summary>
    /// Each part is freed before the list is cleared, since the list owns its parts; clearing alone
    /// would leave them unreleased.
    /// </summary>
    public void ClearContentParts()
    {
        int i = 0;
        int tmp1 = FEncryptedContentParts.Count - 1;
        i = 0;
        if (i <= tmp1)
        do
        {
            (FEncryptedContentParts[i] as TElASN1DataSource).Free();
            i++;
        }
        while (i != tmp1 + 1);
        FEncryptedContentParts.Clear();
    }
    
    /// <summary>
    /// The type of the encrypted content.
    /// </summary>
    /// <remarks>
    /// This property contains the value of the content type of the encrypted value.
    /// </remarks>
    public byte[] ContentType
    {
        get
        {
            return FContentType;
        }
        set
        {
            TElPKCS7EncryptedContent __self = this;
            __self.SetContentType(value);
        }
    }
    
    /// <summary>
    /// The content encryption algorithm.
    /// </summary>
    /// <remarks>
    /// This property contains the OID of the algorithm used for encryption of the content.
    /// </remarks>
    public byte[] ContentEncryptionAlgorithm
    {
        get
        {
            return FContentEncryptionAlgorithm;
        }
        set
        {
            TElPKCS7EncryptedContent __self = this;
            __self.SetContentEncryptionAlgorithm(value);
        }
    }
    
    /// <summary>
    /// The content encryption algorithm parameters.
    /// </summary>
    /// <remarks>
    /// This property provides the encryption algorithm's parameters.
    /// </remarks>
    public byte[] ContentEncryptionAlgorithmParams
    {
        get
        {
            return FContentEncryptionAlgorithmParams;
        }
        set
        {
            TElPKCS7EncryptedContent __self = this;
            __self.SetContentEncryptionAlgorithmParams(value);
        }
    }
    
    /// <summary>
    /// The encrypted data.
    /// </summary>
    public byte[] EncryptedContent
    {
        get
        {
            TElPKCS7EncryptedContent __self = this;
            return __self.GetEncryptedContent();
        }
        set
        {
            TElPKCS7EncryptedContent __self = this;
            __self.SetEncryptedContent(value);
        }
    }

    /// <summary>
    /// [Read-only] The i-th part of the encrypted value.
    /// </summary>
    /// <remarks>
    /// This property provides access to the i-th element of the EncryptedContentParts array. Use it to get the separate parts of the resulting encrypted value and to set values of these parts.
    /// </remarks>
    [System.Runtime.CompilerServices.IndexerName("EncryptedContentParts")]
    public TElASN1DataSource this[int Index]
    {
        get
        {
            TElPKCS7EncryptedContent __self = this;
            return __self.GetEncryptedContentPart(Index);
        }
    }

    /// <summary>
    /// [Read-only] The number of parts of the encrypted content.
    /// </summary>
    public int EncryptedContentPartCount
    {
        get
        {
            TElPKCS7EncryptedContent __self = this;
            return __self.GetEncryptedContentPartCount();
        }
    }

    /// <summary>
    /// [Read-only] The ASN.1 data source providing access to the encrypted content.
    /// </summary>
    public TElASN1DataSource DataSource
    {
        get
        {
            TElPKCS7EncryptedContent __self = this;
            return __self.GetDataSource();
        }
    }

    /// <summary>
    /// It is used to distinguish implicit and explicit style content.
    /// </summary>
    public bool UseImplicitContentEncoding
    {
        set
        {
            FUseImplicitContentEncoding = value;
        }
        get
        {
            return FUseImplicitContentEncoding;
        }
    }
    
}


public class TElPKCS7Signer : TSBDisposableBase
{
    internal int FVersion;
    internal TElPKCS7Issuer FIssuer;
    internal byte[] FDigestAlgorithm;
    internal byte[] FDigestAlgorithmParams;
    internal TElPKCS7Attributes FAuthenticatedAttributes;
    internal TElPKCS7Attributes FUnauthenticatedAttributes;
    internal byte[] FDigestEncryptionAlgorithm;
    internal byte[] FDigestEncryptionAlgorithmParams;
    internal byte[] FEncryptedDigest;
    internal byte[] FAuthenticatedAttributesPlain;
    internal byte[] FSortedAuthenticatedAttributesPlain;
    internal byte[] FContent;
    internal byte[] FEncodedValue;
    internal byte[] FArchivalEncodedValue;
    internal bool FWriteNullInDigestEncryptionAlgID;
    
    protected byte[] GetAuthenticatedAttributesPlain()
    {
        byte[] Result = null;
        int OutSize = 0;
        TElASN1ConstrainedTag TempTag = default(TElASN1ConstrainedTag);
        // The encoding is cached: it is built only when the cache is null or empty. Changing
        // AuthenticatedAttributes afterwards does not refresh it until
        // RecalculateAuthenticatedAttributes clears the cache.
        if ((FAuthenticatedAttributesPlain != null ? FAuthenticatedAttributesPlain.Length : 0) <= 0)
        {
            TempTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // 49 is the tag SaveAttributes is given for the attribute set; the sorted encoding
                // uses the same value, so both encodings differ only in attribute order.
                SBPKCS7Utils.__Global.SaveAttributes(TempTag, FAuthenticatedAttributes, 49);
                OutSize = 0;
                SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, OutSize);
                // First call with a zero-length buffer and OutSize 0 only reports the needed size
                // in OutSize; the buffer is then sized and the second call writes the encoding.
                // Dropping either call leaves the cache empty or truncated.
                TempTag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref OutSize);
                SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, OutSize);
                TempTag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref OutSize);
            }
            finally
            {
                object TempObject = TempTag;
                SBUtils.__Global.FreeAndNil(ref TempObject);
                TempTag = null;
            }
        }
        // A copy is returned so callers cannot alter the cached encoding through the result.
        Result = SBUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
        return Result;
    }
    
    protected byte[] GetSortedAuthenticatedAttributesPlain()
    {
        byte[] Result = null;
        int OutSize = 0;
        TElASN1ConstrainedTag TempTag = default(TElASN1ConstrainedTag);
        TElPKCS7Attributes TempAttributes = default(TElPKCS7Attributes);
        if ((FSortedAuthenticatedAttributesPlain != null ? FSortedAuthenticatedAttributesPlain.Length : 0) <= 0)
        {
            TempAttributes = new TElPKCS7Attributes();
            try
            {
                // Sorting happens on a copy so FAuthenticatedAttributes keeps its current order;
                // AuthenticatedAttributesPlain and SortedAuthenticatedAttributesPlain can
                // therefore differ when the attributes are not already in lexicographic order.
                FAuthenticatedAttributes.Copy(TempAttributes);
                TempAttributes.SortLexicographically();
                TempTag = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    SBPKCS7Utils.__Global.SaveAttributes(TempTag, TempAttributes, 49);
                    OutSize = 0;
                    // Same two-pass sizing as the unsorted encoding: the first SaveToBuffer
                    // reports the size, the second fills the buffer of that size.
                    SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, OutSize);
                    TempTag.SaveToBuffer(ref FSortedAuthenticatedAttributesPlain, ref OutSize);
                    SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, OutSize);
                    TempTag.SaveToBuffer(ref FSortedAuthenticatedAttributesPlain, ref OutSize);
                }
                finally
                {
                    object TempObject = TempTag;
                    SBUtils.__Global.FreeAndNil(ref TempObject);
                    TempTag = null;
                }
            }
            finally
            {
                object TempObject = TempAttributes;
                SBUtils.__Global.FreeAndNil(ref TempObject);
                TempAttributes = null;
            }
        }
        Result = SBUtils.__Global.CloneArray(FSortedAuthenticatedAttributesPlain);
        return Result;
    }
    
    /// <summary>
    /// Stores a clone of V, so the caller's array can change afterwards without affecting the
    /// signer.
    /// </summary>
    protected void SetDigestAlgorithm(byte[] V)
    {
        FDigestAlgorithm =  SBUtils.__Global.CloneArray(V);
    }
    
    protected void SetDigestAlgorithmParams(byte[] V)
    {
        FDigestAlgorithmParams =  SBUtils.__Global.CloneArray(V);
    }
    
    protected void SetDigestEncryptionAlgorithm(byte[] V)
    {
        FDigestEncryptionAlgorithm =  SBUtils.__Global.CloneArray(V);
    }
    
    protected void SetDigestEncryptionAlgorithmParams(byte[] V)
    {
        FDigestEncryptionAlgorithmParams =  SBUtils.__Global.CloneArray(V);
    }
    
    protected void SetEncryptedDigest(byte[] V)
    {
        FEncryptedDigest =  SBUtils.__Global.CloneArray(V);
    }
    
    public TElPKCS7Signer()
            :
            base()
    {
        FAuthenticatedAttributes = new TElPKCS7Attributes();
        FUnauthenticatedAttributes = new TElPKCS7Attributes();
        // The attribute lists and issuer are owned by this signer and freed in Destroy; their
        // properties are read-only so the instances are never replaced.
        FIssuer = new TElPKCS7Issuer();
        // Set to true here and in Reset, so a new or reset signer has the same default.
        FWriteNullInDigestEncryptionAlgID = true;
    }
    
    public override void Destroy()
    {
        object TempObject = FAuthenticatedAttributes;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FAuthenticatedAttributes = null;
        TempObject = FUnauthenticatedAttributes;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FUnauthenticatedAttributes = null;
        TempObject = FIssuer;
        SBUtils.__Global.FreeAndNil(ref TempObject);
        FIssuer = null;
        SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigestEncryptionAlgorithm, ref FDigestEncryptionAlgorithmParams, ref FEncryptedDigest, ref FAuthenticatedAttributesPlain, ref FSortedAuthenticatedAttributesPlain, ref FContent, ref FEncodedValue, ref FArchivalEncodedValue);
        base.Destroy();
    }
    
    public void RecalculateAuthenticatedAttributes()
    {
        TElPKCS7Signer __self = this;
        __self.RecalculateAuthenticatedAttributes(false);
    }
    
    public void RecalculateAuthenticatedAttributes(bool Reorder)
    {
        TElPKCS7Signer __self = this;
        if (Reorder)
        {
            // With Reorder the live attribute list itself is sorted, so afterwards the plain and
            // sorted encodings match.
            FAuthenticatedAttributes.SortLexicographically();
        }
        // Both caches are emptied before the getters run, because the getters rebuild only an
        // empty cache; without this the old encodings would survive.
        SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
        SBUtils.__Global.SetLength(ref FSortedAuthenticatedAttributesPlain, 0);
        __self.GetAuthenticatedAttributesPlain();
        __self.GetSortedAuthenticatedAttributesPlain();
    }
    
    public void Recalculate()
    {
        TElASN1ConstrainedTag Tag = default(TElASN1ConstrainedTag);
        Tag = TElASN1ConstrainedTag.CreateInstance();
        try
        {
            // The signer is first written into Tag and then read back from it, so derived fields
            // filled by ProcessSignerInfo reflect the current property values.
            __Global.SaveSignerInfo(Tag, this);
            __Global.ProcessSignerInfo(Tag, this);
        }
        finally
        {
            object TempObject = Tag;
            SBUtils.__Global.FreeAndNil(ref TempObject);
            Tag = null;
        }
    }
    
    /// <summary>
    /// Returns every field to the state of a fresh instance, but keeps the owned attribute and
    /// issuer objects and clears them in place instead of recreating them.
    /// </summary>
    public void Reset()
    {
        FVersion = 0;
        FIssuer.Reset();
        FDigestAlgorithm = SBUtils.__Global.EmptyArray();
        FDigestAlgorithmParams = SBUtils.__Global.EmptyArray();
        FAuthenticatedAttributes.Clear();
        FUnauthenticatedAttributes.Clear();
        FDigestEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
        FDigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
        FEncryptedDigest = SBUtils.__Global.EmptyArray();
        FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
        FSortedAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
        FContent = SBUtils.__Global.EmptyArray();
        FEncodedValue = SBUtils.__Global.EmptyArray();
        FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
        FWriteNullInDigestEncryptionAlgID = true;
    }
    
    /// <summary>
    /// Deep copy: arrays are cloned and attribute lists copied into this signer's own instances, so
    /// later changes to Source do not show here. Cached encodings are copied too, so they stay as
    /// Source had them even if its attributes were changed since.
    /// </summary>
    public void Assign(TElPKCS7Signer Source)
    {
        FVersion = Source.FVersion;
        FIssuer.Assign(Source.FIssuer);
        FDigestAlgorithm =  SBUtils.__Global.CloneArray(Source.FDigestAlgorithm);
        FDigestAlgorithmParams =  SBUtils.__Global.CloneArray(Source.FDigestAlgorithmParams);
        Source.FAuthenticatedAttributes.Copy(FAuthenticatedAttributes);
        Source.FUnauthenticatedAttributes.Copy(FUnauthenticatedAttributes);
        FDigestEncryptionAlgorithm =  SBUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithm);
        FDigestEncryptionAlgorithmParams =  SBUtils.__Global.CloneArray(Source.FDigestEncryptionAlgorithmParams);
        FEncryptedDigest =  SBUtils.__Global.CloneArray(Source.FEncryptedDigest);
        FAuthenticatedAttributesPlain =  SBUtils.__Global.CloneArray(Source.FAuthenticatedAttributesPlain);
        FSortedAuthenticatedAttributesPlain =  SBUtils.__Global.CloneArray(Source.FSortedAuthenticatedAttributesPlain);
        FContent =  SBUtils.__Global.CloneArray(Source.FContent);
        FEncodedValue =  SBUtils.__Global.CloneArray(Source.FEncodedValue);
        FArchivalEncodedValue =  SBUtils.__Global.CloneArray(Source.FArchivalEncodedValue);
        FWriteNullInDigestEncryptionAlgID = Source.FWriteNullInDigestEncryptionAlgID;
    }
    
    /// <summary>
    /// The signature format version.
    /// </summary>
    /// <remarks>
    /// This property determines version of the PKCS#7 signer.
    /// </remarks>
    public int Version
    {
        set
        {
            FVersion = value;
        }
        get
        {
            return FVersion;
        }
    }

    /// <summary>
    /// [Read-only] The issuer of the signer's certificate.
    /// </summary>
    public TElPKCS7Issuer Issuer
    {
        get
        {
            return FIssuer;
        }
    }

    /// <summary>
    /// The digest algorithm.
    /// </summary>
    /// <remarks>
    /// This property provides the OID of the digest algorithm that was used for signing.
    /// </remarks>
    public byte[] DigestAlgorithm
    {
        get
        {
            return FDigestAlgorithm;
        }
        set
        {
            TElPKCS7Signer __self = this;
            __self.SetDigestAlgorithm(value);
        }
    }

    /// <summary>
    /// The digest algorithm's parameters.
    /// </summary>
    /// <remarks>
    /// Use this property to get DER encoded parameters of the digest algorithm.
    /// </remarks>
    public byte[] DigestAlgorithmParams
    {
        get
        {
            return FDigestAlgorithmParams;
        }
        set
        {
            TElPKCS7Signer __self = this;
            __self.SetDigestAlgorithmParams(value);
        }
    }

    /// <summary>
    /// The digest encryption algorithm.
    /// </summary>
    /// <remarks>
    /// This property contains the OID of the algorithm that has been used for encryption of the digest.
    /// </remarks>
    public byte[] DigestEncryptionAlgorithm
    {
        get
        {
            return FDigestEncryptionAlgorithm;
        }
        set
        {
            TElPKCS7Signer __self = this;
            __self.SetDigestEncryptionAlgorithm(value);
        }
    }

    /// <summary>
    /// The digest encryption algorithm's parameters.
    /// </summary>
    /// <remarks>
    /// Use this property to get DER encoded parameters of the digest encryption algorithm.
    /// </remarks>
    public byte[] DigestEncryptionAlgorithmParams
    {
        get
        {
            return FDigestEncryptionAlgorithmParams;
        }
        set
        {
            TElPKCS7Signer __self = this;
            __self.SetDigestEncryptionAlgorithmParams(value);
        }
    }

    /// <summary>
    /// [Read-only] The signer's authenticated attributes.
    /// </summary>
    /// <remarks>
    /// This property holds the authenticated attributes of the signer.
    /// </remarks>
    public TElPKCS7Attributes AuthenticatedAttributes
    {
        get
        {
            return FAuthenticatedAttributes;
        }
    }

    /// <summary>
    /// [Read-only] The signer's unauthenticated attributes.
    /// </summary>
    /// <remarks>
    /// This property contains the unauthenticated attributes of the signer.
    /// </remarks>
    public TElPKCS7Attributes UnauthenticatedAttributes
    {
        get
        {
            return FUnauthenticatedAttributes;
        }
    }

    /// <summary>
    /// The encrypted signature value.
    /// </summary>
    /// <remarks>
    /// Use this property to get or set value of the signature corresponding to the PKCS#7 signer.
    /// </remarks>
    public byte[] EncryptedDigest
    {
        set
        {
            TElPKCS7Signer __self = this;
            __self.SetEncryptedDigest(value);
        }
        get
        {
            return FEncryptedDigest;
        }
    }

    /// <summary>
    /// [Read-only] The authenticated attributes in the original order.
    /// </summary>
    /// <remarks>
    /// This property contains the encoded authenticated attributes of the signer in their current order.
    /// </remarks>
    public byte[] AuthenticatedAttributesPlain
    {
        get
        {
            TElPKCS7Signer __self = this;
            return __self.GetAuthenticatedAttributesPlain();
        }
    }

    /// <summary>
    /// [Read-only] The authenticated attributes in the sorted order.
    /// </summary>
    /// <remarks>
    /// This property contains the encoded authenticated attributes of the signer in the sorted order as it is done before signing.
    /// </remarks>
    public byte[] SortedAuthenticatedAttributesPlain
    {
        get
        {
            TElPKCS7Signer __self = this;
            return __self.GetSortedAuthenticatedAttributesPlain();
        }
    }

    /// <summary>
    /// [Read-only] Actually this member contains the content itself, not the digest.
    /// </summary>
    public byte[] Content
    {
        get
        {
            return FContent;
        }
    }

    /// <summary>
    /// [Read-only] Encoded value of signer.
    /// </summary>
    /// <remarks>
    /// This property provides read access to the encoded value of the signer.
    /// </remarks>
    public byte[] EncodedValue
    {
        get
        {
            return FEncodedValue;
        }
    }

    /// <summary>
    /// [Read-only] Encoded value of the archive signature tag.
    /// </summary>
    /// <remarks>
    /// This property provides read-only access to the encoded value of the archive signature tag.
    /// </remarks>
    public byte[] ArchivalEncodedValue
    {
        get
        {
            return FArchivalEncodedValue;
        }
    }
    
}
}
