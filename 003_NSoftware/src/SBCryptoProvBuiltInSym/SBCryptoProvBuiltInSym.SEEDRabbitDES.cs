/*
 * Adapts SEED, Rabbit and DES to the shared TElBuiltInSymmetricCrypto base: each class checks the
 * key material, sets its block and key sizes in its constructors, and supplies the block routines
 * the base calls. SEED and Rabbit work on 16-byte blocks through EncryptBlock16 and
 * DecryptBlock16, and DES works on 8-byte blocks through EncryptBlock8 and DecryptBlock8. Each
 * class carries a nested MetaClass singleton that reports whether a numeric ID or OID is
 * supported, gives default lengths and constructs instances. The outer class's static members
 * reach the same Do* helpers through that singleton. Constructors throw 88081 for an unknown ID or
 * OID, and the OID constructors also throw 88076 for any mode other than cmDefault or cmCBC.
 */
namespace SBCryptoProvBuiltInSym
{
	using System;
	using SBUtils;
	using SBConstants;
	using SBBlowfish;
	using SBStrUtils;
	using SBSystem;
	using SBAES;

	using SBRij128;
	using SBDES;
	using SBCryptoProv;
	using SBAESCommon;
	using SBTwofish;
	using SBSeed;
	using SBRabbit;
	using static SBUtils.__Global;
	using static SBConstants.__Global;
	using static SBStrUtils.__Global;
	using static SBSeed.__Global;
	using static SBRabbit.__Global;



using Array = System.Array;

/// <summary>
/// SEED engine that keeps the raw 16-byte key and passes it to SeedCoding on every block, so
/// neither ExpandKey hook has work to do.
/// </summary>
internal class TElBuiltInSEEDSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Private copy of the key, filled by SetKeyMaterial and read by both block routines; its size
	/// matches the only key length accepted.
	/// </summary>
	protected internal byte[] FKey = new byte[16];
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		// A null Value counts as length 0, so a missing key fails here, as does any key that is
		// not exactly 16 bytes, such as a 24-byte key. The IV is not checked in this class.
		if ((Material.Value != null?((Array)Material.Value).Length : 0) != 16)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}

		// Copies the 16 bytes into FKey, the only key source the block routines read, before the
		// material is passed on to the base.
		SBMove(Material.Value, 0, FKey, 0, 16);
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Transforms one block, given as four 32-bit words, in place. The last argument 0 selects
	/// SeedCoding's encrypting direction, and DecryptBlock16 passes 1 for the decrypting one.
	/// </summary>
	protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 0);
	}

	protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 1);
	}

	protected internal override void ExpandKeyForEncryption()
	{
	}

	protected internal override void ExpandKeyForDecryption()
	{
	}

	/// <summary>
	/// Accepts only the numeric ID that DoIsAlgorithmSupported(Meta, int) also accepts. The mode
	/// goes to the base unchecked on this path.
	/// </summary>
	public TElBuiltInSEEDSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(Mode)
	{
		if (AlgID == 28704)
		{
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
	}

	/// <summary>
	/// The OID must match SB_OID_SEED byte for byte, and only cmDefault or cmCBC are allowed. FOID
	/// then refers to the caller's array itself.
	/// </summary>
	public TElBuiltInSEEDSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(AlgOID, Mode)
	{
		if (CompareContent(AlgOID, SB_OID_SEED))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmDefault) || (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC)))
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
	}

	/// <summary>
	/// Delegates to the numeric-ID constructor with this class's own ID, then gives FKey a fresh
	/// zeroed 16-byte array.
	/// </summary>
	public TElBuiltInSEEDSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		this(28704, Mode)
	{
		FKey = new byte[16];
	}

	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
	/// <summary>
	/// Per-class singleton that lets lookups and construction happen without an instance; outside
	/// code reaches it through Instance.
	/// </summary>
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();
		protected MetaClass() {}
		
		
		public override Type ActualType()
		{
			return typeof(TElBuiltInSEEDSymmetricCrypto);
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
		/// The factory overloads match the three constructors one for one, so the same checks and
		/// exceptions apply when instances are made through the meta class.
		/// </summary>
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInSEEDSymmetricCrypto(AlgID, Mode);
		}
		
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInSEEDSymmetricCrypto(AlgOID, Mode);
		}
		
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInSEEDSymmetricCrypto(Mode);
		}
	}

	/// <summary>
	/// Static forms of the MetaClass queries. They pass MetaClass.Instance, which the Do* helpers
	/// ignore, so both routes give the same answer.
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
	
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
	{
		bool result  = AlgID == 28704;

		return result;
	}
	
	/// <summary>
	/// MacAlgID plays no part, and the result depends on AlgID alone.
	/// </summary>
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
	{
		bool result  = AlgID == 28704;

		return result;
	}
	
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
	{
		bool result  = CompareContent(AlgOID, SB_OID_SEED);

		return result;
	}
	
	/// <summary>
	/// Sets 16 and 16 whatever the ID, supported or not, so these lengths say nothing about
	/// support. The OID overload behaves the same way.
	/// </summary>
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}
	
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}
	
}

/// <summary>
/// Rabbit engine with a 16-byte key and an optional 8-byte IV. It is driven through the 16-byte
/// block interface, and its ExpandKey hooks are empty because the setup happens in SetKeyMaterial.
/// </summary>
internal class TElBuiltInRabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Keystream state as a working Rabbit instance plus a master instance, each with eight-word X,
	/// C and K arrays allocated by the parameterless constructor.
	/// </summary>
	protected internal Rabbit_Context FContext;
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		// Same key rule as SEED: a null key or any length other than 16 throws 88070.
		if ((Material.Value != null?((Array)Material.Value).Length : 0) != 16)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}

		
		// The IV may be absent, or exactly 8 bytes long. Any other length, including 16, is
		// rejected with the same error code that is used for a bad key.
		switch ((Material.IV != null?((Array)Material.IV).Length : 0))
		{
			case 0 : 
			case 8 : 
				break;
			default : 
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		
		// The key is loaded before the IV so Rabbit_IVInit works on the freshly keyed state. With
		// no IV, the keyed state is used as it is.
		Rabbit_Init(ref FContext, Material.Value);
		if ((Material.IV != null?((Array)Material.IV).Length : 0) != 0)
		{
			Rabbit_IVInit(ref FContext, Material.IV);
		}
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Packs the four words into a 16-byte buffer, runs Rabbit_Cipher into a second buffer, and
	/// unpacks the result back into B0..B3. FContext is passed by ref, so the state carried from
	/// block to block stays in the field, and both temporary buffers are released afterward.
	/// </summary>
	protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		TElBuiltInRabbitSymmetricCrypto self  = this;
		byte[] src  = null;
		byte[] dest  = null;
		SetLength(ref src, 16);
		SetLength(ref dest, 16);
		self.UIntsToBlock16(B0, B1, B2, B3, src);
		Rabbit_Cipher(ref FContext, src, ref dest);
		self.BlockToUints16(dest, ref B0, ref B1, ref B2, ref B3);
		ReleaseArray(ref src);
		ReleaseArray(ref dest);
	}

	/// <summary>
	/// Performs the same steps as EncryptBlock16 because Rabbit combines data with a keystream.
	/// Decrypting therefore needs the state to have advanced over the same blocks, in the same
	/// order, as when encrypting.
	/// </summary>
	protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		TElBuiltInRabbitSymmetricCrypto self  = this;
		byte[] src  = null;
		byte[] dest  = null;
		SetLength(ref src, 16);
		SetLength(ref dest, 16);
		self.UIntsToBlock16(B0, B1, B2, B3, src);
		Rabbit_Cipher(ref FContext, src, ref dest);
		self.BlockToUints16(dest, ref B0, ref B1, ref B2, ref B3);
		ReleaseArray(ref src);
		ReleaseArray(ref dest);
	}

	protected internal override void ExpandKeyForEncryption()
	{
	}

	protected internal override void ExpandKeyForDecryption()
	{
	}

	public TElBuiltInRabbitSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(Mode)
	{
		// Only this class's numeric ID is accepted, the same one DoIsAlgorithmSupported(Meta, int)
		// tests for.
		if (AlgID == 28705)
		{
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
	}

	public TElBuiltInRabbitSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(AlgOID, Mode)
	{
		// Requires an exact match with SB_OID_RABBIT and, as in the SEED class, limits the mode to
		// cmDefault or cmCBC.
		if (CompareContent(AlgOID, SB_OID_RABBIT))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmDefault) || (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC)))
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
	}

	/// <summary>
	/// Builds a new FContext before any key is set, because SetKeyMaterial hands this context by
	/// ref to Rabbit_Init and Rabbit_IVInit.
	/// </summary>
	public TElBuiltInRabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		this(28705, Mode)
	{
		TElBuiltInRabbitSymmetricCrypto self  = this;
		Rabbit_Context context = new Rabbit_Context();
		self.FContext = context;
		FContext.Rabbit  = new Rabbit_Instance();
		FContext.Rabbit.X = new uint[8];
		FContext.Rabbit.C = new uint[8];
		FContext.Rabbit.K = new uint[8];
		FContext.Rabbit_Master  = new Rabbit_Instance();
		FContext.Rabbit_Master.X = new uint[8];
		FContext.Rabbit_Master.C = new uint[8];
		FContext.Rabbit_Master.K = new uint[8];
	}

	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();
		protected MetaClass() {}
		
		
		public override Type ActualType()
		{
			return typeof(TElBuiltInRabbitSymmetricCrypto);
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
		
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInRabbitSymmetricCrypto(AlgID, Mode);
		}
		
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInRabbitSymmetricCrypto(AlgOID, Mode);
		}
		
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInRabbitSymmetricCrypto(Mode);
		}
	}

	/// <summary>
	/// Static forms that route through MetaClass.Instance and so agree with the meta class answers.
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
	
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
	{
		bool result  = AlgID == 28705;

		return result;
	}
	
	/// <summary>
	/// MacAlgID is ignored, and only AlgID decides.
	/// </summary>
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
	{
		bool result  = AlgID == 28705;

		return result;
	}
	
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
	{
		bool result  = CompareContent(AlgOID, SB_OID_RABBIT);

		return result;
	}
	
	/// <summary>
	/// Sets 16 and 16 for any ID or OID, without checking support.
	/// </summary>
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}
	
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}
	
}

/// <summary>
/// DES engine on 8-byte blocks. Unlike SEED, it keeps an expanded key schedule in FKey, built by
/// the ExpandKey hooks from FKeyMaterial.Value.
/// </summary>
internal class TElBuiltInDESSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Expanded schedule produced by SBDES. It stays null until one of the ExpandKey hooks has run.
	/// </summary>
	protected internal uint[] FKey;
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		// The IV is checked before the key, and both failures raise 88070. For example, a 16-byte
		// IV, a 7-byte key or a null key is rejected.
		switch ((Material.IV != null?((Array)Material.IV).Length : 0))
		{
			case 0 : 
			case 8 : 
				break;
			default : 
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		
		if ((Material.Value != null?((Array)Material.Value).Length : 0) != 8)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}

		// No copy of the key is kept here, and the expand hooks read it through FKeyMaterial
		// instead.
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Transforms the 8-byte block, held as two 32-bit words, in place using the schedule now in
	/// FKey.
	/// </summary>
	protected internal override void EncryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}

	/// <summary>
	/// Calls the same SBDES routine as EncryptBlock8 with the same arguments. The direction
	/// therefore comes only from which schedule FKey holds: the one from ExpandKeyForDecryption or
	/// the one from ExpandKeyForEncryption.
	/// </summary>
	protected internal override void DecryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}

	protected internal override void ExpandKeyForEncryption()
	{
		// Replaces FKey through ref with a schedule derived from the current key material.
		// ExpandKeyForDecryption does the same with the decryption schedule.
		SBDES.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBDES.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, ref FKey);
	}

	public TElBuiltInDESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(Mode)
	{
		// Only this class's numeric ID is accepted, and it sets both sizes to 8.
		if (AlgID == 28674)
		{
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
	}

	public TElBuiltInDESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		base(AlgOID, Mode)
	{
		// Requires an exact match with SB_OID_DES_CBC and allows only cmDefault or cmCBC, as the
		// other two classes do.
		if (CompareContent(AlgOID, SB_OID_DES_CBC))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmDefault) || (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC)))
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
	}

	/// <summary>
	/// Delegates to the numeric-ID constructor with this class's own ID and does no other setup.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) :
		this(28674, Mode) {}

	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
	/// <summary>
	/// Singleton meta class whose queries and factory overloads forward to the Do* helpers and
	/// constructors of this class.
	/// </summary>
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();
		protected MetaClass() {}
		
		
		public override Type ActualType()
		{
			return typeof(TElBuiltInDESSymmetricCrypto);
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
		
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInDESSymmetricCrypto(AlgID, Mode);
		}
		
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInDESSymmetricCrypto(AlgOID, Mode);
		}
		
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInDESSymmetricCrypto(Mode);
		}
	}

	/// <summary>
	/// Static forms routed through MetaClass.Instance, so they answer as the meta class does.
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
	
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
	{
		bool result  = AlgID == 28674;

		return result;
	}
	
	/// <summary>
	/// MacAlgID is ignored, and only AlgID decides.
	/// </summary>
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
	{
		bool result  = AlgID == 28674;

		return result;
	}
	
	/// <summary>
	/// Byte-wise comparison of the given OID with SB_OID_DES_CBC.
	/// </summary>
	protected internal static bool DoIsAlgorithmSupported(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
	{
		bool result  = CompareContent(AlgOID, SB_OID_DES_CBC);

		return result;
	}
	
	/// <summary>
	/// Sets 8 and 8 for any ID or OID, without checking support.
	/// </summary>
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 8;
		BlockLen = 8;
	}
	
	protected internal static void DoGetDefaultKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 8;
		BlockLen = 8;
	}
	
}
}
