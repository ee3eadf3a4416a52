/*
 * CryptoKey holds one key material object plus an ID, a subject, an algorithm name and a storage
 * type, and exposes them as properties. Material arrives by copying existing material
 * (AssignKeyMaterial), by importing a JSON Web Key (ImportJWKey) or by copying another CryptoKey
 * (Assign); each path calls Reset first, which frees the held material and clears ID, subject and
 * algorithm. The read-only properties derive their answers from the concrete type of the held
 * material, and fall back to false, 0 or an empty array when there is none. The algorithm string
 * field is reported only when the material is not a symmetric, public-key or HMAC material, which
 * includes when no material is held.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBSSHKeyStorage;
using SBConstants;
using SBUniTypes;
using SBCustomCertStorage;
using SBSSHKeyStorageProvider;
using SBX509;

namespace SecureBlackbox.NetStd
{
	using System;

	[ClassInfo("CryptoKey", 5377, "")]
	public class
	CryptoKey
		: SecureBlackbox.NetStd.PersistentObject
	{
		/// <summary>
		/// Passed to the constructor of each material object this class creates itself; the
		/// constructor sets it to null.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider cryptoProvider;
		protected internal SBCustomCrypto.TElKeyMaterial keyMaterial;
		protected internal byte[] keyId;
		protected internal byte[] keySubject;
		protected internal string algorithm;
		/// <summary>
		/// When this equals "cloudhsm" (case-insensitive), Assign and AssignKeyMaterial leave the
		/// subject empty instead of copying it. Reset does not clear it, so it survives reloading
		/// the key.
		/// </summary>
		protected internal string storageType;
		protected internal void Reset()
		{
			// FreeObject takes an Object by ref, so the typed field goes through a local and
			// whatever comes back is written into the field again.
			Object material = this.keyMaterial;
			CommonUtils.FreeObject(ref material);
			this.keyMaterial = (SBCustomCrypto.TElKeyMaterial)material;
			this.keyId = CommonUtils.EmptyArray();
			this.keySubject = CommonUtils.EmptyArray();
			this.algorithm = "";
		}
		public override void Assign(SecureBlackbox.NetStd.PersistentObject source)
		{
			SecureBlackbox.NetStd.CryptoKey self = this;
			// Any source other than a CryptoKey goes to RaiseInvalidAssign before any field of
			// this key is changed.
			if (!(source is CryptoKey))
			{
				CommonUtils.RaiseInvalidAssign();
			}
			self.Reset();
			// Copied before AssignKeyMaterial runs, because that method reads storageType to
			// decide whether to copy the subject.
			this.storageType = (source as SecureBlackbox.NetStd.CryptoKey).storageType;
			if ((source as SecureBlackbox.NetStd.CryptoKey).keyMaterial != null)
			{
				// AssignKeyMaterial resets again and takes ID and subject from the material; the
				// lines below then overwrite them with the source key's own values.
				self.AssignKeyMaterial((source as SecureBlackbox.NetStd.CryptoKey).keyMaterial);
			}
			this.keyId = CommonUtils.CloneBytes((source as SecureBlackbox.NetStd.CryptoKey).keyId);
			if (!SBStrUtils.__Global.StringEquals(this.storageType, 
				"cloudhsm", 
				true))
			{
				// For a "cloudhsm" key the subject stays empty, as Reset and AssignKeyMaterial
				// left it.
				this.keySubject = CommonUtils.CloneBytes((source as SecureBlackbox.NetStd.CryptoKey).keySubject);
			}
			this.algorithm = (source as SecureBlackbox.NetStd.CryptoKey).algorithm;
		}
		public override SecureBlackbox.NetStd.PersistentObject CreateInstance()
		{
			SecureBlackbox.NetStd.PersistentObject result = new SecureBlackbox.NetStd.CryptoKey();
			return result;
		}
		public void 
			AssignKeyMaterial(SBCustomCrypto.TElKeyMaterial source)
		{
			SecureBlackbox.NetStd.CryptoKey self = this;
			self.Reset();
			// HMAC material is rebuilt on this key's provider, and only its Key is copied across;
			// the Nonce is not copied here.
			if (source is SBHashFunction.TElHMACKeyMaterial)
			{
				this.keyMaterial = new SBHashFunction.TElHMACKeyMaterial(this.cryptoProvider);
				((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Key = ((SBHashFunction.TElHMACKeyMaterial)source).Key;
			}
			else
			{
				// Every other material type is duplicated through Clone, so this key never shares
				// the caller's object.
				this.keyMaterial = source.Clone();
			}
			// ID and subject come from the material itself, and both arrays are cloned.
			this.keyId = SBUtils.__Global.CloneArray(source.KeyID);
			if (!SBStrUtils.__Global.StringEquals(this.storageType, 
				"cloudhsm", 
				true))
			{
				this.keySubject = SBUtils.__Global.CloneArray(source.KeySubject);
			}
		}
		public void 
			ImportJWKey(SBJWCrypto.TElJWKey source)
		{
			SecureBlackbox.NetStd.CryptoKey self = this;
			self.Reset();
			// Only RSA, elliptic-curve and octet-sequence keys are accepted; each gets a fresh
			// material of the matching type on this key's provider, filled by SaveToKeyMaterial.
			switch (source.KeyType)
			{
				case SBJWCrypto.TSBJWKeyType.jwkRSA:
				{
					this.keyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.cryptoProvider);
					source.SaveToKeyMaterial(this.keyMaterial, true);
					break;
				}
				case SBJWCrypto.TSBJWKeyType.jwkEllipticCurve:
				{
					this.keyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(this.cryptoProvider);
					source.SaveToKeyMaterial(this.keyMaterial, true);
					break;
				}
				case SBJWCrypto.TSBJWKeyType.jwkOctetSequence:
				{
					this.keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(this.cryptoProvider);
					source.SaveToKeyMaterial(this.keyMaterial, true);
					break;
				}
				default:
				{
					// Any other key type reports error 0x100001.
					CommonUtils.RaiseError(0x100001, "Unsupported key type");
					break;
				}
			}
			// The JWK's string key ID is stored as UTF-8 bytes; "k1" becomes the two bytes 0x6B
			// 0x31. The subject is not set and stays empty after Reset.
			this.keyId = SBStrUtils.__Global.StrToUTF8(source.KeyID);
		}
		public byte[] 
			GetID()
		{
			// Returns the stored array itself, not a copy, so changing it changes this key; SetID
			// and SetSubject clone their input instead.
			byte[] result = this.keyId;
			return result;
		}
		public void 
			SetID(byte[] value)
		{
			this.keyId = CommonUtils.CloneBytes(value);
		}
		public byte[] 
			GetSubject()
		{
			byte[] result = this.keySubject;
			return result;
		}
		public void 
			SetSubject(byte[] value)
		{
			this.keySubject = CommonUtils.CloneBytes(value);
		}
		public string 
			GetAlgorithm()
		{
			string result;
			// The branches are tested in order: symmetric, then public-key, then HMAC, and the
			// type of the held material picks the naming table.
			if (this.keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			{
				result = SecureBlackbox.NetStd.AlgorithmNames.SymmetricAlgorithmToName(((SBSymmetricCrypto.TElSymmetricKeyMaterial)this.keyMaterial).Algorithm);
			}
			else if (this.keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				result = SecureBlackbox.NetStd.AlgorithmNames.PublicKeyAlgorithmToName(((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).Algorithm);
			}
			else if (this.keyMaterial is SBHashFunction.TElHMACKeyMaterial)
			{
				result = SecureBlackbox.NetStd.AlgorithmNames.HashAlgorithmToName(((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Algorithm);
				// For HMAC material the hash-name table is tried first; if it yields "Unknown" or
				// an empty string, the MAC-name table is used for the same algorithm value.
				if (SBStrUtils.__Global.StringEquals(result, 
					"Unknown", 
					true) || SBStrUtils.__Global.StringIsEmpty(result))
				{
					result = SecureBlackbox.NetStd.AlgorithmNames.MacAlgorithmToName(((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Algorithm);
				}
			}
			else
			{
				// Reached when the material is none of the three types, including when keyMaterial
				// is null.
				result = this.algorithm;
			}
			return result;
		}
		public void 
			SetAlgorithm(string value)
		{
			// The name can only be set while no material is held; once material is loaded, the
			// name comes from the material. Every load path also clears this field through Reset.
			if (this.keyMaterial == null)
			{
				this.algorithm = value;
			}
			else
			{
				CommonUtils.RaiseError(0x2900001, "Cannot change algorithm for existing key");
			}
		}
		public bool 
			GetValid()
		{
			bool result;
			// The type test is also false for null, so a key with no material reports not valid.
			if (this.keyMaterial is SBCustomCrypto.TElKeyMaterial)
			{
				result = this.keyMaterial.Valid;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public int 
			GetBits()
		{
			int result;
			if (this.keyMaterial is SBCustomCrypto.TElKeyMaterial)
			{
				// Bits is read from the material; with no material the result is 0.
				result = this.keyMaterial.Bits;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public bool 
			GetPublic()
		{
			bool result;
			// True only for public-key material that holds a public part; symmetric and HMAC keys
			// report false.
			if ((this.keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) && 
				((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).PublicKey)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool 
			GetPrivate()
		{
			bool result;
			// True only for public-key material that holds a secret part. A key pair can report
			// both Public and Private as true.
			if ((this.keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) && 
				((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).SecretKey)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool 
			GetSymmetric()
		{
			bool result;
			// Both plain symmetric material and HMAC material count as symmetric.
			if ((this.keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial) || 
				(this.keyMaterial is SBHashFunction.TElHMACKeyMaterial))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool 
			GetExportable()
		{
			bool result;
			if (this.keyMaterial is SBCustomCrypto.TElKeyMaterial)
			{
				result = this.keyMaterial.Exportable;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public byte[] 
			GetKey()
		{
			byte[] result;
			if (this.keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			{
				result = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)this.keyMaterial).Key;
			}
			else if (this.keyMaterial is SBHashFunction.TElHMACKeyMaterial)
			{
				result = ((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Key;
			}
			else if (this.keyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				// When a secret part is present, it is exported in preference to the public part;
				// the byte format is whatever SaveSecret or SavePublic produces.
				if (((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).SecretKey)
				{
					result = ((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).SaveSecret();
				}
				else
				{
					result = ((SBPublicKeyCrypto.TElPublicKeyMaterial)this.keyMaterial).SavePublic();
				}
			}
			else
			{
				// No material, or an unrecognised material type, gives an empty array.
				result = CommonUtils.EmptyArray();
			}
			return result;
		}
		public byte[] 
			GetIV()
		{
			byte[] result;
			if (this.keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			{
				result = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)this.keyMaterial).IV;
			}
			else
			{
				result = CommonUtils.EmptyArray();
			}
			return result;
		}
		public void 
			SetIV(byte[] value)
		{
			// Only symmetric material carries an IV; the value is cloned so the caller's array
			// stays independent.
			if (this.keyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			{
				((SBSymmetricCrypto.TElSymmetricKeyMaterial)this.keyMaterial).IV = SBUtils.__Global.CloneArray(value);
			}
			else
			{
				// Any other material, including none, reports error 0x100002.
				CommonUtils.RaiseError(0x100002, "Unsupported key type");
			}
		}
		public byte[] 
			GetNonce()
		{
			byte[] result;
			if (this.keyMaterial is SBHashFunction.TElHMACKeyMaterial)
			{
				result = ((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Nonce;
			}
			else
			{
				result = CommonUtils.EmptyArray();
			}
			return result;
		}
		public void 
			SetNonce(byte[] value)
		{
			// Only HMAC material carries a nonce; the value is cloned as for SetIV.
			if (this.keyMaterial is SBHashFunction.TElHMACKeyMaterial)
			{
				((SBHashFunction.TElHMACKeyMaterial)this.keyMaterial).Nonce = SBUtils.__Global.CloneArray(value);
			}
			else
			{
				CommonUtils.RaiseError(0x100002, "Unsupported key type");
			}
		}
		public CryptoKey()
		{
			SecureBlackbox.NetStd.CryptoKey self = this;
			// Reset fills ID, subject and algorithm with empty values, so the getters never see
			// null arrays on a new key.
			self.Reset();
			this.cryptoProvider = null;
		}
		public override void Destroy()
		{
			// The material is freed before the base class is destroyed.
			Object material = this.keyMaterial;
			CommonUtils.FreeObject(ref material);
			this.keyMaterial = (SBCustomCrypto.TElKeyMaterial)material;
			base.Destroy();
		}
		public byte[] ID
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetID();
			}
			set
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				self.SetID(value);
			}
		}

		public byte[] Subject
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetSubject();
			}
			set
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				self.SetSubject(value);
			}
		}

		public string Algorithm
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetAlgorithm();
			}
			set
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				self.SetAlgorithm(value);
			}
		}

		public bool Valid
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetValid();
			}
		}

		public int Bits
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetBits();
			}
		}

		public bool Public
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetPublic();
			}
		}

		public bool Private
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetPrivate();
			}
		}

		public bool Symmetric
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetSymmetric();
			}
		}

		public bool Exportable
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetExportable();
			}
		}

		public byte[] Key
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetKey();
			}
		}

		public byte[] IV
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetIV();
			}
			set
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				self.SetIV(value);
			}
		}

		public byte[] Nonce
		{
			get
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				return self.GetNonce();
			}
			set
			{
				SecureBlackbox.NetStd.CryptoKey self = this;
				self.SetNonce(value);
			}
		}

		/// <summary>
		/// Returns the internal material reference without copying, so calling Reset or Destroy on
		/// this key frees the object the caller is holding.
		/// </summary>
		[Persistent(false)]
		public SBCustomCrypto.TElKeyMaterial NativeKey
		{
			get
			{
				return this.keyMaterial;
			}
		}

	}

}
