/*
 * Reads and writes the small fixed-layout binary records used by encrypted document containers: a
 * certificate group, a data-space version block, a transform header, encryption transform
 * parameters, data-space map entries with their reference components, and encrypted stream
 * descriptors, plus header flag constants. Every record class derives from TElOfficeBinaryObject
 * and pairs LoadFromStream with SaveToStream, using the shared ReadUInt32, GetBytes32 and string
 * helpers so that saved bytes read back in the same order. The two records that carry a length
 * prefix write a zero placeholder, write their body, then seek back to patch the real size, so
 * their writers need a seekable stream. TElOfficeDataSpaceMapEntry owns a list of
 * TElOfficeDataSpaceReferenceComponent objects and frees them when they are removed or the entry
 * is destroyed.
 */
using System;
using System.IO;
using SBOfficeCommon;
using SBLists;

namespace SBOfficeBinaryCore
{
    /// <summary>
    /// Represents a single certificate.
    /// </summary>
    public class TElOfficeCertStoreCertificateGroup : TElOfficeBinaryObject
    {
        /// <summary>
        /// Encoding type taken from the loaded element header; 0 until an element is loaded or the
        /// property is set.
        /// </summary>
        uint FEncodingType;
        /// <summary>
        /// Raw certificate bytes; empty after construction and left as they were when
        /// LoadFromStream meets a terminator.
        /// </summary>
        byte[] FCertificateData;
        void SetCertificateData(byte[] Value)
        {
            FCertificateData = SBUtils.__Global.CloneArray(Value);
        }

        public TElOfficeCertStoreCertificateGroup() : base()
        {
            SBUtils.__Global.SetLength(ref FCertificateData, 0);
            FEncodingType = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FCertificateData);
            base.Destroy();
        }

        /// <summary>
        /// Binary data of the certificate.
        /// </summary>
        public byte[] CertificateData
        {
            get
            {
                return FCertificateData;
            }
            set
            {
                SetCertificateData(value);
            }
        }

        /// <summary>
        /// The type of encoding of the data stored in CertificateData byte array
        /// </summary>
        public uint EncodingType
        {
            get
            {
                return FEncodingType;
            }
            set
            {
                FEncodingType = value;
            }
        }

        /// <summary>
        /// Each element begins with three 32-bit values (a header value, an encoding type and a
        /// body size), followed by that many body bytes. Elements whose header value is neither
        /// 0x20 nor 0 are skipped, the first 0x20 element is loaded, and a 0 header ends the group
        /// without being consumed.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            // Tracks where the header being examined begins, so the terminator case can rewind to
            // it and leave the terminator for the caller to read.
            long pos = Stream.Position;

            uint nextElementHeader = ReadUInt32(Stream);
            uint encodingType = ReadUInt32(Stream);
            uint size = ReadUInt32(Stream);
            while ((nextElementHeader != 0x20) && (nextElementHeader != 0x0))
            {
                // Skips the unwanted body using the size from its own header; for example, a
                // header of 0x10 with size 8 read at position 0 moves the stream to 12 + 8 = 20,
                // where the next header is read.
                Stream.Position += size;
                pos = Stream.Position;

                nextElementHeader = ReadUInt32(Stream);
                encodingType = ReadUInt32(Stream);
                size = ReadUInt32(Stream);
            }

            // The fields keep whatever values they held before the call; on a freshly constructed
            // object that is empty data and encoding type 0.
            if (nextElementHeader == 0)
            {
                // a terminator was encountered instead of new head
                //restore position to the beginning of this structure
                // and leave all fields empty
                Stream.Position = pos;
                return;
            }

            //proceed with next element
            FEncodingType = encodingType;

            // Compares the declared size with the bytes left before allocating, so a corrupt size
            // such as 0xFFFFFFFF fails here instead of reserving a huge array; the comparison is
            // done in long, so it cannot overflow.
            if (size > Stream.Length - Stream.Position)
                throw new EElOfficeReadError(733954,
                    "Failed to read value");

            SBUtils.__Global.SetLength(ref FCertificateData, (int)(size));
            // A single Read must return the whole body; any shorter count is reported as a read
            // failure, even if a later call could have delivered the rest.
            int readCount = Stream.Read(FCertificateData, 0, FCertificateData == null ? 0 : FCertificateData.Length);
            if (readCount != (FCertificateData == null ? 0 : FCertificateData.Length))
                throw new EElOfficeReadError(733954,
                    "Failed to read value");
        }

        /// <summary>
        /// Always writes the header value 0x20, so LoadFromStream takes this element without
        /// skipping it; the size field is the length of the certificate data.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            GetBytes32(Stream, 0x20);
            GetBytes32(Stream, FEncodingType);
            GetBytes32(Stream, (uint)(FCertificateData == null ? 0 : FCertificateData.Length));

            Stream.Write(FCertificateData, 0, FCertificateData == null ? 0 : FCertificateData.Length);
        }
    };

    /// <summary>
    /// Describes the version of DataSpace feature.
    /// </summary>
    public class TElOfficeDataSpaceVersionInfo : TElOfficeBinaryObject
    {
        string FFeatureIdentifier;

        /// <summary>
        /// Defaults the identifier to the only string LoadFromStream accepts, so a new object saves
        /// data that reads back.
        /// </summary>
        public TElOfficeDataSpaceVersionInfo() : base()
        {
            FFeatureIdentifier = "Microsoft.Container.DataSpaces";
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFeatureIdentifier);
            base.Destroy();
        }

        /// <summary>
        /// Identifies the feature to which the version numbers apply. MUST be "Microsoft.Container.DataSpaces"
        /// </summary>
        public string FeatureIdentifier
        {
            get
            {
                return FFeatureIdentifier;
            }
            set
            {
                FFeatureIdentifier = value;
            }
        }

        /// <summary>
        /// Reads the identifier, then three version pairs; the identifier must match exactly, and
        /// only the first version is validated.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FFeatureIdentifier = ReadUnicodeString(Stream);
            if (FFeatureIdentifier != "Microsoft.Container.DataSpaces")
                throw new EElOfficeReadError(733958,
                    "Invalid DataSpaces feature identifier");

            // The first version must be exactly 1.0; a stream declaring 1.1 or 2.0 is rejected
            // with the reader version error.
            TSBOfficeVersion v = ReadVersion(Stream);

            if ((v.Major != 1) ||
                (v.Minor != 0))
                throw new EElOfficeReadError(733959,
                    "Invalid DataSpaces reader version");
        
            // Actually we are not going to use these fields, 
            // but we have to read them.
            v = ReadVersion(Stream);
            v = ReadVersion(Stream);
        }

        /// <summary>
        /// Writes the stored identifier followed by three 1.0 versions, whatever was read; if
        /// FeatureIdentifier has been changed from its default, LoadFromStream will reject the
        /// output.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            WriteUnicodeString(Stream, FFeatureIdentifier);
            TSBOfficeVersion v;
            v.Major = 1;
            v.Minor = 0;
            WriteVersion(Stream, v);
            WriteVersion(Stream, v);
            WriteVersion(Stream, v);
        }
    };


    /// <summary>
    /// Describes the header of DataSpace transform info record.
    /// </summary>
    public class TElOfficeTransformInfoHeader : TElOfficeBinaryObject
    {
        string FTransformID;
        string FTransformName;
        uint FTransformType;
        /// <summary>
        /// The three versions hold the zero-initialised struct value until they are loaded or set.
        /// </summary>
        TSBOfficeVersion FWriterVersion;
        TSBOfficeVersion FUpdaterVersion;
        TSBOfficeVersion FReaderVersion;


        public TElOfficeTransformInfoHeader() : base()
        {
            SBUtils.__Global.SetLength(ref FTransformID, 0);
            SBUtils.__Global.SetLength(ref FTransformName, 0);

            FTransformType = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FTransformID);
            SBUtils.__Global.ReleaseString(ref FTransformName);

            base.Destroy();
        }
        /// <summary>
        /// Represents the type of the transform
        /// </summary>
        public string TransformID
        {
            get
            {
                return FTransformID;
            }
            set
            {
                FTransformID = value;
            }
        }
        /// <summary>
        /// Represents the display name of the transform
        /// </summary>
        public string TransformName
        {
            get
            {
                return FTransformName;
            }
            set
            {
                FTransformName = value;
            }
        }
        /// <summary>
        /// Specifies the type of the transform
        /// </summary>
        public uint TransformType
        {
            get
            {
                return FTransformType;
            }
            set
            {
                FTransformType = value;
            }
        }
        /// <summary>
        /// The lowest reader version number of the Office client that can correctly compose a reading view of the contents of an Office Open XML File using the identified transform
        /// </summary>
        public TSBOfficeVersion ReaderVersion
        {
            get
            {
                return FReaderVersion;
            }
            set
            {
                FReaderVersion = value;
            }
        }
        /// <summary>
        /// Represents he lowest updater version number of an Office client that can safely update the contents of an Office Open XML File without losing data including any applicable conditional property state contents of this transform.
        /// </summary>
        public TSBOfficeVersion UpdaterVersion
        {
            get
            {
                return FUpdaterVersion;
            }
            set
            {
                FUpdaterVersion = value;
            }
        }
        /// <summary>
        /// Represents the version number of the Office client that wrote the contents of an Office Open XML File using the identified transform.
        /// </summary>
        public TSBOfficeVersion WriterVersion
        {
            get
            {
                return FWriterVersion;
            }
            set
            {
                FWriterVersion = value;
            }
        }

        /// <summary>
        /// Reads in the order length, type, ID, name, then the reader, updater and writer versions;
        /// SaveToStream writes the same order.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            // The leading length that SaveToStream back-patches is read and discarded, so a wrong
            // value in it goes unnoticed.
            ReadUInt32(Stream);
            FTransformType = ReadUInt32(Stream);
            FTransformID = ReadUnicodeString(Stream);
            FTransformName = ReadUnicodeString(Stream);
            FReaderVersion = ReadVersion(Stream);
            FUpdaterVersion = ReadVersion(Stream);
            FWriterVersion = ReadVersion(Stream);
        }

        /// <summary>
        /// Writes a zero length placeholder, the type and the ID, then seeks back and overwrites
        /// the placeholder with the byte count of that span; if the ID takes 20 bytes, the patched
        /// value is 4 + 4 + 20 = 28. The stream must support seeking.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            long start_pos = 0;
            long end_pos = 0;

            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            start_pos = Stream.Position;

            GetBytes32(Stream, 0);
            GetBytes32(Stream, FTransformType);
            WriteUnicodeString(Stream, FTransformID);

            end_pos = Stream.Position;
            Stream.Position = start_pos;
            GetBytes32(Stream, (uint)(end_pos - start_pos));
            Stream.Position = end_pos;

            // The name and the versions follow the patched span, so the length field does not
            // count them.
            WriteUnicodeString(Stream, FTransformName);

            WriteVersion(Stream, FReaderVersion);
            
            WriteVersion(Stream, FUpdaterVersion);
            
            WriteVersion(Stream, FWriterVersion);
        }
    };

    /// <summary>
    /// Describes the encryption transform info.
    /// </summary>
    public class TElOfficeEncryptionTransformInfo : TElOfficeBinaryObject
    {
        string FEncryptionName;
        uint FEncryptionBlockSize;
        uint FCipherMode;

        public TElOfficeEncryptionTransformInfo() : base()
        {
            SBUtils.__Global.SetLength(ref FEncryptionName, 0);

            FEncryptionBlockSize = 0;
            FCipherMode = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FEncryptionName);

            base.Destroy();
        }

        /// <summary>
        /// Specifies the name of the encryption algorithm
        /// </summary>
        public string EncryptionName
        {
            get
            {
                return FEncryptionName;
            }
            set
            {
                FEncryptionName = value;
            }
        }
        /// <summary>
        /// Specifies the encryption block size in bytes.
        /// </summary>
        public uint EncryptionBlockSize
        {
            get
            {
                return FEncryptionBlockSize;
            }
            set
            {
                FEncryptionBlockSize = value;
            }
        }
        /// <summary>
        /// Specifies the mode for the cipher text block linking chain.
        /// </summary>
        public uint CipherMode
        {
            get
            {
                return FCipherMode;
            }
            set
            {
                FCipherMode = value;
            }
        }

        /// <summary>
        /// Reads a UTF-8 name, the block size and the cipher mode, then requires the trailing
        /// 32-bit value to be 4; any other value raises the reserved value error.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FEncryptionName = ReadUTF8String(Stream);
            FEncryptionBlockSize = ReadUInt32(Stream);
            FCipherMode = ReadUInt32(Stream);

            uint value = ReadUInt32(Stream);
            if (value != 4)
                throw new EElOfficeReadError(733957,
                    "Invalid reserved value");
        }

        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            WriteUTF8String(Stream, FEncryptionName);
            GetBytes32(Stream, FEncryptionBlockSize);
            GetBytes32(Stream, FCipherMode);
            // Writing the constant 4 lets this record's own output pass the check in
            // LoadFromStream.
            GetBytes32(Stream, 4);
        }
    };


    /// <summary>
    /// Describes the binding between reference components and a single DataSpace entry in DataSpaceMap.
    /// </summary>
    public class TElOfficeDataSpaceMapEntry : TElOfficeBinaryObject
    {
        /// <summary>
        /// Owned reference components; each entry is cast to TElOfficeDataSpaceReferenceComponent,
        /// and Clear, Delete and Destroy free them.
        /// </summary>
        ArrayList FReferenceComponents;
        string FDataSpaceName;

        int GetCount()
        {
            int ret = FReferenceComponents.Count;
            return ret;
        }

        /// <summary>
        /// Checks bounds before the cast; with Count 3, indexes 0 to 2 succeed, while 3 or -1 raise
        /// the index error.
        /// </summary>
        TElOfficeDataSpaceReferenceComponent GetReferenceComponent(int Index)
        {
            TElOfficeDataSpaceReferenceComponent ret = default(TElOfficeDataSpaceReferenceComponent);
            if ((Index >= 0) && (Index < Count))
                ret = FReferenceComponents[Index] as TElOfficeDataSpaceReferenceComponent;
            else
                throw new EElOfficeError(733187,
                    "Index out of bounds ({0})", Index);

            return ret;
        }


        public TElOfficeDataSpaceMapEntry() : base()
        {
            FReferenceComponents = new ArrayList();
            SBUtils.__Global.SetLength(ref FDataSpaceName, 0);
        }

        public override void Destroy()
        {
            // Clear runs first, so each owned component is freed before the list itself is
            // released.
            Clear();

            object __tmpFReferenceComponents = FReferenceComponents;
            SBUtils.__Global.FreeAndNil(ref __tmpFReferenceComponents);
            FReferenceComponents = (ArrayList)(__tmpFReferenceComponents);
            SBUtils.__Global.ReleaseString(ref FDataSpaceName);

            base.Destroy();
        }

        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        [System.Runtime.CompilerServices.IndexerName("ReferenceComponents")]
        public TElOfficeDataSpaceReferenceComponent this[int Index]
        {
            get { return GetReferenceComponent(Index); }
        }

        /// <summary>
        /// Specifies the name of the DataSpace
        /// </summary>
        public string DataSpaceName
        {
            get
            {
                return FDataSpaceName;
            }
            set
            {
                FDataSpaceName = value;
            }
        }

        /// <summary>
        /// Frees every component and nulls its slot, then empties the list. stop is raised by one
        /// so the do-while covers indexes 0 through Count - 1, and the if skips the loop when the
        /// list is empty.
        /// </summary>
        public void Clear()
        {
            int i = 0;
            int stop = FReferenceComponents.Count - 1;
            if (stop >= i)
            {
                stop++;
                do
                {
                    (FReferenceComponents[i] as TElOfficeDataSpaceReferenceComponent).Free();
                    FReferenceComponents[i] = null;
                    i++;
                } while (i != stop);
            }

            FReferenceComponents.Clear();
        }

        /// <summary>
        /// A null argument is ignored and reported as -1; otherwise the entry takes ownership and
        /// the component's list index is returned.
        /// </summary>
        public int Add(TElOfficeDataSpaceReferenceComponent ARef)
        {
            int ret;
            if (ARef != null)
                ret = FReferenceComponents.Add(ARef);
            else
                ret = -1;
            return ret;
        }

        /// <summary>
        /// A null argument is ignored silently; an out-of-range index is left to ArrayList.Insert,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int Index, TElOfficeDataSpaceReferenceComponent ARef)
        {
            if (ARef != null)
                FReferenceComponents.Insert(Index, ARef);
        }

        /// <summary>
        /// Frees the component before removing it, so a reference obtained earlier from the indexer
        /// must not be used afterwards.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                (FReferenceComponents[Index] as TElOfficeDataSpaceReferenceComponent).Free();
                FReferenceComponents.RemoveAt(Index);
            }
            else
                throw new EElOfficeError(733187,
                    "Index out of bounds ({0})", Index);
        }

        /// <summary>
        /// The record starts with its total byte length, counted from the length field itself,
        /// followed by the component count, the components and the name; after reading, the
        /// position must land exactly on start plus length. Components already in the list are
        /// kept, and the loaded ones are appended after them.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            long end_pos = 0;

            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            end_pos = Stream.Position;

            // Example: starting at position 100 with a length of 40 gives end_pos 140.
            end_pos += ReadUInt32(Stream);

            uint val = ReadUInt32(Stream);
            while (val > 0)
            {
                val--;

                TElOfficeDataSpaceReferenceComponent rc = new TElOfficeDataSpaceReferenceComponent();
                // A component that fails to load is freed before the exception propagates;
                // components added earlier in this call stay in the list.
                try
                {
                    rc.LoadFromStream(Stream);
                    Add(rc);
                }
                catch (Exception)
                {
                    object __tmprc = rc;
                    SBUtils.__Global.FreeAndNil(ref __tmprc);
                    rc = (TElOfficeDataSpaceReferenceComponent)(__tmprc);
                    throw;
                }
            }

            FDataSpaceName = ReadUnicodeString(Stream);

            if (end_pos != Stream.Position)
                throw new EElOfficeReadError(733961,
                    "Invalid DataSpacesMapEntry length");
        }

        /// <summary>
        /// Writes a zero placeholder, the count, each component and the name, then seeks back to
        /// store the total byte length, which matches the end check in LoadFromStream; the stream
        /// must be seekable.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            long end_pos = 0;
            uint val = 0;
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            long start_pos = Stream.Position;

            GetBytes32(Stream, 0);
            GetBytes32(Stream, (uint)(FReferenceComponents.Count));

            // save each binding
            int r = 0;
            int stop = FReferenceComponents.Count - 1;
            if (stop >= r)
            {
                stop++;
                do
                {
                    (FReferenceComponents[r] as TElOfficeDataSpaceReferenceComponent).SaveToStream(Stream);
                    r++;
                } while (r != stop);
            }
            // save DataSpace name
            WriteUnicodeString(Stream, FDataSpaceName);

            end_pos = Stream.Position;
            // save the size of the current DataSpaceMapEntry record
            val = (uint)(end_pos - start_pos);
            // set record header
            Stream.Position = start_pos;
            GetBytes32(Stream, val);

            // start_pos + val equals end_pos, so writing continues right after the record.
            Stream.Position = start_pos + val;
        }
    };

    /// <summary>
    /// Describes a single reference component of a DataSpaceMap entry.
    /// </summary>
    public class TElOfficeDataSpaceReferenceComponent : TElOfficeBinaryObject
    {
        uint FReferenceComponentType;
        string FReferenceComponent;

        public TElOfficeDataSpaceReferenceComponent() : base()
        {
            SBUtils.__Global.SetLength(ref FReferenceComponent, 0);
            FReferenceComponentType = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FReferenceComponent);

            base.Destroy();
        }

        /// <summary>
        /// Specifies the type of reference component in an OfficeDataSpaceMapEntry.
        /// </summary>
        public uint ReferenceComponentType
        {
            get
            {
                return FReferenceComponentType;
            }
            set
            {
                FReferenceComponentType = value;
            }
        }

        /// <summary>
        /// Specifies the name of the reference component.
        /// </summary>
        public string ReferenceComponent
        {
            get
            {
                return FReferenceComponent;
            }
            set
            {
                FReferenceComponent = value;
            }
        }

        /// <summary>
        /// Reads the 32-bit type, then the name; SaveToStream writes the same two fields in the
        /// same order.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FReferenceComponentType = ReadUInt32(Stream);
            FReferenceComponent = ReadUnicodeString(Stream);
        }

        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            GetBytes32(Stream, FReferenceComponentType);
            WriteUnicodeString(Stream, FReferenceComponent);
        }
    };

    /// <summary>
    /// Describes a single encrypted stream of a binary document.
    /// </summary>
    public class TElOfficeEncryptedStreamDescriptor : TElOfficeBinaryObject
    {
        string FStreamName;
        uint FStreamOffset;
        uint FStreamSize;
        ushort FBlock;
        byte FFlags;

        public TElOfficeEncryptedStreamDescriptor() : base()
        {
            SBUtils.__Global.SetLength(ref FStreamName, 0);
            FStreamOffset = 0;
            FStreamSize = 0;
            FBlock = 0;
            FFlags = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FStreamName);

            base.Destroy();
        }

        /// <summary>
        /// Specifies the name of the encrypted stream.
        /// </summary>
        public string StreamName
        {
            get
            {
                return FStreamName;
            }
            set
            {
                FStreamName = value;
            }
        }

        /// <summary>
        /// Specifies the offset of the encrypted stream.
        /// </summary>
        public uint StreamOffset
        {
            get
            {
                return FStreamOffset;
            }
            set
            {
                FStreamOffset = value;
            }
        }

        /// <summary>
        /// Specifies the size of the encrypted stream.
        /// </summary>
        public uint StreamSize
        {
            get
            {
                return FStreamSize;
            }
            set
            {
                FStreamSize = value;
            }
        }

        /// <summary>
        /// Specifies the block number of the encrypted stream.
        /// </summary>
        public ushort Block
        {
            get
            {
                return FBlock;
            }
            set
            {
                FBlock = value;
            }
        }

        /// <summary>
        /// Specifies the flags of the encrypted stream.
        /// </summary>
        public byte Flags
        {
            get
            {
                return FFlags;
            }
            set
            {
                FFlags = value;
            }
        }

        /// <summary>
        /// Layout: 32-bit offset, 32-bit size, 16-bit block, 8-bit name length, 8-bit flags, a
        /// reserved 32-bit value that is read and ignored, then the name. The length byte is
        /// compared with the character count of the name that was read.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FStreamOffset = ReadUInt32(Stream);
            FStreamSize = ReadUInt32(Stream);
            FBlock = ReadUInt16(Stream);
            // The length is a single byte, so a name that passes the check holds at most 255
            // characters.
            int nameLength = ReadUInt8(Stream);
            FFlags = ReadUInt8(Stream);
            // reserved value
            ReadUInt32(Stream);
            FStreamName = ReadUnicodeStringPtr(Stream);

            // A null name counts as length 0, so a zero length byte together with a null read
            // passes.
            if ((FStreamName == null ? 0 : FStreamName.Length) != nameLength)
                throw new EElOfficeStructureError(733966,
                    "Invalid encrypted stream name length");
        }

        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            GetBytes32(Stream, FStreamOffset);
            GetBytes32(Stream, FStreamSize);
            GetBytes16(Stream, FBlock);
            GetBytes8(Stream, (byte)(FStreamName == null ? 0 : FStreamName.Length));
            GetBytes8(Stream, FFlags);
            // The reserved field is written as 0; LoadFromStream does not check it.
            GetBytes32(Stream, 0);
            WriteUnicodeStringPtr(Stream, FStreamName);
        }
    };

    public partial class __Global
    {
        /// <summary>
        /// Single-bit flags that can be combined with bitwise OR.
        /// </summary>
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAG_CRYPTOAPI = 0x4;
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAG_DOC_PROPS = 0x8;
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAG_EXTERNAL = 0x10;
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAG_AES = 0x20;

        /// <summary>
        /// 0x20 | 0x4 gives 0x24.
        /// </summary>
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAGS_CRYPTOAPI_AES = 
            SB_OFFICE_ENCRYPTION_HEADER_FLAG_AES | SB_OFFICE_ENCRYPTION_HEADER_FLAG_CRYPTOAPI;

        /// <summary>
        /// 0x20 | 0x4 | 0x8 gives 0x2C.
        /// </summary>
        public const uint SB_OFFICE_ENCRYPTION_HEADER_FLAGS_CRYPTOAPI_DOCPROPS_AES = 
            SB_OFFICE_ENCRYPTION_HEADER_FLAG_AES | SB_OFFICE_ENCRYPTION_HEADER_FLAG_CRYPTOAPI | SB_OFFICE_ENCRYPTION_HEADER_FLAG_DOC_PROPS;

        public const int SB_OFFICE_ENCRYPTED_STREAM_DESCRIPTOR_FLAG_STREAM = 0x1;
    };
}
