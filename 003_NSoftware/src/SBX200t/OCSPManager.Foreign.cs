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

[sbx200jd("OCSPResponse", 264, "")]
public class sbx200dj : sbx200hl
{
  protected internal SBOCSPClient.TElOCSPResponse cdy;
  new protected internal string b;

  public override sbx200hl i()
  {
    sbx200hl copy = new sbx200dj();
    return copy;
  }

  /// <summary>
  /// Deep copy of the parsed response together with its source location.
  /// </summary>
  public override void j(sbx200hl source)
  {
    if (!(source is sbx200dj))
    {
      sbx200jo.c();
    }
    cdy.Assign(((sbx200dj) source).cdy);
    b = ((sbx200dj) source).b;
  }

  /// <summary>
  /// Two passes: the first call with size 0 reports the needed length, and after the buffer is
  /// resized the second call writes the data. The final resize trims the buffer to the bytes
  /// actually written.
  /// </summary>
  public byte[] c()
  {
    int size = 0;
    byte[] data = default(byte[]);
    cdy.SaveBasic(ref data, 0, ref size);
    data = sbx200jo.a(data, size);
    cdy.SaveBasic(ref data, 0, ref size);
    data = sbx200jo.a(data, size);
    return data;
  }

  public int e()
  {
    var count = cdy.ResponseCount;
    return count;
  }

  public string f()
  {
    var issuer = sbx200kj.a(cdy.ResponderID.Name);
    return issuer;
  }
  public string g()
  {
    string issuerRdn = cdy.ResponderID.Name.SaveToDNString();
    return issuerRdn;
  }
  public string h()
  {
    var producedAt = sbx200jo.d(cdy.ProducedAt);
    return producedAt;
  }

  public string j()
  {
    var location = b;
    return location;
  }
  /// <summary>
  /// Set after a network request to the responder URL the response came from.
  /// </summary>
  public void a(string location)
  {
    b = location;
  }

  public sbx200dj()
  {
    cdy = new SBOCSPClient.TElOCSPResponse();
  }

  [sbx200jg("", true)]
  public sbx200dj(byte[] data, int offset, int count)
  {
    cdy = new SBOCSPClient.TElOCSPResponse();
    sbx200rj.a(cdy, data, offset, count);
  }

  /// <summary>
  /// Records the file name as the response location.
  /// </summary>
  [sbx200jg("", true)]
  public sbx200dj(string fileName)
  {
    cdy = new SBOCSPClient.TElOCSPResponse();
    sbx200rj.a(cdy, fileName);
    b = fileName;
  }

  [sbx200jg("", true)]
  public sbx200dj(System.IO.Stream stream)
  {
    sbx200dj self = this;
    cdy = new SBOCSPClient.TElOCSPResponse();
    sbx200rj.a(cdy, stream);
    b = self.Location;
  }

  public override void cj()
  {
    object disposable = cdy;
    sbx200jo.a(ref disposable);
    cdy = (SBOCSPClient.TElOCSPResponse)disposable;
    base.cj();
  }

  public byte[] Bytes
  {
    get
    {
      sbx200dj self = this;
      return self.c();
    }
  }
  [sbx200je(false)]
  public SBOCSPClient.TElOCSPResponse NativeResponse
  {
    get
    {
      return cdy;
    }
  }
  public int EntryCount
  {
    get
    {
      sbx200dj self = this;
      return self.e();
    }
  }
  public string Issuer
  {
    get
    {
      sbx200dj self = this;
      return self.f();
    }
  }
  public string IssuerRDN
  {
    get
    {
      sbx200dj self = this;
      return self.g();
    }
  }
  public string ProducedAt
  {
    get
    {
      sbx200dj self = this;
      return self.h();
    }
  }
  public string Location
  {
    get
    {
      sbx200dj self = this;
      return self.j();
    }
  }
}

}
