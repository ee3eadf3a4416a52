/*
 * Keeps one Diffie-Hellman key pair that the server can share, guarded by a TElSharedResource
 * write lock during regeneration and teardown. The constructor generates a pair straight away with
 * the global default length, so a new environment needs no further setup call.
 */
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBSharedResource;
using SBX509;
using SBSSLConstants;
using SBPublicKeyCrypto;
using SBRandom;
using SBCertChainValidator;
using SBCRL;
using SBCustomCertStorage;
using SBSSLCommon;
using SBStrUtils;
using SBEncoding;
using SBASN1Tree;
using SBHMAC;


namespace SBSSLServer
{
	public class TElSSLServerEnvironment : TSBDisposableBase
	{
		protected internal TElDHKeyMaterial FDHParams;

		/// <summary>
		/// Locks access to the Diffie-Hellman parameters.
		/// </summary>
		protected internal TElSharedResource FSharedResource;

		protected internal SBMath.TRC4RandomContext FRC4RandomCtx;

		protected internal int FBits;
		protected internal bool FUseUniqueDHKeys;


		public TElSSLServerEnvironment()
		{
			FSharedResource = new TElSharedResource();
			FDHParams = new TElDHKeyMaterial();
			FBits = 0;
			FUseUniqueDHKeys = true;
			RegenerateDH();
			
		}

		public override void Destroy()
		{
			// The write lock is taken before FDHParams is freed, so no RegenerateDH can be in
			// progress while it is released.
			FSharedResource.WaitToWrite();
			try
			{
				object tmp = FDHParams;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FDHParams = (TElDHKeyMaterial)tmp;
			}
			finally
			{
				FSharedResource.Done();
			}
			
			// The lock object is freed only after Done has released it. Freeing it earlier would
			// leave FSharedResource null when Done runs.
			object tmp2 = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref tmp2);
			FSharedResource = (TElSharedResource)tmp2;


			base.Destroy();
		}


		/// <summary>
		/// Regenerates the shared Diffie-Hellman key pair used by the server.
		/// </summary>
		/// <returns>always true</returns>
		public bool RegenerateDH()
		{
			bool Result = RegenerateDH(__Global.G_SSLDHKeyLength);

			return Result;
		}

		/// <summary>
		/// Regenerates the shared Diffie-Hellman key pair used by the server.
		/// </summary>
		/// <param name="Bits">length of the Diffie-Hellman key pair</param>
		/// <returns>always true</returns>
		public bool RegenerateDH(int Bits)
		{
			// Searches the first five FFDHE group sizes for Bits. A match selects that group's
			// fixed prime and generator; for example, a Bits equal to the entry at index 2 takes
			// prime and generator 2. Any other length leaves IndexGroup at -1.
			int IndexGroup = -1;
			for (int i = 0; i <= 4; ++i)
			{
				if (SBSSLCommon.__Global.SB_TLS13_FFDHE_GROUP_BITS[i] == Bits)
				{
					IndexGroup = i;
					break;
				}
			}

			FSharedResource.WaitToWrite();
			try
			{
				if (IndexGroup >= 0) 
				{
					FDHParams.P = SBEncoding.__Global.Base16DecodeString(SBSSLCommon.__Global.SB_TLS13_FFDHE_PRIMES[IndexGroup]);
					FDHParams.G = SBUtils.__Global.GetByteArrayFromByte(SBSSLCommon.__Global.SB_TLS13_FFDHE_GENERATORS[IndexGroup]);
					// Set only when P and G came from the table. The else branch clears the flag,
					// so a previously chosen table group is not carried over to a length with no
					// listed group.
					FDHParams.PreserveGroupParameters = true;
				}
				else
				{
					FDHParams.PreserveGroupParameters = false;
				}
				FDHParams.Generate(Bits);
				FBits = Bits;
			}
			finally
			{
				FSharedResource.Done();
			}

			return true;
		}

		public int Bits
		{
			get
			{
				return FBits;
			}
		}

		public bool UseUniqueDHKeys
		{
			get
            {
				return FUseUniqueDHKeys;
			}
			set
            {
				FUseUniqueDHKeys = value;
			}
		}

	}
}
