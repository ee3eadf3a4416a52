/*
 * Verifies signed messages and exposes the results as properties. A message may be enveloping,
 * with its content written to an output, or a detached signature checked against separate data.
 * Each public operation checks the file, stream and byte inputs, opens the streams it needs, and
 * calls either TElMessageVerifier or an RSA public-key verifier. It then copies certificates,
 * attributes, the signing and TSA certificates and a numeric validity code into fields that the
 * accessors read. Caller-supplied known certificates are reloaded into a memory storage that the
 * verifier searches, and a certificate-ID callback lets an event sink inspect each signer and
 * switch signature or chain checking mid-run. Results stay until the next operation clears them.
 */
using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
  // MessageVerifier

  [sbx200jc("MessageVerifier", 278, "")]
  public class sbx200dd : sbx200kg
  {

    #region Protected fields
    /// <summary>
    /// Numeric outcome: 1 after a reset, then 0 for a valid signature, 2 for an invalid one, 3 when
    /// the signer's key or certificate is not available, and 4 for any other failure, as set by
    /// ProcessVerificationResult and VerifyDetachedRsa.
    /// </summary>
    protected int signatureValidity;
    /// <summary>
    /// Created once in the constructor with knownCertStorage and HandleCertIDs attached, then
    /// reused by every verification call.
    /// </summary>
    protected SBMessages.TElMessageVerifier verifier;
    /// <summary>
    /// Storage the verifier searches for signer certificates; it is rebuilt from knownCertificates
    /// before each message verification and after each certificate-ID callback.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage knownCertStorage;
    protected sbx200sk signatureFoundHandler;
    protected sbx200sl signatureValidatedHandler;
    /// <summary>
    /// Set only when the owner passed to the constructor is an sbx200dc; without it HandleCertIDs
    /// returns at once and no signer is reported.
    /// </summary>
    protected sbx200dc eventSink;
    protected string inputFile;
    protected string outputFile;
    protected string dataFile;
    protected Stream inputStream;
    protected Stream outputStream;
    protected Stream dataStream;
    protected byte[] inputBytes;
    protected byte[] outputBytes;
    protected byte[] dataBytes;
    /// <summary>
    /// Used as the digest for the RSA detached path; ExtractAttributes overwrites it with the
    /// algorithm of each message the verifier processes.
    /// </summary>
    protected int hashAlgorithm;
    protected sbx200u certificates;
    protected sbx200az signedAttributes;
    protected sbx200az unsignedAttributes;
    /// <summary>
    /// The holder objects are created once and reused; signingCertificate and tsaCertificate either
    /// point at their holder or are null, so callers can tell whether the last run found a
    /// certificate.
    /// </summary>
    protected sbx200w signingCertificateHolder;
    protected sbx200w signingCertificate;
    protected sbx200w tsaCertificateHolder;
    protected sbx200w tsaCertificate;
    protected sbx200al timestamp;
    /// <summary>
    /// knownCertificates is either null or the very same object as knownCertificatesHolder; the
    /// setter keeps that rule.
    /// </summary>
    protected sbx200u knownCertificatesHolder;
    protected sbx200u knownCertificates;
    protected string tempPath;
    /// <summary>
    /// ClearResults resets these to true and false; the event sink may change them during
    /// HandleCertIDs.
    /// </summary>
    protected bool validateSignature;
    protected bool validateChain;
    #endregion

    #region Protected methods
    /// <summary>
    /// Rebuilds the storage from scratch so it mirrors knownCertificates exactly; with a null list
    /// the storage simply ends up empty.
    /// </summary>
    protected void LoadKnownCertificates()
    {
      knownCertStorage.Clear();
      if (knownCertificates != null)
      {
        for (int index = 0; index <= knownCertificates.Count - 1; index++)
        {
          knownCertStorage.Add((SBX509.TElX509Certificate)knownCertificates.a(index).NativeCertificate, false);
        }
      }
    }

    /// <summary>
    /// Run at the start of each enveloped or detached-message verification, so the verifier sees
    /// the current known certificates and the code reads 1 until a result is processed.
    /// </summary>
    protected void ResetVerification()
    {
      var self = this;
      self.LoadKnownCertificates();
      signatureValidity = 1;
    }

    /// <summary>
    /// Handler for the verifier's OnCertIDs event, which delivers the identifiers of the message's
    /// signers. For each identifier it builds a lookup, checks whether knownCertStorage already
    /// holds a match and reports the signer through FireSignatureFound. It then rebuilds the
    /// storage so that certificates the sink added to the known list become searchable.
    /// </summary>
    protected void HandleCertIDs(object sender, SBLists.ArrayList certIDs)
    {
      var self = this;
      if (eventSink == null)
      {
        // do not process certificate lookup if there is no event handler
        return;
      }

      int index;
      bool certFound;
      // One lookup object serves every identifier and is handed to sbx200jo.a in the finally
      // block; each pass overwrites the fields its identifier type needs.
      var lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.Component)(null));
      try
      {
        int certIndex;
        bool[] signatureFlag, chainFlag;
        for (index = 0; index <= certIDs.Count - 1; index++)
        {
          // IssuerType 0 identifies the signer by issuer name plus serial number, and any other
          // type by subject key identifier; each branch sets the Criteria value matching the
          // fields it filled.
          if ((int)(((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).IssuerType) == 0)
          {
            lookup.SerialNumber = ((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).SerialNumber;
            lookup.IssuerRDN.Assign(((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).Issuer);
            lookup.Criteria = (int)1025;
          }
          else
          {
            lookup.SubjectKeyIdentifier = ((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).SubjectKeyIdentifier;
            lookup.Criteria = (int)128;
          }

          certIndex = knownCertStorage.FindFirst(lookup);
          // A negative index from FindFirst means no known certificate matched, so the sink is
          // told the certificate was not found.
          certFound = certIndex >= 0;

          if (eventSink != null)
          {
            // The flags travel as bool arrays so the sink can change them: the signature flag is
            // seeded from true and the chain flag from false, and their final values feed the
            // fields below.
            signatureFlag = sbx200jo.b(true);
            chainFlag = sbx200jo.b(false);
            eventSink.FireSignatureFound(((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).Issuer.SaveToDNString(),
              ((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).SerialNumber,
              ((SBPKCS7Utils.TElPKCS7Issuer)(certIDs[index])).SubjectKeyIdentifier,
              certFound,
              signatureFlag,
              chainFlag);

            // Because of the AND, once any signer's callback turns signature checking off it stays
            // off for the rest of the run; the chain flag instead takes whatever the last callback
            // left.
            validateSignature = validateSignature && sbx200jo.a(signatureFlag);
            validateChain = sbx200jo.a(chainFlag);
          }

          // Rebuilding after every callback means certificates the sink added for one signer are
          // available for the remaining signers and for the signature check itself.
          self.LoadKnownCertificates();
        }
      }
      finally
      {
        object obj = lookup;
        sbx200jo.a(ref obj);
        lookup = ((SBCustomCertStorage.TElCertificateLookup)obj);
      }
    }

    /// <summary>
    /// Verifies a detached signature that is itself a signed message. It resets the validity code
    /// and storage, runs VerifyDetached over the data and signature streams, gathers certificates
    /// and attributes, and only then maps the result code, which uses the flags left by callbacks
    /// during the call.
    /// </summary>
    protected void VerifyDetachedMessage(Stream data, Stream signature)
    {
      var self = this;
      self.ResetVerification();
      self.a((int)(0), "MessageVerifier.BeforeVerify.MessageVerifier", verifier);
      int result = verifier.VerifyDetached(data, signature, (long)0, (long)0);
      self.a((int)(0), "MessageVerifier.AfterVerify.MessageVerifier", verifier);
      self.ExtractCertificates();
      self.ExtractAttributes();
      self.ProcessVerificationResult(result);
    }

    /// <summary>
    /// Checks a raw RSA signature over the data using the key of the first known certificate, for
    /// inputs that are not detached signed messages. Without a non-empty known list it sets code 3,
    /// clears the signing certificate and returns without reading either stream.
    /// </summary>
    protected void VerifyDetachedRsa(Stream data, Stream signature)
    {
      var self = this;
      // A null knownCertificates makes the test true; otherwise the holder count decides, since
      // the setter makes both references the same collection.
      if ((knownCertificates != null) ? (knownCertificatesHolder.Count < 1) : (true))
      {
        signatureValidity = 3;
        signingCertificate = null;
        return;
      }

      SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
      try
      {
        // With InputIsHash false the crypto object hashes the data itself, using hashAlgorithm:
        // whatever HashAlgorithm was last set to, or the algorithm of the last verified message.
        crypto.InputIsHash = (bool)(false);
        crypto.KeyMaterial = ((knownCertificates[0]).NativeCertificate.KeyMaterial);
        crypto.HashAlgorithm = (int)(hashAlgorithm);
        self.a((int)(0), "MessageVerifier.BeforeVerify.RSAPublicKeyCrypto", crypto);
        SBPublicKeyCrypto.TSBPublicKeyVerificationResult result = crypto.VerifyDetached(data, signature, (int)(0), (int)(0));
        // Maps the verifier's result onto the shared codes: success gives 0, invalid signature 2,
        // key not found 3, and anything else 4.
        switch (result)
        {
          case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess:
            signatureValidity = 0;
            break;
          case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature:
            signatureValidity = 2;
            break;
          case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound:
            signatureValidity = 3;
            break;
          default:
            signatureValidity = 4;
            break;
        }
      }
      finally
      {
        object obj = crypto;
        sbx200jo.a(ref obj);
        crypto = ((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)obj);
      }

      (knownCertificatesHolder[0]).NativeCertificate.Clone((SBX509.TElX509Certificate)signingCertificateHolder.NativeCertificate, (bool)(true));
      // The holder was just filled from the first known certificate whatever the verification
      // outcome, so SigningCertificate reports that certificate after this path.
      signingCertificate = signingCertificateHolder;
    }

    /// <summary>
    /// Classifies the input by trying to load it as a PKCS#7 message. It returns 1 if loading fails
    /// or throws, 2 if the signed data carries no content (a detached signature), and 3 if content
    /// is embedded. The stream is rewound to position 0 afterwards, outside the try, so it must be
    /// seekable and callers can read it again from the start.
    /// </summary>
    protected int DetectSignatureType(Stream source)
    {
      var signatureType = (int)(1);
      try
      {
        var message = new SBPKCS7.TElPKCS7Message();
        try
        {
          // Any nonzero load result leaves the type at 1.
          int loadResult = message.LoadFromStream(source, (bool)(true), (int)(0));
          if (loadResult == 0)
          {
            if (message.SignedData.DataSource.Size == 0)
            {
              signatureType = (int)(2);
            }
            else
            {
              signatureType = (int)(3);
            }

          }
        }
        finally
        {
          object obj = message;
          sbx200jo.a(ref obj);
          message = ((SBPKCS7.TElPKCS7Message)obj);
        }

      }
      catch (Exception)
      {
      }

      (source).Position = (long)(0);
      return signatureType;
    }

    /// <summary>
    /// Prepares for a new operation: empties the certificate and attribute lists, forgets the
    /// signing and TSA certificates, restores signature checking on and chain checking off, and
    /// resets outputBytes through sbx200jo.h.
    /// </summary>
    protected void ClearResults()
    {
      var self = this;
      self.ClearCertificates();
      self.ClearAttributes();
      signingCertificate = null;
      tsaCertificate = null;
      validateSignature = (bool)(true);
      validateChain = (bool)(false);
      outputBytes = sbx200jo.h();
    }

    protected void ClearCertificates()
    {
      certificates.Clear();
    }

    protected void ClearAttributes()
    {
      signedAttributes.Clear();
      unsignedAttributes.Clear();
    }

    /// <summary>
    /// Copies every certificate the verifier saw into the certificates list, then resolves the
    /// signer, looking first among the message's certificates and then in knownCertStorage. A match
    /// is cloned into the reusable holder. If the message is timestamped, the timestamp's
    /// certificates are appended to the same list and its signer becomes the TSA certificate.
    /// </summary>
    protected void ExtractCertificates()
    {
      sbx200kk.a((SBCustomCertStorage.TElCustomCertStorage)(verifier.Certificates), certificates, (bool)(false), (bool)(false));
      signingCertificate = null;
      int certIndex;
      SBCustomCertStorage.TElCertificateLookup lookup;
      // Only the first certificate ID is resolved; with no IDs signingCertificate stays null.
      if (verifier.CertIDCount > 0)
      {
        lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.Component)(null));
        try
        {
          var issuer = (SBPKCS7Utils.TElPKCS7Issuer)(verifier[0]);
          if ((int)(issuer.IssuerType) == 0)
          {
            lookup.IssuerRDN.Assign(issuer.Issuer);
            lookup.SerialNumber = (byte[])(issuer.SerialNumber);
            lookup.Criteria = (int)(1025);
          }
          else
          {
            lookup.SubjectKeyIdentifier = (byte[])(issuer.SubjectKeyIdentifier);
            lookup.Criteria = (int)(128);
          }

          SBX509.TElX509Certificate signerCert = null;
          certIndex = verifier.Certificates.FindFirst(lookup);
          if (certIndex >= 0)
          {
            signerCert = (SBX509.TElX509Certificate)verifier.Certificates[certIndex];
          }
          else
          {
            certIndex = knownCertStorage.FindFirst(lookup);
            if (certIndex >= 0)
            {
              signerCert = (SBX509.TElX509Certificate)knownCertStorage[certIndex];
            }
          }

          if (signerCert != null)
          {
            signerCert.Clone((SBX509.TElX509Certificate)signingCertificateHolder.NativeCertificate, false);
            signingCertificate = signingCertificateHolder;
          }
          else
          {
            signingCertificate = null;
          }
        }
        finally
        {
          object obj = lookup;
          sbx200jo.a(ref obj);
          lookup = ((SBCustomCertStorage.TElCertificateLookup)obj);
        }
      }

      // Only the first timestamp is examined; with none, tsaCertificate keeps the null that
      // ClearResults set.
      if (verifier.TimestampCount > 0)
      {
        SBTSPClient.TElClientTSPInfo tspInfo = (SBTSPClient.TElClientTSPInfo)verifier.get_Timestamps(0);
        sbx200kk.a((SBCustomCertStorage.TElCustomCertStorage)(tspInfo.Certificates), certificates, false, false);

        SBX509.TElX509Certificate tsaCert = (SBX509.TElX509Certificate)tspInfo.GetSignerCertificate();
        if (tsaCert != null)
        {
          tsaCert.Clone((SBX509.TElX509Certificate)tsaCertificateHolder.NativeCertificate, false);
          tsaCertificate = tsaCertificateHolder;
        }
        else
        {
          tsaCertificate = null;
        }
      }
    }

    /// <summary>
    /// Flattens signed and unsigned attributes into two lists with one entry per value, each
    /// holding the attribute's OID string and a copy of the value. An attribute with three values
    /// therefore yields three entries sharing one OID. Afterwards it records the message's hash
    /// algorithm.
    /// </summary>
    protected void ExtractAttributes()
    {
      int attrIndex, valueIndex;
      // Loop bounds: with 4 attributes the last index is 3, raised to 4 before the do-while, so
      // indexes 0 to 3 run; with none it is -1 and the pre-check skips the loop. The value loops
      // and the unsigned pass follow the same pattern.
      int lastSignedAttr = (verifier.AuthenticatedAttributes.Count - 1);
      attrIndex = 0;
      if (attrIndex <= lastSignedAttr)
      {
        lastSignedAttr++;
        do
        {
          int lastValue = (verifier.AuthenticatedAttributes.get_Values((int)(attrIndex)).Count - 1);
          valueIndex = 0;
          if (valueIndex <= lastValue)
          {
            lastValue++;
            do
            {
              sbx200hy attribute = new sbx200hy();
              attribute.OID = SBStrUtils.__Global.OIDToStr(verifier.AuthenticatedAttributes[attrIndex]);
              attribute.Value = SBUtils.__Global.CloneArray(verifier.AuthenticatedAttributes.get_Values(attrIndex)[valueIndex]);
              signedAttributes.d(attribute);
              valueIndex++;
            }
            while (valueIndex != lastValue);
          }

          attrIndex = (int)((attrIndex + 1));
        }
        while (attrIndex != lastSignedAttr);
      }

      int lastUnsignedAttr = (verifier.UnauthenticatedAttributes.Count - 1);
      attrIndex = 0;
      if (attrIndex <= lastUnsignedAttr)
      {
        lastUnsignedAttr++;
        do
        {
          int lastValue = (verifier.UnauthenticatedAttributes.get_Values((int)(attrIndex)).Count - 1);
          valueIndex = 0;
          if (valueIndex <= lastValue)
          {
            lastValue++;
            do
            {
              sbx200hy attribute = new sbx200hy();
              attribute.OID = SBStrUtils.__Global.OIDToStr(verifier.UnauthenticatedAttributes[attrIndex]);
              attribute.Value = SBUtils.__Global.CloneArray(verifier.UnauthenticatedAttributes.get_Values(attrIndex)[valueIndex]);
              unsignedAttributes.d(attribute);
              valueIndex++;
            }
            while (valueIndex != lastValue);
          }

          attrIndex = (int)((attrIndex + 1));
        }
        while (attrIndex != lastUnsignedAttr);
      }

      // This replaces any value set through HashAlgorithm, so after a message verification the
      // property reports the message's algorithm.
      hashAlgorithm = (int)(verifier.HashAlgorithm);
    }

    /// <summary>
    /// Turns the verifier's error code into the validity code, but only while signature checking is
    /// on; if the sink turned it off, the code stays at 1 from ResetVerification. Codes other than
    /// 0, 8194, 8204 and 8205 set 4 and are passed with a message to sbx200jo.b.
    /// </summary>
    protected void ProcessVerificationResult(int errorCode)
    {
      if (validateSignature)
      {
        if (errorCode == 0)
        {
          signatureValidity = (int)(0);
        }
        else if (errorCode == 8194)
        {
          signatureValidity = (int)(3);
        }
        else if ((errorCode == 8204) || (errorCode == 8205))
        {
          signatureValidity = (int)(2);
        }
        else
        {
          signatureValidity = (int)(4);
          sbx200jo.b((int)(errorCode), "Failed to verify the file");
        }

        // A chain check requested through the sink leads to sbx200jo.b being called with the
        // message shown, after the validity code has already been set.
        if (validateChain)
        {
          sbx200jo.b(28311568, "Certificate chain validation is not supported");
        }
      }

    }
    #endregion

    #region Accessors
    public int o()
    {
      int result = (int)(signatureValidity);
      return result;
    }

    public sbx200u p()
    {
      sbx200u result = certificates;
      return result;
    }

    public sbx200az r()
    {
      sbx200az result = signedAttributes;
      return result;
    }

    public sbx200az s()
    {
      sbx200az result = unsignedAttributes;
      return result;
    }

    public string t()
    {
      string result = sbx200kj.d((int)(hashAlgorithm));
      return result;
    }

    public void a(string value)
    {
      hashAlgorithm = (int)(sbx200kj.e(value));
    }

    /// <summary>
    /// Reads the content-type attribute from the verifier, so it reflects the last message
    /// verified; it returns "" when the attribute is missing or has no values, otherwise the first
    /// value as an OID string.
    /// </summary>
    public string u()
    {
      int attrIndex = verifier.AuthenticatedAttributes.FindAttribute((byte[])(SBConstants.__Global.SB_OID_CONTENT_TYPE));
      string result;
      if ((attrIndex >= 0) && (verifier.AuthenticatedAttributes.get_Values(attrIndex).Count > 0))
      {
        result = SBStrUtils.__Global.OIDToStr(verifier.AuthenticatedAttributes.get_Values(attrIndex)[0]);
      }
      else
      {
        result = "";
      }
      return result;
    }

    public string v()
    {
      string result = sbx200jo.d(verifier.SigningTime);
      return result;
    }

    /// <summary>
    /// Uses only the first timestamp of the last verified message and returns "" when there was
    /// none.
    /// </summary>
    public string w()
    {
      string result;
      if (verifier.TimestampCount > 0)
      {
        result = sbx200jo.d(verifier.get_Timestamps(0).Time);
      }
      else
      {
        result = "";
      }
      return result;
    }

    public string x()
    {
      string result = inputFile;
      return result;
    }

    public void b(string value)
    {
      inputFile = (string)(value);
    }

    public string y()
    {
      string result = outputFile;
      return result;
    }

    public void c(string value)
    {
      outputFile = (string)(value);
    }

    public string z()
    {
      string result = dataFile;
      return result;
    }

    public void d(string value)
    {
      dataFile = (string)(value);
    }

    public Stream aa()
    {
      Stream result = inputStream;
      return result;
    }

    public void b(Stream value)
    {
      inputStream = (Stream)(value);
    }

    public Stream ab()
    {
      Stream result = outputStream;
      return result;
    }

    public void c(Stream value)
    {
      outputStream = (Stream)(value);
    }

    public Stream ac()
    {
      Stream result = dataStream;
      return result;
    }

    public void d(Stream value)
    {
      dataStream = (Stream)(value);
    }

    public byte[] ad()
    {
      byte[] result = inputBytes;
      return result;
    }

    public void a(byte[] value)
    {
      inputBytes = (byte[])(sbx200jo.a(value));
    }

    public byte[] ae()
    {
      byte[] result = outputBytes;
      return result;
    }

    public byte[] af()
    {
      byte[] result = dataBytes;
      return result;
    }

    public void b(byte[] value)
    {
      dataBytes = (byte[])(sbx200jo.a(value));
    }

    public sbx200u ag()
    {
      sbx200u result = knownCertificates;
      return result;
    }

    /// <summary>
    /// A new non-null list goes through knownCertificatesHolder.c, and knownCertificates then
    /// points at the holder, so the getter returns the holder rather than the object passed in.
    /// Assigning the current value does nothing; null drops the reference but leaves the holder
    /// intact. The storage picks up changes only at the next LoadKnownCertificates.
    /// </summary>
    public void a(sbx200u value)
    {
      if (value != knownCertificates)
      {
        if (value != null)
        {
          knownCertificatesHolder.c(value);
          knownCertificates = knownCertificatesHolder;
        }
        else
        {
          knownCertificates = null;
        }

      }

    }

    public sbx200w ah()
    {
      sbx200w result = signingCertificate;
      return result;
    }

    public sbx200w ai()
    {
      sbx200w result = tsaCertificate;
      return result;
    }

    /// <summary>
    /// True only after a message verification found a timestamp whose signer certificate could be
    /// obtained; the RSA detached path never sets it.
    /// </summary>
    public bool aj()
    {
      bool result = tsaCertificate != null;
      return result;
    }

    public sbx200al al()
    {
      sbx200al result = timestamp;
      return result;
    }

    public string am()
    {
      string result = tempPath;
      return result;
    }

    public void e(string value)
    {
      tempPath = (string)(value);
    }

    /// <summary>
    /// Answers the "TempPath" setting by name, converting the value through ni.a, and leaves every
    /// other name to the base class.
    /// </summary>
    protected override string cb(string name)
    {
      var self = this;
      string result;
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
      {
        result = ((sbx200kg.li)ni.a).a(self.TempPath);
      }
      else
      {
        result = base.cb((string)(name));
      }
      return result;
    }

    /// <summary>
    /// Mirror of cb: a "TempPath" value is converted through ni.a before being stored, and other
    /// names go to the base class.
    /// </summary>
    protected override void cc(string name, string value)
    {
      var self = this;
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
      {
        self.TempPath = ni.a.b(value);
      }
      else
      {
        base.cc(name, value);
      }

    }
    #endregion

    #region Properties
    [sbx200ji]
    protected string TempPath
    {
      get
      {
        var self = this;
        return self.am();
      }

      set
      {
        var self = this;
        self.e(value);
      }

    }
    #endregion

    #region Constructor
    /// <summary>
    /// Wires the verifier to knownCertStorage and to HandleCertIDs, so signer lookups and
    /// certificate-ID callbacks share one storage.
    /// </summary>
    public sbx200dd(object owner, object ownerData)
      : base((object)(owner), (object)(ownerData))
    {
      if (owner is sbx200dc)
      {
        eventSink = (sbx200dc)(owner);
      }

      inputFile = "";
      outputFile = "";
      dataFile = "";
      tempPath = "";
      inputStream = null;
      outputStream = null;
      dataStream = null;
      hashAlgorithm = (int)(32767);
      verifier = new SBMessages.TElMessageVerifier((SBBaseClasses.Component)(null));
      verifier.OnCertIDs += new SBMessages.TSBCertIDsEvent(this.HandleCertIDs);
      knownCertificatesHolder = new sbx200u();
      knownCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)(null));
      verifier.CertStorage = knownCertStorage;
      certificates = new sbx200u();
      signedAttributes = new sbx200az();
      unsignedAttributes = new sbx200az();
      signingCertificateHolder = new sbx200w();
      tsaCertificateHolder = new sbx200w();
      timestamp = new sbx200al();
      knownCertificatesHolder = new sbx200u();
      signingCertificate = null;
      // knownCertificates starts as the empty holder rather than null, so the RSA path sees an
      // empty list until certificates are supplied.
      knownCertificates = knownCertificatesHolder;
      tsaCertificate = null;
      sbx200k8.a().j();
    }

    /// <summary>
    /// Hands the verifier, timestamp, storage, lists and holder objects to sbx200jo.a one by one,
    /// emptying the certificate and attribute lists before theirs, and finishes with the base
    /// class's cj.
    /// </summary>
    public override void cj()
    {
      var self = this;
      object obj = verifier;
      sbx200jo.a(ref obj);
      verifier = ((SBMessages.TElMessageVerifier)(obj));
      obj = timestamp;
      sbx200jo.a(ref obj);
      timestamp = ((sbx200al)(obj));
      obj = knownCertStorage;
      sbx200jo.a(ref obj);
      knownCertStorage = ((SBCustomCertStorage.TElMemoryCertStorage)(obj));
      self.ClearCertificates();
      obj = certificates;
      sbx200jo.a(ref obj);
      certificates = ((sbx200u)(obj));
      obj = knownCertificatesHolder;
      sbx200jo.a(ref obj);
      knownCertificatesHolder = ((sbx200u)(obj));
      self.ClearAttributes();
      obj = signedAttributes;
      sbx200jo.a(ref obj);
      signedAttributes = ((sbx200az)(obj));
      obj = unsignedAttributes;
      sbx200jo.a(ref obj);
      unsignedAttributes = ((sbx200az)(obj));
      obj = signingCertificateHolder;
      sbx200jo.a(ref obj);
      signingCertificateHolder = ((sbx200w)(obj));
      obj = tsaCertificateHolder;
      sbx200jo.a(ref obj);
      tsaCertificateHolder = ((sbx200w)(obj));
      obj = knownCertificatesHolder;
      sbx200jo.a(ref obj);
      knownCertificatesHolder = ((sbx200u)(obj));
      base.cj();
    }
    #endregion

    #region Public static methods
    /// <summary>
    /// Static helpers passing the shared ni.a descriptor to the registration methods b and a
    /// further down.
    /// </summary>
    public static void e()
    {
      b((sbx200t.lj)(ni.a));
    }

    public static void c()
    {
      a((sbx200t.lj)(ni.a));
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Enveloped verification. It needs an input file, stream or non-empty bytes; a file together
    /// with a stream is rejected, bytes are used only when neither is given, and a named input file
    /// must exist. An output file together with an output stream is also rejected. It then clears
    /// earlier results, reloads known certificates, verifies input into output and gathers the
    /// results.
    /// </summary>
    [sbx200jg("Verify")]
    public void @as()
    {
      var self = this;
      bool noInput;
      if (sbx200jo.y(inputFile) ? (inputStream == null) : false)
      {
        noInput = ((inputBytes != null) ? inputBytes.Length : 0) == 0;
      }
      else
      {
        noInput = false;
      }

      if (noInput)
      {
        sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
      }

      if (sbx200jo.y(inputFile) ? false : (inputStream != null))
      {
        sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
      }

      if ((sbx200jo.y(inputFile) ? false : !System.IO.File.Exists(inputFile)))
      {
        sbx200jo.b(28311553, "The input file does not exist");
      }

      if (sbx200jo.y(outputFile) ? false : (outputStream != null))
      {
        sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
      }

      self.ClearResults();
      self.ResetVerification();
      Stream input;
      // Input precedence: named file first, then a stream built from inputBytes when no caller
      // stream is set, otherwise the caller's stream.
      if (!sbx200jo.y(inputFile))
      {
        input = sbx200ki.e(inputFile);
      }
      else if (inputStream == null)
      {
        input = sbx200ki.b((byte[])(inputBytes));
      }
      else
      {
        input = inputStream;
      }

      try
      {
        Stream output;
        // Output precedence: named file first, then a new MemoryStream when no caller stream is
        // set, so the content can be returned through OutputBytes.
        if (!sbx200jo.y(outputFile))
        {
          output = sbx200ki.d(outputFile);
        }
        else if (outputStream == null)
        {
          output = new MemoryStream();
        }
        else
        {
          output = outputStream;
        }

        try
        {
          self.a((int)(0), "MessageVerifier.BeforeVerify.MessageVerifier", verifier);
          int result = verifier.Verify(input, output, (long)(0));
          self.a((int)(0), "MessageVerifier.AfterVerify.MessageVerifier", verifier);
          // OutputBytes is filled only in the MemoryStream case; with a file or caller stream it
          // keeps what ClearResults left.
          if (sbx200jo.y(outputFile) ? (outputStream == null) : false)
          {
            outputBytes = (byte[])(sbx200ki.b((Stream)output));
          }

          self.ExtractCertificates();
          self.ExtractAttributes();
          self.ProcessVerificationResult((int)(result));
        }
        finally
        {
          // Caller-supplied streams are left untouched; only streams opened or created here are
          // handed to sbx200jo.a.
          if (output != outputStream)
          {
            object obj = output;
            sbx200jo.a(ref obj);
            output = ((Stream)obj);
          }
        }
      }
      finally
      {
        if (input != inputStream)
        {
          object obj = input;
          sbx200jo.a(ref obj);
          input = ((Stream)obj);
        }
      }
    }

    /// <summary>
    /// Detached verification. The same input rules as Verify apply, plus matching rules for the
    /// data file, stream or bytes. The input is then classified: type 2 goes to
    /// VerifyDetachedMessage, and any other type (1 or 3) is treated as a raw RSA signature over
    /// the data.
    /// </summary>
    [sbx200jg("VerifyDetached")]
    public void at()
    {
      var self = this;
      bool noInput;
      if (sbx200jo.y(inputFile) ? (inputStream == null) : false)
      {
        noInput = ((inputBytes != null) ? inputBytes.Length : 0) == 0;
      }
      else
      {
        noInput = false;
      }

      if (noInput)
      {
        sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
      }

      if (sbx200jo.y(inputFile) ? false : (inputStream != null))
      {
        sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
      }

      if ((sbx200jo.y(inputFile) ? false : !System.IO.File.Exists(inputFile)))
      {
        sbx200jo.b(28311553, "The input file does not exist");
      }

      bool noData;
      if (sbx200jo.y(dataFile) ? (dataStream == null) : false)
      {
        noData = ((dataBytes != null) ? dataBytes.Length : 0) == 0;
      }
      else
      {
        noData = false;
      }

      if (noData)
      {
        sbx200jo.b(1048578, "Neither data filename nor a data stream have been provided");
      }

      if (sbx200jo.y(dataFile) ? false : (dataStream != null))
      {
        sbx200jo.b(1048578, "Either data filename or data stream should be specified, but not both");
      }

      if ((sbx200jo.y(dataFile) ? false : !System.IO.File.Exists(dataFile)))
      {
        sbx200jo.b(28311554, "Data file does not exist");
      }

      // Unlike Verify, this leaves ResetVerification to VerifyDetachedMessage; the RSA path sets
      // the validity code in each of its own branches.
      self.ClearResults();
      Stream input;
      if (!sbx200jo.y(inputFile))
      {
        input = sbx200ki.e(inputFile);
      }
      else if (inputStream == null)
      {
        input = sbx200ki.b((byte[])(inputBytes));
      }
      else
      {
        input = inputStream;
      }

      try
      {
        int signatureType = (int)(self.DetectSignatureType(input));
        if (signatureType == 2)
        {
          Stream data;
          if (!sbx200jo.y(dataFile))
          {
            data = sbx200ki.e(dataFile);
          }
          else if (dataStream == null)
          {
            data = sbx200ki.b((byte[])(dataBytes));
          }
          else
          {
            data = dataStream;
          }

          try
          {
            self.VerifyDetachedMessage(data, input);
          }
          finally
          {
            if (data != dataStream)
            {
              object obj = data;
              sbx200jo.a(ref obj);
              data = ((Stream)obj);
            }
          }
        }
        else
        {
          // The RSA branch builds fresh signature and data streams through sbx200jo.o and
          // sbx200ki.a instead of reusing the classification stream; for a named input file that
          // earlier stream is handed to sbx200jo.a first.
          Stream signature;
          if (!sbx200jo.y(inputFile))
          {
            object obj = input;
            sbx200jo.a(ref obj);
            input = ((Stream)obj);
            signature = sbx200jo.o(inputFile);
          }
          else if (inputStream == null)
          {
            signature = sbx200ki.a((byte[])(inputBytes));
          }
          else
          {
            signature = inputStream;
          }

          try
          {
            Stream data;
            if (!sbx200jo.y(dataFile))
            {
              data = sbx200jo.o(dataFile);
            }
            else if (dataStream == null)
            {
              data = sbx200ki.a((byte[])(dataBytes));
            }
            else
            {
              data = dataStream;
            }

            try
            {
              self.VerifyDetachedRsa(data, signature);
            }
            finally
            {
              if (data != dataStream)
              {
                object obj = data;
                sbx200jo.a(ref obj);
                data = ((Stream)obj);
              }
            }
          }
          finally
          {
            if (signature != inputStream)
            {
              object obj = signature;
              sbx200jo.a(ref obj);
              signature = ((Stream)obj);
            }
          }
        }
      }
      finally
      {
        // input may have been reassigned from sbx200jo.a in the RSA branch, so it is tested for
        // null before the outer cleanup.
        if ((input != null) ? input != inputStream : false)
        {
          object obj = input;
          sbx200jo.a(ref obj);
          input = ((Stream)obj);
        }
      }
    }

    /// <summary>
    /// Applies the same input checks as Verify, then only classifies the input (1, 2 or 3) without
    /// touching any stored verification results; streams opened here are handed to sbx200jo.a
    /// afterwards.
    /// </summary>
    [sbx200jg("GetSignatureType")]
    [return: sbx200jl("SignatureType")]
    public int au()
    {
      var self = this;
      bool noInput;
      if (sbx200jo.y(inputFile) ? (inputStream == null) : false)
      {
        noInput = ((inputBytes != null) ? inputBytes.Length : 0) == 0;
      }
      else
      {
        noInput = false;
      }

      if (noInput)
      {
        sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
      }

      if (sbx200jo.y(inputFile) ? false : (inputStream != null))
      {
        sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
      }

      if ((sbx200jo.y(inputFile) ? false : !System.IO.File.Exists(inputFile)))
      {
        sbx200jo.b(28311553, "The input file does not exist");
      }

      Stream input;
      if (!sbx200jo.y(inputFile))
      {
        input = sbx200ki.e(inputFile);
      }
      else if (inputStream == null)
      {
        input = sbx200ki.b((byte[])(inputBytes));
      }
      else
      {
        input = inputStream;
      }

      try
      {
        return self.DetectSignatureType(input);
      }
      finally
      {
        if (input != inputStream)
        {
          object obj = input;
          sbx200jo.a(ref obj);
          input = ((Stream)obj);
        }
      }
    }
    #endregion

    #region Public properties
    public string InputFile
    {
      get
      {
        var self = this;
        return self.x();
      }

      set
      {
        var self = this;
        self.b(value);
      }

    }

    public string OutputFile
    {
      get
      {
        var self = this;
        return self.y();
      }

      set
      {
        var self = this;
        self.c(value);
      }

    }

    public string DataFile
    {
      get
      {
        var self = this;
        return self.z();
      }

      set
      {
        var self = this;
        self.d(value);
      }

    }

    public Stream InputStream
    {
      get
      {
        var self = this;
        return self.aa();
      }

      set
      {
        var self = this;
        self.b(value);
      }

    }

    public Stream OutputStream
    {
      get
      {
        var self = this;
        return self.ab();
      }

      set
      {
        var self = this;
        self.c(value);
      }

    }

    public Stream DataStream
    {
      get
      {
        var self = this;
        return self.ac();
      }

      set
      {
        var self = this;
        self.d(value);
      }

    }

    public byte[] InputBytes
    {
      get
      {
        var self = this;
        return self.ad();
      }

      set
      {
        var self = this;
        self.a(value);
      }

    }

    /// <summary>
    /// Read-only; Verify fills it only when neither an output file nor an output stream is set.
    /// </summary>
    public byte[] OutputBytes
    {
      get
      {
        var self = this;
        return self.ae();
      }

    }

    public byte[] DataBytes
    {
      get
      {
        var self = this;
        return self.af();
      }

      set
      {
        var self = this;
        self.b(value);
      }

    }

    /// <summary>
    /// After any non-null assignment the getter returns the internal holder, not the caller's
    /// object.
    /// </summary>
    public sbx200u KnownCertificates
    {
      get
      {
        var self = this;
        return self.ag();
      }

      set
      {
        var self = this;
        self.a(value);
      }

    }

    /// <summary>
    /// Exposed under the name SignatureValidity; the values follow the codes described at
    /// signatureValidity.
    /// </summary>
    [sbx200jl("SignatureValidity")]
    public int SignatureValidationResult
    {
      get
      {
        var self = this;
        return self.o();
      }
    }

    public sbx200u Certificates
    {
      get
      {
        var self = this;
        return self.p();
      }
    }

    public sbx200az SignedAttributes
    {
      get
      {
        var self = this;
        return self.r();
      }
    }

    public sbx200az UnsignedAttributes
    {
      get
      {
        var self = this;
        return self.s();
      }
    }

    /// <summary>
    /// Setting this affects only the RSA detached check, because message verifications replace it
    /// with the algorithm found in the message.
    /// </summary>
    public string HashAlgorithm
    {
      get
      {
        var self = this;
        return self.t();
      }

      set
      {
        var self = this;
        self.a(value);
      }

    }

    public string ContentType
    {
      get
      {
        var self = this;
        return self.u();
      }
    }

    public string ClaimedSigningTime
    {
      get
      {
        var self = this;
        return self.v();
      }
    }

    /// <summary>
    /// Taken from the first timestamp, whereas ClaimedSigningTime comes from the signing time
    /// carried in the signed data.
    /// </summary>
    public string ValidatedSigningTime
    {
      get
      {
        var self = this;
        return self.w();
      }
    }

    public sbx200w SigningCertificate
    {
      get
      {
        var self = this;
        return self.ah();
      }
    }

    public sbx200w TSACertificate
    {
      get
      {
        var self = this;
        return self.ai();
      }
    }

    public bool Timestamped
    {
      get
      {
        var self = this;
        return self.aj();
      }
    }

    public sbx200al Timestamp
    {
      get
      {
        var self = this;
        return self.al();
      }
    }
    #endregion

    #region Public events
    /// <summary>
    /// Subscribers are combined into signatureFoundHandler with Delegate.Combine and removed with
    /// Delegate.Remove.
    /// </summary>
    [sbx200jj("SignatureFound")]
    public event sbx200sk OnSignatureFound
    {
      add
      {
        signatureFoundHandler = (sbx200sk)(System.Delegate.Combine(signatureFoundHandler, value));
      }

      remove
      {
        signatureFoundHandler = (sbx200sk)(System.Delegate.Remove(signatureFoundHandler, value));
      }

    }

    /// <summary>
    /// Same pattern as OnSignatureFound, storing subscribers in signatureValidatedHandler.
    /// </summary>
    [sbx200jj("SignatureValidated")]
    public event sbx200sl OnSignatureValidated
    {
      add
      {
        signatureValidatedHandler = (sbx200sl)(System.Delegate.Combine(signatureValidatedHandler, value));
      }

      remove
      {
        signatureValidatedHandler = (sbx200sl)(System.Delegate.Remove(signatureValidatedHandler, value));
      }

    }
    #endregion

    #region Registration
    /// <summary>
    /// Returns the shared descriptor instance for this component type.
    /// </summary>
    public override sbx200t.lj cd()
    {
      return ni.a;
    }

    public static void b(sbx200t.lj info)
    {
      sbx200t.b(info);
    }

    public static void a(sbx200t.lj info)
    {
      sbx200t.a(info);
    }
    #endregion

    /// <summary>
    /// Descriptor for this component type: one instance is created in the static constructor, ce
    /// reports the type, cf builds a new sbx200dd for the given owner, and cg and ch forward to the
    /// static methods b and a.
    /// </summary>
    public class ni : sbx200kg.li
    {
      public static readonly sbx200dd.ni a;

      protected ni()
      {
      }

      static ni()
      {
        a = new sbx200dd.ni();
      }

      public override System.Type ce()
      {
        return typeof(sbx200dd);
      }

      public override object cf(object owner, object ownerData)
      {
        return new sbx200dd((object)(owner), (object)(ownerData));
      }

      public override void cg()
      {
        sbx200dd.b((sbx200t.lj)(this));
      }

      public override void ch()
      {
        sbx200dd.a((sbx200t.lj)(this));
      }

    }

  }

}
