/*
 * Implements the SAML HTTP-Redirect binding, turning an XML message into a URL and parsing such a
 * URL back. Save removes embedded ds:Signature elements, canonicalizes the root, deflates and
 * Base64-encodes it, and appends RelayState. When signing applies, it also appends SigAlg and a
 * Signature computed over the query string. Load reverses this: it splits the URL, rebuilds the
 * signed query string from the raw parameter values, checks the signature through Verify or the
 * verify event, and decompresses the message. Artifacts travel as a plain SAMLart parameter, and
 * Detect tries request, response and artifact parsing in turn. FURL, FRelayState and FSignatureAlg
 * are shared state that Load and LoadArtifact overwrite.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBDumper;
using SBPublicKeyCrypto;
using SBStringList;
using SBXMLCore;
using SBXMLUtils;
using SBXMLSAML;
using SBXMLSAMLDefs;
using SBXMLSAMLCore;

namespace SBXMLSAMLBind
{
/// <summary>
/// Binding object that holds the target URL, relay state, signing settings and key between calls,
/// so one instance carries state from a Load into a later Save.
/// </summary>
public class TElSAMLRedirectBinding : TElSAMLBinding
{
  private string FURL;
  private string FEncoding;
  private string FRelayState;
  private string FSignatureAlg;
  /// <summary>
  /// Hash identifier that SetKeyMaterial maps to a signature URI; changing it alone does not update
  /// FSignatureAlg.
  /// </summary>
  private int FHashAlgorithm;
  /// <summary>
  /// When true, Save signs even if the document had no ds:Signature element.
  /// </summary>
  private bool FForceSign;
  private SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;
  /// <summary>
  /// When false, Verify returns true without checking anything; the verify event is still consulted
  /// if one is attached.
  /// </summary>
  private bool FVerifySignatures;
  /// <summary>
  /// Optional replacements for Sign and Verify; when attached they are used instead of the key
  /// material.
  /// </summary>
  private TSBSAMLRedirectBinderSign FOnRedirectBinderSign;
  private TSBSAMLRedirectBinderVerify FOnRedirectBinderVerify;
  /// <summary>
  /// Streams Input through a deflating processor in 10240-byte chunks into Output, then calls
  /// EncodeData once with a zero length. That last call emits whatever the processor still buffers,
  /// so skipping it would leave the compressed stream incomplete.
  /// </summary>
  private void CompressStream(Stream Input, Stream Output, int CompLevel)
  {
    TElSAMLRedirectBinding Self = this;
    TElSAMLCompressedProcessor Processor;
    byte[] Data = null;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"CompressStream", "" + @"CompLevel: " + SBStrUtils.__Global.IntToStr(CompLevel));
      if (Input != null)
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"CompressStream", @"Input:");
        SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"CompressStream", Input);
      }
    }
    // Initialize(true) sets the processor up for encoding; DecompressStream passes false for the
    // decoding side.
    Processor = new TElSAMLCompressedProcessor();
    Processor.Deflated = true;
    Processor.CompressionLevel = CompLevel;
    Processor.Initialize(true);
    try
    {
      SBUtils.__Global.SetLength(ref Data, 10240);
      byte[] @out;
      int len;
      do
      {
	// The loop ends when Read returns 0, so an empty Input yields only the output of the final
	// flush call.
	len = Input.Read(Data, 0, Data != null ? Data.Length : 0);
        if (len > 0)
        {
          @out = Processor.EncodeData(Data, 0, len);
	  Output.Write(@out, 0, @out != null ? @out.Length : 0);
          SBUtils.__Global.ReleaseArray(ref @out);
        }
      }
      while (!(len <= 0));
      // Zero-length call after the read loop drains the processor's remaining output.
      @out = Processor.EncodeData(Data, 0, 0);
      Output.Write(@out, 0, @out != null ? @out.Length : 0);
      SBUtils.__Global.ReleaseArray(ref @out);
    }
    finally
    { object Finalizer = Processor; SBUtils.__Global.FreeAndNil(ref Finalizer); }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone) && (Output != null))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"CompressStream", @"Output:");
      SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"CompressStream", Output);
    }
  }
  
  /// <summary>
  /// Inverse of CompressStream: feeds Input in 10240-byte chunks to DecodeData and writes each
  /// decoded piece to Output. Unlike compression, it makes no extra call after the loop.
  /// </summary>
  private void DecompressStream(Stream Input, Stream Output)
  {
    TElSAMLRedirectBinding Self = this;
    TElSAMLCompressedProcessor Processor;
    byte[] Data = null;
    byte[] @out;
    int len;
    int Wrote = 0;
    bool Flushed = false;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone) && (Input != null))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"DecompressStream", @"Input:");
      SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"DecompressStream", Input);
    }
    Processor = new TElSAMLCompressedProcessor();
    Processor.Deflated = true;  
    Processor.Initialize(false);
    try
    {
      SBUtils.__Global.SetLength(ref Data, 10240);
      do
      {
	len = Input.Read(Data, 0, Data != null ? Data.Length : 0);
	if (len > 0)
	{
	  @out = Processor.DecodeData(Data, 0, len, ref Wrote, ref Flushed);
	  Output.Write(@out, 0, @out != null ? @out.Length : 0);
	  SBUtils.__Global.ReleaseArray(ref @out);
	}
      }
      while (!(len <= 0));
    }
    finally
    { object Finalizer = Processor; SBUtils.__Global.FreeAndNil(ref Finalizer); }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone) && (Output != null))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"DecompressStream", @"Output:");
      SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"DecompressStream", Output);
    }
  }
  
  /// <summary>
  /// Builds the redirect URL for Doc under query parameter QS. Doc is modified: signature elements
  /// directly under its root are removed before encoding. Signing happens when such a signature was
  /// present or ForceSign is set; the signature comes from the sign event if one is attached,
  /// otherwise from Sign with the key material.
  /// </summary>
  private string Save(TElXMLDOMDocument Doc, string QS)
  {
    TElSAMLRedirectBinding Self = this;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Save", "" + @"Doc: " + Doc.InnerXML);
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Save", "" + @"QS: " + QS);
    }
    TElXMLNamespaceMap ns = new TElXMLNamespaceMap();
    TElXMLNodeSet Signs = default(TElXMLNodeSet);
    int stop1;
    bool SigInside;
    int g;
    string Encoded;
    string Result;
    try
    {
      ns.AddNamespace("ds", @"http://www.w3.org/2000/09/xmldsig#");
      // Only ds:Signature children of the document element are matched; signatures deeper in the
      // tree stay in the encoded XML.
      Signs = Doc.DocumentElement.SelectNodes("ds:Signature", ns);
      // Records whether a signature was present before the elements are removed, because the
      // redirect signature replaces the embedded one.
      SigInside = Signs.Count > 0;
      for (g = 0, stop1 = Signs.Count - 1; g <= stop1; g ++)
         (Signs.get_NodeDefault(g) as TElXMLDOMElement).ParentNode.RemoveChild(Signs.get_NodeDefault(g));
    }
    finally
    {
      object Finalizer = Signs; SBUtils.__Global.FreeAndNil(ref Finalizer); Signs = (SBXMLCore.TElXMLNodeSet)Finalizer;
      Finalizer = ns; SBUtils.__Global.FreeAndNil(ref Finalizer); ns = (SBXMLCore.TElXMLNamespaceMap)Finalizer;
    }
    {
      var MineStream = new MemoryStream();
      string tmps;
      byte[] Data;
      try
      {
        // The canonical outer XML of the root is what gets compressed, so the URL never carries
        // the removed signature elements.
        tmps = Doc.DocumentElement.GetOuterXMLCanonical((short)0);
        // DoXMLPrepared receives the final XML text before it is converted to UTF-8 and
        // compressed.
        Self.DoXMLPrepared(tmps);
        Data = SBStrUtils.__Global.StrToUTF8(tmps);
        SBUtils.__Global.ReleaseString(ref tmps);
	  MineStream.Write(Data, 0, Data != null ? Data.Length : 0);
        SBUtils.__Global.ReleaseArray(ref Data);
        MineStream.Position = 0;
        {
          var CompStream = new MemoryStream();  
          try
          {
            // Compresses at level 9, then reuses MineStream by truncating it and writing the
            // Base64 text of the compressed bytes into it.
            Self.CompressStream(MineStream, CompStream, 9);
            CompStream.Position = 0;
            MineStream.SetLength(0);
            __Global.Base64EncodeStream(CompStream, MineStream);
            MineStream.Position = 0;
          }
          finally
          { object Finalizer = CompStream; SBUtils.__Global.FreeAndNil(ref Finalizer); CompStream = (System.IO.MemoryStream)Finalizer; }
        }
        Encoded = SBXMLSAMLCore.__Global.StreamToStr(MineStream);
        // For example, with FURL "X" and QS "SAMLRequest" the result is "X?SAMLRequest=" followed
        // by the URL-encoded Base64 text. Base64 characters such as '+' and '/' must be
        // URL-encoded.
        Result = (FURL + "?" + QS) + "=" + SBEncoding.__Global.URLEncode(Encoded);
        SBUtils.__Global.ReleaseString(ref Encoded);
        // RelayState is appended only when non-empty; it comes after the message and before
        // SigAlg, which is the order the signed string uses.
        if ((FRelayState != null ? FRelayState.Length : 0) > 0)
          Result = Result + "&" + "RelayState" + "=" + SBEncoding.__Global.URLEncode(FRelayState);
      }
      finally
      { object Finalizer = MineStream; SBUtils.__Global.FreeAndNil(ref Finalizer); MineStream = (System.IO.MemoryStream)Finalizer; }
    }
    if (SigInside || FForceSign)
    {
      Result = (Result + "&" + "SigAlg") + "=" + SBEncoding.__Global.URLEncode(FSignatureAlg);
      // The signed text is everything after the first '?', i.e.
      // "SAMLRequest=…&RelayState=…&SigAlg=…" in its URL-encoded form. Load rebuilds the same
      // string in the same order to verify it.
      Encoded = SBStrUtils.__Global.StringSubstring(Result, SBStrUtils.__Global.StringIndexOf(Result, '?') + 1);
      byte[] signature;
      if (FOnRedirectBinderSign != null)
        signature = FOnRedirectBinderSign(this, Encoded, FSignatureAlg);
      else
        signature = Self.Sign(Encoded);
      SBUtils.__Global.ReleaseString(ref Encoded);
      // The signature bytes are Base64-encoded and then URL-encoded, and Signature is always the
      // last parameter, outside the signed text.
      Result = (Result + "&" + "Signature") + "=" + SBEncoding.__Global.URLEncode(SBEncoding.__Global.Base64EncodeArray(signature, false));
      SBUtils.__Global.ReleaseArray(ref signature);
    }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Save", "" + @"Result: " + Result);
    return Result;
  }
  
  /// <summary>
  /// Parses a redirect URL whose message sits in parameter QS and returns the decompressed XML text
  /// when Decompress is true. It also stores the URL part in FURL and the decoded relay state and
  /// SigAlg in fields. When SigAlg is present, a Signature parameter is required and must check
  /// out, otherwise it throws. When Decompress is false, it returns the empty string.
  /// </summary>
  private string Load(string Input, string QS, bool Decompress)
  {
    TElSAMLRedirectBinding Self = this;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Load", "" + @"Input: " + Input);
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Load", "" + @"QS: " + QS);
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Load", "" + @"Decompress: " + SBUtils.__Global.SBBoolToStr(Decompress));
    }
    TElStringList List;
    MemoryStream MineStream;
    MemoryStream ExtraStream;
    string tmps;
    string Key;
    string Encoded;
    byte[] Data;
    int i;
    string Result;
    Result = SBStrUtils.__Global.EmptyString;
    // Splits at the first '?': for "A?SAMLRequest=xyz", i is 1, so FURL becomes "A" and the query
    // text is "SAMLRequest=xyz".
    i = SBStrUtils.__Global.StringIndexOf(Input, '?');
    if (i < 0)
      throw new EElSAMLError(@"Wrong redirect data format");
    FURL = SBStrUtils.__Global.StringSubstring(Input, 0, i - 1 + 1);
    tmps = SBStrUtils.__Global.StringSubstring(Input, i + 1);
    try
    {
      List = new TElStringList();
      try
      {
	__Global.ParseHTTPParameters(tmps, List);
        // An empty or absent message parameter is rejected here, before any decoding.
        Encoded = List.Value(QS);
        if (SBStrUtils.__Global.StringIsEmpty(Encoded))
          throw new EElSAMLError(@"Wrong redirect data format");
        // Key collects the parameters in their still-encoded form, because the signature was
        // computed over the encoded query string in Save.
        Key = QS + @"=" + Encoded;
        // Decoding runs in the reverse order of Save: URL-decode, then Base64-decode, then
        // inflate.
        tmps = SBEncoding.__Global.URLDecode(Encoded, false);
        SBUtils.__Global.ReleaseString(ref Encoded);
        Data = SBEncoding.__Global.Base64DecodeArray(tmps);
        SBUtils.__Global.ReleaseString(ref tmps);
        if (Decompress)
        {
          MineStream = new MemoryStream();
          try
          {
	    MineStream.Write(Data, 0, Data != null ? Data.Length : 0);
            SBUtils.__Global.ReleaseArray(ref Data);
            MineStream.Position = 0;	   
            ExtraStream = new MemoryStream();
            try
            {
              Self.DecompressStream(MineStream, ExtraStream);
              ExtraStream.Position = 0;
              Result = SBXMLSAMLCore.__Global.StreamToStr(ExtraStream);
            }
            finally
            { object Finalizer = ExtraStream; SBUtils.__Global.FreeAndNil(ref Finalizer); ExtraStream = (System.IO.MemoryStream)Finalizer; }
          }
          finally
          { object Finalizer = MineStream; SBUtils.__Global.FreeAndNil(ref Finalizer); MineStream = (System.IO.MemoryStream)Finalizer; }
        }
        // RelayState joins Key only when present, matching Save, which omits it when empty.
        Encoded = List.Value("RelayState");
        if (!SBStrUtils.__Global.StringIsEmpty(Encoded))
        {
          Key = (Key + "&" + "RelayState") + "=" + Encoded;
          FRelayState = SBEncoding.__Global.URLDecode(Encoded, false);
          SBUtils.__Global.ReleaseString(ref Encoded);
        }
        Encoded = List.Value("SigAlg");
        // SigAlg is appended to Key unconditionally, but Key is only used when SigAlg turns out
        // non-empty.
        Key = (Key + "&" + "SigAlg") + "=" + Encoded;
        FSignatureAlg = SBEncoding.__Global.URLDecode(Encoded, false);
        SBUtils.__Global.ReleaseString(ref Encoded);
        // With no SigAlg, no signature is checked at all. With a SigAlg but no Signature
        // parameter, the data is rejected even when VerifySignatures is false.
        if (!SBStrUtils.__Global.StringIsEmpty(FSignatureAlg))
        {
          Encoded = List.Value("Signature");
          if (!SBStrUtils.__Global.StringIsEmpty(Encoded))
          {
            Data = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.URLDecode(Encoded, false));
            SBUtils.__Global.ReleaseString(ref Encoded);
            // The verify event takes precedence over Verify; a false result from either raises the
            // same error.
            if (FOnRedirectBinderVerify != null)
            {
              if (!FOnRedirectBinderVerify(this, Key, FSignatureAlg, Data))
                throw new EElSAMLError(@"Wrong redirect signature");
            }
            else
            {
              if (!Self.Verify(Key, Data))
                throw new EElSAMLError(@"Wrong redirect signature");
            }
            SBUtils.__Global.ReleaseArray(ref Data);
          }
          else
            throw new EElSAMLError(@"Wrong redirect data format");
        }
      }
      finally
      { object Finalizer = List; SBUtils.__Global.FreeAndNil(ref Finalizer); List = (SBStringList.TElStringList)Finalizer; }
    }
    finally
    { SBUtils.__Global.ReleaseString(ref tmps); }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Load", "" + @"Result: " + Result);
    return Result;
  }
  
  /// <summary>
  /// Signs the UTF-8 bytes of Input with FKeyMaterial, using the algorithm object chosen from
  /// FSignatureAlg. It throws when no key material is set. The algorithm object is freed
  /// afterwards.
  /// </summary>
  private byte[] Sign(string Input)
  {
    TElSAMLRedirectBinding Self = this;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Sign", "" + @"Input: " + Input);
    if (FKeyMaterial == null)
      throw new EElSAMLError(@"No key material set for signing procedure");
    TElPublicKeyCrypto sigalg = Self.GetSignatureAlgorithm(FSignatureAlg);
    byte[] signature;
    byte[] rsigneture = null;
    int sz;
    try
    {
      sigalg.KeyMaterial = FKeyMaterial;
      signature = SBStrUtils.__Global.StrToUTF8(Input);
      sz = 0;
      // The first call passes an empty buffer and sz of 0 so that sz receives the needed length.
      // The buffer is sized to that value, signed into by the second call, and then trimmed to the
      // length that call reports.
      sigalg.SignDetached(signature, 0, (signature != null) ? signature.Length : 0, ref rsigneture, 0, ref sz);
      SBUtils.__Global.SetLength(ref rsigneture, sz);
      sigalg.SignDetached(signature, 0, (signature != null) ? signature.Length : 0, ref rsigneture, 0, ref sz);
      SBUtils.__Global.SetLength(ref rsigneture, sz);
      SBUtils.__Global.ReleaseArray(ref signature);
    }
    finally
    { object Finalizer = sigalg; SBUtils.__Global.FreeAndNil(ref Finalizer); sigalg = (SBPublicKeyCrypto.TElPublicKeyCrypto)Finalizer; }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Sign", @"Result:");
      SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Sign", rsigneture, 0, (rsigneture != null) ? rsigneture.Length : 0);
    }
    return rsigneture;
  }
  
  /// <summary>
  /// Checks Sign against the UTF-8 bytes of Input. It returns true at once when VerifySignatures is
  /// false, before the key material is looked at; otherwise it needs FKeyMaterial and an algorithm
  /// known to GetSignatureAlgorithm.
  /// </summary>
  private bool Verify(string Input, byte[] Sign)
  {
    TElSAMLRedirectBinding Self = this;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
    {
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Verify", "" + @"Input: " + Input);
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Verify", @"Sign:");
      SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Verify", Sign, 0, (Sign != null) ? Sign.Length : 0);
    }
    bool Result;
    if (!FVerifySignatures)
    {
      Result = true;
      return Result;
    }
    if (FKeyMaterial == null)
      throw new EElSAMLError(@"No key material set for signing procedure");
    TElPublicKeyCrypto sigalg = Self.GetSignatureAlgorithm(FSignatureAlg);
    byte[] signature;
    try
    {
      sigalg.KeyMaterial = FKeyMaterial;
      signature = SBStrUtils.__Global.StrToUTF8(Input);
      // Only pkvrSuccess counts as valid; every other verification result gives false.
      Result = sigalg.VerifyDetached(signature, 0, (signature != null) ? signature.Length : 0, Sign, 0, (Sign != null) ? Sign.Length : 0) == TSBPublicKeyVerificationResult.pkvrSuccess;
      SBUtils.__Global.ReleaseArray(ref signature);
    }
    finally
    { object Finalizer = sigalg; SBUtils.__Global.FreeAndNil(ref Finalizer); sigalg = (SBPublicKeyCrypto.TElPublicKeyCrypto)Finalizer; }
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Verify", "" + @"Result: " + SBUtils.__Global.SBBoolToStr(Result));
    return Result;
  }
  
  /// <summary>
  /// Creates a new DSA or RSA crypto object for FSignatureAlg and sets its hash identifier; the
  /// caller owns and frees the object. The selection reads the field rather than Alg, which is only
  /// logged. An unrecognised URI throws in both the hash step and the key-type step.
  /// </summary>
  private TElPublicKeyCrypto GetSignatureAlgorithm(string Alg)
  {
    TElSAMLRedirectBinding Self = this;
    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"GetSignatureAlgorithm", "" + @"Alg: " + Alg);
    int hashAlg;
    TElPublicKeyCrypto pkcrypto;
    // URIs with the same hash get the same identifier: dsa-sha1 and rsa-sha1 both give 28929, and
    // dsa-sha256 and rsa-sha256 both give 28932.
    if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2000/09/xmldsig#dsa-sha1"))
      hashAlg = 28929;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2009/xmldsig11#dsa-sha256"))
      hashAlg = 28932;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2000/09/xmldsig#rsa-sha1"))
      hashAlg = 28929;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2007/05/xmldsig-more#rsa-sha224"))
      hashAlg = 28935;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
      hashAlg = 28932;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"))
      hashAlg = 28933;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"))
      hashAlg = 28934;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160"))
      hashAlg = 28937;
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool"))
      hashAlg = 28941;
    else
      throw new EElSAMLError(@"Unknown signing algorithm");
    // The key type is chosen from the same URI list, split into the two DSA URIs and the seven RSA
    // URIs.
    if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2000/09/xmldsig#dsa-sha1") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2009/xmldsig11#dsa-sha256"))
      pkcrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
    else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2000/09/xmldsig#rsa-sha1") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2007/05/xmldsig-more#rsa-sha224") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha384") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha512") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160") || SBStrUtils.__Global.StringEquals(FSignatureAlg, @"http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool"))
      pkcrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
    else
      throw new EElSAMLError(@"Unknown signing algorithm");
    pkcrypto.HashAlgorithm = hashAlg;
    return pkcrypto;
  }
  
  /// <summary>
  /// Rejects relay states longer than 80, counting characters of the string; null and empty values
  /// are accepted.
  /// </summary>
  private void SetRelayState(string Value)
  {
    string value = Value;
    if ((value != null ? value.Length : 0) > 80)
      throw new EElSAMLError(@"Relay state must not exceed 80 bytes");
    FRelayState = Value;
  }
  
  /// <summary>
  /// Stores the key and derives FSignatureAlg from FHashAlgorithm according to the key type.
  /// HashAlgorithm should therefore be set before KeyMaterial, and an explicit SignatureAlg set
  /// afterwards overrides the derived value.
  /// </summary>
  private void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Value)
  {
    // Assigning the same object again leaves FSignatureAlg untouched, even if HashAlgorithm
    // changed meanwhile.
    if (Value != FKeyMaterial)
    {
      FKeyMaterial = Value;
      // For RSA keys, an unknown hash identifier falls back to the rsa-sha256 URI.
      if (Value is SBPublicKeyCrypto.TElRSAKeyMaterial)
      {
	switch (FHashAlgorithm)
	{
	  case 28929: FSignatureAlg = @"http://www.w3.org/2000/09/xmldsig#rsa-sha1"; break;
	  case 28935: FSignatureAlg = @"http://www.w3.org/2007/05/xmldsig-more#rsa-sha224"; break;
	  case 28932: FSignatureAlg = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"; break;
	  case 28933: FSignatureAlg = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"; break;
	  case 28934: FSignatureAlg = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"; break;
	  case 28937: FSignatureAlg = @"http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160"; break;
	  case 28941: FSignatureAlg = @"http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool"; break;
	  default: FSignatureAlg = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"; break;
	}
      }
      else if (Value is SBPublicKeyCrypto.TElDSAKeyMaterial)
      {
	// For DSA keys, only 28929 selects dsa-sha1; every other value, including the default 28932,
	// selects dsa-sha256. Key types that are neither RSA nor DSA leave FSignatureAlg as it was.
	switch (FHashAlgorithm)
	{
	  case 28929: FSignatureAlg = @"http://www.w3.org/2000/09/xmldsig#dsa-sha1"; break;
	  default: FSignatureAlg = @"http://www.w3.org/2009/xmldsig11#dsa-sha256"; break;
	}
      }
    }
  }
  /// <summary>
  /// Defaults: empty URL and relay state, the DEFLATE URL-encoding URN, no forced signing, and
  /// verification on.
  /// </summary>
  public TElSAMLRedirectBinding() : base()
  {
    FURL = SBStrUtils.__Global.EmptyString;
    FEncoding = @"urn:oasis:names:tc:SAML:2.0:bindings:URL-Encoding:DEFLATE";
    FRelayState = SBStrUtils.__Global.EmptyString;
    // The initial URI is dsa-sha1 while FHashAlgorithm is 28932; assigning an RSA or DSA key
    // through KeyMaterial replaces this URI.
    FSignatureAlg = @"http://www.w3.org/2000/09/xmldsig#dsa-sha1";
    FHashAlgorithm = 28932;
    FForceSign = false;
    FVerifySignatures = true;
  }

  /// <summary>
  /// Releases the string fields only.
  /// </summary>
  public override void Destroy()
  {
    SBUtils.__Global.ReleaseString(ref FURL);
    SBUtils.__Global.ReleaseString(ref FEncoding);
    SBUtils.__Global.ReleaseString(ref FRelayState);
    SBUtils.__Global.ReleaseString(ref FSignatureAlg);
  }
  /// <summary>
  /// Classifies a redirect URL as a request, response or artifact by trying each parser in that
  /// order on a throwaway binding. Each failure is logged and swallowed. For requests and
  /// responses, Proto receives the local name of the XML root element; otherwise Proto stays empty.
  /// Returns sdtNone when nothing parses.
  /// </summary>
  public static TSBSAMLDataType Detect(string Buf, out string Proto)
  {
    TElSAMLRedirectBinding rb;
    TElXMLDOMDocument xd;
    TElXMLDOMElement el;
    MemoryStream InStream;
    string Tmps = null;
    byte[] Data;
    TSBSAMLDataType Result = TSBSAMLDataType.sdtNone;
    Proto = SBStrUtils.__Global.EmptyString;
    rb = new TElSAMLRedirectBinding();
    try
    {
      // Turning verification off lets signed data be classified without key material; a SigAlg
      // without a Signature parameter still fails inside Load.
      rb.VerifySignatures = false;
      try
      {
        Tmps = rb.Load(Buf, @"SAMLRequest", true);
        Result = TSBSAMLDataType.sdtRequest;
      }
      catch (Exception E)
      {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
          SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Detect", E);
      }
      
      // The response parse runs only when the request parse failed, so a URL carrying both
      // parameters is reported as a request.
      if (Result == TSBSAMLDataType.sdtNone)
        try
        {
          Tmps = rb.Load(Buf, @"SAMLResponse", true);
          Result = TSBSAMLDataType.sdtResponse;
        }
        catch (Exception E)
        {
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Detect", E);
        } 
        
      if (Result == TSBSAMLDataType.sdtNone)
        try
        {
          Data = rb.LoadArtifact(Buf);
          SBUtils.__Global.ReleaseArray(ref Data);
          Result = TSBSAMLDataType.sdtArtifact;
        }
        catch (Exception E)
        {
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Detect", E);
        } 
    
      if (((Tmps != null ? Tmps.Length : 0) > 0) && ((Result == TSBSAMLDataType.sdtRequest) || (Result == TSBSAMLDataType.sdtResponse)))
      {
        xd = new TElXMLDOMDocument();
        try
        {
          try
          {
            // If the string parser rejects the XML, the text is loaded again through a stream as
            // raw bytes, and the root element is taken from the document.
            el = SBXMLUtils.__Global.ParseElementFromXMLString(Tmps, xd);
          }
          catch (Exception E)
          {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone))
              SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", @"SAMLCommon", @"SBXMLSAMLBind", @"TElSAMLRedirectBinding", @"Detect", E);
            InStream = new MemoryStream();
            try
            {
              Data = SBUtils.__Global.BytesOfString(Tmps);
	      InStream.Write(Data, 0, Data != null ? Data.Length : 0);
              InStream.Position = 0;
              SBUtils.__Global.ReleaseArray(ref Data);
              xd.LoadFromStream(InStream);
              el = xd.DocumentElement;
            }
            finally
            { object Finalizer = InStream; SBUtils.__Global.FreeAndNil(ref Finalizer); InStream = (System.IO.MemoryStream)Finalizer; }
          }
          // el is checked for null so that a parse leaving no root element keeps Proto empty
          // instead of throwing.
          if (el != null)
            Proto = el.LocalName;
        }
        finally
        { object Finalizer = xd; SBUtils.__Global.FreeAndNil(ref Finalizer); xd = (SBXMLCore.TElXMLDOMDocument)Finalizer; }
      }
    
    }
    finally
    { object Finalizer = rb; SBUtils.__Global.FreeAndNil(ref Finalizer); rb = (TElSAMLRedirectBinding)Finalizer; SBUtils.__Global.ReleaseString(ref Tmps); }
    return Result;
  }
  
  public override string GetName()
  {
    string Result = @"Redirect";
    return Result;
  }
  
  public override string SaveRequest(TElXMLDOMDocument Doc)
  {
    TElSAMLRedirectBinding Self = this;
    string Result = Self.Save(Doc, @"SAMLRequest");
    return Result;
  }
  
  public override string SaveResponse(TElXMLDOMDocument Doc)
  {
    TElSAMLRedirectBinding Self = this;
    string Result = Self.Save(Doc, @"SAMLResponse");
    return Result;
  }
  
  /// <summary>
  /// Builds "URL?SAMLart=&lt;artifact&gt;", with the artifact bytes turned into a string by
  /// StringOfBytes and URL-encoded without Base64. RelayState is appended when non-empty. Nothing
  /// is signed or compressed.
  /// </summary>
  public override string SaveArtifact(byte[] Artifact)
  {
    string Result = (FURL + "?" + @"SAMLart") + "=" + SBEncoding.__Global.URLEncode(SBUtils.__Global.StringOfBytes(Artifact));
    if ((FRelayState != null ? FRelayState.Length : 0) > 0)
      Result = Result + "&" + "RelayState" + "=" + SBEncoding.__Global.URLEncode(FRelayState);
    return Result;
  }

  public override string LoadRequest(string Request)
  {
    TElSAMLRedirectBinding Self = this;
    string Result = Self.Load(Request, @"SAMLRequest", true);
    return Result;
  }

  public override string LoadResponse(string Response)
  {
    TElSAMLRedirectBinding Self = this;
    string Result = Self.Load(Response, @"SAMLResponse", true);
    return Result;
  }
  
  /// <summary>
  /// Parses an artifact URL: stores the part before '?' in FURL, returns the SAMLart value
  /// URL-decoded and converted back with BytesOfString, and stores RelayState when present.
  /// </summary>
  public override byte[] LoadArtifact(string Artifact)
  {
    byte[] Result = null;
    TElStringList List;
    string[] tmpsa;
    string tmps = null;
    string encoded;

    // The split must give exactly two parts, so a URL containing a second '?' is rejected here,
    // unlike Load, which splits at the first '?'.
    tmpsa = SBStrUtils.__Global.StringSplit(Artifact, '?');
    if ((tmpsa != null ? tmpsa.Length : 0) != 2)
      throw new EElSAMLError(@"Wrong redirect data format");
    FURL = tmpsa[0];
    tmps = tmpsa[1];
    List = new TElStringList();
    try
    {
      __Global.ParseHTTPParameters(tmps, List);
      encoded = List.Value(@"SAMLart");
      if (SBStrUtils.__Global.StringIsEmpty(encoded))
        throw new EElSAMLError(@"Wrong redirect data format");
      Result = SBUtils.__Global.BytesOfString(SBEncoding.__Global.URLDecode(encoded, false));
      SBUtils.__Global.ReleaseString(ref encoded);
      encoded = List.Value(@"RelayState");
      if (!SBStrUtils.__Global.StringIsEmpty(encoded))
      {
        FRelayState = SBEncoding.__Global.URLDecode(encoded, false);
        SBUtils.__Global.ReleaseString(ref encoded);
      }
    }
    finally
    { object Finalizer = List; SBUtils.__Global.FreeAndNil(ref Finalizer); List = (SBStringList.TElStringList)Finalizer; SBUtils.__Global.ReleaseString(ref tmps); }
    return Result;
  }
  
  
  /// <summary>
  /// The sign handler receives the query string to sign and the SigAlg URI, and returns the raw
  /// signature bytes that Save then encodes.
  /// </summary>
  public event TSBSAMLRedirectBinderSign OnRedirectBinderSign
  {
    add{ FOnRedirectBinderSign += value; }
    remove{ FOnRedirectBinderSign -= value; }
  }
  /// <summary>
  /// The verify handler receives the rebuilt signed string, the SigAlg URI and the decoded
  /// signature bytes. Returning false makes Load throw.
  /// </summary>
  public event TSBSAMLRedirectBinderVerify OnRedirectBinderVerify
  {
    add{ FOnRedirectBinderVerify += value; }
    remove{ FOnRedirectBinderVerify -= value; }
  }
  public string URL { get { return FURL; } set { FURL = value; } }
  public string Encoding { get { return FEncoding; } set { FEncoding = value; } }
  /// <summary>
  /// Goes through SetRelayState, so values over 80 characters throw; Load and LoadArtifact assign
  /// the field directly and skip that check.
  /// </summary>
  public string RelayState { get { return FRelayState; } set { SetRelayState(value); } }
  public string SignatureAlg { get { return FSignatureAlg; } set { FSignatureAlg = value; } }
  public bool ForceSign { get { return FForceSign; } set { FForceSign = value; } }
  /// <summary>
  /// Goes through SetKeyMaterial, which may rewrite SignatureAlg.
  /// </summary>
  public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial { get { return FKeyMaterial; } set { SetKeyMaterial(value); } }
  public bool VerifySignatures { get { return FVerifySignatures; } set { FVerifySignatures = value; } }
  /// <summary>
  /// Plain setter: changing it does not update SignatureAlg until a different key object is
  /// assigned.
  /// </summary>
  public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
}
}
