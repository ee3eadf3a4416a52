using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// A certificate reference of an XML KeyInfo (issuer, serial number, subject, subject key id), as XMLKeyInfoItemList
	/// hands its items out: a wrapper over the glue item sbx200jb.
	/// </summary>
	public class XMLKeyInfoItem : ICloneable, IDisposable
	{
		private nsoftware.async.ZalreNo.sbx200jb obj;

		public XMLKeyInfoItem()
		{
			obj = new nsoftware.async.ZalreNo.sbx200jb();
		}

		internal XMLKeyInfoItem(nsoftware.async.ZalreNo.sbx200jb obj)
		{
			this.obj = obj;
		}

		internal nsoftware.async.ZalreNo.sbx200jb Unwrap()
		{
			return obj;
		}

		[DefaultValue("")]
		public string IssuerRDN
		{
			get { return obj.c(); }
		}

		public byte[] SerialNumber
		{
			get { return obj.e(); }
		}

		[DefaultValue("")]
		public string SubjectRDN
		{
			get { return obj.f(); }
		}

		public byte[] SubjectKeyID
		{
			get { return obj.g(); }
		}

		public object Clone()
		{
			return new XMLKeyInfoItem((nsoftware.async.ZalreNo.sbx200jb)obj.ex());
		}

		public void Dispose()
		{
			if (obj != null) obj.Dispose();
			obj = null;
		}
	}
}
