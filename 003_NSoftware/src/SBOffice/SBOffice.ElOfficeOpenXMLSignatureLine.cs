using SBArrayUtils;
namespace SBOffice
{
	using System;
	using System.IO;
	/*Begin region "Public interface"*/
	using SBOfficeCommon;
	using SBOfficePackage;
	using SBOfficeXMLCore;
	using SBStrUtils;
	using SBUtils;
	
	public class TElOfficeOpenXMLSignatureLine : TElOfficeOpenXMLSignatureView
	{
		internal string FAdditionalSignatureInfo;
		internal string FID;
		internal string FImageDataID;
		internal string FSignatureProviderId;
		internal string FSignatureProviderUrl;
		internal string FSigningInstructions;
		internal string FSuggestedSigner;
		internal string FSuggestedSigner2;
		internal string FSuggestedSignerEmail;
		internal bool FAllowComments;
		internal bool FShowSignDate;
		
		/// <summary>
		/// Returns an empty array, not null, whenever the image cannot be found: no image ID, a
		/// package that is not an OpenXML document, no main part, a missing, external or empty
		/// relationship target, or a missing target part.
		/// </summary>
		internal byte[] GetImageData() /*throws Exception*/
		{
			byte[] Result = default(byte[]);
			Stream PartStream;
			TElOfficeOpenXMLDocument OpenXMLDocument;
			SBOfficePackage.TElOfficePackagePart OfficeDocumentPart;
			TElOfficeOpenXMLRelationship Relationship;
			
			SBUtils.__Global.SetLength(ref Result, 0);
			
			if (String.IsNullOrEmpty(this.FImageDataID))
			{
				return Result;
			}
			if (!(this.FPackage is TElOfficeOpenXMLDocument))
			{
				return Result;
			}
			OpenXMLDocument = this.FPackage as TElOfficeOpenXMLDocument;
			OfficeDocumentPart = OpenXMLDocument.OfficeDocumentPart;
			if (OfficeDocumentPart == null)
			{
				return Result;
			}
			// The image ID is a relationship ID on the main document part, so it is resolved
			// through that part's relationships.
			Relationship = OfficeDocumentPart.Relationships.GetRelationshipById(this.FImageDataID);
			if ((Relationship == null) || (Relationship.TargetMode != TElOfficeOpenXMLRelationshipTargetMode.Internal) || String.IsNullOrEmpty(Relationship.Target))
			{
				return Result;
			}
			// Relationship targets are relative to the source part's folder; for example, target
			// "media/image1.emf" from "/word/document.xml" resolves to "/word/media/image1.emf".
			OfficeDocumentPart = OpenXMLDocument.Package.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(OfficeDocumentPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relationship.Target)));
			if (OfficeDocumentPart == null)
			{
				return Result;
			}
			PartStream = OfficeDocumentPart.GetStream();
			try
			{
				// The stream is rewound because the part stream may be shared and left at any
				// position; a short read throws instead of returning partial data.
				PartStream.Position = 0;
				SBUtils.__Global.SetLength(ref Result, (int)(PartStream.Length));
				if (PartStream.Read(Result, 0, (null == Result) ? 0 : ((System.Array)Result).Length) != ((null == Result) ? 0 : ((System.Array)Result).Length))
				{
					throw new SBOfficeCommon.EElOfficeReadError(733232, "Failed to read data");
				}
			}
			finally
			{
				// Paired with GetStream above so the part stream is closed even when the read
				// throws.
				OfficeDocumentPart.CloseStream();
			}
			return Result;
		}
		
		public TElOfficeOpenXMLSignatureLine(TElOfficeOpenXMLPackage APackage) : base(APackage)
		{
			SBUtils.__Global.SetLength(ref this.FAdditionalSignatureInfo, 0);
			SBUtils.__Global.SetLength(ref this.FID, 0);
			SBUtils.__Global.SetLength(ref this.FImageDataID, 0);
			SBUtils.__Global.SetLength(ref this.FSignatureProviderId, 0);
			SBUtils.__Global.SetLength(ref this.FSignatureProviderUrl, 0);
			SBUtils.__Global.SetLength(ref this.FSigningInstructions, 0);
			SBUtils.__Global.SetLength(ref this.FSuggestedSigner, 0);
			SBUtils.__Global.SetLength(ref this.FSuggestedSigner2, 0);
			SBUtils.__Global.SetLength(ref this.FSuggestedSignerEmail, 0);
			// A new line shows the sign date and disallows comments until fields are filled in by
			// the owning package.
			this.FShowSignDate = true;
			this.FAllowComments = false;
		}
		
		/// <summary>
		///         Destructor.
		///         </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref this.FAdditionalSignatureInfo);
			SBUtils.__Global.ReleaseString(ref this.FID);
			SBUtils.__Global.ReleaseString(ref this.FImageDataID);
			SBUtils.__Global.ReleaseString(ref this.FSignatureProviderId);
			SBUtils.__Global.ReleaseString(ref this.FSignatureProviderUrl);
			SBUtils.__Global.ReleaseString(ref this.FSigningInstructions);
			SBUtils.__Global.ReleaseString(ref this.FSuggestedSigner);
			SBUtils.__Global.ReleaseString(ref this.FSuggestedSigner2);
			SBUtils.__Global.ReleaseString(ref this.FSuggestedSignerEmail);
			base.Destroy();
		}

		/// <summary>
		///         Additional caption beneath the signature line.
		///         </summary>
		public string AdditionalSignatureInfo
		{ 
			get
			{
				return this.FAdditionalSignatureInfo;
			}

		}

		/// <summary>
		///         Whether the signer is allowed to add a comment in the sign dialog box.
		///         </summary>
		public bool AllowComments
		{ 
			get
			{
				return this.FAllowComments;
			}

		}

		/// <summary>
		///         An identifier for the signature line.
		///         </summary>
		public string ID
		{ 
			get
			{
				return this.FID;
			}

		}

		/// <summary>
		///         An image to display for the signature.
		///         </summary>
		public byte[] ImageData
		{ 
			get
			{
				TElOfficeOpenXMLSignatureLine
				_ = this;
				return _.GetImageData();
			}

		}

		/// <summary>
		///         ID of the application that generates the signature.
		///         </summary>
		public string SignatureProviderId
		{ 
			get
			{
				return this.FSignatureProviderId;
			}

		}

		/// <summary>
		///         URL from where the application can be obtained.
		///         </summary>
		public string SignatureProviderUrl
		{ 
			get
			{
				return this.FSignatureProviderUrl;
			}

		}

		/// <summary>
		///         Whether to show the signing date in the signature line.
		///         </summary>
		public bool ShowSignDate
		{ 
			get
			{
				return this.FShowSignDate;
			}

		}

		/// <summary>
		///         Instructions for the person who will add the digital signature.
		///         </summary>
		public string SigningInstructions
		{ 
			get
			{
				return this.FSigningInstructions;
			}

		}

		/// <summary>
		///         Name of the person who is supposed to sign.
		///         </summary>
		public string SuggestedSigner
		{ 
			get
			{
				return this.FSuggestedSigner;
			}

		}

		/// <summary>
		///         Title of the person who is supposed to sign.
		///         </summary>
		public string SuggestedSigner2
		{ 
			get
			{
				return this.FSuggestedSigner2;
			}

		}

		/// <summary>
		///         Email address of the person who is supposed to sign.
		///         </summary>
		public string SuggestedSignerEmail
		{ 
			get
			{
				return this.FSuggestedSignerEmail;
			}

		}
	}
	/*End region "Public Interface"*/
}
