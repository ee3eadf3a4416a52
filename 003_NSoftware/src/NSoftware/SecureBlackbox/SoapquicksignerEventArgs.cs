/*
 * Holds the data for each signer event, with one EventArgs subclass per event. Library code fills
 * the internal fields before raising an event, and handlers read them through public getters.
 * Where a property also has a setter, a handler can store a value back on the same object, so the
 * object can also carry a handler's reply.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike the other classes here, this one exposes Charset as a public read-write property
	/// rather than a bare internal field.
	/// </summary>
	public class SoapquicksignerSupercoreInterceptEventArgs : EventArgs{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get {return _opId;}
		}
		public string Id {
			get {return _id;}
		}
		public object Obj {
			get {return _obj;}
		}
		public string Charset {
			get {return _charset;}
			set {_charset = value;}
		}
	}
	public class SoapquicksignerErrorEventArgs : EventArgs{
		/// <summary>
		/// Charset is internal only, so handlers of this event can neither read nor change it.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {return _ErrorCode;}
		}
		public string Description {
			get {return _Description;}
		}
	}
	public class SoapquicksignerExternalSignEventArgs : EventArgs{
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// SignedData is the only value in this class that a handler may set; every other field is
		/// read-only to it.
		/// </summary>
		internal string _SignedData;

		public string OperationId {
			get {return _OperationId;}
		}
		public string HashAlgorithm {
			get {return _HashAlgorithm;}
		}
		public string Pars {
			get {return _Pars;}
		}
		public string Data {
			get {return _Data;}
		}
		public string SignedData {
			get {return _SignedData;}
			set {_SignedData = value;}
		}
	}
	public class SoapquicksignerFormatElementEventArgs : EventArgs{
		internal string Charset;
		/// <summary>
		/// Both whitespace strings have setters, so a handler can supply its own whitespace for the
		/// element's start and end tags.
		/// </summary>
		internal string _StartTagWhitespace;
		internal string _EndTagWhitespace;
		internal int _Level;
		internal string _Path;
		internal bool _HasChildElements;

		public string StartTagWhitespace {
			get {return _StartTagWhitespace;}
			set {_StartTagWhitespace = value;}
		}
		public string EndTagWhitespace {
			get {return _EndTagWhitespace;}
			set {_EndTagWhitespace = value;}
		}
		public int Level {
			get {return _Level;}
		}
		public string Path {
			get {return _Path;}
		}
		public bool HasChildElements {
			get {return _HasChildElements;}
		}
	}
	public class SoapquicksignerFormatTextEventArgs : EventArgs{
		internal string Charset;
		internal string _Text;
		internal int _TextType;
		internal int _Level;
		internal string _Path;

		/// <summary>
		/// Text is writable, so a handler can supply its own text, while TextType, Level and Path
		/// stay read-only.
		/// </summary>
		public string Text {
			get {return _Text;}
			set {_Text = value;}
		}
		public int TextType {
			get {return _TextType;}
		}
		public int Level {
			get {return _Level;}
		}
		public string Path {
			get {return _Path;}
		}
	}
	public class SoapquicksignerNotificationEventArgs : EventArgs{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get {return _EventID;}
		}
		public string EventParam {
			get {return _EventParam;}
		}
	}
	public class SoapquicksignerResolveReferenceEventArgs : EventArgs{
		internal string Charset;
		internal string _URI;
		internal int _ReferenceIndex;

		public string URI {
			get {return _URI;}
		}
		public int ReferenceIndex {
			get {return _ReferenceIndex;}
		}
	}
	public class SoapquicksignerAsyncCompletedEventArgs : EventArgs{
		/// <summary>
		/// This class has no Charset field, unlike every other args class in this file.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {return _ErrorCode;}
		}
		public string Description {
			get {return _Description;}
		}
	}
}
