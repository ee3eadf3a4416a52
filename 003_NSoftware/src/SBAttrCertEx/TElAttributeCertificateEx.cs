/*
 * Extends an attribute certificate so it can be signed with a certificate's private key and
 * written out in encoded form. Setting SigningCert copies the certificate, makes its subject the
 * issuer, and picks a signature algorithm from the certificate's public key type and
 * PreferredHashAlgorithm. SaveToStream and SaveToFile then build the outer SEQUENCE: the
 * certificate info, then the algorithm identifier, then the signature as a BIT STRING. The
 * signature is computed over the info's encoding. PreferredHashAlgorithm is read only while the
 * signing certificate is being set, so it must be set first to have any effect. Saving with no
 * signing certificate throws.
 */
using System;
using System.IO;
using SBAlgorithmIdentifier;
using SBASN1;
using SBASN1Tree;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBTypes;
using SBAttrCert;
using Global = SBUtils.__Global;

namespace SBAttrCertEx
{
	[PopulateAsyncMethods(true)]
	public class TElAttributeCertificateEx : TElAttributeCertificate
	{
		/// <summary>
		/// Private copy of the signing certificate, owned by this object; it is freed when replaced
		/// and in Destroy.
		/// </summary>
		protected internal TElX509Certificate FSignCert;
		/// <summary>
		/// Read only by SetSigningCert, so later changes leave an already chosen signature
		/// algorithm unchanged.
		/// </summary>
		protected internal int FPreferredHashAlg;

		/// <summary>
		/// Encodes Tag, creates a signer for FCertInfo.Signature, and returns a detached signature
		/// over those bytes made with the signing certificate's key material.
		/// </summary>
		protected internal byte[] CreateSignature(TElASN1ConstrainedTag Tag)
		{
			int Size;
			byte[] Buffer = null;
			Global.CheckLicenseKey();
			if (FSignCert == null)
			{
				throw new EElAttrCertificateError(37633, "No signing certificate specified");
			}
			// Size starts at zero so the first call reports the length needed; the buffer is then
			// sized and the call repeated to fill it.
			Size = 0;
			Tag.SaveToBuffer(ref Buffer, 0, ref Size);
			Global.SetLength(ref Buffer, Size);
			Tag.SaveToBuffer(ref Buffer, 0, ref Size);
			Global.SetLength(ref Buffer, Size);
			TElPublicKeyCryptoFactory pkcf = new TElPublicKeyCryptoFactory(FCryptoProviderManager, FCryptoProvider);
			TElPublicKeyCrypto PKInstance;
			try
			{
				// The algorithm comes from FCertInfo.Signature, which SetSignatureAlg fills; the
				// factory is freed as soon as the instance exists.
				PKInstance = pkcf.CreateInstance(FCertInfo.Signature.Algorithm);
			}
			finally
			{
				object o = pkcf;
				Global.FreeAndNil(ref o);
				pkcf = o as TElPublicKeyCryptoFactory;
			}
			
			byte[] sig = default(byte[]);

			try
			{
				PKInstance.LoadParameters(FCertInfo.Signature);
				// The signer is given the raw encoding rather than a precomputed hash.
				PKInstance.InputIsHash = false;
				PKInstance.KeyMaterial = FSignCert.KeyMaterial;
				// The signature buffer is sized the same way: query with Size zero, allocate, then
				// sign again.
				Size = 0;
				PKInstance.SignDetached(Buffer, 0, Global.GetLength(Buffer), ref sig, 0, ref Size);
				Global.SetLength(ref sig, Size);
				PKInstance.SignDetached(Buffer, 0, Global.GetLength(Buffer), ref sig, 0, ref Size);
				Global.SetLength(ref sig, Size);
			}
			finally
			{
				object o = PKInstance;
				Global.FreeAndNil(ref o);
				PKInstance = o as TElPublicKeyCrypto;
				// The encoded buffer is released whether signing succeeds or throws.
				Global.ReleaseArray(ref Buffer);
			}
		

			return sig;
		}

		/// <summary>
		/// Builds a SEQUENCE (48) of three fields. The info field is filled and signed before the
		/// algorithm and BIT STRING (3) fields are added, and every save signs again and overwrites
		/// FSignatureValue.
		/// </summary>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			TElASN1ConstrainedTag tag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			FCertInfo.SaveToTag(tag);
			FSignatureValue = CreateSignature(tag);
			tag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			FSignatureAlg.SaveToTag(tag);
			TElASN1SimpleTag tag2 = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			tag2.TagId = 3;
			tag2.Content = SBAttrCert.__Global.ACWriteBitString(FSignatureValue);
		}
		/// <summary>
		/// Stores two separate clones of Alg, one as the outer signature algorithm and one inside
		/// the certificate info, so both identifiers match. The caller keeps ownership of Alg.
		/// </summary>
		protected internal void SetSignatureAlg(TElAlgorithmIdentifier Alg)
		{
			TElAlgorithmIdentifier ai;
			if (FSignatureAlg != null)
			{
				Object tempRefparam = FSignatureAlg;
				Global.FreeAndNil(ref tempRefparam);
				FSignatureAlg = (TElAlgorithmIdentifier)tempRefparam;
			}
			FSignatureAlg = Alg.Clone();
			if (FCertInfo.Signature != null)
			{
				ai = FCertInfo.Signature;
				Object tempRefparam2 = ai;
				Global.FreeAndNil(ref tempRefparam2);
				ai = (TElAlgorithmIdentifier)tempRefparam2;
			}
			FCertInfo.Signature = Alg.Clone();
		}
		/// <summary>
		/// Rejects a null certificate or one without a private key before changing any state.
		/// </summary>
		protected internal void SetSigningCert(TElX509Certificate Cert)
		{
			int i, Alg;
			TElAlgorithmIdentifier ai;
			if (Cert == null)
			{
				throw new EElAttrCertificateError(37633, "No signing certificate specified");
			}
			if (!Cert.PrivateKeyExists)
			{
				throw new EElAttrCertificateError(37634, "Signing certificate does not contain private key");
			}
			if (FSignCert != null)
			{
				Object tempRefparam = FSignCert;
				Global.FreeAndNil(ref tempRefparam);
				FSignCert = (TElX509Certificate)tempRefparam;
			}
			// The certificate is copied into a new object, so the caller still owns Cert.
			FSignCert = new TElX509Certificate(null);
			Cert.Clone(FSignCert, true);
			// The issuer is replaced by exactly one directory name, copied from the signing
			// certificate's SubjectRDN.
			FCertInfo.Issuer.IssuerName.Clear();
			i = FCertInfo.Issuer.IssuerName.Add();
			FCertInfo.Issuer.IssuerName[i].DirectoryName.Assign(FSignCert.SubjectRDN);
			FCertInfo.Issuer.IssuerName[i].NameType = TSBGeneralName.gnDirectoryName;
			// The public key family selects a table that maps FPreferredHashAlg to a signature
			// algorithm id, and unmatched values use that branch's default. Families 11, 23 and 24
			// ignore the preference, and any other family throws 37635. Example: with the
			// constructor's default 28929 and family 0, Alg becomes 3.
			if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 0)
			{
				switch (FPreferredHashAlg)
				{
					case 28931:
						Alg = 1;
						break;
					case 28930:
						Alg = 2;
						break;
					case 28929:
						Alg = 3;
						break;
					case 28935:
						Alg = 7;
						break;
					case 28932:
						Alg = 8;
						break;
					case 28933:
						Alg = 9;
						break;
					case 28934:
						Alg = 10;
						break;
					case 28943:
						Alg = 48;
						break;
					case 28946:
						Alg = 49;
						break;
					case 28944:
						Alg = 50;
						break;
					case 28945:
						Alg = 51;
						break;
					case 28947:
						Alg = 62;
						break;
					case 28948:
						Alg = 63;
						break;
					case 28949:
						Alg = 64;
						break;
					case 28950:
						Alg = 65;
						break;
					case 28951:
						Alg = 66;
						break;
					case 28952:
						Alg = 67;
						break;
					case 28953:
						Alg = 68;
						break;
					case 28954:
						Alg = 69;
						break;
					case 28937:
						Alg = 13;
						break;
					default:
						Alg = 3;
						break;
				}
			}
			else if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 11)
			{
				Alg = 11;
			}
			else if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 4)
			{
				switch (FPreferredHashAlg)
				{
					case 28929:
						Alg = 5;
						break;
					case 28935:
						Alg = 34;
						break;
					case 28932:
						Alg = 35;
						break;
					case 28943:
						Alg = 60;
						break;
					case 28946:
						Alg = 61;
						break;
					case 28949:
						Alg = 86;
						break;
					case 28950:
						Alg = 87;
						break;
					default:
						Alg = 5;
						break;
				}
			}
			else if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 21)
			{
				switch (FPreferredHashAlg)
				{
					case 28929:
						Alg = 15;
						break;
					case 28935:
						Alg = 17;
						break;
					case 28932:
						Alg = 18;
						break;
					case 28933:
						Alg = 19;
						break;
					case 28934:
						Alg = 20;
						break;
					case 28943:
						Alg = 56;
						break;
					case 28946:
						Alg = 57;
						break;
					case 28944:
						Alg = 58;
						break;
					case 28945:
						Alg = 59;
						break;
					case 28947:
						Alg = 78;
						break;
					case 28948:
						Alg = 79;
						break;
					case 28949:
						Alg = 80;
						break;
					case 28950:
						Alg = 81;
						break;
					case 28951:
						Alg = 82;
						break;
					case 28952:
						Alg = 83;
						break;
					case 28953:
						Alg = 84;
						break;
					case 28954:
						Alg = 85;
						break;
					case 28937:
						Alg = 32;
						break;
					default:
						Alg = 15;
						break;
				}
			}
			else if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 23)
			{
				Alg = 25;
			}
			else if (SBX509.__Global.CertAlgorithmId(FSignCert.PublicKeyAlgorithm) == 24)
			{
				Alg = 26;
			}
			else
			{
				throw new EElAttrCertificateError(37635, "Unsupported signing certificate type (Public Key Algorithm is %d)", FSignCert.PublicKeyAlgorithm);
			}
			ai = TElAlgorithmIdentifier.CreateByAlgorithm(Alg);
			SetSignatureAlg(ai);
			// When both identifiers are PSS identifiers, the certificate's own identifier is
			// copied into the outer and inner algorithm identifiers.
			if ((FSignatureAlg is TElRSAPSSAlgorithmIdentifier) && (FSignCert.PublicKeyAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier))
			{
				FSignatureAlg.Assign(FSignCert.PublicKeyAlgorithmIdentifier);
				FCertInfo.Signature.Assign(FSignCert.PublicKeyAlgorithmIdentifier);
			}
		}
		public TElAttributeCertificateEx()
		{
			FPreferredHashAlg = 28929;
			FSignCert = null;
		}

		/// <summary>
		/// Frees the signing certificate copy before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			Object tempRefparam = FSignCert;
			Global.FreeAndNil(ref tempRefparam);
			FSignCert = (TElX509Certificate)tempRefparam;
			base.Destroy();
		}

		/// <summary>
		/// Signing happens inside SaveToTag, so a save with no signing certificate throws before
		/// anything reaches Strm; the tag is freed on every path.
		/// </summary>
		public void SaveToStream(Stream Strm)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SaveToTag(Tag);
				Tag.SaveToStream(Strm);
			}
			finally
			{
				object tempRefparam = Tag;
				Global.FreeAndNil(ref tempRefparam);
				Tag = (TElASN1ConstrainedTag)tempRefparam;
			}
			
		}

		public void SaveToFile(string Filename)
		{
			// FileMode.Create replaces any existing file of that name.
			var StrmObject = new FileStream(Filename, FileMode.Create);
			try
			{
				SaveToStream(StrmObject);
			}
			finally
			{
				StrmObject.Close();
				object tempRefparam = StrmObject;
				Global.FreeAndNil(ref tempRefparam);
				StrmObject = (FileStream)tempRefparam;
			}
			
		}

		/// <summary>
		/// The getter returns the internal copy, not the object that was assigned; the setter runs
		/// the full SetSigningCert process.
		/// </summary>
		public TElX509Certificate SigningCert
		{
			get
			{
				return FSignCert;
			}
			set
			{
				SetSigningCert(value);
			}
		}

		public int PreferredHashAlgorithm
		{
			get
			{
				return FPreferredHashAlg;
			}
			set
			{
				FPreferredHashAlg = value;
			}
		}
	}
}
