#region Using

using System;

#endregion

// Moved from SBOpenPGPImpl.cs (text unchanged): glue-side objects and lists declared under the names of the public
// wrappers MailAttachment, OfficeSignedPart, PDFPermissionsList, PGPSignature, SAMLArtifactList, SAMLAssertionIDRequestList,
// SAMLAuthnQueryList and SAMLAuthnRequestList, which the components construct from their own files.
// (OfficeSignedPart and PDFPermissionsList moved on into SBOpenPGPImpl.OfficeSignedPart.Foreign.cs / .PDFPermissionsList.Foreign.cs,
// where they build as the glue's sbx200ig / sbx200ih.)
namespace nsoftware.SecureBlackbox
{
	public class MailAttachment : sbx200hl
	{
		protected internal string contentSubtype;
		protected internal string contentType;
		protected internal System.DateTime creationDate;
		protected internal byte[] data;
		protected internal string description;
		protected internal string filename;
		protected internal string id;
		protected internal bool flag;
		protected internal System.DateTime modificationDate;
		protected internal System.DateTime readDate;
		protected internal long size;
		
		
		protected internal void  Reset()
		{
			contentSubtype = sbx200jo.i();
			contentType = sbx200jo.i();
			creationDate = sbx200jo.g();
			data = sbx200jo.h();
			description = sbx200jo.i();
			filename = sbx200jo.i();
			id = sbx200jo.i();
			flag = false;
			modificationDate = sbx200jo.g();
			readDate = sbx200jo.g();
			// A size of -1 marks an attachment whose size has not been set.
			size = - 1;
		}
		
		
		/// <summary>
		/// The file data array is kept as given, while SetData passes its value through sbx200jo.a
		/// first.
		/// </summary>
		protected internal void  SetFileData(string fileName, byte[] fileData)
		{
			filename = sbx200jo.k(fileName);
			data = fileData;
			// Size follows the new data length and is 0 for null data. Reset uses -1 instead, so
			// -1 means the size was never set.
			size = (data != null) ? data.Length : 0;
		}
		
		public override void  j(sbx200hl source)
		{
			// A null source clears this attachment back to its reset state instead of failing.
			if (source == null)
			{
				Reset();
				return ;
			}
			// A source of another type goes to sbx200jo.c() before the casts below.
			if (!(source is MailAttachment))
			{
				sbx200jo.c();
			}
			contentSubtype = ((MailAttachment) source).contentSubtype;
			contentType = ((MailAttachment) source).contentType;
			creationDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).creationDate);
			data = sbx200jo.a(((MailAttachment) source).data);
			description = ((MailAttachment) source).description;
			filename = ((MailAttachment) source).filename;
			id = ((MailAttachment) source).id;
			flag = ((MailAttachment) source).flag;
			modificationDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).modificationDate);
			readDate = SBUtils.__Global.DateTimeClone(((MailAttachment) source).readDate);
			size = ((MailAttachment) source).size;
		}
		
		public override sbx200hl i()
		{
			sbx200hl result = new MailAttachment();
			return result;
		}
		
		public MailAttachment()
		{
			Reset();
		}
		
		/// <summary>
		/// Sets only the flag; every other field keeps its reset value.
		/// </summary>
		public MailAttachment(bool value)
		{
			Reset();
			flag = value;
		}
		
		/// <summary>
		/// The string goes through SetContentType, so "type/subtype" fills both fields.
		/// </summary>
		public MailAttachment(string value)
		{
			Reset();
			SetContentType(value);
		}
		
		/// <summary>
		/// Fields are reset before the base cj() runs.
		/// </summary>
		public override void  cj()
		{
			Reset();
			base.cj();
		}
		
		public bool GetFlag()
		{
			bool result = flag;
			return result;
		}
		
		public string GetContentSubtype()
		{
			string result = contentSubtype;
			return result;
		}
		
		public string GetContentType()
		{
			string result = contentType;
			return result;
		}
		
		public string GetCreationDate()
		{
			string result = sbx200jo.d(creationDate);
			return result;
		}
		
		public byte[] GetData()
		{
			byte[] result = data;
			return result;
		}
		
		public string GetDescription()
		{
			string result = description;
			return result;
		}
		
		public string GetFilename()
		{
			string result = filename;
			return result;
		}
		
		public string GetID()
		{
			string result = id;
			return result;
		}
		
		public string GetModificationDate()
		{
			string result = sbx200jo.d(modificationDate);
			return result;
		}
		
		public string GetReadDate()
		{
			string result = sbx200jo.d(readDate);
			return result;
		}
		
		public long GetSize()
		{
			long result = size;
			return result;
		}
		
		
		public void  SetContentSubtype(string value)
		{
			contentSubtype = value;
		}
		
		public void  SetContentType(string value)
		{
			// A value like "text/plain" splits into type "text" and subtype "plain". Anything that
			// does not split into exactly two parts, such as "a/b/c" or a bare "text", is stored
			// whole as the type and leaves the subtype as it was.
			string[] parts = SBStrUtils.__Global.StringSplit(value, '/');
			if ((parts != null ? parts.Length : 0) == 2)
			{
				contentType = parts[0];
				contentSubtype = parts[1];
			}
			else
			{
				contentType = value;
			}
		}
		
		public void  SetCreationDate(string value)
		{
			creationDate = sbx200jo.w(value);
		}
		
		public void  SetData(byte[] value)
		{
			data = sbx200jo.a(value);
		}
		
		public void  SetDescription(string value)
		{
			description = value;
		}
		
		public void  SetFilename(string value)
		{
			filename = value;
		}
		
		public void  SetID(string value)
		{
			id = value;
		}
		
		public void  SetModificationDate(string value)
		{
			modificationDate = sbx200jo.w(value);
		}
		
		public void  SetReadDate(string value)
		{
			readDate = sbx200jo.w(value);
		}
		
		public void  SetSize(long value)
		{
			size = value;
		}
		
		public string ContentSubtype
		{
			get
			{
				return GetContentSubtype();
			}
			
			set
			{
				SetContentSubtype(value);
			}
			
		}
		public string ContentType
		{
			get
			{
				return GetContentType();
			}
			
			set
			{
				SetContentType(value);
			}
			
		}
		public string CreationDate
		{
			get
			{
				return GetCreationDate();
			}
			
			set
			{
				SetCreationDate(value);
			}
			
		}
		/// <summary>
		/// Returns the stored date as is, while CreationDate returns it formatted as a string by
		/// sbx200jo.d.
		/// </summary>
		public System.DateTime CreationDateTime
		{
			get
			{
				System.DateTime dt = creationDate;
				return dt;
			}
			
		}
		public byte[] Data
		{
			get
			{
				return GetData();
			}
			
			set
			{
				SetData(value);
			}
			
		}
		public string Description
		{
			get
			{
				return GetDescription();
			}
			
			set
			{
				SetDescription(value);
			}
			
		}
		public string Filename
		{
			get
			{
				return GetFilename();
			}
			
			set
			{
				SetFilename(value);
			}
			
		}
		public string ID
		{
			get
			{
				return GetID();
			}
			
			set
			{
				SetID(value);
			}
			
		}
		public string ModificationDate
		{
			get
			{
				return GetModificationDate();
			}
			
			set
			{
				SetModificationDate(value);
			}
			
		}
		public System.DateTime ModificationDateTime
		{
			get
			{
				System.DateTime dt = modificationDate;
				return dt;
			}
			
		}
		public string ReadDate
		{
			get
			{
				return GetReadDate();
			}
			
			set
			{
				SetReadDate(value);
			}
			
		}
		public System.DateTime ReadDateTime
		{
			get
			{
				System.DateTime dt = readDate;
				return dt;
			}
			
		}
		public long Size
		{
			get
			{
				return GetSize();
			}
			
			set
			{
				SetSize(value);
			}
			
		}
	}
	
	
	[sbx200jd("PGPSignature", 518, "")]
	public class PGPSignature : sbx200hl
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
	
	public class SAMLArtifactList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLArtifactList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fb();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fb, so the list is expected to hold only items made by b().
		/// </summary>
		public sbx200fb GetItem(int index)
		{
			sbx200fb item = (sbx200fb) j(index);
			return item;
		}

        public SAMLArtifactList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLArtifactList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLArtifacts")]
		public sbx200fb this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAssertionIDRequestList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAssertionIDRequestList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fc();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fc, the type b() creates.
		/// </summary>
		public sbx200fc GetItem(int index)
		{
			sbx200fc item = (sbx200fc) j(index);
			return item;
		}

        public SAMLAssertionIDRequestList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAssertionIDRequestList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAssertionIDRequests")]
		public sbx200fc this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAuthnQueryList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAuthnQueryList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200fe();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200fe, the type b() creates.
		/// </summary>
		public sbx200fe GetItem(int index)
		{
			sbx200fe item = (sbx200fe) j(index);
			return item;
		}

        public SAMLAuthnQueryList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAuthnQueryList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAuthnQueries")]
		public sbx200fe this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
	
	public class SAMLAuthnRequestList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new SAMLAuthnRequestList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ff();
			return item;
		}
		
		/// <summary>
		/// The item is cast to sbx200ff, the type b() creates.
		/// </summary>
		public sbx200ff GetItem(int index)
		{
			sbx200ff item = (sbx200ff) j(index);
			return item;
		}

        public SAMLAuthnRequestList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public override void  c(sbx200jp source)
		{
			if (!(source is SAMLAuthnRequestList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
		[System.Runtime.CompilerServices.IndexerName("SAMLAuthnRequests")]
		public sbx200ff this[int index]
		{
			get
			{
				return GetItem(index);
			}
			
		}
	}
}
