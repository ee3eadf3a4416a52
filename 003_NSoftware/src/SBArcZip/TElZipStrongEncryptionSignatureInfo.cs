/*
 * Holds the signer data read from a ZIP strong-encryption signature extension. LoadFromExtension
 * fills the issuer, serial number, signature bytes and hash algorithm from FSignatureExtension, so
 * that extension must already hold the parsed record before the call. ContentHash and
 * SigningCertificate are not read from the extension. Callers assign them, and each call to
 * LoadFromExtension clears the certificate. Destroy frees the objects this class creates and only
 * drops its reference to the certificate.
 */
using SBASN1Tree;
using SBRDN;
using SBX509;
using SBZipEntities;
using SBZipUtils;
namespace SBArcZip
{
	public class TElZipStrongEncryptionSignatureInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElZipEntitySignatureExtension FSignatureExtension;
		
		protected internal TElRelativeDistinguishedName FIssuer;
		
		/// <summary>
		/// Serial number and signature bytes are stored after passing through ReverseBuffer, not in
		/// the order the extension holds them.
		/// </summary>
		protected internal byte[] FSerialNumber;
		
		protected internal byte[] FSignatureData;
		
		protected internal uint FHashAlgorithm;
		
		protected internal byte[] FContentHash;
		
		protected internal TElX509Certificate FSigningCertificate;
		
		protected internal void LoadFromExtension()
		{
			SBASN1Tree.TElASN1ConstrainedTag issuer_tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				byte[] issuer_data = FSignatureExtension.IssuerName;
				// A null issuer buffer is passed with length 0. The issuer is accepted only if the
				// bytes parse, form exactly one top-level field, that field is constrained, and
				// FIssuer loads from it. Any other case throws EElZipError with the
				// invalid-signature-data code.
				if (!issuer_tag.LoadFromBuffer(issuer_data, 0, (issuer_data != null) ? issuer_data.Length : 0)
				    || (issuer_tag.Count != 1)
				    || !issuer_tag.GetField(0).IsConstrained
				    || !FIssuer.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)issuer_tag.GetField(0), false))
				{
					throw new EElZipError(__Global.SB_ZIP_ERROR_INVALID_SIGNATURE_DATA, __Global.SInvalidSignatureData);
				}
				
				FSerialNumber = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.SerialNumber);
				FSignatureData = SBZipUtils.__Global.ReverseBuffer(FSignatureExtension.Signature);
				FHashAlgorithm = FSignatureExtension.HashAlgorithm;
				// Clears any certificate assigned before this call, so a caller must set
				// SigningCertificate again after loading.
				FSigningCertificate = null;
			}
			finally
			{
				// FreeAndNil takes its argument by ref as object, and C# needs the exact type for
				// a ref argument. The tag is therefore copied into an object variable and then
				// back. This runs in finally, so the temporary tag is freed even when parsing
				// throws.
				object tag_obj = issuer_tag;
				SBUtils.__Global.FreeAndNil(ref tag_obj);
				issuer_tag = (TElASN1ConstrainedTag) tag_obj;
			}
		}

		public TElZipStrongEncryptionSignatureInfo() : base()
		{
			FIssuer = new TElRelativeDistinguishedName();
			FSignatureExtension = new TElZipEntitySignatureExtension();
			// Serial number and signature start as empty arrays rather than null. ContentHash
			// stays null until it is assigned.
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FSignatureData = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = 0;
			FSigningCertificate = null;
		}

		public override void Destroy()
		{
			object obj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref obj);
			FIssuer = (TElRelativeDistinguishedName) obj;
			obj = FSignatureExtension;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignatureExtension = (TElZipEntitySignatureExtension) obj;
			SBUtils.__Global.ReleaseArray(ref FSerialNumber);
			SBUtils.__Global.ReleaseArray(ref FSignatureData);
			SBUtils.__Global.ReleaseArray(ref FContentHash);
			// The certificate is only dereferenced, not freed. Whoever assigned it keeps
			// ownership.
			FSigningCertificate = null;
			base.Destroy();
		}

		public TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}

		public byte[] SignatureData
		{
			get
			{
				return FSignatureData;
			}
		}

		public uint HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}

		public byte[] ContentHash
		{
			get
			{
				return FContentHash;
			}
			set
			{
				FContentHash = value;
			}
		}

		public TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			set
			{
				FSigningCertificate = value;
			}
		}
	}
}
