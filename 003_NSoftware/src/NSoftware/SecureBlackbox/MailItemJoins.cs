// The mail-side item wrappers (IMAP mailbox info/status, IMAP message info, IMAP and SMTP server info, mail message) and
// their lists: each core is a glue object of the simple message block / user storage units, named by the wrappers
// under XxxImpl/XxxCore or unqualified.
global using IMAPMailboxInfoImpl = global::SBUserStorage.sbx200h8;
global using IMAPMailboxInfoCore = global::SBUserStorage.sbx200h8;
global using IMAPMailboxInfoListCore = global::SBSimpleMessageBlock.sbx200cg;
global using CoreIMAPMailboxInfoList = global::SBSimpleMessageBlock.sbx200cg;
global using IMAPMessageInfoImpl = global::SBUserStorage.sbx200ia;
global using IMAPMessageInfoCore = global::SBUserStorage.sbx200ia;
global using IMAPMessageInfoListCore = global::SBSimpleMessageBlock.sbx200ci;
global using CoreIMAPMessageInfoList = global::SBSimpleMessageBlock.sbx200ci;
global using IMAPMailboxStatusImpl = global::SBSimpleMessageBlock.sbx200cf;
global using sbx200cf = global::SBSimpleMessageBlock.sbx200cf;
global using sbx200h7 = global::SBUserStorage.sbx200h7;
global using IMAPServerInfoImpl = global::SBSimpleMessageBlock.sbx200cj;
global using sbx200cj = global::SBSimpleMessageBlock.sbx200cj;
global using sbx200ib = global::SBUserStorage.sbx200ib;
global using MailMessageImpl = global::SBSimpleMessageBlock.sbx200ch;
global using sbx200ch = global::SBSimpleMessageBlock.sbx200ch;
global using sbx200h9 = global::SBUserStorage.sbx200h9;
global using SMTPServerInfoCore = global::sbx200f8;
global using InternalSMTPServerInfo = global::sbx200f8;
// The IMAP list wrappers copy into a plain list of item wrappers (as other list wrappers do into ObjectList).
global using InternalArrayList = global::nsoftware.SecureBlackbox.ObjectList;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx and copy names the mail item wrappers call on their glue objects.</summary>
	internal static class MailItemCoreNames
	{
		// IMAP mailbox info (SBUserStorage.sbx200h8)
		public static string GetDelimiter(this SBUserStorage.sbx200h8 o) { return o.Delimiter; }
		public static bool GetHasChildren(this SBUserStorage.sbx200h8 o) { return o.HasChildren; }
		public static bool GetHasNoChildren(this SBUserStorage.sbx200h8 o) { return o.HasNoChildren; }
		public static bool GetMarked(this SBUserStorage.sbx200h8 o) { return o.Marked; }
		public static string GetName(this SBUserStorage.sbx200h8 o) { return o.Name; }
		public static bool GetNoInferiors(this SBUserStorage.sbx200h8 o) { return o.NoInferiors; }
		public static bool GetNoSelect(this SBUserStorage.sbx200h8 o) { return o.NoSelect; }
		public static bool GetUnmarked(this SBUserStorage.sbx200h8 o) { return o.Unmarked; }
		public static sbx200hl CloneObject(this SBUserStorage.sbx200h8 o) { return o.ex(); }

		// IMAP message info (SBUserStorage.sbx200ia)
		public static string GetDate(this SBUserStorage.sbx200ia o) { return o.Date; }
		public static int GetFlags(this SBUserStorage.sbx200ia o) { return o.Flags; }
		public static string GetFrom(this SBUserStorage.sbx200ia o) { return o.From; }
		public static string GetInternalDate(this SBUserStorage.sbx200ia o) { return o.InternalDate; }
		public static string GetSentTo(this SBUserStorage.sbx200ia o) { return o.SentTo; }
		public static long GetSize(this SBUserStorage.sbx200ia o) { return o.Size; }
		public static string GetSubject(this SBUserStorage.sbx200ia o) { return o.Subject; }
		public static int GetUID(this SBUserStorage.sbx200ia o) { return o.UID; }
		public static sbx200hl CloneObject(this SBUserStorage.sbx200ia o) { return o.ex(); }

		// IMAP mailbox status (SBSimpleMessageBlock.sbx200cf)
		public static int GetMessageFlags(this SBSimpleMessageBlock.sbx200cf o) { return o.MessageFlags; }
		public static string GetName(this SBSimpleMessageBlock.sbx200cf o) { return o.Name; }
		public static int GetNextUID(this SBSimpleMessageBlock.sbx200cf o) { return o.NextUID; }
		public static int GetPermanentFlags(this SBSimpleMessageBlock.sbx200cf o) { return o.PermanentFlags; }
		public static bool GetReadOnly(this SBSimpleMessageBlock.sbx200cf o) { return o.ReadOnly; }
		public static int GetRecentMessages(this SBSimpleMessageBlock.sbx200cf o) { return o.RecentMessages; }
		public static int GetTotalMessages(this SBSimpleMessageBlock.sbx200cf o) { return o.TotalMessages; }
		public static int GetUIDValidity(this SBSimpleMessageBlock.sbx200cf o) { return o.UIDValidity; }
		public static int GetUnseenMessages(this SBSimpleMessageBlock.sbx200cf o) { return o.UnseenMessages; }
		public static sbx200hl CreateCopy(this SBSimpleMessageBlock.sbx200cf o) { return o.ex(); }

		// IMAP server info (SBSimpleMessageBlock.sbx200cj)
		public static string GetCapabilities(this SBSimpleMessageBlock.sbx200cj o) { return o.Capabilities; }
		public static bool GetIdleSupported(this SBSimpleMessageBlock.sbx200cj o) { return o.IdleSupported; }
		public static bool GetLoginDisabled(this SBSimpleMessageBlock.sbx200cj o) { return o.LoginDisabled; }
		public static sbx200hl CreateCopy(this SBSimpleMessageBlock.sbx200cj o) { return o.ex(); }

		// SMTP server info (sbx200f8)
		public static bool GetAuthLoginSupported(this global::sbx200f8 o) { return o.AuthLoginSupported; }
		public static bool GetAuthPlainSupported(this global::sbx200f8 o) { return o.AuthPlainSupported; }
		public static bool GetAvailable(this global::sbx200f8 o) { return o.Available; }
		public static bool GetBinarySupported(this global::sbx200f8 o) { return o.BinarySupported; }
		public static bool GetChunkingSupported(this global::sbx200f8 o) { return o.ChunkingSupported; }
		public static bool GetDsnSupported(this global::sbx200f8 o) { return o.DsnSupported; }
		public static int GetMaxMessageSize(this global::sbx200f8 o) { return o.MaxMessageSize; }
		public static bool GetSaslSupported(this global::sbx200f8 o) { return o.SaslSupported; }
		public static bool GetSizeSupported(this global::sbx200f8 o) { return o.SizeSupported; }
		public static bool GetStatusCodesSupported(this global::sbx200f8 o) { return o.StatusCodesSupported; }
		public static sbx200hl CloneObject(this global::sbx200f8 o) { return o.ex(); }

		// Mail message (SBSimpleMessageBlock.sbx200ch): addresses as text lists, date as ISO text
		public static int GetAttachmentCount(this SBSimpleMessageBlock.sbx200ch m) { return m.e(); }
		public static string GetBcc(this SBSimpleMessageBlock.sbx200ch m) { return m.f(); }
		public static void SetBcc(this SBSimpleMessageBlock.sbx200ch m, string value) { m.b(value); }
		public static string GetCc(this SBSimpleMessageBlock.sbx200ch m) { return m.g(); }
		public static void SetCc(this SBSimpleMessageBlock.sbx200ch m, string value) { m.c(value); }
		public static string GetComments(this SBSimpleMessageBlock.sbx200ch m) { return m.h(); }
		public static void SetComments(this SBSimpleMessageBlock.sbx200ch m, string value) { m.d(value); }
		public static string GetDate(this SBSimpleMessageBlock.sbx200ch m) { return m.j(); }
		public static void SetDate(this SBSimpleMessageBlock.sbx200ch m, string value) { m.e(value); }
		public static bool GetDeliveryReceipt(this SBSimpleMessageBlock.sbx200ch m) { return m.k(); }
		public static void SetDeliveryReceipt(this SBSimpleMessageBlock.sbx200ch m, bool value) { m.a(value); }
		public static string GetFrom(this SBSimpleMessageBlock.sbx200ch m) { return m.m(); }
		public static void SetFrom(this SBSimpleMessageBlock.sbx200ch m, string value) { m.f(value); }
		public static string GetHtmlText(this SBSimpleMessageBlock.sbx200ch m) { return m.n(); }
		public static void SetHtmlText(this SBSimpleMessageBlock.sbx200ch m, string value) { m.g(value); }
		public static string GetID(this SBSimpleMessageBlock.sbx200ch m) { return m.o(); }
		public static void SetID(this SBSimpleMessageBlock.sbx200ch m, string value) { m.h(value); }
		public static string GetInReplyTo(this SBSimpleMessageBlock.sbx200ch m) { return m.p(); }
		public static void SetInReplyTo(this SBSimpleMessageBlock.sbx200ch m, string value) { m.i(value); }
		public static string GetKeywords(this SBSimpleMessageBlock.sbx200ch m) { return m.r(); }
		public static void SetKeywords(this SBSimpleMessageBlock.sbx200ch m, string value) { m.j(value); }
		public static string GetMailer(this SBSimpleMessageBlock.sbx200ch m) { return m.s(); }
		public static string GetPlainText(this SBSimpleMessageBlock.sbx200ch m) { return m.t(); }
		public static void SetPlainText(this SBSimpleMessageBlock.sbx200ch m, string value) { m.k(value); }
		public static int GetPriority(this SBSimpleMessageBlock.sbx200ch m) { return m.u(); }
		public static void SetPriority(this SBSimpleMessageBlock.sbx200ch m, int value) { m.a(value); }
		public static bool GetReadReceipt(this SBSimpleMessageBlock.sbx200ch m) { return m.v(); }
		public static void SetReadReceipt(this SBSimpleMessageBlock.sbx200ch m, bool value) { m.b(value); }
		public static string GetReferences(this SBSimpleMessageBlock.sbx200ch m) { return m.w(); }
		public static void SetReferences(this SBSimpleMessageBlock.sbx200ch m, string value) { m.l(value); }
		public static string GetReplyTo(this SBSimpleMessageBlock.sbx200ch m) { return m.x(); }
		public static void SetReplyTo(this SBSimpleMessageBlock.sbx200ch m, string value) { m.m(value); }
		public static string GetReturnPath(this SBSimpleMessageBlock.sbx200ch m) { return m.y(); }
		public static void SetReturnPath(this SBSimpleMessageBlock.sbx200ch m, string value) { m.n(value); }
		public static string GetSender(this SBSimpleMessageBlock.sbx200ch m) { return m.z(); }
		public static void SetSender(this SBSimpleMessageBlock.sbx200ch m, string value) { m.o(value); }
		public static string GetSendTo(this SBSimpleMessageBlock.sbx200ch m) { return m.aa(); }
		public static void SetSendTo(this SBSimpleMessageBlock.sbx200ch m, string value) { m.p(value); }
		public static string GetSubject(this SBSimpleMessageBlock.sbx200ch m) { return m.ab(); }
		public static void SetSubject(this SBSimpleMessageBlock.sbx200ch m, string value) { m.q(value); }
		public static sbx200hl CreateCopy(this SBSimpleMessageBlock.sbx200ch m) { return m.ex(); }
	}

	/// <summary>Glue list of SMTP server infos (sbx200f8), made as the glue's other typed lists.</summary>
	public class SMTPServerInfoInternalList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			return new SMTPServerInfoInternalList();
		}

		public override sbx200hl b()
		{
			return new global::sbx200f8();
		}

		public override void c(sbx200jp source)
		{
			if (!(source is SMTPServerInfoInternalList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}
}
