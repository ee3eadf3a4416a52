using SBBaseClasses;
using SBMath;
using SBSharedResource;
using SBUtils;
using static SBMath.__Global;
using static SBUtils.__Global;

namespace SBRSA
{
	/// <summary>
	/// This class contains RSA blinding parameters used when timing attack protection
	/// is needed.
	/// </summary>
	public class TElRSAAntiTimingParams : TSBDisposableBase
	{
		#region Fields

		protected internal TLInt FVI;
		protected internal TLInt FVF;
		protected internal byte[] FRSAE;
		protected internal byte[] FRSAM;
		protected internal bool FInitialized;
		protected internal bool FPrepared;
		protected internal TElSharedResource FSharedResource;

		#endregion

		#region Private methods

		/// <summary>
		/// Prepares RSA blinding pair.
		/// </summary>
		protected internal void PrepareBlindingPair()
		{
			TLInt M, PE, GCD, F, LZ;
			LCreate(out M);
			LCreate(out PE);
			LCreate(out GCD);
			LCreate(out F);
			LCreate(out LZ);
			try
			{
				PointerToLInt(ref M, FRSAM);
				PointerToLInt(ref PE, FRSAE);
				PointerToLInt(ref LZ, new byte[] { 1 });
				do
				{
					LGenerate(ref FVF, M.Length - 1);
					LGCD(FVF, M, ref GCD, ref F);
				}
				while (!LEqual(GCD, LZ));
				// FVI is F raised to the public exponent modulo M. Because squaring preserves this
				// relation, UpdateBlindingPair can advance the pair without recomputing it.
				LMModPower(F, PE, M, ref FVI, null, null, false);
			}
			finally
			{
				LDestroy(ref M);
				LDestroy(ref PE);
				LDestroy(ref GCD);
				LDestroy(ref F);
				LDestroy(ref LZ);
			}
			// This is set only after the pair is computed. If anything above throws, the flag
			// stays false and the next call regenerates the pair.
			FPrepared = true;
		}

		/// <summary>
		/// Advances the existing blinding pair by squaring both values modulo the RSA modulus.
		/// </summary>
		protected internal void UpdateBlindingPair()
		{
			TLInt M;
			LCreate(out M);
			TLInt F;
			LCreate(out F);
			try
			{
				PointerToLInt(ref M, FRSAM);
				// Squaring both values keeps them paired. If FVI ≡ G^e, then FVI² ≡ (G²)^e (mod
				// M), so no exponentiation is needed per call.
				LMult(FVI, FVI, ref F);
				LModEx(F, M, ref FVI);
				LMult(FVF, FVF, ref F);
				LModEx(F, M, ref FVF);
			}
			finally
			{
				LDestroy(ref M);
				LDestroy(ref F);
			}
		}

		#endregion

		/// <summary>
		/// Creates an instance of TElRSAAntiTimingParams.
		/// </summary>
		public TElRSAAntiTimingParams()
		{
			LCreate(out FVI);
			LCreate(out FVF);
			SetLength(ref FRSAE, 0);
			SetLength(ref FRSAM, 0);
			FInitialized = false;
            FPrepared = false;

            FSharedResource = new TElSharedResource();
        }

		/// <summary>
		/// Destroys an instance of TElRSAAntiTimingParams.
		/// </summary>
		public override void Destroy()
		{
			LDestroy(ref FVI);
			LDestroy(ref FVF);
			object sharedResource = FSharedResource;
			FreeAndNil(ref sharedResource);
			FSharedResource = (TElSharedResource)sharedResource;

			ReleaseArrays(ref FRSAE, ref FRSAM);
			base.Destroy();

		}

		/// <summary>
		/// Initializes the object with RSA parameters.
		/// </summary>
		/// <param name="RSAM">RSA modulus.</param>
		/// <param name="RSAE">RSA exponent.</param>
		/// <remarks>
		/// This method should be called prior to filling initial blinding pair.
		/// </remarks>
		public void Init(byte[] RSAM, byte[] RSAE)
		{
			// The inputs are copied, so later changes to the caller's arrays do not alter the
			// modulus or exponent used here.
			FRSAM = CloneArray(RSAM);
			FRSAE = CloneArray(RSAE);
			FInitialized = true;
		}

		/// <summary>
		/// Resets all internal fields.
		/// </summary>
		public void Reset()
		{
			FPrepared = false;
			// After Reset, GetNextBlindingPair throws until Init is called again, and the pair is
			// regenerated from the new parameters.
			FInitialized = false;
			LZero(ref FVI);
			LZero(ref FVF);
			SetLength(ref FRSAE, 0);
			SetLength(ref FRSAM, 0);
		}

		/// <summary>
		/// Gets new (initial) blinding pair. Advances the parameters if 
		/// they were already prepared, otherwise generates new pair of initial blinding factors.
		/// </summary>
		/// <param name="VI">Pointer to mathematical value receiving blinding pair input operand.</param>
		/// <param name="VF">Pointer to mathematical value receiving blinding pair final operand.</param>
		public void GetNextBlindingPair(TLInt VI, TLInt VF)
		{				
			// This check runs outside the lock. Concurrent Reset or Init calls are not serialized
			// with it.
			if (!FInitialized)
				throw new ESecureBlackboxError(514, "Anti timing attack parameters are not initialized");

			// The write lock makes the copy and the advance one step, so two callers never receive
			// the same pair.
			FSharedResource.WaitToWrite();
			try
			{
				if (!FPrepared)				
					PrepareBlindingPair();					
				// The caller gets the current pair before it advances, so each handed-out pair is
				// used exactly once.
				LCopy(ref VI, FVI);
				LCopy(ref VF, FVF);
				UpdateBlindingPair();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Indicates whether the object is initialized and ready for usage.
		/// </summary>
		public bool Initialized
		{
			get { return FInitialized; }
		}
	}
}
