/*
 * Implements three-key Triple DES with an 8-byte block and a 24-byte key. The built-in symmetric
 * crypto base class calls the key, expansion and single-block hooks defined here. SetKeyMaterial
 * checks the IV and key lengths before handing the key to the base. The expansion methods then
 * split the 24 bytes into three 8-byte DES keys and fill FKey1 to FKey3, which both block methods
 * read. The nested MetaClass singleton and the static Do* helpers report which algorithm IDs and
 * OIDs are handled and create instances, so support can be queried without building a cipher.
 */
using System;

using SBUtils;
using SBConstants;
using SBSymmetricCrypto;
using SBDES;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;

namespace SBCryptoProvBuiltInSym
{
	internal class TElBuiltIn3DESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Integer algorithm ID accepted by the constructor and by DoIsAlgorithmSupported; no other
		/// integer ID is handled.
		/// </summary>
		private const int SB_ALGORITHM_CNT_3DES_EDE = 28675;
		
		/// <summary>
		/// Expanded DES schedules for the three EDE stages, written by the ExpandKey methods and
		/// read by the block methods. Which raw key part each one holds depends on which expansion
		/// ran last.
		/// </summary>
		protected internal uint[] FKey1;
		
		protected internal uint[] FKey2;
		
		protected internal uint[] FKey3;
		
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{

			// An IV may be null, empty or exactly one 8-byte DES block; a 16-byte IV, for example,
			// is rejected.
			if (!(Material.IV == null || Material.IV.Length == 0 || Material.IV.Length == 8))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		
			// Only a 24-byte value passes: K1 at bytes 0-7, K2 at 8-15 and K3 at 16-23. A 16-byte
			// two-key value is rejected here.
			if (!(Material.Value != null && Material.Value.Length == 24))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		
			base.SetKeyMaterial(Material);
		}
		
		protected internal override void EncryptBlock8(ref uint B0, ref uint B1)
		{
			SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
		}
		
		/// <summary>
		/// Decryption calls the same EDE routine as encryption. The direction comes from
		/// ExpandKeyForDecryption, which fills the three schedules in reverse key order with each
		/// stage's direction swapped.
		/// </summary>
		protected internal override void DecryptBlock8(ref uint B0, ref uint B1)
		{
			SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
		}
		
		protected internal override void ExpandKeyForEncryption()
		{
			// Split the value into K1, K2 and K3 by offset; the length check in SetKeyMaterial
			// guarantees that all three 8-byte slices exist.
			var K1 = SubArray(FKeyMaterial.Value, 0, 8);
			var K2 = SubArray(FKeyMaterial.Value, 8, 8);
			var K3 = SubArray(FKeyMaterial.Value, 16, 8);
		
			SBDES.__Global.ExpandKeyForEncryption(K1, ref FKey1);
			// The middle stage gets a decryption schedule, giving encrypt-decrypt-encrypt with K1,
			// K2 and K3.
			SBDES.__Global.ExpandKeyForDecryption(K2, ref FKey2);
			SBDES.__Global.ExpandKeyForEncryption(K3, ref FKey3);
		}
		
		protected internal override void ExpandKeyForDecryption()
		{
			var K1 = SubArray(FKeyMaterial.Value, 0, 8);
			var K2 = SubArray(FKeyMaterial.Value, 8, 8);
			var K3 = SubArray(FKeyMaterial.Value, 16, 8);
		
			// Reversed order: stage one decrypts with K3, stage two encrypts with K2 and stage
			// three decrypts with K1, so running the same EDE routine undoes encryption.
			SBDES.__Global.ExpandKeyForDecryption(K3, ref FKey1);
			SBDES.__Global.ExpandKeyForEncryption(K2, ref FKey2);
			SBDES.__Global.ExpandKeyForDecryption(K1, ref FKey3);
		}
		
		/// <summary>
		/// The static forms delegate to the Do* helpers with the class singleton, so they give the
		/// same answers as the MetaClass overrides.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			
			return DoIsAlgorithmSupported(MetaClass.Instance, AlgID);
			
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			
			return DoIsAlgorithmSupported(MetaClass.Instance, AlgID, MacAlgID);
			
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			
			return DoIsAlgorithmSupported(MetaClass.Instance, AlgOID);
			
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			
			DoGetDefaultKeyAndBlockLengths(MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
			
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			
			DoGetDefaultKeyAndBlockLengths(MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
			
		}
		
		public TElBuiltIn3DESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			
			// Only the 3DES ID is accepted, and it fixes FBlockSize at 8 and FKeySize at 24.
			if (AlgID == SB_ALGORITHM_CNT_3DES_EDE)
			{
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
		
		/// <summary>
		/// The base is always built in CBC mode whatever Mode is passed. Mode is only validated,
		/// and any value other than cmDefault or cmCBC throws.
		/// </summary>
		public TElBuiltIn3DESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmCBC)
		{
			
			if (CompareContent(AlgOID, SB_OID_DES_EDE3_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						{
							break;
						}

					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
		}
		
		/// <summary>
		/// The parameterless form chains to the integer constructor with the 3DES ID.
		/// </summary>
		public TElBuiltIn3DESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(SB_ALGORITHM_CNT_3DES_EDE, Mode)
		{
			
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance;
		}
		
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Shared instance returned by GetMetaClass and passed to the Do* helpers by the static
			/// forms.
			/// </summary>
			public static readonly TElBuiltIn3DESSymmetricCrypto.MetaClass Instance = new TElBuiltIn3DESSymmetricCrypto.MetaClass();
			
			protected MetaClass()
			{
				
			}
			
			public override Type ActualType()
			{
				return typeof(TElBuiltIn3DESSymmetricCrypto);
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				
				return DoIsAlgorithmSupported(this, AlgID);
				
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				
				return DoIsAlgorithmSupported(this, AlgID, MacAlgID);
				
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				
				return DoIsAlgorithmSupported(this, AlgOID);
				
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				
				DoGetDefaultKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen);
				
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				
				DoGetDefaultKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen);
				
			}
			
			/// <summary>
			/// The factory methods forward to the matching constructors, so those constructors'
			/// checks and exceptions apply.
			/// </summary>
			public override Object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltIn3DESSymmetricCrypto(AlgID, Mode);
			}
			
			public override Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltIn3DESSymmetricCrypto(AlgOID, Mode);
			}
			
			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltIn3DESSymmetricCrypto(Mode);
			}
		}
		
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
		{
			
			bool result = AlgID == SB_ALGORITHM_CNT_3DES_EDE;
			return result;
			
		}
		
		/// <summary>
		/// MacAlgID is not examined; the result depends on AlgID alone.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
		{
			
			bool result = AlgID == SB_ALGORITHM_CNT_3DES_EDE;
			return result;
			
		}
		
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
		{
			
			bool result = CompareContent(AlgOID, SB_OID_DES_EDE3_CBC);
			return result;
			
		}
		
		/// <summary>
		/// Sets 24 and 8 for any AlgID, including unsupported ones, because support is not checked
		/// here.
		/// </summary>
		protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
		{
				KeyLen = 24;
				BlockLen = 8;
			
		}
		
		protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
				KeyLen = 24;
				BlockLen = 8;
			
		}
		
		
	}
	
}
