/*
 * Mirrors the compressor wrapper for decompression: a TElMessageDecompressor reads from a file, a
 * stream or a byte array and writes to a file, a stream or an in-memory buffer exposed as
 * OutputBytes. ContentType has no setter and is read from the decompressor object. cb therefore
 * serves ContentType and TempPath, while cc serves TempPath alone. Decompress performs the same
 * checks, stream choice, one decompressor call and cleanup order as the compressor's Compress. The
 * nested Descriptor supplies the type, a factory and the definitions through one shared instance.
 */
using System;
using System.IO;
using SBUtils;

using SBMessages;

namespace SecureBlackbox
{
    /// <summary>
    /// Contains methods performing CMS decompression.
    /// </summary>
    [sbx200jc(@"MessageDecompressor", 288, "")]
    public class MessageDecompressorImpl : sbx200kg
    {
        /// <summary>
        /// Assigned only when the owner object is an sbx200c0; otherwise null.
        /// </summary>
        protected sbx200c0 owner;
        /// <summary>
        /// Source of ContentType; cj replaces it with whatever sbx200jo.a leaves.
        /// </summary>
        protected TElMessageDecompressor decompressor;
        protected string inputFile;
        protected string outputFile;
        protected Stream inputStream;
        protected Stream outputStream;
        protected byte[] inputBytes;
        protected byte[] outputBytes;
        protected string tempPath;

        public string GetContentType()
        {
            // Converts the decompressor's ContentType bytes with StringOfBytes on every call, so
            // it shows whatever the decompressor holds at that moment.
            string result = SBUtils.__Global.StringOfBytes(decompressor.ContentType);
            return result;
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
        /// Serves ContentType and TempPath by name through Descriptor.Instance.a; other names go to
        /// base.cb.
        /// </summary>
        protected override string cb(string name)
        {
			MessageDecompressorImpl tthis = this;
            string result;
            if (SBStrUtils.__Global.StringEquals(name, @"ContentType", true))
                result = MessageDecompressorImpl.Descriptor.Instance.a(tthis.ContentType);
            else
                if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                result = MessageDecompressorImpl.Descriptor.Instance.a(tthis.TempPath);
            else
                result = base.cb(name);
            return result;
        }

        /// <summary>
        /// Only TempPath can be written by name. A ContentType write falls through to base.cc,
        /// because the property here has no setter.
        /// </summary>
        protected override void cc(string name, string value)
        {
			MessageDecompressorImpl tthis = this;
            if (SBStrUtils.__Global.StringEquals(name, @"TempPath", true))
                tthis.TempPath = MessageDecompressorImpl.Descriptor.Instance.b(value);
            else
                base.cc(name, value);
        }

        /// <summary>
        /// A read-only property holding the content type of the composite message.
        /// </summary>
        [sbx200ji]
        protected string ContentType
        {
            get
            {
                MessageDecompressorImpl tthis = this;
                return tthis.GetContentType();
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
                MessageDecompressorImpl tthis = this;
                return tthis.GetTempPath();
            }

            set
            {
                MessageDecompressorImpl tthis = this;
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
            // Decompress uses InputBytes only when no input file name is given and InputStream is
            // null; a zero-length array counts as no input.
            inputBytes = sbx200jo.a(value);
        }

        public byte[] GetOutputBytes()
        {
            byte[] result = outputBytes;
            return result;
        }

        /// <summary>
        /// Streams start null and file names start empty. A new TElMessageDecompressor is built
        /// with a null argument, then sbx200k8.a().j() is called.
        /// </summary>
        public MessageDecompressorImpl(object ownerObject, object context) : base(ownerObject, context)
        {
            if (ownerObject is sbx200c0)
                owner = (sbx200c0)ownerObject;
            inputFile = "";
            outputFile = "";
            tempPath = "";
            inputStream = null;
            outputStream = null;
            decompressor = new TElMessageDecompressor(null);
            sbx200k8.a().j();
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public override void cj()
        {
            // Keeps what sbx200jo.a leaves in the variable, which must cast back to
            // TElMessageDecompressor or be null, before the base reset runs.
            object decompressorObject = decompressor;
            sbx200jo.a(ref decompressorObject);
            decompressor = (TElMessageDecompressor)decompressorObject;
            base.cj();
        }

        public static void InitializeMethods()
        {
            DefineMethods(MessageDecompressorImpl.Descriptor.Instance);
        }

        public static void InitializeProperties()
        {
            DefineProperties(MessageDecompressorImpl.Descriptor.Instance);
        }

        /// <summary>
        /// Performs decompression of a message.
        /// </summary>
        [sbx200jg(@"Decompress")]
        public void Decompress()
        {
			MessageDecompressorImpl tthis = this;
            // With no file name by sbx200jo.y, no stream, and InputBytes null or of length 0,
            // fails with code 1048578.
            if (sbx200jo.y(inputFile) && (inputStream == null) && ((inputBytes == null) || (inputBytes.Length == 0)))
                sbx200jo.b(1048578, @"Neither input filename nor an input stream have been provided");
            // A file together with a stream is refused. A file together with InputBytes is not
            // checked, and the file wins.
            if (!sbx200jo.y(inputFile) && !(inputStream == null))
                sbx200jo.b(1048578, @"Either input filename or input stream should be specified, but not both");
            // Existence is checked before any stream is opened, with its own code 28311553.
            if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
                sbx200jo.b(28311553, @"The input file does not exist");
            if (!sbx200jo.y(outputFile) && !(outputStream == null))
                sbx200jo.b(1048578, @"Either output filename or output stream should be specified, but not both");
            // Replaced before any stream is opened, so from here on the field no longer refers to
            // an earlier result.
            outputBytes = sbx200jo.h();
            Stream src;
            // Source order: the file through sbx200ki.e, otherwise InputBytes through sbx200ki.b
            // when InputStream is null, otherwise the caller's InputStream.
            if (!sbx200jo.y(inputFile))
                src = sbx200ki.e(inputFile);
            else if (inputStream == null)
                src = sbx200ki.b(inputBytes);
            else
                src = inputStream;
            try
            {
                Stream dst;
                // Destination order: OutputFile through sbx200ki.d, otherwise a new MemoryStream
                // when OutputStream is null, otherwise the caller's stream.
                if (!sbx200jo.y(outputFile))
                    dst = sbx200ki.d(outputFile);
                else if (outputStream == null)
                    dst = new MemoryStream();
                else
                    dst = outputStream;
                try
                {
                    // Receives the decompressor before Decompress, so its effects apply to this
                    // run.
                    tthis.a(0, @"MessageDecompressor.BeforeTimestamp.MessageDecompressor", decompressor);
                    // A nonzero result becomes the error code passed to sbx200jo.b.
                    int returned_private_result = decompressor.Decompress(src, dst, 0);
                    if (returned_private_result != 0)
                        sbx200jo.b(returned_private_result, @"Failed to decompress the file");
                    // In the in-memory case, dst is copied out here, before the finally block
                    // passes it to sbx200jo.a.
                    if (sbx200jo.y(outputFile) && (outputStream == null))
                        outputBytes = sbx200ki.b(dst);
                }
                finally
                {
                    // The caller's OutputStream is recognized by reference and is not passed to
                    // sbx200jo.a; streams made here are.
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
                // A source made from InputFile or InputBytes is passed to sbx200jo.a even after a
                // failure; the caller's InputStream is not.
                if (src != inputStream)
                {
                    object srcObject = src;
                    sbx200jo.a(ref srcObject);
                    src = (Stream)srcObject;
                }
            }
        }

        /// <summary>
        /// Path to the file containing data to be decompressed.
        /// </summary>
        public string InputFile
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetInputFile();
            }

            set
            {
				MessageDecompressorImpl tthis = this;
                tthis.SetInputFile(value);
            }
        }

        /// <summary>
        /// Path to the file to save decompressed data to.
        /// </summary>
        public string OutputFile
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetOutputFile();
            }

            set
            {
				MessageDecompressorImpl tthis = this;
                tthis.SetOutputFile(value);
            }
        }

        /// <summary>
        /// Stream to read the data to decompress from.
        /// </summary>
        public Stream InputStream
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetInputStream();
            }

            set
            {
				MessageDecompressorImpl tthis = this;
                tthis.SetInputStream(value);
            }
        }

        /// <summary>
        /// Stream to store decompressed data to.
        /// </summary>
        public Stream OutputStream
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetOutputStream();
            }

            set
            {
				MessageDecompressorImpl tthis = this;
                tthis.SetOutputStream(value);
            }
        }

        /// <summary>
        /// Buffer to read the data to decompress from.
        /// </summary>
        public byte[] InputBytes
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetInputBytes();
            }

            set
            {
				MessageDecompressorImpl tthis = this;
                tthis.SetInputBytes(value);
            }
        }

        /// <summary>
        /// Buffer to store decompressed data to.
        /// </summary>
        public byte[] OutputBytes
        {
            get
            {
				MessageDecompressorImpl tthis = this;
                return tthis.GetOutputBytes();
            }
        }

        /// <summary>
        /// Returns the shared Descriptor.Instance that cb, cc and the initializers also use.
        /// </summary>
        public override sbx200t.lj cd()
        {
            return MessageDecompressorImpl.Descriptor.Instance;
        }

        public static void DefineMethods(sbx200t.lj info)
        {
            sbx200t.b(info);
        }

        public static void DefineProperties(sbx200t.lj info)
        {
            sbx200t.a(info);
        }

        /// <summary>
        /// A singleton that gives the framework the concrete type (ce) and new instances (cf), and
        /// routes definitions (cg, ch) to the static Define methods, which forward to sbx200t.
        /// </summary>
        public class Descriptor : sbx200kg.li
        {
            public static readonly MessageDecompressorImpl.Descriptor Instance = new MessageDecompressorImpl.Descriptor();

            protected Descriptor() : base()
            {
            }

            public override Type ce()
            {
                return typeof(MessageDecompressorImpl);
            }

            public override object cf(object ownerObject, object context)
            {
                return new MessageDecompressorImpl(ownerObject, context);
            }

            public override void cg()
            {
                MessageDecompressorImpl.DefineMethods(this);
            }

            public override void ch()
            {
                MessageDecompressorImpl.DefineProperties(this);
            }
        }
    }
}
