/*
 * Implements part of an SSH 1.x/2.0 client: it builds the comma-joined algorithm lists for key
 * exchange, sets cipher preference order, and adjusts enabled algorithms to suit the server named
 * in the server software name. It also sends the identification line and the optional seed packet,
 * and routes tunnel operations to the SSH1* or SSH2* handlers according to FVersion. Zlib contexts
 * for each protocol version are created by InitZlib and torn down by FinalizeZlib, with boolean
 * flags tracking which exist. KeyBlob2Key turns a server blob of certificates and OCSP responses
 * into a key and fills the given storages.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBRandom;
using SBDumper;
using SBBaseClasses;
using SBSharedResource;
using SBCustomCertStorage;
using SBOCSPStorage;
using SBOCSPClient;
using SBX509;
using SBSymmetricCrypto;
using SBZlib;
using SBStringList;
using SBLists;
using SBSSHKeyStorage;

using SBSSHCommon;
using SBSSHConstants;

namespace SBSSHClient
{
#pragma warning disable 0219
#pragma warning disable 0168
	public partial class TElSSHClient : TElSSHClass
	{
		protected string FServerCloseReason;
		/// <summary>
		/// Raw bytes of the server software name; AdjustCiphers and GetServerSoftwareName convert
		/// them to a string before matching or returning them.
		/// </summary>
		protected byte[] FServerSoftwareName;
		protected TSSHClientState FClientState;
		protected TSBSSHAuthOrder FAuthOrder;
		protected TRSAParams FSSH1ServerRSAParams;
		protected TRSAParams FSSH1HostRSAParams;
		protected TSSH1State FSSH1State;
		protected TSSH1Params FSSH1Params;
		protected TElSymmetricCrypto FSSH1InputCrypto;
		protected TElSymmetricCrypto FSSH1InputCrypto2;
		protected TElSymmetricCrypto FSSH1InputCrypto3;
		protected TElSymmetricCrypto FSSH1OutputCrypto;
		protected TElSymmetricCrypto FSSH1OutputCrypto2;
		protected TElSymmetricCrypto FSSH1OutputCrypto3;
		protected TElSymmetricKeyMaterial FSSH1InputKey;
		protected TElSymmetricKeyMaterial FSSH1InputKey2;
		protected TElSymmetricKeyMaterial FSSH1InputKey3;
		protected TElSymmetricKeyMaterial FSSH1OutputKey;
		protected TElSymmetricKeyMaterial FSSH1OutputKey2;
		protected TElSymmetricKeyMaterial FSSH1OutputKey3;
		protected int FSSH1ClientLastMessage;
		protected int FSSH1ServerLastMessage;
		protected TZlibContext FSSH1CompressionCtx;
		protected TZlibContext FSSH1DecompressionCtx;
		protected int FSSH1ShellTunnelIndex;
		protected int FSSH1SessionType;
		
		protected byte[] FKexHash;
		protected byte[] FKexKey;
        /// <summary>
        /// Grows as DecomprFunc appends each decompressed chunk, so a caller must clear it before a
        /// new decompression run.
        /// </summary>
        protected byte[] FDecompressionBuffer;
		protected bool FWrkArdFSecure1;
		
		protected bool FClosing;
		protected string FErrorString;
		protected TSBSSHCertAuthMode FCertAuthMode;
		protected bool FIsTectia;
		/// <summary>
		/// These server flags are not set in this code; AdjustCiphers reads FIsFreSSH,
		/// FIsMikrotik29, FIsf7u12 and FIsNewTectia to change enabled algorithms.
		/// </summary>
		protected bool FIsMaverick;
		protected bool FIsNewTectia;
		protected bool FIsFreeSSHD;
		protected bool FIsFreSSH;
		protected bool FIsTectiaExtremeSwitch;
		protected bool FIsOpenSSH;
		protected bool FIsGlobalscapeSSH;
		protected bool FIsMikrotik29;
		protected bool FIsWSFTP;
		protected bool FIsModSftp;
		protected bool FIsPMPServer;
		protected bool FIsZServer;
		protected bool FWrkArdCerts;
		protected bool FIsf7u12;
		protected bool FIsServUServer;
		protected int FCurMaxPacketSize;
		protected int FMaxSSHPacketSize;
		/// <summary>
		/// Cipher indexes in preference order, rebuilt from scratch by ArrangeSymmetricCiphers.
		/// </summary>
		protected int[] FPreferredSymCiphers;

        protected TSSHPrivateKeyNeededEvent FOnPrivateKeyNeeded;
        protected TSSHCommandExecutionEvent FOnSendCommandRequest;
        protected TSSHPasswordChangeRequestEvent FOnPasswordChangeRequest;
		protected TSSHTunnelRequestEvent FOnTunnelRequest;
        protected ArrayList FRequestedRemoteForwardings;

		protected bool FAutoAdjustCiphers;

		protected bool FSSH1ZlibInitialized;
		protected bool FSSH2ZlibInitialized;
		protected bool FRenegotiating;
		protected bool FKexInitSent;
		protected string FKbdIntName;
		protected string FKbdIntInstruction;
		protected string FSSH2AuthTypesStr;
		protected bool FRequestPasswordChange;
		protected bool FPasswordChangeRequested;
		protected int FAuthAttempts;
		protected int FAuthAttemptsDone;
		/// <summary>
		/// Indexed by the bit position of an auth type flag, through GetAuthTypePriorities and
		/// SetAuthTypePriorities.
		/// </summary>
		protected int[] FAuthPriorities;
		protected int FCurrAuthPriority;
		protected int FDefaultWindowSize;
		protected int FMinWindowSize;
		
		protected bool FForwardKexinit;
		
		protected bool FObfuscationSeedSent;
		protected byte[] FClientIV;
		protected byte[] FServerIV;
		protected uint FClientCounterLow;
		protected uint FClientCounterHigh;
		protected bool FClientCounterSet;
		protected uint FServerCounterLow;
		protected uint FServerCounterHigh;
		protected bool FServerCounterSet;
		
		protected bool FEarlyIdString;
		protected int FPreferredRSAPublicKeyAlg;
		
        /// <summary>
        /// Adds eight lines to KexLines, in the order key exchange, public key, cipher, cipher,
        /// MAC, MAC, compression, compression, which matches the name-list order of an SSH2
        /// KEXINIT. Each direction pair is the same string. The upper bounds (28, 40, 36, 20, 2)
        /// must track the sizes of the constant tables, or entries are dropped or an index goes out
        /// of range.
        /// </summary>
        protected void GenerateKexInit(TElStringList KexLines)
        {
            string S = "";
            for (int i = 0; i <= 28; i++)
            {
                S = S + SBSSHConstants.__Global.SSH2KexStrings[i];
                if (i < 28)
                    S = S + ",";
            }
            KexLines.Add(S);
            S = "";
            for (int i = 0; i <= 40; i++)
            {
                S = S + SBSSHConstants.__Global.SSH2PublicStrings[i];
                if (i < 40)
                    S = S + ",";
            }
            KexLines.Add(S);
            S = "";
            // The k loop runs twice, giving one cipher list for each direction; the MAC and
            // compression loops below do the same.
            for (int k = 1; k <= 2; k++)
            {
                S = "";
                for (int i = 0; i <= 36; i++)
                {
                    S = S + SBSSHConstants.__Global.SSH2CipherStrings[i];
                    if (i < 36)
                        S = S + ",";
                }
                KexLines.Add(S);
            }
            S = "";
            for (int k = 1; k <= 2; k++)
            {
                S = "";
                for (int i = 0; i <= 20; i++)
                {
                    S = S + SBSSHConstants.__Global.SSH2MacStrings[i];
                    if (i < 20)
                        S = S + ",";
                }
                KexLines.Add(S);
            }
            S = "";
            for (int k = 1; k <= 2; k++)
            {
                S = "";
                for (int i = 0; i <= 2; i++)
                {
                    S = S + SBSSHConstants.__Global.SSH2CompStrings[i];
                    if (i < 2)
                        S = S + ",";
                }
                KexLines.Add(S);
            }
        }

		/// <summary>
		/// Decompression sink callback: appends Size bytes from Buffer to FDecompressionBuffer and
		/// always returns true. Param is ignored. For example, a 100-byte buffer plus a 50-byte
		/// chunk becomes 150 bytes, with the chunk at offset 100.
		/// </summary>
		protected bool DecomprFunc(byte[] Buffer, int Size, object Param)
		{
			int offset = (FDecompressionBuffer != null) ? FDecompressionBuffer.Length : 0;
			SBUtils.__Global.SetLength(ref FDecompressionBuffer, offset + Size);
			SBUtils.__Global.SBMove(Buffer, 0, FDecompressionBuffer, offset, Size);
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// Clears the preference list and adds every cipher index from 0 to 36 once. The call order
		/// is the preference order: 7 comes first and 14 comes last.
		/// </summary>
		protected void ArrangeSymmetricCiphers()
		{
			SBUtils.__Global.SetLength(ref FPreferredSymCiphers, 0);
			AddPreferredSymCipher(7);
			AddPreferredSymCipher(6);
			AddPreferredSymCipher(5);
			AddPreferredSymCipher(11);
			AddPreferredSymCipher(13);
			AddPreferredSymCipher(1);
			AddPreferredSymCipher(4);
			AddPreferredSymCipher(3);
			AddPreferredSymCipher(2);
			AddPreferredSymCipher(10);
			AddPreferredSymCipher(9);
			AddPreferredSymCipher(8);
			AddPreferredSymCipher(12);
			AddPreferredSymCipher(0);
			AddPreferredSymCipher(15);
			AddPreferredSymCipher(29);
			AddPreferredSymCipher(30);
			AddPreferredSymCipher(16);
			AddPreferredSymCipher(17);
			AddPreferredSymCipher(18);
			AddPreferredSymCipher(28);
			AddPreferredSymCipher(20);
			AddPreferredSymCipher(21);
			AddPreferredSymCipher(22);
			AddPreferredSymCipher(23);
			AddPreferredSymCipher(24);
			AddPreferredSymCipher(25);
			AddPreferredSymCipher(26);
			AddPreferredSymCipher(27);
			AddPreferredSymCipher(19);
			AddPreferredSymCipher(31);
			AddPreferredSymCipher(32);
			AddPreferredSymCipher(33);
			AddPreferredSymCipher(34);
			AddPreferredSymCipher(35);
			AddPreferredSymCipher(36);
			AddPreferredSymCipher(14);
		}

		/// <summary>
		/// Matches the server software name by substring and changes the enabled algorithms. The
		/// pr[(short)n] indexer and the set_*Algorithms calls switch single entries on or off.
		/// </summary>
		protected void AdjustCiphers()
		{
			TElSSHClient pr = this;
			int index;
			bool finished = false;
			string servsName = SBUtils.__Global.StringOfBytes(FServerSoftwareName);
			int versionNumber;
			int stop601 = 8;
			// Checks the nine SSH_LEGACY_SERVERS entries (0..8). On the first match it clears all
			// algorithms, enables a minimal set and sets finished. The next few checks still run
			// before the first early return.
			for (index = 0; index <= stop601; index++)
			{
				if (SBStrUtils.__Global.StringIndexOf(servsName, SBSSHConstants.__Global.SSH_LEGACY_SERVERS[index]) >= 0)
				{
					ClearAlgorithms();
					pr.set_PublicKeyAlgorithms(1, true);
					pr.set_PublicKeyAlgorithms(0, true);
					pr[(short)15] = true;
					pr[(short)0] = true;
					pr.set_KexAlgorithms(1, true);
					pr.set_MacAlgorithms(0, true);
					pr.set_MacAlgorithms(2, true);
					finished = true;
					break;
				}
			}

			// These two names only add entries 7 and 5 and do not clear anything. They apply even
			// after a legacy match.
			if (SBStrUtils.__Global.StringIndexOf(servsName, "SSH Secure Shell Windows NT Server") >= 0 || SBStrUtils.__Global.StringIndexOf(servsName, "OpenSSH_3.6.1p2") >= 0)
			{
				pr[(short)7] = true;
				pr[(short)5] = true;
			}

			if (SBStrUtils.__Global.StringIndexOf(servsName, "mod_sftp/0.9.") >= 0)
			{
				if (SBStrUtils.__Global.StringIndexOf(servsName, "mod_sftp/0.9.7") >= 0)
				{
					pr[(short)7] = true;
					pr[(short)16] = true;
					pr[(short)5] = true;
					pr.set_KexAlgorithms(2, true);
				}

				try
				{
					// Parses the text from offset 13 of the name as an integer. If that throws,
					// the exception is logged and version 7 is assumed, so only the 0.9.7 branch
					// above can have added algorithms.
					versionNumber = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(servsName, 13));
				}
				catch (System.Exception E601)
				{
					if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)
					{
                        SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, pr.InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "AdjustCiphers", E601);
					}

					versionNumber = 7;
				}

				// Each higher version adds to the lower one. For example, "mod_sftp/0.9.9" parses
				// to 9 and enables 7, 5, 16, 18, kex 2, plus kex 3, 6, 7, 8 and MACs 8, 14, 15.
				if (versionNumber >= 8)
				{
					pr[(short)7] = true;
					pr[(short)5] = true;
					pr[(short)16] = true;
					pr[(short)18] = true;
					pr.set_KexAlgorithms(2, true);
					if (versionNumber >= 9)
					{
						pr.set_KexAlgorithms(3, true);
						pr.set_KexAlgorithms(6, true);
						pr.set_KexAlgorithms(7, true);
						pr.set_KexAlgorithms(8, true);
						pr.set_MacAlgorithms(8, true);
						pr.set_MacAlgorithms(14, true);
						pr.set_MacAlgorithms(15, true);
					}
				}
			}

			// These two checks only disable entries and run even when a legacy match set finished.
			if (SBStrUtils.__Global.StringIndexOf(servsName, "SecureLink SSH Server") >= 0)
			{
				pr[(short)29] = false;
				pr[(short)30] = false;
			}

			if (SBStrUtils.__Global.StringIndexOf(servsName, "Integrated SSH Server") >= 0)
			{
				pr[(short)29] = false;
				pr[(short)30] = false;
				pr[(short)2] = false;
				pr[(short)3] = false;
				pr[(short)4] = false;
			}

			if (finished)
			{
				return;
			}

			// NOS-SSH and Tru64 each reset to their own minimal set. If both names match, the
			// Tru64 set wins because it clears again.
			if (SBStrUtils.__Global.StringIndexOf(servsName, "NOS-SSH") >= 0)
			{
				ClearAlgorithms();
				pr.set_PublicKeyAlgorithms(1, true);
				pr.set_PublicKeyAlgorithms(0, true);
				pr[(short)0] = true;
				pr.set_KexAlgorithms(1, true);
				pr.set_MacAlgorithms(0, true);
				finished = true;
			}

			if (SBStrUtils.__Global.StringIndexOf(servsName, "Tru64") >= 0)
			{
				ClearAlgorithms();
				pr[(short)15] = true;
				pr[(short)0] = true;
				pr.set_KexAlgorithms(1, true);
				pr.set_KexAlgorithms(0, true);
				pr.set_MacAlgorithms(2, true);
				pr.set_MacAlgorithms(0, true);
				pr.set_PublicKeyAlgorithms(1, true);
				pr.set_PublicKeyAlgorithms(0, true);
				finished = true;
			}

			if (finished)
			{
				return;
			}

			// FreSSH resets to a minimal set, but there is no return until after the Mikrotik,
			// f7u12 and NewTectia checks, so those can still disable entries from it.
			if (FIsFreSSH)
			{
				ClearAlgorithms();
				pr.set_PublicKeyAlgorithms(1, true);
				pr.set_PublicKeyAlgorithms(0, true);
				pr[(short)0] = true;
				pr[(short)15] = true;
				pr.set_KexAlgorithms(1, true);
				pr.set_KexAlgorithms(0, true);
				pr.set_MacAlgorithms(0, true);
				pr.set_MacAlgorithms(2, true);
				finished = true;
			}

			if (FIsMikrotik29)
			{
				pr.set_MacAlgorithms(6, false);
				pr.set_MacAlgorithms(5, false);
				pr.set_MacAlgorithms(7, false);
			}

			if (FIsf7u12)
			{
				int stop602 = 28;
				// Turns off indexer entries 16 through 28 inclusive, which is 13 entries.
				for (index = 16; index <= stop602; index++)
				{
					pr[(short)index] = false;
				}
			}

			if (FIsNewTectia)
			{
				pr.set_MacAlgorithms(8, false);
				pr.set_MacAlgorithms(9, false);
			}

			// No code follows, so this last check has no effect on the result.
			if (finished)
			{
				return;
			}
		}

		/// <summary>
		/// Delegates to AdjustCiphers, so both paths apply the same server-specific rules.
		/// </summary>
		protected void AdjustCiphersForForwardKexInit()
		{
			TElSSHClient pr = this;
			pr.AdjustCiphers();
		}

		/// <summary>
		/// Finalizes each zlib context pair whose flag is set. Compression is flushed into a
		/// 65536-byte scratch buffer whose output is released, not sent. The flag is cleared in
		/// finally, so a failing finalize still marks the pair as gone.
		/// </summary>
		protected void FinalizeZlib()
		{
			byte[] buf = null;
			uint len;
			if (FSSH1ZlibInitialized)
			{
				try
				{
					len = 65536;
					SBUtils.__Global.SetLength(ref buf, (int)len);
					SBZlib.__Global.FinalizeCompressionEx(ref FSSH1CompressionCtx, ref buf, ref len);
					SBZlib.__Global.FinalizeDecompressionEx(ref FSSH1DecompressionCtx);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref buf);
					FSSH1ZlibInitialized = false;
				}
			}

			if (FSSH2ZlibInitialized)
			{
				try
				{
					len = 65536;
					SBUtils.__Global.SetLength(ref buf, (int)len);
					SBZlib.__Global.FinalizeCompressionEx(ref FSSH2CompressionCtx, ref buf, ref len);
					SBZlib.__Global.FinalizeDecompressionEx(ref FSSH2DecompressionCtx);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref buf);
					FSSH2ZlibInitialized = false;
				}
			}
		}

		/// <summary>
		/// Thread-safe mode is the Enabled state of the shared resource, read here and written by
		/// SetThreadSafe.
		/// </summary>
		protected bool GetThreadSafe()
		{
			TElSSHClient pr = this;
            bool Result = (pr.GetSharedResource().Enabled);
			return Result;
		}

		protected void SetThreadSafe(bool Value)
		{
			TElSSHClient pr = this;
            (pr.GetSharedResource()).Enabled = Value;
		}

        protected string GetServerSoftwareName()
        {
            string Result = SBUtils.__Global.StringOfBytes(FServerSoftwareName);
            return Result;
        }

		/// <summary>
		/// Reads a 4-byte certificate count (1 to 1000), then certificates as length-prefixed
		/// blocks of at most 0x8000 bytes. It then reads an OCSP count no larger than 1000 or the
		/// certificate count, followed by OCSP blocks with the same size limit. Any limit failure
		/// raises error 6 and closes the connection with "Invalid packet".
		/// </summary>
		protected TElSSHKey KeyBlob2Key(byte[] Blob, TElCustomCertStorage CertStorage, TElOCSPResponseStorage OCSPStorage)
		{
			TElSSHKey Result;
			TElSSHClient pr = this;
			int i;
			int CertCount;
			int CertSize;
			int OCSPCount;
			int OCSPSize;
			int index;
			TElX509Certificate X509;
			TElOCSPResponse OCSP;
			Result = null;
			i = 0;
			OCSPSize = 0;
			try
			{
				CertCount = (int)SBSSHUtils.__Global.ReadLength(Blob, i, 4);
				if (CertCount == 0 || CertCount > 1000)
				{
					pr.DoError(6);
					pr.CloseByError("Invalid packet");
					return Result;
				}

				i += 4;
				// Only the first certificate becomes the returned key. Every certificate is added
				// to CertStorage when one is given, and the local object is freed after each pass.
				for (index = 1; index <= CertCount; index++)
				{
					CertSize = (int)SBSSHUtils.__Global.ReadLength(Blob, i, Blob.Length);
					i += 4;
					if (CertSize > 0x8000)
					{
						pr.DoError(6);
						pr.CloseByError("Invalid packet");
						return Result;
					}

					X509 = new TElX509Certificate(null);
					try
					{
						X509.LoadFromBuffer(Blob, i, CertSize);
						i += CertSize;
						if (CertStorage != null)
						{
							CertStorage.Add(X509, true);
						}

						if (index == 1)
						{
							Result = new TElSSHKey();
							Result.Import(X509);
						}
					}
					finally
					{
						object tmpObject1 = X509;
						SBUtils.__Global.FreeAndNil(ref tmpObject1);
						X509 = (TElX509Certificate)tmpObject1;
					}
				}

				OCSPCount = (int)SBSSHUtils.__Global.ReadLength(Blob, i, Blob.Length);
				if (OCSPCount > 1000 || OCSPCount > CertCount)
				{
					pr.DoError(6);
					pr.CloseByError("Invalid packet");
					return Result;
				}

				i += 4;
				// Unlike the certificate loop, each size is checked before the cursor moves past
				// its 4-byte length.
				for (index = 1; index <= OCSPCount; index++)
				{
					CertSize = (int)SBSSHUtils.__Global.ReadLength(Blob, i, Blob.Length);
					if (CertSize > 0x8000)
					{
						pr.DoError(6);
						pr.CloseByError("Invalid packet");
						return Result;
					}

					i += 4;
					OCSP = new TElOCSPResponse();
					try
					{
						OCSP.Load(Blob, i, CertSize);
						i += CertSize;
						if (OCSPStorage != null)
						{
							OCSPStorage.Add(OCSP);
						}
					}
					finally
					{
						object tmpObject2 = OCSP;
						SBUtils.__Global.FreeAndNil(ref tmpObject2);
						OCSP = (TElOCSPResponse)tmpObject2;
					}
				}
			}
			catch (System.Exception E602)
			{
				if (Result != null)
				{
					object tmpObject3 = Result;
					SBUtils.__Global.FreeAndNil(ref tmpObject3);
					Result = (TElSSHKey)tmpObject3;
				}

				if (SBBaseClasses.__Global.DefaultExceptionHandler(E602, pr.InternalObjectID))
				{
					throw;
				}

				if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)
				{
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, pr.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "KeyBlob2Key", "Invalid packet, p.3");
				}

				pr.DoError(6);
				pr.CloseByError("Invalid packet");
				return Result;
			}

			return Result;
		}

		/// <summary>
		/// Index is a single-bit auth type flag, and the loop counts its bit position. For example,
		/// 8 shifts three times and reads FAuthPriorities[3], while 0 and 1 both map to slot 0. A
		/// position past the array yields 0.
		/// </summary>
		public int GetAuthTypePriorities(int Index)
		{
		    int shifts = 0;
		    while (Index > 1)
			{
				Index >>= 1;
				shifts++;
			}

		    int Result = (shifts < ((FAuthPriorities == null) ? 0 : FAuthPriorities.Length)) ? FAuthPriorities[shifts] : 0;
			return Result;
		}

		/// <summary>
		/// Uses the same bit-position mapping as GetAuthTypePriorities; a position past the array
		/// is silently ignored.
		/// </summary>
		public void SetAuthTypePriorities(int Index, int Value)
		{
			int shifts = 0;
			while (Index > 1)
			{
				Index >>= 1;
				shifts++;
			}

			if (shifts < ((FAuthPriorities == null) ? 0 : FAuthPriorities.Length))
			{
				FAuthPriorities[shifts] = Value;
			}
        }

		protected internal TElSharedResource GetSharedResource()
		{
			TElSharedResource Result = FSharedResource;
			return Result;
		}

		protected internal void SendIdentificationString(bool SwitchState)
		{
			// When GetTimeLen does not return 1, the configured software name is replaced by the
			// evaluation string with the remaining day count.
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				FSoftwareName = string.Format("SecureBlackbox_EVAL_expires_in_{0}_days",
                    SBUtils.__Global.GetRemainingDays());
			}

			byte[] tmp = SBUtils.__Global.BytesOfString(FSoftwareName);
			try
			{
				// Cuts the name at the first space (byte 32) and then at the first '-' (byte 45),
				// since SSH's software version field may contain neither.
				int p = SBStrUtils.__Global.SBPos((byte)32, tmp);
				if (p >= 0)
				{
					tmp = SBStrUtils.__Global.Copy(tmp, 0, p - 0);
				}

				p = SBStrUtils.__Global.SBPos((byte)45, tmp);
				if (p >= 0)
				{
					tmp = SBStrUtils.__Global.Copy(tmp, 0, p - 0);
				}

				// The version prefix is chosen by FVersion. Any value other than 1 or 2 sends the
				// bare name.
				if (FVersion == 1)
				{
					tmp = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_15_IDENTIFIER, tmp);
				}
				else if (FVersion == 2)
				{
					tmp = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_20_IDENTIFIER, tmp);
				}

				// Lines over 253 bytes are cut to 252, which leaves room for the line ending
				// within SSH's 255-byte identification limit.
				if (((tmp == null) ? 0 : tmp.Length) > 253)
				{
					tmp = SBStrUtils.__Global.Copy(tmp, 0, 252);
				}

				// Stored without the line ending; this copy is the client version string kept in
				// FHandshakeParams.
				FHandshakeParams.ClientVersionString = SBStrUtils.__Global.SBCopy(tmp);
				// If no server line ending has been seen yet, CRLF is used and kept in
				// FServerNewLine for later use.
				if (((FServerNewLine == null) ? 0 : FServerNewLine.Length) == 0)
				{
					FServerNewLine = (byte[])SBConstants.__Global.CRLFByteArray;
				}

				tmp = SBUtils.__Global.SBConcatArrays(tmp, FServerNewLine);
				if (SwitchState)
				{
					FClientState = TSSHClientState.csIdentificationLineSent;
				}

				if (FObfuscatePackets)
				{
					TElSSHClient pr = this;
					pr.ObfuscateOutput(tmp, 0, (tmp == null) ? 0 : tmp.Length);
				}

				TElSSHClient pr2 = this;
				pr2.DoSend(tmp, (tmp == null) ? 0 : tmp.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmp);
			}
		}

		protected internal void SendObfuscationSeed()
		{
			TElSSHClient pr = this;
			byte[] packet = null;
			pr.InitializeObfuscation(false);
			int junkLength = (int)SBRandom.__Global.SBRndGenerate(0x2000);
			SBUtils.__Global.SetLength(ref packet, 24 + junkLength);
			SBUtils.__Global.SBMove(FObfuscationSeed, 0, packet, 0, 16);
			packet[16] = 11;
			packet[17] = 245;
			packet[18] = 202;
			packet[19] = 126;
			packet[20] = (byte)(junkLength >> 0x18);
			packet[21] = (byte)((junkLength >> 0x10) & 255);
			packet[22] = (byte)((junkLength >> 8) & 255);
			packet[23] = (byte)(junkLength & 255);
			SBRandom.__Global.SBRndGenerate(packet, 24, junkLength);
			pr.ObfuscateOutput(packet, 16, junkLength + 8);
			try
			{
				TElSSHClient pr2 = this;
				pr2.DoSend(packet, (packet == null) ? 0 : packet.Length);
				FObfuscationSeedSent = true;
				FInBufferDeobfuscatedBytes = 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref packet);
			}
		}

		/// <summary>
		/// Raises error 222 when the connection is not active; otherwise dispatches on FVersion.
		/// </summary>
		protected internal override void SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			TElSSHClient pr = this;
			if (!FActive)
			{
				pr.DoError(222);
				return;
			}

			if (FVersion == 1)
			{
				pr.SSH1SendTunnelData(RemoteChannel, Buffer, Offset, Size);
			}
			else if (FVersion == 2)
			{
				pr.SSH2SendTunnelData(RemoteChannel, Buffer, Offset, Size);
			}
		}

		protected internal void SendTunnelData2(uint RemoteChannel, byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2)
		{
			TElSSHClient pr = this;
			byte[] pkt = null;
			if (!FActive)
			{
				pr.DoError(222);
				return;
			}

			// SSH1 gets one joined buffer of Size1 + Size2 bytes, while SSH2 is handed both
			// buffers separately.
			if (FVersion == 1)
			{
				SBUtils.__Global.SetLength(ref pkt, Size1 + Size2);
				SBUtils.__Global.SBMove(Buffer1, Offset1, pkt, 0, Size1);
				SBUtils.__Global.SBMove(Buffer2, Offset2, pkt, Size1, Size2);
				TElSSHClient pr2 = this;
				pr2.SSH1SendTunnelData(RemoteChannel, pkt, 0, (pkt == null) ? 0 : pkt.Length);
			}
			else if (FVersion == 2)
			{
				pr.SSH2SendTunnelData2(RemoteChannel, Buffer1, Offset1, Size1, Buffer2, Offset2, Size2);
			}
		}

		/// <summary>
		/// Signals, EOF and the cancel below are sent only for SSH2; for other versions these calls
		/// do nothing.
		/// </summary>
		protected internal override void SendTunnelSignal(uint RemoteChannel, byte[] Signal)
		{
			TElSSHClient pr = this;
			if (FVersion == 2)
			{
				pr.SSH2SendChannelRequestSignal(RemoteChannel, Signal);
			}
		}

		protected internal override void SendTunnelEOF(uint RemoteChannel)
		{
			TElSSHClient pr = this;
			if (FVersion == 2)
			{
				pr.SSH2SendChannelEOF(RemoteChannel);
			}
		}

		protected internal override void SendTerminalResize(uint RemoteChannel, int Cols, int Rows, int Width, int Height)
		{
			TElSSHClient pr = this;
			if (FVersion == 2)
			{
				pr.SSH2SendChannelRequestWindowChange(RemoteChannel, Cols, Rows, Width, Height);
			}
			else
			{
				// The SSH1 call takes rows before columns, the reverse of the SSH2 argument order.
				pr.SSH1SendWindowSize(Rows, Cols, Width, Height);
			}
		}

		protected internal override void CloseTunnel(TElSSHTunnelConnection Tunnel, bool FlushCachedData = false)
		{
			TElSSHClient pr = this;
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, pr.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "CloseTunnel", "");
			}

			if (FVersion == 1)
			{
				// The as cast yields null for tunnel types other than
				// TElSSHClientTunnelConnection, and that null is passed on.
				pr.SSH1CloseTunnel(Tunnel as TElSSHClientTunnelConnection);
			}
			else if (FVersion == 2)
			{
				pr.SSH2CloseTunnel(Tunnel as TElSSHClientTunnelConnection, FlushCachedData);
			}
		}

		protected internal override void ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data = null, TElCustomSSHTunnelParams Params = null)
		{
			TElSSHClient pr = this;
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, pr.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ConnectTunnel", "");
			}

			if (FVersion == 1)
			{
				pr.SSH1ConnectTunnel(Tunnel, Data);
			}
			else if (FVersion == 2)
			{
				pr.SSH2ConnectTunnel(Tunnel, Data, Params);
			}
		}

		protected internal override void CancelTunnel(TElCustomSSHTunnel Tunnel)
		{
			TElSSHClient pr = this;
			string addr;
			if ((FVersion == 2) && (Tunnel as TElRemotePortForwardSSHTunnel) != null)
			{
				if ((Tunnel as TElRemotePortForwardSSHTunnel).UseDefaultBindAddress)
				{
					addr = "0.0.0.0";
				}
				else
				{
					addr = (Tunnel as TElRemotePortForwardSSHTunnel).Host;
				}

				pr.SSH2SendGlobalRequestCancelTcpIpForward(SBUtils.__Global.BytesOfString(addr), (ushort)((Tunnel as TElRemotePortForwardSSHTunnel).Port));
				SBUtils.__Global.ReleaseString(ref addr);
			}
		}

		/// <summary>
		/// Re-initializing calls FinalizeZlib first. Because FinalizeZlib tears down both versions'
		/// contexts when both are set, re-initializing one version also clears the other's flag.
		/// </summary>
		protected internal void InitZlib(bool SSHVer2)
		{
			TElSSHClient pr = this;
			if (SSHVer2)
			{
				if (FSSH2ZlibInitialized)
				{
					pr.FinalizeZlib();
				}

				SBZlib.__Global.InitializeCompression(ref FSSH2CompressionCtx, FCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FSSH2DecompressionCtx);
				FSSH2ZlibInitialized = true;
			}
			else
			{
				if (FSSH1ZlibInitialized)
				{
					pr.FinalizeZlib();
				}

				SBZlib.__Global.InitializeCompression(ref FSSH1CompressionCtx, FCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FSSH1DecompressionCtx);
				FSSH1ZlibInitialized = true;
			}
		}
	}
}
#pragma warning restore 0168
#pragma warning restore 0219
