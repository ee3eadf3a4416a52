/*
 * Defines four settings holders and two typed list containers. The settings holders keep
 * configuration values in public fields and expose each value through a getter/setter method pair,
 * plus a public property that forwards to that pair. Every settings class derives from sbx200hl:
 * i() makes a blank instance with constructor defaults, and j() overwrites this instance with
 * another's values after base.j, so calling i() and then j() on the result yields a duplicate.
 * Several setters accept only a fixed set of int codes, mapping them to stored values or library
 * enum members, and pass any other code to sbx200jo.b with a numeric code and a message. The list
 * classes derive from sbx200jp, supply factories for themselves and their item type, and cast
 * items on indexed read.
 */
using System;

namespace NSoftware.SecureBlackbox.LightChange {
    /// <summary>
    /// Nine public fields back the eight properties at the end of the class. Two of them, ano and
    /// anp, hold int codes that are converted to and from strings through sbx200kj rather than kept
    /// as text.
    /// </summary>
    [sbx200jd("ExternalCrypto", 286, "")]
    public class sbx200ab : sbx200hl {
        public string anm;
        public string ann;
        public int ano;
        public int anp;
        public int anq;
        public string anr;
        public string ans;
        public bool ant;
        public int anu;
        /// <summary>
        /// Returns a fresh instance carrying only constructor defaults, not a copy of this one; the
        /// caller fills it by calling j with the source.
        /// </summary>
        public override sbx200hl i() {
            sbx200hl result = new sbx200ab();
            return result;
        }
        /// <summary>
        /// Copies the base state and every field from another instance of this kind. A source of
        /// any other kind goes to sbx200jo.c() before the casts.
        /// </summary>
        public override void j(sbx200hl rhs) {
            if (!(rhs is sbx200ab))
            {
                sbx200jo.c();
            }
            // Base state is copied first, then each field is assigned from the source; strings are
            // immutable in .NET, so sharing the reference has the same effect as copying the text.
            base.j(rhs);
            this.anm = ((sbx200ab)rhs).anm;
            this.ann = ((sbx200ab)rhs).ann;
            this.ano = ((sbx200ab)rhs).ano;
            this.anp = ((sbx200ab)rhs).anp;
            this.anq = ((sbx200ab)rhs).anq;
            this.anr = ((sbx200ab)rhs).anr;
            this.ans = ((sbx200ab)rhs).ans;
            this.ant = ((sbx200ab)rhs).ant;
            this.anu = ((sbx200ab)rhs).anu;
        }
        /// <summary>
        /// c() and a(string) back KeyID; e() and b(string) below back KeySecret, with no conversion
        /// or checking.
        /// </summary>
        public string c()
        {
            string result = anm;
            return result;
        }
        public string e()
        {
            string result = ann;
            return result;
        }
        public void a(string A_0)
        {
            anm = A_0;
        }
        public void b(string A_0)
        {
            ann = A_0;
        }
        /// <summary>
        /// The name is rebuilt on every read by converting the stored int code through sbx200kj.d.
        /// The getter therefore reflects the code that c(string) stored, not the exact string that
        /// was passed in.
        /// </summary>
        public string f()
        {
            string result = sbx200kj.d(ano);
            return result;
        }
        /// <summary>
        /// Setter behind HashAlgorithm; it keeps only an int code.
        /// </summary>
        public void c(string A_0)
        {
            // When sbx200jo.y accepts the input, the code is reset to 28932, the same value the
            // constructor assigns, so this input restores the default instead of going through
            // sbx200kj.e.
            if (sbx200jo.y(A_0))
            {
                ano = 28932;
            }
            else {
                ano = sbx200kj.e(A_0);
            }
        }
        /// <summary>
        /// g() and a(int) back Method and store the int as given, with no range check.
        /// </summary>
        public int g()
        {
            int result = anq;
            return result;
        }
        public void a(int A_0)
        {
            anq = A_0;
        }
        public string h()
        {
            string result = anr;
            return result;
        }
        public void d(string A_0)
        {
            anr = A_0;
        }
        public string j()
        {
            string result = ans;
            return result;
        }
        public void e(string A_0)
        {
            ans = A_0;
        }
        /// <summary>
        /// Public key algorithm works like the hash algorithm but through sbx200kj.b and
        /// sbx200kj.c. It has no reset branch, so every string passed in goes through sbx200kj.c.
        /// </summary>
        public string k()
        {
            string result = sbx200kj.b(anp);
            return result;
        }
        public void f(string A_0)
        {
            anp = sbx200kj.c(A_0);
        }
        /// <summary>
        /// m() and a(bool) back ExternalHashCalculation; n() and b(int) further down back Mode,
        /// both stored unchecked.
        /// </summary>
        public bool m()
        {
            bool result = ant;
            return result;
        }
        public void a(bool A_0)
        {
            ant = A_0;
        }
        public int n()
        {
            int result = anu;
            return result;
        }
        public void b(int A_0)
        {
            anu = A_0;
        }

        /// <summary>
        /// Every string field starts as "" so its getter returns an empty string rather than null
        /// on a new instance. ano starts at the same code that c(string) uses for its reset branch.
        /// anp is not assigned here, so it keeps the int default 0 until f(string) runs.
        /// </summary>
        public sbx200ab()
        {
            this.anq = 0;
            this.ant = false;
            this.anu = 0;
            this.anm = "";
            this.ann = "";
            this.anr = "";
            this.ans = "";
            this.ano = 28932;
        }

        /// <summary>
        /// Adds nothing to the base hook; the same override appears in each class below.
        /// </summary>
        public override void cj() {
            base.cj();
        }
        /// <summary>
        /// Each property copies this into a local and calls the matching method, so setting through
        /// the property or through the method has the same effect.
        /// </summary>
        public string KeyID
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.c();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.a(value);
            }
        }
        public string KeySecret
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.e();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.b(value);
            }
        }
        /// <summary>
        /// Reading right after writing returns sbx200kj.d of the code that the setter stored, which
        /// comes from either sbx200kj.e or the reset value.
        /// </summary>
        public string HashAlgorithm
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.f();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.c(value);
            }
        }
        public int Method
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.g();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.a(value);
            }
        }
        public string Data
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.h();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.d(value);
            }
        }
        public string PublicKeyAlgorithm
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.k();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.f(value);
            }
        }
        public bool ExternalHashCalculation
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.m();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.a(value);
            }
        }
        public int Mode
        {
            get
            {
                sbx200ab rhs = this;
                return rhs.n();
            }
            set
            {
                sbx200ab rhs = this;
                rhs.b(value);
            }
        }
    }

    /// <summary>
    /// Typed list whose items are sbx200bb. a() creates an empty list of this class and b() creates
    /// a blank item, so base code working only with sbx200jp and sbx200hl can build both.
    /// </summary>
    [sbx200jf("CRLList", "CRL")]
    public class sbx200ac : sbx200jp {
        /// <summary>
        /// Reads the item through the base j(A_0) and casts with 'as', so a slot holding an object
        /// of another type yields null rather than throwing.
        /// </summary>
        protected internal sbx200bb a(int A_0)
        {
            sbx200ac rhsThis = this;
            sbx200bb result = rhsThis.j(A_0) as sbx200bb;
            return result;
        }
        public override sbx200jp a() {
            sbx200jp result = new sbx200ac();
            return result;
        }
        public override sbx200hl b() {
            sbx200hl result = new sbx200bb();
            return result;
        }
        public sbx200ac()
        {
        }

        public override void cj() {
            base.cj();
        }
        /// <summary>
        /// This class adds no fields, so after the type check the whole copy is done by base.c.
        /// </summary>
        public override void c(sbx200jp rhs) {
            if (!(rhs is sbx200ac))
            {
                sbx200jo.c();
            }
            base.c(rhs);
        }
        /// <summary>
        /// IndexerName changes only the metadata name of the indexer (default Item) to CRLs; C#
        /// callers still use list[i].
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CRLs")]
        public sbx200bb this[int A_0]
        {
            get
            {
                sbx200ac rev = this;
                return rev.a(A_0);
            }
        }
    }

    /// <summary>
    /// Same shape as sbx200ac, but for sbx200dj items: a() makes an empty list of this class and
    /// b() a blank sbx200dj.
    /// </summary>
    [sbx200jf("OCSPResponseList", "OCSPResponse")]
    public class sbx200ad : sbx200jp {
        /// <summary>
        /// Returns null when the item at A_0 is not an sbx200dj, because of the 'as' cast.
        /// </summary>
        protected internal sbx200dj a(int A_0)
        {
            sbx200ad rhsThis = this;
            sbx200dj result = rhsThis.j(A_0) as sbx200dj;
            return result;
        }
        public override sbx200jp a() {
            sbx200jp result = new sbx200ad();
            return result;
        }
        public override sbx200hl b() {
            sbx200hl result = new sbx200dj();
            return result;
        }
        public sbx200ad()
        {
        }

        public override void cj() {
            base.cj();
        }
        public override void c(sbx200jp rhs) {
            if (!(rhs is sbx200ad))
            {
                sbx200jo.c();
            }
            base.c(rhs);
        }
        /// <summary>
        /// The metadata name of this indexer is OCSPResponses; reading goes through a(int) and has
        /// the same null-on-other-type behaviour.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OCSPResponses")]
        public sbx200dj this[int A_0]
        {
            get
            {
                sbx200ad rev = this;
                return rev.a(A_0);
            }
        }
    }

    /// <summary>
    /// Eleven public fields back the proxy properties below. Authentication is range-checked on
    /// write and clamped on read, and ResponseBody is hidden when the proxy type code is 3.
    /// </summary>
    [sbx200jd("ProxySettings", 2320, "")]
    public class sbx200ae : sbx200hl {
        public string anv;
        public int anw;
        public string anx;
        public string any;
        public int anz;
        public string aoa;
        public bool aob;
        public string aoc;
        public int aod;
        public bool aoe;
        public string aof;
        public string c()
        {
            string result = anv;
            return result;
        }
        public void a(string A_0)
        {
            anv = A_0;
        }
        public int e()
        {
            int result = anw;
            return result;
        }
        public void a(int A_0)
        {
            anw = A_0;
        }
        public string f()
        {
            string result = anx;
            return result;
        }
        public void b(string A_0)
        {
            anx = A_0;
        }
        public string g()
        {
            string result = any;
            return result;
        }
        public void c(string A_0)
        {
            any = A_0;
        }
        /// <summary>
        /// Returns the raw stored code. It backs the read-only AuthenticationValue, which can
        /// differ from Authentication when anz was written directly or copied in.
        /// </summary>
        public int h()
        {
            int result = anz;
            return result;
        }
        /// <summary>
        /// Codes 0 to 3 come back unchanged and any other stored value reads as 0. For example, if
        /// anz is 7 through a direct field write, this returns 0 while h() returns 7.
        /// </summary>
        public int j()
        {
            int result = 0;
            switch (anz) {
                case 0:
                    result = 0;
                    break;
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Accepts only 0 to 3. Any other value goes to sbx200jo.b with the error code and message,
        /// and the default branch does not assign anz, so the previous code stays stored.
        /// </summary>
        public void b([sbx200jl("WebTunnelAuthentication")] int A_0)
        {
            int tmpswitch0 = A_0;
            switch (tmpswitch0) {
                case 0:
                    anz = 0;
                    break;
                case 1:
                    anz = 1;
                    break;
                case 2:
                    anz = 2;
                    break;
                case 3:
                    anz = 3;
                    break;
                default:
                    sbx200jo.b(1048580, "Unsupported authentication type");
                    break;
            }
        }
        public string k()
        {
            string result = aoa;
            return result;
        }
        public void d(string A_0)
        {
            aoa = A_0;
        }
        public bool m()
        {
            bool result = aob;
            return result;
        }
        public void a(bool A_0)
        {
            aob = A_0;
        }
        public string n()
        {
            string result = aoc;
            return result;
        }
        public void e(string A_0)
        {
            aoc = A_0;
        }
        public int o()
        {
            int result = aod;
            return result;
        }
        /// <summary>
        /// Stores the proxy type as given, with no range check, unlike b(int) for authentication.
        /// The value also decides what r() returns.
        /// </summary>
        public void c([sbx200jl("ProxyTypeEnum")] int A_0)
        {
            aod = A_0;
        }
        public bool p()
        {
            bool result = aoe;
            return result;
        }
        public void b(bool A_0)
        {
            aoe = A_0;
        }
        /// <summary>
        /// When the proxy type code is 3, this returns "" whatever aof holds. aof itself is
        /// untouched, so changing aod to another code makes the stored body readable again.
        /// </summary>
        public string r()
        {
            string result;
            if (aod == 3) {
                result = "";
            } else {
                result = aof;
            }
            return result;
        }
        public void f(string A_0)
        {
            aof = A_0;
        }
        public override sbx200hl i() {
            sbx200hl result = new sbx200ae();
            return result;
        }
        /// <summary>
        /// Field-by-field copy after base.j; strings and value types are assigned directly, with
        /// the same meaning as copying.
        /// </summary>
        public override void j(sbx200hl A_0) {
            if (!(A_0 is sbx200ae))
            {
                sbx200jo.c();
            }
            base.j(A_0);
            this.anv = ((sbx200ae)A_0).anv;
            this.anw = ((sbx200ae)A_0).anw;
            this.anx = ((sbx200ae)A_0).anx;
            this.any = ((sbx200ae)A_0).any;
            this.anz = ((sbx200ae)A_0).anz;
            this.aoa = ((sbx200ae)A_0).aoa;
            this.aob = ((sbx200ae)A_0).aob;
            this.aoc = ((sbx200ae)A_0).aoc;
            this.aod = ((sbx200ae)A_0).aod;
            this.aoe = ((sbx200ae)A_0).aoe;
            this.aof = ((sbx200ae)A_0).aof;
        }
        /// <summary>
        /// Only the string fields are set, to "". The int and bool fields keep their defaults, so
        /// Port, Authentication and ProxyType start at 0 and UseProxy and UseIPv6 start false.
        /// </summary>
        public sbx200ae()
        {
            this.anv = "";
            this.anx = "";
            this.any = "";
            this.aoa = "";
            this.aoc = "";
            this.aof = "";
        }
        public override void cj() {
            base.cj();
        }
        public string Username
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.f();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.b(value);
            }
        }
        public string Password
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.g();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.c(value);
            }
        }
        public string Address
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.c();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.a(value);
            }
        }
        public int Port
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.e();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.a(value);
            }
        }
        public string RequestHeaders
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.k();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.d(value);
            }
        }
        /// <summary>
        /// Read-only view of the raw anz value through h(), with no clamping, in contrast to
        /// Authentication.
        /// </summary>
        public int AuthenticationValue
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.h();
            }
        }
        [sbx200jl("WebTunnelAuthentication")]
        public int Authentication
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.j();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.b(value);
            }
        }
        public bool UseProxy
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.m();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.a(value);
            }
        }
        public string ResponseHeaders
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.n();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.e(value);
            }
        }
        [sbx200jl("ProxyTypeEnum")]
        public int ProxyType
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.o();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.c(value);
            }
        }
        public bool UseIPv6
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.p();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.b(value);
            }
        }
        public string ResponseBody
        {
            get
            {
                sbx200ae rhs = this;
                return rhs.r();
            }
            set
            {
                sbx200ae rhs = this;
                rhs.f(value);
            }
        }
    }

    /// <summary>
    /// Eleven public fields back the socket properties. DNS servers are kept as one string in aon
    /// and are converted to and from a string list by the a and b overloads that take
    /// TElStringList.
    /// </summary>
    [sbx200jd("SocketSettings", 2400, "")]
    public class sbx200af : sbx200hl {
        public int aog;
        public string aoh;
        public int aoi;
        public int aoj;
        public int aok;
        public bool aol;
        public int aom;
        public string aon;
        public int aoo;
        public int aop;
        public int aoq;
        public int c()
        {
            int result = aog;
            return result;
        }
        public void a(int A_0)
        {
            aog = A_0;
        }
        public string e()
        {
            string result = aoh;
            return result;
        }
        public void a(string A_0)
        {
            aoh = A_0;
        }
        public int f()
        {
            int result = aoi;
            return result;
        }
        public void b(int A_0)
        {
            aoi = A_0;
        }
        public int g()
        {
            int result = aoj;
            return result;
        }
        public void c(int A_0)
        {
            aoj = A_0;
        }
        public int h()
        {
            int result = aok;
            return result;
        }
        public void d(int A_0)
        {
            aok = A_0;
        }
        public bool j()
        {
            bool result = aol;
            return result;
        }
        public void a(bool A_0)
        {
            aol = A_0;
        }
        public int k()
        {
            int result = aom;
            return result;
        }
        public void e(int A_0)
        {
            aom = A_0;
        }
        public string m()
        {
            string result = aon;
            return result;
        }
        public void b(string A_0)
        {
            aon = A_0;
        }
        public int n()
        {
            int result = aoo;
            return result;
        }
        public void f(int A_0)
        {
            aoo = A_0;
        }
        public int o()
        {
            int result = aop;
            return result;
        }
        public void g(int A_0)
        {
            aop = A_0;
        }
        public int p()
        {
            int result = aoq;
            return result;
        }
        /// <summary>
        /// Overload of i that takes an int; it is distinct from the parameterless override i(),
        /// which creates instances. Stores the DNS mode without a range check.
        /// </summary>
        public void i([sbx200jl("DNSMode")] int A_0)
        {
            aoq = A_0;
        }
        public override sbx200hl i() {
            sbx200hl result = new sbx200af();
            return result;
        }
        public override void j(sbx200hl A_0) {
            if (!(A_0 is sbx200af))
            {
                sbx200jo.c();
            }
            base.j(A_0);
            this.aog = ((sbx200af)A_0).aog;
            this.aoh = ((sbx200af)A_0).aoh;
            this.aoi = ((sbx200af)A_0).aoi;
            this.aoj = ((sbx200af)A_0).aoj;
            this.aok = ((sbx200af)A_0).aok;
            this.aol = ((sbx200af)A_0).aol;
            this.aom = ((sbx200af)A_0).aom;
            this.aon = ((sbx200af)A_0).aon;
            this.aoo = ((sbx200af)A_0).aoo;
            this.aop = ((sbx200af)A_0).aop;
            this.aoq = ((sbx200af)A_0).aoq;
        }
        /// <summary>
        /// Sets the Timeout backing field to 60000, the DNS mode to 0 and both string fields to "".
        /// The remaining ints and the bool keep their defaults of 0 and false.
        /// </summary>
        public sbx200af()
        {
            this.aoh = "";
            this.aoq = 0;
            this.aon = "";
            this.aog = 60000;
        }
        public override void cj() {
            base.cj();
        }
        /// <summary>
        /// Fills A_0 from aon: the list is cleared, commas are turned into semicolons, the whole
        /// string passes through sbx200jo.v, it is split on ';', and each piece passes through
        /// sbx200jo.v before Add. For example, "a, b;c" becomes "a; b;c" and is split into "a", "
        /// b" and "c".
        /// </summary>
        public void a(SBStringList.TElStringList A_0)
        {
            A_0.Clear();
            int start0;
            int end0;
            int i0;
            string localList0 = sbx200jo.v(this.aon.Replace(",", ";"));
            // String.Split always returns at least one element, so even a string with no separator
            // adds exactly one entry to the list.
            string[] localList1 = localList0.Split(';');
            if (localList1 != null) {
                start0 = 0;
                end0 = localList1.Length - 1;
                i0 = start0;
                if (i0 <= end0) {
                    // end0 is raised to an exclusive bound before the do-while, and the enclosing
                    // if keeps the loop from running on an empty range; together they act as a for
                    // loop over every index.
                    end0++;
                    do {
                        A_0.Add(sbx200jo.v(localList1[i0]));
                        i0++;
                    } while (i0 != end0);
                }
            }
        }
        /// <summary>
        /// Joins the entries of A_0 with ';' into aon; an empty list stores "". For example, "x",
        /// "y", "z" gives "x;y;z". Commas or semicolons inside an entry are kept as they are, so a
        /// later a(list) splits such an entry into several.
        /// </summary>
        public void b(SBStringList.TElStringList A_0)
        {
            int start0;
            int end0;
            int i0;
            if (A_0.Count > 0) {
                aon = A_0[0];
                // The first entry is taken before the loop so that no separator comes before it;
                // the loop from index 1 prefixes each later entry with ';'.
                start0 = 1;
                end0 = A_0.Count - 1;
                i0 = start0;
                if (i0 <= end0) {
                    end0++;
                    do {
                        aon = aon + ";" + A_0[i0];
                        i0++;
                    } while (i0 != end0);
                }
            } else {
                aon = "";
            }
        }
        public int Timeout
        {
            get
            {
                sbx200af rhs = this;
                return rhs.c();
            }
            set
            {
                sbx200af rhs = this;
                rhs.a(value);
            }
        }
        public string LocalAddress
        {
            get
            {
                sbx200af rhs = this;
                return rhs.e();
            }
            set
            {
                sbx200af rhs = this;
                rhs.a(value);
            }
        }
        public int LocalPort
        {
            get
            {
                sbx200af rhs = this;
                return rhs.f();
            }
            set
            {
                sbx200af rhs = this;
                rhs.b(value);
            }
        }
        public int IncomingSpeedLimit
        {
            get
            {
                sbx200af rhs = this;
                return rhs.g();
            }
            set
            {
                sbx200af rhs = this;
                rhs.c(value);
            }
        }
        public int OutgoingSpeedLimit
        {
            get
            {
                sbx200af rhs = this;
                return rhs.h();
            }
            set
            {
                sbx200af rhs = this;
                rhs.d(value);
            }
        }
        public bool UseIPv6
        {
            get
            {
                sbx200af rhs = this;
                return rhs.j();
            }
            set
            {
                sbx200af rhs = this;
                rhs.a(value);
            }
        }
        public int DNSPort
        {
            get
            {
                sbx200af rhs = this;
                return rhs.k();
            }
            set
            {
                sbx200af rhs = this;
                rhs.e(value);
            }
        }
        public string DNSServers
        {
            get
            {
                sbx200af rhs = this;
                return rhs.m();
            }
            set
            {
                sbx200af rhs = this;
                rhs.b(value);
            }
        }
        public int DNSQueryTimeout
        {
            get
            {
                sbx200af rhs = this;
                return rhs.n();
            }
            set
            {
                sbx200af rhs = this;
                rhs.f(value);
            }
        }
        public int DNSTotalTimeout
        {
            get
            {
                sbx200af rhs = this;
                return rhs.o();
            }
            set
            {
                sbx200af rhs = this;
                rhs.g(value);
            }
        }
        [sbx200jl("DNSModeEnum")]
        public int DNSMode
        {
            get
            {
                sbx200af rhs = this;
                return rhs.p();
            }
            set
            {
                sbx200af rhs = this;
                rhs.i(value);
            }
        }
    }

    /// <summary>
    /// Fifteen public fields back the TLS properties. Enum-valued settings are exposed as int codes
    /// through switch mappings, bit-set settings are masked on write, and the pre-shared key is
    /// kept as bytes but read and written as a string.
    /// </summary>
    [sbx200jd("TLSSettings", 2336, "")]
    public class sbx200ag : sbx200hl {
        public SBSSLCommon.TSBSSLPredefinedConfiguration aor;
        public short aos;
        public string aot;
        public bool aou;
        public bool aov;
        public string aow;
        public byte[] aox;
        public string aoy;
        public bool aoz;
        public string apa;
        public short apb;
        public SBSSLCommon.TSBRenegotiationAttackPreventionMode apc;
        public int apd;
        public bool ape;
        public int apf;
        /// <summary>
        /// Casts aor to its underlying int and returns it when it is 0 to 3, else 0. The setter
        /// a(int) names its enum members by those same numbers.
        /// </summary>
        public int c()
        {
            int result = 0;
            switch ((int) aor) {
                case 0:
                    result = 0;
                    break;
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Codes 0 to 3 select the predefined configuration. Any other code goes to sbx200jo.b, and
        /// the default branch does not assign aor.
        /// </summary>
        public void a([sbx200jl("SecureTransportPredefinedConfiguration")] int A_0)
        {
            int tmpswitch0 = A_0;
            switch (tmpswitch0) {
                case 0:
                    aor = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
                    break;
                case 1:
                    aor = SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible;
                    break;
                case 2:
                    aor = SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure;
                    break;
                case 3:
                    aor = SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure;
                    break;
                default:
                    sbx200jo.b(1048580, "Unsupported base TLS configuration");
                    break;
            }
        }
        public int e()
        {
            int result = aos;
            return result;
        }
        /// <summary>
        /// aos is cleared first, then each of the bits 1, 2, 4, 8, 16 and 32 present in A_0 is
        /// copied, so higher bits are dropped and the old value never survives. For example, 74
        /// (64+8+2) stores 10.
        /// </summary>
        public void b(int A_0)
        {
            aos = 0;
            if ((A_0 & 1) != 0) {
                aos = (short) ((int) aos | 1);
            }
            if ((A_0 & 2) != 0) {
                aos = (short) ((int) aos | 2);
            }
            if ((A_0 & 4) != 0) {
                aos = (short) ((int) aos | 4);
            }
            if ((A_0 & 8) != 0) {
                aos = (short) ((int) aos | 8);
            }
            if ((A_0 & 16) != 0) {
                aos = (short) ((int) aos | 16);
            }
            if ((A_0 & 32) != 0) {
                aos = (short) ((int) aos | 32);
            }
        }
        public string f()
        {
            string result = aot;
            return result;
        }
        public void a(string A_0)
        {
            aot = A_0;
        }
        public bool g()
        {
            bool result = aou;
            return result;
        }
        public void a(bool A_0)
        {
            aou = A_0;
        }
        public bool h()
        {
            bool result = aov;
            return result;
        }
        public void b(bool A_0)
        {
            aov = A_0;
        }
        public string j()
        {
            string result = aow;
            return result;
        }
        public void b(string A_0)
        {
            aow = A_0;
        }
        /// <summary>
        /// Converts the stored key bytes to a string through sbx200jo.b. When aox is null, the
        /// length passed is 0 instead of reading Length.
        /// </summary>
        public string k()
        {
            string result = sbx200jo.b(aox, 0, ((aox != null) ? aox.Length : 0));
            return result;
        }
        /// <summary>
        /// Any exception from sbx200jo.e is caught and aox is set to sbx200jo.h() instead, so this
        /// setter does not pass the failure on to the caller.
        /// </summary>
        public void c(string A_0)
        {
            try {
                aox = sbx200jo.e(A_0);
            } catch (Exception) {
                aox = sbx200jo.h();
            }
        }
        public string m()
        {
            string result = aoy;
            return result;
        }
        public void d(string A_0)
        {
            aoy = A_0;
        }
        public bool n()
        {
            bool result = aoz;
            return result;
        }
        public void c(bool A_0)
        {
            aoz = A_0;
        }
        public string o()
        {
            string result = apa;
            return result;
        }
        public void e(string A_0)
        {
            apa = A_0;
        }
        public int p()
        {
            int result = apb;
            return result;
        }
        /// <summary>
        /// Same masking as b(int), but over eleven bits from 1 to 1024. For example, 2053
        /// (2048+4+1) stores 5, and the previous value is always cleared first.
        /// </summary>
        public void c(int A_0)
        {
            apb = 0;
            if ((A_0 & 1) != 0) {
                apb = (short) ((int) apb | 1);
            }
            if ((A_0 & 2) != 0) {
                apb = (short) ((int) apb | 2);
            }
            if ((A_0 & 4) != 0) {
                apb = (short) ((int) apb | 4);
            }
            if ((A_0 & 8) != 0) {
                apb = (short) ((int) apb | 8);
            }
            if ((A_0 & 16) != 0) {
                apb = (short) ((int) apb | 16);
            }
            if ((A_0 & 32) != 0) {
                apb = (short) ((int) apb | 32);
            }
            if ((A_0 & 64) != 0) {
                apb = (short) ((int) apb | 64);
            }
            if ((A_0 & 128) != 0) {
                apb = (short) ((int) apb | 128);
            }
            if ((A_0 & 256) != 0) {
                apb = (short) ((int) apb | 256);
            }
            if ((A_0 & 512) != 0) {
                apb = (short) ((int) apb | 512);
            }
            if ((A_0 & 1024) != 0) {
                apb = (short) ((int) apb | 1024);
            }
        }
        /// <summary>
        /// Returns the enum's underlying int for 0 to 2. Any other stored value reads as 2, the
        /// number that d(int) maps to rapmAuto.
        /// </summary>
        public int r()
        {
            int result = 0;
            switch ((int) apc) {
                case 0:
                    result = 0;
                    break;
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 2;
                    break;
                default:
                    result = 2;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Codes 0 to 2 select a member of the prevention mode enum. Other codes go to sbx200jo.b,
        /// and the default branch does not assign apc.
        /// </summary>
        public void d([sbx200jl("RenegotiationAttackPreventionModeEnum")] int A_0)
        {
            int tmpswitch0 = A_0;
            switch (tmpswitch0) {
                case 0:
                    apc = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmCompatible;
                    break;
                case 1:
                    apc = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmStrict;
                    break;
                case 2:
                    apc = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmAuto;
                    break;
                default:
                    sbx200jo.b(1048580, "Unsupported renegotiation attack prevention mode");
                    break;
            }
        }
        public int s()
        {
            int result = apd;
            return result;
        }
        /// <summary>
        /// Codes outside 0 to 3 are reported through sbx200jo.b before the assignment to apd.
        /// </summary>
        public void e([sbx200jl("SSLMode")] int A_0)
        {
            if ((A_0 < 0) || (A_0 > 3)) {
                sbx200jo.b(1048580, "Unsupported TLS mode");
            }
            apd = A_0;
        }
        public bool t()
        {
            bool result = ape;
            return result;
        }
        public void d(bool A_0)
        {
            ape = A_0;
        }
        public int u()
        {
            int result = apf;
            return result;
        }
        /// <summary>
        /// Stores the revocation check value with no range check; the constructor starts it at 1.
        /// </summary>
        public void f(int A_0)
        {
            apf = A_0;
        }
        public override sbx200hl i() {
            sbx200hl result = new sbx200ag();
            return result;
        }
        /// <summary>
        /// Every field is assigned directly except aox, which goes through sbx200jo.a instead of a
        /// plain reference assignment.
        /// </summary>
        public override void j(sbx200hl A_0) {
            if (!(A_0 is sbx200ag))
            {
                sbx200jo.c();
            }
            base.j(A_0);
            this.aor = ((sbx200ag)A_0).aor;
            this.aos = ((sbx200ag)A_0).aos;
            this.aot = ((sbx200ag)A_0).aot;
            this.aou = ((sbx200ag)A_0).aou;
            this.aov = ((sbx200ag)A_0).aov;
            this.aow = ((sbx200ag)A_0).aow;
            this.aox = sbx200jo.a(((sbx200ag)A_0).aox);
            this.aoy = ((sbx200ag)A_0).aoy;
            this.aoz = ((sbx200ag)A_0).aoz;
            this.apa = ((sbx200ag)A_0).apa;
            this.apb = ((sbx200ag)A_0).apb;
            this.apc = ((sbx200ag)A_0).apc;
            this.apd = ((sbx200ag)A_0).apd;
            this.ape = ((sbx200ag)A_0).ape;
            this.apf = ((sbx200ag)A_0).apf;
        }
        /// <summary>
        /// Both bit-set fields start with only bit 16 set, the TLS mode starts at 0, ape starts
        /// true and apf starts at 1. aot, aoy and apa start as "", while aow and aox are not set,
        /// so they start null.
        /// </summary>
        public sbx200ag()
        {
            this.aos = 16;
            this.apb = 16;
            this.aor = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
            this.apc = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmAuto;
            this.apd = 0;
            this.ape = true;
            this.apf = 1;
            this.aot = "";
            this.aoy = "";
            this.apa = "";
        }
        public override void cj() {
            base.cj();
        }
        /// <summary>
        /// v, w, x and y return the stored enum and short values directly, without the int mapping
        /// or clamping that the property getters apply.
        /// </summary>
        public SBSSLCommon.TSBSSLPredefinedConfiguration v()
        {
            SBSSLCommon.TSBSSLPredefinedConfiguration result = aor;
            return result;
        }
        public short w()
        {
            short result = aos;
            return result;
        }
        public short x()
        {
            short result = apb;
            return result;
        }
        public SBSSLCommon.TSBRenegotiationAttackPreventionMode y()
        {
            SBSSLCommon.TSBRenegotiationAttackPreventionMode result = apc;
            return result;
        }
        [sbx200jl("SecureTransportPredefinedConfiguration")]
        public int BaseConfiguration
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.c();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.a(value);
            }
        }
        /// <summary>
        /// Writes keep only the six masked bits through b(int); reads widen the stored short to
        /// int.
        /// </summary>
        public int Versions
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.e();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.b(value);
            }
        }
        public string Ciphersuites
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.f();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.a(value);
            }
        }
        public bool UseSessionResumption
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.g();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.a(value);
            }
        }
        public bool ForceResumeIfDestinationChanges
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.h();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.b(value);
            }
        }
        public string PreSharedIdentity
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.j();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.b(value);
            }
        }
        /// <summary>
        /// The getter converts the stored bytes to a string on each read. The setter falls back to
        /// sbx200jo.h() when conversion of the input throws.
        /// </summary>
        public string PreSharedKey
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.k();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.c(value);
            }
        }
        /// <summary>
        /// Returns the stored array itself rather than a new array, so a caller who changes its
        /// elements changes the stored key. It is null until the key is set on a new instance.
        /// </summary>
        public byte[] PreSharedKeyBytes
        {
            get
            {
                return aox;
            }
        }
        public string PreSharedKeyCiphersuite
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.m();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.d(value);
            }
        }
        public bool UseExtendedMasterSecret
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.n();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.c(value);
            }
        }
        public string ECCurves
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.o();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.e(value);
            }
        }
        /// <summary>
        /// Writes keep only the eleven masked bits through c(int); the default is 16.
        /// </summary>
        public int SSLOptions
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.p();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.c(value);
            }
        }
        public int RevocationCheck
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.u();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.f(value);
            }
        }
        [sbx200jl("RenegotiationAttackPreventionModeEnum")]
        public int RenegotiationAttackPreventionMode
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.r();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.d(value);
            }
        }
        /// <summary>
        /// Reads return apd unchanged; writes go through e(int), which reports codes outside 0 to
        /// 3.
        /// </summary>
        [sbx200jl("SSLMode")]
        public int TLSMode
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.s();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.e(value);
            }
        }
        public bool AutoValidateCertificates
        {
            get
            {
                sbx200ag rhs = this;
                return rhs.t();
            }
            set
            {
                sbx200ag rhs = this;
                rhs.d(value);
            }
        }
    }
}
