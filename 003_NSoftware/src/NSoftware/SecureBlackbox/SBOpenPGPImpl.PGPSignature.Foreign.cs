#region Using

using System;

#endregion

// Moved from SBOpenPGPImpl.Repeat.cs (class text unchanged): the glue-side PGP signature object ("PGPSignature" 518, the item of
// the glue list sbx200er), declared under the public wrapper's name. It stands in its own namespace so that it builds beside the
// wrapper; the glue names it sbx200ii (see GlobalUsings.SSHKeyUtilsLists.cs).
namespace nsoftware.SecureBlackbox.GlueObjects
{
	[sbx200jd("PGPSignature", 518, "")]
	public partial class PGPSignature : sbx200hl
	{
		protected internal int signatureClass;
		protected internal string signerKeyID;
		protected internal int version;
		protected internal string hashAlgorithm;
		protected internal bool legacyFormat;
		protected internal bool strictlyValid;
		protected internal string creationTime;
		protected internal int keyExpirationTime;
		protected internal int expirationTime;
		protected internal bool exportable;
		protected internal bool revocable;
		protected internal int trustLevel;
		protected internal int trustAmount;
		protected internal int regularExpressionCount;
		protected internal bool primaryUserID;
		protected internal string policyURL;
		protected internal string signerUserID;
		protected internal string reasonForRevocation;
		protected internal int certificationType;
		protected internal bool revocation;
		protected internal bool textSignature;
		protected internal bool validated;
		protected internal int validity;
		
		/// <summary>
		/// Copies through the public properties. Validity is copied here, but Assign never sets it,
		/// so it stays 0 unless another copy brought it in.
		/// </summary>
		public override void  j(sbx200hl source)
		{
			if (!(source is PGPSignature))
			{
				sbx200jo.c();
			}
			signatureClass = ((PGPSignature) source).SignatureClass;
			signerKeyID = ((PGPSignature) source).SignerKeyID;
			version = ((PGPSignature) source).Version;
			hashAlgorithm = ((PGPSignature) source).HashAlgorithm;
			legacyFormat = ((PGPSignature) source).LegacyFormat;
			strictlyValid = ((PGPSignature) source).StrictlyValid;
			creationTime = ((PGPSignature) source).CreationTime;
			keyExpirationTime = ((PGPSignature) source).KeyExpirationTime;
			expirationTime = ((PGPSignature) source).ExpirationTime;
			exportable = ((PGPSignature) source).Exportable;
			revocable = ((PGPSignature) source).Revocable;
			trustLevel = ((PGPSignature) source).TrustLevel;
			trustAmount = ((PGPSignature) source).TrustAmount;
			regularExpressionCount = ((PGPSignature) source).RegularExpressionCount;
			primaryUserID = ((PGPSignature) source).PrimaryUserID;
			policyURL = ((PGPSignature) source).PolicyURL;
			signerUserID = ((PGPSignature) source).SignerUserID;
			reasonForRevocation = ((PGPSignature) source).ReasonForRevocation;
			certificationType = ((PGPSignature) source).CertificationType;
			revocation = ((PGPSignature) source).Revocation;
			textSignature = ((PGPSignature) source).TextSignature;
			validated = ((PGPSignature) source).Validated;
			validity = ((PGPSignature) source).Validity;
		}
		
		public override sbx200hl i()
		{
			sbx200hl result = new PGPSignature();
			return result;
		}
		
		/// <summary>
		/// A null signature leaves every field as it was.
		/// </summary>
		public void  Assign(SBPGPKeys.TElPGPSignature signature)
		{
			if (signature != null)
			{
				signatureClass = sbx200qx.e(signature.SignatureClass);
				// The key ID is converted to a string form here, so SignerKeyID is text rather
				// than raw bytes.
				signerKeyID = SBPGPUtils.__Global.KeyID2Str(signature.SignerKeyID(), true);
				version = signature.Version;
				hashAlgorithm = sbx200qx.k(signature.HashAlgorithm);
				legacyFormat = signature.UseOldPackets;
				strictlyValid = signature.StrictlyValid;
				// Creation time is kept as the string from sbx200jo.d, not as a DateTime.
				creationTime = sbx200jo.d(signature.CreationTime);
				keyExpirationTime = signature.KeyExpirationTime;
				expirationTime = signature.ExpirationTime;
				exportable = signature.Exportable;
				revocable = signature.Revocable;
				trustLevel = signature.TrustLevel;
				trustAmount = signature.TrustAmount;
				regularExpressionCount = signature.RegularExpressionCount;
				primaryUserID = signature.PrimaryUserID;
				policyURL = signature.PolicyURL;
				signerUserID = signature.SignerUserID;
				reasonForRevocation = signature.ReasonForRevocation;
				certificationType = sbx200qx.b(signature.CertificationType);
				revocation = signature.Revocation;
				textSignature = signature.IsTextSignature;
				validated = signature.Validated;
			}
		}
		/// <summary>
		///  PGP signature class 
		/// </summary>
		public int GetSignatureClass()
		{
            return signatureClass;
		}
		/// <summary>
		///  Key ID that was used to create the signature 
		/// </summary>
		public string GetSignerKeyID()
		{
            return signerKeyID;
		}
		/// <summary>
		///  Format version of the signature 
		/// </summary>
		public int GetVersion()
		{
            return version;
		}
		/// <summary>
		///  Hash algorithm used to create the signature 
		/// </summary>
		public string GetHashAlgorithm()
		{
            return hashAlgorithm;
		}
		/// <summary>
		///  Indicates whether the signature is in the new or legacy format 
		/// </summary>
		public bool GetLegacyFormat()
		{
            return legacyFormat;
		}
		/// <summary>
		///  Indicates whether the legacy signature could be interpreted as valid RFC 4880 signature 
		/// </summary>
		public bool GetStrictlyValid()
		{
            return strictlyValid;
		}
		/// <summary>
		///  Signature's creation time 
		/// </summary>
		public string GetCreationTime()
		{
            return creationTime;
		}
		/// <summary>
		///  Expiration time for the key ID 
		/// </summary>
		public int GetKeyExpirationTime()
		{
            return keyExpirationTime;
		}
		/// <summary>
		///  Signature expiration time 
		/// </summary>
		public int GetExpirationTime()
		{
            return expirationTime;
		}
		/// <summary>
		///  Whether the signature is exportable 
		/// </summary>
		public bool GetExportable()
		{
            return exportable;
		}
		/// <summary>
		///  Whether the signature is revocable 
		/// </summary>
		public bool GetRevocable()
		{
            return revocable;
		}
		/// <summary>
		///  Signature's trust level 
		/// </summary>
		public int GetTrustLevel()
		{
            return trustLevel;
		}
		/// <summary>
		///  Amount of trust for the signature 
		/// </summary>
		public int GetTrustAmount()
		{
            return trustAmount;
		}
		/// <summary>
		///  Count of regular expressions in the signature 
		/// </summary>
		public int GetRegularExpressionCount()
		{
            return regularExpressionCount;
		}
		/// <summary>
		///  Indicates whether the key is a primary one 
		/// </summary>
		public bool GetPrimaryUserID()
		{
            return primaryUserID;
		}
		/// <summary>
		///   URL for a policy the key conforms to
		/// </summary>
		public string GetPolicyURL()
		{
			string result = policyURL;
			return result;
		}
		/// <summary>
		///  User ID the key belongs to 
		/// </summary>
		public string GetSignerUserID()
		{
			string result = signerUserID;
			return result;
		}
		/// <summary>
		///  Reason for key revocation 
		/// </summary>
		public string GetReasonForRevocation()
		{
			string result = reasonForRevocation;
			return result;
		}
		/// <summary>
		///  Type of the key certification in the signature 
		/// </summary>
		public int GetCertificationType()
		{
			return certificationType;
		}
		/// <summary>
		///  Indicates whether this signature is a revocation 
		/// </summary>
		public bool GetRevocation()
		{
			bool result = revocation;
			return result;
		}
		/// <summary>
		///  Indicates whether this signature is a text one 
		/// </summary>
		public bool GetTextSignature()
		{
			bool result = textSignature;
			return result;
		}
		/// <summary>
		///  Indicates whether this key has been validated 
		/// </summary>
		public bool GetValidated()
		{
			bool result = validated;
			return result;
		}
		/// <summary>
		///  Signature validity 
		/// </summary>
		
		public int GetValidity()
		{
			return validity;
		}
		
		public PGPSignature()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		[sbx200jl("PGPSignatureClass")]
		public int SignatureClass
		{
			get
			{
				return GetSignatureClass();
			}
			
		}
		public string SignerKeyID
		{
			get
			{
				return GetSignerKeyID();
			}
			
		}
		public int Version
		{
			get
			{
				return GetVersion();
			}
			
		}
		public string HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
			
		}
		public bool LegacyFormat
		{
			get
			{
				return GetLegacyFormat();
			}
			
		}
		public bool StrictlyValid
		{
			get
			{
				return GetStrictlyValid();
			}
			
		}
		public string CreationTime
		{
			get
			{
				return GetCreationTime();
			}
			
		}
		public int KeyExpirationTime
		{
			get
			{
				return GetKeyExpirationTime();
			}
			
		}
		public int ExpirationTime
		{
			get
			{
				return GetExpirationTime();
			}
			
		}
		public bool Exportable
		{
			get
			{
				return GetExportable();
			}
			
		}
		public bool Revocable
		{
			get
			{
				return GetRevocable();
			}
			
		}
		public int TrustLevel
		{
			get
			{
				return GetTrustLevel();
			}
			
		}
		public int TrustAmount
		{
			get
			{
				return GetTrustAmount();
			}
			
		}
		public int RegularExpressionCount
		{
			get
			{
				return GetRegularExpressionCount();
			}
			
		}
		public bool PrimaryUserID
		{
			get
			{
				return GetPrimaryUserID();
			}
			
		}
		/// <summary>
		///   URL for a policy the key conforms to
		/// </summary>
		public string PolicyURL
		{
			get
			{
				return GetPolicyURL();
			}
			
		}
		/// <summary>
		///  User ID the key belongs to 
		/// </summary>
		public string SignerUserID
		{
			get
			{
				return GetSignerUserID();
			}
			
		}
		/// <summary>
		///  Reason for key revocation 
		/// </summary>
		public string ReasonForRevocation
		{
			get
			{
				return GetReasonForRevocation();
			}
			
		}
		/// <summary>
		///  Type of the key certification in the signature 
		/// </summary>
		
		[sbx200jl("PGPCertificationType")]
		public int CertificationType
		{
			get
			{
				return GetCertificationType();
			}
			
		}
		/// <summary>
		///  Indicates whether this signature is a revocation 
		/// </summary>
		public bool Revocation
		{
			get
			{
				return GetRevocation();
			}
			
		}
		/// <summary>
		///  Indicates whether this signature is a text one 
		/// </summary>
		public bool TextSignature
		{
			get
			{
				return GetTextSignature();
			}
			
		}
		/// <summary>
		///  Indicates whether this key has been validated 
		/// </summary>
		public bool Validated
		{
			get
			{
				return GetValidated();
			}
			
		}
		/// <summary>
		///  Signature validity 
		/// </summary>
		
		[sbx200jl("PGPSignatureValidity")]
		public int Validity
		{
			get
			{
				return GetValidity();
			}
			
		}
	}
}
