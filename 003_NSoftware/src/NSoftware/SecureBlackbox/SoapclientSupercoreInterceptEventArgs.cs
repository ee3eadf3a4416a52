using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientSupercoreInterceptEventArgs Class.
    /// </summary>
	#endif
	public class SoapclientSupercoreInterceptEventArgs : EventArgs {

		internal String _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		/// <summary>The identifier of a SecureBlackbox function.</summary>
		public int OpId {
			get { return _opId; }
		} // OpId property

		/// <summary>The identifier of a crypto object.</summary>
		public string Id {
			get { return _id; }
		} // Id property

		/// <summary>The crypto object being added or removed.</summary>
		public object Obj {
			get { return _obj; }
		} // Obj property

		/// <summary>Returns the character set used to encode the input strings.</summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		} // Charset property
		
		/// <summary>Creates a new SoapclientSupercoreInterceptEventArgs.</summary>
		public SoapclientSupercoreInterceptEventArgs() {}
	} // SoapclientSupercoreInterceptEventArgs Type

} // Namespace
