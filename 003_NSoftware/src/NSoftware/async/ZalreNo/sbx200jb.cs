/*
 * Holds four identifying values for one key-info item: IssuerRDN, SerialNumber, SubjectRDN and
 * SubjectKeyID. Each property forwards to a pair of get/set methods over one field. The two
 * byte-array values pass through sbx200jt.a before they are stored. Copying takes two steps: i()
 * makes a blank instance, and j() then fills it from another one.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.async.ZalreNo {
  [@sbx200jd("XMLKeyInfoItem", 1802, "")]
  public class sbx200jb : sbx200hl {

    public string egh; /* IssuerRDN */
    public byte[] egi; /* SerialNumber */
    public string egj; /* SubjectRDN */
    public byte[] egk; /* SubjectKeyID */

    /// <summary>
    /// Returns a new instance holding only the constructor's defaults, not this object's values;
    /// call j on the result to copy them.
    /// </summary>
    public override sbx200hl i() {
      sbx200hl clone = new sbx200jb();
      return clone;
    }

    /// <summary>
    /// Copies all four values from A_0 through the setters, so the arrays go through sbx200jt.a
    /// exactly as in a direct assignment.
    /// </summary>
    public override void j(sbx200hl A_0) {
      sbx200jb self = this;
      // When A_0 is not an sbx200jb, sbx200jo.c() runs before any value is read.
      if (!(A_0 is sbx200jb)) {
        sbx200jo.c();
      }
      self.a((A_0 as sbx200jb).IssuerRDN);
      self.a((A_0 as sbx200jb).SerialNumber);
      self.b((A_0 as sbx200jb).SubjectRDN);
      self.b((A_0 as sbx200jb).SubjectKeyID);
    }

    public String c() {
      return egh; /* IssuerRDN */
    }

    public void a(String A_0) {
      egh = A_0; /* IssuerRDN */
    }

    public byte[] e() {
      return egi; /* SerialNumber */
    }

    public void a(byte[] A_0) {
      // The field receives what sbx200jt.a returns for A_0, not A_0 directly.
      egi = sbx200jt.a(A_0); /* SerialNumber */
    }

    /// <summary>
    /// This overload also passes A_1 and A_2 to sbx200jt.a along with the array.
    /// </summary>
    public void a(byte[] A_0, int A_1, int A_2) {
      egi = sbx200jt.a(A_0, A_1, A_2); /* SerialNumber */
    }

    public String f() {
      return egj; /* SubjectRDN */
    }

    public void b(String A_0) {
      egj = A_0; /* SubjectRDN */
    }

    public byte[] g() {
      return egk; /* SubjectKeyID */
    }

    public void b(byte[] A_0) {
      egk = sbx200jt.a(A_0); /* SubjectKeyID */
    }

    public void b(byte[] A_0, int A_1, int A_2) {
      egk = sbx200jt.a(A_0, A_1, A_2); /* SubjectKeyID */
    }

    /// <summary>
    /// Both strings start from sbx200jo.i() and both arrays from sbx200jo.h(), so the instances
    /// that i() returns hold these same values.
    /// </summary>
    public sbx200jb() {
      egh = sbx200jo.i(); /* IssuerRDN */
      egi = sbx200jo.h(); /* SerialNumber */
      egj = sbx200jo.i(); /* SubjectRDN */
      egk = sbx200jo.h(); /* SubjectKeyID */
    }

    /// <summary>
    /// Adds nothing of its own and only runs the base-class cj.
    /// </summary>
    public override void cj() {
      base.cj();
    }

    public String IssuerRDN {
      get {
        var self=this;
        return self.c();
      }
      set {
        var self=this;
        self.a(value);
      }
    }

    public byte[] SerialNumber {
      get {
        var self=this;
        return self.e();
      }
      set {
        var self=this;
        self.a(value);
      }
    }

    public String SubjectRDN {
      get {
        var self=this;
        return self.f();
      }
      set {
        var self=this;
        self.b(value);
      }
    }

    public byte[] SubjectKeyID {
      get {
        var self=this;
        return self.g();
      }
      set {
        var self=this;
        self.b(value);
      }
    }

  }

}
