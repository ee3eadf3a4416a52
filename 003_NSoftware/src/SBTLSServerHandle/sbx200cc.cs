/*
 * Wraps a TLS server object in a component that is driven by named string properties and reports
 * server activity through an event target, bre. The constructor builds the server and its helper
 * objects and subscribes the handlers, which turn server callbacks into FireXxx calls on bre and
 * do nothing while bre is null. ap copies the stored settings, certificates, client-authentication
 * mode and external-crypto hooks onto the server before activating it, and aq deactivates it.
 * Per-connection calls require an active server. f pins one connection, storing its details and
 * certificate chain for later reads and for the identity-hint accessors.
 */
using System;

using SBCustomCertStorage;
using SBTCPServer;
using SBStringList;
using SBSessionPool;
using SBStrUtils;
using SBX509;
using SBUtils;
using SBSSLServer;
using SBSSLCommon;
using SBSocket;
using SBPublicKeyCrypto;
using SBX200B;

namespace SBTLSServerHandle {
  public class sbx200cc: sbx200kg {

    /// <summary>
    /// Values of ExternalCrypto().anu checked in ap: mode 2 wires remote signing and decryption,
    /// and modes 3 and 4 are rejected there.
    /// </summary>
    private const int ExtCryptoModeRemote = 2;
    private const int ExtCryptoModeCSP = 3;
    private const int ExtCryptoModePKCS11 = 4;

    /// <summary>
    /// The wrapped server, created by the virtual factory an() in the constructor; most getters and
    /// setters forward straight to it.
    /// </summary>
    protected TElSimpleSSLServer brc;
    protected TElSessionPool brd;
    /// <summary>
    /// Event target, set in ao(owner, options) only when the owner is an sbx200ca; while it is null
    /// every handler returns without effect.
    /// </summary>
    protected sbx200ca bre;
    /// <summary>
    /// brf is the internal certificate list; brg is what ServerCertificates returns and is either
    /// brf or null (see c).
    /// </summary>
    protected sbx200u brf;
    protected sbx200u brg;
    /// <summary>
    /// Certificate storage filled from brf in ap, given to the server as CertStorage, and cleared
    /// in aq.
    /// </summary>
    protected TElMemoryCertStorage brh;
    protected sbx200m2 bri;
    protected sbx200af brj;
    protected sbx200ab brk;
    /// <summary>
    /// DualStack flag, copied to the server's socket settings in ap.
    /// </summary>
    protected bool brl;
    /// <summary>
    /// Extension change list in the form "+name", "-name" or "*name", separated by ',' or ';' and
    /// applied per connection in a(sender, disposition).
    /// </summary>
    protected string brm;
    /// <summary>
    /// Client authentication mode: 0 turns it off, 1 requests a certificate, and any other value
    /// requires one (see ap).
    /// </summary>
    protected int brn;
    /// <summary>
    /// bro records whether the last TLS error was remote (1) or local (0); brp records whether it
    /// was fatal (2) or not (1). Both are set in ax.
    /// </summary>
    protected int bro;
    protected int brp;
    /// <summary>
    /// Pinned connection (brq) and its certificate chain (brr), filled by f(connectionId).
    /// </summary>
    protected sbx200bn brq;
    protected sbx200u brr;

    /// <summary>
    /// Reads and writes brl through bd and g; the value only reaches the server on the next ap
    /// call.
    /// </summary>
    [sbx200ji]
    protected bool DualStack
    {
        get
        {
            sbx200cc self = this;
            return self.bd();
        }
        set
        {
            sbx200cc self = this;
            self.g(value);
        }
    }

    /// <summary>
    /// Called when a connection opens, after the TLS handshake; the sender's thread id serves as
    /// the connection id, or -1 (see a(object)).
    /// </summary>
    protected virtual void @as( object sender )
    {
      sbx200cc self = this;

      if ( (bre !=null)) {
      bre.FireTLSEstablished((self.a(sender)));
      }
    }

    protected virtual void at( object sender, TSBCloseReason closeReason )
    {
      sbx200cc self = this;

      if ( (bre !=null)) {
      bre.FireTLSShutdown((self.a(sender)));
      }
    }
    /// <summary>
    /// The accept flag goes to the handler as a one-element array so it can be changed there, then
    /// it is read back into the ref parameter; with no event target the server's own value stays.
    /// </summary>
    protected virtual void au( object sender, TElSocket socket, ref bool accept )
    {

      if ( (bre !=null)) {
      bool[] acceptRef = sbx200jo.b(accept);
      bre.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
      accept = sbx200jo.a(acceptRef);
      } 
    }

    protected virtual void av( object sender, long connectionId, TElSocket socket )
    {

      if ( (bre !=null)) {
      bre.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
      } 
    }

    protected  virtual void aw( object sender )
    {
      sbx200cc self = this;

      if ( (bre !=null)) {
      bre.FireDisconnect((self.a(sender)));
      }
    }

    /// <summary>
    /// Saves the fatal and remote flags before firing, so they can be read later through a6 and a7
    /// even if no event target is set.
    /// </summary>
    protected virtual void ax( object sender, int errorCode, bool fatal, bool remote )
    {
      sbx200cc self = this;
      if (fatal) {
        self.brp = 2;
      } else {
        self.brp = 1;
      }

      if (remote) {
        self.bro = 1;
      } else {
        self.bro = 0;
      }

      if ( (bre !=null)) {
      // The message carries the code twice, once as sbx200jo.a(errorCode) and once as
      // sbx200jo.a(errorCode, 8) inside "(0x...)", followed by the two flags.
      bre.FireError((self.a(sender)), errorCode, "TLS connection error "+sbx200jo.a(errorCode)+" (0x" + sbx200jo.a(errorCode,8)+") (fatal: "+sbx200jo.a(fatal)+", remote: "+sbx200jo.a(remote)+")");
      }
    }

    protected virtual void ay( object sender, long connectionId, byte[] data )
    {

      if ( (bre !=null)) {
      bre.FireData(connectionId, data);
      } 
    }

    /// <summary>
    /// Only the leaf is put to the handler: either the certificate has no chain or it is the
    /// chain's first entry. Every other chain member is marked cvOk here.
    /// </summary>
    protected virtual void az( object sender, TElX509Certificate certificate, ref TSBCertificateValidity validity, ref int reason )
    {
      sbx200cc self = this;
      if( (certificate.Chain==null ? true : certificate.Chain[0].Equals(certificate)) ) {
        // Acceptance starts at false, so a leaf is marked cvInvalid when there is no event target
        // or the handler leaves the flag alone.
        bool[] acceptRef = sbx200jo.b(false);
        if ( (self.bre !=null)) {
        self.bre.FireCertificateValidate((self.a(sender)), acceptRef);
        }
        if(sbx200jo.a(acceptRef)) {
          validity = TSBCertificateValidity.cvOk;
        } else {
          validity = TSBCertificateValidity.cvInvalid;
        } 
      } else {
        validity = TSBCertificateValidity.cvOk;
      } 
    }

    protected void a( object sender, System.Exception error )
    {
      sbx200ki.a(error, "Server listener error");
    }

    /// <summary>
    /// Supplies a pre-shared key for the identity sent by the client. Key and key type are handed
    /// to the handler as one-element string arrays and converted back afterwards; if bre is null,
    /// key and keyType are left untouched.
    /// </summary>
    protected virtual void a( object sender, byte[] identity, ref byte[] key, ref int keyType )
    {
      sbx200cc self = this;

      if ( (bre !=null)) {
      string[] keyRef = sbx200jo.p((sbx200jo.b(key, 0, (key==null?0:key.Length))));
      string[] keyTypeRef = sbx200jo.p((sbx200m9.a(keyType)));
      self.bre.FireTLSPSK((self.a(sender)), SBStrUtils.__Global.UTF8ToStr(identity), keyRef, keyTypeRef);
      try {
        key = sbx200jo.e((sbx200jo.a(keyRef)));
        keyType = sbx200m9.a(sbx200jo.a(keyTypeRef));
      } catch( System.Exception ) {
        key = SBUtils.__Global.EmptyArray();
        keyType = 0;
      }
      }
    }

    /// <summary>
    /// Applies brm to one connection's outgoing extensions. Example: "+ecpoints,-reninfo" becomes
    /// "+ecpoints;-reninfo", which turns ECPoints on and RenegotiationInfo off. A '*' entry sets
    /// mode 0, which matches no branch and leaves the setting as it was. Entries with any other
    /// leading character are skipped.
    /// </summary>
    protected void a( object sender, TSBSSLExtensionDisposition disposition )
    {
      if(!(sender is TElSimpleSSLServerThread)) {
        return;
      }

      if(brm != null ? brm.Length == 0 : true) {
        // if no extensions to change or set
        return;
      }

      TElSSLServer server = (sender as TElSimpleSSLServerThread).SSLServer;
      if(server == null) {
        return;
      }

      string entry = SBStrUtils.__Global.StringReplace(brm, ",", ";");
      string[] parts = SBStrUtils.__Global.StringSplit(entry, ';', true);
      int mode = 0;
      if(parts != null) {
      for(int i=0;i< parts.Length;i++) {
        entry = parts[i];
        if(entry[sbx200jo.k()] == '-') {
          mode = -1;
        } else if(entry[sbx200jo.k()] == '+') {
          mode = 1;
        } else if(entry[sbx200jo.k()] == '*') {
          mode = 0;
        } else {
          continue;
        }
        entry = SBStrUtils.__Global.StringSubstring(entry, 1);
        // Any "(...)" suffix is split off, and the brackets are stripped from the argument. For
        // "-mfl(x)" the name becomes "mfl" and the argument "x"; names are matched after being
        // lowered to lower case.
        int bracketPos = SBStrUtils.__Global.StringIndexOf(entry, '(');
        string argument;
        if(bracketPos >= 0) {
          argument = SBStrUtils.__Global.StringSubstring(entry, bracketPos);
          if(SBStrUtils.__Global.StringStartsWith(argument, "(")) {
            argument = SBStrUtils.__Global.StringSubstring(argument, 1);
          } 
          if(SBStrUtils.__Global.StringEndsWith(argument, ")")) {
            argument = SBStrUtils.__Global.StringSubstring( argument, 0, (argument==null?0:argument.Length) -1);
          } 
          entry = SBStrUtils.__Global.StringSubstring(entry, 0, bracketPos - 0);
        } else {
          argument = "";
        } 
        entry = SBStrUtils.__Global.StringToLower(entry);
        if(SBStrUtils.__Global.StringEquals(entry, "ecpoints")) {
            if(mode == 1) {
              server.Extensions.ECPoints.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.ECPoints.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "reninfo")) {
            if(mode == 1) {
              server.Extensions.RenegotiationInfo.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.RenegotiationInfo.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "mfl")) {
            // If the peer did not enable MaxFragmentLength, the server's copy is switched off
            // whatever the mode, so "+mfl" cannot enable it for such a client.
            if(server.PeerExtensions.MaxFragmentLength.Enabled == false) {
              server.Extensions.MaxFragmentLength.Enabled = false;
            } else if(mode == 1) {
              server.Extensions.MaxFragmentLength.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.MaxFragmentLength.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "strictcert")) {
            if(mode == 1) {
              server.Extensions.StrictCertRequest = true;
            } else if(mode == -1) {
              server.Extensions.StrictCertRequest = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "psk")) {
            if(mode == 1) {
              server.Extensions.PreSharedKey.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.PreSharedKey.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "keyshare")) {
            if(mode == 1) {
              server.Extensions.KeyShare.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.KeyShare.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "cas")) {
            if(mode == 1) {
              server.Extensions.CertificateAuthorities.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.CertificateAuthorities.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "certstatus")) {
            if(mode == 1) {
              server.Extensions.CertificateStatus.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.CertificateStatus.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "trunchmac")) {
            if(mode == 1) {
              server.Extensions.TruncatedHMAC.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.TruncatedHMAC.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "eccurves")) {
            if(mode == 1) {
              server.Extensions.ECCurves.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.ECCurves.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "stateless")) {
            if(mode == 1) {
              server.Extensions.StatelessTLS = true;
            } else if(mode == -1) {
              server.Extensions.StatelessTLS = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "hashtypes")) {
            if(mode == 1) {
              server.Extensions.CertHashTypes.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.CertHashTypes.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "heartbeat")) {
            if(mode == 1) {
              server.Extensions.Heartbeat.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.Heartbeat.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "sigalgs")) {
            if(mode == 1) {
              server.Extensions.SignatureAlgorithms.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.SignatureAlgorithms.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "srp")) {
            if(mode == 1) {
              server.Extensions.SRP.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.SRP.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "ems")) {
            if(mode == 1) {
              server.Extensions.ExtendedMasterSecret.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.ExtendedMasterSecret.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "versions")) {
            if(mode == 1) {
              server.Extensions.SupportedVersions.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.SupportedVersions.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "cookie")) {
            if(mode == 1) {
              server.Extensions.Cookie.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.Cookie.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "appproto")) {
            if(mode == 1) {
              server.Extensions.AppLayerProtocolNegotiation.Enabled = true;
            } else if(mode == -1) {
              server.Extensions.AppLayerProtocolNegotiation.Enabled = false;
            }
        } else if(SBStrUtils.__Global.StringEquals(entry, "oidfilters")) {
          if(mode == 1) {
            server.Extensions.OIDFilters.Enabled = true;
          } else if(mode == -1) {
            server.Extensions.OIDFilters.Enabled = false;
          }
        }
      }
      }
    }

    /// <summary>
    /// Receives the extensions from the peer. On a ClientHello it fires a "TLSHandshake"
    /// notification with empty details, then joins every requested server name with single spaces
    /// and fires that string as "TLSExtensions.ServerName".
    /// </summary>
    protected void b( object sender, TSBSSLExtensionDisposition disposition )
    {
      sbx200cc self = this;

      if(!(sender is TElSimpleSSLServerThread)) {
        return;
      }

      TElSSLServer server = (sender as TElSimpleSSLServerThread).SSLServer;
      if(server == null) {
        return;
      }

      if(disposition == TSBSSLExtensionDisposition.tedClientHello) {
        self.d(self.a(sender), "TLSHandshake", "");

        if(server.PeerExtensions.ServerName.Enabled) {
          string names = sbx200jo.i();
          int i;
          for(i = 0; i <= server.PeerExtensions.ServerName.Count - 1; i++) {
            if(sbx200jo.y(names)) {
              names = server.PeerExtensions.ServerName.GetName(i).Name;
            } else {
              names = names + " " + server.PeerExtensions.ServerName.GetName(i).Name;
            } 
          } 
          if(!sbx200jo.y(names)) {
            self.d(self.a(sender), "TLSExtensions.ServerName", names);
          } 

        } 
      } 
    }

    /// <summary>
    /// Remote signing: hands the data and a parameter string to FireExternalSign, then converts the
    /// handler's result into the signature. For an RSA PKCS#1 key with InputIsHash set, the
    /// parameters are "InputIsHash=1;Scheme=PKCS1". A non-RSA key gets only the InputIsHash part,
    /// and a null crypto object gives an empty hash name and empty parameters.
    /// </summary>
    protected virtual void a( object sender, long connectionId, TElPublicKeyMaterial keyMaterial, TElPublicKeyCrypto crypto, byte[] data, ref byte[] signature )
    {
      sbx200cc self = this;
      if ( (bre !=null)) {
      try {
        string dataStr = (sbx200jo.b(data, 0, (data==null?0:data.Length)));

        string hashAlgorithm;
        string cryptoParams = "";
        if((crypto != null)) {
          hashAlgorithm = (sbx200kj.d(crypto.HashAlgorithm));
          if(crypto.InputIsHash) {
            cryptoParams= "InputIsHash=1";
          } else {
            cryptoParams= "InputIsHash=0";
          }

          if (crypto is TElRSAPublicKeyCrypto) {
              if((crypto as TElRSAPublicKeyCrypto).CryptoType == TSBRSAPublicKeyCryptoType.rsapktSSL3) {
                cryptoParams = cryptoParams +";Scheme=SSL3";
              } else if((crypto as TElRSAPublicKeyCrypto).CryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS) {
                cryptoParams = cryptoParams +";Scheme=PSS;SaltSize="+sbx200jo.a((crypto as TElRSAPublicKeyCrypto).SaltSize)+";TrailerField="+sbx200jo.a((crypto as TElRSAPublicKeyCrypto).TrailerField)+";MGFAlgorithm="+sbx200jo.a((crypto as TElRSAPublicKeyCrypto).MGFAlgorithm)+";StrLabel="+(crypto as TElRSAPublicKeyCrypto).StrLabel;
              } else {

                cryptoParams = cryptoParams +";Scheme=PKCS1";
              } 
            }
        } else {
          hashAlgorithm = "";
        }

        string[] resultRef = sbx200jo.p("");
        self.bre.FireExternalSign(connectionId, "", hashAlgorithm, cryptoParams, dataStr, resultRef);

        signature =  sbx200jo.e((sbx200jo.a(resultRef)));
        } catch( System.Exception ) {
          signature = SBUtils.__Global.EmptyArray();
        }
      }
    }

    /// <summary>
    /// Remote decryption reuses the FireExternalSign event, passing "decrypt" as the second
    /// argument and an empty hash name; RSA keys get "Scheme=PKCS1". A failure leaves an empty
    /// output.
    /// </summary>
    protected virtual void b( object sender, long connectionId, TElPublicKeyMaterial keyMaterial, TElPublicKeyCrypto crypto, byte[] data, ref byte[] output )
    {
      sbx200cc self = this;

      if ( (bre !=null)) {
      try {
        string dataStr = (sbx200jo.b(data, 0, (data==null?0:data.Length)));

        string cryptoParams;
        if ((crypto is TElRSAPublicKeyCrypto)) {
          cryptoParams =  "Scheme=PKCS1";
        } else {
          cryptoParams = "";
        }

        string[] resultRef = sbx200jo.p("");
        self.bre.FireExternalSign(connectionId, "decrypt", "", cryptoParams, dataStr, resultRef);

        
        output = sbx200jo.e((sbx200jo.a(resultRef)));
        } catch( System.Exception ) {
          output = SBUtils.__Global.EmptyArray();
        }
      }

    }

    /// <summary>
    /// Turns an event sender into a connection id: the thread id of a TElTCPServerClientThread,
    /// otherwise -1.
    /// </summary>
    protected long a( object thread )
    {
    long result =  thread is TElTCPServerClientThread ? (thread as TElTCPServerClientThread).ThreadId : -1;
    return result;
    }

    /// <summary>
    /// Guard used before every per-connection operation; it calls sbx200jo.b with code 1048579 when
    /// the server is inactive.
    /// </summary>
    protected void al()
    {
      if( this.brc.Active == false ) {
        sbx200jo.b(1048579, "The server is not active");
      }
    }

    /// <summary>
    /// Packs the connection id and the details into one string: the id text, then '|', then the
    /// details.
    /// </summary>
    protected void d( long connectionId, string eventId, string details )
    {
      if ( (bre !=null)) {
      string notification = (sbx200jo.a(connectionId)) + "|" + details;
      bre.FireNotification(eventId, notification);
      }
    }

    /// <summary>
    /// Virtual so a subclass can supply its own server instance; the constructor calls it once.
    /// </summary>
    protected virtual TElSimpleSSLServer an()
    {
      TElSimpleSSLServer result = new TElSimpleSSLServer();
      return result;
    }
    protected virtual void ao( object owner, object options )
    {
      if ( owner is sbx200ca) {
        bre = (sbx200ca)((object)owner);
      } 
    }

    public bool am()
    {
      bool result = this.brc.Active;
      return result;
    }

    public string ao()
    {
      string result = this.brc.Host;
      return result;
    }
    public void l( string value )
    {
      this.brc.Host = value;
    }

    public string @as()
    {
      string result = this.brc.CommonName;
      return result;
    }
    public void m( string value )
    {
      this.brc.CommonName = value;
    }

    public int at()
    {
      int result = this.brc.Port;
      return result;
    }

    public void e( int value )
    {
      this.brc.Port = value;
    }

    public int au()
    {
      int result = this.brc.BoundPort;
      return result;
    }

    public string av()
    {
      string result = this.brc.BoundAddress;
      return result;
    }

    public sbx200u aw()
    {
      sbx200u result = this.brg;
      return result;
    }
    /// <summary>
    /// Setting the list already held by brg, or brf itself, does nothing. Any other non-null list
    /// is passed to brf.c and brf is exposed again. Null clears brf and makes the getter return
    /// null.
    /// </summary>
    public void c( sbx200u value )
    {
      if ((value != this.brg) && (value != brf)) {
        if (value != null) {
          this.brf.c((sbx200jp)value);
          this.brg = this.brf;
        } else {
          this.brf.Clear();
          this.brg = null;
        }
      }
    }

    public bool ax()
    {
      bool result = this.brc.UseTLS;
      return result;
    }

    public void f( bool value )
    {
      this.brc.UseTLS = value;
    }

    public int ay()
    {
      int result = this.brc.PortRangeFrom;
      return result;
    }

    public void f( int value )
    {
      this.brc.PortRangeFrom = value;
    }

    public int az()
    {
      int result = this.brc.PortRangeTo;
      return result;
    }

    public void g( int value )
    {
      this.brc.PortRangeTo = value;
    }

    public int a0()
    {
      int result = this.brc.SessionTimeout;
      return result;
    }

    public void i( int value )
    {
      this.brc.SessionTimeout = value;
    }

    public int a1()
    {
      int result = this.brc.HandshakeTimeout;
      return result;
    }

    public void j( int value )
    {
      this.brc.HandshakeTimeout = value;
    }

    public sbx200ag a2()
    {
      sbx200ag result = this.bri;
      return result;
    }

    public sbx200af a3()
    {
      sbx200af result = this.brj;
      return result;
    }

    public int a6()
    {
      int result = this.bro;
      return result;
    }
    public void k( int value )
    {
      this.bro = value;
    }

    public int a7()
    {
      int result = this.brp;
      return result;
    }
    public void l( int value )
    {
      this.brp = value;
    }

    public sbx200bn a9()
    {
      sbx200bn result = this.brq;
      return result;
    }

    public sbx200u bb()
    {
      sbx200u result = this.brr;
      return result;
    }

    public sbx200ab bc()
    {
      sbx200ab result = this.brk;
      return result;
    }

    public bool bd()
    {
      bool result = this.brl;
      return result;
    }
    public void g( bool value )
    {
      this.brl = value;
    }

    public int be()
    {
      int result = this.brc.SleepLen;
      return result;
    }

    public void m( int value )
    {
      this.brc.SleepLen = value;
    }

    public string bg()
    {
      string result = this.brm;
      return result;
    }

    public void n( string value )
    {
      this.brm = value;
    }

    public int bo()
    {
      int result = this.brn;
      return result;
    }
    public void n( int value )
    {
      this.brn = value;
    }
    /// <summary>
    /// Reads the PSK identity hint of the pinned connection. It calls sbx200jo.b with code 1048579
    /// when nothing is pinned and with 1048577 when the pinned id no longer matches a thread, and
    /// it returns sbx200jo.i() when the thread has no SSL server or extensions.
    /// </summary>
    public string bp()
    {
      string result = sbx200jo.i();

      if (brq == null) {
        sbx200jo.b(1048579, "This operation requires a client entry to be pinned");
      }

      // The pinned id is a long but the server looks threads up by int, so the id is cast down.
      TElSimpleSSLServerThread thread = this.brc.GetClientThreadByID((int)this.brq.e()) as TElSimpleSSLServerThread;

      if (thread == null) {
        sbx200jo.b(1048577, "Cannot find a connection with the specified connectionID");
      }

      if ((thread.SSLServer != null) && (thread.SSLServer.Extensions != null)) {
        result = thread.SSLServer.Extensions.PSKIdentityHint;
      }

      return result;
    }
    /// <summary>
    /// Writes the identity hint on the pinned connection's extensions, with the same pinning and
    /// lookup checks as bp.
    /// </summary>
    public void o( string value )
    {
      if (brq == null) {
        sbx200jo.b(1048579, "This operation requires a client entry to be pinned");
      }

      TElSimpleSSLServerThread thread = this.brc.GetClientThreadByID((int)this.brq.e()) as TElSimpleSSLServerThread;
      if (thread == null) {
        sbx200jo.b(1048577, "Cannot find a connection with the specified connectionID");
      }

      if ((thread.SSLServer != null) && (thread.SSLServer.Extensions != null)) {
        thread.SSLServer.Extensions.PSKIdentityHint = value;
      }
    }

    /// <summary>
    /// Maps a property name to its text form. Note that "WebsiteName" maps to CommonName and
    /// "ClientAuth" to brn, and that "PreSharedIdentityHint" needs a pinned client. Names not
    /// listed here go to the base class.
    /// </summary>
    protected override string cb( string name )
    {
      sbx200cc self = this;
      string result;
      if ( SBStrUtils.__Global.StringEquals(name, "Host", true) ) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.ao())));
      } else if ( SBStrUtils.__Global.StringEquals(name, "WebsiteName", true) ) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.@as())));
      } else if ( SBStrUtils.__Global.StringEquals(name, "Port", true) ) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.at())));
      } else if ( SBStrUtils.__Global.StringEquals(name, "UseTLS", true) ) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.ax())));
      } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.ay())));
      } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.az())));
      } else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.a0())));
      } else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.a1())));
      } else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.bg())));
      } else if (SBStrUtils.__Global.StringEquals(name, "ClientAuth", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.bo())));
      } else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a(self.DualStack));
      } else if (SBStrUtils.__Global.StringEquals(name, "SleepLen", true)) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.be())));
      } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.bp())));
      } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BoundPort")) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((long)(self.au())));
      } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BoundAddress")) {
      result =(((sbx200kg.li)sbx200cc.mv.a).a((self.av())));
      } else {

      result =(base.cb((name)));
      }
      return result;
    }

    /// <summary>
    /// Parses a property value and routes it to the matching setter. Port passes 443 where the
    /// other numeric settings pass their current value. BoundPort and BoundAddress have no branch
    /// here and fall through to the base class.
    /// </summary>
    protected override void cc( string name, string value )
    {
      sbx200cc self = this;

      if ( SBStrUtils.__Global.StringEquals(name, "Host", true) ) {
        self.l((sbx200cc.mv.a.b(value)));return;
      } else if ( SBStrUtils.__Global.StringEquals(name, "WebsiteName", true) ) {
        self.m((sbx200cc.mv.a.b(value)));return;
      } else if ( SBStrUtils.__Global.StringEquals(name, "Port", true) ) {
        self.e((((sbx200kg.li)sbx200cc.mv.a).a(value, 443)));return;
      } else if ( SBStrUtils.__Global.StringEquals(name, "UseTLS", true) ) {
        self.f((((sbx200kg.li)sbx200cc.mv.a).a(value, true)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) {
        self.f((((sbx200kg.li)sbx200cc.mv.a).a(value, self.brc.PortRangeFrom)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) {
        self.g((((sbx200kg.li)sbx200cc.mv.a).a(value, self.brc.PortRangeTo)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) {
        self.i((((sbx200kg.li)sbx200cc.mv.a).a(value, self.brc.SessionTimeout)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) {
        self.j((((sbx200kg.li)sbx200cc.mv.a).a(value, self.brc.HandshakeTimeout)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true)) {
        self.n((sbx200cc.mv.a.b(value)));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "ClientAuth", true)) {
        self.n((((sbx200kg.li)sbx200cc.mv.a).a(value, self.bo())));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) {
        self.DualStack = (((sbx200kg.li)sbx200cc.mv.a).a(value, self.DualStack));return;
      } else if (SBStrUtils.__Global.StringEquals(name, "SleepLen", true)) {
        self.m((((sbx200kg.li)sbx200cc.mv.a).a(value, self.be())));return;
      } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) {
        self.o((sbx200cc.mv.a.b(value)));return;
      }
      base.cc((name), (value));
    }
    /// <summary>
    /// The order matters: ao runs first so bre is set before any handler can fire, and the server
    /// exists before its properties and events are touched. brg starts out pointing at the empty
    /// brf, and brp starts at 1.
    /// </summary>
    public sbx200cc( object owner, object options )
      : base(owner, options)
    {
      this.ao(owner, options);


      this.brc = this.an();
      this.brd = new TElSessionPool();

      this.brf = new sbx200u();
      this.brg = this.brf;
      this.brh = new TElMemoryCertStorage((SBBaseClasses.Component)null);

      this.bri = new sbx200m2();
      this.brj = new sbx200af();
      this.brr = new sbx200u();

      this.brq = null;

      this.brl = false;
      this.brn = 0;
      this.brp = 1;

      // A fixed default common name; it can be changed through the "WebsiteName" property.
      this.brc.CommonName = "SecureBlackbox";
      this.brc.ForceCertificateChain = true;


      this.brk = new sbx200ab(); // ExternalCrypto 

      this.brc.OnAccept += new TSBTCPServerAcceptEvent(this.au);
      this.brc.OnConnect += new TSBTCPServerConnectEvent(this.av);
      this.brc.OnDisconnect += new TSBTCPServerDisconnectEvent(this.aw);
      this.brc.OnOpenConnection += new TSBOpenConnectionEvent(this.@as);
      this.brc.OnCloseConnection += new TSBCloseConnectionEvent(this.at);
      this.brc.OnSSLError += new TSBErrorEvent(this.ax);
      this.brc.OnDataFromClient += new TSBSimpleSSLServerDataEvent(this.ay);
      this.brc.OnCertificateValidate += new TSBCertificateValidateEvent(this.az);

      this.brc.OnException += new TSBTCPServerInternalExceptionEvent(this.a);
      this.brc.OnKeyNeeded += new TSBServerKeyNeededEvent(this.a);

      this.brc.OnExtensionsPrepared += new TSBExtensionsPreparedEvent(this.a);
      this.brc.OnExtensionsReceived += new TSBExtensionsReceivedEvent(this.b);

      sbx200k8.a().j();
    }

    /// <summary>
    /// Passes every held helper object through sbx200jo.a by reference and stores the result back
    /// before the base clean-up runs. brg is not listed because it is either brf or null.
    /// </summary>
    public override void cj() {
      object obj;
      

      obj = brc; sbx200jo.a(ref obj);  brc = (TElSimpleSSLServer) obj;
      obj = brd; sbx200jo.a(ref obj);   brd = (TElSessionPool) obj;
      obj = bri; sbx200jo.a(ref obj);   bri = (sbx200m2) obj;
      obj = brj; sbx200jo.a(ref obj);   brj = (sbx200af) obj;
      obj = brh; sbx200jo.a(ref obj);   brh = (TElMemoryCertStorage) obj;
      obj = brf; sbx200jo.a(ref obj);   brf = (sbx200u) obj;
      obj = brq; sbx200jo.a(ref obj);   brq = (sbx200bn) obj;
      obj = brr; sbx200jo.a(ref obj);   brr = (sbx200u) obj;
      obj = brk; sbx200jo.a(ref obj);   brk = (sbx200ab) obj;
      base.cj();
    }

    /// <summary>
    /// Registration object for this component: a single static instance that reports the type,
    /// creates instances through the (owner, options) constructor, and forwards cg and ch to the
    /// static b and a methods, which call sbx200t.
    /// </summary>
    public new class mv : sbx200kg.li
    {
      public static readonly sbx200cc.mv a;

      protected mv() {

      }
      static mv ()
      {
        a = new sbx200cc.mv();
      }
      public override Type ce()
      {
        return typeof(sbx200cc);
      }
      public override object cf(object owner, object options)
      {
        return new sbx200cc(owner, options);
      }
      public override void cg()
      {
        sbx200cc.b((sbx200t.lj)this);
      }
      public override void ch()
      {
        sbx200cc.a((sbx200t.lj)this);
      }
    }

    /// <summary>
    /// Static shortcuts that pass the singleton registration to b and a without needing an
    /// instance.
    /// </summary>
    public static void e()
    {
      sbx200cc.b(sbx200cc.mv.a);
    }

    public static void c()
    {
      sbx200cc.a(sbx200cc.mv.a);
    }

    /// <summary>
    /// Starts the server. It checks the server is inactive, loads brf into brh when brf is not
    /// empty, then applies the TLS settings through bri.a and copies the socket,
    /// client-authentication and session-pool settings. After that it handles "+mfl" and the
    /// external-crypto mode, and last it runs the before-start hook and activates the server. Each
    /// setting is read at this point, so later changes need a restart.
    /// </summary>
    public virtual void ap()
    {
      sbx200cc self = this;

      if ( this.brc.Active == true ) {
        sbx200jo.b(1048579, "The server is already in active state");
      }

      if(this.brf != null ? this.brf.m() > 0 : false)
      {
        sbx200kk.a(this.brf, this.brh, true);
        this.brc.CertStorage = this.brh;
      }

      this.bri.a(this.brc);
      this.brc.UseIPv6 = this.brj.UseIPv6;
      this.brc.SocketSettings.DualStack = brl;
      this.brc.IncomingSpeedLimit = this.brj.IncomingSpeedLimit;
      this.brc.OutgoingSpeedLimit = this.brj.OutgoingSpeedLimit;

      if (this.brn == 0) {
        this.brc.ClientAuthentication = false;
      } else {
        this.brc.ClientAuthentication = true;
        if (this.brn == 1) {
          this.brc.AuthenticationLevel  = TSBAuthenticationLevel.alRequestCert;
        } else {
          this.brc.AuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
        }

      }

      if ( this.bri.UseSessionResumption ) {
        this.brc.SessionPool = this.brd;
      } else {
        this.brc.SessionPool = null;
      }

      // Any occurrence of "+mfl" in brm switches MaxFragmentLength on up front; the per-connection
      // handler can still turn it off for a client that did not enable it.
      if(SBStrUtils.__Global.StringIndexOf(this.brm, "+mfl") >= 0)
      {
        this.brc.Extensions.MaxFragmentLength.Enabled = true;
      }

      if(self.bc().anu == ExtCryptoModeRemote)
      {
        this.brc.RemoteSigningParams.CertificateIndex = 0;
        this.brc.OnRemoteSign += new TSBSimpleSSLServerRemoteSignEvent(this.a);
        this.brc.OnRemoteDecrypt += new TSBSimpleSSLServerRemoteDecryptEvent(this.b);
      }
      else if ((self.bc().anu == ExtCryptoModeCSP) || (self.bc().anu == ExtCryptoModePKCS11))
      {
        sbx200jo.b(1048577, "Unsupported external crypto mode");
      }

      try {
        // The hook gets id 0 and the server object before activation; any exception from the hook
        // or from starting goes to sbx200ki.a with a "Failed to start" message.
        self.a(0, "CTLSServer.BeforeStartServer.TLSServer", brc); 
        this.brc.Active = true;
      } catch( System.Exception e ) {
        sbx200ki.a(e, "Failed to start the server");
      }
    }

    /// <summary>
    /// Stops the server if it is active. brh is cleared in the finally block, so the loaded
    /// certificates are dropped even when the server was not running or stopping failed.
    /// </summary>
    public virtual void aq()
    {
      sbx200cc self = this;
      try {
          if (this.brc.Active ) {
            try {
                self.a(0, "CTLSServer.BeforeStopServer.TLSServer", this.brc); 
                this.brc.Active = false;
            } catch( System.Exception e ) {
              sbx200ki.a(e, "Failed to stop the server");
            }

          }
      } finally {
        brh.Clear();
      }
    }

    /// <summary>
    /// Lists clients one per line, each ending in "\r\n", so two clients A and B give "A\r\nB\r\n"
    /// and no clients give an empty string.
    /// </summary>
    public string br()
    {
      string result = "";
      TElStringList clients = new TElStringList();

      try {
        brc.ListClients(clients);
        for(int i = 0; i <= clients.Count - 1; i++) {
          result = result + clients[i] + "\r\n";
        }
      } finally {
        object clientsObj = clients; sbx200jo.a(ref clientsObj); clients = (TElStringList) clientsObj;
      }
      return result;
    }

    /// <summary>
    /// Pins a connection: it requires an active server, fetches the connection's info and
    /// certificates, replaces any earlier pinned entry, and rebuilds brr from the certificates in
    /// server order. The temporary info and storage objects are passed through sbx200jo.a in the
    /// finally block.
    /// </summary>
    public void f(long connectionId)
    {
      sbx200cc self = this;
      self.al();

      TElSimpleSSLServerConnectionInfo info = new TElSimpleSSLServerConnectionInfo();
      TElMemoryCertStorage certs = new TElMemoryCertStorage();

      try {
        self.brc.GetConnectionInfo((int)connectionId, info, certs);

          if(this.brq != null) {
            // The previous pinned entry goes through sbx200jo.a before a new one is built, so
            // PinnedClient always refers to the last f call.
            object obj = this.brq; sbx200jo.a(ref obj); this.brq = (sbx200bn)obj;
          } 

          this.brq = new sbx200bn(connectionId, info.Address, info.Port);
          this.brq.a(info);

          this.brr.Clear();

          TElX509Certificate cert;
          sbx200w certEntry;
          for (int i=0; i <= certs.Count-1; i++)
          {
            cert = certs[i];
            // Each certificate is saved with SaveToBuffer("", 1), and the bytes are wrapped as an
            // sbx200w entry for brr.
            byte[] buffer = cert.SaveToBuffer("", 1);
            certEntry = new sbx200w(buffer, 0, (buffer==null?0:buffer.Length));
            self.brr.d((object)certEntry);
          } // for
      } finally {
        object obj = certs; sbx200jo.a(ref obj); certs = (TElMemoryCertStorage)obj;
        obj = info; sbx200jo.a(ref obj); info = (TElSimpleSSLServerConnectionInfo)obj;
      }
    }

    /// <summary>
    /// Sends text to one connection after the active check; failures are passed to sbx200ki.a as
    /// "Failed to send data".
    /// </summary>
    public virtual void bq( long connectionId, string text )
    {
      sbx200cc self = this;
      self.al();
      try {
        brc.SendText((int)connectionId, text);
      } catch( System.Exception e) {
        sbx200ki.a(e, "Failed to send data");
      }
    }

    public virtual void br( long connectionId, byte[] data )
    {
      sbx200cc self = this;
      self.al();
      try {
        brc.SendData((int)connectionId, data);
      } catch( System.Exception e) {
        sbx200ki.a(e, "Failed to send data");
      }
    }

    /// <summary>
    /// Sends a keep-alive and returns the server's answer, or false when the call threw before
    /// passing the error to sbx200ki.a.
    /// </summary>
    public virtual bool bs( long connectionId ) 
    {
      bool result;
      sbx200cc self = this;
      self.al();

      try {
        result = brc.SendKeepAlive((int)connectionId);
      } catch( System.Exception e) {
        result = false;
        sbx200ki.a(e, "Failed to send data");
      }
      return result;
    }

    /// <summary>
    /// Closes one connection, forced or not, and returns the server's result, or false when the
    /// call threw.
    /// </summary>
    public virtual bool a( long connectionId, bool forced )
    {
      bool result;
      sbx200cc self = this;
      self.al();

      try {
          result = brc.CloseClient((int)connectionId, forced);
      } catch( System.Exception e) {
          result = false;
          sbx200ki.a(e, "Disconnect failed");
      }
      return result;
    }

    /// <summary>
    /// Public view of the certificate list; see c for how assignment behaves with the same list,
    /// another list or null.
    /// </summary>
    public sbx200u ServerCertificates
    {
      get {
        sbx200cc self = this;
        return self.aw();
      }
      set {
        sbx200cc self = this;
        self.c(value);
      }
    }

    /// <summary>
    /// Null until f has pinned a connection.
    /// </summary>
    public sbx200bn PinnedClient
    {
      get {
        sbx200cc self = this;
        return self.a9();
      }
    }

    public sbx200u PinnedClientChain
    {
      get {
        sbx200cc self = this;
        return self.bb();
      }
    }

    public sbx200ag TLSSettings
    {
      get {
        sbx200cc self = this;
        return self.a2();
      }
    }

    public sbx200af SocketSettings
    {
      get {
        sbx200cc self = this;
        return self.a3();
      }
    }

    public sbx200ab ExternalCrypto
    {
      get {
        sbx200cc self = this;
        return self.bc();
      }
    }

    /// <summary>
    /// Returns the same static registration instance that mv creates.
    /// </summary>
    public override sbx200t.lj cd()
    {
      return sbx200cc.mv.a;
    }

    public static void b( sbx200t.lj registration )
    {
      sbx200t.b( registration );
    }

    public static void a( sbx200t.lj registration )
    {
      sbx200t.a( registration );
    }



  }
}
