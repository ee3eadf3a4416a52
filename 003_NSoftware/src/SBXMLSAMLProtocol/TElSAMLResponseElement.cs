/*
 * Models a SAML Response that carries an ordered list of assertions on top of the status-response
 * content handled by the base type. Loading scans element children in the SAML 2.0 or 1.0
 * assertion namespace and builds a plain or encrypted assertion object for each Assertion or
 * EncryptedAssertion, giving each its own clone of the security handler. Saving appends the
 * assertions in list order after the base content. GetInstance picks the concrete response class
 * from the document element's local name without loading it, so the caller still has to run
 * LoadFromXML.
 */
using SBXMLCore;
using SBXMLSAMLCore;
using SBLists;

namespace SBXMLSAMLProtocol
{
	public class TElSAMLResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// These are assertions owned by this element: Cleanup hands them to FreeList, while
		/// RemoveAssertion only detaches them.
		/// </summary>
		protected ArrayList FAssertions;
		
		private void Cleanup()
		{
			SBXMLSAMLCore.__Global.FreeList(FAssertions);
		}

		protected TElSAMLAssertionType GetAssertion(int Index)
		{
			TElSAMLAssertionType result;
			// Out-of-range indexes give null rather than an exception, and the Assertions indexer
			// inherits this.
			if ((Index >= 0) && (Index < FAssertions.Count))
			{
				result = FAssertions[Index] as TElSAMLAssertionType;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected int GetAssertionCount()
		{
			int result = FAssertions.Count;
			return result;
		}

		public TElSAMLResponseElement() : base()
		{
			FAssertions = new ArrayList();
			FElementName = "Response";
		}

		public override void Destroy()
		{
			// The list contents go first through Cleanup, then the list object itself is freed.
			// Clear keeps the list object so it can be refilled.
			Cleanup();
			{
				object obj = FAssertions;
				SBUtils.__Global.FreeAndNil(ref obj);
				FAssertions = (ArrayList)obj;
			}
			base.Destroy();
		}

		new public static TElSAMLStatusResponseType GetInstance(TElXMLDOMDocument Doc)
		{
			TElXMLDOMElement el = Doc.DocumentElement;
			TElSAMLStatusResponseType result;
			// Only the local name is compared, so the namespace is ignored. Unknown names return
			// null.
			if (el.LocalName == "Response")
			{
				result = new TElSAMLResponseElement();
			}
			else if (el.LocalName == "LogoutResponse")
			{
				result = new TElSAMLLogoutResponseElement();
			}
			else if (el.LocalName == "ArtifactResponse")
			{
				result = new TElSAMLArtifactResponseElement();
			}
			else if (el.LocalName == "NameIDMappingResponse")
			{
				result = new TElSAMLNameIDMappingResponseElement();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				// Children in other namespaces, and other local names in these two, are skipped.
				if ((node is TElXMLDOMElement) && (node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" || (node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))
				{
					TElSAMLAssertionType assertion = null;
					if (node.LocalName == "Assertion")
					{
						assertion = new TElSAMLAssertionElement();
					}
					else if (node.LocalName == "EncryptedAssertion")
					{
						assertion = new TElSAMLEncryptedAssertionElement();
					}
					if (assertion != null)
					{
						// Each assertion gets its own clone, marked as owned by the assertion,
						// instead of sharing FHandler.
						if (FHandler != null)
						{
							assertion.Handler = FHandler.Clone() as TElSAMLSecurityHandler;
							assertion.OwnHandler = true;
						}
						assertion.LoadFromXML(node as TElXMLDOMElement);
						FAssertions.Add(assertion);
					}
				}
				node = node.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			int I;
			TElXMLDOMElement n;
			TElXMLDOMElement res = base.SaveToXML(Document, Formatter);
			int last = FAssertions.Count - 1;
			for (I = 0; I <= last; I++)
			{
				n = (FAssertions[I] as TElSAMLAssertionType).SaveToXML(Document, Formatter);
				res.AppendChild(n);
			}
			DoAfterSave(Document, res);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLResponseElement", "SaveToXML", "" + ("Result: " + res.InnerXML));
			}
			return res;
		}

		public int AddAssertion(TElSAMLAssertionType Assertion)
		{
			int result = FAssertions.Add(Assertion);
			return result;
		}

		public void RemoveAssertion(int Index)
		{
			if ((Index >= 0) && (Index < FAssertions.Count))
			{
				FAssertions.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Returns the live list, not a copy, so changes made through it alter what SaveToXML
		/// writes.
		/// </summary>
		public ArrayList GetAssertions()
		{
			ArrayList result = FAssertions;
			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Assertions")]
		public TElSAMLAssertionType this[int Index]
		{
			get
			{
				return GetAssertion(Index);
			}
		}

		public int AssertionCount
		{
			get
			{
				return GetAssertionCount();
			}
		}
	}
}
