/*
 * Handles OCSP status checking for one certificate. It can query the OCSP responders listed in the
 * certificate's authority information access extension, validate a response against a CA
 * certificate, and expose the per-certificate statuses as a list of entries. UpdateEntries
 * rebuilds that list from the current response whenever a response is set, requested or loaded.
 * Loading first tries the input as a response and, if that fails, parses it as an XML entry list
 * in the same OCSPEntries/Entry layout that saving writes. A nested descriptor class supplies the
 * type and a factory, and a small list class holds the entries.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime;

using SBUtils;
using SBTypes;
using SBConstants;
using SBStrUtils;
using SBX509;
using SBStreams;
using SBOCSPClient;
using SBHTTPOCSPClient;
using SBX509Ext;
using SBCustomCertStorage;
using SBHTTPSClient;

namespace SBX200t
{

/// <summary>
/// The certificate, CA certificate and response fields are always objects created by this class,
/// not the caller's references. The entries list is reused for the object's lifetime and is only
/// cleared and refilled.
/// </summary>
[sbx200jc("OCSPManager", 267, "")]
public class sbx200dh : sbx200bq
{
  /// <summary>
  /// Value of NodeType for XML element nodes. It is used to skip text and comment children when
  /// reading an entry list.
  /// </summary>
  private const int ElementNodeType = 1;
  /// <summary>
  /// Bit tested against the certificate's Extensions.Included mask before the authority information
  /// access list is used in m.
  /// </summary>
  private const int AuthorityInformationAccessFlag = 8192;

  protected sbx200dg owner;
  protected sbx200w caCertificate;
  protected sbx200w certificate;
  protected sbx200dj response;
  protected sbx200di entries;
  /// <summary>
  /// Normally the same object as entries. It becomes null only after the Entries setter is given
  /// null, so the Entries getter then returns null even though entries still exists.
  /// </summary>
  protected sbx200di exposedEntries;

  /// <summary>
  /// Forwards the certificate check to the owner, which can change accept[0]. With no owner the
  /// array is left as the caller passed it.
  /// </summary>
  protected override void ae(string value, bool[] accept)
  {
    if (owner != null)
    {
      owner.FireCertificateValidate(value, accept);
    }
  }

  /// <summary>
  /// Intentionally does nothing, so result keeps whatever the caller put in it.
  /// </summary>
  protected override void af(string name, string value1, string value2, string value3, string[] result)
  {
  }

  /// <summary>
  /// Hooked to the HTTP client's OnError in m. Only the error code reaches the owner, with an empty
  /// message, and the fatal and remote flags are dropped.
  /// </summary>
  protected void OnClientError(object sender, int errorCode, bool fatal, bool remote)
  {
    if (owner != null)
    {
      owner.FireError(errorCode, "");
    }
  }

  /// <summary>
  /// Copies the bytes into a memory stream so the XML parser can read them.
  /// </summary>
  protected void LoadEntries(byte[] data)
  {
    sbx200dh self = this;
    System.IO.Stream stream = new System.IO.MemoryStream();
    try
    {
      SBStreams.__Global.StreamWrite(stream, data);
      // The write leaves the position at the end. Without rewinding to 0 the parser would see no
      // data.
      SBStreams.__Global.SetStreamPosition(stream, 0);
      self.LoadEntries(stream);
    }
    finally
    {
      object disposable = stream;
      sbx200jo.a(ref disposable);
    }
  }

  /// <summary>
  /// Parses an XML list whose root must be OCSPEntries, turning each Entry element into an sbx200bc
  /// appended to entries. The list is cleared first, so entries parsed before a failing one stay in
  /// the list.
  /// </summary>
  protected void LoadEntries(System.IO.Stream stream)
  {
    entries.Clear();
    var document = new SBXMLCore.TElXMLDOMDocument();
    try
    {
      document.LoadFromStream(stream);
      var root = document.DocumentElement;
      if (!SBStrUtils.__Global.StringEquals(root.NodeName, "OCSPEntries"))
      {
        sbx200jo.b(28311575, "Wrong OCSP list structure");
      }
      // The index/last/do-while pattern visits 0..Count-1. For 3 children, last goes 2 then 3, and
      // index runs 0, 1, 2. With 0 children, last is -1 and the body is skipped.
      int last = root.ChildNodes.Length - 1;
      {
        int index;
        index = 0;
        if (index <= last)
        {
          last++;
          do
          {
            if (root.ChildNodes[index].NodeType == ElementNodeType && SBStrUtils.__Global.StringEquals(root.ChildNodes[index].NodeName, "Entry"))
            {
              SBXMLCore.TElXMLDOMElement element;
              element = root.ChildNodes[index] as SBXMLCore.TElXMLDOMElement;
              var entry = new sbx200bc();
              try
              {
                // If an element cannot be read, the entry is passed to sbx200jo.a before the
                // exception is rethrown, and it is never added to the list.
                entry.a(element);
              }
              catch (System.Exception)
              {
                object disposable = entry;
                sbx200jo.a(ref disposable);
                entry = (sbx200bc)disposable;
                throw;
              }
              entries.d(entry);
            }
            index++;
          }
          while (index != last);
        }
      }
    }
    finally
    {
      object disposable = document;
      sbx200jo.a(ref disposable);
    }
  }

  /// <summary>
  /// Rebuilds entries from each single response in the current response, in the response's own
  /// order. With no response the list is just left empty.
  /// </summary>
  protected void UpdateEntries()
  {
    entries.Clear();
    if (response == null)
    {
      return;
    }
    var last = response.NativeResponse.ResponseCount - 1;
    int index;
    for (index = 0; index <= last; index++)
    {
      var single = response.NativeResponse[index];
      var entry = new sbx200bc();
      try
      {
        entry.SerialNumber = sbx200jt.a(single.SerialNumber);
        entry.CertStatus = sbx200kj.a(single.CertStatus);
        // Timestamps equal to EmptyDateTime become empty strings. So a certificate that is not
        // revoked, and therefore has no revocation time, gets RevocationDate "" rather than a
        // formatted empty date.
        if (single.ThisUpdate != SBUtils.__Global.EmptyDateTime())
        {
          entry.ThisUpdate = sbx200jo.d(single.ThisUpdate);
        }
        else
        {
          entry.ThisUpdate = "";
        }
        if (single.NextUpdate != SBUtils.__Global.EmptyDateTime())
        {
          entry.NextUpdate = sbx200jo.d(single.NextUpdate);
        }
        else
        {
          entry.NextUpdate = "";
        }
        if (single.RevocationTime != SBUtils.__Global.EmptyDateTime())
        {
          entry.RevocationDate = sbx200jo.d(single.RevocationTime);
        }
        else
        {
          entry.RevocationDate = "";
        }
        entry.RevocationReason = sbx200kj.l(single.RevocationReasons);
      }
      catch (System.Exception)
      {
        object disposable = entry;
        sbx200jo.a(ref disposable);
        entry = (sbx200bc)disposable;
        throw;
      }
      entries.d(entry);
    }
  }

  public sbx200w g()
  {
    sbx200w result = caCertificate;
    return result;
  }
  /// <summary>
  /// Setting the same reference again does nothing. Otherwise the old object is passed to
  /// sbx200jo.a and the field is nulled in finally, so it never keeps the old value even if that
  /// call throws. Then a new sbx200w is filled from the value through j.
  /// </summary>
  public void a(sbx200w value)
  {
    if (value != caCertificate)
    {
      if (caCertificate != null)
      {
        try
        {
          object disposable = caCertificate;
          sbx200jo.a(ref disposable);
          caCertificate = (sbx200w)disposable;
        }
        finally
        {
          caCertificate = null;
        }
      }
      if (value != null)
      {
        caCertificate = new sbx200w();
        caCertificate.j(value);
      }
    }
  }
  public sbx200w h()
  {
    sbx200w result = certificate;
    return result;
  }
  /// <summary>
  /// Same replace logic as the CA certificate setter, applied to the certificate being checked.
  /// </summary>
  public void b(sbx200w value)
  {
    if (value != certificate)
    {
      if (certificate != null)
      {
        try
        {
          object disposable = certificate;
          sbx200jo.a(ref disposable);
          certificate = (sbx200w)disposable;
        }
        finally
        {
          certificate = null;
        }
      }
      if (value != null)
      {
        certificate = new sbx200w();
        certificate.j(value);
      }
    }
  }
  public sbx200dj j()
  {
    sbx200dj result = response;
    return result;
  }
  /// <summary>
  /// Like the certificate setters, but a non-null value also rebuilds entries from the new
  /// response. A null value releases the response and does not touch entries.
  /// </summary>
  public void a(sbx200dj value)
  {
    sbx200dh self = this;
    if (value != response)
    {
      if (response != null)
      {
        try
        {
          object disposable = response;
          sbx200jo.a(ref disposable);
          response = (sbx200dj)disposable;
        }
        finally
        {
          response = null;
        }
      }
      if (value != null)
      {
        response = new sbx200dj();
        response.j(value);
        self.UpdateEntries();
      }
    }
  }
  public sbx200di k()
  {
    sbx200di result = exposedEntries;
    return result;
  }
  /// <summary>
  /// Copies the contents of value into the internal list through c, instead of adopting the
  /// caller's list. Passing the internal list itself, or the object already exposed, is a no-op.
  /// Null clears the list and makes the Entries getter return null.
  /// </summary>
  public void a(sbx200di value)
  {
    if (value != exposedEntries && value != entries)
    {
      if (value != null)
      {
        entries.c(value);
        exposedEntries = entries;
      }
      else
      {
        entries.Clear();
        exposedEntries = null;
      }
    }
  }

  /// <summary>
  /// The owner is kept only when it is an sbx200dg. Otherwise owner stays null, and the error and
  /// certificate callbacks do nothing.
  /// </summary>
  public sbx200dh(object owner, object parent)
    : base(owner, parent)
  {
    if (owner is sbx200dg)
    {
      this.owner = (sbx200dg) owner;
    }
    caCertificate = null;
    certificate = null;
    response = null;
    entries = new sbx200di();
    exposedEntries = entries;
  }

  /// <summary>
  /// Passes each owned field through sbx200jo.a and stores back what it returns before the base
  /// class runs its own cj. exposedEntries is not touched here.
  /// </summary>
  public override void cj()
  {
    object disposable = caCertificate;
    sbx200jo.a(ref disposable);
    caCertificate = (sbx200w)disposable;
    disposable = certificate;
    sbx200jo.a(ref disposable);
    certificate = (sbx200w)disposable;
    disposable = response;
    sbx200jo.a(ref disposable);
    response = (sbx200dj)disposable;
    disposable = entries;
    sbx200jo.a(ref disposable);
    entries = (sbx200di)disposable;
    base.cj();
  }

  new public static void e()
  {
    b(sbx200dh.nk.a);
  }

  new public static void c()
  {
    a(sbx200dh.nk.a);
  }

  /// <summary>
  /// Requires both certificates. It tries each OCSP access description in the certificate's AIA
  /// extension, in order, and stops at the first http or https responder that answers with both
  /// result codes 0. It returns whether any OCSP access description was seen at all, not whether a
  /// response was obtained.
  /// </summary>
  [sbx200jg("Request")]
  public bool m()
  {
    sbx200dh self = this;
    short serverResult = 0;
    byte[] replyData = null;
    bool responderFound = false;
    if (certificate == null)
    {
      sbx200jo.b(1048578, "No certificate provided");
    }
    if (caCertificate == null)
    {
      sbx200jo.b(1048578, "No CA certificate provided");
    }
    // Stale entries and any previous response are discarded first, so a failed request does not
    // leave old status visible.
    entries.Clear();
    object disposable;
    if (response != null)
    {
      disposable = response;
      sbx200jo.a(ref disposable);
      response = (sbx200dj)disposable;
    }
    var cert = certificate.NativeCertificate;
    var issuerCert = caCertificate.NativeCertificate;
    try
    {
      if (cert.Extensions != null && cert.Extensions.AuthorityInformationAccess != null && (AuthorityInformationAccessFlag & cert.Extensions.Included) != 0 && cert.Extensions.AuthorityInformationAccess.Count > 0)
      {
        int last = cert.Extensions.AuthorityInformationAccess.Count - 1;
        int index = 0;
        if (index <= last)
        {
          last++;
          do
          {
            var accessDescription = cert.Extensions.AuthorityInformationAccess[index];
            if (SBUtils.__Global.CompareContent(accessDescription.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_OCSP))
            {
              responderFound = true;
              string url = accessDescription.AccessLocation.UniformResourceIdentifier;
              if (SBStrUtils.__Global.StringStartsWith(url, "http://", true) || SBStrUtils.__Global.StringStartsWith(url, "https://", true))
              {
                // A fresh OCSP client and HTTP client are built for each responder URL. The paired
                // ds call and dr call in finally wrap each attempt.
                var ocspClient = new SBHTTPOCSPClient.TElHTTPOCSPClient();
                var httpClient = new SBHTTPSClient.TElHTTPSClient();
                try
                {
                  self.ds();
                  self.b(httpClient);
                  self.a(httpClient);
                  httpClient.OnError += new SBUtils.TSBErrorEvent(this.OnClientError);
                  ocspClient.HTTPClient = httpClient;
                  ocspClient.URL = url;
                  var certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
                  try
                  {
                    var issuerStorage = new SBCustomCertStorage.TElMemoryCertStorage();
                    try
                    {
                      // The OCSP client takes the certificate to query and its issuer from
                      // separate memory storages. Both storages are released after the attempt.
                      certStorage.Add(cert, false);
                      issuerStorage.Add(issuerCert, false);
                      ocspClient.CertStorage = certStorage;
                      ocspClient.IssuerCertStorage = issuerStorage;
                      // Starts nonzero, so if PerformRequest throws, the success check below
                      // fails.
                      int result = 79878;
                      // Hooks named BeforeRequest and AfterRequest receive the configured client
                      // around the request.
                      self.a(0, "OCSPManager.BeforeRequest.OCSPClient", ocspClient);
                      try
                      {
                        result = ocspClient.PerformRequest(ref serverResult, ref replyData);
                      }
                      catch (System.Exception ex)
                      {
                        sbx200ki.a(ex, string.Concat("Failed to retrieve an OCSP response (", url, ")"));
                      }
                      self.a(0, "OCSPManager.AfterRequest.OCSPClient", ocspClient);
                      // Success requires both the client's return value and the server's status
                      // code to be 0. On success the URL is recorded on the response, and the
                      // break ends the scan of access descriptions.
                      if (result == 0 && serverResult == 0)
                      {
                        response = new sbx200dj();
                        response.NativeResponse.Assign(ocspClient.Response);
                        response.a(url);
                        break;
                      }
                      sbx200jo.b(28311572, string.Concat("Failed to retrieve an OCSP response (", url, ")"));
                    }
                    finally
                    {
                      disposable = issuerStorage;
                      sbx200jo.a(ref disposable);
                    }
                  }
                  finally
                  {
                    disposable = certStorage;
                    sbx200jo.a(ref disposable);
                  }
                }
                finally
                {
                  disposable = ocspClient;
                  sbx200jo.a(ref disposable);
                  disposable = httpClient;
                  sbx200jo.a(ref disposable);
                  self.dr();
                }
              }
            }
            // Checked after the last access entry, so an OCSP entry whose location is not http or
            // https is passed over and a later usable responder is still tried.
            if (responderFound && response == null && index + 1 == last)
            {
              sbx200jo.b(28311572, "No usable OCSP responders identified");
            }
            index++;
          }
          while (index != last);
        }
      }
    }
    finally
    {
      // The raw reply buffer is released whether or not a request succeeded or an error was
      // raised.
      SBUtils.__Global.ReleaseArray(ref replyData);
    }
    // If no response was obtained, this leaves entries empty.
    self.UpdateEntries();
    return responderFound;
  }

  /// <summary>
  /// Linear search by byte-wise comparison of serial numbers. It returns the first matching index,
  /// or -1 when nothing matches or the list is empty.
  /// </summary>
  [sbx200jg("GetCertEntryIndex")]
  public int b(byte[] serialNumber)
  {
    int index;
    int found = -1;
    {
      int last;
      last = entries.Count - 1;
      index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          if (SBUtils.__Global.CompareContent(entries[index].SerialNumber, serialNumber))
          {
            found = index;
            break;
          }
          index++;
        }
        while (index != last);
      }
    }
    return found;
  }

  /// <summary>
  /// Tries the file as an OCSP response first. If building the response throws, the file is
  /// reopened and read as an XML entry list instead. If that also fails, entries are cleared and
  /// the second exception propagates.
  /// </summary>
  [sbx200jg("LoadFromFile")]
  public void a(string fileName)
  {
    sbx200dh self = this;
    System.IO.Stream stream;
    object disposable;
    if (response != null)
    {
      disposable = response;
      sbx200jo.a(ref disposable);
      response = (sbx200dj)disposable;
    }
    try
    {
      response = new sbx200dj(fileName);
      self.UpdateEntries();
      self.a(0, "OCSPManager.AfterLoad.OCSPResponse", response.NativeResponse);
    }
    catch (System.Exception)
    {
      if (response != null)
      {
        disposable = response;
        sbx200jo.a(ref disposable);
        response = (sbx200dj)disposable;
        response = null;
      }
      // The file is opened a second time through sbx200jo.o, because the failed response load did
      // not leave a stream to reuse.
      stream = sbx200jo.o(fileName);
      try
      {
        try {
          self.LoadEntries(stream);
        }
        catch (System.Exception)
        {
          entries.Clear();
          throw;
        }
      }
      finally
      {
        disposable = stream;
        sbx200jo.a(ref disposable);
      }
    }
  }

  /// <summary>
  /// Reads stream.Length bytes with one Read call from the current position. It then tries the
  /// bytes as an OCSP response and otherwise as an XML entry list, with the same error handling as
  /// loading from a file.
  /// </summary>
  [sbx200jg("LoadFromStream")]
  public void b(System.IO.Stream stream)
  {
    sbx200dh self = this;
    byte[] data = null;
    entries.Clear();
    {
      object disposable;
      if (response != null)
      {
        disposable = response;
        sbx200jo.a(ref disposable);
        response = (sbx200dj)disposable;
      }
      data = sbx200jo.a(data, (int)stream.Length);
      stream.Read(data, 0, data != null ? data.Length : 0);
      try
      {
        self.response = new sbx200dj(data, 0, data != null ? data.Length : 0);
        self.UpdateEntries();
        self.a(0, "OCSPManager.AfterLoad.OCSPResponse", response.NativeResponse);
      }
      catch (System.Exception)
      {
        if (response != null)
        {
          disposable = response;
          sbx200jo.a(ref disposable);
          response = (sbx200dj)disposable;
          response = null;
        }
        try
        {
          self.LoadEntries(data);
        }
        catch (System.Exception)
        {
          entries.Clear();
          throw;
        }
      }
    }
  }

  /// <summary>
  /// Wraps the bytes in a stream from sbx200ki.a and uses the stream loader, so the same
  /// response-then-XML fallback applies.
  /// </summary>
  [sbx200jg("LoadFromBytes")]
  public void c(byte[] data)
  {
    sbx200dh self = this;
    System.IO.Stream stream = sbx200ki.a(data);
    try
    {
      self.b(stream);
    }
    finally
    {
      object disposable = stream;
      sbx200jo.a(ref disposable);
    }
  }

  /// <summary>
  /// Needs a response. The CA certificate is optional, and without one, null is passed to Validate
  /// as the issuer. The native result is mapped through sbx200kj.a before it is returned.
  /// </summary>
  [sbx200jg("Validate")]
  public int n()
  {
    sbx200dh self = this;
    if (response == null)
    {
      sbx200jo.b(1048578, "No OCSP response has been provided");
    }
    SBX509.TElX509Certificate issuer;
    if (caCertificate != null)
    {
      issuer = caCertificate.NativeCertificate;
    }
    else
    {
      issuer = null;
    }
    self.a(0, "OCSPManager.BeforeValidate.OCSPResponse", response.NativeResponse);
    self.a(0, "OCSPManager.BeforeValidate.CACertificate", issuer);
    int result = sbx200kj.a(response.NativeResponse.Validate(issuer));
    return result;
  }

  [sbx200jg("SaveToFile")]
  public void b(string fileName)
  {
    sbx200dh self = this;
    System.IO.Stream stream = sbx200jo.n(fileName);
    try
    {
      self.c(stream);
    }
    finally
    {
      object disposable = stream;
      sbx200jo.a(ref disposable);
    }
  }

  /// <summary>
  /// Only entries are written, never the response itself. A saved file therefore reloads through
  /// the XML fallback and has no response attached.
  /// </summary>
  [sbx200jg("SaveToStream")]
  public void c(System.IO.Stream stream)
  {
    var document = new SBXMLCore.TElXMLDOMDocument();
    try
    {
      var root = document.CreateElement("OCSPEntries");
      document.AppendChild(root);
      // An empty entries list still produces an OCSPEntries root with no children.
      int last = entries.Count - 1;
      {
        int index;
        index = 0;
        if (index <= last)
        {
          last++;
          do
          {
            var element = document.CreateElement("Entry");
            root.AppendChild(element);
            var entry = entries[index] as sbx200bc;
            entry.a(document, element);
            index++;
          }
          while (index != last);
        }
      }
      document.SaveToStream(stream);
    }
    finally
    {
      object disposable = document;
      sbx200jo.a(ref disposable);
    }
  }

  /// <summary>
  /// Serializes into a memory stream and returns its contents through sbx200ki.a.
  /// </summary>
  [sbx200jg("SaveToBytes")]
  public byte[] o()
  {
    sbx200dh self = this;
    System.IO.Stream stream = new System.IO.MemoryStream();
    try
    {
      self.c(stream);
      return sbx200ki.a(stream);
    }
    finally
    {
      object disposable = stream;
      sbx200jo.a(ref disposable);
    }
  }

  public sbx200w CACertificate
  {
    get
    {
      sbx200dh self = this;
      return self.g();
    }
    set
    {
      sbx200dh self = this;
      self.a(value);
    }
  }
  public sbx200w Certificate
  {
    get
    {
      sbx200dh self = this;
      return self.h();
    }
    set
    {
      sbx200dh self = this;
      self.b(value);
    }
  }
  public sbx200dj OCSPResponse
  {
    get
    {
      sbx200dh self = this;
      return self.j();
    }
    set
    {
      sbx200dh self = this;
      self.a(value);
    }
  }
  public sbx200di Entries
  {
    get
    {
      sbx200dh self = this;
      return self.k();
    }
    set
    {
      sbx200dh self = this;
      self.a(value);
    }
  }

  public override sbx200t.lj cd()
  {
    return sbx200dh.nk.a;
  }

  public new static void b(sbx200t.lj info)
  {
    sbx200bq.b(info);
  }
  public new static void a(sbx200t.lj info)
  {
    sbx200bq.a(info);
  }

  /// <summary>
  /// Singleton descriptor: ce reports the manager's type, cf creates a manager for an owner and
  /// parent, and cg and ch pass the descriptor to the static b and a of the manager.
  /// </summary>
  new public class nk : sbx200bq.ml
  {
    public static readonly sbx200dh.nk a;

    protected nk()
      : base()
    {
    }

    static nk()
    {
      a = new sbx200dh.nk();
    }

    public override System.Type ce()
    {
      return typeof(sbx200dh);
    }

    public override object cf(object owner, object parent)
    {
      return new sbx200dh(owner, parent);
    }

    public override void cg()
    {
      sbx200dh.b(this);
    }

    public override void ch()
    {
      sbx200dh.a(this);
    }
  }
}

/// <summary>
/// Typed list of sbx200bc entries used for the manager's Entries. Its factory methods create a list
/// of the same type and a new sbx200bc item.
/// </summary>
[sbx200jf("CRLEntryInfoList", "CRLEntryInfo")]
public class sbx200di : sbx200jp, System.Collections.IList
{
  public override sbx200jp a()
  {
    sbx200jp list = new sbx200di();
    return list;
  }

  public override sbx200hl b()
  {
    sbx200hl item = new sbx200bc();
    return item;
  }
  public sbx200bc a(int index)
  {
    sbx200di self = this;
    var item = (sbx200bc)self.j(index);
    return item;
  }

  public sbx200di()
  {}

  public override void cj()
  {
    base.cj();
  }

  /// <summary>
  /// Before the base copy, calls sbx200jo.c when the source is not an sbx200di.
  /// </summary>
  public override void c(sbx200jp source)
  {
    if (!(source is sbx200di))
    {
      sbx200jo.c();
    }
    base.c(source);
  }

  /// <summary>
  /// Typed read-only indexer that casts the base item at index to sbx200bc.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("CRLEntries")]
  new public sbx200bc this[int index]
  {
    get
    {
      sbx200di self = this;
      return self.a(index);
    }
  }
}

}
