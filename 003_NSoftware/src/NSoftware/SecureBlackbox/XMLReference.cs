using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// An XML reference of the XML/XAdES/SOAP signers' and verifiers' References lists: a wrapper over the glue reference
	/// sbx200i7 (as XMLReferenceList hands its items out); the glue's errors come out as SecureBlackboxException.
	/// </summary>
	public class XMLReference : ICloneable, IDisposable
	{
		private sbx200i7 obj;

		public XMLReference()
		{
			obj = new sbx200i7();
		}

		public XMLReference(string id, string uri)
		{
			obj = new sbx200i7(id ?? "", uri ?? "");
		}

		internal XMLReference(sbx200i7 obj)
		{
			this.obj = obj;
		}

		internal sbx200i7 Unwrap()
		{
			return obj;
		}

		public string ID
		{
			get { try { return obj.GetID(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetID(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string URI
		{
			get { try { return obj.GetURI(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetURI(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string HashAlgorithm
		{
			get { try { return obj.GetHashAlgorithm(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetHashAlgorithm(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public byte[] DigestValue
		{
			get { try { return obj.GetDigestValue(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetDigestValue(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string ReferenceType
		{
			get { try { return obj.GetReferenceType(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetReferenceType(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool HasURI
		{
			get { try { return obj.GetHasURI(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetHasURI(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public byte[] TargetData
		{
			get { try { return obj.GetTargetData(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetTargetData(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public int CanonicalizationMethod
		{
			get { try { return obj.GetCanonicalizationMethod(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetCanonicalizationMethod(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string InclusiveNamespacesPrefixList
		{
			get { try { return obj.GetInclusiveNamespacesPrefixList(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetInclusiveNamespacesPrefixList(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool UseEnvelopedSignatureTransform
		{
			get { try { return obj.GetUseEnvelopedSignatureTransform(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetUseEnvelopedSignatureTransform(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool UseBase64Transform
		{
			get { try { return obj.GetUseBase64Transform(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetUseBase64Transform(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool UseXPathTransform
		{
			get { try { return obj.GetUseXPathTransform(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetUseXPathTransform(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string XPathExpression
		{
			get { try { return obj.GetXPathExpression(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetXPathExpression(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string XPathPrefixList
		{
			get { try { return obj.GetXPathPrefixList(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetXPathPrefixList(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool UseXPathFilter2Transform
		{
			get { try { return obj.GetUseXPathFilter2Transform(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetUseXPathFilter2Transform(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string XPathFilter2Expressions
		{
			get { try { return obj.GetXPathFilter2Expressions(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetXPathFilter2Expressions(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string XPathFilter2Filters
		{
			get { try { return obj.GetXPathFilter2Filters(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetXPathFilter2Filters(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string XPathFilter2PrefixList
		{
			get { try { return obj.GetXPathFilter2PrefixList(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetXPathFilter2PrefixList(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string TargetXMLElement
		{
			get { try { return obj.GetTargetXMLElement(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetTargetXMLElement(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public string CustomElementId
		{
			get { try { return obj.GetCustomElementId(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetCustomElementId(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public bool AutoGenerateElementId
		{
			get { try { return obj.GetAutoGenerateElementId(); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
			set { try { obj.SetAutoGenerateElementId(value); } catch (sbx200n e) { throw new SecureBlackboxException(e); } }
		}

		public object Clone()
		{
			return new XMLReference((sbx200i7)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}
}
