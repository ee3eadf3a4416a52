/*
 * Implements GOST 28147-89 on the generic built-in symmetric base class by wrapping a TElGOST
 * engine. The constructors accept one algorithm ID or OID and create the engine, and
 * SetKeyMaterial validates the key material. The key-expansion hooks then load key and IV through
 * InitializeCipher and restart the block counter. The per-block hooks count blocks so that, with
 * key meshing on in CFB8 mode, DoKeyMeshing runs every 128 blocks. The nested MetaClass singleton
 * answers capability queries and builds instances.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBGOST2814789;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvBuiltInSym 
{

	public partial class TElBuiltInGOST28147SymmetricCrypto : TElBuiltInSymmetricCrypto 
	{

		/// <summary>
		/// Underlying engine. Each constructor creates it, InitializeCipher resets or recreates it,
		/// and Destroy frees it.
		/// </summary>
		protected internal TElGOST fGOST;

		/// <summary>
		/// Counts blocks since the last key setup or meshing step. Encryption and decryption share
		/// this counter.
		/// </summary>
		protected internal Int32 FProcessedBlocks;

		protected internal Boolean FUseKeyMeshing;

		/// <summary>
		/// The IV must be null, empty or exactly 8 bytes, and the key must be non-null and exactly
		/// TElGOST's key size. Either failure raises 88070 before the base class receives the
		/// material.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (Material.IV != null && !(Material.IV.Length == 0 || Material.IV.Length == 8)) {
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			if (Material.Value == null || Material.Value.Length != TElGOST.MetaClass.Instance.KeySize()) {
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// With meshing on, the counter is checked before the block is processed. Calls 1 to 128
		/// only count. On call 129 the counter equals 128, so in CFB8 mode DoKeyMeshing runs on the
		/// current block words, the counter resets, and it then becomes 1. In other modes the
		/// counter keeps rising and meshing never runs.
		/// </summary>
		protected internal override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			TElBuiltInGOST28147SymmetricCrypto b = this;
			if (FUseKeyMeshing) {
				if (FProcessedBlocks == 128 && FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8) {
					b.DoKeyMeshing(ref B0, ref B1);
					FProcessedBlocks = 0;
				}
				FProcessedBlocks++;
			}
			fGOST.EncryptBlock(ref B0, ref B1);
		}

		/// <summary>
		/// Same counting and meshing rule as EncryptBlock8, applied before the engine decrypts the
		/// block.
		/// </summary>
		protected internal override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			TElBuiltInGOST28147SymmetricCrypto b = this;
			if (FUseKeyMeshing) {
				if (FProcessedBlocks == 128 && FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8) {
					b.DoKeyMeshing(ref B0, ref B1);
					FProcessedBlocks = 0;
				}
				FProcessedBlocks++;
			}
			fGOST.DecryptBlock(ref B0, ref B1);
		}

		/// <summary>
		/// Both expansion hooks do the same work, and zeroing the counter restarts the meshing
		/// schedule at every key setup.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			TElBuiltInGOST28147SymmetricCrypto a = this;
			a.InitializeCipher();
			FProcessedBlocks = 0;
		}

		protected internal override void ExpandKeyForDecryption()
		{
			TElBuiltInGOST28147SymmetricCrypto a = this;
			a.InitializeCipher();
			FProcessedBlocks = 0;
		}

		protected internal static Boolean IsAlgorithmSupported(Int32 AlgID)
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID);
		}

		protected internal static Boolean IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static Boolean IsAlgorithmSupported(Byte[] AlgOID)
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Reuses the engine after Reset, or creates one if none exists, and sets its Mode to 0. It
		/// then copies key and IV from FKeyMaterial, which is dereferenced here, so key material
		/// must already be set.
		/// </summary>
		protected internal void InitializeCipher()
		{
			if (fGOST != null) {
				fGOST.Reset();
			} else {
				fGOST = new TElGOST();
			}
			fGOST.Mode = 0;
			fGOST.Key = FKeyMaterial.Value;
			fGOST.IV = FKeyMaterial.IV;
		}

		/// <summary>
		/// Needs the engine to exist, or raises 88074. Only the five known parameter-set OIDs are
		/// accepted, each mapped to a fixed hex string that MakeSubstBlock turns into tables. Any
		/// other OID raises EElBuiltInCryptoProviderError 88077.
		/// </summary>
		protected internal void SetParamSet(Byte[] Value)
		{
			if (fGOST == null) {
				throw new EElSymmetricCryptoError(88074, "Invalid context");
			}
			String s;
			if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_TEST)) {
				s = "4CDE389C2989EFB6FFEB56C55EC29B029875613B113F896003970C798AA1D55DE210AD43375DB38EB42C77E7CD46CAFAD66A201F70F41EA4AB03F22165B844D8";
			} else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A)) {
				s = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";
			} else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_B)) {
				s = "80E7285041C57324B200C2AB1AADF6BE349B94985D265D1305D1AEC79CB2BB3129731C7AE75A4142A38C07D9CFFFDF06DB346A6F686E80FD7619E985FE4835EC";
			} else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_C)) {
				s = "10838CA7B126D994C750BB602D0101859B4548DAD49D5EE205FA122FF2A8240E483B97FC5E7233368FC9C651ECD7E5BBA96E6A4D7AEFF019661CAFC333B47D78";
			} else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_D)) {
				s = "FB110831C6C5C00A23BE8F66A40C93F86CFAD21F4FE725EB5E60AE90025DBB2477A671DC9DD23A83E84B64C5D084574915994CB7BA33E9AD897FFD523128167E";
			} else {
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			}
			fGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(s));
		}

		/// <summary>
		/// Raw tables must be exactly 128 bytes, and null or any other length raises 88077. The
		/// bytes become a string through StringOfBytes before the substitution block is built.
		/// </summary>
		protected internal void SetSBoxes(Byte[] Value)
		{
			if (Value == null || Value.Length != 128) {
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			}
			fGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(Value)));
		}

		/// <summary>
		/// FreeAndNil takes an Object by reference, so the field goes through a local and the
		/// result is written back before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			if (fGOST != null) {
				Object GOSTObj = fGOST;
				SBUtils.__Global.FreeAndNil(ref GOSTObj);
				fGOST = (TElGOST)GOSTObj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Only ID 28707 is accepted, and other IDs raise 88081 naming the ID. Key and block sizes
		/// come from TElGOST, and meshing starts off.
		/// </summary>
		public TElBuiltInGOST28147SymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28707) {
				fGOST = new TElGOST();
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
				FUseKeyMeshing = false;
			} else {
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
		}

		/// <summary>
		/// Accepts only the GOST 28147-89 OID and, unlike the ID constructor, stores it in FOID. A
		/// rejected OID is shown as text in the error.
		/// </summary>
		public TElBuiltInGOST28147SymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989)) {
				fGOST = new TElGOST();
				FOID = AlgOID;
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
				FUseKeyMeshing = false;
			} else {
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
		}

		public TElBuiltInGOST28147SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28707, Mode)
		{
		}
		public Byte[] ParamSet 
		{
			set 
			{
				TElBuiltInGOST28147SymmetricCrypto a = this;
				a.SetParamSet(value);
			}

		}

		public Byte[] SBoxes 
		{
			set 
			{
				TElBuiltInGOST28147SymmetricCrypto a = this;
				a.SetSBoxes(value);
			}

		}

		public Boolean UseKeyMeshing 
		{
			get 
			{
				return FUseKeyMeshing;
			}

			set 
			{
				FUseKeyMeshing = value;
			}

		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance;
		}

		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass 
		{

			public static readonly new TElBuiltInGOST28147SymmetricCrypto.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElBuiltInGOST28147SymmetricCrypto.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInGOST28147SymmetricCrypto);
			}

			protected internal override Boolean IsAlgorithmSupported(Int32 AlgID)
			{
				Boolean CrtPrmt_tmp_result;
				if (AlgID == 28707) {
					CrtPrmt_tmp_result = true;
				} else {
					CrtPrmt_tmp_result = false;
				}
				return CrtPrmt_tmp_result;
			}

			/// <summary>
			/// MacAlgID is not consulted, so the answer depends on AlgID alone.
			/// </summary>
			protected internal override Boolean IsAlgorithmSupported(Int32 AlgID, Int32 MacAlgID)
			{
				Boolean CrtPrmt_tmp_result;
				if (AlgID == 28707) {
					CrtPrmt_tmp_result = true;
				} else {
					CrtPrmt_tmp_result = false;
				}
				return CrtPrmt_tmp_result;
			}

			protected internal override Boolean IsAlgorithmSupported(Byte[] AlgOID)
			{
				Boolean CrtPrmt_result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989);
				return CrtPrmt_result;
			}

			/// <summary>
			/// Both overloads ignore the algorithm argument and report TElGOST's fixed sizes.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = TElGOST.MetaClass.Instance.KeySize();
				BlockLen = TElGOST.MetaClass.Instance.BlockSize();
			}

			protected internal override void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = TElGOST.MetaClass.Instance.KeySize();
				BlockLen = TElGOST.MetaClass.Instance.BlockSize();
			}

			public override Object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(AlgID, Mode);
			}

			public override Object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(AlgOID, Mode);
			}

			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(Mode);
			}
		}
	}
}
