/*
 * Defines the exceptions raised by a storage component that talks to a remote server over HTTP.
 * EElDropboxDataStorageError only passes its codes, message formats and parameters on to its
 * storage-error base. EElDropboxServerError keeps an HTTP status and message. Depending on the
 * constructor, it also keeps details taken from a JSON error body or from plain text. Each
 * constructor picks a different formatting helper for the base message and assigns all five of its
 * fields, which the read-only properties then expose.
 */
using System;
using SBUtils;
using SBDropboxDataStorage;
using SBStrUtils;
using SBConstants;
using SBJSON;
using SBJWK;
using SBDataStorage;
using SBProgressHelpers;
using SBBaseClasses;
namespace SBDropboxDataStorage
{
	/// <summary>
	/// Adds nothing beyond a no-op constructor; whatever it offers comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}

	}

	/// <summary>
	/// Each overload hands its arguments unchanged to the matching base constructor and adds no
	/// state, so formatting and code handling stay in EElDataStorageError.
	/// </summary>
	public class EElDropboxDataStorageError : SBDataStorage.EElDataStorageError
	{
		public EElDropboxDataStorageError(string AMessage)
			: base(AMessage)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElDropboxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	public class EElDropboxServerError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// These are set once during construction and are read through the properties below; being
		/// protected, subclasses can also reach them directly.
		/// </summary>
		protected int FHttpStatus;
		protected string FHttpMessage;
		protected string FServerCode;
		protected string FServerMessage;
		protected string FServerSummary;
		/// <summary>
		/// Used when there is no response body to parse. The HTTP status is passed to the base both
		/// as the supplementary code and into the message, beside the fixed code 129029, and all
		/// three server fields are set to empty strings.
		/// </summary>
		public EElDropboxServerError(int HttpStatus, string HttpMessage)
			: base(129029, (int)(HttpStatus), (string)((string)(__Global.FormatWithHttp((int)(HttpStatus), (string)(HttpMessage)))))
		{
			this.FHttpStatus = HttpStatus;
			this.FHttpMessage = HttpMessage;
			this.FServerCode = SBStrUtils.__Global.EmptyString;
			this.FServerSummary = SBStrUtils.__Global.EmptyString;
			this.FServerMessage = SBStrUtils.__Global.EmptyString;

		}

		/// <summary>
		/// The server fields start empty and are filled only from whatever the JSON body actually
		/// holds.
		/// </summary>
		public EElDropboxServerError(int HttpStatus, string HttpMessage, SBJSON.TElJsonEntity ErrorData)
			: base(129029, (int)(HttpStatus), (string)((string)(__Global.FormatWithJson((int)(HttpStatus), (string)(HttpMessage), (SBJSON.TElJsonEntity)(ErrorData)))))
		{
			this.FHttpStatus = HttpStatus;
			this.FHttpMessage = HttpMessage;
			this.FServerCode = SBStrUtils.__Global.EmptyString;
			this.FServerSummary = SBStrUtils.__Global.EmptyString;
			this.FServerMessage = SBStrUtils.__Global.EmptyString;
			// Only a JSON object is inspected. Any other entity, including null, leaves the server
			// fields empty, though it is still handed to FormatWithJson for the message.
			if (ErrorData is SBJSON.TElJsonObject)
			{
				// A missing key falls back to the empty-string default given as the second
				// argument. For example, a body with only "error_summary" leaves ServerMessage
				// empty.
				this.FServerSummary = (string)((ErrorData as SBJSON.TElJsonObject).GetStringValue((string)("error_summary"), (string)(SBStrUtils.__Global.EmptyString)));
				this.FServerMessage = (string)((ErrorData as SBJSON.TElJsonObject).GetStringValue((string)("user_message"), (string)(SBStrUtils.__Global.EmptyString)));
				// The server code comes from the ".tag" key inside the nested "error" object. For
				// example, {"error":{".tag":"path"}} gives ServerCode "path". When no such object
				// is returned, ServerCode stays empty.
				SBJSON.TElJsonObject ErrTag = (ErrorData as SBJSON.TElJsonObject).GetObjectIfExists((string)("error"));
				if (ErrTag != null)
				{
					this.FServerCode = (string)(ErrTag.GetStringValue((string)(".tag")));
				}
			}
		}

		/// <summary>
		/// For a plain-text body, the text itself becomes ServerMessage, while the code and summary
		/// stay empty.
		/// </summary>
		public EElDropboxServerError(int HttpStatus, string HttpMessage, string ErrorText)
			: base(129029, (int)(HttpStatus), (string)((string)(__Global.FormatWithText((int)(HttpStatus), (string)(HttpMessage), (string)(ErrorText)))))
		{
			this.FHttpStatus = HttpStatus;
			this.FHttpMessage = HttpMessage;
			this.FServerCode = SBStrUtils.__Global.EmptyString;
			this.FServerSummary = SBStrUtils.__Global.EmptyString;
			this.FServerMessage = ErrorText;

		}

		public string HttpMessage
		{
			get { return this.FHttpMessage; }
		}

		public int HttpStatus
		{
			get { return this.FHttpStatus; }
		}

		/// <summary>
		/// This is empty unless the JSON constructor found an "error" object.
		/// </summary>
		public string ServerCode
		{
			get { return this.FServerCode; }
		}

		public string ServerMessage
		{
			get { return this.FServerMessage; }
		}

		public string ServerSummary
		{
			get { return this.FServerSummary; }
		}
	} /* class EElDropboxServerError */

} /* namespace SBDropboxDataStorage */
