using System;
using System.IO;

using SBUtils;
using SBConstants;
using SBPGPConstants;
using SBTypes;
using SBMIMEConstants;
using SBPGPStructs;
using SBMIMEStructs;
using SBTypes;
using SBPGPTypes;
using SBMIMETypes;
using SBX509;
using SBSimpleMIME;
using SBPGPKeys;
using SBPGPStreams;
using SBMIME;
namespace SBPGPMIME
{
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Simple MIME message that applies OpenPGP signing, encryption and compression to its main
	/// part when assembled. Keyrings, options and callbacks set here take effect only at assembly,
	/// so changes made before calling assemble are all that count.
	/// </summary>
	public class TElSimplePGPMIMEMessage : TElSimpleMIMEMessage
	{
		internal protected TElPGPKeyring FEncryptingKeys;
		
		internal protected TElSimplePGPMIMEOptions FPGPMIMEOptions;
		
		internal protected TElPGPKeyring FSigningKeys;
		
		internal protected TSBPGPKeyNotFoundEvent FOnEncryptingKeyNotFound = null;
		
		internal protected TSBPGPKeyPassphraseEvent FOnKeyPassphrase = null;
		
		internal protected TSBPGPKeyNotFoundEvent FOnSigningKeyNotFound = null;
		
		/// <summary>
		/// Builds a fresh PGP/MIME part handler on every assembly, copies the current keyrings,
		/// options and callbacks into it, and only then lets the base class write the message. The
		/// handler must be attached to the main part before the base call, since the base assembly
		/// is what drives it.
		/// </summary>
		internal protected override int DoAssemble(System.IO.Stream Stream)
		{
			TElSimplePGPMIMEMessage Self = this;
			// GetMessage is expected to return a message with a MainPart; the handler is attached
			// to that part and replaces any handler it already had.
			TElMessage Message = Self.GetMessage();
			TElMessagePartHandlerPGPMime PartHandler = new TElMessagePartHandlerPGPMime(null);
			// Reads through the property, which returns the same field that SigningKeys reads
			// directly on the next line, so both keyrings reach the handler as references, not
			// copies.
			PartHandler.EncryptingKeys = Self.EncryptingKeys;
			PartHandler.SigningKeys = FSigningKeys;
			Message.MainPart.MessagePartHandler = PartHandler;
			// Every option is copied from FPGPMIMEOptions at this point, so edits to the options
			// object after assembly do not reach this handler.
			PartHandler.IgnoreHeaderRecipients = FPGPMIMEOptions.IgnoreHeaderRecipients;
			PartHandler.IgnoreHeaderSigners = FPGPMIMEOptions.IgnoreHeaderSigners;
			PartHandler.CompressionAlgorithm = FPGPMIMEOptions.CompressionAlgorithm;
			PartHandler.HashAlgorithm = FPGPMIMEOptions.HashAlgorithm;
			PartHandler.SymmetricKeyAlgorithm = FPGPMIMEOptions.SymmetricKeyAlgorithm;
			PartHandler.UseNewFeatures = FPGPMIMEOptions.UseNewFeatures;
			PartHandler.UseOldPackets = FPGPMIMEOptions.UseOldPackets;
			PartHandler.EncryptionType = FPGPMIMEOptions.EncryptionType;
			PartHandler.Passphrases = FPGPMIMEOptions.Passphrases;
			PartHandler.ArmorHeaders = FPGPMIMEOptions.ArmorHeaders;
			PartHandler.Protection = FPGPMIMEOptions.Protection;
			// The callbacks may be null; they are passed through unchanged, and what happens when
			// a key or passphrase is missing and no callback is set is up to the handler.
			PartHandler.FOnKeyPassphrase = FOnKeyPassphrase;
			PartHandler.FOnEncryptingKeyNotFound = FOnEncryptingKeyNotFound;
			PartHandler.FOnSigningKeyNotFound = FOnSigningKeyNotFound;
			// These three flags choose which operations the handler performs; with all three false
			// it is still attached but is told to sign, encrypt and compress nothing.
			PartHandler.Sign = FPGPMIMEOptions.FSignMessage;
			PartHandler.Encrypt = FPGPMIMEOptions.FEncryptMessage;
			PartHandler.Compress = FPGPMIMEOptions.FCompressMessage;
			// Returns whatever code the base assembly produces; this method adds no result of its
			// own.
			int Result = base.DoAssemble(Stream);
			return Result;
		}
		
		/// <summary>
		/// Copies the settings of Value into the options object this message owns, so the caller
		/// keeps ownership of Value and the PGPMIMEOptions property goes on returning the same
		/// instance.
		/// </summary>
		internal protected void SetPGPMIMEOptions(TElSimplePGPMIMEOptions Value)
		{
			FPGPMIMEOptions.Assign(Value);
		}
		
		/// <summary>
		/// Stores the reference without copying, so the caller keeps ownership of the keyring and
		/// must keep it alive until assembly is done.
		/// </summary>
		internal protected void SetEncryptingKeys(TElPGPKeyring Value)
		{
			FEncryptingKeys = Value;
		}
		
		/// <summary>
		/// Stores the reference like SetEncryptingKeys does; the keyring itself is not owned or
		/// freed by this message.
		/// </summary>
		internal protected void SetSigningKeys(TElPGPKeyring Value)
		{
			FSigningKeys = Value;
		}
		
		/// <summary>
		/// The options object is created here and owned by the message for its whole life; Destroy
		/// frees it.
		/// </summary>
		public TElSimplePGPMIMEMessage() : base()
		{
			FPGPMIMEOptions = new TElSimplePGPMIMEOptions();
		}
		
		/// <summary>
		/// Frees only the owned options object and leaves the keyrings, which belong to the caller.
		/// FreeAndNil works on an object reference, so the field goes through a temporary and is
		/// then set to null, which stops a second Destroy from freeing it again.
		/// </summary>
		public override void Destroy()
		{
			object __temp_object0;
			__temp_object0 = FPGPMIMEOptions;
			SBUtils.__Global.FreeAndNil(ref __temp_object0);
			FPGPMIMEOptions = (TElSimplePGPMIMEOptions)(__temp_object0);
			// Runs after the options are released, so the base teardown comes last.
			base.Destroy();
		}
		
		public TElPGPKeyring EncryptingKeys
		{
			get
			{
				return FEncryptingKeys;
			}
			
			set
			{
				TElSimplePGPMIMEMessage Self = this;
				Self.SetEncryptingKeys(value);
			}
		}
		
		/// <summary>
		/// The getter hands back the owned instance, so callers can change options in place; the
		/// setter copies values instead of swapping in the new object.
		/// </summary>
		public TElSimplePGPMIMEOptions PGPMIMEOptions
		{
			get
			{
				return FPGPMIMEOptions;
			}
			
			set
			{
				TElSimplePGPMIMEMessage Self = this;
				Self.SetPGPMIMEOptions(value);
			}
		}
		
		public TElPGPKeyring SigningKeys
		{
			get
			{
				return FSigningKeys;
			}
			
			set
			{
				TElSimplePGPMIMEMessage Self = this;
				Self.SetSigningKeys(value);
			}
		}
		
		public TSBPGPKeyNotFoundEvent OnEncryptingKeyNotFound
		{
			get
			{
				return FOnEncryptingKeyNotFound;
			}
			
			set
			{
				FOnEncryptingKeyNotFound = value;
			}
		}
		
		public TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			get
			{
				return FOnKeyPassphrase;
			}
			
			set
			{
				FOnKeyPassphrase = value;
			}
		}
		
		public TSBPGPKeyNotFoundEvent OnSigningKeyNotFound
		{
			get
			{
				return FOnSigningKeyNotFound;
			}
			
			set
			{
				FOnSigningKeyNotFound = value;
			}
		}
	}
	
	/// <summary>
	/// Error type for PGP/MIME processing. Every constructor only forwards its arguments to the
	/// MIME part handler exception base, so error codes and message formatting follow that base
	/// class.
	/// </summary>
	public class EElPGPMIMEException : ElMimePartHandlerException
	{
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with given
		/// exception message and an error code set to 0.
		/// </summary>
		public EElPGPMIMEException(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message and an error code.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message and an error code.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message, error code, inner exception reference.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message and error code. The error code is appended to the exception's message
		/// if AInsertErrorCodeToMessage is set to true.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and single parameter.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and single parameter.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and single parameter.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and single parameter.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// Creates a new instance of <see cref="EElPGPMIMEException" /> with the speficied
		/// exception message format, error code and parameters.
		/// </summary>
		public EElPGPMIMEException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	/// <summary>
	/// Shared static error code holders; they are plain mutable statics, so every thread and every
	/// message sees the same value.
	/// </summary>
	static class TSBPGPMIMEErrors
	{
		public static int ErrorCode;
	}
	
	static class TSBPGPKeysErrors
	{
		public static int ErrorCode;
	}
}
