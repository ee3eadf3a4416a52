/*
 * Holds a user name and optional password as a KMIP credential and converts it to and from a
 * message node tree. SaveToNode writes a Credential structure holding the credential type and a
 * Credential Value structure with Username and, when non-empty, Password. LoadFromNode reads the
 * same shape back: it clears the fields first and rejects a wrong tag, a mismatched type, a
 * missing value or an empty user name. The constructor fixes the credential type to
 * username-and-password, and loading compares against it.
 */
using SBKMIPEncodingCommon;

namespace SBKMIPCommon {
	public class TElKMIPPasswordCredential : TElKMIPCredential {
		protected internal string FUsername;

		protected internal string FPassword;


		protected internal override void Clear()
		{
			FUsername = "";
			FPassword = "";
		}

		public TElKMIPPasswordCredential(string Username = "", string Password = "") : base((int)SBKMIPConstants.TKMIPCredentialType.ctUsernameAndPassword)
		{
			FUsername = Username;
			FPassword = Password;
		}

		/// <summary>
		/// Only the user name is required; an empty password still counts as set, and SaveToNode
		/// simply leaves it out.
		/// </summary>
		public override bool IsSet()
		{
			bool result = false;
			result = FUsername != "";
			return result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL;
			ANode.TagType = (int)SBKMIPConstants.TKMIPDataType.dtStructure;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE, (int)SBKMIPConstants.TKMIPDataType.dtEnumeration, FCredentialType, null));
			int DataIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE));
			ANode[DataIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USERNAME, (int)SBKMIPConstants.TKMIPDataType.dtTextString, FUsername));
			if (FPassword != "")
			{
				ANode[DataIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PASSWORD, (int)SBKMIPConstants.TKMIPDataType.dtTextString, FPassword));
			}
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL))
			{
				// Fields are cleared before parsing, so a load that then throws leaves both fields
				// empty rather than holding earlier values.
				Clear();
				int ValueIndex = - 1;
				int CredType = - 1;
				int LastK = ANode.ChildNodesCount - 1;
				// Children are matched by tag wherever they appear; if a tag repeats, the last
				// occurrence wins.
				for (int K = 0; K <= LastK; K++)
				{
					if (SBUtils.__Global.CompareContent(ANode[K].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE))
					{
						CredType = ANode[K].ValueAsInteger;
					}
					if (SBUtils.__Global.CompareContent(ANode[K].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE))
					{
						ValueIndex = K;
					}
				}
				// A node whose Credential Type holds any other value, or that has no Credential
				// Value child, is rejected here even if it carries a user name.
				if (CredType == FCredentialType && ValueIndex > - 1)
				{
					LastK = ANode[ValueIndex].ChildNodesCount - 1;
					for (int K = 0; K <= LastK; K++)
					{
						if (SBUtils.__Global.CompareContent(ANode[ValueIndex][K].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USERNAME))
						{
							FUsername = ANode[ValueIndex][K].ValueAsString;
						}
						if (SBUtils.__Global.CompareContent(ANode[ValueIndex][K].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PASSWORD))
						{
							FPassword = ANode[ValueIndex][K].ValueAsString;
						}
					}
					if (!IsSet())
					{
						throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPCredential Source)
		{
			// The type check comes before any field is changed, so a rejected source leaves this
			// object untouched.
			if (!(Source is TElKMIPPasswordCredential))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FUsername = (Source as TElKMIPPasswordCredential).Username;
			FPassword = (Source as TElKMIPPasswordCredential).Password;
		}

		public string Username
		{
			get
			{
				return FUsername;
			}
			set
			{
				FUsername = value;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				FPassword = value;
			}
		}
	}
}
