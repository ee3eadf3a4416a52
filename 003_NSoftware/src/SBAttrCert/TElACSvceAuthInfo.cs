/*
 * Reads and writes service authentication info as an ASN.1 SEQUENCE: a service general name, an
 * identity general name and an optional authInfo element. The constructor creates both names and
 * LoadFromTag loads them in place. AuthInfo keeps the third element's raw content bytes as a
 * string.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	 /// <summary>
	 ///  Describes service authentication information of an attribute certificate.
	 /// </summary>

	public class TElACSvceAuthInfo : SBBaseClasses.TSBDisposableBase
	{
        protected internal SBX509Ext.TElGeneralName FService;
		protected internal SBX509Ext.TElGeneralName FIdent;
		protected internal string FAuthInfo;

		public TElACSvceAuthInfo()  : base()
		{
			FService = new SBX509Ext.TElGeneralName();
			FIdent = new SBX509Ext.TElGeneralName();
			FAuthInfo = "";
		}

		public override void Destroy()
		{
			object Temp = FService;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FService = (SBX509Ext.TElGeneralName)Temp;
			Temp = FIdent;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FIdent = (SBX509Ext.TElGeneralName)Temp;
			SBUtils.__Global.ReleaseString(ref FAuthInfo);
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			// Two children mean there is no authInfo, three mean the third is authInfo, and any
			// other count is rejected.
			if ( ((Tag.Count != 2) && (Tag.Count != 3)) )
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));

			{
				 SBASN1Tree.TElASN1ConstrainedTag ServiceTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
				// TElGeneralName.LoadFromTag reports failure by returning false, and that is
				// turned into the format error here.
				if (!FService.LoadFromTag(ServiceTag))
					throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			}

			{
				 SBASN1Tree.TElASN1ConstrainedTag IdentTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1));
				if (!FIdent.LoadFromTag(IdentTag))
					throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			}

			if (Tag.Count == 3)
			{
				SBASN1Tree.TElASN1SimpleTag temp = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(2));
				// The third child is taken whatever its tag id. StringOfBytes turns its content
				// bytes into the AuthInfo string.
				FAuthInfo = SBUtils.__Global.StringOfBytes(temp.Content);
			}
		}

        

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			string temp = null;
			Tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			FService.SaveToTag(ITag);
			ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			FIdent.SaveToTag(ITag);
			temp = FAuthInfo;
			// A null or empty AuthInfo writes no third element, giving a two-child SEQUENCE.
			// Otherwise AuthInfo is written as an OCTET STRING (tag 4).
			if ((temp != null ? temp.Length : 0) > 0)
			{
				ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				ITag.TagId = 4;
				ITag.Content = SBUtils.__Global.BytesOfString(FAuthInfo);
			}
		}

		public SBX509Ext.TElGeneralName Service { get { return FService; } }

		public SBX509Ext.TElGeneralName Ident { get { return FIdent; } }

		public string AuthInfo { get { return FAuthInfo; } set { FAuthInfo = value; } }
	}
}
