/*
 * Extends the universal certificate storage with certificate creation. A new key is created in the
 * storage and attached to a caller-supplied template certificate. The template is then generated,
 * either on its own or with a given parent, and the encoded result is added to the container along
 * with label, subject, issuer and serial properties. Shorter overloads supply a null parent, the
 * fixed values 29697 and 28932, or an empty key ID, and all of them end in the overload that takes
 * one combined certificate algorithm. The nested MetaClass lets code working with the base storage
 * type create instances of this subclass.
 */
using System;
using SBUtils;
using SBPublicKeyCrypto;
using SBX509;
using SBCryptoProv;
using SBCustomCertStorage;
using SBUniversalKeyStorage;
using SBUniversalCertStorage;
using SBConstants;
using SBStrUtils;
using SBX509Ex;

namespace SBUniversalCertStorageEx
{
	public class __Global
	{
	
		public const string SUnsupportedCertAlgorithm = "Unsupported certificate algorithm";
	}

	public class Unit : __Global
	{
	}

	public class TElUniversalCertStorageEx : SBUniversalCertStorage.TElUniversalCertStorage
	{
		public TElUniversalCertStorageEx() : base()
		{
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		public int CreateCertificate(TElX509CertificateEx CertTpl, int PublicKeyAlgorithm, int HashAlgorithm, int Bits, byte[] KeyID)
		{
			int result;
			result = CreateCertificate(null, CertTpl, PublicKeyAlgorithm, HashAlgorithm, Bits, KeyID);
			return result;
		}
		
		public int CreateCertificate(TElX509CertificateEx CertTpl, int CertAlgorithm, int Bits, byte[] KeyID)
		{
			int result;
			result = CreateCertificate(null, CertTpl, CertAlgorithm, Bits, KeyID);
			return result;
		}
		
		public int CreateCertificate(TElX509CertificateEx CertTpl, int Bits, byte[] KeyID)
		{
			int result;
			result = CreateCertificate(null, CertTpl, 29697, 28932, Bits, KeyID);
			return result;
		}
		
		public int CreateCertificate(TElX509CertificateEx CertTpl, int Bits)
		{
			int result;
			// Uses the same fixed algorithm values as the overload above, with an empty key ID in
			// place of a caller-supplied one.
			result = CreateCertificate(null, CertTpl, 29697, 28932, Bits, SBUtils.__Global.EmptyArray());
			return result;
		}
		
		public int CreateCertificate(TElX509Certificate Parent, TElX509CertificateEx CertTpl, int PublicKeyAlgorithm, int HashAlgorithm, int Bits, byte[] KeyID)
		{
			int result;
			// A hash value of 32767 is replaced by 28932, the value the default overloads pass,
			// before the pair is combined into one certificate algorithm.
			if (HashAlgorithm == 32767)
			{
				HashAlgorithm = 28932;
			}
			int CertAlgorithm = SBConstants.__Global.GetCertAlgorithmFromNormalizedAlgorithms(PublicKeyAlgorithm, HashAlgorithm);
			// 65535 from the lookup means the public key and hash pair has no combined certificate
			// algorithm, so creation stops before any key is created.
			if (CertAlgorithm == 65535)
			{
				throw new EElUniversalCertStorageError(152069, __Global.SUnsupportedCertAlgorithm);
			}
			result = CreateCertificate(Parent, CertTpl, CertAlgorithm, Bits, KeyID);
			return result;
		}
		
		public int CreateCertificate(TElX509Certificate Parent, TElX509CertificateEx CertTpl, int CertAlgorithm, int Bits, byte[] KeyID)
		{
				int Result = 0;
				int k = 0;
				byte[] ID = null;
				TElCPParameters Prms = null;
				int RetID = 0;
				byte[] ResultData = null;
				string ResultID = null;
				// The key algorithm is derived from the certificate algorithm, so the key is
				// created for the algorithm the certificate names.
				int KeyAlgorithm = SBConstants.__Global.NormalizeAlgorithmConstant(CertAlgorithm);
				k = this.CreateKey(KeyAlgorithm, Bits, KeyID);
				// A negative index means no key was added. Nothing needs cleanup yet because Prms
				// is created only after this check.
				if (k < 0)
				{
					throw new EElUniversalCertStorageError(152067, "Failed to add key");
				}
				ID = ((SBUniversalKeyStorage.TElUniversalKeyStorage)this)[k].KeyID;
				Prms = new TElCPParameters();
				try
				{
						// The test uses the ID the storage assigned, and the property added is that
						// same ID.
						if ((ID != null? ID.Length : 0) > 0)
						{
							Prms.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, ID, 0);
						}
						CertTpl.SetKeyMaterial(GetKey(k) as SBPublicKeyCrypto.TElPublicKeyMaterial);
						CertTpl.PreserveKeyMaterial = true;
						int HashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(CertAlgorithm);
						// 32767 here means the certificate algorithm gives no hash, and the
						// template's preferred hash is left unchanged.
						if (HashAlg != 32767)
						{
							CertTpl.PreferredHashAlgorithm = HashAlg;
						}
						// A null Parent selects the Generate overload that takes no issuer
						// certificate.
						if (Parent == null)
						{
							CertTpl.Generate(CertAlgorithm, 0);
						}
						else
						{
							CertTpl.Generate(Parent, CertAlgorithm, 0);
						}
						// RetID starts at zero, so the first SaveToBuffer call has no buffer size
						// to work with. The buffer is then resized to the RetID it reports and
						// saved again, and the second SetLength trims it to the length written.
						RetID = 0;
						CertTpl.SaveToBuffer(ref ResultData, ref RetID);
						SBUtils.__Global.SetLength(ref ResultData, RetID);
						CertTpl.SaveToBuffer(ref ResultData, ref RetID);
						SBUtils.__Global.SetLength(ref ResultData, RetID);
						// The label joins the issuer and subject common names, for example issuer
						// "CA" and subject "host" give "CA | host", encoded as UTF-8.
						Prms.Add(SBCryptoProv.__Global.SB_KEYPROP_LABEL, SBStrUtils.__Global.StrToUTF8(CertTpl.IssuerName.CommonName + " | " + CertTpl.SubjectName.CommonName), 0);
						Prms.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, CertTpl.WriteSubject(), 0);
						Prms.Add(SBCryptoProv.__Global.SB_KEYPROP_ISSUER, CertTpl.WriteIssuer(), 0);
						Prms.Add(SBCryptoProv.__Global.SB_KEYPROP_SERIAL_NUMBER, CertTpl.WriteSerialNumber(), 0);
						// A null or empty ID from AddObject counts as failure and raises 152068.
						// Otherwise a certificate context is made for that ID and its index is
						// returned.
						ResultID = FContainer.AddObject(SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE, ResultData, 0, (ResultData != null? ResultData.Length : 0), Prms);
						if ((ResultID != null? ResultID.Length : 0) > 0)
						{
							Result = this.CreateAndAddCertificateContext(ResultID);
						}
						else
						{
							throw new EElUniversalCertStorageError(152068, "Failed to add certificate");
						}
				}
				finally
				{
						{
							// Runs whether creation succeeded or threw, so Prms is freed on every
							// path after it was created.
							object __tmp0002 = Prms;
							SBUtils.__Global.FreeAndNil(ref __tmp0002);
							Prms = (SBCryptoProv.TElCPParameters)__tmp0002;
						}
				}
				return Result;
		}
		
		public int CreateCertificate(TElX509Certificate Parent, TElX509CertificateEx CertTpl, int Bits, byte[] KeyID)
		{
			int result;
			result = CreateCertificate(Parent, CertTpl, 29697, 28932, Bits, KeyID);
			return result;
		}
		
		/// <summary>
		/// Returns the singleton below, so code working through the base storage type receives the
		/// class reference of this subclass.
		/// </summary>
		public override SBUniversalKeyStorage.TElUniversalKeyStorage.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		public new class MetaClass : SBUniversalCertStorage.TElUniversalCertStorage.MetaClass
		{
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			// The one and only instance...
			public static readonly MetaClass Instance;
			
			protected MetaClass() : base()
			{
			}
			
			
			public override System.Type ActualType()
			{
				return typeof(TElUniversalCertStorageEx);
			}
			
			public override object @new()
			{
				return new TElUniversalCertStorageEx();
			}
		}
	}
}
