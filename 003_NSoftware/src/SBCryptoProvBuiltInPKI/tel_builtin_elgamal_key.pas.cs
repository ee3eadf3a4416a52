/*
 * Holds an Elgamal key as four byte arrays (prime P, generator G, public value Y, secret X) and
 * two flags that record which halves are usable. Generate, ImportPublic, ImportSecret, SetKeyProp
 * and Clone fill the arrays. ExportPublic, ExportSecret, GetKeyProp, Equals, Matches and the
 * Prepare methods read them. The flags follow from which arrays are non-empty.
 * PrepareForEncryption and PrepareForSigning start work on the global async calculator and keep
 * its token, so a second preparation throws until CancelPreparation frees the token; the nested
 * MetaClass lets the provider create instances by type.
 */
using System;
using SBConstants;
using System.Buffers;
using System.IO.Compression;
using SBSiInterfaces;
using SBUtilsBase;
using SBInetUtils;
using SBExpression;
using SBXML;
using SBX509Extensions;
using SBTypes;
using SBBaseTypes;

using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBNamedPipes;
using SBPEM;
using SBPFX;
using SBPKCS12;
using SBPKCS7;
using SBPKCS8;
using SBPKCS9;
using SBPKCS15;
using SBX509;
using SBOCSP;
using SBCRL;
using SBTSPClient;
using SBTSPCommon;
using SBCAPI;
using SBCMS;
using SBCMP;
using SBCertValidation;
using SBWinCertStorage;
using SBUtils;
using SBSharedResource;
using SBValidatedCertStorage;
using SBEncoding;
using SBRDN;
using SBSSLCommon;
using SBWinCrypt;
using SBPublicKeyCrypto;
using SBAuthority;
using SBSASLUtils;
using SBMIME;
using SBMessages;
using SBSimpleSSH;
using SBSimpleSSHProto;
using SBSimpleSSHKB;
using SBSimpleSSHClient;
using SBSimpleSSHServer;
using SBPath;
using SBEAX;
using SBHashFunction;
using SBHMAC;
using SBRandom;
using SBCrypto;
using SBCryptoProv;
using SBUtilityFunctions;
using SBDSAUtils;
using SBRSA;
using SBRijndael;
using SBRijndaelBase;
using SBECDSA;
using SBECC;
using SBDH;
using SBPublicKeyCryptoParams;
using SBSASLCommon;
using SBSPNEGO;
using SBSimpleSSHReg;
using SBKeyTransferMessages;
using SBMath;
using SBDH_GE;
using SBDifieHellman;
using SBDSA;
using SBCryptoProvRegistry;
using SBECDH;
using SBKDF;
using SBKDFCryptoProvider;
using SBCustomCryptoKeys;
using SBRDNUtil;
using SBCpuid;
using SBMD;
using SBMDAccel;
using SBSPAccel;
using SBSHA2;
using SBSHA2Accel;
using SBBlowfish;
using SB3DES;
using SBSHA1;
using SBSeed;
using SBCryptoProvBuiltIn;
using SBElgamal;
using SBEncryptedPrivateKeyInfo;
using SBAlgorithmIdentifier;
using SBDiffieHellmanCryptoKeys;
using SBCNSP;
using SBPKComponents;
using SBCryptoProvRegistrator;
using SBSMIME;
using SBKDFCryptoProvBuiltIn;
using SBPublicKeyCryptoService;
namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Key object for the built-in provider. Every value is held in memory, so the key is reported
	/// as exportable and non-persistent and has no key container.
	/// </summary>
	internal class TElBuiltInElgamalCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Key size comes from P alone, so a key holding only X or Y reports zero bits. A null P is
		/// passed with length 0 rather than dereferenced.
		/// </summary>
		protected internal override int GetBits()
		{
			return SBUtils.__Global.BufferBitCount(FP, 0, (FP == null) ? 0 : FP.Length);
		}

		/// <summary>
		/// Prime modulus P, shared by both halves of the key; it decides the reported bit size.
		/// </summary>
		internal byte[] FP;
		
		internal byte[] FG;
		
		/// <summary>
		/// Public value Y; together with P and G it makes FPublicKey true.
		/// </summary>
		internal byte[] FY;
		
		/// <summary>
		/// Secret exponent X; together with P and G it makes FSecretKey true.
		/// </summary>
		internal byte[] FX;
		
		internal bool FPublicKey;
		
		internal bool FSecretKey;
		
		/// <summary>
		/// Token returned by the async calculator when the key is prepared. While it is non-null,
		/// further Prepare calls throw.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken FToken;
		
		/// <summary>
		/// Set to the inverse of MultiUse at preparation time; this class only writes it.
		/// </summary>
		internal bool FReleaseToken;
		
		/// <summary>
		/// Applies TrimParam to each stored value. X is included only when FSecretKey is set, so
		/// Generate raises the flags before calling this.
		/// </summary>
		internal void TrimParams()
		{
			__Global.TrimParam(FP);
			__Global.TrimParam(FG);
			__Global.TrimParam(FY);
			if (FSecretKey)
				__Global.TrimParam(FX);
		}
		
		protected internal override bool GetIsPublic()
		{
			bool Result;
			Result = FPublicKey;
			return Result;
		}
		
		protected internal override bool GetIsSecret()
		{
			bool Result;
			Result = FSecretKey;
			return Result;
		}
		
		protected internal override bool GetIsExportable()
		{
			bool Result;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetIsPersistent()
		{
			bool Result;
			Result = false;
			return Result;
		}
		
		/// <summary>
		/// Reports true whatever the arrays hold, including a freshly reset key with no values.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool Result;
			Result = true;
			return Result;
		}
		
		protected internal override int GetAlgorithm()
		{
			int Result;
			// Equals and Matches compare this identifier with the other key's Algorithm before
			// comparing any bytes.
			Result = 29699;
			return Result;
		}
		
		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer Result = default(SBCryptoProv.TElCustomCryptoKeyContainer);
			Result = null;
			return Result;
		}
		
		public TElBuiltInElgamalCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(CryptoProvider)
		{
			// A new key starts with four empty arrays and both flags false.
			Reset();
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FG);
			SBUtils.__Global.ReleaseArray(ref FY);
			SBUtils.__Global.ReleaseArray(ref FX);
			base.Destroy();
		}
		
		/// <summary>
		/// Produces a full key pair into four temporary big integers, copies them into the byte
		/// arrays and marks both halves present. The nested try/finally blocks destroy each
		/// temporary even when generation throws.
		/// </summary>
		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null,
			object ProgressData = null)
		{
			bool UsingExternal;
			SBMath.TLInt p = default(SBMath.TLInt);
			SBMath.TLInt g = default(SBMath.TLInt);
			SBMath.TLInt x = default(SBMath.TLInt);
			SBMath.TLInt y = default(SBMath.TLInt);
			// A MaxPublicKeySize of 0 turns the limit off. For example, a limit of 2048 with Bits
			// 3072 throws before any work starts.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			// Platform generation is used only for the built-in provider with
			// UsePlatformKeyGeneration set. It also needs platform support, or rollback to be
			// disabled. With platform generation requested, support missing and rollback enabled,
			// this is false and the built-in generator runs. With rollback disabled, the platform
			// path is attempted anyway, and a false return throws.
			UsingExternal = (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && (((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBElgamal.__Global.ExternalGenerationSupported() || !((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
			SBMath.__Global.LCreate(out p);
			try
			{
				SBMath.__Global.LCreate(out g);
				try
				{
					SBMath.__Global.LCreate(out y);
					try
					{
						SBMath.__Global.LCreate(out x);
						try
						{
							if (UsingExternal)
							{
								if (!SBElgamal.__Global.ExternalGenerate(Bits, p, g, x, y, null, null))
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
							}
							else
							{
								if (!SBElgamal.__Global.Generate(Bits, p, g, x, y, null, null))
									throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
							}
							// Each buffer gets four bytes per unit of the integer's Length before
							// LIntToPointer fills it; a Length of 32 gives a 128-byte buffer.
							SBUtils.__Global.SetLength(ref FP, p.Length * 4);
							SBUtils.__Global.SetLength(ref FG, g.Length * 4);
							SBUtils.__Global.SetLength(ref FX, x.Length * 4);
							SBUtils.__Global.SetLength(ref FY, y.Length * 4);
							SBUtils.__Global.LIntToPointer(p, ref FP);
							SBUtils.__Global.LIntToPointer(g, ref FG);
							SBUtils.__Global.LIntToPointer(y, ref FY);
							SBUtils.__Global.LIntToPointer(x, ref FX);
							// Both flags are set before TrimParams so that X is trimmed as well.
							FSecretKey = true;
							FPublicKey = true;
							TrimParams();
						}
						finally
						{
							SBMath.__Global.LDestroy(ref x);
						}
					}
					finally
					{
						SBMath.__Global.LDestroy(ref y);
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref g);
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
			}
		}
		
		/// <summary>
		/// Empties all four arrays and clears both flags; ClearPublic and the constructor depend on
		/// this.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FP, 0);
			SBUtils.__Global.SetLength(ref FG, 0);
			SBUtils.__Global.SetLength(ref FY, 0);
			SBUtils.__Global.SetLength(ref FX, 0);
			FPublicKey = false;
			FSecretKey = false;
		}
		
		/// <summary>
		/// Decodes in two passes. The first call only learns the three lengths, and its result is
		/// ignored. The buffers are sized to those lengths and the second call fills them; only its
		/// result decides the error.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			int PLen;
			int GLen = 0;
			int YLen = 0;
			byte[] P = default(byte[]);
			byte[] G = default(byte[]);
			byte[] Y = default(byte[]);
			PLen = 0;
			SBElgamal.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref P, ref PLen, ref G, ref GLen, ref Y, ref YLen);
			SBUtils.__Global.SetLength(ref P, PLen);
			SBUtils.__Global.SetLength(ref G, GLen);
			SBUtils.__Global.SetLength(ref Y, YLen);
			if (!SBElgamal.__Global.DecodePublicKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref P, ref PLen, ref G, ref GLen, ref Y, ref YLen))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// Only the decoded lengths are kept. X is not touched, so FSecretKey afterwards
			// reflects whatever X already held.
			FP = SBUtils.__Global.CloneArray(P, 0, PLen);
			FG = SBUtils.__Global.CloneArray(G, 0, GLen);
			FY = SBUtils.__Global.CloneArray(Y, 0, YLen);
			FPublicKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FY != null && FY.Length > 0);
			FSecretKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		
		/// <summary>
		/// Same two-pass decoding as ImportPublic, using the private-key format that yields P, G
		/// and X.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			int PLen;
			int GLen = 0;
			int XLen = 0;
			byte[] P = default(byte[]);
			byte[] G = default(byte[]);
			byte[] X = default(byte[]);
			PLen = 0;
			SBElgamal.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref P, ref PLen, ref G, ref GLen, ref X, ref XLen);
			SBUtils.__Global.SetLength(ref P, PLen);
			SBUtils.__Global.SetLength(ref G, GLen);
			SBUtils.__Global.SetLength(ref X, XLen);
			if (!SBElgamal.__Global.DecodePrivateKey(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size), ref P, ref PLen, ref G, ref GLen, ref X, ref XLen))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// Y is not touched, so FPublicKey afterwards depends on a Y loaded earlier.
			FP = SBUtils.__Global.CloneArray(P, 0, PLen);
			FG = SBUtils.__Global.CloneArray(G, 0, GLen);
			FX = SBUtils.__Global.CloneArray(X, 0, XLen);
			FPublicKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FY != null && FY.Length > 0);
			FSecretKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		
		/// <summary>
		/// Encodes P, G and Y twice: the first call reports the size, and the second fills the
		/// sized buffer. Passing Size 0 is a query that returns the needed size without writing.
		/// For a 300-byte encoding, Size 0 returns 300, Size 256 throws, and Size 512 writes 300
		/// bytes at StartIndex and returns 300. Buffer is not resized, so the caller must supply
		/// room from StartIndex.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] Out = default(byte[]);
			
			int OutSize = 0;
			
			Out = SBUtils.__Global.EmptyArray();
			
			SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref Out, ref OutSize);
			SBUtils.__Global.SetLength(ref Out, OutSize);
			
			SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref Out, ref OutSize);
			SBUtils.__Global.SetLength(ref Out, OutSize);
			
			// Size 0 is the size query; Buffer is left as it is.
			if (Size == 0)
			{
				Size = (Out != null ? Out.Length : 0);
			}
			else
			{
				if (Size < (Out != null ? Out.Length : 0))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				else
				{
					Size = (Out != null ? Out.Length : 0);
					SBUtils.__Global.SBMove(Out, 0, Buffer, StartIndex, Size);
				}
			}
			
			SBUtils.__Global.ReleaseArray(ref Out);
		}
		
		/// <summary>
		/// Same size-query and copy rules as ExportPublic, but the encoding carries P, G and X.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] Out = default(byte[]);
			
			int OutSize = 0;
			
			Out = SBUtils.__Global.EmptyArray();
			
			SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref Out, ref OutSize);
			SBUtils.__Global.SetLength(ref Out, OutSize);
			
			SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref Out, ref OutSize);
			SBUtils.__Global.SetLength(ref Out, OutSize);
			
			if (Size == 0)
			{
				Size = (Out != null ? Out.Length : 0);
			}
			else
			{
				if (Size < (Out != null ? Out.Length : 0))
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
				else
				{
					Size = (Out != null ? Out.Length : 0);
					SBUtils.__Global.SBMove(Out, 0, Buffer, StartIndex, Size);
				}
			}
			
			SBUtils.__Global.ReleaseArray(ref Out);
		}
		
		/// <summary>
		/// Copies the arrays and both flags into a new key for the same provider. FToken is not
		/// copied, so the clone starts unprepared.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInElgamalCryptoKey Res;
			
			Res = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
			
			Res.FP = SBUtils.__Global.CloneArray(FP);
			Res.FG = SBUtils.__Global.CloneArray(FG);
			Res.FY = SBUtils.__Global.CloneArray(FY);
			Res.FX = SBUtils.__Global.CloneArray(FX);
			Res.FSecretKey = FSecretKey;
			Res.FPublicKey = FPublicKey;
			
			Result = Res;
			return Result;
		}
		
		/// <summary>
		/// X is replaced by an empty array and the secret flag cleared; the public flag keeps the
		/// value copied by Clone.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInElgamalCryptoKey Key;
			
			Result = Clone(Params);
			
			Key = Result as TElBuiltInElgamalCryptoKey;
			Key.FX = SBUtils.__Global.EmptyArray();
			Key.FSecretKey = false;
			
			return Result;
		}
		
		/// <summary>
		/// Goes through Reset, so the secret values are cleared as well.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}
		
		/// <summary>
		/// P, G and Y stay, and FPublicKey is left unchanged.
		/// </summary>
		public override void ClearSecret()
		{
			FX = SBUtils.__Global.EmptyArray();
			FSecretKey = false;
		}
		
		/// <summary>
		/// Returns copies, so callers cannot change the stored arrays. Default is ignored for the
		/// four Elgamal IDs; an unset value is returned as a copy of the empty array. Any other ID
		/// is handled by the base class.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result = default(byte[]);
			
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
			{
				Result = SBUtils.__Global.CloneArray(FP);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
			{
				Result = SBUtils.__Global.CloneArray(FG);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
			{
				Result = SBUtils.__Global.CloneArray(FX);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
			{
				Result = SBUtils.__Global.CloneArray(FY);
			}
			else
				Result = base.GetKeyProp(PropID, Default);
			
			return Result;
		}
		
		/// <summary>
		/// Each value is copied and then the flags are recomputed. When values are set one by one,
		/// FPublicKey becomes true only once P, G and Y are all non-empty.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
			{
				FP = SBUtils.__Global.CloneArray(Value);
				UpdateKeyFlags();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
			{
				FG = SBUtils.__Global.CloneArray(Value);
				UpdateKeyFlags();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
			{
				FX = SBUtils.__Global.CloneArray(Value);
				UpdateKeyFlags();
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
			{
				FY = SBUtils.__Global.CloneArray(Value);
				UpdateKeyFlags();
			}
			else
				base.SetKeyProp(PropID, Value);
		}
		
		/// <summary>
		/// Converts P, G and Y to temporary big integers and asks the global async calculator to
		/// begin encryption, keeping the returned token. The temporaries are destroyed in the
		/// finally blocks once the call returns or throws.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			if (FToken != null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			// Uses the same limit rule as Generate, checked against the bit size of P.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			SBMath.TLInt p = default(SBMath.TLInt);
			try
			{
				SBMath.__Global.LCreate(out p);
				SBMath.TLInt g = default(SBMath.TLInt);
				try
				{
					SBMath.__Global.LCreate(out g);
					SBMath.TLInt y = default(SBMath.TLInt);
					try
					{
						SBMath.__Global.LCreate(out y);
						SBUtils.__Global.PointerToLInt(ref p, FP, 0, (FP != null ? FP.Length : 0));
						SBUtils.__Global.PointerToLInt(ref g, FG, 0, (FG != null ? FG.Length : 0));
						SBUtils.__Global.PointerToLInt(ref y, FY, 0, (FY != null ? FY.Length : 0));
						FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(p, g, y);
						// MultiUse true leaves FReleaseToken false.
						FReleaseToken = !MultiUse;
					}
					finally
					{
						SBMath.__Global.LDestroy(ref y);
					}
				}
				finally
				{
					SBMath.__Global.LDestroy(ref g);
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
			}
		}
		
		/// <summary>
		/// Only P and G are passed to the calculator; X and Y are not used at this stage. The token
		/// rules match PrepareForEncryption.
		/// </summary>
		public override void PrepareForSigning(bool MultiUse = false)
		{
			if (FToken != null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			SBMath.TLInt p = default(SBMath.TLInt);
			try
			{
				SBMath.__Global.LCreate(out p);
				SBMath.TLInt g = default(SBMath.TLInt);
				
				try
				{
					SBMath.__Global.LCreate(out g);
					SBUtils.__Global.PointerToLInt(ref p, FP, 0, (FP != null ? FP.Length : 0));
					SBUtils.__Global.PointerToLInt(ref g, FG, 0, (FG != null ? FG.Length : 0));
					
					FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(p, g);
					FReleaseToken = !MultiUse;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref g);
				}
				
			}
			finally
			{
				SBMath.__Global.LDestroy(ref p);
			}
		}

		/// <summary>
		/// Does nothing without a token. Otherwise it cancels the work and frees the token even if
		/// Cancel throws. FToken ends up null, so the key can be prepared again.
		/// </summary>
		public override void CancelPreparation()
		{
			if (FToken != null)
			{
				try
				{
					FToken.Cancel();
				}
				finally
				{
					// FreeAndNil takes an object reference, so the token goes through a temporary
					// and is read back, which leaves FToken null.
					object TempObj = FToken;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FToken = (SBPKIAsync.TElPublicKeyComputationToken)TempObj;
				}
			}
		}
		
		/// <summary>
		/// An unprepared key reports false, the same as an unfinished operation.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			bool Result = default(bool);
			if (FToken != null)
				Result = FToken.Finished;
			else
				Result = false;
			
			return Result;
		}
		
		/// <summary>
		/// The comparison stops at the first mismatch. Each parameter must match in both length
		/// and content. When PublicOnly is set, X is not compared.
		/// </summary>
		public override bool Equals(SBCryptoProv.TElCustomCryptoKey Source, bool PublicOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			bool Result = default(bool);
			byte[] p = default(byte[]);
			try
			{
				Result = false;
				// Keys of different algorithms are unequal without any property being fetched.
				if (Algorithm == Source.Algorithm)
				{
					Result = true;
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
					if (Result)
						Result = (FP != null ? FP.Length : 0) == (p != null ? p.Length : 0);
					if (Result)
						Result = SBUtils.__Global.CompareMem(FP, 0, p, 0, FP != null ? FP.Length : 0);
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
					if (Result)
						Result = (FG != null ? FG.Length : 0) == (p != null ? p.Length : 0);
					if (Result)
						Result = SBUtils.__Global.CompareMem(FG, 0, p, 0, FG != null ? FG.Length : 0);
					// X is still fetched from Source when PublicOnly is set; only its comparison
					// is skipped.
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, null);
					if (Result && !PublicOnly)
						Result = (FX != null ? FX.Length : 0) == (p != null ? p.Length : 0);
					if (Result && !PublicOnly)
						Result = SBUtils.__Global.CompareMem(FX, 0, p, 0, FX != null ? FX.Length : 0);
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, null);
					if (Result)
						Result = (FY != null ? FY.Length : 0) == (p != null ? p.Length : 0);
					if (Result)
						Result = SBUtils.__Global.CompareMem(FY, 0, p, 0, FY != null ? FY.Length : 0);
				}
			}
			finally
			{
				// Only the last property fetched (Y) is still held in p at this point.
				SBUtils.__Global.ReleaseArray(ref p);
			}
			return Result;
		}
		
		
		/// <summary>
		/// Compares only P and G. Two keys with the same domain parameters but different Y or X
		/// match, for example two key pairs generated from one shared prime and generator.
		/// </summary>
		public override bool Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters Params = null)
		{
			bool Result = default(bool);
			
			byte[] p = default(byte[]);
			
			try
			{
				Result = false;
				if (Algorithm == Source.Algorithm)
				{
					Result = true;
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
					if (Result)
						Result = (FP != null ? FP.Length : 0) == (p != null ? p.Length : 0);
					if (Result)
						Result = SBUtils.__Global.CompareMem(FP, 0, p, 0, FP != null ? FP.Length : 0);
					p = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
					if (Result)
						Result = (FG != null ? FG.Length : 0) == (p != null ? p.Length : 0);
					if (Result)
						Result = SBUtils.__Global.CompareMem(FG, 0, p, 0, FG != null ? FG.Length : 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref p);
			}
			
			return Result;
		}
		
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInElgamalCryptoKey.MetaClass.Instance;
		}
		
		/// <summary>
		/// The two flags are independent. With P, G and X set and Y empty, the key is secret but
		/// not public.
		/// </summary>
		public void UpdateKeyFlags()
		{
			FPublicKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FY != null && FY.Length > 0);
			FSecretKey = FP != null && FP.Length > 0 && (FG != null && FG.Length > 0) && (FX != null && FX.Length > 0);
		}
		
		/// <summary>
		/// Singleton factory that tells the provider the concrete key type and builds new instances
		/// for a given provider.
		/// </summary>
		public new class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// Created once by the static constructor. The protected constructor keeps callers from
			/// making other instances.
			/// </summary>
			public new static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new TElBuiltInElgamalCryptoKey.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElBuiltInElgamalCryptoKey);
			}
			
			/// <summary>
			/// Builds an empty key, already reset by the key constructor, for the given provider.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBCryptoProvBuiltInPKI.TElBuiltInElgamalCryptoKey(CryptoProvider);
			}
		}
	}
}
