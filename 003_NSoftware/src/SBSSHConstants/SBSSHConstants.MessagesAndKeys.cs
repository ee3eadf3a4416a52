namespace SBSSHConstants
{
	public partial class __Global
	{
		// SSH-2 message numbers (RFC 4250, 4253, 4419, 4432, 4462, 5656, 8308); key-exchange numbers are shared between methods
		public const int SSH2_MSG_DISCONNECT = 1;
		public const int SSH_MSG_DISCONNECT = 1;
		public const int SSH2_MSG_IGNORE = 2;
		public const int SSH_MSG_IGNORE = 2;
		public const int SSH2_MSG_UNIMPLEMENTED = 3;
		public const int SSH_MSG_UNIMPLEMENTED = 3;
		public const int SSH2_MSG_DEBUG = 4;
		public const int SSH_MSG_DEBUG = 4;
		public const int SSH2_MSG_SERVICE_REQUEST = 5;
		public const int SSH_MSG_SERVICE_REQUEST = 5;
		public const int SSH2_MSG_SERVICE_ACCEPT = 6;
		public const int SSH_MSG_SERVICE_ACCEPT = 6;
		public const int SSH2_MSG_EXT_INFO = 7;
		public const int SSH2_MSG_KEXINIT = 20;
		public const int SSH_MSG_KEXINIT = 20;
		public const int SSH2_MSG_NEWKEYS = 21;
		public const int SSH_MSG_NEWKEYS = 21;
		public const int SSH2_MSG_KEXDH_INIT = 30;
		public const int SSH2_MSG_KEXDH_REPLY = 31;
		public const int SSH2_MSG_KEX_ECDH_INIT = 30;
		public const int SSH_MSG_KEX_ECDH_INIT = 30;
		public const int SSH2_MSG_KEX_ECDH_REPLY = 31;
		public const int SSH2_MSG_KEXRSA_PUBKEY = 30;
		public const int SSH2_MSG_KEXRSA_SECRET = 31;
		public const int SSH_MSG_KEXRSA_SECRET = 31;
		public const int SSH2_MSG_KEXRSA_DONE = 32;
		public const int SSH2_MSG_KEX_DH_GEX_GROUP = 31;
		public const int SSH2_MSG_KEX_DH_GEX_INIT = 32;
		public const int SSH_MSG_KEXDH_GEX_INIT = 32;
		public const int SSH2_MSG_KEX_DH_GEX_REPLY = 33;
		public const int SSH2_MSG_KEX_DH_GEX_REQUEST = 34;
		public const int SSH_MSG_KEXGSS_INIT = 30;
		public const int SSH_MSG_KEXGSS_CONTINUE = 31;
		public const int SSH_MSG_KEXGSS_COMPLETE = 32;
		public const int SSH_MSG_KEXGSS_HOSTKEY = 33;
		public const int SSH_MSG_KEXGSS_ERROR = 34;
		public const int SSH2_MSG_USERAUTH_REQUEST = 50;
		public const int SSH_MSG_USERAUTH_REQUEST = 50;
		public const int SSH2_MSG_USERAUTH_FAILURE = 51;
		public const int SSH_MSG_USERAUTH_FAILURE = 51;
		public const int SSH2_MSG_USERAUTH_SUCCESS = 52;
		public const int SSH_MSG_USERAUTH_SUCCESS = 52;
		public const int SSH2_MSG_USERAUTH_BANNER = 53;
		public const int SSH_MSG_USERAUTH_BANNER = 53;
		public const int SSH2_MSG_USERAUTH_PK_OK = 60;
		public const int SSH_MSG_USERAUTH_PK_OK = 60;
		public const int SSH2_MSG_USERAUTH_INFO_REQUEST = 60;
		public const int SSH_MSG_USERAUTH_INFO_REQUEST = 60;
		public const int SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ = 60;
		public const int SSH_MSG_USERAUTH_GSSAPI_RESPONSE = 60;
		public const int SSH2_MSG_USERAUTH_INFO_RESPONSE = 61;
		public const int SSH_MSG_USERAUTH_INFO_RESPONSE = 61;
		public const int SSH_MSG_USERAUTH_GSSAPI_TOKEN = 61;
		public const int SSH2_MSG_GLOBAL_REQUEST = 80;
		public const int SSH_MSG_GLOBAL_REQUEST = 80;
		public const int SSH2_MSG_REQUEST_SUCCESS = 81;
		public const int SSH_MSG_REQUEST_SUCCESS = 81;
		public const int SSH2_MSG_GLOBAL_REQUEST_SUCCESS = 81;
		public const int SSH2_MSG_REQUEST_FAILURE = 82;
		public const int SSH_MSG_REQUEST_FAILURE = 82;
		public const int SSH2_MSG_GLOBAL_REQUEST_FAILURE = 82;
		public const int SSH2_MSG_CHANNEL_OPEN = 90;
		public const int SSH_MSG_CHANNEL_OPEN = 90;
		public const int SSH2_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
		public const int SSH_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
		public const int SSH2_MSG_CHANNEL_OPEN_FAILURE = 92;
		public const int SSH_MSG_CHANNEL_OPEN_FAILURE = 92;
		public const int SSH2_MSG_CHANNEL_WINDOW_ADJUST = 93;
		public const int SSH_MSG_CHANNEL_WINDOW_ADJUST = 93;
		public const int SSH2_MSG_CHANNEL_DATA = 94;
		public const int SSH_MSG_CHANNEL_DATA = 94;
		public const int SSH2_MSG_CHANNEL_EXTENDED_DATA = 95;
		public const int SSH_MSG_CHANNEL_EXTENDED_DATA = 95;
		public const int SSH2_MSG_CHANNEL_EOF = 96;
		public const int SSH_MSG_CHANNEL_EOF = 96;
		public const int SSH2_MSG_CHANNEL_CLOSE = 97;
		public const int SSH_MSG_CHANNEL_CLOSE = 97;
		public const int SSH2_MSG_CHANNEL_REQUEST = 98;
		public const int SSH_MSG_CHANNEL_REQUEST = 98;
		public const int SSH2_MSG_CHANNEL_SUCCESS = 99;
		public const int SSH_MSG_CHANNEL_SUCCESS = 99;
		public const int SSH2_MSG_CHANNEL_FAILURE = 100;
		public const int SSH_MSG_CHANNEL_FAILURE = 100;

		public const int SSH2_DISCONNECT_PROTOCOL_ERROR = 2;
		public const int SSH2_DISCONNECT_SERVICE_NOT_AVAILABLE = 7;
		public const int SSH2_DISCONNECT_BY_APPLICATION = 11;
		public const int SSH_CONST_DISCONNECT_PROTOCOL_ERROR = 2;
		public const int SSH_CONST_DISCONNECT_SERVICE_NOT_AVAILABLE = 7;

		// public-key algorithm names (RFC 4253, 5656, 6187, 8332, 8709)
		public static readonly byte[] SSH_RSA_ID = System.Text.Encoding.ASCII.GetBytes("ssh-rsa");
		public static readonly byte[] SSH_DSS_ID = System.Text.Encoding.ASCII.GetBytes("ssh-dss");
		public static readonly byte[] SSH_ECDSA_ID = System.Text.Encoding.ASCII.GetBytes("ecdsa-sha2-");
		public static readonly byte[] SSH_ED25519_ID = System.Text.Encoding.ASCII.GetBytes("ssh-ed25519");
		public static readonly byte[] SSH_ED448_ID = System.Text.Encoding.ASCII.GetBytes("ssh-ed448");
		public static readonly SBConstants.TByteArrayConst SSH_RSA_SHA256_ID = "rsa-sha2-256";
		public static readonly SBConstants.TByteArrayConst SSH_RSA_SHA512_ID = "rsa-sha2-512";
		public static readonly byte[] SSH_X509V3_SSH_RSA_ID = System.Text.Encoding.ASCII.GetBytes("x509v3-ssh-rsa");
		public static readonly byte[] SSH_X509V3_SSH_DSS_ID = System.Text.Encoding.ASCII.GetBytes("x509v3-ssh-dss");
		public static readonly byte[] SSH_X509V3_RSA2048_SHA2_ID = System.Text.Encoding.ASCII.GetBytes("x509v3-rsa2048-sha256");
		public static readonly byte[] SSH_X509V3_ECDSA_SHA2_ID = System.Text.Encoding.ASCII.GetBytes("x509v3-ecdsa-sha2-");
		public static readonly SBConstants.TByteArrayConst SSH_X509_SIGN_RSA_ID = "x509v3-sign-rsa";
		public static readonly SBConstants.TByteArrayConst SSH_X509_SIGN_DSS_ID = "x509v3-sign-dss";
		public static readonly SBConstants.TByteArrayConst SSH_IDENTIFIER = "SSH-";


		// ECDSA curve names (RFC 5656 section 10: nistp256/384/521, then the recommended curves by
		// OID) and the Edwards/Montgomery entries 12 (25519) and 13 (448); the index is the key's
		// CurveID; the hash for signatures goes by the curve size (indexes 1 and 8 SHA-384;
		// 2, 9, 10, 11 SHA-512; the rest SHA-256).
		public static readonly string[] SSH2CurveIdentifierStrings = new string[] {
			"nistp256", "nistp384", "nistp521", "1.3.132.0.1", "1.2.840.10045.3.1.1", "1.3.132.0.33",
			"1.3.132.0.26", "1.3.132.0.27", "1.3.132.0.16", "1.3.132.0.36", "1.3.132.0.37", "1.3.132.0.38",
			"curve25519", "curve448"
		};

		// The library's curve numbers (SBECCommon) for the entries of SSH2CurveIdentifierStrings.
		public static readonly int[] SSH2EllipticCurvesConversionTable = new int[] {
			25101, 25102, 25103, 25108, 25097, 25099, 25113, 25114, 25116, 25118, 25119, 25120, 25167, 25168
		};

		// Key blobs start with the SSH string of the algorithm name; the ECDSA prefixes carry the
		// length of "ecdsa-sha2-nistp256" (19) and "ecdsa-sha2-curve25519" (21), the curve name follows.
		public static readonly byte[] SSHKEY_PREFIX_RSA = new byte[] { 0, 0, 0, 7, (byte)'s', (byte)'s', (byte)'h', (byte)'-', (byte)'r', (byte)'s', (byte)'a' };
		public static readonly byte[] SSHKEY_PREFIX_DSS = new byte[] { 0, 0, 0, 7, (byte)'s', (byte)'s', (byte)'h', (byte)'-', (byte)'d', (byte)'s', (byte)'s' };
		public static readonly byte[] SSHKEY_PREFIX_ECDSA = SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 19 }, System.Text.Encoding.ASCII.GetBytes("ecdsa-sha2-"));
		public static readonly byte[] SSHKEY_PREFIX_ECDSA_CURVE25519 = SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 21 }, System.Text.Encoding.ASCII.GetBytes("ecdsa-sha2-"));
		public static readonly byte[] SSHKEY_PREFIX_ED25519 = SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 11 }, System.Text.Encoding.ASCII.GetBytes("ssh-ed25519"));
		public static readonly byte[] SSHKEY_PREFIX_ED448 = SBUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 9 }, System.Text.Encoding.ASCII.GetBytes("ssh-ed448"));

		// Key-file markers: one-line OpenSSH public keys, RFC 4716 public keys, the SSH.COM
		// private key envelope, PEM.
		public static readonly byte[] RSA_ID_SPACE = System.Text.Encoding.ASCII.GetBytes("ssh-rsa ");
		public static readonly byte[] DSS_ID_SPACE = System.Text.Encoding.ASCII.GetBytes("ssh-dss ");
		public static readonly byte[] BEGIN_MARKER = System.Text.Encoding.ASCII.GetBytes("---- BEGIN SSH2 PUBLIC KEY ----");
		public static readonly byte[] BEGIN_MARKER_PEM = System.Text.Encoding.ASCII.GetBytes("-----BEGIN ");
		public static readonly byte[] SSHKEY_BEGIN_MARKER = System.Text.Encoding.ASCII.GetBytes("---- BEGIN SSH2 PUBLIC KEY ----");
		public static readonly byte[] SSHKEY_END_MARKER = System.Text.Encoding.ASCII.GetBytes("---- END SSH2 PUBLIC KEY ----");
		public static readonly byte[] SSHKEY_PRIVATE_BEGIN_MARKER = System.Text.Encoding.ASCII.GetBytes("---- BEGIN SSH2 ENCRYPTED PRIVATE KEY ----");
		public static readonly byte[] SSHKEY_PRIVATE_END_MARKER = System.Text.Encoding.ASCII.GetBytes("---- END SSH2 ENCRYPTED PRIVATE KEY ----");

		// PuTTY private key files (.ppk, versions 2 and 3): "Name: value" lines.
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ID_V2 = "PuTTY-User-Key-File-2: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ID_V3 = "PuTTY-User-Key-File-3: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_ENCRYPTION = "Encryption: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_COMMENT = "Comment: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_PUBLICLINES = "Public-Lines: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_KEYDERIVE = "Key-Derivation: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_ARGON2MEMORY = "Argon2-Memory: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_ARGON2PASSES = "Argon2-Passes: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_ARGON2PARALLELISM = "Argon2-Parallelism: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_ARGON2SALT = "Argon2-Salt: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_PRIVATELINES = "Private-Lines: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_FIELD_PRIVATEMAC = "Private-MAC: ";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ALG_RSA = "ssh-rsa";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ALG_DSS = "ssh-dss";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ALG_ED25519 = "ssh-ed25519";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ALG_ECDSA = "ecdsa-sha2-";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ENCRYPTION_AES = "aes256-cbc";
		public static readonly SBConstants.TByteArrayConst PUTTYKEY_ENCRYPTION_NONE = "none";
	}
}
