/*
 * Wraps an arbitrary DOM node as a key-info item. LoadFromXML keeps a reference to the given node,
 * and SaveToXML deep-clones it into the target document, returning null when no node is set.
 * OwnNode decides whether Destroy frees the node or only drops the reference, and MetaClass
 * creates instances from that flag.
 */
using SBBaseClasses;
using SBUtils;
using System;
using SBXMLCore;
using SBXMLConsts;
using static SBUtils.__Global;

namespace SBXMLSec
{
	public class TElXMLKeyInfoNode : TElXMLKeyInfoItem
	{
		private TElXMLDOMNode FValue;
		private bool FOwnNode;

		/* TElXMLKeyInfoNode.LoadFromXML */
		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			// Only the reference is stored, so the node stays shared with its source document.
			FValue = Element;
		}

		/* TElXMLKeyInfoNode.SaveToXML */
		public override TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			TElXMLDOMNode Result;
			if (FValue != null)
				Result = FValue.CloneNode(true, Document);
			else
				Result = null;
			return Result;
		}

		public TElXMLKeyInfoNode(bool AOwnNode)
		{
			FOwnNode = AOwnNode;
			FValue = null;
		}

		public override void Destroy()
		{
			// The node is freed only when owned; otherwise the reference is cleared and the
			// caller's node outlives this item.
			if (FOwnNode)
			{
				object tempObject;

				tempObject = FValue;
				FreeAndNil(ref tempObject);
				FValue = (TElXMLDOMNode)tempObject;
			}
			else
				FValue = null;
			base.Destroy();
		}

		/* TElXMLKeyInfoNode.OwnNode */
		public bool OwnNode
		{
			get { return FOwnNode; }
			set { FOwnNode = value; }
		}

		/* TElXMLKeyInfoNode.Value */
		public TElXMLDOMNode Value
		{
			get { return FValue; }
			set { FValue = value; }
		}

		public virtual MetaClass GetMetaClass() { return TElXMLKeyInfoNode.MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() {}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public virtual Type ActualType()
			{
				return typeof(TElXMLKeyInfoNode);
			}

			public virtual object @new(bool AOwnNode) { return new TElXMLKeyInfoNode(AOwnNode); }
		}
	}
}
