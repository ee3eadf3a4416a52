using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

// Moved from SecureBlackboxOauthclient.cs (text unchanged): repeats of the Oauthclient*EventArgs that Oauthclient.cs declares with the component.
namespace nsoftware.SecureBlackbox
{
	public class OauthclientSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Unlike the other argument classes, the charset here is readable and writable through a
		/// public property.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId
		{
			get { return _opId; }
		}

		public string Id
		{
			get { return _id; }
		}

		public object Obj
		{
			get { return _obj; }
		}

		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}

	}

	public class OauthclientCertificateValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _Address;
		internal bool _Accept;

		public string Address
		{
			get { return _Address; }
		}

		public bool Accept
		{
			get { return _Accept; }
			// Handlers set Accept to report their verdict on the certificate for Address back to
			// the caller.
			set { _Accept = value; }
		}

	}

	public class OauthclientErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		public string Description
		{
			get { return _Description; }
		}

	}

	public class OauthclientExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;

		public string OperationId
		{
			get { return _OperationId; }
		}

		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}

		public string Pars
		{
			get { return _Pars; }
		}

		public string Data
		{
			get { return _Data; }
		}

		public string SignedData
		{
			get { return _SignedData; }
			// SignedData is the only writable member, and it is how a handler returns the
			// signature computed over Data.
			set { _SignedData = value; }
		}

	}

	public class OauthclientLaunchBrowserEventArgs : EventArgs {
		internal string Charset;
		internal string _URL;
		internal bool _Handled;

		public string URL
		{
			get { return _URL; }
		}

		public bool Handled
		{
			get { return _Handled; }
			// Handlers set Handled after opening URL themselves.
			set { _Handled = value; }
		}

	}

	public class OauthclientWaitEventArgs : EventArgs {
		internal string Charset;
		internal int _TimeLeft;
		internal bool _Stop;

		public int TimeLeft
		{
			get { return _TimeLeft; }
		}

		public bool Stop
		{
			get { return _Stop; }
			// Handlers set Stop to ask the wait to end before TimeLeft runs out.
			set { _Stop = value; }
		}

	}

	public class OauthclientAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		public string Description
		{
			get { return _Description; }
		}

	}
}
#pragma warning restore 1591
