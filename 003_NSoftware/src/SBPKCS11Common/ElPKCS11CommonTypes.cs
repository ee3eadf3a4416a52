/*
 * Describes PKCS#11 information structures as managed classes that TElDynStruct turns into and out
 * of a byte layout, built from the alignment, pointer size, long size and padding mode given to
 * each constructor. Each constructor allocates nested TPKCS11Version objects and fixed-length byte
 * arrays and sets FMaxFieldLength. DoSerialize writes the fields in a fixed order and
 * DoDeserialize reads them back in that same order, so the two lists must stay in step, field by
 * field. Destroy frees the nested versions and arrays before calling the base Destroy. The static
 * classes at the end each hold one Value of the managed type that stands in for a PKCS#11 C type
 * name.
 */
using System;

using SBDynStruct;
using SBUtils;

namespace SBPKCS11Common
{
    public class TPKCS11Info : TElDynStruct
    {
        public TPKCS11Version cryptokiVersion;
        public byte[] manufacturerID;
        public uint flags;
        public byte[] libraryDescription;
        public TPKCS11Version libraryVersion;

        public TPKCS11Info(int Alignment, int PointerSize, int LongIntSize,
            bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize,
            AnsiCPaddingMode)
        {
            cryptokiVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            libraryVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            // Both text fields are fixed at 32 bytes, and DoDeserialize reads exactly 32 for each,
            // so a change here needs the same change there.
            SBUtils.__Global.SetLength(ref manufacturerID, 32);
            SBUtils.__Global.SetLength(ref libraryDescription, 32);
            flags = 0;
            // The versions and arrays hold single bytes, so a long is the widest field in this
            // structure.
            FMaxFieldLength = LongIntSize;
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, and C# ref arguments must match the parameter
            // type exactly, so each version goes through an object local and is cast back
            // afterwards.
            object obj = cryptokiVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            cryptokiVersion = (TPKCS11Version)obj;
            obj = libraryVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            libraryVersion = (TPKCS11Version)obj;
            SBUtils.__Global.ReleaseArrays(ref manufacturerID, ref libraryDescription);
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            // Field order here is the stream order; nested versions go through WriteStruct so
            // their own DoSerialize runs at this point in the stream.
            WriteStruct(cryptokiVersion);
            WriteArray(manufacturerID);
            WriteLongInt(flags);
            WriteArray(libraryDescription);
            WriteStruct(libraryVersion);
        }

        protected internal override void DoDeserialize()
        {
            // The version objects are passed by reference value, so ReadStruct fills the existing
            // instances and they must not have been destroyed yet.
            ReadStruct(cryptokiVersion);
            manufacturerID = ReadArray(32);
            // The result is cast to uint, so with an 8-byte long any bits above the low 32 are
            // dropped; for example, 0x100000001 becomes 1.
            flags = (uint)ReadLongInt();
            libraryDescription = ReadArray(32);
            ReadStruct(libraryVersion);
        }
    };


    public class TPKCS11SessionInfo : TElDynStruct
    {
        public uint slotID;
        public uint state;
        public uint flags;
        public uint ulDeviceError;

        public TPKCS11SessionInfo(int Alignment, int PointerSize,
      int LongIntSize, bool AnsiCPaddingMode) : base(Alignment,
      PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            // All four fields are longs, so the widest field is LongIntSize.
            FMaxFieldLength = LongIntSize;
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            WriteLongInt(slotID);
            WriteLongInt(state);
            WriteLongInt(flags);
            WriteLongInt(ulDeviceError);
        }

        protected internal override void DoDeserialize()
        {
            // branch is only this under another name; the reads follow the same order as the
            // writes in DoSerialize.
            var branch = this;

            slotID = (uint)branch.ReadLongInt();
            state = (uint)branch.ReadLongInt();
            flags = (uint)branch.ReadLongInt();
            ulDeviceError = (uint)branch.ReadLongInt();
        }
    };


    public class TPKCS11Version : TElDynStruct
    {
        public byte Major;
        public byte Minor;

        public TPKCS11Version(int Alignment, int PointerSize, int LongIntSize,
          bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize,
          AnsiCPaddingMode)
        {
            // Both fields are single bytes, so the widest field is 1 whatever sizes are passed in.
            FMaxFieldLength = 1;
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            WriteByte(Major);
            WriteByte(Minor);
        }

        protected internal override void DoDeserialize()
        {
            var branch = this;

            Major = branch.ReadByte();
            Minor = branch.ReadByte();
        }
    };


    public class TPKCS11MechanismInfo : TElDynStruct
    {
        public uint ulMinKeySize;
        public uint ulMaxKeySize;
        public uint flags;

        public TPKCS11MechanismInfo(int Alignment, int PointerSize, int LongIntSize,
          bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize,
          AnsiCPaddingMode)
        {
            // Takes the larger of the long and pointer sizes; with a 4-byte long and an 8-byte
            // pointer, this gives 8.
            FMaxFieldLength = (int)SBUtils.__Global.Max((long)LongIntSize, (long)PointerSize);
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            WriteLongInt(ulMinKeySize);
            WriteLongInt(ulMaxKeySize);
            WriteLongInt(flags);
        }

        protected internal override void DoDeserialize()
        {
            var branch = this;

            this.ulMinKeySize = (uint)branch.ReadLongInt();
            this.ulMaxKeySize = (uint)branch.ReadLongInt();
            this.flags = (uint)branch.ReadLongInt();
        }
    };


    public class TPKCS11SlotInfo : TElDynStruct
    {
        public byte[] slotDescription;
        public byte[] manufacturerID;
        public uint flags;
        public TPKCS11Version hardwareVersion;
        public TPKCS11Version firmwareVersion;

        public TPKCS11SlotInfo(int Alignment, int PointerSize, int LongIntSize,
      bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize,
      AnsiCPaddingMode)
        {
            hardwareVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            firmwareVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            // The slot description is 64 bytes and the manufacturer ID 32, and DoDeserialize
            // passes these same counts to ReadArray.
            SBUtils.__Global.SetLength(ref slotDescription, 64);
            SBUtils.__Global.SetLength(ref manufacturerID, 32);
            flags = 0;
            FMaxFieldLength = LongIntSize;
        }

        public override void Destroy()
        {
            object obj = hardwareVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            hardwareVersion = (TPKCS11Version)obj;
            obj = firmwareVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            firmwareVersion = (TPKCS11Version)obj;
            SBUtils.__Global.ReleaseArrays(ref slotDescription, ref manufacturerID);
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            // Unlike TPKCS11Info, the arrays come first and the versions last, which follows this
            // structure's own field order.
            WriteArray(slotDescription);
            WriteArray(manufacturerID);
            WriteLongInt(flags);
            WriteStruct(hardwareVersion);
            WriteStruct(firmwareVersion);
        }

        protected internal override void DoDeserialize()
        {
            // The returned arrays replace the field references to the ones sized in the
            // constructor.
            slotDescription = ReadArray(64);
            manufacturerID = ReadArray(32);
            flags = (uint)ReadLongInt();
            ReadStruct(hardwareVersion);
            ReadStruct(firmwareVersion);
        }
    };


    public class TPKCS11TokenInfo : TElDynStruct
    {
        public byte[] _label;
        public byte[] manufacturerID;
        public byte[] model;
        public byte[] serialNumber;
        public uint flags;
        public uint ulMaxSessionCount;
        public uint ulSessionCount;
        public uint ulMaxRwSessionCount;
        public uint ulRwSessionCount;
        public uint ulMaxPinLen;
        public uint ulMinPinLen;
        public uint ulTotalPublicMemory;
        public uint ulFreePublicMemory;
        public uint ulTotalPrivateMemory;
        public uint ulFreePrivateMemory;
        public TPKCS11Version hardwareVersion;
        public TPKCS11Version firmwareVersion;
        public byte[] utcTime;

        public TPKCS11TokenInfo(int Alignment, int PointerSize, int LongIntSize,
      bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize,
      AnsiCPaddingMode)
        {
            hardwareVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            firmwareVersion = new TPKCS11Version(Alignment, PointerSize,
                LongIntSize, AnsiCPaddingMode);
            // The label and manufacturer ID take 32 bytes each, and the model, serial number and
            // time 16 each; DoDeserialize relies on these same lengths.
            SBUtils.__Global.SetLength(ref _label, 32);
            SBUtils.__Global.SetLength(ref manufacturerID, 32);
            SBUtils.__Global.SetLength(ref model, 16);
            SBUtils.__Global.SetLength(ref serialNumber, 16);
            SBUtils.__Global.SetLength(ref utcTime, 16);
            flags = 0;
            FMaxFieldLength = LongIntSize;
        }

        public override void Destroy()
        {
            object obj = hardwareVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            hardwareVersion = (TPKCS11Version)obj;
            obj = firmwareVersion;
            SBUtils.__Global.FreeAndNil(ref obj);
            firmwareVersion = (TPKCS11Version)obj;
            // Each array is released on its own here, while the other structures release two at a
            // time with ReleaseArrays.
            SBUtils.__Global.ReleaseArray(ref _label);
            SBUtils.__Global.ReleaseArray(ref manufacturerID);
            SBUtils.__Global.ReleaseArray(ref model);
            SBUtils.__Global.ReleaseArray(ref serialNumber);
            SBUtils.__Global.ReleaseArray(ref utcTime);
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            WriteArray(_label);
            WriteArray(manufacturerID);
            WriteArray(model);
            WriteArray(serialNumber);
            // Eleven long fields follow the four arrays, then come the two versions and finally
            // the time bytes.
            WriteLongInt(flags);
            WriteLongInt(ulMaxSessionCount);
            WriteLongInt(ulSessionCount);
            WriteLongInt(ulMaxRwSessionCount);
            WriteLongInt(ulRwSessionCount);
            WriteLongInt(ulMaxPinLen);
            WriteLongInt(ulMinPinLen);
            WriteLongInt(ulTotalPublicMemory);
            WriteLongInt(ulFreePublicMemory);
            WriteLongInt(ulTotalPrivateMemory);
            WriteLongInt(ulFreePrivateMemory);
            WriteStruct(hardwareVersion);
            WriteStruct(firmwareVersion);
            WriteArray(utcTime);
        }

        protected internal override void DoDeserialize()
        {
            _label = ReadArray(32);
            manufacturerID = ReadArray(32);
            model = ReadArray(16);
            serialNumber = ReadArray(16);
            flags = (uint)ReadLongInt();
            ulMaxSessionCount = (uint)ReadLongInt();
            ulSessionCount = (uint)ReadLongInt();
            ulMaxRwSessionCount = (uint)ReadLongInt();
            ulRwSessionCount = (uint)ReadLongInt();
            ulMaxPinLen = (uint)ReadLongInt();
            ulMinPinLen = (uint)ReadLongInt();
            ulTotalPublicMemory = (uint)ReadLongInt();
            ulFreePublicMemory = (uint)ReadLongInt();
            ulTotalPrivateMemory = (uint)ReadLongInt();
            ulFreePrivateMemory = (uint)ReadLongInt();
            // The versions sit between the memory counters and the trailing 16 time bytes, so they
            // must be read at this point and not after utcTime.
            ReadStruct(hardwareVersion);
            ReadStruct(firmwareVersion);
            utcTime = ReadArray(16);
        }
    };


    /// <summary>
    /// Holds an array of native unsigned longs whose element width follows LongIntSize: a size of 8
    /// uses Buf64, and any other size uses Buf32.
    /// </summary>
    public class TElUlongArray : TElDynStruct
    {
        protected bool FIs64;
        protected int FCount;
        public uint[] Buf32;
        public ulong[] Buf64;

        protected internal override void DoSerialize()
        {
            int lastIndex;
            int index;
            // With FCount 0, lastIndex is -1 and no element is written.
            lastIndex = FCount - 1;
            for (int i = 0; i <= lastIndex; i++)
            {
                index = i;
                if (FIs64)
                {
                    // The ulong is cast to long for WriteLongInt; values above long.MaxValue keep
                    // their bit pattern but become negative.
                    WriteLongInt((long)Buf64[index]);
                }
                else
                {
                    WriteLongInt(Buf32[index]);
                }
            }
        }

        protected internal override void DoDeserialize()
        {
            int lastIndex;
            int index;
            lastIndex = FCount - 1;
            for (int i = 0; i <= lastIndex; i++)
            {
                index = i;
                if (FIs64)
                {
                    // Elements are stored into the buffers that the constructor allocated, so
                    // those buffers must still hold at least FCount elements.
                    Buf64[index] = (ulong)ReadLongInt();
                }
                else
                {
                    Buf32[index] = (uint)ReadLongInt();
                }
            }
        }

        public TElUlongArray(int Alignment, int PointerSize, int LongIntSize, int Count,
          bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            FCount = Count;
            // Only an 8-byte long selects Buf64; 4, or any other size, selects Buf32.
            FIs64 = (LongIntSize == 8);
            // Both buffers get Count elements, even though only the one chosen by FIs64 is read or
            // written.
            SBUtils.__Global.SetLength(ref Buf32, FCount);
            SBUtils.__Global.SetLength(ref Buf64, FCount);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public bool Is64
        {
            get
            {
                return FIs64;
            }

        }

        public int Count
        {
            get
            {
                return FCount;
            }

        }
    };


    public class TPKCS11InitializeArgs : TElDynStruct
    {
        public IntPtr CreateMutex;
        public IntPtr DestroyMutex;
        public IntPtr LockMutex;
        public IntPtr UnlockMutex;
        public uint flags;
        public IntPtr pReserved;

        public TPKCS11InitializeArgs(int Alignment, int PointerSize, int LongIntSize,
      bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            // All callback pointers and pReserved start at zero and flags at 0, and they stay that
            // way until the caller sets them.
            CreateMutex = SBDynStruct.__Global.NullPtr();
            DestroyMutex = SBDynStruct.__Global.NullPtr();
            LockMutex = SBDynStruct.__Global.NullPtr();
            UnlockMutex = SBDynStruct.__Global.NullPtr();
            flags = 0;
            pReserved = SBDynStruct.__Global.NullPtr();
            // Five of the six fields are pointers, so the pointer size is taken as the widest
            // field.
            FMaxFieldLength = PointerSize;
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        protected internal override void DoSerialize()
        {
            WritePtr(CreateMutex);
            WritePtr(DestroyMutex);
            WritePtr(LockMutex);
            WritePtr(UnlockMutex);
            WriteLongInt(flags);
            WritePtr(pReserved);
        }

        protected internal override void DoDeserialize()
        {
            var branch = this;

            CreateMutex = branch.ReadPtr();
            DestroyMutex = branch.ReadPtr();
            LockMutex = branch.ReadPtr();
            UnlockMutex = branch.ReadPtr();
            flags = (uint)branch.ReadLongInt();
            pReserved = branch.ReadPtr();
        }
    };


    public class TPKCS11InitializeArgsNSS : TPKCS11InitializeArgs
    {
        public IntPtr LibraryParams;

        /// <summary>
        /// The base constructor zeroes the shared fields and sets FMaxFieldLength to the pointer
        /// size; the added field is also a pointer.
        /// </summary>
        public TPKCS11InitializeArgsNSS(int Alignment, int PointerSize, int LongIntSize,
          bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            LibraryParams = SBDynStruct.__Global.NullPtr();
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        /// <summary>
        /// LibraryParams sits between flags and pReserved, so both overrides repeat the full field
        /// list instead of calling the base versions.
        /// </summary>
        protected internal override void DoSerialize()
        {
            WritePtr(CreateMutex);
            WritePtr(DestroyMutex);
            WritePtr(LockMutex);
            WritePtr(UnlockMutex);
            WriteLongInt(flags);
            WritePtr(LibraryParams);
            WritePtr(pReserved);
        }

        protected internal override void DoDeserialize()
        {
            var branch = this;

            CreateMutex = branch.ReadPtr();
            DestroyMutex = branch.ReadPtr();
            LockMutex = branch.ReadPtr();
            UnlockMutex = branch.ReadPtr();
            flags = (uint)branch.ReadLongInt();
            // LibraryParams must be read before pReserved to match the write order.
            LibraryParams = branch.ReadPtr();
            pReserved = branch.ReadPtr();
        }
    };


    public class Unit : __Global
    {
    };


    /// <summary>
    /// This class and the ones after it each hold a single static Value whose type is the managed
    /// counterpart of the C type in the name; that Value is shared by all code that refers to the
    /// class.
    /// </summary>
    internal static class SB_CK_RV
    {
        public static uint Value;
    }


    internal static class SB_CK_ULONG
    {
        public static uint Value;
    }


    internal static class SB_CK_LONG
    {
        public static int Value;
    }


    internal static class SB_CK_USHORT
    {
        public static ushort Value;
    }


    internal static class SB_CK_FLAGS
    {
        public static uint Value;
    }


    internal static class SB_CK_SLOT_ID
    {
        public static uint Value;
    }


    /// <summary>
    /// The ID array names use uint[], with one element for each identifier.
    /// </summary>
    internal static class SB_CK_SLOT_ID_ARRAY
    {
        public static uint[] Value;
    }


    internal static class SB_CK_SESSION_HANDLE
    {
        public static uint Value;
    }


    internal static class SB_CK_VOID_PTR
    {
        public static IntPtr Value;
    }


    internal static class SB_CK_USER_TYPE
    {
        public static int Value;
    }


    internal static class SB_CK_NOTIFICATION
    {
        public static uint Value;
    }


    internal static class SB_CK_STATE
    {
        public static uint Value;
    }


    internal static class SB_CK_ATTRIBUTE_TYPE
    {
        public static uint Value;
    }


    internal static class SB_CK_KEY_TYPE
    {
        public static uint Value;
    }


    internal static class SB_CK_UTF8CHAR_PTR
    {
        public static IntPtr Value;
    }


    internal static class SB_CK_OBJECT_CLASS
    {
        public static uint Value;
    }


    internal static class SB_CK_CERTIFICATE_TYPE
    {
        public static uint Value;
    }


    internal static class SB_CK_OBJECT_HANDLE
    {
        public static uint Value;
    }


    internal static class SB_CK_OBJECT_HANDLE_ARRAY
    {
        public static uint[] Value;
    }


    internal static class SB_CK_BYTE
    {
        public static byte Value;
    }


    internal static class SB_CK_CHAR
    {
        public static byte Value;
    }


    internal static class SB_CK_UTF8CHAR
    {
        public static byte Value;
    }


    internal static class SB_CK_BBOOL
    {
        public static byte Value;
    }


    internal static class SB_CK_VOID
    {
        public static IntPtr Value;
    }


    internal static class SB_CK_BYTE_PTR
    {
        public static IntPtr Value;
    }


    internal static class SB_CK_ULONG_PTR
    {
        public static IntPtr Value;
    }


    /// <summary>
    /// Plain and pointer names map to the same managed class, so PPKCS11InitializeArgs and
    /// SB_CK_C_INITIALIZE_ARGS_PTR both hold a TPKCS11InitializeArgs.
    /// </summary>
    internal static class PPKCS11InitializeArgs
    {
        public static TPKCS11InitializeArgs Value;
    }


    internal static class SB_CK_C_INITIALIZE_ARGS_PTR
    {
        public static TPKCS11InitializeArgs Value;
    }


    internal static class PPKCS11InitializeArgsNSS
    {
        public static TPKCS11InitializeArgsNSS Value;
    }


    internal static class SB_CK_C_INITIALIZE_ARGS_NSS_PTR
    {
        public static TPKCS11InitializeArgsNSS Value;
    }


    /// <summary>
    /// The info, slot, token and session groups each use three names for one class.
    /// </summary>
    internal static class PPKCS11Info
    {
        public static TPKCS11Info Value;
    }


    internal static class SB_CK_INFO
    {
        public static TPKCS11Info Value;
    }


    internal static class SB_CK_INFO_PTR
    {
        public static TPKCS11Info Value;
    }


    internal static class PPKCS11SlotInfo
    {
        public static TPKCS11SlotInfo Value;
    }


    internal static class SB_CK_SLOT_INFO
    {
        public static TPKCS11SlotInfo Value;
    }


    internal static class SB_CK_SLOT_INFO_PTR
    {
        public static TPKCS11SlotInfo Value;
    }


    internal static class PPKCS11TokenInfo
    {
        public static TPKCS11TokenInfo Value;
    }


    internal static class SB_CK_TOKEN_INFO
    {
        public static TPKCS11TokenInfo Value;
    }


    internal static class SB_CK_TOKEN_INFO_PTR
    {
        public static TPKCS11TokenInfo Value;
    }


    internal static class PPKCS11SessionInfo
    {
        public static TPKCS11SessionInfo Value;
    }


    internal static class SB_CK_SESSION_INFO
    {
        public static TPKCS11SessionInfo Value;
    }


    internal static class SB_CK_SESSION_INFO_PTR
    {
        public static TPKCS11SessionInfo Value;
    }


    internal static class PPKCS11Attribute
    {
        public static TPKCS11Attribute Value;
    }


    internal static class SB_CK_ATTRIBUTE
    {
        public static TPKCS11Attribute Value;
    }


    internal static class SB_CK_ATTRIBUTE_PTR
    {
        public static TPKCS11Attribute Value;
    }


    /// <summary>
    /// The mechanism type is a plain uint, like the other integer names here.
    /// </summary>
    internal static class SB_CK_MECHANISM_TYPE
    {
        public static uint Value;
    }


    internal static class SB_CK_MECHANISM_PTR
    {
        public static SB_CK_MECHANISM Value;
    }


    /// <summary>
    /// Both mechanism-info names hold a TPKCS11MechanismInfo.
    /// </summary>
    internal static class PPKCS11MechanismInfo
    {
        public static TPKCS11MechanismInfo Value;
    }


    internal static class SB_CK_MECHANISM_INFO
    {
        public static TPKCS11MechanismInfo Value;
    }
}
