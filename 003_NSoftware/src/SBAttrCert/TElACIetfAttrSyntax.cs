/*
 * Reads and writes an IetfAttrSyntax value as an ASN.1 SEQUENCE: an optional policy-authority
 * general-names element, then a SEQUENCE of values. All values share one ASN.1 type, held in
 * FValuesType: OCTET STRING (4), UTF8String (12, the constructor's default) or OBJECT IDENTIFIER
 * (6). The values are kept as strings in FValues and converted to and from bytes according to that
 * type.
 */
using System;





using Strings = System.String;

namespace SBAttrCert
{
	/// <summary>
	///  Describes an attribute certificate extension of type IetfAttrSyntax
	/// </summary>

	public class TElACIetfAttrSyntax : SBBaseClasses.TSBDisposableBase
	{
        protected internal SBX509Ext.TElGeneralNames FPolicyAuthority;
		protected internal SBStringList.TElStringList FValues;
		protected internal int FValuesType;

		public TElACIetfAttrSyntax()  : base()
		{
			FValues = new SBStringList.TElStringList();
			FValuesType = 12;
		}

		public override void Destroy()
		{
			object Temp = FPolicyAuthority;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FPolicyAuthority = (SBX509Ext.TElGeneralNames)Temp;
			Temp = FValues;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FValues = (SBStringList.TElStringList)Temp;
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// success stays false if FPolicyAuthority.LoadFromTag throws or returns false, and the
			// finally block then frees the authority. On a false return, parsing goes on with the
			// values.
			bool success = false;
			int N = 0;
			int i = 0;
			SBASN1Tree.TElASN1ConstrainedTag STag = null;
			SBASN1Tree.TElASN1SimpleTag ITag = null;
			if (!Tag.CheckType(48, true))		
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			// Only one or two children are accepted. With two, index 0 is the policy authority and
			// index 1 holds the values; with one, the values are at index 0.
			if (( ((Tag.Count == 0) || (Tag.Count > 2)) ))
				throw(new EElAttrCertificateError(37377, "Wrong attribute certificate format"));
			if (Tag.Count == 2)
			{
				success = false;
				FPolicyAuthority = new SBX509Ext.TElGeneralNames();
                        
				try
				{
					STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i));
					i++;
					success = FPolicyAuthority.LoadFromTag(STag, false);
				}
				finally
				{
					if (!success)
					{
						object Temp = FPolicyAuthority;
						SBUtils.__Global.FreeAndNil(ref Temp);
						FPolicyAuthority = (SBX509Ext.TElGeneralNames)Temp;
					}
				}
			}

			// i is 1 here when a policy authority was read and 0 otherwise, so this always picks
			// the last child.
			STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i));
			i++;
			N = STag.Count;
			for (int cnt = 0, _end_ = (N - 1); cnt <= _end_; cnt++)
			{
				{
					 SBASN1Tree.TElASN1SimpleTag ValueTag = (SBASN1Tree.TElASN1SimpleTag)(STag.GetField(cnt));
					ITag = ValueTag;
				}
				// The first value's tag sets FValuesType for every value, so values tagged 12 then
				// 4 are both decoded as UTF-8. An empty values SEQUENCE leaves FValuesType
				// unchanged.
				if (cnt == 0)
					FValuesType = ITag.TagId;
				// Values of any other type add nothing to FValues. Decoded entries go after any
				// already in the list.
				switch (FValuesType)
				{
					case 4:
						FValues.Add(SBUtils.__Global.StringOfBytes(ITag.Content));
						break;
					case 12:
						FValues.Add(SBStrUtils.__Global.UTF8ToStr(ITag.Content));
						break;
					case 6:
						FValues.Add(SBStrUtils.__Global.OIDToStr(ITag.Content));
						break;
				}
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int N = 0;
			SBASN1Tree.TElASN1ConstrainedTag STag = null;
			SBASN1Tree.TElASN1SimpleTag ITag = null;
			Tag.TagId = 48;
			// The authority child is written first because LoadFromTag expects it at index 0 when
			// there are two children. Its content comes from FPolicyAuthority.SaveToTag.
			if (FPolicyAuthority != null)
			{
				 SBASN1Tree.TElASN1ConstrainedTag AuthorityTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				STag = AuthorityTag;
				FPolicyAuthority.SaveToTag(STag);
			}

			N = FValues.Count;
			// The values SEQUENCE is always written, even when FValues is empty, since LoadFromTag
			// requires at least one child.
			STag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			STag.TagId = 48;
			for (int cnt = 0, _end_ = (N - 1); cnt <= _end_; cnt++)
			{
				{
					 SBASN1Tree.TElASN1SimpleTag ValueTag = (SBASN1Tree.TElASN1SimpleTag)(STag.GetField(STag.AddField(false)));
					ITag = ValueTag;
				}
				// FValuesType is narrowed to a byte for the tag id. Types other than 4, 12 or 6
				// throw below.
				ITag.TagId = (byte)(FValuesType);
				switch (FValuesType)
				{
					case 4:
						ITag.Content = SBUtils.__Global.BytesOfString(FValues[cnt]);
						break;
					case 12:
						ITag.Content = SBStrUtils.__Global.StrToUTF8(FValues[cnt]);
						break;
					case 6:
						ITag.Content = SBStrUtils.__Global.StrToOID(FValues[cnt]);
						break;
					default :
						throw(new EElAttrCertificateError(37379, "Wrong certificate field value"));
				}
			}
		}

		public SBX509Ext.TElGeneralNames PolicyAuthority { get { return FPolicyAuthority; } set { FPolicyAuthority = value; } }

		public SBStringList.TElStringList Values { get { return FValues; } }

		public int ValuesType { get { return FValuesType; } set { FValuesType = value; } }
	}
}
