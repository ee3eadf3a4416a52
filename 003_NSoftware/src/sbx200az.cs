/// <summary>
/// Typed list of sbx200hy items. Its overrides let the base class create an empty list of this same
/// type and a new sbx200hy item. The accessor and the indexer cast stored items back to sbx200hy.
/// </summary>
[sbx200jf("SignatureAttributeList", "SignatureAttribute")]
public class sbx200az : sbx200jp
{
    public override sbx200jp a()
    {
        sbx200jp list = new sbx200az();
        return list;
    }

    public override sbx200hl b()
    {
        sbx200hl item = new sbx200hy();
        return item;
    }

    public sbx200hy a(int index)
    {
        sbx200az self = this;
        sbx200hy item = (sbx200hy)self.j(index);
        return item;
    }

    public sbx200az()
    {
    }

    public override void cj()
    {
        base.cj();
    }

    [System.Runtime.CompilerServices.IndexerName("Attributes")]
    public sbx200hy this[int index]
    {
        get
        {
            sbx200az self = this;
            return self.a(index);
        }
    }

}
