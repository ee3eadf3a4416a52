/*
 * Performs ECDH operations through the encrypt and decrypt interface of a crypto provider, always
 * with algorithm 0x7409. A caller runs EncryptInit or DecryptInit, then any number of Update calls
 * and one Final. Init stores the provider context in FContext, each Update appends provider output
 * to FSpool, and Final writes the whole spool out and releases the context. Signing is reported as
 * unsupported, and key material must be TElECKeyMaterial. The nested MetaClass singleton answers
 * support queries and creates instances.
 */
using System;
using SBPublicKeyCrypto;
using SBConstants;
using SBSharedMemory;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBCryptoProv;
using SBASN1Tree;
using SBX509;
using SBECCore;
using SBCustomCertStorage;
using SBAlgorithmIdentifier;
namespace SBPublicKeyCrypto
{
	[PopulateAsyncMethodsAttribute(true)]
public partial class TElECDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Output gathered between Init and Final; Init empties it and each Update appends to it.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// The key material must be present and hold a public key. A provider is then picked for
		/// pkoEncrypt and a context is opened for 0x7409 with mode 0.
		/// </summary>
		protected internal override void EncryptInit()
		{
			TElCPParameters Params = new TElCPParameters();
			try
			{
				if (FKeyMaterial == null)
					throw new EElPublicKeyCryptoError("Bad key material");
				if (!FKeyMaterial.PublicKey)
					throw new EElPublicKeyCryptoError("Bad key material");
				SBUtils.__Global.SetLength(ref FSpool, 0);
				// Params is filled before provider selection, so the chosen provider sees the
				// context properties.
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, 0x7409, Params)
					.EncryptInit(0x7409, 0, FKeyMaterial.FCryptoKey, Params, null, null);
			}
			finally
			{
				{
					// Params is freed even when a check or the provider call throws.
					object tmp = Params;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Params = (TElCPParameters)tmp;
				}
			}
		}

		/// <summary>
		/// Asks the provider for the output size with an empty buffer and OutSize 0, grows FSpool
		/// by that much, writes after the existing bytes, and trims to the count actually written.
		/// For example, 32 spooled bytes and a reported need of 16 give a 48-byte buffer; if
		/// nothing is written, it goes back to 32.
		/// </summary>
		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int SpoolLen, OutSize;
			byte[] dummy = null;
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			OutSize = 0;
			prov.EncryptUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref OutSize, null, null, null);
			{
				var tmp = FSpool;
				if (tmp != null)
				{
					SpoolLen = tmp.Length;
				}
				else
				{
					SpoolLen = 0;
				}
			}
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			prov.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLen, ref OutSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		}

		/// <summary>
		/// Uses the same size-then-write pair for the last output, then passes all of FSpool to
		/// WriteToOutput and releases the context, so a new EncryptInit is needed before reuse.
		/// </summary>
		protected internal override void EncryptFinal()
		{
			int SpoolLen, OutSize;
			byte[] dummy = null;
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			OutSize = 0;
			prov.EncryptFinal(FContext, ref dummy, 0, ref OutSize, null, null, null);
			{
				var tmp = FSpool;
				if (tmp != null)
				{
					SpoolLen = tmp.Length;
				}
				else
				{
					SpoolLen = 0;
				}
			}
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			prov.EncryptFinal(FContext, ref FSpool, SpoolLen, ref OutSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			WriteToOutput(FSpool, 0, 
				(FSpool == null) ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// Unlike EncryptInit, this only checks that key material is present, not that it holds a
		/// public key.
		/// </summary>
		protected internal override void DecryptInit()
		{
			TElCPParameters Params = new TElCPParameters();
			try
			{
				if (FKeyMaterial == null)
					throw new EElPublicKeyCryptoError("Bad key material");
				SBUtils.__Global.SetLength(ref FSpool, 0);
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 0x7409, Params)
					.DecryptInit(0x7409, 0, FKeyMaterial.FCryptoKey, Params, null, null);
			}
			finally
			{
				{
					object tmp = Params;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Params = (TElCPParameters)tmp;
				}
			}
		}

		/// <summary>
		/// Mirrors EncryptUpdate, appending decrypt output to FSpool.
		/// </summary>
		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int SpoolLen, OutSize;
			byte[] dummy = null;
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			OutSize = 0;
			prov.DecryptUpdate(FContext, Buffer, Index, Size, ref dummy, 0, ref OutSize, null, null, null);
			{
				var tmp = FSpool;
				if (tmp != null)
				{
					SpoolLen = tmp.Length;
				}
				else
				{
					SpoolLen = 0;
				}
			}
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			prov.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolLen, ref OutSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
		}

		/// <summary>
		/// Mirrors EncryptFinal: collects the last output, writes the full spool and releases the
		/// context.
		/// </summary>
		protected internal override void DecryptFinal()
		{
			int SpoolLen, OutSize;
			byte[] dummy = null;
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			OutSize = 0;
			prov.DecryptFinal(FContext, ref dummy, 0, ref OutSize, null, null, null);
			{
				var tmp = FSpool;
				if (tmp != null)
				{
					SpoolLen = tmp.Length;
				}
				else
				{
					SpoolLen = 0;
				}
			}
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			prov.DecryptFinal(FContext, ref FSpool, SpoolLen, ref OutSize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, SpoolLen + OutSize);
			WriteToOutput(FSpool, 0, 
				(FSpool == null) ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// Static forwarders to the MetaClass singleton, which calls the Do* methods below.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return TElECDHPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElECDHPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return TElECDHPublicKeyCrypto.MetaClass.Instance.GetName();
		}

		protected internal static string GetDescription()
		{
			return TElECDHPublicKeyCrypto.MetaClass.Instance.GetDescription();
		}



		/// <summary>
		/// Encryption is reported as supported and signing as not, matching the encrypt and decrypt
		/// provider calls above.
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
		/// Ignored while FBusy is set, which leaves the current key in place; otherwise only
		/// TElECKeyMaterial is accepted.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
				return;
			if (!((Material as TElECKeyMaterial) != null))
				throw new EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		public TElECDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		public TElECDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		public TElECDHPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		public TElECDHPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Only the identifier type is checked; no parameters are read from it.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if ((AlgorithmIdentifier as TElECAlgorithmIdentifier) == null)
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		/// <summary>
		/// Likewise, this only validates the type and writes nothing.
		/// </summary>
		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if ((AlgorithmIdentifier as TElECAlgorithmIdentifier) == null)
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}



		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElECDHPublicKeyCrypto.MetaClass.Instance;
		}


		/// <summary>
		/// Only 0x7409 is accepted as an algorithm number.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			bool result;
			result = Alg == 0x7409;
			return result;
		}

		/// <summary>
		/// Returns false for every OID, so no OID is ever reported as supported.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			bool result;
			result = false;
			return result;
		}

		protected internal static string DoGetName(TElPublicKeyCrypto.MetaClass Meta)
		{
			string result;
			result = "ECDH";
			return result;
		}

		protected internal static string DoGetDescription(TElPublicKeyCrypto.MetaClass Meta)
		{
			string result;
			result = "Implements base ECDH key exchange functionality";
			return result;
		}
	public class MetaClass : TElPublicKeyCrypto.MetaClass
	{
		public static readonly TElECDHPublicKeyCrypto.MetaClass Instance;
		protected MetaClass() : base()
		{
		}
		static MetaClass()
		{
			TElECDHPublicKeyCrypto.MetaClass.Instance = new MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElECDHPublicKeyCrypto);
		}
		protected internal override bool IsAlgorithmSupported(int Alg)
		{
			return TElECDHPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
		}

		protected internal override bool IsAlgorithmSupported(byte[] OID)
		{
			return TElECDHPublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
		}

		protected internal override string GetName()
		{
			return TElECDHPublicKeyCrypto.DoGetName(this);
		}

		protected internal override string GetDescription()
		{
			return TElECDHPublicKeyCrypto.DoGetDescription(this);
		}

		public override object @new(TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(CryptoProvider);
		}

		public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(OID, CryptoProvider);
		}

		public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(Alg, CryptoProvider);
		}

		public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(OID, Manager, CryptoProvider);
		}

		public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(Alg, Manager, CryptoProvider);
		}

		public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{

		return new TElECDHPublicKeyCrypto(Manager, CryptoProvider);
		}

		public override object @new()
		{

		return new TElECDHPublicKeyCrypto();
		}

	}
	}
}
