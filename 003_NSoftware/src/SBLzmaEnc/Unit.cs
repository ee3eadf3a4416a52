/*
 * Declares an empty part of __Global for the SBLzmaEnc namespace and a Unit class derived from it,
 * so any member declared in another part of __Global can also be reached through Unit.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBX509;
using SBAlgorithm;
using System.Runtime.CompilerServices;
namespace SBLzmaEnc
{
using TSBBoolean = System.Boolean;
using TSBByte = System.Byte;
using TSBChar = System.Char;
using TSBInt16 = System.Int16;
using TSBUInt16 = System.UInt16;
using TSBInt32 = System.Int32;
using TSBUInt32 = System.UInt32;
using TSBInt64 = System.Int64;
using TSBUInt64 = System.UInt64;
using TSBString = System.String;
using TDateTime = System.DateTime;
using TSBError = System.Int32;
using TSBDynamicArray = System.Array;
using TSBEnum = System.Int32;
using TSBSize = System.Int32;
using TSBCryptoProviderType = System.Int32;
using TSBMessageHandle = System.IntPtr;
using TSBMessageIndex = System.Int32;
using TSBHandle = System.IntPtr;
using TSBDynamicByteArray = System.Byte[];
using TSBDynamicInt32Array = System.Int32[];
using TSBDynamicInt64Array = System.Int64[];
using TSBDynamicStringArray = System.String[];
using TSBDynamicPointerArray = System.IntPtr[];
using TSBDynamicCharArray = System.Char[];
public partial class __Global
{
}

/// <summary>
/// Adds nothing; it only re-exposes __Global under the name Unit, the same way SBLzmaDec does.
/// </summary>
public class Unit : __Global
{
}
}
