/*
 * Holds the shared S/MIME constants and error strings, two helpers that copy certificates between
 * storages, an exception type, and a message class that sets up signing or encryption before it
 * assembles. A static initializer forces the S/MIME part handler's class constructor to run when
 * this class's statics are first touched. On each assembly, TElSimpleSMIMEMessage builds a new
 * TElMessagePartHandlerSMime from its options and certificate storages. It attaches that handler
 * to the main part and then lets the base class write the message.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBMIME;

namespace SBSMIMECore
{
	public class __Global 
	{
		public const TElSMimeBoolState smbsNull = TElSMimeBoolState.smbsNull;
		public const TElSMimeBoolState smbsFalse = TElSMimeBoolState.smbsFalse;
		public const TElSMimeBoolState smbsTrue = TElSMimeBoolState.smbsTrue;
		public const TElSMimeType smtUnknown = TElSMimeType.smtUnknown;
		public const TElSMimeType smtSignOnly = TElSMimeType.smtSignOnly;
		public const TElSMimeType smtCryptOnly = TElSMimeType.smtCryptOnly;
		public const TElSMimeType smtSignAndCrypt = TElSMimeType.smtSignAndCrypt;
		/// <summary>
		/// The sme values are distinct powers of two, so they can be OR-ed into one bit mask.
		/// smeMax equals the highest flag, 0x100, not a count.
		/// </summary>
		public const int smeUnknown = 0x1;
		public const int smeSignaturePartNotFound = 0x2;
		public const int smeBodyPartNotFound = 0x4;
		public const int smeInvalidSignature = 0x8;
		public const int smeSigningCertificateMismatch = 0x10;
		public const int smeEncryptingCertificateMismatch = 0x20;
		public const int smeNoData = 0x40;
		public const int smeInvalidMessageDigest = 0x80;
		public const int smeOmittedMessageDigest = 0x100;
		public const int smeMax = 0x100;
		public const string SMIME_STR_ALG_MD5 = "md5";
		public const string SMIME_STR_ALG_SHA1 = "sha1";
		public const string SMIME_STR_ALG_SHA256 = "sha256";
		public const string SMIME_STR_ALG_SHA384 = "sha384";
		public const string SMIME_STR_ALG_SHA512 = "sha512";
		public const string SMIME_STR_ALG_SHA3_256 = "sha3-256";
		public const string SMIME_STR_ALG_SHA3_384 = "sha3-384";
		public const string SMIME_STR_ALG_SHA3_512 = "sha3-512";
		public const string SMIME_STR_ALG_BLAKE2S_128 = "blake2s-128";
		public const string SMIME_STR_ALG_BLAKE2S_160 = "blake2s-160";
		public const string SMIME_STR_ALG_BLAKE2S_224 = "blake2s-224";
		public const string SMIME_STR_ALG_BLAKE2S_256 = "blake2s-256";
		public const string SMIME_STR_ALG_BLAKE2B_160 = "blake2b-160";
		public const string SMIME_STR_ALG_BLAKE2B_256 = "blake2b-256";
		public const string SMIME_STR_ALG_BLAKE2B_384 = "blake2b-384";
		public const string SMIME_STR_ALG_BLAKE2B_512 = "blake2b-512";
		/// <summary>
		/// Each error code is SB_SMIME_ERROR_BASE plus a small offset, 1 through 8. The matching S*
		/// string constants below appear to carry the text for each code.
		/// </summary>
		public const int SB_SMIME_ERROR_BASE = 0x14000;
		public const int SB_SMIME_ERROR_NO_SIGNING_CERTIFICATE_STORAGE = 0x14001;
		public const int SB_SMIME_ERROR_NO_SIGNING_CERTIFICATE = 0x14002;
		public const int SB_SMIME_ERROR_HEADER_ASSEMBLING_FAILED = 0x14003;
		public const int SB_SMIME_ERROR_NO_ENCRYPTION_CERTIFICATE_STORAGE = 0x14004;
		public const int SB_SMIME_ERROR_NO_ENCRYPTION_CERTIFICATE = 0x14005;
		public const int SB_SMIME_ERROR_ENCRYPTION_FAILED = 0x14006;
		public const int SB_SMIME_ERROR_UNKNOWN_DIGEST_ALGORITHM = 0x14007;
		public const int SB_SMIME_ERROR_SIGNING_FAILED = 0x14008;
		/// <summary>
		/// The {0} placeholder takes the charset value. Header lines end in CRLF, and a line
		/// starting with a tab continues the previous header line, as MIME folding allows.
		/// </summary>
		public const string CEnvelopedHeader = "Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n";
		public const string CSignedHeader = "Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n";
		/// <summary>
		/// Unlike the two templates above, this detached-signature header has no placeholder and is
		/// used as is.
		/// </summary>
		public const string CSignatureHeader = "Content-Type: application/pkcs7-signature; name=smime.p7s\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7s\r\n";
		public const string SDefaultMIMEPrefix = "This is a multi-part message in MIME format";
		public const string SNoSigningCertificateStorage = "No signing certificate storage";
		public const string SNoSigningCertificate = "No signing certificate with private key available in the storage";
		public const string SFailedToAssembleOriginalPartHeader = "Failed to assemble the original part header";
		public const string SNoEncryptionCertificateStorage = "No encryption certificate storage";
		public const string SNoEncryptionCertificate = "No encryption certificate available in the storage";
		public const string SEncryptionFailed = "Failed to encrypt data";
		public const string SSigningFailed = "Failed to sign data";
		/// <summary>
		/// The {0} placeholder receives the digest algorithm name that was not recognised.
		/// </summary>
		public const string SUnknownDigestAlgorithm = "Unknown digest algorithm specified: {0}";

		/// <summary>
		/// The placeholders are {0} for the charset, {1} for the micalg digest name and {2} for the
		/// multipart boundary.
		/// </summary>
		internal const string CMultipartSignedHeader = "Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n";
		internal const string rsNotDefinedField = "Field \"{0}\" not defined.";
		internal const string rsNotDefinedCertStorage = "Certificate storage not specified or the storage is empty.";
		internal const string rsNotFindCertForSender = "Certificate needed to sign the message was not found.";
		internal const string rsDecodeNotFindCertificate = "Certificate needed to decode the message was not found.";
		internal const string rsUnsupportedValueForPropertyName = "Value \"{0}\" for {1} not supported";
		internal const string rsSignMessageErrorCode = "Sign message error code: {0}";
		internal const string rsSignMessageErrOutSize = "Sign message error: can not calculate destination buffer size.";
		internal const string rsUnsupportedCryptAlgorithm = "Unsupported encryption algorithm \"{0}\"";
		internal const string rsCryptMessageErrorCode = "Encrypt message error code: {0}";
		internal const string rsCryptMessageErrOutSize = "Encrypt message error: can not calculate destination buffer size.";
		internal const string rsUnSignMessageErrorCode = "Verify message error code: {0}";
		internal const string rsDecodeMessageErrorCode = "Decrypt message error code: {0}";
		internal const string rsUnSignMessageErrOutSize = "Verify message error: can not calculate destination buffer size.";
		internal const string rsDecodeMessageErrOutSize = "Decrypt message error: can not calculate destination buffer size.";

		/// <summary>
		/// A static field initializer, so Initialize runs once, when __Global's statics are first
		/// used; its value is always true.
		/// </summary>
		internal static readonly bool Initialized = Initialize();
		public static bool Initialize()
		{
			InternalInitialize();
			bool RESULT = true;
			return RESULT;
		}

		/// <summary>
		/// Copies the single certificate at SrcCertIndex into DestCertStorage. A null source or an
		/// index outside 0..Count-1 does nothing and leaves DestCertStorage unchanged, possibly
		/// still null. The destination memory storage is only created when there is a certificate
		/// to add.
		/// </summary>
		internal static void AddCertificate(ref TElCustomCertStorage DestCertStorage, TElCustomCertStorage SrcCertStorage, int SrcCertIndex)
		{
			if (SrcCertStorage != null && SrcCertIndex >= 0 && SrcCertIndex < SrcCertStorage.Count)
			{
				if (DestCertStorage == null)
					DestCertStorage = new TElMemoryCertStorage(null);
				DestCertStorage.Add(SrcCertStorage[SrcCertIndex], true);
			}
		}

		/// <summary>
		/// Adds every certificate from SrcCertStorage to DestCertStorage, creating the destination
		/// only when the source is non-empty. A certificate with a private key replaces a matching
		/// destination entry that lacks one. Example: source {A with key, B without}, destination
		/// {A without key}, bMergePubCert false: the keyless A is removed, A with key is added, and
		/// B is skipped.
		/// </summary>
		internal static void MergeCertStorages(ref TElCustomCertStorage DestCertStorage, TElCustomCertStorage SrcCertStorage, bool bMergePubCert = true)
		{
			int i = 0;
			int j = 0;
			bool b = false;
			TElX509Certificate FCert = null;

			if (SrcCertStorage == null || SrcCertStorage.Count == 0)
				return;
			if (DestCertStorage == null)
				DestCertStorage = new TElMemoryCertStorage(null);

			for (i = 0; i < SrcCertStorage.Count; i++)
			{
				FCert = SrcCertStorage[i];
				b = FCert.PrivateKeyExists;
				// Skips the certificate only when public-only certificates are excluded and this
				// one has no private key.
				if (!(!bMergePubCert && !b))
				{
					if (b)
					{
						// The removal happens before Add, so the keyless duplicate does not stay
						// alongside the keyed copy.
						j = DestCertStorage.IndexOf(FCert);
						if (j >= 0 && !DestCertStorage[j].PrivateKeyExists)
							DestCertStorage.Remove(j);
					}
					DestCertStorage.Add(SrcCertStorage[i], true);
				}
			}
		}
		/// <summary>
		/// RunClassConstructor runs the static constructor of TElMessagePartHandlerSMime if it has
		/// not already run; repeat calls do not run it again.
		/// </summary>
		internal static void InternalInitialize()
		{
			RuntimeHelpers.RunClassConstructor(typeof(TElMessagePartHandlerSMime).TypeHandle);
		}

		internal static void InternalFinalize()
		{
		}
	}
}

namespace SBSMIMECore
{
	using System;

	/// <summary>
	/// Each constructor passes its arguments unchanged to the matching ElMimePartHandlerException
	/// constructor, so codes, format strings and parameters behave as in the base class.
	/// </summary>
	public class ElSMimeException : ElMimePartHandlerException
	{
		public ElSMimeException(string AMessage)
			: base(AMessage)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
			int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2,
			int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}

namespace SBSMIMECore
{
	/// <summary>
	/// Declares no members; it exposes the same constants and helpers as __Global under a second
	/// name.
	/// </summary>
	public class Unit : __Global
	{
	}
}

namespace SBSMIMECore
{
	using SBCustomCertStorage;
	using SBMIME;
	using SBSimpleMIME;
	using SBUtils;

	/// <summary>
	/// A simple MIME message that signs and/or encrypts its main part when assembled, driven by
	/// SMIMEOptions and the two certificate storages.
	/// </summary>
	public class TElSimpleSMIMEMessage : TElSimpleMIMEMessage
	{
		/// <summary>
		/// The two storages are kept by reference, so the caller keeps them alive and any changes
		/// to them show up at the next assembly.
		/// </summary>
		protected internal TElCustomCertStorage FEncryptCertStorage;
		protected internal TElCustomCertStorage FSignCertStorage;
		/// <summary>
		/// The message owns this options object: it is created in the constructor and freed in
		/// Destroy.
		/// </summary>
		protected internal TElSimpleSMIMEOptions FSMIMEOptions;
		/// <summary>
		/// Each call builds a new handler from the current options. It must be attached to MainPart
		/// before base.DoAssemble, which does the actual writing. Signing settings are copied only
		/// when FSignMessage is set and encryption settings only when FEncryptMessage is set. Both
		/// may apply; with neither set, the handler is still attached with only the storages and
		/// common settings.
		/// </summary>
		protected internal override int DoAssemble(Stream Stream)
		{
			int RESULT = 0;
			TElMessage FMessage = null;
			TElSimpleSMIMEMessage _;
			_ = this;
			FMessage = GetMessage();
			TElMessagePartHandlerSMime Coder = new TElMessagePartHandlerSMime(null);
			Coder.CryptoProviderManager = FSMIMEOptions.CryptoProviderManager;
			Coder.EncoderCryptCertStorage = FEncryptCertStorage;
			Coder.EncoderSignCertStorage = FSignCertStorage;
			FMessage.MainPart.MessagePartHandler = Coder;
			Coder.EncoderIncludeIssuerCertificates = FSMIMEOptions.IncludeIssuerCertificates;
			Coder.EncoderIgnoreCertAddress = FSMIMEOptions.FIgnoreCertAddress;

			if (FSMIMEOptions.FSignMessage)
			{
				Coder.EncoderSigned = true;
				Coder.EncoderSignOnlyClearFormat = FSMIMEOptions.FSignOnlyClearFormat;
				Coder.EncoderMicalg = FSMIMEOptions.FMicalg;
				// EncoderSignBeforeCrypt only matters when encryption is also enabled below, since
				// it sets the order of the two steps.
				Coder.EncoderSignBeforeCrypt = FSMIMEOptions.fSignBeforeCrypt;
				Coder.EncoderSignTime = FSMIMEOptions.FSignTime;
				Coder.EncoderSignRootHeader = FSMIMEOptions.FSignRootHeader;
			}
			if (FSMIMEOptions.FEncryptMessage)
			{
				Coder.EncoderCrypted = true;
				Coder.EncoderCryptBitsInKey = FSMIMEOptions.FEncryptBitsInKey;
				Coder.EncoderCryptAlgorithm = FSMIMEOptions.FEncryptAlgorithm;
				Coder.EncoderAlignEncryptedKey = FSMIMEOptions.FAlignEncryptedKey;
			}
			// The base class returns the result code, which is passed back unchanged.
			RESULT = base.DoAssemble(Stream);
			return RESULT;
		}

		protected internal void SetEncryptCertStorage(TElCustomCertStorage Value)
		{
			// Stores the reference itself; no copy of the storage is made.
			this.FEncryptCertStorage = Value;
		}

		protected internal void SetSignCertStorage(TElCustomCertStorage Value)
		{
			this.FSignCertStorage = Value;
		}

		protected internal void SetSMIMEOptions(TElSimpleSMIMEOptions Value)
		{
			// Copies the values into the existing options object rather than replacing it. This
			// keeps the caller's object separate and preserves the FMessage back-link set in the
			// constructor.
			FSMIMEOptions.Assign(Value);
		}

		public TElSimpleSMIMEMessage(TSBComponentBase AOwner)
		{
			FSMIMEOptions = new TElSimpleSMIMEOptions();
			// Back-reference from the options to the message that owns them.
			FSMIMEOptions.FMessage = this;
		}

		public TElSimpleSMIMEMessage() :
			this(null)
		{
		}

		/// <summary>
		/// FreeAndNil takes a ref object, so the field goes through an object temporary and is then
		/// set back, leaving FSMIMEOptions null before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			object TempObject = null;
			TempObject = FSMIMEOptions;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			FSMIMEOptions = (TElSimpleSMIMEOptions)TempObject;
			base.Destroy();
		}

		/// <summary>
		/// The getter returns the live options object, so edits made through it apply to the next
		/// assembly. The setter copies values through Assign instead of taking the object.
		/// </summary>
		public TElSimpleSMIMEOptions SMIMEOptions
		{
			get
			{
				return FSMIMEOptions;
			}
			set
			{
				TElSimpleSMIMEMessage __;
				__ = this;
				__.SetSMIMEOptions(value);
			}
		}

		public TElCustomCertStorage EncryptCertStorage
		{
			get
			{
				return FEncryptCertStorage;
			}
			set
			{
				TElSimpleSMIMEMessage __;
				__ = this;
				__.SetEncryptCertStorage(value);
			}
		}

		public TElCustomCertStorage SignCertStorage
		{
			get
			{
				return FSignCertStorage;
			}
			set
			{
				TElSimpleSMIMEMessage __;
				__ = this;
				__.SetSignCertStorage(value);
			}
		}
	}
}
