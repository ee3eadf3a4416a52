/*
 * Identifies a trusted CA in the form chosen by IdentifierType. It is filled either by setting
 * Value or by calling Import with a certificate. The instance owns its FRDN object and frees it in
 * Destroy.
 */
using SBUtils;
using SBTypes;
using SBRDN;
using SBX509;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSSLCommon
{
	public class TElSSLTrustedCA : TSBDisposableBase
	{
		internal TSBCAIdentifierType FIdentifierType;

		internal byte[] FValue;

		internal TElRelativeDistinguishedName FRDN;

		internal void SetValue(byte[] Value)
		{
			FValue = (CloneArray(Value));
		}

		public TElSSLTrustedCA() : base()
		{
			FRDN = new TElRelativeDistinguishedName();
		}

		public override void Destroy()
		{
			ReleaseArray(ref FValue);

			object tempObj = FRDN;
			FreeAndNil(ref tempObj);
			FRDN = (TElRelativeDistinguishedName)tempObj;

			base.Destroy();
		}

		public void Import(TElX509Certificate Cert)
		{
			TMessageDigest160 thumbprint = default(TMessageDigest160);
			// IdentifierType must be set before Import, because it decides which field is filled.
			// The other field keeps whatever it held before.
			switch (IdentifierType)
			{
				case TSBCAIdentifierType.itKeyHash : 
					// Hash identifiers are 20-byte SHA-1 digests: of the public key for itKeyHash,
					// and of the whole certificate for itCertHash.
					SetLength(ref FValue, 20);
					thumbprint = Cert.GetKeyHashSHA1();
					SBMove(DigestToByteArray160(thumbprint), 0, FValue, 0, 20);
					break;
				
				case TSBCAIdentifierType.itRDN : 
					FRDN.Assign(Cert.SubjectRDN);
					break;
				
				case TSBCAIdentifierType.itCertHash : 
					SetLength(ref FValue, 20);
					thumbprint = Cert.GetHashSHA1();
					SBMove(DigestToByteArray160(thumbprint), 0, FValue, 0, 20);
					break;
				
				// A pre-agreed identifier carries no data, so Value becomes empty.
				case TSBCAIdentifierType.itPreAgreed :
					SetLength(ref FValue, 0);
					break;
			}
		}

		public TSBCAIdentifierType IdentifierType
		{
			get
			{
				return FIdentifierType;
			}
			set
			{
				FIdentifierType = value;
			}
		}

		public byte[] Value
		{
			get
			{
				return FValue;
			}
			set
			{
				SetValue(value);
			}
		}

		/// <summary>
		/// Read-only: callers change the owned RDN object in place instead of replacing it.
		/// </summary>
		public TElRelativeDistinguishedName RDN
		{
			get
			{
				return FRDN;
			}
		}
	}
}
