using System;

#pragma warning disable 0219

/// <summary>
///   Stores SAML authz decision query.
/// </summary>
public class sbx200fi : sbx200hl {

  /* Private variables */
  protected internal string cyb;
  protected internal string cyc;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fi();
    return Result;
  }

  public override void j(sbx200hl A_0) {
    // The source must be of this same type, because its fields are read through casts below.
    if (!(A_0 is sbx200fi)) {
      sbx200jo.c();
    }

    // Only the two text values are copied. Actions keep their line form, so the copy round-trips
    // through b() in the same way.
    cyb = (A_0 as sbx200fi).Actions;
    cyc = (A_0 as sbx200fi).Resource;
  }

  /// <summary>
  ///   Loads object values from the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The authorization decision query to read from.</param>
  public void a(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement A_0) {
    // The element type is checked before its Resource and actions are read.
    if (!(A_0 is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)) {
      sbx200jo.c();
    }

    /* Reset */
    cyb = "";
    // Resource is taken over as is, while the actions text is rebuilt from scratch, so nothing
    // from an earlier load is kept.
    cyc = A_0.Resource;

    /* Copy actions */
    int I;
    SBXMLSAMLCore.TElSAMLActionElement Act;
    // The loop runs once per action, for indexes 0 to ActionCount - 1. When ActionCount is zero, I
    // <= i1 fails and the actions text stays empty.
    int i1 = A_0.ActionCount - 1;
    I = 0;
    if (I <= i1){
      i1++;
      do {
        Act = A_0[I];
        // Each action becomes one line of the form "Namespace=<ns>;Value=<value>" ending in CRLF.
        // Two actions with namespaces n1 and n2 and values read and write give
        // "Namespace=n1;Value=read\r\nNamespace=n2;Value=write\r\n". b() parses this same format
        // back.
        cyb = cyb + "Namespace=" + Act._Namespace + ";Value=" + Act.Value + "\r\n";
        I++;
      }while (I != i1);
    }
  }

  /// <summary>
  ///   Converts object values to the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The TElSAMLMessage structure to fill.</param>
  public void b(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement A_0) {
    A_0.Resource = cyc;

    int I;
    int J;

    // Actions are split into lines by sbx200ss.b. A null result adds no actions, and the Resource
    // written above still stands.
    string[] strList = sbx200ss.b(cyb);
    if (strList != null) {
      for (I = 0; I < strList.Length; I++) {
        // The action is added before its line is parsed, so the catch block below must remove it
        // on any failure. Otherwise a half-filled action would remain in the query. Actions added
        // for earlier lines stay in place.
        J = A_0.AddAction();
        try {
          // Each line must hold exactly two ';'-separated parts. "Namespace=n1" alone, or a line
          // with a third part, is rejected.
          string[] strList1 = sbx200jo.a(strList[I], ';', true);
          if (strList1 == null || strList1.Length != 2) {
            throw new sbx200n(1048580, "Invalid value");
          }

          // Each part must be exactly one key and one value joined by '='. The key is compared in
          // lower case, so "NAMESPACE=n1" and "namespace=n1" are both accepted.
          string[] sub = sbx200jo.a(strList1[0], '=', true);
          if (sub == null || sub.Length != 2) {
            throw new sbx200n(1048580, "Invalid value");
          }

          if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(sub[0]))) {
            A_0[J]._Namespace = sub[1];
          }
          else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(sub[0]))) {
            A_0[J].Value = sub[1];
          }
          else {
            throw new sbx200n(1048580, "Invalid value");
          }

          // The second part goes through the same key check as the first, so the two keys may come
          // in either order. If both parts use the same key, the second value overwrites the first
          // and the other field is left unset.
          sub = sbx200jo.a(strList1[1], '=', true);
          if (sub == null || sub.Length != 2) {
            throw new sbx200n(1048580, "Invalid value");
          }

          if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(sub[0]))) {
            A_0[J]._Namespace = sub[1];
          }
          else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(sub[0]))) {
            A_0[J].Value = sub[1];
          }
          else {
            throw new sbx200n(1048580, "Invalid value");
          }
        }
        catch (Exception) {
          // The partly filled action is removed, and the exception is then rethrown unchanged so
          // the caller still sees the original error.
          A_0.RemoveAction(J);
          throw;
        }
      }
    }
  }

  /// <summary>
  ///   Gets list of actions to be served in the authorization decision query.
  /// </summary>
  public string c() {
    string Result = cyb;
    return Result;
  }

  /// <summary>
  ///   Sets list of actions to be served in the authorization decision query.
  /// </summary>
  /// <param name="A_0">The new Actions property value.</param>
  public void a(string A_0) {
    cyb = A_0;
  }

  /// <summary>
  ///   Gets resource that the authorization decision is requested for.
  /// </summary>
  public string e() {
    string Result = cyc;
    return Result;
  }

  /// <summary>
  ///   Sets resource that the authorization decision is requested for.
  /// </summary>
  /// <param name="A_0">The new Resource property value.</param>
  public void b(string A_0) {
    cyc = A_0;
  }
  /* [Constructor] */
  public sbx200fi() {
    cyb = "";
    cyc = "";
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   List of actions to be served in the authorization decision query.
  /// </summary>
  public string Actions {
    get {
      sbx200fi that = this;
      return that.c();
    }
    set {
      sbx200fi that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   Resource that the authorization decision is requested for.
  /// </summary>
  public string Resource {
    get {
      sbx200fi that = this;
      return that.e();
    }
    set {
      sbx200fi that = this;
      that.b(value);
    }
  }

}
/// <summary>
///   Stores SAML logout request.
/// </summary>
public class sbx200fj : sbx200hl {

  /* Private variables */
  protected internal sbx200s5 cyd;
  protected internal string cye;
  protected internal string cyf;
  protected internal string cyg;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fj();
    return Result;
  }

  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fj)) {
      sbx200jo.c();
    }

    // The name ID is copied into this object's own cyd through j(), so the two objects do not
    // share one name ID instance.
    cyd.j(((sbx200fj)(A_0 as sbx200fj)).cyd);
    cye = (A_0 as sbx200fj).SessionIndexes;
    cyf = (A_0 as sbx200fj).Reason;
    cyg = (A_0 as sbx200fj).NotOnOrAfter;
  }

  /// <summary>
  ///   Loads object values from the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The logout request structure to read from.</param>
  public void a(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // The element type is checked before its name ID and session indexes are read.
    if (!(A_0 is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)) {
      sbx200jo.c();
    }

    // The name ID is loaded through the given security handler, which is passed along with the
    // element.
    cyd.a(A_0.NameID, A_1);

    cye = "";

    cyf = A_0.Reason;
    // NotOnOrAfter is stored as text. w() in b() converts it back when the element is filled.
    cyg = sbx200jo.d(A_0.NotOnOrAfter);

    int I;
    int i1 = A_0.SessionIndexes.Count - 1;
    I = 0;
    if (I <= i1){
      i1++;
      do {
        // Session indexes are kept as CRLF-terminated lines, one per index. This is the same line
        // form that b() splits with sbx200ss.b.
        cye = cye + A_0.SessionIndexes[I] + "\r\n";
        I++;
      }while (I != i1);
    }
  }

  /// <summary>
  ///   Converts object values to the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The TElSAMLMessage structure to fill.</param>
  public void b(SBXMLSAMLProtocol.TElSAMLLogoutRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // The NameID element is only touched when cyd.m() is false. If one already exists it is
    // reused, and it is created only when absent.
    if (!cyd.m()) {
      if (A_0.NameID == null) {
        A_0.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
      }

      cyd.b(A_0.NameID, A_1);
    }

    A_0.Reason = cyf;
    A_0.NotOnOrAfter = sbx200jo.w(cyg);

    string[] strList = sbx200ss.b(cye);
    // The existing session indexes are cleared first, so the element ends up with exactly the
    // lines in SessionIndexes. An empty or null split leaves it with none.
    A_0.SessionIndexes.Clear();
    if (strList != null) {
      for (int I = 0; I < strList.Length; I++) {
        A_0.SessionIndexes.Add(strList[I]);
      }
    }
  }

  /// <summary>
  ///   Returns the name ID that the logout request is issued for.
  /// </summary>
  public string c() {
    string Result = cyd.ToString();
    return Result;
  }

  /// <summary>
  ///   Sets the name ID that the logout request is issued for.
  /// </summary>
  /// <param name="A_0">The new NameID property value.</param>
  public void a(string A_0) {
    // Setting the name ID passes the text to sbx200fa.ot.cwu.a, which fills the existing cyd
    // object instead of replacing it.
    sbx200fa.ot.cwu.a(A_0, cyd);
  }

  /// <summary>
  ///   Gets list of the session indexes to be logged out.
  /// </summary>
  public string e() {
    string Result = cye;
    return Result;
  }

  /// <summary>
  ///   Sets list of the session indexes to be logged out.
  /// </summary>
  /// <param name="A_0">The new SessionIndexes property value.</param>
  public void b(string A_0) {
    cye = A_0;
  }

  /// <summary>
  ///   Gets the reason for this logout request.
  /// </summary>
  public string f() {
    string Result = cyf;
    return Result;
  }

  /// <summary>
  ///   Sets the reason for this logout request.
  /// </summary>
  /// <param name="A_0">The new Reason property value.</param>
  public void c(string A_0) {
    cyf = A_0;
  }

  /// <summary>
  ///   Gets the time instant this logout request is valid up to.
  /// </summary>
  public string g() {
    string Result = cyg;
    return Result;
  }

  /// <summary>
  ///   Sets the time instant this logout request is valid up to.
  /// </summary>
  /// <param name="A_0">The new NotOnOrAfter property value.</param>
  public void d(string A_0) {
    cyg = A_0;
  }
  /* [Constructor] */
  public sbx200fj() {
    cyd = new sbx200s5();
    cye = "";
    cyf = "";
    cyg = "";
  }

  /* Deconstruction */
  public override void cj() {
    // cyd is passed by reference as an object to sbx200jo.a, and whatever comes back is cast and
    // stored in cyd again.
    object item = cyd;
    sbx200jo.a(ref item);
    cyd = ((sbx200s5)item);

    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   Returns the name ID that the logout request is issued for.
  /// </summary>
  public string NameID {
    get {
      sbx200fj that = this;
      return that.c();
    }
    set {
      sbx200fj that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   List of the session indexes to be logged out.
  /// </summary>
  public string SessionIndexes {
    get {
      sbx200fj that = this;
      return that.e();
    }
    set {
      sbx200fj that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   The reason for this logout request.
  /// </summary>
  public string Reason {
    get {
      sbx200fj that = this;
      return that.f();
    }
    set {
      sbx200fj that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   The time instant this logout request is valid up to.
  /// </summary>
  public string NotOnOrAfter {
    get {
      sbx200fj that = this;
      return that.g();
    }
    set {
      sbx200fj that = this;
      that.d(value);
    }
  }

}
/// <summary>
///   Stores SAML manage name ID request.
/// </summary>
public class sbx200fk : sbx200hl {

  /* Private variables */
  protected internal string cyh;
  protected internal sbx200s5 cyi;
  protected internal string cyj;
  protected internal string cyk;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fk();
    return Result;
  }

  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fk)) {
      sbx200jo.c();
    }

    // The name ID is copied through j() into this object's own instance, and the strings are
    // copied after it.
    cyi.j(((sbx200fk)(A_0 as sbx200fk)).cyi);
    cyh = (A_0 as sbx200fk).NewID;
    cyj = (A_0 as sbx200fk).NewEncryptedID;
    cyk = (A_0 as sbx200fk).Terminate;
  }

  /// <summary>
  ///   Loads object values from the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The manage name ID request structure to read from.</param>
  public void a(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // The element type is checked before the name ID and the optional children are read.
    if (!(A_0 is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)) {
      sbx200jo.c();
    }

    cyi.a(A_0.NameID, A_1);

    cyh = A_0.NewID;
    // NewEncryptedID and Terminate are only read when present in the element. When they are
    // absent, the values already held in this object are kept.
    if (A_0.NewEncryptedID != null) {
      cyj = A_0.NewEncryptedID.TextValue;
    }

    if (A_0.Terminate != null) {
      cyk = A_0.Terminate.TextValue;
    }
  }

  /// <summary>
  ///   Converts object values to the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The TElSAMLMessage structure to fill.</param>
  public void b(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // A new NameID element is always created here, so any name ID already in the request is
    // replaced.
    A_0.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
    cyi.b(A_0.NameID, A_1);

    // Only one of NewID, NewEncryptedID and Terminate is written, in that priority order. When
    // NewID is non-empty, the other two are ignored even if they are also set.
    if (cyh != null && cyh.Length > 0) {
      A_0.NewID = cyh;
    }
    else if (cyj != null && cyj.Length > 0) {
      A_0.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
      A_0.NewEncryptedID.TextValue = cyj;
    }
    else if (cyk != null && cyk.Length > 0) {
      A_0.Terminate = new SBXMLSAMLCore.TElSAMLElement();
      A_0.Terminate.TextValue = cyk;
    }
    else {
      // A request with all three of NewID, NewEncryptedID and Terminate null or empty is refused.
      // This happens after NameID has already been written to the element.
      throw new sbx200n(1048580, "Invalid value");
    }
  }

  /// <summary>
  ///   Gets the new name ID to be set to subject.
  /// </summary>
  public string c() {
    string Result = cyh;
    return Result;
  }

  /// <summary>
  ///   Sets the new name ID to be set to subject.
  /// </summary>
  /// <param name="A_0">The new NewID property value.</param>
  public void a(string A_0) {
    cyh = A_0;
  }

  /// <summary>
  ///   Returns the name ID that the request is issued for.
  /// </summary>
  public string e() {
    string Result = cyi.ToString();
    return Result;
  }

  /// <summary>
  ///   Sets the name ID that the request is issued for.
  /// </summary>
  /// <param name="A_0">The new NameID property value.</param>
  public void b(string A_0) {
    sbx200fa.ot.cwu.a(A_0, cyi);
  }

  /// <summary>
  ///   Gets new encrypted name ID to be set to subject.
  /// </summary>
  public string f() {
    string Result = cyj;
    return Result;
  }

  /// <summary>
  ///   Sets new encrypted name ID to be set to subject.
  /// </summary>
  /// <param name="A_0">The new NewEncryptedID property value.</param>
  public void c(string A_0) {
    cyj = A_0;
  }

  /// <summary>
  ///   Gets terminate element of the request.
  /// </summary>
  public string g() {
    string Result = cyk;
    return Result;
  }

  /// <summary>
  ///   Sets terminate element of the request.
  /// </summary>
  /// <param name="A_0">The new Terminate property value.</param>
  public void d(string A_0) {
    cyk = A_0;
  }
  /* [Constructor] */
  public sbx200fk() {
    cyi = new sbx200s5();

    cyh = "";
    cyj = "";
    cyk = "";
  }

  /* Deconstruction */
  public override void cj() {
    // cyi goes through sbx200jo.a by reference, and the result is stored back in cyi before the
    // base cleanup runs.
    object item = cyi;
    sbx200jo.a(ref item);
    cyi = ((sbx200s5)item);

    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   New name ID to be set to subject.
  /// </summary>
  public string NewID {
    get {
      sbx200fk that = this;
      return that.c();
    }
    set {
      sbx200fk that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   The name ID that the request is issued for.
  /// </summary>
  public string NameID {
    get {
      sbx200fk that = this;
      return that.e();
    }
    set {
      sbx200fk that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   New encrypted name ID to be set to subject.
  /// </summary>
  public string NewEncryptedID {
    get {
      sbx200fk that = this;
      return that.f();
    }
    set {
      sbx200fk that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   Terminate element of the request.
  /// </summary>
  public string Terminate {
    get {
      sbx200fk that = this;
      return that.g();
    }
    set {
      sbx200fk that = this;
      that.d(value);
    }
  }

}
/// <summary>
///   Stores SAML name ID mapping request.
/// </summary>
public class sbx200fl : sbx200hl {

  /* Private variables */
  protected internal string cyl;
  protected internal string cym;
  protected internal bool cyn;
  protected internal bool cyo;
  protected internal sbx200s5 cyp;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fl();
    return Result;
  }

  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fl)) {
      sbx200jo.c();
    }

    // The name ID is copied through j() first, and then the four name ID policy values are copied
    // from the source.
    cyp.j(((sbx200fl)(A_0 as sbx200fl)).cyp);
    cyl = (A_0 as sbx200fl).NameIDPolicyFormat;
    cym = (A_0 as sbx200fl).NameIDPolicySPNameQualifier;
    cyn = (A_0 as sbx200fl).NameIDPolicyUseAllowCreate;
    cyo = (A_0 as sbx200fl).NameIDPolicyAllowCreate;
  }

  /// <summary>
  ///   Loads object values from the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The name ID mapping request to read from.</param>
  public void a(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // The element type is checked before the name ID and the policy are read.
    if (!(A_0 is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)) {
      sbx200jo.c();
    }

    cyp.a(A_0.NameID, A_1);

    // NameIDPolicy is read without a null check, so the element must carry a NameIDPolicy when it
    // is loaded.
    cyl = A_0.NameIDPolicy.Format;
    cyo = A_0.NameIDPolicy.AllowCreate;
    cyn = A_0.NameIDPolicy.UseAllowCreate;
    cym = A_0.NameIDPolicy.SPNameQualifier;
  }

  /// <summary>
  ///   Converts object values to the TElSAMLMessage structures.
  /// </summary>
  /// <param name="A_0">The TElSAMLMessage structure to fill.</param>
  public void b(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1) {
    // Both NameID and NameIDPolicy are replaced with new elements, so nothing from the request's
    // earlier contents survives.
    A_0.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
    cyp.b(A_0.NameID, A_1);

    A_0.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
    A_0.NameIDPolicy.Format = cyl;
    A_0.NameIDPolicy.AllowCreate = cyo;
    // UseAllowCreate is written alongside AllowCreate. AllowCreate is stored even when
    // UseAllowCreate is false.
    A_0.NameIDPolicy.UseAllowCreate = cyn;
    A_0.NameIDPolicy.SPNameQualifier = cym;
  }

  /// <summary>
  ///   Gets format of the name ID policy.
  /// </summary>
  public string c() {
    string Result = cyl;
    return Result;
  }

  /// <summary>
  ///   Sets format of the name ID policy.
  /// </summary>
  /// <param name="A_0">The new NameIDPolicyFormat property value.</param>
  public void a(string A_0) {
    cyl = A_0;
  }

  /// <summary>
  ///   Returns the name ID that the mapping request is issued for.
  /// </summary>
  public string e() {
    string Result = cyp.ToString();
    return Result;
  }

  /// <summary>
  ///   Sets the name ID of the request.
  /// </summary>
  /// <param name="A_0">The new NameID property value.</param>
  public void b(string A_0) {
    sbx200fa.ot.cwu.a(A_0, cyp);
  }

  /// <summary>
  ///   Gets SP name qualifier portion of the name ID policy.
  /// </summary>
  public string f() {
    string Result = cym;
    return Result;
  }

  /// <summary>
  ///   Sets SP name qualifier portion of the name ID policy.
  /// </summary>
  /// <param name="A_0">The new NameIDPolicySPNameQualifier property value.</param>
  public void c(string A_0) {
    cym = A_0;
  }

  /// <summary>
  ///   Gets whether the allow create portion of the name ID policy is used.
  /// </summary>
  public bool g() {
    bool Result = cyn;
    return Result;
  }

  /// <summary>
  ///   Sets whether the allow create portion of the name ID policy is used.
  /// </summary>
  /// <param name="A_0">The new NameIDPolicyUseAllowCreate property value.</param>
  public void a(bool A_0) {
    cyn = A_0;
  }

  /// <summary>
  ///   Gets allow create portion of the name ID policy.
  /// </summary>
  public bool h() {
    bool Result = cyo;
    return Result;
  }

  /// <summary>
  ///   Sets allow create portion of the name ID policy.
  /// </summary>
  /// <param name="A_0">The new NameIDPolicyAllowCreate property value.</param>
  public void b(bool A_0) {
    cyo = A_0;
  }
  /* [Constructor] */
  public sbx200fl() {
    cyp = new sbx200s5();

    cyl = "";
    cym = "";
    cyn = false;
    cyo = false;
  }

  /* Deconstruction */
  public override void cj() {
    // cyp is passed through sbx200jo.a by reference and stored back before base.cj() runs.
    object item = cyp;
    sbx200jo.a(ref item);
    cyp = ((sbx200s5)item);

    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   Format of the name ID policy.
  /// </summary>
  public string NameIDPolicyFormat {
    get {
      sbx200fl that = this;
      return that.c();
    }
    set {
      sbx200fl that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   The name ID that the mapping request is issued for.
  /// </summary>
  public string NameID {
    get {
      sbx200fl that = this;
      return that.e();
    }
    set {
      sbx200fl that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   SP name qualifier portion of the name ID policy.
  /// </summary>
  public string NameIDPolicySPNameQualifier {
    get {
      sbx200fl that = this;
      return that.f();
    }
    set {
      sbx200fl that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   Whether the allow create portion of the name ID policy is used.
  /// </summary>
  public bool NameIDPolicyUseAllowCreate {
    get {
      sbx200fl that = this;
      return that.g();
    }
    set {
      sbx200fl that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   Allow create portion of the name ID policy.
  /// </summary>
  public bool NameIDPolicyAllowCreate {
    get {
      sbx200fl that = this;
      return that.h();
    }
    set {
      sbx200fl that = this;
      that.b(value);
    }
  }

}
/// <summary>
///   Assertion data object.
/// </summary>
public class sbx200fm : sbx200hl {

  /* Private variables */
  protected internal string cyq;
  protected internal string cyr;
  protected internal bool cys;
  protected internal string cyt;
  protected internal int cyu;
  protected internal int cyv;
  protected internal string cyw;
  protected internal string cyx;
  protected internal string cyy;
  protected internal string cyz;
  protected internal string cza;
  protected internal int czb;
  protected internal int czc;
  protected internal int czd;
  protected internal string cze;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fm();
    return Result;
  }

  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fm)) {
      sbx200jo.c();
    }

    // Values are read through the source's public properties, so each copy goes through the same
    // getters that callers use.
    cyq = (A_0 as sbx200fm).Version;
    cys = (A_0 as sbx200fm).Signed;
    cyt = (A_0 as sbx200fm).ConditionsNotBefore;
    cyw = (A_0 as sbx200fm).ID;
    cyy = (A_0 as sbx200fm).EncryptedContent;
    cyz = (A_0 as sbx200fm).ConditionsNotOnOrAfter;
    cza = (A_0 as sbx200fm).IssueInstant;
    cyr = (A_0 as sbx200fm).URIRef;
    cyx = (A_0 as sbx200fm).IDRef;
    cyu = (A_0 as sbx200fm).AdviceAssertionCount;
    cyv = (A_0 as sbx200fm).AssertionType;

    czb = (A_0 as sbx200fm).ChainValidationResult;
    czc = (A_0 as sbx200fm).SignatureValidationResult;
    czd = (A_0 as sbx200fm).ChainValidationDetails;
    cze = (A_0 as sbx200fm).ValidationLog;
  }

  /// <summary>
  ///   Resets internal variables to their default values.
  /// </summary>
  public void c() {
    // These are the defaults used by the constructor. Version starts as "2.0", all text fields
    // start empty, and all counts start at zero.
    cyq = "2.0";
    cys = false;
    cyt = "";
    cyw = "";
    cyy = "";
    cyz = "";
    cza = "";
    cyr = "";
    cyx = "";
    cyu = 0;

    // ChainValidationResult starts at 3, not 0, while the two other validation results start at 0.
    czb = 3;
    czc = 0;
    czd = 0;
    cze = "";
  }

  /// <summary>
  ///   Gets SAML version of the assertion.
  /// </summary>
  public string e() {
    string Result = cyq;
    return Result;
  }

  /// <summary>
  ///   Sets SAML version of the assertion.
  /// </summary>
  /// <param name="A_0">The new Version property value.</param>
  public void a(string A_0) {
    cyq = A_0;
  }

  /// <summary>
  ///   Gets URIRef that is set when the enclosing assertion type is SAMLAssertionTypeURIRef.
  /// </summary>
  public string f() {
    string Result = cyr;
    return Result;
  }

  /// <summary>
  ///   Sets URIRef that is set when the enclosing assertion type is SAMLAssertionTypeURIRef.
  /// </summary>
  /// <param name="A_0">The new URIRef property value.</param>
  public void b(string A_0) {
    cyr = A_0;
  }

  /// <summary>
  ///   Gets whether the assertion is signed.
  /// </summary>
  public bool g() {
    bool Result = cys;
    return Result;
  }

  /// <summary>
  ///   Sets whether the assertion is signed.
  /// </summary>
  /// <param name="A_0">The new Signed property value.</param>
  public void a(bool A_0) {
    cys = A_0;
  }

  /// <summary>
  ///   Gets earliest time instant the assertion is valid from.
  /// </summary>
  public string h() {
    string Result = cyt;
    return Result;
  }

  /// <summary>
  ///   Sets earliest time instant the assertion is valid from.
  /// </summary>
  /// <param name="A_0">The new ConditionsNotBefore property value.</param>
  public void c(string A_0) {
    cyt = A_0;
  }

  /// <summary>
  ///   Gets the number of assertions in the <c> Advice </c> element.
  /// </summary>
  public int j() {
    int Result = cyu;
    return Result;
  }

  /// <summary>
  ///   Sets the number of assertions in the <c> Advice </c> element.
  /// </summary>
  /// <param name="A_0">The new AdviceAssertionCount property value.</param>
  public void a(int A_0) {
    cyu = A_0;
  }

  /// <summary>
  ///   Gets the type of the SAML assertion element.
  /// </summary>
  public int k() {
    int Result = cyv;
    return Result;
  }

  /// <summary>
  ///   Sets the type of the SAML assertion element.
  /// </summary>
  /// <param name="A_0">The new AssertionType property value.</param>
  public void b(int A_0) {
    cyv = A_0;
  }

  /// <summary>
  ///   Gets ID of the assertion object.
  /// </summary>
  public string m() {
    string Result = cyw;
    return Result;
  }

  /// <summary>
  ///   Sets ID of the assertion object.
  /// </summary>
  /// <param name="A_0">The new ID property value.</param>
  public void d(string A_0) {
    cyw = A_0;
  }

  /// <summary>
  ///   Gets ID that this assertion references.
  /// </summary>
  public string n() {
    string Result = cyx;
    return Result;
  }

  /// <summary>
  ///   Sets ID that this assertion references.
  /// </summary>
  /// <param name="A_0">The new IDRef property value.</param>
  public void e(string A_0) {
    cyx = A_0;
  }

  /// <summary>
  ///   Gets XML snippet that contains encrypted content for this assertion.
  /// </summary>
  public string o() {
    string Result = cyy;
    return Result;
  }

  /// <summary>
  ///   Sets XML snippet that contains encrypted content for this assertion.
  /// </summary>
  /// <param name="A_0">The new EncryptedContent property value.</param>
  public void f(string A_0) {
    cyy = A_0;
  }

  /// <summary>
  ///   Gets the latest time instant the assertion is valid up to.
  /// </summary>
  public string p() {
    string Result = cyz;
    return Result;
  }

  /// <summary>
  ///   Sets the latest time instant the assertion is valid up to.
  /// </summary>
  /// <param name="A_0">The new ConditionsNotOnOrAfter property value.</param>
  public void g(string A_0) {
    cyz = A_0;
  }

  /// <summary>
  ///   Gets the time instant of the issue.
  /// </summary>
  public string r() {
    string Result = cza;
    return Result;
  }

  /// <summary>
  ///   Sets the time instant of the issue.
  /// </summary>
  /// <param name="A_0">The new IssueInstant property value.</param>
  public void h(string A_0) {
    cza = A_0;
  }

  /// <summary>
  ///   Gets the chain validation status, subject to SAMLValidityType values.
  /// </summary>
  public int s() {
    int Result = czb;
    return Result;
  }

  /// <summary>
  ///   Sets the chain validation status, subject to SAMLValidityType values.
  /// </summary>
  /// <param name="A_0">The new ChainValidationResult property value.</param>
  public void c(int A_0) {
    czb = A_0;
  }

  /// <summary>
  ///   Gets extended chain validation details.
  /// </summary>
  public int t() {
    int Result = czd;
    return Result;
  }

  /// <summary>
  ///   Sets extended chain validation details.
  /// </summary>
  /// <param name="A_0">The new ChainValidationDetails property value.</param>
  public void d(int A_0) {
    czd = A_0;
  }

  /// <summary>
  ///   Gets protocol message signature validation result.
  /// </summary>
  public int u() {
    int Result = czc;
    return Result;
  }

  /// <summary>
  ///   Sets protocol message signature validation result.
  /// </summary>
  /// <param name="A_0">The new SignatureValidationResult property value.</param>
  public void e(int A_0) {
    czc = A_0;
  }

  /// <summary>
  ///   Gets the verification provider or trusted lists validation log.
  /// </summary>
  public string v() {
    string Result = cze;
    return Result;
  }

  /// <summary>
  ///   Sets the verification provider or trusted lists validation log.
  /// </summary>
  /// <param name="A_0">The new ValidationLog property value.</param>
  public void i(string A_0) {
    cze = A_0;
  }
  /* [Constructor] */
  public sbx200fm() {
    sbx200fm that = this;
    // All fields are set through c(), so a new object and a reset object hold the same defaults.
    that.c();
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   Whether the assertion is signed.
  /// </summary>
  public bool Signed {
    get {
      sbx200fm that = this;
      return that.g();
    }
    set {
      sbx200fm that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   Extended chain validation details.
  /// </summary>
  public int ChainValidationDetails {
    get {
      sbx200fm that = this;
      return that.t();
    }
    set {
      sbx200fm that = this;
      that.d(value);
    }
  }
  /// <summary>
  ///   The type of the SAML assertion element.
  /// </summary>
  public int AssertionType {
    get {
      sbx200fm that = this;
      return that.k();
    }
    set {
      sbx200fm that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   The time instant of the issue.
  /// </summary>
  public string IssueInstant {
    get {
      sbx200fm that = this;
      return that.r();
    }
    set {
      sbx200fm that = this;
      that.h(value);
    }
  }
  /// <summary>
  ///   The chain validation status, subject to SAMLValidityType values.
  /// </summary>
  public int ChainValidationResult {
    get {
      sbx200fm that = this;
      return that.s();
    }
    set {
      sbx200fm that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   SAML version of the assertion.
  /// </summary>
  public string Version {
    get {
      sbx200fm that = this;
      return that.e();
    }
    set {
      sbx200fm that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   URIRef that is set when the enclosing assertion type is SAMLAssertionTypeURIRef.
  /// </summary>
  public string URIRef {
    get {
      sbx200fm that = this;
      return that.f();
    }
    set {
      sbx200fm that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   Earliest time instant the assertion is valid from.
  /// </summary>
  public string ConditionsNotBefore {
    get {
      sbx200fm that = this;
      return that.h();
    }
    set {
      sbx200fm that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   The number of assertions in the <c> Advice </c> element.
  /// </summary>
  public int AdviceAssertionCount {
    get {
      sbx200fm that = this;
      return that.j();
    }
    set {
      sbx200fm that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   ID of the assertion object.
  /// </summary>
  public string ID {
    get {
      sbx200fm that = this;
      return that.m();
    }
    set {
      sbx200fm that = this;
      that.d(value);
    }
  }
  /// <summary>
  ///   Protocol message signature validation result.
  /// </summary>
  public int SignatureValidationResult {
    get {
      sbx200fm that = this;
      return that.u();
    }
    set {
      sbx200fm that = this;
      that.e(value);
    }
  }
  /// <summary>
  ///   ID that this assertion references.
  /// </summary>
  public string IDRef {
    get {
      sbx200fm that = this;
      return that.n();
    }
    set {
      sbx200fm that = this;
      that.e(value);
    }
  }
  /// <summary>
  ///   XML snippet that contains encrypted content for this assertion.
  /// </summary>
  public string EncryptedContent {
    get {
      sbx200fm that = this;
      return that.o();
    }
    set {
      sbx200fm that = this;
      that.f(value);
    }
  }
  /// <summary>
  ///   The latest time instant the assertion is valid up to.
  /// </summary>
  public string ConditionsNotOnOrAfter {
    get {
      sbx200fm that = this;
      return that.p();
    }
    set {
      sbx200fm that = this;
      that.g(value);
    }
  }
  /// <summary>
  ///   The verification provider or trusted lists validation log.
  /// </summary>
  public string ValidationLog {
    get {
      sbx200fm that = this;
      return that.v();
    }
    set {
      sbx200fm that = this;
      that.i(value);
    }
  }

}
/// <summary>
///   Stores list of SAML assertion statements.
/// </summary>
public class sbx200fn : sbx200jp, System.Collections.IList {

  /* Construction/destruction */
  public override sbx200jp a() {
    sbx200jp Result = new sbx200fn();
    return Result;
  }

  /// <summary>
  /// The list creates its items as sbx200ix, and the typed getter below casts each item to that
  /// type.
  /// </summary>
  public override sbx200hl b() {
    sbx200hl Result = new sbx200ix();
    return Result;
  }

  /// <summary>
  ///   Gets SAML assertion statement at the specified index.
  /// </summary>
  /// <param name="A_0">Index of the item to retrieve.</param>
  public sbx200ix a(int A_0) {
    sbx200fn that = this;
    // j() returns the base item type, which is cast to the statement type this list creates.
    sbx200ix Result = (sbx200ix)(that.j(A_0));
    return Result;
  }
  /* [Constructor] */
  public sbx200fn() {
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /// <summary>
  /// Only another sbx200fn is accepted for copying. The base class then performs the copy.
  /// </summary>
  public override void c(sbx200jp A_0) {
    if (!(A_0 is sbx200fn)) {
      sbx200jo.c();
    }

    base.c(A_0);
  }

  /// <summary>
  /// The indexer is published under the name SAMLAssertionStatements instead of the default Item.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("SAMLAssertionStatements")]
  public sbx200ix this[int A_0] {
    get {
      sbx200fn that = this;
      return that.a(A_0);
    }
  }

}
/// <summary>
///   Stores list of SAML assertion subject confirmations.
/// </summary>
public class sbx200fo : sbx200jp, System.Collections.IList {

  /* Construction/destruction */
  public override sbx200jp a() {
    sbx200jp Result = new sbx200fo();
    return Result;
  }

  /// <summary>
  /// Items of this list are sbx200iy, matching the cast in a().
  /// </summary>
  public override sbx200hl b() {
    sbx200hl Result = new sbx200iy();
    return Result;
  }

  /// <summary>
  ///   Gets SAML assertion subject confirmation at the specified index.
  /// </summary>
  /// <param name="A_0">Index of the item to retrieve.</param>
  public sbx200iy a(int A_0) {
    sbx200fo that = this;
    sbx200iy Result = (sbx200iy)(that.j(A_0));
    return Result;
  }
  /* [Constructor] */
  public sbx200fo() {
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /// <summary>
  /// The source must be an sbx200fo before the base copy runs.
  /// </summary>
  public override void c(sbx200jp A_0) {
    if (!(A_0 is sbx200fo)) {
      sbx200jo.c();
    }

    base.c(A_0);
  }

  /// <summary>
  /// The indexer is published under the name SAMLSubjectConfirmations.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("SAMLSubjectConfirmations")]
  public sbx200iy this[int A_0] {
    get {
      sbx200fo that = this;
      return that.a(A_0);
    }
  }

}
/// <summary>
///   Stores information about post form.
/// </summary>
public class sbx200fp : sbx200hl {

  /* Private variables */
  protected internal string czf;
  protected internal string czg;
  protected internal int czh;
  protected internal string czi;
  protected internal string czj;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fp();
    return Result;
  }

  /// <summary>
  /// All five values, including Mode, are copied through the source's properties.
  /// </summary>
  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fp)) {
      sbx200jo.c();
    }

    czf = (A_0 as sbx200fp).RelayState;
    czg = (A_0 as sbx200fp).FormTemplate;
    czh = (A_0 as sbx200fp).Mode;
    czi = (A_0 as sbx200fp).Body;
    czj = (A_0 as sbx200fp).URL;
  }

  /// <summary>
  ///   Gets the relay state.
  /// </summary>
  public string c() {
    string Result = czf;
    return Result;
  }

  /// <summary>
  ///   Sets the relay state.
  /// </summary>
  /// <param name="A_0">The new RelayState property value.</param>
  public void a(string A_0) {
    czf = A_0;
  }

  /// <summary>
  ///   Gets the form template.
  /// </summary>
  public string e() {
    string Result = czg;
    return Result;
  }

  /// <summary>
  ///   Sets the form template.
  /// </summary>
  /// <param name="A_0">The new FormTemplate property value.</param>
  public void b(string A_0) {
    czg = A_0;
  }

  /// <summary>
  ///   Gets the mode in which the post page should be served.
  /// </summary>
  public int f() {
    int Result = czh;
    return Result;
  }

  /// <summary>
  ///   Sets the mode in which the post page should be served.
  /// </summary>
  /// <param name="A_0">The new Mode property value.</param>
  public void a(int A_0) {
    czh = A_0;
  }

  /// <summary>
  ///   Gets the form body.
  /// </summary>
  public string g() {
    string Result = czi;
    return Result;
  }

  /// <summary>
  ///   Sets the form body.
  /// </summary>
  /// <param name="A_0">The new Body property value.</param>
  public void c(string A_0) {
    czi = A_0;
  }

  /// <summary>
  ///   Gets the post location.
  /// </summary>
  public string h() {
    string Result = czj;
    return Result;
  }

  /// <summary>
  ///   Sets the post location.
  /// </summary>
  /// <param name="A_0">The new URL property value.</param>
  public void d(string A_0) {
    czj = A_0;
  }
  /* [Constructor] */
  public sbx200fp() {
    // Mode is not set here, so it keeps the int default of 0. All strings start empty, not null.
    czf = "";
    czg = "";
    czi = "";
    czj = "";
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   The relay state.
  /// </summary>
  public string RelayState {
    get {
      sbx200fp that = this;
      return that.c();
    }
    set {
      sbx200fp that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   The form template.
  /// </summary>
  public string FormTemplate {
    get {
      sbx200fp that = this;
      return that.e();
    }
    set {
      sbx200fp that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   The mode in which the post page should be served.
  /// </summary>
  public int Mode {
    get {
      sbx200fp that = this;
      return that.f();
    }
    set {
      sbx200fp that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   The form body.
  /// </summary>
  public string Body {
    get {
      sbx200fp that = this;
      return that.g();
    }
    set {
      sbx200fp that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   The post location.
  /// </summary>
  public string URL {
    get {
      sbx200fp that = this;
      return that.h();
    }
    set {
      sbx200fp that = this;
      that.d(value);
    }
  }

}
/// <summary>
///   Stores information about redirect request.
/// </summary>
public class sbx200fq : sbx200hl {

  /* Private variables */
  protected internal string czk;
  protected internal string czl;
  protected internal string czm;
  protected internal bool czn;
  protected internal string czo;
  protected internal bool czp;
  protected internal bool czq;
  /* Construction/destruction */
  public override sbx200hl i() {
    sbx200hl Result = new sbx200fq();
    return Result;
  }

  /// <summary>
  /// Every field is copied, including the three signing flags, so a copy signs and verifies in the
  /// same way as its source.
  /// </summary>
  public override void j(sbx200hl A_0) {
    if (!(A_0 is sbx200fq)) {
      sbx200jo.c();
    }

    czk = (A_0 as sbx200fq).RelayState;
    czl = (A_0 as sbx200fq).Encoding;
    czm = (A_0 as sbx200fq).SignatureAlgorithm;
    czn = (A_0 as sbx200fq).Sign;
    czo = (A_0 as sbx200fq).URL;
    czp = (A_0 as sbx200fq).VerifySignatures;
    czq = (A_0 as sbx200fq).ForceSign;
  }

  /// <summary>
  ///   Gets relay state variable.
  /// </summary>
  public string c() {
    string Result = czk;
    return Result;
  }

  /// <summary>
  ///   Sets relay state variable.
  /// </summary>
  /// <param name="A_0">The new RelayState property value.</param>
  public void a(string A_0) {
    czk = A_0;
  }

  /// <summary>
  ///   Gets encoding of pass check XML to be signed and passed in query string.
  /// </summary>
  public string e() {
    string Result = czl;
    return Result;
  }

  /// <summary>
  ///   Sets encoding of pass check XML to be signed and passed in query string.
  /// </summary>
  /// <param name="A_0">The new Encoding property value.</param>
  public void b(string A_0) {
    czl = A_0;
  }

  /// <summary>
  ///   Gets signature algorithm URI used to sign a message.
  /// </summary>
  public string f() {
    string Result = czm;
    return Result;
  }

  /// <summary>
  ///   Sets signature algorithm URI used to sign a message.
  /// </summary>
  /// <param name="A_0">The new SignatureAlgorithm property value.</param>
  public void c(string A_0) {
    czm = A_0;
  }

  /// <summary>
  ///   Gets whether or not to sign the message.
  /// </summary>
  public bool g() {
    bool Result = czn;
    return Result;
  }

  /// <summary>
  ///   Sets whether or not to sign the message.
  /// </summary>
  /// <param name="A_0">The new Sign property value.</param>
  public void a(bool A_0) {
    czn = A_0;
  }

  /// <summary>
  ///   Gets whether or not to force the message to be signed when there is no signing key available.
  /// </summary>
  public bool h() {
    bool Result = czq;
    return Result;
  }

  /// <summary>
  ///   Sets whether or not to force the message to be signed when there is no signing key available.
  /// </summary>
  /// <param name="A_0">The new ForceSign property value.</param>
  public void b(bool A_0) {
    czq = A_0;
  }

  /// <summary>
  ///   Gets the redirect URL.
  /// </summary>
  public string j() {
    string Result = czo;
    return Result;
  }

  /// <summary>
  ///   Sets the redirect URL.
  /// </summary>
  /// <param name="A_0">The new URL property value.</param>
  public void d(string A_0) {
    czo = A_0;
  }

  /// <summary>
  ///   Gets whether or not to verify signature when parsing this message.
  /// </summary>
  public bool k() {
    bool Result = czp;
    return Result;
  }

  /// <summary>
  ///   Sets whether or not to verify signature when parsing this message.
  /// </summary>
  /// <param name="A_0">The new VerifySignatures property value.</param>
  public void c(bool A_0) {
    czp = A_0;
  }
  /* [Constructor] */
  public sbx200fq() {
    // All flags start false, so by default a message is neither signed, force-signed nor verified.
    // All strings start empty.
    czk = "";
    czl = "";
    czm = "";
    czn = false;
    czo = "";
    czp = false;
    czq = false;
  }

  /* Deconstruction */
  public override void cj() {
    base.cj();
  }

  /* Object properties */
  /// <summary>
  ///   Relay state variable.
  /// </summary>
  public string RelayState {
    get {
      sbx200fq that = this;
      return that.c();
    }
    set {
      sbx200fq that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   Encoding of pass check XML to be signed and passed in query string.
  /// </summary>
  public string Encoding {
    get {
      sbx200fq that = this;
      return that.e();
    }
    set {
      sbx200fq that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   Signature algorithm URI used to sign a message.
  /// </summary>
  public string SignatureAlgorithm {
    get {
      sbx200fq that = this;
      return that.f();
    }
    set {
      sbx200fq that = this;
      that.c(value);
    }
  }
  /// <summary>
  ///   Whether or not to sign the message.
  /// </summary>
  public bool Sign {
    get {
      sbx200fq that = this;
      return that.g();
    }
    set {
      sbx200fq that = this;
      that.a(value);
    }
  }
  /// <summary>
  ///   Whether or not to force the message to be signed when there is no signing key available.
  /// </summary>
  public bool ForceSign {
    get {
      sbx200fq that = this;
      return that.h();
    }
    set {
      sbx200fq that = this;
      that.b(value);
    }
  }
  /// <summary>
  ///   The redirect URL.
  /// </summary>
  public string URL {
    get {
      sbx200fq that = this;
      return that.j();
    }
    set {
      sbx200fq that = this;
      that.d(value);
    }
  }
  /// <summary>
  ///   Whether or not to verify signature when parsing this message.
  /// </summary>
  public bool VerifySignatures {
    get {
      sbx200fq that = this;
      return that.k();
    }
    set {
      sbx200fq that = this;
      that.c(value);
    }
  }

}
