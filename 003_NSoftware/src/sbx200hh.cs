/// <summary>
/// The glue's XML key-info list ("XMLKeyInfoItemList" of sbx200jb items: issuer, serial number, subject, subject key id
/// of a certificate named in a KeyInfo), as the XML decryptor core hands it out; the list stores copies.
/// </summary>
[sbx200jf("XMLKeyInfoItemList", "XMLKeyInfoItem")]
public class sbx200hh : sbx200jp
{
	public override sbx200jp a()
	{
		return new sbx200hh();
	}

	public override sbx200hl b()
	{
		return new nsoftware.async.ZalreNo.sbx200jb();
	}

	public nsoftware.async.ZalreNo.sbx200jb a(int index)
	{
		return (nsoftware.async.ZalreNo.sbx200jb)j(index);
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200hh)) sbx200jo.c();
		base.c(source);
	}

	[System.Runtime.CompilerServices.IndexerName("Items")]
	public nsoftware.async.ZalreNo.sbx200jb this[int index]
	{
		get { return a(index); }
	}
}
