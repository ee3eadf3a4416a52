/*
 * Typed list of sbx200ab items built on sbx200jp. a() makes an empty list of the same class, b()
 * makes a new sbx200ab item, and the indexer casts the base j(index) result to sbx200ab. c(source)
 * calls sbx200jo.c() for sources of another list class before the base copy.
 */
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    [sbx200jf("ExternalCryptoList", "ExternalCrypto")]
    public class sbx200hr : sbx200jp, System.Collections.IList {

        public override sbx200jp a() {
            sbx200jp list = new sbx200hr();
            return list;
        }
        public override sbx200hl b() {
            sbx200hl item = new sbx200ab();
            return item;
        }
        public sbx200ab a(int index) {
            sbx200hr self = this;
            // The cast throws InvalidCastException if the stored item is not a sbx200ab.
            sbx200ab item = (sbx200ab)self.j(index);
            return item;
        }

        public sbx200hr() : base() {
        }

        public override void cj() {
            base.cj();
        }

        public override void c(sbx200jp source) {
            if (!(source is sbx200hr)) {
                sbx200jo.c();
            }
            base.c(source);
        }

        /// <summary>
        /// Named ExternalCrypto for languages that call indexers by name.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ExternalCrypto")]
        public sbx200ab this[int index] {
            get {sbx200hr self = this; return self.a(index);}
        }
    }
}
