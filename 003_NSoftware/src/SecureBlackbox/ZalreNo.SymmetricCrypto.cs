/*
 * Provides symmetric encryption and decryption as a component driven by properties. Callers set an
 * algorithm string, mode, padding, nonce, associated data, encodings and a key, then call either
 * one-shot methods (Encrypt, Decrypt and their File and Stream forms) or the incremental Init,
 * Update and Final methods. Every operation starts in InitializeProvider. It parses the algorithm
 * string, reconciles it with the Mode property and, from the key type and encodings, builds one
 * kind of engine: a JWE encoder, a symmetric cipher or an ECIES engine. One-shot methods free that
 * engine through DoneProvider in a finally block. The Init methods leave it alive for the Update
 * and Final calls, which test whether the engine fields are null.
 */
using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBCryptoProv;
using SBCryptoProvManager;
using SBCryptoProvUtils;
using SBSymmetricCrypto;
using SBECIESCrypto;
using SBPublicKeyCrypto;
using SBJWCrypto;
namespace SecureBlackbox
{
	/// <summary>
	/// Keeps all settings in protected fields and builds engines only when an operation starts.
	/// Changing a property therefore affects the next operation, and never an engine that already
	/// exists.
	/// </summary>
	[SBJavaClassAttribute("SymmetricCrypto", 5381, "")]
	public class TSBSymmetricCrypto : TInterfacedSBCustomCrypto
	{
		/// <summary>
		/// Codes used by InputEncoding and OutputEncoding. Encryption methods accept only UNKNOWN
		/// or BINARY as input, and decryption methods accept only those two as output. BASE64 is
		/// handed to the cipher engines. Either JSON code sends the whole operation through JWE.
		/// </summary>
		private const int CRYPTO_ENCODING_UNKNOWN = 0;
		private const int CRYPTO_ENCODING_BINARY = 1;
		private const int CRYPTO_ENCODING_TEXT_BASE64 = 2;
		private const int CRYPTO_ENCODING_TEXT_JSON_COMPACT = 3;
		private const int CRYPTO_ENCODING_TEXT_JSON = 4;
		
		/// <summary>
		/// Error codes passed to RaiseSBCryptorError. Each failure path in this class pairs one of
		/// them with its own message text.
		/// </summary>
		private const int ERROR_CRYPTO_INVALID_PARAMETER = 1048577;
		private const int ERROR_CRYPTO_INVALID_OPERATION = 1048578;
		private const int ERROR_CRYPTO_ALREADY_INITIALIZED = 1048579;
		private const int ERROR_CRYPTO_UNSUPPORTED_VALUE = 1048580;
		private const int ERROR_CRYPTO_FILE_NOT_FOUND = 42991618;
		private const int ERROR_CRYPTO_JW_DECRYPTION_FAILED = 42991619;
		
		/// <summary>
		/// ALGORITHM_UNKNOWN marks an algorithm string that did not parse, and it is also the
		/// starting hash and MAC setting. InitializeProvider compares the parsed algorithm against
		/// the three AES codes to pick a JWE content algorithm.
		/// </summary>
		private const int ALGORITHM_UNKNOWN = 32767;
		private const int ALGORITHM_AES128 = 28677;
		private const int ALGORITHM_AES192 = 28678;
		private const int ALGORITHM_AES256 = 28679;
		/// <summary>
		/// GetStreamCipher compares the default provider's algorithm class against this value.
		/// </summary>
		private const int ALGORITHM_CLASS_STREAM_CIPHER = 2;
		
		/// <summary>
		/// Set only when the constructor's first argument is a TSBZipEvents. DoProgress forwards
		/// engine progress to it and does nothing while it is null.
		/// </summary>
		protected TSBZipEvents FZipEvents;
		/// <summary>
		/// Engine objects. One InitializeProvider run creates either FCrypto, FEciesCrypto or the
		/// FJWEncryption and FJWEncryptionKey pair, and DoneProvider frees and clears all of them.
		/// </summary>
		protected TElSymmetricCrypto FCrypto;
		protected TElECIESCrypto FEciesCrypto;
		protected TElJWEncryption FJWEncryption;
		protected TElJWKey FJWEncryptionKey;
		/// <summary>
		/// Parsed from FEncryptionAlgorithmStr by UpdateAlgorithmAndMode. FEncryptionMode starts as
		/// the mode named in that string, and InitializeProvider replaces a default mode with
		/// FMode.
		/// </summary>
		protected int FEncryptionAlgorithm;
		protected TSBSymmetricCryptoMode FEncryptionMode;
		protected int FInputEncoding;
		protected int FOutputEncoding;
		protected string FEncryptionAlgorithmStr;
		protected int FHashAlgorithm;
		protected int FMACAlgorithm;
		protected byte[] FAssociatedData;
		/// <summary>
		/// Mode chosen through the Mode property. InitializeProvider requires it to agree with any
		/// mode that is also named in the algorithm string.
		/// </summary>
		protected TSBSymmetricCryptoMode FMode;
		protected TSBSymmetricCipherPadding FPadding;
		protected byte[] FNonce;
		protected int FTagSize;
		protected int FPayloadSize;
		/// <summary>
		/// The component's own key object. SetKey and Destroy free it, and InitializeProvider hands
		/// its native key material to whichever engine it builds.
		/// </summary>
		protected TSBCryptoKey FKey;
		protected bool FCompress;
		protected bool FCTRLittleEndian;
		protected string FTempPath;
		protected TSBJWKeyAlgorithm FKeyAlgorithm;
		/// <summary>
		/// Converts a mode to the integer the default crypto provider expects in
		/// GetAlgorithmProperty. Its numbering differs from the public Mode property: CTR is 4 here
		/// but 3 in SetMode, and CFB8 is 3 here but 4 there. The two tables therefore cannot stand
		/// in for each other. ChaCha20-Poly1305 gets a value here but has none in the Mode
		/// property.
		/// </summary>
		protected int CryptoModeToAlgModeFlags(TSBSymmetricCryptoMode Mode)
		{
			int Result;
			switch (Mode)
			{
				case TSBSymmetricCryptoMode.cmECB:
					Result = 1;
					break;
				case TSBSymmetricCryptoMode.cmCBC:
					Result = 2;
					break;
				case TSBSymmetricCryptoMode.cmCFB8:
					Result = 3;
					break;
				case TSBSymmetricCryptoMode.cmCTR:
					Result = 4;
					break;
				case TSBSymmetricCryptoMode.cmCCM:
					Result = 6;
					break;
				case TSBSymmetricCryptoMode.cmGCM:
					Result = 7;
					break;
				case TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305:
					Result = 8;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// Splits the algorithm string into an algorithm part and a mode part, trying a space
		/// before a hyphen. For example, "AES128-GCM" has no space, so the hyphen split gives
		/// "AES128" and "GCM". A string with neither separator, such as the default "AES256", is
		/// taken whole as the algorithm, with an empty mode name. Both parts then go through the
		/// routine lookups, which overwrite any mode an earlier InitializeProvider run merged in.
		/// </summary>
		protected void UpdateAlgorithmAndMode()
		{
			string Alg;
			string Mode;
			if (!SBStrUtils.__Global.StringSplitPV(FEncryptionAlgorithmStr, out Alg, out Mode, ' ') && !SBStrUtils.__Global.StringSplitPV(FEncryptionAlgorithmStr, out Alg, out Mode, '-'))
			{
				Alg = FEncryptionAlgorithmStr;
				Mode = "";
			}
			
			FEncryptionAlgorithm = TSBSymmetricCryptoRoutines.__Global.SBSCAlgorithmNameToTypeUpdate(Alg);
			FEncryptionMode = TSBSymmetricCryptoRoutines.__Global.SBSCModeNameToTypeUpdate(Mode);
		}
		
		/// <summary>
		/// Builds the engine for one operation and has to run before any encryption or decryption.
		/// It first frees whatever an earlier run left, so repeated calls do not stack engines.
		/// Checks run in a fixed order: algorithm, agreement of the two modes, presence of a key,
		/// key type, then the checks of each branch.
		/// </summary>
		protected void InitializeProvider()
		{
			TSBSymmetricCrypto Self = this;
			Self.DoneProvider();
			Self.UpdateAlgorithmAndMode();
			if (FEncryptionAlgorithm == ALGORITHM_UNKNOWN)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported key algorithm");
			}
			
			// Raises only when both sides name a mode and they differ. With EncryptionAlgorithm
			// "AES256-GCM" and Mode 2 (CBC) this raises. "AES256" with Mode 5 passes, and the next
			// step adopts GCM from the property.
			if (FMode != TSBSymmetricCryptoMode.cmDefault && FEncryptionMode != TSBSymmetricCryptoMode.cmDefault && FMode != FEncryptionMode)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "The mode in the encryption algorithm differs from that specified in the property");
			}
			
			if (FEncryptionMode == TSBSymmetricCryptoMode.cmDefault)
			{
				FEncryptionMode = FMode;
			}
			
			// A missing key is reported here, after the algorithm checks, so an unparsable
			// algorithm string is reported first even when no key is set.
			if (FKey == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "No key provided");
			}
			
			// Only symmetric and elliptic-curve key material get past this point. The final else
			// branch below relies on this when it treats the key as elliptic-curve material.
			if (!((FKey.NativeKey is TElSymmetricKeyMaterial) || (FKey.NativeKey is TElECKeyMaterial)))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Invalid key type");
			}
			
			// A JSON code on either side sends the operation through JWE, even if the other side
			// is binary. This path refuses elliptic-curve keys.
			if (FInputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FInputEncoding == CRYPTO_ENCODING_TEXT_JSON || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON)
			{
				if (FKey.NativeKey is TElECKeyMaterial)
				{
					TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported key type");
				}
				
				// The JWE content algorithm follows the AES size and the effective mode. GCM gives
				// the matching GCM algorithm. CBC, or no mode at all, gives the CBC-HMAC pair: for
				// example, AES192 with no mode becomes A192CBC_HS384. Any other size or mode frees
				// the new JWE object and clears the field before raising, so DoneProvider later
				// finds nothing half-built.
				FJWEncryption = new TElJWEncryption();
				FJWEncryption.KeyAlgorithm = FKeyAlgorithm;
				Object TempObject;
				switch (FEncryptionAlgorithm)
				{
					case ALGORITHM_AES128:
						if (FEncryptionMode == TSBSymmetricCryptoMode.cmGCM)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA128GCM;
						}
						else if (FEncryptionMode == TSBSymmetricCryptoMode.cmCBC || FEncryptionMode == TSBSymmetricCryptoMode.cmDefault)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
						}
						else
						{
							TempObject = FJWEncryption;
							TElSBException.__Global.FreeAndNil(ref TempObject);
							FJWEncryption = (TElJWEncryption)(TempObject);
							FJWEncryption = null;
							TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported encryption algorithm");
						}
						
						break;
					case ALGORITHM_AES192:
						if (FEncryptionMode == TSBSymmetricCryptoMode.cmGCM)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA192GCM;
						}
						else if (FEncryptionMode == TSBSymmetricCryptoMode.cmCBC || FEncryptionMode == TSBSymmetricCryptoMode.cmDefault)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA192CBC_HS384;
						}
						else
						{
							TempObject = FJWEncryption;
							TElSBException.__Global.FreeAndNil(ref TempObject);
							FJWEncryption = (TElJWEncryption)(TempObject);
							FJWEncryption = null;
							TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported encryption algorithm");
						}
						
						break;
					case ALGORITHM_AES256:
						if (FEncryptionMode == TSBSymmetricCryptoMode.cmGCM)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA256GCM;
						}
						else if (FEncryptionMode == TSBSymmetricCryptoMode.cmCBC || FEncryptionMode == TSBSymmetricCryptoMode.cmDefault)
						{
							FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA256CBC_HS512;
						}
						else
						{
							TempObject = FJWEncryption;
							TElSBException.__Global.FreeAndNil(ref TempObject);
							FJWEncryption = (TElJWEncryption)(TempObject);
							FJWEncryption = null;
							TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported encryption algorithm");
						}
						
						break;
					default:
						TempObject = FJWEncryption;
						TElSBException.__Global.FreeAndNil(ref TempObject);
						FJWEncryption = (TElJWEncryption)(TempObject);
						FJWEncryption = null;
						TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported encryption algorithm");
						break;
				}
				
				// Compression applies only on the JWE path; the cipher and ECIES engines never
				// read FCompress.
				if (FCompress)
				{
					FJWEncryption.Compression = TSBJWCompression.jwcDeflate;
				}
				
				// The JWK is built from FKey's native key material and marked for encryption use.
				// It is freed separately from FKey in DoneProvider.
				FJWEncryptionKey = new TElJWKey(FJWEncryption);
				FJWEncryptionKey.LoadFromKeyMaterial(FKey.NativeKey);
				FJWEncryptionKey.KeyUse = TSBJWKeyUse.jwuseEncryption;
			}
			else if (FKey.NativeKey is TElSymmetricKeyMaterial)
			{
				// Non-empty associated data is accepted only for GCM and CCM. An empty or null
				// array passes for every mode.
				if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0 && FEncryptionMode != TSBSymmetricCryptoMode.cmGCM && FEncryptionMode != TSBSymmetricCryptoMode.cmCCM)
				{
					TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported mode for not empty associated data");
				}
				
				// Every cipher setting is copied into the new engine here. A property changed
				// after this point reaches the engine only at the next InitializeProvider.
				FCrypto = new TElSymmetricCrypto(FEncryptionAlgorithm, FMACAlgorithm, FEncryptionMode, (TElCustomCryptoProvider)null);
				// The engine's progress reports go to DoProgress and from there to FZipEvents.
				FCrypto.OnProgress += new TSBProgressEvent(DoProgress);
				FCrypto.KeyMaterial = FKey.NativeKey as TElSymmetricKeyMaterial;
				FCrypto.Padding = FPadding;
				FCrypto.Nonce = FNonce;
				FCrypto.TagSize = FTagSize;
				FCrypto.PayloadSize = FPayloadSize;
				FCrypto.CTRLittleEndian = FCTRLittleEndian;
				// Only the Base64 code is forwarded. Binary and unknown leave the engine's
				// encoding untouched.
				if (FInputEncoding == CRYPTO_ENCODING_TEXT_BASE64)
				{
					FCrypto.InputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
				}
				
				if (FOutputEncoding == CRYPTO_ENCODING_TEXT_BASE64)
				{
					FCrypto.OutputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
				}
				
			}
			else
			{
				// Elliptic-curve keys go to ECIES, which here refuses any non-empty associated
				// data.
				if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0)
				{
					TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported key type for not empty associated data");
				}
				
				// ECIES takes the hash algorithm, which the symmetric branch ignores. Nonce, tag
				// size, payload size and CTR byte order are not passed to it.
				FEciesCrypto = new TElECIESCrypto(FEncryptionAlgorithm, FHashAlgorithm, FMACAlgorithm, (TElCustomCryptoProvider)null);
				FEciesCrypto.OnProgress += new TSBProgressEvent(DoProgress);
				FEciesCrypto.KeyMaterial = FKey.NativeKey as TElECKeyMaterial;
				FEciesCrypto.Padding = FPadding;
				if (FInputEncoding == CRYPTO_ENCODING_TEXT_BASE64)
				{
					FEciesCrypto.InputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
				}
				
				if (FOutputEncoding == CRYPTO_ENCODING_TEXT_BASE64)
				{
					FEciesCrypto.OutputEncoding = TSBSymmetricCryptoEncoding.skeBase64;
				}
				
			}
			
		}
		
		/// <summary>
		/// Frees and clears each engine field that is set. Callers rely on this null state:
		/// EncryptUpdate, DecryptUpdate, both Final methods and the encoding setters test these
		/// fields. The JWK is released before the JWE object it was created with.
		/// </summary>
		protected void DoneProvider()
		{
			Object TempObject;
			if (FCrypto != null)
			{
				TempObject = FCrypto;
				TElSBException.__Global.FreeAndNil(ref TempObject);
				FCrypto = (TElSymmetricCrypto)(TempObject);
				FCrypto = null;
			}
			
			if (FEciesCrypto != null)
			{
				TempObject = FEciesCrypto;
				TElSBException.__Global.FreeAndNil(ref TempObject);
				FEciesCrypto = (TElECIESCrypto)(TempObject);
				FEciesCrypto = null;
			}
			
			if (FJWEncryptionKey != null)
			{
				TempObject = FJWEncryptionKey;
				TElSBException.__Global.FreeAndNil(ref TempObject);
				FJWEncryptionKey = (TElJWKey)(TempObject);
				FJWEncryptionKey = null;
			}
			
			if (FJWEncryption != null)
			{
				TempObject = FJWEncryption;
				TElSBException.__Global.FreeAndNil(ref TempObject);
				FJWEncryption = (TElJWEncryption)(TempObject);
				FJWEncryption = null;
			}
			
		}
		
		/// <summary>
		/// Encrypts GCM or CCM data by feeding the engine by hand. For CCM, the length of the
		/// associated data is set before initialization. The associated data goes in as the first
		/// update, and setting AssociatedData to false switches later updates to payload. For
		/// example, a 40000-byte input is read as chunks of 16384, 16384 and 7232 bytes, and each
		/// chunk is encrypted and written before the next read.
		/// </summary>
		protected void InternalEncrypt(Stream InStream, Stream OutStream)
		{
			int Written;
			int Read;
			long Remaining;
			byte[] Buf = null;
			byte[] Out = null;
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				FCrypto.AssociatedDataSize = FAssociatedData != null ? FAssociatedData.Length : 0;
			}
			
			FCrypto.InitializeEncryption();
			if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0)
			{
				// The associated-data update runs with Out of length 1 and Written set to 1.
				// Nothing it produces is written to OutStream.
				SBUtils.__Global.SetLength(ref Out, 1);
				Written = 1;
				FCrypto.EncryptUpdate(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, ref Out, 0, ref Written);
			}
			
			if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM)
			{
				FCrypto.AssociatedData = false;
			}
			
			// The byte count comes from Length minus Position, so InStream must report both, and
			// encryption starts at its current position.
			Remaining = InStream.Length - InStream.Position;
			SBUtils.__Global.SetLength(ref Buf, 16384);
			while (Remaining > 0)
			{
				Read = InStream.Read(Buf, 0, (int)(SBUtils.__Global.Min(16384L, Remaining)));
				Remaining = Remaining - Read;
				// The value the first update leaves in Written sizes Out. The same update then
				// runs again to fill it, and only Written bytes go to OutStream.
				Written = 0;
				FCrypto.EncryptUpdate(Buf, 0, Read, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.EncryptUpdate(Buf, 0, Read, ref Out, 0, ref Written);
				OutStream.Write(Out, 0, Written);
			}
			
			// Finalization uses the same two-call sizing pattern, starting from an empty Out. Its
			// output is appended only when it is non-empty.
			Written = 0;
			SBUtils.__Global.SetLength(ref Out, Written);
			FCrypto.FinalizeEncryption(ref Out, 0, ref Written);
			SBUtils.__Global.SetLength(ref Out, Written);
			FCrypto.FinalizeEncryption(ref Out, 0, ref Written);
			if (Written > 0)
			{
				OutStream.Write(Out, 0, Written);
			}
			
		}
		
		/// <summary>
		/// Mirror of InternalEncrypt for decryption. The associated data must match what was
		/// supplied during encryption, the same 16384-byte chunking applies, and the final call
		/// completes the operation.
		/// </summary>
		protected void InternalDecrypt(Stream InStream, Stream OutStream)
		{
			int Written;
			int Read;
			long Remaining;
			byte[] Buf = null;
			byte[] Out = null;
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				FCrypto.AssociatedDataSize = FAssociatedData != null ? FAssociatedData.Length : 0;
			}
			
			FCrypto.InitializeDecryption();
			if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0)
			{
				// The associated data goes in as the first decryption update. Its one-byte output
				// buffer is never written to OutStream.
				SBUtils.__Global.SetLength(ref Out, 1);
				Written = 1;
				FCrypto.DecryptUpdate(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, ref Out, 0, ref Written);
			}
			
			if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM)
			{
				FCrypto.AssociatedData = false;
			}
			
			Remaining = InStream.Length - InStream.Position;
			SBUtils.__Global.SetLength(ref Buf, 16384);
			while (Remaining > 0)
			{
				Read = InStream.Read(Buf, 0, (int)(SBUtils.__Global.Min(16384L, Remaining)));
				Remaining = Remaining - Read;
				// The same two-call pattern as encryption: the first call sizes Out, and the
				// repeat fills it with Written plaintext bytes.
				Written = 0;
				FCrypto.DecryptUpdate(Buf, 0, Read, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.DecryptUpdate(Buf, 0, Read, ref Out, 0, ref Written);
				OutStream.Write(Out, 0, Written);
			}
			
			Written = 0;
			SBUtils.__Global.SetLength(ref Out, Written);
			FCrypto.FinalizeDecryption(ref Out, 0, ref Written);
			SBUtils.__Global.SetLength(ref Out, Written);
			FCrypto.FinalizeDecryption(ref Out, 0, ref Written);
			if (Written > 0)
			{
				OutStream.Write(Out, 0, Written);
			}
			
		}
		
		/// <summary>
		/// Forwards progress to FZipEvents when one was supplied. Cancel travels through a
		/// one-element array so the event handler can set it. The array value is then copied back
		/// into the ref parameter the engine reads.
		/// </summary>
		protected void DoProgress(object Sender, long Progress, long MaxProgress, ref bool Cancel)
		{
			if (FZipEvents != null)
			{
				bool[] TempCancel = TElSBException.__Global.BoolToArray(Cancel);
				FZipEvents.FireProgress(Progress, MaxProgress, TempCancel);
				Cancel = TElSBException.__Global.ArrayToBool(TempCancel);
			}
			
		}
		
		public int GetInputEncoding()
		{
			int Result = FInputEncoding;
			return Result;
		}
		
		/// <summary>
		/// Encodings decide which engine InitializeProvider builds, so they cannot change while a
		/// JWE or symmetric engine exists. The lock also holds after EncryptFinal or DecryptFinal,
		/// which do not free the engine, and lasts until a one-shot call or Destroy clears it. An
		/// ECIES engine alone does not block the change.
		/// </summary>
		public void SetInputEncoding([SBJavaNameAttribute("CryptoEncodingType")] int Value)
		{
			if (FCrypto != null || FJWEncryption != null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_ALREADY_INITIALIZED, "Cannot change encoding for initialized function");
			}
			
			if (~Value == CRYPTO_ENCODING_UNKNOWN || ~Value == CRYPTO_ENCODING_BINARY || ~Value == CRYPTO_ENCODING_TEXT_BASE64 || ~Value == CRYPTO_ENCODING_TEXT_JSON_COMPACT || ~Value == CRYPTO_ENCODING_TEXT_JSON)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_UNSUPPORTED_VALUE, "Unsupported input encoding");
			}
			
			FInputEncoding = Value;
		}
		
		public int GetOutputEncoding()
		{
			int Result = FOutputEncoding;
			return Result;
		}
		
		/// <summary>
		/// Same lock as SetInputEncoding, applied to the output side.
		/// </summary>
		public void SetOutputEncoding([SBJavaNameAttribute("CryptoEncodingType")] int Value)
		{
			if (FCrypto != null || FJWEncryption != null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_ALREADY_INITIALIZED, "Cannot change encoding for initialized function");
			}
			
			if (~Value == CRYPTO_ENCODING_UNKNOWN || ~Value == CRYPTO_ENCODING_BINARY || ~Value == CRYPTO_ENCODING_TEXT_BASE64 || ~Value == CRYPTO_ENCODING_TEXT_JSON_COMPACT || ~Value == CRYPTO_ENCODING_TEXT_JSON)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_UNSUPPORTED_VALUE, "Unsupported output encoding");
			}
			
			FOutputEncoding = Value;
		}
		
		public string GetEncryptionAlgorithm()
		{
			string Result = FEncryptionAlgorithmStr;
			return Result;
		}
		
		/// <summary>
		/// Stores only the raw string. Parsing happens when an operation starts or when BlockSize,
		/// KeySize or StreamCipher are read, so an unknown name raises only at InitializeProvider.
		/// </summary>
		public void SetEncryptionAlgorithm(string Value)
		{
			FEncryptionAlgorithmStr = Value;
		}
		
		public string GetHashAlgorithm()
		{
			string Result = TSBSymmetricCryptoRoutines.__Global.SBSCHashAlgorithmTypeToName(FHashAlgorithm);
			return Result;
		}
		
		/// <summary>
		/// The name is converted to an algorithm code at once. The getter converts that code back
		/// to a name, and only the ECIES branch passes it on.
		/// </summary>
		public void SetHashAlgorithm(string Value)
		{
			FHashAlgorithm = TSBSymmetricCryptoRoutines.__Global.SBSCHashAlgorithmNameToType(Value);
		}
		
		public string GetMACAlgorithm()
		{
			string Result = TSBSymmetricCryptoRoutines.__Global.SBSCMACAlgorithmTypeToName(FMACAlgorithm);
			return Result;
		}
		
		/// <summary>
		/// Converted at set time, like the hash. Both the symmetric and the ECIES engine
		/// constructors receive the code.
		/// </summary>
		public void SetMACAlgorithm(string Value)
		{
			FMACAlgorithm = TSBSymmetricCryptoRoutines.__Global.SBSCMACAlgorithmNameToType(Value);
		}
		
		public byte[] GetAssociatedData()
		{
			byte[] Result = FAssociatedData;
			return Result;
		}
		
		/// <summary>
		/// The setter passes the value through CloneArray, while the getter returns the stored
		/// field itself. Depending on mode, the value becomes GCM/CCM associated data, JWE
		/// additional authenticated data, or a reason to raise.
		/// </summary>
		public void SetAssociatedData(byte[] Value)
		{
			FAssociatedData = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Maps the stored mode back to the public numbering: 1 ECB, 2 CBC, 3 CTR, 4 CFB8, 5 GCM, 6
		/// CCM. The default mode and any other mode, ChaCha20-Poly1305 included, read as 0.
		/// </summary>
		public int GetMode()
		{
			int Result;
			switch (FMode)
			{
				case TSBSymmetricCryptoMode.cmECB:
					Result = 1;
					break;
				case TSBSymmetricCryptoMode.cmCBC:
					Result = 2;
					break;
				case TSBSymmetricCryptoMode.cmCTR:
					Result = 3;
					break;
				case TSBSymmetricCryptoMode.cmCFB8:
					Result = 4;
					break;
				case TSBSymmetricCryptoMode.cmGCM:
					Result = 5;
					break;
				case TSBSymmetricCryptoMode.cmCCM:
					Result = 6;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// Any value outside 1 to 6, 0 included, selects the default mode, which leaves the choice
		/// to the algorithm string. For example, 7 is stored as default and reads back as 0.
		/// </summary>
		public void SetMode([SBJavaNameAttribute("SymmetricCryptoMode")] int Value)
		{
			switch (Value)
			{
				case 1:
					FMode = TSBSymmetricCryptoMode.cmECB;
					break;
				case 2:
					FMode = TSBSymmetricCryptoMode.cmCBC;
					break;
				case 3:
					FMode = TSBSymmetricCryptoMode.cmCTR;
					break;
				case 4:
					FMode = TSBSymmetricCryptoMode.cmCFB8;
					break;
				case 5:
					FMode = TSBSymmetricCryptoMode.cmGCM;
					break;
				case 6:
					FMode = TSBSymmetricCryptoMode.cmCCM;
					break;
				default:
					FMode = TSBSymmetricCryptoMode.cmDefault;
					break;
			}
			
		}
		
		/// <summary>
		/// Maps the stored padding to 1 for PKCS5 and 2 for ANSI X9.23. No padding, and any other
		/// value, read as 0.
		/// </summary>
		public int GetPadding()
		{
			int Result;
			if (FPadding == TSBSymmetricCipherPadding.cpPKCS5)
			{
				Result = 1;
			}
			else if (FPadding == TSBSymmetricCipherPadding.cpANSIX923)
			{
				Result = 2;
			}
			else
			{
				Result = 0;
			}
			
			return Result;
		}
		
		/// <summary>
		/// 1 selects PKCS5, which is also the constructor default. 2 selects ANSI X9.23. Every
		/// other value means no padding, so both 0 and 5 read back as 0.
		/// </summary>
		public void SetPadding([SBJavaNameAttribute("SymmetricCryptoMode")] int Value)
		{
			switch (Value)
			{
				case 1:
					FPadding = TSBSymmetricCipherPadding.cpPKCS5;
					break;
				case 2:
					FPadding = TSBSymmetricCipherPadding.cpANSIX923;
					break;
				default:
					FPadding = TSBSymmetricCipherPadding.cpNone;
					break;
			}
			
		}
		
		public byte[] GetNonce()
		{
			byte[] Result = FNonce;
			return Result;
		}
		
		/// <summary>
		/// Stored through CloneArray and copied into the symmetric engine at InitializeProvider.
		/// Neither the JWE nor the ECIES branch uses it.
		/// </summary>
		public void SetNonce(byte[] Value)
		{
			FNonce = SBUtils.__Global.CloneArray(Value);
		}
		
		public int GetTagSize()
		{
			int Result = FTagSize;
			return Result;
		}
		
		/// <summary>
		/// Starts at 16 and is passed to the symmetric engine without any range check here.
		/// </summary>
		public void SetTagSize(int Value)
		{
			FTagSize = Value;
		}
		
		public int GetPayloadSize()
		{
			int Result = FPayloadSize;
			return Result;
		}
		
		/// <summary>
		/// Starts at 0 and is forwarded unchanged to the symmetric engine.
		/// </summary>
		public void SetPayloadSize(int Value)
		{
			FPayloadSize = Value;
		}
		
		/// <summary>
		/// With no engine alive, the algorithm string is parsed again first, so the answer follows
		/// the latest EncryptionAlgorithm. In that case the mode comes only from the string, never
		/// from the Mode property. While an engine exists, the fields hold what InitializeProvider
		/// left, including a mode adopted from FMode. The default provider's answer is read as an
		/// integer from offset 0 of the returned buffer.
		/// </summary>
		public int GetBlockSize()
		{
			int Result;
			TSBSymmetricCrypto Self = this;
			if (FCrypto == null && FEciesCrypto == null)
			{
				Self.UpdateAlgorithmAndMode();
			}
			
			Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmProperty(FEncryptionAlgorithm, Self.CryptoModeToAlgModeFlags(FEncryptionMode), SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			return Result;
		}
		
		/// <summary>
		/// Same lookup as GetBlockSize, reading the provider's default key size for the parsed
		/// algorithm and mode.
		/// </summary>
		public int GetKeySize()
		{
			int Result;
			TSBSymmetricCrypto Self = this;
			if (FCrypto == null && FEciesCrypto == null)
			{
				Self.UpdateAlgorithmAndMode();
			}
			
			Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmProperty(FEncryptionAlgorithm, Self.CryptoModeToAlgModeFlags(FEncryptionMode), SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			return Result;
		}
		
		/// <summary>
		/// Only the algorithm is looked at, so the answer does not depend on the mode. The string
		/// is parsed again first when no engine exists.
		/// </summary>
		public bool GetStreamCipher()
		{
			bool Result;
			TSBSymmetricCrypto Self = this;
			if (FCrypto == null && FEciesCrypto == null)
			{
				Self.UpdateAlgorithmAndMode();
			}
			
			Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmClass(FEncryptionAlgorithm) == ALGORITHM_CLASS_STREAM_CIPHER;
			return Result;
		}
		
		public TSBCryptoKey GetKey()
		{
			TSBCryptoKey Result = FKey;
			return Result;
		}
		
		/// <summary>
		/// Assigning the object already held does nothing. The old key is cleared in a finally
		/// block, so FKey never refers to a freed key even if freeing raises. A null value leaves
		/// no key, and the next InitializeProvider raises "No key provided".
		/// </summary>
		public void SetKey(TSBCryptoKey Value)
		{
			if (Value != FKey)
			{
				if (FKey != null)
				{
					try
					{
						Object TempObject = FKey;
						TElSBException.__Global.FreeAndNil(ref TempObject);
						FKey = (TSBCryptoKey)(TempObject);
					}
					finally
					{
						FKey = null;
					}
				}
				
				if (Value != null)
				{
					FKey = new TSBCryptoKey();
					// The whole given key, secret material included, is copied, and the component
					// owns that copy and frees it in SetKey or Destroy.
					FKey.Assign(Value);
				}
				
			}
			
		}
		
		public bool GetCompress()
		{
			bool Result = FCompress;
			return Result;
		}
		
		/// <summary>
		/// Read only when InitializeProvider builds a JWE engine, where it selects Deflate
		/// compression.
		/// </summary>
		public void SetCompress(bool Value)
		{
			FCompress = Value;
		}
		
		public bool GetCTRLittleEndian()
		{
			bool Result = FCTRLittleEndian;
			return Result;
		}
		
		/// <summary>
		/// Copied into the symmetric engine only; the JWE and ECIES engines ignore it.
		/// </summary>
		public void SetCTRLittleEndian(bool Value)
		{
			FCTRLittleEndian = Value;
		}
		
		public string GetTempPath()
		{
			string Result = FTempPath;
			return Result;
		}
		
		public void SetTempPath(string Value)
		{
			FTempPath = Value;
		}
		
		/// <summary>
		/// Returns the JOSE "alg" name for the stored key-management algorithm, and an empty string
		/// for unknown. Every value SetKeyAlgorithm accepts therefore reads back as one of these
		/// names.
		/// </summary>
		public string GetKeyAlgorithm()
		{
			string Result;
			switch (FKeyAlgorithm)
			{
				case TSBJWKeyAlgorithm.jwkalDirect:
					Result = "dir";
					break;
				case TSBJWKeyAlgorithm.jwkalRSA1_5:
					Result = "RSA1_5";
					break;
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP:
					Result = "RSA-OAEP";
					break;
				case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256:
					Result = "RSA-OAEP-256";
					break;
				case TSBJWKeyAlgorithm.jwkalA128KW:
					Result = "A128KW";
					break;
				case TSBJWKeyAlgorithm.jwkalA192KW:
					Result = "A192KW";
					break;
				case TSBJWKeyAlgorithm.jwkalA256KW:
					Result = "A256KW";
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES:
					Result = "ECDH-ES";
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW:
					Result = "ECDH-ES+A128KW";
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW:
					Result = "ECDH-ES+A192KW";
					break;
				case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW:
					Result = "ECDH-ES+A256KW";
					break;
				case TSBJWKeyAlgorithm.jwkalA128GCMKW:
					Result = "A128GCMKW";
					break;
				case TSBJWKeyAlgorithm.jwkalA192GCMKW:
					Result = "A192GCMKW";
					break;
				case TSBJWKeyAlgorithm.jwkalA256GCMKW:
					Result = "A256GCMKW";
					break;
				case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW:
					Result = "PBES2-HS256+A128KW";
					break;
				case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW:
					Result = "PBES2-HS384+A192KW";
					break;
				case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW:
					Result = "PBES2-HS512+A256KW";
					break;
				default:
					Result = "";
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// An empty string selects unknown. The accepted names are the ones GetKeyAlgorithm
		/// produces, and anything else raises without changing the stored value. The choice reaches
		/// the JWE object only in InitializeProvider, so it matters only with JSON encodings.
		/// </summary>
		public void SetKeyAlgorithm(string Value)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Value))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "dir", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalDirect;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "RSA1_5", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA1_5;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "RSA-OAEP", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA_OAEP;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "RSA-OAEP-256", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA_OAEP_256;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A128KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA128KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A192KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA192KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A256KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA256KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "ECDH-ES", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "ECDH-ES+A128KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "ECDH-ES+A192KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "ECDH-ES+A256KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A128GCMKW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA128GCMKW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A192GCMKW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA192GCMKW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "A256GCMKW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA256GCMKW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "PBES2-HS256+A128KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "PBES2-HS384+A192KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW;
			}
			else if (SBStrUtils.__Global.StringEquals(Value, "PBES2-HS512+A256KW", true))
			{
				FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW;
			}
			else
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_UNSUPPORTED_VALUE, "Unsupported key algorithm");
			}
			
		}
		
		/// <summary>
		/// Property access by name. Four protected properties are handled here, and every other
		/// name goes to the base class. Values are converted through the registrator singleton's
		/// helpers.
		/// </summary>
		protected override string InternalGet(string Index)
		{
			TSBSymmetricCrypto Self = this;
			string Result;
			if (SBStrUtils.__Global.StringEquals(Index, "Compress", true))
			{
				Result = TClassRegistrator.Instance.BoolToPropValue(Self.Compress);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "CTRLittleEndian", true))
			{
				Result = TClassRegistrator.Instance.BoolToPropValue(Self.CTRLittleEndian);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "TempPath", true))
			{
				Result = TClassRegistrator.Instance.StrToPropValue(Self.TempPath);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "KeyAlgorithm", true))
			{
				Result = TClassRegistrator.Instance.StrToPropValue(Self.KeyAlgorithm);
			}
			else
			{
				Result = base.InternalGet(Index);
			}
			
			return Result;
		}
		
		/// <summary>
		/// For booleans, the current setting is passed as the second argument of PropValueToBool.
		/// KeyAlgorithm goes through SetKeyAlgorithm, so an unknown name raises here too.
		/// </summary>
		protected override void InternalSet(string Index, string Value)
		{
			TSBSymmetricCrypto Self = this;
			if (SBStrUtils.__Global.StringEquals(Index, "Compress", true))
			{
				Self.Compress = TClassRegistrator.Instance.PropValueToBool(Value, Self.Compress);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "CTRLittleEndian", true))
			{
				Self.CTRLittleEndian = TClassRegistrator.Instance.PropValueToBool(Value, Self.CTRLittleEndian);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "TempPath", true))
			{
				Self.TempPath = TClassRegistrator.Instance.PropValueToStr(Value);
			}
			else if (SBStrUtils.__Global.StringEquals(Index, "KeyAlgorithm", true))
			{
				Self.KeyAlgorithm = TClassRegistrator.Instance.PropValueToStr(Value);
			}
			else
			{
				base.InternalSet(Index, Value);
			}
			
		}
		
		/// <summary>
		/// Protected wrappers that let InternalGet and InternalSet go through the same Get and Set
		/// methods as direct callers.
		/// </summary>
		[SBJavaPropertyAttribute]
		protected bool Compress { get { return GetCompress(); } set { SetCompress(value); } }
		
		[SBJavaPropertyAttribute]
		protected bool CTRLittleEndian { get { return GetCTRLittleEndian(); } set { SetCTRLittleEndian(value); } }
		
		[SBJavaPropertyAttribute]
		protected string TempPath { get { return GetTempPath(); } set { SetTempPath(value); } }
		
		[SBJavaPropertyAttribute]
		protected string KeyAlgorithm { get { return GetKeyAlgorithm(); } set { SetKeyAlgorithm(value); } }
		
		/// <summary>
		/// Sets the defaults: AES256 with no mode, PKCS5 padding, a 16-byte tag, payload size 0,
		/// unknown encodings (accepted wherever binary is), empty associated data and nonce, and no
		/// key. A key must therefore be assigned before any operation. The algorithm registry is
		/// refreshed on every construction.
		/// </summary>
		public TSBSymmetricCrypto(object lpPIParams, object ProvManagerInt)
		: base(lpPIParams, ProvManagerInt)
		{
			if (lpPIParams is TSBZipEvents)
			{
				FZipEvents = (TSBZipEvents)(lpPIParams);
			}
			
			FCrypto = null;
			FJWEncryption = null;
			FJWEncryptionKey = null;
			FInputEncoding = CRYPTO_ENCODING_UNKNOWN;
			FOutputEncoding = CRYPTO_ENCODING_UNKNOWN;
			FEncryptionAlgorithmStr = "AES256";
			FHashAlgorithm = ALGORITHM_UNKNOWN;
			FMACAlgorithm = ALGORITHM_UNKNOWN;
			FAssociatedData = SBUtils.__Global.EmptyArray();
			FMode = TSBSymmetricCryptoMode.cmDefault;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FKey = null;
			FCompress = false;
			FCTRLittleEndian = false;
			FTempPath = "";
			FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
			TSBAlgorithmRegistry.GetInstance().Refresh();
		}
		
		/// <summary>
		/// Frees the engines through DoneProvider before freeing the owned key, and only then calls
		/// the base destructor.
		/// </summary>
		public override void Destroy()
		{
			TSBSymmetricCrypto Self = this;
			Self.DoneProvider();
			Object TempObject = FKey;
			TElSBException.__Global.FreeAndNil(ref TempObject);
			FKey = (TSBCryptoKey)(TempObject);
			base.Destroy();
		}
		
		/// <summary>
		/// Registers this class's property descriptors with the registrator singleton.
		/// UnregisterDependency below removes them again.
		/// </summary>
		public static void RegisterDependency()
		{
			InternalRegisterDependency(TClassRegistrator.Instance);
		}
		
		public static void UnregisterDependency()
		{
			InternalUnregisterDependency(TClassRegistrator.Instance);
		}
		
		/// <summary>
		/// One-shot encryption of a byte array. The engine is built for this call and freed in the
		/// finally block, so nothing carries over between calls. The output encoding decides the
		/// path: either JSON code produces a JWE string returned as UTF-8 bytes, a symmetric key
		/// uses the cipher engine, and an elliptic-curve key uses ECIES.
		/// </summary>
		[SBJavaMethodAttribute("Encrypt")]
		public byte[] Encrypt(byte[] Data)
		{
			TSBSymmetricCrypto Self = this;
			int Written;
			string JSON;
			byte[] Out = null;
			// Encrypting refuses JSON or Base64 input. This check runs before any engine is built,
			// so no InitializeProvider work is wasted.
			if (FInputEncoding != CRYPTO_ENCODING_UNKNOWN && FInputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported input encoding");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					// The associated data becomes JWE additional authenticated data. The output
					// code chooses between compact and full JSON serialization.
					FJWEncryption.AddAuthData = FAssociatedData;
					FJWEncryption.Plaintext = SBUtils.__Global.CloneArray(Data);
					if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT)
					{
						JSON = FJWEncryption.EncryptToCompact(FJWEncryptionKey);
					}
					else
					{
						JSON = FJWEncryption.EncryptToJSON(FJWEncryptionKey).Text;
					}
					
					return SBStrUtils.__Global.StrToUTF8(JSON);
				}
				else if (FCrypto != null)
				{
					// The test uses the mode the engine was built with, after the Mode property
					// and the algorithm string were merged. GCM and CCM go through the AEAD call
					// with the associated data.
					if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
					{
						// The first call runs with Written at 0 and leaves the required size in
						// Written. Out is sized to that, the second call fills it, and CloneArray
						// returns its first Written bytes. A null Data is passed as length 0.
						Written = 0;
						FCrypto.EncryptAEAD(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						SBUtils.__Global.SetLength(ref Out, Written);
						FCrypto.EncryptAEAD(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						return SBUtils.__Global.CloneArray(Out, 0, Written);
					}
					else
					{
						// The same two-call sizing pattern, for modes without associated data.
						// Padding and any Base64 output encoding are applied inside the engine as
						// configured.
						Written = 0;
						FCrypto.Encrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						SBUtils.__Global.SetLength(ref Out, Written);
						FCrypto.Encrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						return SBUtils.__Global.CloneArray(Out, 0, Written);
					}
					
				}
				else
				{
					// ECIES encryption with the same two-call sizing. Associated data was already
					// refused in InitializeProvider if it was non-empty.
					Written = 0;
					FEciesCrypto.Encrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
					SBUtils.__Global.SetLength(ref Out, Written);
					FEciesCrypto.Encrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
					return SBUtils.__Global.CloneArray(Out, 0, Written);
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
		}
		
		/// <summary>
		/// Encrypts one file into another. The argument checks run in order (input encoding, source
		/// name, destination name, source existence), then InitializeProvider. A bad configuration
		/// therefore raises before either file is opened.
		/// </summary>
		[SBJavaMethodAttribute("EncryptFile")]
		public void EncryptFile(string SourceFile, string DestinationFile)
		{
			TSBSymmetricCrypto Self = this;
			string JSON;
			Stream InStream;
			Stream OutStream;
			if (FInputEncoding != CRYPTO_ENCODING_UNKNOWN && FInputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported input encoding");
			}
			
			if (SBStrUtils.__Global.StringIsEmpty(SourceFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "The source filename is empty");
			}
			
			if (SBStrUtils.__Global.StringIsEmpty(DestinationFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "The destination filename is not set");
			}
			
			if (!File.Exists(SourceFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_FILE_NOT_FOUND, "The source file does not exist");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					// The JWE branch reads the whole source into memory and writes the serialized
					// result in one piece, unlike the cipher branch, which streams.
					using (InStream = TElSBFileStream.__Global.CreateRO(SourceFile))
					{
						using (OutStream = TElSBFileStream.__Global.CreateRewrite(DestinationFile))
						{
							FJWEncryption.AddAuthData = FAssociatedData;
							FJWEncryption.Plaintext = SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream);
							if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT)
							{
								JSON = FJWEncryption.EncryptToCompact(FJWEncryptionKey);
							}
							else
							{
								JSON = FJWEncryption.EncryptToJSON(FJWEncryptionKey).Text;
							}
							
							SBStreams.__Global.StreamWrite(OutStream, SBStrUtils.__Global.StrToUTF8(JSON));
						}
						
					}
					
				}
				else
				{
					using (InStream = TElSBFileStream.__Global.CreateRO(SourceFile))
					{
						using (OutStream = TElSBFileStream.__Global.CreateRewrite(DestinationFile))
						{
							if (FCrypto != null)
							{
								// GCM and CCM take the chunked InternalEncrypt path. Other modes
								// use the engine's own stream overload.
								if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
								{
									Self.InternalEncrypt(InStream, OutStream);
								}
								else
								{
									FCrypto.Encrypt(InStream, OutStream);
								}
								
							}
							else
							{
								FEciesCrypto.Encrypt(InStream, OutStream);
							}
							
						}
						
					}
					
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
		}
		
		/// <summary>
		/// Same dispatch as EncryptFile, but with streams the caller opens and keeps. The JWE and
		/// GCM/CCM paths read from InStream's current position to its end, and null streams raise
		/// before any engine is built.
		/// </summary>
		[SBJavaMethodAttribute("EncryptStream")]
		public void EncryptStream(Stream InStream, Stream OutStream)
		{
			TSBSymmetricCrypto Self = this;
			string JSON;
			if (FInputEncoding != CRYPTO_ENCODING_UNKNOWN && FInputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported input encoding");
			}
			
			if (InStream == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "No input stream provided");
			}
			
			if (OutStream == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "No output stream provided");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					FJWEncryption.AddAuthData = FAssociatedData;
					FJWEncryption.Plaintext = SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream);
					if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT)
					{
						JSON = FJWEncryption.EncryptToCompact(FJWEncryptionKey);
					}
					else
					{
						JSON = FJWEncryption.EncryptToJSON(FJWEncryptionKey).Text;
					}
					
					SBStreams.__Global.StreamWrite(OutStream, SBStrUtils.__Global.StrToUTF8(JSON));
				}
				else if (FCrypto != null)
				{
					if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
					{
						Self.InternalEncrypt(InStream, OutStream);
					}
					else
					{
						FCrypto.Encrypt(InStream, OutStream);
					}
					
				}
				else
				{
					FEciesCrypto.Encrypt(InStream, OutStream);
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
		}
		
		/// <summary>
		/// Starts an incremental session: EncryptInit, then EncryptUpdate any number of times, then
		/// EncryptFinal. There is no finally with DoneProvider, so the engine stays alive for those
		/// calls. It is freed by the next InitializeProvider or by Destroy. JSON output is refused
		/// because JWE has no incremental path here.
		/// </summary>
		[SBJavaMethodAttribute("EncryptInit")]
		public void EncryptInit()
		{
			TSBSymmetricCrypto Self = this;
			int Written;
			byte[] Out = null;
			if (FInputEncoding != CRYPTO_ENCODING_UNKNOWN && FInputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported input encoding");
			}
			
			if (FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FOutputEncoding == CRYPTO_ENCODING_TEXT_JSON)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Partial encrypting is not yet implemented for JSON encoding");
			}
			
			Self.InitializeProvider();
			if (FCrypto != null)
			{
				// As in InternalEncrypt, CCM needs the length of the associated data before
				// initialization. The associated data is then fed first, and the switch to payload
				// follows for GCM and CCM.
				if (FMode == TSBSymmetricCryptoMode.cmCCM)
				{
					FCrypto.AssociatedDataSize = FAssociatedData != null ? FAssociatedData.Length : 0;
				}
				
				FCrypto.InitializeEncryption();
				if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0)
				{
					SBUtils.__Global.SetLength(ref Out, 1);
					Written = 1;
					FCrypto.EncryptUpdate(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, ref Out, 0, ref Written);
				}
				
				if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM)
				{
					FCrypto.AssociatedData = false;
				}
				
			}
			else
			{
				// ECIES only needs initialization here. Any associated data was already refused in
				// InitializeProvider.
				FEciesCrypto.InitializeEncryption();
			}
			
		}
		
		/// <summary>
		/// Valid only after EncryptInit; with no engine alive it raises. The output length need not
		/// match In, so the caller must join every returned chunk with EncryptFinal's result to get
		/// the full ciphertext.
		/// </summary>
		[SBJavaMethodAttribute("EncryptUpdate")]
		public byte[] EncryptUpdate(byte[] In)
		{
			byte[] Out = null;
			if (FCrypto == null && FEciesCrypto == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Encryption is not initialized");
			}
			
			int Written;
			byte[] RetVal;
			// Two-call sizing: the first call sets Written, Out is sized to it, and the repeat
			// fills it. A null In is passed as length 0.
			if (FCrypto != null)
			{
				Written = 0;
				FCrypto.EncryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.EncryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			else
			{
				Written = 0;
				FEciesCrypto.EncryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.EncryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			
			return RetVal;
		}
		
		/// <summary>
		/// Returns what the engine still holds once all input is in. The engine is not freed here,
		/// so the encoding setters stay locked until a one-shot operation finishes or Destroy runs.
		/// </summary>
		[SBJavaMethodAttribute("EncryptFinal")]
		public byte[] EncryptFinal()
		{
			byte[] Out = null;
			if (FCrypto == null && FEciesCrypto == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Encryption is not initialized");
			}
			
			int Written;
			byte[] RetVal;
			if (FCrypto != null)
			{
				Written = 0;
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.FinalizeEncryption(ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.FinalizeEncryption(ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			else
			{
				Written = 0;
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.FinalizeEncryption(ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.FinalizeEncryption(ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			
			return RetVal;
		}
		
		/// <summary>
		/// One-shot decryption of a byte array, mirroring Encrypt. The output encoding must be
		/// binary or unknown. The input encoding picks the JWE path, and the key type picks the
		/// cipher or ECIES path. The engine is freed in the finally block.
		/// </summary>
		[SBJavaMethodAttribute("Decrypt")]
		public byte[] Decrypt(byte[] Data)
		{
			TSBSymmetricCrypto Self = this;
			int Written;
			string JSON;
			int i;
			byte[] Result;
			byte[] Out = null;
			if (FOutputEncoding != CRYPTO_ENCODING_UNKNOWN && FOutputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported output encoding");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FInputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FInputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					// The input bytes are decoded as UTF-8 into the JWE text handed to TryDecrypt.
					JSON = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(Data));
					// A false result from TryDecrypt makes the loop raise for the first entry in
					// Results that is not jwdrDecrypted, using its description as the message. If
					// Results is empty, or every entry reads decrypted, Result stays the empty
					// buffer and is returned.
					if (FJWEncryption.TryDecrypt(JSON, FJWEncryptionKey))
					{
						Result = FJWEncryption.Plaintext;
					}
					else
					{
						Result = TElSBException.__Global.EmptyBuffer();
						for (i = 0; i <= (FJWEncryption.Results != null ? FJWEncryption.Results.Length : 0) - 1; i++)
						{
							if (FJWEncryption.Results[i] != TSBJWDecryptionResult.jwdrDecrypted)
							{
								TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_JW_DECRYPTION_FAILED, TSBJWAUtils.DecryptionResultToString(FJWEncryption.Results[i]));
								break;
							}
							
						}
						
					}
					
				}
				else if (FCrypto != null)
				{
					// GCM and CCM decrypt through the AEAD call, with the same associated data
					// that was used for encryption.
					if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
					{
						Written = 0;
						FCrypto.DecryptAEAD(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						SBUtils.__Global.SetLength(ref Out, Written);
						FCrypto.DecryptAEAD(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						Result = SBUtils.__Global.CloneArray(Out, 0, Written);
					}
					else
					{
						// Two-call sizing as in Encrypt. Padding is handled inside the engine
						// according to the Padding property.
						Written = 0;
						FCrypto.Decrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						SBUtils.__Global.SetLength(ref Out, Written);
						FCrypto.Decrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
						Result = SBUtils.__Global.CloneArray(Out, 0, Written);
					}
					
				}
				else
				{
					// ECIES decryption with the same two-call sizing.
					Written = 0;
					FEciesCrypto.Decrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
					SBUtils.__Global.SetLength(ref Out, Written);
					FEciesCrypto.Decrypt(Data, 0, Data != null ? Data.Length : 0, ref Out, 0, ref Written);
					Result = SBUtils.__Global.CloneArray(Out, 0, Written);
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
			return Result;
		}
		
		/// <summary>
		/// File form of Decrypt. It runs the same checks as EncryptFile, except that here the
		/// output encoding must be binary. InitializeProvider runs before either file is opened.
		/// </summary>
		[SBJavaMethodAttribute("DecryptFile")]
		public void DecryptFile(string SourceFile, string DestinationFile)
		{
			TSBSymmetricCrypto Self = this;
			string JSON;
			int i;
			Stream InStream;
			Stream OutStream;
			if (FOutputEncoding != CRYPTO_ENCODING_UNKNOWN && FOutputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported output encoding");
			}
			
			if (SBStrUtils.__Global.StringIsEmpty(SourceFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "The source filename is empty");
			}
			
			if (SBStrUtils.__Global.StringIsEmpty(DestinationFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "The destination filename is not set");
			}
			
			if (!File.Exists(SourceFile))
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_FILE_NOT_FOUND, "The source file does not exist");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FInputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FInputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					using (InStream = TElSBFileStream.__Global.CreateRO(SourceFile))
					{
						using (OutStream = TElSBFileStream.__Global.CreateRewrite(DestinationFile))
						{
							// The whole file is read and decoded as UTF-8. The destination is
							// already open at this point, so if decryption fails it exists but
							// receives nothing from this method.
							JSON = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream));
							if (FJWEncryption.TryDecrypt(JSON, FJWEncryptionKey))
							{
								SBStreams.__Global.StreamWrite(OutStream, FJWEncryption.Plaintext);
							}
							else
							{
								for (i = 0; i <= (FJWEncryption.Results != null ? FJWEncryption.Results.Length : 0) - 1; i++)
								{
									if (FJWEncryption.Results[i] != TSBJWDecryptionResult.jwdrDecrypted)
									{
										TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_JW_DECRYPTION_FAILED, TSBJWAUtils.DecryptionResultToString(FJWEncryption.Results[i]));
										break;
									}
									
								}
								
							}
							
						}
						
					}
					
				}
				else
				{
					using (InStream = TElSBFileStream.__Global.CreateRO(SourceFile))
					{
						using (OutStream = TElSBFileStream.__Global.CreateRewrite(DestinationFile))
						{
							if (FCrypto != null)
							{
								// GCM and CCM use the chunked InternalDecrypt path. Other modes
								// and ECIES use the engine stream overloads.
								if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
								{
									Self.InternalDecrypt(InStream, OutStream);
								}
								else
								{
									FCrypto.Decrypt(InStream, OutStream, 0);
								}
								
							}
							else
							{
								FEciesCrypto.Decrypt(InStream, OutStream, 0);
							}
							
						}
						
					}
					
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
		}
		
		/// <summary>
		/// Stream form of Decrypt, using streams the caller owns. On the JWE path, the associated
		/// data is set as additional authenticated data before TryDecrypt. Input is read from
		/// InStream's current position.
		/// </summary>
		[SBJavaMethodAttribute("DecryptStream")]
		public void DecryptStream(Stream InStream, Stream OutStream)
		{
			TSBSymmetricCrypto Self = this;
			string JSON;
			int i;
			if (FOutputEncoding != CRYPTO_ENCODING_UNKNOWN && FOutputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported input encoding");
			}
			
			if (InStream == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "No input stream provided");
			}
			
			if (OutStream == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_PARAMETER, "No output stream provided");
			}
			
			Self.InitializeProvider();
			try
			{
				if (FInputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FInputEncoding == CRYPTO_ENCODING_TEXT_JSON)
				{
					FJWEncryption.AddAuthData = FAssociatedData;
					JSON = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream));
					if (FJWEncryption.TryDecrypt(JSON, FJWEncryptionKey))
					{
						SBStreams.__Global.StreamWrite(OutStream, FJWEncryption.Plaintext);
					}
					else
					{
						for (i = 0; i <= (FJWEncryption.Results != null ? FJWEncryption.Results.Length : 0) - 1; i++)
						{
							if (FJWEncryption.Results[i] != TSBJWDecryptionResult.jwdrDecrypted)
							{
								TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_JW_DECRYPTION_FAILED, TSBJWAUtils.DecryptionResultToString(FJWEncryption.Results[i]));
								break;
							}
							
						}
						
					}
					
				}
				else if (FCrypto != null)
				{
					// GCM and CCM use InternalDecrypt, which needs a stream that reports Length
					// and Position.
					if (FCrypto.Mode == TSBSymmetricCryptoMode.cmGCM || FCrypto.Mode == TSBSymmetricCryptoMode.cmCCM)
					{
						Self.InternalDecrypt(InStream, OutStream);
					}
					else
					{
						FCrypto.Decrypt(InStream, OutStream, 0);
					}
					
				}
				else
				{
					FEciesCrypto.Decrypt(InStream, OutStream, 0);
				}
				
			}
			finally
			{
				Self.DoneProvider();
			}
			
		}
		
		/// <summary>
		/// Starts an incremental decryption: DecryptInit, then DecryptUpdate, then DecryptFinal. It
		/// mirrors EncryptInit, and the engine stays alive for those calls. JSON input is refused.
		/// </summary>
		[SBJavaMethodAttribute("DecryptInit")]
		public void DecryptInit()
		{
			TSBSymmetricCrypto Self = this;
			int Written;
			byte[] Out = null;
			if (FOutputEncoding != CRYPTO_ENCODING_UNKNOWN && FOutputEncoding != CRYPTO_ENCODING_BINARY)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Unsupported output encoding");
			}
			
			if (FInputEncoding == CRYPTO_ENCODING_TEXT_JSON_COMPACT || FInputEncoding == CRYPTO_ENCODING_TEXT_JSON)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Partial decrypting is not yet implemented for JSON encoding");
			}
			
			Self.InitializeProvider();
			if (FCrypto != null)
			{
				// For CCM, the associated-data length is set before initialization. The associated
				// data is then fed as the first update, before the switch to ciphertext for GCM
				// and CCM.
				if (FMode == TSBSymmetricCryptoMode.cmCCM)
				{
					FCrypto.AssociatedDataSize = FAssociatedData != null ? FAssociatedData.Length : 0;
				}
				
				FCrypto.InitializeDecryption();
				if ((FAssociatedData != null ? FAssociatedData.Length : 0) > 0)
				{
					SBUtils.__Global.SetLength(ref Out, 1);
					Written = 1;
					FCrypto.DecryptUpdate(FAssociatedData, 0, FAssociatedData != null ? FAssociatedData.Length : 0, ref Out, 0, ref Written);
				}
				
				if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM)
				{
					FCrypto.AssociatedData = false;
				}
				
			}
			else
			{
				FEciesCrypto.InitializeDecryption();
			}
			
		}
		
		/// <summary>
		/// Valid only while an engine from DecryptInit is alive; otherwise it raises. The returned
		/// chunks, joined with DecryptFinal's output, form the plaintext.
		/// </summary>
		[SBJavaMethodAttribute("DecryptUpdate")]
		public byte[] DecryptUpdate(byte[] In)
		{
			byte[] Out = null;
			if (FCrypto == null && FEciesCrypto == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Decryption is not initialized");
			}
			
			int Written;
			byte[] RetVal;
			if (FCrypto != null)
			{
				Written = 0;
				FCrypto.DecryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.DecryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			else
			{
				Written = 0;
				FEciesCrypto.DecryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.DecryptUpdate(In, 0, In != null ? In.Length : 0, ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			
			return RetVal;
		}
		
		/// <summary>
		/// Completes decryption and returns the remaining plaintext using the two-call sizing. The
		/// engine is left in place until the next InitializeProvider or Destroy.
		/// </summary>
		[SBJavaMethodAttribute("DecryptFinal")]
		public byte[] DecryptFinal()
		{
			byte[] Out = null;
			if (FCrypto == null && FEciesCrypto == null)
			{
				TElSBException.__Global.RaiseSBCryptorError(ERROR_CRYPTO_INVALID_OPERATION, "Decryption is not initialized");
			}
			
			int Written;
			byte[] RetVal;
			if (FCrypto != null)
			{
				Written = 0;
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.FinalizeDecryption(ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FCrypto.FinalizeDecryption(ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			else
			{
				Written = 0;
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.FinalizeDecryption(ref Out, 0, ref Written);
				SBUtils.__Global.SetLength(ref Out, Written);
				FEciesCrypto.FinalizeDecryption(ref Out, 0, ref Written);
				RetVal = SBUtils.__Global.CloneArray(Out, 0, Written);
			}
			
			return RetVal;
		}
		
		/// <summary>
		/// The integer value is one of the CRYPTO_ENCODING codes declared at the top. Setting it
		/// while an engine exists raises.
		/// </summary>
		[SBJavaNameAttribute("CryptoEncodingType")]
		[SBJavaPropertyAttribute]
		public int InputEncoding { get { return GetInputEncoding(); } set { SetInputEncoding(value); } }
		
		[SBJavaPropertyAttribute]
		[SBJavaNameAttribute("CryptoEncodingType")]
		public int OutputEncoding { get { return GetOutputEncoding(); } set { SetOutputEncoding(value); } }
		
		/// <summary>
		/// Raw algorithm string, parsed only when an operation starts or a size query runs.
		/// </summary>
		public string EncryptionAlgorithm { get { return GetEncryptionAlgorithm(); } set { SetEncryptionAlgorithm(value); } }
		
		public string HashAlgorithm { get { return GetHashAlgorithm(); } set { SetHashAlgorithm(value); } }
		
		public string MACAlgorithm { get { return GetMACAlgorithm(); } set { SetMACAlgorithm(value); } }
		
		public byte[] AssociatedData { get { return GetAssociatedData(); } set { SetAssociatedData(value); } }
		
		/// <summary>
		/// Uses the public 1 to 6 numbering from SetMode. 0 leaves the mode to the algorithm
		/// string.
		/// </summary>
		[SBJavaNameAttribute("SymmetricCryptoMode")]
		[SBJavaPropertyAttribute]
		public int Mode { get { return GetMode(); } set { SetMode(value); } }
		
		[SBJavaPropertyAttribute]
		[SBJavaNameAttribute("SymmetricCryptoPadding")]
		public int Padding { get { return GetPadding(); } set { SetPadding(value); } }
		
		public byte[] Nonce { get { return GetNonce(); } set { SetNonce(value); } }
		
		public int TagSize { get { return GetTagSize(); } set { SetTagSize(value); } }
		
		public int PayloadSize { get { return GetPayloadSize(); } set { SetPayloadSize(value); } }
		
		/// <summary>
		/// Read-only values computed on each read from the default provider, as GetBlockSize,
		/// GetKeySize and GetStreamCipher describe.
		/// </summary>
		public int BlockSize { get { return GetBlockSize(); } }
		
		public int KeySize { get { return GetKeySize(); } }
		
		public bool StreamCipher { get { return GetStreamCipher(); } }
		
		/// <summary>
		/// Reading returns the component's own key object. That object is freed on the next
		/// assignment or on Destroy.
		/// </summary>
		public TSBCryptoKey Key { get { return GetKey(); } set { SetKey(value); } }
		
		/// <summary>
		/// Property metadata for every instance comes from the shared registrator singleton.
		/// </summary>
		public override TSBPropInfoList GetPropInfos()
		{
			return TClassRegistrator.Instance;
		}
		
		public static void InternalRegisterDependency(TSBPropInfoList PropInfos)
		{
			TSBPropertyObject.RegisterProps(PropInfos);
		}
		
		public static void InternalUnregisterDependency(TSBPropInfoList PropInfos)
		{
			TSBPropertyObject.UnregisterProps(PropInfos);
		}
		
		/// <summary>
		/// Singleton created in the static constructor. CreateInstance builds this component from
		/// the same two arguments the public constructor takes. The register methods forward to the
		/// static helpers with the singleton itself.
		/// </summary>
		public class TClassRegistrator : SBCryptoProvInterface.TSBDependentClassRegistrator
		{
			public static readonly TClassRegistrator Instance;
			
			protected TClassRegistrator()
			: base()
			{
			}
			
			static TClassRegistrator()
			{
				Instance = new TClassRegistrator();
			}
			
			public override System.Type ClassType()
			{
				return typeof ( TSBSymmetricCrypto );
			}
			
			public override object CreateInstance(object lpPIParams, object ProvManagerInt)
			{
				return new TSBSymmetricCrypto(lpPIParams, ProvManagerInt);
			}
			
			public override void RegisterDependency()
			{
				TSBSymmetricCrypto.InternalRegisterDependency(this);
			}
			
			public override void UnregisterDependency()
			{
				TSBSymmetricCrypto.InternalUnregisterDependency(this);
			}
		}
	}
}
