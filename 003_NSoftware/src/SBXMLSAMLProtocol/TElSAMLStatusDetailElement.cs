/*
 * Keeps the content of a SAML StatusDetail as an ordered list of generic TElSAMLElement objects,
 * one per element child, without interpreting what they contain. Loading wraps every element child
 * in document order. Saving writes a StatusDetail element in the SAML 2.0 protocol namespace and
 * appends each item's serialisation in list order. Assign deep-copies by creating a fresh element
 * for each source item. The list owns its items, so Cleanup frees each of them before emptying the
 * list.
 */
using SBXMLCore;
using SBXMLSAMLCore;
using SBLists;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLStatusDetailElement : TElSAMLElement
	{
		/// <summary>
		/// This list is created in the constructor and freed in Destroy. Clear and Cleanup empty it
		/// but keep the list object.
		/// </summary>
		protected ArrayList FList;
		
		private void Cleanup()
		{
			int I;
			TElSAMLElement FAssertion;
			int last = FList.Count - 1;
			for (I = 0; I <= last; I++)
			{
				FAssertion = FList[I] as TElSAMLElement;
				{
					object obj = FAssertion;
					SBUtils.__Global.FreeAndNil(ref obj);
					FAssertion = (TElSAMLElement)obj;
				}
			}
			// Removing the freed entries stops the indexer from returning them.
			FList.Clear();
		}

		protected TElSAMLElement GetElement(int Index)
		{
			TElSAMLElement result;
			// Out-of-range indexes give null instead of throwing, and the Elements indexer relies
			// on this.
			if ((Index >= 0) && (Index < FList.Count))
			{
				result = FList[Index] as TElSAMLElement;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected int GetElementCount()
		{
			int result = FList.Count;
			return result;
		}

		public TElSAMLStatusDetailElement() : base()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			Cleanup();
			{
				object obj = FList;
				SBUtils.__Global.FreeAndNil(ref obj);
				FList = (ArrayList)obj;
			}
			base.Destroy();
		}

		public override void Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusDetailElement))
			{
				throw new EElSAMLError("Invalid type cast");
			}
			base.Assign(Other);
			// Cleanup runs after base.Assign and frees this object's own items before the copies
			// are added, so the two objects never share item instances.
			Cleanup();
			int I;
			TElSAMLElement E;
			TElSAMLStatusDetailElement src = Other as TElSAMLStatusDetailElement;
			int last = src.FList.Count - 1;
			for (I = 0; I <= last; I++)
			{
				E = new TElSAMLElement();
				E.Assign(src.FList[I] as TElSAMLElement);
				FList.Add(E);
			}
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "LoadFromXML", "" + ("Element: " + Element.InnerXML));
			}
			if (Element == null)
			{
				throw new EElSAMLError(725003, "No XML element available.");
			}
			// Only the local name is checked; the namespace of the incoming element is not.
			if (!(Element.LocalName == "StatusDetail"))
			{
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			Clear();
			FXMLElement = Element;
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				// Text, comments and other non-element nodes are skipped.
				if (node is TElXMLDOMElement)
				{
					TElSAMLElement Elem = new TElSAMLElement();
					Elem.LoadFromXML(node as TElXMLDOMElement);
					FList.Add(Elem);
				}
				node = node.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "SaveToXML", "" + ("Document: " + Document.InnerXML));
			}
			TElXMLDOMElement result;
			int I;
			TElXMLDOMElement res = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "StatusDetail");
			int last = FList.Count - 1;
			for (I = 0; I <= last; I++)
			{
				result = (FList[I] as TElSAMLElement).SaveToXML(Document, Formatter);
				res.AppendChild(result);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusDetailElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		/// <summary>
		/// The list takes ownership of Elem, which Cleanup later frees.
		/// </summary>
		public int AddElement(TElSAMLElement Elem)
		{
			int result = FList.Add(Elem);
			return result;
		}

		/// <summary>
		/// Detaches the item without freeing it, so the caller becomes responsible for the removed
		/// item. Bad indexes are ignored.
		/// </summary>
		public void RemoveElement(int Index)
		{
			if ((Index >= 0) && (Index < FList.Count))
			{
				FList.RemoveAt(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Elements")]
		public TElSAMLElement this[int Index]
		{
			get
			{
				return GetElement(Index);
			}
		}

		public int ElementCount
		{
			get
			{
				return GetElementCount();
			}
		}
	}
}
