using System;

namespace SBCryptoProvBuiltInEx
{
	using SBCryptoProvBuiltInSym;

	/// <summary>
	/// IDEA adapter for the extended built-in factory: 8-byte block, 16-byte key, ID 28692
	/// (SB_ALGORITHM_CNT_IDEA). No IDEA OID is known to the library, so OIDs are not accepted.
	/// </summary>
	internal class TElBuiltInIDEASymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		protected internal ushort[] FKey;

		public TElBuiltInIDEASymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
				base(Mode)
		{
			if (AlgID == 28692)
			{
				FBlockSize = 8;
				FKeySize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}

		public TElBuiltInIDEASymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
				base(AlgOID, Mode)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}

		public TElBuiltInIDEASymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
				this(28692, Mode)
		{
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// The key must be 16 bytes; the IV may be absent or empty, else one 8-byte block.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != 0) && (Material.IV.Length != 8))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if ((Material.Value == null) || (Material.Value.Length != 16))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(Material);
		}

		protected internal override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBIDEA.__Global.Encrypt(ref B0, ref B1, FKey);
		}

		/// <summary>
		/// IDEA decrypts with the same round function; FKey then holds the decryption schedule.
		/// </summary>
		protected internal override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBIDEA.__Global.Encrypt(ref B0, ref B1, FKey);
		}

		protected internal override void ExpandKeyForEncryption()
		{
			SBIDEA.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
		}

		protected internal override void ExpandKeyForDecryption()
		{
			ushort[] EncKey = null;
			SBIDEA.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref EncKey);
			SBIDEA.__Global.ExpandKeyForDecryption(EncKey, ref FKey);
			Array.Clear(EncKey, 0, EncKey.Length);
		}

		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() : base()
			{
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				return AlgID == 28692;
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
			{
				return AlgID == 28692;
			}

			protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)
			{
				return false;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}

			public override System.Type ActualType()
			{
				return typeof(TElBuiltInIDEASymmetricCrypto);
			}

			public override object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(AlgID, Mode);
			}

			public override object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(Mode);
			}
		}
	}
}
