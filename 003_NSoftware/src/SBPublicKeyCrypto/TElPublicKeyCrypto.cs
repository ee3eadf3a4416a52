/*
 * Drives public-key encryption, decryption, signing, detached signing, verification and detached
 * verification over byte buffers and streams, while the algorithm work itself is left to
 * Init/Update/Final hooks that a subclass overrides. Input is first turned into raw bytes in
 * FInputSpool, either copied or Base64-decoded. Output goes through WriteToOutput into FOutput or
 * straight into a stream, Base64-encoded when that is selected. Each public method checks FBusy,
 * capability and key presence, then runs an Internal* method that calls the hooks in Init, Update,
 * Final order. Begin* methods do the same checks, set FBusy and start a worker thread;
 * OnThreadTerminate records its outcome, and the matching End* call polls for it, copies the
 * results and clears FBusy.
 */
using System;
using System.IO;

using SBCustomCrypto;
using SBConstants;
using SBCryptoProv;
using SBEncoding;
using SBUtils;
using SBTypes;
using SBThreading;
using SBAlgorithmIdentifier;

namespace SBPublicKeyCrypto
{
	[PopulateAsyncMethods(true)]
	public partial class TElPublicKeyCrypto : TElCustomCrypto
	{
		/// <summary>
		/// Key used by every operation; the public methods require its PublicKey flag (encrypt,
		/// verify) or SecretKey flag (decrypt, sign). Its FCryptoKey and FProvider also steer
		/// GetSuitableCryptoProvider.
		/// </summary>
		protected internal TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Result bytes in buffer mode, which the public buffer methods and the End* methods copy
		/// into the caller's array. In stream mode it briefly holds only the Base64 tail before
		/// that tail is written to the stream and the array is emptied.
		/// </summary>
		protected internal byte[] FOutput;
		protected internal Stream FOutputStream;
		/// <summary>
		/// Decides whether WriteToOutput appends to FOutput or writes to FOutputStream. The End*
		/// methods also use it to tell buffer jobs from stream jobs, so calling the End overload of
		/// the wrong kind throws "Incorrect function call".
		/// </summary>
		protected internal bool FOutputIsStream;
		/// <summary>
		/// Forwarded to the provider context through AdjustContextProps and SetInputIsHash. In
		/// detached signing and verification it also makes the data skip Base64 input decoding, so
		/// a ready hash is always taken as raw bytes.
		/// </summary>
		protected internal bool FInputIsHash;
		protected internal TSBPublicKeyCryptoEncoding FInputEncoding;
		protected internal TSBPublicKeyCryptoEncoding FOutputEncoding;
		/// <summary>
		/// Streaming Base64 states for input decoding and output encoding. Every operation
		/// re-initializes the one it uses before the first block, so no state from an earlier call
		/// carries over.
		/// </summary>
		protected internal TSBBase64Context FInB64Ctx;
		protected internal TSBBase64Context FOutB64Ctx;
		/// <summary>
		/// Decoded input shared by many steps and reused freely. In detached verification it holds
		/// the signature first and then the data, and in the stream loops it holds each chunk's
		/// decoded bytes. Its contents are therefore valid only until the next decode.
		/// </summary>
		protected internal byte[] FInputSpool;
		/// <summary>
		/// True from a successful Begin* until End* or CancelAsyncOperation clears it. While it is
		/// set, every synchronous and Begin* method throws "Async operation pending", and every
		/// setter silently ignores new values.
		/// </summary>
		protected internal bool FBusy;
		/// <summary>
		/// Set only by OnThreadTerminate, after the worker's results have been copied. The End*
		/// methods and CancelAsyncOperation poll it every 50 ms.
		/// </summary>
		protected internal bool FAsyncOperationFinished;
		protected internal TSBAsyncOperationFinishedEvent FOnAsyncOperationFinished;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Provider context for the current key and algorithm. Reset and Destroy release it through
		/// its own provider. While it exists, SetInputIsHash and SetHashAlgorithm push their values
		/// into it, and GetHashAlgorithm reads the value back from it.
		/// </summary>
		protected internal TElCustomCryptoContext FContext;
		protected internal bool FAsyncOperationSucceeded;
		protected internal string FAsyncOperationError;
		protected internal TSBPublicKeyOperation FAsyncOperation;
		protected internal TSBPublicKeyVerificationResult FVerificationResult;
		protected internal TElThread FWorkingThread;
		/// <summary>
		/// Hash algorithm number kept for when no context exists; GetHashAlgorithm prefers the
		/// context's value whenever a context is present.
		/// </summary>
		protected internal int FHashAlg;
		
		/// <summary>
		/// Adds the input-is-hash flag, converted to a buffer, to the parameters used when a
		/// context is created. The method is virtual so a subclass can add its own properties next
		/// to this one.
		/// </summary>
		protected internal virtual void AdjustContextProps(TElCPParameters Params)
		{
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash), 0);
		}
		
		/// <summary>
		/// Empty hook that a subclass can override to read properties back from the context.
		/// </summary>
		protected internal virtual void SaveContextProps()
		{
		}
		
		/// <summary>
		/// Fills FInputSpool from InData[InIndex..InIndex+InSize). In binary mode the spool is
		/// resized to exactly InSize and the bytes are copied. In Base64 mode the whole range is
		/// decoded in one go with a freshly initialized context and then finalized, and invalid
		/// text throws at either step.
		/// </summary>
		protected internal void DecodeInput(byte[] InData, int InIndex, int InSize)
		{
			if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBinary)
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBUtils.__Global.SBMove(InData, InIndex, FInputSpool, 0, InSize);
			}
			else
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
				int i = 0;
				// Two-pass sizing: the first call starts with i = 0 and reports in i how many
				// bytes are needed, the spool is resized to that, and the second call decodes into
				// it. The Base64 calls throughout the class follow this pattern.
				SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize, ref FInputSpool, 0, ref i);
				SBUtils.__Global.SetLength(ref FInputSpool, i);
				if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InData, InIndex, InSize, ref FInputSpool, 0, ref i))
				{
					throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
				}
				int j = 0;
				// Finalizing may yield j bytes that the context still held back. In that case the
				// spool grows to i + j and finalizing is repeated so that those bytes land at
				// offset i. For example, 100 decoded bytes plus 2 held back give a spool of 102.
				bool b = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, i, ref j);
				if (j > 0)
				{
					SBUtils.__Global.SetLength(ref FInputSpool, i + j);
					b = SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, i, ref j);
				}
				if (!b)
				{
					throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
				}
			}
		}
		
		protected internal void OnThreadTerminate(object Sender)
		{
			// The worker's success flag, error text and verification result are copied before
			// FAsyncOperationFinished is set. This way an End* call polling that flag never sees
			// it set while the outcome fields still hold stale values.
			FAsyncOperationSucceeded = ((TElPublicKeyCryptoWorkingThread)FWorkingThread).Success;
			FAsyncOperationError = ((TElPublicKeyCryptoWorkingThread)FWorkingThread).ErrorMessage;
			FVerificationResult = ((TElPublicKeyCryptoWorkingThread)FWorkingThread).VerificationResult;
			// The reference is dropped because every Begin* method sets FreeOnTerminate on the
			// worker.
			FWorkingThread = null;
			FAsyncOperationFinished = true;
			// The handler runs after FAsyncOperationFinished is set, so it may call the matching
			// End* method.
			if (FOnAsyncOperationFinished != null)
			{
				FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
			}
		}
		
		/// <summary>
		/// Buffered encryption over the whole FInputSpool; a null spool is passed on as length 0.
		/// FOutput is emptied and the output encoder is reset first, so only this call's output
		/// accumulates.
		/// </summary>
		protected internal void InternalEncrypt()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			EncryptInit();
			try
			{
				EncryptUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				// EncryptFinal runs even when EncryptUpdate throws. The exception still propagates
				// afterwards, and in that case the Base64 tail below is not flushed.
				EncryptFinal();
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				// Flushes the encoder's tail. j is the current output length, the first finalize
				// reports the tail size in i, the output grows to j + i, and the second finalize
				// writes the tail at offset j. For example, with 40 encoded characters and a
				// 4-character tail, FOutput becomes 44 long with the tail at positions 40..43.
				int i = 0;
				int j = (FOutput == null? 0 : FOutput.Length);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				SBUtils.__Global.SetLength(ref FOutput, j + i);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				// In stream mode WriteToOutput sends encoded data straight to the stream, so
				// FOutput holds only the tail at this point; the tail is written out and FOutput
				// is emptied.
				if (FOutputIsStream)
				{
					FOutputStream.Write(FOutput, 0, FOutput == null? 0 : FOutput.Length);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}
			}
		}
		
		/// <summary>
		/// Count 0 means the rest of the stream; for example, a stream of length 1000 at position
		/// 200 gives Count 800. The input is read into one temporary buffer with a single Read, the
		/// Ret bytes obtained are decoded into the spool, and the buffer is released before the
		/// buffered path runs with output directed to OutStream.
		/// </summary>
		protected internal void InternalEncrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			int Ret;
			byte[] Buf = null;
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (Count == 0)
			{
				Count = (int)(InStream.Length - InStream.Position);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			Ret = InStream.Read(Buf, 0, Count);
			DecodeInput(Buf, 0, Ret);
			SBUtils.__Global.ReleaseArray(ref Buf);
			InternalEncrypt();
		}
		
		/// <summary>
		/// Same sequence as InternalEncrypt, using the Decrypt hooks: output reset, Init, Update
		/// over the whole spool, Final in a finally block, then the Base64 tail flush.
		/// </summary>
		protected internal void InternalDecrypt()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			DecryptInit();
			try
			{
				DecryptUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				DecryptFinal();
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int i = 0;
				int j = (FOutput == null? 0 : FOutput.Length);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				SBUtils.__Global.SetLength(ref FOutput, j + i);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				if (FOutputIsStream)
				{
					FOutputStream.Write(FOutput, 0, FOutput == null? 0 : FOutput.Length);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}
			}
		}
		
		/// <summary>
		/// Same read-all-then-decode approach as the stream form of InternalEncrypt, finishing
		/// through InternalDecrypt.
		/// </summary>
		protected internal void InternalDecrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			int Ret;
			byte[] Buf = null;
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (Count == 0)
			{
				Count = (int)(InStream.Length - InStream.Position);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			Ret = InStream.Read(Buf, 0, Count);
			DecodeInput(Buf, 0, Ret);
			SBUtils.__Global.ReleaseArray(ref Buf);
			InternalDecrypt();
		}
		
		/// <summary>
		/// Buffered signing with SignInit(false). Apart from that, it follows the InternalEncrypt
		/// pattern of resetting output, running Final in a finally block and flushing the Base64
		/// tail.
		/// </summary>
		protected internal void InternalSign()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			SignInit(false);
			try
			{
				SignUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				SignFinal();
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int i = 0;
				int j = (FOutput == null? 0 : FOutput.Length);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				SBUtils.__Global.SetLength(ref FOutput, j + i);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				if (FOutputIsStream)
				{
					FOutputStream.Write(FOutput, 0, FOutput == null? 0 : FOutput.Length);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}
			}
		}
		
		/// <summary>
		/// Streaming signature: the input is read in chunks of at most SB_PKC_BUFFER_SIZE bytes and
		/// passed to SignUpdate chunk by chunk. EstimateOutputSize runs after Count is resolved,
		/// and its result is discarded. Base64 input is decoded with one context for the whole
		/// stream, so a Base64 group split across two chunks is completed on the next read.
		/// </summary>
		protected internal void InternalSign(Stream InStream, Stream OutStream, int Count = 0)
		{
			int FullRead;
			int TmpSize;
			byte[] Buffer = null;
			if (Count == 0)
			{
				Count = (int)(InStream.Length - InStream.Position);
			}
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSign);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			SignInit(false);
			SBUtils.__Global.SetLength(ref Buffer, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (Count > 0)
				{
					// Each read asks for no more than the buffer length or the bytes still due,
					// whichever is smaller, and Count then drops by the number of bytes actually
					// read.
					FullRead = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(Buffer == null? 0 : Buffer.Length, Count));
					if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
					{
						TmpSize = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize))
						{
							throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
						}
						SignUpdate(FInputSpool, 0, TmpSize);
					}
					else
					{
						SignUpdate(Buffer, 0, FullRead);
					}
					Count -= FullRead;
				}
				// After the last chunk, finalizing the decoder releases any bytes it still holds,
				// using the same two-pass sizing. SignUpdate sees that remainder only when it is
				// non-empty.
				if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize);
					SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize))
					{
						throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
					}
					if (TmpSize > 0)
					{
						SignUpdate(FInputSpool, 0, TmpSize);
					}
				}
			}
			finally
			{
				// SignFinal and the buffer release run even when the loop throws. The Base64
				// output tail is then flushed from FOutput offset 0 straight to OutStream, since
				// in stream mode no earlier output is kept in FOutput.
				SignFinal();
				SBUtils.__Global.ReleaseArray(ref Buffer);
				if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
					SBUtils.__Global.SetLength(ref FOutput, TmpSize);
					if (TmpSize > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, TmpSize);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
						FOutputStream.Write(FOutput, 0, TmpSize);
					}
				}
			}
		}
		
		/// <summary>
		/// Buffered detached signing. It matches InternalSign except that SignInit receives true.
		/// </summary>
		protected internal void InternalSignDetached()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			SignInit(true);
			try
			{
				SignUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				SignFinal();
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int i = 0;
				int j = (FOutput == null? 0 : FOutput.Length);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				SBUtils.__Global.SetLength(ref FOutput, j + i);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				if (FOutputIsStream)
				{
					FOutputStream.Write(FOutput, 0, FOutput == null? 0 : FOutput.Length);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}
			}
		}
		
		/// <summary>
		/// Streaming detached signature. Unlike the stream form of InternalSign, it empties FOutput
		/// first and bypasses Base64 input decoding whenever FInputIsHash is set, so hash input is
		/// always fed to SignUpdate as raw bytes.
		/// </summary>
		protected internal void InternalSignDetached(Stream InStream, Stream OutStream, int Count = 0)
		{
			int FullRead;
			int TmpSize;
			byte[] Buffer = null;
			if (Count == 0)
			{
				Count = (int)(InStream.Length - InStream.Position);
			}
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSignDetached);
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (!FInputIsHash && FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			SignInit(true);
			SBUtils.__Global.SetLength(ref Buffer, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (Count > 0)
				{
					FullRead = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(Buffer == null? 0 : Buffer.Length, Count));
					// This condition is repeated at loop time and at finalization time, and it
					// must match the one used to initialize FInB64Ctx above, or decoding would run
					// on an uninitialized context.
					if (!FInputIsHash && FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
					{
						TmpSize = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize))
						{
							throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
						}
						SignUpdate(FInputSpool, 0, TmpSize);
					}
					else
					{
						SignUpdate(Buffer, 0, FullRead);
					}
					Count -= FullRead;
				}
				if (!FInputIsHash && FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize);
					SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize))
					{
						throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
					}
					if (TmpSize > 0)
					{
						SignUpdate(FInputSpool, 0, TmpSize);
					}
				}
			}
			finally
			{
				SignFinal();
				SBUtils.__Global.ReleaseArray(ref Buffer);
				// The tail is written only when finalizing reports bytes; with no pending output,
				// nothing is written.
				if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
					if (TmpSize > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, TmpSize);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
						FOutputStream.Write(FOutput, 0, TmpSize);
					}
				}
			}
		}
		
		/// <summary>
		/// Verification in which the signature is part of the input, so VerifyInit receives no
		/// separate signature. If the provider rejects the signature already at init, the method
		/// returns pkvrInvalidSignature and performs no update and no output work; any other
		/// exception is rethrown.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerify()
		{
			TSBPublicKeyVerificationResult Result;
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			try
			{
				VerifyInit(false, null, 0, 0);
			}
			catch (EElCryptoProviderInvalidSignatureError)
			{
				Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				return Result;
			}
			catch (Exception)
			{
				throw;
			}
			try
			{
				VerifyUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				// The result is taken in the finally block, so VerifyFinal runs even when
				// VerifyUpdate throws; that exception still propagates.
				Result = VerifyFinal();
			}
			// Any output produced during verification gets the same Base64 tail flush as the
			// encryption path.
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				int i = 0;
				int j = (FOutput == null? 0 : FOutput.Length);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				SBUtils.__Global.SetLength(ref FOutput, j + i);
				SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, j, ref i);
				if (FOutputIsStream)
				{
					FOutputStream.Write(FOutput, 0, FOutput == null? 0 : FOutput.Length);
					SBUtils.__Global.SetLength(ref FOutput, 0);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Streaming verification, chunked like the stream form of InternalSign. Here VerifyInit is
		/// not wrapped, so an invalid-signature error raised at init reaches the caller as an
		/// exception rather than as a result value.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerify(Stream InStream, Stream OutStream, int Count = 0)
		{
			TSBPublicKeyVerificationResult Result;
			int FullRead, TmpSize;
			byte[] Buffer = null;
			if (Count == 0)
			{
				Count = (int)(InStream.Length - InStream.Position);
			}
			FOutputStream = OutStream;
			FOutputIsStream = true;
			if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
			VerifyInit(false, null, 0, 0);
			SBUtils.__Global.SetLength(ref Buffer, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (Count > 0)
				{
					FullRead = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(Buffer == null? 0 : Buffer.Length, Count));
					if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
					{
						TmpSize = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize))
						{
							throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
						}
						VerifyUpdate(FInputSpool, 0, TmpSize);
					}
					else
					{
						VerifyUpdate(Buffer, 0, FullRead);
					}
					Count -= FullRead;
				}
				if (FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize);
					SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize))
					{
						throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
					}
					if (TmpSize > 0)
					{
						VerifyUpdate(FInputSpool, 0, TmpSize);
					}
				}
			}
			finally
			{
				// VerifyFinal supplies the result even if the loop fails. The read buffer is then
				// released, and the Base64 output tail is written to OutStream.
				Result = VerifyFinal();
				SBUtils.__Global.ReleaseArray(ref Buffer);
				if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
					if (TmpSize > 0)
					{
						SBUtils.__Global.SetLength(ref FOutput, TmpSize);
						SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref FOutput, 0, ref TmpSize);
						FOutputStream.Write(FOutput, 0, TmpSize);
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Assumes that VerifyInit has already received the signature and that FInputSpool now
		/// holds the data. VerifyDetached and BeginVerifyDetached prepare both, and this method
		/// only performs the update and final steps.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached()
		{
			TSBPublicKeyVerificationResult Result;
			try
			{
				VerifyUpdate(FInputSpool, 0, FInputSpool == null ? 0 : FInputSpool.Length);
			}
			finally
			{
				Result = VerifyFinal();
			}
			return Result;
		}
		
		/// <summary>
		/// InCount 0 and SigCount 0 each mean the rest of their own stream. The signature is read
		/// and decoded first and passed to VerifyInit, and the data is then streamed in chunks.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult InternalVerifyDetached(Stream InStream, Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			TSBPublicKeyVerificationResult Result;
			int FullRead;
			int TmpSize;
			bool Base64;
			byte[] Buffer = null;
			if (InCount == 0)
			{
				InCount = (int)(InStream.Length - InStream.Position);
			}
			if (SigCount == 0)
			{
				SigCount = (int)(SigStream.Length - SigStream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, SigCount);
			// The signature is read until SigCount bytes have arrived or the stream ends, and only
			// the bytes read are decoded.
			TmpSize = SBStreams.__Global.StreamRead(SigStream, ref Buffer, 0, SigCount);
			DecodeInput(Buffer, 0, TmpSize);
			// DecodeInput left FInB64Ctx finalized after decoding the signature. Re-initializing
			// it here gives the data decoding a clean state, so it must stay after DecodeInput and
			// before the loop.
			if (!FInputIsHash && FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			// VerifyInit receives the spool while it still holds the signature; the loop below
			// then overwrites the spool with data chunks.
			VerifyInit(true, FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length);
			// Unless it is a ready hash, Base64 data is decoded before VerifyUpdate, as in
			// InternalSignDetached.
			Base64 = !FInputIsHash && FInputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64;
			// The same buffer, resized from SigCount to the chunk size, is reused for the data
			// reads.
			SBUtils.__Global.SetLength(ref Buffer, __Global.SB_PKC_BUFFER_SIZE);
			try
			{
				while (InCount > 0)
				{
					FullRead = InStream.Read(Buffer, 0, (int)SBUtils.__Global.Min(Buffer == null? 0 : Buffer.Length, InCount));
					if (Base64)
					{
						TmpSize = 0;
						SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, Buffer, 0, FullRead, ref FInputSpool, 0, ref TmpSize))
						{
							throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
						}
						VerifyUpdate(FInputSpool, 0, TmpSize);
					}
					else
					{
						VerifyUpdate(Buffer, 0, FullRead);
					}
					InCount -= FullRead;
				}
				if (Base64)
				{
					TmpSize = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize);
					SBUtils.__Global.SetLength(ref FInputSpool, TmpSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref FInputSpool, 0, ref TmpSize))
					{
						throw new EElPublicKeyCryptoError("Invalid Base64 encoding");
					}
					if (TmpSize > 0)
					{
						VerifyUpdate(FInputSpool, 0, TmpSize);
					}
				}
			}
			finally
			{
				// Detached verification produces only a result, so after VerifyFinal and the
				// buffer release there is no output tail to flush.
				Result = VerifyFinal();
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			return Result;
		}
		
		/// <summary>
		/// SignInit through EstimateOutputSize are the hooks that the Internal* drivers call. In
		/// this class each of them throws "Unsupported operation", so an operation can only run in
		/// a subclass that overrides them.
		/// </summary>
		protected internal virtual void SignInit(bool Detached)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void SignFinal()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void EncryptInit()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void EncryptFinal()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void DecryptInit()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void DecryptFinal()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual TSBPublicKeyVerificationResult VerifyFinal()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// The buffer methods use the returned value to size the caller's output. The stream
		/// methods and the Begin* methods call this hook but ignore the value, and call it before
		/// any state changes, so an exception from it leaves the object idle.
		/// </summary>
		protected internal virtual int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// Sends a block of result bytes to the output. In Base64 mode the bytes go through the
		/// streaming encoder with two-pass sizing, and the encoder may hold some back until the
		/// Internal* method finalizes it. Buffer mode appends to FOutput: an existing 10 bytes plus
		/// Size 5 give 15 bytes, with the new ones at positions 10..14.
		/// </summary>
		protected internal virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			int Output, TempSize;
			byte[] B64Encoded;
			B64Encoded = null;
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				TempSize = 0;
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref B64Encoded, 0, ref TempSize);
				SBUtils.__Global.SetLength(ref B64Encoded, TempSize);
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Buffer, Index, Size, ref B64Encoded, 0, ref TempSize);
				if (FOutputIsStream)
				{
					FOutputStream.Write(B64Encoded, 0, TempSize);
				}
				else
				{
					Output = FOutput == null? 0 : FOutput.Length;
					SBUtils.__Global.SetLength(ref FOutput, Output + TempSize);
					SBUtils.__Global.SBMove(B64Encoded, 0, FOutput, Output, TempSize);
				}
				SBUtils.__Global.ReleaseArray(ref B64Encoded);
			}
			else
			{
				if (FOutputIsStream)
				{
					FOutputStream.Write(Buffer, Index, Size);
				}
				else
				{
					Output = FOutput == null? 0 : FOutput.Length;
					SBUtils.__Global.SetLength(ref FOutput, Output + Size);
					SBUtils.__Global.SBMove(Buffer, Index, FOutput, Output, Size);
				}
			}
		}
		
		/// <summary>
		/// Returns the object to buffer mode with empty output. The context is released only when
		/// it knows its provider, and ReleaseCryptoContext takes FContext by reference.
		/// </summary>
		protected internal void Reset()
		{
			SBUtils.__Global.SetLength(ref FOutput, 0);
			FOutputStream = null;
			FOutputIsStream = false;
			if (FContext != null && FContext.CryptoProvider != null)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
		}
		
		/// <summary>
		/// These static queries go through the singleton MetaClass to the static Do* methods, which
		/// in this class report no algorithms, the name "Empty" and a fixed description.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return DoIsAlgorithmSupported(MetaClass.Instance, Alg);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return DoIsAlgorithmSupported(MetaClass.Instance, OID);
		}
		
		protected internal static string GetName()
		{
			return DoGetName(MetaClass.Instance);
		}
		
		protected internal static string GetDescription()
		{
			return DoGetDescription(MetaClass.Instance);
		}
		
		/// <summary>
		/// Chooses the provider in this order: the explicit FCryptoProvider if it supports the
		/// operation; otherwise, with a manager, the key's own provider if the manager allows it
		/// and it supports the operation, else the manager's pick. Without a manager, the key's
		/// provider is used if it supports the operation, else the default manager's pick.
		/// </summary>
		protected internal virtual TElCustomCryptoProvider GetSuitableCryptoProvider(TSBPublicKeyOperation Operation, int Algorithm, TElCPParameters Pars)
		{
			TElCustomCryptoProvider Result;
			int CryptoOp;
			TElCustomCryptoKey TempKey;
			// The operation is translated into the provider's operation code. The key's
			// FCryptoKey, or null when there is no key material, goes into every support check.
			CryptoOp = GetSBPublicKeyOpToSBCryptoOpMap(Operation);
			if (FKeyMaterial != null)
			{
				TempKey = FKeyMaterial.FCryptoKey;
			}
			else
			{
				TempKey = null;
			}
			if (FCryptoProvider != null && FCryptoProvider.IsOperationSupported(CryptoOp, Algorithm, 0, TempKey, Pars))
			{
				Result = FCryptoProvider;
			}
			else if (FCryptoProviderManager != null)
			{
				// With a manager set, the key's own provider counts only if the manager allows it,
				// so the manager's allowed list limits the choice.
				if (FKeyMaterial != null && FKeyMaterial.FProvider != null && FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider) 
					&& FKeyMaterial.FProvider.IsOperationSupported(CryptoOp, Algorithm, 0, TempKey, Pars))
				{
					Result = FKeyMaterial.FProvider;
				}
				else
				{
					Result = FCryptoProviderManager.GetSuitableProvider(CryptoOp, Algorithm, 0, TempKey, Pars);
				}
			}
			else if (FKeyMaterial != null && FKeyMaterial.FProvider != null && FKeyMaterial.FProvider.IsOperationSupported(CryptoOp, Algorithm, 0, TempKey, Pars))
			{
				Result = FKeyMaterial.FProvider;
			}
			else
			{
				// This is the last resort when there is neither an explicit provider nor a manager
				// nor a capable key provider; the result is whatever the default manager returns.
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(CryptoOp, Algorithm, 0, TempKey, Pars);
			}
			return Result;
		}
		
		protected internal virtual bool GetSupportsEncryption()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		protected internal virtual bool GetSupportsSigning()
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// Ignored while an async operation runs, so the worker keeps the key it started with.
		/// </summary>
		protected internal virtual void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
			{
				return;
			}
			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// The value is also pushed into an existing context, so that context agrees with what
		/// AdjustContextProps would add when a context is created.
		/// </summary>
		protected internal void SetInputIsHash(bool Value)
		{
			if (FBusy)
			{
				return;
			}
			FInputIsHash = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
		}
		
		protected internal void SetInputEncoding(TSBPublicKeyCryptoEncoding Value)
		{
			if (FBusy)
			{
				return;
			}
			FInputEncoding = Value;
		}
		
		protected internal void SetOutputEncoding(TSBPublicKeyCryptoEncoding Value)
		{
			if (FBusy)
			{
				return;
			}
			FOutputEncoding = Value;
		}
		
		protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
		{
			if (FBusy)
			{
				return;
			}
			FOnAsyncOperationFinished = Value;
		}
		
		/// <summary>
		/// While busy, the method returns 32767 without touching the context. Otherwise it maps the
		/// context's hash-algorithm OID back to an algorithm number, or returns FHashAlg when there
		/// is no context.
		/// </summary>
		protected internal int GetHashAlgorithm()
		{
			int Result;
			if (FBusy)
			{
				Result = 32767;
				return Result;
			}
			if (FContext != null)
			{
				Result = SBConstants.__Global.GetAlgorithmByOID(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, null), false);
			}
			else
			{
				Result = FHashAlg;
			}
			return Result;
		}
		
		/// <summary>
		/// Stores the number and, when a context exists, converts it to an OID and pushes it into
		/// the context, so both places stay in step.
		/// </summary>
		protected internal void SetHashAlgorithm(int Value)
		{
			if (FBusy)
			{
				return;
			}
			FHashAlg = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(Value));
			}
		}
		
		/// <summary>
		/// A missing key is rejected every time. The key's own GetValid check runs only when the
		/// global G_CheckKeyIntegrityBeforeUse flag is set.
		/// </summary>
		protected internal void OptionallyCheckKeyMaterialValidity()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Key not found");
			}
			if (__Global.G_CheckKeyIntegrityBeforeUse && !FKeyMaterial.GetValid())
			{
				throw new EElPublicKeyCryptoError("The key is invalid");
			}
		}
		
		/// <summary>
		/// Chains to the provider-only constructor; the OID is not stored by this class.
		/// </summary>
		public TElPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}
		
		public TElPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}
		
		/// <summary>
		/// Starts idle with binary input and output encodings, no key, no worker and an empty error
		/// string. FCryptoProviderManager keeps its default null, so provider selection skips the
		/// manager branches.
		/// </summary>
		public TElPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : base()
		{
			FKeyMaterial = null;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FBusy = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FWorkingThread = null;
			FAsyncOperationError = "";
			FCryptoProvider = CryptoProvider;
		}
		
		public TElPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}
		
		public TElPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Same defaults as the provider-only constructor, plus the manager that
		/// GetSuitableCryptoProvider consults.
		/// </summary>
		public TElPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base()
		{
			FKeyMaterial = null;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FBusy = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FOnAsyncOperationFinished = null;
			FWorkingThread = null;
			FAsyncOperationError = "";
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
		}
		
		/// <summary>
		/// Releases the context through its provider and frees both working arrays, then drops
		/// every reference before calling the base Destroy. A running worker is not stopped here;
		/// only its reference is dropped.
		/// </summary>
		public override void Destroy()
		{
			if (FContext != null && FContext.CryptoProvider != null)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			SBUtils.__Global.ReleaseArrays(ref FOutput, ref FInputSpool);
			FKeyMaterial = null;
			FOutputStream = null;
			FCryptoProvider = null;
			FCryptoProviderManager = null;
			FContext = null;
			FWorkingThread = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Empty hooks for reading and writing algorithm parameters; a subclass overrides them when
		/// it has parameters.
		/// </summary>
		public virtual void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}
		
		public virtual void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
		}
		
		/// <summary>
		/// The signature is decoded into FInputSpool and passed to VerifyInit. Only then is the
		/// spool overwritten with the data, so the order of these steps must stay.
		/// </summary>
		public TSBPublicKeyVerificationResult VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			TSBPublicKeyVerificationResult Result;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(SigBuffer, SigIndex, SigSize);
			// An invalid-signature error at init becomes the pkvrInvalidSignature result, while
			// any other exception propagates to the caller.
			try
			{
				VerifyInit(true, FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length);
			}
			catch (EElCryptoProviderInvalidSignatureError)
			{
				Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				return Result;
			}
			catch (Exception)
			{
				throw;
			}
			// A ready hash is copied raw even in Base64 mode; any other data goes through
			// DecodeInput and is decoded when Base64 input is selected.
			if (!FInputIsHash)
			{
				DecodeInput(InBuffer, InIndex, InSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}
			Result = InternalVerifyDetached();
			return Result;
		}
		
		/// <summary>
		/// Runs the same checks as the buffer form and then hands both streams and counts to
		/// InternalVerifyDetached, where a count of 0 means the rest of that stream.
		/// </summary>
		public TSBPublicKeyVerificationResult VerifyDetached(Stream InStream, Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			TSBPublicKeyVerificationResult Result;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			Result = InternalVerifyDetached(InStream, SigStream, InCount, SigCount);
			return Result;
		}
		
		/// <summary>
		/// Size protocol: called with OutSize 0 and too small an estimate, the method only stores
		/// the required size and returns without encrypting. A non-zero OutSize that is too small
		/// throws. On success OutSize becomes the actual number of bytes written at OutIndex.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			long Required;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			Required = EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoEncrypt);
			SBUtils.__Global.SetLength(ref FOutput, 0);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				// Base64 grows every 3 bytes to 4 characters, rounding up. For example, an
				// estimate of 256 gives (256 + 2) / 3 = 86 groups, which is 344 characters, and an
				// estimate of 255 gives 85 groups, which is 340 characters.
				Required = (Required + 2) / 3 * 4;
			}
			if (Required > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = (int)(Required);
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			// Buffer mode is set explicitly here, because an earlier stream call would otherwise
			// leave WriteToOutput writing to the old stream.
			FOutputIsStream = false;
			InternalEncrypt();
			// Guards against the real output exceeding the estimate that was checked against the
			// caller's buffer; without it, the copy below could run past OutSize.
			if ((long)(FOutput == null? 0 : FOutput.Length) > OutSize)
			{
				throw new EElPublicKeyCryptoError("Internal error");
			}
			OutSize = (FOutput == null? 0 : FOutput.Length);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		/// <summary>
		/// EstimateOutputSize receives Count as given, which may be 0, before InternalEncrypt
		/// resolves 0 into the remaining stream length.
		/// </summary>
		public void Encrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoEncrypt);
			InternalEncrypt(InStream, OutStream, Count);
		}
		
		/// <summary>
		/// Decryption needs the secret key; otherwise it follows the same size-query protocol and
		/// buffer-mode setup as Encrypt.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			long Required;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			Required = EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoDecrypt);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				Required = (Required + 2) / 3 * 4;
			}
			if (Required > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = (int)(Required);
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			FOutputIsStream = false;
			InternalDecrypt();
			if ((long)(FOutput == null? 0 : FOutput.Length) > OutSize)
			{
				throw new EElPublicKeyCryptoError("Internal error");
			}
			OutSize = (FOutput == null? 0 : FOutput.Length);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		/// <summary>
		/// Stream decryption: the same checks are made, and InternalDecrypt reads the whole input
		/// in one call before decrypting.
		/// </summary>
		public void Decrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoDecrypt);
			InternalDecrypt(InStream, OutStream, Count);
		}
		
		/// <summary>
		/// Signing needs the secret key and uses the same size-query protocol as Encrypt, with the
		/// estimate made for pkoSign.
		/// </summary>
		public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			long Required;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			Required = EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoSign);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				Required = (Required + 2) / 3 * 4;
			}
			if (Required > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = (int)(Required);
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			FOutputIsStream = false;
			InternalSign();
			if ((long)(FOutput == null? 0 : FOutput.Length) > OutSize)
			{
				throw new EElPublicKeyCryptoError("Internal error");
			}
			OutSize = (FOutput == null? 0 : FOutput.Length);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		/// <summary>
		/// No estimate is made here because InternalSign calls EstimateOutputSize itself once Count
		/// has been resolved.
		/// </summary>
		public void Sign(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			InternalSign(InStream, OutStream, Count);
		}
		
		/// <summary>
		/// When FInputIsHash is set, the input is copied raw instead of being Base64-decoded,
		/// matching the streaming detached path.
		/// </summary>
		public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			long Required;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			if (!FInputIsHash)
			{
				DecodeInput(InBuffer, InIndex, InSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}
			Required = EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoSignDetached);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				Required = (Required + 2) / 3 * 4;
			}
			if (Required > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = (int)(Required);
					return;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			FOutputIsStream = false;
			InternalSignDetached();
			if ((long)(FOutput == null? 0 : FOutput.Length) > OutSize)
			{
				throw new EElPublicKeyCryptoError("Internal error");
			}
			OutSize = (FOutput == null? 0 : FOutput.Length);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
		}
		
		/// <summary>
		/// Stream detached signing: the checks are made here, and InternalSignDetached does the
		/// chunked reading and Base64 handling.
		/// </summary>
		public void SignDetached(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			InternalSignDetached(InStream, OutStream, Count);
		}
		
		/// <summary>
		/// Verification whose output is the data recovered from the input. It uses the same size
		/// protocol as Sign, and on success OutSize becomes the output length.
		/// </summary>
		public TSBPublicKeyVerificationResult Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TSBPublicKeyVerificationResult Result;
			long Required;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			Required = EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoSignDetached);
			if (FOutputEncoding == TSBPublicKeyCryptoEncoding.pkeBase64)
			{
				Required = (Required + 2) / 3 * 4;
			}
			if (Required > OutSize)
			{
				if (OutSize == 0)
				{
					OutSize = (int)(Required);
					// On a size query the method returns pkvrFailure only as a placeholder result
					// together with the required OutSize; the real result comes from a second call
					// made with a large enough buffer.
					Result = TSBPublicKeyVerificationResult.pkvrFailure;
					return Result;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			FOutputIsStream = false;
			Result = InternalVerify();
			if ((long)(FOutput == null? 0 : FOutput.Length) > OutSize)
			{
				throw new EElPublicKeyCryptoError("Internal error");
			}
			OutSize = (FOutput == null? 0 : FOutput.Length);
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
			return Result;
		}
		
		/// <summary>
		/// Stream verification: the checks are made here, and InternalVerify returns the result
		/// after streaming the whole input.
		/// </summary>
		public TSBPublicKeyVerificationResult Verify(Stream InStream, Stream OutStream, int Count = 0)
		{
			TSBPublicKeyVerificationResult Result;
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			Result = InternalVerify(InStream, OutStream, Count);
			return Result;
		}
		
		/// <summary>
		/// Base-class key decryption is unsupported; a subclass overrides it.
		/// </summary>
		public virtual TElKeyMaterial DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams)
		{
			throw new EElPublicKeyCryptoError("Unsupported operation");
		}
		
		/// <summary>
		/// Checks, input decoding and size estimation all run on the calling thread before FBusy is
		/// set, so their exceptions leave the object idle. Then the async state is reset, and a
		/// self-freeing worker is created for pkoEncrypt and resumed.
		/// </summary>
		public void BeginEncrypt(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoEncrypt);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoEncrypt;
			// The worker receives this object. StreamInput false tells it the input is already in
			// FInputSpool, since DecodeInput ran above.
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Stream variant: the worker receives both streams and Count unchanged, with 0 meaning the
		/// rest of the input stream. The output kind is marked as stream so that only the
		/// parameterless EndEncrypt accepts this job.
		/// </summary>
		public void BeginEncrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoEncrypt);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).OutStream = OutStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = Count;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoEncrypt;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Blocks until the worker finishes. On failure FBusy is cleared and the worker's error
		/// text, or a generic message, is thrown. With OutSize 0 and non-empty output, it returns
		/// false with the needed size and FBusy still set, so the caller can call again with a
		/// larger buffer.
		/// </summary>
		public bool EndEncrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoEncrypt)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			// Sleep-polling is the only wait; the loop ends only when OnThreadTerminate sets the
			// flag.
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			Result = false;
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			if (OutSize < (FOutput == null? 0 : FOutput.Length))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput == null? 0 : FOutput.Length);
					return Result;
				}
				else
				{
					// A non-zero buffer that is too small throws while FBusy stays set, so a retry
					// with a larger buffer is still possible.
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, FOutput == null? 0 : FOutput.Length);
			OutSize = (FOutput == null? 0 : FOutput.Length);
			FBusy = false;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Stream jobs have nothing to copy back, so success only clears FBusy; a failure clears it
		/// and throws as in the buffer overload.
		/// </summary>
		public void EndEncrypt()
		{
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (!FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoEncrypt)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			FBusy = false;
		}
		
		/// <summary>
		/// Same sequence as BeginEncrypt, but decryption needs the secret key.
		/// </summary>
		public void BeginDecrypt(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoDecrypt);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Stream decryption job: the worker receives both streams and Count.
		/// </summary>
		public void BeginDecrypt(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsEncryption)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoDecrypt);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).OutStream = OutStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = Count;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoDecrypt;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Same waiting, error handling and size query as EndEncrypt, for decryption jobs started
		/// with a buffer.
		/// </summary>
		public bool EndDecrypt(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoDecrypt)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			Result = false;
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			if (OutSize < (FOutput == null? 0 : FOutput.Length))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput == null? 0 : FOutput.Length);
					return Result;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, FOutput == null? 0 : FOutput.Length);
			OutSize = (FOutput == null? 0 : FOutput.Length);
			FBusy = false;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Completes a stream decryption job: it waits, throws on failure and clears FBusy.
		/// </summary>
		public void EndDecrypt()
		{
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (!FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoDecrypt)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			FBusy = false;
		}
		
		/// <summary>
		/// Starts a buffered signing job once the secret key has been checked, following the same
		/// sequence as BeginEncrypt.
		/// </summary>
		public void BeginSign(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoSign);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoSign;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoSign;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Stream signing job: the estimate runs with Count as given, before the worker starts.
		/// </summary>
		public void BeginSign(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSign);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoSign;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).OutStream = OutStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = Count;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoSign;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Copies a finished buffered signature out using the same size-query rules as EndEncrypt.
		/// </summary>
		public bool EndSign(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoSign)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			Result = false;
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			if (OutSize < (FOutput == null? 0 : FOutput.Length))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput == null? 0 : FOutput.Length);
					return Result;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, FOutput == null? 0 : FOutput.Length);
			OutSize = (FOutput == null? 0 : FOutput.Length);
			FBusy = false;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Completes a stream signing job: it waits, throws on failure and clears FBusy.
		/// </summary>
		public void EndSign()
		{
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (!FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoSign)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			FBusy = false;
		}
		
		/// <summary>
		/// Buffered detached-signing job; the input passes through DecodeInput before the worker
		/// starts.
		/// </summary>
		public void BeginSignDetached(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoSignDetached);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Stream detached-signing job: the worker receives both streams and Count.
		/// </summary>
		public void BeginSignDetached(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Secret key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoSignDetached);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).OutStream = OutStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = Count;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoSignDetached;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Returns the detached signature with the same waiting and size rules as EndEncrypt.
		/// </summary>
		public bool EndSignDetached(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			bool Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoSignDetached)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			Result = false;
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			if (OutSize < (FOutput == null? 0 : FOutput.Length))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput == null? 0 : FOutput.Length);
					return Result;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, FOutput == null? 0 : FOutput.Length);
			OutSize = (FOutput == null? 0 : FOutput.Length);
			FBusy = false;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Completes a stream detached-signing job.
		/// </summary>
		public void EndSignDetached()
		{
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (!FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoSignDetached)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			FBusy = false;
		}
		
		/// <summary>
		/// Buffered verification job, checked against the public key; the worker later produces
		/// both output and a verification result.
		/// </summary>
		public void BeginVerify(byte[] InBuffer, int InIndex, int InSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(InBuffer, InIndex, InSize);
			EstimateOutputSize(FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length, TSBPublicKeyOperation.pkoVerify);
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoVerify;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoVerify;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Stream verification job: the worker receives both streams and Count.
		/// </summary>
		public void BeginVerify(Stream InStream, Stream OutStream, int Count = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			EstimateOutputSize(null, 0, Count, TSBPublicKeyOperation.pkoVerify);
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoVerify;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).OutStream = OutStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = Count;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoVerify;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Besides copying the output, this overload passes the verification result out through the
		/// ref parameter, but only on full success. A size query leaves VerificationResult
		/// untouched and returns false.
		/// </summary>
		public bool EndVerify(ref byte[] OutBuffer, int OutIndex, ref int OutSize, ref TSBPublicKeyVerificationResult VerificationResult)
		{
			bool Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoVerify)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			Result = false;
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			if (OutSize < (FOutput == null? 0 : FOutput.Length))
			{
				if (OutSize == 0)
				{
					OutSize = (FOutput == null? 0 : FOutput.Length);
					return Result;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, FOutput == null? 0 : FOutput.Length);
			OutSize = (FOutput == null? 0 : FOutput.Length);
			VerificationResult = FVerificationResult;
			FBusy = false;
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// Stream verification has no output to copy here, so the method returns the worker's
		/// verification result directly and clears FBusy.
		/// </summary>
		public TSBPublicKeyVerificationResult EndVerify()
		{
			TSBPublicKeyVerificationResult Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (!FOutputIsStream || FAsyncOperation != TSBPublicKeyOperation.pkoVerify)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			Result = FVerificationResult;
			FBusy = false;
			return Result;
		}
		
		/// <summary>
		/// VerifyInit receives the signature on the calling thread, and it is not wrapped, so an
		/// invalid-signature error at init is thrown from here. Only after that is the spool
		/// overwritten with the data for the worker.
		/// </summary>
		public void BeginVerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			DecodeInput(SigBuffer, SigIndex, SigSize);
			VerifyInit(true, FInputSpool, 0, FInputSpool == null? 0 : FInputSpool.Length);
			if (!FInputIsHash)
			{
				DecodeInput(InBuffer, InIndex, InSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref FInputSpool, InSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex, FInputSpool, 0, InSize);
			}
			FBusy = true;
			FOutputIsStream = false;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = false;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Nothing is read or estimated before the worker starts. Both streams and both counts go
		/// to the worker, which reads the signature before the data.
		/// </summary>
		public void BeginVerifyDetached(Stream InStream, Stream SigStream, int InCount = 0, int SigCount = 0)
		{
			if (FBusy)
			{
				throw new EElPublicKeyCryptoError("Async operation pending");
			}
			if (!SupportsSigning)
			{
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			if (FKeyMaterial == null || !FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Public key not found");
			}
			OptionallyCheckKeyMaterialValidity();
			FBusy = true;
			FOutputIsStream = true;
			FAsyncOperationFinished = false;
			FAsyncOperationSucceeded = false;
			FAsyncOperationError = "";
			FAsyncOperation = TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread = new TElPublicKeyCryptoWorkingThread(this);
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).StreamInput = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).InStream = InStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).SigStream = SigStream;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Count = InCount;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).SigCount = SigCount;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Operation = TSBPublicKeyOperation.pkoVerifyDetached;
			FWorkingThread.FreeOnTerminate = true;
			((TElPublicKeyCryptoWorkingThread)FWorkingThread).Resume();
		}
		
		/// <summary>
		/// Accepts jobs started by either BeginVerifyDetached form, so it does not check
		/// FOutputIsStream; it returns only the verification result.
		/// </summary>
		public TSBPublicKeyVerificationResult EndVerifyDetached()
		{
			TSBPublicKeyVerificationResult Result;
			if (!FBusy)
			{
				throw new EElPublicKeyCryptoError("No async operation pending");
			}
			if (FAsyncOperation != TSBPublicKeyOperation.pkoVerifyDetached)
			{
				throw new EElPublicKeyCryptoError("Incorrect function call");
			}
			while (!FAsyncOperationFinished)
			{
				SBThreading.__Global.Sleep(50);
			}
			if (!FAsyncOperationSucceeded)
			{
				FBusy = false;
				if (FAsyncOperationError != null && FAsyncOperationError.Length > 0)
				{
					throw new EElPublicKeyCryptoAsyncError(FAsyncOperationError);
				}
				else
				{
					throw new EElPublicKeyCryptoAsyncError("Async operation failed");
				}
			}
			Result = FVerificationResult;
			FBusy = false;
			return Result;
		}
		
		/// <summary>
		/// Asks the worker to terminate and waits until OnThreadTerminate has set the finished
		/// flag. FBusy is cleared in every case, including when no job is running, and the last
		/// outcome fields are left as they were.
		/// </summary>
		public void CancelAsyncOperation()
		{
			if (FBusy && FWorkingThread != null)
			{
				FWorkingThread.Terminate();
				while (!FAsyncOperationFinished)
				{
					SBThreading.__Global.Sleep(50);
				}
			}
			FBusy = false;
		}
		
		/// <summary>
		/// The setter goes through SetKeyMaterial, so assignments made while busy are ignored.
		/// </summary>
		public TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
			set
			{
				SetKeyMaterial(value);
			}
		}
		
		
		/// <summary>
		/// Asks the virtual capability check, which throws in this class; because of that, every
		/// public operation here fails with "Unsupported operation" unless a subclass overrides it.
		/// </summary>
		public bool SupportsEncryption 
		{
			get
			{
				return GetSupportsEncryption();
			}
		}
		
		
		public bool SupportsSigning 
		{
			get
			{
				return GetSupportsSigning();
			}
		}
		
		
		/// <summary>
		/// The setter is ignored while busy and also updates an existing context.
		/// </summary>
		public bool InputIsHash
		{
			get
			{
				return FInputIsHash;
			}
			set
			{
				SetInputIsHash(value);
			}
		}
		
		
		public TSBPublicKeyCryptoEncoding InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				SetInputEncoding(value);
			}
		}
		
		
		public TSBPublicKeyCryptoEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}
			set
			{
				SetOutputEncoding(value);
			}
		}
		
		
		public bool Busy 
		{
			get
			{
				return FBusy;
			}
		}
		
		
		/// <summary>
		/// Reading the property while busy gives the fixed value from GetHashAlgorithm instead of
		/// the context's value.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}
		
		
		public bool AsyncOperationFinished 
		{
			get
			{
				return FAsyncOperationFinished;
			}
		}
		
		/// <summary>
		/// Adding and removing combine delegates and are not blocked while busy.
		/// SetOnAsyncOperationFinished, by contrast, replaces the whole list and is ignored while
		/// busy.
		/// </summary>
		public event TSBAsyncOperationFinishedEvent OnAsyncOperationFinished
		{
			add
			{
				FOnAsyncOperationFinished = Delegate.Combine(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}
			remove
			{
				FOnAsyncOperationFinished = Delegate.Remove(FOnAsyncOperationFinished, value) as TSBAsyncOperationFinishedEvent;
			}
		}
		/// <summary>
		/// Lets a caller reach the static queries through an instance; a subclass returns its own
		/// MetaClass.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		/// <summary>
		/// The base class reports no algorithms; subclasses supply their own Do* methods through
		/// their MetaClass.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(MetaClass Meta, int Alg)
		{
			return false;
		}
		
		protected internal static bool DoIsAlgorithmSupported(MetaClass Meta, byte[] OID)
		{
			return false;
		}
		
		protected internal static string DoGetName(MetaClass Meta)
		{
			return "Empty";
		}
		
		protected internal static string DoGetDescription(MetaClass Meta)
		{
			return "Base class for public key encryption. Do not instantiate.";
		}
		
		/// <summary>
		/// Maps each operation to the provider's numeric operation code, and any other value to 0.
		/// For example, pkoVerifyDetached becomes 6 and pkoDecryptKey becomes 9.
		/// </summary>
		private static int GetSBPublicKeyOpToSBCryptoOpMap(TSBPublicKeyOperation OpType)
		{
			switch (OpType)
			{
				case TSBPublicKeyOperation.pkoEncrypt:
					return 1;
				case TSBPublicKeyOperation.pkoDecrypt:
					return 2;
				case TSBPublicKeyOperation.pkoSign:
					return 3;
				case TSBPublicKeyOperation.pkoSignDetached:
					return 4;
				case TSBPublicKeyOperation.pkoVerify:
					return 5;
				case TSBPublicKeyOperation.pkoVerifyDetached:
					return 6;
				case TSBPublicKeyOperation.pkoDecryptKey:
					return 9;
				default:
					return 0;
			}
		}
		
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
		
			/// <summary>
			/// The constructor is protected, so outside code reaches this descriptor only through
			/// Instance or through a subclass.
			/// </summary>
			protected MetaClass(): base()
			{
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElPublicKeyCrypto);
			}
		
			protected internal virtual bool IsAlgorithmSupported(int Alg)
			{
				return TElPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
			}
			
			protected internal virtual bool IsAlgorithmSupported(byte[] OID)
			{
				return TElPublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
			}
			
			protected internal virtual string GetName()
			{
				return TElPublicKeyCrypto.DoGetName(this);
			}
			
			protected internal virtual string GetDescription()
			{
				return TElPublicKeyCrypto.DoGetDescription(this);
			}
			
			public virtual Object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(OID, CryptoProvider);
			}
			
			public virtual Object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(Alg, CryptoProvider);
			}
			
			public virtual Object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(CryptoProvider);
			}
			
			public virtual Object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			
			public virtual Object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}
			
			public virtual Object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElPublicKeyCrypto(Manager, CryptoProvider);
			}
			
			public virtual Object @new()
			{
				return new TElPublicKeyCrypto();
			}
		}
	}
}
