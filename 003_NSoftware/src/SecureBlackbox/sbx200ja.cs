/*
 * Binds the sbx200jp list, tagged WebDAVListEntryList with item name WebDAVListEntry, to one type.
 * a produces an empty sbx200ja and b produces sbx200g0 items. c sends sources of other types to
 * sbx200jo.c before base.c.
 */
using System.Collections;
using System.Collections.Generic;

namespace SecureBlackbox
{
    [sbx200jf("WebDAVListEntryList", "WebDAVListEntry")]
    public class sbx200ja : sbx200jp, IList
    {
        public override sbx200jp a()
        {
            sbx200jp result = new sbx200ja();
            return result;
        }

        public override sbx200hl b()
        {
            sbx200hl result = new sbx200g0();
            return result;
        }

        public sbx200ja()
        {
        }

        public override void cj()
        {
            base.cj();
        }

        public override void c(sbx200jp source)
        {
            if (!(source is sbx200ja))
                sbx200jo.c();
            base.c(source);
        }
    }
}
