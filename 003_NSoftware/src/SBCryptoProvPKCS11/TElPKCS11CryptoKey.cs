using System;
using System.Runtime.InteropServices;

using SBCryptoProv;
using SBPKCS11Base;
using SBPKCS11Common;
using C = SBPKCS11Common.__Global;

namespace SBCryptoProvPKCS11
{
	/// <summary>
	/// A key that lives on a PKCS#11 token: FHandle is the token object (private or secret key, or a
	/// public key), FPubHandle the separate public-key object of a pair (0 if none), FSessionHandle
	/// the session it was found or made in. Key values never leave the token unless the token marks
	/// them extractable; public parts are read from the object's attributes. RSA key pairs and the
	/// secret keys of the provider's algorithm table can be generated and imported; keys of any type
	/// can be bound to existing token objects (SB_KEYPROP_PKCS11_KEY_HANDLE).
	/// </summary>
	internal class TElPKCS11CryptoKey : TElCustomCryptoKey
	{
		protected internal uint FSessionHandle;
		protected internal uint FHandle;
		protected internal uint FPubHandle;
		protected internal int FAlgorithm;
		protected internal int FMode;
		protected internal byte[] FIV;
		/// <summary>True for objects this wrapper made that are to go with it (session keys, not free objects).</summary>
		protected internal bool FDisposeTokenObject;
		/// <summary>ID, label, subject and creation flags set before the key is generated or imported.</summary>
		protected internal TElCPParameters FProps;
		protected internal TElCustomCryptoKeyContainer FKeyContainer;

		public TElPKCS11CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FProps = new TElCPParameters();
			Reset();
		}

		public override void Destroy()
		{
			DropObject();
			object o = FProps;
			SBUtils.__Global.FreeAndNil(ref o);
			FProps = null;
			base.Destroy();
		}

		protected internal TElPKCS11CryptoProvider Provider
		{
			get { return FCryptoProvider as TElPKCS11CryptoProvider; }
		}

		protected internal TElPKCS11Module GetModule()
		{
			TElPKCS11CryptoProvider Prov = Provider;
			if (Prov == null || Prov.FModule == null)
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
			return Prov.FModule;
		}

		/// <summary>The session the key belongs to, looked up by handle (it may have been closed since).</summary>
		protected internal TElPKCS11SessionInfo GetSession()
		{
			TElPKCS11Module Module = GetModule();
			for (int i = 0; i <= Module.SessionCount - 1; i++)
			{
				if (Module[i].Handle == FSessionHandle)
					return Module[i];
			}
			throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
		}

		protected internal uint ReadULong(uint Handle, uint Attribute, uint Def)
		{
			if (Handle == 0)
				return Def;
			return TElPKCS11Utils.GetULongAttribute(GetModule(), FSessionHandle, Handle, Attribute, Def);
		}

		protected internal byte[] ReadBuffer(uint Handle, uint Attribute)
		{
			if (Handle == 0)
				return SBUtils.__Global.EmptyArray();
			return TElPKCS11Utils.GetBufferTypeAttribute(GetModule(), FSessionHandle, Handle, Attribute, SBUtils.__Global.EmptyArray());
		}

		protected internal bool ReadBool(uint Handle, uint Attribute, bool Def)
		{
			if (Handle == 0)
				return Def;
			return TElPKCS11Utils.GetBooleanAttribute(GetModule(), FSessionHandle, Handle, Attribute, Def);
		}

		/// <summary>The object the public values are read from: the public key object if there is one.</summary>
		protected internal uint PublicSource()
		{
			return FPubHandle != 0 ? FPubHandle : FHandle;
		}

		protected internal uint ObjectClass()
		{
			return ReadULong(FHandle, C.CKA_CLASS, uint.MaxValue);
		}

		/// <summary>A generic-secret object: it has to be copied into a typed key before a cipher can use it.</summary>
		protected internal bool IsGenericSecret()
		{
			return ReadULong(FHandle, C.CKA_KEY_TYPE, uint.MaxValue) == C.CKK_GENERIC_SECRET;
		}

		/// <summary>
		/// Copies the key's value into a new session object of the key type the provider's algorithm
		/// table gives for Algorithm/Mode (the context destroys it when done). Returns its handle.
		/// </summary>
		protected internal uint CreateRealSymmetricKeyCopy(int Algorithm, int Mode)
		{
			int Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, 0, 8, false);
			if (Index < 0)
				throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
			uint KeyType = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].KeyMechanism;
			TElPKCS11Module Module = GetModule();
			TElPKCS11AttributeList Attrs = NewAttrs(Module);
			try
			{
				Attrs.Add(C.CKA_TOKEN, false);
				Attrs.Add(C.CKA_KEY_TYPE, KeyType);
				Attrs.Add(C.CKA_ENCRYPT, true);
				Attrs.Add(C.CKA_DECRYPT, true);
				uint NewHandle = 0;
				CallWithTemplate(Module, Attrs, 21, (p, n) => SBPKCS11Base.__Global.PKCS11ProxyManager.C_CopyObject(Module.HLib, FSessionHandle, FHandle, p, n, ref NewHandle));
				return NewHandle;
			}
			finally
			{
				FreeAttrs(ref Attrs);
			}
		}

		/// <summary>
		/// The public half as a key of its own: the separate public object of a pair, else this
		/// key itself when it is a public key; null when the token keeps no public object for it.
		/// </summary>
		protected internal TElCustomCryptoKey GetPublic()
		{
			if (FHandle == 0)
				return null;
			if (ObjectClass() == C.CKO_PUBLIC_KEY)
				return this;
			if (FPubHandle == 0)
				FPubHandle = FindPublicObject();
			if (FPubHandle == 0)
				return null;
			TElPKCS11CryptoKey Result = new TElPKCS11CryptoKey(FCryptoProvider);
			Result.FAlgorithm = FAlgorithm;
			Result.FSessionHandle = FSessionHandle;
			Result.FHandle = FPubHandle;
			return Result;
		}

		/// <summary>The public key object that shares the private key's CKA_ID, or 0.</summary>
		protected internal uint FindPublicObject()
		{
			byte[] ID = ReadBuffer(FHandle, C.CKA_ID);
			if (ID == null || ID.Length == 0)
				return 0;
			TElPKCS11SessionInfo Session = GetSession();
			TElPKCS11Object Obj = Session.AcquireObjectBySubjectOrID(TSBPKCS11ObjectType.otPublicKey, SBUtils.__Global.EmptyArray(), ID);
			if (Obj == null)
				return 0;
			try
			{
				return Obj.Handle;
			}
			finally
			{
				Session.ReleaseObject(ref Obj);
			}
		}

		/// <summary>Destroys the token objects this wrapper owns and forgets the handles.</summary>
		protected internal void DropObject()
		{
			if (FDisposeTokenObject && FHandle != 0 && Provider != null && Provider.FModule != null)
			{
				TElPKCS11Module Module = Provider.FModule;
				Provider.EnterCS();
				try
				{
					SBPKCS11Base.__Global.PKCS11ProxyManager.C_DestroyObject(Module.HLib, FSessionHandle, FHandle);
					if (FPubHandle != 0 && FPubHandle != FHandle)
						SBPKCS11Base.__Global.PKCS11ProxyManager.C_DestroyObject(Module.HLib, FSessionHandle, FPubHandle);
				}
				finally
				{
					Provider.LeaveCS();
				}
			}
			FHandle = 0;
			FPubHandle = 0;
			FDisposeTokenObject = false;
		}

		protected internal static TElPKCS11AttributeList NewAttrs(TElPKCS11Module Module)
		{
			return new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
		}

		protected internal static void FreeAttrs(ref TElPKCS11AttributeList Attrs)
		{
			object o = Attrs;
			SBUtils.__Global.FreeAndNil(ref o);
			Attrs = null;
		}

		protected internal delegate uint TemplateCall(IntPtr Template, uint Count);

		/// <summary>Serializes a template into pinned memory for one PKCS#11 call and checks its result.</summary>
		protected internal static void CallWithTemplate(TElPKCS11Module Module, TElPKCS11AttributeList Attrs, int FunctionCode, TemplateCall Call)
		{
			int Size = 0;
			Attrs.Serialize(IntPtr.Zero, ref Size);
			byte[] Buffer = new byte[Math.Max(Size, 1)];
			GCHandle Pin = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
			uint Res;
			try
			{
				IntPtr Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, 0);
				Attrs.Serialize(Ptr, ref Size);
				Res = Call(Ptr, (uint)Attrs.Count);
			}
			finally
			{
				Pin.Free();
			}
			SBPKCS11Base.__Global.PKCS11CheckError(Module.HLib, FunctionCode, Res);
		}

		/// <summary>CKA_TOKEN, CKA_PRIVATE, CKA_ID, CKA_LABEL and CKA_SUBJECT as the key properties/parameters ask.</summary>
		protected internal void AddCommonAttributes(TElPKCS11AttributeList Attrs, TElCPParameters Params, bool PrivatePart)
		{
			Attrs.Add(C.CKA_TOKEN, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, false));
			if (PrivatePart)
				Attrs.Add(C.CKA_PRIVATE, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, true));
			byte[] Buf = GetProp(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBCryptoProv.__Global.SB_KEYPROP_ID);
			if (Buf.Length > 0)
				Attrs.Add(C.CKA_ID, Buf);
			Buf = GetProp(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBCryptoProv.__Global.SB_KEYPROP_LABEL);
			if (Buf.Length > 0)
				Attrs.Add(C.CKA_LABEL, Buf);
			Buf = GetProp(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
			if (Buf.Length > 0 && PrivatePart)
				Attrs.Add(C.CKA_SUBJECT, Buf);
		}

		/// <summary>A parameter of the call, else the key's own property of that name.</summary>
		protected internal byte[] GetProp(TElCPParameters Params, byte[] Name, byte[] OtherName)
		{
			byte[] Buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, Name, SBUtils.__Global.EmptyArray());
			if (Buf == null || Buf.Length == 0)
				Buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(FProps, Name, SBUtils.__Global.EmptyArray());
			if ((Buf == null || Buf.Length == 0) && OtherName != null)
			{
				Buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, OtherName, SBUtils.__Global.EmptyArray());
				if (Buf == null || Buf.Length == 0)
					Buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(FProps, OtherName, SBUtils.__Global.EmptyArray());
			}
			return Buf ?? SBUtils.__Global.EmptyArray();
		}

		protected internal bool GetFlag(TElCPParameters Params, byte[] Name, bool Def)
		{
			byte[] Buf = GetProp(Params, Name, null);
			return Buf.Length > 0 ? SBCryptoProvUtils.__Global.GetBoolFromBuffer(Buf, Def) : Def;
		}

		/// <summary>Objects made by the key go with it unless the caller asks for a free (kept) object.</summary>
		protected internal void TakeOwnership(TElCPParameters Params)
		{
			FDisposeTokenObject = !GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT, false)
				&& !GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, false);
		}

		protected internal uint CreateObject(TElPKCS11AttributeList Attrs)
		{
			TElPKCS11Module Module = GetModule();
			uint Handle = 0;
			Provider.EnterCS();
			try
			{
				CallWithTemplate(Module, Attrs, 20, (p, n) => SBPKCS11Base.__Global.PKCS11ProxyManager.C_CreateObject(Module.HLib, FSessionHandle, p, n, ref Handle));
			}
			finally
			{
				Provider.LeaveCS();
			}
			return Handle;
		}

		/// <summary>
		/// r||s for the token from a DER DSA/ECDSA signature, each half as long as the group order
		/// (DSA: CKA_SUBPRIME; EC: the field size of CKA_EC_POINT); null when the encoding is bad.
		/// </summary>
		protected internal byte[] RawSignatureFromDER(byte[] Signature)
		{
			byte[] R = new byte[Signature.Length], S = new byte[Signature.Length];
			int RSize = R.Length, SSize = S.Length;
			if (!SBUtils.__Global.DecodeDSASignature(Signature, ref R, ref RSize, ref S, ref SSize))
				return null;
			int Half;
			if (ReadULong(FHandle, C.CKA_KEY_TYPE, uint.MaxValue) == C.CKK_DSA)
				Half = (BitCount(ReadBuffer(PublicSource(), C.CKA_SUBPRIME)) + 7) / 8;
			else
				Half = (GetBits() + 7) / 8;
			byte[] Rt = SBUtils.__Global.CloneArray(R, 0, RSize), St = SBUtils.__Global.CloneArray(S, 0, SSize);
			Rt = TrimLeadingZeros(Rt);
			St = TrimLeadingZeros(St);
			if (Half <= 0)
				Half = Math.Max(Rt.Length, St.Length);
			if (Rt.Length > Half || St.Length > Half)
				return null;
			byte[] Raw = new byte[Half * 2];
			SBUtils.__Global.SBMove(Rt, 0, Raw, Half - Rt.Length, Rt.Length);
			SBUtils.__Global.SBMove(St, 0, Raw, Half * 2 - St.Length, St.Length);
			return Raw;
		}

		/// <summary>
		/// The largest signature the key gives: RSA the modulus length; DSA/ECDSA in DER two
		/// order-sized integers plus 16 bytes of headers (what EncodeDSASignature asks for). 0: unknown.
		/// </summary>
		protected internal int SignatureSizeEstimate(bool DER)
		{
			if (!DER)
				return IsRSA(FAlgorithm) ? (GetBits() + 7) / 8 : 0;
			int Half;
			if (ReadULong(FHandle, C.CKA_KEY_TYPE, uint.MaxValue) == C.CKK_DSA)
				Half = (BitCount(ReadBuffer(PublicSource(), C.CKA_SUBPRIME)) + 7) / 8;
			else
				Half = (GetBits() + 7) / 8;
			return Half > 0 ? Half * 2 + 16 : 0;
		}

		protected internal static byte[] TrimLeadingZeros(byte[] Value)
		{
			int i = 0;
			while (i < Value.Length - 1 && Value[i] == 0)
				i++;
			return SBUtils.__Global.CloneArray(Value, i, Value.Length - i);
		}

		protected internal static bool IsEC(int Algorithm)
		{
			return Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC || Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA
				|| Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH;
		}

		/// <summary>DER header (tag, length) and content.</summary>
		protected internal static byte[] DERWrap(byte Tag, byte[] Content)
		{
			int Len = Content == null ? 0 : Content.Length;
			byte[] Hdr;
			if (Len < 0x80)
				Hdr = new byte[] { Tag, (byte)Len };
			else if (Len < 0x100)
				Hdr = new byte[] { Tag, 0x81, (byte)Len };
			else
				Hdr = new byte[] { Tag, 0x82, (byte)(Len >> 8), (byte)Len };
			byte[] Result = new byte[Hdr.Length + Len];
			SBUtils.__Global.SBMove(Hdr, 0, Result, 0, Hdr.Length);
			if (Len > 0)
				SBUtils.__Global.SBMove(Content, 0, Result, Hdr.Length, Len);
			return Result;
		}

		/// <summary>The curve OID (content octets, as SB_KEYPROP_EC_CURVE holds it) of CKA_EC_PARAMS; empty if not a named curve.</summary>
		protected internal byte[] CurveOID()
		{
			byte[] Params = ReadBuffer(FHandle != 0 ? FHandle : FPubHandle, C.CKA_EC_PARAMS);
			if (Params == null || Params.Length < 2 || Params[0] != 0x06 || Params[1] != Params.Length - 2)
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(Params, 2, Params.Length - 2);
		}

		/// <summary>The public point (04 || X || Y) of an EC key.</summary>
		protected internal byte[] ECPoint()
		{
			return UnwrapOctetString(ReadBuffer(PublicSourceForPoint(), C.CKA_EC_POINT));
		}

		protected internal static bool IsRSA(int Algorithm)
		{
			return Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_RSA;
		}

		protected internal override bool GetIsPublic()
		{
			uint Class = ObjectClass();
			return Class == C.CKO_PUBLIC_KEY || Class == C.CKO_PRIVATE_KEY;
		}

		protected internal override bool GetIsSecret()
		{
			uint Class = ObjectClass();
			return Class == C.CKO_PRIVATE_KEY || Class == C.CKO_SECRET_KEY;
		}

		/// <summary>Public keys always; private and secret keys when extractable and not sensitive.</summary>
		protected internal override bool GetIsExportable()
		{
			if (FHandle == 0)
				return false;
			if (ObjectClass() == C.CKO_PUBLIC_KEY)
				return true;
			return ReadBool(FHandle, C.CKA_EXTRACTABLE, false) && !ReadBool(FHandle, C.CKA_SENSITIVE, true);
		}

		protected internal override bool GetIsPersistent()
		{
			return ReadBool(FHandle, C.CKA_TOKEN, false);
		}

		protected internal override bool GetIsValid()
		{
			return FHandle != 0;
		}

		/// <summary>RSA: modulus bits; DSA/DH: prime bits; EC: field size from the point; secret keys: CKA_VALUE_LEN.</summary>
		protected internal override int GetBits()
		{
			if (FHandle == 0)
				return 0;
			if (ObjectClass() == C.CKO_SECRET_KEY)
				return (int)ReadULong(FHandle, C.CKA_VALUE_LEN, 0) * 8;
			uint Src = PublicSource();
			switch (ReadULong(FHandle, C.CKA_KEY_TYPE, uint.MaxValue))
			{
				case C.CKK_RSA:
					return BitCount(ReadBuffer(Src, C.CKA_MODULUS));
				case C.CKK_DSA:
				case C.CKK_DH:
					return BitCount(ReadBuffer(Src, C.CKA_PRIME));
				case C.CKK_EC:
					{
						byte[] Curve = CurveOID();
						int KnownBits = Curve.Length > 0 ? __Global.PKCS11ECParamsDirectory().GetKeyBits(Curve) : 0;
						if (KnownBits > 0)
							return KnownBits;
						byte[] Point = ECPoint();
						return Point.Length > 1 ? (Point.Length - 1) / 2 * 8 : 0;
					}
				default:
					return 0;
			}
		}

		/// <summary>CKA_EC_POINT stands on public key objects only.</summary>
		protected internal uint PublicSourceForPoint()
		{
			if (FPubHandle == 0 && ObjectClass() == C.CKO_PRIVATE_KEY)
				FPubHandle = FindPublicObject();
			return PublicSource();
		}

		protected internal static int BitCount(byte[] Value)
		{
			int i = 0;
			while (Value != null && i < Value.Length && Value[i] == 0)
				i++;
			if (Value == null || i == Value.Length)
				return 0;
			int Bits = (Value.Length - i - 1) * 8;
			for (int b = Value[i]; b != 0; b >>= 1)
				Bits++;
			return Bits;
		}

		/// <summary>CKA_EC_POINT is the DER OCTET STRING of the point (some tokens give the bare point).</summary>
		protected internal static byte[] UnwrapOctetString(byte[] Value)
		{
			if (Value == null || Value.Length < 2 || Value[0] != 0x04)
				return Value ?? SBUtils.__Global.EmptyArray();
			int Len = Value[1], Hdr = 2;
			if ((Len & 0x80) != 0)
			{
				int n = Len & 0x7F;
				if (n < 1 || n > 2 || Value.Length < 2 + n)
					return Value;
				Len = 0;
				for (int i = 0; i < n; i++)
					Len = (Len << 8) | Value[2 + i];
				Hdr = 2 + n;
			}
			if (Hdr + Len != Value.Length)
				return Value;
			return SBUtils.__Global.CloneArray(Value, Hdr, Len);
		}

		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return FKeyContainer;
		}

		protected internal override int GetMode()
		{
			return FMode;
		}

		protected internal override void SetMode(int Value)
		{
			FMode = Value;
		}

		protected internal override byte[] GetIV()
		{
			return SBUtils.__Global.CloneArray(FIV);
		}

		protected internal override void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>The secret value (CKA_VALUE) of an extractable secret key.</summary>
		protected internal override byte[] GetValue()
		{
			if (FHandle == 0 || ObjectClass() != C.CKO_SECRET_KEY)
				return SBUtils.__Global.EmptyArray();
			if (!GetIsExportable())
				throw new EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
			return TElPKCS11Utils.GetObjectAttribute(GetModule(), FSessionHandle, FHandle, C.CKA_VALUE);
		}

		protected internal override void SetValue(byte[] Value)
		{
			ImportSecret(Value, 0, Value == null ? 0 : Value.Length, null);
		}

		protected internal override string GetKeyHandle()
		{
			return FHandle != 0 ? SBCryptoProvUtils.__Global.GetStringFromInt64((long)FHandle) : "";
		}

		public override void Reset()
		{
			DropObject();
			FMode = 0;
			FIV = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Makes a new key on the token: an RSA key pair (C_GenerateKeyPair, public exponent 65537),
		/// or a secret key with the generation mechanism of the provider's algorithm table
		/// (C_GenerateKey, CKA_VALUE_LEN = Bits/8 where the key type has variable length).
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElPKCS11Module Module = GetModule();
			GetSession();
			int Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, 0, 8, false);
			if (Index < 0 || (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm) && !IsRSA(FAlgorithm) && !IsEC(FAlgorithm)))
				throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
			TElPKCS11AlgorithmInfo Info = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
			DropObject();
			SB_CK_MECHANISM Mech = new SB_CK_MECHANISM(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
			TElPKCS11AttributeList PubAttrs = NewAttrs(Module);
			TElPKCS11AttributeList PrivAttrs = NewAttrs(Module);
			try
			{
				Mech.mechanism = Info.Mechanism;
				Mech.pParameter = SBDynStruct.__Global.NullPtr();
				Mech.ulParameterLen = 0;
				IntPtr MechPtr = Mech.GetPointer();
				uint hPub = 0, hPriv = 0;
				if (IsRSA(FAlgorithm) || IsEC(FAlgorithm))
				{
					AddCommonAttributes(PubAttrs, Params, false);
					AddCommonAttributes(PrivAttrs, Params, true);
					PrivAttrs.Add(C.CKA_SENSITIVE, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, true));
					PubAttrs.Add(C.CKA_VERIFY, true);
					PrivAttrs.Add(C.CKA_SIGN, true);
					if (IsRSA(FAlgorithm))
					{
						PubAttrs.Add(C.CKA_MODULUS_BITS, (uint)Bits);
						PubAttrs.Add(C.CKA_PUBLIC_EXPONENT, new byte[] { 0x01, 0x00, 0x01 });
						PubAttrs.Add(C.CKA_ENCRYPT, true);
						PrivAttrs.Add(C.CKA_DECRYPT, true);
					}
					else
					{
						// The curve is named by SB_KEYPROP_EC_CURVE (its OID); Bits is not used.
						byte[] Curve = GetProp(Params, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
						if (Curve.Length == 0)
							throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
						PubAttrs.Add(C.CKA_EC_PARAMS, DERWrap(0x06, Curve));
						PrivAttrs.Add(C.CKA_DERIVE, FAlgorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH);
					}
					int PubSize = 0, PrivSize = 0;
					PubAttrs.Serialize(IntPtr.Zero, ref PubSize);
					PrivAttrs.Serialize(IntPtr.Zero, ref PrivSize);
					byte[] PubBuf = new byte[Math.Max(PubSize, 1)], PrivBuf = new byte[Math.Max(PrivSize, 1)];
					GCHandle PubPin = GCHandle.Alloc(PubBuf, GCHandleType.Pinned);
					GCHandle PrivPin = GCHandle.Alloc(PrivBuf, GCHandleType.Pinned);
					uint Res;
					Provider.EnterCS();
					try
					{
						IntPtr PubPtr = Marshal.UnsafeAddrOfPinnedArrayElement(PubBuf, 0);
						IntPtr PrivPtr = Marshal.UnsafeAddrOfPinnedArrayElement(PrivBuf, 0);
						PubAttrs.Serialize(PubPtr, ref PubSize);
						PrivAttrs.Serialize(PrivPtr, ref PrivSize);
						Res = SBPKCS11Base.__Global.PKCS11ProxyManager.C_GenerateKeyPair(Module.HLib, FSessionHandle, MechPtr,
							PubPtr, (uint)PubAttrs.Count, PrivPtr, (uint)PrivAttrs.Count, ref hPub, ref hPriv);
					}
					finally
					{
						Provider.LeaveCS();
						PubPin.Free();
						PrivPin.Free();
					}
					SBPKCS11Base.__Global.PKCS11CheckError(Module.HLib, 59, Res);
					FHandle = hPriv;
					FPubHandle = hPub;
				}
				else
				{
					AddCommonAttributes(PrivAttrs, Params, true);
					PrivAttrs.Add(C.CKA_SENSITIVE, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, false));
					PrivAttrs.Add(C.CKA_EXTRACTABLE, true);
					PrivAttrs.Add(C.CKA_ENCRYPT, true);
					PrivAttrs.Add(C.CKA_DECRYPT, true);
					if (Info.KeyMechanism == C.CKK_GENERIC_SECRET || Info.KeyMechanism == C.CKK_AES || Info.KeyMechanism == C.CKK_RC2 || Info.KeyMechanism == C.CKK_RC4)
						PrivAttrs.Add(C.CKA_VALUE_LEN, (uint)(Bits >> 3));
					Provider.EnterCS();
					try
					{
						CallWithTemplate(Module, PrivAttrs, 58, (p, n) => SBPKCS11Base.__Global.PKCS11ProxyManager.C_GenerateKey(Module.HLib, FSessionHandle, MechPtr, p, n, ref hPriv));
					}
					finally
					{
						Provider.LeaveCS();
					}
					FHandle = hPriv;
				}
				TakeOwnership(Params);
			}
			finally
			{
				FreeAttrs(ref PubAttrs);
				FreeAttrs(ref PrivAttrs);
				object o = Mech;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>Creates a public key object from an RSA public key blob (the built-in keys' format).</summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			if (IsEC(FAlgorithm) && !SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				ImportECPublic(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), Params);
				return;
			}
			if (!IsRSA(FAlgorithm))
				throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
			byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			byte[] M = null, E = null, AddData = null;
			int LM = 0, LE = 0;
			SBRSA.__Global.DecodePublicKey(Blob, ref M, ref LM, ref E, ref LE, ref AddData, false);
			if (LM <= 0 || LE <= 0)
				throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
			M = new byte[LM];
			E = new byte[LE];
			if (!SBRSA.__Global.DecodePublicKey(Blob, ref M, ref LM, ref E, ref LE, ref AddData, false))
				throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
			DropObject();
			// A public-only key: the object is both the key and its public part.
			FPubHandle = CreateRSAPublicObject(M, LM, E, LE, Params);
			FHandle = FPubHandle;
			TakeOwnership(Params);
		}

		/// <summary>An EC public key object from the plain point (04 || X || Y) on the curve SB_KEYPROP_EC_CURVE names.</summary>
		protected internal void ImportECPublic(byte[] Point, TElCPParameters Params)
		{
			byte[] Curve = GetProp(Params, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
			if (Curve.Length == 0 || Point == null || Point.Length < 3)
				throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
			TElPKCS11AttributeList Attrs = NewAttrs(GetModule());
			try
			{
				Attrs.Add(C.CKA_CLASS, C.CKO_PUBLIC_KEY);
				Attrs.Add(C.CKA_KEY_TYPE, C.CKK_EC);
				AddCommonAttributes(Attrs, Params, false);
				Attrs.Add(C.CKA_EC_PARAMS, DERWrap(0x06, Curve));
				Attrs.Add(C.CKA_EC_POINT, DERWrap(0x04, Point));
				Attrs.Add(C.CKA_VERIFY, true);
				DropObject();
				FPubHandle = CreateObject(Attrs);
				FHandle = FPubHandle;
				TakeOwnership(Params);
			}
			finally
			{
				FreeAttrs(ref Attrs);
			}
		}

		/// <summary>
		/// Creates a private key object (RSA private key blob, with its public part as a second object
		/// when SB_KEYPROP_PKCS11_CREATE_PUBLIC asks), or a secret key object holding the raw value.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			TElPKCS11AttributeList Attrs = NewAttrs(GetModule());
			try
			{
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
				{
					int Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, 0, 8, false);
					uint KeyType = Index >= 0 ? SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].KeyMechanism : C.CKK_GENERIC_SECRET;
					if (KeyType == 0x80000000)
						KeyType = C.CKK_GENERIC_SECRET;
					Attrs.Add(C.CKA_CLASS, C.CKO_SECRET_KEY);
					Attrs.Add(C.CKA_KEY_TYPE, KeyType);
					AddCommonAttributes(Attrs, Params, true);
					Attrs.Add(C.CKA_SENSITIVE, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, false));
					Attrs.Add(C.CKA_EXTRACTABLE, true);
					Attrs.Add(C.CKA_ENCRYPT, true);
					Attrs.Add(C.CKA_DECRYPT, true);
					Attrs.Add(C.CKA_VALUE, Blob);
					DropObject();
					FHandle = CreateObject(Attrs);
					TakeOwnership(Params);
					return;
				}
				if (!IsRSA(FAlgorithm))
					throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
				byte[] M = null, E = null, D = null, P = null, Q = null, E1 = null, E2 = null, U = null;
				int LM = 0, LE = 0, LD = 0, LP = 0, LQ = 0, LE1 = 0, LE2 = 0, LU = 0;
				SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref LM, ref E, ref LE, ref D, ref LD, ref P, ref LP, ref Q, ref LQ, ref E1, ref LE1, ref E2, ref LE2, ref U, ref LU);
				if (LM <= 0 || LE <= 0 || LD <= 0)
					throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
				M = new byte[LM]; E = new byte[LE]; D = new byte[LD]; P = new byte[LP]; Q = new byte[LQ];
				E1 = new byte[LE1]; E2 = new byte[LE2]; U = new byte[LU];
				if (!SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref LM, ref E, ref LE, ref D, ref LD, ref P, ref LP, ref Q, ref LQ, ref E1, ref LE1, ref E2, ref LE2, ref U, ref LU))
					throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
				Attrs.Add(C.CKA_CLASS, C.CKO_PRIVATE_KEY);
				Attrs.Add(C.CKA_KEY_TYPE, C.CKK_RSA);
				AddCommonAttributes(Attrs, Params, true);
				Attrs.Add(C.CKA_SENSITIVE, GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, true));
				Attrs.Add(C.CKA_DECRYPT, true);
				Attrs.Add(C.CKA_SIGN, true);
				Attrs.Add(C.CKA_MODULUS, SBUtils.__Global.CloneArray(M, 0, LM));
				Attrs.Add(C.CKA_PUBLIC_EXPONENT, SBUtils.__Global.CloneArray(E, 0, LE));
				Attrs.Add(C.CKA_PRIVATE_EXPONENT, SBUtils.__Global.CloneArray(D, 0, LD));
				if (LP > 0 && LQ > 0)
				{
					Attrs.Add(C.CKA_PRIME_1, SBUtils.__Global.CloneArray(P, 0, LP));
					Attrs.Add(C.CKA_PRIME_2, SBUtils.__Global.CloneArray(Q, 0, LQ));
					if (LE1 > 0) Attrs.Add(C.CKA_EXPONENT_1, SBUtils.__Global.CloneArray(E1, 0, LE1));
					if (LE2 > 0) Attrs.Add(C.CKA_EXPONENT_2, SBUtils.__Global.CloneArray(E2, 0, LE2));
					if (LU > 0) Attrs.Add(C.CKA_COEFFICIENT, SBUtils.__Global.CloneArray(U, 0, LU));
				}
				DropObject();
				bool CreatePublic = GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, false);
				// Some tokens want the public object first (SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST).
				if (CreatePublic && GetFlag(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST, false))
				{
					FPubHandle = CreateRSAPublicObject(M, LM, E, LE, Params);
					FHandle = CreateObject(Attrs);
				}
				else
				{
					FHandle = CreateObject(Attrs);
					if (CreatePublic)
						FPubHandle = CreateRSAPublicObject(M, LM, E, LE, Params);
				}
				TakeOwnership(Params);
			}
			finally
			{
				FreeAttrs(ref Attrs);
			}
		}

		protected internal uint CreateRSAPublicObject(byte[] M, int LM, byte[] E, int LE, TElCPParameters Params)
		{
			TElPKCS11AttributeList PubAttrs = NewAttrs(GetModule());
			try
			{
				PubAttrs.Add(C.CKA_CLASS, C.CKO_PUBLIC_KEY);
				PubAttrs.Add(C.CKA_KEY_TYPE, C.CKK_RSA);
				AddCommonAttributes(PubAttrs, Params, false);
				PubAttrs.Add(C.CKA_MODULUS, SBUtils.__Global.CloneArray(M, 0, LM));
				PubAttrs.Add(C.CKA_PUBLIC_EXPONENT, SBUtils.__Global.CloneArray(E, 0, LE));
				PubAttrs.Add(C.CKA_VERIFY, true);
				PubAttrs.Add(C.CKA_ENCRYPT, true);
				return CreateObject(PubAttrs);
			}
			finally
			{
				FreeAttrs(ref PubAttrs);
			}
		}

		protected internal static void PutOut(byte[] Data, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Len = Data == null ? 0 : Data.Length;
			if (Size == 0 || Buffer == null)
			{
				Size = Len;
				return;
			}
			if (Size < Len)
				throw new EElPKCS11CryptoProviderError(88080, "Buffer is too small");
			Size = Len;
			SBUtils.__Global.SBMove(Data, 0, Buffer, StartIndex, Len);
		}

		/// <summary>The RSA public key blob (modulus and exponent read from the token).</summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (FHandle == 0 && FPubHandle == 0)
				throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized");
			if (IsEC(FAlgorithm) && !SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
			{
				PutOut(ECPoint(), ref Buffer, StartIndex, ref Size);
				return;
			}
			if (!IsRSA(FAlgorithm))
				throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
			uint Src = PublicSource();
			byte[] M = ReadBuffer(Src, C.CKA_MODULUS);
			byte[] E = ReadBuffer(Src, C.CKA_PUBLIC_EXPONENT);
			byte[] Blob = null;
			int BlobSize = 0;
			SBRSA.__Global.EncodePublicKey(M, E, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false);
			Blob = new byte[BlobSize];
			if (!SBRSA.__Global.EncodePublicKey(M, E, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false))
				throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
			PutOut(SBUtils.__Global.CloneArray(Blob, 0, BlobSize), ref Buffer, StartIndex, ref Size);
		}

		/// <summary>The secret value, or the RSA private key blob, of a key the token lets out.</summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (FHandle == 0)
				throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized");
			if (!GetIsExportable())
				throw new EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
			if (ObjectClass() == C.CKO_SECRET_KEY)
			{
				PutOut(GetValue(), ref Buffer, StartIndex, ref Size);
				return;
			}
			if (!IsRSA(FAlgorithm))
				throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
			byte[] Blob = null;
			int BlobSize = 0;
			byte[] M = ReadBuffer(FHandle, C.CKA_MODULUS), E = ReadBuffer(FHandle, C.CKA_PUBLIC_EXPONENT),
				D = ReadBuffer(FHandle, C.CKA_PRIVATE_EXPONENT), P = ReadBuffer(FHandle, C.CKA_PRIME_1),
				Q = ReadBuffer(FHandle, C.CKA_PRIME_2), E1 = ReadBuffer(FHandle, C.CKA_EXPONENT_1),
				E2 = ReadBuffer(FHandle, C.CKA_EXPONENT_2), U = ReadBuffer(FHandle, C.CKA_COEFFICIENT);
			SBRSA.__Global.EncodePrivateKey(M, E, D, P, Q, E1, E2, U, ref Blob, ref BlobSize);
			Blob = new byte[BlobSize];
			if (!SBRSA.__Global.EncodePrivateKey(M, E, D, P, Q, E1, E2, U, ref Blob, ref BlobSize))
				throw new EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
			PutOut(SBUtils.__Global.CloneArray(Blob, 0, BlobSize), ref Buffer, StartIndex, ref Size);
		}

		/// <summary>Another wrapper of the same token objects (the clone owns none of them).</summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElPKCS11CryptoKey Result = new TElPKCS11CryptoKey(FCryptoProvider);
			Result.FAlgorithm = FAlgorithm;
			Result.FSessionHandle = FSessionHandle;
			Result.FHandle = FHandle;
			Result.FPubHandle = FPubHandle;
			Result.FMode = FMode;
			Result.FIV = SBUtils.__Global.CloneArray(FIV);
			FProps.CopyTo(Result.FProps);
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Pub = GetPublic();
			if (Pub == null || Pub == this)
				return Clone(Params);
			return Pub;
		}

		public override void ClearPublic()
		{
			FPubHandle = 0;
		}

		public override void ClearSecret()
		{
			if (FPubHandle != 0 && FHandle != FPubHandle && !FDisposeTokenObject)
			{
				FHandle = FPubHandle;
				FPubHandle = 0;
			}
		}

		/// <summary>
		/// Handles (SB_KEYPROP_PKCS11_KEY_HANDLE, _PUBKEY_HANDLE, _SESSION_HANDLE), the token's CKA_ID /
		/// CKA_LABEL, RSA modulus/exponent; other properties as they were set.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FPubHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FSessionHandle);
			if (FHandle != 0 && (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID)))
				return ReadBuffer(FHandle, C.CKA_ID);
			if (FHandle != 0 && (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_LABEL) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL)))
				return ReadBuffer(FHandle, C.CKA_LABEL);
			if ((FHandle != 0 || FPubHandle != 0) && IsRSA(FAlgorithm) && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				return ReadBuffer(PublicSource(), C.CKA_MODULUS);
			if ((FHandle != 0 || FPubHandle != 0) && IsRSA(FAlgorithm) && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				return ReadBuffer(PublicSource(), C.CKA_PUBLIC_EXPONENT);
			if ((FHandle != 0 || FPubHandle != 0) && IsEC(FAlgorithm))
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
					return CurveOID();
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
					return SBCryptoProvUtils.__Global.GetBufferFromInteger(GetBits());
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
					return ECPoint();
				bool QX = SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
				if (QX || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
				{
					byte[] Q = ECPoint();
					if (Q.Length < 3 || Q[0] != 0x04)
						return Default;
					int Half = (Q.Length - 1) / 2;
					return SBUtils.__Global.CloneArray(Q, QX ? 1 : 1 + Half, Half);
				}
			}
			byte[] Value = FProps.GetFirstValueByOID(PropID);
			return (Value != null && Value.Length > 0) ? Value : Default;
		}

		/// <summary>Setting a handle binds the wrapper to an existing token object (not owned); others are kept for creation.</summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE))
			{
				if (FDisposeTokenObject)
					DropObject();
				FHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE))
				FPubHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE))
				FSessionHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			else
			{
				int Idx = FProps.IndexOf(PropID);
				if (Idx >= 0)
					FProps.Remove(Idx);
				FProps.Add(PropID, Value);
			}
		}

		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			Protected = false;
			return Default;
		}

		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			FAlgorithm = Algorithm;
		}

		public override void PrepareForEncryption(bool MultiUse = false)
		{
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
		}

		public override void CancelPreparation()
		{
		}

		public override bool AsyncOperationFinished()
		{
			return true;
		}

		/// <summary>Copies a session key object onto the token (CKA_TOKEN true); the copy replaces it.</summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
			if (FHandle == 0)
				throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized");
			if (GetIsPersistent())
				throw new EElPKCS11CryptoProviderError(88109, "Object is already persistent");
			TElPKCS11Module Module = GetModule();
			TElPKCS11AttributeList Attrs = NewAttrs(Module);
			try
			{
				Attrs.Add(C.CKA_TOKEN, true);
				uint NewHandle = 0;
				Provider.EnterCS();
				try
				{
					CallWithTemplate(Module, Attrs, 21, (p, n) => SBPKCS11Base.__Global.PKCS11ProxyManager.C_CopyObject(Module.HLib, FSessionHandle, FHandle, p, n, ref NewHandle));
				}
				finally
				{
					Provider.LeaveCS();
				}
				FHandle = NewHandle;
				FDisposeTokenObject = false;
			}
			finally
			{
				FreeAttrs(ref Attrs);
			}
		}

		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		public new class MetaClass : TElCustomCryptoKey.MetaClass
		{
			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public static new readonly MetaClass Instance;

			public override Type ActualType()
			{
				return typeof(TElPKCS11CryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPKCS11CryptoKey(CryptoProvider);
			}
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}

	internal partial class TElPKCS11CryptoKeyContainer
	{
		protected internal TElPKCS11SessionInfo ContainerSession()
		{
			CheckOpened();
			TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;
			if (Prov.FModule == null)
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
			TElPKCS11SessionInfo Session = Prov.FModule.GetSessionByHandle(Prov.FSessionHandle);
			if (Session == null)
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			return Session;
		}

		/// <summary>A key wrapper for the key object with this handle (as ListKeys gives it), bound to the container.</summary>
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			TElPKCS11SessionInfo Session = ContainerSession();
			TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;
			uint H = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			TElPKCS11Object Obj = Session.AcquireObject(H);
			if (Obj == null)
				throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
			try
			{
				if (!(Obj is TElPKCS11KeyObject))
					throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
				int Algorithm = (Obj as TElPKCS11KeyObject).KeyType;
				TElPKCS11CryptoKey Key = new TElPKCS11CryptoKey(Prov);
				Key.FAlgorithm = Algorithm;
				Key.FSessionHandle = Prov.FSessionHandle;
				Key.FHandle = H;
				Key.FKeyContainer = this;
				return Key;
			}
			finally
			{
				Session.ReleaseObject(ref Obj);
			}
		}

		/// <summary>An object wrapper for the data or certificate object with this handle, bound to the container.</summary>
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			TElPKCS11SessionInfo Session = ContainerSession();
			TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;
			uint H = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			TElPKCS11Object Obj = Session.AcquireObject(H);
			if (Obj == null)
				throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
			try
			{
				uint Class;
				if (Obj is TElPKCS11DataObject)
					Class = C.CKO_DATA;
				else if (Obj is TElPKCS11CertificateObject)
					Class = C.CKO_CERTIFICATE;
				else
					throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
				TElPKCS11CryptoObject Result = Prov.CreateObject(Params) as TElPKCS11CryptoObject;
				Result.FSessionHandle = Prov.FSessionHandle;
				Result.FHandle = H;
				Result.FObjectClass = Class;
				Result.SetKeyContainer(this);
				return Result;
			}
			finally
			{
				Session.ReleaseObject(ref Obj);
			}
		}
	}

	public partial class TElPKCS11CryptoProvider
	{
		/// <summary>DSA and ECDSA: the token's raw r||s goes out, and comes in, as the DER SEQUENCE of two INTEGERs.</summary>
		private static bool IsDERSignatureAlgorithm(int Algorithm)
		{
			return Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_DSA || Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC
				|| Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA;
		}

		/// <summary>
		/// Signs Size bytes (a hash, DigestInfo-prefixed for RSA where the context asks) with the
		/// token mechanism the algorithm table gives for the key's algorithm (C_SignInit + C_Sign on
		/// the key's session; DSA/ECDSA signatures DER-encoded); PSS goes to SignPKIPSS. With
		/// OutBuffer null or OutSize short only the size is reported (for DSA/ECDSA the largest
		/// the encoding can take) and false returned.
		/// </summary>
		private bool SignPKI(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			CheckDriverAvailability();
			TElPKCS11CryptoContext Ctx = Context as TElPKCS11CryptoContext;
			if (Ctx == null)
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
			if (Ctx.FUsePSS)
				return SignPKIPSS(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
			TElPKCS11CryptoKey Key = Ctx.FKey as TElPKCS11CryptoKey;
			int Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Ctx.Algorithm, 0, 4, false);
			if (Index < 0 || Key == null)
				throw new EElPKCS11CryptoProviderError(88081, Ctx.Algorithm, "Unsupported algorithm ({0})", Ctx.Algorithm);
			bool DER = IsDERSignatureAlgorithm(Ctx.Algorithm);
			if (OutBuffer == null)
			{
				// A size query is answered from the key, without a token signature.
				int Estimate = Key.SignatureSizeEstimate(DER);
				if (Estimate > 0)
				{
					OutSize = Estimate;
					return false;
				}
			}
			SB_CK_MECHANISM Mech = new SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			byte[] Source = Size > 0 ? SBUtils.__Global.CloneArray(Buffer, StartIndex, Size) : new byte[1];
			byte[] Raw;
			try
			{
				Mech.mechanism = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].Mechanism;
				Mech.pParameter = SBDynStruct.__Global.NullPtr();
				Mech.ulParameterLen = 0;
				IntPtr MechPtr = Mech.GetPointer();
				EnterCS();
				try
				{
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 42, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignInit(FModule.HLib, Key.FSessionHandle, MechPtr, Key.FHandle));
					OptionallyAuthenticateOperation(Key.FHandle);
					GCHandle SrcPin = GCHandle.Alloc(Source, GCHandleType.Pinned);
					try
					{
						IntPtr SrcPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Source, 0);
						// The length query (null signature buffer) keeps the operation active; the
						// second call signs and ends it.
						uint SigLen = 0;
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 43, SBPKCS11Base.__Global.PKCS11ProxyManager.C_Sign(FModule.HLib, Key.FSessionHandle, SrcPtr, (uint)Size, IntPtr.Zero, ref SigLen));
						Raw = new byte[Math.Max((int)SigLen, 1)];
						GCHandle RawPin = GCHandle.Alloc(Raw, GCHandleType.Pinned);
						try
						{
							SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 43, SBPKCS11Base.__Global.PKCS11ProxyManager.C_Sign(FModule.HLib, Key.FSessionHandle, SrcPtr, (uint)Size,
								Marshal.UnsafeAddrOfPinnedArrayElement(Raw, 0), ref SigLen));
						}
						finally
						{
							RawPin.Free();
						}
						Raw = SBUtils.__Global.CloneArray(Raw, 0, (int)SigLen);
					}
					finally
					{
						SrcPin.Free();
					}
				}
				finally
				{
					LeaveCS();
				}
			}
			finally
			{
				object o = Mech;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			byte[] Sig = Raw;
			int Needed = Raw.Length;
			if (DER)
			{
				int Half = Raw.Length / 2;
				byte[] R = SBUtils.__Global.CloneArray(Raw, 0, Half), S = SBUtils.__Global.CloneArray(Raw, Half, Raw.Length - Half);
				int DerSize = 0;
				Sig = null;
				SBUtils.__Global.EncodeDSASignature(R, S, ref Sig, ref DerSize);
				Needed = DerSize;
				Sig = new byte[DerSize];
				if (!SBUtils.__Global.EncodeDSASignature(R, S, ref Sig, ref DerSize))
					throw new EElPKCS11CryptoProviderError(88094, "Signing failed");
				Sig = SBUtils.__Global.CloneArray(Sig, 0, DerSize);
			}
			if (OutBuffer == null || OutSize < Needed || OutBuffer.Length - OutStartIndex < Sig.Length)
			{
				OutSize = Needed;
				return false;
			}
			SBUtils.__Global.SBMove(Sig, 0, OutBuffer, OutStartIndex, Sig.Length);
			OutSize = Sig.Length;
			return true;
		}

		/// <summary>
		/// Checks the signature given to VerifyInit against the collected hash (DigestInfo-prefixed
		/// for RSA where the context asks) on the token: C_VerifyInit + C_Verify with the key's
		/// mechanism. CKR_SIGNATURE_INVALID / _LEN_RANGE give SB_VR_INVALID_SIGNATURE.
		/// </summary>
		public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			CheckDriverAvailability();
			TElPKCS11CryptoContext Ctx = Context as TElPKCS11CryptoContext;
			if (Ctx == null)
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
			if (Ctx.FContextType != TSBPKCS11CryptoContextType.cctPublicKey)
				return SBCryptoProv.__Global.SB_VR_FAILURE;
			byte[] Source;
			if (Ctx.FInputIsHash)
				Source = SBUtils.__Global.CloneArray(Ctx.FSpool);
			else if (Ctx.FHashContext != null)
			{
				Source = SBUtils.__Global.CloneArray(Ctx.FHashContext.CryptoProvider.HashFinal(Ctx.FHashContext, null, null, null));
				Ctx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref Ctx.FHashContext);
			}
			else
				Source = SBUtils.__Global.EmptyArray();
			if (Ctx.FUseAlgorithmPrefix && Ctx.Algorithm != 29698 && Ctx.Algorithm != 29701 && Ctx.Algorithm != 29702)
				Source = AddAlgorithmPrefix(Ctx.GetUsedHashFunctionOID(), Source);
			TElPKCS11CryptoKey Key = Ctx.FKey as TElPKCS11CryptoKey;
			int Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Ctx.Algorithm, 0, 6, false);
			if (Index < 0 || Key == null)
				throw new EElPKCS11CryptoProviderError(88081, Ctx.Algorithm, "Unsupported algorithm ({0})", Ctx.Algorithm);
			byte[] Signature = Ctx.FSignature ?? SBUtils.__Global.EmptyArray();
			if (IsDERSignatureAlgorithm(Ctx.Algorithm))
			{
				Signature = Key.RawSignatureFromDER(Signature);
				if (Signature == null)
					return SBCryptoProv.__Global.SB_VR_INVALID_SIGNATURE;
			}
			SB_CK_MECHANISM Mech = new SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			try
			{
				Mech.mechanism = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].Mechanism;
				Mech.pParameter = SBDynStruct.__Global.NullPtr();
				Mech.ulParameterLen = 0;
				IntPtr MechPtr = Mech.GetPointer();
				uint Res;
				EnterCS();
				try
				{
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 48, SBPKCS11Base.__Global.PKCS11ProxyManager.C_VerifyInit(FModule.HLib, Key.FSessionHandle, MechPtr, Key.FHandle));
					byte[] Src = Source.Length > 0 ? Source : new byte[1];
					byte[] Sig = Signature.Length > 0 ? Signature : new byte[1];
					GCHandle SrcPin = GCHandle.Alloc(Src, GCHandleType.Pinned);
					GCHandle SigPin = GCHandle.Alloc(Sig, GCHandleType.Pinned);
					try
					{
						Res = SBPKCS11Base.__Global.PKCS11ProxyManager.C_Verify(FModule.HLib, Key.FSessionHandle,
							Marshal.UnsafeAddrOfPinnedArrayElement(Src, 0), (uint)Source.Length,
							Marshal.UnsafeAddrOfPinnedArrayElement(Sig, 0), (uint)Signature.Length);
					}
					finally
					{
						SrcPin.Free();
						SigPin.Free();
					}
				}
				finally
				{
					LeaveCS();
				}
				Size = 0;
				if (Res == C.CKR_OK)
					return SBCryptoProv.__Global.SB_VR_SUCCESS;
				if (Res == C.CKR_SIGNATURE_INVALID || Res == C.CKR_SIGNATURE_LEN_RANGE)
					return SBCryptoProv.__Global.SB_VR_INVALID_SIGNATURE;
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, 49, Res);
				return SBCryptoProv.__Global.SB_VR_FAILURE;
			}
			finally
			{
				object o = Mech;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}
	}
}
