/*
 * Wraps a message encryptor as a component that is driven through properties and one Encrypt call.
 * A caller chooses an input source and an output target, and then supplies either a symmetric key
 * or an encryption certificate. Encrypt checks that combination, puts the certificate into a
 * memory storage created for that call, picks one input stream and one output stream, and runs the
 * encryption after a named hook call. OutputBytes is filled only when the result went to memory.
 * Option properties write straight into the encryptor, and cb and cc expose them by name. The
 * nested descriptor class creates instances and forwards registration calls.
 */
using System;
using System.IO;

[sbx200jc(@"MessageEncryptor", 279, @"")]
public class sbx200c5 : sbx200kg
{
    /// <summary>
    /// Created in the constructor and handed to sbx200jo.a in cj. Every option getter and setter
    /// reads or writes it directly.
    /// </summary>
    protected SBMessages.TElMessageEncryptor encryptor = null;
    /// <summary>
    /// Holds a separate object built by SetEncryptionCertificate, never the caller's own object.
    /// When no key is set, Encrypt requires this.
    /// </summary>
    protected sbx200w encryptionCertificate = null;
    /// <summary>
    /// When this is non-null and non-empty, Encrypt uses the key overload, and the certificate
    /// becomes optional.
    /// </summary>
    protected byte[] key = null;
    protected string inputFile = @"";
    protected string outputFile = @"";
    protected Stream inputStream = null;
    protected Stream outputStream = null;
    protected byte[] inputBytes = null;
    protected byte[] outputBytes = null;
    /// <summary>
    /// This value is only stored and returned through TempPath. Encrypt never reads it.
    /// </summary>
    protected string tempPath = @"";

    public bool GetUseUndefSize()
    {
        // Read straight from the encryptor, with no copy kept here.
        bool result = encryptor.UseUndefSize;
        return result;
    }

    public void SetUseUndefSize(bool value)
    {
        encryptor.UseUndefSize = value;
    }

    public bool GetNoOuterContentInfo()
    {
        // NoOuterContentInfo is bit value 2 of EncryptionOptions. Options 6 (binary 110) give 6 &
        // 2 = 2, so true. Options 1 give 0, so false.
        bool result = (int)(encryptor.EncryptionOptions & 2) == 2;
        return result;
    }

    public void SetNoOuterContentInfo(bool value)
    {
        // Changes only bit value 2. Starting from 3, clearing gives 3 & ~2 = 1, and setting again
        // gives 1 | 2 = 3. Bit value 1 is kept either way.
        if (value)
        {
            encryptor.EncryptionOptions = (short)(encryptor.EncryptionOptions | 2);
        }
        else
        {
            encryptor.EncryptionOptions = (short)(encryptor.EncryptionOptions & ~2);
        }
    }

    public bool GetUseOAEP()
    {
        bool result = encryptor.UseOAEP;
        return result;
    }

    public void SetUseOAEP(bool value)
    {
        encryptor.UseOAEP = value;
    }

    public string GetOAEPHashAlgorithm()
    {
        // Converted through sbx200kj.d on each read and through sbx200kj.e on each write. Nothing
        // is cached in this class.
        string result = sbx200kj.d(encryptor.OAEPHashAlgorithm);
        return result;
    }

    public void SetOAEPHashAlgorithm(string value)
    {
        encryptor.OAEPHashAlgorithm = sbx200kj.e(value);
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

    #region PropertyGetters

    /// <summary>
    /// Name-based getter for five option names. Each matched value is passed through the descriptor
    /// ne.a, and any other name goes to base.cb. A new option property needs a branch here and
    /// another in cc.
    /// </summary>
    protected override string cb(string name)
    {
        sbx200c5 self = this;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, @"UseUndefSize", true))
        {
            result = ((sbx200kg.li)ne.a).a(self.UseUndefSize);
        }
        else
        {
            if (SBStrUtils.__Global.StringEquals(name, @"NoOuterContentInfo", true))
            {
                result = ((sbx200kg.li)ne.a).a(self.NoOuterContentInfo);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(name, @"UseOAEP", true))
                {
                    result = ((sbx200kg.li)ne.a).a(self.UseOAEP);
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(name, @"OAEPHashAlgorithm", true))
                    {
                        result = ((sbx200kg.li)ne.a).a(self.OAEPHashAlgorithm);
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                        {
                            result = ((sbx200kg.li)ne.a).a(self.TempPath);
                        }
                        else
                        {
                            string inherited = base.cb(name);
                            result = inherited;
                        }
                    }
                }
            }
        }

        return result;
    }

    #endregion // PropertyGetters

    #region PropertySetters

    /// <summary>
    /// Name-based setter that mirrors cb. The boolean branches pass the text together with the
    /// current value to the descriptor. The OAEPHashAlgorithm branch has no early return, but the
    /// else chain still keeps it away from base.cc. Only TempPath returns explicitly before the
    /// base call.
    /// </summary>
    protected override void cc(string name, string value)
    {
        sbx200c5 self = this;
        if (SBStrUtils.__Global.StringEquals(name, @"UseUndefSize", true))
        {
            self.UseUndefSize = ((sbx200kg.li)ne.a).a(value, self.UseUndefSize);
        }
        else
        {
            if (SBStrUtils.__Global.StringEquals(name, @"NoOuterContentInfo", true))
            {
                self.NoOuterContentInfo = ((sbx200kg.li)ne.a).a(value, self.NoOuterContentInfo);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(name, @"UseOAEP", true))
                {
                    self.UseOAEP = ((sbx200kg.li)ne.a).a(value, self.UseOAEP);
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(name, @"OAEPHashAlgorithm", true))
                    {
                        self.OAEPHashAlgorithm = ne.a.b(value);
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                        {
                            self.TempPath = ne.a.b(value);
                            return;
                        }

                        base.cc(name, value);
                    }
                }
            }
        }
    }

    #endregion // PropertySetters

    /// <summary>
    /// Protected, so outside code reaches it only through cb and cc. It forwards to the encryptor's
    /// UseUndefSize.
    /// </summary>
    [sbx200ji]
    protected bool UseUndefSize
    {
        get
        {
            sbx200c5 self = this;
            return self.GetUseUndefSize();
        }

        set
        {
            sbx200c5 self = this;
            self.SetUseUndefSize(value);
        }
    }

    /// <summary>
    /// Reads and writes bit value 2 of the encryptor's options, through cb and cc only.
    /// </summary>
    [sbx200ji]
    protected bool NoOuterContentInfo
    {
        get
        {
            sbx200c5 self = this;
            return self.GetNoOuterContentInfo();
        }

        set
        {
            sbx200c5 self = this;
            self.SetNoOuterContentInfo(value);
        }
    }

    /// <summary>
    /// Forwards to encryptor.UseOAEP and is reachable by name through cb and cc.
    /// </summary>
    [sbx200ji]
    protected bool UseOAEP
    {
        get
        {
            sbx200c5 self = this;
            return self.GetUseOAEP();
        }

        set
        {
            sbx200c5 self = this;
            self.SetUseOAEP(value);
        }
    }

    /// <summary>
    /// Converted in both directions by the Get and Set methods above.
    /// </summary>
    [sbx200ji]
    protected string OAEPHashAlgorithm
    {
        get
        {
            sbx200c5 self = this;
            return self.GetOAEPHashAlgorithm();
        }

        set
        {
            sbx200c5 self = this;
            self.SetOAEPHashAlgorithm(value);
        }
    }

    [sbx200ji]
    protected string TempPath
    {
        get
        {
            sbx200c5 self = this;
            return self.GetTempPath();
        }

        set
        {
            sbx200c5 self = this;
            self.SetTempPath(value);
        }
    }

    /// <summary>
    /// Specifies the input file for encryption.
    /// </summary>
    public string GetInputFile()
    {
        string result = inputFile;
        return result;
    }

    public void SetInputFile(string value)
    {
        inputFile = value;
    }

    /// <summary>
    /// Specifies the output file of the encryption.
    /// </summary>
    public string GetOutputFile()
    {
        string result = outputFile;
        return result;
    }

    public void SetOutputFile(string value)
    {
        outputFile = value;
    }

    /// <summary>
    /// Specifies the input stream to encrypt. If you are to provide a filename, use InputFile instead.
    /// </summary>
    public Stream GetInputStream()
    {
        Stream result = inputStream;
        return result;
    }

    public void SetInputStream(Stream value)
    {
        inputStream = value;
    }

    /// <summary>
    /// Specifies the output stream for encryption result. If you are to provide a filename, use OutputFile instead.
    /// </summary>
    public Stream GetOutputStream()
    {
        Stream result = outputStream;
        return result;
    }

    public void SetOutputStream(Stream value)
    {
        outputStream = value;
    }

    /// <summary>
    /// Specifies the input bytes to encrypt. If you are to provide a filename, use InputFile instead.
    /// </summary>
    public byte[] GetInputBytes()
    {
        byte[] result = inputBytes;
        return result;
    }

    public void SetInputBytes(byte[] value)
    {
        // Stored through sbx200jo.a. Encrypt uses these bytes only when no input file and no input
        // stream is in use.
        inputBytes = sbx200jo.a(value);
    }

    /// <summary>
    /// Contains the body of the encrypted output.
    /// </summary>
    public byte[] GetOutputBytes()
    {
        byte[] result = outputBytes;
        return result;
    }

    /// <summary>
    /// Specifies the input bytes to encrypt. If you are to provide a filename, use InputFile instead.
    /// </summary>
    public byte[] InputBytes
    {
        get
        {
            sbx200c5 self = this;
            return self.GetInputBytes();
        }

        set
        {
            sbx200c5 self = this;
            self.SetInputBytes(value);
        }
    }

    /// <summary>
    /// Contains the body of the encrypted output.
    /// </summary>
    public byte[] OutputBytes
    {
        get
        {
            sbx200c5 self = this;
            return self.GetOutputBytes();
        }
    }

    public string GetEncryptionAlgorithm()
    {
        // The getter converts through sbx200kj.e and the setter through sbx200kj.g, so a written
        // value reads back only as far as those two conversions agree.
        string result = sbx200kj.e(encryptor.Algorithm);
        return result;
    }

    public void SetEncryptionAlgorithm(string value)
    {
        encryptor.Algorithm = sbx200kj.g(value);
    }

    public int GetBitsInKey()
    {
        // Read straight from the encryptor, with no range check here.
        int result = encryptor.BitsInKey;
        return result;
    }

    public void SetBitsInKey(int value)
    {
        // Passed to the encryptor unchanged.
        encryptor.BitsInKey = value;
    }

    /// <summary>
    /// Contains the certificate used to perform encryption.
    /// </summary>
    public sbx200w GetEncryptionCertificate()
    {
        sbx200w result = encryptionCertificate;
        return result;
    }

    /// <summary>
    /// The previous certificate goes to sbx200jo.a first, and the field takes whatever comes back.
    /// A non-null value then gets a new sbx200w, filled by cloning value.NativeCertificate into it,
    /// so later changes to the caller's object are not this field. With null, only the first step
    /// happens.
    /// </summary>
    public void SetEncryptionCertificate(sbx200w value)
    {
        object previous = encryptionCertificate;
        sbx200jo.a(ref previous);
        encryptionCertificate = (sbx200w)previous;
        if (value != null)
        {
            encryptionCertificate = new sbx200w();
            value.NativeCertificate.Clone((SBX509.TElX509Certificate)encryptionCertificate.NativeCertificate, true);
        }
    }

    public byte[] GetKey()
    {
        byte[] result = key;
        return result;
    }

    public void SetKey(byte[] value)
    {
        // Stored through sbx200jt.a rather than as given. Encrypt checks only whether the stored
        // array is non-null and non-empty.
        key = sbx200jt.a(value);
    }

    /// <summary>
    /// Unlike the decryptor wrapper, this constructor creates no certificate storage. Encrypt
    /// builds a new one on each call.
    /// </summary>
    public sbx200c5(object component, object context) : base(component, context)
    {
        inputFile = @"";
        outputFile = @"";
        inputStream = null;
        outputStream = null;
        tempPath = @"";
        encryptor = new SBMessages.TElMessageEncryptor((SBBaseClasses.Component)null);
        encryptionCertificate = null;
        sbx200k8.a().j();
    }

    public override void cj()
    {
        // Hands the encryptor and then the certificate to sbx200jo.a, storing back each result,
        // and calls base.cj last.
        object item = encryptor;
        sbx200jo.a(ref item);
        encryptor = (SBMessages.TElMessageEncryptor)item;
        item = encryptionCertificate;
        sbx200jo.a(ref item);
        encryptionCertificate = (sbx200w)item;
        base.cj();
    }

    /// <summary>
    /// Static forwards that pass the descriptor singleton ne.a to b and a below.
    /// </summary>
    public static void e()
    {
        b(ne.a);
    }

    public static void c()
    {
        a(ne.a);
    }

    [sbx200jg(@"Encrypt")]
    public void Encrypt()
    {
        sbx200c5 self = this;
        // The first four checks match the decryptor wrapper. Some input must be present. An input
        // file and an input stream cannot both be set. A named input file must exist. An output
        // file and an output stream cannot both be set. Each failing check passes its code and
        // message to sbx200jo.b.
        if (sbx200jo.y(inputFile) && inputStream == null && (inputBytes == null || ((Array)inputBytes).Length == 0))
        {
            sbx200jo.b(1048578, @"Neither input filename nor an input stream have been provided");
        }

        if (sbx200jo.y(inputFile) == false && inputStream != null)
        {
            sbx200jo.b(1048578, @"Either input filename or input stream should be specified, but not both");
        }

        if (sbx200jo.y(inputFile) == false && File.Exists(inputFile) == false)
        {
            sbx200jo.b(28311553, @"The input file does not exist");
        }

        if (sbx200jo.y(outputFile) == false && outputStream != null)
        {
            sbx200jo.b(1048578, @"Either output filename or output stream should be specified, but not both");
        }

        // The fifth check requires either a non-empty key or a certificate. A null or zero-length
        // key with no certificate fails this check. A 16-byte key with no certificate passes.
        if ((key == null || ((Array)key).Length == 0) && encryptionCertificate == null)
        {
            sbx200jo.b(1048578, @"No encryption certificate or symmetric key provided");
        }

        // Assigned before any stream opens, so a call that stops later does not leave the previous
        // OutputBytes in place.
        outputBytes = sbx200jo.h();
        // This storage belongs to this call only. The outermost finally hands it to sbx200jo.a
        // after both streams have been handled.
        var storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
        try
        {
            // The storage is attached to the encryptor only when a certificate exists. For
            // key-only encryption, this call does not assign encryptor.CertStorage.
            if (encryptionCertificate != null)
            {
                storage.Add((SBX509.TElX509Certificate)(encryptionCertificate.NativeCertificate), true);
                encryptor.CertStorage = storage;
            }

            Stream input;
            // Input priority is the file, then the caller's stream, then a stream that sbx200ki.b
            // builds from inputBytes.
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
                // Output priority is the file, then the caller's stream, otherwise an in-memory
                // stream whose content later becomes OutputBytes.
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
                    // The named hook receives the configured encryptor just before encryption
                    // starts.
                    self.a(0, @"MessageEncryptor.BeforeEncrypt.MessageEncryptor", (object)encryptor);
                    int result;
                    // A non-empty key selects the key overload, passed through the Key property.
                    // Otherwise the encryptor works from the storage filled above.
                    if (key != null && ((Array)key).Length > 0)
                    {
                        result = encryptor.Encrypt(input, output, self.Key, 0L);
                    }
                    else
                    {
                        result = encryptor.Encrypt(input, output, 0L);
                    }

                    // Any non-zero code from the encryptor goes to sbx200jo.b together with a
                    // fixed message.
                    if (result != 0)
                    {
                        sbx200jo.b(result, @"Failed to encrypt the file");
                    }

                    // Only the in-memory case is copied out. With an output file or a caller
                    // stream, OutputBytes keeps the value assigned at the start.
                    if (sbx200jo.y(outputFile) && outputStream == null)
                    {
                        outputBytes = sbx200ki.b(output);
                    }
                }
                finally
                {
                    // Streams opened here go to sbx200jo.a, while a caller-supplied OutputStream
                    // is left to the caller. The next finally applies the same rule to
                    // InputStream.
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
        finally
        {
            // Runs last, after both streams, whether or not encryption succeeded.
            object storageObject = storage;
            sbx200jo.a(ref storageObject);
            storage = (SBCustomCertStorage.TElMemoryCertStorage)storageObject;
        }
    }

    /// <summary>
    /// Specifies the input file for encryption.
    /// </summary>
    public string InputFile
    {
        get
        {
            sbx200c5 self = this;
            return self.GetInputFile();
        }

        set
        {
            sbx200c5 self = this;
            self.SetInputFile(value);
        }
    }

    /// <summary>
    /// Specifies the output file of the encryption.
    /// </summary>
    public string OutputFile
    {
        get
        {
            sbx200c5 self = this;
            return self.GetOutputFile();
        }

        set
        {
            sbx200c5 self = this;
            self.SetOutputFile(value);
        }
    }

    /// <summary>
    /// Specifies the input stream to encrypt. If you are to provide a filename, use InputFile instead.
    /// </summary>
    public Stream InputStream
    {
        get
        {
            sbx200c5 self = this;
            return self.GetInputStream();
        }

        set
        {
            sbx200c5 self = this;
            self.SetInputStream(value);
        }
    }

    /// <summary>
    /// Specifies the output stream for encryption result. If you are to provide a filename, use OutputFile instead.
    /// </summary>
    public Stream OutputStream
    {
        get
        {
            sbx200c5 self = this;
            return self.GetOutputStream();
        }

        set
        {
            sbx200c5 self = this;
            self.SetOutputStream(value);
        }
    }

    /// <summary>
    /// Getter and setter convert through different methods, as noted at the Get method.
    /// </summary>
    public string EncryptionAlgorithm
    {
        get
        {
            sbx200c5 self = this;
            return self.GetEncryptionAlgorithm();
        }

        set
        {
            sbx200c5 self = this;
            self.SetEncryptionAlgorithm(value);
        }
    }

    public int BitsInKey
    {
        get
        {
            sbx200c5 self = this;
            return self.GetBitsInKey();
        }

        set
        {
            sbx200c5 self = this;
            self.SetBitsInKey(value);
        }
    }

    /// <summary>
    /// Contains the certificate used to perform encryption.
    /// </summary>
    public sbx200w EncryptionCertificate
    {
        get
        {
            sbx200c5 self = this;
            return self.GetEncryptionCertificate();
        }

        set
        {
            sbx200c5 self = this;
            self.SetEncryptionCertificate(value);
        }
    }

    public byte[] Key
    {
        get
        {
            sbx200c5 self = this;
            return self.GetKey();
        }

        set
        {
            sbx200c5 self = this;
            self.SetKey(value);
        }
    }

    /// <summary>
    /// Returns the descriptor singleton for this type.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return ne.a;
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
    public new class ne : sbx200kg.li
    {
        /// <summary>
        /// Class instance.
        /// </summary>
        public static readonly sbx200c5.ne a;

        protected ne()
        {
        }

        public override System.Type ce()
        {
            return typeof(sbx200c5);
        }

        public override object cf(object component, object context)
        {
            return new sbx200c5(component, context);
        }

        public override void cg()
        {
            sbx200c5.b(this);
        }

        public override void ch()
        {
            sbx200c5.a(this);
        }

        static ne()
        {
            a = new sbx200c5.ne();
        }
    }

    #endregion // TypeDescriptor
}
