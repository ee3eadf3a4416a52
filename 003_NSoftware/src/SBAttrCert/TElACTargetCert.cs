/*
 * Reads and writes a TargetCert as an ASN.1 SEQUENCE: an issuer-serial for the target certificate,
 * then up to two optional elements, a general name and object digest info. The constructor creates
 * only FTargetCertificate. FTargetName and FCertDigestInfo stay null until a load or a setter
 * fills them, and SaveToTag writes only the non-null ones. Destroy frees all three.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	 /// <summary>
	 ///  Describes an attribute certificate extension of type TargetCert.
	 /// </summary>

	public class TElACTargetCert : SBBaseClasses.TSBDisposableBase
	{
        protected internal TElACIssuerSerial FTargetCertificate;
		protected internal SBX509Ext.TElGeneralName FTargetName;
		protected internal TElACObjectDigestInfo FCertDigestInfo;

		public TElACTargetCert() : base()
		{
			FTargetCertificate = new TElACIssuerSerial();
		}

		public override void Destroy()
		{
			object Temp = FTargetCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTargetCertificate = (TElACIssuerSerial)Temp;
			Temp = FTargetName;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTargetName = (SBX509Ext.TElGeneralName)Temp;
			Temp = FCertDigestInfo;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCertDigestInfo = (TElACObjectDigestInfo)Temp;
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			bool success = false;
			SBASN1Tree.TElASN1ConstrainedTag STag = null;
			if (!Tag.CheckType(48, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			// One to three children are allowed. With a Count of 3, index 0 is the certificate,
			// and the loop below sorts out indexes 1 and 2 one by one.
			if (( ((Tag.Count == 0) || (Tag.Count > 3)) ))
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));

			{
				 SBASN1Tree.TElASN1ConstrainedTag CertificateTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
				STag = CertificateTag;
			}
			FTargetCertificate.LoadFromTag(STag);
			// Each optional child is tried first as a general name. If TElGeneralName.LoadFromTag
			// returns false, the name is freed and the child is loaded as digest info instead.
			for (int cnt = 1, _end_ = (Tag.Count - 1); cnt <= _end_; cnt++)
			{
				{
					 SBASN1Tree.TElASN1ConstrainedTag FieldTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(cnt));
					STag = FieldTag;
				}
				success = false;
				FTargetName = new SBX509Ext.TElGeneralName();
				object Temp;
				try
				{
					success = FTargetName.LoadFromTag(STag);
				}
				finally
				{
					if (!success)
					{
						Temp = FTargetName;
						SBUtils.__Global.FreeAndNil(ref Temp);
						FTargetName = (SBX509Ext.TElGeneralName)Temp;
					}
				}
				if (!success)
				{
					FCertDigestInfo = new TElACObjectDigestInfo();
					try
					{
						FCertDigestInfo.LoadFromTag(STag);
					}
					catch (System.Exception)
					{
						Temp = FCertDigestInfo;
						SBUtils.__Global.FreeAndNil(ref Temp);
						FCertDigestInfo = (TElACObjectDigestInfo)Temp;
						throw;
					}
				}
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			FTargetCertificate.SaveToTag(STag);
			// The name's SaveToTag fills a simple child, while the digest info fills a constrained
			// one; both come after the certificate.
			if (FTargetName != null)
			{
				SBASN1Tree.TElASN1SimpleTag ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				FTargetName.SaveToTag(ITag);
			}

			if (FCertDigestInfo != null)
			{
				STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FCertDigestInfo.SaveToTag(STag);
			}
		}

		public TElACIssuerSerial TargetCertificate { get { return FTargetCertificate; } }

		public SBX509Ext.TElGeneralName TargetName { get { return FTargetName; } set { FTargetName = value; } }

		public TElACObjectDigestInfo CertDigestInfo { get { return FCertDigestInfo; } set { FCertDigestInfo = value; } }
	}
}
