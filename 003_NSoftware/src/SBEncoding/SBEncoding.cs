/*
 * Declares the state records used by Base64, Base32 and Base36 code, plus exception types for
 * Base32, Base36 and URL decoding errors. The context structs are value types: assigning one
 * copies its counters and flags, while the byte arrays inside stay shared by reference, so changes
 * to a copy's counters never reach the original. The exception classes add no behavior; each
 * constructor forwards its arguments unchanged to ESecureBlackboxError, so the classes differ only
 * in type and can be caught separately.
 */
using System;

using SBMath;

namespace SBEncoding
{
	/// <summary>
	/// A default instance has every field zero, false or null; Initialize is the only code here
	/// that allocates its buffers.
	/// </summary>
	public struct TSBBase64Context
	{
		public byte[] Tail;
		public int TailBytes;
		public int LineWritten;
		public int LineSize;
		public bool TrailingEol;
		public bool PutFirstEol;
		public bool LiberalMode;

		public byte[] EOL;
		public int EOLSize;

		public byte[] OutBuf;

		public int EQUCount;

		public bool UseUrlAlphabet;

		/// <summary>
		/// Allocates a 4-byte array for each of EOL, OutBuf and Tail that is still null and keeps
		/// any existing array whatever its length, so repeated calls leave earlier contents in
		/// place; EOLSize and the other counters are not touched and stay 0 on a fresh context.
		/// </summary>
		public void Initialize()
		{
			if (EOL == null)
				EOL = new byte[4];
			if (OutBuf == null)
				OutBuf = new byte[4];
			if (Tail == null)
				Tail = new byte[4];
		}
	}

	/// <summary>
	/// The explicit parameterless constructor sets exactly the values a default instance already
	/// has, so new TSBBase32Context() and default(TSBBase32Context) start alike: Tail null,
	/// TailSize 0, UseExtAlphabet false.
	/// </summary>
	public struct TSBBase32Context
	{
		public byte[] Tail;
		public int TailSize;
		public bool UseExtAlphabet;

		public TSBBase32Context()
		{
			Tail = null;
			TailSize = 0;
			UseExtAlphabet = false;
		}
	}

	/// <summary>
	/// Every overload forwards to the base constructor with the same arguments in the same order.
	/// </summary>
	public class EElBase32Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElBase32Error(string AMessage) : base(AMessage)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// InnerException is passed on, so the underlying failure stays attached to the new error.
		/// </summary>
		public EElBase32Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is passed through; this class does not alter the message
		/// itself.
		/// </summary>
		public EElBase32Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format overloads hand the template and parameters over unformatted; this class does
		/// no formatting.
		/// </summary>
		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElBase32Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBase32Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Same overload set as EElBase32Error; a handler for this type does not catch Base32 or Base36
	/// errors, though all three can be caught as ESecureBlackboxError.
	/// </summary>
	public class EElURLDecodeError : SBBaseClasses.ESecureBlackboxError
	{

		public EElURLDecodeError(string AMessage) : base(AMessage)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElURLDecodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElURLDecodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// The constructor sets Tail to an empty array and EncodeRes to an empty string, but array
	/// elements and default(TSBBase36Context) skip it and hold null in both, so code handed such a
	/// context sees null.
	/// </summary>
	public struct TSBBase36Context
    {
        public byte[] Tail;
        public string EncodeRes;
        /// <summary>
        /// Null in both constructed and default instances until something assigns it.
        /// </summary>
        public TLInt DecodeRes;
        public bool LiberalMode;

        public TSBBase36Context()
        {
            Tail = SBUtils.__Global.EmptyArray();
            EncodeRes = "";
            DecodeRes = null;
            LiberalMode = false;
        }
    }

    /// <summary>
    /// Same forwarding-only overload set as the other two error classes, distinguished from them
    /// only by type.
    /// </summary>
    public class EElBase36Error : SBBaseClasses.ESecureBlackboxError
	{
  		public EElBase36Error(string AMessage) : base(AMessage)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

 		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

  		public EElBase36Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}


  		public EElBase36Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

  		public EElBase36Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

  		public EElBase36Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

  		public EElBase36Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

 		public EElBase36Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

  		public EElBase36Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

 		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

 		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

  		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

  		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

  		public EElBase36Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
    }
    /// <summary>
    /// Declares no members of its own; everything reachable through it is inherited from __Global.
    /// </summary>
    public class Unit : __Global
    {
    }
}
