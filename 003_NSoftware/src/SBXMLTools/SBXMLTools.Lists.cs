using System;

namespace SBXMLTools
{
	/// <summary>
	/// Base of the XML components' item lists (the key-info list, the namespace list): the glue's copyable list
	/// (sbx200jp) under the names the component files use. CreateList/CreateItem/Destroy/Assign are the
	/// glue list's a()/b()/cj()/c(); GetObject reads an item, AddObject stores one without copying it.
	/// </summary>
	public class ObjectList : sbx200jp
	{
		public ObjectList() : base()
		{
		}

		/// <summary>A new empty list of the same class; every list class provides it.</summary>
		public virtual ObjectList CreateList()
		{
			return (ObjectList)base.a();
		}

		/// <summary>A new empty item of the list's item class.</summary>
		public virtual ObjectListItem CreateItem()
		{
			return (ObjectListItem)base.b();
		}

		public override sbx200jp a()
		{
			return CreateList();
		}

		public override sbx200hl b()
		{
			return CreateItem();
		}

		/// <summary>Releases the items and the list.</summary>
		public virtual void Destroy()
		{
			base.cj();
		}

		public override void cj()
		{
			Destroy();
		}

		/// <summary>Replaces the items by copies of the source's items.</summary>
		public virtual void Assign(ObjectList source)
		{
			base.c(source);
		}

		public override void c(sbx200jp A_0)
		{
			if (A_0 is ObjectList)
				Assign((ObjectList)A_0);
			else
				base.c(A_0);
		}

		public Object GetObject(int index)
		{
			return j(index);
		}

		/// <summary>Adds the object itself (the list takes it over).</summary>
		public int AddObject(Object item)
		{
			return d(item);
		}
	}

	/// <summary>Base of the items of an ObjectList: the glue's copyable object.</summary>
	public class ObjectListItem : sbx200hl
	{
		public ObjectListItem() : base()
		{
		}
	}

	/// <summary>
	/// One key reference read from an XML KeyInfo: an issuer name with serial number, a subject name or a subject
	/// key identifier (XMLKeyInfoList.LoadFromKeyInfo fills one of them per item).
	/// </summary>
	public class XMLKeyInfoItem : ObjectListItem
	{
		protected string issuer = "";
		protected byte[] serialNumber = new byte[0];
		protected string subjectRDN = "";
		protected byte[] subjectKeyID = new byte[0];

		public override sbx200hl i()
		{
			return new XMLKeyInfoItem();
		}

		public override void j(sbx200hl A_0)
		{
			if (!(A_0 is XMLKeyInfoItem))
				sbx200jo.c();
			XMLKeyInfoItem source = (XMLKeyInfoItem)A_0;
			issuer = source.issuer;
			serialNumber = ByteUtils.Clone(source.serialNumber);
			subjectRDN = source.subjectRDN;
			subjectKeyID = ByteUtils.Clone(source.subjectKeyID);
		}

		public string GetIssuer() { return issuer; }
		public void SetIssuer(string value) { issuer = value ?? ""; }
		public byte[] GetSerialNumber() { return serialNumber; }
		public void SetSerialNumber(byte[] value) { serialNumber = ByteUtils.Clone(value); }
		public string GetSubjectRDN() { return subjectRDN; }
		public void SetSubjectRDN(string value) { subjectRDN = value ?? ""; }
		public byte[] GetSubjectKeyID() { return subjectKeyID; }
		public void SetSubjectKeyID(byte[] value) { subjectKeyID = ByteUtils.Clone(value); }

		public string Issuer { get { return GetIssuer(); } }
		public byte[] SerialNumber { get { return GetSerialNumber(); } }
		public string SubjectRDN { get { return GetSubjectRDN(); } }
		public byte[] SubjectKeyID { get { return GetSubjectKeyID(); } }
	}

	/// <summary>The namespace prefixes an XPath expression of a component uses (items: SecureBlackbox.sbx200i8).</summary>
	public class XMLNamespaces : ObjectList
	{
		public override ObjectList CreateList()
		{
			return new XMLNamespaces();
		}

		public void Add(string prefix, string uri)
		{
			AddObject(new SecureBlackbox.sbx200i8(prefix, uri));
		}

		public SecureBlackbox.sbx200i8 GetNamespace(int index)
		{
			return (SecureBlackbox.sbx200i8)GetObject(index);
		}
	}

	/// <summary>The certificates found in a KeyInfo (the glue's certificate list).</summary>
	public class XMLkeyInfoCertificates : sbx200u
	{
	}

	/// <summary>A certificate of an XML component (the glue's certificate object).</summary>
	public class XMLCertificate : sbx200w
	{
		public XMLCertificate() : base()
		{
		}

		public override sbx200hl i()
		{
			return new XMLCertificate();
		}
	}

	/// <summary>The external-crypto settings of an XML component (the glue's external-crypto object).</summary>
	public class XMLCrypto : NSoftware.SecureBlackbox.LightChange.sbx200ab
	{
	}
}
