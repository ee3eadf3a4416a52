namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireSupercoreIntercept"/>.</summary>
	public class DcauthwebserverSupercoreInterceptEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string _charset;
		/// <summary>
		/// The operation code as raised; the Id string gives its textual form.
		/// </summary>
		internal int _opId;
		internal string _id;
		/// <summary>
		/// An untyped reference to the underlying component; the handler must cast it to use it.
		/// </summary>
		internal object _obj;

		/// <summary>
		/// A text representation of the cryptographic operation, during which the interception event was triggered.
		/// </summary>
		public int OpId { 
			get { return _opId;  } 
		}

		/// <summary>
		/// A textual description of the cryptographic operation.
		/// </summary>
		public string Id { 
			get { return _id;  } 
		}

		/// <summary>
		/// An object, identifying the underlying SBB component and providing access to its data.
		/// </summary>
		public object Obj { 
			get { return _obj;  } 
		}

		#endregion


		/// <summary>
		/// Unlike the other argument types, Charset here is a public settable property rather than
		/// an internal field.
		/// </summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}
}
