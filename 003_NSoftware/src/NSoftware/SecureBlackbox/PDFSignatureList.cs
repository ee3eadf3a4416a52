/*
 * Presents signature entries as a typed, indexable list: the overrides create a new list or a new
 * sbx200ef entry, and lookups cast what the base list returns to sbx200ef.
 */
using System.Collections;
namespace nsoftware.SecureBlackbox.GlueObjects {
[sbx200jf("PDFSignatureList", "PDFSignature")]
public partial class PDFSignatureList : sbx200jp, System.Collections.IList {
public override sbx200jp   a()
{
sbx200jp list = new PDFSignatureList();
return list;
}
public override sbx200hl   b()
{
sbx200hl item = new sbx200ef();
return item;
}
public  sbx200ef   GetSignature(int index)
{
PDFSignatureList self = this;
// The cast throws InvalidCastException if the stored entry is not an sbx200ef.
sbx200ef signature = (sbx200ef) self.j(index);
return signature;
}
 
 
public PDFSignatureList()
 : base()
{}
 
 
public override void     cj()
{
base.cj();
}
 
 
public override void     c(sbx200jp source)
{
// A source of any other list type triggers sbx200jo.c() before the base copy runs.
if (!(source is PDFSignatureList)) sbx200jo.c();
base.c(source);
}
 
 
/// <summary>
/// IndexerName exposes this indexer to other .NET languages as a property named Signatures.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Signatures")]
public sbx200ef   this[int index]
{
get {
PDFSignatureList self = this;
return self.GetSignature(index);}
}
 
}}
