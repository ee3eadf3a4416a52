global using sbx200gd = global::nsoftware.SecureBlackbox.sbx200gd;
global using sbx200i7 = global::SecureBlackbox.sbx200i7;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The glue's XML reference list ("XMLReferenceList" of sbx200i7 references), as the XML/XAdES/SOAP signer and verifier
	/// cores keep their references; the list stores copies and creates its items as sbx200i7 (as the namespace list sbx200ge).
	/// </summary>
	[sbx200jf("XMLReferenceList", "XMLReference")]
	public class sbx200gd : sbx200jp
	{
		public override sbx200jp a()
		{
			return new sbx200gd();
		}

		public override sbx200hl b()
		{
			return new sbx200i7();
		}

		public sbx200i7 a(int index)
		{
			return (sbx200i7)j(index);
		}

		public override void c(sbx200jp source)
		{
			if (!(source is sbx200gd)) sbx200jo.c();
			base.c(source);
		}

		[System.Runtime.CompilerServices.IndexerName("References")]
		public sbx200i7 this[int index]
		{
			get { return a(index); }
		}
	}
}
