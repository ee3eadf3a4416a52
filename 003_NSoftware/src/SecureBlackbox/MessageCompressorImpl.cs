/*
 * Wraps a TElMessageCompressor so that one configured object can compress data from a file, a
 * stream or a byte array into a file, a stream or an in-memory buffer. UseUndefSize, ContentType,
 * FragmentSize and CompressionLevel are stored on the wrapped compressor itself. The input and
 * output choices and TempPath are stored in fields of this class. Compress checks the input and
 * output choice, picks a source and a destination stream, runs the compressor once and, when
 * neither an output file nor an output stream is set, copies the result into OutputBytes. cb and
 * cc let the base class read and write the four protected properties by name, and the nested
 * Descriptor supplies the type, a factory and the method and property definitions through one
 * shared instance.
 */
using System;
using System.IO;
using SBUtils;

using SBMessages;

namespace SecureBlackbox
{
    /// <summary>
    /// Contains methods performing CMS compression.
    /// </summary>
    [sbx200jc(@"MessageCompressor", 288, "")]
    public class MessageCompressorImpl : sbx200kg
    {
        /// <summary>
        /// Set in the constructor only when the owner object passed in is an sbx200cy; otherwise it
        /// stays null.
        /// </summary>
        protected sbx200cy owner;
        /// <summary>
        /// Holds the values behind UseUndefSize, ContentType, FragmentSize and CompressionLevel, so
        /// those getters and setters work on this object rather than on fields here; cj replaces it
        /// with whatever sbx200jo.a leaves.
        /// </summary>
        protected TElMessageCompressor compressor;
        /// <summary>
        /// Input and output selections read by Compress; when more than one input is set, a file
        /// name wins over InputBytes and a stream also wins over InputBytes.
        /// </summary>
        protected string inputFile;
        protected string outputFile;
        protected Stream inputStream;
        protected Stream outputStream;
        protected byte[] inputBytes;
        /// <summary>
        /// Has no setter; only Compress assigns it.
        /// </summary>
        protected byte[] outputBytes;
        protected string tempPath;

        public bool GetUseUndefSize()
        {
            bool result = compressor.UseUndefSize;
            return result;
        }

        public void SetUseUndefSize(bool value)
        {
            compressor.UseUndefSize = value;
        }

        public string GetContentType()
        {
            // ContentType is held as bytes on the compressor, so every read goes through
            // StringOfBytes and every write through BytesOfString.
            string result = SBUtils.__Global.StringOfBytes(compressor.ContentType);
            return result;
        }

        public void SetContentType(string value)
        {
            compressor.ContentType = SBUtils.__Global.BytesOfString(value);
        }

        public int GetFragmentSize()
        {
            int result = compressor.FragmentSize;
            return result;
        }

        public void SetFragmentSize(int value)
        {
            compressor.FragmentSize = value;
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

        /// <summary>
        /// Returns the string form of UseUndefSize, ContentType, FragmentSize or TempPath, matching
        /// the name with StringEquals and converting with Descriptor.Instance.a. FragmentSize is
        /// widened to long before conversion. Any other name goes to base.cb, so names not handled
        /// here still resolve.
        /// </summary>
        protected override string cb(string name)
        {
			MessageCompressorImpl tthis = this;
            string result;
            if (SBStrUtils.__Global.StringEquals(name, @"UseUndefSize", true))
                result = MessageCompressorImpl.Descriptor.Instance.a(tthis.UseUndefSize);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"ContentType", true))
                result = MessageCompressorImpl.Descriptor.Instance.a(tthis.ContentType);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"FragmentSize", true))
                result = MessageCompressorImpl.Descriptor.Instance.a((long)tthis.FragmentSize);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                result = MessageCompressorImpl.Descriptor.Instance.a(tthis.TempPath);
            else
                result = base.cb(name);
            return result;
        }

        /// <summary>
        /// Write counterpart of cb: the text is converted with Descriptor.Instance.a or b and
        /// assigned through the property setter, so a write by name has the same effect as a direct
        /// set. For UseUndefSize and FragmentSize the current value is passed in alongside the
        /// text. Unmatched names go to base.cc.
        /// </summary>
        protected override void cc(string name, string value)
        {
			MessageCompressorImpl tthis = this;
            if (SBStrUtils.__Global.StringEquals(name, @"UseUndefSize", true))
                tthis.UseUndefSize = MessageCompressorImpl.Descriptor.Instance.a(value, tthis.UseUndefSize);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"ContentType", true))
                tthis.ContentType = MessageCompressorImpl.Descriptor.Instance.b(value);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"FragmentSize", true))
                tthis.FragmentSize = MessageCompressorImpl.Descriptor.Instance.a(value, tthis.FragmentSize);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                tthis.TempPath = MessageCompressorImpl.Descriptor.Instance.b(value);
            else
                base.cc(name, value);
        }

        /// <summary>
        /// Specifies whether to generate indefinite-length messages.
        /// </summary>
        [sbx200ji]
        protected bool UseUndefSize
        {
            // These protected properties only forward to the Get and Set methods; marked with
            // sbx200ji, they are the names that cb and cc look up.
            get
            {
                MessageCompressorImpl tthis = this;
                return tthis.GetUseUndefSize();
            }

            set
            {
                MessageCompressorImpl tthis = this;
                tthis.SetUseUndefSize(value);
            }
        }

        /// <summary>
        /// Specifies the content type of the message to be created.
        /// </summary>
        [sbx200ji]
        protected string ContentType
        {
            get
            {
                MessageCompressorImpl tthis = this;
                return tthis.GetContentType();
            }

            set
            {
                MessageCompressorImpl tthis = this;
                tthis.SetContentType(value);
            }
        }

        /// <summary>
        /// Specifies the desired fragment size.
        /// </summary>
        [sbx200ji]
        protected int FragmentSize
        {
            get
            {
                MessageCompressorImpl tthis = this;
                return tthis.GetFragmentSize();
            }

            set
            {
                MessageCompressorImpl tthis = this;
                tthis.SetFragmentSize(value);
            }
        }

        /// <summary>
        /// Specifies a temporary directory.
        /// </summary>
        [sbx200ji]
        protected string TempPath
        {
            get
            {
                MessageCompressorImpl tthis = this;
                return tthis.GetTempPath();
            }

            set
            {
                MessageCompressorImpl tthis = this;
                tthis.SetTempPath(value);
            }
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
            // Compress uses InputBytes only when no input file name is given and InputStream is
            // null, and a zero-length array counts as no input in its first check.
            inputBytes = sbx200jo.a(value);
        }

        public byte[] GetOutputBytes()
        {
            byte[] result = outputBytes;
            return result;
        }

        public int GetCompressionLevel()
        {
            int result = compressor.CompressionLevel;
            return result;
        }

        public void SetCompressionLevel(int value)
        {
            compressor.CompressionLevel = value;
        }

        /// <summary>
        /// File names and the temp path start empty, and the streams start null. inputBytes and
        /// outputBytes keep their null default until set or until Compress runs. A new
        /// TElMessageCompressor is built with a null argument before sbx200k8.a().j() is called.
        /// </summary>
        public MessageCompressorImpl(object ownerObject, object context) : base(ownerObject, context)
        {
            if (ownerObject is sbx200cy)
                owner = (sbx200cy)ownerObject;
            inputFile = "";
            outputFile = "";
            tempPath = "";
            inputStream = null;
            outputStream = null;
            compressor = new TElMessageCompressor(null);
            sbx200k8.a().j();
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public override void cj()
        {
            // Passes the compressor to sbx200jo.a by reference and keeps what that call leaves in
            // the variable, then runs the base reset. The cast back requires that value to be a
            // TElMessageCompressor or null.
            object compressorObject = compressor;
            sbx200jo.a(ref compressorObject);
            compressor = (TElMessageCompressor)compressorObject;
            base.cj();
        }

        /// <summary>
        /// Both initializers register against Descriptor.Instance, the same object that cd returns.
        /// </summary>
        public static void InitializeMethods()
        {
            DefineMethods(MessageCompressorImpl.Descriptor.Instance);
        }

        public static void InitializeProperties()
        {
            DefineProperties(MessageCompressorImpl.Descriptor.Instance);
        }

        /// <summary>
        /// Performs compression of a message.
        /// </summary>
        [sbx200jg(@"Compress")]
        public void Compress()
        {
			MessageCompressorImpl tthis = this;
            // Fails with code 1048578 through sbx200jo.b when inputFile passes sbx200jo.y,
            // inputStream is null, and inputBytes is null or has length 0.
            if (sbx200jo.y(inputFile) && (inputStream == null) && ((inputBytes == null) || (inputBytes.Length == 0)))
                sbx200jo.b(1048578, @"Neither input filename nor an input stream have been provided");
            // A file name together with a stream is refused. A file name together with InputBytes
            // is not checked, and the file is then used.
            if (!sbx200jo.y(inputFile) && !(inputStream == null))
                sbx200jo.b(1048578, @"Either input filename or input stream should be specified, but not both");
            // The file's existence is checked before anything is opened and has its own code,
            // 28311553.
            if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
                sbx200jo.b(28311553, @"The input file does not exist");
            // The output file and output stream are likewise exclusive; with neither set, the
            // result goes to memory and then to OutputBytes.
            if (!sbx200jo.y(outputFile) && !(outputStream == null))
                sbx200jo.b(1048578, @"Either output filename or output stream should be specified, but not both");
            // Replaced before any stream is opened, so from here on the field no longer refers to
            // an earlier run's result, whatever the outcome of this run.
            outputBytes = sbx200jo.h();
            Stream src;
            // Source order: the input file through sbx200ki.e, otherwise InputBytes through
            // sbx200ki.b when InputStream is null, otherwise the caller's InputStream. Example:
            // with InputStream and InputBytes both set, the stream is read and the bytes are
            // ignored.
            if (!sbx200jo.y(inputFile))
                src = sbx200ki.e(inputFile);
            else if (inputStream == null)
                src = sbx200ki.b(inputBytes);
            else
                src = inputStream;
            try
            {
                Stream dst;
                // Destination order mirrors the source: OutputFile through sbx200ki.d, otherwise a
                // new MemoryStream when OutputStream is null, otherwise the caller's stream.
                if (!sbx200jo.y(outputFile))
                    dst = sbx200ki.d(outputFile);
                else if (outputStream == null)
                    dst = new MemoryStream();
                else
                    dst = outputStream;
                try
                {
                    // This call receives the compressor before Compress runs, so any change it
                    // makes to the compressor applies to this run.
                    tthis.a(0, @"MessageCompressor.BeforeTimestamp.MessageCompressor", compressor);
                    // Only a nonzero return is treated as failure, and that value is passed on as
                    // the error code.
                    int returned_private_result = compressor.Compress(src, dst, 0);
                    if (returned_private_result != 0)
                        sbx200jo.b(returned_private_result, @"Failed to compress the file");
                    // Only in the in-memory case is dst read back, and this happens inside the
                    // try, before the finally block hands dst to sbx200jo.a.
                    if (sbx200jo.y(outputFile) && (outputStream == null))
                        outputBytes = sbx200ki.b(dst);
                }
                finally
                {
                    // Only streams this method made are passed to sbx200jo.a. The caller's
                    // OutputStream is recognized by reference and left for the caller to handle.
                    if (dst != outputStream)
                    {
                        object dstObject = dst;
                        sbx200jo.a(ref dstObject);
                        dst = (Stream)dstObject;
                    }
                }
            }
            finally
            {
                // The same rule applies to the source. A stream made from InputFile or InputBytes
                // goes to sbx200jo.a even after a failure, because this runs in finally; the
                // caller's InputStream does not.
                if (src != inputStream)
                {
                    object srcObject = src;
                    sbx200jo.a(ref srcObject);
                    src = (Stream)srcObject;
                }
            }
        }

        /// <summary>
        /// Path to the file containing data to be compressed.
        /// </summary>
        public string InputFile
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetInputFile();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetInputFile(value);
            }
        }

        /// <summary>
        /// Path to the file to save compressed data to.
        /// </summary>
        public string OutputFile
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetOutputFile();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetOutputFile(value);
            }
        }

        /// <summary>
        /// Stream to read the data to compress from.
        /// </summary>
        public Stream InputStream
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetInputStream();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetInputStream(value);
            }
        }

        /// <summary>
        /// Stream to store compressed data to.
        /// </summary>
        public Stream OutputStream
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetOutputStream();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetOutputStream(value);
            }
        }

        /// <summary>
        /// Buffer to read the data to compress from.
        /// </summary>
        public byte[] InputBytes
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetInputBytes();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetInputBytes(value);
            }
        }

        /// <summary>
        /// Buffer to store compressed data to.
        /// </summary>
        public byte[] OutputBytes
        {
            // Read-only; the value comes from the last Compress that reached the reset step.
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetOutputBytes();
            }
        }

        /// <summary>
        /// Returns or sets the compression level.
        /// </summary>
        public int CompressionLevel
        {
            get
            {
				MessageCompressorImpl tthis = this;
                return tthis.GetCompressionLevel();
            }

            set
            {
				MessageCompressorImpl tthis = this;
                tthis.SetCompressionLevel(value);
            }
        }

        /// <summary>
        /// Returns the same singleton that cb, cc and the initializers use.
        /// </summary>
        public override sbx200t.lj cd()
        {
            return MessageCompressorImpl.Descriptor.Instance;
        }

        /// <summary>
        /// DefineMethods and DefineProperties only forward the descriptor to sbx200t.b and
        /// sbx200t.a.
        /// </summary>
        public static void DefineMethods(sbx200t.lj info)
        {
            sbx200t.b(info);
        }

        public static void DefineProperties(sbx200t.lj info)
        {
            sbx200t.a(info);
        }

        /// <summary>
        /// A singleton (protected constructor, one static Instance) that gives the base framework
        /// the concrete type through ce and builds new instances through cf. cg and ch route method
        /// and property definition to the static Define methods.
        /// </summary>
        public class Descriptor : sbx200kg.li
        {
            public static readonly MessageCompressorImpl.Descriptor Instance = new MessageCompressorImpl.Descriptor();

            protected Descriptor() : base()
            {
            }

            public override Type ce()
            {
                return typeof(MessageCompressorImpl);
            }

            public override object cf(object ownerObject, object context)
            {
                return new MessageCompressorImpl(ownerObject, context);
            }

            public override void cg()
            {
                MessageCompressorImpl.DefineMethods(this);
            }

            public override void ch()
            {
                MessageCompressorImpl.DefineProperties(this);
            }
        }
    }
}
