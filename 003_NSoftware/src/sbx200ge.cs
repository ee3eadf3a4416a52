/// <summary>
/// The glue's XML namespace list ("XMLNamespaceList" of sbx200i8 prefix/URI entries), as the XML/XAdES/SOAP signer and
/// verifier cores hand out their XPath namespaces; the list stores copies and creates its items as sbx200i8.
/// </summary>
[sbx200jf("XMLNamespaceList", "XMLNamespace")]
public class sbx200ge : sbx200jp
{
	public override sbx200jp a()
	{
		return new sbx200ge();
	}

	public override sbx200hl b()
	{
		return new sbx200i8();
	}

	public sbx200i8 a(int index)
	{
		return (sbx200i8)j(index);
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200ge)) sbx200jo.c();
		base.c(source);
	}

	[System.Runtime.CompilerServices.IndexerName("Namespaces")]
	public sbx200i8 this[int index]
	{
		get { return a(index); }
	}
}
