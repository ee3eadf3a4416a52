using System;
using System.Text;
using SBBaseClasses;
using SBSSHKeyStorage;
using SBSymmetricCrypto;

namespace SBSSHCommon
{
	/// <summary>Whether the SSH-2 transport still runs in the clear or the negotiated keys are in use.</summary>
	public enum TSBSSHState
	{
		ssNotEncrypted = 0,
		ssEstablished = 1
	}

	/// <summary>Grows the transport's work buffers, keeping their content.</summary>
	public class TElSSHMemoryManager
	{
		public void ResizeArray(ref byte[] A, int Size, bool UseArrayManager)
		{
			if (Size < 0)
				Size = 0;
			Array.Resize(ref A, Size);
		}
	}

	public partial class __Global
	{
		private static readonly TElSSHMemoryManager FSSHMemoryManager = new TElSSHMemoryManager();

		public static TElSSHMemoryManager SSHMemoryManager()
		{
			return FSSHMemoryManager;
		}
	}

	/// <summary>
	/// The SSH-2 transport state both ends keep (RFC 4253): the buffers of the binary packet
	/// protocol, the negotiated algorithms and their cipher objects, the key-exchange values, the
	/// algorithm sets the application enables, the authentication handlers and the events.
	/// </summary>
	public abstract partial class TElSSHClass : IElSSHAuthHandlerContainer
	{
		// wire buffers: FOutBuffer holds one outgoing packet (length, padding length, payload at 5)
		protected internal byte[] FOutBuffer;
		protected internal byte[] FInBuffer;
		protected internal byte[] FRecvBuffer;
		protected internal byte[] FTmpBuffer;
		protected internal byte[] FInSpool;
		protected internal int FInBufferIndex;
		protected internal int FInBufferNeeded;
		protected internal int FInBufferDeobfuscatedBytes;
		protected internal int FPaddingSize;
		protected internal bool FUseArrayManager;
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;

		// protocol version (1 or 2) in use and the versions allowed (bit 1: SSH-1, bit 2: SSH-2)
		protected internal short FVersion;
		protected internal short FVersions;
		protected internal string FSoftwareName;
		protected internal byte[] FServerNewLine;
		protected internal byte[] FClientCookie;
		protected internal byte[] FServerCookie;
		protected internal int FLastError;
		protected internal int FLastChannelIndex;
		/// <summary>Whether the negotiated keys are in use (after NEWKEYS); stays so during a re-exchange.</summary>
		protected internal TSBSSHState FSSH2State;

		// key exchange
		protected internal THandshakeParams FHandshakeParams;
		protected internal TDHParams FDHParams;
		protected internal TECDHParams FECDHParams;
		protected internal TC25519Params FC25519Params;
		protected internal TC448Params FC448Params;

		// negotiated algorithms (indexes of the SSH2*Strings tables)
		protected internal short FKexAlgorithm;
		protected internal short FPublicKeyAlgorithm;
		protected internal short FEncryptionAlgorithmCS;
		protected internal short FEncryptionAlgorithmSC;
		protected internal short FMacAlgorithmCS;
		protected internal short FMacAlgorithmSC;
		protected internal short FCompressionAlgorithmCS;
		protected internal short FCompressionAlgorithmSC;

		// ciphers of the two directions (FInputCrypto1/FOutputCrypto1: the length cipher of chacha20-poly1305)
		protected internal TElSymmetricCrypto FInputCrypto;
		protected internal TElSymmetricCrypto FInputCrypto1;
		protected internal TElSymmetricCrypto FOutputCrypto;
		protected internal TElSymmetricCrypto FOutputCrypto1;
		protected internal TElSymmetricKeyMaterial FInputKeyMaterial;
		protected internal TElSymmetricKeyMaterial FInputKeyMaterial1;
		protected internal TElSymmetricKeyMaterial FOutputKeyMaterial;
		protected internal TElSymmetricKeyMaterial FOutputKeyMaterial1;
		protected internal uint FSSH2ClientSequenceNumber;
		protected internal uint FSSH2ServerSequenceNumber;
		protected internal SBZlib.TZlibContext FSSH2CompressionCtx;
		protected internal SBZlib.TZlibContext FSSH2DecompressionCtx;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		// algorithms the application enables, by table index
		protected internal bool[] FKexAlgorithms;
		protected internal bool[] FPublicKeyAlgorithms;
		protected internal bool[] FEncryptionAlgorithms;
		protected internal bool[] FMACAlgorithms;
		protected internal bool[] FCompressionAlgorithms;
		protected internal int[] FKexAlgorithmPriorities;
		protected internal int[] FPublicKeyAlgorithmPriorities;
		protected internal int[] FEncryptionAlgorithmPriorities;
		protected internal int[] FMacAlgorithmPriorities;
		protected internal int[] FCompressionAlgorithmPriorities;
		protected internal bool FRequestCompression;
		protected internal int FCompressionLevel;

		// user authentication
		protected internal string FUserName;
		protected internal string FPassword;
		protected internal string FClientUserName;
		protected internal string FClientHostName;
		protected internal int FAuthenticationTypes;
		protected internal bool FSSH2AuthenticationPassed;
		protected internal int FSSH2LastUserauthMethod;
		protected internal byte[] FSSH2UserauthAlgName;
		protected internal byte[] FSSH2UserauthKeyBlob;
		protected internal TElSSHCustomKeyStorage FKeyStorage;
		protected internal SBLists.ArrayList FAuthHandlers;

		// handshake obfuscation (RC4 keyed from a random seed and the shared password)
		protected internal bool FObfuscateHandshake;
		protected internal bool FObfuscatePackets;
		protected internal string FObfuscationPassword;
		protected internal byte[] FObfuscationSeed;
		protected internal SBRC4.TRC4Context FObfuscationInCtx;
		protected internal SBRC4.TRC4Context FObfuscationOutCtx;

		// events
		protected internal TSSHErrorEvent FOnError;
		protected internal TSSHSendEvent FOnSend;
		protected internal TSSHReceiveEvent FOnReceive;
		protected internal TSSHDataEvent FOnDebugData;
		protected internal TSSHOpenConnectionEvent FOnOpenConnection;
		protected internal TSSHCloseConnectionEvent FOnCloseConnection;
		protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;
		protected internal TSSHKexInitReceivedEvent FOnKexInitReceived;
		protected internal SBTypes.TNotifyEvent FOnAuthenticationSuccess;
		protected internal TSSHAuthenticationFailedEvent FOnAuthenticationFailed;
		protected internal TSSHAuthenticationKeyboardEvent FOnAuthenticationKeyboard;
		protected internal TSSHAuthenticationStartEvent FOnAuthenticationStart;
		protected internal TSSHAuthenticationAttemptEvent FOnAuthenticationAttempt;
		protected internal TSSHBannerEvent FOnBanner;
		protected internal TSSHCertificateValidateEvent FOnCertificateValidate;

		/// <summary>Sets up the transport state; called by the constructors of both ends.</summary>
		protected void InitTransport()
		{
			if (FOutBuffer != null)
				return;
			FOutBuffer = new byte[300000];
			FClientCookie = new byte[16];
			FServerCookie = new byte[16];
			FAuthHandlers = new SBLists.ArrayList();
			FVersions = 2;
			FVersion = 2;
			FSoftwareName = "SecureBlackbox";
			FCompressionLevel = 9;
			FKexAlgorithms = new bool[SBSSHConstants.__Global.SSH2KexStrings.Length];
			FPublicKeyAlgorithms = new bool[SBSSHConstants.__Global.SSH2PublicStrings.Length];
			FEncryptionAlgorithms = new bool[SBSSHConstants.__Global.SSH2CipherStrings.Length];
			FMACAlgorithms = new bool[SBSSHConstants.__Global.SSH2MacStrings.Length];
			FCompressionAlgorithms = new bool[SBSSHConstants.__Global.SSH2CompStrings.Length];
			FKexAlgorithmPriorities = new int[FKexAlgorithms.Length];
			FPublicKeyAlgorithmPriorities = new int[FPublicKeyAlgorithms.Length];
			FEncryptionAlgorithmPriorities = new int[FEncryptionAlgorithms.Length];
			FMacAlgorithmPriorities = new int[FMACAlgorithms.Length];
			FCompressionAlgorithmPriorities = new int[FCompressionAlgorithms.Length];
			SetDefaultAlgorithms();
			// the DH values exist from the start: group choice fills P and G in place
			SBMath.__Global.LCreate(out FDHParams.P);
			SBMath.__Global.LCreate(out FDHParams.G);
			SBMath.__Global.LCreate(out FDHParams.Q);
			SBMath.__Global.LCreate(out FDHParams.X);
			SBMath.__Global.LCreate(out FDHParams.E);
			SBMath.__Global.LCreate(out FDHParams.K);
		}

		/// <summary>
		/// Enables the algorithms the library implements and gives them the default order: the
		/// priority of an entry is its rank in the SSH2Default*Order tables (earlier = higher).
		/// </summary>
		protected internal void SetDefaultAlgorithms()
		{
			ApplyDefaults(FKexAlgorithms, FKexAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultKexOrder);
			ApplyDefaults(FPublicKeyAlgorithms, FPublicKeyAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultPublicKeyOrder);
			ApplyDefaults(FEncryptionAlgorithms, FEncryptionAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultCipherOrder);
			// ciphers: equal priorities, the order comes from the preferred list of each end
			Array.Clear(FEncryptionAlgorithmPriorities, 0, FEncryptionAlgorithmPriorities.Length);
			ApplyDefaults(FMACAlgorithms, FMacAlgorithmPriorities, SBSSHConstants.__Global.SSH2DefaultMacOrder);
			for (int i = 0; i < FCompressionAlgorithms.Length; i++)
				FCompressionAlgorithms[i] = true;
		}

		private static void ApplyDefaults(bool[] Enabled, int[] Priorities, int[] Order)
		{
			for (int i = 0; i < Enabled.Length; i++)
			{
				Enabled[i] = false;
				Priorities[i] = 0;
			}
			for (int i = 0; i < Order.Length; i++)
			{
				Enabled[Order[i]] = true;
				Priorities[Order[i]] = Order.Length - i;
			}
		}

		/// <summary>
		/// The enabled entries ordered by priority, highest first; equal priorities keep the order
		/// of Tiebreak (entries not in it follow by index).
		/// </summary>
		protected internal static int[] SortEnabled(bool[] Enabled, int[] Priorities, int[] Tiebreak)
		{
			System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
			System.Collections.Generic.List<int> rank = new System.Collections.Generic.List<int>();
			for (int i = 0; i < Enabled.Length; i++)
			{
				if (!Enabled[i])
					continue;
				int r = Tiebreak == null ? -1 : Array.IndexOf(Tiebreak, i);
				list.Add(i);
				rank.Add(r < 0 ? 10000 + i : r);
			}
			int[] result = list.ToArray();
			int[] keys = rank.ToArray();
			// stable insertion sort: priority descending, then tiebreak rank ascending
			for (int i = 1; i < result.Length; i++)
			{
				int v = result[i], k = keys[i], j = i - 1;
				while (j >= 0 && (Priorities[result[j]] < Priorities[v] || (Priorities[result[j]] == Priorities[v] && keys[j] > k)))
				{
					result[j + 1] = result[j];
					keys[j + 1] = keys[j];
					j--;
				}
				result[j + 1] = v;
				keys[j + 1] = k;
			}
			return result;
		}

		/// <summary>
		/// Moves the entries the peer offered (Offered) to the front of Sorted, keeping the
		/// relative order inside both groups, so a renegotiation leads with what the peer has.
		/// </summary>
		protected internal static void SortArray(ref int[] Sorted, TElSet Offered)
		{
			if (Sorted == null)
				return;
			int[] result = new int[Sorted.Length];
			int n = 0;
			for (int i = 0; i < Sorted.Length; i++)
				if (TElSet.op_In(Sorted[i], Offered))
					result[n++] = Sorted[i];
			for (int i = 0; i < Sorted.Length; i++)
				if (!TElSet.op_In(Sorted[i], Offered))
					result[n++] = Sorted[i];
			Sorted = result;
		}

		#region algorithm switches

		private static bool GetFlag(bool[] A, int Index)
		{
			return A != null && Index >= 0 && Index < A.Length && A[Index];
		}

		private static void SetFlag(bool[] A, int Index, bool Value)
		{
			if (A != null && Index >= 0 && Index < A.Length)
				A[Index] = Value;
		}

		private static int GetPriority(int[] A, int Index)
		{
			return (A != null && Index >= 0 && Index < A.Length) ? A[Index] : 0;
		}

		private static void SetPriority(int[] A, int Index, int Value)
		{
			if (A != null && Index >= 0 && Index < A.Length)
				A[Index] = Value;
		}

		public bool get_EncryptionAlgorithms(int Index) { return GetFlag(FEncryptionAlgorithms, Index); }
		public void set_EncryptionAlgorithms(int Index, bool Value) { SetFlag(FEncryptionAlgorithms, Index, Value); }
		public bool get_KexAlgorithms(int Index) { return GetFlag(FKexAlgorithms, Index); }
		public void set_KexAlgorithms(int Index, bool Value) { SetFlag(FKexAlgorithms, Index, Value); }
		public bool get_PublicKeyAlgorithms(int Index) { return GetFlag(FPublicKeyAlgorithms, Index); }
		public void set_PublicKeyAlgorithms(int Index, bool Value) { SetFlag(FPublicKeyAlgorithms, Index, Value); }
		public bool get_MacAlgorithms(int Index) { return GetFlag(FMACAlgorithms, Index); }
		public void set_MacAlgorithms(int Index, bool Value) { SetFlag(FMACAlgorithms, Index, Value); }
		public bool get_CompressionAlgorithms(int Index) { return GetFlag(FCompressionAlgorithms, Index); }
		public void set_CompressionAlgorithms(int Index, bool Value) { SetFlag(FCompressionAlgorithms, Index, Value); }

		public int get_EncryptionAlgorithmPriorities(int Index) { return GetPriority(FEncryptionAlgorithmPriorities, Index); }
		public void set_EncryptionAlgorithmPriorities(int Index, int Value) { SetPriority(FEncryptionAlgorithmPriorities, Index, Value); }
		public int get_KexAlgorithmPriorities(int Index) { return GetPriority(FKexAlgorithmPriorities, Index); }
		public void set_KexAlgorithmPriorities(int Index, int Value) { SetPriority(FKexAlgorithmPriorities, Index, Value); }
		public int get_PublicKeyAlgorithmPriorities(int Index) { return GetPriority(FPublicKeyAlgorithmPriorities, Index); }
		public void set_PublicKeyAlgorithmPriorities(int Index, int Value) { SetPriority(FPublicKeyAlgorithmPriorities, Index, Value); }
		public int get_MacAlgorithmPriorities(int Index) { return GetPriority(FMacAlgorithmPriorities, Index); }
		public void set_MacAlgorithmPriorities(int Index, int Value) { SetPriority(FMacAlgorithmPriorities, Index, Value); }
		public int get_CompressionAlgorithmPriorities(int Index) { return GetPriority(FCompressionAlgorithmPriorities, Index); }
		public void set_CompressionAlgorithmPriorities(int Index, int Value) { SetPriority(FCompressionAlgorithmPriorities, Index, Value); }

		#endregion

		#region ciphers and MACs

		/// <summary>
		/// A fresh cipher object for the table index (key and IV are set by the caller); null for
		/// "none". CBC and CTR ciphers run as streams across packets (RFC 4253 6.3, RFC 4344).
		/// </summary>
		protected internal TElSymmetricCrypto SSH2GetSymmetricCrypto(int Algorithm)
		{
			if (Algorithm < 0 || Algorithm >= SBSSHConstants.__Global.SSH2CipherAlgIDs.Length)
				return null;
			int alg = SBSSHConstants.__Global.SSH2CipherAlgIDs[Algorithm];
			if (alg == SBConstants.__Global.SB_ALGORITHM_CNT_IDENTITY)
				return null;
			TSBSymmetricCryptoMode mode = (TSBSymmetricCryptoMode)SBSSHConstants.__Global.SSH2CipherModes[Algorithm];
			if (mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				return new TElAEADChaCha20Poly1305SymmetricCrypto(alg, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
			TElSymmetricCryptoFactory factory = new TElSymmetricCryptoFactory();
			factory.CryptoProviderManager = FCryptoProviderManager;
			TElSymmetricCrypto result = factory.CreateInstance(alg, mode);
			if (result == null)
				throw new EElSSHError("Unsupported cipher " + SBSSHConstants.__Global.SSH2CipherStrings[Algorithm]);
			// SSH pads the packets itself: no cipher padding, so a CBC block is given out at once
			result.Padding = TSBSymmetricCipherPadding.cpNone;
			if (mode == TSBSymmetricCryptoMode.cmGCM)
			{
				// the nonce changes with every packet; a first one lets the key be set up now
				result.TagSize = 16;
				result.Nonce = new byte[12];
			}
			return result;
		}

		/// <summary>
		/// The plain ChaCha20 stream that encrypts the packet length of chacha20-poly1305
		/// (keyed with the second half of the 64-byte key).
		/// </summary>
		protected internal TElSymmetricCrypto SSH2GetChaCha20SymmetricCrypto()
		{
			return new TElChaCha20SymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
		}

		/// <summary>The library's MAC algorithm for a MAC table index.</summary>
		protected internal int SSH2GetHMACAlgorithmConstant(int MacAlg)
		{
			if (MacAlg < 0 || MacAlg >= SBSSHConstants.__Global.SSH2MacAlgIDs.Length)
				return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			return SBSSHConstants.__Global.SSH2MacAlgIDs[MacAlg];
		}

		protected internal static bool IsX509Algorithm(int Alg)
		{
			return Alg == 2 || Alg == 3 || (Alg >= 21 && Alg <= 36);
		}

		/// <summary>The RFC 6187 x509v3-* names (as against the older x509v3-sign-* ones).</summary>
		protected internal static bool IsNewX509Algorithm(int Alg)
		{
			return Alg >= 21 && Alg <= 36;
		}

		/// <summary>Whether the certificate's public-key algorithm is an EC one usable with ECDSA.</summary>
		protected internal bool ECDSACheckAlgorithm(int CertAlgorithm)
		{
			return CertAlgorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC || CertAlgorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA
				|| CertAlgorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH || (CertAlgorithm >= SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_SHA1 && CertAlgorithm <= SBConstants.__Global.SB_ALGORITHM_PKA_ECDSA_PLAIN_RIPEMD160);
		}

		/// <summary>The DER of the key's certificate chain (for x509v3-* key blobs).</summary>
		protected internal byte[] SaveCertsAndOCSPs(TElSSHKey Key)
		{
			if (Key == null || Key.Certificate == null)
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(Key.Certificate.CertificateBinary);
		}

		#endregion

		#region text

		protected internal byte[] EncodeString(string S)
		{
			return __Global.SSHEncodeString(S, FUseUTF8, FCustomEncoding, null);
		}

		protected internal string DecodeString(byte[] S)
		{
			return __Global.SSHDecodeString(S, FUseUTF8, FCustomEncoding, null);
		}

		#endregion

		#region ECDH

		/// <summary>
		/// ECDH over nistp256/384/521 (RFC 5656 4): the x coordinate of d*Q_S, by .NET's
		/// ECDiffieHellman, which also checks that Q_S lies on the curve.
		/// </summary>
		protected internal static byte[] NistEcdhSecret(int CurveID, byte[] D, byte[] QX, byte[] QY, byte[] Qs)
		{
			System.Security.Cryptography.ECCurve curve = CurveID == 0 ? System.Security.Cryptography.ECCurve.NamedCurves.nistP256
				: CurveID == 1 ? System.Security.Cryptography.ECCurve.NamedCurves.nistP384 : System.Security.Cryptography.ECCurve.NamedCurves.nistP521;
			int size = QX.Length;
			if (Qs == null || Qs.Length != 1 + 2 * size || Qs[0] != 4)
				throw new EElSSHError("Invalid ECDH point");
			byte[] d = new byte[size];
			int dl = Math.Min(size, D.Length);
			Array.Copy(D, D.Length - dl, d, size - dl, dl);
			System.Security.Cryptography.ECParameters own = new System.Security.Cryptography.ECParameters();
			own.Curve = curve;
			own.D = d;
			own.Q = new System.Security.Cryptography.ECPoint { X = QX, Y = QY };
			System.Security.Cryptography.ECParameters peer = new System.Security.Cryptography.ECParameters();
			peer.Curve = curve;
			peer.Q = new System.Security.Cryptography.ECPoint { X = SBUtils.__Global.CloneArray(Qs, 1, size), Y = SBUtils.__Global.CloneArray(Qs, 1 + size, size) };
			using (System.Security.Cryptography.ECDiffieHellman mine = System.Security.Cryptography.ECDiffieHellman.Create(own))
			using (System.Security.Cryptography.ECDiffieHellman theirs = System.Security.Cryptography.ECDiffieHellman.Create(peer))
				return mine.DeriveRawSecretAgreement(theirs.PublicKey);
		}

		/// <summary>ECDH over the other curves through the library's ECDH (the key material's curve).</summary>
		protected internal byte[] LibraryEcdhSecret(byte[] Qs)
		{
			byte[] k = null;
			SBPublicKeyCrypto.TElECKeyMaterial keyMat = new SBPublicKeyCrypto.TElECKeyMaterial();
			SBPublicKeyCrypto.TElECDHPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElECDHPublicKeyCrypto();
			try
			{
				keyMat.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FECDHParams.CurveID];
				keyMat.D = FECDHParams.D;
				crypto.KeyMaterial = keyMat;
				int len = 0;
				crypto.Decrypt(Qs, 0, Qs.Length, ref k, 0, ref len);
				SBUtils.__Global.SetLength(ref k, len);
				crypto.Decrypt(Qs, 0, Qs.Length, ref k, 0, ref len);
				SBUtils.__Global.SetLength(ref k, len);
				return k;
			}
			finally
			{
				object o = crypto;
				SBUtils.__Global.FreeAndNil(ref o);
				o = keyMat;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		#endregion

		#region obfuscation

		/// <summary>
		/// Keys the RC4 streams of handshake obfuscation: each key is SHA-1 of the 16-byte seed,
		/// the password and the direction's name, hashed again 6000 times; 1536 bytes of each
		/// stream are dropped. The client makes the seed; the server reads it (IsServer).
		/// </summary>
		protected internal void InitializeObfuscation(bool IsServer)
		{
			if (!IsServer || FObfuscationSeed == null)
			{
				FObfuscationSeed = new byte[16];
				SBRandom.__Global.SBRndGenerate(FObfuscationSeed, 0, 16);
			}
			byte[] cs = ObfuscationKey("client_to_server");
			byte[] sc = ObfuscationKey("server_to_client");
			SBRC4.__Global.Initialize(ref FObfuscationOutCtx, IsServer ? sc : cs);
			SBRC4.__Global.Initialize(ref FObfuscationInCtx, IsServer ? cs : sc);
			byte[] drop = new byte[1536];
			byte[] dropOut = null;
			SBRC4.__Global.Encrypt(ref FObfuscationOutCtx, drop, ref dropOut, 1536);
			SBRC4.__Global.Encrypt(ref FObfuscationInCtx, drop, ref dropOut, 1536);
			FObfuscatePackets = true;
		}

		private byte[] ObfuscationKey(string Direction)
		{
			byte[] pw = Encoding.UTF8.GetBytes(FObfuscationPassword ?? "");
			byte[] material = SBUtils.__Global.SBConcatArrays(FObfuscationSeed, pw, Encoding.ASCII.GetBytes(Direction));
			using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
			{
				byte[] h = sha.ComputeHash(material);
				for (int i = 0; i < 6000; i++)
					h = sha.ComputeHash(h);
				byte[] key = new byte[16];
				Array.Copy(h, key, 16);
				return key;
			}
		}

		protected internal void ObfuscateOutput(byte[] Buffer, int Offset, int Size)
		{
			if (Size <= 0)
				return;
			byte[] outBuf = null;
			SBRC4.__Global.Encrypt(ref FObfuscationOutCtx, SBUtils.__Global.CloneArray(Buffer, Offset, Size), ref outBuf, (uint)Size);
			Array.Copy(outBuf, 0, Buffer, Offset, Size);
		}

		protected internal void DeobfuscateInput(byte[] Buffer, int Offset, int Size)
		{
			if (Size <= 0)
				return;
			byte[] outBuf = null;
			SBRC4.__Global.Encrypt(ref FObfuscationInCtx, SBUtils.__Global.CloneArray(Buffer, Offset, Size), ref outBuf, (uint)Size);
			Array.Copy(outBuf, 0, Buffer, Offset, Size);
		}

		#endregion

		#region events and I/O

		protected internal virtual void DoError(int ErrorCode)
		{
			FLastError = ErrorCode;
			if (FOnError != null)
				FOnError(this, ErrorCode);
		}

		/// <summary>Hands Size bytes of Buffer to the application for sending (OnSend).</summary>
		protected internal virtual void DoSend(byte[] Buffer, int Size)
		{
			FTotalBytesSent += Size;
			if (FOnSend != null)
				FOnSend(this, SBUtils.__Global.CloneArray(Buffer, 0, Size));
		}

		/// <summary>Asks the application for at most MaxSize received bytes (OnReceive).</summary>
		protected internal virtual void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, out Written);
			if (Written > 0)
				FTotalBytesReceived += Written;
		}

		protected internal void DoDataDebug(byte[] Data)
		{
			if (FOnDebugData != null)
				FOnDebugData(this, Data);
		}

		protected internal void DoDataDebug(string Message)
		{
			DoDataDebug(SBUtils.__Global.BytesOfString(Message));
		}

		protected internal virtual void DoOpenConnection()
		{
			FActive = true;
			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		protected internal virtual void DoCloseConnection()
		{
			FActive = false;
			if (FOnCloseConnection != null)
				FOnCloseConnection(this);
		}

		protected internal virtual void DoTunnelOpen(TElSSHTunnelConnection Connection)
		{
			if (Connection != null && Connection.Tunnel != null)
				Connection.Tunnel.DoOpen(Connection);
		}

		protected internal void DoCertificateValidate(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage, ref bool Validate)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, CertStorage, OCSPStorage, ref Validate);
		}

		protected internal void DoCiphersNegotiated()
		{
			if (FOnCiphersNegotiated != null)
				FOnCiphersNegotiated(this);
		}

		/// <summary>Closes and forgets every channel.</summary>
		protected internal void ClearChannels()
		{
			for (int i = FChannels.Count - 1; i >= 0; i--)
			{
				TElSSHTunnelConnection conn = FChannels[i] as TElSSHTunnelConnection;
				FChannels.RemoveAt(i);
				if (conn != null && conn.Tunnel != null)
					conn.Tunnel.RemoveConnection(conn);
			}
		}

		#endregion

		#region IElSSHAuthHandlerContainer

		public TElSSHClass GetControl()
		{
			return this;
		}

		public void AddAuthHandler(TElSSHAuthHandler Handler)
		{
			if (Handler != null && FAuthHandlers.IndexOf(Handler) < 0)
				FAuthHandlers.Add(Handler);
		}

		public void RemoveAuthHandler(TElSSHAuthHandler Handler)
		{
			FAuthHandlers.Remove(Handler);
		}

		/// <summary>The handler at index, or null past the end.</summary>
		public TElSSHAuthHandler GetAuthHandler(int index)
		{
			if (FAuthHandlers == null || index < 0 || index >= FAuthHandlers.Count)
				return null;
			return FAuthHandlers[index] as TElSSHAuthHandler;
		}

		#endregion

		#region overridable members of both ends

		public virtual void Close(bool Forced = false)
		{
			FActive = false;
		}

		public virtual void RenegotiateCiphers()
		{
		}

		public virtual TElSSHKey ServerKey
		{
			get { return null; }
		}

		public virtual string UserName
		{
			get { return FUserName; }
			set { FUserName = value; }
		}

		public virtual string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}

		public virtual TElSSHTunnelList TunnelList
		{
			get { return null; }
			set { }
		}

		public virtual TElSSHCustomKeyStorage TrustedKeys
		{
			get { return null; }
			set { }
		}

		public TElSSHCustomKeyStorage KeyStorage
		{
			get { return FKeyStorage; }
			set { FKeyStorage = value; }
		}

		public string SoftwareName
		{
			get { return FSoftwareName; }
			set { FSoftwareName = value; }
		}

		/// <summary>Whether compression is asked for first (zlib before none).</summary>
		public bool ForceCompression
		{
			get { return FRequestCompression; }
			set { FRequestCompression = value; }
		}

		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}

		/// <summary>The authentication methods allowed (bit set of SSH_AUTH_TYPE_*).</summary>
		public int AuthenticationTypes
		{
			get { return FAuthenticationTypes; }
			set { FAuthenticationTypes = value; }
		}

		public short EncryptionAlgorithmClientToServer { get { return FEncryptionAlgorithmCS; } }
		public short EncryptionAlgorithmServerToClient { get { return FEncryptionAlgorithmSC; } }
		public short MacAlgorithmClientToServer { get { return FMacAlgorithmCS; } }
		public short MacAlgorithmServerToClient { get { return FMacAlgorithmSC; } }
		public short CompressionAlgorithmClientToServer { get { return FCompressionAlgorithmCS; } }
		public short CompressionAlgorithmServerToClient { get { return FCompressionAlgorithmSC; } }
		public short KexAlgorithm { get { return FKexAlgorithm; } }
		public short PublicKeyAlgorithm { get { return FPublicKeyAlgorithm; } }

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		public bool ObfuscateHandshake
		{
			get { return FObfuscateHandshake; }
			set { FObfuscateHandshake = value; }
		}

		public string ObfuscationPassword
		{
			get { return FObfuscationPassword; }
			set { FObfuscationPassword = value; }
		}

		public long TotalBytesSent { get { return FTotalBytesSent; } }
		public long TotalBytesReceived { get { return FTotalBytesReceived; } }

		public event TSSHErrorEvent OnError { add { FOnError += value; } remove { FOnError -= value; } }
		public event TSSHSendEvent OnSend { add { FOnSend += value; } remove { FOnSend -= value; } }
		public event TSSHReceiveEvent OnReceive { add { FOnReceive += value; } remove { FOnReceive -= value; } }
		public event TSSHDataEvent OnDebugData { add { FOnDebugData += value; } remove { FOnDebugData -= value; } }
		public event TSSHOpenConnectionEvent OnOpenConnection { add { FOnOpenConnection += value; } remove { FOnOpenConnection -= value; } }
		public event TSSHCloseConnectionEvent OnCloseConnection { add { FOnCloseConnection += value; } remove { FOnCloseConnection -= value; } }
		public event SBTypes.TNotifyEvent OnCiphersNegotiated { add { FOnCiphersNegotiated += value; } remove { FOnCiphersNegotiated -= value; } }
		public event TSSHKexInitReceivedEvent OnKexInitReceived { add { FOnKexInitReceived += value; } remove { FOnKexInitReceived -= value; } }
		public event TSSHCertificateValidateEvent OnCertificateValidate { add { FOnCertificateValidate += value; } remove { FOnCertificateValidate -= value; } }
		public virtual event SBTypes.TNotifyEvent OnAuthenticationSuccess { add { FOnAuthenticationSuccess += value; } remove { FOnAuthenticationSuccess -= value; } }
		public virtual event TSSHAuthenticationFailedEvent OnAuthenticationFailed { add { FOnAuthenticationFailed += value; } remove { FOnAuthenticationFailed -= value; } }
		public virtual event TSSHAuthenticationKeyboardEvent OnAuthenticationKeyboard { add { FOnAuthenticationKeyboard += value; } remove { FOnAuthenticationKeyboard -= value; } }
		public virtual event TSSHAuthenticationStartEvent OnAuthenticationStart { add { FOnAuthenticationStart += value; } remove { FOnAuthenticationStart -= value; } }
		public virtual event TSSHAuthenticationAttemptEvent OnAuthenticationAttempt { add { FOnAuthenticationAttempt += value; } remove { FOnAuthenticationAttempt -= value; } }
		public virtual event TSSHBannerEvent OnBanner { add { FOnBanner += value; } remove { FOnBanner -= value; } }

		#endregion
	}
}
