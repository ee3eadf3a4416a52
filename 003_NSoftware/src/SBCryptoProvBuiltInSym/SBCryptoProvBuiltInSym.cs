/*
 * Provides Twofish, CAST128 and RC2 as subclasses of TElBuiltInSymmetricCrypto, each supplying key
 * checks, key schedules and single-block transforms. An instance is built from an integer
 * algorithm ID or an OID, which sets FBlockSize and sometimes FKeySize. SetKeyMaterial then checks
 * the key and IV lengths before passing the material to the base class. The ExpandKeyFor overrides
 * turn FKeyMaterial.Value into the FKey schedule that every block call reads, so expansion has to
 * come before any block is processed. Each class nests a singleton MetaClass that answers support
 * and default-size queries and acts as a factory; the static wrappers forward to it.
 */
using System;
using SBUtils;

namespace SBCryptoProvBuiltInSym
{
	internal class TElBuiltInTwofishSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Expanded Twofish key schedule. Both expansion overrides write it and both block routines
		/// read it, so encryption and decryption share one schedule.
		/// </summary>
		protected internal SBTwofish.TTwofishExpandedKey FKey;
		
		/// <summary>
		/// Rejects bad material before the base class sees it. An IV may be absent, empty or 16
		/// bytes, and the key must be exactly 16, 24 or 32 bytes. For example, a 20-byte key, an
		/// 8-byte IV or a null Value each throws error 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != (Int32)(0)) && (Material.IV.Length != (Int32)(16)))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if ((Material.Value == null) || ((Material.Value.Length != (Int32)(16)) 
				&& (Material.Value.Length != (Int32)(24)) 
				&& (Material.Value.Length != (Int32)(32))))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");

			// Reached only after both checks pass, so the base class never stores a key length
			// that this class rejects.
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Transforms one 16-byte block, held as four 32-bit words, in place; FKey must already
		/// hold an expanded schedule.
		/// </summary>
		protected internal override void EncryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			SBTwofish.__Global.EncryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
		}

		protected internal override void DecryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			SBTwofish.__Global.DecryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
		}

		/// <summary>
		/// Encryption and decryption expand the key the same way, so both overrides produce an
		/// identical FKey from FKeyMaterial.Value.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		protected internal override void ExpandKeyForDecryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		/// <summary>
		/// These static helpers forward to the MetaClass singleton, so callers can query support
		/// and defaults without an instance.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static bool IsAlgorithmSupported(Byte[] AlgOID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				// Accepts the same four IDs that the integer constructor handles without its own
				// throw.
				return (AlgID == 28689 || AlgID == 28694 || 
				    AlgID == 28695 || AlgID == 28696);
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
			{
				// The answer depends on AlgID alone; MacAlgID plays no part.
				return (AlgID == 28689 || AlgID == 28694 || 
				    AlgID == 28695 || AlgID == 28696);
			}

			protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)
			{
				// Matches by content against the three OIDs the OID constructor accepts; any other
				// OID gives false.
				return (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO) ||
				    SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO) ||
				    SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO));
			}

			/// <summary>
			/// Each of three IDs maps to a key length with 16-byte blocks. 28689 yields KeyLen 0
			/// and BlockLen 16, and any other ID yields 0 for both. For example, 28695 gives KeyLen
			/// 24 and BlockLen 16, while 12345 gives 0 and 0.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				if (AlgID == 28694)
				{
					KeyLen = (Int32)(16);
					BlockLen = (Int32)(16);
				}
				else if (AlgID == 28695)
				{
					KeyLen = (Int32)(24);
					BlockLen = (Int32)(16);
				}
				else if (AlgID == 28696)
				{
					KeyLen = (Int32)(32);
					BlockLen = (Int32)(16);
				}
				else
				{
					KeyLen = (Int32)(0);
					BlockLen = (AlgID == 28689) ? (Int32)(16) : 0;
				}
			}

			/// <summary>
			/// Returns KeyLen 16 and BlockLen 16 whatever OID is passed, including one this class
			/// does not support.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = 16;
				BlockLen = 16;
			}

			protected MetaClass() :
				base()
			{
			}
			
			/// <summary>
			/// Created once by the static constructor; GetMetaClass and the static wrappers return
			/// or use this object.
			/// </summary>
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			/// <summary>
			/// Reports the concrete class that this descriptor creates.
			/// </summary>
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInTwofishSymmetricCrypto);
			}

			/// <summary>
			/// The factory overloads only call the matching constructors, so their argument checks
			/// and exceptions are those constructors' checks and exceptions.
			/// </summary>
			public override object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(Mode);
			}
		}

		/// <summary>
		/// Sets sizes from the ID after the base constructor has run with the mode. 28689 sets only
		/// FBlockSize, so FKeySize keeps whatever the base left. The other three IDs set both
		/// sizes, and any other ID throws 88081 with the ID in the message. Unlike the OID
		/// constructor, this one makes no mode check.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(Mode)
		{
			if (AlgID == 28689)
				FBlockSize = (Int32)(16);
			else if (AlgID == 28694)
			{
				FKeySize = (Int32)(16);
				FBlockSize = (Int32)(16);
			}
			else if (AlgID == 28695)
			{
				FKeySize = (Int32)(24);
				FBlockSize = (Int32)(16);
			}
			else if (AlgID == 28696)
			{
				FKeySize = (Int32)(32);
				FBlockSize = (Int32)(16);
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}

		/// <summary>
		/// The base constructor receives the OID and mode first. Each matched OID then allows only
		/// cmDefault or cmCBC and throws 88076 for other modes; it stores the OID and sets the
		/// block and key sizes. For example, the TWOFISH192 OID with cmCBC gives FBlockSize 16 and
		/// FKeySize 24.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(AlgOID, Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO))
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault && Mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = (Int32)(16);
				FKeySize = (Int32)(16);
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault && Mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = (Int32)(16);
				FKeySize = (Int32)(24);
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault && Mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = (Int32)(16);
				FKeySize = (Int32)(32);
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}

		/// <summary>
		/// Delegates with ID 28689, which sets the block size to 16 but not the key size.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				this(28689, Mode)
		{
		}

		/// <summary>
		/// Returns the shared descriptor, the same object as MetaClass.Instance.
		/// </summary>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		
		/// <summary>
		/// Static counterparts of the MetaClass queries that take a descriptor argument. They give
		/// the same answers as the overrides above without reading Meta.
		/// </summary>
		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID)
		{
			return (AlgID == 28689 || AlgID == 28694 || 
				AlgID == 28695 || AlgID == 28696);
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, Int32 MacAlgID)
		{
			return (AlgID == 28689 || AlgID == 28694 || 
				AlgID == 28695 || AlgID == 28696);
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] AlgOID)
		{
			return (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO) ||
				SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO) ||
				SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO));
		}

		/// <summary>
		/// Uses the same mapping as the MetaClass override: 28694, 28695 and 28696 give 16-, 24-
		/// and 32-byte keys with 16-byte blocks, 28689 gives 0 and 16, and anything else gives 0
		/// and 0.
		/// </summary>
		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			if (AlgID == 28694)
			{
				KeyLen = 16;
				BlockLen = 16;
			}
			else if (AlgID == 28695)
			{
				KeyLen = 24;
				BlockLen = 16;
			}
			else if (AlgID == 28696)
			{
				KeyLen = 32;
				BlockLen = 16;
			}
			else
			{
				KeyLen = 0;
				BlockLen = (AlgID == 28689) ? 16 : 0;
			}
		}

		/// <summary>
		/// Gives 16 and 16 for any OID, as the MetaClass version does.
		/// </summary>
		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 16;
		}
	}

	/// <summary>
	/// CAST128 variant with 8-byte blocks and one fixed 16-byte key size, reachable through one
	/// integer ID or one OID.
	/// </summary>
	internal class TElBuiltInCAST128SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Key schedule that SBCAST128 ExpandKey produces through an out parameter; it stays null
		/// until an expansion override runs.
		/// </summary>
		protected internal UInt32[] FKey;

		
		/// <summary>
		/// An IV may be absent, empty or 8 bytes, matching the block size, and the key must be
		/// exactly 16 bytes. For example, a 10-byte key throws 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != (Int32)(0)) && (Material.IV.Length != (Int32)(8)))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if ((Material.Value == null) || (Material.Value.Length != (Int32)(16)))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");

			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Works on one 8-byte block, held as two 32-bit words, in place, passing the schedule by
		/// reference.
		/// </summary>
		protected internal override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBCAST128.__Global.Encrypt16(ref B0, ref B1, ref FKey);
		}

		protected internal override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBCAST128.__Global.Decrypt16(ref B0, ref B1, ref FKey);
		}

		/// <summary>
		/// Both directions build the same schedule; the out parameter replaces FKey with the array
		/// that ExpandKey returns.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
		}

		protected internal override void ExpandKeyForDecryption()
		{
			SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
		}

		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static bool IsAlgorithmSupported(Byte[] AlgOID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Descriptor for the CAST128 class. It recognises one ID and one OID, and its default
		/// sizes are a 16-byte key and an 8-byte block for any input.
		/// </summary>
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				return AlgID == 28691;
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
			{
				return AlgID == 28691;
			}

			protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)
			{
				return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC);
			}

			/// <summary>
			/// Returns 16 and 8 whatever ID is passed, so an unsupported ID also gets these values.
			/// </summary>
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

			protected MetaClass() :
				base()
			{
			}
			
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInCAST128SymmetricCrypto);
			}

			public override object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCAST128SymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCAST128SymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCAST128SymmetricCrypto(Mode);
			}
		}

		/// <summary>
		/// Accepts only 28691, which sets an 8-byte block and a 16-byte key; any other ID throws
		/// 88081.
		/// </summary>
		public TElBuiltInCAST128SymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(Mode)
		{
			if (AlgID == 28691)
			{
				FBlockSize = (Int32)(8);
				FKeySize = (Int32)(16);
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}

		/// <summary>
		/// For the matching OID, allows only cmDefault or cmCBC and throws 88076 otherwise. It then
		/// stores the OID and the same sizes as the ID constructor.
		/// </summary>
		public TElBuiltInCAST128SymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(AlgOID, Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC))
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault && Mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = (Int32)(8);
				FKeySize = (Int32)(16);
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}

		/// <summary>
		/// Delegates with 28691, so a mode-only construction gets the same sizes as the ID form.
		/// </summary>
		public TElBuiltInCAST128SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				this(28691, Mode)
		{
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		
		/// <summary>
		/// Static counterparts of the CAST128 MetaClass queries; they do not read Meta, and their
		/// answers match the overrides.
		/// </summary>
		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID)
		{
			return AlgID == 28691;
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, Int32 MacAlgID)
		{
			return AlgID == 28691;
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] AlgOID)
		{
			return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC);
		}

		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}

		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
	}

	/// <summary>
	/// RC2 variant with 8-byte blocks whose key length may be anything from 1 to 16 bytes; neither
	/// constructor sets FKeySize.
	/// </summary>
	internal class TElBuiltInRC2SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Expanded RC2 key of 64 16-bit words. ExpandKey returns its array through an out
		/// parameter, which replaces this one.
		/// </summary>
		protected internal UInt16[] FKey = new UInt16[64];

		
		/// <summary>
		/// Accepts keys of 1 to 16 bytes inclusive and an IV that is absent, empty or 8 bytes. An
		/// empty key, a 17-byte key or a null Value throws 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != (Int32)(0)) && (Material.IV.Length != (Int32)(8)))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if ((Material.Value == null) || (Material.Value.Length < (Int32)(1)) || (Material.Value.Length > 16))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");

			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Processes one 8-byte block in place, using FKey as the last expansion call left it.
		/// </summary>
		protected internal override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBRC2.__Global.Encrypt(ref B0, ref B1, FKey);
		}

		protected internal override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBRC2.__Global.Decrypt(ref B0, ref B1, FKey);
		}

		/// <summary>
		/// Sizes FKey to 64 entries through SBUtils SetLength, which works on an object reference,
		/// so the array is cast back afterwards. ExpandKey then writes the schedule into FKey
		/// through its out parameter.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			object KeyObj = FKey;
			SBUtils.__Global.SetLength(ref KeyObj, 64);
			FKey = (UInt16[])KeyObj;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
		}

		/// <summary>
		/// Decryption uses the same expansion, so for a given key either override leaves FKey in
		/// the same state.
		/// </summary>
		protected internal override void ExpandKeyForDecryption()
		{
			object KeyObj = FKey;
			SBUtils.__Global.SetLength(ref KeyObj, 64);
			FKey = (UInt16[])KeyObj;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
		}

		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static bool IsAlgorithmSupported(Byte[] AlgOID)
		{
			return MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Descriptor for the RC2 class: one ID, one OID, and defaults of a 16-byte key and an
		/// 8-byte block for any input.
		/// </summary>
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				return AlgID == 28676;
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
			{
				return AlgID == 28676;
			}

			protected internal override bool IsAlgorithmSupported(Byte[] AlgOID)
			{
				return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC);
			}

			/// <summary>
			/// The reported 16-byte key is only a default; SetKeyMaterial also accepts shorter
			/// keys, down to 1 byte.
			/// </summary>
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

			protected MetaClass() :
				base()
			{
			}
			
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInRC2SymmetricCrypto);
			}

			public override object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC2SymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC2SymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC2SymmetricCrypto(Mode);
			}
		}

		/// <summary>
		/// 28676 sets only the block size and leaves FKeySize as the base class set it, which fits
		/// SetKeyMaterial accepting any key length from 1 to 16. Any other ID throws 88081.
		/// </summary>
		public TElBuiltInRC2SymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(Mode)
		{
			if (AlgID == 28676)
				FBlockSize = (Int32)(8);
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}

		/// <summary>
		/// For the RC2 OID, only cmDefault and cmCBC pass; the OID and an 8-byte block size are
		/// stored. Any other OID throws 88081 with the OID's string form in the message.
		/// </summary>
		public TElBuiltInRC2SymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				base(AlgOID, Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC))
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault && Mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = (Int32)(8);
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}

		/// <summary>
		/// Delegates with 28676, so only the block size is set.
		/// </summary>
		public TElBuiltInRC2SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				this(28676, Mode)
		{
		}

		/// <summary>
		/// Returns the shared RC2 descriptor.
		/// </summary>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		
		/// <summary>
		/// Static counterparts of the RC2 MetaClass queries; they do not read Meta.
		/// </summary>
		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID)
		{
			return AlgID == 28676;
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, Int32 MacAlgID)
		{
			return AlgID == 28676;
		}

		protected internal static bool IsAlgorithmSupportedImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] AlgOID)
		{
			return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC);
		}

		/// <summary>
		/// Returns 16 and 8 for any ID, like the MetaClass override.
		/// </summary>
		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}

		protected internal static void GetDefaultKeyAndBlockLengthsImpl(TElBuiltInSymmetricCrypto.MetaClass Meta, Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
	}
}
