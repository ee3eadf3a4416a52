/*
 * Turns an HTTP failure into readable exception text. If there is an error body, the text also
 * includes the code and message elements that the server put inside its XML error document.
 * FormatWithJson parses that body, looks up the child elements with GetNodeText and fills the
 * four-field template. When there is no body or it cannot be parsed, it falls back to the
 * two-field text that FormatWithHttp builds.
 */
using System;

using SBXMLCore;
using SBXMLDefs;
using SBXMLParser;
using SBDefs;
using SBUtils;
using SBStrUtils;

namespace SBAzureFileServiceDataStorage
{
    /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="__Global"]/*' />
    public partial class __Global

    {
        // helpers
        internal static String GetNodeText(TElXMLDOMNode XmlNode)
        {
            // A null node is not a TElXMLDOMElement, so a missing child from FindNode yields an
            // empty string instead of throwing.
            return XmlNode is TElXMLDOMElement ? (XmlNode as TElXMLDOMElement).TextContent : String.Empty;
        }

        internal static String FormatWithHttp(int AHttpStatus, String AHttpMessage)
        {
            String ret = String.Format(SServerHttpErrorTemplate, AHttpStatus, AHttpMessage);
    		return ret;
    	}

        /// <summary>
        /// Despite its name, this method parses the error body as XML. It always disposes of the
        /// document before returning.
        /// </summary>
        internal static String FormatWithJson(int HttpStatus, String HttpMessage, System.IO.Stream ErrorData)
        {
		    if (ErrorData == null)
		    {
			    return FormatWithHttp(HttpStatus, HttpMessage);
		    }
		    
    		String code = String.Empty;
    		String message = String.Empty;
    		
    		TElXMLDOMDocument xml = new TElXMLDOMDocument();
    		try
    		{
				try
				{
					// The body is parsed in strict mode as UTF-8. If it is malformed, the method
					// falls back at the next return, and the finally block still frees the
					// document.
					xml.LoadFromStream(ErrorData, false, TSBXMLParserMode.pmStrict, "utf-8", false); 
				}
				catch (Exception)
				{
					return FormatWithHttp(HttpStatus, HttpMessage);
				}
			    // Only a root element whose name is exactly Error is searched. Under any other
			    // root, code and message stay empty, and the result ends with the lines "Error
			    // code: " and "Summary: " left blank.
			    if (SBUtils.__Global.CompareStr(xml.DocumentElement.LocalName, CError) == 0)
			    {
				    TElXMLDOMNode node = xml.DocumentElement.FindNode(CCode);				    				    
				    code = GetNodeText(node);
				    
				    node = xml.DocumentElement.FindNode(CMessage);
				    message = GetNodeText(node);
			    }
		    }
		    finally
		    {
				object xmlObj = xml;
				SBUtils.__Global.FreeAndNil(ref xmlObj);
			}
			// An Error root that is missing Code or Message still reaches this point, with that
			// field empty.
			return String.Format(SServerXMLErrorTemplate, HttpStatus, HttpMessage, code, message);
	    }
	    
    }

}
