using System;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1Tree;
using SBStringList;

namespace SBLDAPSCore
{
	/// <summary>Raised when a search filter string cannot be turned into its ASN.1 form.</summary>
	public class EElLDAPSFilterError : EElLDAPSClientError
	{
		public EElLDAPSFilterError(string AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>
	/// The LDAPResult fields of a response operation: resultCode (ENUMERATED), matchedDN and
	/// diagnosticMessage (OCTET STRING), and the optional referral [3] list of URIs.
	/// </summary>
	public class TElLDAPResult : TSBDisposableBase
	{
		private int FResultCode;
		private string FMatchedDN;
		private string FDiagnosticMessage;
		private TElStringList FReferal;
		private bool FHasReferal;

		public TElLDAPResult(ref TElASN1ConstrainedTag Tag)
		{
			FReferal = new TElStringList();
			try
			{
				if (Tag == null || Tag.Count < 3)
					throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_WRONG_MESSAGE, __Global.SWrongMessageError);
				TElASN1SimpleTag Code = (TElASN1SimpleTag)Tag.GetField(0);
				FResultCode = SBASN1Tree.__Global.ASN1ReadInteger(Code);
				FMatchedDN = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Tag.GetField(1)).Content);
				FDiagnosticMessage = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Tag.GetField(2)).Content);
				// referral [3] is a constructed context tag (0xA3) holding the URIs.
				if (Tag.Count > 3 && Tag.GetField(3).CheckType((byte)163, true))
				{
					FHasReferal = true;
					TElASN1ConstrainedTag Refs = (TElASN1ConstrainedTag)Tag.GetField(3);
					for (int i = 0; i < Refs.Count; i++)
						FReferal.Add(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Refs.GetField(i)).Content));
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
			}
		}

		public override void Destroy()
		{
			object o_ = FReferal;
			SBUtils.__Global.FreeAndNil(ref o_);
			FReferal = (TElStringList)o_;
			base.Destroy();
		}

		public int ResultCode { get { return FResultCode; } }
		public string MatchedDN { get { return FMatchedDN; } }
		public string DiagnosticMessage { get { return FDiagnosticMessage; } }
		public TElStringList Referal { get { return FReferal; } }
		public bool HasReferal { get { return FHasReferal; } }
		public bool Success { get { return FResultCode == __Global.SB_LDAP_RESULT_SUCCESS; } }
	}

	/// <summary>
	/// A SASL bind request: version, name, then the sasl choice [3] holding the mechanism and,
	/// when there are any, the credentials.
	/// </summary>
	public class TElLDAPSASLBindMessage : TElLDAPMessage
	{
		public TElLDAPSASLBindMessage(int MessageID, string LDAPDN, string Password, string Mechanism, byte[] Credentials, int CredentialsLen)
			: base(MessageID, __Global.SB_LDAP_REQ_BIND)
		{
			try
			{
				FOpTag = FRootTag.GetField(FRootTag.AddField(true));
				TElASN1ConstrainedTag Op = (TElASN1ConstrainedTag)FOpTag;
				Op.TagId = (byte)__Global.SB_LDAP_REQ_BIND;
				TElASN1SimpleTag tag = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
				tag.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(tag, __Global.SB_LDAP_VERSION);
				tag = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
				tag.TagId = 4;
				tag.Content = SBStrUtils.__Global.StrToUTF8(LDAPDN);
				TElASN1ConstrainedTag Sasl = (TElASN1ConstrainedTag)Op.GetField(Op.AddField(true));
				Sasl.TagId = 163;
				tag = (TElASN1SimpleTag)Sasl.GetField(Sasl.AddField(false));
				tag.TagId = 4;
				tag.Content = SBStrUtils.__Global.StrToUTF8(Mechanism);
				if (Credentials != null && CredentialsLen > 0)
				{
					tag = (TElASN1SimpleTag)Sasl.GetField(Sasl.AddField(false));
					tag.TagId = 4;
					tag.Content = SBStrUtils.__Global.SBCopy(Credentials, 0, CredentialsLen);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
			}
		}
	}

	/// <summary>An unbind request: the primitive [APPLICATION 2] with no content.</summary>
	public class TElLDAPUnbindMessage : TElLDAPMessage
	{
		public TElLDAPUnbindMessage(int MessageID) : base(MessageID, __Global.SB_LDAP_REQ_UNBIND)
		{
			FOpTag = FRootTag.GetField(FRootTag.AddField(false));
			FOpTag.TagId = (byte)__Global.SB_LDAP_REQ_UNBIND;
			((TElASN1SimpleTag)FOpTag).Content = SBUtils.__Global.EmptyArray();
		}
	}

	/// <summary>A delete request: the primitive [APPLICATION 10] whose content is the DN.</summary>
	public class TElLDAPDeleteMessage : TElLDAPMessage
	{
		public TElLDAPDeleteMessage(int MessageID, string DN) : base(MessageID, __Global.SB_LDAP_REQ_DELETE)
		{
			FOpTag = FRootTag.GetField(FRootTag.AddField(false));
			FOpTag.TagId = (byte)__Global.SB_LDAP_REQ_DELETE;
			((TElASN1SimpleTag)FOpTag).Content = SBStrUtils.__Global.StrToUTF8(DN);
		}
	}

	/// <summary>
	/// Carries both the add and the modify request, as the client sends both with it: when no
	/// attribute names a modify operation (all moNone) it is an add request (entry and attribute
	/// list), otherwise a modify request (object and a list of changes).
	/// </summary>
	public class TElLDAPModifyMessage : TElLDAPMessage
	{
		public TElLDAPModifyMessage(int MessageID, string DN, TElLDAPPartialAttribute[] Attrs)
			: base(MessageID, IsAdd(Attrs) ? __Global.SB_LDAP_REQ_ADD : __Global.SB_LDAP_REQ_MODIFY)
		{
			try
			{
				FOpTag = FRootTag.GetField(FRootTag.AddField(true));
				TElASN1ConstrainedTag Op = (TElASN1ConstrainedTag)FOpTag;
				Op.TagId = (byte)FCode;
				TElASN1SimpleTag Name = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
				Name.TagId = 4;
				Name.Content = SBStrUtils.__Global.StrToUTF8(DN);
				TElASN1ConstrainedTag List = (TElASN1ConstrainedTag)Op.GetField(Op.AddField(true));
				List.TagId = 48;
				if (Attrs != null)
				{
					for (int i = 0; i < Attrs.Length; i++)
					{
						TElASN1ConstrainedTag Item = (TElASN1ConstrainedTag)List.GetField(List.AddField(true));
						Item.TagId = 48;
						Attrs[i].Save(ref Item);
						if (Attrs[i].Operation != TSBLDAPModifyOperation.moNone)
							Item.GetField(1).TagId = 48;
					}
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
			}
		}

		private static bool IsAdd(TElLDAPPartialAttribute[] Attrs)
		{
			if (Attrs != null)
				for (int i = 0; i < Attrs.Length; i++)
					if (Attrs[i].Operation != TSBLDAPModifyOperation.moNone)
						return false;
			return true;
		}
	}
}

namespace SBLDAPSCore
{
	public partial class __Global
	{
		/// <summary>
		/// Total length of the LDAPMessage whose SEQUENCE tag and length field are the first Size
		/// bytes of Buf: header size plus the content length (short form, or 0x81..0x84 followed by
		/// 1..4 big-endian length bytes). The indefinite form (0x80) is not allowed in LDAP.
		/// </summary>
		public static int GetMessageLen(ref byte[] Buf, int Size)
		{
			int LenSize = GetMessageLenSize(ref Buf, Size);
			if (Buf[1] == 0x80 || Size < 1 + LenSize)
				throw new EElLDAPSClientError(SB_LDAP_ERROR_WRONG_MESSAGE, SWrongMessageError);
			long Len;
			if (Buf[1] < 0x80)
				Len = Buf[1];
			else
			{
				Len = 0;
				for (int i = 2; i <= LenSize; i++)
					Len = (Len << 8) | Buf[i];
			}
			Len += 1 + LenSize;
			if (Len > int.MaxValue)
				throw new EElLDAPSClientError(SB_LDAP_ERROR_WRONG_MESSAGE, SWrongMessageError);
			return (int)Len;
		}
	}
}
