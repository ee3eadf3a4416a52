using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// An XML namespace (prefix and URI) of the XML components' XPathNamespaces lists: a wrapper over the glue entry
	/// sbx200i8, as XMLNamespaceList hands its items out.
	/// </summary>
	public class XMLNamespace : ICloneable, IDisposable
	{
		private sbx200i8 obj;

		public XMLNamespace()
		{
			obj = new sbx200i8();
		}

		public XMLNamespace(string prefix, string uri)
		{
			obj = new sbx200i8(prefix ?? "", uri ?? "");
		}

		internal XMLNamespace(sbx200i8 obj)
		{
			this.obj = obj;
		}

		internal sbx200i8 Unwrap()
		{
			return obj;
		}

		[DefaultValue("")]
		public string Prefix
		{
			get { return obj.GetPrefix(); }
			set { obj.SetPrefix(value); }
		}

		[DefaultValue("")]
		public string URI
		{
			get { return obj.GetURI(); }
			set { obj.SetURI(value); }
		}

		public object Clone()
		{
			return new XMLNamespace((sbx200i8)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}
}
