/*
 * Builds an LDAP search request as an ASN.1 tree on top of the message base. The base constructor
 * creates the SEQUENCE with the message ID, and this constructor appends the operation tag and its
 * fields in a fixed order. PutFilterList turns the filter text into a constrained tag, which stays
 * reachable through FilterTag.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBBaseClasses;
using SBLists;
using SBASN1;
using SBASN1Tree;
using SBX500DN;
using SBX509;
using SBX509Ext;
using SBMIME;
using SBPEM;
using SBLDAPS;
using SBPKCS7;
using SBPKCS10;
using SBPKCS8;
using SBSHA;
using SBMessageDigest;
using SBSecureBlackboxInterfaces;
using System.Runtime.CompilerServices;

namespace SBLDAPSCore
{
	public class TElLDAPSearchMessage : TElLDAPMessage
	{
		private TElASN1ConstrainedTag FFilterTag;
		
		/// <summary>
		/// Fields are written in SearchRequest order: base DN, scope, then ENUMERATED 0 and two
		/// INTEGER 0 values, which LDAP reads as derefAliases, sizeLimit and timeLimit, then the
		/// types-only BOOLEAN, the filter and the attribute list.
		/// </summary>
		public TElLDAPSearchMessage(int MessageID, string BaseDN, TSBLDAPScope Scope, string 
			Filter, string[] Attrs, bool AttrsOnly) : 
				base(MessageID, 99)
		{
			try
			{
				// 99 is 0x63, the application-class constructed tag 3 that LDAP uses for a search
				// request.
				FOpTag = ((TElASN1CustomTag)(FRootTag.GetField(FRootTag.AddField((bool)(true)))));
				TElASN1ConstrainedTag Search = ((TElASN1ConstrainedTag)(FOpTag));
				Search.TagId = (byte)(99);
				TElASN1SimpleTag Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				Element.TagId = (byte)(4);
				Element.Content = SBStrUtils.__Global.StrToUTF8(BaseDN);
				Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				switch (Scope)
				{
					case TSBLDAPScope.scBase: 
						SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(0));
						break;
					
					case TSBLDAPScope.scOneLevel: 
						SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(1));
						break;
					
					case TSBLDAPScope.scSubTree: 
						SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(2));
						break;
					
				}
				
				Element.TagId = (byte)(10);
				Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(0));
				Element.TagId = (byte)(10);
				Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				Element.TagId = (byte)(2);
				SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(0));
				Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				Element.TagId = (byte)(2);
				SBASN1Tree.__Global.ASN1WriteInteger(Element, (int)(0));
				Element = ((TElASN1SimpleTag)(Search.GetField(Search.AddField((bool)(false)))));
				Element.TagId = (byte)(2);
				SBASN1Tree.__Global.ASN1WriteBoolean(Element, AttrsOnly);
				TElASN1ConstrainedTag Filter_;
				// An empty filter becomes (objectclass=*), while a filter of exactly "---" leaves
				// the 0xA0 filter tag with no content.
				if (SBStrUtils.__Global.StringIsEmpty(Filter))
					Filter = "(objectclass=*)";
				Filter_ = ((TElASN1ConstrainedTag)(Search.GetField(Search.AddField((bool)(true)))));
				Filter_.TagId = (byte)(160);
				FFilterTag = Filter_;
				if (!SBStrUtils.__Global.StringEquals(Filter, "---"))
					__Global.PutFilterList(ref Filter_, Filter);
				// This SEQUENCE is appended whatever Attrs holds, so a null Attrs gives an empty
				// attribute list.
				Filter_ = ((TElASN1ConstrainedTag)(Search.GetField(Search.AddField((bool)(true)))));
				Filter_.TagId = (byte)(48);
				if (Attrs != null)
				{
					for (int i = (int)(0); i < Attrs.Length; i++)
					{
						Element = ((TElASN1SimpleTag)(Filter_.GetField(Filter_.AddField((bool)(false)))));
						Element.TagId = (byte)(4);
						byte[] temp_ = SBUtils.__Global.BytesOfString(Attrs[i]);
						Element.Content = ((byte[])(temp_));
						SBUtils.__Global.ReleaseArray(ref temp_);
					}
				}
			}
			catch(EElLDAPSFilterError)
			{
				// Filter errors from PutFilterList pass through unchanged rather than becoming
				// error 81.
				throw;
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		
		// override
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public TElASN1ConstrainedTag FilterTag {get {return FFilterTag;}}
	}
}
