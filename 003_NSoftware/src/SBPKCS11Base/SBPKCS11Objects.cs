/*
 * Models PKCS#11 key objects that live on a token: a common key class plus public-key and
 * private-key subclasses, whose properties read and write token attributes through TElPKCS11Utils
 * using the module, session handle and object handle inherited from TElPKCS11Object. Each
 * attribute getter either queries the token live or, when FUseCachedProperties is set, returns a
 * snapshot field that only ReadProperties fills. Setters write straight to the token and never
 * update that snapshot. In compatible mode the date, trusted, wrap-with-trusted and
 * always-authenticate attributes are never sent to the token: getters return fixed defaults and
 * setters do nothing. Key material is built lazily on first KeyMaterial access from FKeyType,
 * which Load fills, so Load must run before that access. Each class carries a singleton MetaClass
 * that reports its type and constructs instances.
 */
using System;
using SBPKCS11Base;
using SBBaseClasses;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBUtils;
using SBConstants;

namespace SBPKCS11Base
{
    /// <summary>
    /// Common base for the public and private key classes: it holds the attributes shared by both
    /// kinds of key plus the lazily created key material. Its own CreateKeyMaterial is empty, so
    /// KeyMaterial stays null for a plain TElPKCS11KeyObject.
    /// </summary>
    public class TElPKCS11KeyObject : TElPKCS11Object
    {
        /// <summary>
        /// Object class codes; each subclass's Init stores one of them in FObjectClass.
        /// </summary>
        internal const uint CKO_PUBLIC_KEY = 2u;
        internal const uint CKO_PRIVATE_KEY = 3u;

        /// <summary>
        /// Attribute type codes passed to the TElPKCS11Utils getters and setters; each attribute
        /// property below reads or writes one of them, and KeyType and PKCS11KeyType both use
        /// CKA_KEY_TYPE.
        /// </summary>
        internal const uint CKA_TRUSTED = 0x86u;
        internal const uint CKA_KEY_TYPE = 0x100u;
        internal const uint CKA_SUBJECT = 0x101u;
        internal const uint CKA_ID = 0x102u;
        internal const uint CKA_SENSITIVE = 0x103u;
        internal const uint CKA_ENCRYPT = 0x104u;
        internal const uint CKA_DECRYPT = 0x105u;
        internal const uint CKA_WRAP = 0x106u;
        internal const uint CKA_UNWRAP = 0x107u;
        internal const uint CKA_SIGN = 0x108u;
        internal const uint CKA_SIGN_RECOVER = 0x109u;
        internal const uint CKA_VERIFY = 0x10Au;
        internal const uint CKA_VERIFY_RECOVER = 0x10Bu;
        internal const uint CKA_DERIVE = 0x10Cu;
        internal const uint CKA_START_DATE = 0x110u;
        internal const uint CKA_END_DATE = 0x111u;
        internal const uint CKA_EXTRACTABLE = 0x162u;
        internal const uint CKA_LOCAL = 0x163u;
        internal const uint CKA_NEVER_EXTRACTABLE = 0x164u;
        internal const uint CKA_ALWAYS_SENSITIVE = 0x165u;
        internal const uint CKA_ALWAYS_AUTHENTICATE = 0x202u;
        internal const uint CKA_WRAP_WITH_TRUSTED = 0x210u;

        /// <summary>
        /// Algorithm id in the library's own numbering, converted from CKA_KEY_TYPE by Load.
        /// CreateKeyMaterial consults this field, not FPropKeyType and not the KeyType property.
        /// </summary>
        protected internal int FKeyType;
        /// <summary>
        /// Null until the first KeyMaterial read; Destroy drops the reference before the base
        /// teardown runs.
        /// </summary>
        protected internal TElKeyMaterial FKeyMaterial;
        /// <summary>
        /// The FProp fields form a snapshot that only ReadProperties writes and that getters return
        /// only while FUseCachedProperties is set. FPropKeyType holds the converted id, while
        /// FPropPKCS11KeyType holds the raw token value stored as int.
        /// </summary>
        protected internal int FPropKeyType;
        protected internal int FPropPKCS11KeyType;
        /// <summary>
        /// Null until ReadProperties runs; when the attribute is read it falls back to an empty
        /// array. Destroy releases it.
        /// </summary>
        protected internal byte[] FPropKeyID;
        /// <summary>
        /// In compatible mode ReadProperties stores DateTimeFromOADate(0) in both date fields
        /// instead of querying the token.
        /// </summary>
        protected internal DateTime FPropStartDate;
        protected internal DateTime FPropEndDate;
        /// <summary>
        /// Filled from CKA_DERIVE and CKA_LOCAL by ReadProperties, with false as the fallback.
        /// </summary>
        protected internal bool FPropDerive;
        protected internal bool FPropLocal;

        /// <summary>
        /// Initializes the object type and class.
        /// </summary>
        protected internal override void Init()
        {
            // Marks an object that is neither kind of key; uint.MaxValue matches neither CKO code
            // above, and the subclasses overwrite both fields.
            FObjectType = TSBPKCS11ObjectType.otUnknown;
            FObjectClass = uint.MaxValue;
        }

        /// <summary>
        /// After the base load, reads CKA_KEY_TYPE live, ignoring the cache flag, converts it to
        /// the library's id and stores it in FKeyType, which CreateKeyMaterial later relies on. The
        /// last argument, 0, is the fallback handed to the helper.
        /// </summary>
        protected internal override void Load()
        {
		    base.Load();
            FKeyType = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle,
                FHandle, CKA_KEY_TYPE, 0));
        }
        
        #region Public members
        /// <summary>
        /// Key type (algorithm).
        /// </summary>
        public int KeyType
        {
            // Goes through GetKeyType, so it is live or cached as FUseCachedProperties decides; it
            // can differ from FKeyType, which Load captured once.
            get
            {
                return GetKeyType();
            }
        }

        /// <summary>
        /// Raw key type in PKCS#11 terminology.
        /// </summary>
        public uint PKCS11KeyType
        {
            // Unconverted CKA_KEY_TYPE value, unlike KeyType, which passes the same attribute
            // through ConvertPKCS11KeyTypeToSBBKeyType.
            get
            {
                return GetPKCS11KeyType();
            }
        }

        /// <summary>
        /// Unique key identifier.
        /// </summary>
        public byte[] KeyID
        {
            get
            {
                return GetKeyID();
            }
            // The write reaches the token at once; with caching on, the getter keeps returning the
            // old FPropKeyID until ReadProperties runs again.
            set
            {
                SetKeyID(value);
            }
        }

        /// <summary>
        /// Key validity start date.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return GetStartDate();
            }
            // In compatible mode this assignment is silently dropped, and the getter keeps
            // returning DateTimeFromOADate(0).
            set
            {
                SetStartDate(value);
            }
        }

        /// <summary>
        /// Key validity end date.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return GetEndDate();
            }
            // Same compatible-mode rule as StartDate, applied to CKA_END_DATE.
            set
            {
                SetEndDate(value);
            }
        }

        /// <summary>
        /// True, if the key can be used to derive other keys.
        /// </summary>
        public bool Derive
        {
            get
            {
                return GetDerive();
            }
            // Writes CKA_DERIVE on the token; the cached FPropDerive is not refreshed.
            set
            {
                SetDerive(value);
            }
        }

        /// <summary>
        /// True, if the key was created on the token.
        /// </summary>
        public bool Local
        {
            // Read-only: there is no setter for CKA_LOCAL.
            get
            {
                return GetLocal();
            }
        }

        /// <summary>
        /// Key material bound to this key object.
        /// </summary>
        public TElKeyMaterial KeyMaterial
        {
            // The first read triggers CreateKeyMaterial; later reads return the same instance as
            // long as it is non-null.
            get
            {
                return GetKeyMaterial();
            }
        }
        #endregion

        /// <summary>
        /// Creates the key material on first access.
        /// </summary>
        protected internal virtual void CreateKeyMaterial()
        {
        }
        
        /// <summary>
        /// GetClassType and GetMetaClass both return this class's MetaClass singleton; each
        /// subclass overrides both to return its own.
        /// </summary>
        protected internal override TElPKCS11Object.MetaClass GetClassType()
        {
            return TElPKCS11KeyObject.MetaClass.Instance;
        }

        /// <summary>
        /// Creation is attempted only while the field is null, so if a subclass's CreateKeyMaterial
        /// leaves it null (unsupported algorithm or swallowed error), every later read tries again.
        /// </summary>
        protected internal TElKeyMaterial GetKeyMaterial()
        {
            if (FKeyMaterial == null)
                this.CreateKeyMaterial();
            return FKeyMaterial;
        }

        /// <summary>
        /// With caching off, each call makes a token query and a conversion. With caching on it
        /// returns FPropKeyType, which is 0 (the int default) if ReadProperties has never run.
        /// </summary>
        protected internal int GetKeyType()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle,
                    FHandle, CKA_KEY_TYPE, 0));
            else
                return FPropKeyType;
        }
    
        /// <summary>
        /// The cached value was cast to int in ReadProperties; casting back to uint here restores
        /// the raw value for the caller.
        /// </summary>
        protected internal uint GetPKCS11KeyType()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle,
                    FHandle, CKA_KEY_TYPE, 0);
            else
                return (uint)FPropPKCS11KeyType;
        }
    
        /// <summary>
        /// The live read falls back to an empty array; the cached path returns null if
        /// ReadProperties has not run.
        /// </summary>
        protected internal byte[] GetKeyID()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle,
                    FHandle, CKA_ID, SBUtils.__Global.EmptyArray());
            else
                return FPropKeyID;
        }
    
        /// <summary>
        /// Writes CKA_ID immediately; FPropKeyID is left as it was.
        /// </summary>
        protected internal void SetKeyID(byte[] Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle,
                CKA_ID, Value);
        }
    
        /// <summary>
        /// Three outcomes: with caching on it returns FPropStartDate; with caching off in
        /// compatible mode it returns DateTimeFromOADate(0) without touching the token; otherwise
        /// it reads live with that same value as fallback. The cache wins over compatible mode, but
        /// in that mode ReadProperties stored the same default, so both paths agree.
        /// </summary>
        protected internal DateTime GetStartDate()
        {
            if (!FUseCachedProperties)
                if (!FCompatibleMode)
                    return TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, CKA_START_DATE,
                        SBUtils.__Global.DateTimeFromOADate(0d));
                else
                    return SBUtils.__Global.DateTimeFromOADate(0d);
            else
                return FPropStartDate;
        }
    
        /// <summary>
        /// Does nothing in compatible mode, matching the getter's refusal to read this attribute
        /// there.
        /// </summary>
        protected internal void SetStartDate(DateTime Value)
        {
            if (!FCompatibleMode)
                TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle, CKA_START_DATE,
                    Value);
        }
    
        /// <summary>
        /// Same three-way choice as GetStartDate, for CKA_END_DATE and FPropEndDate.
        /// </summary>
        protected internal DateTime GetEndDate()
        {
            if (!FUseCachedProperties)
                if (!FCompatibleMode)
                    return TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, CKA_END_DATE,
                        SBUtils.__Global.DateTimeFromOADate(0d));
                else
                    return SBUtils.__Global.DateTimeFromOADate(0d);
            else
                return FPropEndDate;
        }
    
        /// <summary>
        /// Skipped in compatible mode, like SetStartDate.
        /// </summary>
        protected internal void SetEndDate(DateTime Value)
        {
            if (!FCompatibleMode)
                TElPKCS11Utils.SetDateAttribute(FModule, FSession.Handle, FHandle, CKA_END_DATE,
                    Value);
        }
    
        /// <summary>
        /// Live read falls back to false; the cached path returns FPropDerive.
        /// </summary>
        protected internal bool GetDerive()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DERIVE,
                    false);
            else
                return FPropDerive;
        }
    
        /// <summary>
        /// Writes CKA_DERIVE with no compatible-mode check, unlike the date setters.
        /// </summary>
        protected internal void SetDerive(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DERIVE,
                Value);
        }
    
        /// <summary>
        /// No matching setter exists; CKA_LOCAL is only read.
        /// </summary>
        protected internal bool GetLocal()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_LOCAL,
                    false);
            else
                return FPropLocal;
        }

        public override void Destroy()
        {
            /* Important! Destroy key material before calling the inherited destructor, because one key material can refer to the object, and it must be destroyed 
             * while the object is still valid. */
            FKeyMaterial = null;
            // Releases the snapshot key ID after the key material reference is dropped and before
            // the base teardown.
            SBUtils.__Global.ReleaseArray(ref FPropKeyID);
            // Runs last, so subclass buffers and this class's fields are released first; the
            // public and private subclasses call into here after releasing their own subject
            // buffer.
            base.Destroy();
        }

        /// <summary>
        /// Fills the snapshot in a fixed order, base fields first, with one token query per
        /// attribute. CKA_KEY_TYPE is therefore queried twice, once for the converted id and once
        /// for the raw value.
        /// </summary>
        public override void ReadProperties()
        {
            base.ReadProperties();

            // Converted id, the value GetKeyType returns when caching is on.
            FPropKeyType = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle,
                              FHandle, CKA_KEY_TYPE, 0));
            // Raw value cast to int for storage; GetPKCS11KeyType casts it back.
            FPropPKCS11KeyType = (int)TElPKCS11Utils.GetULongAttribute(FModule, FSession.Handle,
                              FHandle, CKA_KEY_TYPE, 0);
            FPropKeyID = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle,
                             FHandle, CKA_ID, SBUtils.__Global.EmptyArray());
            // Compatible mode skips both date queries and stores the default date instead, which
            // keeps cached reads equal to the uncached compatible-mode getters.
            if (!FCompatibleMode)
            {
                FPropStartDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, CKA_START_DATE,
                                    SBUtils.__Global.DateTimeFromOADate(0d));
                FPropEndDate = TElPKCS11Utils.GetDateAttribute(FModule, FSession.Handle, FHandle, CKA_END_DATE,
                                    SBUtils.__Global.DateTimeFromOADate(0d));
            }
            else
            {
                FPropStartDate = SBUtils.__Global.DateTimeFromOADate(0d);
                FPropEndDate = SBUtils.__Global.DateTimeFromOADate(0d);
            }
            // Both flags fall back to false when the helper is given no value to return.
            FPropDerive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DERIVE,
                             false);
            FPropLocal = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_LOCAL,
                             false);
        }

        /// <summary>
        /// Same singleton as GetClassType; the subclasses override both.
        /// </summary>
        public override TElPKCS11Object.MetaClass GetMetaClass()
        {
            return TElPKCS11KeyObject.MetaClass.Instance;
        }

        /// <summary>
        /// Create a new instance of TElPKCS11KeyObject.
        /// </summary>
        public TElPKCS11KeyObject()
            : base()
        {
        }

        /// <summary>
        /// Create a new instance of TElPKCS11KeyObject and initialize it.
        /// </summary>
        /// <param name="Module">PKCS#11 DLL interface object.</param>
        /// <param name="Session">PKCS#11 logical session object.</param>
        /// <param name="Slot">General PKCS#11 slot (token) information.</param>
        /// <param name="Handle">Object handle.</param>
        /// <param name="CompatibleMode">Makes the object compatible with old PKCS11 libraries.</param>
        /// <param name="CryptoProvider">User-defined crypto provider, which overrides Module crypto provider.</param>
        public TElPKCS11KeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, 
            bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }

        public class MetaClass : TElPKCS11Object.MetaClass
        {
            /// <summary>
            /// Created once when the type is initialized; the subclass metaclasses hide this field
            /// with their own Instance.
            /// </summary>
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass()
            {
            }
            /// <summary>
            /// Reports the concrete object type this metaclass produces.
            /// </summary>
            public override System.Type ActualType()
            {
                return typeof(TElPKCS11KeyObject);
            }
            /// <summary>
            /// Builds an uninitialized object through the parameterless constructor.
            /// </summary>
            public override object @new()
            {
                return new TElPKCS11KeyObject();
            }
            /// <summary>
            /// Passes every argument straight to the initializing constructor.
            /// </summary>
            public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, 
                                       uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11KeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
            }
        };
    }

    /// <summary>
    /// Public-key object: adds the subject, encrypt, verify, wrap and trusted attributes to the
    /// common key attributes, and builds key material bound to the token object.
    /// </summary>
    public class TElPKCS11PublicKeyObject : TElPKCS11KeyObject
    {
        /// <summary>
        /// Snapshot fields, written only by ReadProperties and returned only when caching is on;
        /// FPropSubject is released in Destroy.
        /// </summary>
        protected internal byte[] FPropSubject;
        protected internal bool FPropCanEncrypt;
        protected internal bool FPropCanVerify;
        protected internal bool FPropCanVerifyDetached;
        protected internal bool FPropCanWrap;
        /// <summary>
        /// Forced to false in compatible mode instead of being read from CKA_TRUSTED.
        /// </summary>
        protected internal bool FPropTrusted;

        /// <summary>
        /// Initializes the object type and class.
        /// </summary>
        protected internal override void Init()
        {
            // Sets the object type and the class code that tag this object as a public key.
            FObjectType = TSBPKCS11ObjectType.otPublicKey;
            FObjectClass = CKO_PUBLIC_KEY;
        }
	
        /// <summary>
        /// Adds nothing to the base load; FKeyType is filled there.
        /// </summary>
        protected internal override void Load()
        {
		    base.Load();
        }

        /// <summary>
        /// Rebuilds key material from FKeyType: frees any existing instance, asks a temporary
        /// factory for a key of that algorithm, then binds it to this session and object handle.
        /// </summary>
        protected internal override void CreateKeyMaterial()
        {
            TElPublicKeyCryptoFactory factory;
            object obj;

            // GetKeyMaterial only calls in here when the field is null, so this branch matters
            // only for direct calls that rebuild existing material.
            if (FKeyMaterial != null)
            {
                obj = FKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref obj);
                FKeyMaterial = (TElKeyMaterial)obj;
            }

            // Only public-key algorithm ids get material; for any other FKeyType the field stays
            // null after the free above.
            if (SBConstants.__Global.IsPublicKeyAlgorithm(FKeyType))
            {
                try
                {
                    // The factory uses GetSuitableCryptoProvider and is used only to create this
                    // one key; the finally block frees it whether CreateKeyInstance succeeds or
                    // throws.
                    factory = new TElPublicKeyCryptoFactory(GetSuitableCryptoProvider());
                    try
                    {
                        FKeyMaterial = factory.CreateKeyInstance(FKeyType);
                    }
                    finally
                    {
                        obj = factory;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        factory = (TElPublicKeyCryptoFactory)obj;
                    }
                    // Binds the material to the current session handle and this object's handle,
                    // so operations through it refer to this token object; the as-cast to
                    // TElPublicKeyMaterial is what exposes those two properties.
                    if (FKeyMaterial != null)
                    {
                        ((object)FKeyMaterial as TElPublicKeyMaterial).SessionHandle = FSession.Handle;
                        ((object)FKeyMaterial as TElPublicKeyMaterial).KeyHandle = FHandle;
                    }
                }
                catch (System.Exception E)
                {
                    // Any failure in the steps above goes to DefaultExceptionHandler with an empty
                    // message and is rethrown only when the handler returns true; otherwise it is
                    // swallowed, and FKeyMaterial may be null or partly set up.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
                }
            }
        }

        /// <summary>
        /// Returns this class's own metaclass, which hides the one in TElPKCS11KeyObject.
        /// </summary>
        protected internal override TElPKCS11Object.MetaClass GetClassType()
        {
            return TElPKCS11PublicKeyObject.MetaClass.Instance;
        }
        
        #region Public members
        /// <summary>
        /// Subject assigned to this object.
        /// </summary>        
        public byte[] Subject
        {
            // Live or cached CKA_SUBJECT bytes, depending on FUseCachedProperties.
            get
            {
                return GetSubject();
            }
            set
            {
                SetSubject(value);
            }
        }

        /// <summary>
        /// True, if encryption can be made with the public key.
        /// </summary>
        public bool CanEncrypt
        {
            // Maps to CKA_ENCRYPT.
            get
            {
                return GetCanEncrypt();
            }
            set
            {
                SetCanEncrypt(value);
            }
        }

        /// <summary>
        /// True, if verification can be made with the public key.
        /// </summary>
        public bool CanVerify
        {
            // Maps to CKA_VERIFY_RECOVER, while CanVerifyDetached maps to CKA_VERIFY.
            get
            {
                return GetCanVerify();
            }
            set
            {
                SetCanVerify(value);
            }
        }

        /// <summary>
        /// True, if detached verification can be made with the public key.
        /// </summary>
        public bool CanVerifyDetached
        {
            // Maps to CKA_VERIFY.
            get
            {
                return GetCanVerifyDetached();
            }
            set
            {
                SetCanVerifyDetached(value);
            }
        }

        /// <summary>
        /// True, if the token can wrap other keys with this public key.
        /// </summary>
        public bool CanWrap
        {
            // Maps to CKA_WRAP.
            get
            {
                return GetCanWrap();
            }
            set
            {
                SetCanWrap(value);
            }
        }

        /// <summary>
        /// True, if the public key is trusted.
        /// </summary>
        public bool Trusted
        {
            // Always false in compatible mode when caching is off, and setting it there has no
            // effect.
            get
            {
                return GetTrusted();
            }
            set
            {
                SetTrusted(value);
            }
        }
        #endregion
        
        /// <summary>
        /// The live read falls back to an empty array; the cached path returns null before
        /// ReadProperties runs.
        /// </summary>
        protected internal byte[] GetSubject()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                    SBUtils.__Global.EmptyArray());
            else
                return FPropSubject;
        }

        /// <summary>
        /// Writes CKA_SUBJECT immediately; FPropSubject keeps its old value.
        /// </summary>
        protected internal void SetSubject(byte[] Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                Value);
        }

        /// <summary>
        /// Live read falls back to false.
        /// </summary>
        protected internal bool GetCanEncrypt()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ENCRYPT,
                    false);
            else
                return FPropCanEncrypt;
        }

        protected internal void SetCanEncrypt(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ENCRYPT,
                Value);
        }

        /// <summary>
        /// Reads CKA_VERIFY_RECOVER, not CKA_VERIFY, so CanVerify and CanVerifyDetached report two
        /// separate token attributes.
        /// </summary>
        protected internal bool GetCanVerify()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY_RECOVER,
                    false);
            else
                return FPropCanVerify;
        }

        /// <summary>
        /// Writes CKA_VERIFY_RECOVER, the same attribute the getter reads.
        /// </summary>
        protected internal void SetCanVerify(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY_RECOVER,
                Value);
        }

        /// <summary>
        /// Reads CKA_VERIFY.
        /// </summary>
        protected internal bool GetCanVerifyDetached()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY,
                    false);
            else
                return FPropCanVerifyDetached;
        }

        protected internal void SetCanVerifyDetached(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY,
                Value);
        }

        /// <summary>
        /// Reads CKA_WRAP with false as fallback.
        /// </summary>
        protected internal bool GetCanWrap()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP,
                    false);
            else
                return FPropCanWrap;
        }

        protected internal void SetCanWrap(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP,
                Value);
        }

        /// <summary>
        /// Same three-way choice as the date getters: cache first, then a fixed false in compatible
        /// mode, otherwise a live CKA_TRUSTED read.
        /// </summary>
        protected internal bool GetTrusted()
        {
            if (!FUseCachedProperties)
                if (!FCompatibleMode)
                    return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_TRUSTED,
                        false);
                else
                    return false;
            else
                return FPropTrusted;
        }

        /// <summary>
        /// Skipped entirely in compatible mode.
        /// </summary>
        protected internal void SetTrusted(bool Value)
        {
            if (!FCompatibleMode)
                TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_TRUSTED,
                    Value);
        }

        /// <summary>
        /// Releases this class's subject buffer, then lets the key base release the key material
        /// reference and the key ID.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPropSubject);
            base.Destroy();
        }

        /// <summary>
        /// Base fields first, then this class's attributes, one token query each; CKA_TRUSTED is
        /// queried only outside compatible mode.
        /// </summary>
        public override void ReadProperties()
        {
            base.ReadProperties();
            FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                               SBUtils.__Global.EmptyArray());
            FPropCanEncrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ENCRYPT,
                               false);
            FPropCanVerify = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY_RECOVER,
                               false);
            FPropCanVerifyDetached = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_VERIFY,
                               false);
            FPropCanWrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP,
                               false);
            // Compatible mode stores false without a query, matching what GetTrusted returns
            // uncached in that mode.
            if (!FCompatibleMode)
                FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_TRUSTED,
                               false);
            else
                FPropTrusted = false;
        }

        /// <summary>
        /// Same singleton as GetClassType.
        /// </summary>
        public override TElPKCS11Object.MetaClass GetMetaClass()
        {
            return TElPKCS11PublicKeyObject.MetaClass.Instance;
        }
        
        /// <summary>
        /// Create a new instance of TElPKCS11PublicKeyObject.
        /// </summary>
        public TElPKCS11PublicKeyObject()
            : base()
        {
        }

        /// <summary>
        /// Create a new instance of TElPKCS11PublicKeyObject and initialize it.
        /// </summary>
        /// <param name="Module">PKCS#11 DLL interface object.</param>
        /// <param name="Session">PKCS#11 logical session object.</param>
        /// <param name="Slot">General PKCS#11 slot (token) information.</param>
        /// <param name="Handle">Object handle.</param>
        /// <param name="CompatibleMode">Makes the object compatible with old PKCS11 libraries.</param>
        /// <param name="CryptoProvider">User-defined crypto provider, which overrides Module crypto provider.</param>
        public TElPKCS11PublicKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, 
            bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }
        
        /// <summary>
        /// Hides the inherited nested MetaClass, so a reference typed as
        /// TElPKCS11KeyObject.MetaClass.Instance still yields the base metaclass, not this one.
        /// </summary>
        public new class MetaClass : TElPKCS11KeyObject.MetaClass
        {
            /// <summary>
            /// The new modifier hides the base Instance field; each class's singleton is separate.
            /// </summary>
            public static readonly new MetaClass Instance = new MetaClass();
            protected MetaClass()
            {
            }
            /// <summary>
            /// Reports TElPKCS11PublicKeyObject as the concrete type.
            /// </summary>
            public override System.Type ActualType()
            {
                return typeof(TElPKCS11PublicKeyObject);
            }
            public override object @new()
            {
                return new TElPKCS11PublicKeyObject();
            }
            /// <summary>
            /// Forwards to the initializing constructor of the public-key class.
            /// </summary>
            public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, 
                                       uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11PublicKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
            }
        };
    }
    
    /// <summary>
    /// Private-key object: adds subject, sensitivity, decrypt, sign, unwrap, extractability,
    /// wrap-with-trusted and always-authenticate attributes, and builds key material in the same
    /// way as the public-key class.
    /// </summary>
    public class TElPKCS11PrivateKeyObject : TElPKCS11KeyObject
    {
        /// <summary>
        /// Snapshot fields written only by ReadProperties; FPropSubject is released in Destroy.
        /// </summary>
        protected internal byte[] FPropSubject;
        protected internal bool FPropSensitive;
        protected internal bool FPropCanDecrypt;
        protected internal bool FPropCanSign;
        protected internal bool FPropCanSignDetached;
        protected internal bool FPropCanUnwrap;
        protected internal bool FPropExtractable;
        protected internal bool FPropAlwaysSensitive;
        protected internal bool FPropNeverExtractable;
        /// <summary>
        /// Both forced to false in compatible mode instead of being read from the token.
        /// </summary>
        protected internal bool FPropWrapWithTrusted;
        protected internal bool FPropAlwaysAuthenticate;

        /// <summary>
        /// Initializes the object type and class.
        /// </summary>
        protected internal override void Init()
        {
            // Tags this object as a private key through its object type and class code.
            FObjectType	= TSBPKCS11ObjectType.otPrivateKey;
            FObjectClass = CKO_PRIVATE_KEY;
        }
	
        /// <summary>
        /// Adds nothing; FKeyType comes from the base load.
        /// </summary>
        protected internal override void Load()
        {
		    base.Load();
        }

        /// <summary>
        /// Same steps as the public-key version, including the cast to TElPublicKeyMaterial,
        /// because the factory creates a key instance from FKeyType alone.
        /// </summary>
        protected internal override void CreateKeyMaterial()
        {
            TElPublicKeyCryptoFactory factory;
            object obj;

            if (FKeyMaterial != null)
            {
                obj = FKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref obj);
                FKeyMaterial = (TElKeyMaterial)obj;
            }

            // Only public-key algorithm ids get material; otherwise the field stays null.
            if (SBConstants.__Global.IsPublicKeyAlgorithm(FKeyType))
            {
                try
                {
                    // Temporary factory, freed in the finally block below whatever the outcome.
                    factory = new TElPublicKeyCryptoFactory(GetSuitableCryptoProvider());
                    try
                    {
                        FKeyMaterial = factory.CreateKeyInstance(FKeyType);
                    }
                    finally
                    {
                        obj = factory;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        factory = (TElPublicKeyCryptoFactory)obj;
                    }
                    // Binds the material to the current session and this object's handle.
                    if (FKeyMaterial != null)
                    {
                        ((object)FKeyMaterial as TElPublicKeyMaterial).SessionHandle = FSession.Handle;
                        ((object)FKeyMaterial as TElPublicKeyMaterial).KeyHandle = FHandle;
                    }
                }
                catch (System.Exception E)
                {
                    // The exception is rethrown only when DefaultExceptionHandler returns true;
                    // otherwise KeyMaterial can come back null.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
                }
            }
        }

        /// <summary>
        /// Returns this class's own metaclass singleton.
        /// </summary>
        protected internal override TElPKCS11Object.MetaClass GetClassType()
        {
            return TElPKCS11PrivateKeyObject.MetaClass.Instance;
        }

        #region Public members
        /// <summary>
        /// Subject assigned to this object.
        /// </summary>        
        public byte[] Subject
        {
            get
            {
                return GetSubject();
            }
            set
            {
                SetSubject(value);
            }
        }

        /// <summary>
        /// True, if the key is sensitive.
        /// </summary>
        public bool Sensitive
        {
            // Maps to CKA_SENSITIVE; the token decides whether a write is accepted.
            get
            {
                return GetSensitive();
            }
            set
            {
                SetSensitive(value);
            }
        }

        /// <summary>
        /// True, if the key can be used to decrypt.
        /// </summary>
        public bool CanDecrypt
        {
            // Maps to CKA_DECRYPT.
            get
            {
                return GetCanDecrypt();
            }
            set
            {
                SetCanDecrypt(value);
            }
        }

        /// <summary>
        /// True, if the key can be used to generate signatures.
        /// </summary>
        public bool CanSign
        {
            // Maps to CKA_SIGN_RECOVER, while CanSignDetached maps to CKA_SIGN.
            get
            {
                return GetCanSign();
            }
            set
            {
                SetCanSign(value);
            }
        }

        /// <summary>
        /// True, if the key can be used to generate detached signatures.
        /// </summary>
        public bool CanSignDetached
        {
            // Maps to CKA_SIGN.
            get
            {
                return GetCanSignDetached();
            }
            set
            {
                SetCanSignDetached(value);
            }
        }

        /// <summary>
        /// True, if the key can be used to unwrap other keys.
        /// </summary>
        public bool CanUnwrap
        {
            // Maps to CKA_UNWRAP.
            get
            {
                return GetCanUnwrap();
            }
            set
            {
                SetCanUnwrap(value);
            }
        }

        /// <summary>
        /// True, if the key can be extracted from the token.
        /// </summary>
        public bool Extractable
        {
            // Maps to CKA_EXTRACTABLE.
            get
            {
                return GetExtractable();
            }
            set
            {
                SetExtractable(value);
            }
        }

        /// <summary>
        /// True, if the key has never possessed CKA_SENSITIVE set to false.
        /// </summary>
        public bool AlwaysSensitive
        {
            // Read-only; the value comes from CKA_ALWAYS_SENSITIVE.
            get
            {
                return GetAlwaysSensitive();
            }
        }

        /// <summary>
        /// True, if the key has never possessed CKA_EXTRACTABLE set to true.
        /// </summary>        
        public bool NeverExtractable
        {
            // Read-only; the value comes from CKA_NEVER_EXTRACTABLE.
            get
            {
                return GetNeverExtractable();
            }
        }

        /// <summary>
        /// True, if the token can wrap its private key with the trusted public key only.
        /// </summary>
        public bool WrapWithTrusted
        {
            // False in compatible mode when caching is off; the setter is ignored in that mode.
            get
            {
                return GetWrapWithTrusted();
            }
            set
            {
                SetWrapWithTrusted(value);
            }
        }

        /// <summary>
        /// True if the token should explicitly re-authenticate the user if an operation using the key is requested.
        /// </summary>
        public bool AlwaysAuthenticate
        {
            // Same compatible-mode behaviour as WrapWithTrusted.
            get
            {
                return GetAlwaysAuthenticate();
            }
            set
            {
                SetAlwaysAuthenticate(value);
            }
        }
        #endregion
        
        /// <summary>
        /// The live read falls back to an empty array; the cached path returns null before
        /// ReadProperties runs.
        /// </summary>
        protected internal byte[] GetSubject()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                    SBUtils.__Global.EmptyArray());
            else
                return FPropSubject;
        }

        /// <summary>
        /// Writes CKA_SUBJECT at once, with no snapshot update.
        /// </summary>
        protected internal void SetSubject(byte[] Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                Value);
        }

        /// <summary>
        /// Live read falls back to false.
        /// </summary>
        protected internal bool GetSensitive()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SENSITIVE,
                    false);
            else
                return FPropSensitive;
        }

        /// <summary>
        /// Written with no compatible-mode check.
        /// </summary>
        protected internal void SetSensitive(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SENSITIVE,
                Value);
        }

        /// <summary>
        /// Reads CKA_DECRYPT.
        /// </summary>
        protected internal bool GetCanDecrypt()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DECRYPT,
                    false);
            else
                return FPropCanDecrypt;
        }

        protected internal void SetCanDecrypt(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DECRYPT,
                Value);
        }

        /// <summary>
        /// Reads CKA_SIGN_RECOVER, not CKA_SIGN.
        /// </summary>
        protected internal bool GetCanSign()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN_RECOVER,
                    false);
            else
                return FPropCanSign;
        }

        /// <summary>
        /// Writes CKA_SIGN_RECOVER, matching the getter.
        /// </summary>
        protected internal void SetCanSign(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN_RECOVER,
                Value);
        }

        /// <summary>
        /// Reads CKA_SIGN.
        /// </summary>
        protected internal bool GetCanSignDetached()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN,
                    false);
            else
                return FPropCanSignDetached;
        }

        protected internal void SetCanSignDetached(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN,
                Value);
        }

        /// <summary>
        /// Reads CKA_UNWRAP.
        /// </summary>
        protected internal bool GetCanUnwrap()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_UNWRAP,
                    false);
            else
                return FPropCanUnwrap;
        }

        protected internal void SetCanUnwrap(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_UNWRAP,
                Value);
        }

        /// <summary>
        /// Reads CKA_EXTRACTABLE.
        /// </summary>
        protected internal bool GetExtractable()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_EXTRACTABLE,
                    false);
            else
                return FPropExtractable;
        }

        protected internal void SetExtractable(bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_EXTRACTABLE,
                Value);
        }

        /// <summary>
        /// No setter exists for this attribute.
        /// </summary>
        protected internal bool GetAlwaysSensitive()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ALWAYS_SENSITIVE,
                    false);
            else
                return FPropAlwaysSensitive;
        }

        /// <summary>
        /// No setter exists for this attribute.
        /// </summary>
        protected internal bool GetNeverExtractable()
        {
            if (!FUseCachedProperties)
                return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_NEVER_EXTRACTABLE,
                    false);
            else
                return FPropNeverExtractable;
        }

        /// <summary>
        /// Cache first, then a fixed false in compatible mode, otherwise a live
        /// CKA_WRAP_WITH_TRUSTED read.
        /// </summary>
        protected internal bool GetWrapWithTrusted()
        {
            if (!FUseCachedProperties)
                if (!FCompatibleMode)
                    return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP_WITH_TRUSTED,
                        false);
                else
                    return false;
            else
                return FPropWrapWithTrusted;
        }

        /// <summary>
        /// Skipped in compatible mode.
        /// </summary>
        protected internal void SetWrapWithTrusted(bool Value)
        {
            if (!FCompatibleMode)
                TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP_WITH_TRUSTED,
                    Value);
        }

        /// <summary>
        /// Same three-way choice as GetWrapWithTrusted, for CKA_ALWAYS_AUTHENTICATE.
        /// </summary>
        protected internal bool GetAlwaysAuthenticate()
        {
            if (!FUseCachedProperties)
                if (!FCompatibleMode)
                    return TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ALWAYS_AUTHENTICATE,
                        false);
                else
                    return false;
            else
                return FPropAlwaysAuthenticate;
        }

        /// <summary>
        /// Skipped in compatible mode.
        /// </summary>
        protected internal void SetAlwaysAuthenticate(bool Value)
        {
            if (!FCompatibleMode)
                TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ALWAYS_AUTHENTICATE,
                    Value);
        }

        /// <summary>
        /// Frees the subject buffer, then defers to the key base teardown.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPropSubject);
            base.Destroy();
        }

        /// <summary>
        /// Base snapshot first, then nine attributes read unconditionally and two read only outside
        /// compatible mode.
        /// </summary>
        public override void ReadProperties()
        {
            base.ReadProperties();
            FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA_SUBJECT,
                               SBUtils.__Global.EmptyArray());
            FPropSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SENSITIVE,
                               false);
            FPropCanDecrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_DECRYPT,
                               false);
            FPropCanSign = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN_RECOVER,
                               false);
            FPropCanSignDetached = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_SIGN,
                               false);
            FPropCanUnwrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_UNWRAP,
                               false);
            FPropExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_EXTRACTABLE,
                               false);
            FPropAlwaysSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ALWAYS_SENSITIVE,
                               false);
            FPropNeverExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_NEVER_EXTRACTABLE,
                               false);
            // Compatible mode stores false for both flags, matching the uncached getters in that
            // mode.
            if (!FCompatibleMode)
            {
                FPropWrapWithTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_WRAP_WITH_TRUSTED,
                                   false);
                FPropAlwaysAuthenticate = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA_ALWAYS_AUTHENTICATE,
                                   false);
            }
            else
            {
                FPropWrapWithTrusted = false;
                FPropAlwaysAuthenticate = false;
            }
        }

        /// <summary>
        /// Same singleton as GetClassType.
        /// </summary>
        public override TElPKCS11Object.MetaClass GetMetaClass()
        {
            return TElPKCS11PrivateKeyObject.MetaClass.Instance;
        }

        /// <summary>
        /// Create a new instance of TElPKCS11PrivateKeyObject.
        /// </summary>
        public TElPKCS11PrivateKeyObject()
            : base()
        {
        }

        /// <summary>
        /// Create a new instance of TElPKCS11PrivateKeyObject and initialize it.
        /// </summary>
        /// <param name="Module">PKCS#11 DLL interface object.</param>
        /// <param name="Session">PKCS#11 logical session object.</param>
        /// <param name="Slot">General PKCS#11 slot (token) information.</param>
        /// <param name="Handle">Object handle.</param>
        /// <param name="CompatibleMode">Makes the object compatible with old PKCS11 libraries.</param>
        /// <param name="CryptoProvider">User-defined crypto provider, which overrides Module crypto provider.</param>
        public TElPKCS11PrivateKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, 
            bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
        {
        }
        
        /// <summary>
        /// Hides the inherited nested MetaClass, giving this class its own singleton and factory
        /// methods.
        /// </summary>
        public new class MetaClass : TElPKCS11KeyObject.MetaClass
        {
            /// <summary>
            /// Hides the base Instance field, so TElPKCS11KeyObject.MetaClass.Instance still refers
            /// to the base metaclass.
            /// </summary>
            public static readonly new MetaClass Instance = new MetaClass();
            protected MetaClass()
            {
            }
            /// <summary>
            /// Reports TElPKCS11PrivateKeyObject as the concrete type.
            /// </summary>
            public override System.Type ActualType()
            {
                return typeof(TElPKCS11PrivateKeyObject);
            }
            public override object @new()
            {
                return new TElPKCS11PrivateKeyObject();
            }
            /// <summary>
            /// Forwards all arguments to the initializing private-key constructor.
            /// </summary>
            public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, 
                                       uint Handle, bool CompatibleMode, TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11PrivateKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
            }
        };
    }
}
