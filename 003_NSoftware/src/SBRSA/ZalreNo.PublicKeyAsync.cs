/*
 * Runs public-key work on worker threads and hands back the results: Elgamal encryption and
 * signing, DSA signing, and prime, RSA, DSA and Elgamal key generation. A caller gets a token from
 * one of the calculator's Begin methods, which builds the token, passes it the inputs and resumes
 * its worker thread. The matching End method checks the token type, polls until the worker has
 * cleared the token's thread reference, and throws if the work did not finish. It then copies or
 * combines the token's numbers into the caller's outputs. The calculator keeps every live token in
 * a list guarded by a critical section, so destroying the calculator stops and frees them all; a
 * shared calculator is built on first request by a global accessor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using SBUtils;
using SBArrayUtils;
using SBPublicKeyAsync;
using SBPublicKeyCommon;
using SBSilverlockCrypt;
using SBConstants;
using SBX509;
using SBMath;
using SBRDN;
using SBActiveX;
using SBThreading;
namespace SBRSA
{
	/// <summary>
	/// Empty class that only derives from the namespace's __Global; it adds no members.
	/// </summary>
	public class Unit : __Global
	{
		public Unit() {}
	}
}
namespace SBPKIAsync {
//--------------------------------------------------------------------
// TElPublicKeyComputationToken class declaration
//--------------------------------------------------------------------

    public class TElPublicKeyComputationToken : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Worker thread for this token; it is set to null once the thread terminates, and every
        /// wait loop and the Finished property poll for that null.
        /// </summary>
        internal SBThreading.TElThread FThread;
        /// <summary>
        /// Copied from the worker's own finished flag at termination; false after the thread ends
        /// means the work was cut short, and every End method then throws the canceled error.
        /// </summary>
        internal bool FThreadFinished;
        internal TElPublicKeyAsyncCalculator FOwner;
        internal TSBPublicKeyComputationTokenType FTokenType;

        /// <summary>
        /// Termination handler for the worker. It expects Sender to be the worker thread and
        /// records whether it completed. Clearing FThread must come last, because waiters stop
        /// polling as soon as FThread is null and then read FThreadFinished.
        /// </summary>
        internal void OnThreadTerminate(Object Sender)
        {
            FThreadFinished = (Sender as TElPublicKeyComputationThread).FFinished;
            FThread = null;
        }

        public TSBPublicKeyComputationTokenType TokenType { get { return FTokenType; } }
        /// <summary>
        /// Reports completion only from the thread reference being null, so a canceled token also
        /// counts as finished; FThreadFinished tells the two apart.
        /// </summary>
        internal bool GetFinished()
        {
            bool ret = FThread == null;
            return ret;
        }
        
        /// <summary>
        /// The Elgamal fields below, like the prime, RSA and DSA fields, are aliases of slots in
        /// FLIntArray set up by the constructor. Only the group that matches the token type holds
        /// meaningful values.
        /// </summary>
        internal SBMath.TLInt FElgA;
        internal SBMath.TLInt FElgP;
        internal SBMath.TLInt FElgT1;
        internal SBMath.TLInt FElgT2;
        internal SBMath.TLInt FElgT3;
        internal SBMath.TLInt FElgKInv;

        /// <summary>
        /// Stores P in slot 1 and hands G and Y to the worker thread's own fields. It must run
        /// before Resume, while FThread is still set, or the cast would fail.
        /// </summary>
        protected internal void BeginElgamalEncryption(SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y)
        {
            SBMath.__Global.LCopy(ref FElgP, P);
            SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
            SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgY, Y);
        }

        /// <summary>
        /// Same preparation as for encryption but without a public value; the worker gets G and the
        /// token keeps P.
        /// </summary>
        protected internal void BeginElgamalSigning(SBMath.TLInt P, SBMath.TLInt G)
        {
            SBMath.__Global.LCopy(ref FElgP, P);
            SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
        }

        internal SBMath.TLInt FPrime;

        /// <summary>
        /// Only passes the requested bit length to the worker; the prime is read back from FPrime
        /// (slot 0) by EndPrimeGeneration.
        /// </summary>
        protected internal void BeginPrimeGeneration(int Bits)
        {
            (FThread as TElPublicKeyComputationThread).FBits = Bits;
        }

        /// <summary>
        /// RSA results fill all eight slots in order: modulus 0, private exponent 1, public
        /// exponent 2, primes 3 and 4, CRT exponents 5 and 6, coefficient 7.
        /// </summary>
        internal SBMath.TLInt FRSAM;
        internal SBMath.TLInt FRSAPrivExp;
        internal SBMath.TLInt FRSAPubExp;
        internal SBMath.TLInt FRSAPrime1;
        internal SBMath.TLInt FRSAPrime2;
        internal SBMath.TLInt FRSAExp1;
        internal SBMath.TLInt FRSAExp2;
        internal SBMath.TLInt FRSACoeff;
        /// <summary>
        /// DSA fields share slots 0 to 7 with the RSA fields above. FDSAT1 is scratch space that
        /// EndDSASigning overwrites.
        /// </summary>
        internal SBMath.TLInt FDSAP;
        internal SBMath.TLInt FDSAQ;
        internal SBMath.TLInt FDSAG;
        internal SBMath.TLInt FDSAY;
        internal SBMath.TLInt FDSAX;
        internal SBMath.TLInt FDSAT1;
        internal SBMath.TLInt FDSAR;
        internal SBMath.TLInt FDSAK;

        /// <summary>
        /// P and Q go into slots 0 and 1, where EndDSASigning later reads Q as the modulus; G is
        /// handed to the worker through the same FElgG field the Elgamal paths use.
        /// </summary>
        protected internal void BeginDSASigning(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G)
        {
            SBMath.__Global.LCopy(ref FDSAP, P);
            SBMath.__Global.LCopy(ref FDSAQ, Q);
            SBMath.__Global.LCopy2((FThread as TElPublicKeyComputationThread).FElgG, G);
        }

        protected internal void BeginRSAGeneration(int Bits)
        {
            (FThread as TElPublicKeyComputationThread).FBits = Bits;
        }

        protected internal void BeginDSAGeneration(int Bits)
        {
            (FThread as TElPublicKeyComputationThread).FBits = Bits;
        }

        protected internal void BeginElgamalGeneration(int Bits)
        {
            (FThread as TElPublicKeyComputationThread).FBits = Bits;
        }

        /// <summary>
        /// Start and Resume do the same thing; both only act while a worker still exists, so
        /// calling either after termination does nothing.
        /// </summary>
        protected internal void Start()
        {
            if (FThread != null) FThread.Resume();
        }

        protected internal void Resume()
        {
            if (FThread != null) FThread.Resume();
        }

        /// <summary>
        /// Asks the worker to terminate without waiting; callers that need it gone poll FThread
        /// afterwards.
        /// </summary>
        protected internal void Stop()
        {
            if (FThread != null) FThread.Terminate();
        }

        /// <summary>
        /// Blocks the caller in 50 ms steps until the termination handler clears FThread; it
        /// returns at once if the thread has already ended.
        /// </summary>
        protected internal void Wait()
        {
            while (FThread != null)
                SBThreading.__Global.Sleep(50);
        }

        /// <summary>
        /// Encoded key produced by RSA or DSA generation; the blob overloads of the End methods
        /// copy it out, and null is treated as length zero.
        /// </summary>
        internal byte[] FKeyBlob;
        /// <summary>
        /// Eight big integers that every operation shares; the named fields are aliases of these
        /// slots, so writing one alias changes the others that share its index.
        /// </summary>
        internal SBMath.TLInt[] FLIntArray = new SBMath.TLInt[8];
        /// <summary>
        /// Caller-owned value stored with the token and never read by this code.
        /// </summary>
        internal Object FData;
        public bool Finished { get { return GetFinished(); } }
        public Object Data { get { return FData; } set { FData = value; } }

        /// <summary>
        /// Builds the worker before anything else, so the Begin helpers can reach it. The token
        /// registers itself with the owner so that the owner's teardown can free it.
        /// FreeOnTerminate means the thread object cleans itself up when it ends.
        /// </summary>
        public TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType TokenType, TElPublicKeyAsyncCalculator Owner)
            : base()
        {
            FThread = new TElPublicKeyComputationThread(this);
            FThread.FreeOnTerminate = true;
            FTokenType = TokenType;
            FOwner = Owner;
            FOwner.AddTokenToList (this);
            int Id;
            // All eight slots are created here and destroyed together in Destroy; the alias
            // assignments that follow only copy references into them.
            for (Id = 0; Id <= 7; Id++)
                SBMath.__Global.LCreate(out FLIntArray[Id]); 
            // Slots 2 and 3 get no Elgamal alias; for DSA they hold G and Y, and for RSA the
            // public exponent and first prime.
            FElgA = FLIntArray[0];
            FElgP = FLIntArray[1];
            FElgT1 = FLIntArray[4];
            FElgT2 = FLIntArray[5];
            FElgT3 = FLIntArray[6];
            FElgKInv = FLIntArray[7];
            FPrime = FLIntArray[0];
            FRSAM = FLIntArray[0];
            FRSAPrivExp = FLIntArray[1];
            FRSAPubExp = FLIntArray[2];
            FRSAPrime1 = FLIntArray[3];
            FRSAPrime2 = FLIntArray[4];
            FRSAExp1 = FLIntArray[5];
            FRSAExp2 = FLIntArray[6];
            FRSACoeff = FLIntArray[7];
            FDSAP = FLIntArray[0];
            FDSAQ = FLIntArray[1];
            FDSAG = FLIntArray[2];
            FDSAY = FLIntArray[3];
            FDSAX = FLIntArray[4];
            FDSAT1 = FLIntArray[5];
            FDSAR = FLIntArray[6];
            FDSAK = FLIntArray[7];
        }

        /// <summary>
        /// Stops a running worker and waits in 100 ms steps for it to clear FThread before
        /// releasing the token from its owner. Only after that does it destroy the big integers, so
        /// the worker never touches freed slots.
        /// </summary>
        public override void Destroy()
        {
            if (FThread != null)
            {
                Stop();
                while (FThread != null)
                    SBThreading.__Global.Sleep(100);
            }
            // Release finds the token finished at this point and only removes it from the owner's
            // list.
            FOwner.Release(this);
            int Id;
            for (Id = 0; Id <= 7; Id++)
                SBMath.__Global.LDestroy(ref FLIntArray[Id]);
            FOwner = null;
            base.Destroy();
        }

        /// <summary>
        /// Terminates and waits only if a worker still exists; after a cancel, the End methods
        /// throw because FThreadFinished stays false.
        /// </summary>
        public void Cancel()
        {
            if (FThread != null)
            {
                FThread.Terminate();
                Wait();
            }
        }
    }; // class TElPublicKeyComputationToken


//--------------------------------------------------------------------
// TElPublicKeyAsyncCalculator class declaration
//--------------------------------------------------------------------

    public class TElPublicKeyAsyncCalculator : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Every token created with this calculator as owner, in creation order; read and changed
        /// only while FCS is held.
        /// </summary>
        internal SBLists.ArrayList FThreads;
        internal SBThreading.TElCriticalSection FCS;

        /// <summary>
        /// Frees every registered token under the lock and then empties the list. It walks from the
        /// end, so a token that removes itself while being freed does not shift the indices still
        /// to be visited.
        /// </summary>
        internal void KillThreads()
        {
            FCS.Acquire();
            try
            {
                int Index;
                for (Index = FThreads.Count-1; Index >= 0; Index--)
                    (FThreads[Index] as TElPublicKeyComputationToken).Free();
                FThreads.Clear();
            }
            finally
            {
                FCS.Release();
            }
        }

        /// <summary>
        /// Called from the token constructor, so a token is listed before its worker is resumed.
        /// </summary>
        internal void AddTokenToList(TElPublicKeyComputationToken Token)
        {
            FCS.Acquire();
            try
            {
                FThreads.Add(Token);
            }
            finally
            {
                FCS.Release();
            }
        }

        internal void RemoveTokenFromList(TElPublicKeyComputationToken Token)
        {
            FCS.Acquire();
            try
            {
                FThreads.Remove(Token);
            }
            finally
            {
                FCS.Release();
            }
        }

        /// <summary>
        /// Terminates and waits for an unfinished token's worker before unlisting it; for a
        /// finished token it only unlists.
        /// </summary>
        internal void Release(TElPublicKeyComputationToken Token)
        {
            if (!Token.Finished)
            {
                Token.FThread.Terminate();
                Token.Wait();
            }
            RemoveTokenFromList(Token);
        }

        public TElPublicKeyAsyncCalculator() : base() 
        {
            FThreads = new SBLists.ArrayList();
            FCS = new SBThreading.TElCriticalSection();
        }

        /// <summary>
        /// Kills all tokens first, because they refer back to FThreads and FCS, and only then frees
        /// the list and the lock.
        /// </summary>
        public override void Destroy()
        {
            KillThreads();
            object o;
            o = FThreads; SBUtils.__Global.FreeAndNil(ref o); FThreads = (SBLists.ArrayList)o;
            o = FCS; SBUtils.__Global.FreeAndNil(ref o); FCS = (SBThreading.TElCriticalSection)o;
            base.Destroy();
        }

        /// <summary>
        /// The inputs must be given to the token before Resume, because the worker may read them as
        /// soon as it runs.
        /// </summary>
        public TElPublicKeyComputationToken BeginElgamalEncryption(SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt Y)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalEncrypt, this);
            Result.BeginElgamalEncryption(P,  G,  Y);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// After the worker finishes, A is the token's first value and B is (T1 · Src) mod P. For
        /// example, T1 = 5, Src = 7 and P = 11 give 35 mod 11 = 2.
        /// </summary>
        public void EndElgamalEncryption(TElPublicKeyComputationToken Token, SBMath.TLInt Src, SBMath.TLInt A, SBMath.TLInt B)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalEncrypt)
                throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal encryption token");
            // Polls in 50 ms steps rather than blocking on a handle; this returns at once if the
            // token has already ended.
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.__Global.LCopy(ref A, Token.FElgA);
            SBMath.TLInt Res;
            SBMath.__Global.LCreate(out Res);
            try
            {
                SBMath.__Global.LMult(Token.FElgT1, Src, ref Res);
                SBMath.__Global.LModEx(Res, Token.FElgP, ref B);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref Res);            
            }
        }

        public TElPublicKeyComputationToken BeginElgamalSigning(SBMath.TLInt P, SBMath.TLInt G)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalSign, this);
            Result.BeginElgamalSigning(P,  G);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// Computes T3 = (A·X) mod T2 into the token's own slot, then B = ((Src − T3) · KInv) mod
        /// T2, with A returned unchanged. Worked example: T2 = 10, A = 3, X = 4 gives T3 = 2. With
        /// Src = 1, which is not greater, Res = 11 and B = 9; with KInv = 7, B becomes 63 mod 10 =
        /// 3.
        /// </summary>
        public void EndElgamalSigning(TElPublicKeyComputationToken Token, SBMath.TLInt X, SBMath.TLInt Src, SBMath.TLInt A, SBMath.TLInt B)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalSign)
                throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal signing token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.TLInt Res;
            SBMath.__Global.LCreate(out Res);
            try
            {
                SBMath.__Global.LMult(Token.FElgA, X, ref Res);
                // Overwrites the token's T3 slot, so calling End twice on one token would reuse
                // the changed value.
                SBMath.__Global.LModEx(Res, Token.FElgT2, ref Token.FElgT3);
                SBMath.__Global.LCopy(ref A, Token.FElgA);
                // When Src is not above T3, T2 is added first so the subtraction stays
                // non-negative; when Src equals T3 this gives T2, which the final mod turns into
                // 0.
                if (!(SBMath.__Global.LGreater(Src, Token.FElgT3)))
                    SBMath.__Global.LAdd(Src, Token.FElgT2, ref Res);
                else
                    SBMath.__Global.LCopy(ref Res, Src);        
                SBMath.__Global.LSub(Res, Token.FElgT3, ref B);
                SBMath.__Global.LMult(B, Token.FElgKInv, ref Res);
                SBMath.__Global.LModEx(Res, Token.FElgT2, ref B);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref Res);            
            }
        }

        public TElPublicKeyComputationToken BeginPrimeGeneration(int Bits)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttPrimeGeneration, this);
            Result.BeginPrimeGeneration(Bits);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// Copies the prime from slot 0 once the worker has finished; the type check rejects tokens
        /// from other Begin methods.
        /// </summary>
        public void EndPrimeGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt Prime)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttPrimeGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not a prime generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.__Global.LCopy(ref Prime, Token.FPrime);
        }

        public TElPublicKeyComputationToken BeginDSASigning(SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttDSASign, this);
            Result.BeginDSASigning(P,  Q,  G);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// The hash bytes from StartIndex to Size become an integer H. The result follows the DSA
        /// form S = k⁻¹·(H + X·R) mod Q, and R is returned as the worker produced it.
        /// </summary>
        public void EndDSASigning(TElPublicKeyComputationToken Token, SBMath.TLInt X, byte[] Hash, int StartIndex, int Size, SBMath.TLInt R, SBMath.TLInt S)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSASign)
                throw new EElPublicKeyAsyncCalculatorError("Not a DSA signing token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.TLInt Hl;
            SBMath.__Global.LCreate(out Hl);
            SBMath.TLInt Res;
            SBMath.__Global.LCreate(out Res);
            try
            {
                // The order matters: Res = X·R + H must be built before Hl is reused as an output
                // of LGCD on the next steps.
                SBMath.__Global.LMult(X, Token.FDSAR, ref Token.FDSAT1);
                SBUtils.__Global.PointerToLInt(ref Hl, Hash, StartIndex, Size);
                SBMath.__Global.LAdd(Token.FDSAT1, Hl, ref Res);
                // LGCD on K and Q writes into T1 and Hl; the second output takes the place of k⁻¹
                // when multiplied by Res.
                SBMath.__Global.LGCD(Token.FDSAK, Token.FDSAQ, ref Token.FDSAT1, ref Hl);
                SBMath.__Global.LMult(Hl, Res, ref Token.FDSAT1);
                SBMath.__Global.LModEx(Token.FDSAT1, Token.FDSAQ, ref S);
                SBMath.__Global.LCopy(ref R, Token.FDSAR);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref Hl);
                SBMath.__Global.LDestroy(ref Res);            
            }
        }

        public TElPublicKeyComputationToken BeginRSAGeneration(int Bits)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttRSAGeneration, this);
            Result.BeginRSAGeneration(Bits);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// Copies the eight RSA values out of their fixed slots; the worker must have filled all of
        /// them, since nothing here checks for empty values.
        /// </summary>
        public void EndRSAGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt M, SBMath.TLInt PrivE, SBMath.TLInt PubE, SBMath.TLInt Prime1, SBMath.TLInt Prime2, SBMath.TLInt Exp1, SBMath.TLInt Exp2, SBMath.TLInt Coeff)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttRSAGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not an RSA generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.__Global.LCopy(ref M, Token.FRSAM);
            SBMath.__Global.LCopy(ref PrivE, Token.FRSAPrivExp);
            SBMath.__Global.LCopy(ref PubE, Token.FRSAPubExp);
            SBMath.__Global.LCopy(ref Prime1, Token.FRSAPrime1);
            SBMath.__Global.LCopy(ref Prime2, Token.FRSAPrime2);
            SBMath.__Global.LCopy(ref Exp1, Token.FRSAExp1);
            SBMath.__Global.LCopy(ref Exp2, Token.FRSAExp2);
            SBMath.__Global.LCopy(ref Coeff, Token.FRSACoeff);
        }

        /// <summary>
        /// Two-step size query. If BlobSize is smaller than the blob it returns false and sets
        /// BlobSize to the needed length, for example 100 against a 1190-byte blob gives false with
        /// BlobSize = 1190. Otherwise it copies the blob to Blob at StartIndex and returns true. A
        /// null blob counts as length 0 and always succeeds.
        /// </summary>
        public bool EndRSAGeneration(TElPublicKeyComputationToken Token, byte[] Blob, int StartIndex, ref int BlobSize)
        {
            bool Result;
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttRSAGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not an RSA generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
	
            if (BlobSize < ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0)))
            {
                Result = false;
                BlobSize = ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0));
            }
            else
            {
                Result = true;
                BlobSize = ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0));
                // The room after StartIndex is not checked here; the caller's Blob must hold
                // StartIndex + BlobSize bytes.
                SBUtils.__Global.SBMove(Token.FKeyBlob, 0, Blob, StartIndex, BlobSize);
            }
            return Result;
        }

        public TElPublicKeyComputationToken BeginDSAGeneration(int Bits)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttDSAGeneration, this);
            Result.BeginDSAGeneration(Bits);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// Note the argument order: X is listed before Y here, while the copies fill Y from slot 3
        /// before X from slot 4.
        /// </summary>
        public void EndDSAGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt P, SBMath.TLInt Q, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSAGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not a DSA generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.__Global.LCopy(ref P, Token.FDSAP);
            SBMath.__Global.LCopy(ref Q, Token.FDSAQ);
            SBMath.__Global.LCopy(ref G, Token.FDSAG);
            SBMath.__Global.LCopy(ref Y, Token.FDSAY);
            SBMath.__Global.LCopy(ref X, Token.FDSAX);
        }

        /// <summary>
        /// Same size query and copy as the RSA blob overload, but it only accepts DSA generation
        /// tokens.
        /// </summary>
        public bool EndDSAGeneration(TElPublicKeyComputationToken Token, byte[] Blob, int StartIndex, ref int BlobSize)
        {
            bool Result;
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttDSAGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not a DSA generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
	
            if (BlobSize < ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0)))
            {
                Result = false;
                BlobSize = ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0));
            }
            else
            {
                Result = true;
                BlobSize = ((Token.FKeyBlob != null) ? (((Token.FKeyBlob) as System.Array).Length) : (0));
                SBUtils.__Global.SBMove(Token.FKeyBlob, 0, Blob, StartIndex, BlobSize);
            }
            return Result;
        }

        public TElPublicKeyComputationToken BeginElgamalGeneration(int Bits)
        {
            TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ttElgamalGeneration, this);
            Result.BeginElgamalGeneration(Bits);
            Result.Resume ();
            return Result;
        }

        /// <summary>
        /// Reads the Elgamal key from slots 1, 4, 5 and 6: P from FElgP, then G, X and Y from the
        /// T1, T2 and T3 aliases.
        /// </summary>
        public void EndElgamalGeneration(TElPublicKeyComputationToken Token, SBMath.TLInt P, SBMath.TLInt G, SBMath.TLInt X, SBMath.TLInt Y)
        {
            if (Token.TokenType != TSBPublicKeyComputationTokenType.ttElgamalGeneration)
                throw new EElPublicKeyAsyncCalculatorError("Not an Elgamal generation token");
            while (Token.FThread != null)
                SBThreading.__Global.Sleep(50);
            if (Token.FThreadFinished == false)
                throw new EElPublicKeyAsyncCalculatorError("Public key computation canceled");
            SBMath.__Global.LCopy(ref P, Token.FElgP);
            SBMath.__Global.LCopy(ref G, Token.FElgT1);
            SBMath.__Global.LCopy(ref X, Token.FElgT2);
            SBMath.__Global.LCopy(ref Y, Token.FElgT3);
        }
    }; // class TElPublicKeyAsyncCalculator


//--------------------------------------------------------------------
// Global routines declaration
//--------------------------------------------------------------------

    public static class __Global
    {
        /// <summary>
        /// Namespace-level aliases of the token type values, so callers can name them without the
        /// enum prefix.
        /// </summary>
        public const TSBPublicKeyComputationTokenType ttElgamalEncrypt = TSBPublicKeyComputationTokenType.ttElgamalEncrypt;
        public const TSBPublicKeyComputationTokenType ttElgamalSign = TSBPublicKeyComputationTokenType.ttElgamalSign;
        public const TSBPublicKeyComputationTokenType ttDSASign = TSBPublicKeyComputationTokenType.ttDSASign;
        public const TSBPublicKeyComputationTokenType ttPrimeGeneration = TSBPublicKeyComputationTokenType.ttPrimeGeneration;
        public const TSBPublicKeyComputationTokenType ttDSAGeneration = TSBPublicKeyComputationTokenType.ttDSAGeneration;
        public const TSBPublicKeyComputationTokenType ttRSAGeneration = TSBPublicKeyComputationTokenType.ttRSAGeneration;
        public const TSBPublicKeyComputationTokenType ttElgamalGeneration = TSBPublicKeyComputationTokenType.ttElgamalGeneration;

        /// <summary>
        /// Shared calculator created on first request by GetGlobalAsyncCalculator; null until then.
        /// </summary>
        internal static TElPublicKeyAsyncCalculator GlobalAsyncCalc = null;
        /// <summary>
        /// Message texts; the End methods throw the same strings written out as literals.
        /// </summary>
        internal const string SNotAnElgamalSigningToken = "Not an Elgamal signing token";
        internal const string SNotADSASigningToken = "Not a DSA signing token";
        internal const string SNotAPrimeGenerationToken = "Not a prime generation token";
        internal const string SNotAnElgamalEncryptionToken = "Not an Elgamal encryption token";
        internal const string SNotAnRSAGenerationToken = "Not an RSA generation token";
        internal const string SNotADSAGenerationToken = "Not a DSA generation token";
        internal const string SNotAnElgamalGenerationToken = "Not an Elgamal generation token";
        internal const string SRSAGenerationFailed = "RSA generation failed";
        internal const string SRSAPrivateKeyDecodingFailed = "RSA private key decoding failed";
        internal const string SDSAGenerationFailed = "DSA generation failed";
        internal const string SElgamalGenerationFailed = "Elgamal generation failed";
        internal const string SComputationCanceled = "Public key computation canceled";
        
        /// <summary>
        /// Double-checked creation: the unlocked test avoids the global lock once the calculator
        /// exists, and the second test under the lock keeps two racing callers from each creating
        /// and registering one.
        /// </summary>
        public static TElPublicKeyAsyncCalculator GetGlobalAsyncCalculator()
        {
            if (GlobalAsyncCalc == null)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (GlobalAsyncCalc == null)
                    {
                        GlobalAsyncCalc = new TElPublicKeyAsyncCalculator();
                        // Registers the new calculator with the global object registry right after
                        // creation, still under the lock.
                        SBUtils.__Global.RegisterGlobalObject(GlobalAsyncCalc);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
            TElPublicKeyAsyncCalculator Result = GlobalAsyncCalc;
	        return Result;        
        }
    }  
    
    //--------------------------------------------------------------------
    // EElPublicKeyAsyncCalculatorError class
    //--------------------------------------------------------------------
    
    class EElPublicKeyAsyncCalculatorError : SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// Raised by the End methods for a wrong token type or a canceled computation; every
        /// constructor only forwards its arguments to the base error.
        /// </summary>
        public EElPublicKeyAsyncCalculatorError(string AMessage) : base(AMessage) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}     
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}        
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElPublicKeyAsyncCalculatorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    } // class EElPublicKeyAsyncCalculatorError 
}
