using System;

internal class sbx200mg {
  public static sbx200mf a = null;
}

public class sbx200mf {
  private bool eoj;

  private void b() {
    this.eoj = true;
  }

  public sbx200mf() {
    this.b();
  }

  /// <summary>
  /// Lazily creates the shared instance under the global lock, with a second null check. It is
  /// registered as a global object exactly once.
  /// </summary>
  public static sbx200mf a() {
    if (sbx200mg.a == null) {
      SBUtils.__Global.AcquireGlobalLock();
      try {
        if (sbx200mg.a == null) {
          sbx200mg.a = new sbx200mf();
          SBUtils.__Global.RegisterGlobalObject(sbx200mg.a);
        }
      }
      finally {
        SBUtils.__Global.ReleaseGlobalLock();
      }
    }

    return sbx200mg.a;
  }

  public bool AutoRegisterRevocationRetrievers {
    get {
      return this.eoj;
    }
    set {
      this.eoj = value;
    }
  }
}
