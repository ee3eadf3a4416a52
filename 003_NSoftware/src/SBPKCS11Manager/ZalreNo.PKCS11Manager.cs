/*
 * Wraps one object on a PKCS#11 token, identified by a handle inside the owning manager's session,
 * and caches its attributes as plain fields. LoadProperties fills those fields and is overridden
 * along a chain: the common object, then key objects, then public, private or secret keys, plus
 * data objects. Each override calls the base first, then reads its own attributes through the
 * shared ReadString/Binary/BoolAttribute helpers. The helpers fall back to a default when the
 * token reports CKR_ATTRIBUTE_TYPE_INVALID and rethrow every other PKCS#11 error. Destroy releases
 * the byte-array fields, the subclass arrays first and then FID.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using SBBaseClasses;

using SBPKCS11Base;

namespace SBPKCS11Manager
{
	public partial class TElPKCS11ManagerObject : TSBDisposableBase
	{
		/// <summary>
		/// Assigned once by the constructor and never null; it supplies the module library handle
		/// and the session used by every read.
		/// </summary>
		protected internal TElPKCS11Manager FOwner;
		/// <summary>
		/// Handle of this object within the owner's session; it must be set before LoadProperties,
		/// since every read passes it.
		/// </summary>
		protected internal uint FHandle;
		/* property HWSize */
		protected internal uint FHwSize;
		/* property ID */
		protected internal byte[] FID;
		/* property Label_ */
		protected internal string FLabel_;
		/* property Modifiable */					
		protected internal bool FModifiable;
		/* property Private_ */					
		protected internal bool FPrivate_;
		/* property Token */					
		protected internal bool FToken;
		
		
		/// <summary>
		/// Reads the object's size and its common attributes in order, so the fields hold token
		/// values or the defaults chosen here: ID empty, label "", modifiable true, private and
		/// token false.
		/// </summary>
		protected internal virtual void LoadProperties()
		{
		    try {
				// C_GetObjectSize writes straight into FHwSize by ref, and PKCS11CheckError turns
				// a failing return code into EElPKCS11Error.
				SBPKCS11Base.__Global.PKCS11CheckError(FOwner.FModule.HLib, 23, SBPKCS11Base.__Global.PKCS11ProxyManager.C_GetObjectSize(FOwner.FModule.HLib, FOwner.FSession.Handle, FHandle, ref this.FHwSize));
		    } catch (SBPKCS11Base.EElPKCS11Error E) {
				// uint.MaxValue marks the size as unknown, and it stays set even when the error is
				// rethrown.
				this.FHwSize = uint.MaxValue;
				// Only an invalid handle stops loading, because every following read uses the same
				// handle; other size errors still let the attributes be read.
				if (E.ErrorCode == (int)CKR.CKR_OBJECT_HANDLE_INVALID) {
					throw;
				}
		    }
		    ReadBinaryAttribute(CK.CKA_ID,out FID);
		    ReadStringAttribute(CK.CKA_LABEL, "", out FLabel_);
		    ReadBoolAttribute(CK.CKA_MODIFIABLE, true, out FModifiable);
		    ReadBoolAttribute(CK.CKA_PRIVATE, false, out FPrivate_);
		    ReadBoolAttribute(CK.CKA_TOKEN, false, out FToken);
		}
		
		/// <summary>
		/// Returns true and the UTF-8 text of the attribute, or false with DefValue when the token
		/// lacks that attribute type.
		/// </summary>
		protected internal bool ReadStringAttribute(uint AttributeType, string DefValue, out string Value)
		{
			byte[] Data = null;
			var res = false;
            Value = DefValue;
		    try {
				Data = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
				Value = Encoding.UTF8.GetString(Data, 0, Data.Length);
				res = true;
		    } catch (SBPKCS11Base.EElPKCS11Error E) {
				if (E.ErrorCode != (int)CKR.CKR_ATTRIBUTE_TYPE_INVALID) {
					throw;
				}
		    }
		    // The raw bytes are released once decoded; Value already holds the string.
		    SBUtils.__Global.ReleaseArray(ref Data);
		    return res;
		}
		
		/// <summary>
		/// Returns the attribute bytes, or an empty array and false when the type is not present;
		/// the array is kept by the caller in a field and freed in Destroy.
		/// </summary>
		protected internal bool ReadBinaryAttribute(uint AttributeType, out byte[] Value)
		{
		    var res = false;
		    Value = SBUtils.__Global.EmptyArray();
		    try {
				Value = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
				res = true;
		    }
		    catch (SBPKCS11Base.EElPKCS11Error E) {
				if (E.ErrorCode != (int)CKR.CKR_ATTRIBUTE_TYPE_INVALID) {
					throw;
				}
		    }
		    return res;
		}
		
		/// <summary>
		/// Returns true only for a one-byte value; any other length keeps DefValue and returns
		/// false, for example {0x02} gives true, {0x00} gives false, and a two-byte value keeps the
		/// default.
		/// </summary>
		protected internal bool ReadBoolAttribute(uint AttributeType, bool DefValue, out bool Value)
		{
		    byte[] Data = null;
		    var res = false;
		    Value = DefValue;
		    try {
				Data = FOwner.GetObjectAttribute(FOwner.FSession.Handle, FHandle, AttributeType);
				if (Data != null && Data.Length == 1) {
					Value = Data[0] != 0;
					res = true;
				}
		    }
		    catch (SBPKCS11Base.EElPKCS11Error E) {
				if (E.ErrorCode != (int)CKR.CKR_ATTRIBUTE_TYPE_INVALID) {
					throw;
				}
		    }
		    finally {
				// Runs on success, on the swallowed error and on a rethrow alike.
				SBUtils.__Global.ReleaseArray(ref Data);
		    }
		    return res;
		}
		/// <summary>
		/// A null owner is rejected here, so every later read can use FOwner without checking it.
		/// </summary>
		public TElPKCS11ManagerObject(TElPKCS11Manager Owner) 
		{
			
			if (Owner == null)
		    throw new EElPKCS11Error("An owning ElPKCS11Manager for the object must be specified");

		    FOwner = Owner;
		}

		
		/// <summary>
		/// Releases FID before the base teardown; subclasses release their own arrays first and
		/// then call this.
		/// </summary>
		public override void Destroy()
		{
		    SBUtils.__Global.ReleaseArray(ref this.FID);
		    base.Destroy();
		}

		
		
		public uint Handle {
			get { return FHandle; }
		}
		
		public uint HWSize {
			get { return FHwSize; }
		}
		
		public byte[] ID {
			get { return FID; }
		}
		
		/// <summary>
		/// This setter and the other flag setters only change the cached field.
		/// </summary>
		public string Label_ {
			get { return FLabel_; }
			set { FLabel_ = value; }
		}
		
		public bool Modifiable {
			get { return FModifiable; }
			set { FModifiable = value; }
		}
		
		public bool Private_ {
			get { return FPrivate_; }
			set { FPrivate_ = value; }
		}
		
		public bool Token {
			get { return FToken; }
			set { FToken = value; }
		}
	}
	
	/// <summary>
	/// PKCS#11 data object adding application, object-identifier and value attributes on top of the
	/// common ones.
	/// </summary>
	public class TElPKCS11ManagerDataObject : TElPKCS11ManagerObject
	{
	
		protected internal string FApplication;
		
		protected internal byte[] FOID;
		
		protected internal byte[] FValue;
		
		/// <summary>
		/// Runs the common reads first, so an invalid handle aborts before any data attribute is
		/// read.
		/// </summary>
		protected internal override void LoadProperties()
		{
		    base.LoadProperties();
		    ReadStringAttribute(CK.CKA_APPLICATION, "", out this.FApplication);
		    ReadBinaryAttribute(CK.CKA_OBJECT_ID, out this.FOID);
		    ReadBinaryAttribute(CK.CKA_VALUE, out this.FValue);
		}
		
		
		/// <summary>
		/// Setter path for OID; it stores the CloneArray result of V, and Destroy releases whatever
		/// array ends up in the field.
		/// </summary>
		protected internal void SetOID(byte[] V)
		{
		    FOID = SBUtils.__Global.CloneArray(V);
		}
		
		protected internal void SetValue(byte[] V)
		{
		    FValue = SBUtils.__Global.CloneArray(V);
		}


		
		/// <summary>
		/// Releases both arrays together, then FID through the base.
		/// </summary>
		public override void Destroy()
		{
		    SBUtils.__Global.ReleaseArrays(ref this.FOID, ref this.FValue);
		    base.Destroy();
		}

		

		
		public string Application {
			get { return FApplication; }
			set { FApplication = value; }
		}
		
		public byte[] OID {
			get { return FOID; }
			set { SetOID(value); }
		}
		
		public byte[] Value {
			get { return FValue; }
			set { SetValue(value); }
		}

		public TElPKCS11ManagerDataObject(TElPKCS11Manager Owner) : base(Owner) {}
	}
	
	/// <summary>
	/// Public key: capability flags and subject, read after the common and date attributes.
	/// </summary>
	public class TElPKCS11ManagerPublicKeyObject : TElPKCS11ManagerKeyObject
	{
		/* property Encrypt */
		protected internal bool FEncrypt;
		/* property Subject */
		protected internal byte[] FSubject;
		/* property Trusted */
		protected internal bool FTrusted;
		/* property Verify */
		protected internal bool FVerify;
		/* property VerifyRecover */
		protected internal bool FVerifyRecover;
		/* property Wrap */
		protected internal bool FWrap;
		
		
		/// <summary>
		/// Flags default to false when the token omits them; a missing subject leaves an empty
		/// array.
		/// </summary>
		protected internal override void LoadProperties()
		{
		    base.LoadProperties();
		    ReadBoolAttribute(CK.CKA_ENCRYPT, false, out this.FEncrypt);
		    ReadBinaryAttribute(CK.CKA_SUBJECT, out this.FSubject);
		    ReadBoolAttribute(CK.CKA_TRUSTED, false, out this.FTrusted);
		    ReadBoolAttribute(CK.CKA_VERIFY, false, out this.FVerify);
		    ReadBoolAttribute(CK.CKA_VERIFY_RECOVER, false, out this.FVerifyRecover);
		    ReadBoolAttribute(CK.CKA_WRAP, false, out this.FWrap);
		}
		
		protected internal void SetSubject(byte[] V)
		{
		    FSubject = SBUtils.__Global.CloneArray(V);
		}
		
		


		
		public override void Destroy()
		{
		    SBUtils.__Global.ReleaseArray(ref this.FSubject);
		    base.Destroy();
		}

		

		
		public bool Encrypt {
			get { return FEncrypt; }
			set { FEncrypt = value; }
		}
		
		public byte[] Subject {
			get { return FSubject; }
			set { SetSubject(value); }
		}
		
		public bool Trusted {
			get { return FTrusted; }
			set { FTrusted = value; }
		}
		
		public bool Verify {
			get { return FVerify; }
			set { FVerify = value; }
		}
		
		public bool VerifyRecover {
			get { return FVerifyRecover; }
			set { FVerifyRecover = value; }
		}
		
		public bool Wrap {
			get { return FWrap; }
			set { FWrap = value; }
		}


		public TElPKCS11ManagerPublicKeyObject(TElPKCS11Manager Owner) : base(Owner) {}
	}

	/// <summary>
	/// Common base of the three key kinds, adding the start and end dates read after the common
	/// attributes.
	/// </summary>
	public class TElPKCS11ManagerKeyObject : TElPKCS11ManagerObject
	{
		/* property ValidFrom */
		protected internal DateTime FValidFrom;
		/* property ValidTo */
		protected internal DateTime FValidTo;
		
		
		/// <summary>
		/// ValidFrom and ValidTo are read in that order, after the size, ID and flags from the
		/// base.
		/// </summary>
		protected internal override void LoadProperties()
		{
		    base.LoadProperties();
		    ReadDateAttribute(CK.CKA_START_DATE, out this.FValidFrom);
		    ReadDateAttribute(CK.CKA_END_DATE, out this.FValidTo);
		}
		
		
		
		public DateTime ValidFrom {
			get { return FValidFrom; }
			set { FValidFrom = value; }
		}
		
		public DateTime ValidTo {
			get { return FValidTo; }
			set { FValidTo = value; }
		}

		public TElPKCS11ManagerKeyObject(TElPKCS11Manager Owner) : base(Owner) {}
	}

	/// <summary>
	/// Private key: its own Subject field and usage flags, all read after the common and date
	/// attributes.
	/// </summary>
	public class TElPKCS11ManagerPrivateKeyObject : TElPKCS11ManagerKeyObject
	{
		/* property AlwaysAuthenticate */
		protected internal bool FAlwaysAuthenticate;
		/* property Decrypt */
		protected internal bool FDecrypt;
		/* property Extractable */
		protected internal bool FExtractable;
		/* property Sensitive */
		protected internal bool FSensitive;
		/* property Sign */
		protected internal bool FSign;
		/* property SignRecover */
		protected internal bool FSignRecover;
		/* property Subject */
		protected internal byte[] FSubject;
		/* property Unwrap */
		protected internal bool FUnwrap;
		
		
		/// <summary>
		/// Every flag defaults to false, so an attribute the token does not report reads as the
		/// capability being absent.
		/// </summary>
		protected internal override void LoadProperties()
		{
		    base.LoadProperties();
		    ReadBoolAttribute(CK.CKA_ALWAYS_AUTHENTICATE, false, out this.FAlwaysAuthenticate);
		    ReadBoolAttribute(CK.CKA_DECRYPT, false, out this.FDecrypt);
		    ReadBoolAttribute(CK.CKA_EXTRACTABLE, false, out this.FExtractable);
		    ReadBoolAttribute(CK.CKA_SENSITIVE, false, out this.FSensitive);
		    ReadBoolAttribute(CK.CKA_SIGN, false, out this.FSign);
		    ReadBoolAttribute(CK.CKA_SIGN_RECOVER, false, out this.FSignRecover);
		    // Released in this class's Destroy before FID.
		    ReadBinaryAttribute(CK.CKA_SUBJECT, out this.FSubject);
		    ReadBoolAttribute(CK.CKA_UNWRAP, false, out this.FUnwrap);
		}
		
		protected internal void SetSubject(byte[] V)
		{
		    FSubject = SBUtils.__Global.CloneArray(V);
		}
		
		
		
		public override void Destroy()
		{
		    SBUtils.__Global.ReleaseArray(ref this.FSubject);
		    base.Destroy();
		}


		

		
		public bool AlwaysAuthenticate {
			get { return FAlwaysAuthenticate; }
			set { FAlwaysAuthenticate = value; }
		}
		
		public bool Decrypt {
			get { return FDecrypt; }
			set { FDecrypt = value; }
		}
		
		public bool Extractable {
			get { return FExtractable; }
			set { FExtractable = value; }
		}
		
		public bool Sensitive {
			get { return FSensitive; }
			set { FSensitive = value; }
		}
		
		public bool Sign {
			get { return FSign; }
			set { FSign = value; }
		}
		
		public bool SignRecover {
			get { return FSignRecover; }
			set { FSignRecover = value; }
		}
		
		public byte[] Subject {
			get { return FSubject; }
			set { SetSubject(value); }
		}
		
		public bool Unwrap {
			get { return FUnwrap; }
			set { FUnwrap = value; }
		}


		public TElPKCS11ManagerPrivateKeyObject(TElPKCS11Manager Owner) : base(Owner) {}
	}
	
	/// <summary>
	/// Secret key: usage flags only, so FID is the only array to free and the inherited Destroy is
	/// enough.
	/// </summary>
	public class TElPKCS11ManagerSecretKeyObject : TElPKCS11ManagerKeyObject
	{
		/* property Decrypt */
		protected internal bool FDecrypt;
		/* property Encrypt */
		protected internal bool FEncrypt;
		/* property Extractable */
		protected internal bool FExtractable;
		/* property Sensitive */
		protected internal bool FSensitive;
		/* property Sign */
		protected internal bool FSign;
		/* property Unwrap */
		protected internal bool FUnwrap;
		/* property Verify */
		protected internal bool FVerify;
		/* property Wrap */
		protected internal bool FWrap;
		
		
		/// <summary>
		/// All eight flags default to false when absent; the read order has no effect on the
		/// result.
		/// </summary>
		protected internal override void LoadProperties()
		{
		    base.LoadProperties();
		    ReadBoolAttribute(CK.CKA_DECRYPT, false, out this.FDecrypt);
		    ReadBoolAttribute(CK.CKA_ENCRYPT, false, out this.FEncrypt);
		    ReadBoolAttribute(CK.CKA_EXTRACTABLE, false, out this.FExtractable);
		    ReadBoolAttribute(CK.CKA_SENSITIVE, false, out this.FSensitive);
		    ReadBoolAttribute(CK.CKA_SIGN, false, out this.FSign);
		    ReadBoolAttribute(CK.CKA_WRAP, false, out this.FWrap);
		    ReadBoolAttribute(CK.CKA_UNWRAP, false, out this.FUnwrap);
		    ReadBoolAttribute(CK.CKA_VERIFY, false, out this.FVerify);
		}
		
		
		
		public bool Decrypt {
			get { return FDecrypt; }
			set { FDecrypt = value; }
		}
		
		public bool Encrypt {
			get { return FEncrypt; }
			set { FEncrypt = value; }
		}
		
		public bool Extractable {
			get { return FExtractable; }
			set { FExtractable = value; }
		}
		
		public bool Sensitive {
			get { return FSensitive; }
			set { FSensitive = value; }
		}
		
		public bool Sign {
			get { return FSign; }
			set { FSign = value; }
		}
		
		public bool Unwrap {
			get { return FUnwrap; }
			set { FUnwrap = value; }
		}
		
		public bool Verify {
			get { return FVerify; }
			set { FVerify = value; }
		}
		
		public bool Wrap {
			get { return FWrap; }
			set { FWrap = value; }
		}
		

		public TElPKCS11ManagerSecretKeyObject(TElPKCS11Manager Owner) : base(Owner) {}
	}
}
