/*
 * Holds the holder of an attribute certificate as three optional parts: an issuer-serial reference
 * to a base certificate, general names for the entity, and object digest info. LoadFromTag sends
 * each child of the given tag, by its context tag [0], [1] or [2], to that part's own LoadFromTag.
 * SaveToTag writes the non-null parts back as children in that fixed order. The object owns its
 * parts and frees them in Destroy.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	 /// <summary>
	 ///  Contains the information identifying the holder of an attribute certificate.
	 /// </summary>

	public class TElACHolder : SBBaseClasses.TSBDisposableBase
	{
        protected internal TElACIssuerSerial FBaseCertID;
		protected internal SBX509Ext.TElGeneralNames FEntityName;
		protected internal TElACObjectDigestInfo FObjectDigestInfo;

		public TElACHolder()  : base()
		{
		}

		public override void Destroy()
		{
			// A ref parameter must match its type exactly, so each field goes through an object
			// local. Assigning the cast result back leaves the field null after FreeAndNil.
			object Temp = FBaseCertID;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FBaseCertID = (TElACIssuerSerial)Temp;
			Temp = FEntityName;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FEntityName = (SBX509Ext.TElGeneralNames)Temp;
			Temp = FObjectDigestInfo;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FObjectDigestInfo = (TElACObjectDigestInfo)Temp;
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag STag = null;
			// Children may come in any order because each is matched by its tag id. A tag with no
			// children leaves all three parts unchanged.
			for (int cnt = 0, _end_ = (Tag.Count - 1); cnt <= _end_; cnt++)
			{
				{
					 SBASN1Tree.TElASN1ConstrainedTag FieldTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(cnt));
					STag = FieldTag;
				}
				object Temp;
				switch (STag.TagId)
				{
					// 160, 161 and 162 are the constructed context tags [0], [1] and [2] (0xA0,
					// 0xA1, 0xA2).
					case 160:
						FBaseCertID = new TElACIssuerSerial();
						try
						{
							FBaseCertID.LoadFromTag(STag);
						}
						catch (System.Exception)
						{
							Temp = FBaseCertID;
							SBUtils.__Global.FreeAndNil(ref Temp);
							FBaseCertID = (TElACIssuerSerial)Temp;
							throw;
						}
						break;
					case 161:
						FEntityName = new SBX509Ext.TElGeneralNames();
						try
						{
							FEntityName.LoadFromTag(STag, false);
						}
						catch (System.Exception)
						{
							Temp = FEntityName;
							SBUtils.__Global.FreeAndNil(ref Temp);
							FEntityName = (SBX509Ext.TElGeneralNames)Temp;
							throw;
						}
						break;
					case 162:
						FObjectDigestInfo = new TElACObjectDigestInfo();
						try
						{
							FObjectDigestInfo.LoadFromTag(STag);
						}
						catch (System.Exception)
						{
							Temp = FObjectDigestInfo;
							SBUtils.__Global.FreeAndNil(ref Temp);
							FObjectDigestInfo = (TElACObjectDigestInfo)Temp;
							throw;
						}
						break;
					// A child with any other tag id ends the load, and parts already read from
					// earlier children stay set.
					default :
						throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
				}
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// 48 is the universal SEQUENCE tag.
			Tag.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag ITag = null;
			if (FBaseCertID != null)
			{
				ITag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FBaseCertID.SaveToTag(ITag);
				// The context tag is set after the part has saved itself, so it holds even if the
				// part's SaveToTag assigns its own id.
				ITag.TagId = 160;
			}

			if (FEntityName != null)
			{
				ITag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FEntityName.SaveToTag(ITag);
				ITag.TagId = 161;
			}

			if (FObjectDigestInfo != null)
			{
				ITag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FObjectDigestInfo.SaveToTag(ITag);
				ITag.TagId = 162;
			}
		}

		public TElACIssuerSerial BaseCertID { get { return FBaseCertID; } set { FBaseCertID = value; } }

		public SBX509Ext.TElGeneralNames EntityName { get { return FEntityName; } set { FEntityName = value; } }

		public TElACObjectDigestInfo ObjectDigestInfo { get { return FObjectDigestInfo; } set { FObjectDigestInfo = value; } }
	}
}
