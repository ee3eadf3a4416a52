/*
 * Turns a mail-message model into a MIME message and writes it to a stream, a file or a byte
 * array, with optional S/MIME signing and encryption. Write checks the inputs and creates a
 * TElMessage. It then runs SetupStructure, SetupSecurity and SetupHeader in that order, calling
 * this.a with a stage name between steps. It assembles the output and copies the generated Date,
 * Message-ID and X-Mailer values back into the model through UpdateMessageInfo. The signing and
 * encryption certificate storages are made by SetupSecurity and kept in fields only for the length
 * of one Write, which hands them to sbx200jo.a in its finally block. The public properties call
 * paired getter and setter methods, some of which check ranges or copy into collections the writer
 * already holds.
 */
using SBConstants;
using SBUtils;
using SBPEM;
using System;
using SBX509;
using SBMIME;
using SBCustomCertStorage;
using SBSMIMECore;
using System.IO;
using SBSymmetricCrypto;
using SBStringList;
/// <summary>
/// Holds the message model and the writer settings; each call to Write builds a fresh TElMessage
/// from them, so settings can change between writes.
/// </summary>
public class sbx200cw : sbx200kg
{
	/// <summary>
	/// Set only when the constructor's owner is an sbx200cv; otherwise it stays null.
	/// </summary>
	protected sbx200cv ownerComponent;
	/// <summary>
	/// Together with headerEncoding and textEncoding, this holds a code from 0 to 3, as enforced by
	/// the setters; Write passes it through sbx200me before assembling.
	/// </summary>
	protected int attachEncoding;
	protected string charset;
	protected sbx200u encryptionCertificates;
	protected sbx200ab externalCrypto;
	protected int headerEncoding;
	protected bool includeSigningCertificate;
	protected sbx200ch message;
	protected string mailer;
	protected string profile;
	protected sbx200cx securitySettings;
	protected sbx200w signingCertificate;
	protected sbx200u signingChain;
	protected string tempPath;
	protected int textEncoding;
	/// <summary>
	/// These two storages are non-null only while a Write is running: SetupSecurity creates them
	/// and Write's finally block hands them to sbx200jo.a.
	/// </summary>
	protected SBCustomCertStorage.TElMemoryCertStorage encryptionCertStorage;
	protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
	/// <summary>
	/// Used only in test mode. It is never reset, so boundary numbers keep rising across writes
	/// made by the same instance.
	/// </summary>
	protected int boundaryCounter;
	protected bool testMode;
	/// <summary>
	/// Test mode makes boundaries predictable. The counter is incremented before use, so the first
	/// boundary ends in sbx200jo.a(1), the next in sbx200jo.a(2), and so on. Outside test mode the
	/// value comes from sbx200jo.i.
	/// </summary>
	protected string NextBoundary()
	{
		string result;
		if (testMode)
		{
			boundaryCounter++;
			result = "---=_Test_Boundary_" + sbx200jo.a(boundaryCounter);
		}
		else
			result = sbx200jo.i();
		return result;
	}
	protected int GetEncryptionKeyBits()
	{
		int keyLength = 0;
		int blockLength = 0;
		int bits;
		int algorithm;
		SBSymmetricCrypto.TElSymmetricCryptoFactory factory;
		// A non-zero explicit key size always wins, even when it differs from the algorithm's
		// default.
		if (securitySettings.BitsInKey != 0)
		{
			bits = securitySettings.BitsInKey;
			return bits;
		}
		algorithm = sbx200kj.g(securitySettings.EncryptionAlgorithm);
		factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
		try
		{
			// The factory reports the key length in bytes, so the result is scaled to bits: a
			// 32-byte default key gives 256.
			factory.GetDefaultKeyAndBlockLengths(algorithm, ref keyLength, ref blockLength);
			bits = keyLength * 8;
		}
		finally
		{
			// The factory is handed to sbx200jo.a even when the length lookup throws.
			object tmp_0_1 = factory;
			sbx200jo.a(ref tmp_0_1);
			factory = (TElSymmetricCryptoFactory)tmp_0_1;
		}
		return bits;
	}
	/// <summary>
	/// Converts the hash name to an integer code through sbx200kj.e, then maps 11 specific codes to
	/// lowercase SHA-3 and BLAKE2 micalg names. Any other code returns the caller's string exactly
	/// as given, with no change of case.
	/// </summary>
	protected string GetMicalgName(string hashAlgorithm)
	{
		string result;
		int algorithm = sbx200kj.e(hashAlgorithm);
		switch (algorithm)
		{
		case 28944:
		{
			result = "sha3-384";
			break;
		}
		case 28945:
		{
			result = "sha3-512";
			break;
		}
		case 28946:
		{
			result = "sha3-256";
			break;
		}
		case 28947:
		{
			result = "blake2s-128";
			break;
		}
		case 28948:
		{
			result = "blake2s-160";
			break;
		}
		case 28949:
		{
			result = "blake2s-224";
			break;
		}
		case 28950:
		{
			result = "blake2s-256";
			break;
		}
		case 28951:
		{
			result = "blake2b-160";
			break;
		}
		case 28952:
		{
			result = "blake2b-256";
			break;
		}
		case 28953:
		{
			result = "blake2b-384";
			break;
		}
		case 28954:
		{
			result = "blake2b-512";
			break;
		}
		default:
		{
			result = hashAlgorithm;
			break;
		}
		}
		return result;
	}
	/// <summary>
	/// Must run after SetupStructure, because the X-Mailer field and the extra headers are written
	/// onto whatever msg.MainPart is at the time of the call. Each CopyAddresses call replaces the
	/// contents of the target list.
	/// </summary>
	protected void SetupHeader(SBMIME.TElMessage msg)
	{
		if (message.SenderAddress != null && !message.SenderAddress.e())
			msg.Sender.AddAddress(message.SenderAddress.DisplayName, message.SenderAddress.Address);
		this.CopyAddresses(message.FromAddresses, msg.From);
		this.CopyAddresses(message.SendToAddresses, msg.To_);
		this.CopyAddresses(message.CcAddresses, msg.CC);
		this.CopyAddresses(message.BccAddresses, msg.BCC);
		this.CopyAddresses(message.ReplyToAddresses, msg.ReplyTo);
		if (!sbx200jo.y(message.Comments))
			msg.SetComments(message.Comments);
		sbx200h4 header;
		int index;
		// A date that was set explicitly is parsed through sbx200jo.w. Otherwise the Date field
		// gets the current local time as an RFC 822 string, so every assembled message carries a
		// Date.
		string date = message.Date;
		if (message.DateSet && !sbx200jo.y(date))
			msg.SetDate(sbx200jo.w(date));
		else
			msg.get_HeaderFields("Date").Value = SBUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBUtils.__Global.DateTimeNow());
		if (message.DeliveryReceipt)
			msg.RequestDeliveryReceipt = true;
		if (message.IDSet && !sbx200jo.y(message.ID))
			msg.MessageID = message.ID;
		if (!sbx200jo.y(message.InReplyTo))
			msg.SetInReplyTo(message.InReplyTo);
		if (!sbx200jo.y(message.Keywords))
			msg.SetKeywords(message.Keywords);
		if (!sbx200jo.y(this.mailer))
			msg.MainPart.SetFieldValue("X-Mailer", this.mailer, true);
		// Priority is always assigned, even when the model leaves it at its default, after
		// conversion by sbx200me.a.
		msg.Priority = sbx200me.a(message.Priority);
		if (message.ReadReceipt)
			msg.RequestReadReceipt = true;
		if (!sbx200jo.y(message.References))
			msg.SetReferences(message.References);
		if (!sbx200jo.y(message.ReturnPath))
			msg.SetReturnPath(message.ReturnPath);
		if (!sbx200jo.y(message.Subject))
			msg.SetSubject(message.Subject);
		// Extra headers are added in list order after the standard fields have been set.
		if (message.OtherHeaders != null)
		{
			int lastIndex = message.OtherHeaders.Count - 1;
			for (index = 0; index <= lastIndex; ++index)
			{
				header = message.OtherHeaders.a(index);
				msg.MainPart.Header.AddField(header.Name, header.Value, false);
			}
		}
	}
	/// <summary>
	/// A null source or a null target leaves the target unchanged, without clearing it. An empty
	/// source leaves the target cleared. An address without a group name is added directly.
	/// Addresses with a group name are collected into one group per name, matched without regard to
	/// case, and each group is added to the target when its name first appears. For example, "Team"
	/// followed by "team" yields one group named "Team" holding both addresses.
	/// </summary>
	protected void CopyAddresses(sbx200cs source, SBMIME.TElMailAddressList target)
	{
		if (source == null || target == null)
			return;
		target.Clear();
		if (source.Count == 0)
			return;
		int index;
		int groupIndex;
		SBStringList.TElStringList groups;
		// This list is only a name-to-group lookup used during this call; the groups themselves
		// are attached to the target through AddGroup.
		groups = new SBStringList.TElStringList();
		try
		{
			groups.CaseSensitive = false;
			sbx200cu address;
			SBMIME.TElMailAddressGroup group;
			int lastIndex = source.Count - 1;
			for (index = 0; index <= lastIndex; ++index)
			{
				address = source[index];
				if (sbx200jo.y(address.GroupName))
				{
					target.AddAddress(address.DisplayName, address.Address);
				}
				else
				{
					groupIndex = groups.IndexOf(address.GroupName);
					if (groupIndex >= 0)
						group = groups.get_Objects(groupIndex) as SBMIME.TElMailAddressGroup;
					else
					{
						group = new SBMIME.TElMailAddressGroup();
						group.Name = address.GroupName;
						target.AddGroup(group, false);
						groups.AddObject(group.Name, group);
					}

					group.AddAddress(address.DisplayName, address.Address);
				}
			}

		}
		finally
		{
			// The lookup list is handed to sbx200jo.a on both normal and exceptional exit.
			object tmp_27_1 = groups;
			sbx200jo.a(ref tmp_27_1);
			groups = (TElStringList)tmp_27_1;
		}
		return;
	}
	/// <summary>
	/// Builds a standalone attachment part whose disposition is always "attachment". A null Data
	/// array is stored with length 0.
	/// </summary>
	protected void SetupAttachmentPart(sbx200id attachment, SBMIME.TElMessagePart part)
	{
		part.SetData(attachment.Data, 0, (attachment.Data != null) ? (((System.Array)attachment.Data).Length) : (0));
		if (!sbx200jo.y(attachment.ID))
			part.SetContentID(attachment.ID, false);
		if (!sbx200jo.y(attachment.Description))
			part.SetContentDescription(attachment.Description, false);
		// With no content type, the part is typed "application". The subtype defaults to
		// octet-stream when it too is empty.
		if (sbx200jo.y(attachment.ContentType))
		{
			part.SetContentType("application", false);
			if (sbx200jo.y(attachment.ContentSubtype))
				part.SetContentSubtype("octet-stream", false);
			else
				part.SetContentSubtype(attachment.ContentSubtype, false);
		}
		else
		{
			// With an explicit type, the subtype is passed through as given, even if it is empty,
			// so the octet-stream default does not apply on this branch.
			part.SetContentType(attachment.ContentType, false);
			part.SetContentSubtype(attachment.ContentSubtype, false);
		}
		this.SetupContentDisposition(attachment, false, part);
	}
	/// <summary>
	/// Sets the disposition type, then rebuilds the field's parameters from the attachment alone.
	/// If the field cannot be found afterwards, no parameters are written.
	/// </summary>
	protected void SetupContentDisposition(sbx200id attachment, bool inline, SBMIME.TElMessagePart part)
	{
		if (inline)
			part.SetContentDisposition("inline", true);
		else
			part.SetContentDisposition("attachment", true);
		SBMIME.TElMessageHeaderField field;
		field = part.Header.GetField("Content-Disposition", 0);
		if (field == null)
			return;
		// Clearing first means the field ends up with exactly the parameters added below, in this
		// order: filename, the three dates, then size.
		field.ClearParams();
		if (!sbx200jo.y(attachment.Filename))
			field.AddParam("filename", attachment.Filename);
		// Each date is written as an RFC 822 universal-time string, and only when sbx200jo.e
		// returns false for it.
		if (!sbx200jo.e(attachment.CreationDateTime))
			field.AddParam("creation-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.CreationDateTime));
		if (!sbx200jo.e(attachment.ModificationDateTime))
			field.AddParam("modification-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.ModificationDateTime));
		if (!sbx200jo.e(attachment.ReadDateTime))
			field.AddParam("read-date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.ReadDateTime));
		// A negative Size leaves out the size parameter; a Size of 0 still writes one.
		if (attachment.Size >= 0L)
			field.AddParam("size", sbx200jo.a(attachment.Size));
	}
	/// <summary>
	/// Does nothing unless signing or encryption is requested. One S/MIME handler carries both jobs
	/// and is attached to the root part that SetupStructure installed, so SetupStructure must run
	/// before this method.
	/// </summary>
	protected void SetupSecurity(SBMIME.TElMessage msg)
	{
		if (!securitySettings.Sign && !securitySettings.Encrypt)
			return;
		SBSMIMECore.TElMessagePartHandlerSMime smimeHandler;
		smimeHandler = new SBSMIMECore.TElMessagePartHandlerSMime(null);
		if (securitySettings.Sign)
		{
			smimeHandler.EncoderSigned = true;
			// The clear format is used only when SignatureFormat is 0; any other value turns it
			// off.
			smimeHandler.EncoderSignOnlyClearFormat = securitySettings.SignatureFormat == 0;
			smimeHandler.EncoderMicalg = GetMicalgName(securitySettings.HashAlgorithm);
			smimeHandler.EncoderSignBeforeCrypt = securitySettings.SignBeforeEncrypt;
			smimeHandler.EncoderSignTime = SBUtils.__Global.DateTimeClone(securitySettings.ClaimedSigningDateTime);
			smimeHandler.EncoderSignRootHeader = securitySettings.SignMessageHeader;
			smimeHandler.EncoderIgnoreCertAddress = true;
			// A new storage is created on every call and kept in a field so that Write can hand it
			// to sbx200jo.a after assembly.
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			signingCertStorage.Add(signingCertificate.NativeCertificate as SBX509.TElX509Certificate, true);
			smimeHandler.EncoderIncludeCertificate = includeSigningCertificate;
			// A non-empty chain forces both the signer's certificate and its issuers into the
			// signature, overriding includeSigningCertificate even when that is false.
			if (signingChain != null && signingChain.Count != 0)
			{
				sbx200kk.a(signingChain, signingCertStorage, false);
				smimeHandler.EncoderIncludeCertificate = true;
				smimeHandler.EncoderIncludeIssuerCertificates = true;
			}

			smimeHandler.EncoderSignCertStorage = signingCertStorage;
		}

		if (securitySettings.Encrypt)
		{
			smimeHandler.EncoderCrypted = true;
			// Takes the key size from BitsInKey, or from the algorithm's default when BitsInKey is
			// 0, as worked out in GetEncryptionKeyBits.
			smimeHandler.EncoderCryptBitsInKey = GetEncryptionKeyBits();
			smimeHandler.EncoderCryptAlgorithm = sbx200kj.g(securitySettings.EncryptionAlgorithm);
			smimeHandler.EncoderAlignEncryptedKey = true;
			encryptionCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			// Write has already required at least one encryption certificate before this runs.
			sbx200kk.a(encryptionCertificates, encryptionCertStorage, true);
			smimeHandler.EncoderCryptCertStorage = encryptionCertStorage;
		}

		msg.MainPart.MessagePartHandler = smimeHandler;
	}
	/// <summary>
	/// Builds the part tree. With HTML, message.ad() true, and some attachments for which e() is
	/// true, the HTML becomes multipart/related holding the HTML followed by those attachments as
	/// inline parts. Plain text plus HTML are wrapped in multipart/alternative, with text first.
	/// When message.ac() is true, the body is placed first in multipart/mixed, followed by every
	/// attachment for which e() is false. Example: text and HTML, one attachment with e() true and
	/// one with e() false, and ac() true, gives mixed(alternative(text, related(html, first)),
	/// second).
	/// </summary>
	protected void SetupStructure(SBMIME.TElMessage msg)
	{
		SBMIME.TElMessagePart rootPart;
		SBMIME.TElMessagePart textPart;
		SBMIME.TElMessagePart htmlPart;
		SBMIME.TElMessagePart part;
		SBMIME.TElMessagePart bodyPart;
		rootPart = null;
		textPart = null;
		htmlPart = null;
		part = null;
		bodyPart = null;
		int attachmentCount = message.Attachments.Count;
		// After each part is added to a parent, its local variable is set to null, so the finally
		// block hands to sbx200jo.a only the parts that were never attached; this covers a failure
		// partway through.
		try
		{
			sbx200id attach;
			int lastIndex;
			int index;
			if (sbx200jo.y(message.HtmlText))
				htmlPart = null;
			else if (message.ad())
			{
				htmlPart = new SBMIME.TElMultiPartList();
				(htmlPart as SBMIME.TElMultiPartList).Boundary = this.NextBoundary();
				htmlPart.SetContentSubtype("related", false);
				part = new SBMIME.TElPlainTextPart();
				part.SetContentSubtype("html", false);
				part.SetText(message.HtmlText);
				htmlPart.AddPart(part);
				part = null;
				lastIndex = attachmentCount - 1;
				for (index = 0; index <= lastIndex; ++index)
				{
					attach = message.Attachments.a(index);
					if (attach.e())
					{
						// Inline parts take their content type from sbx200me.a instead of
						// SetupAttachmentPart's application/octet-stream default, and they get an
						// "inline" disposition.
						part = new SBMIME.TElMessagePart(msg, null);
						part.SetContentID(attach.ID, false);
						part.SetData(attach.Data, 0, (attach.Data != null) ? (((System.Array)attach.Data).Length) : (0));
						if (!sbx200jo.y(attach.Description))
							part.SetContentDescription(attach.Description, false);
						sbx200me.a(attach, part);
						this.SetupContentDisposition(attach, true, part);
						htmlPart.AddPart(part);
						part = null;
					}

				}
			}
			else
			{
				htmlPart = new SBMIME.TElPlainTextPart(msg, null);
				htmlPart.SetContentSubtype("html", false);
				htmlPart.SetText(message.HtmlText);
			}

			// With no plain text, the body is the HTML part alone, which may itself be null when
			// there is no HTML either.
			if (sbx200jo.y(message.PlainText))
			{
				textPart = null;
				bodyPart = htmlPart;
				htmlPart = null;
			}
			else
			{
				textPart = new SBMIME.TElPlainTextPart(msg, null);
				textPart.SetText(message.PlainText);
				if (htmlPart == null)
				{
					bodyPart = textPart;
					textPart = null;
				}
				else
				{
					bodyPart = new SBMIME.TElMultiPartList(msg, null);
					(bodyPart as SBMIME.TElMultiPartList).Boundary = this.NextBoundary();
					bodyPart.SetContentSubtype("alternative", false);
					bodyPart.AddPart(textPart);
					textPart = null;
					bodyPart.AddPart(htmlPart);
					htmlPart = null;
				}

			}

			// No text and no HTML: the attachments alone make up the message.
			if (bodyPart == null)
			{
				// An empty message still gets an empty plain-text root part, so msg always has a
				// main part for the later steps.
				if (attachmentCount == 0)
					rootPart = new SBMIME.TElPlainTextPart(msg, null);
				else if (attachmentCount == 1)
				{
					// A single attachment becomes the root itself, without a multipart wrapper.
					attach = message.Attachments.a(0);
					rootPart = new SBMIME.TElMessagePart();
					this.SetupAttachmentPart(attach, rootPart);
				}
				else
				{
					// This branch adds every attachment, without the e() filter, because no
					// related part was built to hold any of them.
					rootPart = new SBMIME.TElMultiPartList(msg, null);
					(rootPart as SBMIME.TElMultiPartList).Boundary = this.NextBoundary();
					rootPart.SetContentSubtype("mixed", false);
					lastIndex = attachmentCount - 1;
					for (index = 0; index <= lastIndex; ++index)
					{
						attach = message.Attachments.a(index);
						part = new SBMIME.TElMessagePart(msg, null);
						this.SetupAttachmentPart(attach, part);
						rootPart.AddPart(part);
						part = null;
					}

				}
			}
			else if (!message.ac())
			{
				rootPart = bodyPart;
				bodyPart = null;
			}
			else
			{
				rootPart = new SBMIME.TElMultiPartList(msg, null);
				(rootPart as SBMIME.TElMultiPartList).Boundary = this.NextBoundary();
				rootPart.SetContentSubtype("mixed", false);
				rootPart.AddPart(bodyPart);
				bodyPart = null;
				lastIndex = attachmentCount - 1;
				for (index = 0; index <= lastIndex; ++index)
				{
					attach = message.Attachments.a(index);
					// Attachments for which e() is true are skipped here, since they were already
					// placed inside the related part above.
					if (!attach.e())
					{
						part = new SBMIME.TElMessagePart(msg, null);
						this.SetupAttachmentPart(attach, part);
						rootPart.AddPart(part);
						part = null;
					}

				}
			}

			// rootPart is set to null after installation so that the finally block does not hand
			// the installed root to sbx200jo.a.
			msg.SetMainPart(rootPart, false);
			rootPart = null;
		}
		finally
		{
			object tmp_220_1 = part;
			sbx200jo.a(ref tmp_220_1);
			part = (TElMessagePart)tmp_220_1;
			object tmp_224_1 = textPart;
			sbx200jo.a(ref tmp_224_1);
			textPart = (TElMessagePart)tmp_224_1;
			object tmp_228_1 = htmlPart;
			sbx200jo.a(ref tmp_228_1);
			htmlPart = (TElMessagePart)tmp_228_1;
			object tmp_232_1 = bodyPart;
			sbx200jo.a(ref tmp_232_1);
			bodyPart = (TElMessagePart)tmp_232_1;
			object tmp_233_1 = rootPart;
			sbx200jo.a(ref tmp_233_1);
			rootPart = (TElMessagePart)tmp_233_1;
		}
	}
	/// <summary>
	/// Checks the inputs in a fixed order and reports each failed check through sbx200jo.b. Sign
	/// and encrypt are checked only when their settings are on. The three setup steps run in the
	/// order that SetupSecurity and SetupHeader depend on.
	/// </summary>
	protected void Write(System.IO.Stream output)
	{
		sbx200cs fromAddresses;
		SBMIME.TElMessage msg;
		if (output == null)
			sbx200jo.b(1048577, "No output stream provided");
		if (message == null)
			sbx200jo.b(1048578, "No mail message has been provided");
		fromAddresses = From;
		if (fromAddresses == null || fromAddresses.Count == 0)
			sbx200jo.b(1048578, "The From address is empty; at least one address is required");
		// More than one From address requires a Sender that has an address, in line with the RFC
		// 5322 rule for multi-mailbox From fields.
		if (fromAddresses.Count > 1 && (Sender == null || sbx200jo.y(Sender.Address)))
			sbx200jo.b(1048578, "A non-empty Sender address is required in case of several From addresses");
		if (securitySettings.Sign)
		{
			if (signingCertificate == null || signingCertificate.NativeCertificate == null)
				sbx200jo.b(1048578, "No signing certificate is provided");
			// Signing needs the private key, so a certificate that holds only a public key is
			// rejected here rather than during assembly.
			if (!signingCertificate.NativeCertificate.PrivateKeyExists)
				sbx200jo.b(1048581, "The certificate does not have an associated private key");
		}

		if (securitySettings.Encrypt && (encryptionCertificates == null || encryptionCertificates.Count == 0))
			sbx200jo.b(1048578, "No encryption certificate(s) provided");
		msg = new SBMIME.TElMessage(false, message.Mailer);
		try
		{
			// Each stage calls this.a with a fixed name and the message under construction, so
			// handlers can see the message between phases.
			this.a(0, "MailWriter.BeforeSetupStructure.Message", msg);
			this.SetupStructure(msg);
			this.a(0, "MailWriter.AfterSetupStructure.Message", msg);
			this.SetupSecurity(msg);
			this.a(0, "MailWriter.AfterSetupSecurity.Message", msg);
			this.SetupHeader(msg);
			this.a(0, "MailWriter.AfterSetupHeader.Message", msg);
			int assembleResult = 0;
			try
			{
				// The charset and the three encoding codes are converted through sbx200me before
				// the message is assembled into the caller's stream.
				assembleResult = msg.AssembleMessage(output, charset, sbx200me.c(headerEncoding), sbx200me.b(textEncoding), sbx200me.b(attachEncoding), false);
				this.a(0, "MailWriter.Assembled.Message", msg);
			}
			catch (System.Exception e)
			{
				// An exception thrown during assembly is passed to sbx200ki.a together with its
				// own code and text.
				sbx200ki.a(e, 22020097, "Failed to assemble the mail message");
			}

			// Only result codes 0 and 1 count as success; any other code is reported with its
			// number in the message.
			if (assembleResult != 0 && assembleResult != 1)
				sbx200jo.a(22020097, "Failed to assemble a message with error code {0}", new object[] { assembleResult });
			// Write-back happens only after assembly has passed both checks above.
			this.UpdateMessageInfo(msg);
		}
		finally
		{
			// The message and both certificate storages are handed to sbx200jo.a whether or not
			// assembly succeeded.
			object tmp_129_1 = msg;
			sbx200jo.a(ref tmp_129_1);
			msg = (TElMessage)tmp_129_1;
			object tmp_136_1 = encryptionCertStorage;
			sbx200jo.a(ref tmp_136_1);
			encryptionCertStorage = (TElMemoryCertStorage)tmp_136_1;
			object tmp_144_1 = signingCertStorage;
			sbx200jo.a(ref tmp_144_1);
			signingCertStorage = (TElMemoryCertStorage)tmp_144_1;
		}
	}
	/// <summary>
	/// Copies the values that were generated during assembly back into the model. DateSet and IDSet
	/// are left false, so the next Write creates a fresh Date and Message-ID rather than reusing
	/// these. For example, after one write message.Date holds the date that was used, but
	/// SetupHeader ignores it next time because DateSet is false.
	/// </summary>
	protected void UpdateMessageInfo(SBMIME.TElMessage msg)
	{
		SBMIME.TElMessageHeaderField field;
		if (!message.DateSet || sbx200jo.y(message.Date))
		{
			field = msg.MainPart.Header.GetField("Date", 0);
			if (field != null)
			{
				System.DateTime date = sbx200jo.g();
				// The Date header is parsed as universal time; if parsing fails, the model's Date
				// is left unchanged.
				if (SBUtils.__Global.RFC822TimeStringToUniversalTime(field.Value, ref date))
				{
					message.Date = sbx200jo.d(date);
					message.DateSet = false;
				}

			}

		}

		if (!message.IDSet || sbx200jo.y(message.ID))
		{
			message.ID = msg.MessageID;
			message.IDSet = false;
		}

		if (sbx200jo.y(message.Mailer))
		{
			field = msg.MainPart.Header.GetField("X-Mailer", 0);
			// The X-Mailer value is read back only when the model's Mailer is one for which
			// sbx200jo.y is true.
			if (field != null)
				message.btk = field.Value;
		}

	}
	/// <summary>
	/// Reads four writer-specific settings by name, without regard to case; any other name goes to
	/// the base class.
	/// </summary>
	protected override string cb(string name)
	{
		string result;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BitsInKey"))
			result = na.a.a((long)securitySettings.BitsInKey);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IncludeSigningCertificate"))
			result = na.a.a(includeSigningCertificate);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			result = na.a.a(tempPath);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TestMode"))
			result = na.a.a(testMode);
		else
			result = base.cb(name);
		return result;
	}
	/// <summary>
	/// Mirrors cb for writing: each parser receives the text together with the current value. Names
	/// not listed here go to the base class.
	/// </summary>
	protected override void cc(string name, string value)
	{
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BitsInKey"))
			securitySettings.BitsInKey = na.a.a(value, securitySettings.BitsInKey);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IncludeSigningCertificate"))
			includeSigningCertificate = na.a.a(value, includeSigningCertificate);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			tempPath = na.a.b(value);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TestMode"))
			testMode = na.a.a(value, testMode);
		else
			base.cc(name, value);
	}
	/// <summary>
	/// Defaults are UTF-8 charset, encoding code 0 for headers, text and attachments, signing
	/// certificate included, no signing certificate, and test mode off.
	/// </summary>
	public sbx200cw(object owner, object configName) : base(owner, configName)
	{
		if (owner is sbx200cv)
			ownerComponent = (sbx200cv)(owner);
		sbx200me.a();
		attachEncoding = 0;
		charset = "utf-8";
		encryptionCertificates = new sbx200u();
		externalCrypto = new sbx200ab();
		headerEncoding = 0;
		includeSigningCertificate = true;
		mailer = sbx200jo.i();
		message = new sbx200ch();
		profile = sbx200jo.i();
		securitySettings = new sbx200cx();
		signingCertificate = null;
		signingChain = new sbx200u();
		tempPath = sbx200jo.i();
		textEncoding = 0;
		encryptionCertStorage = null;
		signingCertStorage = null;
		boundaryCounter = 0;
		testMode = false;
		sbx200k8.a().j();
	}
	/// <summary>
	/// Hands each object the writer holds to sbx200jo.a and sets the field from the result, then
	/// calls the base cleanup last.
	/// </summary>
	public override void cj()
	{
		object tmp_12_1 = message;
		sbx200jo.a(ref tmp_12_1);
		message = (sbx200ch)(tmp_12_1);
		object tmp_17_1 = encryptionCertificates;
		sbx200jo.a(ref tmp_17_1);
		encryptionCertificates = (sbx200u)(tmp_17_1);
		object tmp_22_1 = externalCrypto;
		sbx200jo.a(ref tmp_22_1);
		externalCrypto = (sbx200ab)(tmp_22_1);
		object tmp_26_1 = securitySettings;
		sbx200jo.a(ref tmp_26_1);
		securitySettings = (sbx200cx)(tmp_26_1);
		object tmp_30_1 = signingCertificate;
		sbx200jo.a(ref tmp_30_1);
		signingCertificate = (sbx200w)(tmp_30_1);
		object tmp_34_1 = signingChain;
		sbx200jo.a(ref tmp_34_1);
		signingChain = (sbx200u)(tmp_34_1);
		object tmp_39_1 = encryptionCertStorage;
		sbx200jo.a(ref tmp_39_1);
		encryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(tmp_39_1);
		object tmp_44_1 = signingCertStorage;
		sbx200jo.a(ref tmp_44_1);
		signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(tmp_44_1);
		base.cj();
	}
	public static void e()
	{
		sbx200cw.b(na.a);
	}
	public static void c()
	{
		sbx200cw.a(na.a);
	}
	/// <summary>
	/// These three overloads forward to the matching message.a overload and return its result
	/// unchanged.
	/// </summary>
	public int a(byte[] data)
	{
		int result;
		result = message.a(data);
		return result;
	}
	public int b(string fileName)
	{
		int result;
		result = message.a(fileName);
		return result;
	}
	public int a(string fileName, byte[] data)
	{
		int result;
		result = message.a(fileName, data);
		return result;
	}
	/// <summary>
	/// The stream from sbx200ki.d is handed to sbx200jo.a even when Write fails.
	/// </summary>
	public void c(string fileName)
	{
		System.IO.Stream stream;
		stream = sbx200ki.d(fileName);
		try
		{
			Write(stream);
		}
		finally
		{
			object tmp_16_1 = stream;
			sbx200jo.a(ref tmp_16_1);
			stream = (System.IO.Stream)(tmp_16_1);
		}
	}
	public void b(System.IO.Stream stream)
	{
		Write(stream);
	}
	/// <summary>
	/// Writes into an in-memory buffer and returns the bytes that sbx200ki.b extracts from it; the
	/// buffer is handed to sbx200jo.a afterwards.
	/// </summary>
	public byte[] h()
	{
		byte[] result;
		System.IO.MemoryStream buffer;
		buffer = new System.IO.MemoryStream();
		try
		{
			this.Write(buffer);
			result = sbx200ki.b(buffer);
		}
		finally
		{
			object tmp_51_1 = buffer;
			sbx200jo.a(ref tmp_51_1);
			buffer = (System.IO.MemoryStream)(tmp_51_1);
		}
		return result;
	}
	public int j()
	{
		int result;
		result = attachEncoding;
		return result;
	}
	public sbx200cr k()
	{
		sbx200cr result;
		result = message.Attachments;
		return result;
	}
	public sbx200cs m()
	{
		sbx200cs result;
		result = message.BccAddresses;
		return result;
	}
	public sbx200cs n()
	{
		sbx200cs result;
		result = message.CcAddresses;
		return result;
	}
	public override string ar()
	{
		string result;
		result = charset;
		return result;
	}
	public sbx200u o()
	{
		sbx200u result;
		result = encryptionCertificates;
		return result;
	}
	public sbx200cs p()
	{
		sbx200cs result;
		result = message.FromAddresses;
		return result;
	}
	public int r()
	{
		int result;
		result = headerEncoding;
		return result;
	}
	public string s()
	{
		string result;
		result = mailer;
		return result;
	}
	public sbx200ch t()
	{
		sbx200ch result;
		result = message;
		return result;
	}
	public sbx200b6 u()
	{
		sbx200b6 result;
		result = message.OtherHeaders;
		return result;
	}
	public sbx200cs v()
	{
		sbx200cs result;
		result = message.ReplyToAddresses;
		return result;
	}
	public sbx200cx w()
	{
		sbx200cx result;
		result = securitySettings;
		return result;
	}
	public sbx200cu x()
	{
		sbx200cu result;
		result = message.SenderAddress;
		return result;
	}
	public sbx200cs y()
	{
		sbx200cs result;
		result = message.SendToAddresses;
		return result;
	}
	public sbx200w z()
	{
		sbx200w result;
		result = signingCertificate;
		return result;
	}
	public sbx200u aa()
	{
		sbx200u result;
		result = signingChain;
		return result;
	}
	public int ab()
	{
		int result;
		result = textEncoding;
		return result;
	}
	public sbx200ab ac()
	{
		sbx200ab result;
		result = externalCrypto;
		return result;
	}
	public string ad()
	{
		string result;
		result = profile;
		return result;
	}
	/// <summary>
	/// Accepts codes 0 through 3 only; for example, -1 or 4 is reported as "Invalid mail encoding"
	/// through sbx200jo.b. The setters b(int) and c(int) apply the same range.
	/// </summary>
	public void a(int value)
	{
		if (value < 0 || value > 3)
			sbx200jo.b(1048580, "Invalid mail encoding");
		attachEncoding = value;
	}
	public void a(sbx200cr value)
	{
		message.Attachments = value;
	}
	public void a(sbx200cs value)
	{
		message.BccAddresses = value;
	}
	public void b(sbx200cs value)
	{
		message.CcAddresses = value;
	}
	/// <summary>
	/// A value for which sbx200jo.y is true restores the UTF-8 default rather than storing the
	/// value.
	/// </summary>
	public void d(string value)
	{
		if (sbx200jo.y(value))
			charset = "utf-8";
		else
			charset = value;
	}
	/// <summary>
	/// Assigning the current collection returns early. Null clears the collection; any other value
	/// is passed to encryptionCertificates.c, so the field keeps its own instance. The same pattern
	/// is used for signingChain in b(sbx200u).
	/// </summary>
	public void a(sbx200u value)
	{
		if ((object)value == (object)encryptionCertificates)
			return;
		if (value == null)
			encryptionCertificates.Clear();
		else
			encryptionCertificates.c(value);
	}
	public void c(sbx200cs value)
	{
		message.FromAddresses = value;
	}
	public void b(int value)
	{
		if (value < 0 || value > 3)
			sbx200jo.b(1048580, "Invalid mail encoding");
		headerEncoding = value;
	}
	public void e(string value)
	{
		mailer = value;
	}
	/// <summary>
	/// Null calls message.c(); any other model is passed to message.j. The field always keeps the
	/// same model object.
	/// </summary>
	public void a(sbx200ch value)
	{
		if ((object)value == (object)message)
			return;
		if (value == null)
			message.c();
		else
			message.j(value);
	}
	public void a(sbx200b6 value)
	{
		message.OtherHeaders = value;
	}
	public void d(sbx200cs value)
	{
		message.ReplyToAddresses = value;
	}
	public void a(sbx200cu value)
	{
		message.SenderAddress = value;
	}
	public void e(sbx200cs value)
	{
		message.SendToAddresses = value;
	}
	/// <summary>
	/// The early return for the same instance stops the current object from being handed to
	/// sbx200jo.a and then read as the clone source. A null value leaves the field null. Any other
	/// value is cloned into a new sbx200w, so later changes to the caller's object do not reach the
	/// writer.
	/// </summary>
	public void a(sbx200w value)
	{
		if ((object)value == (object)signingCertificate)
			return;
		object tmp_4_1 = signingCertificate;
		sbx200jo.a(ref tmp_4_1);
		signingCertificate = (sbx200w)(tmp_4_1);
		if (value == null)
			return;
		signingCertificate = new sbx200w();
		value.NativeCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, true);
	}
	public void b(sbx200u value)
	{
		if ((object)value == (object)signingChain)
			return;
		if (value == null)
			signingChain.Clear();
		else
			signingChain.c(value);
	}
	public void c(int value)
	{
		if (value < 0 || value > 3)
			sbx200jo.b(1048580, "Invalid mail encoding");
		textEncoding = value;
	}
	public void f(string value)
	{
		profile = value;
	}
	/// <summary>
	/// Like the other properties below, this one only forwards to its getter and setter methods,
	/// which are where the range checks and copying happen.
	/// </summary>
	public int AttachEncoding
	{
		get
		{
			int result;
			result = j();
			return result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cr Attachments
	{
		get
		{
			sbx200cr _result;
			_result = k();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cs Bcc
	{
		get
		{
			sbx200cs _result;
			_result = m();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cs Cc
	{
		get
		{
			sbx200cs _result;
			_result = n();
			return _result;
		}
		set
		{
			b(value);
		}
	}
	public string Charset
	{
		get
		{
			string _result;
			_result = ar();
			return _result;
		}
		set
		{
			d(value);
		}
	}
	public sbx200u EncryptionCertificates
	{
		get
		{
			sbx200u _result;
			_result = o();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cs From
	{
		get
		{
			sbx200cs _result;
			_result = p();
			return _result;
		}
		set
		{
			c(value);
		}
	}
	public int HeaderEncoding
	{
		get
		{
			int _result;
			_result = r();
			return _result;
		}
		set
		{
			b(value);
		}
	}
	public string Mailer
	{
		get
		{
			string _result;
			_result = s();
			return _result;
		}
		set
		{
			e(value);
		}
	}
	public sbx200ch Message
	{
		get
		{
			sbx200ch _result;
			_result = t();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200b6 OtherHeaders
	{
		get
		{
			sbx200b6 _result;
			_result = u();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cs ReplyTo
	{
		get
		{
			sbx200cs _result;
			_result = v();
			return _result;
		}
		set
		{
			d(value);
		}
	}
	/// <summary>
	/// This property has no setter: callers change the existing settings object in place.
	/// </summary>
	public sbx200cx SecuritySettings
	{
		get
		{
			sbx200cx _result;
			_result = w();
			return _result;
		}
	}
	public sbx200cu Sender
	{
		get
		{
			sbx200cu _result;
			_result = x();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200cs SendTo
	{
		get
		{
			sbx200cs _result;
			_result = y();
			return _result;
		}
		set
		{
			e(value);
		}
	}
	public sbx200w SigningCertificate
	{
		get
		{
			sbx200w _result;
			_result = z();
			return _result;
		}
		set
		{
			a(value);
		}
	}
	public sbx200u SigningChain
	{
		get
		{
			sbx200u _result;
			_result = aa();
			return _result;
		}
		set
		{
			b(value);
		}
	}
	public int TextEncoding
	{
		get
		{
			int _result;
			_result = ab();
			return _result;
		}
		set
		{
			c(value);
		}
	}
	public sbx200ab ExternalCrypto
	{
		get
		{
			sbx200ab _result;
			_result = ac();
			return _result;
		}
	}
	public string Profile
	{
		get
		{
			string _result;
			_result = ad();
			return _result;
		}
		set
		{
			f(value);
		}
	}
	/// <summary>
	/// Returns the single shared na descriptor for this class.
	/// </summary>
	public override sbx200t.lj cd()
	{
		return na.a;
	}
	public static void b(sbx200t.lj info)
	{
		sbx200t.b(info);
	}
	public static void a(sbx200t.lj info)
	{
		sbx200t.a(info);
	}
	/// <summary>
	/// Descriptor for this writer type. Its single instance is created in the static constructor;
	/// it reports the type, builds writers from an owner and a config name, and forwards cg and ch
	/// to the static b and a methods, which call sbx200t.
	/// </summary>
	public class na : sbx200kg.li
	{
		public static readonly sbx200cw.na a;
		protected na()
		{
		}
		static na()
		{
			a = new sbx200cw.na();
		}
		public override System.Type ce()
		{
			return typeof(sbx200cw);
		}
		public override object cf(object owner, object configName)
		{
			return new sbx200cw(owner, configName);
		}
		public override void cg()
		{
			sbx200cw.b(this);
		}
		public override void ch()
		{
			sbx200cw.a(this);
		}
	}
}
