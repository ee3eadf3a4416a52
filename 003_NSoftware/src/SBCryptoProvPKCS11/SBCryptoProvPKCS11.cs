/*
 * Wraps a PKCS#11 token object as a crypto-provider object, identified by a session handle and an
 * object handle that are resolved through the provider's module each time they are used. GetModule
 * takes the module from the owning provider, and GetSession scans that module's sessions for the
 * stored session handle. Size, data and persistence operations acquire the underlying object from
 * that session and release it in a finally block. Removing or copying token objects runs between
 * the provider's EnterCS and LeaveCS. Handles pass between objects as 64-bit buffers through the
 * object-property methods, which Clone also uses.
 */
using System;
using System.IO;
using System.Security;

using SBCryptoProv;
using SBPKCS11;
using SBPKCS11Base;
using SBUtils;
using SBStrUtils;

using SBCryptoProvUtils;
using SBCryptoProvPKCS11Mapping;
using SBX509;
using SBSymmetricCrypto;
using SBConstants;

namespace SBCryptoProvPKCS11
{
/// <summary>
/// Record of a known elliptic curve: its name, its OID bytes and its size in bits.
/// </summary>
internal class TElPKCS11KnownECCurveInfo 
{
	protected internal string FName;
	protected internal byte[] FOID = null;
	protected internal int FBits;
}

internal class TElPKCS11CryptoObject : TElCustomCryptoObject
{

	/// <summary>
	/// Handle of the session that holds the object; GetSession matches it against the module's open
	/// sessions, so a zero or unmatched value makes every session-backed call throw 88104.
	/// </summary>
	protected internal uint FSessionHandle;

	/// <summary>
	/// Handle of the object within that session; zero means no object is bound, which
	/// GetObjectHandle reports as an empty string and Persistentiate rejects with 88120.
	/// </summary>
	protected internal uint FHandle;

	/// <summary>
	/// When true, DropObject deletes the object from the token; when false, DropObject only forgets
	/// the handle.
	/// </summary>
	protected internal bool FDisposeTokenObject;

	/// <summary>
	/// PKCS#11 object class; Reset sets uint.MaxValue, which matches neither the data nor the
	/// certificate class, so GetData returns empty and PutData throws until a real class is set.
	/// </summary>
	protected internal uint FObjectClass;

	/// <summary>
	/// Cached ID attribute, filled lazily by GetObjectProp on the first ID request.
	/// </summary>
	protected internal byte[] FKeyID = null;

	protected internal TElPKCS11Module GetModule() 
	{
		TElPKCS11Module result = null;
		// Throws 88105 unless the owner is a PKCS#11 provider with a module assigned.
		if (FCryptoProvider != null && FCryptoProvider is TElPKCS11CryptoProvider && (FCryptoProvider as TElPKCS11CryptoProvider).FModule != null)
			result = (FCryptoProvider as TElPKCS11CryptoProvider).FModule;

		if (result == null)
			throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found"); 
		return result;
	}

	protected internal TElPKCS11SessionInfo GetSession() 
	{
		TElPKCS11Module module;
		TElPKCS11SessionInfo result = null;
		module = GetModule();
		int tempForEndVar8 = module.SessionCount - 1;
		// Linear scan over sessions 0 to SessionCount-1; the first session whose handle matches is
		// returned.
		for (int i = 0; i <= tempForEndVar8; i++) 
		{
			if (module[i].Handle == FSessionHandle) 
			{
				result = module[i];
				break;
			}
		}
		if (result == null)
			throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found"); 
		return result;
	}

	protected internal override bool GetIsExportable() 
	{
		bool result = true;
		return result;
	}

	protected internal override bool GetIsPersistent() 
	{
		bool result = true;
		return result;
	}

	protected internal override string GetObjectHandle() 
	{
		string result;
		// A zero handle maps to an empty string rather than "0".
		if (FHandle != 0)
			result = SBCryptoProvUtils.__Global.GetStringFromInt64((long)FHandle);
		else
			result = ""; 
		return result;
	}

	protected internal override long GetSize() 
	{
		TElPKCS11Object obj;
		TElPKCS11SessionInfo session = GetSession();
		// The acquired wrapper is released in finally; if no object is returned, the size is
		// reported as 0.
		obj = session.AcquireObject((uint)FHandle);
		if (obj != null)
			try 
			{
				return (long)obj.ObjectSize;
			}
			finally 
			{
				session.ReleaseObject(ref obj);
			}
		else
			return 0;
	}

	protected internal void DropObject() 
	{
		if (FHandle == 0)
			return ;
		// Only objects flagged for disposal are removed from the token; others just lose their
		// handle.
		if (FDisposeTokenObject) 
		{
			TElPKCS11SessionInfo session = GetSession();
			(FCryptoProvider as TElPKCS11CryptoProvider).EnterCS();
			try 
			{
				TElPKCS11Object obj = session.AcquireObject(FHandle);
				try 
				{
					session.RemoveObject(obj);
				}
				finally 
				{
					// Handle and flag are cleared even if RemoveObject throws, so a later
					// DropObject returns at once instead of retrying.
					FHandle = 0;
					FDisposeTokenObject = false;
				}
			}
			finally 
			{
				(FCryptoProvider as TElPKCS11CryptoProvider).LeaveCS();
			}
		} 
		else
			FHandle = 0;
	}

	protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container) 
	{
		FKeyContainer = Container;
	}


	public TElPKCS11CryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
	{
		Reset();
	}

	public override TElCustomCryptoObject Clone(TElCPParameters Params = null)
	{
		TElPKCS11CryptoObject crypto_object;
		TElCustomCryptoObject result = CryptoProvider.CreateObject(Params);
		crypto_object = result as TElPKCS11CryptoObject;
		crypto_object.FObjectClass = FObjectClass;
		// With a regular session the handles go through SetObjectProp as 64-bit buffers; with an
		// on-demand session any token object the new clone owns is dropped first and the handles
		// are then copied straight into its fields.
		if (!GetSession().IsOnDemandSession) 
		{
			result.SetObjectProp((byte[])SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FSessionHandle));
			result.SetObjectProp((byte[])SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FHandle));
		} 
		else
		{
			if (crypto_object.FDisposeTokenObject)
				crypto_object.DropObject();
			crypto_object.FSessionHandle = FSessionHandle;
			crypto_object.FHandle = FHandle;
		}
		return result;
	}

	public override void Clear()
	{
		Reset();
	}

	public override void Reset()
	{
		FDisposeTokenObject = false;
		FSessionHandle = 0;
		FHandle = 0;
		// uint.MaxValue stands for "no class", so GetObjectProp reports the type as unknown.
		FObjectClass = uint.MaxValue;
		SBUtils.__Global.SetLength(ref FKeyID, 0);
	}

	public override void Persistentiate(TElCPParameters Params = null)
	{
		TElPKCS11Object source_object;
		TElPKCS11Object new_object = null;
		TElPKCS11SessionInfo session = GetSession();
		if (FHandle != 0) 
		{
			source_object = session.AcquireObject(FHandle);
			try 
			{
				// Only non-token objects can be made persistent; a token object throws 88109.
				if (source_object.Token)
					throw new EElPKCS11CryptoProviderError(88109, "Object is already persistent"); 
				(FCryptoProvider as TElPKCS11CryptoProvider).EnterCS();
				try 
				{
					// CopyObject makes a new copy of the session object and this wrapper then
					// refers to the copy's handle; the source object is left in place.
					session.CopyObject(source_object, true, true, true, null, ref new_object);
					FHandle = new_object.Handle;
				}
				finally 
				{
					(FCryptoProvider as TElPKCS11CryptoProvider).LeaveCS();
				}
			}
			finally 
			{
				session.ReleaseObject(ref source_object);
				session.ReleaseObject(ref new_object);
			}
		} 
		else
			throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized"); 
	}

	public override void Update(TElCPParameters Params = null)
	{
	}

	public override void Commit(TElCPParameters Params = null)
	{
	}

	public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
	{
		byte[] result;
		// Property IDs are compared by content, so any buffer with the same bytes selects the
		// branch.
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE)) 
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FHandle);
		} 
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE)) 
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FSessionHandle);
		} 
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE)) 
		{
			if (FObjectClass == SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKO_DATA)
				result = (byte[])(SBCryptoProv.__Global.SB_OBJTYPE_DATA);
			else if (FObjectClass == SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKO_CERTIFICATE)
				result = (byte[])(SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
			else
				result = (byte[])(SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN); 
		} 
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID)) 
		{
			// The ID is read from the token only while the cache is empty and a handle is set; the
			// read uses the provider's session handle, not FSessionHandle. Errors are rethrown
			// only when DefaultExceptionHandler returns true, otherwise the cache stays empty.
			if ((FKeyID == null ? 0 : FKeyID.Length) == 0 && FHandle != 0) 
			{
				try 
				{
					FKeyID = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute((FCryptoProvider as TElPKCS11CryptoProvider).FModule, (FCryptoProvider as TElPKCS11CryptoProvider).FSessionHandle, FHandle, (uint)SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKA_ID);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
			// A copy is returned so callers cannot change the cached ID.
			result = SBUtils.__Global.CloneArray(FKeyID);
		} 
		else
			result = Default; 
		return result;
	}

	public override void SetObjectProp(byte[] PropID, byte[] Value)
	{
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_OBJ_HANDLE))
			FHandle = (uint)(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0));
		else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_PKCS11_SESSION_HANDLE))
			FSessionHandle = (uint)(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0));
	}

	/// <summary>
	/// No attributes are exposed: the result is always Default with Protected set to false.
	/// </summary>
	public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
	{
		Protected = false;
		byte[] result = Default;
		return result;
	}

	public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
	{
	}

	public override byte[] GetData()
	{
		TElPKCS11Object obj;
		byte[] result = SBUtils.__Global.EmptyArray();
		// Only data and certificate objects have readable content; other classes yield an empty
		// array.
		if (FObjectClass == (uint)(SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKO_DATA) || FObjectClass == (uint)(SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKO_CERTIFICATE)) 
		{
			TElPKCS11SessionInfo session = GetSession();
			obj = session.AcquireObject(FHandle);
			if (obj == null)
				throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found"); 
			try 
			{
				// The value comes from whichever wrapper type the session returned; any other type
				// leaves the empty result.
				if (obj is TElPKCS11DataObject)
					result = (obj as TElPKCS11DataObject).Value;
				else if (obj is TElPKCS11X509CertificateObject)
					result = (obj as TElPKCS11X509CertificateObject).Value;
			}
			finally 
			{
				session.ReleaseObject(ref obj);
			}
		}
		return result;
	}

	public override void GetData(Stream Stream)
	{
		byte[] Buf = null;
		try 
		{
			Buf = GetData();
			Stream.Write(Buf, 0, (Buf == null ? 0 : Buf.Length));
		}
		finally 
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	public override void PutData(Stream Data)
	{
		byte[] Buf = null;
		try 
		{
			// The buffer is sized to the bytes left after the stream's current position, and
			// PutData receives the count actually read.
			SBUtils.__Global.SetLength(ref Buf, (int)(Data.Length - Data.Position));
			PutData(Buf, 0, SBStreams.__Global.StreamRead(Data, ref Buf, 0, Buf == null ? 0 : Buf.Length));
		}
		finally 
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	public override void PutData(byte[] Data, int StartIndex, int Count)
	{
		TElPKCS11Object obj;
		// Only data objects are writable: Count bytes from StartIndex replace the Value; any other
		// class throws 88124.
		if (FObjectClass == (uint)(SBPKCS11.TSBPKCS11Consts.SB_PKCS11_CKO_DATA)) 
		{
			TElPKCS11SessionInfo session = GetSession();
			obj = session.AcquireObject(FHandle);
			if (obj == null)
				throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found"); 
			try 
			{
				if (obj is TElPKCS11DataObject)
					(obj as TElPKCS11DataObject).Value = SBUtils.__Global.CloneArray(Data, StartIndex, Count);
			}
			finally 
			{
				session.ReleaseObject(ref obj);
			}
		}
		else
			throw new EElPKCS11CryptoProviderError(88124, "Cannot change object"); 
	}

	public class MetaClass : TElCustomCryptoObject.MetaClass
	{
		protected MetaClass()
		{
		}
		static MetaClass()
		{
			Instance = new MetaClass();
		}

		public static readonly MetaClass Instance;

		public override Type ActualType()
		{
			return typeof(TElPKCS11CryptoObject);
		}

		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{
			return new TElPKCS11CryptoObject(CryptoProvider);
		}

	}


	public override TElCustomCryptoObject.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
	}
}
