/*
 * Implements Camellia with a 16-byte block and a 16-, 24- or 32-byte key for the built-in
 * symmetric crypto base class, which calls the key, expansion and block hooks defined here. The
 * generic integer ID leaves the key size open. The sized IDs and the three CBC OIDs fix it, and
 * SetKeyMaterial then sets FKeySize from the actual key. The expansion methods fill the single
 * FKey schedule, and both block methods pass it along with a flag derived from FKeySize. The
 * nested MetaClass singleton and the static Do* helpers report supported IDs, OIDs and default
 * lengths, and create instances.
 */
using System;

using SBUtils;
using SBConstants;
using SBSymmetricCrypto;
using SBCamellia;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.__Global;

namespace SBCryptoProvBuiltInSym
{
	internal class TElBuiltInCamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Generic Camellia ID with no fixed key size; the three IDs below fix 16, 24 and 32 bytes.
		/// </summary>
		private const int SB_ALGORITHM_CNT_CAMELLIA = 28690;
		
		private const int SB_ALGORITHM_CNT_CAMELLIA128 = 28697;
		
		private const int SB_ALGORITHM_CNT_CAMELLIA192 = 28698;
		
		private const int SB_ALGORITHM_CNT_CAMELLIA256 = 28699;
		
		/// <summary>
		/// Single expanded key shared by both block methods. Encryption or decryption expansion
		/// overwrites it, so the last expansion decides the direction.
		/// </summary>
		protected internal TSBCamelliaExpandedKey FKey;
		
		/// <summary>
		/// The IV may be absent, empty or exactly one 16-byte block. The key must be 16, 24 or 32
		/// bytes. This does not check that the key length matches the FKeySize chosen in the
		/// constructor; FKeySize follows the key, so the rounds match the expanded key.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{

			if (!(Material.IV == null || Material.IV.Length == 0 || Material.IV.Length == 16))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		
			if (!(Material.Value != null && (Material.Value.Length == 16 || Material.Value.Length == 24 || Material.Value.Length == 32)))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		
			// Example: a 32-byte key set on an instance built with the 128 ID changes FKeySize
			// from 16 to 32.
			FKeySize = Material.Value.Length;
			base.SetKeyMaterial(Material);
		}
		
		protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			// The flag is false for a 16-byte key and true for 24- or 32-byte keys. For example,
			// FKeySize 24 tells the routine the key is longer than 128 bits.
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}
		
		protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			// Decryption uses the same block routine as encryption; the direction is carried by
			// the schedule built in ExpandKeyForDecryption.
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}
		
		protected internal override void ExpandKeyForEncryption()
		{
			// Expansion takes the whole key value, whose length SetKeyMaterial limited to 16, 24
			// or 32 bytes.
			SBCamellia.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, out FKey);
		}
		
		protected internal override void ExpandKeyForDecryption()
		{
			SBCamellia.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, out FKey);
		}
		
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
		
		public TElBuiltInCamelliaSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			
			if (AlgID == SB_ALGORITHM_CNT_CAMELLIA)
			{
				// Key size stays 0 until SetKeyMaterial sets it from the key length.
				FKeySize = 0;
				FBlockSize = 16;
			}
			else if (AlgID == SB_ALGORITHM_CNT_CAMELLIA128)
			{
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (AlgID == SB_ALGORITHM_CNT_CAMELLIA192)
			{
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (AlgID == SB_ALGORITHM_CNT_CAMELLIA256)
			{
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
		
		/// <summary>
		/// Unlike the integer constructor, this one passes the OID and the requested Mode to the
		/// base. Each OID branch then accepts only cmDefault or cmCBC and fixes the key size for
		/// that OID.
		/// </summary>
		public TElBuiltInCamelliaSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			
			if (CompareContent(AlgOID, SB_OID_CAMELLIA128_CBC))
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
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (CompareContent(AlgOID, SB_OID_CAMELLIA192_CBC))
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
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (CompareContent(AlgOID, SB_OID_CAMELLIA256_CBC))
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
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
		}
		
		/// <summary>
		/// The parameterless form uses the generic ID, so the key size is 0 until key material is
		/// set.
		/// </summary>
		public TElBuiltInCamelliaSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(SB_ALGORITHM_CNT_CAMELLIA, Mode)
		{
			
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance;
		}
		
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Shared instance returned by GetMetaClass and passed to the Do* helpers by the static
			/// forms.
			/// </summary>
			public static readonly TElBuiltInCamelliaSymmetricCrypto.MetaClass Instance = new TElBuiltInCamelliaSymmetricCrypto.MetaClass();
			
			protected MetaClass()
			{
				
			}
			
			public override Type ActualType()
			{
				return typeof(TElBuiltInCamelliaSymmetricCrypto);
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
				return new TElBuiltInCamelliaSymmetricCrypto(AlgID, Mode);
			}
			
			public override Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCamelliaSymmetricCrypto(AlgOID, Mode);
			}
			
			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCamelliaSymmetricCrypto(Mode);
			}
		}
		
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
		{
			
			bool result = (AlgID == SB_ALGORITHM_CNT_CAMELLIA || AlgID == SB_ALGORITHM_CNT_CAMELLIA128 || AlgID == SB_ALGORITHM_CNT_CAMELLIA192 || AlgID == SB_ALGORITHM_CNT_CAMELLIA256);
			return result;
			
		}
		
		/// <summary>
		/// MacAlgID is not examined; any of the four Camellia IDs is accepted.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
		{
			
			bool result = (AlgID == SB_ALGORITHM_CNT_CAMELLIA || AlgID == SB_ALGORITHM_CNT_CAMELLIA128 || AlgID == SB_ALGORITHM_CNT_CAMELLIA192 || AlgID == SB_ALGORITHM_CNT_CAMELLIA256);
			return result;
			
		}
		
		/// <summary>
		/// Only the three CBC OIDs are recognised; no OID maps to the generic size-free variant.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
		{
			
			bool result = CompareContent(AlgOID, SB_OID_CAMELLIA128_CBC) || CompareContent(AlgOID, SB_OID_CAMELLIA192_CBC) || CompareContent(AlgOID, SB_OID_CAMELLIA256_CBC);
			return result;
			
		}
		
		protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
		{
			// Each sized ID gives its key length, while the generic ID and any unrecognised ID
			// give 0. For example, CAMELLIA192 yields KeyLen 24 and BlockLen 16.
			if (AlgID == SB_ALGORITHM_CNT_CAMELLIA128)
				KeyLen = 16;
			else if (AlgID == SB_ALGORITHM_CNT_CAMELLIA192)
				KeyLen = 24;
			else if (AlgID == SB_ALGORITHM_CNT_CAMELLIA256)
				KeyLen = 32;
			else
				KeyLen = 0;
			BlockLen = 16;
			
		}
		
		protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			// Same mapping by OID: 128, 192 and 256 CBC give 16, 24 and 32, and any other OID
			// gives 0.
			if (CompareContent(OID, SB_OID_CAMELLIA128_CBC))
				KeyLen = 16;
			else if (CompareContent(OID, SB_OID_CAMELLIA192_CBC))
				KeyLen = 24;
			else if (CompareContent(OID, SB_OID_CAMELLIA256_CBC))
				KeyLen = 32;
			else
				KeyLen = 0;
			// The block length is 16 for every input, including unrecognised OIDs.
			BlockLen = 16;
			
		}
		
		
	}
}
