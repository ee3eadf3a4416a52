/*
 * Defines the event-argument classes that a web server component in the SecureBlackbox namespace
 * passes to its event handlers. Each class keeps its data in internal fields that code elsewhere
 * in the assembly fills in, and exposes that data through public properties. Read-only properties
 * carry information to the handler. Properties with setters let the handler write a value back for
 * the raising code to read after the handler returns. Byte-array fields also get string properties
 * that decode the bytes with the class's Charset.
 */
using System;
using System.Runtime;
using sbxs = System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox{
	#region Event Arg Classes
	public class DcauthwebserverParameterReceivedEventArgs : EventArgs{
		
		/// <summary>
		/// Charset is internal and has no setter, so it stays null unless assembly code assigns it.
		/// In the classes with Hash or Signature properties, it selects the decoding those
		/// properties use.
		/// </summary>
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal string _Name;
		public string Name { get { return _Name; } }
		
		internal string _Value;
		public string Value { get { return _Value; } }
		
	}
	
	public class DcauthwebserverPasswordNeededEventArgs : EventArgs{
		
		internal string Charset;
		
		internal string _NeededFor;
		public string NeededFor { get { return _NeededFor; } }
		
		internal string _Id;
		public string Id { get { return _Id; } }
		
		internal string _Password;
		/// <summary>
		/// Password and Cancel are the only settable members of this class, so a handler uses them
		/// to send a reply back to the raising code.
		/// </summary>
		public string Password { get { return _Password; }set { _Password = (string)value; } }
		
		internal bool _Cancel;
		public bool Cancel { get { return _Cancel; }set { _Cancel = (bool)value; } }
		
	}
	
	public class DcauthwebserverReadOptionEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal string _Name;
		public string Name { get { return _Name; } }
		
		internal string _Value;
		/// <summary>
		/// Unlike the read-only Name, Value and Success can be set. This lets a handler fill in a
		/// value and report an outcome for the raising code to read.
		/// </summary>
		public string Value { get { return _Value; }set { _Value = (string)value; } }
		
		internal bool _Success;
		public bool Success { get { return _Success; }set { _Success = (bool)value; } }
		
	}
	
	public class DcauthwebserverSelectCertEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal string _CommonName;
		/// <summary>
		/// All five certificate fields have setters, so each one a handler assigns is visible to
		/// the raising code after the event returns.
		/// </summary>
		public string CommonName { get { return _CommonName; }set { _CommonName = (string)value; } }
		
		internal string _KeyID;
		public string KeyID { get { return _KeyID; }set { _KeyID = (string)value; } }
		
		internal string _KeyUsage;
		public string KeyUsage { get { return _KeyUsage; }set { _KeyUsage = (string)value; } }
		
		internal string _Fingerprint;
		public string Fingerprint { get { return _Fingerprint; }set { _Fingerprint = (string)value; } }
		
		internal string _StoreType;
		public string StoreType { get { return _StoreType; }set { _StoreType = (string)value; } }
		
	}
	
	public class DcauthwebserverSignRequestEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal byte[] _HashB;
		public byte[] HashB { get { return _HashB; } }
		
		/// <summary>
		/// No decoded copy is stored. Each read decodes HashB with CharsetHelper.BytesToString
		/// using Charset, so a change to Charset changes later results.
		/// </summary>
		public string Hash{
			get{
				return CharsetHelper.BytesToString(HashB, Charset);
			}
		}
		
		internal string _Username;
		public string Username { get { return _Username; } }
		
		/// <summary>
		/// Allow is the only settable member here. ConnectionId, HashB and Username are read-only
		/// to the handler.
		/// </summary>
		internal bool _Allow;
		public bool Allow { get { return _Allow; }set { _Allow = (bool)value; } }
		
	}
	
	public class DcauthwebserverSignRequestCompletedEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal byte[] _HashB;
		public byte[] HashB { get { return _HashB; } }
		
		public string Hash{
			get{
				return CharsetHelper.BytesToString(HashB, Charset);
			}
		}
		
		internal string _Username;
		public string Username { get { return _Username; } }
		
		internal byte[] _SignatureB;
		public byte[] SignatureB { get { return _SignatureB; } }
		
		/// <summary>
		/// Signature is decoded on each read in the same way as Hash, using the same Charset on
		/// SignatureB.
		/// </summary>
		public string Signature{
			get{
				return CharsetHelper.BytesToString(SignatureB, Charset);
			}
		}
		
	}
	
	public class DcauthwebserverTLSEstablishedEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionID;
		public Int64 ConnectionID { get { return _ConnectionID; } }
		
	}
	
	public class DcauthwebserverTLSPSKEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionID;
		public Int64 ConnectionID { get { return _ConnectionID; } }
		
		internal string _Identity;
		public string Identity { get { return _Identity; } }
		
		internal string _PSK;
		/// <summary>
		/// PSK and Ciphersuite have setters, while ConnectionID and Identity are read-only.
		/// </summary>
		public string PSK { get { return _PSK; }set { _PSK = (string)value; } }
		
		internal string _Ciphersuite;
		public string Ciphersuite { get { return _Ciphersuite; }set { _Ciphersuite = (string)value; } }
		
	}
	
	public class DcauthwebserverTLSShutdownEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionID;
		public Int64 ConnectionID { get { return _ConnectionID; } }
		
	}
	
	public class DcauthwebserverWriteOptionEventArgs : EventArgs{
		
		internal string Charset;
		
		internal Int64 _ConnectionId;
		public Int64 ConnectionId { get { return _ConnectionId; } }
		
		internal string _Name;
		public string Name { get { return _Name; } }
		
		internal string _Value;
		public string Value { get { return _Value; } }
		
	}
	
	/// <summary>
	/// This class has no Charset field, and ErrorCode and Description are both read-only.
	/// </summary>
	public class DcauthwebserverAsyncCompletedEventArgs : EventArgs{
		
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		
		internal string _Description;
		public string Description { get { return _Description; } }
		
	}
	#endregion
}
