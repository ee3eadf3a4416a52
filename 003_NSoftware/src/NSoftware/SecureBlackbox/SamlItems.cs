// The SAML item glue objects and their typed glue lists under the names the public list wrappers give them.
global using InternalSAMLAssertionCondition = global::sbx200iq;
global using InternalSAMLAssertionConditionList = global::nsoftware.async.ZalreNo.SAMLAssertionConditionsList;
global using SAMLAssertionStatementImpl = global::sbx200ix;
global using SAMLAssertionStatementInternalList = global::sbx200fn;
global using InternalSAMLAttribute = global::nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute;
global using InternalSAMLAttributeList = global::nsoftware.async.ZalreNo.SAMLAttributeList;
global using InternalSAMLIDPEntry = global::sbx200ir;
global using InternalSAMLIDPEntryList = global::nsoftware.async.ZalreNo.SAMLIDPEntryList;
global using SAMLSubjectConfirmationImpl = global::sbx200iy;
global using SAMLSubjectConfirmationInternalList = global::sbx200fo;
// The same glue lists under the names the SAML reader core (sbx200e9) gives them, and that core under its component's name.
global using sbx200fd = global::nsoftware.async.ZalreNo.SAMLAttributeList;
global using sbx200fg = global::nsoftware.async.ZalreNo.SAMLAssertionConditionsList;
global using sbx200fh = global::nsoftware.async.ZalreNo.SAMLIDPEntryList;
global using sbx200e9 = global::nsoftware.IPWorksSSL.sbx200e9;
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// A condition of a SAML assertion (audience restriction, one-time use, proxy restriction): the public wrapper the SAML lists hand out over the glue item (sbx200iq); each property is the
	/// glue's own. Clone copies the glue item.
	/// </summary>
	public class SAMLAssertionCondition : ICloneable, IDisposable
	{
		private sbx200iq obj;

		public SAMLAssertionCondition()
		{
			obj = new sbx200iq();
		}

		internal SAMLAssertionCondition(sbx200iq obj)
		{
			this.obj = obj;
		}

		internal sbx200iq Unwrap()
		{
			return obj;
		}

		public SAMLConditionTypes ConditionType
		{
			get { return (SAMLConditionTypes)obj.ConditionType; }
			set { obj.ConditionType = (int)value; }
		}

		public string AudienceList
		{
			get { return obj.AudienceList; }
			set { obj.AudienceList = value; }
		}

		public int ProxyRestrictionCount
		{
			get { return obj.ProxyRestrictionCount; }
			set { obj.ProxyRestrictionCount = value; }
		}

		public object Clone()
		{
			return new SAMLAssertionCondition((sbx200iq)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}

	/// <summary>
	/// A statement of a SAML assertion (authentication, attribute or authorization decision): the public wrapper the SAML lists hand out over the glue item (sbx200ix); each property is the
	/// glue's own. Clone copies the glue item.
	/// </summary>
	public class SAMLAssertionStatement : ICloneable, IDisposable
	{
		private sbx200ix obj;

		public SAMLAssertionStatement()
		{
			obj = new sbx200ix();
		}

		internal SAMLAssertionStatement(sbx200ix obj)
		{
			this.obj = obj;
		}

		internal sbx200ix Unwrap()
		{
			return obj;
		}

		public SAMLAssertionStatementTypes StatementType
		{
			get { return (SAMLAssertionStatementTypes)obj.StatementType; }
			set { obj.StatementType = (int)value; }
		}

		public string Attributes
		{
			get { return obj.Attributes; }
			set { obj.Attributes = value; }
		}

		public string AuthnContextAuthenticatingAuthorities
		{
			get { return obj.AuthnContextAuthenticatingAuthorities; }
			set { obj.AuthnContextAuthenticatingAuthorities = value; }
		}

		public string AuthnContextChoice
		{
			get { return obj.AuthnContextChoice; }
			set { obj.AuthnContextChoice = value; }
		}

		public string AuthnContextClassRef
		{
			get { return obj.AuthnContextClassRef; }
			set { obj.AuthnContextClassRef = value; }
		}

		public string AuthnContextDecl
		{
			get { return obj.AuthnContextDecl; }
			set { obj.AuthnContextDecl = value; }
		}

		public string AuthnContextDeclRef
		{
			get { return obj.AuthnContextDeclRef; }
			set { obj.AuthnContextDeclRef = value; }
		}

		public string AuthnInstant
		{
			get { return obj.AuthnInstant; }
			set { obj.AuthnInstant = value; }
		}

		public string AuthnSessionIndex
		{
			get { return obj.AuthnSessionIndex; }
			set { obj.AuthnSessionIndex = value; }
		}

		public string AuthnSessionNotOnOrAfter
		{
			get { return obj.AuthnSessionNotOnOrAfter; }
			set { obj.AuthnSessionNotOnOrAfter = value; }
		}

		public string AuthnSubjectLocalityAddress
		{
			get { return obj.AuthnSubjectLocalityAddress; }
			set { obj.AuthnSubjectLocalityAddress = value; }
		}

		public string AuthnSubjectLocalityDNSName
		{
			get { return obj.AuthnSubjectLocalityDNSName; }
			set { obj.AuthnSubjectLocalityDNSName = value; }
		}

		public string AuthzActions
		{
			get { return obj.AuthzActions; }
			set { obj.AuthzActions = value; }
		}

		public SAMLDecisions AuthzDecision
		{
			get { return (SAMLDecisions)obj.AuthzDecision; }
			set { obj.AuthzDecision = (int)value; }
		}

		public string AuthzDecisionEvidence
		{
			get { return obj.AuthzDecisionEvidence; }
			set { obj.AuthzDecisionEvidence = value; }
		}

		public string AuthzDecisionResource
		{
			get { return obj.AuthzDecisionResource; }
			set { obj.AuthzDecisionResource = value; }
		}

		public object Clone()
		{
			return new SAMLAssertionStatement((sbx200ix)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}

	/// <summary>
	/// An attribute of a SAML assertion (name, format, friendly name, values, statement it belongs to): the public wrapper the SAML lists hand out over the glue item (SAMLAttribute); each property is the
	/// glue's own. Clone copies the glue item.
	/// </summary>
	public class SAMLAttribute : ICloneable, IDisposable
	{
		private nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute obj;

		public SAMLAttribute()
		{
			obj = new nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute();
		}

		internal SAMLAttribute(nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute obj)
		{
			this.obj = obj;
		}

		internal nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute Unwrap()
		{
			return obj;
		}

		public string Name
		{
			get { return obj.Name; }
			set { obj.Name = value; }
		}

		public string NameFormat
		{
			get { return obj.NameFormat; }
			set { obj.NameFormat = value; }
		}

		public string FriendlyName
		{
			get { return obj.FriendlyName; }
			set { obj.FriendlyName = value; }
		}

		public string Values
		{
			get { return obj.Values; }
			set { obj.Values = value; }
		}

		public int StatementIndex
		{
			get { return obj.StatementIndex; }
			set { obj.StatementIndex = value; }
		}

		public object Clone()
		{
			return new SAMLAttribute((nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}

	/// <summary>
	/// An identity provider entry of an authentication request's scoping list: the public wrapper the SAML lists hand out over the glue item (sbx200ir); each property is the
	/// glue's own. Clone copies the glue item.
	/// </summary>
	public class SAMLIDPEntry : ICloneable, IDisposable
	{
		private sbx200ir obj;

		public SAMLIDPEntry()
		{
			obj = new sbx200ir();
		}

		internal SAMLIDPEntry(sbx200ir obj)
		{
			this.obj = obj;
		}

		internal sbx200ir Unwrap()
		{
			return obj;
		}

		public string ProviderID
		{
			get { return obj.ProviderID; }
			set { obj.ProviderID = value; }
		}

		public string Name
		{
			get { return obj.Name; }
			set { obj.Name = value; }
		}

		public string Loc
		{
			get { return obj.Loc; }
			set { obj.Loc = value; }
		}

		public object Clone()
		{
			return new SAMLIDPEntry((sbx200ir)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}

	/// <summary>
	/// A subject confirmation of a SAML assertion (method, confirmation data): the public wrapper the SAML lists hand out over the glue item (sbx200iy); each property is the
	/// glue's own. Clone copies the glue item.
	/// </summary>
	public class SAMLSubjectConfirmation : ICloneable, IDisposable
	{
		private sbx200iy obj;

		public SAMLSubjectConfirmation()
		{
			obj = new sbx200iy();
		}

		internal SAMLSubjectConfirmation(sbx200iy obj)
		{
			this.obj = obj;
		}

		internal sbx200iy Unwrap()
		{
			return obj;
		}

		public string Method
		{
			get { return obj.Method; }
			set { obj.Method = value; }
		}

		public string ID
		{
			get { return obj.ID; }
			set { obj.ID = value; }
		}

		public string DataAddress
		{
			get { return obj.DataAddress; }
			set { obj.DataAddress = value; }
		}

		public string DataInResponseTo
		{
			get { return obj.DataInResponseTo; }
			set { obj.DataInResponseTo = value; }
		}

		public string DataNotBefore
		{
			get { return obj.DataNotBefore; }
			set { obj.DataNotBefore = value; }
		}

		public string DataNotOnOrAfter
		{
			get { return obj.DataNotOnOrAfter; }
			set { obj.DataNotOnOrAfter = value; }
		}

		public string DataRecipient
		{
			get { return obj.DataRecipient; }
			set { obj.DataRecipient = value; }
		}

		public string DataType
		{
			get { return obj.DataType; }
			set { obj.DataType = value; }
		}

		public object Clone()
		{
			return new SAMLSubjectConfirmation((sbx200iy)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}

}
