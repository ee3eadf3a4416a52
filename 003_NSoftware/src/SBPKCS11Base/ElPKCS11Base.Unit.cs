/*
 * Wraps three kinds of token objects reached through a PKCS#11 module, and adds an error type, a
 * file writer for a byte buffer, a slot-watching thread and an attribute-array serializer. Each
 * object wrapper reads its attributes by numeric code through TElPKCS11Utils. Reads come either
 * live from the token on every getter call, or, when FUseCachedProperties is set, from fields
 * filled once by ReadProperties. Settable attributes are written straight back to the token. A
 * nested singleton MetaClass per type lets generic code build the right wrapper from a module,
 * session, slot and handle. The monitoring thread either waits on the library for slot events or
 * polls the module's slots, and reports the affected slot id through OnSlotEvent.
 */
namespace SBPKCS11Base {

  using System;
  using SBUtils;
  using SBStrUtils;
  using SBBaseClasses;
  using SBThreading;
  using SBCryptoProv;
  using SBPKCS11Common;

public class Unit : __Global {

	public Unit() {
	}
}

/// <summary>
/// Exception raised for module-level failures. Each constructor only forwards its code,
/// supplementary code, message or format arguments to the matching base overload, so any message
/// formatting happens in the base class.
/// </summary>
public class EElPKCS11ModuleError : ESecureBlackboxError {
	
	public EElPKCS11ModuleError(string AMessage) : base(AMessage) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPKCS11ModuleError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPKCS11ModuleError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
}


/// <summary>
/// Certificate-class object with five byte-array attributes, read live or from a snapshot.
/// ACIssuer, SerialNumber and AttrTypes can also be written; Owner and Value are read-only here.
/// </summary>
public class TElPKCS11X509AttributeCertificateObject : TElPKCS11CertificateObject {
	
	/// <summary>
	/// Snapshot fields are filled by ReadProperties and returned by the getters while
	/// FUseCachedProperties is true. They reflect the token as of the last ReadProperties call, not
	/// later changes.
	/// </summary>
	protected internal byte[] FPropOwner;
	
	protected internal byte[] FPropACIssuer;
	
	protected internal byte[] FPropSerialNumber;
	
	protected internal byte[] FPropAttrTypes;
	
	protected internal byte[] FPropValue;
	
	/// <summary>
	/// Uses the same object class value as the WTLS wrapper below; FObjectType is what tells the
	/// two apart.
	/// </summary>
	protected internal override void Init() {
		this.FObjectType = TSBPKCS11ObjectType.otX509AttributeCertificate;
		this.FObjectClass = 1;
	}
	
	protected internal override void Load() {
		base.Load();
	}

	protected internal override TElPKCS11Object.MetaClass GetClassType() {
		var result = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
		return result;
	}

	/// <summary>
	/// With caching off, every call queries the token through the module and session handle, so
	/// each read costs a round trip. With caching on, FPropOwner is returned as stored. The
	/// attribute code 132 must match the one in ReadProperties, or the two modes would disagree.
	/// </summary>
	protected internal byte[] GetOwner() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 132u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropOwner;
		}
		return result;
	}

	protected internal byte[] GetACIssuer() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 131u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropACIssuer;
		}
		return result;
	}

	/// <summary>
	/// Writes through to the token only and leaves FPropACIssuer as it was. With caching on,
	/// ACIssuer keeps returning the old bytes until ReadProperties runs again.
	/// </summary>
	protected internal void SetACIssuer(byte[] Value) {
		TElPKCS11Utils.SetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 131u, Value);
	}

	protected internal byte[] GetSerialNumber() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 130u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropSerialNumber;
		}
		return result;
	}

	/// <summary>
	/// Follows the same write-through rule as SetACIssuer: the cached copy is not touched.
	/// </summary>
	protected internal void SetSerialNumber(byte[] Value) {
		TElPKCS11Utils.SetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 130u, Value);
	}

	protected internal byte[] GetAttrTypes() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 133u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropAttrTypes;
		}
		return result;
	}

	protected internal void SetAttrTypes(byte[] Value) {
		TElPKCS11Utils.SetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 133u, Value);
	}

	/// <summary>
	/// Value uses code 17, the same code the WTLS wrapper uses for its Value.
	/// </summary>
	protected internal byte[] GetValue() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 17u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropValue;
		}
		return result;
	}

	/// <summary>
	/// The cached buffers are handed to ReleaseArrays before base.Destroy, so the subclass state is
	/// dropped before the base teardown runs.
	/// </summary>
	public override void Destroy() {
		SBUtils.__Global.ReleaseArrays(ref this.FPropOwner, ref this.FPropACIssuer, ref this.FPropSerialNumber, ref this.FPropAttrTypes, ref this.FPropValue);
		base.Destroy();
	}

	/// <summary>
	/// Base properties are read first, then each attribute is fetched once with the same code its
	/// live getter uses. After this call, while FUseCachedProperties is set, the getters serve all
	/// five values without touching the token.
	/// </summary>
	public override void ReadProperties() {
		base.ReadProperties();
		this.FPropOwner = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 132u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropACIssuer = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 131u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropSerialNumber = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 130u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropAttrTypes = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 133u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 17u, SBUtils.__Global.EmptyArray<byte>());
	}
	
	public byte[] Owner { get { return GetOwner(); } }
	
	public byte[] ACIssuer { get { return GetACIssuer(); } set { SetACIssuer(value); } }
	
	public byte[] SerialNumber { get { return GetSerialNumber(); } set { SetSerialNumber(value); } }
	
	public byte[] AttrTypes { get { return GetAttrTypes(); } set { SetAttrTypes(value); } }
	
	public byte[] Value { get { return GetValue(); } }

	public override TElPKCS11Object.MetaClass GetMetaClass() {
	
		return TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
	
	}
	public TElPKCS11X509AttributeCertificateObject() {
	}
	
	public TElPKCS11X509AttributeCertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider) {
	}
	
	public class MetaClass : TElPKCS11CertificateObject.MetaClass {
	
		public readonly static TElPKCS11X509AttributeCertificateObject.MetaClass Instance;
	
		protected MetaClass() {
		
		}
		
		static MetaClass() {
			Instance = new TElPKCS11X509AttributeCertificateObject.MetaClass();
		}
		
		public override Type ActualType() {
			return typeof(TElPKCS11X509AttributeCertificateObject);
		}
	
		public override object @new() {
		
			return new TElPKCS11X509AttributeCertificateObject();
		
		}
		
		public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
		
			return new TElPKCS11X509AttributeCertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		
		}
	}
}

/// <summary>
/// Certificate-class object with a subject, an issuer, a value, a URL and two public key hashes;
/// only Issuer can be written.
/// </summary>
public class TElPKCS11WTLSCertificateObject : TElPKCS11CertificateObject {
	
	protected internal byte[] FPropSubject;
	
	protected internal byte[] FPropIssuer;
	
	protected internal byte[] FPropValue;
	
	/// <summary>
	/// Unlike the byte fields, the URL is kept as a decoded string, so the UTF-8 conversion happens
	/// once, in ReadProperties.
	/// </summary>
	protected internal string FPropURL;
	
	protected internal byte[] FPropSubjectPublicKeyHash;
	
	protected internal byte[] FPropIssuerPublicKeyHash;
	
	protected internal override void Init() {
		this.FObjectType = TSBPKCS11ObjectType.otWTLSCertificate;
		this.FObjectClass = 1;
	}
	
	protected internal override void Load() {
		base.Load();
	}

	protected internal override TElPKCS11Object.MetaClass GetClassType() {
		var result = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
		return result;
	}

	protected internal byte[] GetSubject() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 257u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropSubject;
		}
		return result;
	}

	protected internal byte[] GetIssuer() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 129u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropIssuer;
		}
		return result;
	}

	/// <summary>
	/// Writes through to the token. FPropIssuer is not updated, so a cached read keeps the earlier
	/// issuer until ReadProperties is called.
	/// </summary>
	protected internal void SetIssuer(byte[] Value) {
		TElPKCS11Utils.SetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 129u, Value);
	}

	protected internal byte[] GetValue() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 17u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropValue;
		}
		return result;
	}

	/// <summary>
	/// On each live call the bytes under code 137 are decoded as UTF-8. The cached path returns the
	/// string that ReadProperties decoded.
	/// </summary>
	protected internal string GetURL() {
		string result;
		if (!this.FUseCachedProperties) {
			result = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 137u, SBUtils.__Global.EmptyArray<byte>()));
		} else {
			result = this.FPropURL;
		}
		return result;
	}

	protected internal byte[] GetSubjectPublicKeyHash() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 138u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropSubjectPublicKeyHash;
		}
		return result;
	}

	protected internal byte[] GetIssuerPublicKeyHash() {
		byte[] result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 139u, SBUtils.__Global.EmptyArray<byte>());
		} else {
			result = this.FPropIssuerPublicKeyHash;
		}
		return result;
	}

	/// <summary>
	/// The string field is reset to empty rather than released with the arrays.
	/// </summary>
	public override void Destroy() {
		SBUtils.__Global.ReleaseArrays(ref this.FPropSubject, ref this.FPropIssuer, ref this.FPropValue, ref this.FPropSubjectPublicKeyHash, ref this.FPropIssuerPublicKeyHash);
		this.FPropURL = "";
		base.Destroy();
	}

	/// <summary>
	/// Reads base properties first, then six attributes with the same codes as the live getters:
	/// 257, 129, 17, 137, 138 and 139.
	/// </summary>
	public override void ReadProperties() {
		base.ReadProperties();
		this.FPropSubject = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 257u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropIssuer = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 129u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 17u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropURL = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 137u, SBUtils.__Global.EmptyArray<byte>()));
		this.FPropSubjectPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 138u, SBUtils.__Global.EmptyArray<byte>());
		this.FPropIssuerPublicKeyHash = TElPKCS11Utils.GetBufferTypeAttribute(this.FModule, this.FSession.Handle, this.FHandle, 139u, SBUtils.__Global.EmptyArray<byte>());
	}
	
	public byte[] Subject { get { return GetSubject(); } }
	
	public byte[] Issuer { get { return GetIssuer(); } set { SetIssuer(value); } }
	
	public byte[] Value { get { return GetValue(); } }
	
	public string URL { get { return GetURL(); } }
	
	public byte[] SubjectPublicKeyHash { get { return GetSubjectPublicKeyHash(); } }
	
	public byte[] IssuerPublicKeyHash { get { return GetIssuerPublicKeyHash(); } }

	public override TElPKCS11Object.MetaClass GetMetaClass() {
	
		return TElPKCS11WTLSCertificateObject.MetaClass.Instance;
	
	}
	public TElPKCS11WTLSCertificateObject() {
	}
	
	public TElPKCS11WTLSCertificateObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider) {
	}
	
	/// <summary>
	/// Same singleton pattern as the attribute certificate MetaClass, producing
	/// TElPKCS11WTLSCertificateObject instances.
	/// </summary>
	public class MetaClass : TElPKCS11CertificateObject.MetaClass {
	
		public readonly static TElPKCS11WTLSCertificateObject.MetaClass Instance;
	
		protected MetaClass() {
		
		}
		
		static MetaClass() {
			Instance = new TElPKCS11WTLSCertificateObject.MetaClass();
		}
		
		public override Type ActualType() {
			return typeof(TElPKCS11WTLSCertificateObject);
		}
	
		public override object @new() {
		
			return new TElPKCS11WTLSCertificateObject();
		
		}
		
		public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
		
			return new TElPKCS11WTLSCertificateObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		
		}
	}
}

/// <summary>
/// Object wrapper with a single attribute, code 256, exposed two ways. KeyType passes it through
/// ConvertPKCS11KeyTypeToSBBKeyType; PKCS11KeyType returns the raw unsigned value.
/// </summary>
public class TElPKCS11DomainParametersObject : TElPKCS11Object {
	
	protected internal int FPropKeyType;
	
	/// <summary>
	/// Stored as int but exposed as uint; the cast back in GetPKCS11KeyType restores the original
	/// bits. For example, in the default unchecked context a raw 0x80000000 is kept as -2147483648
	/// and returned as 0x80000000 again.
	/// </summary>
	protected internal int FPropPKCS11KeyType;
	
	/// <summary>
	/// Uses object class 6, unlike the certificate wrappers above, which use 1.
	/// </summary>
	protected internal override void Init() {
		this.FObjectType = TSBPKCS11ObjectType.otDomainParameters;
		this.FObjectClass = 6;
	}
	
	protected internal override void Load() {
		base.Load();
	}

	protected internal override TElPKCS11Object.MetaClass GetClassType() {
		var result = TElPKCS11DomainParametersObject.MetaClass.Instance;
		return result;
	}

	/// <summary>
	/// The raw unsigned value is cast to int before conversion, so a value above int.MaxValue
	/// reaches the converter as a negative number.
	/// </summary>
	protected internal int GetKeyType() {
		int result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)(TElPKCS11Utils.GetULongAttribute(this.FModule, this.FSession.Handle, this.FHandle, 256u, 0)));
		} else {
			result = this.FPropKeyType;
		}
		return result;
	}

	protected internal uint GetPKCS11KeyType() {
		uint result;
		if (!this.FUseCachedProperties) {
			result = TElPKCS11Utils.GetULongAttribute(this.FModule, this.FSession.Handle, this.FHandle, 256u, 0);
		} else {
			result = (uint)this.FPropPKCS11KeyType;
		}
		return result;
	}

	/// <summary>
	/// Attribute 256 is read twice from the token, once for each cached form, so the two fields
	/// come from separate queries.
	/// </summary>
	public override void ReadProperties() {
		base.ReadProperties();
		this.FPropKeyType = TElPKCS11Utils.ConvertPKCS11KeyTypeToSBBKeyType((int)(TElPKCS11Utils.GetULongAttribute(this.FModule, this.FSession.Handle, this.FHandle, 256u, 0)));
		this.FPropPKCS11KeyType = (int)(TElPKCS11Utils.GetULongAttribute(this.FModule, this.FSession.Handle, this.FHandle, 256u, 0));
	}
	
	public int KeyType { get { return GetKeyType(); } }
	
	public uint PKCS11KeyType { get { return GetPKCS11KeyType(); } }

	public override TElPKCS11Object.MetaClass GetMetaClass() {
	
		return TElPKCS11DomainParametersObject.MetaClass.Instance;
	
	}
	public TElPKCS11DomainParametersObject() {
	}
	
	public TElPKCS11DomainParametersObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
			base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider) {
	}
	
	/// <summary>
	/// Same singleton MetaClass pattern, but derived directly from the base object MetaClass rather
	/// than the certificate one.
	/// </summary>
	public class MetaClass : TElPKCS11Object.MetaClass {
	
		public readonly static TElPKCS11DomainParametersObject.MetaClass Instance;
	
		protected MetaClass() {
		
		}
		
		static MetaClass() {
			Instance = new TElPKCS11DomainParametersObject.MetaClass();
		}
		
		public override Type ActualType() {
			return typeof(TElPKCS11DomainParametersObject);
		}
	
		public override object @new() {
		
			return new TElPKCS11DomainParametersObject();
		
		}
		
		public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) {
		
			return new TElPKCS11DomainParametersObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider);
		
		}
	}
}

/// <summary>
/// Writes a byte buffer to a file under a base directory and an optional subdirectory, and records
/// the path in LibraryPath when preparation succeeds.
/// </summary>
public class TElTempDependencyManager : SBBaseClasses.TSBDisposableBase {
	
	protected string FPath;
	
	protected bool TryLoadDLL(string Path) {
		bool result = false;
		return result;
	}
	
	public TElTempDependencyManager() {
		this.FPath = "";
	}
	
	public void Destroy() {
		base.Destroy();
	}
	
	/// <summary>
	/// Never throws: any failure, including directory creation or file writing, ends with false and
	/// an empty LibraryPath, because FPath is cleared before any work. For example, BaseDir "base",
	/// SubdirName "lib" and Name "x.bin" give "base/lib/x.bin" where "/" is the separator. An empty
	/// BaseDir makes the path relative to the current directory.
	/// </summary>
	public bool TryPrepare(string BaseDir, string Name, string SubdirName, byte[] Data, bool TryLoad) {
		bool result = false;
		string P;
		string SD;
		System.IO.FileStream F;
		this.FPath = "";
		/* try */ try {
			
			// A trailing separator is added only when one is missing, so "base" and "base/" both
			// become "base/" without a doubled separator.
			if (string.IsNullOrEmpty(BaseDir)) {
				P = "";
			} else if (BaseDir.EndsWith(new string(System.IO.Path.DirectorySeparatorChar, 1))) {
				P = BaseDir;
			} else {
				P = BaseDir + new string(System.IO.Path.DirectorySeparatorChar, 1);
			}
			// A null or empty SubdirName skips this block, so the file goes directly under
			// BaseDir.
			if (SubdirName?.Length > 0) {
				SD = SubdirName;
				if (!System.IO.Directory.Exists(P + SD)) {
					/* try */ try {
						System.IO.Directory.CreateDirectory(P + SD);
					} catch {
						return result;
					}
				}
				P = P + SD + new string(System.IO.Path.DirectorySeparatorChar, 1);
			}
			P = P + Name;
			// An existing file is kept as it is: Data is not written, and the file's current
			// contents are what the later steps see.
			if (!System.IO.File.Exists(P)) {
				/* try */ try {
					/* borrowed */ using (F = new System.IO.FileStream(P, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite)) {
						F.Write(Data, 0, Data?.Length ?? 0);
					}
				} catch {
					return result;
				}
			}
			// With TryLoad false, having the file in place counts as success. With TryLoad true,
			// success is whatever TryLoadDLL returns.
			if (TryLoad && System.IO.File.Exists(P)) {
				result = this.TryLoadDLL(P);
			} else {
				result = true;
			}
			// LibraryPath is set only on success, so callers can check it for empty to learn
			// whether the last call worked.
			if (result) {
				this.FPath = P;
			}
		} catch {
		}
		return result;
	}
	
	public string LibraryPath { get { return this.FPath; } }
}

/// <summary>
/// Worker thread that reports slot changes of one module, by slot id, through OnSlotEvent.
/// </summary>
public class TElSlotEventMonitoringThread : SBThreading.TElThread {
	
	protected internal TElPKCS11Module FModule;
	
	protected internal TElSlotEventMonitoringThreadEvent FOnSlotEvent;
	
	protected internal bool FUseGetSlotInfo;
	
	protected internal int FDelay;
	
	/// <summary>
	/// Shared between Execute and SlotIDEvent: Execute stores the slot id here just before each
	/// event call.
	/// </summary>
	protected internal uint FLastSlotID;
	
	protected internal bool FSynchronizeGUI;
	
	/// <summary>
	/// Called directly from Execute, so handlers run on this worker thread. The local copy fixes
	/// the slot id passed for this call.
	/// </summary>
	protected internal void SlotIDEvent() {
		if (this.FOnSlotEvent != null) {
			var FLastSlotID = this.FLastSlotID;
			this.FOnSlotEvent(this, FLastSlotID);
		}
	}

	/// <summary>
	/// Loops until Terminated is set, which is checked once per pass, so stopping may wait for the
	/// current wait, scan or sleep to end. FModule must be set before the thread runs, because both
	/// modes use it.
	/// </summary>
	protected override void Execute() {
		TElSlotEventMonitoringThread __self = this;
		while (!__self.Terminated) {
			if (!this.FUseGetSlotInfo) {
				uint h;
				h = 0;
				// A zero return counts as an event, and the slot id the call wrote into h is
				// reported. Any other return sleeps 500 ms before the next try.
				if (__Global.PKCS11ProxyManager.C_WaitForSlotEvent(this.FModule.HLib, 1u, ref h, 0) == 0u) {
					this.FLastSlotID = h;
					__self.SlotIDEvent();
				} else {
					SBThreading.__Global.Sleep(500);
				}
			} else {
				/* try */ try {
					int i;
					bool b;
					// In polling mode, TokenPresent is read for each slot before and after
					// RefreshSlot, and a change in either direction fires an event with that
					// slot's SlotID. For example, with two slots where slot index 1 loses its
					// token, exactly one event fires, carrying that slot's id.
					int stop = this.FModule.SlotCount - 1;
					for (i = 0; i <= stop; i++) {
						b = this.FModule.get_Slot(i).TokenPresent;
						this.FModule.get_Slot(i).RefreshSlot();
						if (b != this.FModule.get_Slot(i).TokenPresent) {
							this.FLastSlotID = this.FModule.get_Slot(i).SlotID;
							__self.SlotIDEvent();
						}
					}
				} catch (System.Exception __exception) {
					// The exception goes to DefaultExceptionHandler and is rethrown, ending
					// Execute, only when the handler returns true. Otherwise the rest of this scan
					// is abandoned and the loop sleeps.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
						throw ;
				}
				// FDelay is the pause in milliseconds between full scans.
				SBThreading.__Global.Sleep(this.FDelay);
			}
		}
	}
	
	public TElSlotEventMonitoringThread(TElPKCS11Module PKCS11Module, bool SynchronizeGUI, bool UseGetSlotInfo, int Delay) : base(true) {
		this.FModule = PKCS11Module;
		this.FSynchronizeGUI = SynchronizeGUI;
		this.FUseGetSlotInfo = UseGetSlotInfo;
		this.FDelay = Delay;
	}
	
	/// <summary>
	/// Builds a thread with no module and a 1000 ms delay; FModule has to be assigned before the
	/// thread runs.
	/// </summary>
	public TElSlotEventMonitoringThread(bool CreateSuspended) : base(true) {
		this.FModule = null;
		this.FSynchronizeGUI = false;
		this.FUseGetSlotInfo = false;
		this.FDelay = 1000;
	}
	
	/// <summary>
	/// Handlers are combined into one multicast delegate, so adding the same handler twice makes it
	/// run twice per event.
	/// </summary>
	public event TElSlotEventMonitoringThreadEvent OnSlotEvent {
		add {
			this.FOnSlotEvent = System.Delegate.Combine(this.FOnSlotEvent, value) as TElSlotEventMonitoringThreadEvent;
		}
		remove {
			this.FOnSlotEvent = System.Delegate.Remove(this.FOnSlotEvent, value) as TElSlotEventMonitoringThreadEvent;
		}
	}

	public override SBThreading.TElThread.MetaClass GetMetaClass() {
	
		return TElSlotEventMonitoringThread.MetaClass.Instance;
	
	}

	public class MetaClass : SBThreading.TElThread.MetaClass {
	
		public readonly static TElSlotEventMonitoringThread.MetaClass Instance;
	
		protected MetaClass() {
		
		}
		
		static MetaClass() {
			Instance = new TElSlotEventMonitoringThread.MetaClass();
		}
		
		public override Type ActualType() {
			return typeof(TElSlotEventMonitoringThread);
		}
		
		public object @new(TElPKCS11Module PKCS11Module, bool SynchronizeGUI, bool UseGetSlotInfo, int Delay) {
		
			return new TElSlotEventMonitoringThread(PKCS11Module, SynchronizeGUI, UseGetSlotInfo, Delay);
		
		}

		public override object @new(bool CreateSuspended) {
		
			return new TElSlotEventMonitoringThread(CreateSuspended);
		
		}
	}
}

/// <summary>
/// Writes an attribute array as consecutive structs, using the layout settings given to
/// TElDynStruct. Deserializing is not supported and always throws EElPKCS11Error.
/// </summary>
public class TElAttributes : SBDynStruct.TElDynStruct {
	
	public SBPKCS11Common.TPKCS11Attribute[] Attribs;
	
	/// <summary>
	/// Attributes are written in array order. A null or empty Attribs writes nothing, because stop
	/// becomes -1.
	/// </summary>
	protected internal override void DoSerialize() {
		TElAttributes __self = this;
		int i;
		int stop = (this.Attribs?.Length ?? 0) - 1;
		for (i = 0; i <= stop; i++) {
			__self.WriteStruct(this.Attribs[i]);
		}
	}
	
	protected internal override void DoDeserialize() {
		throw new SBPKCS11Base.EElPKCS11Error("Not implemented");
	}
	
	/// <summary>
	/// The Alignment argument goes to the base constructor, and FAlignment is then set to 1 here.
	/// The array is kept by reference, so later changes to its elements show up in the next
	/// serialization.
	/// </summary>
	public TElAttributes(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode, SBPKCS11Common.TPKCS11Attribute[] Value) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode) {
		this.FAlignment = 1;
		this.Attribs = Value;
	}
	
	public override void Destroy() {
		base.Destroy();
	}
}
}
