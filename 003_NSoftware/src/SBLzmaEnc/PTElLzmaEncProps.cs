/*
 * Holds one program-wide TElLzmaEncProps reference in a static field; the class has no other
 * members and no logic.
 */
using System;
using SBUtils;
using SBX509;
using SBAlgorithm;
using System.Runtime.CompilerServices;
namespace SBLzmaEnc
{
	using TSBBoolean = System.Int32;
	using TSBByte = System.Int32;
	using TSBChar = System.Int32;
	using TSBString = System.String;
	using TSBError = System.Int32;
	using TSBSize = System.Int32;
	using TSBHandle = System.IntPtr;
	using TSBEnum = System.Int32;
	using TSBInt32 = System.Int32;
	using TSBUInt32 = System.Int32;
	using TSBInt64 = System.Int64;
	using TSBUInt64 = System.Int64;
	using PSBBoolean = System.IntPtr;
	using PSBByte = System.IntPtr;
	using PSBChar = System.IntPtr;
	using PSBString = System.IntPtr;
	using PSBSize = System.IntPtr;
	using PSBHandle = System.IntPtr;
	using PSBEnum = System.IntPtr;
	using PSBInt32 = System.IntPtr;
	using PSBUInt32 = System.IntPtr;
	using PSBInt64 = System.IntPtr;
	using PSBUInt64 = System.IntPtr;
	using TByteArray = System.Byte[];
	using TCharArray = System.Char[];
	internal static class PTElLzmaEncProps
		{
			/// <summary>
			/// Starts as null. Every reader and writer of this field shares the same instance, so a
			/// change made through it is seen everywhere it is used.
			/// </summary>
			public static TElLzmaEncProps Value;

		}
}
