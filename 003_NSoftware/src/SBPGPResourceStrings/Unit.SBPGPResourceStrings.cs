/*
 * Declares the English message texts for OpenPGP failures as public string constants on one class,
 * with an empty Unit class inheriting them. The messages fall roughly into groups: packet and key
 * parsing, signatures and subpackets, algorithms and S2K, keyring packet sequences, armoring and
 * data, and key preparation or generation. Most are fixed sentences, while a few carry a single
 * {0} placeholder and so need one argument supplied when formatted. Nothing here holds state or
 * runs logic; every value is a compile-time constant that cannot change at run time.
 */
using System;

using SBUtils;
using SBConstants;
using SBPGPConstants;
using SBTypes;
using SBMIMEConstants;
using SBPGPStructs;
using SBMIMEStructs;
using SBTypes;
using SBPGPTypes;
using SBMIMETypes;
using SBX509;
namespace SBPGPResourceStrings
{
	/// <summary>
	/// Holds every message as a const field, so each one is read as __Global.Name or through a
	/// subclass such as Unit, without creating an instance.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Packet-level texts come first; the entries after them cover key data, key versions and
		/// key usage.
		/// </summary>
		public const string SPGPInvalidPacket = "Invalid PGP packet";
		public const string SPGPInvalidPacketType = "Invalid PGP packet type";
		public const string SPGPUnknownPacketVersion = "Unknown PGP packet version";
		public const string SPGPUnknownKeyVersion = "Unknown PGP key version";
		public const string SPGPInvalidKeyData = "Invalid PGP key data";
		/// <summary>
		/// Unlike its neighbours, this text states a cause: the S2K input was too short to yield
		/// key material.
		/// </summary>
		public const string SPGPInvalidKeyS2K = "Invalid S2K: Not enough data to calculate key material.";
		public const string SPGPInvalidKeyUsage = "Invalid key usage";
		public const string SPGPInvalidKeyVersion = "Invalid key version";
		public const string SPGPKeyIsReadOnly = "Cannot modify key";
		public const string SPGPKeyDataNotSet = "Key data not set";
		public const string SPGPInvalidSymmetricKey = "Invalid symmetric key";
		public const string SPGPInvalidInitialVector = "Invalid initial vector";
		public const string SPGPUnknownSignatureVersion = "Unknown PGP signature version";
		public const string SPGPUnknownKeyAlgorithm = "Unknown Public Key algorithm";
		public const string SPGPInvalidSigningAlgorithm = "Invalid signing algorithm";
		public const string SPGPInvalidEncryptionAlgorithm = "Invalid encryption algorithm";
		public const string SPGPInvalidTypeCast = "Invalid type cast";
		public const string SPGPUnknownSignatureAlgorithm = "Unknown PGP signature algorithm";
		public const string SPGPInvalidSignData = "Invalid sign data";
		public const string SPGPInvalidSignatureSubpacket = "Invalid signature subpacket";
		public const string SPGPUnknownSignatureSubpacket = "Unknown signature subpacket";
		public const string SPGPInvalidSignatureSubpackets = "Invalid signature subpackets";
		public const string SPGPSignatureReadOnly = "Signature is in read-only state";
		public const string SPGPSignatureDataNotSet = "Signature isn't filled properly";
		public const string SPGPInvalidSignatureType = "Invalid signature type";
		/// <summary>
		/// Contains a {0} placeholder; passed to String.Format it needs at least one argument, and
		/// a call with none raises FormatException.
		/// </summary>
		public const string SPGPUnsupportedStreamAlgorithm = "Unsupported stream cipher algorithm : {0}";
		public const string SPGPUnsupportedHashAlgorithm = "Unsupported hash algorithm";
		public const string SPGPUnsupportedSymmetricAlgorithm = "Unsupported symmetric algorithm";
		public const string SPGPUnexpectedEndOfPacket = "Unexpected end of packet";
		public const string SPGPUnexpectedPacket = "Unexpected packet";
		public const string SPGPUnsupportedS2KType = "Unsupported S2K type";
		public const string SPGPInvalidS2KType = "Invalid S2K type";
		public const string SPGPInvalidPacketData = "Invalid packet data";
		public const string SPGPInvalidMPInt = "Invalid multi-precision integer";
		public const string SPGPInvalidX509Certificate = "Invalid X.509 certificate";
		public const string SPGPInvalidPacketSequence = "Invalid packet sequence";
		public const string SPGPInvalidPublicKeyPacketSequence = "Invalid public key packet sequence";
		public const string SPGPInvalidSecretKeyPacketSequence = "Invalid secret key packet sequence";
		public const string SPGPInvalidKeyringPacketSequence = "Invalid keyring packet sequence";
		public const string SPGPInvalidPassword = "Invalid password";
		public const string SPGPInvalidKeySize = "Invalid key size";
		public const string SPGPInvalidParameter = "Invalid parameter";
		/// <summary>
		/// The wording gives the caller a remedy, removing the bound secret key before the public
		/// key, so editing the text changes that guidance.
		/// </summary>
		public const string SPGPBoundToSecretKey = "This public key is bound to secret key. Please remove the secret key first.";
		public const string SPGPNotImplemented = "Not implemented";
		public const string SPGPIndexOutOfBounds = "Index out of bounds";
		public const string SPGPNoKeyForDecryption = "No appropriate OpenPGP secret key for decryption found";
		public const string SPGPNoKeyForEncryption = "No suitable OpenPGP public key for encryption found";
		public const string SPGPInvalidResyncSize = "Invalid resync data size";
		public const string SPGPMessageWasTampered = "Message was tampered";
		public const string SPGPUnsupportedVersion = "Unsupported version";
		public const string SPGPInvalidHeaderLine = "Invalid header line";
		public const string SPGPInvalidArmor = "Invalid armor";
		public const string SPGPInvalidCRC = "Invalid CRC";
		public const string SPGPUnexpectedCharacter = "Unexpected character";
		public const string SPGPUnexpectedEndOfData = "Unexpected end of data";
		public const string SPGPInvalidData = "Invalid data";
		public const string SPGPUnknownDataType = "Unknown data type";
		public const string SPGPDecompressionFailed = "Decompression failed";
		public const string SPGPInvalidSignature = "Invalid signature";
		/// <summary>
		/// Another single-placeholder text; the argument fills the slot after the words Failed to
		/// open.
		/// </summary>
		public const string SPGPFailedToOpenFile = "Failed to open {0}";
		/// <summary>
		/// These two texts concern stream naming: the output stream and every input stream must
		/// each carry a name.
		/// </summary>
		public const string SPGPNoAnonymousOutputStream = "The output stream must have some name";
		public const string SPGPNoAnonymousInputStreams = "All input streams must have corresponding names";
		public const string SPGPKeyringNotAssigned = "Keyring property is not assigned";
		public const string SPGPNoSecretKeys = "No secret keys";
		public const string SPGPNoDataToSign = "No data to sign";
		public const string SPGPDataSizeTooLarge = "Data size is to large";
		/// <summary>
		/// This entry and the next three each take one argument in {0}, placed after the word
		/// exception or after the colon.
		/// </summary>
		public const string SPGPInternalException = "Internal exception {0}";
		public const string SPGPUnknownBlockType = "Unknown block type: {0}";
		public const string SPGPUnexpectedBlockType = "Unexpected block type: {0}";
		public const string SPGPUnknownCompressionAlgorithm = "Unknown compression algorithm: {0}";
		public const string SPGPInvalidPadding = "Invalid PKCS1 padding";
		public const string SPGPBadDecryptedKey = "Bad decrypted key";
		public const string SPGPKeyDoesNotMatchSignature = "Key does not match signature";
		/// <summary>
		/// The parenthesised part names a likely cause rather than a certain one, as does the
		/// signing-failure text that follows.
		/// </summary>
		public const string SPGPDecryptionFailed = "Decryption failed (secret key mismatch?)";
		public const string SPGPSigningFailed = "Signing failed (secret key mismatch/passphrase not provided?)";
		public const string SPGPKeyAlreadyPrepared = "Key is already prepared for the cryptographic operation";
		/// <summary>
		/// Names BeginGenerate() as the call that must come first, so the text has to be kept in
		/// step if that method is renamed.
		/// </summary>
		public const string SPGPKeyIsNotBeingGenerated = "Key is not being generated, use BeginGenerate() method";
		public const string SPGPKeyIsAlreadyBeingGenerated = "Key is already being generated";
		public const string SPGPUnsupportedKeyMaterial = "Unsupported key material";
		public const string SPGPArmoringNotSupported = "Self-extractable files do not support armoring";
		public const string SPGPNoPublicKeyFound = "No public key found";
		public const string SPGPNoSecretKeyFound = "No secret key found";
		public const string SPGPInconsistentPublicAndSecretKeys = "Inconsistent public and secret keys";
		public const string SPGPUnsupportedEllipticCurve = "Unsupported elliptic curve";
		public const string SPGPKeyPrivateKeyNotAvailable = "Private key is not available";
		public const string SPGPKeyNotExportable = "Private key material is not exportable";
	}
	
	/// <summary>
	/// Adds no members; it exposes all the inherited constants under the name Unit, like the empty
	/// Unit class in the SBPGPMIME namespace.
	/// </summary>
	public class Unit : __Global
	{
	}
}
