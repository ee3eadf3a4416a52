/*
 * Computes message digests, plain or with key material, by driving a crypto provider's hash
 * context. Most constructors choose a provider (the one passed in, one from a manager or from the
 * key, or the default manager's) and open the context with HashInit. Update and UpdateStream feed
 * HashUpdate, and Finish calls HashFinal and returns raw bytes or Base64 text according to
 * OutputEncoding. The context is the shared state: Reset and the Key setter replace it, Clone
 * copies it and Destroy releases it. The static Hash helpers run the whole sequence on a temporary
 * instance, and the static size and support queries need no instance.
 */
using System;
using System.IO;

#pragma warning disable CS1573
#pragma warning disable CS0105

namespace SBHashFunction
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElHashFunction : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// This provider receives every HashInit, HashUpdate and HashFinal call. After the
		/// CryptoProvider setter runs, it can differ from the provider recorded in the context.
		/// </summary>
		private SBCryptoProv.TElCustomCryptoProvider FCryptoProvider = null;
		/// <summary>
		/// Set only by the constructors that take a manager together with an algorithm or OID;
		/// Clone passes it on to the copy's constructor.
		/// </summary>
		private SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager = null;

		/// <summary>
		/// Holds the provider-side hash state. It is null after the provider-only and manager-only
		/// constructors, in which case Reset does nothing and ShakeOutputLength reads 0.
		/// </summary>
		private SBCryptoProv.TElCustomCryptoContext FContext = null;
		private bool ForceInitContext;
		/// <summary>
		/// The key whose FKey bytes are given to HashInit; null for unkeyed hashing. Reset reuses
		/// it when building a new context.
		/// </summary>
		private TElHMACKeyMaterial FKey = null;

		/// <summary>
		/// Chooses what Finish returns: heBinary gives the digest bytes, and any other value gives
		/// Base64 text. Every constructor starts it at heBinary.
		/// </summary>
		private TSBHashEncoding FOutputEncoding;
		
		private void UpdateDigest(byte[] Buffer, int StartIndex, int Count)
		{
			// The slice is handed to the provider exactly as given, along with the current
			// context.
			FCryptoProvider.HashUpdate(FContext, Buffer, StartIndex, Count, null, null, null);
		}
		
		private int GetAlgorithm()
		{
			int result = FContext.Algorithm;
			return result;
		}
		
		private void SetKey(TElHMACKeyMaterial Value)
		{
			// Storing the key and then calling Reset rebuilds the context so the new key applies.
			// The state hashed so far under the old context is released.
			FKey = Value;
			Reset();
		}
		
		private TElHMACKeyMaterial GetKey()
		{
			TElHMACKeyMaterial result = FKey;
			return result;
		}
		
		private void SetCryptoProvider(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			// Only the reference changes and the existing context is kept. Later HashUpdate and
			// HashFinal calls go to this provider with the context the earlier one created, while
			// Reset and Destroy release through the context's own provider.
			FCryptoProvider = CryptoProvider;
		}
		
		private SBCryptoProv.TElCustomCryptoProvider GetCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider result = FCryptoProvider;
			return result;
		}
		
		private int GetShakeOutputLength()
		{
			int result;
			// With no context there is nothing to query, so the length reads as 0. Otherwise the
			// context property buffer is decoded as an integer from offset 0.
			if (FContext != null)
				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH), null), 0);
			else
				result = 0;
			return result;
		}
		
		private void SetShakeOutputLength(int Value)
		{
			// Writes the value into the current context only. With no context the call has no
			// effect, and Reset builds a new context without re-applying the value.
			if (FContext != null)
			{
				FContext.SetContextProp((byte[])(SBCryptoProv.__Global.SB_CTXPROP_SHAKE_OUTPUT_LENGTH), SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		public TElHashFunction(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base()
		{
			// Without an explicit provider, the default manager picks one suitable for this
			// algorithm. HashInit then opens an unkeyed context with no parameters.
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, null, null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, null, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base()
		{
			
			// In the OID form, the provider is looked up by OID with an empty parameter array, and
			// the context is opened the same way.
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, null, null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), null, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// Works like the algorithm constructor, but Parameters reach HashInit. Reset later reopens
		/// the context with only the algorithm and key, without these parameters.
		/// </summary>
		public TElHashFunction(int Algorithm, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base()
		{
			
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, null, null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, null, Parameters, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base()
		{
			
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, null, null);
			else
				FCryptoProvider = CryptoProvider;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), null, Parameters, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// Opens no context: this form only fixes a provider, defaulting to the default manager's
		/// default provider. Clone uses it before attaching a copied context.
		/// </summary>
		public TElHashFunction(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base()
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			else
				FCryptoProvider = CryptoProvider;
			FContext = null;
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// The provider comes from the key itself, so Key must be non-null; its FKey bytes make the
		/// context keyed.
		/// </summary>
		public TElHashFunction(int Algorithm, TElHMACKeyMaterial Key)
			: base()
		{
			FCryptoProvider = Key.CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, TElHMACKeyMaterial Key)
			: base()
		{
			FCryptoProvider = Key.CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), FKey.FKey, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// An explicit provider wins. If it is null, the default manager's default provider is used
		/// rather than one chosen for the algorithm, unlike in the unkeyed constructors.
		/// </summary>
		public TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			else
				FCryptoProvider = CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, TElHMACKeyMaterial Key, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			if (CryptoProvider == null)
				FCryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			else
				FCryptoProvider = CryptoProvider;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), FKey.FKey, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// Also opens no context. Manager is consulted only when CryptoProvider is null, and it is
		/// not stored in FCryptoProviderManager.
		/// </summary>
		public TElHashFunction(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.DefaultCryptoProvider;
			}
			else
				FCryptoProvider = CryptoProvider;
			FContext = null;
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// When no provider is passed, a null Manager falls back to the default manager, which then
		/// picks a provider for the algorithm. The manager used is remembered for Clone.
		/// </summary>
		public TElHashFunction(int Algorithm, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, null, null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = null;
			FContext = FCryptoProvider.HashInit(Algorithm, null, Parameters, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, SBCryptoProv.TElCPParameters Parameters, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, null, null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = null;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), null, Parameters, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		/// <summary>
		/// The key's FKey is also passed to the provider search, alongside the algorithm.
		/// </summary>
		public TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, Key.FKey, null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(Algorithm, FKey.FKey, null, null, null);
			ForceInitContext = false;
			
			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public TElHashFunction(byte[] OID, TElHMACKeyMaterial Key, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base()
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				FCryptoProvider = Manager.GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, Key.FKey, null);
			}
			else
				FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			FKey = Key;
			FContext = FCryptoProvider.HashInit(OID, SBUtils.__Global.EmptyArray<byte>(), FKey.FKey, null, null, null);
			ForceInitContext = false;

			FOutputEncoding = TSBHashEncoding.heBinary;
		}

		public override void Destroy()
		{
			// The context is released through its own provider, which may differ from
			// FCryptoProvider after the setter has run. A context without a provider is only
			// dropped.
			if (FContext != null && FContext.CryptoProvider != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			// Clearing every reference before base.Destroy leaves no path from this instance to
			// the released context.
			FCryptoProvider = null;
			FCryptoProviderManager = null;
			FContext = null;
			FKey = null;
			base.Destroy();
		}

		/// <summary>
		/// Restarts the digest process.
		/// </summary>
		public void Reset()
		{
			if (FContext != null)
			{
				// The algorithm id is read first, because the context itself is about to be
				// released.
				int alg = FContext.Algorithm;
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
				// The new context is built with FCryptoProvider from only the integer algorithm
				// and key. Parameters or an OID given at construction are not passed again.
				if (FKey != null)
					FContext = FCryptoProvider.HashInit(alg, FKey.FKey, null, null, null);
				else
					FContext = FCryptoProvider.HashInit(alg, null, null, null, null);
			}
		}

		/// <summary>
		/// Updates digest with the buffer contents.
		/// </summary>
		/// <param name="Buffer">Buffer with data to update the digest with.</param>
		/// <param name="StartIndex">Offset of the data block to update the digest with.</param>
		/// <param name="Count">Length of the data block to update the digest with.</param>
		public void Update(byte[] Buffer, int StartIndex, int Count)
		{
			UpdateDigest(Buffer, StartIndex, Count);
		}

		public void Update(byte[] Buffer)
		{
			// A null buffer is treated as empty, giving a count of 0.
			FCryptoProvider.HashUpdate(FContext, Buffer, 0, (Buffer != null ? (int)((((System.Array)Buffer).Length)) : (int)(0)), null, null, null);
		}
		
		/// <summary>
		/// Updates the digest with contents of a stream.
		/// </summary>
		/// <param name="Stream">Stream to update the digest with.</param>
		/// <param name="Count">Amount of stream data (in bytes) to update the digest with.</param>
		public void UpdateStream(System.IO.Stream Stream, long Count = ((long)(0)))
		{
			// Data is read in 32768-byte chunks, so the buffer stays the same size whatever the
			// stream length.
			byte[] buf = new byte[32768];
			// A Count of 0 means everything from the current position to the end, and a larger
			// Count is clamped to what remains. Example: with a length of 100000, position 0 and
			// Count 0, the method reads 100000 bytes as chunks of 32768, 32768, 32768 and 1696.
			if (Count == 0)
				Count = Stream.Length - Stream.Position;
			else
				Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			while (Count > 0)
			{
				// Each read asks for the smaller of the remaining count and the buffer size, and
				// only the r bytes actually returned are hashed.
				int r = Stream.Read(buf, 0, (int)(SBUtils.__Global.Min(Count, (buf != null ? (long)((((System.Array)buf).Length)) : (long)(0)))));
				UpdateDigest(buf, 0, r);
				Count -= r;
			}
		}

		/// <summary>
		/// Calculates the digest value.
		/// </summary>
		/// <returns>The calculated digest.</returns>
		public byte[] Finish()
		{
			byte[] result = null;

			byte[] digest;
			int offset,
				length;
			SBEncoding.TSBBase64Context ctx;

			ctx = new SBEncoding.TSBBase64Context();
			// The digest is produced first; the encoding choice only affects how it is returned.
			digest = FCryptoProvider.HashFinal(FContext, null, null, null);
			if (FOutputEncoding == TSBHashEncoding.heBinary)
			{
				result = SBUtils.__Global.CloneArray<byte>(digest);
				return result;
			}
			
			{
				SBEncoding.__Global.B64InitializeEncoding(ref ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
				// The result buffer is sized from the Base64 estimate for the digest length before
				// any bytes are written.
				length = SBEncoding.__Global.B64EstimateEncodedSize(ctx, (digest != null ? (int)((((System.Array)digest).Length)) : (int)(0)));
				SBUtils.__Global.SetLength(ref result, length);
				// offset enters B64Encode as the free space and comes back as the number of bytes
				// written. length minus offset is then the room left for B64FinalizeEncoding,
				// which writes its tail at offset, and adding offset back gives the total encoded
				// length.
				offset = length;
				SBEncoding.__Global.B64Encode(ref ctx, digest, 0, (digest != null ? (int)((((System.Array)digest).Length)) : (int)(0)), ref result, 0, ref offset);
				length -= offset;
				SBEncoding.__Global.B64FinalizeEncoding(ref ctx, ref result, offset, ref length);
				length += offset;
			}

			return result;
		}

		
		/// <summary>
		/// Creates a copy of the object.
		/// </summary>
		/// <returns>The copy of the current object.</returns>
		public TElHashFunction Clone()
		{
			// The copy starts with no context from the provider-only constructor, shares the same
			// key object and gets FContext.Clone(null) as its context. Its OutputEncoding is
			// heBinary whatever this instance uses.
			TElHashFunction result = new TElHashFunction(FCryptoProviderManager, FCryptoProvider);
			result.FKey = FKey;
			result.FContext = FContext.Clone(null);
			return result;
		}

		/// <summary>
		/// Checks if algorithm is supported.
		/// </summary>
		/// <param name="Algorithm">Algorithm to check.</param>
		/// <returns>True if algorithm is supported, false otherwise.</returns>
		public static bool IsAlgorithmSupported(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			bool result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Algorithm, 0);
			return result;
		}

		/// <summary>
		/// Checks if algorithm is supported.
		/// </summary>
		/// <param name="OID">Algorithm to check.</param>
		/// <returns>True if algorithm is supported, false otherwise.</returns>
		public static bool IsAlgorithmSupported(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			bool result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray<byte>(), 0);
			return result;
		}

		public static bool IsAlgorithmSupported(int Algorithm, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			// A null Manager falls back to the default manager.
			if (Manager == null)
				Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			bool result = Manager.IsAlgorithmSupported(Algorithm, 0);
			return result;
		}

		public static bool IsAlgorithmSupported(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			if (Manager == null)
				Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			bool result = Manager.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray<byte>(), 0);
			return result;
		}

		/// <summary>
		/// Gets the value of digest size property for the specified algorithm.
		/// </summary>
		/// <param name="Algorithm">Algorithm to get the info about.</param>
		/// <param name="CryptoProvider">CryptoProvider to use</param>
		/// <returns>Property value.</returns>
		public static int GetDigestSizeBits(int Algorithm, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			// Without a provider, one suitable for the algorithm is picked. The property buffer it
			// returns is decoded as an integer from offset 0.
			if (CryptoProvider == null)
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(7, Algorithm, 0, null, null);
			int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(Algorithm, 0, (byte[])(SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE)), 0);
			return result;
		}

		/// <summary>
		/// Gets the value of digest size property for the specified algorithm.
		/// </summary>
		/// <param name="OID">Algorithm to get the info about.</param>
		/// <param name="CryptoProvider">CryptoProvider to use</param>
		/// <returns>Property value.</returns>
		public static int GetDigestSizeBits(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, null, null);
			int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray<byte>(), 0, (byte[])(SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE)), 0);
			return result;
		}

		public static int GetDigestSizeBits(int Algorithm, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			// An explicit provider is used as it is. Manager, or the default manager if Manager is
			// null, is consulted only to find a provider.
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				CryptoProvider = Manager.GetSuitableProvider(7, Algorithm, 0, null, null);
			}
			int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(Algorithm, 0, (byte[])(SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE)), 0);
			return result;
		}

		public static int GetDigestSizeBits(byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				CryptoProvider = Manager.GetSuitableProvider2(7, OID, SBUtils.__Global.EmptyArray<byte>(), 0, null, null);
			}
			int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray<byte>(), 0, (byte[])(SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE)), 0);
			return result;
		}

		/// <summary>
		/// Hashes the provided data with the given algorithm.
		/// </summary>
		/// <param name="Algorithm">Algorithm to use.</param>
		/// <param name="Buffer">Data to hash.</param>
		/// <param name="Offset">Data offset.</param>
		/// <param name="Count">Data length.</param>
		public static byte[] Hash(int Algorithm, byte[] Buffer, int Offset, int Count)
		{
			// A temporary instance runs Update and then Finish, and the finally block frees it
			// even when either call throws. With the default heBinary encoding, the result is the
			// raw digest.
			TElHashFunction HF = new TElHashFunction(Algorithm);
			try
			{
				HF.Update(Buffer, Offset, Count);
				return HF.Finish();
			}
			finally
			{
				object __tmpHF = HF;
				SBUtils.__Global.FreeAndNil(ref __tmpHF);
				HF = (TElHashFunction)(__tmpHF);
			}
		}

		public static byte[] Hash(int Algorithm, byte[] Buffer)
		{
			// A null buffer hashes as empty input with a count of 0.
			byte[] result = Hash(Algorithm, Buffer, 0, (Buffer != null ? (int)((((System.Array)Buffer).Length)) : (int)(0)));
			return result;
		}

		/// <summary>
		/// Hashes the provided data with the given algorithm and key.
		/// </summary>
		/// <param name="Algorithm">Algorithm to use.</param>
		/// <param name="Key">Key to use.</param>
		/// <param name="Buffer">Data to hash.</param>
		/// <param name="Offset">Data offset.</param>
		/// <param name="Count">Data length.</param>
		public static byte[] Hash(int Algorithm, TElHMACKeyMaterial Key, byte[] Buffer, int Offset, int Count)
		{
			// In the keyed variant the instance takes its provider from Key, so Key must be
			// non-null.
			TElHashFunction HF = new TElHashFunction(Algorithm, Key);
			try
			{
				HF.Update(Buffer, Offset, Count);
				return HF.Finish();
			}
			finally
			{
				object __tmpHF = HF;
				SBUtils.__Global.FreeAndNil(ref __tmpHF);
				HF = (TElHashFunction)(__tmpHF);
			}
		}

		public static byte[] Hash(int Algorithm, TElHMACKeyMaterial Key, byte[] Buffer)
		{
			byte[] result = Hash(Algorithm, Key, Buffer, 0, (Buffer != null ? (int)((((System.Array)Buffer).Length)) : (int)(0)));
			return result;
		}
		
		/// <summary>
		/// Gets the integer identifier of the algorithm in use.
		/// </summary>
		public int Algorithm
		{
			get {
				// Reads the algorithm from the live context, so it reflects whichever context
				// Reset or the Key setter last built.
				int result = GetAlgorithm();
				return result;
			}
		}

		/// <summary>
		/// Gets or sets the CryptoProvider in use.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get {
				SBCryptoProv.TElCustomCryptoProvider result = GetCryptoProvider();
				return result;
			}
			set {
				SetCryptoProvider(value);
			}
		}

		public TElHMACKeyMaterial Key
		{
			get {
				TElHMACKeyMaterial result = GetKey();
				return result;
			}
			set {
				// Setting a key, including null, resets the context; a null key makes the next
				// context unkeyed.
				SetKey(value);
			}
		}

		public int ShakeOutputLength
		{
			get {
				int result = GetShakeOutputLength();
				return result;
			}
			set {
				SetShakeOutputLength(value);
			}
		}


		/// <summary>
		/// Finish reads this value when it is called, so it can be changed at any point before
		/// Finish.
		/// </summary>
		public TSBHashEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}
			set
			{
				FOutputEncoding = value;
			}
		}
	}
}
