// The list names the Samlwriter component casts its list wrappers' underlying objects to: the glue lists the SAML
// list wrappers stand on (SamlItems.cs aliases them under their Internal*/…InternalList names).
global using SamlAttributeListImpl = global::nsoftware.async.ZalreNo.SAMLAttributeList;
global using SamlConditionListImpl = global::nsoftware.async.ZalreNo.SAMLAssertionConditionsList;
global using SamlStatementListImpl = global::sbx200fn;
global using SamlIdpEntryListImpl = global::nsoftware.async.ZalreNo.SAMLIDPEntryList;
global using SamlSubjectConfirmationListImpl = global::sbx200fo;

using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The Samlwriter component as its core's owner: the core base hands it its supercore interceptions (sbx200p); the
	/// writer core raises no event of its own (it validates nothing, unlike the reader core, whose owner sbx200e8 takes
	/// the signature events).
	/// </summary>
	public interface ISamlwriterHost : sbx200p
	{
	}

	/* The exception that is thrown when an error occurs. 
	 */
	[Serializable]
	public class SecureBlackboxSamlwriterException : SecureBlackboxException
	{
		public SecureBlackboxSamlwriterException() { }
		public SecureBlackboxSamlwriterException(string msg) : base(msg) { }
		public SecureBlackboxSamlwriterException(string msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxSamlwriterException(InternalException e) : base(e) { }
	}

	public class SamlwriterSupercoreInterceptEventArgs : EventArgs
	{
		internal SamlwriterSupercoreInterceptEventArgs()
		{
		}

		/// <summary>
		/// Provides access to the unique operation number.
		/// </summary>
		public int opId
		{
			get { return _opId; }
		}
		internal int _opId = 0;

		/// <summary>
		/// Provides access to the identifier of the parameter that is being modified.
		/// </summary>
		public string id
		{
			get { return _id; }
		}
		internal string _id;

		/// <summary>
		/// Provides access to the parameter object.
		/// </summary>
		public Object obj
		{
			get { return _obj; }
		}
		internal Object _obj;

		internal string Charset;
	}

	public class SamlwriterErrorEventArgs : EventArgs
	{
		internal SamlwriterErrorEventArgs()
		{
		}

		/// <summary>
		/// Contains the error code.
		/// </summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		/// <summary>
		/// Contains the full text of the error message.
		/// </summary>
		public string Description
		{
			get { return _Description; }
		}
		internal string _Description;

		internal string Charset;
	}

	public class SamlwriterNotificationEventArgs : EventArgs
	{
		internal SamlwriterNotificationEventArgs()
		{
		}

		/// <summary>
		/// Contains the identifier of the event.
		/// </summary>
		public string EventID
		{
			get { return _EventID; }
		}
		internal string _EventID;

		/// <summary>
		/// Transferred notification data.
		/// </summary>
		public string EventParam
		{
			get { return _EventParam; }
		}
		internal string _EventParam;

		internal string Charset;
	}
}
