/*
 * Connects OpenPGP keys to TLS certificate-type handling, using a keyring in FKeyring and a
 * selected key index in FKeyIndex. For the local side, GetDataForRemote scans the keyring for the
 * first public key whose mapped algorithm code matches the key exchange, and stores that index. It
 * then sends either the whole key or only its fingerprint, and GetKeyMaterial, GetPublicKeySize
 * and GetPublicKeyAlgorithm later read the same index. For the peer, ValidateRemoteCert and
 * GetRemoteKeyMaterial accept either a fingerprint looked up in the keyring or serialized key
 * bytes. Validation passes only when an OnKeyValidate handler reports the key valid.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBPGPKeys;
using SBPGPStreams;
using SBSSLCommon;
using SBUtils;
using SBSSLConstants;

namespace SBPGPTLS
{
	public class TElSSLPGPCertificateTypeHandler : TElSSLCertificateTypeHandler
	{
		protected internal TElPGPSSLKeyFindEvent FOnKeyFind;
		protected internal TElPGPSSLKeyValidateEvent FOnKeyValidate;
		protected internal SBPGPKeys.TElPGPKeyring FKeyring;
		/// <summary>
		/// Out-of-range indexes are dropped silently and FKeyIndex stays as it was: with 3 public
		/// keys, 3 or -1 changes nothing. FKeyring must be non-null.
		/// </summary>
		protected internal void FSetKeyIndex(int KeyIndex)
		{
			if (KeyIndex < FKeyring.PublicCount && KeyIndex >= 0)
			{
				FKeyIndex = KeyIndex;
			}
		}
		protected internal override int GetKeyCount()
		{
			int result = FKeyring.PublicCount;
			return result;
		}
		/// <summary>
		/// Assigning the same keyring again does nothing. A new non-empty keyring selects its first
		/// key, while a null or empty one leaves FKeyIndex unchanged.
		/// </summary>
		protected internal void SetKeyring(SBPGPKeys.TElPGPKeyring Value)
		{
			if (!(FKeyring == Value))
			{
				FKeyring = Value;
				if (FKeyring != null && FKeyring.PublicCount > 0)
				{
					FKeyIndex = 0;
				}
			}
		}
		public TElSSLPGPCertificateTypeHandler() : base()
		{
			// -1 means no key is selected until a keyring is assigned or GetDataForRemote finds a
			// match.
			FKeyIndex = -1;
		}
		public override SBSSLConstants.TElSSLCertificateType GetCertificateType()
		{
			SBSSLConstants.TElSSLCertificateType result = SBSSLConstants.TElSSLCertificateType.ctPGP;
			return result;
		}
		/// <summary>
		/// Optional == 0 means Data is a key fingerprint; any other value means Data holds a
		/// serialized public key. Validity starts as svNoKey, so a missing key, a missing
		/// OnKeyValidate handler or a swallowed load error all give false.
		/// </summary>
		public override bool ValidateRemoteCert(byte[] Data, int Optional)
		{
			TElSSLPGPCertificateTypeHandler __self__ = this;
			SBPGPKeys.TElPGPPublicKey Key;
			byte[] FP = null;
			System.IO.MemoryStream Stream = new MemoryStream();
			TSBPGPSignatureValidity Validity;
			try
			{
				Validity = TSBPGPSignatureValidity.svNoKey;
				if (Optional == 0)
				{
					// A null Data becomes an empty fingerprint rather than failing here.
					SBUtils.__Global.SetLength(ref FP, (Data != null) ? Data.Length : 0);
					SBUtils.__Global.SBMove(Data, 0, FP, 0, (Data != null) ? Data.Length : 0);
					Key = FKeyring.FindPublicKeyByFP(FP) as SBPGPKeys.TElPGPPublicKey;
					// OnKeyFind is consulted only when the keyring has no key with this
					// fingerprint.
					if (Key == null && FOnKeyFind != null)
					{
						FOnKeyFind(__self__, FP, ref Key);
					}
					if (Key != null)
					{
						if (FOnKeyValidate != null)
						{
							FOnKeyValidate(__self__, Key, ref Validity);
						}
						else
						{
							Validity = TSBPGPSignatureValidity.svNoKey;
						}
					}
				}
				else
				{
					Stream.Write(Data, 0, (Data != null) ? Data.Length : 0);
					Key = new SBPGPKeys.TElPGPPublicKey();
					// Writing left the position at the end, so without this rewind LoadFromStream
					// would read nothing.
					Stream.Seek(0, System.IO.SeekOrigin.Begin);
					try
					{
						Key.LoadFromStream(Stream);
						if (FOnKeyValidate != null)
						{
							FOnKeyValidate(__self__, Key, ref Validity);
						}
						else
						{
							Validity = TSBPGPSignatureValidity.svNoKey;
						}
					}
					catch (Exception E)
					{
						// When the default handler returns false, the error is swallowed and the
						// result stays false.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self__.InternalObjectID))
						{
							throw;
						}
					}
				}
			}
			finally
			{
				Stream.Close();
			}
			bool result = Validity == TSBPGPSignatureValidity.svValid;
			return result;
		}
		/// <summary>
		/// KeyType 0 means Data is a fingerprint; otherwise it is a serialized key. The outputs
		/// start at -1 and null, so a failed lookup or load shows up in them.
		/// </summary>
		public override void GetRemoteKeyMaterial(byte[] Data, int KeyType, ref int PKType, ref int KeyAlgorithm, ref SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			TElSSLPGPCertificateTypeHandler __self__ = this;
			SBPGPKeys.TElPGPPublicKey Key;
			KeyAlgorithm = unchecked((int)(-1));
			PKType = unchecked((int)(-1));
			KeyMaterial = null;
			System.IO.MemoryStream Stream;
			byte[] FP = null;
			if (KeyType == 0)
			{
				SBUtils.__Global.SetLength(ref FP, (Data != null) ? Data.Length : 0);
				SBUtils.__Global.SBMove(Data, 0, FP, 0, (Data != null) ? Data.Length : 0);
				Key = FKeyring.FindPublicKeyByFP(FP) as SBPGPKeys.TElPGPPublicKey;
				if (Key != null)
				{
					KeyAlgorithm = Key.PublicKeyAlgorithm;
					KeyMaterial = Key.ExportKeyMaterial();
					// OpenPGP RSA identifiers 1 to 3 share one PKType and DSA (17) gets another.
					// Any other algorithm leaves PKType at -1 while KeyAlgorithm and KeyMaterial
					// are still filled.
					switch (Key.PublicKeyAlgorithm)
					{
						case 1:
						case 2:
						case 3:
							PKType = 29697;
							break;
						case 17:
							PKType = 29698;
							break;
					}
				}
			}
			else
			{
				Stream = new MemoryStream();
				try
				{
					Key = new SBPGPKeys.TElPGPPublicKey();
					try
					{
						Stream.Write(Data, 0, (Data != null) ? Data.Length : 0);
						Stream.Seek(0, System.IO.SeekOrigin.Begin);
						Key.LoadFromStream(Stream);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self__.InternalObjectID))
						{
							throw;
						}
						// Returns with the outputs still at -1 and null.
						return;
					}
					KeyAlgorithm = Key.PublicKeyAlgorithm;
					KeyMaterial = Key.ExportKeyMaterial();
					switch (Key.PublicKeyAlgorithm)
					{
						case 1:
						case 2:
						case 3:
							PKType = 29697;
							break;
						case 17:
							PKType = 29698;
							break;
					}
				}
				finally
				{
					Stream.Close();
				}
			}
		}
		/// <summary>
		/// Reads the secret key at the same position as the selected public key, so both lists are
		/// indexed alike.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial GetKeyMaterial()
		{
			SBCustomCrypto.TElKeyMaterial result = null;
			if (FKeyring == null)
			{
				return result;
			}
			if (FKeyIndex >= FKeyring.SecretCount)
			{
				return result;
			}
			result = FKeyring.get_SecretKeys((int)(FKeyIndex)).ExportKeyMaterial(false);
			return result;
		}
		public override int GetPublicKeySize()
		{
			int result = 0;
			if (FKeyring == null)
			{
				return result;
			}
			if (FKeyIndex >= FKeyring.PublicCount)
			{
				return result;
			}
			// Converts bits to whole bytes: 2048 gives 256, 1023 gives 127.
			result = FKeyring[(int)(FKeyIndex)].BitsInKey >> 3;
			return result;
		}
		/// <summary>
		/// Returns the chosen key index, or -1 when there is no keyring or no matching key. Data is
		/// emptied first, so a failed call leaves it empty.
		/// </summary>
		public override int GetDataForRemote(int CipherSuite, SBSSLCommon.TSBKeyExchangeAlgorithm KeyExchange, ref byte[] Data, int Optional)
		{
			int Len;
			System.IO.MemoryStream Stream;
			byte[] FP = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref Data, 0);
			int PubAlg, result;
			if (FKeyring == null)
			{
				result = unchecked((int)(-1));
				return result;
			}
			FKeyIndex = 0;
			// The codes match GetPublicKeyAlgorithm's mapping. kaDHE gives 4, which selects the
			// first key with algorithm 17. 65535 matches no code, so any other key exchange finds
			// nothing.
			PubAlg = 65535;
			switch (KeyExchange)
			{
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA:
					PubAlg = 0;
					break;
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH:
					PubAlg = 6;
					break;
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE:
					PubAlg = 4;
					break;
			}
			// Linear scan from index 0; the first match wins.
			while (FKeyIndex < FKeyring.PublicCount && !(GetPublicKeyAlgorithm() == PubAlg))
			{
				FKeyIndex++;
			}
			if (FKeyIndex == FKeyring.PublicCount)
			{
				// Clears the selection so later calls see no chosen key.
				FKeyIndex = unchecked((int)(-1));
				result = unchecked((int)(-1));
			}
			else
			{
				Stream = new MemoryStream();
				try
				{
					// Mirrors ValidateRemoteCert: 0 sends the full public key, any other value
					// only its fingerprint.
					if (Optional == 0)
					{
						FKeyring[(int)(FKeyIndex)].SaveToStream(Stream, false);
						Len = (int)(Stream.Length);
						Stream.Seek(0, SeekOrigin.Begin);
						SBUtils.__Global.SetLength(ref Data, Len);
						Stream.Read(Data, 0, Len);
					}
					else
					{
						FP = FKeyring[(int)(FKeyIndex)].KeyFP();
						Len = (FP != null) ? FP.Length : 0;
						SBUtils.__Global.SetLength(ref Data, Len);
						SBUtils.__Global.SBMove(FP, 0, Data, 0, Len);
					}
					result = FKeyIndex;
				}
				finally
				{
					Stream.Close();
				}
			}
			return result;
		}
		/// <summary>
		/// FKeyring must be non-null. An index past the end returns 0, the same code as the RSA
		/// family.
		/// </summary>
		public override int GetPublicKeyAlgorithm()
		{
			int result = 0;
			if (FKeyIndex >= FKeyring.PublicCount)
			{
				return result;
			}
			result = FKeyring[(int)(FKeyIndex)].PublicKeyAlgorithm;
			switch (result)
			{
				case 1:
				case 2:
				case 3:
					result = 0;
					break;
				case 17:
					result = 4;
					break;
				default:
					result = 6;
					break;
			}
			return result;
		}
		public SBPGPKeys.TElPGPKeyring Keyring
		{
			get
			{
				return FKeyring;
			}

			set
			{
				TElSSLPGPCertificateTypeHandler __self__ = this;
				// Going through SetKeyring resets the selected key when the keyring changes.
				__self__.SetKeyring(value);
			}
		}
		/// <summary>
		/// Handlers receive the fingerprint and may supply a key through the ref parameter.
		/// </summary>
		public event TElPGPSSLKeyFindEvent OnKeyFind
		{
			add
			{
				FOnKeyFind = Delegate.Combine(FOnKeyFind, value) as TElPGPSSLKeyFindEvent;
			}

			remove
			{
				FOnKeyFind = Delegate.Remove(FOnKeyFind, value) as TElPGPSSLKeyFindEvent;
			}
		}
		public event TElPGPSSLKeyValidateEvent OnKeyValidate
		{
			add
			{
				FOnKeyValidate = Delegate.Combine(FOnKeyValidate, value) as TElPGPSSLKeyValidateEvent;
			}

			remove
			{
				FOnKeyValidate = Delegate.Remove(FOnKeyValidate, value) as TElPGPSSLKeyValidateEvent;
			}
		}
	}
	
	public class TElSSLClientPGPCertificateTypeHandler : TElSSLPGPCertificateTypeHandler
	{
	}
	
	public class TElSSLServerPGPCertificateTypeHandler : TElSSLPGPCertificateTypeHandler
	{
		/// <summary>
		/// Defaults to kdtKey; the code shown here only stores it.
		/// </summary>
		protected TSBPGPKeyDescriptorType FKeyDescriptorType;
		public TElSSLServerPGPCertificateTypeHandler() : base()
		{
			FKeyDescriptorType = TSBPGPKeyDescriptorType.kdtKey;
		}
		public TSBPGPKeyDescriptorType KeyDescriptorType
		{
			get
			{
				return FKeyDescriptorType;
			}

			set
			{
				FKeyDescriptorType = value;
			}
		}
	}
}
