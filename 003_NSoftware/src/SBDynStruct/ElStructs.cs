/*
 * Pins managed byte arrays so native code can use them by address, and later releases the pin.
 * GetArrayPtr pairs a pinning GCHandle with the address of element 0 in a TSBArrayPointer, which
 * converts to IntPtr for native calls. FreePointer must run once the native side is done, or the
 * array stays pinned.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

using SBUtils;

using SW_INT64 = System.Int64;
using SW_UINT64 = System.UInt64;
using SW_INT32 = System.Int32;
using SW_UINT32 = System.UInt32;
using SW_INT16 = System.Int16;
using SW_UINT16 = System.UInt16;
using SW_CHAR = System.Byte;
using SW_UCHAR = System.Byte;
using SW_PCHAR = System.IntPtr;
using SW_WCHAR = System.UInt16;
using SW_USHORT = System.UInt16;
using SW_BOOL = System.Byte;
using SW_PBOOL = System.IntPtr;
using SW_VOID = System.IntPtr;
using SW_PVOID = System.IntPtr;
using SW_ATOM = System.IntPtr;
using SW_HANDLE = System.IntPtr;
using SW_LPCHAR = System.IntPtr;
using SW_LPBYTE = System.IntPtr;
using SW_SIZE_T = System.IntPtr;
using SW_LPCVOID = System.IntPtr;
using SW_PCLIPDATAFORMAT = System.IntPtr;

using SBSimpleArrayList;
namespace SBDynStruct
{
    public class __Global
    {
        public static TSBArrayPointer GetArrayPtr(byte[] Buf)
        {
            TSBArrayPointer result;
            // The garbage collector cannot move the array until this handle is freed, so Ptr stays
            // valid only that long.
            result.Handle = GCHandle.Alloc(Buf, GCHandleType.Pinned);
            result.Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0);
            return result;
        }

        public static void FreePointer(ref TSBArrayPointer Value)
        {
            // Only a non-zero Ptr frees the handle, so a default TSBArrayPointer that holds no
            // handle is skipped.
            if (Value.Ptr != IntPtr.Zero)
            {
                Value.Handle.Free();
            }
        }


        public static IntPtr NullPtr()
        {
            IntPtr result = IntPtr.Zero;
            return result;
        }
    };


    public struct TSBArrayPointer
    {
        /// <summary>
        /// Only the address is converted, so the struct itself must be kept so its handle can later
        /// be passed to FreePointer.
        /// </summary>
        public static implicit operator IntPtr(TSBArrayPointer AValue)
        {
            IntPtr result = AValue.Ptr;
            return result;
        }

        public GCHandle Handle;
        public IntPtr Ptr;
    };


    public class Unit : __Global
    {
    };


    internal static class TSBPointer
    {
        public static IntPtr Value;
    }
}
