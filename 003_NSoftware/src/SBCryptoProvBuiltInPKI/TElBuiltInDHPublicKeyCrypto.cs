/*
 * Provides a Diffie-Hellman engine inside the built-in provider's public-key framework. Here
 * "encryption" and "decryption" are the two modular-power steps of the exchange, not ciphers. Key
 * material is set first and must be of the one accepted algorithm. An Init call checks the key
 * kind and empties the spool, Update calls append input bytes to it, and Final computes one
 * big-integer power and passes the result to WriteToOutput. EncryptFinal works from the key's
 * DH_G, DH_X and DH_P properties, DecryptFinal from DH_PEER_Y, DH_X and DH_P, and spooled input,
 * when present, replaces DH_X as the exponent.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBMath;
using SBUtils;
namespace SBCryptoProvBuiltInPKI
{
	public class TElBuiltInDHPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Collects input bytes between an Init call and the matching Final. Each Update appends to
		/// it, Init and Reset empty it, and Destroy releases it. If it is empty at Final, the key's
		/// own DH_X is the exponent.
		/// </summary>
		private byte[] FSpool;

		/// <summary>
		/// Reporting encryption support lets the exchange run through the Encrypt and Decrypt
		/// calls; signing is refused here and again in EstimateOutputSize.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool result = default(bool);
			result = true;
			return result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool result = default(bool);
			result = false;
			return result;
		}

		/// <summary>
		/// Material of any other algorithm raises error 88070 before assignment, so the previously
		/// stored material stays in place.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != 29703)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			FKeyMaterial = Material;
		}

		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			bool result = default(bool);
			result = IsAlgorithmSupported(TElBuiltInDHPublicKeyCrypto.MetaClass.Instance, Alg);
			return result;
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			bool result = default(bool);
			result = IsAlgorithmSupported(TElBuiltInDHPublicKeyCrypto.MetaClass.Instance, OID);
			return result;
		}

		protected internal static string GetName()
		{
			string result = default(string);
			result = GetName(TElBuiltInDHPublicKeyCrypto.MetaClass.Instance);
			return result;
		}

		protected internal static string GetDescription()
		{
			string result = default(string);
			result = GetDescription(TElBuiltInDHPublicKeyCrypto.MetaClass.Instance);
			return result;
		}

		/// <summary>
		/// True for exactly one algorithm code, the same one SetKeyMaterial and EstimateOutputSize
		/// check; _Self is not consulted.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _Self, int Alg)
		{
			bool result = default(bool);
			result = Alg == 29703;
			return result;
		}

		/// <summary>
		/// No OID is recognised, so an OID lookup never selects this class.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _Self, byte[] OID)
		{
			bool result = default(bool);
			result = false;
			return result;
		}

		protected internal static string GetName(TElBuiltInPublicKeyCrypto.MetaClass _Self)
		{
			string result = default(string);
			result = "DH";
			return result;
		}

		protected internal static string GetDescription(TElBuiltInPublicKeyCrypto.MetaClass _Self)
		{
			string result = default(string);
			result = "Implements Diffie-Hellman key exchange algorithm";
			return result;
		}


		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			public static readonly TElBuiltInDHPublicKeyCrypto.MetaClass Instance = new TElBuiltInDHPublicKeyCrypto.MetaClass();

			protected MetaClass() {}

			public override Type ActualType()
			{
				Type result = default(Type);
				result = typeof(TElBuiltInDHPublicKeyCrypto);
				return result;
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				bool result = default(bool);
				result = TElBuiltInDHPublicKeyCrypto.IsAlgorithmSupported(this, Alg);
				return result;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool result = default(bool);
				result = TElBuiltInDHPublicKeyCrypto.IsAlgorithmSupported(this, OID);
				return result;
			}

			protected internal override string GetName()
			{
				string result = default(string);
				result = TElBuiltInDHPublicKeyCrypto.GetName(this);
				return result;
			}

			protected internal override string GetDescription()
			{
				string result = default(string);
				result = TElBuiltInDHPublicKeyCrypto.GetDescription(this);
				return result;
			}

			public override object @new(byte[] OID)
			{
				object result = default(object);
				result = new TElBuiltInDHPublicKeyCrypto(OID);
				return result;
			}

			public override object @new(int Alg)
			{
				object result = default(object);
				result = new TElBuiltInDHPublicKeyCrypto(Alg);
				return result;
			}

			public override object @new()
			{
				object result = default(object);
				result = new TElBuiltInDHPublicKeyCrypto();
				return result;
			}
		}


		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}


		/// <summary>
		/// Clearing the spool after the base reset keeps a reused object from carrying old bytes
		/// into its next operation.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}


		public TElBuiltInDHPublicKeyCrypto(byte[] OID) {}
		public TElBuiltInDHPublicKeyCrypto(int Alg) {}
		public TElBuiltInDHPublicKeyCrypto() : base() {}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSpool);
			base.Destroy();
		}


		/// <summary>
		/// A null or non-public key raises 88070. Emptying the spool stops bytes left from an
		/// earlier operation from becoming the exponent.
		/// </summary>
		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			if (!FKeyMaterial.IsPublic)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}


		/// <summary>
		/// Appends Size bytes from Buffer at Index to the end of FSpool, treating a null spool as
		/// length zero. For example, a 3-byte spool plus Size 5 grows to 8 bytes, with the new
		/// bytes at offset 3.
		/// </summary>
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int I = 0;
			if (FSpool != null)
			{
				I = FSpool.Length;
			}
			else
			{
				I = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, I + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, I, Size);
		}


		/// <summary>
		/// Computes DH_G raised to an exponent modulo DH_P, the public value of the exchange, and
		/// writes it out. The exponent is the spooled bytes if there are any, otherwise the key's
		/// DH_X.
		/// </summary>
		public override void EncryptFinal()
		{
			SBMath.TLInt B = default(SBMath.TLInt);
			SBMath.TLInt C = default(SBMath.TLInt);
			SBMath.TLInt D = default(SBMath.TLInt);
			SBMath.TLInt E = default(SBMath.TLInt);
			byte[] R = default(byte[]);
			int S = 0;
			byte[] V = default(byte[]);
			byte[] G = null;
			byte[] H = null;
			byte[] K = null;
			// The inner finally frees the four big integers and the outer one releases the byte
			// arrays, so both are cleaned up even if a property read or the power step throws.
			try
			{
				SBUtils.__Global.SetLength(ref V, 0);
				SBMath.__Global.LCreate(out B);
				SBMath.__Global.LCreate(out C);
				SBMath.__Global.LCreate(out D);
				SBMath.__Global.LCreate(out E);
				try
				{
					// Each property read passes an empty array as the default for an absent
					// property, and the null checks on the conversions below pass length zero when
					// a result is null.
					G = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, SBUtils.__Global.EmptyArray());
					H = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X, SBUtils.__Global.EmptyArray());
					K = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.EmptyArray());
					SBUtils.__Global.PointerToLInt(ref B, G, G != null ? G.Length : 0);
					// Caller-supplied input takes priority as the exponent; only an empty spool
					// falls back to DH_X.
					if (FSpool != null && FSpool.Length != 0)
					{
						SBUtils.__Global.PointerToLInt(ref C, FSpool, FSpool != null ? FSpool.Length : 0);
					}
					else
					{
						SBUtils.__Global.PointerToLInt(ref C, H, H != null ? H.Length : 0);
					}
					SBUtils.__Global.PointerToLInt(ref D, K, K != null ? K.Length : 0);
					SBMath.__Global.LMModPower(B, C, D, ref E, null, null, false);
					// R gets four bytes per word of E, so a 64-word result gives a 256-byte
					// buffer. S starts as that capacity and is passed by reference, and the value
					// it holds afterwards is the length handed to WriteToOutput.
					R = new byte[E.Length * 4];
					S = E.Length * 4;
					SBUtils.__Global.LIntToPointer(E, ref R, ref S);
					WriteToOutput(R, 0, S);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref B);
					SBMath.__Global.LDestroy(ref C);
					SBMath.__Global.LDestroy(ref D);
					SBMath.__Global.LDestroy(ref E);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref V);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref H);
				SBUtils.__Global.ReleaseArray(ref K);
			}
		}


		/// <summary>
		/// The shared value needs the private exponent, so a null or non-secret key raises 88070.
		/// The spool is emptied as in EncryptInit.
		/// </summary>
		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			if (!FKeyMaterial.IsSecret)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}


		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int I = 0;
			if (FSpool != null)
			{
				I = FSpool.Length;
			}
			else
			{
				I = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, I + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, I, Size);
		}


		/// <summary>
		/// Computes DH_PEER_Y raised to an exponent modulo DH_P, the shared value, and writes it
		/// out. The exponent comes from the spool or DH_X, chosen as in EncryptFinal.
		/// </summary>
		public override void DecryptFinal()
		{
			SBMath.TLInt B = default(SBMath.TLInt);
			SBMath.TLInt C = default(SBMath.TLInt);
			SBMath.TLInt D = default(SBMath.TLInt);
			SBMath.TLInt E = default(SBMath.TLInt);
			byte[] R = default(byte[]);
			int S = 0;
			byte[] V = default(byte[]);
			byte[] G = null;
			byte[] H = null;
			byte[] Z = null;
			try
			{
				SBUtils.__Global.SetLength(ref V, 0);
				SBMath.__Global.LCreate(out B);
				SBMath.__Global.LCreate(out C);
				SBMath.__Global.LCreate(out D);
				SBMath.__Global.LCreate(out E);
				try
				{
					// In this method G holds DH_P, the modulus, and H holds the peer's public
					// value. DH_X is read into Z only when the spool is empty.
					G = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.EmptyArray());
					H = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, SBUtils.__Global.EmptyArray());
					SBUtils.__Global.PointerToLInt(ref B, H, H != null ? H.Length : 0);
					if (FSpool != null && FSpool.Length != 0)
					{
						SBUtils.__Global.PointerToLInt(ref C, FSpool, FSpool != null ? FSpool.Length : 0);
					}
					else
					{
						Z = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X, SBUtils.__Global.EmptyArray());
						SBUtils.__Global.PointerToLInt(ref C, Z, Z != null ? Z.Length : 0);
					}
					SBUtils.__Global.PointerToLInt(ref D, G, G != null ? G.Length : 0);
					SBMath.__Global.LMModPower(B, C, D, ref E, null, null, false);
					R = new byte[E.Length * 4];
					S = E.Length * 4;
					SBUtils.__Global.LIntToPointer(E, ref R, ref S);
					WriteToOutput(R, 0, S);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref B);
					SBMath.__Global.LDestroy(ref C);
					SBMath.__Global.LDestroy(ref D);
					SBMath.__Global.LDestroy(ref E);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref V);
				SBUtils.__Global.ReleaseArray(ref G);
				SBUtils.__Global.ReleaseArray(ref H);
				SBUtils.__Global.ReleaseArray(ref Z);
			}
		}


		/// <summary>
		/// Returns the key size in bytes for every allowed operation. Sign and verify are refused
		/// first, then the key algorithm is checked. For encrypt and decrypt, input longer than the
		/// key is rejected: a 1024-bit key gives 128, and 129 input bytes throw.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			long result = 0;
			int R = 0;
			// Output size is the key length in whole bytes, e.g. 2048 bits gives 256; any bits
			// past a multiple of eight count as one more byte.
			R = (KeyMaterial.Bits + 7) >> 3;
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify || Operation == TSBBuiltInPublicKeyOperation.pkoSign)
			{
				throw new EElBuiltInCryptoProviderError("Not a signing algorithm");
			}

			if (KeyMaterial.Algorithm != 29703)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			}

			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt || Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) && InSize > R)
			{
				throw new EElBuiltInCryptoProviderError("Input too long");
			}

			result = R;
			return result;
		}


		/// <summary>
		/// Returns the shared static descriptor, so instance callers reach the same class-level
		/// answers as static queries.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInDHPublicKeyCrypto.MetaClass.Instance;
		}
	}
}
