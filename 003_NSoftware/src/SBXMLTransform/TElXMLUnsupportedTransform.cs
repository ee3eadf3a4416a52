/*
 * Provides a transform that accepts any algorithm URI and refuses to do any work. It has an empty
 * property set, and it throws error 725507 from SaveToXML and from every TransformData overload.
 * Clone and CreateInstance give new instances, with Clone also carrying over the algorithm URI and
 * XML element.
 */
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLCrypto;
using SBConstants;

namespace SBXMLTransform
{
    using System;
    using SBBaseClasses;

    public class TElXMLUnsupportedTransform : TElXMLTransform
    {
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

        /**
         * Retrieves the class Type of the class encapsulated by the class meta object.
         * <returns> The class Type of <code>TElXMLUnsupportedTransform</code>.
         */
            public override Type ActualType()
            {
                return typeof(TElXMLUnsupportedTransform);
            }


        /**
         * Returns an instance of <code>TElXMLUnsupportedTransform</code>. Called by the <code>Construct</code> method.
         * <returns> New instance of <code>TElXMLUnsupportedTransform</code>.</returns>
         */
            public override System.Object @new()
            {
                return new TElXMLUnsupportedTransform();
            }

        }

        /// <summary>
        /// Copying the algorithm URI and element lets the clone still report the algorithm it was
        /// created for.
        /// </summary>
        protected internal override TElXMLTransform Clone()
        {
            TElXMLTransform t_result;

            t_result = new TElXMLUnsupportedTransform();
            t_result.FTransformAlgorithmURI = FTransformAlgorithmURI;
            t_result.XMLElement = FXMLElement;
            return t_result;
        }

        public TElXMLUnsupportedTransform()
	        : base()
        {
            /* Transformation flags are combined in the TransformFlags set. */
            FTransformProperties = new TElSet(new Object[]{});
        }

        public override string GetDefaultTransformAlgorithmURI()
        {
            // Its default URI is EmptyXMLString, which is also the key that RegisterTransform
            // would use in its duplicate check.
            string t_result = SBXMLDefs.__Global.EmptyXMLString;
            return t_result;
        }
        
        public override bool IsTransformAlgorithmSupported(string Algorithm)
        {
            // This returns true for any input, including null. As a result, FindTransform would
            // return this object for any algorithm not matched earlier in the registry.
            bool t_result = true;
            return t_result;
        }

        public override TElXMLTransform CreateInstance()
        {
            TElXMLTransform t_result = new TElXMLUnsupportedTransform();
            return t_result;
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            // A transform of this kind cannot be written back to XML; the same error code is used
            // for every unsupported operation.
            throw new EElXMLTransformError(725507, "Unsupported transform.");
        }

        public override short TransformData(byte[] Data)
        {
            throw new EElXMLTransformError(725507, "Unsupported transform.");
        }

        public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
        {
            throw new EElXMLTransformError(725507, "Unsupported transform.");
        }

        public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
        {
            throw new EElXMLTransformError(725507, "Unsupported transform.");
        }

        public override TElXMLTransform.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    }
}
