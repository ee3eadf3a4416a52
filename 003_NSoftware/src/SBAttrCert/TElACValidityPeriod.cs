/*
 * Holds the validity period of an attribute certificate as an ASN.1 SEQUENCE of two
 * GeneralizedTime values, not-before then not-after. The constructor defaults to a window that
 * starts at the current UTC time and ends ten minutes later. LoadFromTag replaces both times, and
 * SaveToTag writes them back in the same order.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	 /// <summary>
	 ///  Describes validity of an attribute certificate.
	 /// </summary>

	public class TElACValidityPeriod : SBBaseClasses.TSBDisposableBase
	{
        protected internal System.DateTime FNotBeforeTime;
		protected internal System.DateTime FNotAfterTime;

		public TElACValidityPeriod()  : base()
		{
			// For example, an object built at 12:00:00 UTC gets a NotBeforeTime of 12:00:00 and a
			// NotAfterTime of 12:10:00.
			FNotBeforeTime = SBUtils.__Global.UTCNow();
			FNotAfterTime = SBUtils.__Global.DateTimeAddMinutes(FNotBeforeTime, 10);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (!Tag.CheckType(48, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			// Exactly two children are required. Each must be a GeneralizedTime (universal tag 24)
			// whose content bytes are parsed as the time text.
			if (Tag.Count != 2)
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));

			{
				 SBASN1Tree.TElASN1SimpleTag NotBeforeTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0));
				if (!NotBeforeTag.CheckType(24, false))				
					throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
				// FNotBeforeTime is set before the second element is checked. A bad not-after
				// element therefore throws after the start time has already changed.
				FNotBeforeTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(NotBeforeTag.Content));
			}

			{
				 SBASN1Tree.TElASN1SimpleTag NotAfterTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1));
				if (!NotAfterTag.CheckType(24, false))				
					throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
				FNotAfterTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(NotAfterTag.Content));
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			ITag.TagId = 24;
			// Each time is formatted as GeneralizedTime text and stored as raw bytes, the reverse
			// of the parsing in LoadFromTag.
			ITag.Content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FNotBeforeTime));
			ITag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
			ITag.TagId = 24;
			ITag.Content = SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FNotAfterTime));
		}

		public System.DateTime NotBeforeTime { get { return FNotBeforeTime; } set { FNotBeforeTime = value; } }

		public System.DateTime NotAfterTime { get { return FNotAfterTime; } set { FNotAfterTime = value; } }
	}
}
