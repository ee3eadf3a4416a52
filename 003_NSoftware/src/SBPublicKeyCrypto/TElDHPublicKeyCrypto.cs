/*
 * Runs DH as a public-key encrypt or decrypt operation and hands the actual work to a crypto
 * provider chosen for the DH algorithm number. An Init call checks the key material, empties the
 * spool and opens a provider context. Each Update call appends the provider's output to the shared
 * FSpool buffer. Final appends the last output, writes the whole spool out as one block and
 * releases the context. Signing and verifying are refused. A nested MetaClass singleton reports
 * the algorithm's name and support and builds instances.
 */
using System;
using SBUtils;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBTypes;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Transforms public key crypto input into another one using DH algorithm.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public partial class TElDHPublicKeyCrypto : TElPublicKeyCrypto
	
	{
		/// <summary>
		/// Algorithm number passed to the provider on both init paths, and the only value that
		/// CheckAlgorithmSupported(int) accepts.
		/// </summary>
		private const int AlgorithmDH = 29703;

		/// <summary>
		/// Collects all output between an Init and its Final; each Init resets it to empty, and
		/// only Final emits it.
		/// </summary>
		protected internal byte[] FSpool;

		/// <summary>
		/// Output type selected through CryptoType; every constructor that sets it chooses
		/// dhpktRaw.
		/// </summary>
		protected internal TSBDHPublicKeyCryptoType FCryptoType;

		protected internal override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Encryption requires the PublicKey flag, and a key material without it throws the
			// same error as a missing one.
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			;
			// Emptying the spool stops output left from an earlier run from being prepended to
			// this one.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				;
				// Params is filled with the context properties before the provider is selected,
				// and the provider found for pkoEncrypt opens the context that the Update and
				// Final calls use.
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoEncrypt , AlgorithmDH, Params).
					EncryptInit(AlgorithmDH, 0, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc)null, 
					null);
			}
			finally
			{
				{
					// FreeAndNil takes a ref object, so Params goes through a temporary and back;
					// the finally block frees it even when provider selection or init throws.
					object TempObj = Params;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Params = (TElCPParameters)TempObj;
				}
			}
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int SpoolCount = 0;
			int OutSize;
			byte[] TempBuffer = null;
			;
			TElCustomCryptoProvider Provider = FContext.CryptoProvider;
			OutSize = 0;
			// First pass: a null buffer with OutSize 0 only asks the provider how many bytes this
			// input will produce, and the count comes back in OutSize.
			Provider.EncryptUpdate(FContext, Buffer, Index, Size, ref TempBuffer, 0, ref OutSize, null, null, null);
			;
			SpoolCount = (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0);
			// The spool grows by that count, and the second call writes at offset SpoolCount,
			// after the earlier output; for example, 10 bytes held and 32 reported give a 42-byte
			// spool written from index 10.
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);
			;
			Provider.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolCount, ref OutSize, null, null, null);
			;
			// Trims the spool to the count that the writing call actually reported, which drops
			// any slack left over from the size query.
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);
		}

		protected internal override void EncryptFinal()
		{
			int SpoolCount = 0;
			int OutSize;
			byte[] TempBuffer = null;
			;
			TElCustomCryptoProvider Provider = FContext.CryptoProvider;
			OutSize = 0;
			// Uses the same size-then-write pattern as EncryptUpdate, here for the provider's
			// closing output.
			Provider.EncryptFinal(FContext, ref TempBuffer, 0, ref OutSize, null, null, null);
			;
			SpoolCount = (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0);
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);

			Provider.EncryptFinal(FContext, ref FSpool, SpoolCount, ref OutSize, null, null, null);		
			;
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);

			// Output is emitted only here, as one block that holds everything produced by Update
			// and Final; a null spool writes zero bytes.
			WriteToOutput(FSpool, 0, (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0));

			// Releasing the context ends the operation, so another EncryptInit is needed before
			// further updates.
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void DecryptInit()
		{
			// Decryption checks only that key material is set.
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				;
				AdjustContextProps(Params);
				// Same setup as EncryptInit, but it asks for a provider for pkoDecrypt and opens a
				// decrypt context.
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoDecrypt , AlgorithmDH, Params).
					DecryptInit(AlgorithmDH, 0, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc)null, 
					null);
			}
			finally
			{
				{
					object TempObj = Params;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Params = (TElCPParameters)TempObj;
				}
			}
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int SpoolCount = 0;
			int OutSize;
			byte[] TempBuffer = null;
			;
			TElCustomCryptoProvider Provider = FContext.CryptoProvider;
			OutSize = 0;
			// Size query followed by a write at the end of the spool, as in EncryptUpdate; the
			// last SetLength trims the spool to the count actually written.
			Provider.DecryptUpdate(FContext, Buffer, Index, Size, ref TempBuffer, 0, ref OutSize, null, null, null);
			;
		SpoolCount = (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0);
		SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);
		Provider.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, SpoolCount, ref OutSize, null, null, null);
			;
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);
		}

		protected internal override void DecryptFinal()
		{
			int SpoolCount = 0;
			int OutSize;
			byte[] TempBuffer = null;
			;
			TElCustomCryptoProvider Provider = FContext.CryptoProvider;
			OutSize = 0;
			// Mirrors EncryptFinal: the first call gets the final output size, and the second
			// appends that output after the spooled bytes.
			Provider.DecryptFinal(FContext, ref TempBuffer, 0, ref OutSize, null, null, null);
			;
			SpoolCount = (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0);
					SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);

					Provider.DecryptFinal(FContext, ref FSpool, SpoolCount, ref OutSize, null, null, null);		
			;
			SBUtils.__Global.SetLength(ref FSpool, SpoolCount + OutSize);

			// Emits the whole accumulated spool and then releases the decrypt context.
			WriteToOutput(FSpool, 0, (((byte[])FSpool) != null ? ((byte[])FSpool).Length : 0));

					FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

#region Abstract part implementation

		/// <summary>
		/// When it does not throw, the result is the key size in bytes (Bits &gt;&gt; 3), whatever
		/// the input; for example, a 2048-bit key gives 256, and encrypt or decrypt input longer
		/// than 256 bytes throws.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if ((Operation == TSBPublicKeyOperation.pkoVerify) || (Operation == TSBPublicKeyOperation.pkoSign))
			{
				throw new EElPublicKeyCryptoError("Algorithm does not support signing");
			}
			// A null KeyMaterial also fails this type test and throws.
			if (!(KeyMaterial is TElDHKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			;
			if (((Operation == TSBPublicKeyOperation.pkoEncrypt) || (Operation == TSBPublicKeyOperation.pkoDecrypt)) && 
				(InSize > (FKeyMaterial.Bits >> 3)))
			{
				throw new EElPublicKeyCryptoError("Input is too long");
			}
			;
			int Result = FKeyMaterial.Bits >> 3;
			return Result;
		}

		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return CheckAlgorithmSupported(TElDHPublicKeyCrypto.MetaClass.Instance, (Alg));
		}

		protected internal static bool IsAlgorithmSupported(byte [] OID)
		{
			return CheckAlgorithmSupported(TElDHPublicKeyCrypto.MetaClass.Instance, OID);
		}

		protected internal static string GetName()
		{
			return GetAlgorithmName(TElDHPublicKeyCrypto.MetaClass.Instance);
		}

		protected internal static string GetDescription()
		{
			return GetAlgorithmDescription(TElDHPublicKeyCrypto.MetaClass.Instance);
		}

		/// <summary>
		/// Specifies the expected output of the component.
		/// </summary>
		protected internal void SetCryptoType(TSBDHPublicKeyCryptoType Value)
		{
			// While an operation is running, the new value is ignored silently and no error is
			// raised.
			if (FBusy)
			{
				return;
			}
			;
			FCryptoType = Value;
		}

		protected internal override bool GetSupportsEncryption()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool Result = false;
			return Result;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
			{
				return;
			}
			;
			// Non-DH material, null included, is rejected with an exception; while busy, the
			// method returns before this check and keeps the current key.
			if (!(Material is TElDHKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			;
			FKeyMaterial = Material;
		}

#endregion

		public TElDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider):base(CryptoProvider)
		{
			FCryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;
		}

		public TElDHPublicKeyCrypto(byte [] OID, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(byte [] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider):base(Manager, CryptoProvider)
		{
			FCryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

			public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
			{
				// Accepts only DH identifiers and reads nothing from them; any other identifier
				// type throws.
				if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
				{
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
				}
			}

			public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
			{
				// Writes nothing into a DH identifier; other identifier types throw.
				if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
				{
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
				}
			}
		public TSBDHPublicKeyCryptoType CryptoType
		{
			get
			{
				return FCryptoType;
			}

			set
			{
				
				// Goes through SetCryptoType, so an assignment made while an operation is running
				// has no effect.
				SetCryptoType(value);
				
			}
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			{
				return TElDHPublicKeyCrypto.MetaClass.Instance;
			}
		}

		protected internal static bool CheckAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			// Support by number depends only on the DH constant.
			bool Result = Alg == AlgorithmDH;
			return Result;
		}

		protected internal static bool CheckAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			// No OID is recognized, so this returns false for any input.
			bool Result = false;
			return Result;
		}

		protected internal static string GetAlgorithmName(TElPublicKeyCrypto.MetaClass Meta)
		{
			string Result = "DH";
			return Result;
		}

		protected internal static string GetAlgorithmDescription(TElPublicKeyCrypto.MetaClass Meta)
		{
			string Result = "Implements base DH key exchange functionality";
			return Result;
		}

		public class MetaClass : SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass
		{
			protected MetaClass()
			{
			}

			public static readonly TElDHPublicKeyCrypto.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElDHPublicKeyCrypto.MetaClass();
			}

			public override Type ActualType()
			{
				{
					return typeof(TElDHPublicKeyCrypto);
				}
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElDHPublicKeyCrypto.CheckAlgorithmSupported(this, Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElDHPublicKeyCrypto.CheckAlgorithmSupported(this, OID);
			}

			protected internal override string GetName()
			{
				return TElDHPublicKeyCrypto.GetAlgorithmName(this);
			}

			protected internal override string GetDescription()
			{
				return TElDHPublicKeyCrypto.GetAlgorithmDescription(this);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(CryptoProvider);
				}
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(OID, CryptoProvider);
				}
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(Alg, CryptoProvider);
				}
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(OID, Manager, CryptoProvider);
				}
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(Alg, Manager, CryptoProvider);
				}
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				{
					return new TElDHPublicKeyCrypto(Manager, CryptoProvider);
				}
			}

			public override object @new()
			{
				{
					return new TElDHPublicKeyCrypto();
				}
			}
	}
	}
}
