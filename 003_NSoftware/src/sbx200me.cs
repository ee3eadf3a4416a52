/*
 * Maps integer codes to and from library enumerations and bit masks, and formats mail addresses,
 * header fields and IMAP search criteria as text. It also strips surrounding quotes or angle
 * brackets, picks a MIME content type for an image part, and builds exception messages that carry
 * error codes. Two methods each run one-time global setup under the library's global lock: one for
 * the MIME modules and one for the PDF modules. The static flags ab and ac record that each setup
 * finished, so later calls return without locking.
 */
using System;

public static class sbx200me {
  public const sbx200re eoa = sbx200re.a;
  public const sbx200re eob = sbx200re.b;
  public const sbx200re eoc = sbx200re.c;
  public const sbx200re eod = sbx200re.d;
  public const sbx200rf eoe = sbx200rf.a;
  public const sbx200rf eog = sbx200rf.b;
  public const sbx200rf eoh = sbx200rf.c;
  public const sbx200rf eoi = sbx200rf.d;

  public const sbx200rg i = sbx200rg.a;
  public const sbx200rg j = sbx200rg.b;
  public const sbx200rg k = sbx200rg.c;
  public const sbx200rg l = sbx200rg.d;

  /// <summary>
  /// q through v are single-bit masks (1, 2, 4, 8, 16, 32) that the two bit-remapping methods below
  /// use as both source and target bits.
  /// </summary>
  internal const int m = 16384;
  internal const int n = 10240;
  internal const int o = 65535;
  internal const Int16 p = 31;
  internal const int q = 1;
  internal const int r = 2;
  internal const int s = 4;
  internal const int t = 8;
  internal const int u = 16;
  internal const int v = 32;

  /// <summary>
  /// y is a format string that takes a field list in {0}, and z is a space-separated field list of
  /// the kind it takes.
  /// </summary>
  internal const string w = "UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]";
  internal const string x = "HEADER";
  internal const string y = "HEADER.FIELDS ({0})";
  internal const string z = "FROM TO DATE SUBJECT X-PRIORITY";
  internal const string aa = "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";

  /// <summary>
  /// Set to true by a() only after the MIME and S/MIME core initializers both return, so a failed
  /// setup leaves it false and a later call retries.
  /// </summary>
  internal static bool ab = false;

  internal const string ad = "https://freetsa.org/tsr";
  internal const string ae = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der";
  internal const string af = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der";
  internal const string ag = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der";
  internal const string ah = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der";
  internal const string ai = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_0.der";
  internal const string aj = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der";
  internal const string ak = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der";
  internal const string al = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_0.der";
  internal const string am = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der";
  internal const string an = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der";

  internal const string ao = "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58";
  internal const string ap = "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8";
  internal const string aq = "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8";
  internal const string ar = "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F";
  internal const string @as = "B3D8A9EF6B475A8CD62F07B3EDB8B0BD974DD15A165EEB197BD987D7591E0FEE";
  internal const string at = "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C";
  internal const string au = "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D";
  internal const string av = "6D1DD552117D1DE402F515F9F77EF9D30B2162995F93A2290C134C9C24387BDF";
  internal const string aw = "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6";
  internal const string ax = "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C";
  internal const string ay = "SHA256";

  internal const string az = "2.16.76.1.7.1.11.1";
  internal const string a0 = "2.16.76.1.7.1.11.1.1";
  internal const string a1 = "2.16.76.1.7.1.12.1";
  internal const string a2 = "2.16.76.1.7.1.12.1.1";
  internal const string a3 = "2.16.76.1.7.1.13.1";
  internal const string a4 = "2.16.76.1.7.1.13.1.1";
  internal const string a5 = "2.16.76.1.7.1.13.1.2";
  internal const string a6 = "2.16.76.1.7.1.14.1";
  internal const string a7 = "2.16.76.1.7.1.14.1.1";
  internal const string a8 = "2.16.76.1.7.1.14.1.2";

  internal const int a9 = 1048576;

  internal const string ba = "SHA256";

  /// <summary>
  /// Set to true by b() only after every PDF security handler is registered; it follows the same
  /// retry-on-failure rule as ab.
  /// </summary>
  internal static bool ac = false;

  internal const string bb = "APOP,USER,DIGEST-MD5,CRAM-MD5,NTLM";
  internal const string bc = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";

  public const int bd = 0;
  public const int be = 1;
  public const int bf = 0;
  public const int bg = 1;
  public const int bh = 2;
  public const int bi = 3;

  internal const bool bj = true;
  internal const bool bk = true;

  internal const string bl = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml";
  internal const string bm = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml";
  internal const string bn = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml";
  internal const string bo = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml";
  internal const string bp = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml";
  internal const string bq = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml";
  internal const string br = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml";
  internal const string bs = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml";
  internal const string bt = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml";
  internal const string bu = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml";

  internal const string bv = "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb";
  internal const string bw = "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9";
  internal const string bx = "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc";
  internal const string by = "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424";
  internal const string bz = "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625";
  internal const string b0 = "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402";
  internal const string b1 = "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e";
  internal const string b2 = "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21";
  internal const string b3 = "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17";
  internal const string b4 = "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0";

  internal const string b5 = "2.16.76.1.7.1.6.2.3";
  internal const string b6 = "2.16.76.1.7.1.6.2.4";
  internal const string b7 = "2.16.76.1.7.1.7.2.3";
  internal const string b8 = "2.16.76.1.7.1.7.2.4";
  internal const string b9 = "2.16.76.1.7.1.8.2.3";
  internal const string ca = "2.16.76.1.7.1.8.2.4";
  internal const string cb = "2.16.76.1.7.1.9.2.3";
  internal const string cc = "2.16.76.1.7.1.9.2.4";
  internal const string cd = "2.16.76.1.7.1.10.2.3";
  internal const string ce = "2.16.76.1.7.1.10.2.4";

  public const string cf = "#auto";

  internal const int cg = -2;
  internal const int ch = -1;

  /// <summary>
  /// Only 1 and 2 have named meanings; 0, negatives and any other value map to acsUnknown.
  /// </summary>
  internal static SBAuthenticode.TSBAuthenticodeStatementType f(int A_0) {
    switch (A_0) {
      case 1:
        return SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual;
      case 2:
        return SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial;
      default:
        return SBAuthenticode.TSBAuthenticodeStatementType.acsUnknown;
    }
  }

  /// <summary>
  /// Only 1 selects the legacy kind, so 0 or any other value gives actTrusted.
  /// </summary>
  internal static SBAuthenticode.TSBAuthenticodeTimestampType e(int A_0) {
    if (A_0 == 1) {
      return SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy;
    }
    return SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted;
  }

  /// <summary>
  /// acvInvalid and acvFileChanged both give 2, so the integer cannot be mapped back to a unique
  /// validity; any unlisted value gives 1.
  /// </summary>
  internal static int a(SBAuthenticode.TSBAuthenticodeValidity A_0) {
    switch (A_0) {
      case SBAuthenticode.TSBAuthenticodeValidity.acvValid:
        return 0;
      case SBAuthenticode.TSBAuthenticodeValidity.acvInvalid:
        return 2;
      case SBAuthenticode.TSBAuthenticodeValidity.acvCorrupted:
        return 4;
      case SBAuthenticode.TSBAuthenticodeValidity.acvNoSigner:
        return 3;
      case SBAuthenticode.TSBAuthenticodeValidity.acvFileChanged:
        return 2;
      default:
        return 1;
    }
  }

  /// <summary>
  /// Moves bits between two layouts: input bit 1 goes to 1, 4 to 2, 16 to 4, 2 to 8, 64 to 16 and 8
  /// to 32; input bit 32 and bits above 64 are dropped. Example: 6 (bits 2 and 4) gives 8 | 2 = 10.
  /// </summary>
  internal static int a(Int16 A_0) {
    int Result = 0;
    if ((A_0 & q) != 0)
      Result = q;
    if ((A_0 & s) != 0)
      Result |= r;
    if ((A_0 & u) != 0)
      Result |= s;
    if ((A_0 & r) != 0)
      Result |= t;
    if ((A_0 & 64) != 0)
      Result |= u;
    if ((A_0 & t) != 0)
      Result |= v;
    return Result;
  }

  /// <summary>
  /// Inverse of the remapping at a(Int16): 1 to 1, 2 to 4, 4 to 16, 8 to 2, 16 to 64 and 32 to 8.
  /// Example: 10 gives 2 | 4 = 6, which round-trips the example above.
  /// </summary>
  internal static Int16 d(int A_0) {
    Int16 Result = 0;
    if ((A_0 & q) != 0)
      Result = (Int16)(Result | (Int16)q);
    if ((A_0 & r) != 0)
      Result = (Int16)(Result | (Int16)s);
    if ((A_0 & s) != 0)
      Result = (Int16)(Result | (Int16)u);
    if ((A_0 & t) != 0)
      Result = (Int16)(Result | (Int16)r);
    if ((A_0 & u) != 0)
      Result = (Int16)(Result | 64);
    if ((A_0 & v) != 0)
      Result = (Int16)(Result | (Int16)t);
    return Result;
  }

  /// <summary>
  /// Returns the plain address when there is no alias, otherwise "\"Alias\" &lt;address&gt;". The
  /// alias is inserted as is, without escaping any quote it contains.
  /// </summary>
  internal static string a(SBMIME.TElMailAddress A_0) {
    if (A_0 == null || (sbx200jo.y(A_0.Alias) && sbx200jo.y(A_0.Address)))
      return sbx200jo.i();
    else if (sbx200jo.y(A_0.Alias))
      return A_0.Address;
    else
      return "\"" + A_0.Alias + "\" <" + A_0.Address + ">";
  }

  /// <summary>
  /// Produces group syntax: the quoted name, a colon, the members joined by ", ", and a closing
  /// semicolon. Example: group Team with members a@x and "Al" &lt;b@y&gt; gives "\"Team\": a@x,
  /// \"Al\" &lt;b@y&gt;;".
  /// </summary>
  internal static string a(SBMIME.TElMailAddressGroup A_0) {
    if (A_0 == null)
      return sbx200jo.i();

    string Result = "\"" + A_0.Name + "\": ";
    string s1 = sbx200jo.i();
    for (int i = 0, loopTo = A_0.AddressesCount - 1; i <= loopTo; i++) {
      string s2 = sbx200me.a(A_0[i]);
      if (!sbx200jo.y(s1))
        s1 += ", ";
      s1 += s2;
    }

    return Result + s1 + ";";
  }

  /// <summary>
  /// Groups come first, then plain addresses, all joined by ", ". An empty list skips both loops.
  /// </summary>
  internal static string a(SBMIME.TElMailAddressList A_0) {
    string Result = sbx200jo.i();
    if (A_0 == null || (A_0.Count == 0 && A_0.GroupsCount == 0))
      return Result;

    for (int i = 0, loopTo = A_0.GroupsCount - 1; i <= loopTo; i++) {
      string s1 = sbx200me.a(A_0.GetGroup(i));
      if (!sbx200jo.y(Result))
        Result += ", ";
      Result += s1;
    }

    for (int i = 0, loopTo1 = A_0.Count - 1; i <= loopTo1; i++) {
      string s1 = sbx200me.a(A_0.GetAddress(i));
      if (!sbx200jo.y(Result))
        Result += ", ";
      Result += s1;
    }

    return Result;
  }

  /// <summary>
  /// Appends each parameter as "; name=value" after the field value, without quoting the value.
  /// Example: value text/plain with charset=utf-8 gives "text/plain; charset=utf-8".
  /// </summary>
  internal static string a(SBMIME.TElMessageHeaderField A_0) {
    string Result = sbx200jo.i();
    if (A_0 == null)
      return Result;

    Result = A_0.Value;
    if (A_0.ParamsCount == 0)
      return Result;

    for (int i = 0, loopTo = A_0.ParamsCount - 1; i <= loopTo; i++) {
      string s1 = A_0.GetParamName(i);
      string s2 = A_0.GetParamValue(i);
      if (!sbx200jo.y(Result))
        Result += "; ";
      Result = Result + s1 + "=" + s2;
    }

    return Result;
  }


  /// <summary>
  /// A_1 bits select flag keywords and A_2 bits select their negations: 1 answered, 2 deleted, 4
  /// draft, 8 flagged, 16 recent (no negation is checked for it), 32 seen. A_0 is extra criteria
  /// text appended at the end. With no flags, the result is A_0 alone, or "ALL" when A_0 gives
  /// nothing. Example: A_1 = 33, A_2 = 2, A_0 = "FROM x" gives "ANSWERED SEEN UNDELETED FROM x".
  /// </summary>
  internal static string a(string A_0, int A_1, int A_2) {
    string criteria = sbx200jo.i();
    string s1 = sbx200jo.i();
    if ((A_1 & 1) != 0) {
      criteria = "ANSWERED";
      s1 = " ";
    }

    if ((A_1 & 2) != 0) {
      criteria = criteria + s1 + "DELETED";
      s1 = " ";
    }

    if ((A_1 & 4) != 0) {
      criteria = criteria + s1 + "DRAFT";
      s1 = " ";
    }

    if ((A_1 & 8) != 0) {
      criteria = criteria + s1 + "FLAGGED";
      s1 = " ";
    }

    if ((A_1 & 16) != 0) {
      criteria = criteria + s1 + "RECENT";
      s1 = " ";
    }

    if ((A_1 & 32) != 0) {
      criteria = criteria + s1 + "SEEN";
      s1 = " ";
    }

    if ((A_2 & 1) != 0) {
      criteria = criteria + s1 + "UNANSWERED";
      s1 = " ";
    }

    if ((A_2 & 2) != 0) {
      criteria = criteria + s1 + "UNDELETED";
      s1 = " ";
    }

    if ((A_2 & 4) != 0) {
      criteria = criteria + s1 + "UNDRAFT";
      s1 = " ";
    }

    if ((A_2 & 8) != 0) {
      criteria = criteria + s1 + "UNFLAGGED";
      s1 = " ";
    }

    if ((A_2 & 32) != 0) {
      criteria = criteria + s1 + "UNSEEN";
      s1 = " ";
    }

    if (sbx200jo.y(criteria)) {
      if (sbx200jo.y(A_0))
        criteria = "ALL";
      else
        criteria = A_0;
    }
    else if (!sbx200jo.y(A_0))
      criteria = criteria + " " + A_0;

    return criteria;
  }

  /// <summary>
  /// Case-insensitive membership test that stops at the first match; a null or empty array gives
  /// false.
  /// </summary>
  internal static bool a(string[] A_0, string A_1) {
    bool Result = false;
    if ((A_0 == null ? 0 : A_0.Length) == 0)
      return Result;

    if (A_0 != null) {
      for (int i = 0; i < A_0.Length; i++) {
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(A_0[i], A_1)) {
          Result = true;
          return Result;
        }
      }
    }

    return Result;
  }

  /// <summary>
  /// Returns the text between the positions found for "(" and ")", or "" when either lookup fails
  /// the bound check. Any exception during extraction also yields "".
  /// </summary>
  internal static string h(string A_0) {
    try {
      int Result = sbx200jo.a(A_0, "(");
      int j = sbx200jo.a(A_0, ")");
      if ((Result >= sbx200jo.k()) && (j >= sbx200jo.k()))
        return sbx200jo.a(A_0, Result + 1, j - Result - 1);
      else
        return "";
    }
    catch (Exception) {
      return "";
    }
  }


  /// <summary>
  /// True when every bit of A_0 is also set in A_1, so A_0 = 0 is always true. Example: (5, 7)
  /// gives true and (5, 6) gives false. The methods at b(int, int) and a(int, int) compute the same
  /// test.
  /// </summary>
  internal static bool c(int A_0, int A_1) {
    return (A_0 & A_1) == A_0;
  }


  /// <summary>
  /// Sets the A_1 bits of Included when A_2 is true and clears them when it is false, leaving other
  /// bits unchanged.
  /// </summary>
  internal static void a(SBX509Ext.TElCertificateExtensions A_0, int A_1, bool A_2) {
    if (A_2)
      A_0.Included = A_0.Included | A_1;
    else
      A_0.Included = A_0.Included & ~A_1;
  }

  internal static bool b(int A_0, int A_1) {
    return (A_0 & A_1) == A_0;
  }

  internal static bool a(int A_0, int A_1) {
    return (A_0 & A_1) == A_0;
  }
  /// <summary>
  /// Double-checked setup. The first test avoids the lock once setup is done; the second test
  /// inside the lock stops a thread that waited from initializing twice.
  /// </summary>
  internal static void b() {
    if (sbx200me.ac)
      return;

    SBUtils.__Global.AcquireGlobalLock();
    try {
      if (sbx200me.ac)
        return;

      SBPDF.__Global.Initialize();
      SBPDFSecurity.__Global.Initialize();
      SBPAdES.__Global.Initialize();
      // Removes the three handlers first, ignoring any exception such as one from a handler not
      // yet registered, so the registrations below do not add duplicates.
      try {
        SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.Instance);
        SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.Instance);
        SBPDF.__Global.UnregisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance);
      }
      catch (Exception) {
      }
      // The advanced public-key handler is registered before the password and plain public-key
      // handlers; this order is fixed here on every run.
      SBPDF.__Global.RegisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance);
      SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.Instance);
      SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.Instance);
      // Set last so that an exception from any initializer or registration leaves the flag false
      // and the whole sequence runs again on the next call.
      sbx200me.ac = true;
    }
    finally {
      SBUtils.__Global.ReleaseGlobalLock();
    }
  }

  /// <summary>
  /// Parses an indexed property name "name[index]". It needs both brackets with "]" after "[", A_3
  /// takes the name with the bracketed part removed from the "[" position, and A_2 takes the parsed
  /// index. A malformed name, an unparsable index, or an index not below the count A_1 is reported
  /// through sbx200jo.b with code 1048580.
  /// </summary>
  internal static void a(string A_0, int A_1, ref int A_2, ref string A_3) {
    int Result = SBStrUtils.__Global.StringIndexOf(A_0, '[');
    int j = SBStrUtils.__Global.StringIndexOf(A_0, ']');
    if ((Result >= 0) && !(j < 0) && (j > Result)) {
      A_3 = SBStrUtils.__Global.StringRemove(A_0, Result);
      try {
        A_2 = sbx200jo.i(SBStrUtils.__Global.StringSubstring(A_0, Result + 1, j - Result - 1));
      }
      catch (Exception) {
        sbx200jo.b(1048580, "Invalid property name");
      }
      if (A_2 >= A_1) {
        sbx200jo.b(1048580, "Property index out of bound");
      }
    }
    else {
      sbx200jo.b(1048580, "Invalid property name");
    }
  }

  /// <summary>
  /// Same double-checked lock pattern as b(), here for MIME and S/MIME core setup guarded by ab.
  /// </summary>
  internal static void a() {
    if (sbx200me.ab)
      return;

    SBUtils.__Global.AcquireGlobalLock();
    try {
      if (sbx200me.ab)
        return;

      SBMIME.__Global.Initialize();
      SBSMIMECore.__Global.Initialize();
      sbx200me.ab = true;
    }
    finally {
      SBUtils.__Global.ReleaseGlobalLock();
    }
  }

  /// <summary>
  /// Path.GetExtension gives ".jpg" for "logo.jpg", and the leading dot is then removed to give
  /// "jpg"; a name without an extension gives an empty extension.
  /// </summary>
  internal static string g(string A_0) {
    string Result = System.IO.Path.GetExtension(A_0);
    if (SBStrUtils.__Global.StringStartsWith(Result, "."))
      Result = sbx200jo.a(Result, sbx200jo.k() + 1);
    return Result;
  }

  /// <summary>
  /// Codes 1 to 3 choose explicit encodings; 0 and every other value fall back to heAutoDetect.
  /// </summary>
  internal static SBMIME.TElHeaderEncoding c(int A_0) {
    switch (A_0) {
      case 1:
        return SBMIME.TElHeaderEncoding.he8bit;
      case 2:
        return SBMIME.TElHeaderEncoding.heBase64;
      case 3:
        return SBMIME.TElHeaderEncoding.heQuotedPrintable;
      default:
        return SBMIME.TElHeaderEncoding.heAutoDetect;
    }
  }

  /// <summary>
  /// Uses the same codes as c(int) but returns transfer-encoding names; other codes return
  /// sbx200jo.i().
  /// </summary>
  internal static string b(int A_0) {
    switch (A_0) {
      case 1:
        return "8bit";
      case 2:
        return "base64";
      case 3:
        return "quoted-printable";
      default:
        return sbx200jo.i();
    }
  }

  /// <summary>
  /// Integer priority 0 to 4, where 2 and any out-of-range value give mpNormal. The reverse mapping
  /// at a(TElMIMEMessagePriority) returns 2 for mpNormal, so for example 7 round-trips to 2.
  /// </summary>
  internal static SBMIME.TElMIMEMessagePriority a(int A_0) {
    switch (A_0) {
      case 0:
        return SBMIME.TElMIMEMessagePriority.mpLowest;
      case 1:
        return SBMIME.TElMIMEMessagePriority.mpLow;
      case 3:
        return SBMIME.TElMIMEMessagePriority.mpHigh;
      case 4:
        return SBMIME.TElMIMEMessagePriority.mpHighest;
      default:
        return SBMIME.TElMIMEMessagePriority.mpNormal;
    }
  }

  /// <summary>
  /// Requires at least two characters, so a lone quote never qualifies but two quotes with nothing
  /// between them do; then both end characters must be double quotes.
  /// </summary>
  internal static bool f(string A_0) {
    bool Result = false;
    int nSize = A_0?.Length ?? 0;
    if (nSize < 2)
      return Result;
    if (A_0[sbx200jo.k()] != '\"')
      return Result;
    if (A_0[nSize - sbx200jo.j()] != '\"')
      return Result;
    Result = true;
    return Result;
  }

  /// <summary>
  /// Same test as f() but for angle brackets; null gives length 0 and so false.
  /// </summary>
  internal static bool e(string A_0) {
    bool Result = false;
    int nSize = A_0?.Length ?? 0;
    if (nSize < 2)
      return Result;
    if (A_0[sbx200jo.k()] != '<')
      return Result;
    if (A_0[nSize - sbx200jo.j()] != '>')
      return Result;
    Result = true;
    return Result;
  }

  internal static int a(SBMIME.TElMIMEMessagePriority A_0) {
    switch (A_0) {
      case SBMIME.TElMIMEMessagePriority.mpLowest:
        return 0;
      case SBMIME.TElMIMEMessagePriority.mpLow:
        return 1;
      case SBMIME.TElMIMEMessagePriority.mpHigh:
        return 3;
      case SBMIME.TElMIMEMessagePriority.mpHighest:
        return 4;
      default:
        return 2;
    }
  }

  /// <summary>
  /// Returns the input unchanged, including null or a one-character string, unless both end quotes
  /// are present. In that case it takes nSize - 2 characters and drops one at each end, so "\"ab\""
  /// gives "ab".
  /// </summary>
  internal static string d(string A_0) {
    int nSize = A_0?.Length ?? 0;
    if (nSize < 2)
      return A_0;

    if ((A_0[sbx200jo.k()] != '\"') ||
        (A_0[nSize - sbx200jo.j()] != '\"'))
      return A_0;

    return sbx200jo.a(A_0, sbx200jo.k() + 1, nSize - 2);
  }

  /// <summary>
  /// Same as d() but strips a surrounding pair of angle brackets.
  /// </summary>
  internal static string c(string A_0) {
    int nSize = A_0?.Length ?? 0;
    if (nSize < 2)
      return A_0;

    if ((A_0[sbx200jo.k()] != '<') ||
        (A_0[nSize - sbx200jo.j()] != '>'))
      return A_0;

    return sbx200jo.a(A_0, sbx200jo.k() + 1, nSize - 2);
  }

  /// <summary>
  /// Parses an RFC 822 date into universal time and formats it with sbx200jo.d; text that does not
  /// parse gives sbx200jo.i() instead of throwing.
  /// </summary>
  internal static string b(string A_0) {
    DateTime Value = SBUtils.__Global.EmptyDateTime();
    string Result;
    if (SBUtils.__Global.RFC822TimeStringToUniversalTime(A_0, ref Value))
      Result = sbx200jo.d(Value);
    else
      Result = sbx200jo.i();
    return Result;
  }

  /// <summary>
  /// With a subtype set, the content type is used with "image" as the default. With no subtype, a
  /// content type is set alone unless it is image and a file name exists. Otherwise the type comes
  /// from the file extension: none gives application/octet-stream, "jpg" becomes "jpeg", and any
  /// other extension gives image/&lt;ext&gt;. Example: no type, no subtype and file name logo.png
  /// give image/png.
  /// </summary>
  internal static void a(sbx200id A_0, SBMIME.TElMessagePart A_1) {
    if (!sbx200jo.y(A_0.ContentSubtype)) {
      if (sbx200jo.y(A_0.ContentType))
        A_1.SetContentType("image", false);
      else
        A_1.SetContentType(A_0.ContentType, false);

      A_1.SetContentSubtype(A_0.ContentSubtype, false);
    }
    else {
      if (!sbx200jo.y(A_0.ContentType) && (!SBStrUtils.__Global.StringEquals(A_0.ContentType, "image", true) || sbx200jo.y(A_0.Filename))) {
        A_1.SetContentType(A_0.ContentType, false);
        return;
      }

      string s = sbx200me.g(A_0.Filename);
      if (sbx200jo.y(s)) {
        A_1.SetContentType("application", false);
        A_1.SetContentSubtype("octet-stream", false);
      }
      else {
        if (SBStrUtils.__Global.StringEquals(s, "jpg"))
          s = "jpeg";
        A_1.SetContentType("image", false);
        A_1.SetContentSubtype(s, false);
      }
    }
  }

  internal static bool a(string A_0) {
    // The loop bound 11 matches the twelve entries here; adding a name requires raising it.
    string[] destArray = new string[] { "Comments", "Date", "Disposition-Notification-To", "In-Reply-To", "Keywords", "Message-ID", "References", "Return-Path", "Return-Receipt-To", "Subject", "X-Mailer", "X-Priority" };
    bool Result = true;
    for (int i = 0; i <= 11; i++) {
      if (SBStrUtils.__Global.StringEquals(A_0, destArray[i], true)) {
        return Result;
      }
    }

    Result = false;
    return Result;
  }

  /// <summary>
  /// Takes the code from sbx200n through its a() method or from ESecureBlackboxError.ErrorCode; any
  /// other exception gives 0.
  /// </summary>
  internal static int c(Exception A_0) {
    return A_0 is sbx200n ? ((sbx200n)A_0).a() : A_0 is SBBaseClasses.ESecureBlackboxError ? ((SBBaseClasses.ESecureBlackboxError)A_0).ErrorCode : 0;
  }

  /// <summary>
  /// A null exception gives sbx200jo.i() instead of a type name.
  /// </summary>
  internal static string b(Exception A_0) => A_0?.GetType().FullName ?? sbx200jo.i();

  internal static string a(Exception A_0) => "[" + sbx200me.b(A_0) + "] " + A_0.Message;

  /// <summary>
  /// Adds the error code twice, once from sbx200jo.a(code) and once after "0x" from
  /// sbx200jo.a(code, 5); the message builder below passes 8 in the same position.
  /// </summary>
  internal static string a(SBBaseClasses.ESecureBlackboxError A_0) => "[" + sbx200me.b(A_0) + "] " + A_0.Message + " (" + sbx200jo.a(A_0.ErrorCode) + "/0x" + sbx200jo.a(A_0.ErrorCode, 5) + ")";

  /// <summary>
  /// The code is appended only when it is nonzero. When an exception is given, its text follows on
  /// a new line, or stands alone if the message is empty. Library errors use the form that includes
  /// their own error code.
  /// </summary>
  internal static string a(int A_0, string A_1, Exception A_2) {
    string Result;
    if (A_0 == 0)
      Result = A_1;
    else
      Result = A_1 + " (" + sbx200jo.a(A_0) + "/0x" + sbx200jo.a(A_0, 8) + ")";

    if (A_2 == null)
      return Result;

    if (!sbx200jo.y(Result))
      Result += "\r\n";

    if (A_2 is SBBaseClasses.ESecureBlackboxError)
      Result += sbx200me.a((SBBaseClasses.ESecureBlackboxError)A_2);
    else
      Result += sbx200me.a(A_2);

    return Result;
  }
}
