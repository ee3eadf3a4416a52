#region Using

using System;

#endregion

// Moved from SBOpenPGPImpl.Repeat.cs (class text unchanged): the glue-side Office signed part object ("OfficeSignedPart" 4354,
// the item of the glue list sbx200dz), declared under the public wrapper's name. It stands in its own namespace so that it
// builds beside the wrapper; the glue names it sbx200ig (see GlobalUsings.DocumentComponents.cs).
namespace nsoftware.SecureBlackbox.GlueObjects
{
	[sbx200jd("OfficeSignedPart", 4354, "")]
	public partial class OfficeSignedPart : sbx200hl
	{
		/// <summary>
		/// Each Assign overload starts from Reset, so fields the source type lacks keep their
		/// defaults: binary entries leave canonicalization and the relationship flag unset,
		/// OpenOffice entries also leave the content type empty.
		/// </summary>
		public virtual void  Assign(SBOfficeSecurity.TElOfficeOpenXMLSignedPart part)
		{
			Reset();
			canonicalizationMethod = (short) part.CanonicalizationMethod;
			digestMethod = (short) part.DigestMethod;
			digestValue = SBUtils.__Global.CloneArray(part.DigestValue);
			path = part.URI;
			contentType = part.ContentType;
			isRelationshipPart = part.IsRelationshipPart;
		}
		
		public virtual void  Assign(SBOfficeSecurity.TElOfficeBinarySignedEntry entry)
		{
			Reset();
			digestMethod = (short) entry.DigestMethod;
			digestValue = SBUtils.__Global.CloneArray(entry.DigestValue);
			path = entry.Path;
			contentType = entry.ContentType;
		}
		
		public virtual void  Assign(SBOfficeSecurity.TElOpenOfficeSignedEntry entry)
		{
			Reset();
			digestMethod = (short) entry.DigestMethod;
			digestValue = SBUtils.__Global.CloneArray(entry.DigestValue);
			path = entry.Path;
		}
		
		/// <summary>
		/// Defaults are canonicalization 0, digest method 3 and validity 1; signatureIndex is never
		/// set by the Assign overloads.
		/// </summary>
		public virtual void  Reset()
		{
			signatureIndex = 0;
			canonicalizationMethod = 0;
			digestMethod = 3;
			digestValue = SBUtils.__Global.EmptyArray();
			path = "";
			contentType = "";
			isRelationshipPart = false;
			signatureValidity = 1;
		}
		
		public int signatureIndex;
		
		public short canonicalizationMethod;
		
		public short digestMethod;
		
		public byte[] digestValue;
		
		public string path;
		
		public string contentType;
		
		public bool isRelationshipPart;
		
		public int signatureValidity;
		
		public override sbx200hl i()
		{
			sbx200hl result = new OfficeSignedPart();
			return result;
		}
		
		/// <summary>
		/// Unlike MailAttachment, there is no null check here, and the digest array is shared with
		/// the source rather than cloned as the Assign overloads do.
		/// </summary>
		public override void  j(sbx200hl source)
		{
			if (!(source is OfficeSignedPart))
			{
				sbx200jo.c();
			}
			signatureIndex = ((OfficeSignedPart) source).signatureIndex;
			canonicalizationMethod = ((OfficeSignedPart) source).canonicalizationMethod;
			digestMethod = ((OfficeSignedPart) source).digestMethod;
			digestValue = ((OfficeSignedPart) source).digestValue;
			path = ((OfficeSignedPart) source).path;
			contentType = ((OfficeSignedPart) source).contentType;
			isRelationshipPart = ((OfficeSignedPart) source).isRelationshipPart;
			signatureValidity = ((OfficeSignedPart) source).signatureValidity;
		}
		
		public int GetSignatureIndex()
		{
			int result = signatureIndex;
			return result;
		}
		
		public int GetCanonicalizationMethod()
		{
			int result;
			// Stored values 0 to 7 are returned unchanged; any other value reports 0.
			switch (canonicalizationMethod)
			{
				case 0:
					result = 0;
					break;
				
				case 1:
					result = 1;
					break;
				
				case 2:
					result = 2;
					break;
				
				case 3:
					result = 3;
					break;
				
				case 4:
					result = 4;
					break;
				
				case 5:
					result = 5;
					break;
				
				case 6:
					result = 6;
					break;
				
				case 7:
					result = 7;
					break;
				
				default:
					result = 0;
					break;
			}
			return result;
		}
		/// <summary>
		/// The hash algorithm used in the course of signature calculation.
		/// </summary>
		public string GetHashAlgorithm()
		{
			string result = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(digestMethod));
			return result;
		}
		/// <summary>
		/// The hash that was calculated for the signed part.
		/// </summary>
		public byte[] GetDigestValue()
		{
			byte[] result = digestValue;
			return result;
		}
		/// <summary> The path of the signed part.</summary>
		public string GetPath()
		{
			string result = path;
			return result;
		}
		/// <summary>
		/// The content type of the signed part.
		/// </summary>
		public string GetContentType()
		{
			string result = contentType;
			return result;
		}
		/// <summary>
		/// Indicates whether the signed part is a relationship part.
		/// </summary>
		public bool GetIsRelationshipPart()
		{
			bool result = isRelationshipPart;
			return result;
		}
		/// <summary>
		/// The validation result of the signature being current.
		/// </summary>
		public int GetSignatureValidationResult()
		{
			int result = signatureValidity;
			return result;
		}
		
		public OfficeSignedPart()
		{
			Reset();
		}
		
		public override void  cj()
		{
			base.cj();
		}
		public int SignatureIndex
		{
			get
			{
				return GetSignatureIndex();
			}
			
		}
		
		/// <summary>
		///  Canonicalization method used for this signature. 
		/// </summary>
		[sbx200jl("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod
		{
			get
			{
				return GetCanonicalizationMethod();
			}
			
		}
		
		/// <summary>
		///  The hash algorithm used to validate the signature. 
		/// </summary>
		public string HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			
		}
		/// <summary>
		/// The hash that was calculated for the signed part.
		/// </summary>
		public byte[] DigestValue
		{
			get
			{
				return GetDigestValue();
			}
			
		}
		/// <summary> The path of the signed part.</summary>
		public string Path
		{
			get
			{
				return GetPath();
			}
			
		}
		/// <summary>
		/// The content type of the signed part.
		/// </summary>
		public string ContentType
		{
			get
			{
				return GetContentType();
			}
			
		}
		/// <summary>
		/// Indicates whether the signed part is a relationship part.
		/// </summary>
		public bool IsRelationshipPart
		{
			get
			{
				return GetIsRelationshipPart();
			}
			
		}
		/// <summary>
		/// The validation result of the signature being current.
		/// </summary>
		
		[sbx200jl("SignatureValidity")]
		public int SignatureValidationResult
		{
			get
			{
				return GetSignatureValidationResult();
			}
			
		}
	}
}
