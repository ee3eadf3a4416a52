// The MailAttachment wrapper's core is the glue's attachment object (sbx200id) and its list the glue's typed
// attachment list (sbx200cr): the wrapper and its list name them MailAttachmentImpl/MailAttachmentCore and
// MailAttachmentListCore.
global using MailAttachmentImpl = global::sbx200id;
global using MailAttachmentCore = global::sbx200id;
global using MailAttachmentListCore = global::SecureBlackbox.sbx200cr;

/// <summary>The accessors the MailAttachment wrapper calls on its core, over the attachment's properties.</summary>
public partial class sbx200id
{
	/// <summary>A new (not inline) attachment of the given content type (the wrapper's MailAttachment(contentType)).</summary>
	public sbx200id(string contentType) : this(false)
	{
		b(contentType);
	}

	public string GetContentSubtype() { return ContentSubtype; }
	public void SetContentSubtype(string value) { ContentSubtype = value; }
	public string GetContentType() { return ContentType; }
	public void SetContentType(string value) { ContentType = value; }
	public string GetCreationDate() { return CreationDate; }
	public void SetCreationDate(string value) { CreationDate = value; }
	public byte[] GetData() { return Data; }
	public void SetData(byte[] value) { Data = value; }
	public string GetDescription() { return Description; }
	public void SetDescription(string value) { Description = value; }
	public string GetFilename() { return Filename; }
	public void SetFilename(string value) { Filename = value; }
	public string GetID() { return ID; }
	public void SetID(string value) { ID = value; }
	public string GetModificationDate() { return ModificationDate; }
	public void SetModificationDate(string value) { ModificationDate = value; }
	public string GetReadDate() { return ReadDate; }
	public void SetReadDate(string value) { ReadDate = value; }
	public long GetSize() { return Size; }
	public void SetSize(long value) { Size = value; }
}
