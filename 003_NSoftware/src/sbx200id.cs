using System;

/// <summary>
/// One attachment of the simple mail model: its data and MIME description (content type and subtype, ID,
/// description, file name, size, and the creation/modification/read dates of its Content-Disposition). An inline
/// attachment (made with inline = true) is an embedded part of the HTML body, referred to by its ID.
/// Dates read and write as ISO 8601 text (empty for the empty date) through the *Date properties.
/// </summary>
public partial class sbx200id : sbx200hl
{
	bool inline;
	byte[] data;
	string id = "";
	string description = "";
	string contentType = "";
	string contentSubtype = "";
	string filename = "";
	long size = -1;
	DateTime creationDateTime = sbx200jo.g();
	DateTime modificationDateTime = sbx200jo.g();
	DateTime readDateTime = sbx200jo.g();

	public sbx200id() : this(false)
	{
	}

	public sbx200id(bool A_0)
	{
		inline = A_0;
	}

	public override sbx200hl i()
	{
		return new sbx200id(inline);
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200id))
			sbx200jo.c();
		sbx200id source = (sbx200id)A_0;
		inline = source.inline;
		data = sbx200jo.a(source.data);
		id = source.id;
		description = source.description;
		contentType = source.contentType;
		contentSubtype = source.contentSubtype;
		filename = source.filename;
		size = source.size;
		creationDateTime = source.creationDateTime;
		modificationDateTime = source.modificationDateTime;
		readDateTime = source.readDateTime;
	}

	/// <summary>True for an inline attachment (an embedded part of the HTML body).</summary>
	public bool e()
	{
		return inline;
	}

	/// <summary>Fills the attachment from a file: its name (without the path), its content and the content's size.</summary>
	public void a(string A_0, byte[] A_1)
	{
		filename = sbx200jo.k(A_0);
		data = A_1;
		size = A_1 != null ? A_1.Length : 0;
	}

	/// <summary>Sets the content type (the part before the slash, e.g. "application").</summary>
	public void b(string A_0)
	{
		contentType = A_0 ?? "";
	}

	public byte[] Data { get { return data; } set { data = value; } }
	public string ID { get { return id; } set { id = value ?? ""; } }
	public string Description { get { return description; } set { description = value ?? ""; } }
	public string ContentType { get { return contentType; } set { contentType = value ?? ""; } }
	public string ContentSubtype { get { return contentSubtype; } set { contentSubtype = value ?? ""; } }
	public string Filename { get { return filename; } set { filename = value ?? ""; } }
	/// <summary>The size in bytes; -1 while unknown.</summary>
	public long Size { get { return size; } set { size = value; } }

	public DateTime CreationDateTime { get { return creationDateTime; } set { creationDateTime = value; } }
	public DateTime ModificationDateTime { get { return modificationDateTime; } set { modificationDateTime = value; } }
	public DateTime ReadDateTime { get { return readDateTime; } set { readDateTime = value; } }

	public string CreationDate { get { return sbx200jo.d(creationDateTime); } set { creationDateTime = sbx200jo.w(value); } }
	public string ModificationDate { get { return sbx200jo.d(modificationDateTime); } set { modificationDateTime = sbx200jo.w(value); } }
	public string ReadDate { get { return sbx200jo.d(readDateTime); } set { readDateTime = sbx200jo.w(value); } }
}
