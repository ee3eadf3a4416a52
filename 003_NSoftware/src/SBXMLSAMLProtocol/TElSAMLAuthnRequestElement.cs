/*
 * Holds an authentication request element and converts it to and from XML. LoadFromXML lets the
 * base request type read the shared content, then reads seven optional attributes and five
 * optional child elements, creating a child object for each child it finds. SaveToXML works the
 * other way on the element the base type builds: it writes an attribute only when its field is set
 * and appends the children in a fixed order before DoAfterSave runs. Clear and Destroy share
 * Cleanup, which frees the owned child objects and puts the indices and Use flags back to their
 * unset values.
 */
using SBXMLCore;
using SBUtils;
using SBXMLSAMLCore;
using SBDumper;
using SBStrUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBXMLSAMLCore.__Global;
using Dumper = SBDumper.__Global;

/*
 * SBXMLSAMLProtocol is a unit for Elements of SAMLP
 */

namespace SBXMLSAMLProtocol
{
	// Note: --class--
	/// <summary>
	/// Represents the SAML 2.0 <c>AuthnRequest</c> type.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The &lt;AuthnRequest&gt; message is used to request that 
	/// the assertion issuer authenticate a principal and respond 
	/// with a subject confirmation assertion that contains a statement 
	/// attesting to the principal's authenticated identity. The assertion 
	/// issuer is determined from context, but may be further specified using 
	/// elements like the &lt;IDPList&gt; element. Once authenticated, the principal's 
	/// authenticated presence at the identified system entity may be optionally 
	/// honored by the responder using IsPassive element.
	/// </para>
	/// </remarks>
	public class TElSAMLAuthnRequestElement : TElSAMLRequestAbstractType
	{
		
		/// <summary>
		/// FForceAuthn and FIsPassive carry the values, but FUseForceAuthn and FUseIsPassive decide
		/// whether each one is read from or written to XML at all, so a false value and a missing
		/// attribute stay distinguishable.
		/// </summary>
		protected bool FForceAuthn;
		protected bool FUseForceAuthn;
		protected bool FIsPassive;
		protected bool FUseIsPassive;
		protected string FProtocolBinding;
		/// <summary>
		/// -1 marks an index as unset. The setters accept only 0 to 65535, so -1 can only come from
		/// the constructor or Cleanup, and SaveToXML leaves the attribute out in that case.
		/// </summary>
		protected int FAssertionConsumerServiceIndex;
		protected string FAssertionConsumerServiceURL;
		protected int FAttributeConsumingServiceIndex;
		protected string FProviderName;
		/// <summary>
		/// The five child elements are null when absent. Cleanup frees whatever object a field
		/// holds, so an object assigned through a property becomes owned by this element.
		/// </summary>
		protected TElSAMLSubjectElement FSubject;
		protected TElSAMLNameIDPolicyElement FNameIDPolicy;
		protected TElSAMLConditionsElement FConditions;
		protected TElSAMLRequestedAuthnContextElement FRequestedAuthnContext;
		protected TElSAMLScopingElement FScoping;

		// private
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			// The typed field goes through an object variable because the shared FreeAndNil takes
			// a reference to object. The result is written back so the caller's field reflects
			// what that helper left in its reference.
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		} // FreeAndNil

		/// <summary>
		/// Frees the three strings and five children and resets the unset markers. The ForceAuthn
		/// and IsPassive values themselves are kept, but they are no longer saved because their Use
		/// flags go false.
		/// </summary>
		private void Cleanup()
		{
			ReleaseString(ref FProtocolBinding);
			ReleaseString(ref FAssertionConsumerServiceURL);
			ReleaseString(ref FProviderName);

			FreeAndNil(ref FSubject);
			FreeAndNil(ref FNameIDPolicy);
			FreeAndNil(ref FConditions);
			FreeAndNil(ref FRequestedAuthnContext);
			FreeAndNil(ref FScoping);

			FAssertionConsumerServiceIndex = -1;
			FAttributeConsumingServiceIndex = -1;

			FUseForceAuthn = false;
			FUseIsPassive = false;
		} // Cleanup

		// protected
		protected void SetAssertionConsumerServiceIndex(int Value)
		{
			// Limits the index to the range of an unsigned 16-bit number. For example, an
			// attribute value of 70000 reaches here through StrToInt in LoadFromXML and throws,
			// while 0 and 65535 are both accepted.
			if (Value < 0 || Value > 65535)
			{
				throw new EElSAMLError("Invalid attribute value");
			}
			FAssertionConsumerServiceIndex = Value;
		}

		protected void SetAttributeConsumingServiceIndex(int Value)
		{
			if (Value < 0 || Value > 65535)
			{
				throw new EElSAMLError("Invalid attribute value");
			}
			FAttributeConsumingServiceIndex = Value;
		}

		// Note: --constructor--
		public TElSAMLAuthnRequestElement() : base()
		{
			FElementName = "AuthnRequest";
			// Strings start empty and indices start at -1, which are the values SaveToXML treats
			// as absent.
			FProviderName = EmptyString;
			FProtocolBinding = EmptyString;
			FAssertionConsumerServiceURL = EmptyString;
			FAssertionConsumerServiceIndex = -1;
			FAttributeConsumingServiceIndex = -1;
		}

		// Note: --destructor--
		public override void Destroy()
		{
			// Releases what this subclass owns before the inherited teardown runs.
			Cleanup();

			base.Destroy();
		}

		// Note: TElSAMLAuthnRequestElement.Clear
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Method[@name=&quot;Clear&quot;]/*" />
		public override void Clear()
		{
			// Resets this subclass's fields first and then the inherited ones, which readies the
			// object for a fresh LoadFromXML.
			Cleanup();

			base.Clear();
		}

		// Note: TElSAMLAuthnRequestElement.LoadFromXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Method[@name=&quot;LoadFromXML&quot;]/*" />
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode TempNode;
			TElXMLDOMElement NewElement;

			// The inherited request content is read first. This method adds only the AuthnRequest
			// attributes and children, and it does not call Clear itself.
			base.LoadFromXML(Element);

			// == load ForceAuthn
			TempNode = Element.Attributes.GetNamedItem("ForceAuthn");
			// The attribute's presence, not its value, sets the Use flag, so ForceAuthn="false" is
			// still written back on save.
			if (TempNode != null)
			{
				FForceAuthn = XMLStrToBool(((TElXMLDOMAttr)TempNode).Value);
				FUseForceAuthn = true;
			}

			// == load IsPassive
			TempNode = Element.Attributes.GetNamedItem("IsPassive");
			if (TempNode != null)
			{
				FIsPassive = XMLStrToBool(((TElXMLDOMAttr)TempNode).Value);
				FUseIsPassive = true;
			}

			// == load ProtocolBinding
			TempNode = Element.Attributes.GetNamedItem("ProtocolBinding");
			if (TempNode != null)
			{
				FProtocolBinding = ((TElXMLDOMAttr)TempNode).Value;
			}

			// == load AssertionConsumerServiceIndex
			TempNode = Element.Attributes.GetNamedItem("AssertionConsumerServiceIndex");
			if (TempNode != null)
			{
				// StrToInt parses the text and the setter range-checks it, so an index outside 0
				// to 65535 aborts the whole load with an EElSAMLError.
				SetAssertionConsumerServiceIndex(StrToInt(((TElXMLDOMAttr)TempNode).Value));
			}

			// == load AssertionConsumerServiceURL
			TempNode = Element.Attributes.GetNamedItem("AssertionConsumerServiceURL");
			if (TempNode != null)
			{
				FAssertionConsumerServiceURL = ((TElXMLDOMAttr)TempNode).Value;
			}

			// == load AttributeConsumingServiceIndex
			TempNode = Element.Attributes.GetNamedItem("AttributeConsumingServiceIndex");
			if (TempNode != null)
			{
				SetAttributeConsumingServiceIndex(StrToInt(((TElXMLDOMAttr)TempNode).Value));
			}

			// == load ProviderName
			TempNode = Element.Attributes.GetNamedItem("ProviderName");
			if (TempNode != null)
			{
				FProviderName = ((TElXMLDOMAttr)TempNode).Value;
			}

			// == load subject

			NewElement = SamlFindChildElement(Element, "Subject",
				"urn:oasis:names:tc:SAML:2.0:assertion");
			// Subject and Conditions are looked up in the assertion namespace and the other three
			// children in the protocol namespace. A child under the wrong namespace is not found,
			// and its field keeps its current value.
			if (NewElement != null)
			{
				// A child object is created only when its element is found, and that object parses
				// its own content.
				FSubject = new TElSAMLSubjectElement();

				FSubject.LoadFromXML(NewElement);
			}

			// == load nameid policy
			NewElement = SamlFindChildElement(Element, "NameIDPolicy",
				"urn:oasis:names:tc:SAML:2.0:protocol");
			if (NewElement != null)
			{
				FNameIDPolicy = new TElSAMLNameIDPolicyElement();

				FNameIDPolicy.LoadFromXML(NewElement);
			}

			// == load conditions
			NewElement = SamlFindChildElement(Element, "Conditions",
				"urn:oasis:names:tc:SAML:2.0:assertion");
			if (NewElement != null)
			{
				FConditions = new TElSAMLConditionsElement();

				FConditions.LoadFromXML(NewElement);
			}

			// == load RequestedAuthnContextElement
			NewElement = SamlFindChildElement(Element, "RequestedAuthnContext",
				"urn:oasis:names:tc:SAML:2.0:protocol");
			if (NewElement != null)
			{
				FRequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();

				FRequestedAuthnContext.LoadFromXML(NewElement);
			}

			// == load scoping
			NewElement = SamlFindChildElement(Element, "Scoping",
				"urn:oasis:names:tc:SAML:2.0:protocol");
			if (NewElement != null)
			{
				FScoping = new TElSAMLScopingElement();

				FScoping.LoadFromXML(NewElement);
			}
		} // LoadFromXML
		
		// Note: TElSAMLAuthnRequestElement.SaveToXML
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Method[@name=&quot;SaveToXML&quot;]/*" />
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result, T;

			// The base type builds the element with the shared request content, and the attributes
			// below are added to it.
			Result = base.SaveToXML(Document, Formatter);

			// Each attribute is written only when it is set: the Use flag for the two booleans, a
			// non-empty value for the strings, and a value other than -1 for the indices.
			if (FUseForceAuthn)
			{
				Result.SetAttribute("ForceAuthn", BoolToXMLStr(FForceAuthn));
			}

			if (FUseIsPassive)
			{
				Result.SetAttribute("IsPassive", BoolToXMLStr(FIsPassive));
			}

			if (FProtocolBinding != EmptyString)
			{
				Result.SetAttribute("ProtocolBinding", FProtocolBinding);
			}

			if (FAssertionConsumerServiceIndex != -1)
			{
				Result.SetAttribute("AssertionConsumerServiceIndex", 
					IntToStr(FAssertionConsumerServiceIndex));
			}

			if (FAssertionConsumerServiceURL != EmptyString)
			{
				Result.SetAttribute("AssertionConsumerServiceURL", FAssertionConsumerServiceURL);
			}

			if (FAttributeConsumingServiceIndex != -1)
			{
				Result.SetAttribute("AttributeConsumingServiceIndex", 
					IntToStr(FAttributeConsumingServiceIndex));
			}

			if (FProviderName != EmptyString)
			{
				Result.SetAttribute("ProviderName", FProviderName);
			}

			// Children are appended in the order Subject, NameIDPolicy, Conditions,
			// RequestedAuthnContext, Scoping, which is the sequence the SAML 2.0 AuthnRequest
			// schema requires. Reordering these blocks would produce XML that does not follow that
			// schema.
			if (FSubject != null)
			{
				T = FSubject.SaveToXML(Document, Formatter);
				Result.AppendChild(T);
			}

			if (FNameIDPolicy != null)
			{
				T = FNameIDPolicy.SaveToXML(Document, Formatter);
				Result.AppendChild(T);
			}

			if (FConditions != null)
			{
				T = FConditions.SaveToXML(Document, Formatter);
				Result.AppendChild(T);
			}

			if (FRequestedAuthnContext != null)
			{
				T = FRequestedAuthnContext.SaveToXML(Document, Formatter);
				Result.AppendChild(T);
			}

			if (FScoping != null)
			{
				T = FScoping.SaveToXML(Document, Formatter);
				Result.AppendChild(T);
			}

			// DoAfterSave is called after every attribute and child has been added, so it receives
			// the finished element.
			DoAfterSave(Document, Result);

			// The trace runs only when a dumper exists and its level is nonzero, so InnerXML is
			// not built otherwise.
			if (Dumper.Dumper != null && Dumper.Dumper.Level != 0 && Result != null)
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthnRequestElement",
					"SaveToXML", "Result: " + Result.InnerXML);
			return Result;
		} // SaveToXML
		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;ForceAuthn&quot;]/*" />
		public bool ForceAuthn
		{
			get
			{
				return FForceAuthn;
			} // Get
			set
			{
				// Setting ForceAuthn alone does not put it into the XML; UseForceAuthn must also
				// be true.
				FForceAuthn = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;IsPassive&quot;]/*" />
		public bool IsPassive
		{
			get
			{
				return FIsPassive;
			} // Get
			set
			{
				// As with ForceAuthn, the value is saved only while UseIsPassive is true.
				FIsPassive = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;UseForceAuthn&quot;]/*" />
		public bool UseForceAuthn
		{
			get
			{
				return FUseForceAuthn;
			} // Get
			set
			{
				FUseForceAuthn = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;UseIsPassive&quot;]/*" />
		public bool UseIsPassive
		{
			get
			{
				return FUseIsPassive;
			} // Get
			set
			{
				FUseIsPassive = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;ProtocolBinding&quot;]/*" />
		public string ProtocolBinding
		{
			get
			{
				return FProtocolBinding;
			} // Get
			set
			{
				// An empty string means absent, so assigning EmptyString drops ProtocolBinding
				// from the next save.
				FProtocolBinding = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;AssertionConsumerServiceIndex&quot;]/*" />
		public int AssertionConsumerServiceIndex
		{
			get
			{
				return FAssertionConsumerServiceIndex;
			} // Get
			set
			{
				// Assignment goes through the range check, so assigning -1 here throws. An index
				// cannot be put back to unset through this property; only Clear does that.
				SetAssertionConsumerServiceIndex(value);
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;AssertionConsumerServiceURL&quot;]/*" />
		public string AssertionConsumerServiceURL
		{
			get
			{
				return FAssertionConsumerServiceURL;
			} // Get
			set
			{
				FAssertionConsumerServiceURL = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;AttributeConsumingServiceIndex&quot;]/*" />
		public int AttributeConsumingServiceIndex
		{
			get
			{
				return FAttributeConsumingServiceIndex;
			} // Get
			set
			{
				// Same 0 to 65535 rule as AssertionConsumerServiceIndex, so -1 cannot be assigned
				// here either.
				SetAttributeConsumingServiceIndex(value);
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;ProviderName&quot;]/*" />
		public string ProviderName
		{
			get
			{
				return FProviderName;
			} // Get
			set
			{
				FProviderName = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;Subject&quot;]/*" />
		public TElSAMLSubjectElement Subject
		{
			get
			{
				return FSubject;
			} // Get
			set
			{
				// The assigned object becomes owned by this element, and Clear or Destroy frees it
				// through Cleanup.
				FSubject = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;NameIDPolicy&quot;]/*" />
		public TElSAMLNameIDPolicyElement NameIDPolicy
		{
			get
			{
				return FNameIDPolicy;
			} // Get
			set
			{
				FNameIDPolicy = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;Conditions&quot;]/*" />
		public TElSAMLConditionsElement Conditions
		{
			get
			{
				return FConditions;
			} // Get
			set
			{
				FConditions = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;RequestedAuthnContext&quot;]/*" />
		public TElSAMLRequestedAuthnContextElement RequestedAuthnContext
		{
			get
			{
				return FRequestedAuthnContext;
			} // Get
			set
			{
				FRequestedAuthnContext = value;
			}
		}

		// Note: --property--
		/// <include file="Docs.xml" path="Docs/Class[@name=&quot;TElSAMLAuthnRequestElement&quot;]/Property[@name=&quot;Scoping&quot;]/*" />
		public TElSAMLScopingElement Scoping
		{
			get
			{
				return FScoping;
			} // Get
			set
			{
				FScoping = value;
			}
		}
	}
}
