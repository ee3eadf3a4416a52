/*
 * Exposes a read-only, .NET-facing view of a POP3 server's reported capabilities by wrapping a
 * POP3ServerInfoImpl. Each property getter forwards to the matching Get method on the wrapped
 * object and rethrows any InteropException as ZalreNoException. The class never changes the
 * wrapped object's values; Dispose releases it and Clone wraps a copy from CloneImpl.
 */
using System;
using System.ComponentModel;
using ZalreNoInterop;

namespace nsoftware.ZalreNo {
  public class POP3ServerInfo : ICloneable, IDisposable, ZalreNoInterop.IJavaInterface {
    /// <summary>
    /// The one piece of state; every member reads it, and Dispose sets it to null.
    /// </summary>
    private POP3ServerInfoImpl obj;
    /// <summary>
    /// Internal, so outside code gets instances only from this assembly or through Clone.
    /// </summary>
    internal POP3ServerInfo(POP3ServerInfoImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Hands back the exact wrapped object, not a copy, so callers share its state.
    /// </summary>
    internal POP3ServerInfoImpl Unwrap() {
      return obj;
    }

    
    /// <summary>
    /// DefaultValue only informs designers and serializers; the getter still returns whatever the
    /// wrapped object reports.
    /// </summary>
    [DefaultValue(false)]
    public bool ApopSupported {
      get {
        try {
          return obj.GetApopSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool Available {
      get {
        try {
          return obj.GetAvailable();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    /// <summary>
    /// Its designer default is -1, unlike the other integer property, so that value is not treated
    /// as the unset state here.
    /// </summary>
    [DefaultValue(-1)]
    public int ExpirationPeriod {
      get {
        try {
          return obj.GetExpirationPeriod();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool ExpireSupported {
      get {
        try {
          return obj.GetExpireSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool ImplementationSupported {
      get {
        try {
          return obj.GetImplementationSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(0)]
    public int LoginDelay {
      get {
        try {
          return obj.GetLoginDelay();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool LoginDelaySupported {
      get {
        try {
          return obj.GetLoginDelaySupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool RespCodesSupported {
      get {
        try {
          return obj.GetRespCodesSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool SaslSupported {
      get {
        try {
          return obj.GetSaslSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    /// <summary>
    /// Returns the wrapped object's string unchanged, with no null-to-empty conversion.
    /// </summary>
    [DefaultValue("")]
    public string ServerDetails {
      get {
        try {
          return obj.GetServerDetails();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool TopSupported {
      get {
        try {
          return obj.GetTopSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool UidlSupported {
      get {
        try {
          return obj.GetUidlSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    
    [DefaultValue(false)]
    public bool UserSupported {
      get {
        try {
          return obj.GetUserSupported();
        }catch(ZalreNoInterop.InteropException e) { throw new ZalreNoException(e); }
      }
          }

    /// <summary>
    /// Sets the wrapped object to null, so a second call does nothing. After this, every getter and
    /// Clone dereference null and throw NullReferenceException rather than ZalreNoException.
    /// </summary>
    public void Dispose() {
      // Disposes the wrapped object before dropping the reference, so its resources are released
      // rather than left for the collector.
      if (obj != null && obj is POP3ServerInfoImpl)
          { ((IDisposable)obj).Dispose(); }
      obj = null;
            }
    

    
    public object Clone() {
      // The cast throws InvalidCastException if CloneImpl returns any other type.
      return new POP3ServerInfo((POP3ServerInfoImpl)this.obj.CloneImpl());
    }
    
    #region IJavaInterface implementation

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps() {
      // A null obj fails this type test, so after Dispose the method returns an empty array
      // instead of throwing.
      if ((object)obj is IJavaInterface)
      {
        return ((IJavaInterface)(object)obj).GetDescriptiveProps();
      }
      return new string[] {};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // The && short-circuits, so false is returned, not an exception, when obj is null or lacks
      // IJavaInterface.
      return (object)obj is IJavaInterface && ((IJavaInterface)(object)obj).GetShouldSerialize();
    }

    #endregion

  }
}
