/*
 * Holds the properties of one WebDAV list entry as plain fields, each read and written through its
 * own Get and Set pair with no checks and no side effects. The parameterless constructor sets
 * every string field to an empty string, while contentLength, hasETag, isCollection and isHidden
 * keep their defaults of 0 and false. The thirteen-argument constructor copies each argument into
 * the field of the same name exactly as given.
 */
using SBSocket;
using SBSSLCommon;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBHTTPSServer;
using SBWebSocketCommon;
using SBWebSocketClient;
using SBWebSocketServer;
using SBWebDAVCommon;
using SBWebDAVClient;
using SBWebDAVServer;
using SBWebSocketExtensionCommon;
using SBWebSocketPerMessageCompressionCommon;


namespace SecureBlackbox
{
	// TSBSimpleWebDAVEntry
	[sbx200jd("WebDAVListEntry", 2050, "")]
	public partial class SimpleWebDAVEntry: sbx200hl
	{
		private  string name;
		private  string href;
		private  string displayName;
		private  string contentType;
		private  string eTag;
		/// <summary>
		/// hasETag is stored apart from eTag and neither setter updates the other. An entry can
		/// therefore carry a non-empty eTag with hasETag false, or the reverse.
		/// </summary>
		private  bool hasETag;
		private  string createdBy;
		/// <summary>
		/// Dates are kept as strings exactly as set; nothing here parses them or checks their
		/// format.
		/// </summary>
		private  string creationDate;
		private  string lastModified;
		/// <summary>
		/// Any long is accepted, including negative values, because SetContentLength stores its
		/// argument unchanged.
		/// </summary>
		private  long contentLength;
		private  bool isCollection;
		private  bool isHidden;
		private  string comment;
		
		public string GetName() /* getter Name*/
		{
			string result = name;
			return result;
		}
		
		public string GetHref() /* getter Href*/
		{
			string result = href;
			return result;
		}
		
		public string GetDisplayName() /* getter DisplayName*/
		{
			string result = displayName;
			return result;
		}
		
		public string GetContentType() /* getter ContentType*/
		{
			string result = contentType;
			return result;
		}
		
		public string GetETag() /* getter ETag*/
		{
			string result = eTag;
			return result;
		}
		
		public bool GetHasETag() /* getter HasETag*/
		{
			bool result = hasETag;
			return result;
		}
		
		public string GetCreatedBy() /* getter CreatedBy*/
		{
			string result = createdBy;
			return result;
		}
		
		public string GetCreationDate() /* getter CreationDate*/
		{
			string result = creationDate;
			return result;
		}
		
		public string GetLastModified() /* getter LastModified*/
		{
			string result = lastModified;
			return result;
		}
		
		public long GetContentLength() /* getter ContentLength*/
		{
			long result = contentLength;
			return result;
		}
		
		public bool GetIsCollection() /* getter IsCollection*/
		{
			bool result = isCollection;
			return result;
		}
		
		public bool GetIsHidden() /* getter IsHidden*/
		{
			bool result = isHidden;
			return result;
		}
		
		public string GetComment() /* getter Comment*/
		{
			string result = comment;
			return result;
		}
		
		public void SetName(string value) /* setter Name*/
		{
			name = value;
		}
		
		public void SetHref(string value) /* setter Href*/
		{
			href = value;
		}
		
		public void SetDisplayName(string value) /* setter DisplayName*/
		{
			displayName = value;
		}
		
		public void SetContentType(string value) /* setter ContentType*/
		{
			contentType = value;
		}
		
		public void SetETag(string value) // setter ETag
		{
			eTag = value;
		}
		
		public void SetHasETag(bool value) /* setter HasETag*/
		{
			hasETag = value;
		}
		
		public void SetCreatedBy(string value) /* setter CreatedBy*/
		{
			createdBy = value;
		}
		
		public void SetCreationDate(string value) /* setter CreationDate*/
		{
			creationDate = value;
		}
		
		public void SetLastModified(string value) /* setter LastModified*/
		{
			lastModified = value;
		}
		
		public void SetContentLength(long value) /* setter ContentLength*/
		{
			contentLength = value;
		}
		
		public void SetIsCollection(bool value) /* setter IsCollection*/
		{
			isCollection = value;
		}
		
		public void SetIsHidden(bool value) /* setter IsHidden*/
		{
			isHidden = value;
		}
		
		public void SetComment(string value) /* setter Comment*/
		{
			comment = value;
		}
		
		/// <summary>
		/// Setting empty strings rather than null means reading any string property of a freshly
		/// built entry never yields null.
		/// </summary>
		public SimpleWebDAVEntry() : base()
		{
			name = "";
			href = "";
			displayName = "";
			contentType = "";
			eTag = "";
			createdBy = "";
			creationDate = "";
			lastModified = "";
			comment = "";
		}
		
		/// <summary>
		/// Adds nothing to the base teardown and only forwards to base.cj.
		/// </summary>
		public override void cj() /* procedure Destroy*/
		{
			base.cj();
		}
		
		/// <summary>
		/// Arguments are assigned with no checks. Unlike the parameterless constructor, a null
		/// string passed here stays null in its field.
		/// </summary>
		public SimpleWebDAVEntry(string name, string href, string displayName, string contentType, string eTag, bool hasETag, string createdBy, string creationDate, string lastModified, long contentLength, bool isCollection, bool isHidden, string comment) : base()
		{
			this.name = name;
			this.href = href;
			this.displayName = displayName;
			this.contentType = contentType;
			this.eTag = eTag;
			this.hasETag = hasETag;
			this.createdBy = createdBy;
			this.creationDate = creationDate;
			this.lastModified = lastModified;
			this.contentLength = contentLength;
			this.isCollection = isCollection;
			this.isHidden = isHidden;
			this.comment = comment;
		}
	
	}
}
