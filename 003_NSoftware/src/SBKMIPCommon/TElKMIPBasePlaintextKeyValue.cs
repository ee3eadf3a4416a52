/*
 * Gives plaintext key values a shared attribute list and a loader that walks a key value node's
 * children once. Derived loaders clear the object first, then call LoadAttributesFromNode to fill
 * FAttributes from every attribute child and to get the index of the key material child, which
 * they read themselves. The list is created in the constructor and freed in Destroy, so it lives
 * exactly as long as the key value.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBKMIPConstants;
using SBKMIPAttributes;
using Generics;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public  abstract class TElKMIPBasePlaintextKeyValue : TElKMIPKeyValue
	{
		/// <summary>
		/// Emptied by Clear; derived SaveToNode methods append it to the key value node after the
		/// key material, and only when it reports IsSet.
		/// </summary>
		protected SBKMIPAttributes.TElKMIPAttributesList FAttributes;
		
		protected internal virtual void Clear()
		{
			FAttributes.Clear();
		}
		
		protected int LoadAttributesFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int result;
			int ndx;
			int attrIndex;
			int keyMaterialIndex;
			SBKMIPAttributes.TElKMIPAttributeFactory newAttr;
			keyMaterialIndex = -1;
			newAttr = new SBKMIPAttributes.TElKMIPAttributeFactory();
			try
			{
				{ var _stop2 = ANode.ChildNodesCount - 1;
					int i;
					i = 0;
					// With no children _stop2 is -1 and this guard skips the do-while, so an empty
					// node ends in the missing key material error below.
					if (i <= _stop2)
					{
						do
						{
							ndx = i;
							if (SBUtils.__Global.CompareContent(ANode[ndx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL))
							{
								// A later key material child overwrites an earlier index, so the
								// last one wins.
								keyMaterialIndex = ndx;
							}
							if (SBUtils.__Global.CompareContent(ANode[ndx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
							{
								try
								{
									attrIndex = FAttributes.Add(newAttr.CreateInstance(ANode[ndx]));
									if (attrIndex >= 0)
									{
										FAttributes[attrIndex].LoadFromNode(ANode[ndx]);
									}
									else
									{
										throw new EElKMIPError("Invalid Key Value");
									}
								}
								catch (System.Exception E)
								{
									// Logs only when a dumper exists with a level other than
									// ddlNone; the bare throw then rethrows the original
									// exception, and any attributes added before it stay in the
									// list.
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPBasePlaintextKeyValue", "LoadAttributesFromNode", E.Message);
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPBasePlaintextKeyValue", "LoadAttributesFromNode", "Node with an error:");
										SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPBasePlaintextKeyValue", "LoadAttributesFromNode", ANode);
									}
									throw;
								}
							}
							i++;
						}
						while (!(i > _stop2));
					}}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the factory goes through an object local
				// and is cast back.
				object attrFactory = newAttr;
				SBUtils.__Global.FreeAndNil(ref attrFactory);
				newAttr = (SBKMIPAttributes.TElKMIPAttributeFactory)attrFactory;
			}
			if (keyMaterialIndex == -1)
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			result = keyMaterialIndex;
			return result;
		}
		
		public TElKMIPAttributesList Attributes
		{
			get
			{
				return FAttributes;
			}
		}
		
		public TElKMIPBasePlaintextKeyValue() :  base()
		{
			FAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
		}
		
		public override void Destroy()
		{
			object attributes = FAttributes;
			SBUtils.__Global.FreeAndNil(ref attributes);
			FAttributes = (SBKMIPAttributes.TElKMIPAttributesList)attributes;
			base.Destroy();
		}
	}
	
}
