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
	/// The class implements an Open Office signed entry.
	/// </summary>
	/// <remarks>
	/// The class provides access to signed entry info, such as its path. Use this instance to alter signature
	/// verification results by changing this object specificly.
	/// </remarks>
	#if !(MONO || NETCOMPACT || COMPACT_FRAMEWORK || SBX_EMBEDDED || LIGHT)

	public class TElOpenOfficeSignedEntry : TSBDisposableBase
	{
		protected internal SBOffice.TElOpenOfficeCustomSignatureHandler FHandler;
		protected internal TElXMLReference FReference;

		protected internal string FPath;
		protected internal byte[] FDigestValue;
		protected internal short FDigestMethod;
		protected internal TSBOpenOfficeEntryValidationStatus FValidationStatus;

		protected internal TElXMLReference CreateReference()
		{
			TElXMLReference Result = new TElXMLReference();
			Result.URI = SBOfficeXMLCore.__Global.GetRelativePartURI(SBOfficeXMLCore.__Global.NormalizePartURI(FPath), "/");
			Result.DigestMethod = FDigestMethod;
			Result.DigestValue = FDigestValue;
			return Result;
		}

		protected internal void LoadFromReference(TElXMLReference Ref, string APath)
		{
			FReference = Ref;
			FPath = APath;
			FDigestMethod = Ref.DigestMethod;
			FDigestValue = Ref.DigestValue;
		}
		
		protected internal void CalculateDigest(TElXMLReference Ref)
		{
			TElOpenOfficeSignedEntry Self = this;
			Stream Source;
			if(FHandler == null)
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");
            Source = FHandler.Package.GetStream(SBOfficeXMLCore.__Global.ConvertPartURIToIRI(Self.Path), true);
			if(Source == null)
				throw new EElOfficeSecurityError(733489, "Package entry not found ({0})", Self.Path);
            Ref.URIStream = Source;
			try
			{
				Ref.UpdateDigestValue(FHandler.CryptoProviderManager, (TElCustomCryptoProvider)null);
				FDigestValue = Ref.DigestValue;
			}
			finally
			{
				Ref.URIStream = null;
				FHandler.Package.CloseStream(Source);
			}
		}

		protected internal TSBOpenOfficeEntryValidationStatus Validate()
		{
			TElOpenOfficeSignedEntry Self = this;
			Stream Source;
			if(FHandler == null)
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");
			Source = FHandler.Package.GetStream(SBOfficeXMLCore.__Global.ConvertPartURIToIRI(Self.Path), true);
			if(Source == null)
			{
				FValidationStatus = TSBOpenOfficeEntryValidationStatus.EntryIsMissing;
				return FValidationStatus;
			}

			FReference.URIStream = Source;
			try
			{
				FReference.UpdateDigestValue(FHandler.CryptoProviderManager, (TElCustomCryptoProvider)null);
				if(SBUtils.__Global.CompareMem(FDigestValue, FReference.DigestValue))
					FValidationStatus = TSBOpenOfficeEntryValidationStatus.Valid;
				else
					FValidationStatus = TSBOpenOfficeEntryValidationStatus.InvalidDigest;
			}
			finally
			{
				FReference.URIStream = null;
				FHandler.Package.CloseStream(Source);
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
		
		public TElOpenOfficeSignedEntry(SBOffice.TElOpenOfficeCustomSignatureHandler Handler) : base()
		{
			FHandler = Handler;
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FPath = "";
			FReference = null;
			FValidationStatus = TSBOpenOfficeEntryValidationStatus.Unknown;
		}

		public TElOpenOfficeSignedEntry(SBOffice.TElOpenOfficeCustomSignatureHandler Handler, string APath) : base()
		{
			FHandler = Handler;
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FPath = APath;
			FReference = null;
			FValidationStatus = TSBOpenOfficeEntryValidationStatus.Unknown;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			SBUtils.__Global.ReleaseString(ref FPath);
			FHandler = null;
			FReference = null;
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
				TElOpenOfficeSignedEntry Self = this;
				Self.SetDigestMethod(value);
			}
		}

		/// <summary>
		/// Gets/sets the digest value for this signed part.
		/// </summary>
		/// <remarks>
		/// The signed entry digest value is an augmented value of hashing the signed entry content. It is calculated in the
		/// <see cref="SBOffice.TElOpenOfficeCustomSignatureHandler.Calculate SBOffice.TElOpenOfficeCustomSignatureHandler.Calculate">SBOffice.TElOpenOfficeCustomSignatureHandler.Calculate</see>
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
				TElOpenOfficeSignedEntry Self = this;
				Self.SetDigestValue(value);
			}
		}

		/// <summary>
		/// Returns the signed entry path.
		/// </summary>
		/// <remarks>
		/// The <see cref="SBOffice.TElOpenOfficeCustomSignatureHandler.Package SBOffice.TElOpenOfficeCustomSignatureHandler.Package">SBOffice.TElOpenOfficeCustomSignatureHandler.Package</see>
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
		/// Returns the signed entry validation status.
		/// </summary>
		public TSBOpenOfficeEntryValidationStatus ValidationStatus
		{
			get
			{
				return FValidationStatus;
			}
		}
	}
	#endif
}
