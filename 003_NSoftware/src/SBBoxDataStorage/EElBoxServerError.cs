using SBBaseClasses;
using SBSystem;
using SBUtils;
using SBBase64;
using SBRDN;
using SBStringList;
using SBJSON;

namespace SBBoxDataStorage
{
	/// <summary>
	/// <para>
	/// Describes an error that occurs when working with Box.
	/// </para>
	/// </summary>
	public partial class EElBoxServerError : ESecureBlackboxError
	{
		/// <summary>
		/// <para>
		/// Contains the provider specific error code.
		/// </para>
		/// </summary>
		protected string FCode;
		
		/// <summary>
		/// <para>
		/// Contains a short description of the error.
		/// </para>
		/// </summary>
		protected string FDescription;
		
		/// <summary>
		/// <para>
		/// Contains the helpURL for the message.
		/// </para>
		/// </summary>
		protected string FHelpURL;
		
		/// <summary>
		/// <para>
		/// Contains the ID of the corresponding request.
		/// </para>
		/// </summary>
		protected string FRequestID;
		
		/// <summary>
		/// <para>
		/// Contains the code for the message.
		/// </para>
		/// </summary>
		protected int FStatus;
		
		/// <summary>
		/// Delegates to the wider constructor with a second argument of zero.
		/// </summary>
		public EElBoxServerError(int AErrorCode, TElJsonObject AError) : this(AErrorCode, 0, AError)
		{
		}
		/// <summary>
		/// <para>
		/// Contains the provider specific error code.
		/// </para>
		/// </summary>
		public string Code
		{
			get
			{
				return FCode;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains a short description of the error.
		/// </para>
		/// </summary>
		public string Description
		{
			get
			{
				return FDescription;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains an URL, which will provide additional information about the context of the error.
		/// </para>
		/// </summary>
		public string HelpURL
		{
			get
			{
				return FHelpURL;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains the ID of the corresponding request.
		/// </para>
		/// </summary>
		public string RequestID
		{
			get
			{
				return FRequestID;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains a HTTP status code, associated with the error.
		/// </para>
		/// </summary>
		public int Status
		{
			get
			{
				return FStatus;
			}
		}
	}
}
