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
using System.IO;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The class implements a binary signed entry.
	/// </summary>
	/// <remarks>
	/// The class provides access to signed entry info, such as its path and content type. Use this instance to alter signature
	/// verification results by changing this object specificly.
	/// </remarks>
	#if !(MONO || NETCOMPACT || COMPACT_FRAMEWORK || SBX_EMBEDDED || LIGHT)
	
	public class TElOfficeBinarySignedEntry : TSBDisposableBase
	{
		internal SBOffice.TElOfficeBinaryCustomSignatureHandler FHandler;
		internal string FPath;
		internal string FContentType;
		internal byte[] FDigestValue;
		internal short FDigestMethod;
		internal TSBOfficeBinaryEntryValidationStatus FValidationStatus;

		internal void SetDigestMethod(short Value)
		{
			if(FHandler.IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestMethod = Value;
		}

		internal void SetDigestValue(byte[] Value)
		{
			if(FHandler.IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestValue = SBUtils.__Global.CloneArray(Value);
		}

		protected internal TElXMLReference CreateReference()
		{
			TElXMLReference Result = new TElXMLReference();
			Result.URI = SBXMLUtils.__Global.EncodeXMLEntities(FPath) + "?ContentType=" + FContentType;
			Result.DigestMethod = FDigestMethod;
			Result.DigestValue = FDigestValue;
			return Result;
		}

		protected internal void LoadFromReference(TElXMLReference Ref)
		{
			FPath = SBXMLUtils.__Global.DecodeXMLEntities(SBOfficeXMLCore.__Global.RemovePartIRIQueryComponent(Ref.URI));
			FContentType = SBOfficeXMLCore.__Global.GetValueFromQueryComponent(SBOfficeXMLCore.__Global.GetPartURIQueryComponent(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Ref.URI)), "ContentType");
			FDigestMethod = Ref.DigestMethod;
			FDigestValue = Ref.DigestValue;
		}
		
		public TElOfficeBinarySignedEntry(SBOffice.TElOfficeBinaryCustomSignatureHandler Handler) : base()
		{
			FHandler = Handler;
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			SBUtils.__Global.SetLength(ref FPath, 0);
			SBUtils.__Global.SetLength(ref FContentType, 0);
			FValidationStatus = TSBOfficeBinaryEntryValidationStatus.Unknown;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			SBUtils.__Global.ReleaseString(ref FPath);
			SBUtils.__Global.ReleaseString(ref FContentType);
			FHandler = null;
			base.Destroy();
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
				TElOfficeBinarySignedEntry Self = this;
				Self.SetDigestMethod(value);
			}
		}

		/// <summary>
		/// Gets/sets the digest value for this signed part.
		/// </summary>
		/// <remarks>
		/// The signed part digest value is an augmented value of hashing the signed part content. It is calculated in the
		/// <see cref="SBOffice.TElOfficeBinaryCustomSignatureHandler.Calculate SBOffice.TElOfficeBinaryCustomSignatureHandler.Calculate">SBOffice.TElOfficeBinaryCustomSignatureHandler.Calculate</see>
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
				TElOfficeBinarySignedEntry Self = this;
				Self.SetDigestValue(value);
			}
		}

		/// <summary>
		/// Returns the signed entry path.
		/// </summary>
		/// <remarks>
		/// The <see cref="SBOffice.TElOfficeBinaryCustomSignatureHandler.Package SBOffice.TElOfficeBinaryCustomSignatureHandler.Package">SBOffice.TElOfficeBinaryCustomSignatureHandler.Package</see>
		/// object to find the signed part.
		/// </remarks>
		public string Path
		{
			get
			{
				return FPath;
			}
		}

		/// <summary>
		/// Returns the signed entry's content type.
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
		/// Returns the signed entry validation status.
		/// </summary>
		public TSBOfficeBinaryEntryValidationStatus ValidationStatus
		{
			get
			{
				return FValidationStatus;
			}
		}
	}
	#endif
}
