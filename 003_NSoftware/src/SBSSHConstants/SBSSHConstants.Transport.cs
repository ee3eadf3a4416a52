using SBConstants;
using SBSymmetricCrypto;

namespace SBSSHConstants
{
	/// <summary>
	/// The SSH-2 algorithm tables. The index of an entry is the algorithm number the client and
	/// server files use (read off their comparisons: kex 1/2/24-28 are the fixed MODP groups of
	/// RFC 2409/3526 with their hashes, 0/3 group exchange, 4/5 RSA key exchange, 6-18 ECDH by
	/// curve, 19/20 curve25519/curve448; host keys 0 ssh-dss, 1 ssh-rsa, 2/3 x509v3-sign-*, 8-20
	/// ecdsa, 21-23 and 24-36 RFC 6187 certificates, 37/38 EdDSA, 39/40 rsa-sha2; ciphers 0 3des,
	/// 1 blowfish, 11 arcfour, 12 idea, 14 none, 15 des as the SSH-1 mapping shows, 31-36 the AEAD
	/// modes; MACs 4 none, 10-13 nonce-keyed UMAC, 16-18 the MACs implied by the AEAD ciphers,
	/// 19/20 encrypt-then-MAC).
	/// </summary>
	public partial class __Global
	{
		public static readonly string SDumperDone = "Done";

		public static readonly string[] SSH2KexStrings = new string[] {
			"diffie-hellman-group-exchange-sha1", "diffie-hellman-group1-sha1", "diffie-hellman-group14-sha1",
			"diffie-hellman-group-exchange-sha256", "rsa1024-sha1", "rsa2048-sha256",
			"ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521",
			"ecdh-sha2-1.3.132.0.1", "ecdh-sha2-1.2.840.10045.3.1.1", "ecdh-sha2-1.3.132.0.33",
			"ecdh-sha2-1.3.132.0.26", "ecdh-sha2-1.3.132.0.27", "ecdh-sha2-1.3.132.0.16",
			"ecdh-sha2-1.3.132.0.36", "ecdh-sha2-1.3.132.0.37", "ecdh-sha2-1.3.132.0.38",
			"ecdh-sha2-curve25519", "curve25519-sha256", "curve448-sha512",
			"gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==", "gss-group1-sha1-toWM5Slw5Ew8Mqkay+al2g==", "gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==",
			"diffie-hellman-group14-sha256", "diffie-hellman-group15-sha512", "diffie-hellman-group16-sha512",
			"diffie-hellman-group17-sha512", "diffie-hellman-group18-sha512"
		};

		public static readonly string[] SSH2PublicStrings = new string[] {
			"ssh-dss", "ssh-rsa", "x509v3-sign-rsa", "x509v3-sign-dss",
			"spki-sign-rsa", "spki-sign-dss", "pgp-sign-rsa", "pgp-sign-dss",
			"ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521",
			"ecdsa-sha2-1.3.132.0.1", "ecdsa-sha2-1.2.840.10045.3.1.1", "ecdsa-sha2-1.3.132.0.33",
			"ecdsa-sha2-1.3.132.0.26", "ecdsa-sha2-1.3.132.0.27", "ecdsa-sha2-1.3.132.0.16",
			"ecdsa-sha2-1.3.132.0.36", "ecdsa-sha2-1.3.132.0.37", "ecdsa-sha2-1.3.132.0.38",
			"ecdsa-sha2-curve25519",
			"x509v3-ssh-rsa", "x509v3-ssh-dss", "x509v3-rsa2048-sha256",
			"x509v3-ecdsa-sha2-nistp256", "x509v3-ecdsa-sha2-nistp384", "x509v3-ecdsa-sha2-nistp521",
			"x509v3-ecdsa-sha2-1.3.132.0.1", "x509v3-ecdsa-sha2-1.2.840.10045.3.1.1", "x509v3-ecdsa-sha2-1.3.132.0.33",
			"x509v3-ecdsa-sha2-1.3.132.0.26", "x509v3-ecdsa-sha2-1.3.132.0.27", "x509v3-ecdsa-sha2-1.3.132.0.16",
			"x509v3-ecdsa-sha2-1.3.132.0.36", "x509v3-ecdsa-sha2-1.3.132.0.37", "x509v3-ecdsa-sha2-1.3.132.0.38",
			"x509v3-ecdsa-sha2-curve25519",
			"ssh-ed25519", "ssh-ed448", "rsa-sha2-256", "rsa-sha2-512"
		};

		public static readonly string[] SSH2CipherStrings = new string[] {
			"3des-cbc", "blowfish-cbc", "aes128-cbc", "aes192-cbc", "aes256-cbc",
			"aes128-ctr", "aes192-ctr", "aes256-ctr", "twofish128-cbc", "twofish192-cbc", "twofish256-cbc",
			"arcfour", "idea-cbc", "cast128-cbc", "none", "des-cbc",
			"blowfish-ctr", "cast128-ctr", "3des-ctr", "idea-ctr", "twofish128-ctr", "twofish192-ctr", "twofish256-ctr",
			"serpent128-cbc", "serpent192-cbc", "serpent256-cbc", "serpent128-ctr", "serpent192-ctr", "serpent256-ctr",
			"arcfour128", "arcfour256",
			"AEAD_AES_128_GCM", "AEAD_AES_256_GCM", "aes128-gcm@openssh.com", "aes256-gcm@openssh.com",
			"chacha20-poly1305", "chacha20-poly1305@openssh.com"
		};

		/// <summary>Key bytes each cipher takes (chacha20-poly1305: two 32-byte keys).</summary>
		public static readonly int[] SSH2CipherKeyLengths = new int[] {
			24, 16, 16, 24, 32, 16, 24, 32, 16, 24, 32, 16, 16, 16, 0, 8,
			32, 16, 24, 16, 16, 24, 32, 16, 24, 32, 16, 24, 32, 16, 32,
			16, 32, 16, 32, 64, 64
		};

		/// <summary>
		/// Block size of each cipher: the IV length derived for it and the padding unit (GCM: the
		/// 12-byte nonce base lies in these 16 bytes).
		/// </summary>
		public static readonly int[] SSH2CipherBlockSizes = new int[] {
			8, 8, 16, 16, 16, 16, 16, 16, 16, 16, 16, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 16, 16, 16, 16, 16, 16, 16, 16, 16, 8, 8,
			16, 16, 16, 16, 8, 8
		};

		/// <summary>The library's cipher numbers (SB_ALGORITHM_UNKNOWN: not implemented here).</summary>
		public static readonly int[] SSH2CipherAlgIDs = new int[] {
			SBConstants.__Global.SB_ALGORITHM_CNT_3DES, SBConstants.__Global.SB_ALGORITHM_CNT_BLOWFISH, SBConstants.__Global.SB_ALGORITHM_CNT_AES128, SBConstants.__Global.SB_ALGORITHM_CNT_AES192, SBConstants.__Global.SB_ALGORITHM_CNT_AES256,
			SBConstants.__Global.SB_ALGORITHM_CNT_AES128, SBConstants.__Global.SB_ALGORITHM_CNT_AES192, SBConstants.__Global.SB_ALGORITHM_CNT_AES256,
			SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH, SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH, SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH,
			SBConstants.__Global.SB_ALGORITHM_CNT_RC4, 28692, SBConstants.__Global.SB_ALGORITHM_CNT_CAST128, SBConstants.__Global.SB_ALGORITHM_CNT_IDENTITY, SBConstants.__Global.SB_ALGORITHM_CNT_DES,
			SBConstants.__Global.SB_ALGORITHM_CNT_BLOWFISH, SBConstants.__Global.SB_ALGORITHM_CNT_CAST128, SBConstants.__Global.SB_ALGORITHM_CNT_3DES, 28692,
			SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH, SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH, SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_CNT_AES128, SBConstants.__Global.SB_ALGORITHM_CNT_AES256, SBConstants.__Global.SB_ALGORITHM_CNT_AES128, SBConstants.__Global.SB_ALGORITHM_CNT_AES256,
			SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20, SBConstants.__Global.SB_ALGORITHM_CNT_CHACHA20
		};

		/// <summary>The cipher mode of each entry (TSBSymmetricCryptoMode as int).</summary>
		public static readonly int[] SSH2CipherModes = new int[] {
			(int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC,
			(int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR,
			(int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC,
			(int)TSBSymmetricCryptoMode.cmDefault, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmDefault, (int)TSBSymmetricCryptoMode.cmCBC,
			(int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR,
			(int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR,
			(int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC, (int)TSBSymmetricCryptoMode.cmCBC,
			(int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR, (int)TSBSymmetricCryptoMode.cmCTR,
			(int)TSBSymmetricCryptoMode.cmDefault, (int)TSBSymmetricCryptoMode.cmDefault,
			(int)TSBSymmetricCryptoMode.cmGCM, (int)TSBSymmetricCryptoMode.cmGCM, (int)TSBSymmetricCryptoMode.cmGCM, (int)TSBSymmetricCryptoMode.cmGCM,
			(int)TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305, (int)TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305
		};

		public static readonly string[] SSH2MacStrings = new string[] {
			"hmac-sha1", "hmac-sha1-96", "hmac-md5", "hmac-md5-96", "none",
			"hmac-ripemd160", "hmac-ripemd160@openssh.com", "hmac-sha256@ssh.com",
			"hmac-sha2-256", "hmac-sha2-512",
			"umac-32@openssh.com", "umac-64@openssh.com", "umac-96@openssh.com", "umac-128@openssh.com",
			"hmac-sha2-256-96", "hmac-sha2-512-96",
			"AEAD_AES_128_GCM", "AEAD_AES_256_GCM", "AEAD_CHACHA20_POLY1305",
			"hmac-sha2-256-etm@openssh.com", "hmac-sha2-512-etm@openssh.com"
		};

		public static readonly int[] SSH2MacKeySizes = new int[] {
			20, 20, 16, 16, 0, 20, 20, 32, 32, 64, 16, 16, 16, 16, 32, 64, 0, 0, 0, 32, 64
		};

		/// <summary>Bytes of MAC (or AEAD tag) appended to each packet.</summary>
		public static readonly int[] SSH2MacDigestSizes = new int[] {
			20, 12, 16, 12, 0, 20, 20, 32, 32, 64, 4, 8, 12, 16, 12, 12, 16, 16, 16, 32, 64
		};

		/// <summary>The library's MAC numbers (HMAC-*, UMAC-32/64/96/128 0x7310-0x7313).</summary>
		public static readonly int[] SSH2MacAlgIDs = new int[] {
			SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1, SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1, SBConstants.__Global.SB_ALGORITHM_MAC_HMACMD5, SBConstants.__Global.SB_ALGORITHM_MAC_HMACMD5,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_MAC_HMACRIPEMD, SBConstants.__Global.SB_ALGORITHM_MAC_HMACRIPEMD, SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256,
			SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256, SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512,
			0x7310, 0x7311, 0x7312, 0x7313,
			SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256, SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.SB_ALGORITHM_UNKNOWN,
			SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256, SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512
		};

		public static readonly string[] SSH2CompStrings = new string[] { "none", "zlib", "zlib@openssh.com" };

		/// <summary>Kex number of each entry of SSH2CurveIdentifierStrings (-1: none; curve448 kex is 20).</summary>
		public static readonly int[] SSH2EllipticCurvesKexTable = new int[] {
			6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 20
		};

		/// <summary>ecdsa-sha2-* host key number of each entry of SSH2CurveIdentifierStrings.</summary>
		public static readonly int[] SSH2EllipticCurvesPublickKeyTable = new int[] {
			8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, -1
		};

		// default sets, most preferred first (entries not named are disabled by default)
		public static readonly int[] SSH2DefaultKexOrder = new int[] { 19, 6, 7, 8, 24, 26, 25, 27, 28, 3, 2, 20, 0, 1, 5, 4 };
		public static readonly int[] SSH2DefaultPublicKeyOrder = new int[] { 37, 8, 9, 10, 40, 39, 1, 38, 0, 23, 21, 22, 2, 3, 24, 25, 26 };
		public static readonly int[] SSH2DefaultCipherOrder = new int[] { 7, 6, 5, 33, 34, 31, 32, 36, 35, 4, 3, 2, 10, 9, 8, 13, 1, 0, 16, 17, 18, 20, 21, 22 };
		public static readonly int[] SSH2DefaultMacOrder = new int[] { 19, 20, 8, 9, 0, 16, 17, 18, 14, 15, 7, 1, 5, 6, 2, 3 };


		/// <summary>
		/// Default terminal modes (RFC 4254 8) sent when the tunnel gives no terminal: opcode and
		/// value pairs for the control characters (^C, ^\, DEL, ^U, ^D ...), input, local and
		/// output flags of a usual interactive terminal.
		/// </summary>
		public static readonly byte[] PtyCodesFirsts = new byte[] {
			1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18,
			30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41,
			50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62,
			70, 71, 72, 73
		};

		public static readonly byte[] PtyCodesSeconds = new byte[] {
			3, 28, 127, 21, 4, 255, 255, 17, 19, 26, 25, 18, 23, 22, 15, 255, 20, 15,
			0, 0, 0, 0, 0, 0, 1, 0, 1, 0, 0, 1,
			1, 1, 0, 1, 1, 1, 0, 0, 0, 1, 1, 1, 0,
			1, 0, 1, 0
		};

		public static readonly TByteArrayConst SSH_15_IDENTIFIER = "SSH-1.5-";
		public static readonly TByteArrayConst SSH_20_IDENTIFIER = "SSH-2.0-";
		public static readonly TByteArrayConst SSH_CONST_BUF_VERSION_STR_150 = "1.5";
		public static readonly TByteArrayConst SSH_CONST_BUF_VERSION_STR_199 = "1.99";
		public static readonly TByteArrayConst SSH_CONST_BUF_VERSION_STR_200 = "2.0";
		public static readonly TByteArrayConst SSH_CONST_BUF_VERSION_STR_299 = "2.99";
		public static readonly byte[] SSH_RSA2048_ID = System.Text.Encoding.ASCII.GetBytes("x509v3-rsa2048-sha256");

		// service, method and request names (RFC 4252, 4254, 4256, 4335, 6187)
		public static readonly TByteArrayConst SSH_CONST_BUF_SSH_USERAUTH = "ssh-userauth";
		public static readonly TByteArrayConst SSH_CONST_BUF_SSH_CONNECTION = "ssh-connection";
		public static readonly TByteArrayConst SSH_CONST_BUF_NONE = "none";
		public static readonly TByteArrayConst SSH_CONST_BUF_PASSWORD = "password";
		public static readonly TByteArrayConst SSH_CONST_BUF_PUBLICKEY = "publickey";
		public static readonly TByteArrayConst SSH_CONST_BUF_HOSTBASED = "hostbased";
		public static readonly TByteArrayConst SSH_CONST_BUF_KEYBOARD_INTERACTIVE = "keyboard-interactive";
		public static readonly TByteArrayConst SSH_CONST_BUF_SESSION = "session";
		public static readonly TByteArrayConst SSH_CONST_BUF_DIRECT_TCPIP = "direct-tcpip";
		public static readonly TByteArrayConst SSH_CONST_BUF_FORWARDED_TCPIP = "forwarded-tcpip";
		public static readonly TByteArrayConst SSH_CONST_BUF_X11 = "x11";
		public static readonly TByteArrayConst SSH_CONST_BUF_TCPIP_FORWARD = "tcpip-forward";
		public static readonly TByteArrayConst SSH_CONST_BUF_CANCEL_TCPIP_FORWARD = "cancel-tcpip-forward";
		public static readonly TByteArrayConst SSH_CONST_BUF_PTY_REQ = "pty-req";
		public static readonly TByteArrayConst SSH_CONST_BUF_X11_REQ = "x11-req";
		public static readonly TByteArrayConst SSH_CONST_BUF_ENV = "env";
		public static readonly TByteArrayConst SSH_CONST_BUF_SHELL = "shell";
		public static readonly TByteArrayConst SSH_CONST_BUF_EXEC = "exec";
		public static readonly TByteArrayConst SSH_CONST_BUF_SUBSYSTEM = "subsystem";
		public static readonly TByteArrayConst SSH_CONST_BUF_WINDOW_CHANGE = "window-change";
		public static readonly TByteArrayConst SSH_CONST_BUF_SIGNAL = "signal";
		public static readonly TByteArrayConst SSH_CONST_BUF_EXIT_STATUS = "exit-status";
		public static readonly TByteArrayConst SSH_CONST_BUF_EXIT_SIGNAL = "exit-signal";
		public static readonly TByteArrayConst SSH_CONST_BUF_KEEPALIVE = "keepalive@openssh.com";
		public static readonly TByteArrayConst SSH_CONST_BUF_X509V3_SIGN_RSA = "x509v3-sign-rsa";
		public static readonly TByteArrayConst SSH_CONST_BUF_X509V3_SIGN_DSS = "x509v3-sign-dss";

		/// <summary>
		/// Early servers that know only the first-generation algorithm set (3des/des, group1,
		/// hmac-sha1/md5, ssh-rsa/ssh-dss); matched in the server's software name.
		/// </summary>
		public static readonly string[] SSH_LEGACY_SERVERS = new string[] {
			"OpenSSH_2.0", "OpenSSH_2.1", "OpenSSH_2.2", "OpenSSH_2.3", "OpenSSH_2.5.0",
			"2.0.10", "2.0.11", "2.0.12", "2.0.13"
		};

		public const int SSH2_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT = 1;
		public const int SSH2_DISCONNECT_KEY_EXCHANGE_FAILED = 3;
		public const int SSH2_DISCONNECT_RESERVED = 4;
		public const int SSH2_DISCONNECT_MAC_ERROR = 5;
		public const int SSH2_DISCONNECT_COMPRESSION_ERROR = 6;
		public const int SSH2_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED = 8;
		public const int SSH2_DISCONNECT_HOST_KEY_NOT_VERIFIABLE = 9;
		public const int SSH2_DISCONNECT_CONNECTION_LOST = 10;
		public const int SSH2_DISCONNECT_TOO_MANY_CONNECTIONS = 12;
		public const int SSH2_DISCONNECT_AUTH_CANCELLED_BY_USER = 13;
		public const int SSH2_DISCONNECT_NO_MORE_AUTH_METHODS_AVAILABLE = 14;
		public const int SSH2_DISCONNECT_ILLEGAL_USER_NAME = 15;
		public const int SSH2_SERVER_COOKIE_SIZE = 16;
	}
}
