/*
 * Holds the identifier of a PKCS#7 certificate issuer, as an issuer name with a serial number or
 * as a subject key identifier. The default form is issuer and serial number, set by the
 * constructor and by Reset. The instance owns its name object: it is created in the constructor
 * and freed in Destroy. Byte arrays go through CloneArray both on set and in Assign.
 */
using SBMessages;
using SBPKCS7;
using SBConstants;

using SBRDN;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBPKCS7Core;
using SBCRLCommon;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBPKCS7Utils
{
	public class TElPKCS7Issuer : TSBDisposableBase
	{
		// IssuerAndSerialNumber data.
		protected internal TElRelativeDistinguishedName FIssuer;
		protected internal byte[] FSerialNumber;
		// A data in SKI
		protected internal byte[] FSubjectKeyIdentifier;
		protected internal TSBPKCS7IssuerType FIssuerType;
		
		
		protected internal void  SetSerialNumber(byte[] V)
		{
			FSerialNumber = CloneArray(V);
		}
		
		protected internal void  SetSubjectKeyIdentifier(byte[] V)
		{
			FSubjectKeyIdentifier = CloneArray(V);
		}
		
		public TElPKCS7Issuer() : base()
		{
			FIssuer = new TElRelativeDistinguishedName();
			FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
		}
		
		public override void  Destroy()
		{
			object fIssuer;
			fIssuer = FIssuer;
			// FreeAndNil takes an object by ref, so the field goes through a local and is written
			// back afterwards.
			FreeAndNil(ref fIssuer);
			FIssuer = (TElRelativeDistinguishedName) fIssuer;
			ReleaseArrays(ref FSerialNumber, ref FSubjectKeyIdentifier);
			base.Destroy();
		}
		
		public void  Assign(TElPKCS7Issuer Source)
		{
			FSerialNumber = CloneArray(Source.FSerialNumber);
			// Copies into the existing name object instead of replacing it, so this instance keeps
			// ownership of its own FIssuer.
			FIssuer.Assign(Source.FIssuer);
			FIssuerType = Source.IssuerType;
			FSubjectKeyIdentifier = CloneArray(Source.SubjectKeyIdentifier);
		}
		
		public void  Reset()
		{
			FSerialNumber = EmptyArray();
			FIssuer.Clear();
			FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
			FSubjectKeyIdentifier = EmptyArray();
		}
		
		/// <summary>Contains the issuer name.</summary>
		public TElRelativeDistinguishedName Issuer
		{
			get { return FIssuer; }
		}
		// Contains the serial number.
		public byte[] SerialNumber
		{
			get { return FSerialNumber; }
			set
			{
				SetSerialNumber(value);
			}
		}
		// Contains the subject key identifier.
		public byte[] SubjectKeyIdentifier
		{
			get { return FSubjectKeyIdentifier; }
			set
			{
				SetSubjectKeyIdentifier(value);
			}
		}
		
		public TSBPKCS7IssuerType IssuerType
		{
			get { return FIssuerType; }
			set
			{
				FIssuerType = value;
			}
			
		}
	}
}
namespace SBMessages
{
	/// <summary>
	/// Adds only an empty constructor and so behaves exactly as TElPKCS7Issuer.
	/// </summary>
	internal class TElPKCS7FakedIssuer : SBPKCS7Utils.TElPKCS7Issuer
	{
		
		public TElPKCS7FakedIssuer()
		{
		}
	}
}
