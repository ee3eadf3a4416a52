/*
 * List class on sbx200jp whose a() returns another empty sbx200hu and whose b() creates sbx200ag
 * items for the base to hold.
 */
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    [sbx200jf("TLSSettingsList", "TLSSettings")]
    public class sbx200hu : sbx200jp, System.Collections.IList {

        public override sbx200jp a() {
            sbx200jp list = new sbx200hu();
            return list;
        }
        public override sbx200hl b() {
            sbx200hl item = new sbx200ag();
            return item;
        }

        public sbx200hu() : base() {
        }

        public override void cj() {
            base.cj();
        }

        /// <summary>
        /// A source of another list class goes to sbx200jo.c() before the base copy runs.
        /// </summary>
        public override void c(sbx200jp source) {
            if (!(source is sbx200hu)) {
                sbx200jo.c();
            }
            base.c(source);
        }
    }
}
