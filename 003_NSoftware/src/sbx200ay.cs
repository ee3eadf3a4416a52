/// <summary>
/// Stores option values used around CMS and CAdES signatures and certificate-chain validation.
/// Chain-validation settings live in the owned awg object, and the other switches sit in local
/// fields and two CMS bit masks. Typed properties reach these values through small getter and
/// setter methods. The overridden cb and cc expose the same values by name as strings, asking awg
/// first, then this class's names, then the base class. Handler methods pass certificate validators
/// to awg and copy results and log text back into it, and forward signature and timestamp callbacks
/// to virtual hooks. The nested lw singleton describes the type, creates instances and hands itself
/// to sbx200t's static b and a.
/// </summary>
public class sbx200ay : sbx200kg
{
    /// <summary>
    /// Every public property of this class reads and writes through this object.
    /// ForceCompleteChainValidation does too. Replacing the reference therefore changes all of
    /// those values at once.
    /// </summary>
    protected sbx200k2 awg;
    /// <summary>
    /// awh through awp back the protected boolean properties, each through one getter and setter
    /// pair below; their starting values are set in the constructor.
    /// </summary>
    protected bool awh;
    protected bool awi;
    protected bool awj;
    protected bool awk;
    protected bool awl;
    protected bool awm;
    protected bool awn;
    protected bool awo;
    protected bool awp;
    protected SBCustomCertStorage.TElMemoryCertStorage awq;
    /// <summary>
    /// awr and aws have no typed property: they are read and written by name through cb and cc, as
    /// UseUndefSize and SuppressValuesInC.
    /// </summary>
    protected bool awr;
    protected bool aws;
    /// <summary>
    /// Strings behind the TspHashAlgorithm and TspReqPolicy names; both start empty.
    /// </summary>
    protected string awt;
    protected string awu;
    /// <summary>
    /// awv and aww are bit masks for the CmsOpt names: awv holds bits explicitly switched on and
    /// aww bits explicitly switched off. Both start at zero, and f(int, bool) clears a bit in one
    /// mask whenever it sets it in the other.
    /// </summary>
    protected int awv;
    protected int aww;
    /// <summary>
    /// Unlike the other protected boolean getters, this one reads awg instead of a local field.
    /// </summary>
    protected bool cx()
    {
        bool result = awg.ForceCompleteChainValidation;
        return result;
    }

    protected void b(bool value)
    {
        awg.ForceCompleteChainValidation = value;
    }

    protected bool cy()
    {
        bool result = awh;
        return result;
    }

    protected void c(bool value)
    {
        awh = value;
    }

    protected bool cz()
    {
        bool result = awi;
        return result;
    }

    protected void d(bool value)
    {
        awi = value;
    }

    protected bool c0()
    {
        bool result = awj;
        return result;
    }

    protected void e(bool value)
    {
        awj = value;
    }

    protected bool c1()
    {
        bool result = awk;
        return result;
    }

    protected void f(bool value)
    {
        awk = value;
    }

    protected bool c2()
    {
        bool result = awl;
        return result;
    }

    protected void g(bool value)
    {
        awl = value;
    }

    protected bool c3()
    {
        bool result = awm;
        return result;
    }

    protected void h(bool value)
    {
        awm = value;
    }

    protected bool c4()
    {
        bool result = awn;
        return result;
    }

    protected void i(bool value)
    {
        awn = value;
    }

    protected bool c5()
    {
        bool result = awo;
        return result;
    }

    protected void j(bool value)
    {
        awo = value;
    }

    protected bool c6()
    {
        bool result = awp;
        return result;
    }

    protected void k(bool value)
    {
        awp = value;
    }

    /// <summary>
    /// Sets the flag's bits in one mask and clears them in the other, so after a call no bit is in
    /// both. Example: f(4, true) on awv=0, aww=4 gives awv=4, aww=0, and then f(4, false) gives
    /// awv=0, aww=4. Other overloads named f take bool, int and sbx200u, so the argument types
    /// decide which one a call reaches.
    /// </summary>
    protected void f(int flag, bool enabled)
    {
        if (enabled)
        {
            awv |= flag;
            aww &= ~flag;
        }
        else
        {
            aww |= flag;
            awv &= ~flag;
        }
    }

    /// <summary>
    /// Returns true only when every bit of flag is set in awv. A bit found in aww and a bit found
    /// in neither mask both give false, so an untouched option reads the same as a disabled one.
    /// With the two-bit flag 3 and awv=1 the result is false.
    /// </summary>
    protected bool e(int flag)
    {
        bool result;
        if ((awv & flag) == flag)
        {
            result = true;
        }
        else if ((aww & flag) == flag)
        {
            result = false;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns an option value as a string. awg gets the first chance, so any name it accepts
    /// through ck is answered by awg.cl before the checks below are reached. The named booleans
    /// come from their properties. Each CmsOpt name tests one power-of-two bit, from 1 up to
    /// 131072, through e(int). Any name not matched goes to base.cb.
    /// </summary>
    protected override string cb(string name)
    {
        sbx200ay self = this;
        string result;
        if (awg.ck(name))
        {
            result = awg.cl(name);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
        {
            // This is the public property, which itself reads awg.
            result = sbx200ay.lw.a.a(self.IgnoreChainValidationErrors);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "DeepTimestampValidation", true))
        {
            result = sbx200ay.lw.a.a(self.DeepTimestampValidation);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "DeepCountersignatureValidation", true))
        {
            result = sbx200ay.lw.a.a(self.DeepCountersignatureValidation);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AllowPartialValidationInfo", true))
        {
            result = sbx200ay.lw.a.a(self.AllowPartialValidationInfo);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "SkipValidationTimestampedSignatures", true))
        {
            result = sbx200ay.lw.a.a(self.SkipValidationTimestampedSignatures);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ReportInvalidTimestamps", true))
        {
            result = sbx200ay.lw.a.a(self.ReportInvalidTimestamps);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferenceToSigningCert", true))
        {
            result = sbx200ay.lw.a.a(self.AddReferenceToSigningCert);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferencesToIrrevocableCerts", true))
        {
            result = sbx200ay.lw.a.a(self.AddReferencesToIrrevocableCerts);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferencesToAllUsedCertsAndRevInfo", true))
        {
            result = sbx200ay.lw.a.a(self.AddReferencesToAllUsedCertsAndRevInfo);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseArchivalTimestampV3", true))
        {
            result = sbx200ay.lw.a.a(self.UseArchivalTimestampV3);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertMessageDigests", true))
        {
            // Each CmsOpt name owns one bit; these constants must stay in step with the same names
            // in cc, or reading and writing would touch different bits.
            result = sbx200ay.lw.a.a(self.e(1));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertSigningTime", true))
        {
            result = sbx200ay.lw.a.a(self.e(2));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertContentType", true))
        {
            result = sbx200ay.lw.a.a(self.e(4));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGeneralizedTimeFormat", true))
        {
            result = sbx200ay.lw.a.a(self.e(8));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToMessage", true))
        {
            result = sbx200ay.lw.a.a(self.e(16));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToAttributes", true))
        {
            result = sbx200ay.lw.a.a(self.e(32));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptImzagerMIMCompatibility", true))
        {
            result = sbx200ay.lw.a.a(self.e(64));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptForceSigningCertificateV2Usage", true))
        {
            result = sbx200ay.lw.a.a(self.e(128));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptAnnexKArchiveTimestampV2Mode", true))
        {
            result = sbx200ay.lw.a.a(self.e(256));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDigitPADSSCompatibility", true))
        {
            result = sbx200ay.lw.a.a(self.e(512));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCompareRDNAsStrings", true))
        {
            result = sbx200ay.lw.a.a(self.e(1024));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIgnoreDERReqInArchiveTimestamps", true))
        {
            result = sbx200ay.lw.a.a(self.e(2048));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptSkipEnvContentInfoOnSigArchival", true))
        {
            result = sbx200ay.lw.a.a(self.e(4096));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGenericSigAlgorithmOIDs", true))
        {
            result = sbx200ay.lw.a.a(self.e(8192));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUsePlainContentForTimestampHashes", true))
        {
            result = sbx200ay.lw.a.a(self.e(16384));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseATSHashIndexV1", true))
        {
            result = sbx200ay.lw.a.a(self.e(32768));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCheckATSHashIndexElements", true))
        {
            result = sbx200ay.lw.a.a(self.e(65536));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDEREncodeContentForATSv2", true))
        {
            result = sbx200ay.lw.a.a(self.e(131072));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true))
        {
            // UseUndefSize and SuppressValuesInC read their fields directly, since no property
            // wraps them.
            result = sbx200ay.lw.a.a(awr);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "SuppressValuesInC", true))
        {
            result = sbx200ay.lw.a.a(aws);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
        {
            result = sbx200ay.lw.a.a(awt);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
        {
            result = sbx200ay.lw.a.a(awu);
        }
        else
        {
            // Names not matched above are answered by the base class.
            result = base.cb(name);
        }
        return result;
    }

    /// <summary>
    /// Writes an option from a string, checking in the same order as cb: names awg accepts go to
    /// awg.cm, then this class's names, then base.cc. Each boolean conversion receives the option's
    /// current value together with the text.
    /// </summary>
    protected override void cc(string name, string value)
    {
        sbx200ay self = this;
        if (awg.ck(name))
        {
            awg.cm(name, value);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
        {
            self.IgnoreChainValidationErrors = sbx200ay.lw.a.a(value, self.IgnoreChainValidationErrors);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "DeepTimestampValidation", true))
        {
            self.DeepTimestampValidation = sbx200ay.lw.a.a(value, self.DeepTimestampValidation);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "DeepCountersignatureValidation", true))
        {
            self.DeepCountersignatureValidation = sbx200ay.lw.a.a(value, self.DeepCountersignatureValidation);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AllowPartialValidationInfo", true))
        {
            self.AllowPartialValidationInfo = sbx200ay.lw.a.a(value, self.AllowPartialValidationInfo);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "SkipValidationTimestampedSignatures", true))
        {
            self.SkipValidationTimestampedSignatures = sbx200ay.lw.a.a(value, self.SkipValidationTimestampedSignatures);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ReportInvalidTimestamps", true))
        {
            self.ReportInvalidTimestamps = sbx200ay.lw.a.a(value, self.ReportInvalidTimestamps);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferenceToSigningCert", true))
        {
            self.AddReferenceToSigningCert = sbx200ay.lw.a.a(value, self.AddReferenceToSigningCert);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferencesToIrrevocableCerts", true))
        {
            self.AddReferencesToIrrevocableCerts = sbx200ay.lw.a.a(value, self.AddReferencesToIrrevocableCerts);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AddReferencesToAllUsedCertsAndRevInfo", true))
        {
            self.AddReferencesToAllUsedCertsAndRevInfo = sbx200ay.lw.a.a(value, self.AddReferencesToAllUsedCertsAndRevInfo);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseArchivalTimestampV3", true))
        {
            self.UseArchivalTimestampV3 = sbx200ay.lw.a.a(value, self.UseArchivalTimestampV3);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertMessageDigests", true))
        {
            // The current bit state comes from e(1), and the result is stored through f(int,
            // bool), which updates both awv and aww.
            self.f(1, sbx200ay.lw.a.a(value, self.e(1)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertSigningTime", true))
        {
            self.f(2, sbx200ay.lw.a.a(value, self.e(2)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertContentType", true))
        {
            self.f(4, sbx200ay.lw.a.a(value, self.e(4)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGeneralizedTimeFormat", true))
        {
            self.f(8, sbx200ay.lw.a.a(value, self.e(8)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToMessage", true))
        {
            self.f(16, sbx200ay.lw.a.a(value, self.e(16)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToAttributes", true))
        {
            self.f(32, sbx200ay.lw.a.a(value, self.e(32)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptImzagerMIMCompatibility", true))
        {
            self.f(64, sbx200ay.lw.a.a(value, self.e(64)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptForceSigningCertificateV2Usage", true))
        {
            self.f(128, sbx200ay.lw.a.a(value, self.e(128)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptAnnexKArchiveTimestampV2Mode", true))
        {
            self.f(256, sbx200ay.lw.a.a(value, self.e(256)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDigitPADSSCompatibility", true))
        {
            self.f(512, sbx200ay.lw.a.a(value, self.e(512)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCompareRDNAsStrings", true))
        {
            self.f(1024, sbx200ay.lw.a.a(value, self.e(1024)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIgnoreDERReqInArchiveTimestamps", true))
        {
            self.f(2048, sbx200ay.lw.a.a(value, self.e(2048)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptSkipEnvContentInfoOnSigArchival", true))
        {
            self.f(4096, sbx200ay.lw.a.a(value, self.e(4096)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGenericSigAlgorithmOIDs", true))
        {
            self.f(8192, sbx200ay.lw.a.a(value, self.e(8192)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUsePlainContentForTimestampHashes", true))
        {
            self.f(16384, sbx200ay.lw.a.a(value, self.e(16384)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseATSHashIndexV1", true))
        {
            self.f(32768, sbx200ay.lw.a.a(value, self.e(32768)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCheckATSHashIndexElements", true))
        {
            self.f(65536, sbx200ay.lw.a.a(value, self.e(65536)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDEREncodeContentForATSv2", true))
        {
            self.f(131072, sbx200ay.lw.a.a(value, self.e(131072)));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true))
        {
            awr = sbx200ay.lw.a.a(value, awr);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "SuppressValuesInC", true))
        {
            aws = sbx200ay.lw.a.a(value, aws);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
        {
            // Unlike the boolean cases, the string options pass only the text to lw.a.b, without
            // the previous value.
            awt = sbx200ay.lw.a.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
        {
            awu = sbx200ay.lw.a.b(value);
        }
        else
        {
            // Names not handled here are passed on to the base class.
            base.cc(name, value);
        }
    }
    [sbx200ji]
    protected bool ForceCompleteChainValidation
    {
        get
        {
            sbx200ay self = this;
            return self.cx();
        }

        set
        {
            sbx200ay self = this;
            self.b(value);
        }
    }

    [sbx200ji]
    protected bool DeepTimestampValidation
    {
        get
        {
            sbx200ay self = this;
            return self.cy();
        }

        set
        {
            sbx200ay self = this;
            self.c(value);
        }
    }

    [sbx200ji]
    protected bool DeepCountersignatureValidation
    {
        get
        {
            sbx200ay self = this;
            return self.cz();
        }

        set
        {
            sbx200ay self = this;
            self.d(value);
        }
    }

    /// <summary>
    /// The setter calls e(bool), which writes awj, not the flag test e(int); overload resolution on
    /// the argument type picks the method.
    /// </summary>
    [sbx200ji]
    protected bool AllowPartialValidationInfo
    {
        get
        {
            sbx200ay self = this;
            return self.c0();
        }

        set
        {
            sbx200ay self = this;
            self.e(value);
        }
    }

    /// <summary>
    /// The setter reaches f(bool), which writes awk, not the flag writer f(int, bool).
    /// </summary>
    [sbx200ji]
    protected bool SkipValidationTimestampedSignatures
    {
        get
        {
            sbx200ay self = this;
            return self.c1();
        }

        set
        {
            sbx200ay self = this;
            self.f(value);
        }
    }

    [sbx200ji]
    protected bool ReportInvalidTimestamps
    {
        get
        {
            sbx200ay self = this;
            return self.c2();
        }

        set
        {
            sbx200ay self = this;
            self.g(value);
        }
    }

    [sbx200ji]
    protected bool AddReferenceToSigningCert
    {
        get
        {
            sbx200ay self = this;
            return self.c3();
        }

        set
        {
            sbx200ay self = this;
            self.h(value);
        }
    }

    [sbx200ji]
    protected bool AddReferencesToIrrevocableCerts
    {
        get
        {
            sbx200ay self = this;
            return self.c4();
        }

        set
        {
            sbx200ay self = this;
            self.i(value);
        }
    }

    [sbx200ji]
    protected bool AddReferencesToAllUsedCertsAndRevInfo
    {
        get
        {
            sbx200ay self = this;
            return self.c5();
        }

        set
        {
            sbx200ay self = this;
            self.j(value);
        }
    }

    [sbx200ji]
    protected bool UseArchivalTimestampV3
    {
        get
        {
            sbx200ay self = this;
            return self.c6();
        }

        set
        {
            sbx200ay self = this;
            self.k(value);
        }
    }

    /// <summary>
    /// Copies list entries into a PKCS#7 attribute set. target is optionally cleared and then
    /// resized to source.Count. For each entry, the OID string from c() is converted with StrToOID
    /// and the value from e() is added to that index's value list. A null source leaves target as
    /// it is after the optional clear. Example: a three-entry source sets Count to 3 and runs the
    /// loop for indexes 0, 1 and 2; an empty source sets Count to 0 and skips the loop.
    /// </summary>
    protected void a(sbx200az source, SBPKCS7Utils.TElPKCS7Attributes target, bool clear)
    {
        if (clear)
        {
            target.Clear();
        }
        if (source != null)
        {
            target.Count = source.Count;
            int index;
            int last = source.Count - 1;
            index = 0;
            // The do-while runs only when source has at least one entry; last is raised by one so
            // the loop stops after index Count-1.
            if (index <= last)
            {
                last++;
                do
                {
                    target[index] = SBStrUtils.__Global.StrToOID(source[index].c());
                    // Add appends to the index's existing value list; when clear is false, that
                    // list may already hold values.
                    target.get_Values(index).Add(source[index].e());
                    index++;
                }
                while (index != last);
            }
        }
    }

    /// <summary>
    /// Builds sbx200hy items from a PKCS#7 attribute set and appends each one to target through d.
    /// The OID is turned back into a string with OIDToStr, and only the first value of each
    /// attribute is taken, so further values are not carried over. A null source leaves target
    /// untouched apart from the optional clear.
    /// </summary>
    protected void a(SBPKCS7Utils.TElPKCS7Attributes source, sbx200az target, bool clear)
    {
        if (clear)
        {
            target.Clear();
        }
        if (source != null)
        {
            int index;
            sbx200hy attribute;
            int last = source.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    attribute = new sbx200hy();
                    attribute.OID = SBStrUtils.__Global.OIDToStr(source[index]);
                    attribute.Value = source.get_Values(index)[0];
                    target.d((object)attribute);
                    index++;
                }
                while (index != last);
            }
        }
    }

    /// <summary>
    /// Prepares a certificate validator: awg and then its CertValidatorTuner each receive it. The
    /// CRL lookup switch is set last, so it ends up true whatever those two calls set. The
    /// validator is passed by ref, but this method does not replace it.
    /// </summary>
    protected void a(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
    {
        awg.a(validator);
        awg.CertValidatorTuner.a(validator);
        validator.LookupCRLByNameIfDPNotPresent = true;
    }

    /// <summary>
    /// Collects the outcome of one validation. The validator's log text is appended to
    /// awg.ValidationLog, so logs from several runs build up. The result and details are
    /// overwritten, so the last call wins. The tuner receives the validator back through b only
    /// after those values are read.
    /// </summary>
    protected void a(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
    {
        awg.ValidationLog = awg.ValidationLog + validator.InternalLogger.Log.Text;
        awg.ChainValidationResult = sbx200kj.a(validity);
        awg.ChainValidationDetails = sbx200kj.q(reason);
        awg.CertValidatorTuner.b(validator);
    }

    /// <summary>
    /// Narrows sender to a CAdES signature processor, using null when sender is any other type, and
    /// hands everything to the virtual hook o; an override of o must accept a null processor.
    /// </summary>
    protected void a(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage storage)
    {
        SBCAdES.TElCAdESSignatureProcessor processor;
        if (sender is SBCAdES.TElCAdESSignatureProcessor)
        {
            processor = sender as SBCAdES.TElCAdESSignatureProcessor;
        }
        else
        {
            processor = null;
        }
        o(processor, signature, certificate, storage);
    }

    /// <summary>
    /// Does the same narrowing for timestamp callbacks and forwards to p.
    /// </summary>
    protected void a(object sender, SBCMS.TElCMSSignature signature, SBCMS.TSBCMSTimestampType timestampType, SBTSPClient.TElCustomTSPClient tspClient)
    {
        SBCAdES.TElCAdESSignatureProcessor processor;
        if (sender is SBCAdES.TElCAdESSignatureProcessor)
        {
            processor = sender as SBCAdES.TElCAdESSignatureProcessor;
        }
        else
        {
            processor = null;
        }
        p(processor, signature, timestampType, tspClient);
    }

    /// <summary>
    /// Empty in this class; derived classes override o and p to act on the forwarded callbacks.
    /// </summary>
    protected virtual void o(SBCAdES.TElCAdESSignatureProcessor processor, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage storage)
    {
    }


    protected virtual void p(SBCAdES.TElCAdESSignatureProcessor processor, SBCMS.TElCMSSignature signature, SBCMS.TSBCMSTimestampType timestampType, SBTSPClient.TElCustomTSPClient tspClient)
    {
    }

    /// <summary>
    /// Sets the defaults. Switched on: deep timestamp and countersignature validation, skipping
    /// validation of timestamped signatures, reporting invalid timestamps, and archival timestamp
    /// v3. Partial validation info and the three reference options start off. Both CMS masks start
    /// at zero, so every CmsOpt name reads false until it is set.
    /// </summary>
    public sbx200ay(object owner, object state)
        : base(owner, state)
    {
        awg = new sbx200k2();
        awh = true;
        awi = true;
        awj = false;
        awk = true;
        awl = true;
        awm = false;
        awn = false;
        awo = false;
        awp = true;
        // An empty memory certificate store created without an owning component; cj releases it
        // together with awg.
        awq = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
        awr = true;
        aws = false;
        awt = "";
        awu = "";
        awv = 0;
        aww = 0;
        sbx200k8.a().j();
    }

    /// <summary>
    /// Releases the owned objects, then lets the base class do its own cleanup. Each field goes
    /// through an object local because a ref argument must match the parameter type exactly.
    /// Whatever sbx200jo.a leaves in the local is cast back and stored in the field.
    /// </summary>
    public override void cj()
    {
        object item = awq;
        sbx200jo.a(ref item);
        awq = (SBCustomCertStorage.TElMemoryCertStorage)item;
        item = awg;
        sbx200jo.a(ref item);
        awg = (sbx200k2)item;
        base.cj();
    }

    /// <summary>
    /// e() and c() pass the shared descriptor lw.a to the static b and a. lw.cg and lw.ch make the
    /// same calls with the descriptor itself.
    /// </summary>
    public static void e()
    {
        b((sbx200t.lj)sbx200ay.lw.a);
    }

    public static void c()
    {
        a((sbx200t.lj)sbx200ay.lw.a);
    }

    /// <summary>
    /// The public getters and setters from here on only forward to awg and keep no copy in this
    /// class, so each read returns awg's current value.
    /// </summary>
    public int dh()
    {
        int result = awg.RevocationCheck;
        return result;
    }

    /// <summary>
    /// One of several overloads named f; this int version sets awg.RevocationCheck.
    /// </summary>
    public void f(int value)
    {
        awg.RevocationCheck = value;
    }

    public bool di()
    {
        bool result = awg.IgnoreChainValidationErrors;
        return result;
    }

    public void v(bool value)
    {
        awg.IgnoreChainValidationErrors = value;
    }

    public bool dj()
    {
        bool result = awg.OfflineMode;
        return result;
    }

    public void w(bool value)
    {
        awg.OfflineMode = value;
    }

    public sbx200u dk()
    {
        sbx200u result = awg.TrustedCertificates;
        return result;
    }

    public void c(sbx200u value)
    {
        awg.TrustedCertificates = value;
    }

    public sbx200u dl()
    {
        sbx200u result = awg.KnownCertificates;
        return result;
    }

    public void d(sbx200u value)
    {
        awg.KnownCertificates = value;
    }

    public sbx200u dm()
    {
        sbx200u result = awg.BlockedCertificates;
        return result;
    }

    public void e(sbx200u value)
    {
        awg.BlockedCertificates = value;
    }

    public sbx200ac dn()
    {
        sbx200ac result = awg.KnownCRLs;
        return result;
    }

    public void a(sbx200ac value)
    {
        awg.KnownCRLs = value;
    }

    public sbx200ad @do()
    {
        sbx200ad result = awg.KnownOCSPs;
        return result;
    }

    public void a(sbx200ad value)
    {
        awg.KnownOCSPs = value;
    }

    public int dp()
    {
        int result = awg.GracePeriod;
        return result;
    }

    public void g(int value)
    {
        awg.GracePeriod = value;
    }

    /// <summary>
    /// ValidationLog, ChainValidationResult and ChainValidationDetails have no setter here; within
    /// this class they are written only by the five-argument a handler above.
    /// </summary>
    public string dq()
    {
        string result = awg.ValidationLog;
        return result;
    }

    public int dr()
    {
        int result = awg.ChainValidationResult;
        return result;
    }

    public int ds()
    {
        int result = awg.ChainValidationDetails;
        return result;
    }

    /// <summary>
    /// The proxy, socket and TLS settings are returned exactly as awg holds them; this class offers
    /// no setter for them.
    /// </summary>
    public sbx200ae dt()
    {
        sbx200ae result = awg.Proxy;
        return result;
    }

    public sbx200af du()
    {
        sbx200af result = awg.SocketSettings;
        return result;
    }

    public sbx200ag dv()
    {
        sbx200ag result = awg.TLSSettings;
        return result;
    }

    public sbx200u dw()
    {
        sbx200u result = awg.TLSClientChain;
        return result;
    }

    /// <summary>
    /// f(sbx200u) sets the TLS client chain; TLSServerChain below has only a getter.
    /// </summary>
    public void f(sbx200u value)
    {
        awg.TLSClientChain = value;
    }

    public sbx200u dx()
    {
        sbx200u result = awg.TLSServerChain;
        return result;
    }

    /// <summary>
    /// The public properties wrap the forwarding methods above, and each setter picks its method by
    /// argument type: RevocationCheck reaches f(int), KnownCRLs and KnownOCSPs reach different a
    /// overloads, and TLSClientChain reaches f(sbx200u).
    /// </summary>
    public int RevocationCheck
    {
        get
        {
            sbx200ay self = this;
            return self.dh();
        }

        set
        {
            sbx200ay self = this;
            self.f(value);
        }
    }

    public bool IgnoreChainValidationErrors
    {
        get
        {
            sbx200ay self = this;
            return self.di();
        }

        set
        {
            sbx200ay self = this;
            self.v(value);
        }
    }

    public bool OfflineMode
    {
        get
        {
            sbx200ay self = this;
            return self.dj();
        }

        set
        {
            sbx200ay self = this;
            self.w(value);
        }
    }

    public sbx200u TrustedCertificates
    {
        get
        {
            sbx200ay self = this;
            return self.dk();
        }

        set
        {
            sbx200ay self = this;
            self.c(value);
        }
    }

    public sbx200u KnownCertificates
    {
        get
        {
            sbx200ay self = this;
            return self.dl();
        }

        set
        {
            sbx200ay self = this;
            self.d(value);
        }
    }

    public sbx200u BlockedCertificates
    {
        get
        {
            sbx200ay self = this;
            return self.dm();
        }

        set
        {
            sbx200ay self = this;
            self.e(value);
        }
    }

    public sbx200ac KnownCRLs
    {
        get
        {
            sbx200ay self = this;
            return self.dn();
        }

        set
        {
            sbx200ay self = this;
            self.a(value);
        }
    }

    public sbx200ad KnownOCSPs
    {
        get
        {
            sbx200ay self = this;
            return self.@do();
        }

        set
        {
            sbx200ay self = this;
            self.a(value);
        }
    }

    public int GracePeriod
    {
        get
        {
            sbx200ay self = this;
            return self.dp();
        }

        set
        {
            sbx200ay self = this;
            self.g(value);
        }
    }

    public string ValidationLog
    {
        get
        {
            sbx200ay self = this;
            return self.dq();
        }
    }

    [sbx200jl("ChainValidity")]
    public int ChainValidationResult
    {
        get
        {
            sbx200ay self = this;
            return self.dr();
        }
    }

    public int ChainValidationDetails
    {
        get
        {
            sbx200ay self = this;
            return self.ds();
        }
    }

    public sbx200ae Proxy
    {
        get
        {
            sbx200ay self = this;
            return self.dt();
        }
    }

    public sbx200af SocketSettings
    {
        get
        {
            sbx200ay self = this;
            return self.du();
        }
    }

    public sbx200ag TLSSettings
    {
        get
        {
            sbx200ay self = this;
            return self.dv();
        }
    }

    public sbx200u TLSClientChain
    {
        get
        {
            sbx200ay self = this;
            return self.dw();
        }

        set
        {
            sbx200ay self = this;
            self.f(value);
        }
    }

    public sbx200u TLSServerChain
    {
        get
        {
            sbx200ay self = this;
            return self.dx();
        }
    }

    /// <summary>
    /// Returns the shared descriptor rather than a new one, so every instance reports the same lw
    /// object.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return sbx200ay.lw.a;
    }

    /// <summary>
    /// b and a forward a descriptor to sbx200t's static b and a; the static e and c, and lw's cg
    /// and ch, all go through these two.
    /// </summary>
    public static void b(sbx200t.lj info)
    {
        sbx200t.b(info);
    }

    public static void a(sbx200t.lj info)
    {
        sbx200t.a(info);
    }

    /// <summary>
    /// Type descriptor for sbx200ay. A single shared instance, a, is created in the static
    /// constructor, and the constructor is protected. ce reports the described type, cf builds a
    /// new sbx200ay, and cg and ch route the descriptor to the static helpers.
    /// </summary>
    public class lw : sbx200kg.li
    {
        public static readonly sbx200ay.lw a;
        protected lw()
        {
        }

        static lw()
        {
            a = new sbx200ay.lw();
        }

        public override System.Type ce()
        {
            return typeof(sbx200ay);
        }

        /// <summary>
        /// Passes owner and state unchanged to the sbx200ay constructor, which sets every default.
        /// </summary>
        public override object cf(object owner, object state)
        {
            return new sbx200ay(owner, state);
        }

        public override void cg()
        {
            sbx200ay.b((sbx200t.lj)this);
        }

        public override void ch()
        {
            sbx200ay.a((sbx200t.lj)this);
        }

    }

}
