/*
 * Wraps a secret key object held on a PKCS#11 token and exposes its boolean usage attributes and
 * its check value as properties. Each getter either queries the token live through TElPKCS11Utils,
 * using the module, the session handle and the object handle, or returns a cached field, depending
 * on FUseCachedProperties. ReadProperties fills those cached fields, and setters write straight to
 * the token without touching them. In compatible mode the check value, wrap-with-trusted and
 * trusted attributes are never read or written, and they report empty or false instead. A nested
 * MetaClass singleton lets generic code identify and construct this object type.
 */
using System;
using SBUtils;
using SBPKCS11;
using SecureBlackbox.Base;
using SBPKCS11Interop;
using SBX509;

namespace SBPKCS11Base
{
  public class TElPKCS11SecretKeyObject : TElPKCS11KeyObject
  {
	  /// <summary>
	  /// Cached attribute copies start here; they are filled only by ReadProperties and are
	  /// returned by the getters only while FUseCachedProperties is set, so they can lag behind the
	  /// token after any setter runs.
	  /// </summary>
	  protected internal bool FPropSensitive;
	  protected internal bool FPropCanEncrypt;
	  protected internal bool FPropCanDecrypt;
	  protected internal bool FPropCanSign;
	  protected internal bool FPropCanVerify;
	  protected internal bool FPropCanWrap;
	  protected internal bool FPropCanUnwrap;
	  protected internal bool FPropExtractable;
	  protected internal bool FPropAlwaysSensitive;
	  protected internal bool FPropNeverExtractable;
	  /// <summary>
	  /// Holds an empty array rather than the token value when ReadProperties ran in compatible
	  /// mode, and it is released in Destroy.
	  /// </summary>
	  protected internal byte[] FPropChecksum;
	  protected internal bool FPropWrapWithTrusted;
	  protected internal bool FPropTrusted;
	  protected internal override void  Init()
	  {
		  // Fixes the object type and class on this instance, so base-class code can tell a secret
		  // key apart from other object kinds.
		  FObjectType = TSBPKCS11ObjectType.otSecretKey;
		  FObjectClass = 4u;
		  
	  }

	  protected internal override void  Load()
	  {
		  base.Load();
	  }

	  /// <summary>
	  /// Has no body, so calling it on a secret key object does no work at this level.
	  /// </summary>
	  protected internal override void  CreateKeyMaterial()
	  {
	  }

	  protected internal override TElPKCS11Object.MetaClass GetClassType()
	  {
		  // Returns the same singleton as GetMetaClass.
		  TElPKCS11Object.MetaClass Result = TElPKCS11SecretKeyObject.MetaClass.Instance;
		  return Result;
	  }

	  protected internal  bool GetSensitive()
	  {
		  bool Result;
		  // When caching is off, every call makes a round trip to the token; with caching on, the
		  // value is whatever ReadProperties last stored. The same pattern repeats in every getter
		  // below.
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SENSITIVE, false);
		  }
		  else
			  Result = FPropSensitive;
		  return Result;
	  }

	  protected internal void  SetSensitive(bool Value)
	  {
		  // Writes to the token immediately and leaves FPropSensitive unchanged, so a cached read
		  // afterwards still returns the old value. The same holds for every setter.
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SENSITIVE, Value);
	  }

	  protected internal bool GetCanEncrypt()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_ENCRYPT, false);
		  }
		  else
			  Result = FPropCanEncrypt;
		  return Result;
	  }

	  protected internal void  SetCanEncrypt(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_ENCRYPT, Value);
	  }

	  protected internal bool GetCanDecrypt()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_DECRYPT, false);
		  }
		  else
			  Result = FPropCanDecrypt;
		  return Result;
	  }

	  protected internal void  SetCanDecrypt(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_DECRYPT, Value);
	  }

	  protected internal bool GetCanSign()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SIGN, false);
		  }
		  else
			  Result = FPropCanSign;
		  return Result;
	  }

	  protected internal void  SetCanSign(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SIGN, Value);
	  }

	  protected internal bool GetCanVerify()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_VERIFY, false);
		  }
		  else
			  Result = FPropCanVerify;
		  return Result;
	  }

	  protected internal void  SetCanVerify(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_VERIFY, Value);
	  }

	  protected internal bool GetCanWrap()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP, false);
		  }
		  else
			  Result = FPropCanWrap;
		  return Result;
	  }

	  protected internal void  SetCanWrap(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP, Value);
	  }

	  protected internal bool GetCanUnwrap()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_UNWRAP, false);
		  }
		  else
			  Result = FPropCanUnwrap;
		  return Result;
	  }

	  protected internal void  SetCanUnwrap(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_UNWRAP, Value);
	  }

	  protected internal bool GetExtractable()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_EXTRACTABLE, false);
		  }
		  else
			  Result = FPropExtractable;
		  return Result;
	  }

	  protected internal void  SetExtractable(bool Value)
	  {
		  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_EXTRACTABLE, Value);
	  }

	  protected internal bool GetAlwaysSensitive()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_ALWAYS_SENSITIVE, false);
		  }
		  else
			  Result = FPropAlwaysSensitive;
		  return Result;
	  }

	  protected internal bool GetNeverExtractable()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_NEVER_EXTRACTABLE, false);
		  }
		  else
			  Result = FPropNeverExtractable;
		  return Result;
	  }

	  protected internal byte[] GetChecksum()
	  {
		  byte[] Result;
		  if ( !(FUseCachedProperties) )
		  {
			  // Compatible mode skips the CKA_CHECK_VALUE query entirely and yields an empty
			  // array, matching what ReadProperties caches in that mode.
			  if ( !(FCompatibleMode) )
			  {
				  Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_CHECK_VALUE, SBUtils.__Global.EmptyArray());
			  }
			  else
				  Result = SBUtils.__Global.EmptyArray();
		  }
		  else
			  Result = FPropChecksum;
		  return Result;
	  }

	  protected internal bool GetWrapWithTrusted()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  // In compatible mode this reports false without contacting the token, mirroring the
			  // cached value ReadProperties stores.
			  if ( !(FCompatibleMode) )
			  {
				  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP_WITH_TRUSTED, false);
			  }
			  else
				  Result = false;
		  }
		  else
			  Result = FPropWrapWithTrusted;
		  return Result;
	  }

	  protected internal void  SetWrapWithTrusted(bool Value)
	  {
		  // In compatible mode the write is skipped with no error, so the token keeps its previous
		  // value and the caller gets no signal that nothing happened.
		  if ( !(FCompatibleMode) )
		  {
			  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP_WITH_TRUSTED, Value);
		  }
	  }

	  protected internal bool GetTrusted()
	  {
		  bool Result;
		  if ( !(FUseCachedProperties) )
		  {
			  // Follows the same compatible-mode rule as GetWrapWithTrusted: false is returned
			  // without a token query.
			  if ( !(FCompatibleMode) )
			  {
				  Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_TRUSTED, false);
			  }
			  else
				  Result = false;
		  }
		  else
			  Result = FPropTrusted;
		  return Result;
	  }

	  protected internal void  SetTrusted(bool Value)
	  {
		  // Like SetWrapWithTrusted, this is a silent no-op in compatible mode.
		  if ( !(FCompatibleMode) )
		  {
			  TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_TRUSTED, Value);
		  }
	  }

	  public override void  Destroy()
	  {
		  // Frees the cached checksum buffer before the base class tears down the rest of the
		  // object.
		  SBUtils.__Global.ReleaseArray(ref this.FPropChecksum);
		  base.Destroy();
	  }

	  public override void  ReadProperties()
	  {
		  // The base call runs first so the inherited cached attributes are filled before the
		  // secret-key ones, and this method overwrites every field declared in this class.
		  base.ReadProperties();
		  FPropSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SENSITIVE, false);
		  FPropCanEncrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_ENCRYPT, false);
		  FPropCanDecrypt = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_DECRYPT, false);
		  FPropCanSign = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_SIGN, false);
		  FPropCanVerify = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_VERIFY, false);
		  FPropCanWrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP, false);
		  FPropCanUnwrap = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_UNWRAP, false);
		  FPropExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_EXTRACTABLE, false);
		  FPropAlwaysSensitive = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_ALWAYS_SENSITIVE, false);
		  FPropNeverExtractable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_NEVER_EXTRACTABLE, false);
		  // The compatible-mode branch stores the same values the live getters would return in
		  // that mode. Either path therefore gives identical results: an empty checksum and false
		  // for both trust flags.
		  if ( !(FCompatibleMode) )
		  {
			  FPropChecksum = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_CHECK_VALUE, SBUtils.__Global.EmptyArray());
			  FPropWrapWithTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_WRAP_WITH_TRUSTED, false);
			  FPropTrusted = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, CKA.CKA_TRUSTED, false);
		  }
		  else
		  {
			  FPropChecksum = SBUtils.__Global.EmptyArray();
			  FPropWrapWithTrusted = false;
			  FPropTrusted = false;
		  }
	  }
	  
	  /// <summary>
	  /// Each property below only forwards to its Get/Set pair. With caching on, a set followed by
	  /// a get can disagree. For example, if CanEncrypt was cached as true and is then set to
	  /// false, reading it still gives true until ReadProperties runs again.
	  /// </summary>
	  public bool Sensitive
	  {
	  	get
		{
			return GetSensitive();
		}
		set
		{
			SetSensitive(value);
		}
	  }
	  
	  public bool CanEncrypt
	  {
	  	get
		{
			return GetCanEncrypt();
		}
		set
		{
			SetCanEncrypt(value);
		}
	  }
	  
	  public bool CanDecrypt
	  {
	  	get
		{
			return GetCanDecrypt();
		}
		set
		{
			SetCanDecrypt(value);
		}
	  }
	  
	  public bool CanSign
	  {
	  	get
		{
			return GetCanSign();
		}
		set
		{
			SetCanSign(value);
		}
	  }
	  
	  public bool CanVerify
	  {
	  	get
		{
			return GetCanVerify();
		}
		set
		{
			SetCanVerify(value);
		}
	  }
	  
	  public bool CanWrap
	  {
	  	get
		{
			return GetCanWrap();
		}
		set
		{
			SetCanWrap(value);
		}
	  }
	  
	  public bool CanUnwrap
	  {
	  	get
		{
			return GetCanUnwrap();
		}
		set
		{
			SetCanUnwrap(value);
		}
	  }
	  
	  public bool Extractable
	  {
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
	  /// Has no setter, because the class offers no way to write this attribute; the same applies
	  /// to NeverExtractable and Checksum.
	  /// </summary>
	  public bool AlwaysSensitive
	  {
	  	get
		{
			return GetAlwaysSensitive();
		}
	  }
	  
	  public bool NeverExtractable
	  {
	  	get
		{
			return GetNeverExtractable();
		}
	  }
	  
	  /// <summary>
	  /// May be an empty array, either in compatible mode or when the token read supplies the empty
	  /// default.
	  /// </summary>
	  public byte[] Checksum
	  {
	  	get
		{
			return GetChecksum();
		}
	  }
	  
	  /// <summary>
	  /// Setting this in compatible mode has no effect, and reading it there always yields false,
	  /// live or cached.
	  /// </summary>
	  public bool WrapWithTrusted
	  {
	  	get
		{
			return GetWrapWithTrusted();
		}
		set
		{
			SetWrapWithTrusted(value);
		}
	  }
	  
	  public bool Trusted
	  {
	  	get
		{
			return GetTrusted();
		}
		set
		{
			SetTrusted(value);
		}
	  }
	  /// <summary>
	  /// Public counterpart of GetClassType that returns the shared MetaClass instance.
	  /// </summary>
	  public override TElPKCS11Object.MetaClass GetMetaClass()
	  {
		  return TElPKCS11SecretKeyObject.MetaClass.Instance;
	  }
	  
	  public TElPKCS11SecretKeyObject() : base()
	  {
	  }
	  
	  /// <summary>
	  /// Passes every argument to the base constructor, which is expected to set up the module,
	  /// session, handle and compatible-mode state that the attribute calls above rely on.
	  /// </summary>
	  public TElPKCS11SecretKeyObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
	  {
	  }
	  
    // type MetaClass
    public class MetaClass : TElPKCS11KeyObject.MetaClass
    {
    	/// <summary>
    	/// Created once by the static constructor. Because the instance constructor is protected,
    	/// only this class or a subclass can make further instances.
    	/// </summary>
    	public static readonly TElPKCS11SecretKeyObject.MetaClass Instance;
    
    	protected MetaClass()
    	{
    	}
    
    	static MetaClass()
    	{
			Instance = new TElPKCS11SecretKeyObject.MetaClass();
    	}
    
    	/// <summary>
    	/// Lets generic code map the metaclass back to the concrete CLR type it describes.
    	/// </summary>
    	public override Type ActualType()
    	{
    		return typeof(TElPKCS11SecretKeyObject);
    	}

    	/// <summary>
    	/// The parameterless overload builds an object with no module, session or handle. Attribute
    	/// access on such an object would need those to be set before any token call.
    	/// </summary>
    	public override object @new()
    	{
    		return new TElPKCS11SecretKeyObject();
    	}

    	/// <summary>
    	/// Builds a fully bound object, so code that holds only a metaclass can create a secret key
    	/// wrapper for a given token handle.
    	/// </summary>
    	public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
    	{
    		return new TElPKCS11SecretKeyObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
    	}
    }
    
  }
}
