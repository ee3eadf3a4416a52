/*
 * Reads a MIME mail message from a file, a stream or a byte array, and copies its headers, text
 * bodies, attachments and S/MIME results into the message and securityInfo fields. ReadMessage
 * parses with SBMIME.TElMessage and copies headers through ReadHeaders. It then walks the part
 * tree: parts with an S/MIME handler go through ProcessSecuredPart to ProcessEncryptedPart or
 * ProcessSignedPart, and other parts go through ProcessPart, which recurses into multipart
 * containers by subtype. A valid signature can lead to chain validation, which builds a validator
 * with SetupValidator and releases it with ReleaseValidator in a finally block. Events go to the
 * owner when it is an sbx200cp, named settings pass through cb and cc, and the nested mz class
 * creates and registers instances.
 */
using System;
using System.IO;
namespace nsoftware.SecureBlackbox
{
	public class sbx200cq : sbx200kg
	{
		/// <summary>
		/// Set only when the constructor's ownerObject is an sbx200cp, otherwise null; every Fire
		/// call below is guarded by a null check on it.
		/// </summary>
		protected sbx200cp owner;
		/// <summary>
		/// Many public properties forward straight to this object, and cb and cc offer each setting
		/// name to it before checking their own names.
		/// </summary>
		protected sbx200kx validationSettings;
		/// <summary>
		/// Needed by ProcessEncryptedPart when the handler reports an error; the
		/// DecryptionInfoNeeded events fired there come before the second null check on it.
		/// </summary>
		protected sbx200w decryptionCertificate;
		protected sbx200ab externalCrypto;
		/// <summary>
		/// When sbx200jo.y(headerCharset) is false, ReadMessage passes this value and sets the
		/// matching use flag; otherwise it passes "utf-8" with the flag false.
		/// </summary>
		protected string headerCharset;
		/// <summary>
		/// Zero leaves the parser's MaxHeaderSize as it is; any other value is written to it before
		/// parsing.
		/// </summary>
		protected int maxHeaderSize;
		protected sbx200ch message;
		protected sbx200ct securityInfo;
		/// <summary>
		/// A clone of the certificate in the signature's storage that matches the first signer ID,
		/// or null when none matches.
		/// </summary>
		protected sbx200w signingCertificate;
		protected string tempPath;
		protected string textCharset;
		protected sbx200u usedCertificates;
		/// <summary>
		/// Used as the chain validation moment unless sbx200jo.e reports true for it, in which case
		/// the current UTC time is used.
		/// </summary>
		protected DateTime validationMoment;
		/// <summary>
		/// Non-null only between SetupValidator and ReleaseValidator, so it exists just while
		/// ValidateChain runs.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator certValidator;
		protected string profile;
		/// <summary>
		/// Called first by every ReadMessage so values from an earlier read do not carry into the
		/// next one; signingCertificate goes by ref to sbx200jo.a and the result is stored back.
		/// </summary>
		protected void Reset()
		{
			message.c();
			securityInfo.c();
			usedCertificates.Clear();
			{
				object __ref = signingCertificate;
				sbx200jo.a(ref __ref);
				signingCertificate = (sbx200w)__ref;
			}
		}
		
		/// <summary>
		/// A text/plain or text/html part that is not an attachment is read as the body only while
		/// the sbx200jo.y check on that body passes. When the check fails, such a part is not
		/// multipart, so it falls through and is added as an attachment. ProcessMixedParts and
		/// ProcessRelatedParts apply the same rules.
		/// </summary>
		protected void ProcessAlternativeParts(SBMIME.TElMultiPartList list)
		{
			sbx200cq self = this;
			int index;
			SBMIME.TElMessagePart part;
			// end starts at the last index and is raised to one past it, so the do-while runs
			// PartsCount times; an empty list gives end = -1 and skips the loop. The same pattern
			// appears in every loop below.
			int end = list.PartsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && sbx200jo.y(message.PlainText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsTextHtml() && !part.IsAttachment() && sbx200jo.y(message.HtmlText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsMultipart())
					{
						self.ProcessMultipart(part as SBMIME.TElMultiPartList);
					}
					else
					{
						self.AddAttachment(part);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		/// <summary>
		/// Builds an attachment record from the part's headers and data, and appends it to
		/// message.Attachments only after every step has succeeded.
		/// </summary>
		protected void AddAttachment(SBMIME.TElMessagePart part)
		{
			sbx200id attachment = new sbx200id();
			try
			{
				attachment.ContentType = part.ContentType;
				attachment.ContentSubtype = part.ContentSubtype;
				attachment.Description = part.ContentDescription;
				attachment.ID = part.ContentID;
				// -1 marks that no size is known yet, which the check after the data copy relies
				// on.
				attachment.Size = - 1;
				SBMIME.TElMessageHeaderField field = part["Content-Disposition"];
				if (field != null)
				{
					// Filename and the three dates come from Content-Disposition parameters, and
					// the dates are converted by sbx200me.b.
					attachment.Filename = field.GetParamValue("filename");
					attachment.CreationDate = sbx200me.b(field.GetParamValue("creation-date"));
					attachment.ModificationDate = sbx200me.b(field.GetParamValue("modification-date"));
					attachment.ReadDate = sbx200me.b(field.GetParamValue("read-date"));
					// The size parameter is converted with -1L as the second argument, so the -1
					// test below decides whether the data length replaces it.
					attachment.Size = sbx200jo.a(field.GetParamValue("size"), -1L);
				}
				// When the Content-Disposition filename fails the sbx200jo.y check, the
				// Content-Type "name" parameter is used if that header exists.
				if (sbx200jo.y(attachment.Filename))
				{
					field = part["Content-Type"];
					if (field != null)
					{
						attachment.Filename = field.GetParamValue("name");
					}
				}
				attachment.Data = sbx200jo.a(part.Data);
				// Example: a 2048-byte part with no usable size parameter keeps -1 up to this
				// point and ends with Size 2048; null data gives 0.
				if (attachment.Size == - 1)
				{
					attachment.Size = (attachment.Data != null?((Array)attachment.Data).Length:0);
				}
			}
			catch (Exception)
			{
				object released = attachment;
				sbx200jo.a(ref released);
				attachment = (sbx200id)released;
				throw;
			}
			message.Attachments.d(attachment);
		}
		
		/// <summary>
		/// Recurses through nested multiparts and turns every leaf, text parts included, into an
		/// attachment, in document order.
		/// </summary>
		protected void CollectAttachments(SBMIME.TElMultiPartList list)
		{
			sbx200cq self = this;
			int index;
			SBMIME.TElMessagePart part;
			int end = list.PartsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					part = list.GetPart(index);
					if (part.IsMultipart())
					{
						self.CollectAttachments(part as SBMIME.TElMultiPartList);
					}
					else
					{
						self.AddAttachment(part);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		/// <summary>
		/// Any text part, of any subtype and whether or not it is an attachment, is read as a body
		/// by ReadTextPart, which overwrites the earlier body of the same kind.
		/// </summary>
		protected void ProcessPart(SBMIME.TElMessagePart part)
		{
			sbx200cq self = this;
			if (part.IsText())
			{
				self.ReadTextPart(part);
			}
			else if (part.IsMultipart())
			{
				self.ProcessMultipart(part as SBMIME.TElMultiPartList);
			}
			else
			{
				self.AddAttachment(part);
			}
		}
		
		/// <summary>
		/// Reset runs before parsing, so a failed read still leaves the earlier results cleared;
		/// the parsed TElMessage is handed to sbx200jo.a in the finally block.
		/// </summary>
		protected void ReadMessage(Stream stream)
		{
			sbx200cq self = this;
			self.Reset();
			SBMIME.TElMessage mimeMessage = new SBMIME.TElMessage(sbx200jo.i());
			try
			{
				int parseResult;
				string headerCharsetName;
				string textCharsetName;
				bool useHeaderCharset = !sbx200jo.y(headerCharset);
				if (useHeaderCharset)
				{
					headerCharsetName = headerCharset;
				}
				else
				{
					headerCharsetName = "utf-8";
				}
				bool useTextCharset = !sbx200jo.y(textCharset);
				if (useTextCharset)
				{
					textCharsetName = textCharset;
				}
				else
				{
					textCharsetName = "utf-8";
				}
				// The header limit must be set before ParseMessage for it to apply to this parse.
				if (maxHeaderSize != 0)
				{
					mimeMessage.MaxHeaderSize = maxHeaderSize;
				}
				int parseMode = 2;
				parseResult = 0;
				try
				{
					parseResult = mimeMessage.ParseMessage(stream, headerCharsetName, textCharsetName, (short) parseMode, useHeaderCharset, useTextCharset, true);
					self.a(0, "MailReader.Parsed.Message", mimeMessage);
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex, 22020098, "Failed to assemble the mail message");
				}
				// Only parse results 0, 1 and 9 are accepted; any other value is passed to
				// sbx200jo.a along with the error text.
				if (parseResult != 0 && parseResult != 1 && parseResult != 9)
				{
					sbx200jo.a(22020098, "Failed to parse a message with error code {0}", new object[] { parseResult });
				}
				// Headers are copied before the MainPart check, so a message without a body still
				// gets its headers.
				self.ReadHeaders(mimeMessage);
				if (mimeMessage.MainPart == null)
				{
					return;
				}
				// Only a top-level S/MIME handler selects the secured path; everything else goes
				// through the plain part walk.
				if (mimeMessage.MainPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime)
				{
					self.ProcessSecuredPart(mimeMessage.MainPart);
				}
				else
				{
					self.ProcessPart(mimeMessage.MainPart);
				}
			}
			finally
			{
				object released = mimeMessage;
				sbx200jo.a(ref released);
				mimeMessage = (SBMIME.TElMessage)released;
			}
		}
		
		protected void ReadHeaders(SBMIME.TElMessage mimeMessage)
		{
			sbx200cq self = this;
			SBMIME.TElMailAddress address;
			sbx200cu senderAddress;
			DateTime date;
			int index;
			SBMIME.TElMessageHeaderField field;
			sbx200h4 header;
			object released;
			// Only the first Sender address is copied.
			if (mimeMessage.Sender != null && mimeMessage.Sender.Count != 0)
			{
				address = mimeMessage.Sender.GetAddress(0);
				if (address != null)
				{
					senderAddress = new sbx200cu(address.Alias, address.Address);
					message.SenderAddress = senderAddress;
					released = senderAddress;
					sbx200jo.a(ref released);
					senderAddress = (sbx200cu)released;
				}
			}
			self.CopyAddresses(mimeMessage.From, message.FromAddresses);
			self.CopyAddresses(mimeMessage.To_, message.SendToAddresses);
			self.CopyAddresses(mimeMessage.CC, message.CcAddresses);
			self.CopyAddresses(mimeMessage.BCC, message.BccAddresses);
			self.CopyAddresses(mimeMessage.ReplyTo, message.ReplyToAddresses);
			message.Comments = mimeMessage.Comments;
			// message.Date is assigned only when GetDate succeeds, so otherwise it keeps whatever
			// value it had before.
			date = sbx200jo.g();
			if (mimeMessage.GetDate(ref date))
			{
				message.Date = sbx200jo.d(date);
			}
			// Both receipt flags are only ever set to true here, never cleared.
			if (mimeMessage.RequestDeliveryReceipt)
			{
				message.DeliveryReceipt = true;
			}
			message.ID = mimeMessage.MessageID;
			message.InReplyTo = mimeMessage.InReplyTo;
			message.Keywords = mimeMessage.Keywords;
			message.btk = mimeMessage.get_HeaderFieldValues("X-Mailer");
			message.Priority = sbx200me.a(mimeMessage.Priority);
			if (mimeMessage.RequestReadReceipt)
			{
				message.ReadReceipt = true;
			}
			message.References = mimeMessage.References;
			message.ReturnPath = mimeMessage.ReturnPath;
			message.Subject = mimeMessage.Subject;
			// Without a MainPart there are no further header fields to copy.
			int end = mimeMessage.MainPart == null ? -1 : mimeMessage.MainPart.Header.FieldsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					field = mimeMessage.MainPart.Header.GetField(index);
					// Fields whose names pass the sbx200me.a check are skipped; every other field
					// goes to OtherHeaders as a name/body pair.
					if (field != null && !sbx200me.a(field.Name))
					{
						header = new sbx200h4(field.Name, field.Body);
						message.OtherHeaders.d(header);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		/// <summary>
		/// Appends to target without clearing it. Ungrouped addresses are added first, then each
		/// group's members, tagged with GroupName. Example: two plain addresses and a group "Team"
		/// of three give five items, and the last three carry "Team". A list whose Count is zero is
		/// skipped whole, groups included.
		/// </summary>
		protected void CopyAddresses(SBMIME.TElMailAddressList source, sbx200cs target)
		{
			if ((source == null?true:source.Count == 0) || target == null)
			{
				return ;
			}
			SBMIME.TElMailAddress address;
			sbx200cu item;
			int index;
			int groupIndex;
			SBMIME.TElMailAddressGroup group;
			int end = source.Count - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					address = source.GetAddress(index);
					if (address != null)
					{
						item = new sbx200cu(address.Alias, address.Address);
						target.d(item);
					}
					index++;
				}
				while (index != end);
			}
			end = source.GroupsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					group = source.GetGroup(index);
					int groupEnd = group.AddressesCount - 1;
					groupIndex = 0;
					if (groupIndex <= groupEnd)
					{
						groupEnd++;
						do
						{
							address = group[groupIndex];
							if (address != null)
							{
								item = new sbx200cu(address.Alias, address.Address);
								item.GroupName = group.Name;
								target.d(item);
							}
							groupIndex++;
						}
						while (groupIndex != groupEnd);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		protected void ProcessMixedParts(SBMIME.TElMultiPartList list)
		{
			sbx200cq self = this;
			int index;
			SBMIME.TElMessagePart part;
			int end = list.PartsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && sbx200jo.y(message.PlainText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsTextHtml() && !part.IsAttachment() && sbx200jo.y(message.HtmlText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsMultipart())
					{
						self.ProcessMultipart(part as SBMIME.TElMultiPartList);
					}
					else
					{
						self.AddAttachment(part);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		/// <summary>
		/// Any subtype other than "related" or "alternative", such as "mixed", "signed" or an
		/// unknown one, is handled by ProcessMixedParts.
		/// </summary>
		protected void ProcessMultipart(SBMIME.TElMultiPartList list)
		{
			sbx200cq self = this;
			string subtype = list.ContentSubtype;
			if (SBStrUtils.__Global.StringEquals(subtype, "related", true))
			{
				self.ProcessRelatedParts(list);
			}
			else if (SBStrUtils.__Global.StringEquals(subtype, "alternative", true))
			{
				self.ProcessAlternativeParts(list);
			}
			else
			{
				self.ProcessMixedParts(list);
			}
		}
		
		protected void ProcessRelatedParts(SBMIME.TElMultiPartList list)
		{
			sbx200cq self = this;
			int index;
			SBMIME.TElMessagePart part;
			int end = list.PartsCount - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					part = list.GetPart(index);
					if (part.IsTextPlain() && !part.IsAttachment() && sbx200jo.y(message.PlainText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsTextHtml() && !part.IsAttachment() && sbx200jo.y(message.HtmlText))
					{
						self.ReadTextPart(part);
					}
					else if (part.IsMultipart())
					{
						self.ProcessMultipart(part as SBMIME.TElMultiPartList);
					}
					else
					{
						self.AddAttachment(part);
					}
					index++;
				}
				while (index != end);
			}
		}
		
		/// <summary>
		/// The encrypted test comes before the signed test, so a part that reports both is
		/// decrypted first; ProcessEncryptedPart then handles the signature.
		/// </summary>
		protected void ProcessSecuredPart(SBMIME.TElMessagePart part)
		{
			sbx200cq self = this;
			if (!(part.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
			{
				self.ProcessPart(part);
				return ;
			}
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			if (handler.DecoderIsCrypted())
			{
				self.ProcessEncryptedPart(part);
			}
			else if (handler.DecoderIsSigned())
			{
				self.ProcessSignedPart(part);
			}
			else
			{
				self.ProcessPart(part);
			}
		}
		
		protected void ProcessEncryptedPart(SBMIME.TElMessagePart part)
		{
			sbx200cq self = this;
			securityInfo.d = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			// Decryption is attempted only when the handler reports an error. A ResultCode other
			// than 8194 is first passed to sbx200jo.b.
			if (handler.IsError)
			{
				if (handler.ResultCode != 8194)
				{
					sbx200jo.b(handler.ResultCode, "Failed to decrypt the message");
				}
				SBPKCS7Utils.TElPKCS7Issuer issuer;
				int index;
				int decodeResult;
				SBCustomCertStorage.TElMemoryCertStorage storage;
				// With no decryption certificate set, the owner gets one DecryptionInfoNeeded
				// event per recipient ID (issuer DN, serial, key ID) before the second check
				// below.
				if (decryptionCertificate == null)
				{
					if (owner != null && handler.DecoderCertIDs != null)
					{
						int end = handler.DecoderCertIDs.Count - 1;
						index = 0;
						if (index <= end)
						{
							end++;
							do
							{
								issuer = handler.DecoderCertIDs[index] as SBPKCS7Utils.TElPKCS7Issuer;
								owner.FireDecryptionInfoNeeded(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier);
								index++;
							}
							while (index != end);
						}
					}
				}
				if (decryptionCertificate == null)
				{
					sbx200jo.b(22020099, "No decryption certificate found");
				}
				// A temporary storage holding only the decryption certificate is attached for
				// Decode(true). The finally block detaches it and passes it to sbx200jo.a, even
				// when Decode throws.
				storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component) null);
				try
				{
					storage.Add((SBX509.TElX509Certificate) decryptionCertificate.NativeCertificate, true);
					handler.CertificatesStorage = storage;
					decodeResult = handler.Decode(true);
				}
				finally
				{
					handler.CertificatesStorage = null;
					{
						object __ref = storage;
						sbx200jo.a(ref __ref);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)__ref;
					}
				}
				// A Decode result of 9 leads to sbx200jo.b calls: the "No decryption certificate
				// found" call when ResultCode is 8194, and then the general decrypt failure call.
				if (decodeResult == 9)
				{
					if (handler.ResultCode == 8194)
					{
						sbx200jo.b(22020099, "No decryption certificate found");
					}
					sbx200jo.b(handler.ResultCode, "Failed to decrypt the message");
				}
				securityInfo.bxb = sbx200kj.e(handler.DecoderCryptAlgorithm);
			}
			// When the decrypted content is signed and its decoded part has no handler, the outer
			// part is given to ProcessSignedPart, since that part's handler holds the signature
			// data.
			if (handler.DecoderIsSigned() && handler.DecodedPart != null)
			{
				if (handler.DecodedPart.MessagePartHandler == null)
				{
					self.ProcessSignedPart(part);
				}
				else
				{
					self.ProcessSignedPart(handler.DecodedPart);
				}
			}
			else
			{
				self.ProcessPart(handler.DecodedPart);
			}
		}
		
		protected void ProcessSignedPart(SBMIME.TElMessagePart part)
		{
			sbx200cq self = this;
			securityInfo.bxe = true;
			SBSMIMECore.TElMessagePartHandlerSMime handler = part.MessagePartHandler as SBSMIMECore.TElMessagePartHandlerSMime;
			SBPKCS7Utils.TElPKCS7Issuer issuer = null;
			// Both flags are one-element arrays passed into FireSignatureFound; validateChain is
			// checked through sbx200jo.a before chain validation.
			bool[] validateSignature = sbx200jo.b(true);
			bool[] validateChain = sbx200jo.b(true);
			securityInfo.bxa = handler.DecoderSignTime;
			securityInfo.bxc = sbx200kj.d(handler.DecoderHashAlgorithm);
			if (handler.DecoderCertIDs != null && handler.DecoderCertIDs.Count != 0)
			{
				// Only the first signer ID is used to look up the signing certificate.
				issuer = handler.DecoderCertIDs[0] as SBPKCS7Utils.TElPKCS7Issuer;
				signingCertificate = self.FindCertificate(handler.DecoderSignCertStorage, issuer);
			}
			if (owner != null && issuer != null)
			{
				owner.FireSignatureFound(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, signingCertificate != null, validateSignature, validateChain);
			}
			// SignatureValidationResult source: 0 when the handler reports a correct signature, 2
			// when Errors has bit 8 or bit 128 set, otherwise 4.
			if (handler.DecoderSignIsCorrectly)
			{
				securityInfo.bxd = 0;
			}
			else if ((8 & handler.Errors) != 0 || (128 & handler.Errors) != 0)
			{
				securityInfo.bxd = 2;
			}
			else
			{
				securityInfo.bxd = 4;
			}
			// SignatureValidated carries the found certificate's identity, or else the signer ID;
			// with neither, no event is fired.
			if (owner != null)
			{
				if (signingCertificate != null)
				{
					owner.FireSignatureValidated(signingCertificate.IssuerRDN, signingCertificate.SerialNumber, signingCertificate.SubjectKeyID, securityInfo.SignatureValidationResult);
				}
				else if (issuer != null)
				{
					owner.FireSignatureValidated(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, securityInfo.SignatureValidationResult);
				}
			}
			// With no decoded part, a multipart is scanned for its first sub-part that is not
			// application/pkcs7-signature. That sub-part is processed (as encrypted if it has a
			// handler) and the loop stops. Example: [text/plain, application/pkcs7-signature]
			// reads the text/plain body.
			if (handler.DecodedPart == null)
			{
				if (!(part is SBMIME.TElMultiPartList))
				{
					self.ProcessPart(part);
				}
				else
				{
					int index;
					SBMIME.TElMessagePart subPart;
					int end = (part as SBMIME.TElMultiPartList).PartsCount - 1;
					index = 0;
					if (index <= end)
					{
						end++;
						do
						{
							subPart = (part as SBMIME.TElMultiPartList).GetPart(index);
							if (!subPart.IsApplication() || !SBStrUtils.__Global.StringEquals(subPart.ContentSubtype, "pkcs7-signature", true))
							{
								if (subPart.MessagePartHandler == null)
								{
									self.ProcessPart(subPart);
								}
								else
								{
									self.ProcessEncryptedPart(subPart);
								}
								break;
							}
							index++;
						}
						while (index != end);
					}
				}
			}
			else if (handler.DecodedPart.MessagePartHandler == null || !(handler.DecodedPart.MessagePartHandler is SBSMIMECore.TElMessagePartHandlerSMime))
			{
				self.ProcessPart(handler.DecodedPart);
			}
			else
			{
				self.ProcessEncryptedPart(handler.DecodedPart);
			}
			// The chain is checked only after the content has been processed, and only for result
			// 0, a set validateChain flag and a found certificate.
			if (securityInfo.SignatureValidationResult == 0 && sbx200jo.a(validateChain) && signingCertificate != null)
			{
				self.ValidateChain(handler);
			}
		}
		
		protected void ReadTextPart(SBMIME.TElMessagePart part)
		{
			// Result codes 0 and 1 are accepted. text/html fills HtmlText and every other text
			// subtype fills PlainText, replacing any earlier value.
			string text = sbx200jo.i();
			int result = part.GetText(ref text);
			if (result != 0 && result != 1)
			{
				sbx200jo.a(22020098, "Failed to get text from part {0}/{1} with error code {2}", new object[] { part.ContentType, part.ContentSubtype, result });
			}
			if (part.IsTextHtml())
			{
				message.HtmlText = text;
			}
			else
			{
				message.PlainText = text;
			}
		}
		
		/// <summary>
		/// The validator is created fresh for each call and configured by validationSettings and
		/// its tuner; if any step throws, ReleaseValidator undoes the partial setup before the
		/// exception is rethrown.
		/// </summary>
		protected void SetupValidator()
		{
			sbx200cq self = this;
			try
			{
				validationSettings.cf();
				certValidator = new SBCertValidator.TElX509CertificateValidator();
				validationSettings.a(certValidator);
				validationSettings.CertValidatorTuner.a(certValidator);
			}
			catch (Exception)
			{
				self.ReleaseValidator();
				throw;
			}
		}
		
		/// <summary>
		/// Also works when certValidator is null, skipping only the tuner call;
		/// validationSettings.cn() runs in both cases.
		/// </summary>
		protected void ReleaseValidator()
		{
			if (certValidator != null)
			{
				validationSettings.CertValidatorTuner.b(certValidator);
			}
			validationSettings.cn();
			{
				object __ref = certValidator;
				sbx200jo.a(ref __ref);
				certValidator = (SBCertValidator.TElX509CertificateValidator)__ref;
			}
		}
		
		/// <summary>
		/// Returns the first certificate in storage that matches the signer ID, either by issuer
		/// RDN plus serial number or by subject key identifier, as determined by IssuerType. The
		/// match is cloned into a new sbx200w. Returns null for a null or empty storage, a null
		/// issuer, or no match.
		/// </summary>
		protected sbx200w FindCertificate(SBCustomCertStorage.TElCustomCertStorage storage, SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			int index;
			SBX509.TElX509Certificate cert;
			sbx200w result = null;
			if ((storage == null?true:storage.Count == 0) || issuer == null)
			{
				return result;
			}
			int end = storage.Count - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					cert = storage[index];
					if ((issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && SBRDN.__Global.CompareRDN(issuer.Issuer, cert.IssuerRDN) && SBUtils.__Global.CompareContent(issuer.SerialNumber, cert.SerialNumber)) || (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier && SBUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier)))
					{
						result = new sbx200w();
						cert.Clone((SBX509.TElX509Certificate)result.NativeCertificate, false);
						return result;
					}
					index++;
				}
				while (index != end);
			}
			return result;
		}
		
		/// <summary>
		/// Uses the signature's own certificate storage as extra certificates. It records validity,
		/// reason and the validator log in securityInfo, and copies the certificates the validator
		/// used into usedCertificates.
		/// </summary>
		protected void ValidateChain(SBSMIMECore.TElMessagePartHandlerSMime handler)
		{
			sbx200cq self = this;
			if (signingCertificate == null)
			{
				return ;
			}
			self.SetupValidator();
			try
			{
				self.a(0, "MailReader.BeforeChainValidate.Validator", certValidator);
				DateTime moment;
				if (!sbx200jo.e(validationMoment))
				{
					moment = validationMoment;
				}
				else
				{
					moment = SBUtils.__Global.UTCNow();
				}
				// Starts as unvalidated with reason 0, so these are the values stored if Validate
				// does not change them.
				SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				int reason = 0;
				certValidator.Validate((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, handler.DecoderSignCertStorage, false, moment, ref validity, ref reason);
				securityInfo.b = sbx200kj.a(validity);
				securityInfo.a = sbx200kj.q(reason);
				securityInfo.bxf = certValidator.InternalLogger.Log.Text;
				sbx200kk.a((SBCustomCertStorage.TElCustomCertStorage)certValidator.UsedCertificates, usedCertificates, false);
				if (owner != null)
				{
					owner.FireChainValidated(signingCertificate.SubjectRDN, securityInfo.ChainValidationResult, securityInfo.ChainValidationDetails);
				}
			}
			finally
			{
				self.ReleaseValidator();
			}
		}
		/// <summary>
		/// A name the validation settings claim wins over the four local names (matched by
		/// StringEqualsIgnoreCase); unknown names go to the base class.
		/// </summary>
		protected override string cb(string name)
		{
			string value;
			if (validationSettings.ck(name))
			{
				value = validationSettings.cl(name);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HeaderCharset"))
			{
				value = ((sbx200kg.li)sbx200cq.mz.a).a(headerCharset);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxHeaderSize"))
			{
				value = ((sbx200kg.li)sbx200cq.mz.a).a((long)maxHeaderSize);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			{
				value = ((sbx200kg.li)sbx200cq.mz.a).a(tempPath);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TextCharset"))
			{
				value = ((sbx200kg.li)sbx200cq.mz.a).a(textCharset);
			}
			else
			{
				value = base.cb(name);
			}
			return value;
		}
		
		protected override void cc(string name, string value)
		{
			if (validationSettings.ck(name))
			{
				validationSettings.cm(name, value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "HeaderCharset"))
			{
				headerCharset = sbx200cq.mz.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxHeaderSize"))
			{
				// The current maxHeaderSize is passed as the second argument of the conversion.
				maxHeaderSize = ((sbx200kg.li)sbx200cq.mz.a).a(value, maxHeaderSize);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TextCharset"))
			{
				textCharset = sbx200cq.mz.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			{
				tempPath = sbx200cq.mz.a.b(value);
			}
			else
			{
				base.cc(name, value);
			}
		}
		
		/// <summary>
		/// owner stays null unless ownerObject is an sbx200cp; each collection and settings object
		/// is created here, so the getters below never meet a null from construction.
		/// </summary>
		public sbx200cq(object ownerObject, object parameter) : base(ownerObject, parameter)
		{
			if (ownerObject is sbx200cp)
			{
				owner = (sbx200cp)ownerObject;
			}
			sbx200me.a();
			decryptionCertificate = null;
			externalCrypto = new sbx200ab();
			headerCharset = sbx200jo.i();
			maxHeaderSize = 0;
			message = new sbx200ch();
			securityInfo = new sbx200ct();
			signingCertificate = null;
			tempPath = sbx200jo.i();
			textCharset = sbx200jo.i();
			usedCertificates = new sbx200u();
			validationMoment = sbx200jo.g();
			validationSettings = new sbx200kx();
			sbx200k8.a().j();
		}
		
		/// <summary>
		/// Releases the validator first, while validationSettings still exists, then hands each
		/// owned object to sbx200jo.a, and calls base.cj last.
		/// </summary>
		public override void cj()
		{
			sbx200cq self = this;
			self.ReleaseValidator();
			{
				object __ref = decryptionCertificate;
				sbx200jo.a(ref __ref);
				decryptionCertificate = (sbx200w)__ref;
			}
			{
				object __ref = externalCrypto;
				sbx200jo.a(ref __ref);
				externalCrypto = (sbx200ab)__ref;
			}
			{
				object __ref = message;
				sbx200jo.a(ref __ref);
				message = (sbx200ch)__ref;
			}
			{
				object __ref = securityInfo;
				sbx200jo.a(ref __ref);
				securityInfo = (sbx200ct)__ref;
			}
			{
				object __ref = signingCertificate;
				sbx200jo.a(ref __ref);
				signingCertificate = (sbx200w)__ref;
			}
			{
				object __ref = usedCertificates;
				sbx200jo.a(ref __ref);
				usedCertificates = (sbx200u)__ref;
			}
			{
				object __ref = validationSettings;
				sbx200jo.a(ref __ref);
				validationSettings = (sbx200kx)__ref;
			}
			base.cj();
		}
		
		public static void e()
		{
			b(sbx200cq.mz.a);
		}
		
		public static void c()
		{
			a(sbx200cq.mz.a);
		}
		
		/// <summary>
		/// Linear search of message.bsx comparing ID with ==; returns the first matching index or
		/// -1. Example: IDs ["x","y"] and id "y" give 1.
		/// </summary>
		public int a(string id)
		{
			int index;
			int result = - 1;
			int end = message.bsx.Count - 1;
			index = 0;
			if (index <= end)
			{
				end++;
				do
				{
					if (message.bsx.a(index).ID == id)
					{
						result = index;
						return result;
					}
					index++;
				}
				while (index != end);
			}
			return result;
		}
		
		public void b(string fileName)
		{
			sbx200cq self = this;
			// The stream from sbx200ki.e is passed to sbx200jo.a in the finally block, even when
			// parsing throws.
			Stream stream = sbx200ki.e(fileName);
			try
			{
				self.ReadMessage(stream);
			}
			finally
			{
				object released = stream;
				sbx200jo.a(ref released);
				stream = (Stream)released;
			}
		}
		
		public void b(Stream stream)
		{
			sbx200cq self = this;
			// The caller's stream is used directly and is left for the caller to handle.
			self.ReadMessage(stream);
		}
		
		public void a(byte[] data)
		{
			sbx200cq self = this;
			MemoryStream stream = new MemoryStream();
			try
			{
				stream.Write(data, 0, data != null?((Array)data).Length:0);
				// Write leaves the position at the end, so without this rewind the parser would
				// start reading at the end of the data.
				stream.Position = 0;
				self.ReadMessage((Stream)stream);
			}
			finally
			{
				object released = stream;
				sbx200jo.a(ref released);
				stream = (MemoryStream)released;
			}
		}
		
		public sbx200cr j()
		{
			sbx200cr result = message.Attachments;
			return result;
		}
		
		public sbx200cs k()
		{
			sbx200cs result = message.BccAddresses;
			return result;
		}
		
		public sbx200u m()
		{
			sbx200u result = validationSettings.BlockedCertificates;
			return result;
		}
		
		public sbx200cs n()
		{
			sbx200cs result = message.CcAddresses;
			return result;
		}
		
		public byte[] o()
		{
			byte[] result = sbx200jo.h();
			return result;
		}
		
		public sbx200w p()
		{
			sbx200w result = decryptionCertificate;
			return result;
		}
		
		public sbx200ab r()
		{
			sbx200ab result = externalCrypto;
			return result;
		}
		
		public sbx200cs s()
		{
			sbx200cs result = message.FromAddresses;
			return result;
		}
		
		public bool t()
		{
			bool result = validationSettings.IgnoreChainValidationErrors;
			return result;
		}
		
		public sbx200u u()
		{
			sbx200u result = validationSettings.KnownCertificates;
			return result;
		}
		
		public sbx200ac v()
		{
			sbx200ac result = validationSettings.KnownCRLs;
			return result;
		}
		
		public sbx200ad w()
		{
			sbx200ad result = validationSettings.KnownOCSPs;
			return result;
		}
		
		public sbx200ch x()
		{
			sbx200ch result = message;
			return result;
		}
		
		public bool y()
		{
			bool result = validationSettings.OfflineMode;
			return result;
		}
		
		public sbx200b6 z()
		{
			sbx200b6 result = message.OtherHeaders;
			return result;
		}
		
		public string aa()
		{
			string result = profile;
			return result;
		}
		
		public sbx200ae ab()
		{
			sbx200ae result = validationSettings.Proxy;
			return result;
		}
		
		public int ac()
		{
			int result = validationSettings.RevocationCheck;
			return result;
		}
		
		public sbx200cs ad()
		{
			sbx200cs result = message.ReplyToAddresses;
			return result;
		}
		
		public sbx200ct ae()
		{
			sbx200ct result = securityInfo;
			return result;
		}
		
		public sbx200cu af()
		{
			sbx200cu result = message.SenderAddress;
			return result;
		}
		
		public sbx200cs ag()
		{
			sbx200cs result = message.SendToAddresses;
			return result;
		}
		
		public sbx200w ah()
		{
			sbx200w result = signingCertificate;
			return result;
		}
		
		public sbx200af ai()
		{
			sbx200af result = validationSettings.SocketSettings;
			return result;
		}
		
		public sbx200ag aj()
		{
			sbx200ag result = validationSettings.TLSSettings;
			return result;
		}
		
		public sbx200u al()
		{
			sbx200u result = validationSettings.TrustedCertificates;
			return result;
		}
		
		public sbx200u am()
		{
			sbx200u result = usedCertificates;
			return result;
		}
		
		public string ao()
		{
			string result = sbx200jo.d(validationMoment);
			return result;
		}
		
		public void a(sbx200u value)
		{
			validationSettings.BlockedCertificates = value;
		}
		
		/// <summary>
		/// Assigning the same instance does nothing. Otherwise the old certificate goes to
		/// sbx200jo.a, a null value leaves the field cleared, and any other value is cloned into a
		/// new sbx200w instead of being stored as given.
		/// </summary>
		public void a(sbx200w value)
		{
			if ((object)value == (object)decryptionCertificate)
			{
				return ;
			}
			{
				object __ref = decryptionCertificate;
				sbx200jo.a(ref __ref);
				decryptionCertificate = (sbx200w)__ref;
			}
			if (value == null)
			{
				return ;
			}
			decryptionCertificate = new sbx200w();
			value.NativeCertificate.Clone((SBX509.TElX509Certificate)decryptionCertificate.NativeCertificate, true);
		}
		
		public void a(bool value)
		{
			validationSettings.IgnoreChainValidationErrors = value;
		}
		
		public void b(sbx200u value)
		{
			validationSettings.KnownCertificates = value;
		}
		
		public void a(sbx200ac value)
		{
			validationSettings.KnownCRLs = value;
		}
		
		public void a(sbx200ad value)
		{
			validationSettings.KnownOCSPs = value;
		}
		
		/// <summary>
		/// The same instance or null is ignored; otherwise message.j(value) runs on the existing
		/// object, so the message field keeps its reference.
		/// </summary>
		public void a(sbx200ch value)
		{
			if ((object)value == (object)message)
			{
				return ;
			}
			if (value != null)
			{
				message.j(value);
			}
		}
		
		public void b(bool value)
		{
			validationSettings.OfflineMode = value;
		}
		
		public void a(int value)
		{
			validationSettings.RevocationCheck = value;
		}
		
		public void c(sbx200u value)
		{
			validationSettings.TrustedCertificates = value;
		}
		
		public void c(string value)
		{
			validationMoment = sbx200jo.w(value);
		}
		
		public void d(string value)
		{
			profile = value;
		}
		
		/// <summary>
		/// The public properties from here on only forward to the matching getter and setter
		/// methods above.
		/// </summary>
		public sbx200cr Attachments
		{
			get
			{
				sbx200cq self = this;
				return self.j();
			}
			
		}
		
		public sbx200cs Bcc
		{
			get
			{
				sbx200cq self = this;
				return self.k();
			}
			
		}
		
		public sbx200u BlockedCertificates
		{
			get
			{
				sbx200cq self = this;
				return self.m();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public sbx200cs Cc
		{
			get
			{
				sbx200cq self = this;
				return self.n();
			}
			
		}
		
		public sbx200w DecryptionCertificate
		{
			get
			{
				sbx200cq self = this;
				return self.p();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public bool IgnoreChainValidationErrors
		{
			get
			{
				sbx200cq self = this;
				return self.t();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public sbx200ab ExternalCrypto
		{
			get
			{
				sbx200cq self = this;
				return self.r();
			}
			
		}
		
		public sbx200cs From
		{
			get
			{
				sbx200cq self = this;
				return self.s();
			}
			
		}
		
		public sbx200u KnownCertificates
		{
			get
			{
				sbx200cq self = this;
				return self.u();
			}
			
			set
			{
				sbx200cq self = this;
				self.b(value);
			}
			
		}
		
		public sbx200ac KnownCRLs
		{
			get
			{
				sbx200cq self = this;
				return self.v();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public sbx200ad KnownOCSPs
		{
			get
			{
				sbx200cq self = this;
				return self.w();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public sbx200ch Message
		{
			get
			{
				sbx200cq self = this;
				return self.x();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public bool OfflineMode
		{
			get
			{
				sbx200cq self = this;
				return self.y();
			}
			
			set
			{
				sbx200cq self = this;
				self.b(value);
			}
			
		}
		
		public sbx200b6 OtherHeaders
		{
			get
			{
				sbx200cq self = this;
				return self.z();
			}
			
		}
		
		public int RevocationCheck
		{
			get
			{
				sbx200cq self = this;
				return self.ac();
			}
			
			set
			{
				sbx200cq self = this;
				self.a(value);
			}
			
		}
		
		public sbx200cs ReplyTo
		{
			get
			{
				sbx200cq self = this;
				return self.ad();
			}
			
		}
		
		public sbx200ae Proxy
		{
			get
			{
				sbx200cq self = this;
				return self.ab();
			}
			
		}
		
		public sbx200ct SecurityInfo
		{
			get
			{
				sbx200cq self = this;
				return self.ae();
			}
			
		}
		
		public sbx200cu Sender
		{
			get
			{
				sbx200cq self = this;
				return self.af();
			}
			
		}
		
		public sbx200cs SendTo
		{
			get
			{
				sbx200cq self = this;
				return self.ag();
			}
			
		}
		
		public sbx200w SigningCertificate
		{
			get
			{
				sbx200cq self = this;
				return self.ah();
			}
			
		}
		
		public sbx200af SocketSettings
		{
			get
			{
				sbx200cq self = this;
				return self.ai();
			}
			
		}
		
		public sbx200ag TLSSettings
		{
			get
			{
				sbx200cq self = this;
				return self.aj();
			}
			
		}
		
		public sbx200u TrustedCertificates
		{
			get
			{
				sbx200cq self = this;
				return self.al();
			}
			
			set
			{
				sbx200cq self = this;
				self.c(value);
			}
			
		}
		
		public sbx200u UsedCertificates
		{
			get
			{
				sbx200cq self = this;
				return self.am();
			}
			
		}
		
		public string ValidationMoment
		{
			get
			{
				sbx200cq self = this;
				return self.ao();
			}
			
			set
			{
				sbx200cq self = this;
				self.c(value);
			}
			
		}
		
		public string Profile
		{
			get
			{
				sbx200cq self = this;
				return self.aa();
			}
			
			set
			{
				sbx200cq self = this;
				self.d(value);
			}
			
		}
		
		/// <summary>
		/// Every instance returns the same static mz object.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return sbx200cq.mz.a;
		}
		
		/// <summary>
		/// Holds a single static instance, created in the static constructor, which reports the
		/// type, builds new instances through cf, and passes itself to the static registration
		/// helpers through cg and ch.
		/// </summary>
		public class mz : sbx200kg.li
		{
			public static readonly mz a;
			
			protected mz()
			{
			}
			
			static mz()
			{
				a = new sbx200cq.mz();
			}
			
			public override Type ce()
			{
				return typeof(sbx200cq);
			}
			
			public override object cf(object ownerObject, object parameter)
			{
				return new sbx200cq(ownerObject, parameter);
			}
			
			public override void cg()
			{
				sbx200cq.b(this);
			}
			
			public override void ch()
			{
				sbx200cq.a(this);
			}
		}
		
		/// <summary>
		/// Both helpers forward the type information unchanged to sbx200t.
		/// </summary>
		public static void b(sbx200t.lj info)
		{
			sbx200t.b(info);
		}
		
		public static void a(sbx200t.lj info)
		{
			sbx200t.a(info);
		}
	}
}
