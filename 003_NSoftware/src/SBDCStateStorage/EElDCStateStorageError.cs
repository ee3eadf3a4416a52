/*
 * Defines the exception raised by the state-storage classes, such as the unimplemented pre-signed
 * stream operations of TElCustomDCStateStorage. Every constructor passes its arguments unchanged
 * to the ESecureBlackboxError constructor of the same shape and adds no state or behavior.
 */
using System;
using SBBaseClasses;
using SBSharedTypes;
using SBStrUtils;

namespace SBDCStateStorage
{
    /// <summary>
    /// Internal, so code outside this assembly cannot name it and has to catch it as
    /// ESecureBlackboxError or a broader type.
    /// </summary>
    internal class EElDCStateStorageError: ESecureBlackboxError
    {
		/// <summary>
		/// Message only, with no error code.
		/// </summary>
		public EElDCStateStorageError(string AMessage)
			: base(AMessage)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Carries a supplementary code alongside the main error code.
		/// </summary>
		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Keeps the causing exception as the inner exception.
		/// </summary>
		public EElDCStateStorageError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is passed to the base as AInsertErrorCodeToMessage.
		/// </summary>
		public EElDCStateStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on, the overloads take a message format with one to four int or string
		/// parameters and hand them to the base. The variants further down do the same with an
		/// extra ASupplErrorCode.
		/// </summary>
		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDCStateStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDCStateStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
    }
}
