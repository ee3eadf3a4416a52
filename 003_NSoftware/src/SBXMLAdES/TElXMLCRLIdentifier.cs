namespace SBXMLAdES
{
	/// <summary>
	/// <para>This element identifies a CRL.</para>
	/// </summary>
	/// <seealso cref="Issuer">Issuer Property</seealso>
	/// <seealso cref="IssueTime">IssueTime Property</seealso>
	/// <seealso cref="Number">Number Property</seealso>
	/// <seealso cref="URI">URI Property</seealso>
	public class TElXMLCRLIdentifier : SBXMLAdES.TElXMLAdESElement
	{
		protected System.String FIssuer;
		protected System.String FIssueTime;
		protected System.Int32 FNumber;
		protected System.String FURI;

		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result = new SBXMLAdES.TElXMLCRLIdentifier(AVersion);
			return Result;
		}

		protected System.DateTime GetIssueTimeUTC()
		{
			// The stored text is converted on every read. The string form is the one that is kept
			// and serialized.
			System.DateTime Result = SBXMLUtils.Unit.XMLStringToDateTime(FIssueTime);
			return Result;
		}

		protected void SetIssueTimeUTC(System.DateTime Value)
		{
			// Setting the UTC time replaces the stored text with its XML date-time form.
			FIssueTime = SBXMLUtils.Unit.DateTimeToXMLString(Value);
		}

		public TElXMLCRLIdentifier(short AVersion) : this(AVersion, "CRLIdentifier", false)
		{
		}

		public TElXMLCRLIdentifier(short AVersion, System.String AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLCRLIdentifier(short AVersion, System.String AName, bool SupportedV141) : base(AVersion, AName, 
			SupportedV141)
		{
			FIssuer = SBXMLDefs.Unit.EmptyXMLString;
			FIssueTime = SBXMLDefs.Unit.EmptyXMLString;
			// -1 marks "no CRL number". IsEmpty and SaveToXML test for negative values.
			FNumber = -1;
			FURI = SBXMLDefs.Unit.EmptyXMLString;
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return SBXMLAdES.TElXMLCRLIdentifier.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			public static readonly SBXMLAdES.TElXMLCRLIdentifier.MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new SBXMLAdES.TElXMLCRLIdentifier.MetaClass();
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLCRLIdentifier);
			}

			public System.Object @new(short AVersion)
			{
				return new TElXMLCRLIdentifier(AVersion);
			}

			public System.Object @new(short AVersion, System.String AName)
			{
				return new TElXMLCRLIdentifier(AVersion, AName);
			}

			public override System.Object @new(short AVersion, System.String AName, bool SupportedV141)
			{
				return new TElXMLCRLIdentifier(AVersion, AName, SupportedV141);
			}
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseString(ref FIssuer);
			SBUtils.Unit.ReleaseString(ref FIssueTime);
			SBUtils.Unit.ReleaseString(ref FURI);
			base.Destroy();
		}

		public override void Assign(SBXMLAdES.TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}

		public override void Clear()
		{
			base.Clear();
			FIssuer = SBXMLDefs.Unit.EmptyXMLString;
			FIssueTime = SBXMLDefs.Unit.EmptyXMLString;
			FNumber = -1;
			FURI = SBXMLDefs.Unit.EmptyXMLString;
		}

		public override System.Boolean IsEmpty()
		{
			// The identifier is empty only when all three strings are empty or null and Number is
			// negative. A Number of 0 counts as present.
			System.Boolean Result = (((FIssuer != null ? FIssuer.Length : 0) == 0 && (FURI != null ? FURI.Length : 0) == 0) && (FIssueTime != null ? FIssueTime.Length : 0) == 0) && FNumber < 0;
			return Result;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			// URI is overwritten on every load, even when the attribute is absent.
			FURI = Element["URI"];
			SBXMLCore.TElXMLDOMElement Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "Issuer", FNamespaceURI);
			if (Node != null)
			{
				// Child text is trimmed. A missing child leaves the previous value in place.
				FIssuer = SBStrUtils.Unit.StringTrim(SBXMLUtils.Unit.GetStrictTextFromXMLElement(Node));
			}

			Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "IssueTime", FNamespaceURI);
			if (Node != null)
			{
				FIssueTime = SBStrUtils.Unit.StringTrim(SBXMLUtils.Unit.GetStrictTextFromXMLElement(Node));
			}

			Node = SBXMLSec.Unit.FindChildElementXAdES(Element, "Number", FNamespaceURI);
			if (Node != null)
			{
				// Text that does not parse as an integer keeps the current Number. For example,
				// "abc" leaves -1 unchanged.
				FNumber = SBStrUtils.Unit.StrToIntDef(SBStrUtils.Unit.StringTrim(SBXMLUtils.Unit.GetStrictTextFromXMLElement(Node)), FNumber);
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Node;

			SBXMLAdES.TElXMLCRLIdentifier _Self = this;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			// URI is an attribute and is written only when it is non-empty.
			if ((FURI != null ? FURI.Length : 0) > 0)
			{
				Result["URI"] = FURI;
			}

			// Issuer and IssueTime are always written, even when empty, in the order Issuer then
			// IssueTime.
			Node = Document.CreateElementNS(FNamespaceURI, "Issuer");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Node, FIssuer, SBXMLCore.Unit.tntNone);
			Node = Document.CreateElementNS(FNamespaceURI, "IssueTime");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Node, FIssueTime, SBXMLCore.Unit.tntNone);
			// Number is written only when it is 0 or greater, so the -1 sentinel never appears in
			// the output.
			if (_Self.Number >= 0)
			{
				Node = Document.CreateElementNS(FNamespaceURI, "Number");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, Node, SBStrUtils.Unit.IntToStr(_Self.Number), SBXMLCore.Unit.tntNone);
			}

			return Result;
		}

		/// <summary>
		/// <para>This element shall contain the issuer of the CRL, as extracted from it.</para>
		/// </summary>
		public System.String Issuer
		{
			get
			{
				return FIssuer;
			}
			set
			{
				FIssuer = value;
			}
		}

		/// <summary>
		/// <para>This element shall contain the <code>thisUpdate</code> parameter in the CRL.</para>
		/// </summary>
		public System.String IssueTime
		{
			get
			{
				return FIssueTime;
			}
			set
			{
				FIssueTime = value;
			}
		}

		/// <summary>
		/// A DateTime view of IssueTime, converted through the XML date-time string both ways.
		/// </summary>
		public System.DateTime IssueTimeUTC
		{
			get
			{
				SBXMLAdES.TElXMLCRLIdentifier _Self = this;
				return _Self.GetIssueTimeUTC();
			}
			set
			{
				SBXMLAdES.TElXMLCRLIdentifier _Self = this;
				_Self.SetIssueTimeUTC(value);
			}
		}

		/// <summary>
		/// <para>This element, if present, shall contain the value of the CRL number extension, if present within the CRL.</para>
		/// </summary>
		public System.Int32 Number
		{
			get
			{
				return FNumber;
			}
			set
			{
				FNumber = value;
			}
		}

		/// <summary>
		/// This element shall be present whenever the signature policy in question makes provision for storing full CRLs and/or indicates that the CRLs are to be stored by reference but wants to allow backward compatibility with implementations conforming to previous versions of this document. In this latter case, all the four elements shall be present. In all the other cases, the element may or may not be present.
		/// </summary>
		public System.String URI
		{
			get
			{
				return FURI;
			}
			set
			{
				FURI = value;
			}
		}
	}
}
