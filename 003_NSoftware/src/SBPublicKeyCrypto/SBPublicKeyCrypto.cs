/*
 * Two public-key material classes are defined here, one for ElGamal and one for SRP, each with a
 * singleton metaclass that creates instances through the matching constructors. The ElGamal class
 * holds a provider key in FCryptoKey and keeps no values of its own. P, G, Y and X are read and
 * written as byte-array key properties, and loading, saving, XML and comparison all go through
 * those properties or the key's export calls. The SRP class keeps its state in the FSRPContext
 * structure instead. It stores each value as a big integer, converts it to bytes on every read,
 * and calls the SRP routines to fill or prepare the context after the load methods have stored raw
 * values.
 */
using System;
using SBTypes;
using SBUtils;
using SBMath;
using SBCustomCrypto;
using SBCryptoProv;
using SBSRP;


namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElElGamalKeyMaterial : TElPublicKeyMaterial
	{

		#region Auxiliary routines

		/// <summary>
		/// Each constructor calls this first, so the store format is raw before any key is
		/// attached.
		/// </summary>
		protected internal void Reset()
		{
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}


		#endregion

		public TElElGamalKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			Reset();
			// The key comes from the provider during construction, so the getters, setters and
			// load methods below have a key object to write into.
			FCryptoKey = FProvider.CreateKey(29699, 0, (TElCPParameters)null);
		}

		public TElElGamalKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			Reset();
			FCryptoKey = FProvider.CreateKey(29699, 0, (TElCPParameters)null);
		}

		/// <summary>
		/// This constructor wraps an existing key instead of creating one. When Prov is null, the
		/// key's own provider is adopted, so Key must not be null in that case.
		/// </summary>
		public TElElGamalKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			Reset();
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected internal override void InternalGenerate(int Bits)
		{
			TSBProgressFunc hSBProgressFunc;
			if (FWorkingThread != null)
				hSBProgressFunc = new TSBProgressFunc((FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler);
			else
				hSBProgressFunc = null;
			// Generation is delegated entirely to the key. Only the bit size is passed and the
			// other arguments are null.
			FCryptoKey.Generate(Bits, null, null, null);
		}

		protected internal override bool GetValid()
		{
			bool Result = FCryptoKey.IsValid;
			return Result;
		}

		protected internal override int GetBits()
		{
			int Result = FCryptoKey.Bits;
			return Result;
		}

		protected internal byte[] GetP()
		{
			// The getters return whatever byte array the key holds for each property, with no
			// conversion or validation at this level.
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
			return Result;
		}

		protected internal byte[] GetG()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
			return Result;
		}

		protected internal byte[] GetY()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, null);
			return Result;
		}

		protected internal byte[] GetX()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, null);
			return Result;
		}

		protected internal void SetP(byte[] Value)
		{
			// The setters write straight into the key. No check ties P, G, Y and X together, so a
			// partial update can leave them inconsistent.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, Value);
		}

		protected internal void SetG(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, Value);
		}

		protected internal void SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, Value);
		}

		protected internal void SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, Value);
		}

		public byte[] P
		{
			get
			{
				byte[] Result = GetP();
				return Result;
			}
			set
			{
				SetP(value);
			}
		}

		public byte[] G
		{
			get
			{
				byte[] Result = GetG();
				return Result;
			}
			set
			{
				SetG(value);
			}
		}

		public byte[] Y
		{
			get
			{
				byte[] Result = GetY();
				return Result;
			}
			set
			{
				SetY(value);
			}
		}

		public byte[] X
		{
			get
			{
				byte[] Result = GetX();
				return Result;
			}
			set
			{
				SetX(value);
			}
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// The type check runs before anything is released, so a wrong source type throws and
			// leaves the current key intact.
			if (!(Source is TElElGamalKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			// The current key is released through this object's provider, and the source key is
			// then cloned by the source key's own provider. After that, the provider and manager
			// are taken from the source, so this object ends up bound to the source's provider
			// rather than its original one.
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = ((TElElGamalKeyMaterial)Source).FCryptoKey.CryptoProvider.CloneKey(((TElElGamalKeyMaterial)Source).FCryptoKey);
			FProvider = ((TElElGamalKeyMaterial)Source).FProvider;
			FProviderManager = ((TElElGamalKeyMaterial)Source).FProviderManager;
		}

		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Result;
			// The new instance creates its own key in its constructor, and Assign then releases
			// that key and replaces it with a clone of this one.
			Result = new TElElGamalKeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		public void LoadPublic(byte[] P, int PIndex, int PSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize)
		{
			// Only the requested slices are copied. For example, PIndex 2 and PSize 128 store
			// bytes 2 through 129 of P.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			// X is overwritten with an empty array, so a secret value from an earlier LoadSecret
			// does not survive a public load.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
		}

		public void LoadSecret(byte[] P, int PIndex, int PSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize, byte[] X, int XIndex, int XSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.CloneArray(X, XIndex, XSize));
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			int KSize;
			byte[] BK;
			byte[] Tmp;
			BK = null;
			Tmp = null;
			KSize = 0;
			// The first export passes a null buffer and size 0 to learn the required length. The
			// second export fills a buffer of that length, and the result is trimmed to the length
			// actually written.
			FCryptoKey.ExportPublic(ref BK, 0, ref KSize, null);
			SBUtils.__Global.SetLength(ref Tmp, KSize);
			FCryptoKey.ExportPublic(ref Tmp, 0, ref KSize, null);
			SBUtils.__Global.SetLength(ref Tmp, KSize);
			// Caller protocol: Size 0 only asks for the length, and nothing is copied. A nonzero
			// Size below the required length throws. Otherwise the bytes are copied at Index and
			// Size becomes the real length. For example, with a 300-byte export, Size 0 returns
			// 300, Size 512 copies 300 bytes and sets Size to 300, and Size 200 throws.
			if (Size == 0)
				Size = Tmp == null ? 0 : Tmp.Length;
			else if (Size < ((Tmp == null) ? 0 : Tmp.Length))
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			else
			{
				Size = (Tmp == null) ? 0 : Tmp.Length;
				SBUtils.__Global.SBMove(Tmp, 0, Buffer, Index, Size);
			}
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			int KSize;
			byte[] BK;
			byte[] Tmp;
			BK = null;
			Tmp = null;
			KSize = 0;
			// This uses the same two-step export and the same size protocol as SavePublic, but
			// goes through ExportSecret.
			FCryptoKey.ExportSecret(ref BK, 0, ref KSize, null);
			SBUtils.__Global.SetLength(ref Tmp, KSize);
			FCryptoKey.ExportSecret(ref Tmp, 0, ref KSize, null);
			SBUtils.__Global.SetLength(ref Tmp, KSize);
			if (Size == 0)
				Size = Tmp == null ? 0 : Tmp.Length;
			else if (Size < ((Tmp == null) ? 0 : Tmp.Length))
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			else
			{
				Size = (Tmp == null) ? 0 : Tmp.Length;
				SBUtils.__Global.SBMove(Tmp, 0, Buffer, Index, Size);
			}
		}

		public override void LoadFromXML(string Str)
		{
			// Clear runs first, so a failed parse leaves the material cleared rather than holding
			// the old key.
			Clear();
			byte[][] ValArray = __Global.ParseXmlString(Str, "ElGamalKeyValue", __Global.xmlElGamalParamNames);
			// The parser must return exactly six entries. Judging by the LoadSecret argument
			// order, entries 0 to 3 are P, G, Y and X.
			if (((ValArray == null)? 0 : ValArray.Length) != 6)
				throw new EElPublicKeyCryptoError("Invalid XML string");
			// Entries 4 and 5 act as fallbacks and are used only when the G or Y entry is empty.
			if (ValArray[1] == null || ValArray[1].Length == 0)
				ValArray[1] = ValArray[4];
			if (ValArray[2] == null || ValArray[2].Length == 0)
				ValArray[2] = ValArray[5];
			// P, G and Y are all required. X is optional, and its presence alone decides whether a
			// secret or a public key is loaded.
			if (ValArray[0] == null || ValArray[0].Length == 0 || ValArray[1] == null || ValArray[1].Length == 0 || ValArray[2] == null || ValArray[2].Length == 0)
				throw new EElPublicKeyCryptoError("Invalid XML string");
			if (ValArray[3] != null && ValArray[3].Length > 0)
				LoadSecret(ValArray[0], 0, ValArray[0].Length, ValArray[1], 0, ValArray[1].Length, ValArray[2], 0, ValArray[2].Length, ValArray[3], 0, ValArray[3].Length);
			else
				LoadPublic(ValArray[0], 0, ValArray[0].Length, ValArray[1], 0, ValArray[1].Length, ValArray[2], 0, ValArray[2].Length);
		}

		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string Result = "";
			// X is written only when it is requested and SecretKey is true. A request for the
			// private key on a public-only key falls through to the public form, and with neither
			// flag the result is an empty string. Values are written in Base64.
			if (IncludePrivateKey && SecretKey)
				Result = string.Format("<ElGamalKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y><X>{3}</X></ElGamalKeyValue>", __Global.ConvertToBase64String(P), __Global.ConvertToBase64String(G), __Global.ConvertToBase64String(Y), __Global.ConvertToBase64String(X));
			else if (PublicKey)
				Result = string.Format("<ElGamalKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y></ElGamalKeyValue>", __Global.ConvertToBase64String(P), __Global.ConvertToBase64String(G), __Global.ConvertToBase64String(Y));
			return Result;
		}

		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] Bts;
			byte[] Bts2;
			bool Result;
			Bts = null;
			Bts2 = null;
			Result = false;
			SBUtils.__Global.SetLength(ref Bts, 0);
			SBUtils.__Global.SetLength(ref Bts2, 0);
			// A non-ElGamal source, or a mismatch in the public flag, returns false immediately.
			if (!(Source is TElElGamalKeyMaterial))
				return Result;
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return Result;
			// When both keys are secret and the caller did not limit the check to public parts,
			// the key's own comparison decides.
			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				Result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return Result;
			}
			// Otherwise G, P and Y are compared in turn. Each must have the same length and the
			// same bytes, and once Result is false the later comparisons are skipped by
			// short-circuiting.
			Result = true;
			Bts = ((TElElGamalKeyMaterial)Source).GetG();
			Bts2 = GetG();
			Result = Result && (Bts != null ? Bts.Length : 0) == (Bts2 != null ? Bts2.Length : 0) && SBUtils.__Global.CompareMem(Bts2, 0, Bts, 0, Bts2 == null ? 0 : Bts2.Length);
			Bts = ((TElElGamalKeyMaterial)Source).GetP();
			Bts2 = GetP();
			Result = Result && (Bts != null ? Bts.Length : 0) == (Bts2 != null ? Bts2.Length : 0) && SBUtils.__Global.CompareMem(Bts2, 0, Bts, 0, Bts2 == null ? 0 : Bts2.Length);
			Bts = ((TElElGamalKeyMaterial)Source).GetY();
			Bts2 = GetY();
			Result = Result && (Bts != null ? Bts.Length : 0) == (Bts2 != null ? Bts2.Length : 0) && SBUtils.__Global.CompareMem(Bts2, 0, Bts, 0, Bts2 == null ? 0 : Bts2.Length);
			SBUtils.__Global.ReleaseArrays(ref Bts, ref Bts2);
			return Result;
		}

		public override bool Matches(TElKeyMaterial Source)
		{
			bool Result;
			// Matching is delegated to the key and is attempted only for ElGamal sources.
			if (Source is TElElGamalKeyMaterial)
				Result = CryptoKey.Matches(Source.CryptoKey, null);
			else
				Result = false;
			return Result;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElElGamalKeyMaterial.MetaClass.Instance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass() : base()
			{}
			
			static MetaClass()
			{
				Instance = new TElElGamalKeyMaterial.MetaClass();
			}


			public override Type ActualType()
			{ 
				return typeof(TElElGamalKeyMaterial);
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElElGamalKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElElGamalKeyMaterial(Manager, Prov);
			}

			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElElGamalKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElElGamalKeyMaterial();
			}
		}
	}

	
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSRPKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// This is the SRP state. Every value except the salt is held as a big integer and
		/// converted to bytes when read.
		/// </summary>
		protected internal SBSRP.TSRPContext FSRPContext;

		protected internal byte[] GetSalt()
		{
			byte[] Result = FSRPContext.Salt; 
			return Result;
		}

		protected internal byte[] GetN()
		{
			// LIntToBytes runs on every read, so the getters reflect the context at the moment of
			// the call.
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.N);
			return Result;
		}

		protected internal byte[] GetG()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.G);
			return Result;
		}

		protected internal byte[] GetX()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.X);
			return Result;
		}

		protected internal byte[] GetA()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.A);
			return Result;
		}

		protected internal byte[] GetK()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.K);
			return Result;
		}

		protected internal byte[] GetA_small()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.A_Small);
			return Result;
		}

		protected internal byte[] GetB()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.B);
			return Result;
		}

		protected internal byte[] GetB_small()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.B_Small);
			return Result;
		}

		protected internal byte[] GetV()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.V);	
			return Result;
		}

		protected internal byte[] GetU()
		{
			byte[] Result = SBSRP.__Global.LIntToBytes(FSRPContext.U);	
			return Result;
		}

		protected internal byte[] GetS()
		{
			byte[] Result;
			// S is converted with SrpLIntToBytesImplicit rather than LIntToBytes like the other
			// values, and Assign reads it back through that same conversion.
			Result = SBSRP.__Global.SrpLIntToBytesImplicit(FSRPContext.S);
			return Result;
		}

		public TElSRPKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			// The context is initialised before any loader or getter touches it.
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}


		public TElSRPKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}

		public TElSRPKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			SBSRP.__Global.SrpInitContext(ref FSRPContext);
		}

		public override void Destroy()
		{
			// The SRP context is torn down before the base class is destroyed.
			SBSRP.__Global.SrpDestroyContext(ref FSRPContext);
			base.Destroy();
		}

		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElSRPKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			TElSRPKeyMaterial SrcSRP = Source as TElSRPKeyMaterial;

			// Each value is read from the source in byte form and loaded back into this context's
			// big integer. The salt is cloned so the two objects do not share one array.
			SBSRP.__Global.LInitBytes(FSRPContext.N, SrcSRP.N);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(SrcSRP.Salt);
			SBSRP.__Global.LInitBytes(FSRPContext.G, SrcSRP.G);

			SBSRP.__Global.LInitBytes(FSRPContext.X, SrcSRP.X);
			SBSRP.__Global.LInitBytes(FSRPContext.A, SrcSRP.A);
			SBSRP.__Global.LInitBytes(FSRPContext.K, SrcSRP.K);
			SBSRP.__Global.LInitBytes(FSRPContext.A_Small, SrcSRP.A_small);
			SBSRP.__Global.LInitBytes(FSRPContext.B, SrcSRP.B);
			SBSRP.__Global.LInitBytes(FSRPContext.B_Small, SrcSRP.B_small);
			SBSRP.__Global.LInitBytes(FSRPContext.V, SrcSRP.V);
			SBSRP.__Global.LInitBytes(FSRPContext.U, SrcSRP.U);
			SBSRP.__Global.LInitBytes(FSRPContext.S, SrcSRP.S);

			// The context is marked initialised once all values are copied, without running any
			// SRP setup routine.
			FSRPContext.Initialized = true;
		}

		// Load public parameters: <n>,<g>,<s>,<v>
		public bool LoadPublic(byte[] N, byte[] G, byte[] Salt, byte[] V)
		{
			// N, salt, G and V are stored first, because SrpServerInit is then run on the context
			// holding them. The method returns true whatever the outcome.
			SBSRP.__Global.LInitBytes(FSRPContext.N, N);
			FSRPContext.Salt = SBUtils.__Global.CloneArray(Salt);
			SBSRP.__Global.LInitBytes(FSRPContext.G, G);
			SBSRP.__Global.LInitBytes(FSRPContext.V, V);
			
			SBSRP.__Global.SrpServerInit(ref FSRPContext);
			bool Result = true;
			return Result;
		}

		public bool LoadPublic(byte[] Buffer)
		{
			bool Result = default(bool);
			return Result;
		}

		public void LoadPublicValues(byte[] N, byte[] g, byte[] s, byte[] B)
		{
			// A null array is passed with length 0. This method sets B rather than V and runs no
			// SRP setup afterwards.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.N, N, (N == null) ? 0 : N.Length);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.G, g, (g == null) ? 0 : g.Length);

			FSRPContext.Salt = SBUtils.__Global.CloneArray(s);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.B, B, (B == null) ? 0 : B.Length);
		}

		public void LoadVerifier(byte[] N, byte[] g, byte[] s, byte[] V)
		{
			// The verifier is loaded the same way as in LoadPublic, but without the SrpServerInit
			// call, so the context holds only the stored values.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.N, N, (N == null) ? 0 : N.Length);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.G, g, (g == null) ? 0 : g.Length);

			FSRPContext.Salt = SBUtils.__Global.CloneArray(s);
			SBUtils.__Global.PointerToLInt(ref FSRPContext.V, V, (V == null) ? 0 : V.Length);
		}

		public void LoadClientPublicValue(byte[] A)
		{
			// Only A is replaced, and the rest of the context is left as it was.
			SBUtils.__Global.PointerToLInt(ref FSRPContext.A, A, (A == null) ? 0 : A.Length);
		}


		public void PrepareServerKeyParam()
		{
			// This runs the TLS server preparation step on whatever the context currently holds,
			// so the values it reads must already be loaded.
			SBSRP.__Global.SrpPrepareServerPreKeyTLS(ref FSRPContext);
		}

		/// <summary>
		/// All SRP values are exposed read-only, and changes go through the load methods or Assign.
		/// </summary>
		public byte[] Salt
		{
			get
			{
				byte[] Result = GetSalt();
				return Result;
			}
		}

		public byte[] N
		{
			get
			{
				byte[] Result = GetN();
				return Result;
			}
		}

		public byte[] G
		{
			get
			{
				byte[] Result = GetG();
				return Result;
			}
		}

		public byte[] X
		{
			get
			{
				byte[] Result = GetX();
				return Result;
			}
		}

		public byte[] A
		{
			get
			{
				byte[] Result = GetA();
				return Result;
			}
		}

		public byte[] K
		{
			get
			{
				byte[] Result = GetK();
				return Result;
			}
		}

		public byte[] A_small
		{
			get
			{
				byte[] Result = GetA_small();
				return Result;
			}
		}

		public byte[] B
		{
			get
			{
				byte[] Result = GetB();
				return Result;
			}
		}

		public byte[] B_small
		{
			get
			{
				byte[] Result = GetB_small();
				return Result;
			}
		}

		public byte[] V
		{
			get
			{
				byte[] Result = GetV();
				return Result;
			}
		}

		public byte[] U
		{
			get
			{
				byte[] Result = GetU();
				return Result;
			}

		}

		public byte[] S
		{
			get
			{
				byte[] Result = GetS();
				return Result;
			}
		}

		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Result;
			// The copy is made the same way as in the ElGamal class: a new instance on the same
			// provider, then Assign copies every value into its context.
			Result = new TElSRPKeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElSRPKeyMaterial.MetaClass.Instance;
		}

		/// <summary>
		/// This is the same singleton factory pattern as the ElGamal metaclass, here producing SRP
		/// key material.
		/// </summary>
		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass() : base()
			{}
			
			static MetaClass()
			{
				Instance = new TElSRPKeyMaterial.MetaClass();
			}

			public override Type ActualType()
			{ 
				return typeof(TElSRPKeyMaterial);
			}

			public override object @new(TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Prov);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Manager, Prov);
			}

			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElSRPKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElSRPKeyMaterial();
			}
		}
	}
}
