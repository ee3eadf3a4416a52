/*
 * Reads and writes single PKCS#11 object attributes through __Global.PKCS11ProxyManager, and
 * converts key-type codes. Each call builds a native TPKCS11Attribute laid out with the module's
 * alignment, pointer and long sizes, then points it at pinned managed memory and passes it to
 * C_GetAttributeValue or C_SetAttributeValue. Reading uses the Cryptoki two-pass pattern: query
 * the length first, then fetch the value. The typed getters wrap the raw reader and fall back to
 * the caller's default when DefaultExceptionHandler chooses not to rethrow. The setters encode
 * values as raw bytes and report failures through PKCS11CheckError.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;
using SBBaseClasses;

namespace SBPKCS11Base
{
    internal partial class TElPKCS11Utils
    {

        public static byte[] GetObjectAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute)
        {
            uint errResult;
            // The attribute is sized with the module's platform values so its native layout
            // matches what the loaded module expects.
            SBPKCS11Common.TPKCS11Attribute attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
            IntPtr ptr;
            GCHandle pinnedHandle;
            int i0;
            byte[] res = null;
            object TempObject = null;
            try
            {
                attr._type = Attribute;
                attr.ulValueLen = 0;
                // A null value pointer with length 0 asks the module to report only the
                // attribute's byte length.
                attr.pValue = SBDynStruct.__Global.NullPtr();
                ptr = attr.GetPointer();
                errResult = __Global.PKCS11ProxyManager.C_GetAttributeValue(Module.HLib, hSession, hObject, ptr, 1);
                // Deserialize reads the native structure back so ulValueLen holds the length the
                // module wrote.
                attr.Deserialize();
                i0 = (int)attr.ulValueLen;
            }
            finally
            {
                // FreeAndNil needs an object variable passed by reference, hence the detour
                // through TempObject before casting back.
                TempObject = attr;
                SBUtils.__Global.FreeAndNil(ref TempObject);
                attr = (SBPKCS11Common.TPKCS11Attribute)TempObject;
            }
            if (errResult == 0)
            {
                // For a length of 0, res stays empty or null, the second call is skipped, and that
                // value is returned as is.
                SBUtils.__Global.SetLength(ref res, i0);
                byte[] tmpStrVar1;
                if (res == null)
                {
                    tmpStrVar1 = null;
                }
                else
                {
                    tmpStrVar1 = res.Length == 0 ? null : res;
                }
                if (tmpStrVar1 != null)
                {
                    attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
                    try
                    {
                        attr._type = Attribute;
                        attr.ulValueLen = (uint)i0;
                        // Pinning keeps the GC from moving res while the module writes into it
                        // through the raw address in pValue.
                        pinnedHandle = GCHandle.Alloc(res, GCHandleType.Pinned);
                        try
                        {
                            attr.pValue = Marshal.UnsafeAddrOfPinnedArrayElement(res, 0);
                            ptr = attr.GetPointer();
                            // Any non-zero status from the fetching call is raised here with
                            // operation code 24, the same code used for a failed length query.
                            __Global.PKCS11CheckError(Module.HLib, 24, __Global.PKCS11ProxyManager.C_GetAttributeValue(
                                Module.HLib, hSession, hObject, ptr, 1));
                            attr.Deserialize();
                        }
                        finally
                        {
                            pinnedHandle.Free();
                        }
                    }
                    finally
                    {
                        TempObject = attr;
                        SBUtils.__Global.FreeAndNil(ref TempObject);
                        attr = (SBPKCS11Common.TPKCS11Attribute)TempObject;
                    }
                }
            }
            else
            {
                // A failed length query is raised here, so callers never see a partially read
                // attribute.
                __Global.PKCS11CheckError(Module.HLib, 24, errResult);
            }
            return res;
        }

        public static byte[] GetBufferTypeAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Def)
        {
            try
            {
                return GetObjectAttribute(Module, hSession, hObject, Attribute);
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides between rethrowing the original exception and
                // returning the caller's default.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                {
                    throw;
                }
                return Def;
            }
        }

        public static bool GetBooleanAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, bool Def)
        {
            byte[] val = null;
            try
            {
                val = GetObjectAttribute(Module, hSession, hObject, Attribute);
                // Only a first byte of exactly 1 counts as true. A null or empty result throws
                // here and, like any other failure, ends in the Def fallback or a rethrow.
                return ((val[0] == 1) ? true : false);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                {
                    throw;
                }
                else
                {
                    return Def;
                }
            }
            finally { SBUtils.__Global.ReleaseArray(ref val); }
        }

        public static System.DateTime GetDateAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, System.DateTime Def)
        {
            byte[] val = null;
            int Year, Month, Day;
            System.DateTime result;
            try
            {
                result = Def;
                try
                {
                    val = GetObjectAttribute(Module, hSession, hObject, Attribute);
                    byte[] tmpStrVar2;
                    if (val == null)
                    {
                        tmpStrVar2 = null;
                    }
                    else
                    {
                        tmpStrVar2 = val.Length == 0 ? null : val;
                    }
                    // A Cryptoki date is eight ASCII digits, four for the year and two each for
                    // month and day; any other length yields Def.
                    if (tmpStrVar2 == null || tmpStrVar2.Length != 8)
                    {
                        return result;
                    }
                    try
                    {
                        Year = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(val, 0, 4)));
                        Month = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(val, 4, 2)));
                        Day = Convert.ToInt32(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(val, 6, 2)));
                        // Non-digit text or an out-of-range month or day throws. If the handler
                        // swallows the exception, result keeps the Def value set above.
                        result = new System.DateTime(Year, Month, Day);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                    }
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    {
                        throw;
                    }
                }
            }
            finally { SBUtils.__Global.ReleaseArray(ref val); }
            return result;
        }

        public static void SetObjectAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Value)
        {
            uint errResult;
            SBPKCS11Common.TPKCS11Attribute attr = new SBPKCS11Common.TPKCS11Attribute(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
            GCHandle tmpHandle = default(GCHandle);
            object TempObject = null;
            try
            {
                attr._type = Attribute;
                // The value is pinned before its address goes into pValue, and it stays pinned
                // until the finally block after the native call.
                tmpHandle = GCHandle.Alloc(Value, GCHandleType.Pinned);
                attr.pValue = Marshal.UnsafeAddrOfPinnedArrayElement(Value, 0);
                // A null Value is sent with length 0.
                attr.ulValueLen = (uint)(Value == null ? 0 : Value.Length);
                IntPtr ptr = attr.GetPointer();
                errResult = __Global.PKCS11ProxyManager.C_SetAttributeValue(Module.HLib, hSession, hObject, ptr, 1);
            }
            finally
            {
                tmpHandle.Free();
                TempObject = attr;
                SBUtils.__Global.FreeAndNil(ref TempObject);
                attr = (SBPKCS11Common.TPKCS11Attribute)TempObject;
            }
            // The status is checked only after the pin and the native structure are released, so a
            // raised error leaks neither.
            __Global.PKCS11CheckError(Module.HLib, 25, errResult);
        }

        public static void SetBufferTypeAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, byte[] Value)
        {
            SetObjectAttribute(Module, hSession, hObject, Attribute, Value);
        }

        public static void SetBooleanAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, bool Value)
        {
            byte[] attrValue = null;
            // A Cryptoki boolean is a single byte, 1 for true and 0 for false.
            SBUtils.__Global.SetLength(ref attrValue, 1);
            if (Value)
            {
                attrValue[0] = 1;
            }
            else
            {
                attrValue[0] = 0;
            }
            SetObjectAttribute(Module, hSession, hObject, Attribute, attrValue);
            attrValue = null;
        }

        /// <summary>
        /// Writes the value in the module's long integer size with the lowest byte first; for
        /// example 0x01020304 becomes 04 03 02 01, followed by zero bytes for a wider long.
        /// </summary>
        public static void SetULongAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, uint Value)
        {
            byte[] attrValue = null;
            // Requires PlatformLongIntSize of at least 4, since four bytes are written
            // unconditionally.
            SBUtils.__Global.SetLength(ref attrValue, (int)Module.PlatformLongIntSize);
            attrValue[0] = (byte)(Value & 0xff);
            attrValue[1] = (byte)((Value >> 8) & 0xff);
            attrValue[2] = (byte)((Value >> 16) & 0xff);
            attrValue[3] = (byte)((Value >> 24) & 0xff);
            SetObjectAttribute(Module, hSession, hObject, Attribute, attrValue);
            SBUtils.__Global.ReleaseArray(ref attrValue);
        }

        public static void SetDateAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, System.DateTime Value)
        {
        }

        /// <summary>
        /// Maps a PKCS#11 key-type code to the library's own key-type constant. For example 0x13
        /// gives 0x7002, and an unlisted code such as 0x99 gives 0x7FFF. Inputs 0x02 and 0x04 both
        /// give 0x7407.
        /// </summary>
        public static int ConvertPKCS11KeyTypeToSBBKeyType(int KeyType)
        {
            int result;
            switch (KeyType)
            {
                case 0x00:
                    result = 0x7401;
                    break;
                case 0x01:
                    result = 0x7402;
                    break;
                case 0x02:
                    result = 0x7407;
                    break;
                case 0x03:
                    result = 0x7406;
                    break;
                case 0x04:
                    result = 0x7407;
                    break;
                case 0x10:
                    result = 0x7022;
                    break;
                case 0x11:
                    result = 0x7004;
                    break;
                case 0x12:
                    result = 0x7001;
                    break;
                case 0x13:
                    result = 0x7002;
                    break;
                case 0x15:
                    result = 0x7003;
                    break;
                case 0x18:
                    result = 0x7013;
                    break;
                case 0x1A:
                    result = 0x7014;
                    break;
                case 0x1F:
                    result = 0x7005;
                    break;
                case 0x20:
                    result = 0x7010;
                    break;
                case 0x21:
                    result = 0x7011;
                    break;
                default:
                    result = 0x7FFF;
                    break;
            }
            return result;
        }
    }
}
