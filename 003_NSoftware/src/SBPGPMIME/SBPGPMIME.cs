using System;
using System.IO;

using SBMIME;
using SBPGP;
using SBPGPConstants;
using SBPGPKeys;
using SBPGPStreams;
using SBStringList;

namespace SBSimpleMIME
{
	/// <summary>
	/// PGP/MIME settings of TElSimplePGPMIMEMessage; the message copies them into its part
	/// handler on every assembly. The algorithm defaults are the OpenPGP writer's, the hash is
	/// SHA-256 so that a micalg can be named for multipart/signed.
	/// </summary>
	public class TElSimplePGPMIMEOptions : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FSignMessage;
		protected internal bool FEncryptMessage;
		protected internal bool FCompressMessage;
		protected internal bool FIgnoreHeaderRecipients;
		protected internal bool FIgnoreHeaderSigners;
		protected internal int FCompressionAlgorithm;
		protected internal int FHashAlgorithm;
		protected internal int FSymmetricKeyAlgorithm;
		protected internal bool FUseNewFeatures;
		protected internal bool FUseOldPackets;
		protected internal SBPGP.TSBPGPEncryptionType FEncryptionType;
		protected internal TElStringList FPassphrases;
		protected internal TElStringList FArmorHeaders;
		protected internal TSBPGPProtectionType FProtection;

		public TElSimplePGPMIMEOptions()
		{
			FCompressionAlgorithm = 1;
			FHashAlgorithm = 8;
			FSymmetricKeyAlgorithm = 3;
			FUseNewFeatures = true;
			FUseOldPackets = false;
			FEncryptionType = SBPGP.TSBPGPEncryptionType.etPublicKey;
			FPassphrases = new TElStringList();
			FArmorHeaders = new TElStringList();
			FProtection = TSBPGPProtectionType.ptNormal;
		}

		/// <summary>
		/// Copies every setting; the string lists are copied item by item, so both objects keep
		/// their own lists.
		/// </summary>
		public void Assign(TElSimplePGPMIMEOptions Source)
		{
			FSignMessage = Source.FSignMessage;
			FEncryptMessage = Source.FEncryptMessage;
			FCompressMessage = Source.FCompressMessage;
			FIgnoreHeaderRecipients = Source.FIgnoreHeaderRecipients;
			FIgnoreHeaderSigners = Source.FIgnoreHeaderSigners;
			FCompressionAlgorithm = Source.FCompressionAlgorithm;
			FHashAlgorithm = Source.FHashAlgorithm;
			FSymmetricKeyAlgorithm = Source.FSymmetricKeyAlgorithm;
			FUseNewFeatures = Source.FUseNewFeatures;
			FUseOldPackets = Source.FUseOldPackets;
			FEncryptionType = Source.FEncryptionType;
			FProtection = Source.FProtection;
			FPassphrases.Clear();
			for (int i = 0; i < Source.FPassphrases.Count; i++)
				FPassphrases.Add(Source.FPassphrases[i]);
			FArmorHeaders.Clear();
			for (int i = 0; i < Source.FArmorHeaders.Count; i++)
				FArmorHeaders.Add(Source.FArmorHeaders[i]);
		}

		public override void Destroy()
		{
			object __temp_object = FPassphrases;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			FPassphrases = (TElStringList)__temp_object;
			__temp_object = FArmorHeaders;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			FArmorHeaders = (TElStringList)__temp_object;
			base.Destroy();
		}

		public bool SignMessage { get { return FSignMessage; } set { FSignMessage = value; } }
		public bool EncryptMessage { get { return FEncryptMessage; } set { FEncryptMessage = value; } }
		public bool CompressMessage { get { return FCompressMessage; } set { FCompressMessage = value; } }
		public bool IgnoreHeaderRecipients { get { return FIgnoreHeaderRecipients; } set { FIgnoreHeaderRecipients = value; } }
		public bool IgnoreHeaderSigners { get { return FIgnoreHeaderSigners; } set { FIgnoreHeaderSigners = value; } }
		public int CompressionAlgorithm { get { return FCompressionAlgorithm; } set { FCompressionAlgorithm = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int SymmetricKeyAlgorithm { get { return FSymmetricKeyAlgorithm; } set { FSymmetricKeyAlgorithm = value; } }
		public bool UseNewFeatures { get { return FUseNewFeatures; } set { FUseNewFeatures = value; } }
		public bool UseOldPackets { get { return FUseOldPackets; } set { FUseOldPackets = value; } }
		public SBPGP.TSBPGPEncryptionType EncryptionType { get { return FEncryptionType; } set { FEncryptionType = value; } }
		public TElStringList Passphrases { get { return FPassphrases; } }
		public TElStringList ArmorHeaders { get { return FArmorHeaders; } }
		public TSBPGPProtectionType Protection { get { return FProtection; } set { FProtection = value; } }
	}
}

namespace SBPGPMIME
{
	/// <summary>
	/// RFC 3156 part handler for assembly: the part it is attached to is written as
	/// multipart/signed (protocol application/pgp-signature, detached armored signature over the
	/// inner entity), multipart/encrypted (protocol application/pgp-encrypted, version part and
	/// armored OpenPGP message), or, signed and encrypted, multipart/encrypted whose OpenPGP
	/// message is both signed and encrypted (RFC 3156 6.2). The OpenPGP work is done by TElPGPWriter.
	/// Parsing of PGP/MIME parts is not written; the handler is not registered for parsing.
	/// </summary>
	public class TElMessagePartHandlerPGPMime : TElMessagePartHandler
	{
		protected internal TElPGPKeyring FEncryptingKeys;
		protected internal TElPGPKeyring FSigningKeys;
		protected internal bool FIgnoreHeaderRecipients;
		protected internal bool FIgnoreHeaderSigners;
		protected internal int FCompressionAlgorithm = 1;
		protected internal int FHashAlgorithm = 8;
		protected internal int FSymmetricKeyAlgorithm = 3;
		protected internal bool FUseNewFeatures = true;
		protected internal bool FUseOldPackets;
		protected internal SBPGP.TSBPGPEncryptionType FEncryptionType = SBPGP.TSBPGPEncryptionType.etPublicKey;
		protected internal TElStringList FPassphrases;
		protected internal TElStringList FArmorHeaders;
		protected internal TSBPGPProtectionType FProtection = TSBPGPProtectionType.ptNormal;
		protected internal TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		protected internal TSBPGPKeyNotFoundEvent FOnEncryptingKeyNotFound;
		protected internal TSBPGPKeyNotFoundEvent FOnSigningKeyNotFound;
		protected internal bool FSign;
		protected internal bool FEncrypt;
		protected internal bool FCompress;

		// pmt* kind of the assembly under way (0 when none), its boundary, the keys chosen for it
		// and whether the part header is being written as the outer header.
		protected internal int fMessageType;
		protected internal string fBoundary;
		protected internal TElPGPKeyring fUsedEncryptingKeys;
		protected internal TElPGPKeyring fUsedSigningKeys;
		protected internal bool fHideContentFields;
		protected internal bool fContentTypeHandled;

		public TElMessagePartHandlerPGPMime(object aParams) : base(aParams)
		{
		}

		/// <summary>micalg value (RFC 3156 5) of an OpenPGP hash algorithm id; "" for one without a name.</summary>
		public static string GetMicalg(int HashAlgorithm)
		{
			switch (HashAlgorithm)
			{
				case 1: return "pgp-md5";
				case 2: return "pgp-sha1";
				case 3: return "pgp-ripemd160";
				case 8: return "pgp-sha256";
				case 9: return "pgp-sha384";
				case 10: return "pgp-sha512";
				case 11: return "pgp-sha224";
				default: return "";
			}
		}

		/// <summary>
		/// The Content-Type field of the outer entity for the current kind of assembly.
		/// </summary>
		protected internal string GetOuterContentType()
		{
			if (fMessageType == __Global.pmtSigned)
				return string.Format("Content-Type: multipart/signed; micalg={0};\r\n\tprotocol=\"application/pgp-signature\";\r\n\tboundary=\"{1}\"\r\n", GetMicalg(FHashAlgorithm), fBoundary);
			return string.Format("Content-Type: multipart/encrypted;\r\n\tprotocol=\"application/pgp-encrypted\";\r\n\tboundary=\"{0}\"\r\n", fBoundary);
		}

		protected internal static void WriteText(Stream Dest, string S)
		{
			SBMIMEStream.__Global.WriteStringToStream(SBUtils.__Global.BytesOfString(S), Dest, 0L, -1L);
		}

		protected internal static bool UserIDsMatch(TElPGPPublicKey Key, string Address)
		{
			if (Key == null)
				return false;
			for (int i = 0; i < Key.UserIDCount; i++)
			{
				string name = Key.get_UserIDs(i).Name;
				if (name == null)
					continue;
				name = name.ToLowerInvariant();
				if (name == Address || name.Contains("<" + Address + ">"))
					return true;
			}
			return false;
		}

		protected internal TElMailAddressList GetAddresses(string FieldName)
		{
			TElMessageHeader header = fElMessagePart.Header;
			TElMailAddressList lst = header.GetMailAddressList(FieldName, 0);
			if (lst == null)
			{
				TElMessageHeaderField fld = header.GetField(FieldName, 0);
				if (fld == null)
					return null;
				lst = new TElMailAddressList();
				lst.Parse(fld.Body);
				header.DeleteField(FieldName, 0);
				lst.FieldName = FieldName;
				header.AddMailAddressList(lst);
			}
			return lst;
		}

		/// <summary>
		/// Public keys of the To, Cc and Bcc recipients found in EncryptingKeys by the address in
		/// their user IDs (all keys with IgnoreHeaderRecipients or without a public-key
		/// encryption). A recipient without a key goes to OnEncryptingKeyNotFound; unless it is
		/// excluded there, the assembly fails.
		/// </summary>
		protected internal TElPGPKeyring SelectEncryptingKeys()
		{
			TElPGPKeyring result = new TElPGPKeyring();
			if (FEncryptingKeys == null)
				return result;
			if (FIgnoreHeaderRecipients || FEncryptionType == SBPGP.TSBPGPEncryptionType.etPassphrase)
			{
				for (int i = 0; i < FEncryptingKeys.PublicCount; i++)
					result.AddPublicKey(FEncryptingKeys.GetPublicKeys(i));
				return result;
			}
			string[] fields = new string[] { "To", "Cc", "Bcc" };
			foreach (string fieldName in fields)
			{
				TElMailAddressList lst = GetAddresses(fieldName);
				if (lst == null)
					continue;
				for (int j = 0; j < lst.TotalCount; j++)
				{
					TElMailAddress addr = lst.GetAddressFromAll(j);
					if (addr == null || !addr.IsAddress())
						continue;
					string mail = addr.Address.ToLowerInvariant();
					bool found = false;
					for (int i = 0; i < FEncryptingKeys.PublicCount; i++)
					{
						if (UserIDsMatch(FEncryptingKeys.GetPublicKeys(i), mail))
						{
							result.AddPublicKey(FEncryptingKeys.GetPublicKeys(i));
							found = true;
						}
					}
					if (!found)
					{
						bool exclude = false;
						if (FOnEncryptingKeyNotFound != null)
							FOnEncryptingKeyNotFound(this, addr, ref exclude);
						if (!exclude)
							throw new EElPGPMIMEException(__Global.pmeRecipientKeyNotFound, "No encrypting key found for {0}", addr.Address);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Secret keys of the sender (first From address) found in SigningKeys (all secret keys
		/// with IgnoreHeaderSigners). A sender without a key goes to OnSigningKeyNotFound; unless
		/// excluded there, the assembly fails.
		/// </summary>
		protected internal TElPGPKeyring SelectSigningKeys()
		{
			TElPGPKeyring result = new TElPGPKeyring();
			if (FSigningKeys == null)
				return result;
			TElMailAddress addr = null;
			if (!FIgnoreHeaderSigners)
			{
				TElMailAddressList lst = GetAddresses("From");
				if (lst != null)
					addr = lst.GetAddressFromAll(0);
			}
			if (addr == null || !addr.IsAddress())
			{
				for (int i = 0; i < FSigningKeys.SecretCount; i++)
					result.AddSecretKey(FSigningKeys.GetSecretKeys(i));
				return result;
			}
			string mail = addr.Address.ToLowerInvariant();
			for (int i = 0; i < FSigningKeys.SecretCount; i++)
			{
				if (UserIDsMatch(FSigningKeys.GetSecretKeys(i).PublicKey, mail))
					result.AddSecretKey(FSigningKeys.GetSecretKeys(i));
			}
			if (result.SecretCount == 0)
			{
				bool exclude = false;
				if (FOnSigningKeyNotFound != null)
					FOnSigningKeyNotFound(this, addr, ref exclude);
				if (!exclude)
					throw new EElPGPMIMEException(__Global.pmeSenderKeyNotFound, "No signing key found for {0}", addr.Address);
			}
			return result;
		}

		protected internal TElPGPWriter CreateWriter()
		{
			TElPGPWriter w = new TElPGPWriter();
			w.Armor = true;
			w.EncryptingKeys = fUsedEncryptingKeys;
			w.SigningKeys = fUsedSigningKeys;
			w.Compress = FCompress;
			w.CompressionAlgorithm = FCompressionAlgorithm;
			w.HashAlgorithm = FHashAlgorithm;
			w.SymmetricKeyAlgorithm = FSymmetricKeyAlgorithm;
			w.UseNewFeatures = FUseNewFeatures;
			w.UseOldPackets = FUseOldPackets;
			w.EncryptionType = FEncryptionType;
			w.Protection = FProtection;
			if (FPassphrases != null)
				for (int i = 0; i < FPassphrases.Count; i++)
					w.Passphrases.Add(FPassphrases[i]);
			if (FArmorHeaders != null)
				for (int i = 0; i < FArmorHeaders.Count; i++)
					w.ArmorHeaders.Add(FArmorHeaders[i]);
			if (FOnKeyPassphrase != null)
				w.OnKeyPassphrase += FOnKeyPassphrase;
			return w;
		}

		protected internal void ReleaseResources()
		{
			fMessageType = 0;
			fHideContentFields = false;
			fBoundary = null;
			object __temp_object = fUsedEncryptingKeys;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			fUsedEncryptingKeys = (TElPGPKeyring)__temp_object;
			__temp_object = fUsedSigningKeys;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			fUsedSigningKeys = (TElPGPKeyring)__temp_object;
		}

		/// <summary>
		/// Replaces the assembled inner entity in Stream (its content fields and body) by the
		/// outer header and the RFC 3156 multipart built around it.
		/// </summary>
		protected internal void AssemblePGPMime(Stream Stream, string Charset, TElHeaderEncoding Encoding)
		{
			MemoryStream inner = new MemoryStream();
			SBStreams.__Global.CopyStream(Stream, inner, 0L, SBStreams.__Global.StreamSize(Stream), false);
			MemoryStream pgp = new MemoryStream();
			TElPGPWriter w = CreateWriter();
			try
			{
				inner.Position = 0L;
				if (fMessageType == __Global.pmtSigned)
					w.Sign(inner, pgp, true);
				else if (fMessageType == __Global.pmtEncrypted)
					w.Encrypt(inner, pgp);
				else
					w.EncryptAndSign(inner, pgp);
			}
			finally
			{
				object __temp_object = w;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
			}
			byte[] hdr = null;
			fHideContentFields = true;
			int err = fElMessagePart.Header.Assemble(ref hdr, Charset, Encoding, this);
			fHideContentFields = false;
			if (err != 0 && err != 1)
				throw new EElPGPMIMEException(__Global.pmeUnknown, err, "Failed to assemble the original part header");
			MemoryStream dest = new MemoryStream();
			SBMIMEStream.__Global.WriteStringToStream(hdr, dest, 0L, -1L);
			WriteText(dest, "\r\n");
			string prefix = fElMessagePart.ParentMessage.MIMEPrefix;
			WriteText(dest, SBStrUtils.__Global.StringIsEmpty(prefix) ? "This is an OpenPGP/MIME message (RFC 3156)" : prefix);
			WriteText(dest, "\r\n\r\n--" + fBoundary + "\r\n");
			if (fMessageType == __Global.pmtSigned)
			{
				SBStreams.__Global.CopyStream(inner, dest, 0L, inner.Length, false);
				WriteText(dest, "\r\n--" + fBoundary + "\r\n");
				WriteText(dest, "Content-Type: application/pgp-signature; name=\"signature.asc\"\r\nContent-Description: OpenPGP digital signature\r\nContent-Disposition: attachment; filename=\"signature.asc\"\r\n\r\n");
			}
			else
			{
				WriteText(dest, "Content-Type: application/pgp-encrypted\r\nContent-Description: PGP/MIME version identification\r\n\r\nVersion: 1\r\n\r\n--" + fBoundary + "\r\n");
				WriteText(dest, "Content-Type: application/octet-stream; name=\"encrypted.asc\"\r\nContent-Description: OpenPGP encrypted message\r\nContent-Disposition: inline; filename=\"encrypted.asc\"\r\n\r\n");
			}
			SBStreams.__Global.CopyStream(pgp, dest, 0L, pgp.Length, false);
			WriteText(dest, "\r\n--" + fBoundary + "--\r\n");
			SBStreams.__Global.StreamClear(Stream);
			SBStreams.__Global.CopyStream(dest, Stream, 0L, dest.Length, false);
		}

		protected internal override int OnAssemble(SBMIMEStream.TAnsiStringMIMEStream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, TElOnAssembleState State, int Item, string sBoundary, ref bool bIsHandled, ref bool bStopAssemble)
		{
			bIsHandled = false;
			if (bStopAssemble)
			{
				if (State == TElOnAssembleState.astAfter)
					ReleaseResources();
				return 0;
			}
			if (State != TElOnAssembleState.astBefore && fMessageType == 0)
				return 0;
			switch (State)
			{
				case TElOnAssembleState.astBefore:
					ReleaseResources();
					if ((!FSign && !FEncrypt) || fElMessagePart.ParentMessage == null)
						return 0;
					if (FSign && FEncrypt)
						fMessageType = __Global.pmtSignedEncrypted;
					else if (FSign)
						fMessageType = __Global.pmtSigned;
					else
						fMessageType = __Global.pmtEncrypted;
					if (FEncrypt)
					{
						fUsedEncryptingKeys = SelectEncryptingKeys();
						if (fUsedEncryptingKeys.PublicCount == 0 && FEncryptionType == SBPGP.TSBPGPEncryptionType.etPublicKey)
							throw new EElPGPMIMEException(__Global.pmeNoRecipients, "No recipient keys");
					}
					if (FSign)
					{
						fUsedSigningKeys = SelectSigningKeys();
						if (fUsedSigningKeys.SecretCount == 0)
							throw new EElPGPMIMEException(__Global.pmeNoSigners, "No signing keys");
					}
					fBoundary = TElMultiPartList.MetaClass.Instance.GenerateBoundary();
					break;
				case TElOnAssembleState.astAfter:
					try
					{
						AssemblePGPMime(Destination, Charset, HeaderEncoding);
					}
					finally
					{
						ReleaseResources();
					}
					break;
				case TElOnAssembleState.astAddressFieldBefore:
					// Address fields belong to the outer header only.
					if (!fHideContentFields)
						bIsHandled = true;
					break;
				case TElOnAssembleState.astHeaderFieldsBefore:
					fContentTypeHandled = false;
					break;
				case TElOnAssembleState.astHeaderFieldItem:
					{
						TElMessageHeaderField fld = fElMessagePart.Header.GetField(Item);
						if (fld == null)
							break;
						bool contentField = fld.Name != null && fld.Name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
						if (fHideContentFields)
						{
							// Outer header: the part's own content fields give way to the multipart type.
							if (SBMIME.__Global.WideSameText(fld.Name, "Content-Type"))
							{
								bIsHandled = true;
								fContentTypeHandled = true;
								WriteText(Destination, GetOuterContentType());
							}
							else if (contentField)
								bIsHandled = true;
						}
						else
						{
							// Inner entity: its content fields only.
							bIsHandled = !contentField;
						}
					}
					break;
				case TElOnAssembleState.astHeaderFieldsAfter:
					if (fHideContentFields && !fContentTypeHandled)
					{
						fContentTypeHandled = true;
						WriteText(Destination, GetOuterContentType());
					}
					break;
			}
			return 0;
		}

		public TElPGPKeyring EncryptingKeys { get { return FEncryptingKeys; } set { FEncryptingKeys = value; } }
		public TElPGPKeyring SigningKeys { get { return FSigningKeys; } set { FSigningKeys = value; } }
		public bool IgnoreHeaderRecipients { get { return FIgnoreHeaderRecipients; } set { FIgnoreHeaderRecipients = value; } }
		public bool IgnoreHeaderSigners { get { return FIgnoreHeaderSigners; } set { FIgnoreHeaderSigners = value; } }
		public int CompressionAlgorithm { get { return FCompressionAlgorithm; } set { FCompressionAlgorithm = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int SymmetricKeyAlgorithm { get { return FSymmetricKeyAlgorithm; } set { FSymmetricKeyAlgorithm = value; } }
		public bool UseNewFeatures { get { return FUseNewFeatures; } set { FUseNewFeatures = value; } }
		public bool UseOldPackets { get { return FUseOldPackets; } set { FUseOldPackets = value; } }
		public SBPGP.TSBPGPEncryptionType EncryptionType { get { return FEncryptionType; } set { FEncryptionType = value; } }
		public TElStringList Passphrases { get { return FPassphrases; } set { FPassphrases = value; } }
		public TElStringList ArmorHeaders { get { return FArmorHeaders; } set { FArmorHeaders = value; } }
		public TSBPGPProtectionType Protection { get { return FProtection; } set { FProtection = value; } }
		public bool Sign { get { return FSign; } set { FSign = value; } }
		public bool Encrypt { get { return FEncrypt; } set { FEncrypt = value; } }
		public bool Compress { get { return FCompress; } set { FCompress = value; } }
		public TSBPGPKeyPassphraseEvent OnKeyPassphrase { get { return FOnKeyPassphrase; } set { FOnKeyPassphrase = value; } }
		public TSBPGPKeyNotFoundEvent OnEncryptingKeyNotFound { get { return FOnEncryptingKeyNotFound; } set { FOnEncryptingKeyNotFound = value; } }
		public TSBPGPKeyNotFoundEvent OnSigningKeyNotFound { get { return FOnSigningKeyNotFound; } set { FOnSigningKeyNotFound = value; } }
	}

	/// <summary>
	/// Handler type for application/pgp-keys parts (RFC 3156 7). Only its type is used
	/// (Initialize); reading keys out of such a part is not written.
	/// </summary>
	public class TElMessagePartHandlerPGPKeys : TElMessagePartHandler
	{
		public TElMessagePartHandlerPGPKeys(object aParams) : base(aParams)
		{
		}
	}
}
