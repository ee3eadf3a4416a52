/*
 * Wraps a symmetric key object from a crypto provider, keeping the key bytes, IV, algorithm and a
 * no-length-checks flag in FCryptoKey, with FProvider kept alongside it. The constructors pick a
 * provider: the one given, the key's own, or one chosen by a provider manager. They then create or
 * adopt a key and switch the no-length-checks property off. Password-based derivation goes through
 * MetaClass.Instance into DeriveKeyMaterialCore, which dispatches to bcrypt, scrypt, Argon2 or
 * PKCS#5 v2. Native CryptoAPI handles are freed by Reset, which both Destroy and the finalizer
 * call.
 */
using System;
using System.IO;

using SBUtils;
using SBTypes;
using SBCustomCrypto;
using SBCryptoProv;
using SBPKCS5;
namespace SBSymmetricCrypto
{
	/// <summary>
	/// 
	///  Holds the symmetric key material
	/// 
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSymmetricKeyMaterial : TElKeyMaterial
	{
		/// <summary>
		/// Native key handle; zero means none is held. Reset destroys it, and Assign copies the
		/// source's handle as is.
		/// </summary>
		internal IntPtr FWin32Handle;
		/// <summary>
		/// Native provider context. Reset releases it after the key handle, so the key is gone
		/// before its context.
		/// </summary>
		internal IntPtr FWin32Prov;

		/// <summary>
		/// The flag is not kept in a field. It is read back from the key object's property buffer
		/// on every call and converted to bool.
		/// </summary>
		internal bool GetNoLengthChecks()
		{
			bool output;
			output = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBUtils.__Global.EmptyArray()), false);
			return output;
		}

		internal void SetNoLengthChecks(bool Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		/// <summary>
		/// The value goes through CloneArray before it reaches the key. GetKey returns
		/// FCryptoKey.Value directly, without that step.
		/// </summary>
		internal void SetKey(byte[] Value)
		{
			FCryptoKey.Value = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetIV(byte[] Value)
		{
			FCryptoKey.IV = SBUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetKey()
		{
			byte[] output;
			output = FCryptoKey.Value;
			return output;
		}

		internal byte[] GetIV()
		{
			byte[] output;
			output = FCryptoKey.IV;
			return output;
		}

		/// <summary>
		/// Each handle is zeroed after release, so a second call (Destroy, then the finalizer)
		/// skips it.
		/// </summary>
		protected internal void Reset()
		{
			if (FWin32Handle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FWin32Handle);
				FWin32Handle = IntPtr.Zero;
			}

			if (FWin32Prov != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptReleaseContext(FWin32Prov, 0);
				FWin32Prov = IntPtr.Zero;
			}
		}

		protected internal override int GetBits()
		{
			int output;
			output = FCryptoKey.Bits;
			return output;
		}

		protected internal override int GetAlgorithm()
		{
			int output;
			output = FCryptoKey.Algorithm;
			return output;
		}

		protected internal override bool GetValid()
		{
			bool output;
			output = true;
			return output;
		}

		protected internal void SetAlgorithm(int Value)
		{
			FCryptoKey.ChangeAlgorithm(Value);
		}

		protected internal override bool GetExportable()
		{
			bool output;
			output = FCryptoKey.IsExportable;
			return output;
		}

		/// <summary>
		/// With no provider, the default manager chooses one for the fixed code 28706. The key is
		/// created under that same code.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(28706, 0);
			FCryptoKey = Prov.CreateKey(28706, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Adopts an existing key instead of creating one. A null Prov falls back to
		/// Key.CryptoProvider, so Key must be non-null here.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Manager is consulted only when Prov is null, and a null Manager becomes the default one.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(28706, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Manager is not read. The provider comes from Prov or, if that is null, from the key
		/// itself.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// The key is created for the given Algorithm. When Prov is null, the provider is still
		/// chosen by the fixed code 28706, not by Algorithm.
		/// </summary>
		public TElSymmetricKeyMaterial(int Algorithm, TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(28706, 0);
			FCryptoKey = Prov.CreateKey(Algorithm, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		public TElSymmetricKeyMaterial(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(Algorithm, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Native handles go first. The key is then handed back to its own CryptoProvider (not
		/// FProvider), and only then does base cleanup run.
		/// </summary>
		public override void Destroy()
		{
			{
				Reset();
				if (FCryptoKey != null)
					FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
				FProvider = null;
				base.Destroy();
			}
		}

		/// <summary>
		/// Frees only the native handles. Any exception is swallowed so it never leaves the
		/// finalizer.
		/// </summary>
		~TElSymmetricKeyMaterial()
		{
			try
			{
				Reset();
			}
			catch (Exception )
			{
			}
		}

		/// <summary>
		/// Rejects any other key material type. The current key is released through FProvider, and
		/// the source key is cloned through the source key's own provider. After this both objects
		/// share the same native handles.
		/// </summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElSymmetricKeyMaterial))
				throw new EElSymmetricCryptoError("Invalid key material type");
			FWin32Handle = (Source as TElSymmetricKeyMaterial).FWin32Handle;
			FWin32Prov = (Source as TElSymmetricKeyMaterial).FWin32Prov;
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElSymmetricKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElSymmetricKeyMaterial).FCryptoKey);
			FProvider = (Source as TElSymmetricKeyMaterial).FProvider;
		}

		public override void Generate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}

		/// <summary>
		/// Bits must be a multiple of 8. For example, 128 gives 16 random bytes. The result is set
		/// through the IV property, so it passes through SetIV.
		/// </summary>
		public virtual void GenerateIV(int Bits)
		{
			byte[] buf = null;
			if (Bits % 8 != 0)
				throw new EElSymmetricCryptoError("Invalid input block size");
			SBUtils.__Global.SetLength(ref buf, Bits >> 3);
			SBRandom.__Global.SBRndGenerate(buf, 0, Bits >> 3);
			IV = buf;
		}

		/// <summary>
		/// Chains to the string-salt overload with an empty salt string.
		/// </summary>
		public void DeriveKey(int Bits, string Password)
		{
			DeriveKey(Bits, Password, "");
		}

		/// <summary>
		/// The salt is UTF-8 encoded, and the temporary byte array is released once the key has
		/// been set.
		/// </summary>
		public void DeriveKey(int Bits, string Password, string Salt)
		{
			byte[] V = SBStrUtils.__Global.StrToUTF8(Salt);
			DeriveKey(Bits, Password, V);
			SBUtils.__Global.ReleaseArray(ref V);
		}

		/// <summary>
		/// Uses the global default iteration count.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt)
		{
			DeriveKey(Bits, Password, Salt, __Global.G_DefDeriveKeyIterations);
		}

		/// <summary>
		/// Always uses PKCS#5 v2 through MetaClass.Instance. The derived bytes are stored with
		/// SetKey and the intermediate array is released.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations)
		{
			byte[] Value = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TSBKeyDerivationAlgorithm.kdaPKCS5v2);
			SetKey(Value);
			SBUtils.__Global.ReleaseArray(ref Value);
		}

		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations, int HMACAlgorithm)
		{
			byte[] Value = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TSBKeyDerivationAlgorithm.kdaPKCS5v2, HMACAlgorithm);
			SetKey(Value);
			SBUtils.__Global.ReleaseArray(ref Value);
		}

		/// <summary>
		/// The static entry points pass MetaClass.Instance as Meta.
		/// </summary>
		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
		{
			return DeriveKeyMaterialCore(TElSymmetricKeyMaterial.MetaClass.Instance, Bits, Password, Salt, Iterations, Algorithm);
		}

		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
		{
			return DeriveKeyMaterialCore(TElSymmetricKeyMaterial.MetaClass.Instance, Bits, Password, Salt, Iterations, Algorithm, HMACAlgorithm);
		}

		/// <summary>
		/// Forwards the byte range to the key's ImportSecret.
		/// </summary>
		public virtual void Load(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		public virtual void Save(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// The first Save, with an empty buffer, is used to learn sz. The array is then sized to
		/// sz, the second Save fills it, and exactly sz bytes are written.
		/// </summary>
		public override void Save(Stream Stream)
		{
			byte[] ms = null;
			int sz = 0;
			Save(ref ms, 0, ref sz);
			SBUtils.__Global.SetLength(ref ms, sz);
			Save(ref ms, 0, ref sz);
			Stream.Write(ms, 0, sz);
			SBUtils.__Global.ReleaseArray(ref ms);
		}

		public bool ImportEncryptedSymmetricKeyWin32(byte[] EncryptedKey, int SymAlgorithm, int PKAlgorithm, byte[] SymAlgParams, IntPtr hProv, IntPtr hUserKey)
		{
			bool output;
			output = false;
			return output;
		}

		public override void Persistentiate()
		{
			FCryptoKey.Persistentiate(null);
		}

		/// <summary>
		/// Performs a deep copy of a symmetric key material object.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial output;
			// The new object creates its own key from the same provider. Assign then releases that
			// key and replaces it with a clone of this one.
			output = new TElSymmetricKeyMaterial(FProvider);
			output.Assign(this);
			return output;
		}

		/// <summary>
		/// Reads return the key's own array. Writes go through SetKey.
		/// </summary>
		public byte[] Key
		{
			get
			{
				return GetKey();
			}
			set
			{
				SetKey(value);
			}
		}

		public byte[] IV
		{
			get
			{
				return GetIV();
			}
			set
			{
				SetIV(value);
			}
		}

		public int Algorithm
		{
			get
			{
				return GetAlgorithm();
			}
			set
			{
				SetAlgorithm(value);
			}
		}

		/// <summary>
		/// Stored as a key property rather than a field. Every constructor starts it at false.
		/// </summary>
		public bool NoLengthChecks
		{
			get
			{
				return GetNoLengthChecks();
			}
			set
			{
				SetNoLengthChecks(value);
			}
		}

		public virtual TElSymmetricKeyMaterial.MetaClass GetMetaClass()
		{
			return TElSymmetricKeyMaterial.MetaClass.Instance;
		}

		/// <summary>
		/// Without an HMAC argument, this forwards to the instance's six-argument DeriveKeyMaterial
		/// with HMAC code 29441. That call lands in the overload below. Meta is not read.
		/// </summary>
		public static byte[] DeriveKeyMaterialCore(MetaClass Meta, int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
		{
			byte[] output;
			byte[] ms = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, Algorithm, 29441);
			output = ms;
			return output;
		}

		/// <summary>
		/// Dispatches on Algorithm. A value matching no case leaves output at its default, so null
		/// is returned.
		/// </summary>
		public static byte[] DeriveKeyMaterialCore(MetaClass Meta, int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
		{
			byte[] output = default(byte[]);
			switch (Algorithm)
			{
				case TSBKeyDerivationAlgorithm.kdaBCrypt:
					// The output is capped at 192 bits. Iterations is passed as the first argument
					// of EncryptRaw. For example, Bits 128 gives BCryptKeyLen 16, and a longer
					// result is cut to its first 16 bytes.
					if (Bits > 192)
						throw new SBBCrypt.EElBCryptException("BCrypt key derivation function output length is limited to 192 bits");
					byte[] Pass = SBStrUtils.__Global.StrToUTF8(Password);
					output = SBBCrypt.TElBCrypt.EncryptRaw(Iterations, Pass, Salt);
					SBUtils.__Global.ReleaseArray(ref Pass);
					int BCryptKeyLen = Bits / 8;
					if (BCryptKeyLen < (output == null ? 0 : output.Length))
						output = SBStrUtils.__Global.SBCopy(output, 0, BCryptKeyLen);
					break;
				case TSBKeyDerivationAlgorithm.kdaSCrypt:
					// Iterations is passed as the cost argument with the fixed values 8 and 1.
					// Bits/8 sets the output length, rounding down: 256 gives 32 bytes, 100 gives
					// 12.
					output = SBScrypt.__Global.scrypt(Password, Salt, (ulong)(long)(Iterations), 8, 1, (uint)((long)(Bits) / 8L));
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2d:
					Pass = SBStrUtils.__Global.StrToUTF8(Password);
					// Iterations, the global memory cost and the global parallelism are passed
					// through. Bits/8 is the output length. The variant argument is 0 here, 1 for
					// kdaArgon2i and 2 for kdaArgon2id. The UTF-8 password bytes are released
					// right after.
					output = SBArgon2.__Global.Argon2Hash((uint)(Iterations), (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), Pass, Salt, (uint)((long)(Bits) / 8L), 0u, 19u);
					SBUtils.__Global.ReleaseArray(ref Pass);
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2i:
					Pass = SBStrUtils.__Global.StrToUTF8(Password);
					output = SBArgon2.__Global.Argon2Hash((uint)(Iterations), (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), Pass, Salt, (uint)((long)(Bits) / 8L), 1u, 19u);
					SBUtils.__Global.ReleaseArray(ref Pass);
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2id:
					Pass = SBStrUtils.__Global.StrToUTF8(Password);
					output = SBArgon2.__Global.Argon2Hash((uint)(Iterations), (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), Pass, Salt, (uint)((long)(Bits) / 8L), 2u, 19u);
					SBUtils.__Global.ReleaseArray(ref Pass);
					break;
				case TSBKeyDerivationAlgorithm.kdaPKCS5v2:
					// HMACAlgorithm becomes the pseudo-random function. The finally block frees
					// PBE even when DeriveKey throws.
					TElPKCS5PBE PBE = new TElPKCS5PBE(28677, 28932, true);
					try
					{
						PBE.Salt = Salt;
						PBE.IterationCount = Iterations;
						PBE.PseudoRandomFunction = HMACAlgorithm;
						output = PBE.DeriveKey(Password, Bits);
					}
					finally
					{
						object FreeTempVarPBE = PBE;
						SBUtils.__Global.FreeAndNil(ref FreeTempVarPBE);
						PBE = (TElPKCS5PBE)(FreeTempVarPBE);
					}
					break;
			}

			return output;
		}

		/// <summary>
		/// A factory whose virtual methods mirror each constructor and the derivation entry points.
		/// Its constructor is protected, so it is reached through Instance or through subclasses.
		/// </summary>
		public class MetaClass
		{
			/// <summary>
			/// The single shared instance used by the instance DeriveKey overloads, the static
			/// DeriveKeyMaterial methods and GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();
			public virtual Type ActualType()
			{
				return typeof(TElSymmetricKeyMaterial);
			}

			public virtual object @new(TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Prov);
			}

			public virtual object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Prov);
			}

			public virtual object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Manager, Prov);
			}

			public virtual object @new(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Manager, Prov);
			}

			public virtual object @new(int Algorithm, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Prov);
			}

			public virtual object @new(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Manager, Prov);
			}

			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
			{
				return DeriveKeyMaterialCore(this, Bits, Password, Salt, Iterations, Algorithm);
			}

			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
			{
				return DeriveKeyMaterialCore(this, Bits, Password, Salt, Iterations, Algorithm, HMACAlgorithm);
			}

			protected MetaClass()
			{
			}
			static MetaClass()
			{
			}
		}
	}
}
