using SBUtils;
using SBX509;
using SBData;
using SBXMLCore;
using SBXMLUtils;
using SBOfficeCommon;
using SBOfficePackage;
using SBStrUtils;
using SBXMLSec;
using SBHTTPConnectionBase;
using SBOfficeXMLCore;
using SBXMLTransform;
using SBCryptoProv;
using SBProviders;
using SBBaseClasses;
using System.Security.Cryptography;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The class implements an MS Office Open XML signed part.
	/// </summary>
	/// <remarks>
	/// The class provides access to signed part info, such as its URI and content type. Use this instance to alter signature
	/// verification results by changing this object specificly.
	/// </remarks>
	#if !(MONO || NETCOMPACT || COMPACT_FRAMEWORK || SBX_EMBEDDED || LIGHT)

	public class TElOfficeOpenXMLSignedPart : TSBDisposableBase
	{
		protected internal SBOffice.TElOfficeOpenXMLCustomSignatureHandler FHandler;
		protected internal TElXMLReference FReference;

		protected internal string FURI;
		protected internal string FContentType;
		protected internal byte[] FDigestValue;
		protected internal short FDigestMethod;
		protected internal short FCanonicalizationMethod;
		protected internal TSBOfficeOpenXMLPartValidationStatus FValidationStatus;
		
		protected internal bool GetIsRelationshipPart()
		{
			TElOfficeOpenXMLSignedPart Self = this;
			bool Result = Self.ContentType == "application/vnd.openxmlformats-package.relationships+xml";
			return Result;
		}
		
		protected internal virtual TElXMLReference CreateReference()
		{
			TElXMLC14NTransform T;
			TElXMLReference Result = new TElXMLReference();
			Result.URI = FURI + "?ContentType=" + FContentType;
			Result.DigestMethod = FDigestMethod;
			Result.DigestValue = FDigestValue;
			if(FCanonicalizationMethod != 0)
			{
				T = new TElXMLC14NTransform();
				T.CanonicalizationMethod = FCanonicalizationMethod;
				Result.TransformChain.Add(T);
			}
			return Result;
		}

		protected internal virtual void LoadFromReference(TElXMLReference Ref, string AURI, string AContentType)
		{
			FReference = Ref;
            FURI = AURI;
            FContentType = AContentType;
			FDigestMethod = Ref.DigestMethod;
			FDigestValue = Ref.DigestValue;
			if(Ref.TransformChain.Count > 0 && Ref.TransformChain[Ref.TransformChain.Count - 1] is TElXMLC14NTransform)
				FCanonicalizationMethod = (Ref.TransformChain[Ref.TransformChain.Count - 1] as TElXMLC14NTransform).CanonicalizationMethod;
			else
				FCanonicalizationMethod = 0;
		}
		
		protected internal virtual void CalculateDigest(TElXMLReference Ref)
		{
			TElOfficeOpenXMLSignedPart Self = this;
			TElOfficePackagePart Source;
			if(FHandler == null)
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");
            Source = FHandler.Package.GetPart(Self.URI);
			if(Source == null)
				throw new EElOfficeSecurityError(733488, "Package part not found ({0})", Self.URI);
            Ref.URIStream = Source.GetStream();
			try
			{
				Ref.UpdateDigestValue(FHandler.CryptoProviderManager, (TElCustomCryptoProvider)null);
				FDigestValue = Ref.DigestValue;
			}
			finally
			{
				Ref.URIStream = null;
				Source.CloseStream();
			}
		}
		
		protected internal virtual TSBOfficeOpenXMLPartValidationStatus Validate()
		{
			TElOfficeOpenXMLSignedPart Self = this;
			TElOfficePackagePart Source;
			if(FHandler == null)
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");

            Source = FHandler.Package.GetPart(Self.URI);
			if(Source == null)
			{
				FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.PartIsMissing;
				return FValidationStatus;
			}

			if(Source.ContentType != FContentType)
			{
				FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.InvalidContentType;
				return FValidationStatus;
			}

            FReference.URIStream = Source.GetStream();
			try
			{
				FReference.UpdateDigestValue(FHandler.CryptoProviderManager, (TElCustomCryptoProvider)null);
				if(SBUtils.__Global.CompareMem(FDigestValue, FReference.DigestValue))
					FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.Valid;
				else
					FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.InvalidDigest;
			}
			finally
			{
				FReference.URIStream = null;
				Source.CloseStream();
			}

			return FValidationStatus;
		}
		
		protected internal void SetDigestMethod(short Value)
		{
			if(FHandler != null && FHandler.IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestMethod = Value;
		}
		
		protected internal void SetDigestValue(byte[] Value)
		{
			if(FHandler != null && FHandler.IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestValue = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal virtual void SetCanonicalizationMethod(short Value)
		{
			if(FHandler != null && FHandler.IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			if(Value != 0 && Value != 1 && Value != 2)
				throw new EElOfficeSecurityError(733482, "Unsupported canonicalization method");
			FCanonicalizationMethod = Value;
		}
		
		public TElOfficeOpenXMLSignedPart(
			SBOffice.TElOfficeOpenXMLCustomSignatureHandler Handler) : base()
		{
			FHandler = Handler;
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FURI = SBStrUtils.__Global.EmptyString;
			FContentType = SBStrUtils.__Global.EmptyString;
			FCanonicalizationMethod = 0;
			FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.Unknown;
			FReference = null;
		}

		public TElOfficeOpenXMLSignedPart(
			SBOffice.TElOfficeOpenXMLCustomSignatureHandler Handler, string AURI, string AContentType) : base()
		{
			FHandler = Handler;
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FURI = AURI;
			FContentType = AContentType;
			FCanonicalizationMethod = 0;
			FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.Unknown;
			FReference = null;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseString(ref FContentType);
			FHandler = null;
			FReference = null;
			base.Destroy();
		}

		/// <summary>
		/// Gets/sets the canonicalization method for this signed part.
		/// </summary>
		/// <remarks>
		/// The signed part's canonicalization method determines if the signed part references MUST be canonicalized before
		/// calculating the signed part digest.
		/// </remarks>
		public short CanonicalizationMethod
		{
			get
			{
				return FCanonicalizationMethod;
			}
			set
			{
				SetCanonicalizationMethod(value);
			}
		}

		/// <summary>
		/// Gets/sets the digest method for this signed part.
		/// </summary>
		public short DigestMethod
		{
			get
			{
				return FDigestMethod;
			}
			set
			{
				TElOfficeOpenXMLSignedPart Self = this;
				Self.SetDigestMethod(value);
			}
		}

		/// <summary>
		/// Gets/sets the digest value for this signed part.
		/// </summary>
		/// <remarks>
		/// The signed part digest value is an augmented value of hashing the signed part content. It is calculated in the
		/// <see cref="SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Calculate SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Calculate">SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Calculate</see>
		/// method. Modifying this value BEFORE signature calculation may lead to an invalid signature processing results.
		/// </remarks>
		public byte[] DigestValue
		{
			get
			{
				return FDigestValue;
			}
			set
			{
				TElOfficeOpenXMLSignedPart Self = this;
				Self.SetDigestValue(value);
			}
		}

		/// <summary>
		/// Returns the signed part URI.
		/// </summary>
		/// <remarks>
		/// The <see cref="SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Package SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Package">SBOffice.TElOfficeOpenXMLCustomSignatureHandler.Package</see>
		/// object to find the signed part.
		/// </remarks>
		public string URI
		{
			get
			{
				return FURI;
			}
		}

		/// <summary>
		/// Returns the signed part's content type.
		/// </summary>
		/// <remarks>
		/// The content type is essential to identify the signed part. If a signed part with the URI specified by 
		/// <see cref="SBOfficeSecurity.TElOfficeOpenXMLSignedPart.URI URI">URI</see> property and the given content type is not 
		/// found in the signature handler's package then the signature validation won't succeed.
		/// </remarks>
		public string ContentType
		{
			get
			{
				return FContentType;
			}
		}

		/// <summary>
		/// Returns <b>true</b> if the part is a relationship part and <b>false</b> otherwise.
		/// </summary>
		public bool IsRelationshipPart
		{
			get
			{
				TElOfficeOpenXMLSignedPart Self = this;
				return Self.GetIsRelationshipPart();
			}
		}

		/// <summary>
		/// Returns the signed part validation status.
		/// </summary>
		public TSBOfficeOpenXMLPartValidationStatus ValidationStatus
		{
			get
			{
				return FValidationStatus;
			}
		}
	}
	#endif
}
