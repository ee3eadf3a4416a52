/*
 * Holds an attribute certificate issuer as an ASN.1 [0] constructed tag (160) that wraps exactly
 * one SEQUENCE of general names. The owned FIssuerName object parses and writes that SEQUENCE. The
 * constructor creates FIssuerName, so LoadFromTag fills it in place and IssuerName is non-null
 * until Destroy.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	 /// <summary>
	 ///  Contains the issuer of an attribute certificate.
	 /// </summary>

	public class TElACIssuer : SBBaseClasses.TSBDisposableBase
	{
        protected internal SBX509Ext.TElGeneralNames FIssuerName;

		public TElACIssuer()  : base()
		{
			FIssuerName = new SBX509Ext.TElGeneralNames();
		}

		public override void Destroy()
		{
			object Temp = FIssuerName;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FIssuerName = (SBX509Ext.TElGeneralNames)Temp;
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag STag = null;
			if (!Tag.CheckType(160, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			// Exactly one child is allowed; zero or several raise the format error.
			if (Tag.Count != 1)
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			{
				 SBASN1Tree.TElASN1ConstrainedTag NameTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
				STag = NameTag;
			}
			if (!STag.CheckType(48, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			FIssuerName.LoadFromTag(STag, false);
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// Mirrors LoadFromTag: the outer tag becomes [0], and a single constructed child is
			// filled by FIssuerName.
			Tag.TagId = 160;
			SBASN1Tree.TElASN1ConstrainedTag STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			FIssuerName.SaveToTag(STag);
		}

		public SBX509Ext.TElGeneralNames IssuerName { get { return FIssuerName; } }
	}
}
