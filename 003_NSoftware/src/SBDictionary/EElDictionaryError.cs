/*
 * Exception type for dictionary errors. Every constructor hands its arguments unchanged to the
 * ESecureBlackboxError constructor that has the same parameter list. TElDictionary throws the
 * message-only form when it is given a negative capacity.
 */
using SBBaseClasses;

namespace SBDictionary 
{
	/// <summary>
	/// Declared without an access modifier, so the class is internal; code outside the assembly can
	/// catch it only as ESecureBlackboxError or one of that type's bases.
	/// </summary>
	class EElDictionaryError : ESecureBlackboxError 
	{
		public EElDictionaryError(string AMessage) 
			: base(AMessage)
		{}

		/// <summary>
		/// Adds a numeric error code to the message.
		/// </summary>
		public EElDictionaryError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage)
		{}

		/// <summary>
		/// Takes a second code, ASupplErrorCode, which is passed on together with AErrorCode.
		/// </summary>
		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{}

		/// <summary>
		/// Passes the causing exception on to the base constructor along with the code and message.
		/// </summary>
		public EElDictionaryError(int AErrorCode, string AMessage, System.Exception InnerException) 
			: base(AErrorCode, AMessage, InnerException)
		{}

		public EElDictionaryError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{}

		/// <summary>
		/// The remaining overloads pair AMessageFormat with one to four string or int parameters,
		/// passed on in the same order and with the same types.
		/// </summary>
		public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}

		public EElDictionaryError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{}

		/// <summary>
		/// These forms combine the supplementary code with a format and its parameters.
		/// </summary>
		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}

		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}

		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElDictionaryError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
	}
}
