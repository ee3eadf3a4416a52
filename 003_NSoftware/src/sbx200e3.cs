/*
 * HTTPS server component that passes requests using a custom HTTP method to an sbx200e2 owner and
 * leaves all other requests to the base handler. ao records that owner in bre, an turns on
 * AllowCustomRequests after the base setup, and a2 picks the route for each request. Start and
 * stop each call a with a fixed name and brc before the base step. a and b reply with a body as
 * JSON or XML through the three-argument b.
 */
using System;

public partial class sbx200e3 : sbx200cb {
    protected override SBSSLServer.TElSimpleSSLServer an() {
        SBSSLServer.TElSimpleSSLServer server = base.an();
        // Set after the base has built the server, so custom-method requests are allowed on bqz.
        bqz.AllowCustomRequests = true;
        return server;
    }
    protected override void ao(object owner, object state) {
        // Any other owner leaves bre null, so a2 sends every request, custom ones included, to the
        // base.
        if (owner is sbx200e2) {
            bre = (sbx200e2)owner;
        }
    }
    protected override void a8() {
        base.a8();
    }
    protected override void a2(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled) {
        if (bre != null && request.Method == SBHTTPSCommon.TSBHTTPMethod.hmCustom) {
            // handled is boxed by sbx200jo.b so FireCustomRequest can change it, then unboxed back
            // into the ref parameter.
            bool[] handledBox = sbx200jo.b(handled);
            (bre as sbx200e2).FireCustomRequest(connectionId, request.URL, request.CustomMethod, handledBox);
            handled = sbx200jo.a(handledBox);
        } else {
            base.a2(sender, connectionId, request, response, ref handled);
        }
    }
    public sbx200e3(object owner, object state) : base(owner, state) {
    }
    public override void cj() {
        base.cj();
    }
    public static void e() {
        b(sbx200e3.om.a);
    }
    public static void c() {
        a(sbx200e3.om.a);
    }
    public override void ap() {
        a(0, "CRESTServer.BeforeStartServer.HTTPSServer", (object)brc);
        base.ap();
    }
    public override void aq() {
        a(0, "CRESTServer.BeforeStopServer.HTTPSServer", (object)brc);
        base.aq();
    }
    public void a(long connectionId, string body) {
        b(connectionId, body, "application/json");
    }
    public void b(long connectionId, string body) {
        b(connectionId, body, "application/xml");
    }
    public override sbx200t.lj cd() {
        return sbx200e3.om.a;
    }
    public static void b(sbx200t.lj info) {
        sbx200cb.b(info);
    }
    public static void a(sbx200t.lj info) {
        sbx200cb.a(info);
    }
    public class om : sbx200cb.mu {
        public static readonly sbx200e3.om a;
        protected om() {
        }
        static om() {
            a = new sbx200e3.om();
        }
        public override System.Type ce() {
            return typeof(sbx200e3);
        }
        public override object cf(object owner, object state) {
            return new sbx200e3(owner, state);
        }
        public override void cg() {
            sbx200e3.b(this);
        }
        public override void ch() {
            sbx200e3.a(this);
        }
    }
}
