using System;

/// <summary>
/// One password vault entry: its title, plain fields (Prop) and encrypted fields (EncProp, values
/// as the vault encrypted them), field names held as the UTF-8 "OIDs" of the lists, and the entry
/// key last known to open it (Key, kept in memory only, never saved).
/// ASN.1 layout (chosen here, the tree fixes none):
///   Entry ::= SEQUENCE { title UTF8String, fields SEQUENCE OF Field }
///   Field ::= SEQUENCE { name UTF8String, value OCTET STRING, encrypted INTEGER (0 | 1) }
/// </summary>
public class sbx200v4 : IDisposable
{
	private const byte TagInteger = 2;
	private const byte TagOctetString = 4;
	private const byte TagUtf8String = 12;
	private const byte TagSequence = 48;
	private const int ErrorUnsupportedFormat = 51380226;

	private string FTitle;
	private SBRDN.TElRelativeDistinguishedName FProp;
	private SBRDN.TElRelativeDistinguishedName FEncProp;
	private byte[] FKey;

	public sbx200v4()
	{
		FTitle = "";
		FProp = new SBRDN.TElRelativeDistinguishedName();
		FEncProp = new SBRDN.TElRelativeDistinguishedName();
		FKey = SBUtils.__Global.EmptyArray();
	}

	public string Title
	{
		get { return FTitle; }
		set { FTitle = value; }
	}

	public SBRDN.TElRelativeDistinguishedName Prop
	{
		get { return FProp; }
	}

	public SBRDN.TElRelativeDistinguishedName EncProp
	{
		get { return FEncProp; }
	}

	public byte[] Key
	{
		get { return FKey; }
		set { FKey = SBUtils.__Global.CloneArray(value); }
	}

	/// <summary>Loads the entry from its SEQUENCE; any other shape fails as an unsupported format.</summary>
	public void b(SBASN1Tree.TElASN1ConstrainedTag A_0)
	{
		if (A_0.Count != 2 || !A_0.GetField(0).CheckType(TagUtf8String, false) || !A_0.GetField(1).CheckType(TagSequence, true))
			sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
		FProp.Clear();
		FEncProp.Clear();
		FKey = SBUtils.__Global.EmptyArray();
		FTitle = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)A_0.GetField(0)).Content);
		SBASN1Tree.TElASN1ConstrainedTag fields = (SBASN1Tree.TElASN1ConstrainedTag)A_0.GetField(1);
		for (int i = 0; i < fields.Count; i++)
		{
			if (!fields.GetField(i).CheckType(TagSequence, true))
				sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
			SBASN1Tree.TElASN1ConstrainedTag field = (SBASN1Tree.TElASN1ConstrainedTag)fields.GetField(i);
			if (field.Count != 3 || !field.GetField(0).CheckType(TagUtf8String, false)
				|| !field.GetField(1).CheckType(TagOctetString, false) || !field.GetField(2).CheckType(TagInteger, false))
				sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
			byte[] name = ((SBASN1Tree.TElASN1SimpleTag)field.GetField(0)).Content;
			byte[] value = ((SBASN1Tree.TElASN1SimpleTag)field.GetField(1)).Content;
			if (SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)field.GetField(2)) == 0)
				FProp.Add(name, value, 0);
			else
				FEncProp.Add(name, value, 0);
		}
	}

	/// <summary>Writes the entry into the given tag (made a SEQUENCE): plain fields first, then encrypted.</summary>
	public void a(SBASN1Tree.TElASN1ConstrainedTag A_0)
	{
		A_0.Clear();
		A_0.TagId = TagSequence;
		SBASN1Tree.TElASN1SimpleTag title = (SBASN1Tree.TElASN1SimpleTag)A_0.GetField(A_0.AddField(false));
		title.TagId = TagUtf8String;
		title.Content = SBStrUtils.__Global.StrToUTF8(FTitle);
		SBASN1Tree.TElASN1ConstrainedTag fields = (SBASN1Tree.TElASN1ConstrainedTag)A_0.GetField(A_0.AddField(true));
		fields.TagId = TagSequence;
		WriteFields(fields, FProp, 0);
		WriteFields(fields, FEncProp, 1);
	}

	private static void WriteFields(SBASN1Tree.TElASN1ConstrainedTag fields, SBRDN.TElRelativeDistinguishedName list, byte encrypted)
	{
		for (int i = 0; i < list.Count; i++)
		{
			SBASN1Tree.TElASN1ConstrainedTag field = (SBASN1Tree.TElASN1ConstrainedTag)fields.GetField(fields.AddField(true));
			field.TagId = TagSequence;
			SBASN1Tree.TElASN1SimpleTag tag = (SBASN1Tree.TElASN1SimpleTag)field.GetField(field.AddField(false));
			tag.TagId = TagUtf8String;
			tag.Content = list.get_OIDs(i);
			tag = (SBASN1Tree.TElASN1SimpleTag)field.GetField(field.AddField(false));
			tag.TagId = TagOctetString;
			tag.Content = list[i];
			tag = (SBASN1Tree.TElASN1SimpleTag)field.GetField(field.AddField(false));
			tag.TagId = TagInteger;
			tag.Content = SBUtils.__Global.GetByteArrayFromByte(encrypted);
		}
	}

	public void Dispose()
	{
		if (FKey != null)
			Array.Clear(FKey, 0, FKey.Length);
		FKey = SBUtils.__Global.EmptyArray();
		FProp.Clear();
		FEncProp.Clear();
	}
}
