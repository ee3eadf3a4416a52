/*
 * Builds one error entry from a DAV response XML element and exposes its values read-only. It
 * reads href and status, which must be present in the DAV: namespace, and the optional error and
 * responsedescription children. A malformed element stops construction with an exception, so no
 * half-filled entry is created.
 */
using SBConstants;
using SBBaseClasses;
using SBWebDAVCommon;
using SBUtils;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;

namespace SBWebDAVClient
    {
	public partial class TElWebDAVErrorResponse : TSBDisposableBase
	{
        protected internal string FHref;
        protected internal string FStatus;
        protected internal string FError;
        protected internal string FDescription;

        public TElWebDAVErrorResponse(TElXMLDOMNode Node)
            : base()
        {
            TElXMLDOMNode H;
            // Node is cast to TElXMLDOMElement for each lookup, and each child is searched by name
            // in the DAV: namespace.
            H = SBXMLUtils.__Global.FindChildElement(Node as TElXMLDOMElement, "href", "DAV:", "");
            if (H == null)
            {
                // If href or status is absent, EElWebDAVClientError 178177 is thrown. If error or
                // responsedescription is absent, that field is left null.
                throw new EElWebDAVClientError(178177, "Invalid XML structure");
            }

            // The href text goes through DecodeXMLURL before it is stored, so URL returns the
            // decoded form.
            this.FHref = __Global.DecodeXMLURL((H as TElXMLDOMElement).TextContent);
            H = SBXMLUtils.__Global.FindChildElement(Node as TElXMLDOMElement, "status", "DAV:", "");
            if (H == null)
            {
                throw new EElWebDAVClientError(178177, "Invalid XML structure");
            }

            this.FStatus = (H as TElXMLDOMElement).TextContent;
            H = SBXMLUtils.__Global.FindChildElement(Node as TElXMLDOMElement, "error", "DAV:", "");
            if (H != null)
            {
                // TextContent keeps only the text inside the error element, not the names of any
                // child elements it contains.
                this.FError = (H as TElXMLDOMElement).TextContent;
            }

            H = SBXMLUtils.__Global.FindChildElement(Node as TElXMLDOMElement, "responsedescription", "DAV:", "");
            if (H != null)
            {
                this.FDescription = (H as TElXMLDOMElement).TextContent;
            }

        }

        /// <summary>
        /// Blanks all four strings before the base teardown, so the properties return empty strings
        /// afterwards.
        /// </summary>
        public override void Destroy()
        {
            this.FHref = "";
            this.FStatus = "";
            this.FError = "";
            this.FDescription = "";
            base.Destroy();
        }

        public string URL
        {
            get
            {
                return this.FHref;
            }
        }

        public string Status
        {
            get
            {
                return this.FStatus;
            }
        }

        public string Error
        {
            get
            {
                return this.FError;
            }
        }

        public string Description
        {
            get
            {
                return this.FDescription;
            }
        }
    }
}
