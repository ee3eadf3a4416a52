namespace SBXMLAdES
{
	/// <summary>
	/// <para>This element contains references to all CA Certificates up to the TSA and its time-stamping certificate respectively. This can be used in particular for CAdES-C and XAdES-C as defined in section 5.5.2. Each of these certificates need to be validated.</para>
	/// <para>Note that this element only stores references to certificates that may have been loaded using the CertificateValues element, as defined in Section 4.4.3.2. If multiple CertificateValues elements are used in an electronic signature, some of the certificates referenced in the single CompleteCertificateRefs element may be stored in any of these CertificateValues elements.</para>
	/// <para>The CompleteCertificateRefs element is optional and, if present, SHALL appear only once.</para>
	/// </summary>
	/// <seealso cref="CertRefs">CertRefs Property</seealso>
	public class TElXMLCompleteCertificateRefs : SBXMLAdES.TElXMLAdESElement
	{
		protected System.String FID;
		protected SBXMLAdES.TElXMLCertIDList FCertRefs;

		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result = new SBXMLAdES.TElXMLCompleteCertificateRefs(AVersion);
			return Result;
		}

		public TElXMLCompleteCertificateRefs(short AVersion) : this(AVersion, "CompleteCertificateRefs", false)
		{
		}

		public TElXMLCompleteCertificateRefs(short AVersion, System.String AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLCompleteCertificateRefs(short AVersion, System.String AName, bool SupportedV141) : base(AVersion,
			 AName, SupportedV141)
		{
			// The CertRefs list always exists, which IsEmpty, Clear and SaveToXML rely on.
			FCertRefs = new SBXMLAdES.TElXMLCertIDList();
			FID = SBXMLDefs.Unit.EmptyXMLString;
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return SBXMLAdES.TElXMLCompleteCertificateRefs.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			public static readonly SBXMLAdES.TElXMLCompleteCertificateRefs.MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new SBXMLAdES.TElXMLCompleteCertificateRefs.MetaClass();
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLCompleteCertificateRefs);
			}

			public override System.Object @new(short AVersion)
			{
				return new TElXMLCompleteCertificateRefs(AVersion);
			}

			public override System.Object @new(short AVersion, System.String AName)
			{
				return new TElXMLCompleteCertificateRefs(AVersion, AName);
			}

			public override System.Object @new(short AVersion, System.String AName, bool SupportedV141)
			{
				return new TElXMLCompleteCertificateRefs(AVersion, AName, SupportedV141);
			}
		}

		public override void Destroy()
		{
			object a = FCertRefs;
			SBUtils.Unit.FreeAndNil(ref a);
			FCertRefs = (SBXMLAdES.TElXMLCertIDList) a;
			SBUtils.Unit.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}

		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.Unit.EmptyXMLString;
			FCertRefs.Clear();
		}

		public override System.Boolean IsEmpty()
		{
			// The element is empty when it has no Id and no references. A null Id counts as an
			// empty one.
			System.Boolean Result = (FID != null ? FID.Length : 0) == 0 && FCertRefs.Count == 0;
			return Result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// Id is overwritten on every load, even when the attribute is absent.
			FID = Element["Id"];
			SBXMLCore.TElXMLDOMElement Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "CertRefs", FNamespaceURI);
			if (Node != null)
			{
				// Only direct element children of CertRefs are read. The name is matched
				// case-insensitively on its local name, so any namespace prefix is accepted.
				for (SBXMLCore.TElXMLDOMNode n = Node.FirstChild; n != null; n = n.NextSibling)
				{
					if (n.NodeType == SBXMLCore.Unit.ntElement && SBStrUtils.Unit.StringToLowerInvariant(n.LocalName) == "cert")
					{
						// Each Cert is created at this element's version.
						SBXMLAdES.TElXMLCertID c = new SBXMLAdES.TElXMLCertID(FVersion);
						try
						{
							// A Cert that fails to load is freed and not added, and the error
							// propagates. Certs loaded before it stay in the list.
							c.LoadFromXML(n as SBXMLCore.TElXMLDOMElement);
							FCertRefs.Add(c);
						}
						catch (System.Exception )
						{
							object a = c;
							SBUtils.Unit.FreeAndNil(ref a);
							c = (SBXMLAdES.TElXMLCertID) a;
							throw;
						}
					}
				}
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Node;

			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// The Id attribute is written only when it is non-empty.
			if ((FID != null ? FID.Length : 0) > 0)
			{
				Result["Id"] = FID;
			}

			// CertRefs is always written, even when the list is empty.
			Node = Document.CreateElementNS(FNamespaceURI, "CertRefs");
			// The parent is pushed on the formatter while the children are appended to the
			// detached CertRefs node. This matches how the Cert children are nested for
			// formatting.
			SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
			for (System.Int32 i = 0; i <= FCertRefs.Count - 1; i++)
			{
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Node, FCertRefs[i], Document);
			}

			SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
			// CertRefs is attached to the result only after all of its children are added.
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, Node);
			return Result;
		}

		/// <summary>
		/// This attribute is OPTIONAL and, when present, MUST be an XML:ID to allow the element to be referenced from other places in the XML document instance.
		/// </summary>
		public System.String ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}

		/// <summary>
		/// <para>This element contains references to all CA Certificates up to the TSA and its time-stamping certificate respectively.</para>
		/// </summary>
		public SBXMLAdES.TElXMLCertIDList CertRefs
		{
			get
			{
				return FCertRefs;
			}
		}
	}
}
