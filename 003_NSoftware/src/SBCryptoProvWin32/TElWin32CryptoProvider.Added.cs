using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBTypes;

namespace SBCryptoProvWin32
{
	public partial class TElWin32CryptoProvider
	{
		private static byte[] ReadHashValue(IntPtr HashHandle)
		{
			uint Len = 0;
			int LastError;
			if (SBWinCrypt.__Global.CryptGetHashParam(HashHandle, SBWinCrypt.__Global.HP_HASHVAL, IntPtr.Zero, ref Len, 0) == 0)
			{
				LastError = Marshal.GetLastWin32Error();
				throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
			}
			byte[] Value = new byte[Len];
			GCHandle h = GCHandle.Alloc(Value, GCHandleType.Pinned);
			try
			{
				if (SBWinCrypt.__Global.CryptGetHashParam(HashHandle, SBWinCrypt.__Global.HP_HASHVAL, h.AddrOfPinnedObject(), ref Len, 0) == 0)
				{
					LastError = Marshal.GetLastWin32Error();
					throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
				}
			}
			finally
			{
				h.Free();
			}
			if (Len != Value.Length)
			{
				Value = SBUtils.__Global.CloneArray(Value, 0, (int)Len);
			}
			return Value;
		}

		/// <summary>
		/// The digest (or HMAC) of what HashUpdate fed in; when HashInit set up a second hash (MD5 and
		/// SHA-1 side by side), its value follows the first one.
		/// </summary>
		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElWin32CryptoContext Ctx;
			byte[] Result;
			if (!(Context is TElWin32CryptoContext))
			{
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			}
			Ctx = Context as TElWin32CryptoContext;
			if ((Ctx.FContextType != TSBWin32CryptoContextType.cctHash) || (Ctx.FHashHandle == IntPtr.Zero))
			{
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			}
			Result = ReadHashValue(Ctx.FHashHandle);
			if (Ctx.FExtraHashHandle != IntPtr.Zero)
			{
				Result = SBUtils.__Global.SBConcatArrays(Result, ReadHashValue(Ctx.FExtraHashHandle));
			}
			return Result;
		}
			// The hash ids of this provider's VerifyPKI, mapped the same way (28939 is the MD5+SHA-1 pair).
		private static uint SignHashAlgId(int HashAlgorithm)
		{
			switch (HashAlgorithm)
			{
				case 28929: return 32772;
				case 28930: return 32771;
				case 28931: return 32769;
				case 28932: return 32780;
				case 28933: return 32781;
				case 28934: return 32782;
				case 28939: return 32776;
				case 28940: return 32798;
				default:
					throw new EElWin32CryptoProviderError(88081, "Unsupported hash algorithm ({0})", HashAlgorithm);
			}
		}

		private static string CNGHashName(int HashAlgorithm)
		{
			switch (HashAlgorithm)
			{
				case 28929: return "SHA1";
				case 28930: return "MD5";
				case 28931: return "MD2";
				case 28932: return "SHA256";
				case 28933: return "SHA384";
				case 28934: return "SHA512";
				default: return null; // no DigestInfo: the raw hash is padded as given (MD5+SHA-1 pair)
			}
		}

		private static byte[] ReverseBytes(byte[] Data, int Index, int Count)
		{
			byte[] Result = new byte[Count];
			for (int i = 0; i < Count; i++)
			{
				Result[i] = Data[Index + Count - 1 - i];
			}
			return Result;
		}

		/// <summary>
		/// Signs the hash in Buffer with the context's private key: through CryptSignHash for a
		/// CryptoAPI key (the signature comes little-endian and is turned round; DSA gives r and s,
		/// 20 bytes each, DER-encoded here), through NCryptSignHash for a CNG key (PKCS#1 padding
		/// for RSA; ECDSA r||s DER-encoded unless plain signatures are asked for). PSS goes to
		/// SignPKIPSS. A short OutSize only reports the size needed (result false).
		/// </summary>
		protected internal bool SignPKI(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			TElWin32CryptoContext WCtx;
			TElWin32CryptoKey WKey;
			byte[] Hash;
			byte[] Sig = null;
			int NeededSize, KeyBytes, LastError;
			bool IsEC, IsDSA, Acquired, Result;
			IntPtr Prov = IntPtr.Zero, CNGKey = IntPtr.Zero, HashHandle = IntPtr.Zero;
			uint KeySpec = 0;

			if (!(Context is TElWin32CryptoContext))
			{
				throw new EElWin32CryptoProviderError(88074, "Invalid context");
			}
			WCtx = Context as TElWin32CryptoContext;
			if (WCtx.FUsePSS)
			{
				return SignPKIPSS(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			WKey = WCtx.FKey as TElWin32CryptoKey;
			IsEC = __Global.IsECAlgorithm(Context.Algorithm);
			IsDSA = Context.Algorithm == 29698;
			KeyBytes = (WKey.Bits + 7) >> 3;
			if (IsEC)
				NeededSize = WCtx.FPlainECDSA ? KeyBytes * 2 : KeyBytes * 2 + 9;
			else if (IsDSA)
				NeededSize = 48;
			else
				NeededSize = KeyBytes;
			if ((OutBuffer == null) || (OutSize < NeededSize))
			{
				OutSize = NeededSize;
				return false;
			}

			Hash = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			if (!IsEC && !IsDSA && !WCtx.FUseAlgorithmPrefix)
			{
				Hash = TryDecodeASN1EncodedHash(Hash, ref WCtx.FHashAlgorithm);
			}

			Acquired = false;
			if (WKey.FCertContext != IntPtr.Zero)
			{
				if (!WKey.ObtainCertificateContext(ref Prov, ref KeySpec, ref CNGKey, false, WKey.IsContextCachingEnabled()))
				{
					LastError = Marshal.GetLastWin32Error();
					FLastSigningErrorCode = (uint)LastError;
					FLastSigningError = string.Format("Win32 error: {0}", LastError);
					return false;
				}
				Acquired = true;
			}
			else
			{
				Prov = WKey.FProv;
				CNGKey = WKey.FCNGKeyHandle;
				KeySpec = (WKey.FLastKeySpec == 1) || (WKey.FLastKeySpec == 2) ? WKey.FLastKeySpec : (uint)SBWinCrypt.__Global.AT_KEYEXCHANGE;
			}
			Result = false;
			try
			{
				if (CNGKey != IntPtr.Zero)
				{
					Sig = SignCNG(WCtx, CNGKey, Hash, IsEC, IsDSA);
				}
				else if (Prov != IntPtr.Zero)
				{
					if (SBWinCrypt.__Global.CryptCreateHash(Prov, SignHashAlgId(WCtx.FHashAlgorithm), IntPtr.Zero, 0, ref HashHandle) == 0)
					{
						LastError = Marshal.GetLastWin32Error();
						throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
					}
					try
					{
						GCHandle h = GCHandle.Alloc(Hash, GCHandleType.Pinned);
						uint Ret;
						try
						{
							Ret = SBWinCrypt.__Global.CryptSetHashParam(HashHandle, SBWinCrypt.__Global.HP_HASHVAL, h.AddrOfPinnedObject(), 0);
						}
						finally
						{
							h.Free();
						}
						if (Ret == 0)
						{
							LastError = Marshal.GetLastWin32Error();
							throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
						}
						uint SigLen = 0;
						if (SBWinCrypt.__Global.CryptSignHash(HashHandle, KeySpec, null, 0, IntPtr.Zero, ref SigLen) != 0)
						{
							byte[] Raw = new byte[SigLen];
							h = GCHandle.Alloc(Raw, GCHandleType.Pinned);
							try
							{
								Ret = SBWinCrypt.__Global.CryptSignHash(HashHandle, KeySpec, null, 0, h.AddrOfPinnedObject(), ref SigLen);
							}
							finally
							{
								h.Free();
							}
							if (Ret != 0)
							{
								if (IsDSA)
								{
									byte[] R = __Global.TrimParam(ReverseBytes(Raw, 0, 20));
									byte[] S = __Global.TrimParam(ReverseBytes(Raw, 20, 20));
									int BlobSize = 0;
									SBDSA.__Global.EncodeSignature(R, S, ref Sig, ref BlobSize);
									Sig = new byte[BlobSize];
									if (!SBDSA.__Global.EncodeSignature(R, S, ref Sig, ref BlobSize))
										Sig = null;
									else
										Sig = SBUtils.__Global.CloneArray(Sig, 0, BlobSize);
								}
								else
								{
									Sig = ReverseBytes(Raw, 0, (int)SigLen);
								}
							}
						}
						if (Sig == null)
						{
							LastError = Marshal.GetLastWin32Error();
							FLastSigningErrorCode = (uint)LastError;
							FLastSigningError = string.Format("Win32 error: {0}", LastError);
						}
					}
					finally
					{
						SBWinCrypt.__Global.CryptDestroyHash(HashHandle);
					}
				}
				if (Sig != null)
				{
					if ((Sig.Length > OutSize) || (OutStartIndex + Sig.Length > OutBuffer.Length))
					{
						OutSize = Sig.Length;
						return false;
					}
					SBUtils.__Global.SBMove(Sig, 0, OutBuffer, OutStartIndex, Sig.Length);
					OutSize = Sig.Length;
					Result = true;
				}
			}
			finally
			{
				if (Acquired)
				{
					if (CNGKey != IntPtr.Zero)
					{
						if (CNGKey != WKey.FCachedCNGKeyHandle)
							SBWinCrypt.__Global.NCryptFreeObject(CNGKey);
						__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
					}
					else if (Prov != IntPtr.Zero)
					{
						SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
					}
				}
			}
			return Result;
		}

		private byte[] SignCNG(TElWin32CryptoContext WCtx, IntPtr CNGKey, byte[] Hash, bool IsEC, bool IsDSA)
		{
			SBWinCrypt.BCRYPT_PKCS1_PADDING_INFO PadInfo = default(SBWinCrypt.BCRYPT_PKCS1_PADDING_INFO);
			GCHandle hPad = default(GCHandle), hHash, hSig, hLen;
			IntPtr pPad = IntPtr.Zero;
			uint Flags = 0, Status;
			uint[] Len = new uint[1];
			byte[] Raw;
			bool RSA = !IsEC && !IsDSA;
			if (RSA)
			{
				string Name = CNGHashName(WCtx.FHashAlgorithm);
				PadInfo.pszAlgId = Name == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(Name);
				hPad = GCHandle.Alloc(PadInfo, GCHandleType.Pinned);
				pPad = hPad.AddrOfPinnedObject();
				Flags = 2; // BCRYPT_PAD_PKCS1
			}
			try
			{
				hHash = GCHandle.Alloc(Hash, GCHandleType.Pinned);
				hLen = GCHandle.Alloc(Len, GCHandleType.Pinned);
				try
				{
					Status = SBWinCrypt.__Global.NCryptSignHash(CNGKey, pPad, hHash.AddrOfPinnedObject(), (uint)Hash.Length, IntPtr.Zero, 0, hLen.AddrOfPinnedObject(), Flags);
					if (Status != 0)
					{
						FLastSigningErrorCode = Status;
						FLastSigningError = string.Format("Win32 error: {0}", Status);
						return null;
					}
					Raw = new byte[Len[0]];
					hSig = GCHandle.Alloc(Raw, GCHandleType.Pinned);
					try
					{
						Status = SBWinCrypt.__Global.NCryptSignHash(CNGKey, pPad, hHash.AddrOfPinnedObject(), (uint)Hash.Length, hSig.AddrOfPinnedObject(), (uint)Raw.Length, hLen.AddrOfPinnedObject(), Flags);
					}
					finally
					{
						hSig.Free();
					}
				}
				finally
				{
					hHash.Free();
					hLen.Free();
				}
			}
			finally
			{
				if (RSA)
				{
					hPad.Free();
					if (PadInfo.pszAlgId != IntPtr.Zero)
						Marshal.FreeCoTaskMem(PadInfo.pszAlgId);
				}
			}
			if (Status != 0)
			{
				FLastSigningErrorCode = Status;
				FLastSigningError = string.Format("Win32 error: {0}", Status);
				return null;
			}
			Raw = SBUtils.__Global.CloneArray(Raw, 0, (int)Len[0]);
			if (RSA || (IsEC && WCtx.FPlainECDSA))
				return Raw;
			// CNG gives DSA/ECDSA signatures as r || s (big-endian, halves of equal size)
			int Half = Raw.Length / 2;
			byte[] Result = null;
			int SigSize = 0;
			EncodeECDSASignature(Raw, 0, Half, Raw, Half, Half, ref Result, 0, ref SigSize);
			Result = new byte[SigSize];
			EncodeECDSASignature(Raw, 0, Half, Raw, Half, Half, ref Result, 0, ref SigSize);
			return SBUtils.__Global.CloneArray(Result, 0, SigSize);
		}
	}
}
