/*
 * Reads a central directory digital signature record, which is a 2-byte length followed by that
 * many bytes. Reading happens in two stages. Load asks for only the length prefix. DataAvailable
 * then adds the decoded length to FBytesNeeded and waits until the whole body is buffered.
 * BodyLoaded hands the bytes after the prefix to a temporary TElZipEntitySignatureExtension. It
 * copies out the version, hash algorithm, issuer name, serial number and signature, then frees the
 * parser. The constructor gives fixed defaults, which stay in place until a record is loaded or
 * the properties are set.
 */
namespace SBZipEntities
{
	using System;

	using SBZipUtils;
	using SBZIPExtraDataRoutines;

	/// <summary>
	/// TElZipEntity descendant class representing a Central digital signature extension
	/// </summary>
	public class TElZipCentralDirectorySignature : TElZipEntity
	{
        
		protected uint FVersion;
		protected uint FHashAlgorithm;
		protected byte[] FIssuerName;
		protected byte[] FSerialNumber;
		protected byte[] FSignature;
		/// <summary>
		/// Returns 0 because the body has no fixed size. Its length comes from the 2-byte prefix
		/// read in DataAvailable.
		/// </summary>
		protected override uint GetBodySize()
		{
			uint Result = 0;
			return Result;
		}
		protected override void BodyLoaded()
		{
			TElZipEntitySignatureExtension Ext = new TElZipEntitySignatureExtension();
			try
			{
				// Parsing starts at 2 to skip the length prefix. For example, a prefix of 100
				// makes FBytesNeeded 102, so 100 bytes are parsed from offset 2.
				Ext.LoadFromBuffer( FInputSpool, 2, (int)(FBytesNeeded - 2) );
				FVersion = Ext.Version;
				FHashAlgorithm = Ext.HashAlgorithm;
				// The arrays are cloned so they stay valid after Ext is freed in the finally
				// block.
				FIssuerName = SBUtils.Unit.CloneArray( Ext.IssuerName );
                FSerialNumber = SBUtils.Unit.CloneArray(Ext.SerialNumber);
                FSignature = SBUtils.Unit.CloneArray(Ext.Signature);
			}
			finally
			{
				// FreeAndNil takes a ref object, so the typed local is first copied into an object
				// variable.
				object ExtObj = Ext;
				SBUtils.Unit.FreeAndNil( ref ExtObj );
			}
			base.BodyLoaded();
		}
		protected byte[] GetCentralSignature()
		{
			// Returns the stored array itself, so callers that change it change this entity.
			byte[] Result = FSignature;
			return Result;
		}
		protected void SetCentralSignature(byte[] Value)
		{
			FSignature = Value;
		}
		public TElZipCentralDirectorySignature() : base()
		{
			FVersion = 1;
			FHashAlgorithm = 0x8004;
			FIssuerName = SBUtils.Unit.EmptyArray();
			FSerialNumber = SBUtils.Unit.EmptyArray();
			FSignature = SBUtils.Unit.EmptyArray();
		}
		/// <summary>
		/// The three arrays are released before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray( ref FIssuerName );
            SBUtils.Unit.ReleaseArray(ref FSerialNumber);
            SBUtils.Unit.ReleaseArray(ref FSignature);
			base.Destroy();
		}
		public override void Assign(TElZipEntity Source)
		{
			base.Assign( Source );
			if (!(Source is TElZipCentralDirectorySignature))
				throw new EElZipError( "Invalid type cast" );
			FVersion = ((TElZipCentralDirectorySignature)(Source)).FVersion;
			FHashAlgorithm = ((TElZipCentralDirectorySignature)(Source)).FHashAlgorithm;
			// Cloning gives this entity its own arrays, so later changes to Source do not show up
			// here.
			FIssuerName = SBUtils.Unit.CloneArray( ((TElZipCentralDirectorySignature)(Source)).FIssuerName );
            FSerialNumber = SBUtils.Unit.CloneArray(((TElZipCentralDirectorySignature)(Source)).FSerialNumber);
            FSignature = SBUtils.Unit.CloneArray(((TElZipCentralDirectorySignature)(Source)).FSignature);
		}
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipCentralDirectorySignature))
				throw new EElZipError( "Invalid type cast" );
			((TElZipCentralDirectorySignature)(Dest)).Assign( this );
		}
		public override void Load(object UserData)
		{
			base.Load( UserData );
			// The first stage reads only the 2-byte length prefix.
			FBytesNeeded = 2;
		}
		public override void Save(object UserData)
		{
			throw new EElZipError( "Not implemented" );
		}
		public override void DataAvailable()
		{
			base.DataAvailable();
			if (FDataInSpool == FBytesNeeded)
			{
				// FBytesNeeded equals 2 only before the length has been added. For a nonzero
				// length it grows past 2, so this branch runs once.
				if (FBytesNeeded == 2)
				{
					FBytesNeeded = FBytesNeeded + SBZipUtils.Unit.BufferToUINT16( FInputSpool, 0 );
				}
				// This check is true at once when the prefix is 0: FBytesNeeded stays 2, and
				// BodyLoaded parses an empty body. Otherwise it waits for the extra bytes to
				// arrive.
				if (FBytesNeeded == FDataInSpool)
				{
					BodyLoaded();
				}
			}
		}
		/// <summary>
		/// Version has no setter. It changes only through loading or Assign.
		/// </summary>
		public uint Version
		{
			get
			{
				uint result;
				result = FVersion;
				return result;
			}
		}
		public uint HashAlgorithm
		{
			get
			{
				uint result;
				result = FHashAlgorithm;
				return result;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}
		public byte[] IssuerName
		{
			get
			{
				byte[] result;
				result = FIssuerName;
				return result;
			}
			// The setter stores the caller's array reference without copying it.
			set
			{
				FIssuerName = value;
			}
		}
        public byte[] SerialNumber
        {
            get
            {
                byte[] result;
                result = FSerialNumber;
                return result;
            }
            set
            {
                FSerialNumber = value;
            }
        }
		public byte[] CentralSignature
		{
			get
			{
				byte[] result;
				result = GetCentralSignature(); 
				return result;
			}
			set
			{
				SetCentralSignature( value );
			}
		}
	}

}
