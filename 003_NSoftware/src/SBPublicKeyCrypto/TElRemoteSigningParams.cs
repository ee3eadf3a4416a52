/*
 * Holds the settings for a remote signature: certificate index, external hashing flag, signature
 * type, and EC and DSA sizes. The curve ID and the curve OID are kept in step: setting one looks
 * up the other and recomputes ECDSAFieldBits through a temporary TElECDomainParameters.
 * ECDSAFieldBits and DSAQBits can also be set directly. Assign copies every field.
 */
using SBUtils;
using SBBaseClasses;
using SBECCommon;


namespace SBPublicKeyCrypto
{
	public class TElRemoteSigningParams : TSBDisposableBase
	{
		protected int FCertificateIndex;
		protected bool FExternalHashCalculation;
		protected TSBRemoteSignatureType FSignatureType;
		protected int FECDSACurve;
		protected byte[] FECDSACurveOID;
		protected int FECDSAFieldBits;
		protected int FDSAQBits;
		
		
		/// <summary>
		/// Creates domain parameters for the current curve only to read their field size, then
		/// frees them.
		/// </summary>
		protected void SetupECDSACurveParameters()
		{
			TElECDomainParameters parms = new TElECDomainParameters();
			try
			{
				parms.Curve = FECDSACurve;
				FECDSAFieldBits = parms.FieldBits;
			}
			finally
			{
				object parmsObj = parms;
				SBUtils.__Global.FreeAndNil(ref parmsObj);
				parms = (TElECDomainParameters) parmsObj;
			}
		}
		
		/// <summary>
		/// Setting the same curve again returns early, so the field bits are not recomputed.
		/// </summary>
		protected void SetECDSACurve(int Value)
		{
			if (FECDSACurve == Value)
				return;
			FECDSACurve = Value;
			FECDSACurveOID = SBECCommon.__Global.GetOIDByCurve(FECDSACurve);
			SetupECDSACurveParameters();
		}
		
		/// <summary>
		/// The value is cloned, so later changes to the caller's array do not change the stored
		/// OID.
		/// </summary>
		protected void SetECDSACurveOID(byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(FECDSACurveOID, Value))
				return;
			FECDSACurveOID = SBUtils.__Global.CloneArray(Value);
			FECDSACurve = SBECCommon.__Global.GetCurveByOID(FECDSACurveOID);
			SetupECDSACurveParameters();
		}

		/// <summary>
		/// Field bits stay 0 until a curve is set.
		/// </summary>
		public TElRemoteSigningParams() : base()
		{
			FCertificateIndex = 0;
			FECDSACurve = 0;
			FECDSACurveOID = SBUtils.__Global.EmptyArray();
			FECDSAFieldBits = 0;
			FDSAQBits = 0;
			FExternalHashCalculation = false;
			FSignatureType = TSBRemoteSignatureType.rstPKCS1;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray( ref FECDSACurveOID );
			base.Destroy();
		}
		
		/// <summary>
		/// Copies fields directly and bypasses the setters, so nothing is recomputed; Source must
		/// not be null.
		/// </summary>
		public void Assign(TElRemoteSigningParams Source)
		{
			FCertificateIndex = Source.FCertificateIndex;
			FECDSACurve = Source.FECDSACurve;
			FECDSACurveOID = SBUtils.__Global.CloneArray( Source.FECDSACurveOID );
			FECDSAFieldBits = Source.FECDSAFieldBits;
			FDSAQBits = Source.FDSAQBits;
			FExternalHashCalculation = Source.FExternalHashCalculation;
			FSignatureType = Source.FSignatureType;
		}

		public int CertificateIndex
		{
			get
			{
				return FCertificateIndex;
			}
			set
			{
				FCertificateIndex = value;
			}
		}

		public bool ExternalHashCalculation
		{
			get
			{
				return FExternalHashCalculation;
			}
			set
			{
				FExternalHashCalculation = value;
			}
		}
		
		public SBPublicKeyCrypto.TSBRemoteSignatureType SignatureType
		{
			get
			{
				return FSignatureType;
			}
			set
			{
				FSignatureType = value;
			}
		}
		
		public int ECDSACurve
		{
			get
			{
				return FECDSACurve;
			}
			set
			{
				SetECDSACurve(value);
			}
		}
		
		public byte[] ECDSACurveOID
		{
			get
			{
				// Returns the stored array itself, not a copy.
				return FECDSACurveOID;
			}
			set
			{
				SetECDSACurveOID(value);
			}
		}
		
		public int ECDSAFieldBits
		{
			get
			{
				return FECDSAFieldBits;
			}
			set
			{
				FECDSAFieldBits = value;
			}
		}
		
		public int DSAQBits
		{
			get
			{
				return FDSAQBits;
			}
			set
			{
				FDSAQBits = value;
			}
		}
	}
}
