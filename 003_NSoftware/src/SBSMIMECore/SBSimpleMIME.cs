/*
 * TElSimpleSMIMEOptions only stores signing and encryption choices, and TElSimpleMIMEMessage
 * builds a MIME email from simple fields and writes it out. The message keeps recipients, body
 * texts, custom headers and attachments in its own lists. On each save, PrepareForSaving clears
 * the wrapped TElMessage and rebuilds its part tree and root headers from those lists.
 * SaveToStream and SaveToText then assemble the tree into bytes; when a DomainKeys signer is set,
 * the bytes are first gathered in memory so DKSign can put the signature header lines in front.
 * Charset and the encodings live on the wrapped message itself, while priority and addresses are
 * kept locally and copied over only when saving.
 */
using System;
using SBTypes;

namespace SBSMIMECore
{
	/// <summary>
	/// A plain holder of settings: nothing in this class acts on the values, and Assign copies them
	/// from one instance to another.
	/// </summary>
	public class TElSimpleSMIMEOptions : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool fSignBeforeCrypt;
		protected internal bool FEncryptMessage;
		protected internal bool FSignMessage;
		protected internal bool FSignOnlyClearFormat;
		protected internal bool FSignRootHeader;
		protected internal string FMicalg;
		protected internal int FEncryptAlgorithm;
		protected internal int FEncryptBitsInKey;
		protected internal bool FIncludeIssuerCertificates;
		protected internal DateTime FSignTime;
		protected internal bool FAlignEncryptedKey;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal bool FIgnoreCertAddress;
		protected internal TElSimpleSMIMEMessage FMessage;

		/// <summary>
		/// Only stores the reference; the options object never frees the manager, and Destroy
		/// merely clears it through this setter.
		/// </summary>
		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}
		
		/// <summary>
		/// Copies the signing and encryption fields one by one; the crypto provider manager, the
		/// IgnoreCertAddress flag and the FMessage reference on this instance are left as they
		/// were.
		/// </summary>
		public void Assign(TElSimpleSMIMEOptions Source)
		{
			fSignBeforeCrypt = Source.fSignBeforeCrypt;
			FEncryptMessage = Source.FEncryptMessage;
			FSignMessage = Source.FSignMessage;
			FSignOnlyClearFormat = Source.FSignOnlyClearFormat;
			FSignRootHeader = Source.FSignRootHeader;
			FMicalg = Source.FMicalg;
			FEncryptAlgorithm = Source.FEncryptAlgorithm;
			FEncryptBitsInKey = Source.FEncryptBitsInKey;
			FIncludeIssuerCertificates = Source.FIncludeIssuerCertificates;
			FSignTime = Source.FSignTime;
			FAlignEncryptedKey = Source.FAlignEncryptedKey;
		}
		
		/// <summary>
		/// Defaults are a 128-bit key, "sha1" as the MIC algorithm name and signing before
		/// encryption. Booleans not set here, such as EncryptMessage, SignMessage, SignRootHeader
		/// and IncludeIssuerCertificates, start false, and SignTime starts at default(DateTime).
		/// </summary>
		public TElSimpleSMIMEOptions()
		{
			FAlignEncryptedKey = false;
			FCryptoProviderManager = null;
			FEncryptAlgorithm = 28675;
			FEncryptBitsInKey = 128;
			FIgnoreCertAddress = false;
			FMicalg = "sha1";
			fSignBeforeCrypt = true;
			FSignOnlyClearFormat = false;
		}
		
		public override void Destroy()
		{
			// Goes through the property setter, so the manager is dropped, not freed.
			CryptoProviderManager = null;
			SBUtils.__Global.ReleaseString(ref FMicalg);
			base.Destroy();
		}
		
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { SetCryptoProviderManager(value); }
		}
		
		public bool EncryptMessage
		{
			get { return FEncryptMessage; }
			set { FEncryptMessage = value; }
		}
		
		public bool SignMessage
		{
			get { return FSignMessage; }
			set { FSignMessage = value; }
		}
		
		public bool SignBeforeCrypt
		{
			get { return fSignBeforeCrypt; }
			set { fSignBeforeCrypt = value; }
		}
		
		public bool SignOnlyClearFormat
		{
			get { return FSignOnlyClearFormat; }
			set { FSignOnlyClearFormat = value; }
		}
		
		public string MicAlg
		{
			get { return FMicalg; }
			set { FMicalg = value; }
		}
		
		public int EncryptAlgorithm
		{
			get { return FEncryptAlgorithm; }
			set { FEncryptAlgorithm = value; }
		}
		
		public int EnryptBitsInKey
		{
			get { return FEncryptBitsInKey; }
			set { FEncryptBitsInKey = value; }
		}
		
		public bool IncludeIssuerCertificates
		{
			get { return FIncludeIssuerCertificates; }
			set { FIncludeIssuerCertificates = value; }
		}
		
		public bool SignRootHeader
		{
			get { return FSignRootHeader; }
			set { FSignRootHeader = value; }
		}
		
		public DateTime SignTime
		{
			get { return FSignTime; }
			set { FSignTime = value; }
		}
		
		public bool AlignEncryptedKey
		{
			get { return FAlignEncryptedKey; }
			set { FAlignEncryptedKey = value; }
		}
		
		public bool IgnoreCertAddress
		{
			get { return FIgnoreCertAddress; }
			set { FIgnoreCertAddress = value; }
		}
	}
	
	internal static class TElSMimeError
	{
		public static short Value;
	}
	
	internal static class TElSMimeErrors
	{
		public static short Value;
	}
}

namespace SBSimpleMIME
{
	/// <summary>
	/// Fields set through properties are only stored until a save; PrepareForSaving turns them into
	/// the wrapped TElMessage each time, so repeated saves rebuild the message from scratch.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSimpleMIMEMessage : SBBaseClasses.TSBComponentBase
	{
		protected internal string FSender;
		protected internal string FFrom;
		protected internal SBStringList.TElStringList FTo;
		protected internal SBStringList.TElStringList FCC;
		protected internal SBStringList.TElStringList FBCC;
		protected internal string FInReplyTo;
		protected internal SBMIME.TElMIMEMessagePriority FPriority;
		protected internal string FReplyTo;
		protected internal bool FRequestDeliveryReceipt;
		protected internal bool FRequestReadReceipt;
		protected internal string FSubject;
		/// <summary>
		/// The wrapped message that holds the built part tree; it is created in the constructor,
		/// rebuilt on every save and freed in Destroy.
		/// </summary>
		protected internal SBMIME.TElMessage FMessage;
		protected internal SBStringList.TElStringList FBodyPlain;
		protected internal SBStringList.TElStringList FBodyHTML;
		protected internal SBStringList.TElStringList FCustomHeaders;
		/// <summary>
		/// Attachments are owned by this list: DeleteAttachment and Destroy free them.
		/// </summary>
		protected internal SBLists.ArrayList FAttachments;
		protected internal bool FIsHTML;
		/// <summary>
		/// Only referenced; Destroy does not free the signer.
		/// </summary>
		protected internal SBDomainKeys.TElDomainKeysSigner FDomainKeysSigner;
		protected internal string FXMailer;

		/// <summary>
		/// Replaces Message with the DomainKeys header lines followed by the original text.
		/// ProcessMessage must run over the whole message before Sign can produce the headers.
		/// </summary>
		protected internal void DKSign(ref byte[] Message)
		{
			string S = SBUtils.__Global.StringOfBytes(Message);
			try
			{
				int Ret = FDomainKeysSigner.ProcessMessage(S);
				// Any nonzero result is passed on as the code of the exception.
				if (Ret != 0)
					throw new SBMIME.EElMIMEError((int)Ret, "DomainKeys signing failed due to error %d", Ret);
				SBStringList.TElStringList HdrList = new SBStringList.TElStringList();
				try
				{
					// Sign fills HdrList with the signature header lines, which are then put in
					// front of the unchanged body text.
					Ret = FDomainKeysSigner.Sign(HdrList);
					if (Ret != 0)
						throw new SBMIME.EElMIMEError((int)Ret, "DomainKeys signing failed due to error %d", Ret);
					Message = SBUtils.__Global.BytesOfString(HdrList.Text + S);
				}
				finally
				{
					// FreeAndNil takes an object by ref, so the list goes through a temporary and
					// is cast back.
					object Obj = HdrList;
					SBUtils.__Global.FreeAndNil(ref Obj);
					HdrList = (SBStringList.TElStringList)Obj;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
			}
		}
		
		/// <summary>
		/// Returns the assembler's code, 0 on success; both save methods throw on anything else.
		/// Being virtual, it lets a subclass change how the tree is written, and each save path
		/// goes through it.
		/// </summary>
		protected internal virtual int DoAssemble(System.IO.Stream Stream)
		{
			int result  = FMessage.AssembleMessage(Stream, false);
			return result;
		}
		
		/// <summary>
		/// Rebuilds the whole message: body parts first, then the root part, root headers and
		/// attachment parts. It must run before DoAssemble, because until then FMessage holds only
		/// the previous build.
		/// </summary>
		protected internal void PrepareForSaving()
		{
			TElSimpleMIMEMessage Self = this;
			SBMIME.TElMessagePart RootPart = null, Part = null, Part2 = null;
			string Charset = "", Encoding = "", AttachEncoding = "";
			// The encodings and charset are saved before Clear(true) and put back after
			// SetMainPart, so the values set through the Charset, BodyEncoding, AttachEncoding and
			// HeaderEncoding properties hold for the rebuilt message.
			SBMIME.TElHeaderEncoding FOldEncoding = FMessage.HeaderEncoding;
			// Save old encodings
			Charset =  FMessage.Charset;
			Encoding =  FMessage.BodyEncoding;
			AttachEncoding =  FMessage.AttachEncoding;
			// clear message structure
			FMessage.Clear(true);
			// A single text part is used unless both bodies have lines. With no HTML lines it is
			// plain text, even when BodyPlain is also empty. With HTML lines but no plain ones it
			// gets the html subtype. For example, 3 plain lines and 0 HTML lines give one plain
			// part.
			if ((FBodyPlain.Count == 0) || ((FBodyHTML.Count == 0)))
			{
				Part = new SBMIME.TElPlainTextPart(FMessage, null);
				if (FBodyHTML.Count == 0)
					((SBMIME.TElPlainTextPart)Part).SetText(FBodyPlain.Text);
				else
				{
					((SBMIME.TElPlainTextPart)Part).SetContentSubtype("html", false);
					((SBMIME.TElPlainTextPart)Part).SetText(FBodyHTML.Text);
				}
			}
			else
			{
				// Both bodies present: a multipart/alternative holding the plain part first and
				// the HTML part second.
				Part = new SBMIME.TElMultiPartList(FMessage, null);
				((SBMIME.TElMultiPartList)Part).SetContentSubtype("alternative", false);
				Part2 = new SBMIME.TElPlainTextPart(FMessage, Part);
				((SBMIME.TElMultiPartList)Part).AddPart(Part2, false, -1);
				((SBMIME.TElPlainTextPart)Part2).SetText(FBodyPlain.Text);
				Part2 = new SBMIME.TElPlainTextPart(FMessage, Part);
				((SBMIME.TElMultiPartList)Part).AddPart(Part2, false, -1);
				((SBMIME.TElPlainTextPart)Part2).SetContentSubtype("html", false);
				((SBMIME.TElPlainTextPart)Part2).SetText(FBodyHTML.Text);
			}
			// Any entry in the attachment list wraps the body in a multipart/mixed root, even if
			// every attachment is later skipped for lacking a stream.
			if (FAttachments.Count != 0)
			{
				RootPart = new SBMIME.TElMultiPartList(FMessage, null);
				((SBMIME.TElMultiPartList)RootPart).AddPart(Part, false, -1);
				((SBMIME.TElMultiPartList)RootPart).SetContentSubtype("mixed", false);
			}
			else
				RootPart = Part;
			FMessage.SetMainPart(RootPart, false);
			// restore old encodings
			FMessage.HeaderEncoding = FOldEncoding;
			// Restored after the new main part is set, with the values saved at the start.
			FMessage.Charset = Charset;
			FMessage.BodyEncoding = Encoding;
			FMessage.AttachEncoding = AttachEncoding;
			// assign From to root header
			FMessage.From.Clear();
			// From is the only required field. The exception comes after the part tree has already
			// been rebuilt, so FMessage is left half-filled.
			if (SBStrUtils.__Global.StringIsEmpty(FFrom))
				throw new SBMIME.EElMIMEError(161793, "Mandatory field %s is empty", "From");
			// Every address, here and in the lists below, is added with an empty display name and
			// the whole string as the address.
			FMessage.From.AddAddress(SBStrUtils.__Global.EmptyString, FFrom);
			// assign Sender to root header
			FMessage.Sender.Clear();
			if (!(SBStrUtils.__Global.StringIsEmpty(FSender)))
				FMessage.Sender.AddAddress(SBStrUtils.__Global.EmptyString, FSender);
			// assign To to root header
			FMessage.To_.Clear();
			int i, i__1, p1, p2;
			string S = "";
			// Each entry of To_, CC and BCC becomes one address, in list order; empty lists leave
			// the cleared header empty.
			if (FTo.Count > 0)
			{
				for (i = 0, i__1 = FTo.Count - 1; i <= i__1; i++)
					FMessage.To_.AddAddress(SBStrUtils.__Global.EmptyString, (string)FTo[i]);
			}
			// assign CC to root header
			FMessage.CC.Clear();
			if (FCC.Count > 0)
			{
				for (i = 0, i__1 = FCC.Count - 1; i <= i__1; i++)
					FMessage.CC.AddAddress(SBStrUtils.__Global.EmptyString, (string)FCC[i]);
			}
			// assign BCC to root header
			FMessage.BCC.Clear();
			if (FBCC.Count > 0)
			{
				for (i = 0, i__1 = FBCC.Count - 1; i <= i__1; i++)
					FMessage.BCC.AddAddress(SBStrUtils.__Global.EmptyString, (string)FBCC[i]);
			}
			// ReplyTo
			FMessage.ReplyTo.Clear();
			if (!(SBStrUtils.__Global.StringIsEmpty(FReplyTo)))
				FMessage.ReplyTo.AddAddress(SBStrUtils.__Global.EmptyString, FReplyTo);
			// assign InReplyTo to root header
			FMessage.SetInReplyTo(FInReplyTo);
			// assign Subject to root header
			FMessage.SetSubject(FSubject);
			// Priority and both receipt flags are copied from local fields here, so
			// FMessage.Priority, read by GetPriority_, matches the Priority property only after a
			// save.
			FMessage.Priority = FPriority;
			FMessage.RequestReadReceipt = FRequestReadReceipt;
			FMessage.RequestDeliveryReceipt = FRequestDeliveryReceipt;
			// XMailer starts empty, so no X-Mailer header is written unless it is set. MainPart is
			// the root part set above.
			if (!(SBStrUtils.__Global.StringIsEmpty(FXMailer)))
				FMessage.MainPart.SetFieldValue("X-Mailer", FXMailer, true);
			// assign custom headers to root part header
			if (FCustomHeaders.Count > 0)
			{
				int i__2;
				// Each custom line is split at whichever of ':' ((char)58) or '=' ((char)61) comes
				// first, and leading spaces are trimmed from the value. "X-Tag: a=b" has p1=5 and
				// p2=8, so the colon wins and gives name "X-Tag" and value "a=b". "Key=Val" gives
				// "Key" and "Val". A line with neither separator is skipped without error.
				for (i = 0, i__2 = FCustomHeaders.Count - 1; i <= i__2; i++)
				{
					S = (string)FCustomHeaders[i];
					p1 = SBStrUtils.__Global.StringIndexOf(S, (char)(58));
					p2 = SBStrUtils.__Global.StringIndexOf(S, (char)(61));
					// The header goes on RootPart, which is the multipart/mixed wrapper when
					// attachments exist, not the text part.
					if ((p1 >= 0) && ((p2 < 0) || (p1 < p2)))
						RootPart.Header.AddField(SBStrUtils.__Global.StringSubstring(S, 0, (p1 - 0)), SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(S, p1 + 1)), false);
					else
						if ((p2 >= 0) && ((p1 < 0) || (p2 < p1)))
							RootPart.Header.AddField(SBStrUtils.__Global.StringSubstring(S, 0, (p2 - 0)), SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(S, p2 + 1)), false);
				}
			}
			
			// assign each attachment to PartList
			// with appropriate headers
			if (FAttachments.Count > 0)
			{
				TElSimpleMIMEAttachment Attachment = null;
				SBMIME.TElMessageHeaderField AttachField = null;
				int i__3;
				// Each attachment becomes a child of the mixed root, in list order.
				for (i = 0, i__3 = FAttachments.Count - 1; i <= i__3; i++)
				{
					Attachment = FAttachments[i] as TElSimpleMIMEAttachment;
					// An attachment with no ContentStream adds no part at all.
					if (Attachment.ContentStream == null)
						continue;
					Part = new SBMIME.TElMessagePart(FMessage, RootPart);
					((SBMIME.TElMessagePart)RootPart).AddPart(Part);
					// The attachment name is written twice, as the name parameter of Content-Type
					// and as the filename parameter of Content-Disposition.
					AttachField = Part.Header.AddField("Content-Type", Attachment.ContentType, true);
					AttachField.AddParam("name", Attachment.Name);
					AttachField = Part.Header.AddField("Content-Disposition", Attachment.ContentDisposition, true);
					AttachField.AddParam("filename", Attachment.Name);
					if (!(SBStrUtils.__Global.StringIsEmpty(Attachment.ContentId)))
						Part.Header.AddField("Content-ID", Attachment.ContentId, true);
					// Reads FMessage.AttachEncoding, which was restored above, so every attachment
					// part uses the same transfer encoding.
					Part.Header.AddField("Content-Transfer-Encoding", Self.AttachEncoding, true);
					// The stream is rewound so the whole content is taken. Its length is cast to
					// int, and the stream stays owned by the attachment.
					Attachment.ContentStream.Position = 0;
					Part.SetData(Attachment.ContentStream, (int)Attachment.ContentStream.Length, true);
				}
			}
			
		}
		
		protected internal string GetAttachEncoding()
		{
			string result  = FMessage.AttachEncoding;
			return result;
		}
		
		/// <summary>
		/// The list setters below copy the given list's contents into the owned list with Assign;
		/// the caller's list is not kept.
		/// </summary>
		protected internal void SetBodyPlain(SBStringList.TElStringList Value)
		{
			FBodyPlain.Assign(Value);
		}
		
		protected internal void SetBodyHTML(SBStringList.TElStringList Value)
		{
			FBodyHTML.Assign(Value);
		}
		
		protected internal void SetTo(SBStringList.TElStringList Value)
		{
			FTo.Assign(Value);
		}
		
		protected internal void SetCC(SBStringList.TElStringList Value)
		{
			FCC.Assign(Value);
		}
		
		protected internal void SetBCC(SBStringList.TElStringList Value)
		{
			FBCC.Assign(Value);
		}
		
		protected internal int GetAttachmentCount()
		{
			int result  = FAttachments.Count;
			return result;
		}
		
		protected internal string GetBodyEncoding()
		{
			string result  = FMessage.BodyEncoding;
			return result;
		}
		
		protected internal string GetCharset()
		{
			string result  = FMessage.Charset;
			return result;
		}
		
		protected internal SBMIME.TElHeaderEncoding GetHeaderEncoding()
		{
			SBMIME.TElHeaderEncoding result  = FMessage.HeaderEncoding;
			return result;
		}
		
		/// <summary>
		/// Reads the wrapped message, unlike the Priority property, which reads the locally kept
		/// FPriority.
		/// </summary>
		protected internal SBMIME.TElMIMEMessagePriority GetPriority_()
		{
			SBMIME.TElMIMEMessagePriority result  = FMessage.Priority;
			return result;
		}
		
		/// <summary>
		/// The encoding and charset setters write straight to FMessage, so they take effect without
		/// waiting for PrepareForSaving.
		/// </summary>
		protected internal void SetAttachEncoding(string Value)
		{
			FMessage.AttachEncoding = Value;
		}
		
		protected internal void SetBodyEncoding(string Value)
		{
			FMessage.BodyEncoding = Value;
		}
		
		protected internal void SetCharset(string Value)
		{
			FMessage.Charset = Value;
		}
		
		protected internal void SetCustomHeaders(SBStringList.TElStringList Value)
		{
			FCustomHeaders.Assign(Value);
		}
		
		protected internal void SetDomainKeysSigner(SBDomainKeys.TElDomainKeysSigner Value)
		{
			FDomainKeysSigner = Value;
		}
		
		protected internal void SetHeaderEncoding(SBMIME.TElHeaderEncoding Value)
		{
			FMessage.HeaderEncoding = Value;
		}
		
		/// <summary>
		/// The "as" cast yields null for an element of another type. An index outside the list is
		/// not checked here.
		/// </summary>
		protected TElSimpleMIMEAttachment GetAttachment(int Index)
		{
			TElSimpleMIMEAttachment result  = FAttachments[Index] as TElSimpleMIMEAttachment;
			return result;
		}
				
		/// <summary>
		/// String fields other than XMailer start null. The StringIsEmpty checks in
		/// PrepareForSaving treat them as unset, except From, which then makes saving throw.
		/// </summary>
		public TElSimpleMIMEMessage() : base()
		{
			FMessage = new SBMIME.TElMessage("");
			FAttachments = new SBLists.ArrayList();
			FBCC = new SBStringList.TElStringList();
			FBodyHTML = new SBStringList.TElStringList();
			FBodyPlain = new SBStringList.TElStringList();
			FCC = new SBStringList.TElStringList();
			FCustomHeaders = new SBStringList.TElStringList();
			FTo = new SBStringList.TElStringList();
			FPriority = SBMIME.TElMIMEMessagePriority.mpNormal;
			FXMailer = SBStrUtils.__Global.EmptyString;
		}
		
		/// <summary>
		/// Frees every attachment, then each owned list, then the wrapped message. The DomainKeys
		/// signer is left alone.
		/// </summary>
		public override void Destroy()
		{
			int i, i__1;
			TElSimpleMIMEAttachment Attachment = null;
			object Obj;
			for (i = 0, i__1 = FAttachments.Count - 1; i <= i__1; i++)
			{
				Attachment = FAttachments[i] as TElSimpleMIMEAttachment;
				// The slot is cleared before the attachment is freed, so the list never holds a
				// freed object.
				FAttachments[i] = null;
				Obj = Attachment;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Attachment = (TElSimpleMIMEAttachment)Obj;
			}
			Obj = FAttachments;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAttachments = (SBLists.ArrayList)Obj;
			Obj = FBCC;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FBCC = (SBStringList.TElStringList)Obj;
			Obj = FBodyHTML;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FBodyHTML = (SBStringList.TElStringList)Obj;
			Obj = FBodyPlain;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FBodyPlain = (SBStringList.TElStringList)Obj;
			Obj = FCC;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCC = (SBStringList.TElStringList)Obj;
			Obj = FCustomHeaders;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCustomHeaders = (SBStringList.TElStringList)Obj;
			Obj = FTo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTo = (SBStringList.TElStringList)Obj;
			Obj = FMessage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FMessage = (SBMIME.TElMessage)Obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Creates an empty attachment owned by the message and returns its index; callers fill it
		/// through the indexer.
		/// </summary>
		public int AddAttachment()
		{
			TElSimpleMIMEAttachment Attachment = new TElSimpleMIMEAttachment();
			int result  = FAttachments.Add(Attachment);
			return result;
		}

		/// <summary>
		/// Used for direct access to the message contained in SimpleMIME message component
		/// </summary>
		/// <returns>TElMessage object, initialized by the component</returns>
		public SBMIME.TElMessage GetMessage()
		{
			SBMIME.TElMessage result  = FMessage;
			return result;
		}
		
		/// <summary>
		/// Removes the attachment and frees it.
		/// </summary>
		public void DeleteAttachment(int Index)
		{
			TElSimpleMIMEAttachment Attachment = FAttachments[Index] as TElSimpleMIMEAttachment;
			FAttachments.RemoveAt(Index);
			object Obj = Attachment;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Attachment = (TElSimpleMIMEAttachment)Obj;
		}
		
		public int IndexOfAttachment(TElSimpleMIMEAttachment Attachment)
		{
			int result  = FAttachments.IndexOf(Attachment);
			return result;
		}
		
		/// <summary>
		/// Unlike DeleteAttachment, only removes the attachment from the list without freeing it,
		/// so the caller owns it afterwards.
		/// </summary>
		public void RemoveAttachment(TElSimpleMIMEAttachment Attachment)
		{
			FAttachments.Remove(Attachment);
		}
		
		/// <summary>
		/// Builds the message, then writes it either straight into Stream or, with a signer set,
		/// through a memory buffer so the DomainKeys headers can be put in front.
		/// </summary>
		public void SaveToStream(System.IO.Stream Stream)
		{
			TElSimpleMIMEMessage Self = this;
			int I;
			System.IO.MemoryStream S = null;
			byte[] Buf = null;
			PrepareForSaving();
			// With no signer, the assembler writes straight into the caller's stream and nothing
			// is buffered.
			if (DomainKeysSigner == null)
			{
				I = DoAssemble(Stream);
				if (I != 0)
					throw new SBMIME.EElMIMEError(I, "Message could not be assembled due to error %d", I);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Buf, 0);
				S = new System.IO.MemoryStream();
				try
				{
					I = DoAssemble(S);
					if (I != 0)
						throw new SBMIME.EElMIMEError(I, "Message could not be assembled due to error %d", I);
					S.Position = 0;
					// The buffer is sized to the whole assembled message, rewound to position 0
					// first.
					SBUtils.__Global.SetLength(ref Buf, (int)S.Length);
					S.Read(Buf, 0, (Buf != null) ? Buf.Length : 0);
					// DKSign replaces Buf with a longer array, so the write uses the new length.
					Self.DKSign(ref Buf);
					Stream.Write(Buf, 0, (Buf != null) ? Buf.Length : 0);
				}
				finally
				{
					// The buffer and memory stream are released even when assembling or signing
					// throws.
					SBUtils.__Global.ReleaseArray(ref Buf);
					object Obj = S;
					SBUtils.__Global.FreeAndNil(ref Obj);
					S = (System.IO.MemoryStream)Obj;
				}
			}
		}
		
		/// <summary>
		/// Same build as SaveToStream, but the whole message always goes through memory and ends up
		/// as the text of the given list, replacing its previous lines.
		/// </summary>
		public void SaveToText(SBStringList.TElStringList Text)
		{
			TElSimpleMIMEMessage Self = this;
			System.IO.MemoryStream S = null;
			byte[] Buf = null;
			int I;
			PrepareForSaving();
			SBUtils.__Global.SetLength(ref Buf, 0);
			try
			{
				S = new System.IO.MemoryStream();
				try
				{
					I = DoAssemble(S);
					if (I != 0)
						throw new SBMIME.EElMIMEError(I, "Message could not be assembled due to error %d", I);
					S.Position = 0;
					SBUtils.__Global.SetLength(ref Buf, (int)S.Length);
					S.Read(Buf, 0, (Buf != null) ? Buf.Length : 0);
				}
				finally
				{
					object Obj = S;
					SBUtils.__Global.FreeAndNil(ref Obj);
					S = (System.IO.MemoryStream)Obj;
				}
				// Signing happens after the memory stream is freed; it needs only the byte copy.
				if (Self.DomainKeysSigner != null)
				{
					DKSign(ref Buf);
				}
				// StringOfBytes turns the final bytes, signed or not, into the list's text.
				Text.Text = SBUtils.__Global.StringOfBytes(Buf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// IndexerName makes the indexer appear as "Attachments" instead of the default "Item" to
		/// other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Attachments")]
		public TElSimpleMIMEAttachment this[int Index]
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetAttachment(Index); 
			}
		}
		
		/// <summary>
		/// Stored on the wrapped message, like BodyEncoding, Charset and HeaderEncoding.
		/// </summary>
		public string AttachEncoding
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetAttachEncoding(); 
			}
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetAttachEncoding(value); 
			}
		}
		
		public int AttachmentCount
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetAttachmentCount(); 
			}
		}
		
		public SBStringList.TElStringList BCC
		{
			get { return FBCC; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetBCC(value); 
			}
		}
		
		public string BodyEncoding
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetBodyEncoding(); 
			}
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetBodyEncoding(value); 
			}
		}
		
		public SBStringList.TElStringList BodyHTML
		{
			get { return FBodyHTML; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetBodyHTML(value); 
			}
		}
		
		public SBStringList.TElStringList BodyPlain
		{
			get { return FBodyPlain; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetBodyPlain(value); 
			}
		}
		
		public SBStringList.TElStringList CC
		{
			get { return FCC; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetCC(value); 
			}
		}
		
		public string Charset
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetCharset(); 
			}
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetCharset(value); 
			}
		}
		
		public SBStringList.TElStringList CustomHeaders
		{
			get { return FCustomHeaders; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetCustomHeaders(value); 
			}
		}
		
		public SBDomainKeys.TElDomainKeysSigner DomainKeysSigner
		{
			get { return FDomainKeysSigner; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetDomainKeysSigner(value); 
			}
		}
		
		/// <summary>
		/// Must be non-empty when saving, or PrepareForSaving throws.
		/// </summary>
		public string From
		{
			get { return FFrom; }
			set { FFrom = value; }
		}
		
		public SBMIME.TElHeaderEncoding HeaderEncoding
		{
			get 
			{ 
				TElSimpleMIMEMessage Self = this;
				return Self.GetHeaderEncoding(); 
			}
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetHeaderEncoding(value); 
			}
		}
		
		public string InReplyTo
		{
			get { return FInReplyTo; }
			set { FInReplyTo = value; }
		}
		
		/// <summary>
		/// Only stored. PrepareForSaving picks the HTML part by whether BodyHTML has lines, not by
		/// this flag.
		/// </summary>
		public bool IsHTML
		{
			get { return FIsHTML; }
			set { FIsHTML = value; }
		}
		
		/// <summary>
		/// The trailing underscore matches the wrapped message's To_ property; the setter copies
		/// the list's contents.
		/// </summary>
		public SBStringList.TElStringList To_
		{
			get { return FTo; }
			set 
			{ 
				TElSimpleMIMEMessage Self = this;
				Self.SetTo(value); 
			}
		}
		
		/// <summary>
		/// Kept locally and copied to the wrapped message only in PrepareForSaving; it starts as
		/// mpNormal.
		/// </summary>
		public SBMIME.TElMIMEMessagePriority Priority
		{
			get { return FPriority; }
			set { FPriority = value; }
		}
		
		public bool RequestDeliveryReceipt
		{
			get { return FRequestDeliveryReceipt; }
			set { FRequestDeliveryReceipt = value; }
		}
		
		public bool RequestReadReceipt
		{
			get { return FRequestReadReceipt; }
			set { FRequestReadReceipt = value; }
		}
		
		public string ReplyTo
		{
			get { return FReplyTo; }
			set { FReplyTo = value; }
		}
		
		public string Sender
		{
			get { return FSender; }
			set { FSender = value; }
		}
		
		public string Subject
		{
			get { return FSubject; }
			set { FSubject = value; }
		}
		
		/// <summary>
		/// An empty value means no X-Mailer header is written.
		/// </summary>
		public string XMailer
		{
			get { return FXMailer; }
			set { FXMailer = value; }
		}
	}
	
}
