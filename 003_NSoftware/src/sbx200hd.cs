/*
 * Adapts a XAdES handler object (_xadesHandler, an sbx200kz) to the base verifier's lifecycle
 * hooks b1 to b8 and to its configuration hooks cb and cc. The constructor routes each handler
 * event to a Handle* method that passes it on to the sbx200hb object kept in dxi, and puts the
 * handler's processor on dxl. Verification goes through the overridden b2, b3 and b4. The update
 * operations first call LoadForUpdate, then act on the handler, then save through b7 if a document
 * was loaded. Most properties read or write a same-named handler member, and the nested pt class
 * is a singleton that creates instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

/*
 * XAdESVerifier
 * Represents an instrument for validation of XAdES signatures.
 */
[sbx200jc("XAdESVerifier", 1797, "")]
public partial class sbx200hd : sbx200he
{
    #region Pseudo Constructors
    /// <summary>
    /// Calls b1 before building the handler, so dxi is already set when the handler is created and
    /// subscribed. All handler events are subscribed before dxl.XAdESProcessor is taken from the
    /// handler's a(true). The output and configuration fields are then reset, so a new instance has
    /// no output target and _fileLoaded is false.
    /// </summary>
    public sbx200hd(object A_0, object A_1) : base(A_0, A_1)
    {
        b1(A_0);
        _xadesHandler = new sbx200kz();
        // Each subscription sends a handler event to one of the Handle* methods below, and that
        // method forwards it to dxi only when dxi is not null.
        _xadesHandler.OnTimestampFound += new sbx200lg(HandleTimestampFound);
        _xadesHandler.OnTimestampValidated += new sbx200lh(HandleTimestampValidated);
        _xadesHandler.OnChainValidated += new sbx200li(HandleChainValidated);
        _xadesHandler.OnStoreCertificate += new sbx200k3(HandleStoreCertificate);
        _xadesHandler.OnStoreCRL += new sbx200k4(HandleStoreCRL);
        _xadesHandler.OnStoreOCSPResponse += new sbx200k5(HandleStoreOCSPResponse);
        _xadesHandler.OnRetrieveCertificate += new sbx200lj(HandleRetrieveCertificate);
        _xadesHandler.OnRetrieveCRL += new sbx200lk(HandleRetrieveCRL);
        _xadesHandler.OnRetrieveOCSPResponse += new sbx200ll(HandleRetrieveOCSPResponse);
        ((sbx200k2)_xadesHandler).OnTLSCertValidate += new sbx200k6(HandleTLSCertValidate);
        _xadesHandler.OnTimestampNeeded += new sbx200k7(HandleTimestampNeeded);
        // b2 makes this same assignment again after resetting the handler, so the processor set
        // here only holds until the first prepare step.
        dxl.XAdESProcessor = _xadesHandler.a(true);
        _outputFile = "";
        _outputStream = null;
        _configuration = "";
        _fileLoaded = false;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Keeps A_0 only when it is an sbx200hb. Any other object leaves dxi as it was, and while dxi
    /// is null every Handle* forwarder drops its event.
    /// </summary>
    protected override void b1(object A_0)
    {
        if (A_0 is sbx200hb) {
            dxi = (sbx200hb)A_0;
        }
    }


    /// <summary>
    /// Runs the base preparation first. It then calls the handler's w, sets dyl, replaces
    /// dxl.XAdESProcessor with a new a(true) result and calls v, in that order. The final a(0, ...)
    /// call receives the new processor under the AfterPrepareVerifier key.
    /// </summary>
    protected override void b2()
    {
        base.b2();

        _xadesHandler.w();
        dyl = true;
        dxl.XAdESProcessor = _xadesHandler.a(true);
        _xadesHandler.v();
        a(0, "XAdESVerifier.AfterPrepareVerifier.XAdESVerifier", dxl.XAdESProcessor);
    }


    /// <summary>
    /// For a XAdES signature, the result comes from the handler's a(false, false) after x has run.
    /// Otherwise it returns true without asking the handler.
    /// </summary>
    protected override bool b3()
    {
        if (XAdESEnabled)
        {
            _xadesHandler.x();
            return _xadesHandler.a(false, false);
        }
        return true;
    }


    /// <summary>
    /// Gives the signer certificate to the handler first, and the handler's XAdESEnabled then picks
    /// one of two paths. The XAdES path runs a(dyl, true) between cf and cn. The other path does
    /// work only when dyl is set, and does nothing at all when dyl is false.
    /// </summary>
    protected override void b4()
    {
        _xadesHandler.a(dxl.SignerCertificate);
        if (_xadesHandler.XAdESEnabled)
        {
            a(0, "XAdESVerifier.BeforeVerifyXAdES.XMLVerifier", dxl);
            a(0, "XAdESVerifier.BeforeVerifyXAdES.XAdESVerifier", _xadesHandler.XAdESVerifier);
            _xadesHandler.cf();
            // The finally block makes cn run even when a(dyl, true) throws, so each cf here is
            // matched by a cn.
            try
            {
                _xadesHandler.a(dyl, true);
            }
            finally
            {
                _xadesHandler.cn();
            }
        }
        else
        {
            if (dyl)
            {
                _xadesHandler.cf();
                // A memory storage with a null owner is built for this call only. It receives
                // every certificate that KeyInfo yields and then goes to the handler together with
                // the signer certificate.
                SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
                try
                {
                    dxl.Signature.KeyInfo.ExtractAllCertificates(storage);
                    _xadesHandler.a(dxl.SignerCertificate, storage);
                }
                finally
                {
                    // The storage is widened to object so it can be passed by reference to
                    // sbx200jo.a, and whatever reference comes back is cast back. cn runs last,
                    // after that call.
                    object storageObj = storage;
                    sbx200jo.a(ref storageObj);
                    storage = (SBCustomCertStorage.TElMemoryCertStorage)storageObj;
                    _xadesHandler.cn();
                }
            }
        }

    }


    /// <summary>
    /// Calls the handler's cg before reading NativeKnownCertificates, and returns that storage as
    /// it is.
    /// </summary>
    protected override SBCustomCertStorage.TElCustomCertStorage b5()
    {
        _xadesHandler.cg();
        SBCustomCertStorage.TElCustomCertStorage result = _xadesHandler.NativeKnownCertificates;
        return result;
    }


    /// <summary>
    /// Checks the output and input settings, then loads the document and finds the signature
    /// element. It prepares through b2, loads the element into dxl and raises an error unless the
    /// signature is XAdES. When dym is set it returns after the output check and does not touch
    /// _fileLoaded.
    /// </summary>
    protected void LoadForUpdate()
    {
        // Output rule: per the message, a file name and a stream may not both be set. This check
        // runs even when dym makes the rest of the method return early.
        if (!sbx200jo.y(_outputFile) && _outputStream != null)
        {
            sbx200jo.b(0x100002,
                "Either output filename or output stream should be specified, but not both");
        }
        if (dym)
        {
            return;
        }
        // Input rule: at least one of dxm, dxo or dxq must be supplied. A dxq array of length zero
        // counts as not supplied, the same as null.
        if (sbx200jo.y(dxm) && dxo == null && (dxq == null || dxq.Length == 0))
        {
            sbx200jo.b(0x100002,
                "Neither input filename nor an input stream have been provided");
        }
        // Only dxm combined with dxo is rejected. dxq is not checked against either of them.
        if (!sbx200jo.y(dxm) && dxo != null)
        {
            sbx200jo.b(0x100002,
                "Either input filename or input stream should be specified, but not both");
        }
        // A named input file must exist before b6 runs. This case raises a different code,
        // 0x2600001, than the argument errors above.
        if (!sbx200jo.y(dxm) && !File.Exists(dxm))
        {
            sbx200jo.b(0x2600001,
                "The input file does not exist");
        }
        // The b6 override below also clears SignatureUpdated. So after loading, only changes made
        // by the update itself (through b8) cause b7 to write.
        b6();
        // _fileLoaded is set before the signature lookup, so a failure in the lookup or the load
        // still leaves it true.
        _fileLoaded = true;
        SBXMLCore.TElXMLDOMElement _signatureElement = null;
        // When sbx200jo.y is true for dyc, the element is looked up from dxj alone through
        // sbx200ky.a. Otherwise sbx200ky.c also uses dyc and dyd.
        if (sbx200jo.y(dyc))
        {
            _signatureElement = sbx200ky.a(dxj);
        }
        else
        {
            _signatureElement = sbx200ky.c(dxj, dyc, dyd);
        }
        // A null element is reported through sbx200jo.x before b2 runs.
        if (_signatureElement == null)
        {
            sbx200jo.x("Failed to load signature data");
        }
        // b2 runs before dxl.Load, so dxl.XAdESProcessor already holds the handler's processor
        // when the element is loaded. XAdESEnabled is read only after the load.
        b2();
        try
        {
            dxl.Load(_signatureElement);
            // This check sits inside the try, so any exception it raises is caught below like a
            // load failure.
            if (!_xadesHandler.XAdESEnabled)
            {
                sbx200jo.b(0x100003,
                    "The signature is not a XAdES signature");
            }
            _xadesHandler.x();
        }
        catch (Exception ex)
        {
            // Every exception from the load steps ends here and is passed, with the load message,
            // to sbx200ki.a.
            sbx200ki.a(ex, "Failed to load signature data");
        }
    }


    /// <summary>
    /// Extends the base step by clearing SignatureUpdated, so changes are tracked from this point
    /// on. b8 sets the flag again.
    /// </summary>
    protected override void b6()
    {
        base.b6();
        _xadesHandler.SignatureUpdated = false;
    }


    /// <summary>
    /// Clears _fileLoaded in every case, then writes the document only when the handler reports
    /// SignatureUpdated. An update that changed nothing saves nothing.
    /// </summary>
    protected override void b7()
    {
        _fileLoaded = false;
        if (!_xadesHandler.SignatureUpdated)
        {
            return;
        }
        try
        {
            // The flag is cleared before writing, so a save that throws still leaves it false.
            _xadesHandler.SignatureUpdated = false;
            a(0, "XAdESVerifier.BeforeSaveDocument.XMLDocument", dxj);
            // If _outputFile passes the same sbx200jo.y test used in LoadForUpdate, the document
            // goes to that file. Otherwise it goes to OutputStream or, if that is null, to a
            // MemoryStream created here.
            if (!sbx200jo.y(_outputFile))
            {
                dxj.SaveToFile(_outputFile, 0, dxt);
            }
            else
            {
                System.IO.Stream outStream = null;
                if (_outputStream == null)
                {
                    outStream = new MemoryStream();
                }
                else
                {
                    outStream = _outputStream;
                }
                try
                {
                    dxj.SaveToStream(outStream, 0, dxt);
                    // _outputBytes is refreshed only on the MemoryStream path. Saving to a file or
                    // to the caller's stream leaves any earlier bytes in place.
                    if (_outputStream == null)
                    {
                        _outputBytes = sbx200ki.b(outStream);
                    }
                }
                finally
                {
                    // Only the MemoryStream created here is passed to sbx200jo.a. The caller's
                    // stream is left as it is.
                    if (outStream != _outputStream)
                    {
                        object streamObj = outStream;
                        sbx200jo.a(ref streamObj);
                        outStream = (System.IO.Stream)streamObj;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception from saving is caught and passed, with the save message, to
            // sbx200ki.a.
            sbx200ki.a(ex, "Failed to save the file");
        }
    }


    /// <summary>
    /// After the base step, marks the signature as updated so the next b7 writes the document.
    /// </summary>
    protected override void b8(SBXMLCore.TElXMLNodeSet A_0)
    {
        base.b8(A_0);
        _xadesHandler.SignatureUpdated = true;
    }


    #region Event Invocators
    /// <summary>
    /// Passes the handler's chain-validation arguments unchanged to dxi's FireChainValidated.
    /// </summary>
    protected void HandleChainValidated(string A_0, int A_1, int A_2)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireChainValidated(A_0, A_1, A_2);
        }
    }

    /// <summary>
    /// The two bool arrays are passed on as the same array objects, so any values written into them
    /// during FireTimestampFound are seen by the handler that raised the event.
    /// </summary>
    protected void HandleTimestampFound(string A_0, byte[] A_1, byte[] A_2, bool A_3, bool[] A_4, bool[] A_5)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireTimestampFound(A_0, A_1, A_2, A_3, A_4, A_5);
        }
    }


    /// <summary>
    /// Passes all seven timestamp-validation arguments, in the same order, to dxi's
    /// FireTimestampValidated.
    /// </summary>
    protected void HandleTimestampValidated(string A_0, byte[] A_1, byte[] A_2, string A_3, int A_4, int A_5, int A_6)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireTimestampValidated(A_0, A_1, A_2, A_3, A_4, A_5, A_6);
        }
    }


    /// <summary>
    /// Forwards the bytes and the string array to FireStoreCertificate. The CRL and OCSP store
    /// forwarders below follow the same pattern.
    /// </summary>
    protected void HandleStoreCertificate(byte[] A_0, string[] A_1)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireStoreCertificate(A_0, A_1);
        }
    }


    protected void HandleStoreCRL(byte[] A_0, string[] A_1)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireStoreCRL(A_0, A_1);
        }
    }


    protected void HandleStoreOCSPResponse(byte[] A_0, string[] A_1)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireStoreOCSPResponse(A_0, A_1);
        }
    }


    /// <summary>
    /// Forwards only the string argument to FireRetrieveCertificate. The CRL and OCSP retrieve
    /// forwarders below do the same.
    /// </summary>
    protected void HandleRetrieveCertificate(string A_0)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireRetrieveCertificate(A_0);
        }
    }


    protected void HandleRetrieveCRL(string A_0)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireRetrieveCRL(A_0);
        }
    }


    protected void HandleRetrieveOCSPResponse(string A_0)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireRetrieveOCSPResponse(A_0);
        }
    }


    /// <summary>
    /// As with the timestamp event, the bool array A_2 is shared with dxi, so values set during
    /// FireTLSCertValidate reach the handler.
    /// </summary>
    protected void HandleTLSCertValidate(string A_0, string A_1, bool[] A_2)
    {
        sbx200hb component = dxi as sbx200hb;
        if (dxi != null) {
            component.FireTLSCertValidate(A_0, A_1, A_2);
        }
    }


    /// <summary>
    /// Only A_1 reaches dxi, as a notification named TimestampRequest. The sbx200s argument is not
    /// forwarded.
    /// </summary>
    protected void HandleTimestampNeeded(sbx200s A_0, string A_1)
    {
        if (dxi != null) {
            dxi.FireNotification("TimestampRequest", A_1);
        }
    }
    #endregion
    #region Property Accessors
    /// <summary>
    /// Returns _outputFile, the field that LoadForUpdate and b7 check when choosing where to save.
    /// </summary>
    public string g()
    {
        string result = _outputFile;
        return result;
    }


    public void d(string A_0)
    {
        _outputFile = A_0;
    }


    public System.IO.Stream h()
    {
        System.IO.Stream result = _outputStream;
        return result;
    }


    /// <summary>
    /// Sets the caller-owned output stream. b7 writes to it but never passes it to sbx200jo.a.
    /// </summary>
    public void a(System.IO.Stream A_0)
    {
        _outputStream = A_0;
    }


    /// <summary>
    /// Null until a b7 save goes through the internal MemoryStream path.
    /// </summary>
    public byte[] j()
    {
        byte[] result = _outputBytes;
        return result;
    }


    /// <summary>
    /// From here on, most accessors go straight to a member of _xadesHandler, so those values are
    /// stored in the handler and not in this class.
    /// </summary>
    public string k()
    {
        string result = _xadesHandler.ValidationMoment;
        return result;
    }


    public void e(string A_0)
    {
        _xadesHandler.ValidationMoment = A_0;
    }


    public bool m()
    {
        bool result = _xadesHandler.OfflineMode;
        return result;
    }


    public void a(bool A_0)
    {
        _xadesHandler.OfflineMode = A_0;
    }


    public int n()
    {
        int result = _xadesHandler.GracePeriod;
        return result;
    }


    public void a(int A_0)
    {
        _xadesHandler.GracePeriod = A_0;
    }


    public bool o()
    {
        bool result = _xadesHandler.ForceCompleteChainValidation;
        return result;
    }


    public void b(bool A_0)
    {
        _xadesHandler.ForceCompleteChainValidation = A_0;
    }


    public int p()
    {
        int result = _xadesHandler.RevocationCheck;
        return result;
    }


    /// <summary>
    /// The sbx200jl attribute on the parameter links it to RevocationCheckOption, the same
    /// attribute argument the public property carries.
    /// </summary>
    public void b([sbx200jl("RevocationCheckOption")] int A_0)
    {
        _xadesHandler.RevocationCheck = A_0;
    }


    public bool r()
    {
        bool result = _xadesHandler.IgnoreChainValidationErrors;
        return result;
    }


    public void c(bool A_0)
    {
        _xadesHandler.IgnoreChainValidationErrors = A_0;
    }


    public sbx200u s()
    {
        sbx200u result = _xadesHandler.TrustedCertificates;
        return result;
    }


    public void a(sbx200u A_0)
    {
        _xadesHandler.TrustedCertificates = A_0;
    }


    /// <summary>
    /// This override reads known certificates from the handler, so both the base code and the
    /// KnownCertificates property see the handler's collection.
    /// </summary>
    public override sbx200u b9()
    {
        sbx200u result = _xadesHandler.KnownCertificates;
        return result;
    }


    public override void ca(sbx200u A_0)
    {
        _xadesHandler.KnownCertificates = A_0;
    }


    public sbx200u t()
    {
        sbx200u result = _xadesHandler.BlockedCertificates;
        return result;
    }


    public void b(sbx200u A_0)
    {
        _xadesHandler.BlockedCertificates = A_0;
    }


    public sbx200ac u()
    {
        sbx200ac result = _xadesHandler.KnownCRLs;
        return result;
    }


    /// <summary>
    /// The setter writes KnownCRLs through an sbx200kx cast, while u reads the member directly.
    /// KnownOCSPs follows the same pattern.
    /// </summary>
    public void a(sbx200ac A_0)
    {
        ((sbx200kx)_xadesHandler).KnownCRLs = A_0;
    }


    public sbx200ad v()
    {
        sbx200ad result = _xadesHandler.KnownOCSPs;
        return result;
    }


    public void a(sbx200ad A_0)
    {
        ((sbx200kx)_xadesHandler).KnownOCSPs = A_0;
    }


    public bool w()
    {
        bool result = _xadesHandler.XAdESEnabled;
        return result;
    }


    public int x()
    {
        int result = _xadesHandler.XAdESVersion;
        return result;
    }


    public void c([sbx200jl("XAdESVersionEnum")] int A_0)
    {
        _xadesHandler.XAdESVersion = A_0;
    }


    public int y()
    {
        int result = _xadesHandler.XAdESForm;
        return result;
    }


    public string z()
    {
        string result = _xadesHandler.ClaimedSigningTime;
        return result;
    }


    public string aa()
    {
        string result = _xadesHandler.ValidatedSigningTime;
        return result;
    }


    public string ab()
    {
        string result = _xadesHandler.LastArchivalTime;
        return result;
    }


    public string ac()
    {
        string result = _xadesHandler.ValidationLog;
        return result;
    }


    public int ad()
    {
        int result = _xadesHandler.ChainValidationResult;
        return result;
    }


    public int ae()
    {
        int result = _xadesHandler.ChainValidationDetails;
        return result;
    }


    /// <summary>
    /// Reads the Qualified member of the handler's QualifiedInfo.
    /// </summary>
    public int af()
    {
        int result = _xadesHandler.QualifiedInfo.Qualified;
        return result;
    }


    public sbx200u ag()
    {
        sbx200u result = _xadesHandler.Certificates;
        return result;
    }


    public sbx200ac ah()
    {
        sbx200ac result = _xadesHandler.CRLs;
        return result;
    }


    public sbx200ad ai()
    {
        sbx200ad result = _xadesHandler.OCSPs;
        return result;
    }


    public sbx200w aj()
    {
        sbx200w result = _xadesHandler.TSACertificate;
        return result;
    }


    public bool al()
    {
        bool result = _xadesHandler.Timestamped;
        return result;
    }


    public sbx200al am()
    {
        sbx200al result = _xadesHandler.Timestamp;
        return result;
    }


    public sbx200ae ao()
    {
        sbx200ae result = _xadesHandler.Proxy;
        return result;
    }


    public sbx200af @as()
    {
        sbx200af result = _xadesHandler.SocketSettings;
        return result;
    }


    public sbx200ag at()
    {
        sbx200ag result = _xadesHandler.TLSSettings;
        return result;
    }


    public sbx200u au()
    {
        sbx200u result = _xadesHandler.TLSClientChain;
        return result;
    }


    /// <summary>
    /// The setter writes TLSClientChain through an sbx200k2 cast, the same cast the constructor
    /// uses for OnTLSCertValidate.
    /// </summary>
    public void c(sbx200u A_0)
    {
        ((sbx200k2)_xadesHandler).TLSClientChain = A_0;
    }


    public sbx200u av()
    {
        sbx200u result = _xadesHandler.TLSServerChain;
        return result;
    }


    public string aw()
    {
        string result = _configuration;
        return result;
    }


    /// <summary>
    /// Stores the text in _configuration.
    /// </summary>
    public void f(string A_0)
    {
        _configuration = A_0;
    }


    public string ax()
    {
        string result = _xadesHandler.ProductionPlace;
        return result;
    }


    public string ay()
    {
        string result = _xadesHandler.SigPolicyID;
        return result;
    }


    public byte[] az()
    {
        byte[] result = _xadesHandler.SigPolicyHash;
        return result;
    }


    public string a0()
    {
        string result = _xadesHandler.SigPolicyHashAlgorithm;
        return result;
    }


    public string a1()
    {
        string result = _xadesHandler.SigPolicyURI;
        return result;
    }


    public string a2()
    {
        string result = _xadesHandler.SigPolicyExplicitText;
        return result;
    }


    public string a3()
    {
        string result = _xadesHandler.SigPolicyNoticeNumbers;
        return result;
    }


    public string a6()
    {
        string result = _xadesHandler.SigPolicyNoticeOrganization;
        return result;
    }


    public string a7()
    {
        string result = _xadesHandler.ClaimedRoleText;
        return result;
    }


    public string a9()
    {
        string result = _xadesHandler.ClaimedRolesXML;
        return result;
    }


    public string bb()
    {
        string result = _xadesHandler.ValidationDataRefsDetails;
        return result;
    }


    public void g(string A_0)
    {
        _xadesHandler.ValidationDataRefsDetails = A_0;
    }


    public string bc()
    {
        string result = _xadesHandler.ValidationDataValuesDetails;
        return result;
    }


    public void h(string A_0)
    {
        _xadesHandler.ValidationDataValuesDetails = A_0;
    }


    public string bd()
    {
        string result = _xadesHandler.TimestampValidationDataDetails;
        return result;
    }


    public void i(string A_0)
    {
        _xadesHandler.TimestampValidationDataDetails = A_0;
    }

    /// <summary>
    /// The sbx200ji-marked protected properties wrap the accessor methods above and add no logic of
    /// their own.
    /// </summary>
    [sbx200ji]
    protected string ProductionPlace
    {
        get
        {
            return ax();
        }
    }


    [sbx200ji]
    protected string SigPolicyID
    {
        get
        {
            return ay();
        }
    }


    [sbx200ji]
    protected byte[] SigPolicyHash
    {
        get
        {
            return az();
        }
    }


    [sbx200ji]
    protected string SigPolicyHashAlgorithm
    {
        get
        {
            return a0();
        }
    }


    [sbx200ji]
    protected string SigPolicyURI
    {
        get
        {
            return a1();
        }
    }


    [sbx200ji]
    protected string SigPolicyExplicitText
    {
        get
        {
            return a2();
        }
    }


    [sbx200ji]
    protected string SigPolicyNoticeNumbers
    {
        get
        {
            return a3();
        }
    }


    [sbx200ji]
    protected string SigPolicyNoticeOrganization
    {
        get
        {
            return a6();
        }
    }


    [sbx200ji]
    protected string ClaimedRoleText
    {
        get
        {
            return a7();
        }
    }


    [sbx200ji]
    protected string ClaimedRolesXML
    {
        get
        {
            return a9();
        }
    }


    /// <summary>
    /// The three validation-data detail properties can be read and written. Each value goes through
    /// the matching accessor straight to the handler.
    /// </summary>
    [sbx200ji]
    protected string ValidationDataRefsDetails
    {
        get
        {
            return bb();
        }
        set
        {
            g(value);
        }
    }


    [sbx200ji]
    protected string ValidationDataValuesDetails
    {
        get
        {
            return bc();
        }
        set
        {
            h(value);
        }
    }


    [sbx200ji]
    protected string TimestampValidationDataDetails
    {
        get
        {
            return bd();
        }
        set
        {
            i(value);
        }
    }


    [sbx200ji]
    protected int GracePeriod
    {
        get
        {
            return n();
        }
        set
        {
            a(value);
        }
    }


    [sbx200ji]
    protected bool ForceCompleteChainValidation
    {
        get
        {
            return o();
        }
        set
        {
            b(value);
        }
    }


    /// <summary>
    /// WriteBOM is held by the loaded document dxj, not by this class. be and d below decide what
    /// happens while no document is loaded.
    /// </summary>
    [sbx200ji]
    protected bool WriteBOM
    {
        get
        {
            return be();
        }
        set
        {
            d(value);
        }
    }


    /// <summary>
    /// Returns true while dxj is null, and the document's own WriteBOM otherwise.
    /// </summary>
    public bool be()
    {
        if (dxj != null)
            return dxj.WriteBOM;
        return true;
    }


    /// <summary>
    /// Does nothing while dxj is null, so a value set before a document exists is not kept.
    /// </summary>
    public void d(bool A_0)
    {
        if (dxj != null)
            dxj.WriteBOM = A_0;
    }
    #endregion
    /// <summary>
    /// Resolves a configuration key in order. The handler claims any key its ck accepts, then
    /// WriteBOM and RemoveSignature are matched ignoring case, and every other key goes to the
    /// base.
    /// </summary>
    protected override string cb(string A_0)
    {
        if (_xadesHandler.ck(A_0))
        {
            return _xadesHandler.cl(A_0);
        }
        else if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
        {
            // The bool is turned into text through the pt singleton cast to sbx200t.lj.
            // RemoveSignature below does the same with dyn.
            return ((sbx200t.lj)pt.a).a(WriteBOM);
        }
        else if (SBStrUtils.__Global.StringEquals(A_0, "RemoveSignature", true))
        {
            return ((sbx200t.lj)pt.a).a(dyn);
        }
        else
        {
            return base.cb(A_0);
        }
    }

    /// <summary>
    /// Writes use the same order as cb. A key the handler accepts therefore never reaches the
    /// WriteBOM or RemoveSignature branches, even when its name matches.
    /// </summary>
    protected override void cc(string A_0, string A_1)
    {
        if (_xadesHandler.ck(A_0))
        {
            _xadesHandler.cm(A_0, A_1);
        }
        else if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
        {
            // The current value is passed along with the new text, and the result becomes the new
            // value. For example, cc("RemoveSignature", text) updates dyn, and cb then reads that
            // value back.
            WriteBOM = ((sbx200t.lj)pt.a).a(A_1, WriteBOM);
        }
        else if (SBStrUtils.__Global.StringEquals(A_0, "RemoveSignature", true))
        {
            dyn = ((sbx200t.lj)pt.a).a(A_1, dyn);
        }
        else
        {
            base.cc(A_0, A_1);
        }
    }


    /// <summary>
    /// Passes the handler to sbx200jo.a by reference and keeps what comes back, before the base
    /// step runs.
    /// </summary>
    public override void cj()
    {
        object handlerObj = _xadesHandler;
        sbx200jo.a(ref handlerObj);
        _xadesHandler = (sbx200kz)handlerObj;
        base.cj();
    }


    /// <summary>
    /// e and c pass the pt singleton to b and a. pt.cg and pt.ch call the same two methods with
    /// themselves.
    /// </summary>
    public static void e()
    {
        b(pt.a);
    }


    public static void c()
    {
        a(pt.a);
    }


    /// <summary>
    /// Both statics pass straight through to the sbx200he statics of the same name.
    /// </summary>
    public static void b(sbx200t.lj A_0)
    {
        sbx200he.b(A_0);
    }


    public static void a(sbx200t.lj A_0)
    {
        sbx200he.a(A_0);
    }
    #endregion
    #region Overloaded Methods
    /// <summary>
    /// Loads if needed, passes A_0 and A_1 to the handler's a and saves only when _fileLoaded is
    /// set. Unlike the three methods below, this one does not bracket the handler call with cf and
    /// cn.
    /// </summary>
    [sbx200jg("AddTimestamp")]
    public void a(int A_0, string A_1)
    {
        LoadForUpdate();
        a(0, "XAdESVerifier.BeforeAddTimestamp.XMLVerifier", (Object)dxl);
        a(0, "XAdESVerifier.BeforeAddTimestamp.XAdESVerifier", (Object)_xadesHandler.XAdESVerifier);
        _xadesHandler.a(A_0, A_1);
        if (_fileLoaded)
        {
            b7();
        }
    }

    /// <summary>
    /// Load, act, save: because b7 is inside the try, cn runs after the save as well as when any
    /// step fails. After a dym early return, _fileLoaded keeps its earlier value and decides
    /// whether b7 runs.
    /// </summary>
    [sbx200jg("AddValidationDataRefs")]
    public void ch()
    {
        LoadForUpdate();
        _xadesHandler.cf();
        try
        {
            a(0, "XAdESVerifier.BeforeAddValidationDataRefs.XMLVerifier", (Object)dxl);
            a(0, "XAdESVerifier.BeforeAddValidationDataRefs.XAdESVerifier", (Object)_xadesHandler.XAdESVerifier);
            _xadesHandler.y();
            if (_fileLoaded)
            {
                b7();
            }
        }
        finally
        {
            _xadesHandler.cn();
        }
    }


    /// <summary>
    /// Same pattern as ch, with the handler's z as the action.
    /// </summary>
    [sbx200jg("AddValidationDataValues")]
    public void ci()
    {
        LoadForUpdate();
        _xadesHandler.cf();
        try
        {
            a(0, "XAdESVerifier.BeforeAddValidationDataValues.XMLVerifier", (Object)dxl);
            a(0, "XAdESVerifier.BeforeAddValidationDataValues.XAdESVerifier", (Object)_xadesHandler.XAdESVerifier);
            _xadesHandler.z();
            if (_fileLoaded)
            {
                b7();
            }
        }
        finally
        {
            _xadesHandler.cn();
        }
    }


    /// <summary>
    /// Same pattern as ch, with the handler's aa as the action.
    /// </summary>
    [sbx200jg("AddTimestampValidationData")]
    public void ck()
    {
        LoadForUpdate();
        _xadesHandler.cf();
        try
        {
            a(0, "XAdESVerifier.BeforeAddTimestampValidationData.XMLVerifier", (Object)dxl);
            a(0, "XAdESVerifier.BeforeAddTimestampValidationData.XAdESVerifier", (Object)_xadesHandler.XAdESVerifier);
            _xadesHandler.aa();
            if (_fileLoaded)
            {
                b7();
            }
        }
        finally
        {
            _xadesHandler.cn();
        }
    }
    #endregion
    #region Properties
    /// <summary>
    /// Each public property below delegates to the accessor method of the matching member, so the
    /// setters and getters keep the same storage rules.
    /// </summary>
    public string OutputFile
    {
        get
        {
            return g();
        }
        set
        {
            d(value);
        }
    }


    public System.IO.Stream OutputStream
    {
        get
        {
            return h();
        }
        set
        {
            a(value);
        }
    }


    /// <summary>
    /// Read-only. It is filled only by a save that writes to the internal MemoryStream.
    /// </summary>
    public byte[] OutputBytes
    {
        get
        {
            return j();
        }
    }


    /// <summary>
    /// Reports the handler's value, which after LoadForUpdate reflects the loaded signature.
    /// </summary>
    public bool XAdESEnabled
    {
        get
        {
            return w();
        }
    }


    [sbx200jl("XAdESVersionEnum")]
    public int XAdESVersion
    {
        get
        {
            return x();
        }
        set
        {
            c(value);
        }
    }


    [sbx200jl("XAdESFormEnum")]
    public int XAdESForm
    {
        get
        {
            return y();
        }
    }


    public string ClaimedSigningTime
    {
        get
        {
            return z();
        }
    }


    public string ValidatedSigningTime
    {
        get
        {
            return aa();
        }
    }


    public string LastArchivalTime
    {
        get
        {
            return ab();
        }
    }


    public string ValidationMoment
    {
        get
        {
            return k();
        }
        set
        {
            e(value);
        }
    }


    public bool OfflineMode
    {
        get
        {
            return m();
        }
        set
        {
            a(value);
        }
    }


    public bool IgnoreChainValidationErrors
    {
        get
        {
            return r();
        }
        set
        {
            c(value);
        }
    }


    [sbx200jl("RevocationCheckOption")]
    public int RevocationCheck
    {
        get
        {
            return p();
        }
        set
        {
            b(value);
        }
    }


    public sbx200u TrustedCertificates
    {
        get
        {
            return s();
        }
        set
        {
            a(value);
        }
    }


    public sbx200u KnownCertificates
    {
        get
        {
            return b9();
        }
        set
        {
            ca(value);
        }
    }


    public sbx200u BlockedCertificates
    {
        get
        {
            return t();
        }
        set
        {
            b(value);
        }
    }


    public sbx200ac KnownCRLs
    {
        get
        {
            return u();
        }
        set
        {
            a(value);
        }
    }


    public sbx200ad KnownOCSPs
    {
        get
        {
            return v();
        }
        set
        {
            a(value);
        }
    }


    [sbx200jl("ChainValidity")]
    public int ChainValidationResult
    {
        get
        {
            return ad();
        }
    }


    public int ChainValidationDetails
    {
        get
        {
            return ae();
        }
    }


    [sbx200jl("QualifiedStatus")]
    public string ValidationLog
    {
        get
        {
            return ac();
        }
    }


    public int Qualified
    {
        get
        {
            return af();
        }
    }


    public sbx200u Certificates
    {
        get
        {
            return ag();
        }
    }


    public sbx200ac CRLs
    {
        get
        {
            return ah();
        }
    }


    public sbx200ad OCSPs
    {
        get
        {
            return ai();
        }
    }


    public sbx200w TSACertificate
    {
        get
        {
            return aj();
        }
    }


    public bool Timestamped
    {
        get
        {
            return al();
        }
    }


    public sbx200al Timestamp
    {
        get
        {
            return am();
        }
    }


    public sbx200ae Proxy
    {
        get
        {
            return ao();
        }
    }


    public sbx200af SocketSettings
    {
        get
        {
            return @as();
        }
    }


    public sbx200ag TLSSettings
    {
        get
        {
            return at();
        }
    }


    public sbx200u TLSClientChain
    {
        get
        {
            return au();
        }
        set
        {
            c(value);
        }
    }


    public sbx200u TLSServerChain
    {
        get
        {
            return av();
        }
    }
    #endregion
    #region Events
    /// <summary>
    /// The custom add and remove accessors keep subscribers in the protected fields below.
    /// Delegate.Combine and Delegate.Remove accept null, so removing a delegate that was never
    /// added leaves the field unchanged.
    /// </summary>
    [sbx200jj("TimestampFound")]
    public event sbx200la OnTimestampFound
    {
        add { _onTimestampFound = Delegate.Combine(_onTimestampFound, value) as sbx200la; }
        remove { _onTimestampFound = Delegate.Remove(_onTimestampFound, value) as sbx200la; }
    }


    [sbx200jj("TimestampValidated")]
    public event sbx200lb OnTimestampValidated
    {
        add { _onTimestampValidated = Delegate.Combine(_onTimestampValidated, value) as sbx200lb; }
        remove { _onTimestampValidated = Delegate.Remove(_onTimestampValidated, value) as sbx200lb; }
    }


    [sbx200jj("ChainValidated")]
    public event sbx200p3 OnChainValidated
    {
        add { _onChainValidated = Delegate.Combine(_onChainValidated, value) as sbx200p3; }
        remove { _onChainValidated = Delegate.Remove(_onChainValidated, value) as sbx200p3; }
    }


    [sbx200jj("StoreCertificate")]
    public event sbx200kt OnStoreCertificate
    {
        add { _onStoreCertificate = Delegate.Combine(_onStoreCertificate, value) as sbx200kt; }
        remove { _onStoreCertificate = Delegate.Remove(_onStoreCertificate, value) as sbx200kt; }
    }


    [sbx200jj("StoreCRL")]
    public event sbx200ku OnStoreCRL
    {
        add { _onStoreCRL = Delegate.Combine(_onStoreCRL, value) as sbx200ku; }
        remove { _onStoreCRL = Delegate.Remove(_onStoreCRL, value) as sbx200ku; }
    }


    [sbx200jj("StoreOCSPResponse")]
    public event sbx200kv OnStoreOCSPResponse
    {
        add { _onStoreOCSPResponse = Delegate.Combine(_onStoreOCSPResponse, value) as sbx200kv; }
        remove { _onStoreOCSPResponse = Delegate.Remove(_onStoreOCSPResponse, value) as sbx200kv; }
    }


    [sbx200jj("RetrieveCertificate")]
    public event sbx200lc OnRetrieveCertificate
    {
        add { _onRetrieveCertificate = Delegate.Combine(_onRetrieveCertificate, value) as sbx200lc; }
        remove { _onRetrieveCertificate = Delegate.Remove(_onRetrieveCertificate, value) as sbx200lc; }
    }


    [sbx200jj("RetrieveCRL")]
    public event sbx200ld OnRetrieveCRL
    {
        add { _onRetrieveCRL = Delegate.Combine(_onRetrieveCRL, value) as sbx200ld; }
        remove { _onRetrieveCRL = Delegate.Remove(_onRetrieveCRL, value) as sbx200ld; }
    }


    [sbx200jj("RetrieveOCSPResponse")]
    public event sbx200le OnRetrieveOCSPResponse
    {
        add { _onRetrieveOCSPResponse = Delegate.Combine(_onRetrieveOCSPResponse, value) as sbx200le; }
        remove { _onRetrieveOCSPResponse = Delegate.Remove(_onRetrieveOCSPResponse, value) as sbx200le; }
    }


    #endregion
    /// <summary>
    /// Returns the shared pt instance.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return pt.a;
    }
    #region Fields
    protected sbx200la _onTimestampFound;
    protected sbx200lb _onTimestampValidated;
    protected sbx200p3 _onChainValidated;
    protected sbx200kt _onStoreCertificate;
    protected sbx200ku _onStoreCRL;
    protected sbx200kv _onStoreOCSPResponse;
    protected sbx200lc _onRetrieveCertificate;
    protected sbx200ld _onRetrieveCRL;
    protected sbx200le _onRetrieveOCSPResponse;
    /// <summary>
    /// The handler that holds nearly all XAdES state. cj hands it to sbx200jo.a and keeps the
    /// reference that comes back.
    /// </summary>
    protected sbx200kz _xadesHandler;
    protected string _outputFile;
    protected System.IO.Stream _outputStream;
    protected byte[] _outputBytes;
    /// <summary>
    /// Set by LoadForUpdate once b6 has run and cleared by b7. The update methods save only while
    /// it is true.
    /// </summary>
    protected bool _fileLoaded;
    protected string _configuration;
    #endregion
    /// <summary>
    /// Singleton created once in the static constructor. The protected constructor limits other
    /// instances to subclasses.
    /// </summary>
    public class pt : sbx200he.pu
    {
        public static readonly sbx200hd.pt a;
        #region Constructors
        protected pt() : base()
        {
        }


        static pt()
        {
            a = new sbx200hd.pt();
        }
        #endregion
        #region Methods
        public override Type ce()
        {
            return typeof(sbx200hd);
        }


        /// <summary>
        /// Creates a new sbx200hd, passing both arguments straight to its constructor.
        /// </summary>
        public override Object cf(Object A_0, Object A_1)
        {
            return new sbx200hd(A_0, A_1);
        }


        public override void cg()
        {
            sbx200hd.b(this);
        }


        public override void ch()
        {
            sbx200hd.a(this);
        }

        #endregion
    }
}
