/*
 * Wraps PKCS#11 certificate and data objects on a token and exposes their attributes as
 * properties. Each getter either queries the token through TElPKCS11Utils, using the module, the
 * session handle and the object handle, or, when FUseCachedProperties is set, returns a field that
 * ReadProperties filled earlier, so ReadProperties must run before cached reads return real
 * values. Setters write straight to the token, some only outside compatible mode, and never touch
 * the cached fields. With FCompatibleMode set, the newer attributes are not queried and fixed
 * defaults are used instead. Each class has a singleton MetaClass that reports its type and builds
 * instances.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime;
using SBUtils;
using SBPKCS11;
using SBPKCS11Types;
using SBPKCS11Utils;
using SBConstants;
using SBCryptoProv;
using SBX509;
using TypHelpers;

/* ******************************************************************** */
/*                  TElPKCS11X509CertificateObject methods              */
/* ******************************************************************** */
namespace SBPKCS11Base
{
/// <summary>
/// Certificate object that adds X.509 attributes (subject, issuer, serial number, key ID, encoded
/// value and several mode-dependent extras) to the generic certificate attributes that the base
/// class reads.
/// </summary>
public class TElPKCS11X509CertificateObject : TElPKCS11CertificateObject
{


    public new class MetaClass : TElPKCS11CertificateObject.MetaClass
    {
        /// <summary>
        /// Set once by the static constructor, so every caller of GetClassType or GetMetaClass on
        /// this type receives the same instance.
        /// </summary>
        public static readonly new TElPKCS11X509CertificateObject.MetaClass Instance;
        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new TElPKCS11X509CertificateObject.MetaClass();
        }
        public override System.Type ActualType()
        {
            return typeof(TElPKCS11X509CertificateObject);
        }

        public override object @new()
        {
            return new TElPKCS11X509CertificateObject();
        }
        /// <summary>
        /// Forwards all six arguments unchanged to the binding constructor, so the new object
        /// refers to the given token object handle inside the given session.
        /// </summary>
        public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElPKCS11X509CertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
        }
    }

    /// <summary>
    /// Cache fields from here to FPropMIDPSecurityDomain are filled only by ReadProperties and are
    /// returned by the getters only while FUseCachedProperties is true; the setters do not update
    /// them.
    /// </summary>
    protected internal byte[] FPropSubject;
    protected internal byte[] FPropKeyID;
    protected internal byte[] FPropIssuer;
    protected internal byte[] FPropSerialNumber;
    protected internal byte[] FPropValue;
    protected internal string FPropURL;
    protected internal byte[] FPropSubjectPublicKeyHash;
    protected internal byte[] FPropIssuerPublicKeyHash;
    protected internal TSBPKCS11MIDPSecurityDomain FPropMIDPSecurityDomain;

    /// <summary>
    /// Records the object type and the PKCS#11 class value CKO_CERTIFICATE, which the X.509
    /// subclass shares with the generic certificate class; the two are told apart by FObjectType.
    /// </summary>
    protected internal override void Init()
    {
        FObjectType = TSBPKCS11ObjectType.otX509Certificate;
        FObjectClass = SBPKCS11Defs.CKO_CERTIFICATE;
    }

    /// <summary>
    /// Adds no loading of its own; X.509 attribute values come from the getters on demand or from
    /// ReadProperties.
    /// </summary>
    protected internal override void Load()
    {

        base.Load();
    }

    protected internal override TElPKCS11Object.MetaClass GetClassType() 
    { TElPKCS11Object.MetaClass ClassType = TElPKCS11X509CertificateObject.MetaClass.Instance; return ClassType; }

    /// <summary>
    /// With caching off, every call performs a fresh token query for CKA_SUBJECT, passing an empty
    /// array as the default; with caching on, it returns whatever ReadProperties stored, which is
    /// null if ReadProperties has not run.
    /// </summary>
    protected internal byte[] GetSubject()
    {
        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_SUBJECT,   new byte[0]                                      ));
        else
            return FPropSubject;
    }

    protected internal byte[] GetKeyID()
    {
        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_ID,   new byte[0]                                      ));
        else
            return FPropKeyID;
    }

    /// <summary>
    /// Writes CKA_ID on the token even in compatible mode; with caching on, KeyID keeps returning
    /// the old cached value until ReadProperties is called again.
    /// </summary>
    protected internal void SetKeyID(byte[] Value)
    {
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_ID, Value);
    }

    protected internal byte[] GetIssuer()
    {
        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_ISSUER,   new byte[0]                                      ));
        else
            return FPropIssuer;
    }

    protected internal void SetIssuer(byte[] Value)
    {
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_ISSUER, Value);
    }

    protected internal byte[] GetSerialNumber()
    {
        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_SERIAL_NUMBER,   new byte[0]                                      ));
        else
            return FPropSerialNumber;
    }

    protected internal void SetSerialNumber(byte[] Value)
    {
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_SERIAL_NUMBER, Value);
    }

    protected internal byte[] GetCertValue()
    {
        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_VALUE,   new byte[0]                                      ));
        else
            return FPropValue;
    }

    /// <summary>
    /// The raw bytes of attribute 137u are decoded from UTF-8 into the returned string; in
    /// compatible mode the token is not queried at all and an empty string is returned.
    /// </summary>
    protected internal string GetURL()
    {

        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (string)( SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  137u,   new byte[0]    )) );
            else
                return "";
        }
        else
            return FPropURL;

    }

    /// <summary>
    /// Attribute 138u is read only outside compatible mode; in compatible mode a new empty array is
    /// returned without any token call.
    /// </summary>
    protected internal byte[] GetSubjectPublicKeyHash()
    {
        if (!FUseCachedProperties)
            {
            if (!FCompatibleMode)

                return (byte[])(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  138u  ,   new byte[0]                                      ));
            else
                return new byte[0];
            }
        else
            return FPropSubjectPublicKeyHash;
    }

    /// <summary>
    /// Same pattern as GetSubjectPublicKeyHash, but for attribute 139u.
    /// </summary>
    protected internal byte[] GetIssuerPublicKeyHash()
    {
        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (byte[])(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  139u  ,   new byte[0]                                      ));
            else
                return new byte[0];
        }
        else
            return FPropIssuerPublicKeyHash;
    }

    /// <summary>
    /// Reads attribute 136u as an unsigned long with default 0 and maps it onto the enum, so an
    /// absent attribute, a value of 0 and an unknown value all yield msdUnspecified.
    /// </summary>
    protected internal TSBPKCS11MIDPSecurityDomain GetMIDPSecurityDomain()
    {


        if (!FUseCachedProperties)
        {
            int V;
            if (!FCompatibleMode)
            {
                V = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  136u , 0 );

                // Only the values 0 to 3 have a mapping; for example a stored value of 2 gives
                // msdOperator, while 7 falls to the default branch and gives msdUnspecified.
                switch (V)
                {
                    case 0:
                        return TSBPKCS11MIDPSecurityDomain.msdUnspecified;

                    case 1:
                        return TSBPKCS11MIDPSecurityDomain.msdManufacturer;

                    case 2:
                        return TSBPKCS11MIDPSecurityDomain.msdOperator;

                    case 3:
                        return TSBPKCS11MIDPSecurityDomain.msdThirdParty;

                    default:
                        return TSBPKCS11MIDPSecurityDomain.msdUnspecified;
                }
            }
            else
                return TSBPKCS11MIDPSecurityDomain.msdUnspecified;
        }
        else
            return FPropMIDPSecurityDomain;
    }

    /// <summary>
    /// Read-only: the class declares no setter for the subject, so it cannot be changed through
    /// this object.
    /// </summary>
    public byte[] Subject
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetSubject(); } }

    }


    public byte[] KeyID
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetKeyID(); } }

        set { { TElPKCS11X509CertificateObject rhs = this; rhs.SetKeyID(value); } }

    }


    public byte[] Issuer
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetIssuer(); } }

        set { { TElPKCS11X509CertificateObject rhs = this; rhs.SetIssuer(value); } }

    }


    public byte[] SerialNumber
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetSerialNumber(); } }

        set { { TElPKCS11X509CertificateObject rhs = this; rhs.SetSerialNumber(value); } }

    }


    /// <summary>
    /// Read-only encoded certificate bytes from CKA_VALUE; GetCertValue is named so as not to clash
    /// with this property.
    /// </summary>
    public byte[] Value
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetCertValue(); } }

    }


    public string URL
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetURL(); } }

    }


    public byte[] SubjectPublicKeyHash
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetSubjectPublicKeyHash(); } }

    }


    public byte[] IssuerPublicKeyHash
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetIssuerPublicKeyHash(); } }

    }


    public TSBPKCS11MIDPSecurityDomain MIDPSecurityDomain
    {
        get { { TElPKCS11X509CertificateObject rhs = this; return rhs.GetMIDPSecurityDomain(); } }

    }

    /// <summary>
    /// Releases the cached byte arrays and clears the cached URL before base.Destroy runs, so the
    /// base teardown happens last.
    /// </summary>
    public override void Destroy()
    {

        SBUtils.__Global.ReleaseArrays( ref FPropSubject,  ref FPropKeyID,  ref FPropIssuer,  ref FPropSerialNumber,  ref FPropValue,  ref FPropSubjectPublicKeyHash,  ref FPropIssuerPublicKeyHash);
        FPropURL = "";
        base.Destroy();
    }

    /// <summary>
    /// Snapshots every attribute into the cache fields; base.ReadProperties runs first, so the
    /// inherited certificate fields are filled before the X.509 ones.
    /// </summary>
    public override void ReadProperties()
    {

        base.ReadProperties();
        // These five attributes are read in both modes, each with an empty array as the default
        // value.
        FPropSubject = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_SUBJECT,   new byte[0]                                      ));
        FPropKeyID = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_ID,    new byte[0]                                      ));
        FPropIssuer = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_ISSUER,        new byte[0]                                      ));
        FPropSerialNumber = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_SERIAL_NUMBER,    new byte[0]                                      ));
        FPropValue = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_VALUE,     new byte[0]                                      ));
        // The extra attributes below are queried only outside compatible mode; in compatible mode
        // the else branch stores the same defaults that the live getters return, so cached and
        // uncached reads agree.
        if (!FCompatibleMode)
        {
            int V;
            // Converted from UTF-8 bytes into a string exactly as GetURL does.
            FPropURL = (string) ( SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  137u,  new byte[0] ))) ;
            FPropSubjectPublicKeyHash = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  138u,    new byte[0]                                      ));
            FPropIssuerPublicKeyHash = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  139u,       new byte[0]                                      ));

            // Uses the same 0 to 3 mapping as GetMIDPSecurityDomain, so cached and live values
            // come from one rule.
            V = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  136u , 0 );

            switch (V)
            {
                case 0:
                    FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
                    break;

                case 1:
                    FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdManufacturer;
                    break;

                case 2:
                    FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdOperator;
                    break;

                case 3:
                    FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdThirdParty;
                    break;

                default:
                    FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
                    break;
            }
        }
        else
        {
            FPropURL = "";
            FPropSubjectPublicKeyHash = new byte[0];
            FPropIssuerPublicKeyHash = new byte[0];
            FPropMIDPSecurityDomain = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
        }
    }

    public override TElPKCS11Object.MetaClass GetMetaClass()
    {
        return TElPKCS11X509CertificateObject.MetaClass.Instance;
    }


    /// <summary>
    /// Empty constructor used by the parameterless MetaClass.@new; the object is not yet bound to a
    /// module, session or handle.
    /// </summary>
    public TElPKCS11X509CertificateObject() : base()
    {
        
    }

    /// <summary>
    /// Binding constructor; all state is passed on to the base class, and this class adds no
    /// initialisation of its own.
    /// </summary>
    public TElPKCS11X509CertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
    {
        
    }
} // class TElPKCS11X509CertificateObject

/* ******************************************************************** */
/*                       TElPKCS11CertificateObject methods             */
/* ******************************************************************** */
public class TElPKCS11CertificateObject : TElPKCS11Object
{


    /// <summary>
    /// Singleton factory for generic certificate objects, with the same shape as the X.509
    /// MetaClass.
    /// </summary>
    public new class MetaClass : TElPKCS11Object.MetaClass
    {
        public static readonly TElPKCS11CertificateObject.MetaClass Instance;
        protected MetaClass(){}
        static MetaClass()
        {
            Instance = new TElPKCS11CertificateObject.MetaClass();         
        }
        public override System.Type ActualType() 
        {
            return typeof(TElPKCS11CertificateObject);
        }

        public override object @new()
        {
            return new TElPKCS11CertificateObject();
        }
        public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElPKCS11CertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
        }
    }
    /// <summary>
    /// Cache fields for the generic certificate attributes, filled by ReadProperties; CertType and
    /// Trusted start as 0 and false so that cached reads before ReadProperties give these values.
    /// </summary>
    protected internal int FPropCertType = 0;
    protected internal bool FPropTrusted = false;
    protected internal TSBPKCS11CertCategory FPropCertCategory;
    protected internal byte[] FPropChecksum;
    /// <summary>
    /// The two date caches are set to the OA-date zero value in compatible mode or when the token
    /// has no date.
    /// </summary>
    protected internal System.DateTime FPropStartDate;
    protected internal System.DateTime FPropEndDate;

    /// <summary>
    /// Marks the object as a plain certificate with class CKO_CERTIFICATE; the X.509 subclass
    /// replaces this with its own Init.
    /// </summary>
    protected internal override void Init()
    {
        FObjectType = TSBPKCS11ObjectType.otCertificate;
        FObjectClass = SBPKCS11Defs.CKO_CERTIFICATE;
    }

    protected internal override void Load()
    {
        base.Load();
    }

    protected internal override TElPKCS11Object.MetaClass GetClassType() 
    { TElPKCS11Object.MetaClass ClassType = TElPKCS11CertificateObject.MetaClass.Instance; return ClassType; }

    /// <summary>
    /// CKA_CERTIFICATE_TYPE is queried in both modes, with 0 as the default, and the unsigned
    /// result is cast to int.
    /// </summary>
    protected internal int GetCertType()
    {
        if (!FUseCachedProperties)
            return (int)( TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_CERTIFICATE_TYPE, 0) );
        else
            return FPropCertType;
    }

    /// <summary>
    /// Maps CKA_CERTIFICATE_CATEGORY onto the enum; compatible mode skips the token query, and an
    /// absent attribute (default 0) or an unmapped value both end in ccUnspecified.
    /// </summary>
    protected internal TSBPKCS11CertCategory GetCertCategory()
    {
        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
            {
                int V;

                V = (int) TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_CERTIFICATE_CATEGORY, 0) ;
                switch (V)
                {
                    case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_UNSPECIFIED:
                        return TSBPKCS11CertCategory.ccUnspecified;

                    case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_TOKEN_USER:
                        return TSBPKCS11CertCategory.ccTokenUser;

                    case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_AUTHORITY:
                        return TSBPKCS11CertCategory.ccAuthority;

                    case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_OTHER_ENTITY:
                        return TSBPKCS11CertCategory.ccOtherEntity;

                    // Any value other than the four defined category constants lands here.
                    default:
                        return TSBPKCS11CertCategory.ccUnspecified;
                }
            }
            else
                return TSBPKCS11CertCategory.ccUnspecified;
        }
        else
            return FPropCertCategory;
    }

    /// <summary>
    /// In compatible mode this returns false without a token call, so Trusted reads false no matter
    /// what the token holds.
    /// </summary>
    protected internal bool GetTrusted()
    {
        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (bool) ( TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_TRUSTED, false ) );
            else
                return false;
        }
        else
            return FPropTrusted;
    }

    /// <summary>
    /// Does nothing in compatible mode, so setting Trusted there changes neither the token nor the
    /// cache.
    /// </summary>
    protected internal void SetTrusted(bool Value)
    {
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_TRUSTED, Value);
    }

    /// <summary>
    /// CKA_CHECK_VALUE is read only outside compatible mode; in compatible mode an empty array is
    /// returned.
    /// </summary>
    protected internal byte[] GetChecksum()
    {

        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,   SBPKCS11Defs.CKA_CHECK_VALUE,   new byte[0]        )) ;
            else
                return new byte[0];
        }
        else
            return FPropChecksum;

    }

    /// <summary>
    /// Uses the OA-date zero value both as the default for a missing CKA_START_DATE and as the
    /// fixed result in compatible mode, so callers can treat that value as meaning no start date.
    /// </summary>
    protected internal System.DateTime GetStartDate()
    {

        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (System.DateTime) ( TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_START_DATE,  SBUtils.__Global.DateTimeFromOADate(0))) ;
            else
                return SBUtils.__Global.DateTimeFromOADate(0);
        }
        else
            return FPropStartDate;

    }

    /// <summary>
    /// Writes CKA_START_DATE only outside compatible mode; in compatible mode the call is silently
    /// ignored.
    /// </summary>
    protected internal void SetStartDate(System.DateTime Value)
    {
        if (!FCompatibleMode)
            TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_START_DATE, Value);
    }

    /// <summary>
    /// Same rules as GetStartDate, but applied to CKA_END_DATE.
    /// </summary>
    protected internal System.DateTime GetEndDate()
    {

        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (System.DateTime) ( TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_END_DATE,   SBUtils.__Global.DateTimeFromOADate(0))) ;
            else
                return SBUtils.__Global.DateTimeFromOADate(0);
        }
        else
            return FPropEndDate;

    }

    /// <summary>
    /// Like SetStartDate, this has no effect in compatible mode.
    /// </summary>
    protected internal void SetEndDate(System.DateTime Value)
    {
        if (!FCompatibleMode)
            TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_END_DATE, Value);
    }

    /// <summary>
    /// Only the checksum is a releasable buffer here; the other cached values are value types and
    /// need no cleanup.
    /// </summary>
    public override void Destroy()
    {

        SBUtils.__Global.ReleaseArray( ref FPropChecksum);
        base.Destroy();
    }

    /// <summary>
    /// Calls base.ReadProperties first, then caches the certificate attributes using the same mode
    /// rules and defaults as the live getters.
    /// </summary>
    public override void ReadProperties()
    {

        base.ReadProperties();
        // The certificate type is cached in both modes, just as GetCertType queries it in both.
        FPropCertType = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_CERTIFICATE_TYPE, 0);
        if (!FCompatibleMode)
        {
            int V;
            FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_TRUSTED, false  );

            V = (int) TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_CERTIFICATE_CATEGORY, 0) ;
            switch (V)
            {
                case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_UNSPECIFIED:
                    FPropCertCategory = TSBPKCS11CertCategory.ccUnspecified;
                    break;

                case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_TOKEN_USER:
                    FPropCertCategory = TSBPKCS11CertCategory.ccTokenUser;
                    break;

                case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_AUTHORITY:
                    FPropCertCategory = TSBPKCS11CertCategory.ccAuthority;
                    break;

                case SBPKCS11Defs.CK_CERTIFICATE_CATEGORY_OTHER_ENTITY:
                    FPropCertCategory = TSBPKCS11CertCategory.ccOtherEntity;
                    break;

                default:
                    FPropCertCategory = TSBPKCS11CertCategory.ccUnspecified;
                    break;
            }

            FPropChecksum = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,   SBPKCS11Defs.CKA_CHECK_VALUE,  new byte[0]  )) ;
            FPropStartDate = (System.DateTime) ( TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_START_DATE,   SBUtils.__Global.DateTimeFromOADate(0)))  ;
            FPropEndDate = (System.DateTime)  ( TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, SBPKCS11Defs.CKA_END_DATE,   SBUtils.__Global.DateTimeFromOADate(0)))  ;
        }
        else
        {
            // The compatible-mode defaults match the values the live getters return in that mode.
            FPropCertCategory = TSBPKCS11CertCategory.ccUnspecified;
            FPropTrusted = false;
            FPropChecksum = new byte[0];
            FPropStartDate = SBUtils.__Global.DateTimeFromOADate(0);
            FPropEndDate = SBUtils.__Global.DateTimeFromOADate(0);
        }
    }

    public int CertType
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetCertType(); } }

    }


    /// <summary>
    /// The setter goes through SetTrusted, which skips the write in compatible mode, and the getter
    /// may return the cached value, so a write can appear to have no effect.
    /// </summary>
    public bool Trusted
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetTrusted(); } }

        set { { TElPKCS11CertificateObject rhs = this; rhs.SetTrusted(value); } }

    }


    public TSBPKCS11CertCategory CertCategory
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetCertCategory(); } }

    }


    public byte[] Checksum
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetChecksum(); } }

    }


    /// <summary>
    /// Both accessors follow the mode and cache rules of GetStartDate and SetStartDate.
    /// </summary>
    public System.DateTime StartDate
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetStartDate(); } }

        set { { TElPKCS11CertificateObject rhs = this; rhs.SetStartDate(value); } }

    }


    public System.DateTime EndDate
    {
        get { { TElPKCS11CertificateObject rhs = this; return rhs.GetEndDate(); } }

        set { { TElPKCS11CertificateObject rhs = this; rhs.SetEndDate(value); } }

    }

    public override TElPKCS11Object.MetaClass GetMetaClass()
    {
        return TElPKCS11CertificateObject.MetaClass.Instance;
    }


    public TElPKCS11CertificateObject() : base()
    {
        
    }

    public TElPKCS11CertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
    {
        
    }
} // class TElPKCS11CertificateObject

/* ******************************************************************** */
/*                       TElPKCS11DataObject methods                    */
/* ******************************************************************** */
public class TElPKCS11DataObject : TElPKCS11Object
{


    /// <summary>
    /// Singleton factory for data objects, with the same pattern as the certificate MetaClass
    /// types.
    /// </summary>
    public new class MetaClass : TElPKCS11Object.MetaClass
    {
        public static readonly TElPKCS11DataObject.MetaClass Instance;
        protected MetaClass(){}
        static MetaClass()
        {
            Instance = new TElPKCS11DataObject.MetaClass();         
        }
        public override System.Type ActualType() 
        {
            return typeof(TElPKCS11DataObject);
        }

        public override object @new()
        {
            return new TElPKCS11DataObject();
        }
        public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        {
            return new TElPKCS11DataObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
        }
    }
    /// <summary>
    /// Cache fields for CKA_APPLICATION (as a decoded string), CKA_OBJECT_ID and CKA_VALUE, filled
    /// by ReadProperties.
    /// </summary>
    protected internal string FPropApplication;
    protected internal byte[] FPropObjectID;
    protected internal byte[] FPropValue;

    /// <summary>
    /// Marks the object as a data object with PKCS#11 class CKO_DATA.
    /// </summary>
    protected internal override void Init()
    {
        FObjectType = TSBPKCS11ObjectType.otData;
        FObjectClass = SBPKCS11Defs.CKO_DATA;
    }

    protected internal override void Load()
    {

        base.Load();
    }

    protected internal override TElPKCS11Object.MetaClass GetClassType() 
    { return TElPKCS11DataObject.MetaClass.Instance; }

    /// <summary>
    /// The application label is stored on the token as UTF-8 bytes and decoded on each read, in
    /// either mode.
    /// </summary>
    protected internal string GetApplication()
    {
        if (!FUseCachedProperties)
            return (string)( SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_APPLICATION, new byte[0]))) ;
        else
            return FPropApplication;
    }

    /// <summary>
    /// Encodes the string to UTF-8 before writing it, which mirrors the decoding in GetApplication;
    /// this write happens in both modes.
    /// </summary>
    protected internal void SetApplication(string Value)
    {
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_APPLICATION, SBStrUtils.__Global.StrToUTF8(Value));
    }

    /// <summary>
    /// Outside compatible mode this queries CKA_OBJECT_ID with an empty-array default.
    /// </summary>
    protected internal byte[] GetObjectID()
    {

        if (!FUseCachedProperties)
        {
            if (!FCompatibleMode)
                return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_OBJECT_ID,   new byte[0]            ));
            // Compatible mode with caching off returns null rather than an empty array, so callers
            // must handle null here.
            return null;
        }
        else
            return FPropObjectID;
    }

    /// <summary>
    /// Ignored in compatible mode; elsewhere the bytes are written to CKA_OBJECT_ID as given.
    /// </summary>
    protected internal void SetObjectID(byte[] Value)
    {
        if (!FCompatibleMode)
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_OBJECT_ID, Value);
    }

    /// <summary>
    /// Named GetDataObjectValue to keep it apart from the Value property; CKA_VALUE is read in both
    /// modes.
    /// </summary>
    protected internal byte[] GetDataObjectValue()
    {

        if (!FUseCachedProperties)
            return (byte[])( TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_VALUE,   new byte[0]        ));
        else
            return FPropValue;
    }

    /// <summary>
    /// Writes CKA_VALUE on the token in both modes; the cached FPropValue is not changed.
    /// </summary>
    protected internal void SetValue(byte[] Value)
    {
        TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_VALUE, Value);
    }

    /// <summary>
    /// Clears the cached application string and releases both cached arrays before base.Destroy.
    /// </summary>
    public override void Destroy()
    {
        FPropApplication = "";
        SBUtils.__Global.ReleaseArrays( ref FPropObjectID,  ref FPropValue);
        base.Destroy();
    }

    /// <summary>
    /// Caches all three data attributes after the base properties, with no compatible-mode branch
    /// in this method.
    /// </summary>
    public override void ReadProperties()
    {
        base.ReadProperties();
        FPropApplication = (string) SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_APPLICATION, new byte[0]));
        FPropObjectID = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_OBJECT_ID,    new byte[0]        ));
        FPropValue = (byte[]) (TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle,  SBPKCS11Defs.CKA_VALUE,   new byte[0]                ));
    }

    public string Application
    {
        get { { TElPKCS11DataObject rhs = this; return rhs.GetApplication(); } }

        set { { TElPKCS11DataObject rhs = this; rhs.SetApplication(value); } }

    }


    public byte[] ObjectID
    {
        get { { TElPKCS11DataObject rhs = this; return rhs.GetObjectID(); } }

        set { { TElPKCS11DataObject rhs = this; rhs.SetObjectID(value); } }

    }


    /// <summary>
    /// Read and write access to the data bytes; with caching on, a set is not visible through get
    /// until ReadProperties runs again.
    /// </summary>
    public byte[] Value
    {
        get { { TElPKCS11DataObject rhs = this; return rhs.GetDataObjectValue(); } }

        set { { TElPKCS11DataObject rhs = this; rhs.SetValue(value); } }

    }

    public override TElPKCS11Object.MetaClass GetMetaClass()
    {
        return TElPKCS11DataObject.MetaClass.Instance;
    }


    public TElPKCS11DataObject() : base()
    {
        
    }

    /// <summary>
    /// Binding constructor; the module, session, slot, handle, mode and provider are all stored by
    /// the base class.
    /// </summary>
    public TElPKCS11DataObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
        : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
    {
        
    }
} // class TElPKCS11DataObject

} // namespace SBPKCS11Base
