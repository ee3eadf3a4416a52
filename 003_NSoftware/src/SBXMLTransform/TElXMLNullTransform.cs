using SBXMLTransform;

namespace SBXMLTransform
{
    using System;
    using SBBaseClasses;
    using SBXMLCore;
    using SBUtils;

    // Types

    /// <summary>
    /// The TElXMLNullTransform class implements the identity transformation,
    /// i.e. a data and node transformation that leaves the input as-is.
    /// </summary>
    public class TElXMLNullTransform : TElXMLTransform 
    {

        /// <summary>
        /// Class Type Definition.
        /// You pass a TElXMLNullTransform class instance to methods that require pointers to an object's
        /// class information. You don't construct class meta objects directly in your code.
        /// Do not create instances of this class. Use the Instance class constant instead.
        /// </summary>
        public new class MetaClass : TElXMLTransform.MetaClass
        {

            protected MetaClass()
            {
            }

            public static readonly MetaClass Instance;
            static MetaClass()
            {
                Instance = new MetaClass();
            }

        /// <summary>
        /// Retrieves the class Type of the class encapsulated by the class meta object.
            /// </summary>                                                              
            /// <returns> The class Type of TElXMLNullTransform.
        /// </returns>
            public override Type ActualType()
            {
                return typeof(TElXMLNullTransform);
            }

        /// <summary>
        /// Returns an instance of TElXMLNullTransform. Called by the <see cref="MetaClass.Construct"/> method.
        /// </summary>
            /// <returns> New instance of TElXMLNullTransform.</returns>
            public override System.Object @new()
            {
                return new TElXMLNullTransform();
            }

        }

        /// <summary>
        /// Used internally.
        /// </summary>
        /// <returns></returns>
        protected internal override TElXMLTransform Clone()
        {
            TElXMLTransform t_result;
            t_result = new TElXMLNullTransform();
            t_result.FTransformAlgorithmURI = FTransformAlgorithmURI;
            t_result.XMLElement = FXMLElement;
            return t_result;
        }
		
        /// <summary>
        /// Used internally.
        /// </summary>
        /// <param name="Transform"></param>
        /// <param name="ReverseOrder"></param>
        /// <returns></returns>
        protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
        {
            bool t_result;
            // Two null transforms can be merged, and a null transform merges with nothing else.
            t_result = (Transform is TElXMLNullTransform);
            return t_result;
        }
		
        public TElXMLNullTransform()
	        : base()
        {
            /* Transformation flags are combined in the TransformFlags set. */
            FTransformProperties = new TElSet(new Object[] { __Global.tpConcatenate, __Global.tpC14NCommutative });
        }

        /// <summary>
        /// Returns this transform&#39;s algorithm URI.
        /// </summary>
        /// <returns>
        /// Returns the string &#34;http://www.w3.org/2000/09/xmldsig#null&#34;.
        /// </returns>
        public override string GetDefaultTransformAlgorithmURI()
        {
            string t_result = ("http://www.w3.org/2000/09/xmldsig#null");
            return t_result;
        }
        
        /// <summary>
        /// Tests whether the current transform object supports the algorithm provided.
        /// </summary>
        /// <param name="Algorithm">
        /// The algorithm to test for.
        /// </param>
        /// <returns>
        /// True if the given algorithm is supported by this object, false otherwise.
        /// </returns>
        /// <remarks>
        /// This method is used to determine if a given transform algorithm is supported.
        /// </remarks>
        public override bool IsTransformAlgorithmSupported(string Algorithm)
        {
            bool t_result = (Algorithm == ("http://www.w3.org/2000/09/xmldsig#null"));
            return t_result;
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <returns>
        /// A new transform object.
        /// </returns>
        public override TElXMLTransform CreateInstance()
        {
            TElXMLTransform t_result = new TElXMLNullTransform();
            return t_result;
        }

        /// <summary>
        /// Initiates binary data transformation.
        /// </summary>
        /// <param name="Data">
        /// A byte array containing the data to transform.
        /// </param>
        /// <returns>
        /// Returns tdtBinary - The data transformation resulted in binary data. The
        /// resulting data can be retrieved by calling <see cref="TElXMLTransform.DataResult"/> or <see cref="TElXMLTransform.EncDataResult"/>.
        /// </returns>
        /// <remarks>
        /// This method takes the data that is given as a parameter and does not modify it.
        /// The return value will be the same regardless of the data given.
        /// </remarks>
        public override short TransformData(byte[] Data)
        {
            short t_result;
            ClearData();
            t_result = __Global.tdtBinary;
            // The input is copied, so later changes to the caller's array do not affect the
            // result.
            FTransformedData = SBUtils.__Global.CloneArray(Data);

            return t_result;
        }

        /// <summary>
        /// Initiates XML transformation.
        /// </summary>
        /// <param name="Node">
        /// The node to transform.
        /// </param>
        /// <param name="Reference">
        /// The reference node for <paramref name="Node"/>. When it is null, the parent
        /// of <paramref name="Node"/> is used.
        /// </param>
        /// <returns>
        /// Returns tdtNode - The data transformation resulted in a node. The
        /// resulting data can be retrieved by calling <see cref="TElXMLTransform.NodeResult"/>
        /// </returns>
        /// <remarks>
        /// This method takes the node and does not modify it.
        /// The return value will be the same regardless of the data given.
        /// </remarks>
        public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
        {
            short t_result;
            ClearData();
            t_result = __Global.tdtNode;
            // A null node yields tdtNode with no result node set.
            if (Node == null)
                return t_result;
            // The node is deep-cloned, so the result can be changed without touching the source
            // tree.
            FTransformedNode = Node.CloneNode(true);
            if (Reference != null)
                FReferenceNode = Reference;
            else
            {
                FReferenceNode = Node.ParentNode;
            }
            return t_result;
        }

        /// <summary>
        /// Used internally.
        /// </summary>
        /// <param name="Nodes"></param>
        /// <param name="Reference"></param>
        /// <returns></returns>
        public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
        {
            short t_result;
            int i;

            ClearData();
            t_result = __Global.tdtNodes;
            if ((Nodes == null) || (Nodes.GetFirstNode() == null))
                return t_result;
            // The result list shares the input's parent root and is created with the flag set to
            // false rather than the true used elsewhere, so it views the same nodes instead of
            // copying them.
            FTransformedNodes = new TElXMLDOMNodeList(Nodes.GetFirstNode().ParentNode, false);

            // Reference nodes are copied only when at least one is given; otherwise none are set.
            if ((Reference != null ? Reference.Length : 0) > 0)
            {
                FReferenceNodes = new TElXMLDOMNode[Reference != null ? Reference.Length : 0];
                if (Reference != null)
                {
                    for ( i = 0; i < Reference.Length; i++ )
                    {
                        FReferenceNodes[i] = Reference[i];
                    }
                }
            }
            return t_result;
        }        

        /// <summary>
        /// Gets the meta class of the current object.
        /// </summary>
        /// <returns>
        /// The meta class of the current object.
        /// </returns>
        public override TElXMLTransform.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    }
}
