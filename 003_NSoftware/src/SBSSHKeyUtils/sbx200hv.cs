/*
 * Typed list of sbx200al items built on sbx200jp. a() makes an empty list of the same class, b()
 * makes a new sbx200al item, and the indexer casts the base j(index) result to sbx200al. c(source)
 * calls sbx200jo.c() for sources of another list class before the base copy.
 */
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    [sbx200jf("TimestampInfoList", "TimestampInfo")]
    public class sbx200hv : sbx200jp, System.Collections.IList {

        public override sbx200jp a() {
            sbx200jp list = new sbx200hv();
            return list;
        }
        public override sbx200hl b() {
            sbx200hl item = new sbx200al();
            return item;
        }
        public sbx200al a(int index) {
            sbx200hv self = this;
            // The cast throws InvalidCastException if the stored item is not a sbx200al.
            sbx200al item = (sbx200al)self.j(index);
            return item;
        }

        public sbx200hv() : base() {
        }

        public override void cj() {
            base.cj();
        }

        public override void c(sbx200jp source) {
            if (!(source is sbx200hv)) {
                sbx200jo.c();
            }
            base.c(source);
        }

        /// <summary>
        /// Named TimestampInfos, plural, unlike the singular item name in the class attribute.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("TimestampInfos")]
        public sbx200al this[int index] {
            get {sbx200hv self = this; return self.a(index);}
        }
    }
}
