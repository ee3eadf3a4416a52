/*
 * Turns option objects and compact option strings into settings on SSL, HTTPS, FTPS and socket
 * clients. It also keeps a locked, slot-reusing table that maps connection IDs to file entries.
 * The simple-client overload of sbx200m9.a is the widest entry point. It applies socket and proxy
 * settings first, then the TLS settings from sbx200ag, then the cipher-suite and curve lists
 * through c and b, and last the extension string through the string parser, which hands
 * server-name tokens to the lookup helpers. sbx200o5 adds HTTP proxy settings on top of that path
 * for the HTTPS client. The other classes hold integer constant sets, apart from sbx200ot, which
 * owns a list of sbx200ou slots guarded by a single shared resource.
 */
using System;


    public  class sbx200m9
    {
        /// <summary>
        /// Highest index into SSLCipherSuiteNames; every cipher loop and the index-to-name lookup
        /// run from 0 to this value inclusive, so 242 entries are covered.
        /// </summary>
        private const short LastCipherSuite = 241;

        /// <summary>
        /// Bit in the client's Options word; the server-name helper sets it with OR and clears it
        /// with AND-NOT, so the other bits stay as they were.
        /// </summary>
        private const int AutoAddServerNameOption = 16;

        /// <summary>
        /// Profile IDs passed to GetSRTPProfileNameByID when matching SRTP tokens by name; a token
        /// that matches none of the four names is parsed as a plain integer instead.
        /// </summary>
        private const int SrtpAes128CmHmacSha1_80 = 1;
        private const int SrtpAes128CmHmacSha1_32 = 2;
        private const int SrtpNullHmacSha1_80 = 5;
        private const int SrtpNullHmacSha1_32 = 6;

        /// <summary>
        /// ProxyType values read from sbx200ae: the socket-client overload handles SOCKS 4, SOCKS 5
        /// and web tunnel, while HTTP is handled only by sbx200o5.
        /// </summary>
        internal const int ProxyTypeSocks4 = 1;
        internal const int ProxyTypeSocks5 = 2;
        internal const int ProxyTypeWebTunnel = 3;
        internal const int ProxyTypeHttp = 4;

        /// <summary>
        /// The only Authentication values mapped for SOCKS; any other value sends control to
        /// sbx200jo.x with an error message.
        /// </summary>
        internal const int ProxyAuthNone = 0;
        internal const int ProxyAuthBasic = 1;


        /// <summary>
        /// Applies a cipher-suite list such as "+a,-b;c" to the client. Commas become semicolons,
        /// so either separator works. A leading '-' disables the named suite, while '+' or no sign
        /// enables it; the sign is stripped before matching. Enabled suites also get descending
        /// priorities in list order: for "+x;-y;z", x gets 10000, y is disabled without using up a
        /// priority, and z gets 9999.
        /// </summary>
        protected static void  c(SBSSLClient.TElSSLClient A_0, string A_1)
        {
            int i;

            // Priority given to the first enabled suite; it is decremented after each enabled
            // match, so earlier entries rank higher.
            int priority = 10000;
            short suite;

             string[] s;

 string      w     = SBStrUtils.__Global.StringReplace(A_1, ",", ";");

            s = SBStrUtils.__Global.StringSplit(w, ';', true);
            if (s != null)
            {
                for (i = 0; i < s.Length; i++)
                {
                    w = s[i];

                    bool enable = true;

                    // Only '-' disables; '+' and an unsigned name both leave enable true.
                    if (w[sbx200jo.k()] == '-')
                        enable = false;

                    // The sign is removed so the remaining text can be compared with "all" and
                    // with the suite names.
                    if ((w[sbx200jo.k()] == '-') || (w[sbx200jo.k()] == '+'))
                        w = SBStrUtils.__Global.StringRemove(w, 0, 1);

                    // "all" sets every index from 0 to LastCipherSuite to the token's state
                    // without touching priorities; the name loop below still runs for this token.
                    if (w == "all")
                    {
                        for (suite = 0; suite <= LastCipherSuite; ++suite)
                            ((SBSSLCommon.TElSSLClass)A_0)[suite] = enable;
                    }

                    // Linear search whose break stops at the first matching name, so each token
                    // changes at most one suite index.
                    for (suite = 0; suite <= LastCipherSuite; ++suite)
                        if (SBStrUtils.__Global.StringEquals(w, SBSSLConstants.__Global.SSLCipherSuiteNames[suite], true))
                        {
                            ((SBSSLCommon.TElSSLClass)A_0)[suite] = enable;

                            if (enable)
                            {
                                // Priority is set only for enabled suites, so a '-' token neither
                                // ranks its suite nor shifts the priorities of later ones.
                                A_0.set_CipherSuitePriorities(suite, priority);
                                priority--;
                            }
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// Applies an elliptic-curve list with the same sign and separator rules as c, but without
        /// priorities. Curve IDs run from 1 to 30 and are matched against SSLEllipticCurvesNames at
        /// index ID-1, so the first name in that table belongs to curve 1. For example, "-all,+x"
        /// first disables all 30 curves and then enables only the curve named x.
        /// </summary>
        protected static void  b(SBSSLClient.TElSSLClient A_0, string A_1)
        {
            int i, j;
           string[] s;

 string      w     = SBStrUtils.__Global.StringReplace(A_1, ",", ";");

            s = SBStrUtils.__Global.StringSplit(w, ';', true);

            if (s != null)
            {
                for (i = 0; i < s.Length; i++)
                {
                    w = s[i];

                    bool enable = true;

                    if (w[sbx200jo.k()] == '-')
                        enable = false;

                    if ((w[sbx200jo.k()] == '-') || (w[sbx200jo.k()] == '+'))
                        w = SBStrUtils.__Global.StringRemove(w, 0, 1);

                    if (w == "all")
                    {
                        // IDs 1 through 30; set_ECCurves is never called with 0 here.
                        for (j = 1; j <= (31-1); j++)
                            A_0.set_ECCurves(j, enable);
                    }

                    // The name table is zero-based while curve IDs start at 1, hence the j - 1 in
                    // the lookup.
                    for (j = 1; j <= (31-1); j++)
                        if (SBStrUtils.__Global.StringEquals(w, SBSSLConstants.__Global.SSLEllipticCurvesNames[j - 1], true))
                        {
                            A_0.set_ECCurves(j, enable);
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// Adds, replaces or removes a server name in the client's ServerName extension according
        /// to A_1. A_1 is the mode that the extension parser takes from the token's sign: 0 for
        /// '*', 1 for '+', -1 for '-'. The client and the name travel together in a
        /// ServerNameLookup so FindServerName can compare the name against every stored entry.
        /// </summary>
        protected static void  a(SBSSLClient.TElSSLClient A_0, int A_1, string A_2)
        {
            ServerNameLookup lookup = new ServerNameLookup();
            int index;

            lookup.Client = A_0;
            lookup.Name = A_2;

            // When sbx200jo.y reports true for the name, no specific name is stored. The list is
            // cleared, and the mode only decides whether the auto-add bit is turned on ('*' or
            // '+') or off ('-').
            if (sbx200jo.y(lookup.Name))
            {
                lookup.Client.Extensions.ServerName.Clear();
                if ((A_1 == 0) || (A_1 == 1))
                    lookup.Client.Options = (short) (lookup.Client.Options | AutoAddServerNameOption);
                else
                    lookup.Client.Options = (short) (lookup.Client.Options & ~AutoAddServerNameOption);
            }
            else
            {
                // A concrete name always turns the auto-add bit off and enables the extension, so
                // the explicit list is what the client uses.
                lookup.Client.Options = (short) (lookup.Client.Options & ~AutoAddServerNameOption);
                lookup.Client.Extensions.ServerName.Enabled = true;
                // '*' replaces: the list is emptied first, so "*srvname(a)" leaves only a.
                // "+srvname(a)" keeps the existing names and adds a if it is not already present.
                if (A_1 == 0)
                    lookup.Client.Extensions.ServerName.Clear();

                if ((A_1 == 0) || (A_1 == 1))
                {
                    // The duplicate check ignores case, so adding a name that differs only in case
                    // leaves the list unchanged.
                    index = FindServerName(ref lookup);
                    if (index < 0)
                    {
                        // Add returns the index of the new slot, and the name is then written into
                        // that slot.
                        index = lookup.Client.Extensions.ServerName.Add();
                        lookup.Client.Extensions.ServerName.GetName(index).Name = lookup.Name;
                    }
                }
                else
                {
                    // '-' removes only the first match, ignoring case; if the name is absent,
                    // nothing changes.
                    index = FindServerName(ref lookup);
                    if (index >= 0)
                        lookup.Client.Extensions.ServerName.Remove(index);
                }
            }
        }

#region  TElSSLClient and .Net interop

        /// <summary>
        /// Configures a simple SSL client in a fixed order: socket and proxy settings, then TLS
        /// settings from A_3, then the extension string A_4. Because A_4 is applied last, a token
        /// such as "-ems" overrides the UseExtendedMasterSecret value taken from A_3. A null A_3
        /// skips all TLS settings, and a null or empty A_4 skips extension parsing.
        /// </summary>
        public static void  a(SBSimpleSSL.TElCustomSimpleSSLClient A_0, sbx200af A_1, sbx200ae A_2, sbx200ag A_3, string A_4)
        {
            // Resolves to the TElBaseSocketClient overload, the only one that takes an sbx200af
            // and an sbx200ae.
            a(A_0, A_1, A_2);
            if (A_3 != null)
            {
                // Configure runs first, so wherever it touches the same properties, the explicit
                // assignments below take effect instead.
                A_0.Configure(A_3.v());

                A_0.Versions = A_3.w();
                A_0.UseSSLSessionResumption = A_3.UseSessionResumption;
                A_0.ForceResumeIfDestinationChanges = A_3.ForceResumeIfDestinationChanges;
                A_0.UseExtendedMasterSecret = A_3.UseExtendedMasterSecret;
                A_0.SSLOptions = A_3.x();
                A_0.RenegotiationAttackPreventionMode = A_3.y();
                A_0.AutoValidateCertificates = A_3.AutoValidateCertificates;

                // The cipher and curve lists go to the inner TElSSLClient after Versions and
                // SSLOptions are set; cipher priorities come from list order, not from A_3.
                c(A_0.Client, A_3.Ciphersuites);
                b(A_0.Client, A_3.ECCurves);
            }
            if ((A_4!=null?A_4.Length:0) > 0)
                a(A_0.Client, A_4);
        }

        /// <summary>
        /// Same sequence as the simple-client overload, but for a bare TElSSLClient. It has no
        /// socket, proxy or session-resumption step, and x() goes to Options rather than
        /// SSLOptions.
        /// </summary>
        public static void  a(SBSSLClient.TElSSLClient A_0, sbx200ag A_1, string A_2)
        {
            if (A_1 != null)
            {
                A_0.Configure(A_1.v());

                A_0.Versions = A_1.w();
                A_0.UseExtendedMasterSecret = A_1.UseExtendedMasterSecret;
                A_0.Options = A_1.x();
                A_0.RenegotiationAttackPreventionMode = A_1.y();
                A_0.AutoValidateCertificates = A_1.AutoValidateCertificates;

                c(A_0, A_1.Ciphersuites);
                b(A_0, A_1.ECCurves);
            }
            if ((A_2!=null?A_2.Length:0) > 0)
                a(A_0, A_2);
        }

        /// <summary>
        /// FTPS wrapper: it delegates TLS and extension settings to the TElSSLClient overload, then
        /// sets session resumption, which that overload does not touch.
        /// </summary>
        public static void  a(SBSimpleFTPS.TElSimpleFTPSClient A_0, sbx200ag A_1, string A_2)
        {
            a(A_0.SSLClient, A_1, A_2);
            if (A_1 != null)
                A_0.UseSSLSessionResumption = A_1.UseSessionResumption;
        }

        /// <summary>
        /// Copies connection settings from A_1 and proxy settings from A_2; either may be null, and
        /// a null argument leaves its group of settings as it was.
        /// </summary>
        public static void  a(SBSocketClient.TElBaseSocketClient A_0, sbx200af A_1, sbx200ae A_2)
        {
            if (A_1 != null)
            {
                A_0.SocketTimeout = A_1.Timeout;
                A_0.LocalAddress = A_1.LocalAddress;
                A_0.LocalPort = A_1.LocalPort;
                A_0.IncomingSpeedLimit = A_1.IncomingSpeedLimit;
                A_0.OutgoingSpeedLimit = A_1.OutgoingSpeedLimit;
                A_0.UseIPv6 = A_1.UseIPv6;
            }

            if (A_2 != null)
            {
                // Every SOCKS and web-tunnel field is reset before anything is applied. Switching
                // proxy type, or turning the proxy off, therefore leaves no earlier address or
                // credentials set. With UseProxy false or ProxyType 0, both mechanisms end up off.
                A_0.UseSocks = false;
                A_0.SocksUserCode = "";
                A_0.SocksPassword = "";
                A_0.SocksServer = "";
                A_0.SocksPort = 0;
                A_0.SocksAuthentication = 0;
                A_0.SocksUseIPv6 = false;
                A_0.UseWebTunneling = false;
                A_0.WebTunnelUserId = "";
                A_0.WebTunnelPassword = "";
                A_0.WebTunnelAddress = "";
                A_0.WebTunnelPort = 0;
                A_0.WebTunnelRequestHeaders.Text = "";
                A_0.WebTunnelResponseHeaders.Text = "";
                A_0.WebTunnelAuthentication = 0;

                // A ProxyType value that matches no case leaves the reset state in place.
                if (A_2.UseProxy && (A_2.ProxyType != 0))
                {
                    switch (A_2.ProxyType)
                    {
                        case ProxyTypeSocks4:
                        case ProxyTypeSocks5:
                            A_0.UseSocks = true;
                            A_0.SocksUserCode = A_2.Username;
                            A_0.SocksPassword = A_2.Password;
                            A_0.SocksServer = A_2.Address;
                            A_0.SocksPort = A_2.Port;
                            A_0.SocksUseIPv6 = A_2.UseIPv6;

                            // SOCKS maps Authentication to saNoAuthentication or saUsercode, while
                            // the web-tunnel case below copies AuthenticationValue unchanged.
                            if (A_2.Authentication == ProxyAuthNone)
                                A_0.SocksAuthentication = SBSocket.__Global.saNoAuthentication;
                            else
                            if (A_2.Authentication == ProxyAuthBasic)
                                A_0.SocksAuthentication = SBSocket.__Global.saUsercode;
                            else
                                sbx200jo.x("The specified authentication type is not supported by SOCKS");

                            // Both SOCKS versions share this case; the version is picked here from
                            // the ProxyType that led into it.
                            if (A_2.ProxyType == ProxyTypeSocks4)
                                A_0.SocksVersion = SBSocket.__Global.elSocks4;
                            else
                                A_0.SocksVersion = SBSocket.__Global.elSocks5;
                            break;

                        case ProxyTypeWebTunnel:
                            A_0.UseWebTunneling = true;
                            A_0.WebTunnelAddress = A_2.Address;
                            A_0.WebTunnelPassword = A_2.Password;
                            A_0.WebTunnelPort = A_2.Port;
                            A_0.WebTunnelUserId = A_2.Username;
                            A_0.WebTunnelRequestHeaders.Text = A_2.RequestHeaders;
                            // Response headers are cleared rather than copied; only the request
                            // headers come from A_2.
                            A_0.WebTunnelResponseHeaders.Text = "";
                            A_0.WebTunnelAuthentication = A_2.AuthenticationValue;   
                            break;

                        // HTTP proxies are not set on the socket client; sbx200o5 applies them to
                        // the HTTPS client after the shared configuration returns.
                        case ProxyTypeHttp:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Lighter variant for a raw TElSocket: the local address and port go into
        /// OutgoingLocalBinding, and there is no timeout or proxy handling.
        /// </summary>
        public static void  a(SBSocket.TElSocket A_0, sbx200af A_1)
        {
            if (A_1 != null)
            {
                A_0.OutgoingLocalBinding.LocalIntfAddress = A_1.LocalAddress;
                A_0.OutgoingLocalBinding.Port = A_1.LocalPort;
                A_0.IncomingSpeedLimit = A_1.IncomingSpeedLimit;
                A_0.OutgoingSpeedLimit = A_1.OutgoingSpeedLimit;
                A_0.UseIPv6 = A_1.UseIPv6;
            }
        }

        /// <summary>
        /// Parses an extension string of tokens such as "+mfl(2048);-ems,*srvname(host)". Each
        /// token needs a leading '+' (mode 1), '-' (mode -1) or '*' (mode 0); any other first
        /// character skips the token. After the sign, text in parentheses becomes the argument, and
        /// the rest, lowercased, names the extension. Tokens are applied in order, so a later token
        /// can undo an earlier one.
        /// </summary>
        public static void  a(SBSSLClient.TElSSLClient A_0, string A_1)
        {
            if (((A_1!=null?A_1.Length:0)) == 0)
                return;

 string part = SBStrUtils.__Global.StringReplace(A_1, ",", ";");
            string arg;            
            string[] lArParts = SBStrUtils.__Global.StringSplit(part, ';', true);
            string[] arr2;
            int i, profile, j;
                // Mode is reassigned for every accepted token, so no handler ever sees this
                // initial value.
                int mode = 0;
            
            if (lArParts != null)
            {
                for (i = 0; i < lArParts.Length; i++)
                {                
                    part = lArParts[i];
                    if (part[sbx200jo.k()] == '-')
                        mode = -1;
                    else
                    if (part[sbx200jo.k()] == '+')
                        mode = 1;
                    else
                    if (part[sbx200jo.k()] == '*')
                        mode = 0;
                    else
                        continue;

                    // Drops the sign, so "+mfl(2048)" becomes "mfl(2048)".
                    part = SBStrUtils.__Global.StringSubstring(part, 1);

                    // For "mfl(2048)", j is 3, the argument becomes "2048" once the parentheses
                    // are stripped, and the name becomes "mfl". A missing ')' gives the same
                    // result, since "mfl(2048" also yields "2048".
                    j =  SBStrUtils.__Global.StringIndexOf(part, '(');
                    if (j >= 0)
                    {
                        arg = SBStrUtils.__Global.StringSubstring(part, j);
                        if (SBStrUtils.__Global.StringStartsWith(arg, "("))
                            arg = SBStrUtils.__Global.StringSubstring(arg, 1);
                        if (SBStrUtils.__Global.StringEndsWith(arg, ")"))
                            arg = SBStrUtils.__Global.StringSubstring(arg, 0, (arg!=null?arg.Length:0)-1);
                        part = SBStrUtils.__Global.StringSubstring(part, 0, j -0);
                    }
                    else
                        arg = "";

                    // Only the name is lowercased; the argument keeps its case for the comparisons
                    // below.
                    part = SBStrUtils.__Global.StringToLower(part);                    

                    if (SBStrUtils.__Global.StringEquals(part, "mfl" ))
                    {
                        // '*' leaves Enabled unchanged, so "*mfl(1024)" only changes the length.
                        // Arguments other than 512, 1024, 2048 and 4096 are ignored.
                        if (mode == 1)
                            A_0.Extensions.MaxFragmentLength.Enabled = true;
                        else
                        if (mode == -1)
                            A_0.Extensions.MaxFragmentLength.Enabled = false;

                        if ((arg!=null?arg.Length:0) > 0)
                        {
                            if (SBStrUtils.__Global.StringEquals(arg, "512"))
                                A_0.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl512;
                            else
                            if (SBStrUtils.__Global.StringEquals(arg, "1024"))
                                A_0.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl1024;
                            else
                            if (SBStrUtils.__Global.StringEquals(arg, "2048"))
                                A_0.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl2048;
                            else
                            if (SBStrUtils.__Global.StringEquals(arg, "4096"))
                                A_0.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl4096;
                        }
                    }
                    else
                    if (SBStrUtils.__Global.StringEquals(part, "srvname" ))
                    {
                        // Passes the mode and the raw argument to the server-name helper, which
                        // decides what 0, 1 and -1 mean.
                        a(A_0, mode, arg);
                    }
                    else
                    if (SBStrUtils.__Global.StringEquals(part, "stateless" ))
                    {
                        // For stateless and ems, '*' has no effect; only '+' and '-' change the
                        // flag.
                        if (mode == 1)
                            A_0.Extensions.StatelessTLS = true;
                        else
                        if (mode == -1)
                            A_0.Extensions.StatelessTLS = false;
                    }
                    else
                    if (SBStrUtils.__Global.StringEquals(part, "ems" ))
                    {
                        if (mode == 1)
                            A_0.UseExtendedMasterSecret = true;
                        else
                        if (mode == -1)
                            A_0.UseExtendedMasterSecret = false;
                    }
                    else
                    if (SBStrUtils.__Global.StringEquals(part, "pskmodes" ))
                    {
                        // '*' behaves like '+' here. With an argument, both PSK modes are cleared
                        // and then set from substring matches. So "+pskmodes(pskonly)" leaves
                        // PSKWithDHE off, and "+pskmodes(pskonly:pskwithdhe)" sets both. Without
                        // an argument, both modes keep their previous values.
                        if ((mode == 1) || (mode == 0))
                        {
                            A_0.Extensions.PSKExchangeModes.Enabled = true;
                            if ((arg!=null?arg.Length:0) > 0)
                            {
                                A_0.Extensions.PSKExchangeModes.PSKOnly = false;
                                A_0.Extensions.PSKExchangeModes.PSKWithDHE = false;
                                if (SBStrUtils.__Global.StringIndexOf(arg, "pskonly") >= 0)
                                    A_0.Extensions.PSKExchangeModes.PSKOnly = true;
                                if (SBStrUtils.__Global.StringIndexOf(arg, "pskwithdhe") >= 0)
                                    A_0.Extensions.PSKExchangeModes.PSKWithDHE = true;
                            }
                        }
                        else
                        if (mode == -1)
                            A_0.Extensions.PSKExchangeModes.Enabled = false;
                    }
                    else
                    if (SBStrUtils.__Global.StringEquals(part, "srtp" ))
                    {
                        // Only '+' configures SRTP; both '-' and '*' disable it. The argument is a
                        // colon-separated list: the last part is the MKI and the earlier parts are
                        // profiles. For example, "+srtp(1:5:k)" adds profiles 1 and 5 and passes
                        // "k" to sbx200jo.e.
                        if (mode == 1)
                        {
                            arr2 = SBStrUtils.__Global.StringSplit(arg, ':', false);
                            // Fewer than two parts returns from the whole method. The tokens after
                            // this one are then not applied, and UseSRTP keeps its previous state.
                            if ((arr2 != null ? arr2.Length : 0) < 2)
                                return;

                            // Profiles are replaced, not merged with those set earlier.
                            A_0.Extensions.UseSRTP.Clear();

                            if (arr2 != null)
                                for (j = 0; j < arr2.Length-1; j++)
                                {
                                    // Each part is first compared, ignoring case, with the names
                                    // of the four known profiles. Otherwise it is parsed as an
                                    // integer, with -1 for text that is not a number, and -1 is
                                    // never added.
                                    if (SBStrUtils.__Global.StringCompareIgnoreCase(arr2[j], SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpAes128CmHmacSha1_80)) == 0)
                                        profile = SrtpAes128CmHmacSha1_80;
                                    else
                                    if (SBStrUtils.__Global.StringCompareIgnoreCase(arr2[j], SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpAes128CmHmacSha1_32)) == 0)
                                        profile = SrtpAes128CmHmacSha1_32;
                                    else
                                    if (SBStrUtils.__Global.StringCompareIgnoreCase(arr2[j], SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpNullHmacSha1_80)) == 0)
                                        profile = SrtpNullHmacSha1_80;
                                    else
                                    if (SBStrUtils.__Global.StringCompareIgnoreCase(arr2[j], SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpNullHmacSha1_32)) == 0)
                                        profile = SrtpNullHmacSha1_32;
                                    else
                                        profile = SBStrUtils.__Global.StrToIntDef(arr2[j], -1);

                                    if (profile != -1)
                                        A_0.Extensions.UseSRTP.AddProfile(profile);
                                }

                            A_0.Extensions.UseSRTP.SrtpMKI = sbx200jo.e(arr2[arr2.Length - 1]);
                            A_0.Extensions.UseSRTP.Enabled = true;
                        }
                        else
                            A_0.Extensions.UseSRTP.Enabled = false;
                    }

                }
            }
        }

        /// <summary>
        /// Maps a cipher-suite name to its index using the same comparison as c. An unknown name
        /// yields 0, the same result as a match on the first entry.
        /// </summary>
        public static int  a(string A_0)
        {
            int i;
            int result = 0;
            for (i = 0; i <= LastCipherSuite; ++i)
                if (SBStrUtils.__Global.StringEquals(A_0, SBSSLConstants.__Global.SSLCipherSuiteNames[i], true))
                {
                    result = i;
                    break;
                }

            return result;
        }

        /// <summary>
        /// Inverse of the lookup above; an index outside 0 to LastCipherSuite gives an empty string
        /// rather than an array access.
        /// </summary>
        public static string  a(int A_0)
        {
            if ((A_0 >= 0) && (A_0 <= LastCipherSuite))
                return SBSSLConstants.__Global.SSLCipherSuiteNames[A_0];
            else
                return "";
        }

        /// <summary>
        /// Carries the client and the name to search for, so FindServerName takes a single
        /// argument.
        /// </summary>
        private struct ServerNameLookup
        {
            public SBSSLClient.TElSSLClient Client;
            public string Name;
        }

        /// <summary>
        /// Scans the ServerName list from the start and returns the index of the first entry equal
        /// to A_0.Name, ignoring case. Returns -1 when nothing matches or the list is empty.
        /// </summary>
        private static int  FindServerName(ref ServerNameLookup A_0)
        {
         string lSServerName;           
            int lITmpDp2 = A_0.Client.Extensions.ServerName.Count - 1;
            for (int lIDp2 = 0; lIDp2 <= lITmpDp2; lIDp2++)
            {
                lSServerName = A_0.Client.Extensions.ServerName.GetName(lIDp2).Name;
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(lSServerName, A_0.Name))
                {
                    return lIDp2;
                }
             }

            return -1;
        }

#endregion

    }


    [sbx200jk("FtpFileOperation")]
    public class sbx200na
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;
    }


    [sbx200jk("FtpTransferType")]
    public class sbx200nb
    {
        
        public const int a = 0;

        
        public const int b = 1;
    }


    [sbx200jk("FtpAuthCmd")]
    public class sbx200nc
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;

        
        public const int e = 4;
    }


    /// <summary>
    /// Values are distinct powers of two from 1 to 16, so they can be combined with bitwise OR and
    /// tested one by one.
    /// </summary>
    [sbx200jk("FtpOption")]
    public class sbx200nd
    {
        
        public const int a = 1;

        
        public const int b = 2;

        
        public const int c = 4;

        
        public const int d = 8;

        
        public const int e = 16;
    }


    [sbx200jk("FtpEventOrigin")]
    public class sbx200ne
    {

        public const int a = 0;


        public const int b = 1;


        public const int c = 2;
    }


    public class sbx200nl
    {
        public const int a = 18874369;
    }

    /// <summary>
    /// Six consecutive values starting at 1024.
    /// </summary>
    public class sbx200nm
    {
        
        public const int a = 1024;

        
        public const int b = 1025;

        
        public const int c = 1026;

        
        public const int d = 1027;

        
        public const int e = 1028;

        
        public const int f = 1029;
    }


    [sbx200jk("FtpFileType")]
    public class sbx200nn
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;

        
        public const int e = 4;

        
        public const int f = 5;

        
        public const int g = 6;
    }


    [sbx200jk("FtpFileFormat")]
    public class sbx200no
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;
    }


    public class sbx200np
    {
    }


    /// <summary>
    /// Six distinct bits from 1 to 32, which can be combined with OR.
    /// </summary>
    [sbx200jk("FtpSecurityOption")]
    public class sbx200nq
    {
        
        public const int a = 1;

        
        public const int b = 2;

        
        public const int c = 4;

        
        public const int d = 8;

        
        public const int e = 16;

        
        public const int f = 32;
    }


    /// <summary>
    /// This set starts at 1 rather than 0.
    /// </summary>
    [sbx200jk("FtpRequestAction")]
    public class sbx200nr
    {
        
        public const int a = 1;

        
        public const int b = 2;

        
        public const int c = 3;
    }


    [sbx200jk("FtpActiveChannel")]
    public class sbx200ns
    {
        
        public const int a = 0;

        
        public const int b = 1;
    }

    /// <summary>
    /// Table shared between threads that maps connection IDs to sbx200bw file entries. Every public
    /// operation calls c() before touching the list and e() in a finally block, so e() runs even
    /// when the body throws. A released slot stays in the list marked Vacant and is reused by the
    /// next add, unless the list has grown past MaxCount.
    /// </summary>
    public class sbx200ot : sbx200s
    {

        /// <summary>
        /// Holds only sbx200ou entries; the add method is the only place that creates them.
        /// </summary>
        protected SBLists.ArrayList epr;
        protected SBSharedResource.TElSharedResource eps;
        /// <summary>
        /// Size threshold checked by the release method; it stays 100 unless MaxCount changes it.
        /// </summary>
        protected int ept;

        /// <summary>
        /// Calls WaitToWrite on eps; each public method pairs this with e() in a finally block.
        /// </summary>
        protected void c()
        {
            eps.WaitToWrite();
        }

        

        protected void e()
        {
            eps.Done();
        }

        
        public sbx200ot() : base()
        {
            epr = new SBLists.ArrayList();
            eps = new SBSharedResource.TElSharedResource();
            ept = 100;
        }

        
        /// <summary>
        /// Empties the table through f() first, because f() still needs both epr and eps. Only then
        /// are the list and the shared resource passed by reference through sbx200jo.a, and
        /// whatever comes back is stored.
        /// </summary>
        public override void cj()
        {
            sbx200ot log = this;

            log.f();

            object item = epr;
            
            sbx200jo.a(ref item);
            epr = (SBLists.ArrayList) item;

            item = eps;
           
            sbx200jo.a(ref item);
            eps = (SBSharedResource.TElSharedResource) item;
        }

        
        /// <summary>
        /// The first vacant slot is reused before the list grows. With a null file entry, a reused
        /// slot's old entry is freed and its FileEntry field is cleared.
        /// </summary>
        public void a(long A_0, sbx200bw A_1)
        {
            sbx200ot log = this;

            log.c();
            try
            {
                sbx200ou entry = null;
                sbx200bw fileEntry;

                int index;
                int last = epr.Count - 1;
                for (index = 0; index <= last; ++index)
                {
                    if ((epr[index] as sbx200ou).Vacant)
                    {
                        entry = epr[index] as sbx200ou;
                        break;
                    }
                }

                if (entry != null)
                {
                    entry.Vacant = false;
                    entry.ConnectionID = A_0;
                

                    if (A_1 == null)
                    {
                        if (entry.FileEntry != null)
                        {
                            fileEntry = entry.FileEntry;

                            object item = fileEntry;
                       
                            sbx200jo.a(ref item);
                            fileEntry = (sbx200bw) (item);
                            entry.FileEntry = null;
                        }
                    }
                    else
                    {
                        // In a reused slot that already has an sbx200bw, that instance is kept and
                        // j is called on it with A_1; a new one is created only when the slot had
                        // none.
                        if (entry.FileEntry == null)
                            entry.FileEntry = new sbx200bw();
                        entry.FileEntry.j(A_1);
                    }
                }
                else
                {
                    // No vacant slot was found, so the list grows by one entry whose Owner is this
                    // table.
                    entry = new sbx200ou();
                    entry.Owner = this;
                    entry.Vacant = false;
                    entry.ConnectionID = A_0;

                    entry.FileEntry = new sbx200bw();
                    entry.FileEntry.j(A_1);
                    epr.Add(entry);
                }
            }
            finally
            {
                log.e();
            }
        }

        
        /// <summary>
        /// Returns the file entry of the first entry whose ConnectionID equals A_0, or null. The
        /// match ignores Vacant, so a released slot that has not been reused or removed still
        /// answers for its old ID.
        /// </summary>
        public sbx200bw a(long A_0)
        {
            sbx200ot log = this;

            log.c();
            try
            {
                sbx200ou entry = null;

                int index;
                int last = epr.Count - 1;
                for (index = 0; index <= last; ++index)
                {
                    if ((epr[index] as sbx200ou).ConnectionID == A_0)
                    {
                        entry = epr[index] as sbx200ou;
                        break;
                    }
                }

                if (entry != null)
                    return entry.FileEntry;
                else
                    return null;
            }
            finally
            {
                log.e();
            }
        }

        
        /// <summary>
        /// Releases the slot for A_0, acting only on the first matching entry. While the list holds
        /// MaxCount entries or fewer, the slot is only marked Vacant; above that, it and its file
        /// entry also go through sbx200jo.a and the slot is removed. With MaxCount 100, a release
        /// from a 101-entry list removes the slot, while a release from a 100-entry list keeps it
        /// for reuse.
        /// </summary>
        public void b(long A_0)
        {
            sbx200ot log = this;

            log.c();
            try
            {
                int index;
                sbx200ou entry;
                sbx200bw fileEntry;

                int last = epr.Count - 1;
                for (index = 0; index <= last; ++index)
                {
                    if ((epr[index] as sbx200ou).ConnectionID == A_0)
                    {
                        (epr[index] as sbx200ou).Vacant = true;

                        if (epr.Count > ept)
                        {
                           
                            if ((epr[index] as sbx200ou).FileEntry != null)
                            {
                                fileEntry = (epr[index] as sbx200ou).FileEntry;
                             
                                object item = fileEntry;
                               
                                sbx200jo.a(ref item);
                                fileEntry = (sbx200bw) (item);
                            }

                            entry = epr[index] as sbx200ou;
                         
                            object obj = entry;
                            
                            sbx200jo.a(ref obj);
                            entry = (sbx200ou) (obj);
                            
                            
                            // The break right after this call ends the loop, so removing an item
                            // does not shift any index the loop would still visit.
                            epr.RemoveAt(index);
                        }
                        break;
                    }
                }
            }
            finally
            {
                log.e();
            }
        }

        
        /// <summary>
        /// Passes every entry and its file entry through sbx200jo.a, whether or not the entry is
        /// vacant, and then empties the list.
        /// </summary>
        public void f()
        {
            sbx200ot log = this;

            log.c();
            try
            {
                int index;
                sbx200ou entry;
                sbx200bw fileEntry;

                int last = epr.Count - 1;
                for (index = 0; index <= last; ++index)
                {

                    if ((epr[index] as sbx200ou).FileEntry != null)
                    {
                        fileEntry = (epr[index] as sbx200ou).FileEntry;
                        
                        object item = fileEntry;
                        
                        sbx200jo.a(ref item);
                        fileEntry = (sbx200bw) (item);
                    }

                    entry = epr[index] as sbx200ou;
                 
                    object obj = entry;
                   
                    sbx200jo.a(ref obj);
                    entry = (sbx200ou) (obj);
                }

                epr.Clear();
            }
            finally
            {
                log.e();
            }
        }

        
        /// <summary>
        /// Read only when a slot is released, so lowering it does not shrink the list at once.
        /// </summary>
        public int MaxCount
        {
            get
            {
                return ept;
            }

            set
            {
                ept = value;
            }
        }
    }


    /// <summary>
    /// One slot of the sbx200ot table; each property just reads or writes its backing field.
    /// </summary>
    internal class sbx200ou
    {
        protected internal sbx200ot epu;
        protected internal long epv;
        protected internal string epw;
        protected internal sbx200bw epx;
        protected internal bool epy;

#region  Public properties
        public sbx200ot Owner
        {
            get
            {
                return epu;
            }

            set
            {
                epu = value;
            }
        }

        public long ConnectionID
        {
            get
            {
                return epv;
            }

            set
            {
                epv = value;
            }
        }

        public string Action
        {
            get
            {
                return epw;
            }

            set
            {
                epw = value;
            }
        }

        public sbx200bw FileEntry
        {
            get
            {
                return epx;
            }

            set
            {
                epx = value;
            }
        }

        public bool Vacant
        {
            get
            {
                return epy;
            }

            set
            {
                epy = value;
            }
        }
#endregion

        public sbx200ou()
        {
        }
    }


    [sbx200jk("KeepAlivePolicyEnum")]
    public class sbx200ow
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;
    }


    [sbx200jk("HTTPVersionEnum")]
    public class sbx200ox
    {

        public const int a = 0;


        public const int b = 1;
    }


    public class sbx200o3
    {
        
        public const int a = 19922944;

        
        public const int b = 19922945;

        
        public const int c = 19922946;
    }


    /// <summary>
    /// Four consecutive values starting at 768.
    /// </summary>
    public class sbx200o4
    {
        
        public const int a = 768;

        
        public const int b = 769;

        
        public const int c = 770;

        
        public const int d = 771;
    }

    public class sbx200o5
    {
        #region  TElHTTPSClient and .Net interop

        /// <summary>
        /// Configures an HTTPS client. It first calls the simple-client overload with an empty
        /// extension string, so no extension tokens are parsed. The HTTP proxy, which that path
        /// skips, is set only when A_2 asks for a proxy of ProxyTypeHttp. In every other case,
        /// including a null A_2, all HTTP proxy fields are reset so no earlier proxy stays active.
        /// </summary>
        public static void a(SBHTTPSClient.TElHTTPSClient A_0, sbx200af A_1, sbx200ae A_2, sbx200ag A_3)
        {
            sbx200m9.a(A_0, A_1, A_2, A_3, "");

            if ((A_2 != null) && A_2.UseProxy && (A_2.ProxyType == sbx200m9.ProxyTypeHttp))
            {
                A_0.UseHTTPProxy = true;
                A_0.HTTPProxyUsername = A_2.Username;
                A_0.HTTPProxyPassword = A_2.Password;
                A_0.HTTPProxyHost = A_2.Address;
                A_0.HTTPProxyPort = A_2.Port;
                A_0.HTTPProxyRequestHeaders.Text = A_2.RequestHeaders;
                A_0.HTTPProxyAuthentication = A_2.AuthenticationValue;
            }
            else
            {
                A_0.UseHTTPProxy = false;
                A_0.HTTPProxyUsername = "";
                A_0.HTTPProxyPassword = "";
                A_0.HTTPProxyHost = "";
                A_0.HTTPProxyPort = 0;
                A_0.HTTPProxyRequestHeaders.Text = "";
                A_0.HTTPProxyAuthentication = 0;
            }
        }

#endregion
    }

    public class sbx200o6
    {
        
        public const int a = 20971521;

        
        public const int b = 20971522;

        
        public const int c = 20971523;

        
        public const int d = 20971524;
    }


    public class sbx200o7
    {
        
        public const int a = 4864;

        
        public const int b = 4865;

        
        public const int c = 4866;

        
        public const int d = 4867;
    }


    /// <summary>
    /// Apart from 0, each value is a single bit: 1, 2, 4 and 8.
    /// </summary>
    [sbx200jk("KMIPObjectType")]
    public class sbx200o8
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 4;

        
        public const int e = 8;
    }


    [sbx200jk("KMIPObjectState")]
    public class sbx200o9
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;

        
        public const int d = 3;

        
        public const int e = 4;

        
        public const int f = 5;

        
        public const int g = 6;
    }


    /// <summary>
    /// Three consecutive values starting at 0.
    /// </summary>
    [sbx200jk("KMIPEncoderType")]
    public class sbx200pa
    {
        
        public const int a = 0;

        
        public const int b = 1;

        
        public const int c = 2;
    }
