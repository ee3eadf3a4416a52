// XML core helper classes split out of SBXMLCore/SecureBlackboxCore.cs and TElXMLCustomElement split out of
// SBASiCContainer/SBASiCPS.Internal.cs.
using System;
namespace SBXMLCore {
    internal class tRandomData : SBBaseClasses.TSBDisposableBase {
        internal string s1;
        internal string s2;
        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref s1);
            SBUtils.__Global.ReleaseString(ref s2);
            base.Destroy();
        }
        public tRandomData() {
        }
    }
    internal class TAttCmp : System.Collections.IComparer {
        public int Compare(object Item1, object Item2) {
            TElXMLDOMAttr first = Item1 as TElXMLDOMAttr;
            TElXMLDOMAttr second = Item2 as TElXMLDOMAttr;
            string firstPrefix = first.Prefix;
            string secondPrefix = second.Prefix;
            int result;
            // Attributes with equal prefixes are ordered by local name only; otherwise
            // xmlns-prefixed attributes come first and the rest are ordered by namespace URI,
            // falling back to local name on a tie.
            if (firstPrefix != secondPrefix) {
                if (firstPrefix == "xmlns") {
                    result = -1;
                } else if (secondPrefix == "xmlns") {
                    result = 1;
                } else {
                    result = string.CompareOrdinal(first.NamespaceURI, second.NamespaceURI);
                }
            } else {
                result = 0;
            }
            SBUtils.__Global.ReleaseString(ref firstPrefix);
            SBUtils.__Global.ReleaseString(ref secondPrefix);
            if (result == 0) {
                result = string.CompareOrdinal(first.LocalName, second.LocalName);
            }
            return result;
        }
        public TAttCmp() {
        }
    }
    public class TElXMLDOMNotation : TElXMLDOMNode {
        protected internal string fNodeName;
        protected internal string fPublicID;
        protected internal string fSystemID;
        protected internal override int GetNodeType() {
            // 12 is the DOM node type for a notation.
            int nodeType = 12;
            return nodeType;
        }
        protected internal override string GetLocalName() {
            string localName = fNodeName;
            return localName;
        }
        protected internal TElXMLDOMNotation(TElXMLDOMDocument aOwner) : base(aOwner) {
            fNodeName = SBXMLDefs.__Global.EmptyXMLString;
            fPublicID = SBXMLDefs.__Global.EmptyXMLString;
            fSystemID = SBXMLDefs.__Global.EmptyXMLString;
        }
        /// <summary>
        /// Notations are never parsed from a stream; false is always returned and nothing is
        /// written on save.
        /// </summary>
        protected internal override bool ParseFromStream(short Mode, bool aReload) {
            bool parsed = false;
            return parsed;
        }
        protected internal override void InternalSaveToStream(short aMethod) {
        }
        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref fNodeName);
            SBUtils.__Global.ReleaseString(ref fPublicID);
            SBUtils.__Global.ReleaseString(ref fSystemID);
            base.Destroy();
        }
        public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner) {
            // Notations have no children, so Deep has no effect on the copy.
            TElXMLDOMNotation clone = new TElXMLDOMNotation(aCloneOwner);
            clone.fNodeName = fNodeName;
            clone.fPublicID = fPublicID;
            clone.fSystemID = fSystemID;
            TElXMLDOMNode node = clone;
            return node;
        }
        public string PublicID {
            get {
                return fPublicID;
            }
        }
        public string SystemID {
            get {
                return fSystemID;
            }
        }
    }
    internal class TPushedData : SBBaseClasses.TSBDisposableBase {
        internal string Data;
        internal string Marker;
        internal int Pos;
        internal int LastPos;
        internal int StoredPos;
        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref Data);
            SBUtils.__Global.ReleaseString(ref Marker);
            base.Destroy();
        }
        public TPushedData() {
        }
    }
    internal static class TElXMLDelayLoadModeType {
        public static short Value;
    }
    internal static class TElXMLDelayLoadMode {
        public static short Value;
    }
}

namespace SBXMLCore {
  using SBBaseClasses;
  
  /// <summary>
  /// Base class for objects mapped to a DOM element. XMLElement holds the element last loaded or
  /// saved, and Clear drops it.
  /// </summary>
  public abstract class TElXMLCustomElement : TSBDisposableBase {
    protected TElXMLDOMElement FXMLElement;
    
    public TElXMLCustomElement() : base() {
      FXMLElement = null;
    }
    
    public override void Destroy()  {
      FXMLElement = null;
      base.Destroy();
    }
    
    public virtual void Clear()  {
      FXMLElement = null;
    }
    
    /// <summary>
    /// Saves without a formatter.
    /// </summary>
    public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document)  {
      TElXMLDOMElement Result = SaveToXML(Document, null);
      return Result;
    }
    
    public abstract void LoadFromXML(TElXMLDOMElement Element);
    
    public abstract TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter);
    
    public TElXMLDOMElement XMLElement
    {
      get
      {
        return FXMLElement;
      }
      set {
        FXMLElement = value;
      }
    }
    
  }
  
}
