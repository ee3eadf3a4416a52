/*
 * Provides an SSL/TLS client component whose Open, CanReceive, StartTLS and StopTLS calls pass
 * unchanged to TElCustomSimpleSSLClient. Its connection settings (Enabled, Address, Port,
 * UseInternalSocket) are written through setter methods rather than by assigning fields. Address,
 * Port, InternalSocket and UseInternalSocket are read straight from inherited fields. Two
 * exception types separate general client errors from a lost connection, and the second derives
 * from the first. A shared constant holds the message text for a missing certificate validation
 * handler.
 */
using System;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSimpleSSL
{
	/// <summary>
	/// The class adds no fields of its own: every member forwards to the base class or uses
	/// inherited fields and setter methods, so any change in behaviour has to be made in
	/// TElCustomSimpleSSLClient or in those setters.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSimpleSSLClient : TElCustomSimpleSSLClient
	{

		/// <summary>
		/// The connection is set up entirely by the base Open; this override only calls it.
		/// </summary>
		public override void Open()
		{
			base.Open();
		}

		/// <summary>
		/// Timeout is passed through unchanged, so the base implementation decides what its units
		/// are and how zero or negative values behave.
		/// </summary>
		public override bool CanReceive(int Timeout)
		{
			bool Result;
			Result = base.CanReceive(Timeout);
			return Result;
		}

		/// <summary>
		/// Upgrading an existing connection to TLS is done wholly by the base method.
		/// </summary>
		public override void StartTLS()
		{
			base.StartTLS();
		}

		/// <summary>
		/// Silent is forwarded as given; its effect on shutting down the TLS layer is decided by
		/// the base method.
		/// </summary>
		public override void StopTLS(bool Silent)
		{
			base.StopTLS(Silent);
		}

		/// <summary>
		/// Unlike Address and Port, both directions go through methods (GetEnabled and SetEnabled),
		/// so reading this property may involve more than returning a stored field.
		/// </summary>
		public override bool Enabled
        {
            
            get
					{
						TElSimpleSSLClient tempThis;
						
						tempThis = ((TElSimpleSSLClient)this);
						return tempThis.GetEnabled() ;
					}
			set	
					{
						TElSimpleSSLClient tempThis;
						
						tempThis = ((TElSimpleSSLClient)this);
						tempThis.SetEnabled(value) ;
					}
        }


		/// <summary>
		/// Reads return FAddress directly, but writes go through SetAddress instead of assigning
		/// the field, so whatever SetAddress does on assignment applies to every set.
		/// </summary>
		public override string Address
            
                        {
					get	
					{
						return FAddress;
					}
					set	
					{
						TElSimpleSSLClient tempThis;
						
						tempThis = ((TElSimpleSSLClient)this);
						tempThis.SetAddress(value) ;
					}
            
        }


		/// <summary>
		/// Reads return FPort, while writes go through SetPortValue, so any range handling for the
		/// port number happens there and not in this property.
		/// </summary>
		public override int Port
		{
			get	
			{
				return FPort ;
			}
			set	
			{
				TElSimpleSSLClient tempThis;
				
				tempThis = ((TElSimpleSSLClient)this);
				tempThis.SetPortValue(value) ;
			}
		}

		/// <summary>
		/// Read-only: no setter is declared, so FSocket can only be changed by code in the base
		/// class.
		/// </summary>
		public override SBSocket.TElSocket InternalSocket
		{
			get	
			{
				return FSocket ;
			}
		}

		/// <summary>
		/// This property is declared on this class rather than overridden; reads return
		/// FUseInternalSocket and writes call SetUseInternalSocket.
		/// </summary>
		public bool UseInternalSocket
		{
			get	
					{
						return FUseInternalSocket;
					}
			set	
					{
						TElSimpleSSLClient tempThis;
						
						tempThis = ((TElSimpleSSLClient)this);
						tempThis.SetUseInternalSocket(value);
					}
		}


		/// <summary>
		/// The owner is handed to the base constructor unchanged; this class adds no setup of its
		/// own.
		/// </summary>
		public TElSimpleSSLClient(SBBaseClasses.TSBComponentBase AOwner) : base( AOwner)
		{
		}

		public TElSimpleSSLClient() : base()
		{
		}

	}

	/// <summary>
	/// Because this type derives from EElSocketClientError, a handler for socket client errors also
	/// catches SSL client errors. Each constructor forwards its arguments to the matching base
	/// overload and adds nothing.
	/// </summary>
	public class EElSimpleSSLClientError : SBSocketClient.EElSocketClientError
	{
		public EElSimpleSSLClientError(string AMessage) : base( AMessage)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessage) : base( AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode carries a second, supplementary error code beside AErrorCode, and the
		/// base class stores it.
		/// </summary>
		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base( AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessage, System.Exception InnerException) : base( AErrorCode, AMessage, InnerException)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base( AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// In the format overloads, the message is built from AMessageFormat and the ParamN values
		/// by the base class.
		/// </summary>
		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSimpleSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
namespace SBSimpleSSL
{
	/// <summary>
	/// Being a subtype of EElSimpleSSLClientError, this exception is also caught by handlers for
	/// that type. A catch block meant only for a lost connection must therefore come before the
	/// general one.
	/// </summary>
	public class EElSSLClientConnectionLostError : EElSimpleSSLClientError
	{
		public EElSSLClientConnectionLostError(string AMessage) : base( AMessage)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessage) : base( AErrorCode, AMessage)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessage) : base( AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessage, System.Exception InnerException) : base( AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base( AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public class __Global
	{
		
		
		/// <summary>
		/// The constant is internal, so it is visible only inside this assembly. Its text tells the
		/// user to handle OnCertificateValidate.
		/// </summary>
		internal const string SUnassignedValidationHandler = "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.";
	}

	/// <summary>
	/// Unit only inherits from __Global, so within this assembly the constant can also be reached
	/// as Unit.SUnassignedValidationHandler.
	/// </summary>
	public class Unit : __Global
	{
	}
}
