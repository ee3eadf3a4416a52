/*
 * Wraps a message decryptor as a component that is driven through properties and one Decrypt call.
 * A caller sets an input source, an output target, an optional key and a list of certificates.
 * Decrypt copies the active certificates into the memory storage that the decryptor searches,
 * picks one input stream and one output stream, and runs the decryption between two named hook
 * calls. Afterwards it fills OutputBytes and the used-certificate holder. While decrypting, the
 * decryptor's certificate-ID callback lands in HandleCertIDs, which looks each recipient up in
 * that same storage. The nested descriptor class creates instances and forwards the registration
 * calls.
 */
using System;
using System.IO;

[sbx200jc(@"MessageDecryptor", 280, @"")]
public class sbx200c3 : sbx200kg
{
    /// <summary>
    /// Only HandleCertIDs reads this, and it returns at once while the value is null.
    /// </summary>
    protected sbx200c2 owner;
    /// <summary>
    /// Created and wired in the constructor and handed to sbx200jo.a in cj. Every option getter and
    /// setter reads or writes it directly.
    /// </summary>
    protected SBMessages.TElMessageDecryptor decryptor = null;
    protected bool reserved = false;
    /// <summary>
    /// This is the storage the decryptor searches. LoadCertificates rebuilds it from
    /// activeCertificates on every Decrypt, so certificates added to it directly do not survive the
    /// next call.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage certStorage = null;
    /// <summary>
    /// This internal list is what Certificates returns. SetCertificates copies into it through
    /// certificates.c instead of keeping the caller's object.
    /// </summary>
    protected sbx200u certificates;
    /// <summary>
    /// Holds either the same object as certificates or null. When it is null, LoadCertificates
    /// leaves the storage empty.
    /// </summary>
    protected sbx200u activeCertificates = null;
    /// <summary>
    /// When this is non-null and non-empty, Decrypt uses the key overload of the decryptor instead
    /// of the certificate-only overload.
    /// </summary>
    protected byte[] key = null;
    protected sbx200sm recipientFoundHandler = null;
    protected string inputFile = @"";
    protected string outputFile = @"";
    protected Stream inputStream = null;
    protected Stream outputStream = null;
    protected byte[] inputBytes = null;
    protected byte[] outputBytes = null;
    /// <summary>
    /// Decrypt reuses this one holder on every call. The certificate that was used is cloned into
    /// it, and usedCertificate then points at it or is set to null.
    /// </summary>
    protected sbx200w usedCertificateHolder = null;
    protected sbx200w usedCertificate = null;
    protected sbx200ab externalCrypto = null;
    /// <summary>
    /// This value is only stored and returned through TempPath. Decrypt never reads it.
    /// </summary>
    protected string tempPath = @"";

    /// <summary>
    /// The decryptor calls this through OnCertIDs with the recipient list of the message. For each
    /// entry it builds a lookup, either by issuer name plus serial number or by subject key
    /// identifier. It asks certStorage for a first match and passes the issuer string, serial, key
    /// identifier and found flag to owner.FireRecipientFound. One lookup object serves every entry,
    /// and the finally block hands it to sbx200jo.a even when a step throws.
    /// </summary>
    protected void HandleCertIDs(object sender, SBLists.ArrayList issuers)
    {
        sbx200c3 self = this;
        int index;
        bool found;
        if (owner == null)
        {
            return;
        }

        SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.Component)null);
        try
        {
            // With an empty list, Count - 1 is -1 and the loop does not run. Each access casts the
            // entry to TElPKCS7Issuer again.
            for (index = 0; index <= issuers.Count - 1; index++)
            {
                // An issuer-and-serial entry sets both the serial and the issuer name with
                // criteria 1025. Any other issuer type takes the key-identifier branch with
                // criteria 128. The shared lookup keeps fields set by earlier entries, and
                // Criteria is reassigned each time.
                if ((issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
                {
                    lookup.SerialNumber = (issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).SerialNumber;
                    lookup.IssuerRDN.Assign((issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).Issuer);
                    lookup.Criteria = 1025;
                }
                else
                {
                    lookup.SubjectKeyIdentifier = (issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).SubjectKeyIdentifier;
                    lookup.Criteria = 128;
                }

                int foundIndex;
                foundIndex = certStorage.FindFirst(lookup);
                // A negative index from FindFirst means that nothing matched. This flag is what
                // the recipient report receives.
                found = (foundIndex >= 0);
                owner.FireRecipientFound((issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).Issuer.SaveToDNString(), (issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).SerialNumber, (issuers[index] as SBPKCS7Utils.TElPKCS7Issuer).SubjectKeyIdentifier, found);
                // Runs after each report, so certStorage is reset to exactly the contents of
                // activeCertificates before the next entry is looked up.
                self.LoadCertificates();
            }
        }
        finally
        {
            object lookupObject = lookup;
            sbx200jo.a(ref lookupObject);
            lookup = (SBCustomCertStorage.TElCertificateLookup)lookupObject;
        }
    }

    /// <summary>
    /// Clears certStorage and then adds the native certificate of every entry in
    /// activeCertificates, in list order. That order is what decryptor.UsedCertificate later
    /// indexes. If activeCertificates is null, the storage stays empty. Decrypt calls this before
    /// it opens any stream.
    /// </summary>
    protected void LoadCertificates()
    {
        certStorage.Clear();
        if (activeCertificates != null)
        {
            for (int index = 0; index <= activeCertificates.Count - 1; index++)
            {
                certStorage.Add((SBX509.TElX509Certificate)(activeCertificates.a(index).NativeCertificate), true);
            }
        }
    }

    /// <summary>
    /// NoOuterContentInfo is bit value 1 of DecryptionOptions. For example, with options 5 (binary
    /// 101), 5 &amp; 1 = 1, so the result is true.
    /// </summary>
    public bool GetNoOuterContentInfo()
    {
        bool result = (int)(decryptor.DecryptionOptions & 1) == 1;
        return result;
    }

    /// <summary>
    /// Changes only bit value 1 and keeps the other bits. Starting from 5, clearing gives 5 &amp;
    /// ~1 = 4, and setting again gives 4 | 1 = 5.
    /// </summary>
    public void SetNoOuterContentInfo(bool value)
    {
        if (value)
        {
            decryptor.DecryptionOptions = (short)(decryptor.DecryptionOptions | 1);
        }
        else
        {
            decryptor.DecryptionOptions = (short)(decryptor.DecryptionOptions & ~1);
        }
    }

    public string GetOAEPHashAlgorithm()
    {
        // Converted from the decryptor's current value through sbx200kj.d on every call. Nothing
        // is cached in this class.
        string result = sbx200kj.d(decryptor.OAEPHashAlgorithm);
        return result;
    }

    public void SetOAEPHashAlgorithm(string value)
    {
        // Converted through sbx200kj.e before it reaches the decryptor.
        decryptor.OAEPHashAlgorithm = sbx200kj.e(value);
    }

    public string GetTempPath()
    {
        string result = tempPath;
        return result;
    }

    public void SetTempPath(string value)
    {
        tempPath = value;
    }

    public sbx200ab GetExternalCrypto()
    {
        sbx200ab result = externalCrypto;
        return result;
    }

    public byte[] GetDecryptedValue()
    {
        // No field backs this value. Each call returns sbx200jo.h(), the same call Decrypt uses to
        // assign OutputBytes at the start.
        byte[] result = sbx200jo.h();
        return result;
    }

    public void SetDecryptedValue(byte[] value)
    {
    }

    #region PropertyGetters

    /// <summary>
    /// Name-based getter. Each of the three names handled here returns its property value passed
    /// through the descriptor nd.a, and any other name goes to base.cb. A new option property
    /// therefore needs a branch here and another in cc.
    /// </summary>
    protected override string cb(string name)
    {
        sbx200c3 self = this;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, @"NoOuterContentInfo", true))
        {
            result = ((sbx200kg.li)nd.a).a(self.NoOuterContentInfo);
        }
        else
        {
            if (SBStrUtils.__Global.StringEquals(name, @"OAEPHashAlgorithm", true))
            {
                result = ((sbx200kg.li)nd.a).a(self.OAEPHashAlgorithm);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                {
                    result = ((sbx200kg.li)nd.a).a(self.TempPath);
                }
                else
                {
                    string inherited;
                    inherited = base.cb(name);
                    result = inherited;
                }
            }
        }

        return result;
    }

    #endregion // PropertyGetters

    #region PropertySetters

    /// <summary>
    /// Name-based setter that mirrors cb. The boolean branch passes the text together with the
    /// current value to the descriptor. The two string branches return early, and only unmatched
    /// names reach base.cc.
    /// </summary>
    protected override void cc(string name, string value)
    {
        sbx200c3 self = this;
        if (SBStrUtils.__Global.StringEquals(name, @"NoOuterContentInfo", true))
        {
            self.NoOuterContentInfo = ((sbx200kg.li)nd.a).a(value, self.NoOuterContentInfo);
        }
        else
        {
            if (SBStrUtils.__Global.StringEquals(name, @"OAEPHashAlgorithm", true))
            {
                self.OAEPHashAlgorithm = nd.a.b(value);
                return;
            }

            if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
            {
                self.TempPath = nd.a.b(value);
                return;
            }

            base.cc(name, value);
        }
    }

    #endregion // PropertySetters

    /// <summary>
    /// Protected, so outside code reaches it only through cb and cc. It reads and writes bit value
    /// 1 of the decryptor's options.
    /// </summary>
    [sbx200ji]
    protected bool NoOuterContentInfo
    {
        get
        {
            sbx200c3 self = this;
            return self.GetNoOuterContentInfo();
        }

        set
        {
            sbx200c3 self = this;
            self.SetNoOuterContentInfo(value);
        }
    }

    [sbx200ji]
    protected string OAEPHashAlgorithm
    {
        get
        {
            sbx200c3 self = this;
            return self.GetOAEPHashAlgorithm();
        }

        set
        {
            sbx200c3 self = this;
            self.SetOAEPHashAlgorithm(value);
        }
    }

    [sbx200ji]
    protected string TempPath
    {
        get
        {
            sbx200c3 self = this;
            return self.GetTempPath();
        }

        set
        {
            sbx200c3 self = this;
            self.SetTempPath(value);
        }
    }

    public string GetEncryptionAlgorithm()
    {
        // Read from decryptor.Algorithm on each call and passed through sbx200kj.e. There is no
        // setter, so the value depends only on the decryptor.
        string result = sbx200kj.e(decryptor.Algorithm);
        return result;
    }

    /// <summary>
    /// Contains certificate that was used for the last decryption.
    /// </summary>
    public sbx200w GetCertificate()
    {
        // After a decryption that used a certificate, this is the shared holder. Otherwise it is
        // null. A reference kept from an earlier call will show the certificate of the next
        // decryption, because the same holder is filled again.
        sbx200w result = usedCertificate;
        return result;
    }

    /// <summary>
    /// Contains the certificates to be recognized and used for decryption.
    /// </summary>
    public sbx200u GetCertificates()
    {
        sbx200u result = certificates;
        return result;
    }

    /// <summary>
    /// Compares the value against activeCertificates, not against certificates. A non-null value is
    /// passed to certificates.c and the internal list becomes active, so the caller's object is
    /// never stored. Null deactivates the list without clearing it. Assigning the object returned
    /// by Certificates while that list is active does nothing. After a null assignment,
    /// Certificates still returns the internal list, but Decrypt loads no certificates.
    /// </summary>
    public void SetCertificates(sbx200u value)
    {
        if (value != activeCertificates)
        {
            if (value != null)
            {
                certificates.c((sbx200jp)value);
                activeCertificates = certificates;
            }
            else
            {
                activeCertificates = null;
            }
        }
    }

    public byte[] GetKey()
    {
        byte[] result = key;
        return result;
    }

    public void SetKey(byte[] value)
    {
        // Stored through sbx200jt.a rather than as given. Decrypt only checks whether the stored
        // array is non-null and non-empty.
        key = sbx200jt.a(value);
    }

    public string GetInputFile()
    {
        string result = inputFile;
        return result;
    }

    public void SetInputFile(string value)
    {
        inputFile = value;
    }

    public string GetOutputFile()
    {
        string result = outputFile;
        return result;
    }

    public void SetOutputFile(string value)
    {
        outputFile = value;
    }

    public Stream GetInputStream()
    {
        Stream result = inputStream;
        return result;
    }

    public void SetInputStream(Stream value)
    {
        inputStream = value;
    }

    public Stream GetOutputStream()
    {
        Stream result = outputStream;
        return result;
    }

    public void SetOutputStream(Stream value)
    {
        outputStream = value;
    }

    public byte[] GetInputBytes()
    {
        byte[] result = inputBytes;
        return result;
    }

    public void SetInputBytes(byte[] value)
    {
        // Stored through sbx200jo.a. Decrypt uses these bytes only when no input file and no input
        // stream is in use.
        inputBytes = sbx200jo.a(value);
    }

    public byte[] GetOutputBytes()
    {
        byte[] result = outputBytes;
        return result;
    }

    /// <summary>
    /// Builds the decryptor and its memory storage, subscribes HandleCertIDs to OnCertIDs, and
    /// points the decryptor at that storage. Recipient lookups and decryption therefore share one
    /// set of certificates. Certificates starts out active, and no certificate has been used yet.
    /// </summary>
    public sbx200c3(object component, object context) : base(component, context)
    {
        inputFile = @"";
        outputFile = @"";
        tempPath = @"";
        inputStream = null;
        outputStream = null;
        decryptor = new SBMessages.TElMessageDecryptor((SBBaseClasses.Component)null);
        decryptor.OnCertIDs += new SBMessages.TSBCertIDsEvent(this.HandleCertIDs);
        certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
        decryptor.CertStorage = certStorage;
        usedCertificateHolder = new sbx200w();
        certificates = new sbx200u();
        usedCertificate = null;
        activeCertificates = certificates;
        externalCrypto = new sbx200ab();
        sbx200k8.a().j();
    }

    public override void cj()
    {
        // Hands each owned helper to sbx200jo.a and stores back what the ref parameter returns.
        // The five helpers go first, and base.cj is called last.
        object item = decryptor;
        sbx200jo.a(ref item);
        decryptor = (SBMessages.TElMessageDecryptor)item;
        item = certStorage;
        sbx200jo.a(ref item);
        certStorage = (SBCustomCertStorage.TElMemoryCertStorage)item;
        item = usedCertificateHolder;
        sbx200jo.a(ref item);
        usedCertificateHolder = (sbx200w)item;
        item = certificates;
        sbx200jo.a(ref item);
        certificates = (sbx200u)item;
        item = externalCrypto;
        sbx200jo.a(ref item);
        externalCrypto = (sbx200ab)item;
        base.cj();
    }

    /// <summary>
    /// Static forwards that pass the descriptor singleton nd.a to b and a below.
    /// </summary>
    public static void e()
    {
        b(nd.a);
    }

    public static void c()
    {
        a(nd.a);
    }

    /// <summary>
    /// Checks run in this order. Some input must be present. An input file and an input stream
    /// cannot both be set. A named input file must exist. An output file and an output stream
    /// cannot both be set. Each failing check passes its code and message to sbx200jo.b. Input
    /// bytes set alongside a file or a stream play no part.
    /// </summary>
    [sbx200jg(@"Decrypt")]
    public void Decrypt()
    {
        sbx200c3 self = this;
        if (sbx200jo.y(inputFile) && inputStream == null && (inputBytes == null || ((Array)inputBytes).Length == 0))
        {
            sbx200jo.b(1048578, @"Neither input filename nor an input stream have been provided");
        }

        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, @"Either input filename or input stream should be specified, but not both");
        }

        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(28311553, @"The input file does not exist");
        }

        if (!sbx200jo.y(outputFile) && outputStream != null)
        {
            sbx200jo.b(1048578, @"Either output filename or output stream should be specified, but not both");
        }

        // Assigned before any stream opens, so a call that stops later does not leave the previous
        // OutputBytes in place.
        outputBytes = sbx200jo.h();
        // The decryptor searches certStorage during the call, so the storage has to be rebuilt
        // before Decrypt runs.
        self.LoadCertificates();

        Stream input;
        // Input priority is the file, then the caller's stream, then the bytes. When sbx200jo.y
        // holds for inputFile and inputStream is null, sbx200ki.b supplies a stream built from
        // inputBytes.
        if (!sbx200jo.y(inputFile))
        {
            input = sbx200ki.e(inputFile);
        }
        else
        {
            if (inputStream == null)
            {
                input = sbx200ki.b(inputBytes);
            }
            else
            {
                input = inputStream;
            }
        }

        try
        {
            Stream output;
            // Output priority mirrors the input: a file, then the caller's stream, otherwise an
            // in-memory stream whose content later becomes OutputBytes.
            if (!sbx200jo.y(outputFile))
            {
                output = sbx200ki.d(outputFile);
            }
            else
            {
                if (outputStream == null)
                {
                    output = new MemoryStream();
                }
                else
                {
                    output = outputStream;
                }
            }

            try
            {
                // The before-hook receives the configured decryptor. The after-hook runs ahead of
                // the result check, so it fires even when decryption returns an error code.
                self.a(0, @"MessageDecryptor.BeforeDecrypt.MessageDecryptor", (object)decryptor);
                int result;
                // A non-empty key selects the key overload, passed through the Key property.
                // Otherwise the decryptor must find a recipient certificate in certStorage.
                if (key != null && ((Array)key).Length > 0)
                {
                    result = decryptor.Decrypt(input, output, self.Key, 0L);
                }
                else
                {
                    result = decryptor.Decrypt(input, output, 0L);
                }

                self.a(0, @"MessageDecryptor.AfterDecrypt.MessageDecryptor", (object)decryptor);
                // Any non-zero code from the decryptor goes to sbx200jo.b together with a fixed
                // message.
                if (result != 0)
                {
                    sbx200jo.b(result, @"Failed to decrypt the file");
                }

                // Only the in-memory case is copied out. With an output file or a caller stream,
                // OutputBytes keeps the value assigned at the start.
                if (sbx200jo.y(outputFile) && outputStream == null)
                {
                    outputBytes = sbx200ki.b(output);
                }

                // A non-negative UsedCertificate indexes certStorage in the order LoadCertificates
                // added the certificates. For example, with three active certificates and
                // UsedCertificate 2, the third one is cloned into the shared holder.
                if (decryptor.UsedCertificate >= 0 && decryptor.CertStorage != null)
                {
                    decryptor.CertStorage[decryptor.UsedCertificate].Clone((SBX509.TElX509Certificate)usedCertificateHolder.NativeCertificate, true);
                    usedCertificate = usedCertificateHolder;
                }
                else
                {
                    usedCertificate = null;
                }
            }
            finally
            {
                // Streams opened here go to sbx200jo.a, while a caller-supplied OutputStream is
                // left to the caller. The outer finally applies the same rule to InputStream,
                // after the output has been handled.
                if ((object)output != (object)outputStream)
                {
                    object outputObject = output;
                    sbx200jo.a(ref outputObject);
                    output = (Stream)outputObject;
                }
            }
        }
        finally
        {
            if ((object)input != (object)inputStream)
            {
                object inputObject = input;
                sbx200jo.a(ref inputObject);
                input = (Stream)inputObject;
            }
        }
    }

    public string InputFile
    {
        get
        {
            sbx200c3 self = this;
            return self.GetInputFile();
        }

        set
        {
            sbx200c3 self = this;
            self.SetInputFile(value);
        }
    }

    public string OutputFile
    {
        get
        {
            sbx200c3 self = this;
            return self.GetOutputFile();
        }

        set
        {
            sbx200c3 self = this;
            self.SetOutputFile(value);
        }
    }

    public Stream InputStream
    {
        get
        {
            sbx200c3 self = this;
            return self.GetInputStream();
        }

        set
        {
            sbx200c3 self = this;
            self.SetInputStream(value);
        }
    }

    public Stream OutputStream
    {
        get
        {
            sbx200c3 self = this;
            return self.GetOutputStream();
        }

        set
        {
            sbx200c3 self = this;
            self.SetOutputStream(value);
        }
    }

    public byte[] InputBytes
    {
        get
        {
            sbx200c3 self = this;
            return self.GetInputBytes();
        }

        set
        {
            sbx200c3 self = this;
            self.SetInputBytes(value);
        }
    }

    /// <summary>
    /// Read-only. Only Decrypt assigns the backing field.
    /// </summary>
    public byte[] OutputBytes
    {
        get
        {
            sbx200c3 self = this;
            return self.GetOutputBytes();
        }
    }

    public sbx200u Certificates
    {
        get
        {
            sbx200c3 self = this;
            return self.GetCertificates();
        }

        set
        {
            sbx200c3 self = this;
            self.SetCertificates(value);
        }
    }

    public byte[] Key
    {
        get
        {
            sbx200c3 self = this;
            return self.GetKey();
        }

        set
        {
            sbx200c3 self = this;
            self.SetKey(value);
        }
    }

    public string EncryptionAlgorithm
    {
        get
        {
            sbx200c3 self = this;
            return self.GetEncryptionAlgorithm();
        }
    }

    public sbx200w Certificate
    {
        get
        {
            sbx200c3 self = this;
            return self.GetCertificate();
        }
    }

    public sbx200ab ExternalCrypto
    {
        get
        {
            sbx200c3 self = this;
            return self.GetExternalCrypto();
        }
    }

    /// <summary>
    /// The getter always yields sbx200jo.h(), and the setter stores nothing.
    /// </summary>
    public byte[] DecryptedValue
    {
        get
        {
            sbx200c3 self = this;
            return self.GetDecryptedValue();
        }

        set
        {
            sbx200c3 self = this;
            self.SetDecryptedValue(value);
        }
    }

    /// <summary>
    /// Handlers are combined into recipientFoundHandler. Removing a handler that was never added
    /// leaves the field unchanged.
    /// </summary>
    [sbx200jj(@"RecipientFound")]
    public event sbx200sm OnRecipientFound
    {
        add
        {
            recipientFoundHandler = System.Delegate.Combine(recipientFoundHandler, value) as sbx200sm;
        }

        remove
        {
            recipientFoundHandler = System.Delegate.Remove(recipientFoundHandler, value) as sbx200sm;
        }
    }

    /// <summary>
    /// Returns the descriptor singleton for this type.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return nd.a;
    }

    /// <summary>
    /// These static methods hide the same-named statics of the base type and forward the descriptor
    /// to sbx200t.
    /// </summary>
    public static new void b(sbx200t.lj descriptor)
    {
        sbx200t.b(descriptor);
    }

    public static new void a(sbx200t.lj descriptor)
    {
        sbx200t.a(descriptor);
    }

    #region TypeDescriptor

    /// <summary>
    /// Descriptor for this component. Its static constructor creates the single instance, cf builds
    /// new components with the given arguments, and cg and ch route back to the outer class's
    /// static forwards.
    /// </summary>
    public new class nd : sbx200kg.li
    {
        /// <summary>
        /// Class instance.
        /// </summary>
        public static readonly sbx200c3.nd a;

        protected nd()
        {
        }

        public override System.Type ce()
        {
            return typeof(sbx200c3);
        }

        public override object cf(object component, object context)
        {
            return new sbx200c3(component, context);
        }

        public override void cg()
        {
            sbx200c3.b(this);
        }

        public override void ch()
        {
            sbx200c3.a(this);
        }

        static nd()
        {
            a = new sbx200c3.nd();
        }
    }

    #endregion // TypeDescriptor
}
