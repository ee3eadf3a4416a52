// Root callers (sbx200be.cs, SBCryptoProv.Instances.cs ...) name the crypto key object unqualified, the CryptoKey wrapper as
// sbx200.sbx200bf.
global using sbx200bf = sbx200.sbx200bf;

using System;

namespace sbx200
{
	/// <summary>
	/// The glue's crypto key object ("CryptoKey"): a key material (NativeKey: symmetric, HMAC or public-key) plus the key ID
	/// and subject. The algorithm name comes from the material when there is one (symmetric, public-key, HMAC by hash or
	/// else by MAC code), otherwise from the name set before any material. Copies clone the material (an HMAC key is
	/// rebuilt with its key bytes only). Readable twin: SecureBlackbox.NetStd.CryptoKey (SBCryptoKey.cs, other framework).
	/// The CryptoKey wrapper calls the getters/setters below by their glue names.
	/// </summary>
	[sbx200jd("CryptoKey", 5377, "")]
	public class sbx200bf : sbx200hl
	{
		protected internal SBCustomCrypto.TElKeyMaterial keyMaterial;
		protected internal byte[] keyId;
		protected internal byte[] keySubject;
		protected internal string algorithm;

		public sbx200bf()
		{
			Reset();
		}

		protected void Reset()
		{
			object material = keyMaterial;
			sbx200jo.a(ref material);
			keyMaterial = null;
			keyId = sbx200jo.h();
			keySubject = sbx200jo.h();
			algorithm = "";
		}

		public override void j(sbx200hl source)
		{
			if (!(source is sbx200bf))
				sbx200jo.c();
			sbx200bf s = (sbx200bf)source;
			Reset();
			if (s.keyMaterial != null)
				a(s.keyMaterial);
			keyId = SBUtils.__Global.CloneArray(s.keyId);
			keySubject = SBUtils.__Global.CloneArray(s.keySubject);
			algorithm = s.algorithm;
		}

		public override sbx200hl i()
		{
			return new sbx200bf();
		}

		public override void cj()
		{
			Reset();
			base.cj();
		}

		/// <summary>Takes a copy of the key material, with its key ID and subject.</summary>
		public void a(SBCustomCrypto.TElKeyMaterial source)
		{
			Reset();
			if (source is SBHashFunction.TElHMACKeyMaterial)
			{
				keyMaterial = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
				((SBHashFunction.TElHMACKeyMaterial)keyMaterial).Key = ((SBHashFunction.TElHMACKeyMaterial)source).Key;
			}
			else
				keyMaterial = source.Clone();
			keyId = SBUtils.__Global.CloneArray(source.KeyID);
			keySubject = SBUtils.__Global.CloneArray(source.KeySubject);
		}

		public SBCustomCrypto.TElKeyMaterial NativeKey
		{
			get { return keyMaterial; }
		}

		/// <summary>Algorithm name (see the class remarks).</summary>
		public string g()
		{
			if (keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
				return sbx200kj.e(((SBSymmetricCrypto.TElSymmetricKeyMaterial)keyMaterial).Algorithm);
			if (keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
				return sbx200kj.f(((SBPublicKeyCrypto.TElPublicKeyMaterial)keyMaterial).Algorithm);
			if (keyMaterial is SBHashFunction.TElHMACKeyMaterial)
			{
				int code = ((SBHashFunction.TElHMACKeyMaterial)keyMaterial).Algorithm;
				string result = sbx200kj.d(code);
				if (SBStrUtils.__Global.StringEquals(result, "Unknown", true) || SBStrUtils.__Global.StringIsEmpty(result))
					result = sbx200kj.c(code);
				return result;
			}
			return algorithm;
		}

		/// <summary>Sets the algorithm name; refused once a key material is held (its own algorithm counts then).</summary>
		public void a(string value)
		{
			if (keyMaterial == null)
				algorithm = value;
			else
				sbx200jo.b(0x2900001, "Cannot change algorithm for existing key");
		}

		/// <summary>Bits of the material, 0 without one.</summary>
		public int j() { return keyMaterial != null ? keyMaterial.Bits : 0; }

		/// <summary>Valid flag of the material, false without one.</summary>
		public bool h() { return keyMaterial != null && keyMaterial.Valid; }

		/// <summary>Exportable flag of the material, false without one.</summary>
		public bool o() { return keyMaterial != null && keyMaterial.Exportable; }

		/// <summary>Public key part present.</summary>
		public bool k()
		{
			return (keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) && ((SBPublicKeyCrypto.TElPublicKeyMaterial)keyMaterial).PublicKey;
		}

		/// <summary>Private key part present.</summary>
		public bool m()
		{
			return (keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) && ((SBPublicKeyCrypto.TElPublicKeyMaterial)keyMaterial).SecretKey;
		}

		/// <summary>Symmetric (or HMAC) key.</summary>
		public bool n()
		{
			return (keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial) || (keyMaterial is SBHashFunction.TElHMACKeyMaterial);
		}

		/// <summary>Key ID (the held array).</summary>
		public byte[] e() { return keyId; }

		public void a(byte[] value) { keyId = SBUtils.__Global.CloneArray(value); }

		/// <summary>Key subject (the held array).</summary>
		public byte[] f() { return keySubject; }

		public void b(byte[] value) { keySubject = SBUtils.__Global.CloneArray(value); }

		/// <summary>Key bytes: symmetric/HMAC key, else the secret (if held) or public key blob; empty without material.</summary>
		public byte[] p()
		{
			if (keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
				return ((SBSymmetricCrypto.TElSymmetricKeyMaterial)keyMaterial).Key;
			if (keyMaterial is SBHashFunction.TElHMACKeyMaterial)
				return ((SBHashFunction.TElHMACKeyMaterial)keyMaterial).Key;
			if (keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				SBPublicKeyCrypto.TElPublicKeyMaterial pk = (SBPublicKeyCrypto.TElPublicKeyMaterial)keyMaterial;
				return pk.SecretKey ? pk.SaveSecret() : pk.SavePublic();
			}
			return sbx200jo.h();
		}

		/// <summary>IV of a symmetric key (empty otherwise); setting it on another key type is refused.</summary>
		public byte[] r()
		{
			if (keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
				return ((SBSymmetricCrypto.TElSymmetricKeyMaterial)keyMaterial).IV;
			return sbx200jo.h();
		}

		public void c(byte[] value)
		{
			if (keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
				((SBSymmetricCrypto.TElSymmetricKeyMaterial)keyMaterial).IV = SBUtils.__Global.CloneArray(value);
			else
				sbx200jo.b(0x100002, "Unsupported key type");
		}

		/// <summary>Nonce of an HMAC key (empty otherwise); setting it on another key type is refused.</summary>
		public byte[] s()
		{
			if (keyMaterial is SBHashFunction.TElHMACKeyMaterial)
				return ((SBHashFunction.TElHMACKeyMaterial)keyMaterial).Nonce;
			return sbx200jo.h();
		}

		public void d(byte[] value)
		{
			if (keyMaterial is SBHashFunction.TElHMACKeyMaterial)
				((SBHashFunction.TElHMACKeyMaterial)keyMaterial).Nonce = SBUtils.__Global.CloneArray(value);
			else
				sbx200jo.b(0x100002, "Unsupported key type");
		}

		public byte[] ID { get { return e(); } set { a(value); } }
		public byte[] Key { get { return p(); } }
		public bool Public { get { return k(); } }
		public bool Private { get { return m(); } }
		public bool Symmetric { get { return n(); } }
	}
}
