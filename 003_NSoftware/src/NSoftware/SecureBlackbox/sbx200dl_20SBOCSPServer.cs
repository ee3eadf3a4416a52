/*
 * Answers OCSP status requests over HTTPS, and also for raw request bytes passed in directly. Each
 * POST to the configured endpoint, and each direct call, creates its own TElOCSPServer whose
 * certificate-check callback HandleCertificateCheck looks the certificate up first in the bad
 * list, then in the good list. Those lists can be filled from the pinned certificates through
 * CreateEntry, stamped with the CA public key and issuer name. Before its answer is used, the
 * event sink may override each status, reason and time. The server start checks the CA and signing
 * certificates and refills the signing storage, so the certificate properties must be set before
 * starting.
 */
using System;


#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	public class sbx200dl : sbx200cb {

    /// <summary>
    /// Compared against the integer value of the HTTP request method in a2; any other method, or
    /// any other URL, gets a 405.
    /// </summary>
    private const int HttpMethodPost = 1;

    /// <summary>
    /// Set only by ao when the handler has type sbx200dk; every Fire call below first checks it for
    /// null, so without a sink the defaults stand.
    /// </summary>
    protected sbx200dk eventSink;
    protected sbx200w signingCertificate;
    protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
    protected sbx200w caCertificate;
    protected byte[] caPublicKey;
    /// <summary>
    /// Each list-valued setting is a pair: a storage object the constructor creates once, and a
    /// public field that points at that storage or is null after a null assignment.
    /// </summary>
    protected sbx200u pinnedCertsStorage;
    protected sbx200u pinnedCerts;
    protected SBCustomCertStorage.TElMemoryCertStorage extraCertStorage;
    /// <summary>
    /// HandleCertificateCheck searches the storage objects, not the public fields, so a null
    /// assignment leaves a cleared, still usable storage that matches nothing.
    /// </summary>
    protected sbx200di goodEntriesStorage;
    protected sbx200di goodEntries;
    protected sbx200di badEntriesStorage;
    protected sbx200di badEntries;
    protected string endpoint;
    /// <summary>
    /// In seconds and only read by CreateEntry, so a change affects entries built afterwards, not
    /// those already in the lists.
    /// </summary>
    protected int updatePeriod;


    /// <summary>
    /// A handler of any other type is ignored and leaves the previous sink in place.
    /// </summary>
    protected override void ao(object eventHandler, object arg) {
        if (eventHandler is sbx200dk){
            eventSink = (sbx200dk)eventHandler;
        }
    }

    /// <summary>
    /// Keeps the HTTPS server in bqz as well as returning it, because a2 reads request headers and
    /// bytes and writes the response through bqz.
    /// </summary>
    protected override SBSSLServer.TElSimpleSSLServer an() {
        SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer(); ;
        bqz = server as SBHTTPSServer.TElSimpleHTTPSServer;
        bqz.HomePage = "/";
        return server;
    }

		/// <summary>
		/// Builds one list entry for a certificate from the current UTC time and that time plus
		/// updatePeriod seconds; with the default 86400 the second stamp is one day after the
		/// first. It also stores the CA public key held when it runs and the issuer name bytes, so
		/// the CA certificate must be set first.
		/// </summary>
		protected sbx200bc CreateEntry(sbx200w cert)
		{
      sbx200dl self = this;
      DateTime now, next;
      sbx200bc entry = new sbx200bc();
      now = SBUtils.__Global.DateTimeUtcNow();
      next = SBUtils.__Global.DateTimeAddSeconds(now, updatePeriod);
      entry.a(sbx200jo.d(now));
      entry.b(sbx200jo.d(next));
      entry.b(1);
			entry.a(cert.af());
      entry.c(caPublicKey);
      entry.b(self.GetIssuerNameBytes(cert));
      entry.c(sbx200jo.d(now));
      return entry;
    }

		/// <summary>
		/// Serializes the certificate's issuer RDN through a temporary ASN.1 tag that is passed
		/// through sbx200jo.a in the finally block even if saving fails.
		/// </summary>
		protected byte[] GetIssuerNameBytes(sbx200w cert)
		{
      SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			int size;
			byte[] buffer = null;
			try {
        cert.NativeCertificate.IssuerRDN.SaveToTag(tag);
        // SaveToBuffer runs twice with the size passed by reference and starting from zero, and
        // the buffer goes through sbx200jo.a after each call; what is returned is the buffer after
        // the second pass.
        size = 0;
        tag.SaveToBuffer(ref buffer, ref size);
        buffer = sbx200jo.a(buffer, size);
        tag.SaveToBuffer(ref buffer, ref size);
        buffer = sbx200jo.a(buffer, size);
      } finally {
				Object tempObject = tag;
				sbx200jo.a(ref tempObject);
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
			}
			return buffer;
    }

		/// <summary>
		/// Hashes the whole input with the algorithm named by the OID; a null input is hashed as
		/// zero bytes because the length falls back to 0.
		/// </summary>
		protected byte[] ComputeHash(byte[] data, byte[] algorithmOid)
		{
      SBHashFunction.TElHashFunction hash = new SBHashFunction.TElHashFunction(algorithmOid, (SBCryptoProv.TElCustomCryptoProvider)null);
			try {
        hash.Update(data, 0, ((data!=null)?((Array)data).Length : 0));
        return hash.Finish();
      } finally {
				Object tempObject = hash;
				sbx200jo.a(ref tempObject);
				hash = (SBHashFunction.TElHashFunction)tempObject;
			}
    }

		/// <summary>
		/// Returns the first entry whose stored serial equals serialNumber and whose two stored
		/// byte fields, hashed with the request's algorithm, match the issuer name hash and issuer
		/// key hash; it returns null if there is none. Hashing happens per entry at lookup time, so
		/// the same lists answer requests using any hash algorithm.
		/// </summary>
		protected sbx200bc FindEntry(sbx200di entries, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber)
		{
      sbx200dl self = this;
      sbx200bc entry;
      byte[] nameHash;
			byte[] keyHash;
      int index;
      sbx200bc found = null;
      // The loop runs from 0 through m()-1: with m() = 3, count becomes 2 and then 3, and index
      // takes 0, 1 and 2; with an empty list count is -1 and the loop is skipped.
      int count = entries.m()-1;
      index = 0;
      if (index <= count) {
        count++;
        do {
          entry = entries.j(index) as sbx200bc;
          // The serial is compared first, so the two hashes are computed only for entries whose
          // serial matches.
          if (SBUtils.__Global.CompareContent(serialNumber, entry.j())) {
            nameHash = self.ComputeHash(entry.k(), hashAlgorithm);
            keyHash = self.ComputeHash(entry.m(), hashAlgorithm);
            if (SBUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBUtils.__Global.CompareContent(keyHash, issuerKeyHash)) {
              found = entry;
              return found;
            }
          }
          index++;
        } while (index != count);
      }
      return found;
    }


    public sbx200w f() {
      sbx200w result = signingCertificate;
      return result;
    }
    /// <summary>
    /// The old certificate goes through sbx200jo.a by reference. A non-null value then gets its own
    /// sbx200w whose native certificate is filled by Clone, so the field never holds the caller's
    /// object; null leaves the field as sbx200jo.a left it.
    /// </summary>
    public void c(sbx200w value) {

      Object tempObject = signingCertificate;
      sbx200jo.a(ref tempObject);
      signingCertificate = (sbx200w)tempObject;
      if (value != null){
        signingCertificate = new sbx200w();
        value.NativeCertificate.Clone(signingCertificate.NativeCertificate, true);
      }
    }
    public sbx200w g() {
      sbx200w result = caCertificate;
      return result;
    }
    public void d(sbx200w value) {

      Object tempObject = caCertificate;
      sbx200jo.a(ref tempObject);
      caCertificate = (sbx200w)tempObject;
      if (value != null){
        caCertificate = new sbx200w();
        value.NativeCertificate.Clone(caCertificate.NativeCertificate, true);
        // The CA public key is read here once and then stamped into every entry CreateEntry
        // builds.
        caPublicKey = caCertificate.z();
      }
      
    }
    public sbx200u h() {
      sbx200u result = pinnedCerts;
      return result;
    }
    /// <summary>
    /// Assigning the current list or its own storage does nothing, which keeps the storage from
    /// being passed to its own c. Any other non-null value goes to the storage's c and the storage
    /// becomes the public list; null clears the storage and nulls the field.
    /// </summary>
    public void a(sbx200u value) {
      if ((object)value != (object)pinnedCerts && (object)value != (object)pinnedCertsStorage){
        if (value != null){
          pinnedCertsStorage.c(value);
          pinnedCerts = pinnedCertsStorage;
        } else {
          pinnedCertsStorage.Clear();
          pinnedCerts = null;
        }
      }
    }
    public sbx200di j() {
      sbx200di result = goodEntries;
      return result;
    }
    /// <summary>
    /// Same pattern as the pinned-certificate setter, applied to the good list.
    /// </summary>
    public void a(sbx200di value) {
      if ((object)value != (object)goodEntries && (object)value != (object)goodEntriesStorage){
        if (value != null){
          goodEntriesStorage.c(value);
          goodEntries = goodEntriesStorage;
        } else {
          goodEntriesStorage.Clear();
          goodEntries = null;
        }
      }

    }
    public sbx200di k() {
      sbx200di result = badEntries;
      return result;
    }
    /// <summary>
    /// Same pattern again, for the bad list.
    /// </summary>
    public void b(sbx200di value) {
        if ((object)value != (object)badEntries && (object)value != (object)badEntriesStorage) {
            if (value != null)
            {
                badEntriesStorage.c(value);
                badEntries = badEntriesStorage;
            }
            else {
                badEntriesStorage.Clear();
                badEntries = null;
            }
        }

    }
    public string m() {
      string result = endpoint;
      return result;
    }
    public void a(string value) {
      endpoint = value;
    }
    public int n() {
      int result = updatePeriod;
      return result;
    }
    public void a(int value) {
      updatePeriod = value;
    }

		/// <summary>
		/// Sets the OCSP answer for one certificate. A bad-list match gives status 2 with the
		/// entry's reason, a good-list match gives status 1, and no match gives status 0 with
		/// reason 0. The bad list is searched first, so a certificate in both lists is reported
		/// from the bad list.
		/// </summary>
		protected void HandleCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate)
		{
            sbx200dl self = this;
            sbx200bc entry;
            int status = 0;
            int revocationReason = 0;
            entry = self.FindEntry(badEntriesStorage, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
            if (entry != null)
            {
                status = 2;
                revocationReason = entry.h();
            }
            else
            {
                entry = self.FindEntry(goodEntriesStorage, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
                if (entry != null)
                {
                    status = 1;
                }
            }
            int[] statusArr, reasonArr;
            string[] revocationTimeArr, thisUpdateArr, nextUpdateArr;
            // Times come from the matched entry; with no match they are built from empty strings,
            // so the event sees blank times unless it fills them in.
            if (entry != null)
            {
                revocationTimeArr = sbx200jo.p(entry.g());
                thisUpdateArr = sbx200jo.p(entry.e());
                nextUpdateArr = sbx200jo.p(entry.f());
            }
            else
            {
                revocationTimeArr = sbx200jo.p("");
                thisUpdateArr = sbx200jo.p("");
                nextUpdateArr = sbx200jo.p("");
            }
            // Status, reason and times are wrapped in one-element arrays, so the handler can
            // change them and the values read back afterwards are the ones returned.
            if (eventSink != null)
            {
                statusArr = sbx200jo.c(status);
                reasonArr = sbx200jo.c(revocationReason);
                int hashAlgorithmId = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
                string hashAlgorithmName;
                // When the id lookup returns 32767 the event gets the OID's string form from
                // OIDToStr rather than a name from sbx200kj.d.
                if (hashAlgorithmId != 32767)
                {
                    hashAlgorithmName = sbx200kj.d(hashAlgorithmId);
                }
                else {
                    hashAlgorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);
                }
                // Tag carries the connection id set in a2, or 0 from the direct request method, so
                // the handler can tell which connection asked.
                eventSink.FireStatusRequest((sender as SBOCSPServer.TElOCSPServer).Tag, hashAlgorithmName, issuerNameHash, issuerKeyHash, serialNumber, statusArr, reasonArr, revocationTimeArr, thisUpdateArr, nextUpdateArr);
                status = sbx200jo.a(statusArr);
                revocationReason = sbx200jo.a(reasonArr);
            }
            // Converts the internal status and reason numbers through sbx200kj before writing them
            // to the callback's out parameters.
            certStatus = sbx200kj.o(status);
            reason = sbx200kj.m(revocationReason);
            revocationTime = sbx200jo.w(sbx200jo.a(revocationTimeArr));
            thisUpdate = sbx200jo.w(sbx200jo.a(thisUpdateArr));
            nextUpdate = sbx200jo.w(sbx200jo.a(nextUpdateArr));
        }


        protected override void @as(object connection) {
            sbx200dl self = this;
            if (eventSink != null) {
                eventSink.FireTLSEstablished(self.a(connection));
            }
        }

        protected override void at(object connection, SBUtils.TSBCloseReason closeReason) {
            sbx200dl self = this;
            if (eventSink != null) {
                eventSink.FireTLSShutdown(self.a(connection));
            }
        }

        protected override void au(object sender, SBSocket.TElSocket socket, ref bool accept) {
            if (eventSink != null) {
                bool[] acceptArr = sbx200jo.b(accept);
                eventSink.FireAccept(socket.RemoteIPAddress, socket.Port, acceptArr);
                accept = sbx200jo.a(acceptArr);
            }
        }

        protected override void av(object sender, long connectionId, SBSocket.TElSocket socket) {
            if (eventSink != null) {
                eventSink.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
            }
        }

        protected override void aw(object connection) {
            sbx200dl self = this;
            if (eventSink != null) {
                eventSink.FireDisconnect(self.a(connection));
            }
        }

        /// <summary>
        /// Records whether the error is fatal (2, else 1) and remote (1, else 0) in brp and bro
        /// before the event fires, so the handler can read them.
        /// </summary>
        protected override void ax(object connection, int errorCode, bool fatal, bool remote) {
            sbx200dl self = this;
            if (fatal) {
                brp = 2;
            }
            else {
                brp = 1;
            }
            if (remote) {
                bro = 1;
            }
            else {
                bro = 0;
            }
            if (eventSink != null) {
                eventSink.FireError(self.a(connection), errorCode, "");
            }
        }

        protected override void ay(object sender, long connectionId, byte[] data) {
        }

        /// <summary>
        /// Only a certificate with no chain, or the first certificate of its chain, goes to the
        /// event, and it starts as rejected, so without a sink or an approving handler it gets
        /// cvInvalid. Every other certificate in a chain is marked cvOk here.
        /// </summary>
        protected override void az(object connection, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
            sbx200dl self = this;
            if (certificate.Chain == null ? true : certificate.Chain[0].Equals(certificate)) {
                bool[] accepted = sbx200jo.b(false);
                if (eventSink != null) {
                    eventSink.FireCertificateValidate(self.a(connection), accepted);
                }
                if (sbx200jo.a(accepted)) {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                }
                else {
                    validity = SBX509.TSBCertificateValidity.cvInvalid;
                }
            }
            else {
                validity = SBX509.TSBCertificateValidity.cvOk;
            }
        }

        protected override void a0(object sender, long connectionId, string text, int level) {
        }

        /// <summary>
        /// Unlike the accept hook, allow is round-tripped even without a sink, so the value passed
        /// in is returned unchanged.
        /// </summary>
        protected override void a1(object sender, long connectionId, string user, string password, ref bool allow) {
            bool[] allowArr = sbx200jo.b(allow);
            if (eventSink != null) {
                eventSink.FireAuthAttempt(connectionId, user, password, allowArr);
            }
            allow = sbx200jo.a(allowArr);
        }

        protected override void a2(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled) {
            SBOCSPServer.TElOCSPServer ocspServer;
            byte[] requestBytes;
            byte[] responseBytes = null;
            // The request is handled here only if it is a POST and its URL equals endpoint,
            // compared as strings, so with the default "/" only the root path is served.
            if ((int)request.Method == HttpMethodPost && SBStrUtils.__Global.StringEquals(request.URL, endpoint)) {
                handled = true;
                string contentType = bqz.GetRequestHeader(connectionId, "Content-Type");
                // A wrong or missing Content-Type gets 415 and an empty body, and no OCSP
                // processing happens.
                if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request")) {
                    bqz.SetResponseStatus(connectionId, 415);
                    return;
                }
                else {
                    ocspServer = new SBOCSPServer.TElOCSPServer();
                    try {
                        ocspServer.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
                        // The connection id is narrowed to int and comes back to
                        // HandleCertificateCheck through Tag.
                        ocspServer.Tag = (int)connectionId;
                        // The signing storage is attached only when ap put a signing certificate
                        // in it; otherwise the OCSP server uses its own default signing setup.
                        if (signingCertStorage.Count > 0) {
                            ocspServer.SigningCertStorage = signingCertStorage;
                        }
                        requestBytes = bqz.GetRequestBytes(connectionId);
                        int errorCode = ocspServer.ProcessRequest(requestBytes, ref responseBytes);
                        // Any nonzero processing result becomes a 500 with the error code in the
                        // body text; only 0 produces 200 with the OCSP response bytes.
                        if (errorCode != 0) {
                            bqz.SetResponseStatus(connectionId, 500);
                            bqz.SetResponseString(connectionId, "Internal server error: " + sbx200jo.a(errorCode));
                            return;
                        }
                        else {
                            bqz.SetResponseStatus(connectionId, 200);
                            bqz.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
                            bqz.SetResponseBytes(connectionId, responseBytes);
                        }
                    }
                    finally {
                        Object tempObject = ocspServer;
                        sbx200jo.a(ref tempObject);
                        ocspServer = (SBOCSPServer.TElOCSPServer)tempObject;
                    }
                }
            }
            else {
                // 405 is set before the base handler runs, so this covers both wrong methods and
                // POSTs to other paths.
                bqz.SetResponseStatus(connectionId, 405);
                base.a2(sender, connectionId, request, response, ref handled);
            }
        }

        /// <summary>
        /// Every storage object is created here and the public list fields start out pointing at
        /// them. The endpoint defaults to "/" and the update period to 86400 seconds.
        /// </summary>
        public sbx200dl(object owner, object context) : base(owner,context) {
            signingCertificate = null;
            caCertificate = null;
            pinnedCertsStorage = new sbx200u();
            pinnedCerts = pinnedCertsStorage;
            extraCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            badEntriesStorage = new sbx200di();
            badEntries = badEntriesStorage;
            goodEntriesStorage = new sbx200di();
            goodEntries = goodEntriesStorage;
            endpoint = "/";
            updatePeriod = 86400;
        }

        /// <summary>
        /// Each object the constructor or the certificate setters created goes through sbx200jo.a
        /// before base.cj.
        /// </summary>
        public override void cj() {

            Object tempObject = signingCertificate;
            sbx200jo.a(ref tempObject);
            signingCertificate = (sbx200w)tempObject;
            tempObject = caCertificate;
            sbx200jo.a(ref tempObject);
            caCertificate = (sbx200w)tempObject;
            tempObject = pinnedCertsStorage;
            sbx200jo.a(ref tempObject);
            pinnedCertsStorage = (sbx200u)tempObject;
            tempObject = extraCertStorage;
            sbx200jo.a(ref tempObject);
            extraCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tempObject;
            tempObject = signingCertStorage;
            sbx200jo.a(ref tempObject);
            signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tempObject;
            tempObject = badEntriesStorage;
            sbx200jo.a(ref tempObject);
            badEntriesStorage = (sbx200di)tempObject;
            tempObject = goodEntriesStorage;
            sbx200jo.a(ref tempObject);
            goodEntriesStorage = (sbx200di)tempObject;
            base.cj();
        }

        public static void e() {
             b((sbx200t.lj)nl.a);
        }

        public static void c() {
             a((sbx200t.lj)nl.a);
        }

        /// <summary>
        /// Runs before the server starts. A missing CA certificate, or a signing certificate
        /// without a private key, is reported through sbx200jo.b with its code and message. The
        /// signing storage is then rebuilt so it holds only the current signing certificate, or
        /// nothing.
        /// </summary>
        public override void ap() {
          sbx200dl self = this;
          if (caCertificate == null) {
            sbx200jo.b(1048578, "No CA certificate provided");
          }
          if (signingCertificate != null && !signingCertificate.NativeCertificate.PrivateKeyExists) {
            sbx200jo.b(1048581, "The certificate does not have an associated private key");
          }
          signingCertStorage.Clear();
          if (signingCertificate != null) {
            signingCertStorage.Add(signingCertificate.NativeCertificate, true);
          }

            self.a(0, "COCSPServer.BeforeStartServer.OCSPServer", (object)brc);
            base.ap();
        }

        public override void aq() {
            sbx200dl self = this;
            self.a(0, "COCSPServer.BeforeStopServer.OCSPServer", (object)brc);

            base.aq();
        }

        /// <summary>
        /// Rebuilds the bad list from scratch with one CreateEntry per pinned certificate, using
        /// the loop bounds explained in FindEntry.
        /// </summary>
        public void o() {
            sbx200dl self = this;
            badEntriesStorage.Clear();
            int index;
            int count = pinnedCertsStorage.m() - 1;
           index  = 0 ;
            if (index <= count) {
				count++;
				do {
                  badEntriesStorage.Add(self.CreateEntry(pinnedCertsStorage.a(index)));
                  index++;
                } while (index != count);
            }
        }

        /// <summary>
        /// Rebuilds the good list the same way. Because o and p read the same pinned certificates,
        /// calling both puts those certificates in both lists, and HandleCertificateCheck then
        /// answers from the bad list.
        /// </summary>
        public void p() {
            sbx200dl self = this;
            goodEntriesStorage.Clear();
            int index;
            int count = pinnedCertsStorage.m() - 1;
            index = 0;
            if (index <= count) {
                count++;
                do {
                    goodEntriesStorage.Add(self.CreateEntry(pinnedCertsStorage.a(index)));
                    index++;
                } while (index != count);
            }
        }

        /// <summary>
        /// Produces an OCSP response for raw request bytes without going through HTTP, with Tag 0
        /// in the status event. Any nonzero result throws sbx200n instead of returning, and the
        /// OCSP server still goes through sbx200jo.a in finally.
        /// </summary>
        public byte[] a(byte[] request, bool basicResponseOnly) {
            SBOCSPServer.TElOCSPServer ocspServer;
            int errorCode;
            byte[] response = null;
            ocspServer = new SBOCSPServer.TElOCSPServer();
            try {
                ocspServer.OnCertificateCheck += new SBOCSPCommon.TSBCertificateOCSPCheckEvent(this.HandleCertificateCheck);
                ocspServer.Tag = 0;
                if (signingCertStorage.Count > 0) {
                    ocspServer.SigningCertStorage = signingCertStorage;
                }
                // Passed through as the server's ProduceBasicRespOnly flag, which only this path
                // sets.
                ocspServer.ProduceBasicRespOnly = basicResponseOnly;
                errorCode = ocspServer.ProcessRequest(request, ref response);
                if (errorCode != 0) {
                    throw new sbx200n(errorCode, "Failed to create a response");
                }
            }
            finally {
                Object tempObject = ocspServer;
                sbx200jo.a(ref tempObject);
                ocspServer = (SBOCSPServer.TElOCSPServer)tempObject;
            }

            return response;
        }


        public sbx200w SigningCertificate {
          get {
            sbx200dl self = this;
            return self.f();
          }
          set {
            sbx200dl self = this;
            self.c(value);
          }
        }

        public string Endpoint {
          get {
            sbx200dl self = this;
            return self.m();
          }
          set {
            sbx200dl self = this;
            self.a(value);
          }
        }

        public sbx200w CACertificate {
          get {
            sbx200dl self = this;
            return self.g();
          }
          set {
            sbx200dl self = this;
            self.d(value);
          }
        }

        public sbx200u PinnedCerts {
          get {
            sbx200dl self = this;
            return self.h();
          }
          set {
            sbx200dl self = this;
            self.a(value);
          }
        }

        public sbx200di GoodEntries {
          get {
            sbx200dl self = this;
            return self.j();
          }
          set {
            sbx200dl self = this;
            self.a(value);
          }
        }

        public sbx200di BadEntries {
          get {
            sbx200dl self = this;
            return self.k();
          }
          set {
            sbx200dl self = this;
            self.b(value);
          }
        }

        /// <summary>
        /// Read only when entries are built, so set it before calling o or p.
        /// </summary>
        public int UpdatePeriod {
          get {
            sbx200dl self = this;
            return self.n();
          }
          set {
            sbx200dl self = this;
            self.a(value);
          }
        }

        public override sbx200t.lj cd() {
            return nl.a;
    }

		public static void b(sbx200t.lj proxy) {
			sbx200cb.b(proxy);
		}

		public static void a(sbx200t.lj proxy) {
            sbx200cb.a(proxy);
    }
#region EventProxies
    /// <summary>
    /// Factory and registration proxy for this class: cf builds a new instance from owner and
    /// context, and cg and ch pass this proxy to the static b and a.
    /// </summary>
    public class nl : sbx200cb.mu {
            public static readonly nl a = new nl();

        protected nl() {
        }

        public override Type ce() {
            return typeof(sbx200dl);
        }

        public override Object cf(Object owner, Object context) {
            return new sbx200dl(owner, context);
        }

        public override void cg() {
            sbx200dl.b((sbx200t.lj)this);
        }

        public override void ch() {
            sbx200dl.a((sbx200t.lj)this);
        }
    }
#endregion EventProxies
  }
}
