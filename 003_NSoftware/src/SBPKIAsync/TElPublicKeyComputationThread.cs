/*
 * Runs one public-key computation for an owning token on a worker thread: Execute picks the
 * operation from the owner's token type, and each operation reads its inputs from the owner or
 * from FElgG/FElgY and writes its results into the owner's fields. An operation sets FFinished
 * only after all its results are stored. Failures go through DefaultExceptionHandler, which
 * decides whether to rethrow; if it does not, Execute still calls FOwner.OnThreadTerminate.
 * Long-running math receives ProgressHandler, so terminating the thread makes those routines stop
 * early.
 */
using System;
using SBPublicKeyAsyncCalculator;
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBThreading;
using SBRandom;
using SBMath;
using SBBinaryTreeBase;
using SBRSA;
using SBDSA;
using SBValueProcessor;
using SBASN1;
using SBPKIUtils;
using SBRSAConstants;
using SBRSAProcs;
using SBMD5;
using SBSHA1;
using SBMDEx;
using SBSHA256;
using SBSHA512;
using SBSHA224;
using SBDigitalSignatureUtils;
using SBPKCS1;
using SBElgamal;
using SBDigStdUtils;
using SBPublicKeyAlgorithms;
using SBASN1Tree;
using SBPKCS7;
using SBOIDUtils;
using SBPKIConstants;
using SBAlgorithmIdentifierWrapper;
using SBTrustedPublicKey;
using SBPrivateKey;
using SBCertificate;
using SBX509;
using SBCustomCertStorage;
using SBDefaultCertStorage;
using SBAttributeContainer;
using SBSubjectPublicKeyInfo;
using SBPublicKey;
using SBEncoding;
using SBSessionPool;
using SBHMAC;
using SBPEM;
using SBCMSUtils;
using SBCMS;
using SBCryptoProv;
using SBSHA2Core;
using SBSHA384;
using SBX509Ext;
using SBPKIAsyncConstants;
using SBPKIAsyncUtils;
using SBThreadPool;
using SBControl;
using SBBaseClasses;
using static SBMath.__Global;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBBaseClasses.__Global;

namespace SBPKIAsync
{
	/// <summary>
	/// TElPublicKeyComputationThread class
	/// </summary>
	internal class TElPublicKeyComputationThread : TElThread, IDisposable, IElDisposalTarget
	{

		/// <summary>
		/// Metaclass singleton that reports this thread type and builds instances either for an
		/// owner token or from a suspend flag.
		/// </summary>
		new public class MetaClass : TElThread.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
				: base()
			{ }
			
			public override Type ActualType() {
				return typeof(TElPublicKeyComputationThread);
			}
		
			public object @new(TElPublicKeyComputationToken Owner)
			{
				return new TElPublicKeyComputationThread(Owner);
			}

			public override object @new(Boolean CreateSuspended)
			{
				return new TElPublicKeyComputationThread(CreateSuspended);
			}
		}
		
		public override TElThread.MetaClass GetMetaClass()
		{
			return TElPublicKeyComputationThread.MetaClass.Instance;
		}
		/// <summary>
		/// Token that supplies the inputs and receives the results; it stays null when the
		/// CreateSuspended constructor is used.
		/// </summary>
		internal TElPublicKeyComputationToken FOwner;
		/// <summary>
		/// Generator used as the base of the modular powers in ElgamalEncrypt, ElgamalSign and
		/// DSASign.
		/// </summary>
		internal TLInt FElgG;
		internal TLInt FElgY;
		/// <summary>
		/// Requested size in bits, which each generation method converts to its own units.
		/// </summary>
		internal Int32 FBits;
		/// <summary>
		/// Set to true only on the last step of a successful operation, so it stays false after any
		/// failure or early return.
		/// </summary>
		internal Boolean FFinished;
		internal TElDisposalHelper FDisposalHelper = new TElDisposalHelper();

		/// <summary>
		/// Draws a random odd k no larger than P and coprime to P minus One, then stores G^k mod P
		/// in FElgA and Y^k mod P in FElgT1.
		/// </summary>
		internal void ElgamalEncrypt()
		{
			TLInt AKPrim = default(TLInt);
			TLInt Nod = default(TLInt);
			TLInt no = default(TLInt);
			TLInt One = default(TLInt);
			LCreate(out AKPrim);
			LCreate(out Nod);
			LCreate(out no);
			LCreate(out One);
			try
			{
				do
				{
					LGenerate(ref AKPrim, FOwner.FElgP.Length);
					// Halves the candidate until it no longer exceeds P, because it was drawn with
					// as many digits as P and can be larger.
					while (LGreater(AKPrim, FOwner.FElgP))
					{
						LShr(ref AKPrim);
					}
					// Forcing the low bit makes the candidate odd.
					AKPrim.Digits[(Int32)(0)] = AKPrim.Digits[(Int32)(0)] | 1;
					LSub(FOwner.FElgP, One, ref no);
					// The gcd is written into FOwner.FElgT1 only to drive the loop test; the
					// second modular power below overwrites it.
					LGCD(AKPrim, no, ref FOwner.FElgT1, ref Nod);
				}
				while (!((FOwner.FElgT1.Length == 1) && (FOwner.FElgT1.Digits[(Int32)(0)] == 1)));
				try
				{
					LMModPower(FElgG, AKPrim, FOwner.FElgP, ref FOwner.FElgA, ProgressHandler, null, true);
					LMModPower(FElgY, AKPrim, FOwner.FElgP, ref FOwner.FElgT1, ProgressHandler, null, true);
				}
				catch (Exception E)
				{
					// If the handler asks for a rethrow the exception propagates; otherwise the
					// method returns with FFinished still false.
					if (DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					return;
				}
				FFinished = true;
			}
			finally
			{
				LDestroy(ref AKPrim);
				LDestroy(ref Nod);
				LDestroy(ref no);
				LDestroy(ref One);
			}
		}

		/// <summary>
		/// Computes T2 = P minus One, draws odd candidates k until gcd(k, T2) is 1, and stores the
		/// second LGCD output in FElgKInv. It then stores G^k mod P in FElgA, passing this thread
		/// as the progress data.
		/// </summary>
		internal void ElgamalSign()
		{
			TLInt AKPrim = default(TLInt);
			TLInt Nod = default(TLInt);
			TLInt One = default(TLInt);
			LCreate(out AKPrim);
			LCreate(out Nod);
			LCreate(out One);
			try
			{
				LSub(FOwner.FElgP, One, ref FOwner.FElgT2);
				do
				{
					LGenerate(ref AKPrim, FOwner.FElgP.Length);
					while (LGreater(AKPrim, FOwner.FElgP))
					{
						LShr(ref AKPrim);
					}
					AKPrim.Digits[(Int32)(0)] = AKPrim.Digits[(Int32)(0)] | 1;
					LGCD(AKPrim, FOwner.FElgT2, ref Nod, ref FOwner.FElgKInv);
				}
				while (!((Nod.Length == 1) && (Nod.Digits[(Int32)(0)] == 1)));
				try
				{
					LMModPower(FElgG, AKPrim, FOwner.FElgP, ref FOwner.FElgA, ProgressHandler, this, true);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					return;
				}
				FFinished = true;
			}
			finally
			{
				LDestroy(ref AKPrim);
				LDestroy(ref Nod);
				LDestroy(ref One);
			}
		}

		/// <summary>
		/// Generates a prime into FOwner.FPrime with FBits shifted right by 5 as the length
		/// argument, so 1024 bits gives 32.
		/// </summary>
		internal void PrimeGeneration()
		{
			try
			{
				LGenPrime(FOwner.FPrime, (FBits >> 5), false, ProgressHandler, null, true);
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return;
			}
			FFinished = true;
		}

		/// <summary>
		/// Draws a random K, computes FElgG^K mod FDSAP into FDSAT1, then reduces it mod FDSAQ into
		/// FDSAR; FDSAR is computed only if the power succeeds.
		/// </summary>
		internal void DSASign()
		{
			SBRndGenerateLInt(FOwner.FDSAK, 18);
			try
			{
				LMModPower(FElgG, FOwner.FDSAK, FOwner.FDSAP, ref FOwner.FDSAT1, ProgressHandler, null, true);
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return;
			}
			LModEx(FOwner.FDSAT1, FOwner.FDSAQ, ref FOwner.FDSAR);
			FFinished = true;
		}

		/// <summary>
		/// Works in two steps. Generate fills byte buffers and a DER key blob sized from FBits,
		/// then DecodePrivateKey parses that blob into all eight components, which are copied into
		/// the owner's numbers using the lengths the calls wrote back. For 2048 bits, i is 256, the
		/// modulus buffer is 260 bytes and the blob buffer is 1024 + 129 + 5 + 64 = 1222 bytes.
		/// </summary>
		internal void RSAGeneration()
		{
			Byte[] PRSAM = null;
			Byte[] PRSAPubExp = null;
			Byte[] PRSAPrivExp = null;
			Byte[] PRSAPrime1 = null;
			Byte[] PRSAPrime2 = null;
			Byte[] PRSAExp1 = null;
			Byte[] PRSAExp2 = null;
			Byte[] PRSACoeff = null;
			Byte[] PKeyBlob = null;
			try
			{
				Int32 RSAMLength;
				Int32 InKeyBlobLength;
				Int32 PrivateKeyBlobLength;
				Int32 InPrimeLength;
				Int32 InPrimeLength2;
				Int32 InExp1Length;
				Int32 InExp2Length;
				Int32 InCoeffLength;
				Int32 OutPrimeLength;
				Int32 OutPrimeLength2;
				Int32 DERKeyBlobLength;
				Int32 i;
				
				i = (FBits >> 3);

				
				RSAMLength = i + 4;
				OutPrimeLength = i + 4;
				OutPrimeLength2 = i + 4;
				DERKeyBlobLength = i*4 + ((i >> 1) + 1) + 5 + 64;
				SetLength(ref PRSAM, RSAMLength);
				SetLength(ref PRSAPrivExp, OutPrimeLength);
				SetLength(ref PRSAPubExp, OutPrimeLength2);
				SetLength(ref PKeyBlob, DERKeyBlobLength);
				if (!SBRSA.__Global.Generate(FBits, ref PRSAM, ref RSAMLength, ref PRSAPubExp,
					ref OutPrimeLength2, ref PRSAPrivExp, ref OutPrimeLength, ref PKeyBlob,
					ref DERKeyBlobLength, (long Total, long Current, object Data, ref bool Cancel) => { Cancel = !ProgressHandler(Data); }, this))
				{
					throw new EElPublicKeyAsyncCalculatorError("RSA generation failed");
				}

				// The length variables are reset to buffer sizes because Generate overwrote the
				// shared ones with actual lengths through ref.
				InPrimeLength = i;
				InPrimeLength2 = i;
				InExp1Length = i;
				InExp2Length = i;
				InCoeffLength = i;
				InKeyBlobLength = i + 4;
				OutPrimeLength2 = i + 4;
				OutPrimeLength = i + 4;
				SetLength(ref PRSAPrime1, InPrimeLength);
				SetLength(ref PRSAPrime2, InPrimeLength2);
				SetLength(ref PRSAExp1, InExp1Length);
				SetLength(ref PRSAExp2, InExp2Length);
				SetLength(ref PRSACoeff, InCoeffLength);
				// Resizes the blob to the length Generate reported, so only the real encoding is
				// decoded and later copied.
				SetLength(ref PKeyBlob, DERKeyBlobLength);
				SetLength(ref PRSAM, InKeyBlobLength);
				SetLength(ref PRSAPubExp, OutPrimeLength2);
				SetLength(ref PRSAPrivExp, OutPrimeLength);
				if (!SBRSA.__Global.DecodePrivateKey(PKeyBlob, ref PRSAM, ref InKeyBlobLength, ref PRSAPubExp,
					ref OutPrimeLength2, ref PRSAPrivExp, ref OutPrimeLength, ref PRSAPrime1, ref InPrimeLength, ref PRSAPrime2, ref InPrimeLength2,
					ref PRSAExp1, ref InExp1Length, ref PRSAExp2, ref InExp2Length, ref PRSACoeff, ref InCoeffLength))
				{
					throw new EElPublicKeyAsyncCalculatorError("RSA private key decoding failed");
				}

				// The owner gets its own copy of the blob because PKeyBlob is released in the
				// finally block.
				PrivateKeyBlobLength = DERKeyBlobLength;
				SetLength(ref FOwner.FKeyBlob, PrivateKeyBlobLength);
				SBMove(PKeyBlob, (Int32)(0), FOwner.FKeyBlob, (Int32)(0), PrivateKeyBlobLength);

				PointerToLInt(ref FOwner.FRSAM, PRSAM, InKeyBlobLength);
				PointerToLInt(ref FOwner.FRSAPrivExp, PRSAPrivExp, OutPrimeLength);
				PointerToLInt(ref FOwner.FRSAPubExp, PRSAPubExp, OutPrimeLength2);
				PointerToLInt(ref FOwner.FRSAPrime1, PRSAPrime1, InPrimeLength);
				PointerToLInt(ref FOwner.FRSAPrime2, PRSAPrime2, InPrimeLength2);
				PointerToLInt(ref FOwner.FRSAExp1, PRSAExp1, InExp1Length);
				PointerToLInt(ref FOwner.FRSAExp2, PRSAExp2, InExp2Length);
				PointerToLInt(ref FOwner.FRSACoeff, PRSACoeff, InCoeffLength);
				FFinished = true;
			}
			finally
			{
				ReleaseArray(ref PRSAM);
				ReleaseArray(ref PRSAPrivExp);
				ReleaseArray(ref PRSAPubExp);
				ReleaseArray(ref PRSAPrime1);
				ReleaseArray(ref PRSAPrime2);
				ReleaseArray(ref PRSAExp1);
				ReleaseArray(ref PRSAExp2);
				ReleaseArray(ref PRSACoeff);
				ReleaseArray(ref PKeyBlob);
			}
		}
				
		/// <summary>
		/// Generates DSA parameters and a key pair into buffers sized from FBits, then copies P, Q,
		/// G, X, Y and the DER blob into the owner. For 1024 bits, i is 128, the P, G, Y and X
		/// buffers are 132 bytes, Q is 20 and the blob is 132*4 + 85 = 613. A failed Generate
		/// throws straight to Execute's handler.
		/// </summary>
		internal void DSAGeneration()
		{
			Int32 i;
			Int32 PLength;
			Int32 QLength;
			Int32 GLength;
			Int32 YLength;
			Int32 XLength;
			Int32 DERKeyBlobLength;
			Byte[] PP = null;
			Byte[] PQ = null;
			Byte[] PG = null;
			Byte[] PY = null;
			Byte[] PX = null;
			Byte[] PKeyBlob = null;
			try
			{
				i = FBits >> 3;

				PLength = i + 4;
				QLength = 20;
				GLength = i + 4;
				YLength = i + 4;
				XLength = i + 4;
				DERKeyBlobLength = PLength*4 + 85;
				SetLength(ref PP, PLength);
				SetLength(ref PQ, QLength);
				SetLength(ref PG, GLength);
				SetLength(ref PY, YLength);
				SetLength(ref PX, XLength);
				SetLength(ref PKeyBlob, DERKeyBlobLength);
				if (!SBDSA.__Global.Generate(FBits, ref PP, ref PLength, ref PQ, ref QLength, ref PG,
					ref GLength, ref PY, ref YLength, ref PX, ref XLength, ref PKeyBlob,
					ref DERKeyBlobLength, ProgressHandler, this))
				{
					throw new EElPublicKeyAsyncCalculatorError("DSA generation failed");
				}
					
				PointerToLInt(ref FOwner.FDSAP, PP, PLength);
				PointerToLInt(ref FOwner.FDSAQ, PQ, QLength);
				PointerToLInt(ref FOwner.FDSAG, PG, GLength);
				PointerToLInt(ref FOwner.FDSAX, PX, XLength);
				PointerToLInt(ref FOwner.FDSAY, PY, YLength);

				SetLength(ref FOwner.FKeyBlob, DERKeyBlobLength);
				SBMove(PKeyBlob, (Int32)(0), FOwner.FKeyBlob, (Int32)(0), DERKeyBlobLength);

				FFinished = true;
			}
			finally
			{
				ReleaseArray(ref PP);
				ReleaseArray(ref PQ);
				ReleaseArray(ref PG);
				ReleaseArray(ref PY);
				ReleaseArray(ref PX);
				ReleaseArray(ref PKeyBlob);
			}
		}
				
		/// <summary>
		/// Lets the Elgamal generator fill the owner's FElgP, FElgT1, FElgT2 and FElgT3 directly,
		/// and throws to Execute if it reports failure.
		/// </summary>
		internal void ElgamalGeneration()
		{
			if (!SBElgamal.__Global.Generate(FBits, FOwner.FElgP, FOwner.FElgT1, FOwner.FElgT2, FOwner.FElgT3, ProgressHandler, this))
			{
				throw new EElPublicKeyAsyncCalculatorError("Elgamal generation failed");
			}
			FFinished = true;
		}
		
		/// <summary>
		/// Returns false once Terminated is set, which the long-running routines take as a request
		/// to stop. Data is ignored.
		/// </summary>
		internal Boolean ProgressHandler(Object Data)
		{
			return !(Terminated);
		}

		/// <summary>
		/// Dispatches on the owner's token type; a type with no case does nothing but still reaches
		/// OnThreadTerminate. If DefaultExceptionHandler asks for a rethrow, the owner is not
		/// notified.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				switch (FOwner.FTokenType)
				{
					case TSBPublicKeyComputationTokenType.ttElgamalEncrypt:
						{
							ElgamalEncrypt();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttElgamalSign:
						{
							ElgamalSign();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttPrimeGeneration:
						{
							PrimeGeneration();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttDSASign:
						{
							DSASign();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttDSAGeneration:
						{
							DSAGeneration();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttRSAGeneration:
						{
							RSAGeneration();
							break;
						}
					case TSBPublicKeyComputationTokenType.ttElgamalGeneration:
						{
							ElgamalGeneration();
							break;
						}
				}
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, ""))
				{
					throw;
				}
			}
			FOwner.OnThreadTerminate(this);
		}

		/// <summary>
		/// Starts suspended, so the thread has to be resumed before Execute runs against this
		/// owner.
		/// </summary>
		public TElPublicKeyComputationThread(TElPublicKeyComputationToken Owner)
			: base(true)
		{
			FOwner = Owner;
			LCreate(out FElgG);
			LCreate(out FElgY);
			FFinished = false;
		}
		
		/// <summary>
		/// Leaves FOwner null, and Execute dereferences FOwner, so an owner has to be assigned
		/// before the thread runs.
		/// </summary>
		public TElPublicKeyComputationThread(Boolean CreateSuspended)
			: base(CreateSuspended)
		{
			FOwner = null;
			LCreate(out FElgG);
			LCreate(out FElgY);
			FFinished = false;
		}
		
		/// <summary>
		/// Frees only the two numbers created by the constructors; the results in the owner's
		/// fields are left untouched.
		/// </summary>
		virtual public void Destroy()
		{
			LDestroy(ref FElgG);
			LDestroy(ref FElgY);
		}

		/// <summary>
		/// Hands disposal to the shared helper, passing this instance.
		/// </summary>
		public void Dispose() {
			FDisposalHelper.DisposeOfMe(this, true);
		}
	}
}
