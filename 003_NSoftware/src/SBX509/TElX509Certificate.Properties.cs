/*
 * Encodes a certificate's subject and issuer names as DER, installs public key material into the
 * to-be-signed structure, exposes certificate state through properties, and detects which
 * container format a file, stream or buffer holds. The two name writers take one of two paths. If
 * the RDN collection has entries, every entry is encoded in collection order. Otherwise attributes
 * are built from the simple name fields in a fixed order. Each attribute becomes an OID/value
 * SEQUENCE wrapped in its own SET, and all SETs go inside one outer SEQUENCE. Format detection
 * runs file to stream to the metaclass's buffer overload, and the older buffer routine tries
 * loaders in turn on a scratch certificate.
 */
using System;
using System.IO;
using SBAlgorithmIdentifier;
using SBBaseClasses;
using SBPublicKeyCrypto;
using SBX509Ext;

namespace SBX509
{
    public partial class TElX509Certificate : TSBControlBase {

      /// <summary>
      /// Returns the DER Name for the subject: a SEQUENCE of single-attribute SETs. Entries in
      /// FSubjectRDN take precedence, and FNewSubject is read only when that collection is empty.
      /// Throws error 20491 when the fallback path finds no filled field.
      /// </summary>
      public virtual byte[] WriteSubject()
      {
        // Values holds one attribute as OID then value, Vals holds the single element of one SET,
        // and Buffs collects one SET per attribute. Values and Vals are reused for every
        // attribute, which works because each is encoded into a fresh byte array before it is
        // overwritten.
        byte[][] Values = null;
        byte[][] Buffs = null;
        byte[][] Vals = null;
        SBUtils.__Global.SetLength(ref Values, 2);
        SBUtils.__Global.SetLength(ref Vals, 1);
        SBUtils.__Global.SetLength(ref Buffs, 0);

        int i, j;
        // Fallback path, taken only when FSubjectRDN is empty. Fields are appended in a fixed
        // order: Country, StateOrProvince, Locality, Organization, OrganizationUnit, CommonName,
        // EMailAddress. Null or empty fields are skipped. For example, with only Country and
        // CommonName set, Buffs ends with two SETs and Country comes first.
        if (FSubjectRDN.Count == 0)
        {
          if (FNewSubject.Country != null && FNewSubject.Country.Length > 0)
          {
            // The attribute OID is passed as a raw byte string. UseUTF8 chooses UTF8String or
            // PrintableString for the value.
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.Country) : SBASN1.__Global.WritePrintableString(FNewSubject.Country);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            // Grows Buffs by one and writes at the old length, which appends. Buffs starts at
            // length 0, so the first filled field lands at index 0.
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewSubject.StateOrProvince != null && FNewSubject.StateOrProvince.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.StateOrProvince) : SBASN1.__Global.WritePrintableString(FNewSubject.StateOrProvince);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewSubject.Locality != null && FNewSubject.Locality.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.Locality) : SBASN1.__Global.WritePrintableString(FNewSubject.Locality);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewSubject.Organization != null && FNewSubject.Organization.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.Organization) : SBASN1.__Global.WritePrintableString(FNewSubject.Organization);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewSubject.OrganizationUnit != null && FNewSubject.OrganizationUnit.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.OrganizationUnit) : SBASN1.__Global.WritePrintableString(FNewSubject.OrganizationUnit);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewSubject.CommonName != null && FNewSubject.CommonName.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewSubject.CommonName) : SBASN1.__Global.WritePrintableString(FNewSubject.CommonName);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          // The email value is always written as IA5String, whatever UseUTF8 says.
          if (FNewSubject.EMailAddress != null && FNewSubject.EMailAddress.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
            Values[1] = SBASN1.__Global.WriteIA5String(FNewSubject.EMailAddress);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            j = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, j + 1);
            Buffs[j] = SBASN1.__Global.WriteSet(Vals);
          }

          // If no field was filled, this throws instead of emitting an empty SEQUENCE.
          if ((Buffs != null ? Buffs.Length : 0) == 0 || Buffs[0] == null)
          {
            // There are no fields in the Subject Name - throw an error
            throw new EElCertificateError(20491, "Subject fields are empty");
          }
        }
        else
        {
          // Buffs is presized to the entry count and each entry fills its own index, so output
          // order matches collection order. Repeated OIDs are each written as separate SETs.
          SBUtils.__Global.SetLength(ref Buffs, FSubjectRDN.Count);
          int HighIdx = FSubjectRDN.Count - 1;
          for (int Idx = 0; Idx <= HighIdx; ++Idx)
          {
            Values[0] = SBASN1.__Global.WriteOID(FSubjectRDN.get_OIDs(Idx));
            // Tag 0 means the string type is chosen here: IA5String for the email OID, otherwise
            // UTF8String or PrintableString by UseUTF8. A nonzero tag is passed to WritePrimitive
            // unchanged, so an explicitly chosen ASN.1 type is preserved.
            if (FSubjectRDN.get_Tags(Idx) == 0)
            {
              if (SBUtils.__Global.CompareContent(FSubjectRDN.get_OIDs(Idx), SBConstants.__Global.SB_CERT_OID_EMAIL))
              {
                Values[1] = SBASN1.__Global.WriteIA5String(FSubjectRDN[Idx]);
              }
              else if (UseUTF8)
              {
                Values[1] = SBASN1.__Global.WriteUTF8String(FSubjectRDN[Idx]);
              }
              else
              {
                Values[1] = SBASN1.__Global.WritePrintableString(FSubjectRDN[Idx]);
              }
            }
            else
            {
              Values[1] = SBASN1.__Global.WritePrimitive(FSubjectRDN.get_Tags(Idx), FSubjectRDN[Idx]);
            }

            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            Buffs[Idx] = SBASN1.__Global.WriteSet(Vals);
          }
        }

        // For two attributes the result is SEQUENCE { SET { SEQUENCE { OID, value } }, SET {
        // SEQUENCE { OID, value } } }.
        var Result = SBASN1.__Global.WriteArraySequence(Buffs);
        return Result;
      }

      /// <summary>
      /// Same construction as WriteSubject, but reads FIssuerRDN and FNewIssuer and throws error
      /// 20490 when the fallback path finds no filled field.
      /// </summary>
      public virtual byte[] WriteIssuer()
      {
        byte[][] Values = null;
        byte[][] Buffs = null;
        byte[][] Vals = null;
        SBUtils.__Global.SetLength(ref Values, 2);
        SBUtils.__Global.SetLength(ref Vals, 1);
        SBUtils.__Global.SetLength(ref Buffs, 0);

        int i;
        // Fallback from the simple issuer fields, taken only when FIssuerRDN has no entries. The
        // field order and the skipping of null or empty fields match WriteSubject.
        if (FIssuerRDN.Count == 0)
        {
          if (FNewIssuer.Country != null && FNewIssuer.Country.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.Country) : SBASN1.__Global.WritePrintableString(FNewIssuer.Country);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewIssuer.StateOrProvince != null && FNewIssuer.StateOrProvince.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.StateOrProvince) : SBASN1.__Global.WritePrintableString(FNewIssuer.StateOrProvince);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewIssuer.Locality != null && FNewIssuer.Locality.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.Locality) : SBASN1.__Global.WritePrintableString(FNewIssuer.Locality);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewIssuer.Organization != null && FNewIssuer.Organization.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.Organization) : SBASN1.__Global.WritePrintableString(FNewIssuer.Organization);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewIssuer.OrganizationUnit != null && FNewIssuer.OrganizationUnit.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.OrganizationUnit) : SBASN1.__Global.WritePrintableString(FNewIssuer.OrganizationUnit);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if (FNewIssuer.CommonName != null && FNewIssuer.CommonName.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
            Values[1] = UseUTF8 ? SBASN1.__Global.WriteUTF8String(FNewIssuer.CommonName) : SBASN1.__Global.WritePrintableString(FNewIssuer.CommonName);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          // The email value is always IA5String, independent of UseUTF8.
          if (FNewIssuer.EMailAddress != null && FNewIssuer.EMailAddress.Length > 0)
          {
            Values[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
            Values[1] = SBASN1.__Global.WriteIA5String(FNewIssuer.EMailAddress);
            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            i = Buffs != null ? Buffs.Length : 0;
            SBUtils.__Global.SetLength(ref Buffs, i + 1);
            Buffs[i] = SBASN1.__Global.WriteSet(Vals);
          }

          if ((Buffs != null ? Buffs.Length : 0) == 0)
          {
            // There are no fields in the Issuer Name - throw an error
            throw new EElCertificateError(20490, "Issuer fields are empty");
          }
        }
        else
        {
          // One SET per RDN entry, at the same index as the entry.
          SBUtils.__Global.SetLength(ref Buffs, FIssuerRDN.Count);
          int HighIdx = FIssuerRDN.Count - 1;
          for (int Idx = 0; Idx <= HighIdx; ++Idx)
          {
            Values[0] = SBASN1.__Global.WriteOID(FIssuerRDN.get_OIDs(Idx));
            // Tag 0 picks IA5String for the email OID and UTF8String or PrintableString otherwise.
            // Any other tag is written as a primitive with that tag.
            if (FIssuerRDN.get_Tags(Idx) == 0)
            {
              if (SBUtils.__Global.CompareContent(SBConstants.__Global.SB_CERT_OID_EMAIL, FIssuerRDN.get_OIDs(Idx)))
              {
                Values[1] = SBASN1.__Global.WriteIA5String(FIssuerRDN[Idx]);
              }
              else if (UseUTF8)
              {
                Values[1] = SBASN1.__Global.WriteUTF8String(FIssuerRDN[Idx]);
              }
              else
              {
                Values[1] = SBASN1.__Global.WritePrintableString(FIssuerRDN[Idx]);
              }
            }
            else
            {
              Values[1] = SBASN1.__Global.WritePrimitive(FIssuerRDN.get_Tags(Idx), FIssuerRDN[Idx]);
            }

            Vals[0] = SBASN1.__Global.WriteArraySequence(Values);
            Buffs[Idx] = SBASN1.__Global.WriteSet(Vals);
          }
        }

        var Result = SBASN1.__Global.WriteArraySequence(Buffs);
        return Result;
      }

      /// <summary>
      /// Replaces the certificate's key material with a clone of Value, so the caller keeps its own
      /// object. Value must not be null because Clone is called on it. After the swap, the
      /// SubjectPublicKeyInfo algorithm identifier is rebuilt from the new key and its cached raw
      /// bytes are emptied.
      /// </summary>
      public void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Value)
      {
        SBAlgorithmIdentifier.TElECAlgorithmIdentifier v;
        object vRef = null;

        // The old material is freed through an object reference and then cast back, so the field
        // is null before the clone is assigned.
        if (FKeyMaterial != null)
        {
          vRef = FKeyMaterial;
          SBUtils.__Global.FreeAndNil(ref vRef);
          FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)(vRef as SBPublicKeyCrypto.TElPublicKeyMaterial);
        }

        FKeyMaterial = Value.Clone() as TElPublicKeyMaterial;
        // RSA material is switched to RawPublicKey on the stored clone only; the caller's object
        // is untouched.
        if (FKeyMaterial is TElRSAKeyMaterial)
        {
          (FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
        }

        // Emptying the raw bytes discards the encoding of the previous key held in
        // SubjectPublicKeyInfo.
        FtbsCertificate.SubjectPublicKeyInfo.FRawData = SBUtils.__Global.EmptyArray();
        FtbsCertificate.SubjectPublicKeyInfo.FAlgorithm = TElAlgorithmIdentifier.CreateByAlgorithm((FKeyMaterial.Algorithm));
        // For EC keys, the curve parameters are saved into a temporary EC identifier and copied
        // over the identifier created above. The finally block frees the temporary even if
        // SaveParameters or Assign throws.
        if (FKeyMaterial is TElECKeyMaterial)
        {
          v = new TElECAlgorithmIdentifier();
          try
          {
            (FKeyMaterial as TElECKeyMaterial).SaveParameters(v);
            FtbsCertificate.SubjectPublicKeyInfo.FAlgorithm.Assign(v);
          }
          finally
          {
            vRef = v;
            SBUtils.__Global.FreeAndNil(ref vRef);
            v = (SBAlgorithmIdentifier.TElECAlgorithmIdentifier) vRef;
          }
        }
      }

      /// <summary>
      /// Returns the stored array itself, so changes made through it reach the certificate's
      /// buffer.
      /// </summary>
      public byte[] CertificateBinary
      {
        get { return FPData; }
      }

      public int CertificateSize
      {
        get { return FAllSize; }
      }

      /// <summary>
      /// Computed on each read by GetSignatureAlgorithm, while SignatureAlgorithmIdentifier returns
      /// the stored identifier object.
      /// </summary>
      public int SignatureAlgorithm
      {
        get { return GetSignatureAlgorithm(); }
      }

      public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithmIdentifier
      {
        get { return FSignatureAlgorithm; }
      }

      public byte[] Signature
      {
        get { return FSignatureValue; }
      }

      public byte Version
      {
        get { return GetVersion(); }
        set { SetVersion(value); }
      }

      public byte[] SerialNumber
      {
        get { return GetSerialNumber(); }
        set { SetSerialNumber(value); }
      }

      public System.DateTime ValidFrom
      {
        get { return GetValidFrom(); }
        set { SetValidFrom(value); }
      }

      public System.DateTime ValidTo
      {
        get { return GetValidTo(); }
        set { SetValidTo(value); }
      }

      public int BelongsTo
      {
        get { return FBelongsTo; }
        set { FBelongsTo = value; }
      }

      public System.IntPtr CertHandle
      {
        get { return GetCertHandle(); }
        set { SetCertHandle(value); }
      }

      public string FriendlyName
      {
        get { return GetFriendlyName(); }
        set { SetFriendlyName(value); }
      }

      public byte[] IssuerUniqueID
      {
        get { return GetIssuerUniqueID(); }
      }

      public byte[] SubjectUniqueID
      {
        get { return GetSubjectUniqueID(); }
      }

      public int PublicKeyAlgorithm
      {
        get { return GetPublicKeyAlgorithm(); }
      }

      public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
      {
        get { return GetPublicKeyAlgorithmIdentifier(); }
      }

      public bool PrivateKeyExists
      {
        get { return GetPrivateKeyExists(); }
      }

      public bool PrivateKeyExtractable
      {
        get { return GetPrivateKeyExtractable(); }
      }

      public bool CAAvailable
      {
        get { return FCAAvailable; }
        set { FCAAvailable = value; }
      }

      public bool SelfSigned
      {
        get { return GetCertificateSelfSigned(); }
      }

      /// <summary>
      /// IssuerName and SubjectName return TName fields. WriteIssuer and WriteSubject never read
      /// them; they use the RDN collections or FNewIssuer and FNewSubject.
      /// </summary>
      public TName IssuerName
      {
        get { return FIssuerName; }
      }

      public TName SubjectName
      {
        get { return FSubjectName; }
      }

      /// <summary>
      /// WriteIssuer encodes these entries whenever the collection is not empty.
      /// </summary>
      public SBRDN.TElRelativeDistinguishedName IssuerRDN
      {
        get { return FIssuerRDN; }
      }

      public SBRDN.TElRelativeDistinguishedName SubjectRDN
      {
        get { return FSubjectRDN; }
      }

      public SBX509Ext.TElCertificateExtensions Extensions
      {
        get { return FCertificateExtensions; }
      }

      public TElBaseCertStorage CertStorage
      {
        get { return FCertStorage; }
        set { FCertStorage = value; }
      }

      public string StorageName
      {
        get { return FStorageName; }
        set { FStorageName = value; }
      }

      public bool CanEncrypt
      {
        get { return GetCanEncrypt(); }
      }

      public bool CanSign
      {
        get { return GetCanSign(); }
      }

      public bool StrictMode
      {
        get { return FStrictMode; }
        set { FStrictMode = value; }
      }

      /// <summary>
      /// Read by WriteSubject and WriteIssuer for every value that is neither an email nor given an
      /// explicit tag.
      /// </summary>
      public bool UseUTF8
      {
        get { return FUseUTF8; }
        set { FUseUTF8 = value; }
      }

      public TElX509CertificateChain Chain
      {
        get { return FChain; }
        set { FChain = value; }
      }

      /// <summary>
      /// Holds the clone stored by SetKeyMaterial, not the object the caller passed in.
      /// </summary>
      public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
      {
        get { return FKeyMaterial; }
      }

      public bool NegativeSerial
      {
        get { return FNegativeSerial; }
      }

      public bool ReportErrorOnPartialLoad
      {
        get { return FReportErrorOnPartialLoad; }
        set { FReportErrorOnPartialLoad = value; }
      }

      public bool SaveECParameters
      {
        get { return FSaveECParameters; }
        set { FSaveECParameters = value; }
      }

      public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
      {
        get { return FCryptoProvider; }
        set { FCryptoProvider = value; }
      }

      public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
      {
        get { return FCryptoProviderManager; }
        set { FCryptoProviderManager = value; }
      }

      public bool IgnoreVersion
      {
        get { return FIgnoreVersion; }
        set { FIgnoreVersion = value; }
      }

      public string PKCS11Label
      {
        get { return FPKCS11Label; }
        set { FPKCS11Label = value; }
      }

      public ulong PKCS11Handle
      {
        get { return FPKCS11Handle; }
        set { FPKCS11Handle = value; }
      }

      public byte[] PKCS11ObjectID
      {
        get { return FPKCS11ObjectID; }
        set { SetPKCS11ObjectID(value); }
      }

      public bool ExportKey
      {
        get { return FExportKey; }
        set { FExportKey = value; }
      }

      /// <summary>
      /// Returns the stored field as it is. This getter does not call WriteIssuer.
      /// </summary>
      public byte[] EncodedIssuer
      {
        get { return FEncodedIssuer; }
      }

      public bool CheckFormatOnly
      {
        get { return FCheckFormatOnly; }
        set { FCheckFormatOnly = value; }
      }

      /// <summary>
      /// Returns the shared metaclass instance. The static detection methods receive a MetaClass
      /// and dispatch through it.
      /// </summary>
      public virtual TElX509Certificate.MetaClass GetMetaClass()
      {
        return TElX509Certificate.MetaClass.Instance;
      }

      /// <summary>
      /// Tries four loaders in turn on one scratch certificate and returns the first match: 1 for
      /// LoadFromBuffer, 2 for the PEM loader, 3 for the PFX loader, 4 for the SPC loader, or 0 if
      /// none matches. A loader matches when it leaves CertificateSize above zero, or, for PEM and
      /// PFX, when it returns the specific code checked below.
      /// </summary>
      protected internal static int DoDetectCertFileFormatOld(TElX509Certificate.MetaClass AClass, byte[] Buffer, int Index, int Size)
      {
        int Res;
        // The scratch certificate has no owner and is freed in the outer finally, which also runs
        // on each early return.
        TElX509Certificate Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
        try
        {
          try
          {
            try
            {
              Cert.LoadFromBuffer(Buffer, Index, Size);
              if (Cert.CertificateSize > 0)
              {
                return 1;
              }
            }
            catch (Exception E)
            {
              // DefaultExceptionHandler decides whether to rethrow. When it returns false the
              // failure is swallowed and the next loader is tried.
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
              {
                throw;
              }
            }

            try
            {
              Res = Cert.LoadFromBufferPEM(Buffer, Index, Size, "");
              // Any other nonzero code is turned into an exception and handled by the catch below.
              // Code 7426 alone counts as a PEM match, even when CertificateSize is 0.
              if (Res != 0 && Res != 7426)
              {
                SBPEM.__Global.RaisePEMError(Res);
              }
              if (Res == 7426 || Cert.CertificateSize > 0)
              {
                return 2;
              }
            }
            catch (Exception E)
            {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
              {
                throw;
              }
            }

            try
            {
              Res = Cert.LoadFromBufferPFX(Buffer, Index, Size, "");
              // Same pattern as the PEM attempt: code 7955 counts as a match, and any other
              // nonzero code is raised and handled below.
              if (Res != 0 && Res != 7955)
              {
                SBPKCS12.__Global.RaisePKCS12Error(Res);
              }
              if (Res == 7955 || Cert.CertificateSize > 0)
              {
                return 3;
              }
            }
            catch (Exception E)
            {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
              {
                throw;
              }
            }

            try
            {
              Res = Cert.LoadFromBufferSPC(Buffer, Index, Size);
              // Every nonzero code is raised here, and only a positive CertificateSize counts as a
              // match.
              if (Res != 0)
              {
                SBPKCS7.__Global.RaisePKCS7Error(Res);
              }
              if (Cert.CertificateSize > 0)
              {
                return 4;
              }
            }
            catch (Exception E)
            {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
              {
                throw;
              }
            }
          }
          catch (Exception E)
          {
            // Receives exceptions rethrown by the inner handlers and passes them through the
            // handler again. If it does not rethrow, the method returns 0.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
            {
              throw;
            }
          }
        }
        finally
        {
          object Tmp = Cert;
          SBUtils.__Global.FreeAndNil(ref Tmp);
          Cert = (TElX509Certificate)Tmp;
        }

        return 0;
      }

      /// <summary>
      /// Opens the file read-only, allowing other readers, and closes it in finally. Errors,
      /// including a failure to open, go to DefaultExceptionHandler. If the handler swallows them,
      /// the result stays 0.
      /// </summary>
      public static int DetectCertFileFormat(TElX509Certificate.MetaClass AClass, string FileName)
      {
        int Result = 0;
        try
        {
          FileStream F = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
          try
          {
            Result = AClass.DetectCertFileFormat((Stream)F);
          }
          finally
          {
            F.Close();
          }
        }
        catch (Exception E)
        {
          if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
          {
            throw;
          }
        }
        return Result;
      }

      /// <summary>
      /// Reads everything from the current position to the end of the stream and restores the
      /// position afterwards, so the stream is left where it was. For example, Length 1000 and
      /// Position 200 give Len 800: bytes from 200 are read, Position returns to 200, and detection
      /// runs on the buffer from index 0.
      /// </summary>
      public static int DetectCertFileFormat(TElX509Certificate.MetaClass AClass, Stream Stream)
      {
        byte[] Buf = null;
        int OldPos = (int)Stream.Position;
        int Len = (int)(Stream.Length - Stream.Position);
        SBUtils.__Global.SetLength(ref Buf, Len);
        Stream.Read(Buf, 0, Len);
        Stream.Position = OldPos;
        int Result = AClass.DetectCertFileFormat(Buf, 0, Len);
        SBUtils.__Global.ReleaseArray(ref Buf);
        return Result;
      }

    }
}
