/*
 * List class on sbx200jp whose a() returns another empty sbx200hw and whose b() creates sbx200ao
 * items for the base to hold.
 */
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    [sbx200jf("AuthInfoList", "AuthInfo")]
    public class sbx200hw : sbx200jp, System.Collections.IList {

        public override sbx200jp a() {
            sbx200jp list = new sbx200hw();
            return list;
        }
        public override sbx200hl b() {
            sbx200hl item = new sbx200ao();
            return item;
        }

        public sbx200hw() : base() {
        }

        public override void cj() {
            base.cj();
        }

        /// <summary>
        /// A source of another list class goes to sbx200jo.c() before the base copy runs.
        /// </summary>
        public override void c(sbx200jp source) {
            if (!(source is sbx200hw)) {
                sbx200jo.c();
            }
            base.c(source);
        }
    }
}
