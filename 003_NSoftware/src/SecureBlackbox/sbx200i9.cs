/*
 * Binds the sbx200jp list, tagged SSHTermList with item name SSHTerm, to one type. a produces an
 * empty sbx200i9 and b produces sbx200gn items. c sends sources of other types to sbx200jo.c
 * before base.c.
 */
using System.Collections;
using System.Collections.Generic;

namespace SecureBlackbox
{
    [sbx200jf("SSHTermList", "SSHTerm")]
    public class sbx200i9 : sbx200jp, IList
    {
        public override sbx200jp a()
        {
            sbx200jp result = new sbx200i9();
            return result;
        }

        public override sbx200hl b()
        {
            sbx200hl result = new sbx200gn();
            return result;
        }

        public sbx200i9()
        {
        }

        public override void cj()
        {
            base.cj();
        }

        public override void c(sbx200jp source)
        {
            if (!(source is sbx200i9))
                sbx200jo.c();
            base.c(source);
        }
    }
}
