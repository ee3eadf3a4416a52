/*
 * Wraps a non-generic enumerator so that each item it yields passes through a converter. MoveNext
 * and Reset go straight to the source. Current reads the source's current item and hands it to the
 * converter's Invoke, but a null item comes back as null without the converter being called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    public class sbx200hn : IEnumerator {

        private System.Collections.IEnumerator source;
        private sbx200hm converter;

        protected Object a(Object item) {
            Object result;
            if (item == null) {
                result = null;
            } else {
                result = converter.Invoke(item);
            }
            return result;
        }

        protected Object a() {
            sbx200hn self = this;
            Object result = self.a(source.Current);
            return result;
        }

        public sbx200hn(System.Collections.IEnumerator source, sbx200hm converter) {
            this.source = source;
            this.converter = converter;
        }

        public bool MoveNext() {
            bool result = source.MoveNext();
            return result;
        }

        public void Reset() {
            source.Reset();
        }

        public Object Current {
            // Conversion runs on every read of Current, so reading Current twice calls the
            // converter twice; the result is not cached.
            get {sbx200hn self = this; return self.a();}
        }
    }
}
