/*
 * Sends a request body through the inherited f or h after setting RequestParameters.ContentType to
 * JSON or XML. The nested ol singleton reports this type and builds instances from an owner and
 * state. It routes its cg and ch calls to static b and a, which pass the descriptor on to
 * sbx200bq.
 */
using System;

public class sbx200e1 : sbx200b4 {
    public sbx200e1(object owner, object state) : base(owner, state) {
    }
    public override void cj() {
        base.cj();
    }
    public static void e() {
        b(sbx200e1.ol.a);
    }
    public static void c() {
        a(sbx200e1.ol.a);
    }
    /// <summary>
    /// a and c both go through f and differ only in content type; b and d pair the same way with h.
    /// </summary>
    public void a(string url, string body) {
        RequestParameters.ContentType = "application/json";
        f(url, body);
    }
    public void b(string url, string body) {
        RequestParameters.ContentType = "application/json";
        h(url, body);
    }
    public void c(string url, string body) {
        RequestParameters.ContentType = "application/xml";
        f(url, body);
    }
    public void d(string url, string body) {
        RequestParameters.ContentType = "application/xml";
        h(url, body);
    }
    public override sbx200t.lj cd() {
        return sbx200e1.ol.a;
    }
    public static void b(sbx200t.lj info) {
        sbx200bq.b(info);
    }
    public static void a(sbx200t.lj info) {
        sbx200bq.a(info);
    }
    /// <summary>
    /// Descriptor with a single shared instance, a, created by the static constructor; cd returns
    /// that instance.
    /// </summary>
    public class ol : sbx200b4.mr {
        public static readonly sbx200e1.ol a;
        protected ol() {
        }
        static ol() {
            a = new sbx200e1.ol();
        }
        public override System.Type ce() {
            return typeof(sbx200e1);
        }
        public override object cf(object owner, object state) {
            return new sbx200e1(owner, state);
        }
        public override void cg() {
            sbx200e1.b(this);
        }
        public override void ch() {
            sbx200e1.a(this);
        }
    }
}
