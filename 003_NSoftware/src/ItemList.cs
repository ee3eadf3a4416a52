/*
 * ItemList extends sbx200jp and declares IList. Its overrides create a new ItemList from a and a
 * new sbx200m2 from b. Its c method calls sbx200jo.c before base.c whenever the source is not an
 * ItemList.
 */
using System.Collections;

public class ItemList : sbx200jp, IList {
    public ItemList() {
    }
    public override sbx200jp a() {
        sbx200jp result = new ItemList();
        return result;
    }
    public override sbx200hl b() {
        sbx200hl result = new sbx200m2();
        return result;
    }
    public override void cj() {
        base.cj();
    }
    public override void c(sbx200jp source) {
        if (!(source is ItemList)) {
            sbx200jo.c();
        }
        base.c(source);
    }
}
