namespace nsoftware.SecureBlackbox {
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	
	
		public class SAMLResponse : System.ICloneable, IDisposable, nsoftware.SecureBlackbox.IDescriptiveObject
		{
		private SAMLResponseCore obj;

		public SAMLResponse()
		{
		  obj = new SAMLResponseCore();
		}

		/// <summary>
		/// Stores the given core as is, without copying, so the caller and this wrapper share the
		/// same instance.
		/// </summary>
		internal SAMLResponse(SAMLResponseCore obj)
		{
		  this.obj = obj;
		}

		/// <summary>
		/// Returns the live core, not a copy; changes made through it show up in this wrapper's
		/// properties.
		/// </summary>
		internal SAMLResponseCore Unwrap()
		{
		  return obj;
		}

		/// <summary>Name ID.</summary>
		/// <remarks>
		/// NameID identifies the caller.
		/// </remarks>
		[DefaultValue("")]
		public string NameID
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetNameID();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      // Rewraps the internal exception type so callers only need to catch
		      // SecureBlackboxException. Every accessor below follows the same pattern.
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetNameID(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>Optional extra XML element.</summary>
		/// <remarks>
		/// OptionalElement allows callers to add an optional XML element to the SAMLResponse message. Its value should be an XML fragment with well-formed XML markup.
		/// </remarks>
		[DefaultValue("")]
		public string OptionalElement
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetOptionalElement();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetOptionalElement(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>Response type.</summary>
		/// <remarks>
		/// ResponseType allows callers to specify the type of SAMLResponse to be generated.
		/// </remarks>
		[DefaultValue(SAMLResponseTypes.csrtResponse)]
		public SAMLResponseTypes ResponseType
  		{
		  get
  		  {
		    try
  			{
		      // The core keeps the type as an int. The casts in both directions are unchecked, so
		      // a number outside the enum's named values passes through unchanged.
		      return (SAMLResponseTypes)obj.GetResponseType();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetResponseType((int) value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>Second level of the status code.</summary>
		/// <remarks>
		/// StatusCodeSubValue sets the inner layer of the SAMLResponse's status code. Callers may use this to add more details to the broad status indicated by StatusCodeValue.
		/// </remarks>
		[DefaultValue("")]
		public string StatusCodeSubValue
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetStatusCodeSubValue();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetStatusCodeSubValue(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>First level of the status code.</summary>
		/// <remarks>
		/// StatusCodeValue sets the top layer of the SAMLResponse's status code. Callers may add more details to this status using StatusCodeSubValue.
		/// </remarks>
		[DefaultValue("")]
		public string StatusCodeValue
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetStatusCodeValue();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetStatusCodeValue(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>A human-readable status detail.</summary>
		/// <remarks>
		/// StatusDetail allows callers to provide a human-readable detail message about the result of the request.
		/// </remarks>
		[DefaultValue("")]
		public string StatusDetail
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetStatusDetail();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetStatusDetail(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}

		/// <summary>A human-readable status message.</summary>
		/// <remarks>
		/// StatusMessage allows callers to provide a human-readable message about the result of the request.
		/// </remarks>
		[DefaultValue("")]
		public string StatusMessage
  		{
		  get
  		  {
		    try
  			{
		      return obj.GetStatusMessage();
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
		  set
  		  {
		    try
  			{
		      obj.SetStatusMessage(value);
  			}
		    catch (SecureBlackboxInternalException e)
  			{
		      throw new SecureBlackboxException(e);
  			}
  		  }
  		}
		public void Dispose()
		{
		// Runs only while obj is still set, so a second Dispose call does nothing. Once obj is
		// null, the object must not be used again, since every property and Clone dereferences it.
		if ((obj != null) && (!obj.GetType().IsValueType))
			((IDisposable)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// The copy wraps the object returned by CloneCore, not this instance's obj, so disposing
		/// one wrapper does not null the other's field.
		/// </summary>
		public object Clone()
		{
			return new SAMLResponse((SAMLResponseCore) obj.CloneCore());
		}

		/// <summary>
		/// Hidden from IntelliSense; meant for design tools rather than ordinary callers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Returns an empty array rather than null when the core does not describe itself.
			if (obj is IDescriptiveObject)
				return ((IDescriptiveObject) obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// False when the core does not implement IDescriptiveObject.
			return (obj is IDescriptiveObject) && ((IDescriptiveObject) obj).GetShouldSerialize();
		}
		}
}
