/*
 * Represents an XML Encryption EncryptionMethod element: an Algorithm attribute plus an optional
 * key size, OAEP parameters and digest method. LoadFromXML first resets every field, then checks
 * the element, then fills each field from its attribute or child element. SaveToXML builds a fresh
 * element and writes only the fields that hold a value, so an unset field round-trips as absent.
 * Both methods store the element they last touched in FXMLElement. OAEP parameters are held as raw
 * bytes and carried in XML as Base64 text.
 */
using SBXMLDefs;
using SBXMLCore;
using SBUtils;
using SBXMLUtils;
using SBStrUtils;
using SBXMLSec;
using SBXMLEnc;
using static SBXMLDefs.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLUtils.__Global;

namespace SBXMLEnc
{
	public class TElXMLEncryptionMethodType : TElXMLCustomElement
    {
	    protected internal string FAlgorithm;
	    protected internal int FKeySize;
	    protected internal byte[] FOAEPparams;

        protected internal string FDigestMethod;

        /// <summary>
        /// The OAEPparams property setter routes through here, storing the result of CloneArray
        /// instead of assigning the value directly.
        /// </summary>
        protected internal void SetOAEPparams( byte[] Value )
        {
            FOAEPparams = CloneArray(Value);
        }
    
    public TElXMLEncryptionMethodType() 
        : base()
    {
        FAlgorithm = EmptyXMLString;
        FDigestMethod = EmptyXMLString;
        SetLength( ref FOAEPparams, 0 );
        // A key size of zero means none; SaveToXML writes KeySize only when it is positive.
        FKeySize = 0;
    }

        public override void Destroy()
        {
            ReleaseArray( ref FOAEPparams );
            ReleaseString( ref FAlgorithm );
            ReleaseString( ref FDigestMethod );
            base.Destroy();
        }

        public override void Clear()
        {
            base.Clear();
            FAlgorithm = EmptyXMLString;
            FKeySize = 0;
            SetLength( ref FOAEPparams, 0);
            FDigestMethod = EmptyXMLString;
        }


        public bool IsEmpty()
        {
            // All four fields must be unset: no algorithm or digest text, a key size of zero or
            // below, and no OAEP bytes. For example, a KeySize of 128 alone makes this non-empty.
            bool Result = (((FAlgorithm == null) ? 0 : FAlgorithm.Length) == 0 && (FKeySize <= 0) && (((FOAEPparams == null) ? 0 : FOAEPparams.Length) == 0)) && (((FDigestMethod == null) ? 0 : FDigestMethod.Length) == 0);
            return Result;
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            string Text = null;
            TElXMLDOMElement AElement;
            // Clearing first means fields missing from this element end up at their defaults
            // rather than keeping values from an earlier load.
            Clear();
            if (Element == null)
                throw new EElXMLEncryptedDataStructureError(725003, "No XML element available.");
            // The local name must be EncryptionMethod, and the namespace test passes if either the
            // namespace URI matches or the prefix is xenc.
            if (Element.LocalName != "EncryptionMethod" ||
              (Element.NamespaceURI != "http://www.w3.org/2001/04/xmlenc#" && Element.Prefix != "xenc"))
                throw new EElXMLEncryptedDataStructureError(725009, "Invalid XML element.");
            
            FXMLElement = Element;
            
            FAlgorithm = Element["Algorithm"];

            {
                AElement = SBXMLSec.__Global.FindChildElementEnc(Element, "KeySize");
                if (AElement != null)
                {
                    // The text is trimmed before StrToInt, so whitespace around the number is
                    // accepted.
                    Text = StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
                    FKeySize = StrToInt(Text);
                }
                
                AElement = SBXMLSec.__Global.FindChildElementEnc(Element, "OAEPparams");
                if (AElement != null)
                {
                    Text = SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement);
                    // Unlike KeySize, the Base64 text is passed on untrimmed.
                    FOAEPparams = ConvertFromBase64String(Text);
                }
            }
            
            // DigestMethod is looked up with the signature-side helper, matching SaveToXML, which
            // writes it in the XML Signature namespace. Only its Algorithm attribute is kept.
            AElement = SBXMLSec.__Global.FindChildElementSig(Element, "DigestMethod");
            if (AElement != null)
            {
                FDigestMethod = AElement["Algorithm"];
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement AElement;
            string Text = null;
            if (Document == null)
                throw new EElXMLEncryptionError(725002, "No XML document available.");

            // A new element is created on every call, and FXMLElement is repointed to it.
            TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#", "EncryptionMethod");            
            
            FXMLElement = Result;

            if (((FAlgorithm == null) ? 0 : FAlgorithm.Length) > 0)
                Result["Algorithm"] = FAlgorithm;
            try
            {
                // A value of zero or less omits the child; for example, 256 is written as the text
                // "256".
                if (KeySize > 0)
                {
                    AElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#","KeySize");
                    Text = IntToStr(FKeySize);
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, AElement, Text, 0);
                }
                
                if (((FOAEPparams == null) ? 0 : FOAEPparams.Length) > 0)
                {
                    AElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#","OAEPparams");
                    // The raw OAEP bytes are Base64-encoded into element text, which mirrors the
                    // decode in LoadFromXML.
                    Text = ConvertToBase64String(FOAEPparams);
                    TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, AElement, Text, 1);
                }

                if (((DigestMethod == null) ? 0 : DigestMethod.Length) > 0)
                {
                    AElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#","DigestMethod");
                    AElement["Algorithm"] = FDigestMethod;
                    TElXMLCustomFormatter.AppendElement(Formatter, Result, AElement);                    
                }
                
            }
            finally
            {
                // Text is released even if one of the appends throws.
                ReleaseString(ref Text);
            }

            return Result;
        }

        public string Algorithm { get { return FAlgorithm;} set { FAlgorithm = value; }}
        public int KeySize { get { return FKeySize; } set { FKeySize = value; }}
        public byte[] OAEPparams { get { return FOAEPparams;} set { SetOAEPparams(value); } }
        public string DigestMethod { get { return FDigestMethod; } set { FDigestMethod = value; }}
    }
}
