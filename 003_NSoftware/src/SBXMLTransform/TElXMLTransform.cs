/*
 * Defines the abstract base for XML signature transforms. A transform loads and saves a Transform
 * element with an Algorithm attribute. Subclasses implement the three TransformData overloads,
 * which fill the shared result fields: transformed bytes, a node or node list, and the matching
 * reference nodes. ClearData frees earlier results and resets the shared state before a new run.
 * MetaClass gives each type a factory and a type lookup that subclasses override.
 */
namespace SBXMLTransform
{
	using System;

	using SBConstants;
	using SBSiginf;
	using SBUtils;
	using SBSignedBlob;
	using SBXMLNS;
	using SBXMLSec;
	using SBXMLSecExt;
	using SBStructUtils;
	using SBXMLTransform;
	using SBXMLProc;
	using SBXMLValidator;
	using SBXMLCore;
	using SBBaseClasses;
	using SBXMLDefs;
	using SBXMLConsts;

	/*
	Description: Base class for all transform classes.
	*/

	public abstract class TElXMLTransform : TElXMLCustomElement
	{
		protected internal string FTransformAlgorithmURI;
		protected internal TElSet FTransformProperties;

		/// <summary>
		/// Subclasses fill these during TransformData and ClearData frees them; the public
		/// properties expose and replace them directly.
		/// </summary>
		protected internal byte[] FTransformedData;
		protected internal TElXMLDOMNode FTransformedNode;
		protected internal TElXMLDOMNodeList FTransformedNodes;
		protected internal TElXMLDOMNode FReferenceNode;
		protected internal TElXMLDOMNode[] FReferenceNodes;
		/// <summary>
		/// Only Destroy frees this, not ClearData, so it outlives individual transform runs.
		/// </summary>
		protected internal TElXMLDOMDocument FLoadedDocument;

		public abstract short TransformData(byte[] Data);
		public abstract short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference);
		public abstract short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference);
		
		protected internal virtual void ClearData()
		{
			object TempObj = null;
			SBUtils.__Global.SetLength(ref FTransformedData, 0);
			TempObj = FTransformedNode;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTransformedNode = (TElXMLDOMNode) TempObj;
			TempObj = FTransformedNodes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTransformedNodes = (TElXMLDOMNodeList) TempObj;
			FReferenceNode = null;
			TempObj = FReferenceNodes;
			SBUtils.__Global.SetLength(ref TempObj, 0);
			FReferenceNodes = (TElXMLDOMNode[]) TempObj;
			// Besides the results, ClearData releases the algorithm URI and replaces the
			// properties with an empty set, so after a TransformData call neither holds what the
			// constructor or LoadFromXML set.
			SBUtils.__Global.ReleaseString(ref FTransformAlgorithmURI);
			FTransformProperties = new TElSet(new object[0]);
		}
		
		/// <summary>
		/// Returns null unless a subclass overrides it, so the base yields no copy.
		/// </summary>
		protected internal virtual TElXMLTransform Clone()
		{
			TElXMLTransform result = null;
			result = null;
			return result;
		}
		
		/// <summary>
		/// Returns false in the base; subclasses may override it.
		/// </summary>
		protected internal virtual bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
		{
			bool result = false;
			result = false;
			return result;
		}

		public TElXMLTransform() : base()
		{
			// This virtual call runs a subclass's override before that subclass's own constructor
			// body, so the override must not rely on the subclass's fields.
			FTransformAlgorithmURI = GetDefaultTransformAlgorithmURI();
			FTransformProperties = new TElSet(new object[0]);
			SBUtils.__Global.SetLength(ref FTransformedData, 0);
			FReferenceNodes = new TElXMLDOMNode[0];
			FTransformedNode = null;
			FTransformedNodes = null;
			FReferenceNode = null;
			FLoadedDocument = null;
		}

		public override void Destroy()
		{
			object TempObj = null;
			
			ClearData();
			TempObj = FLoadedDocument;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FLoadedDocument = (TElXMLDOMDocument) TempObj;
			base.Destroy();
		}

		public string TransformAlgorithmURI
		{
			get
			{
				return FTransformAlgorithmURI;
			}
			set
			{
				FTransformAlgorithmURI = value;
			}
		}
		
		public virtual string GetDefaultTransformAlgorithmURI()
		{
			string result = null;
			result = SBXMLDefs.__Global.EmptyXMLString;
			return result;
		}
		
		public virtual bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool result = false;
			result = false;
			return result;
		}
		
		public virtual TElXMLTransform CreateInstance()
		{
			throw new EElXMLTransformError("Abstract error");
		}
		
		public override void Clear()
		{
			base.Clear();
			// Clear leaves the algorithm empty. LoadFromXML then reads it from the element, while
			// SaveToXML writes whatever is set at that moment.
			FTransformAlgorithmURI = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElXMLTransformError(725003, "No XML element available.");
			FXMLElement = Element;
			FTransformAlgorithmURI = Element["Algorithm"];
			// The support check is virtual, and the base supports no algorithm, so only subclasses
			// can load successfully.
			if (!IsTransformAlgorithmSupported(FTransformAlgorithmURI))
				throw new EElXMLTransformError(725508, "Bad transform algorithm.");
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = null;
			if (Document == null)
				throw new EElXMLTransformError(725002, "No XML document available.");
			// Produces only the Transform element and its Algorithm attribute; subclasses append
			// their own children to this result.
			result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Transform");
			FXMLElement = result;
			result["Algorithm"] = FTransformAlgorithmURI;
			return result;
		}
		
		public byte[] TransformedData
		{
			get
			{
				return FTransformedData;
			}
			set
			{
				FTransformedData = value;
			}
		}

		public TElXMLDOMNode TransformedNode
		{
			get
			{
				return FTransformedNode;
			}
			set
			{
				FTransformedNode = value;
			}
		}
		
		public TElXMLDOMNodeList TransformedNodes
		{
			get
			{
				return FTransformedNodes;
			}
			set
			{
				FTransformedNodes = value;
			}
		}
		
		public TElXMLDOMNode ReferenceNode
		{
			get
			{
				return FReferenceNode;
			}
			set
			{
				FReferenceNode = value;
			}
		}
		
		public TElXMLDOMNode[] ReferenceNodes
		{
			get
			{
				return FReferenceNodes;
			}
			set
			{
				FReferenceNodes = value;
			}
		}
		
		public virtual MetaClass GetMetaClass()
		{
			return TElXMLTransform.MetaClass.Instance;
		}
		
		public class MetaClass
		{
            /// <summary>
            /// A single shared instance built by the static constructor; subclasses hide it with
            /// their own Instance.
            /// </summary>
            public static readonly TElXMLTransform.MetaClass Instance;

            protected MetaClass()
            {
		    }

		    static MetaClass()
		    {
				Instance = new TElXMLTransform.MetaClass();
            }

			public virtual Type ActualType()
			{
				return typeof(TElXMLTransform);
			}

			public virtual object @new()
			{
				throw new Exception("abstract method");
			}

		}

	}

}
