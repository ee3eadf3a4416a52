/*
 * Models an encrypted key element by extending the shared encrypted-type model with an optional
 * Recipient attribute and an optional CarriedKeyName child. Loading and saving both run the base
 * class first and then handle these two extra fields. An empty string stands for an absent value
 * throughout.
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

namespace SBXMLEnc
{
	public class TElXMLEncryptedKey : TElXMLEncryptedType
    {
	    protected internal string FCarriedKeyName;
	    protected internal string FRecipient;
    
    public TElXMLEncryptedKey() 
        : base()
    {
        FName = "EncryptedKey";
        FRecipient = EmptyXMLString;
        FCarriedKeyName = EmptyXMLString;
    }

        public override void Destroy()
        {
            // Releases this class's own strings before the base teardown runs.
            ReleaseString(ref FRecipient);
            ReleaseString(ref FCarriedKeyName);
            base.Destroy();
        }

        public override void Clear()
        {
            base.Clear();
            FRecipient = EmptyXMLString;
            FCarriedKeyName = EmptyXMLString;
        }

        public override bool IsEmpty()
        {
            // Counts as empty only when the base part is empty and both extra strings are null or
            // zero length.
            bool Result = base.IsEmpty() && (((FRecipient == null) ? 0 : FRecipient.Length) == 0) && (((FCarriedKeyName == null) ? 0 : FCarriedKeyName.Length) == 0);
            return Result;
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            
            // Recipient is an attribute of the element itself and is read after the base class has
            // loaded the shared parts.
            FRecipient = Element["Recipient"];
            
            TElXMLDOMElement AElement = SBXMLSec.__Global.FindChildElementEnc(Element, "CarriedKeyName");
            if (AElement != null)
            {
                // Surrounding whitespace is trimmed, so an indented text node yields just the bare
                // name.
                FCarriedKeyName = StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(AElement));
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement AElement;
            TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
            
            // The attribute is written only when non-empty, so a key with no recipient saves
            // without any Recipient attribute.
            if (((FRecipient == null) ? 0 : FRecipient.Length) > 0)
            {
                Result["Recipient"] = FRecipient;
            }
            
            if (((FCarriedKeyName == null) ? 0 : FCarriedKeyName.Length) > 0)
            {
                // Created in the XML Encryption namespace and appended after whatever children the
                // base save already added.
                AElement = Document.CreateElementNS("http://www.w3.org/2001/04/xmlenc#","CarriedKeyName");
                Result.AppendChild(AElement);
                SBXMLUtils.__Global.AddTextToXMLElement(FCarriedKeyName, AElement);
            }

            return Result;
        }

        public string CarriedKeyName { get { return FCarriedKeyName;} set { FCarriedKeyName = value; }}
        public string Recipient { get { return FRecipient;} set { FRecipient = value;}}
    }
}
