using System;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// LDAP protocol messages (RFC 4511) and MIME Base64 quanta, through the library's classes.
	public class NetLdapMimeTests
	{
		private static byte[] Save(SBLDAPSCore.TElLDAPMessage msg)
		{
			byte[] buf = null;
			int size = 0;
			msg.SaveToBuffer(ref buf, 0, ref size);
			buf = new byte[size];
			msg.SaveToBuffer(ref buf, 0, ref size);
			Array.Resize(ref buf, size);
			return buf;
		}

		private static SBASN1Tree.TElASN1ConstrainedTag Op(byte[] der)
		{
			SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			Assert.True(root.LoadFromBuffer(der, 0, der.Length));
			SBASN1Tree.TElASN1ConstrainedTag msg = (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(0);
			Assert.Equal(7, SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)msg.GetField(0)));
			return (SBASN1Tree.TElASN1ConstrainedTag)msg.GetField(1);
		}

		[Fact]
		public void AttributesWithoutOperationMakeAnAddRequestOthersAModifyRequest()
		{
			SBLDAPSCore.TElLDAPPartialAttribute cn = new SBLDAPSCore.TElLDAPPartialAttribute("cn");
			cn.Add("Alice");
			byte[] add = Save(new SBLDAPSCore.TElLDAPModifyMessage(7, "cn=Alice,dc=test", new[] { cn }));
			SBASN1Tree.TElASN1ConstrainedTag op = Op(add);
			Assert.Equal(0x68, op.TagId); // [APPLICATION 8] AddRequest
			Assert.Equal("cn=Alice,dc=test", Encoding.UTF8.GetString(((SBASN1Tree.TElASN1SimpleTag)op.GetField(0)).Content));
			SBASN1Tree.TElASN1ConstrainedTag attr = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)op.GetField(1)).GetField(0);
			Assert.Equal("cn", Encoding.ASCII.GetString(((SBASN1Tree.TElASN1SimpleTag)attr.GetField(0)).Content));

			SBLDAPSCore.TElLDAPPartialAttribute mail = new SBLDAPSCore.TElLDAPPartialAttribute("mail", SBLDAPSCore.TSBLDAPModifyOperation.moReplace);
			mail.Add("alice@test");
			op = Op(Save(new SBLDAPSCore.TElLDAPModifyMessage(7, "cn=Alice,dc=test", new[] { mail })));
			Assert.Equal(0x66, op.TagId); // [APPLICATION 6] ModifyRequest
			SBASN1Tree.TElASN1ConstrainedTag change = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)op.GetField(1)).GetField(0);
			Assert.Equal(10, change.GetField(0).TagId); // ENUMERATED operation
			Assert.Equal(2, SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)change.GetField(0))); // replace
			Assert.Equal(0x30, change.GetField(1).TagId); // PartialAttribute SEQUENCE
		}

		[Fact]
		public void SearchFilterWrapsOnlyWhenTheOperatorChanges()
		{
			SBLDAPSClient.TElLDAPSSearchFilter f = new SBLDAPSClient.TElLDAPSSearchFilter();
			f.AddCondition(SBLDAPSClient.TSBLDAPSLogicalOperator.loAnd, "a", SBLDAPSClient.TSBLDAPSEquality.leEqual, "1");
			f.AddCondition(SBLDAPSClient.TSBLDAPSLogicalOperator.loOr, "b", SBLDAPSClient.TSBLDAPSEquality.leEqual, "2");
			f.AddCondition(SBLDAPSClient.TSBLDAPSLogicalOperator.loOr, "c", SBLDAPSClient.TSBLDAPSEquality.leEqual, "3");
			f.AddCondition(SBLDAPSClient.TSBLDAPSLogicalOperator.loAnd, "d", SBLDAPSClient.TSBLDAPSEquality.leEqual, "4");
			// ((a or b or c) and d)
			Assert.Equal("(&(|(&(a=1))(b=2)(c=3))(d=4))", f.ToString());
		}

		[Fact]
		public void DeleteAndUnbindAreEmptyOrDnPrimitives()
		{
			byte[] del = Save(new SBLDAPSCore.TElLDAPDeleteMessage(7, "cn=Bob"));
			Assert.Equal(new byte[] { 0x30, 0x0B, 0x02, 0x01, 0x07, 0x4A, 0x06 }, SBStrUtils.__Global.SBCopy(del, 0, 7));
			Assert.Equal("cn=Bob", Encoding.UTF8.GetString(del, 7, 6));
			Assert.Equal(new byte[] { 0x30, 0x05, 0x02, 0x01, 0x07, 0x42, 0x00 }, Save(new SBLDAPSCore.TElLDAPUnbindMessage(7)));
		}

		[Fact]
		public void SearchFilterWithBlanksBetweenItsPartsIsTheSameFilter()
		{
			// RFC 4515 puts no blanks between filters, but a typed "(&(cn=Alice) (mail=*))" must not hang the request.
			System.Threading.Tasks.Task<byte[]> spaced = System.Threading.Tasks.Task.Run(() => Save(new SBLDAPSCore.TElLDAPSearchMessage(7, "dc=test",
				SBLDAPSCore.TSBLDAPScope.scSubTree, "(&(cn=Alice) (mail=*))", null, false)));
			Assert.True(spaced.Wait(TimeSpan.FromSeconds(10)));
			byte[] plain = Save(new SBLDAPSCore.TElLDAPSearchMessage(7, "dc=test", SBLDAPSCore.TSBLDAPScope.scSubTree, "(&(cn=Alice)(mail=*))", null, false));
			Assert.Equal(plain, spaced.Result);
		}

		[Fact]
		public void ResultMessageReadsCodeDiagnosticAndReferral()
		{
			// modifyResponse: success, no referral
			byte[] ok = { 0x30, 0x0C, 0x02, 0x01, 0x07, 0x67, 0x07, 0x0A, 0x01, 0x00, 0x04, 0x00, 0x04, 0x00 };
			SBLDAPSCore.TElLDAPResultMessage r = new SBLDAPSCore.TElLDAPResultMessage(ref ok, 0, ok.Length);
			Assert.True(r.Success);
			Assert.False(r.HasReferal);
			Assert.Equal(7, r.ID);

			// invalidCredentials (49) with a diagnostic and a referral URI
			byte[] diag = Encoding.ASCII.GetBytes("bad");
			byte[] uri = Encoding.ASCII.GetBytes("ldap://127.0.0.1/");
			byte[] ldapResult = Concat(new byte[] { 0x0A, 0x01, 49, 0x04, 0x00, 0x04, (byte)diag.Length }, diag,
				new byte[] { 0xA3, (byte)(uri.Length + 2), 0x04, (byte)uri.Length }, uri);
			byte[] op = Concat(new byte[] { 0x61, (byte)ldapResult.Length }, ldapResult);
			byte[] msg = Concat(new byte[] { 0x30, (byte)(op.Length + 3), 0x02, 0x01, 0x07 }, op);
			r = new SBLDAPSCore.TElLDAPResultMessage(ref msg, 0, msg.Length);
			Assert.False(r.Success);
			Assert.Equal(49, r.ResultCode);
			Assert.Equal("bad", r.DiagnosticMessage);
			Assert.True(r.HasReferal);
			Assert.Equal("ldap://127.0.0.1/", r.Referal[0]);
		}

		[Fact]
		public void MimeBase64IsSplitIntoLinesInOrder()
		{
			byte[] data = Encoding.ASCII.GetBytes("any carnal pleasure.");
			string whole = Convert.ToBase64String(data);
			// 28 characters in lines of 12: two full lines with CRLF, then the last 4 without one.
			string expected = whole.Substring(0, 12) + "\r\n" + whole.Substring(12, 12) + "\r\n" + whole.Substring(24);
			Assert.Equal(expected, Encoding.ASCII.GetString(SBMIMEEnc.__Global.ToBase64(data, 12)));
		}

		private static byte[] Concat(params byte[][] parts)
		{
			int n = 0;
			foreach (byte[] p in parts) n += p.Length;
			byte[] r = new byte[n];
			n = 0;
			foreach (byte[] p in parts) { Array.Copy(p, 0, r, n, p.Length); n += p.Length; }
			return r;
		}

		[Theory]
		[InlineData("")]
		[InlineData("M")]
		[InlineData("Ma")]
		[InlineData("Man")]
		[InlineData("any carnal pleasure.")]
		public void MimeBase64MatchesRfc4648AndDecodesBack(string text)
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			byte[] encoded = SBMIMEEnc.__Global.ToBase64(data, 0);
			Assert.Equal(Convert.ToBase64String(data), Encoding.ASCII.GetString(encoded ?? new byte[0]));
			byte[] decoded = null;
			Assert.True(SBMIMEEnc.__Global.FromBase64(encoded, ref decoded));
			Assert.Equal(data, decoded ?? new byte[0]);
		}
	}
}
