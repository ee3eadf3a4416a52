/*
 * Builds the server's key-exchange reply packets and installs freshly derived symmetric keys for
 * each traffic direction. Each send method writes a message type byte at offset 5 of the shared
 * FOutBuffer and packs its fields right after it. It then passes SSH2SendOnTransportLayer the
 * payload size counted from that type byte; offsets 0 to 4 are not written here. The two key
 * setters discard any earlier key material and cipher objects, then build new ones from
 * FCryptoProviderManager. For algorithm codes 35 and 36 they split the key in two and drive a
 * second cipher object beside the main one.
 */
using SBSSHCommon;
using SBConstants;
using SBSSHConstants;
using SBSSHConstantsImpl;
using SBSSHTypes;
using SBSSHKeyStorage;
using SBHashCommon;
using SBSSHProcessorOutgoingMsg;
using SBSSHBase;
using SBUtils;
using SBStrUtils;
using SBSSHUtils;
using SBMath;
using SBDSAMath;
using SBSSHCommonCipher;
using SBSSHCipherContext;
using SBSSHKeyPair;
using SBECCommon;
using SBPEMKeyStorage;
using SBPublicKeyCrypto;
using SBRSA;
using SBX509;
using SBRSACrypto;
using SBDSACrypto;
using SBSHA;
using SBSHA2;
using SBMD5;
using SBTomCrypt;
using SBRijndael;
using SBBlowfish;
using SBTripleDES;
using SBSSHX509Utils;
using SBDumper;
using SBDiffieHellman;
using SBECDSA;
using SBSSHFileStorage;
using SBSSHKeyStorageCommon;
using SBSSHConstantsNames;
using SBSSHTransportLayerServer;
using SBBlowfishCrypto;
using SBCryptoProv;
using SBTripleDESCrypto;
using SBSymmetricCrypto;
using SBRijndaelCrypto;
using SBGF2m;
using SBECC;
using SBECNamedCurves;
using SBECDH;
using SBECCryptoEngine;
using SBS16;
using SBS32;
using SBS64;
using SBS128;
using SBS256;
using SBS384;
using SBS512;
using SBPublicKeyAlgorithm;
using SBSSHCertStorage;
using SBArrayBuilder;
using SBSSHExtensionTypes;
using SBSSHAuthFactorListTypes;
using SNTPTypes;

namespace SBSSHServer
{
	public partial class TElSSHServer
	{
		/// <summary>
		/// Payload is the type byte n followed by three encoded strings in a fixed order: host key,
		/// the server's ECDH point FECDHParams.Q, then the signature. Example with encoded sizes
		/// 100, 69 and 90: ptr goes 6, 106, 175, the data ends at 265, length is 259, and 260 bytes
		/// are sent, which is offsets 5 to 264.
		/// </summary>
		protected internal void SSH2SendKexECDHReply(byte[] key, byte[] sign, int n)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				DoDebug("Executing SSH2SendKexECDHReply", 2);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexECDHReply", "");
			}
			// Writing starts at offset 5 because the lower offsets are not touched by this method.
			int ptr = 5;
			FOutBuffer[ptr] = (byte)n;
			ptr += 1;
			byte[] tmpW = SBSSHUtils.__Global.WriteString(key, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(FECDHParams.Q, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(sign, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			// Subtracting 6 and later adding 1 yields the byte count from offset 5, so the type
			// byte is included.
			int length = ptr + (tmpW != null ? tmpW.Length : 0) - 6;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			SSH2SendOnTransportLayer(length + 1);
		}

		/// <summary>
		/// Same layout and length arithmetic as SSH2SendKexECDHReply, but the middle string is
		/// FC25519Params.PublicKey instead of the ECDH point.
		/// </summary>
		protected internal void SSH2SendKexC25519Reply(byte[] key, byte[] sign, int n)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				DoDebug("Executing SSH2SendKexC25519Reply", 2);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexC25519Reply", "");
			}
			int ptr = 5;
			FOutBuffer[ptr] = (byte)n;
			ptr += 1;
			byte[] tmpW = SBSSHUtils.__Global.WriteString(key, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(FC25519Params.PublicKey, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(sign, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			int length = ptr + (tmpW != null ? tmpW.Length : 0) - 6;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			SSH2SendOnTransportLayer(length + 1);
		}

		/// <summary>
		/// Same layout as the other reply builders, with FC448Params.PublicKey as the server's
		/// ephemeral value.
		/// </summary>
		protected internal void SSH2SendKexC448Reply(byte[] key, byte[] sign, int n)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				DoDebug("Executing SSH2SendKexC448Reply", 2);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexC448Reply", "");
			}
			int ptr = 5;
			FOutBuffer[ptr] = (byte)n;
			ptr += 1;
			byte[] tmpW = SBSSHUtils.__Global.WriteString(key, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(FC448Params.PublicKey, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			ptr += tmpW != null ? tmpW.Length : 0;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			tmpW = SBSSHUtils.__Global.WriteString(sign, false);
			SBUtils.__Global.SBMove(tmpW, 0, FOutBuffer, ptr, tmpW != null ? tmpW.Length : 0);
			int length = ptr + (tmpW != null ? tmpW.Length : 0) - 6;
			SBUtils.__Global.ReleaseArray(ref tmpW);
			SSH2SendOnTransportLayer(length + 1);
		}

		/// <summary>
		/// Writes type byte 32, a 4-byte length from GetBytes32, then the raw signature at offset
		/// 10. The size sent is 1 + 4 + signature length; for example a 256-byte signature sends
		/// 261 bytes. A null Sig yields a zero length and no signature bytes.
		/// </summary>
		protected internal void SSH2SendKexRSADone(byte[] Sig)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexRSADone", "");
			}
			FOutBuffer[5] = (byte)32;
			byte[] tmpArray = SBUtils.__Global.GetBytes32((uint)(Sig != null ? Sig.Length : 0));
			SBUtils.__Global.SBMove(tmpArray, 0, FOutBuffer, 6, 4);
			SBUtils.__Global.SBMove(Sig, 0, FOutBuffer, 10, Sig != null ? Sig.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmpArray);
			SSH2SendOnTransportLayer(5 + (Sig != null ? Sig.Length : 0));
		}

		/// <summary>
		/// Packs type byte 30 followed by two length-prefixed blobs, Key first, then KexKey. Each
		/// length comes from GetBytes32 as a 4-byte prefix.
		/// </summary>
		protected internal void SSH2SendKexRSAPubKey(byte[] Key, byte[] KexKey)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendKexRSAPubKey", "");
			}
			FOutBuffer[5] = (byte)30;
			byte[] tmpArray = SBUtils.__Global.GetBytes32((uint)(Key != null ? Key.Length : 0));
			SBUtils.__Global.SBMove(tmpArray, 0, FOutBuffer, 6, 4);
			SBUtils.__Global.SBMove(Key, 0, FOutBuffer, 10, Key != null ? Key.Length : 0);
			SBUtils.__Global.ReleaseArray(ref tmpArray);
			// The second blob's prefix starts right after the first blob, so its position depends
			// on Key's actual length.
			int ptr = 10 + (Key != null ? Key.Length : 0);
			tmpArray = SBUtils.__Global.GetBytes32((uint)(KexKey != null ? KexKey.Length : 0));
			SBUtils.__Global.SBMove(tmpArray, 0, FOutBuffer, ptr, 4);
			ptr += 4;
			SBUtils.__Global.ReleaseArray(ref tmpArray);
			SBUtils.__Global.SBMove(KexKey, 0, FOutBuffer, ptr, KexKey != null ? KexKey.Length : 0);
			// Payload size is 1 type byte, two 4-byte prefixes and both blobs. With a 100-byte Key
			// and a 200-byte KexKey it is 9 + 100 + 200 = 309.
			SSH2SendOnTransportLayer(9 + (Key != null ? Key.Length : 0) + (KexKey != null ? KexKey.Length : 0));
		}

		/// <summary>
		/// Rebuilds the outgoing (server-to-client) cipher state from Key and IV, choosing the
		/// layout by FEncryptionAlgorithmSC. Any previous key material and cipher objects are freed
		/// and replaced, so calling it again installs new keys cleanly.
		/// </summary>
		protected internal void SSH2SetEncryptionKeys(byte[] Key, byte[] IV)
		{
			byte[] KeyCS = null;
			byte[] KeySC = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SetEncryptionKeys", "");
			}
			object tmp;
			if (FOutputKeyMaterial != null)
			{
				// FreeAndNil takes a ref object, and C# requires a ref argument to match the
				// parameter type exactly. The field is therefore copied into tmp and assigned back
				// afterwards, which leaves it null.
				tmp = FOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOutputKeyMaterial = (TElSymmetricKeyMaterial)tmp;
			}
			FOutputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			if (FEncryptionAlgorithmSC == 35 || FEncryptionAlgorithmSC == 36)
			{
				if (FOutputKeyMaterial1 != null)
				{
					tmp = FOutputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FOutputKeyMaterial1 = (TElSymmetricKeyMaterial)tmp;
				}
				FOutputKeyMaterial1 = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				// Integer halving: a 64-byte key gives two 32-byte keys. With an odd length the
				// last byte is dropped, and a null or one-byte key gives two empty keys.
				int length = (Key != null ? Key.Length : 0) / 2;
				SBUtils.__Global.SetLength(ref KeySC, length);
				SBUtils.__Global.SetLength(ref KeyCS, length);
				if (length > 0)
				{
					// The first half goes to the main key material and the second half to the
					// extra key material FOutputKeyMaterial1.
					SBUtils.__Global.SBMove(Key, 0, KeyCS, 0, length);
					SBUtils.__Global.SBMove(Key, length, KeySC, 0, length);
				}
				FOutputKeyMaterial1.Key = KeySC;
				FOutputKeyMaterial.Key = KeyCS;
			}
			else
			{
				FOutputKeyMaterial.Key = Key;
			}

			// For codes 31 to 36 the IV is not given to the key material. It is kept as a private
			// copy in FServerIV, and the server-side counters are reset and marked unset so the
			// new keys begin from a fresh counter state.
			if ((FEncryptionAlgorithmSC == 31) || (FEncryptionAlgorithmSC == 32) || (FEncryptionAlgorithmSC == 33) || (FEncryptionAlgorithmSC == 34) || (FEncryptionAlgorithmSC == 35) || (FEncryptionAlgorithmSC == 36))
			{
				FServerIV = SBUtils.__Global.CloneArray(IV);
				FServerCounterLow = 0;
				FServerCounterHigh = 0;
				FServerCounterSet = false;
			}
			else
			{
				FOutputKeyMaterial.IV = IV;
			}
			if (FOutputCrypto != null)
			{
				tmp = FOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FOutputCrypto = (TElSymmetricCrypto)tmp;
			}
			// The cipher is chosen from FSSH2Params.EncryptionAlgorithmSC. A null result leaves
			// FOutputCrypto null and skips initialization.
			FOutputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmSC);
			if (FOutputCrypto != null)
			{
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputCrypto.InitializeEncryption();
			}

			if (FEncryptionAlgorithmSC == 35 || FEncryptionAlgorithmSC == 36)
			{
				if (FOutputCrypto1 != null)
				{
					tmp = FOutputCrypto1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FOutputCrypto1 = (TElSymmetricCrypto)tmp;
				}
				// The second cipher object exists only for codes 35 and 36 and uses the second key
				// half prepared above.
				FOutputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FOutputCrypto1 != null)
				{
					FOutputCrypto1.KeyMaterial = FOutputKeyMaterial1;
					FOutputCrypto1.InitializeEncryption();
				}
			}
		}

		/// <summary>
		/// Mirror of SSH2SetEncryptionKeys for the incoming (client-to-server) direction. It is
		/// keyed by FEncryptionAlgorithmCS, stores the IV in FClientIV, and initializes its cipher
		/// objects for decryption instead of encryption.
		/// </summary>
		protected internal void SSH2SetDecryptionKeys(byte[] Key, byte[] IV)
		{
			byte[] KeyCS = null;
			byte[] KeySC = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SetDecryptionKeys", "");
			}
			object tmp;
			if (FInputKeyMaterial != null)
			{
				tmp = FInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FInputKeyMaterial = (TElSymmetricKeyMaterial)tmp;
			}
			FInputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			if (FEncryptionAlgorithmCS == 35 || FEncryptionAlgorithmCS == 36)
			{
				if (FInputKeyMaterial1 != null)
				{
					tmp = FInputKeyMaterial1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInputKeyMaterial1 = (TElSymmetricKeyMaterial)tmp;
				}
				FInputKeyMaterial1 = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				// Splits the key exactly as on the outgoing side: the first half goes to
				// FInputKeyMaterial and the second half to FInputKeyMaterial1. For example, 64
				// bytes become 32 and 32.
				int length = (Key != null ? Key.Length : 0) / 2;
				SBUtils.__Global.SetLength(ref KeyCS, length);
				SBUtils.__Global.SetLength(ref KeySC, length);
				if (length > 0)
				{
					SBUtils.__Global.SBMove(Key, 0, KeyCS, 0, length);
					SBUtils.__Global.SBMove(Key, length, KeySC, 0, length);
				}
				FInputKeyMaterial1.Key = KeySC;
				FInputKeyMaterial.Key = KeyCS;
			}
			else
			{
				FInputKeyMaterial.Key = Key;
			}

			// For codes 31 to 36 the client-side IV copy and counters are reset together, so stale
			// counter state from earlier keys does not carry over.
			if ((FEncryptionAlgorithmCS == 31) || (FEncryptionAlgorithmCS == 32) || (FEncryptionAlgorithmCS == 33) || (FEncryptionAlgorithmCS == 34) || (FEncryptionAlgorithmCS == 35) || (FEncryptionAlgorithmCS == 36))
			{
				FClientIV = SBUtils.__Global.CloneArray(IV);
				FClientCounterLow = 0;
				FClientCounterHigh = 0;
				FClientCounterSet = false;
			}
			else
			{
				FInputKeyMaterial.IV = IV;
			}
			if (FInputCrypto != null)
			{
				tmp = FInputCrypto;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FInputCrypto = (TElSymmetricCrypto)tmp;
			}
			// The cipher is selected from FSSH2Params.EncryptionAlgorithmCS. A null result leaves
			// no input cipher configured.
			FInputCrypto = SSH2GetSymmetricCrypto(FSSH2Params.EncryptionAlgorithmCS);
			if (FInputCrypto != null)
			{
				FInputCrypto.KeyMaterial = FInputKeyMaterial;
				FInputCrypto.InitializeDecryption();
			}

			if (FEncryptionAlgorithmCS == 35 || FEncryptionAlgorithmCS == 36)
			{
				if (FInputCrypto1 != null)
				{
					tmp = FInputCrypto1;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FInputCrypto1 = (TElSymmetricCrypto)tmp;
				}
				// An extra decryption object is created only for codes 35 and 36, keyed with the
				// second half of Key.
				FInputCrypto1 = SSH2GetChaCha20SymmetricCrypto();
				if (FInputCrypto1 != null)
				{
					FInputCrypto1.KeyMaterial = FInputKeyMaterial1;
					FInputCrypto1.InitializeDecryption();
				}
			}
		}
	}
}
