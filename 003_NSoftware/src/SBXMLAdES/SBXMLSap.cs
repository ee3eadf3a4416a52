/*
 * Maps two groups of signed XAdES properties between objects and XML DOM elements: signature-level
 * ones (signing time, certificates, policy, production place, signer role) and data-object-level
 * ones (formats, commitments, timestamps). Each class keeps its child objects in protected fields
 * and has LoadFromXML to fill them from an element. SaveToXML rebuilds the element, IsEmpty
 * reports whether anything is set, and Clear resets everything. The version number passed to the
 * constructors decides which children exist, which are read and which are written, and it must
 * match on both the load and the save path. Each class has a MetaClass singleton that creates
 * instances from a version and name.
 */
using System;

namespace SBXMLAdES
{
	/// <summary>
	/// This class represents the &lt;xades:SignedSignatureProperties&gt; XMLAdES element
	/// and all its child elements.
	/// </summary>
	public class TElXMLSignedSignatureProperties : TElXMLAdESElement
	{
		/// <summary>
		/// Created in the constructor and never null until Destroy; Clear resets it in place
		/// instead of replacing it.
		/// </summary>
		protected TElXMLSignaturePolicyIdentifier FSignaturePolicyIdentifier;
		protected TElXMLCertIDList FSigningCertificate;
		protected TElXMLCertIDListV2 FSigningCertificateV2;
		/// <summary>
		/// Kept as the XML text form; SignedTimeUTC converts to and from it on every access.
		/// </summary>
		protected string FSignedTime;
		/// <summary>
		/// Null until first read through its property, so IsEmpty and SaveToXML treat null as
		/// "nothing to write".
		/// </summary>
		protected TElXMLSignerRole FSignerRole;
		protected TElXMLSignerRoleV2 FSignerRoleV2;
		protected TElXMLSignatureProductionPlace FSignatureProductionPlace;
		protected TElXMLSignatureProductionPlaceV2 FSignatureProductionPlaceV2;
		protected string FID;

		/// <summary>
		/// Boxes the typed field into an object reference so SBUtils.__Global.FreeAndNil can be
		/// called on it, then copies the result back into the caller's field.
		/// </summary>
		private static void FreeAndNil<T>(ref T Value) where T : class
		{
			object Obj = Value;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Value = (T)Obj;
		}

		/// <summary>
		/// Returns a fresh, empty instance with the same version but the default element name and
		/// flag.
		/// </summary>
		protected override TElXMLAdESElement CreateInstance(short AVersion) 
		{
			TElXMLAdESElement Result = new TElXMLSignedSignatureProperties(AVersion);
			return Result;
		}

		/// <summary>
		/// Creates the child with this element's version on first use, so merely reading the
		/// property makes the field non-null; IsEmpty still reports it as empty until content is
		/// set.
		/// </summary>
		protected TElXMLSignatureProductionPlace GetSignatureProductionPlace()
		{
			if (FSignatureProductionPlace == null)
				FSignatureProductionPlace = new TElXMLSignatureProductionPlace(FVersion);

			return FSignatureProductionPlace;
		}

		protected TElXMLSignatureProductionPlaceV2 GetSignatureProductionPlaceV2()
		{
			if (FSignatureProductionPlaceV2 == null)
				FSignatureProductionPlaceV2 = new TElXMLSignatureProductionPlaceV2(FVersion);

			return FSignatureProductionPlaceV2;
		}

		protected TElXMLSignerRole GetSignerRole()
		{
			if (FSignerRole == null)
				FSignerRole = new TElXMLSignerRole(FVersion);

			return FSignerRole;
		}

		protected TElXMLSignerRoleV2 GetSignerRoleV2()
		{
			if (FSignerRoleV2 == null)
				FSignerRoleV2 = new TElXMLSignerRoleV2(FVersion);

			return FSignerRoleV2;
		}

		/// <summary>
		/// Parses FSignedTime each time, so whatever text SignedTime holds is what gets converted.
		/// </summary>
		protected DateTime GetSignedTimeUTC()
		{
			DateTime Result;
			Result = SBXMLUtils.__Global.XMLStringToDateTime(FSignedTime);
			return Result;
		}

		protected void SetSignedTimeUTC(DateTime Value)
		{
			FSignedTime = SBXMLUtils.__Global.DateTimeToXMLString(Value);
		}

		protected void SetID(string Value)
		{
			FID = Value;
		}


		/// <summary>
		/// Uses "SignedSignatureProperties" as the element name and false for SupportedV141.
		/// </summary>
		public TElXMLSignedSignatureProperties(short AVersion) : this(AVersion, "SignedSignatureProperties", false)
		{
		}

		public TElXMLSignedSignatureProperties(short AVersion, string AName) : 
			this(AVersion, AName, false)
		{
		}

		public TElXMLSignedSignatureProperties(short AVersion, string AName, bool SupportedV141) : 
			base(AVersion, AName, SupportedV141)
		{
			// These three children always exist; the optional role and place children start as
			// null and are created lazily by their getters.
			FSignaturePolicyIdentifier = new TElXMLSignaturePolicyIdentifier(AVersion);
			FSigningCertificate = new TElXMLCertIDList();
			FSigningCertificateV2 = new TElXMLCertIDListV2(AVersion, "SigningCertificateV2");
			FSignedTime = SBXMLDefs.__Global.EmptyXMLString;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FSignerRole = null;
			FSignerRoleV2 = null;
			FSignatureProductionPlace = null;
			FSignatureProductionPlaceV2 = null;
		}

		/// <summary>
		/// Releases every owned child, including any object a caller assigned through a property
		/// setter.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FSignaturePolicyIdentifier);
			FreeAndNil(ref FSigningCertificate);
			FreeAndNil(ref FSigningCertificateV2);
			FreeAndNil(ref FSignerRole);
			FreeAndNil(ref FSignerRoleV2);
			FreeAndNil(ref FSignatureProductionPlace);
			FreeAndNil(ref FSignatureProductionPlaceV2);
			SBUtils.__Global.ReleaseString(ref FSignedTime);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}

		/// <summary>
		/// Mandatory children are cleared in place, but the optional ones are released and set to
		/// null, so a reference a caller still holds to an old SignerRole or production place no
		/// longer belongs to this object; the next getter call creates a new one.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FSignaturePolicyIdentifier.Clear();
			FSigningCertificate.Clear();
			FSigningCertificateV2.Clear();
			FSignedTime = SBXMLDefs.__Global.EmptyXMLString;

			FID = SBXMLDefs.__Global.EmptyXMLString;

			FreeAndNil(ref FSignerRole);
			FreeAndNil(ref FSignerRoleV2);
			FreeAndNil(ref FSignatureProductionPlace);
			FreeAndNil(ref FSignatureProductionPlaceV2);
		}

		/// <summary>
		/// Only true when every part is empty; a null optional child counts as empty, so an element
		/// with just an Id set is not empty.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result =
				FSignaturePolicyIdentifier.IsEmpty() &&
				(FID == null || FID.Length==0) &&
				FSigningCertificate.Count == 0 &&
				FSigningCertificateV2.IsEmpty() &&
				(FSignedTime == null || FSignedTime.Length == 0) &&
				(((FSignerRole != null) ? FSignerRole.IsEmpty() : true)) &&
				(((FSignerRoleV2 != null) ? FSignerRoleV2.IsEmpty() : true)) &&
				(((FSignatureProductionPlace != null) ? FSignatureProductionPlace.IsEmpty() : true)) &&
				(((FSignatureProductionPlaceV2 != null) ? FSignatureProductionPlaceV2.IsEmpty() : true));
			return Result;
		}

		/// <summary>
		/// Read order does not matter here, because each child is looked up by name; unknown
		/// children are ignored.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElXMLSignedSignatureProperties This = this;

			base.LoadFromXML(Element);

			// Under version 1 any Id attribute in the input is dropped.
			if (FVersion == 1)
				FID = "";
			else
				FID = Element["Id"];

			SBXMLCore.TElXMLDOMElement CurElement;
			CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningTime", FNamespaceURI);

			// Surrounding whitespace in the element text is trimmed before it is stored.
			if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
				FSignedTime = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(CurElement));

			CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningCertificate", FNamespaceURI);
			if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
			{
				// Only element children whose local name is "cert" in any letter case are read;
				// text nodes and other elements are skipped.
				for (SBXMLCore.TElXMLDOMNode Node = CurElement.FirstChild; Node != null; Node = Node.NextSibling)
				{
					if (Node.NodeType == SBXMLCore.TXMLNodeType.Element && SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "cert")
					{
						TElXMLCertID CertID = new TElXMLCertID(FVersion);
						try
						{
							// If a certificate fails to load, it is released and the exception
							// propagates, while certificates already added stay in the list.
							CertID.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
							FSigningCertificate.Add(CertID);
						}
						catch 
						{
							FreeAndNil(ref CertID);
							throw;
						}
					}
				}
			}

			CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignaturePolicyIdentifier", FNamespaceURI);
			// When the element is absent, SignaturePolicyImplied is set to false rather than
			// leaving whatever the policy held before.
			if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
				This.SignaturePolicyIdentifier.LoadFromXML(CurElement);
			else
				This.SignaturePolicyIdentifier.SignaturePolicyImplied = false;

			CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignatureProductionPlace", FNamespaceURI);
			// Going through the property creates the child on demand, so it exists only when the
			// input contains the element.
			if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
				This.SignatureProductionPlace.LoadFromXML(CurElement);

			CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignerRole", FNamespaceURI);
			if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
				This.SignerRole.LoadFromXML(CurElement);

			// The V2 variants are read only for versions other than 1 and 2; for those two
			// versions any such elements in the input are ignored.
			if (FVersion != 1 && FVersion != 2)
			{
				CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SigningCertificateV2", FNamespaceURI);
				if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
					FSigningCertificateV2.LoadFromXML(CurElement);

				CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignatureProductionPlaceV2", FNamespaceURI);
				if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
					This.SignatureProductionPlaceV2.LoadFromXML(CurElement);

				CurElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "SignerRoleV2", FNamespaceURI);
				if (((SBXMLCore.TElXMLDOMElement)CurElement) != null)
					This.SignerRoleV2.LoadFromXML(CurElement);
			}
		}

		/// <summary>
		/// Children are written in a fixed order: SigningTime, SigningCertificate,
		/// SigningCertificateV2, SignaturePolicyIdentifier, SignatureProductionPlace, its V2 form,
		/// SignerRole, its V2 form.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			TElXMLSignedSignatureProperties This = this;
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLCore.TElXMLDOMElement CurElement;
			int I;
			Result = base.SaveToXML(Document, Formatter);
			if (FID != null && FID.Length > 0)
				Result["Id"] = FID;

			// Under version 1 SigningTime is written even when empty; for example an unset time
			// gives an empty SigningTime element instead of none.
			if (FSignedTime != null && FSignedTime.Length > 0 || FVersion == 1)
			{
				CurElement = Document.CreateElementNS(FNamespaceURI, "SigningTime");
				SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, CurElement, FSignedTime, 0);
			}

			// Version 1 likewise forces a SigningCertificate element, which may have no children.
			if (FSigningCertificate.Count > 0 || FVersion == 1)
			{
				CurElement = Document.CreateElementNS(FNamespaceURI, "SigningCertificate");

				// The certificates are appended into CurElement between Push and Pop of Result,
				// and CurElement itself is appended to Result only afterwards.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, Result);
				for (I = 0; I <= FSigningCertificate.Count - 1; I++)
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, CurElement, FSigningCertificate[I], Document);

				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, CurElement);
			}
			// The same version test as on load: V2 children are never written for versions 1 and
			// 2, even if they hold data.
			if ((int)FVersion != 1 && !((int)FVersion == 2) && FSigningCertificateV2 != null && !FSigningCertificateV2.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSigningCertificateV2, Document);

			// Version 1 always writes the policy identifier; later versions write it only when it
			// has content.
			if ((FSignaturePolicyIdentifier != null && !FSignaturePolicyIdentifier.IsEmpty()) || FVersion == 1)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, This.SignaturePolicyIdentifier, Document);

			// The field is read directly, not through the property, so saving never creates a
			// missing optional child.
			if (FSignatureProductionPlace != null && !FSignatureProductionPlace.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignatureProductionPlace, Document);

			if ((int)FVersion != 1 && !((int)FVersion == 2) && FSignatureProductionPlaceV2 != null && !FSignatureProductionPlaceV2.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignatureProductionPlaceV2, Document);

			if (FSignerRole != null && !FSignerRole.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignerRole, Document);

			if ((int)FVersion != 1 && !((int)FVersion == 2) && FSignerRoleV2 != null && !FSignerRoleV2.IsEmpty())
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FSignerRoleV2, Document);

			return Result;
		}

		/// <summary>
		/// Contains a string representation of the signing time.
		/// </summary>
		/// <seealso cref="SignedTimeUTC"/>
		public string SignedTime
		{
			get
			{
				return FSignedTime;
			}
			set
			{
				FSignedTime = value;
			}
		}

		/// <summary>
		/// Contains a date and time representation of the signing time.
		/// </summary>
		/// <seealso cref="SignedTime"/>
		public DateTime SignedTimeUTC
		{
			// Reading converts FSignedTime with XMLStringToDateTime and writing replaces it with
			// DateTimeToXMLString output, so SignedTime changes whenever SignedTimeUTC is set.
			get
			{
				TElXMLSignedSignatureProperties This = this;
				return This.GetSignedTimeUTC();
			}
			set
			{
				TElXMLSignedSignatureProperties This = this;
				This.SetSignedTimeUTC(value);
			}
		}

		/// <summary>
		/// Allows to get the &lt;xades:SigningCertificate&gt; element.
		/// </summary>
		public TElXMLCertIDList SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
		}

		/// <summary>
		/// Allows to get the &lt;xades:SignaturePolicyIdentifier&gt; element.
		/// </summary>
		public TElXMLSignaturePolicyIdentifier SignaturePolicyIdentifier
		{
			get
			{
				return FSignaturePolicyIdentifier;
			}
		}

		/// <summary>
		/// Allows to get/set the &lt;xades:SignatureProductionPlace&gt; element.
		/// </summary>
		/// <seealso cref="TElXMLSignatureProductionPlace"/>
		public TElXMLSignatureProductionPlace SignatureProductionPlace
		{
			get
			{
				TElXMLSignedSignatureProperties This = this;
				return This.GetSignatureProductionPlace();
			}
			// The assigned object replaces the field and is from then on released by Destroy and
			// Clear of this element.
			set
			{
				FSignatureProductionPlace = value;
			}
		}

		/// <summary>
		/// Allows to get/set the &lt;xades:SignerRole&gt; element.
		/// </summary>
		/// <seealso cref="TElXMLSignerRole"/>
		public TElXMLSignerRole SignerRole
		{
			get
			{
				TElXMLSignedSignatureProperties This = this;
				return This.GetSignerRole();
			}
			set
			{
				FSignerRole = value;
			}
		}

		/// <summary>
		/// Allows to set/get the value of the "Id" attribute.
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
			// Setting an Id has no effect on output under version 1 only on the load side;
			// SaveToXML writes any non-empty Id regardless of version.
			set
			{
				TElXMLSignedSignatureProperties This = this;
				This.SetID(value);
			}
		}

		/// <summary>
		/// Allows to get the &lt;xades:SigningCertificateV2&gt; element.
		/// </summary>
		/// <seealso cref="TElXMLCertIDListV2"/>
		public TElXMLCertIDListV2 SigningCertificateV2
		{
			get
			{
				return FSigningCertificateV2;
			}
		}

		/// <summary>
		/// Allows to set/get the &lt;xades:SignatureProductionPlaceV2&gt; element.
		/// </summary>
		/// <seealso cref="TElXMLSignatureProductionPlaceV2"/>
		public TElXMLSignatureProductionPlaceV2 SignatureProductionPlaceV2
		{
			get
			{
				TElXMLSignedSignatureProperties This = this;
				return This.GetSignatureProductionPlaceV2();
			}
			set
			{
				FSignatureProductionPlaceV2 = value;
			}
		}

		/// <summary>
		/// Allows to set/get the &lt;xades:SignerRoleV2&gt; element.
		/// </summary>
		/// <seealso cref="TElXMLSignerRoleV2"/>
		public TElXMLSignerRoleV2 SignerRoleV2
		{
			get
			{
				TElXMLSignedSignatureProperties This = this;
				return This.GetSignerRoleV2();
			}
			set
			{
				FSignerRoleV2 = value;
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()  
		{
			return TElXMLSignedSignatureProperties.MetaClass.Instance; 
		}

		/** metaclass.
		*/
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			/** Metaclass constructor.
			*/
			protected MetaClass() : base()
			{
			}
			/**
			*
			*  A singleton instance of this metaclass object.
			*  @returns instance object of the underlying class.
			*/
			public static readonly MetaClass Instance;

			/// <summary>
			/// Creates the single Instance once, before first use of the metaclass.
			/// </summary>
			static MetaClass() 
			{ 
				Instance = new MetaClass(); 
			}
			public override Type ActualType() { return typeof(TElXMLSignedSignatureProperties); }
			/// <summary>
			/// Forwards to the matching constructor; only the three-argument overload overrides the
			/// base metaclass method.
			/// </summary>
			public object @new(short AVersion)
			{
				return new TElXMLSignedSignatureProperties(AVersion); 
			}
			public object @new(short AVersion, string AName)
			{
				return new TElXMLSignedSignatureProperties(AVersion, AName); 
			}
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLSignedSignatureProperties(AVersion, AName, SupportedV141); 
			}
			
		} /* class MetaClass */
	}

	/// <summary>
	/// Holds the data-object-level signed properties: commitment type indications, data object
	/// formats and two timestamp lists, plus an optional Id.
	/// </summary>
	public class TElXMLSignedDataObjectProperties : TElXMLAdESElement
	{
		protected TElXMLCommitmentTypeIndicationList FCommitmentTypeIndications;
		protected TElXMLDataObjectFormatList FDataObjectFormats;
		/// <summary>
		/// Its concrete list type depends on the version given to the constructor; it stays null
		/// for versions outside 1 to 4.
		/// </summary>
		protected TElXMLCustomTimestampList FAllDataObjectsTimestamps;
		protected TElXMLCustomTimestampList FIndividualDataObjectsTimestamps;
		protected string FID;

		private static void FreeAndNil<T>(ref T Value) where T : class
		{
			object Obj = Value;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Value = (T)Obj;
		}

		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement Result = new TElXMLSignedDataObjectProperties(AVersion);
			return Result;
		}

		protected void SetID(string Value)
		{
			FID = Value;
		}


		public TElXMLSignedDataObjectProperties(short AVersion) : this(AVersion, "SignedDataObjectProperties", false)
		{
		}

		public TElXMLSignedDataObjectProperties(short AVersion, string AName) : 
			this(AVersion, AName, false)
		{
		}

		/// <summary>
		/// Builds the two object lists for every version and chooses the timestamp list type by
		/// version: TElXMLTimestampList for 1, TElXMLTimestampList_v1_2_2 for 2,
		/// TElXMLGenericTimestampList for 3 and 4; any other version leaves both timestamp lists
		/// null.
		/// </summary>
		public TElXMLSignedDataObjectProperties(short AVersion, string AName, bool SupportedV141) : 
			base(AVersion, AName, SupportedV141)
		{
			FCommitmentTypeIndications = new TElXMLCommitmentTypeIndicationList();
			FDataObjectFormats = new TElXMLDataObjectFormatList();
			switch (AVersion)
			{
				case 1:
					FAllDataObjectsTimestamps = new TElXMLTimestampList();
					FIndividualDataObjectsTimestamps = new TElXMLTimestampList();
					break;
				case 2:
					FAllDataObjectsTimestamps = new TElXMLTimestampList_v1_2_2();
					FIndividualDataObjectsTimestamps = new TElXMLTimestampList_v1_2_2();
					break;
				case 3:
				case 4:
					FAllDataObjectsTimestamps = new TElXMLGenericTimestampList();
					FIndividualDataObjectsTimestamps = new TElXMLGenericTimestampList();
					break;
			}
			FID = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			FreeAndNil(ref FCommitmentTypeIndications);
			FreeAndNil(ref FDataObjectFormats);
			FreeAndNil(ref FAllDataObjectsTimestamps);
			FreeAndNil(ref FIndividualDataObjectsTimestamps);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}

		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCommitmentTypeIndications.Clear();
			FDataObjectFormats.Clear();
			// Null checks cover versions without timestamp lists, as in IsEmpty and SaveToXML.
			if (FAllDataObjectsTimestamps != null)
				FAllDataObjectsTimestamps.Clear();

			if (FIndividualDataObjectsTimestamps != null)
				FIndividualDataObjectsTimestamps.Clear();
		}

		/// <summary>
		/// A null timestamp list counts as empty, so with version 5 and no formats, commitments or
		/// Id the result is true.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result =
				(FID == null || FID.Length == 0) &&
				FCommitmentTypeIndications.Count == 0 &&
				FDataObjectFormats.Count == 0 &&
				(FAllDataObjectsTimestamps != null ? FAllDataObjectsTimestamps.Count == 0 : true) &&
				(FIndividualDataObjectsTimestamps != null ? FIndividualDataObjectsTimestamps.Count == 0 : true);

			return Result;
		}

		/// <summary>
		/// Unlike the signature-level class, every element child must be one of four known names,
		/// compared in lower case; any other element raises EElXMLAdESError naming the node and
		/// stops the load.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMNode Node;
			TElXMLCommitmentTypeIndication CTI;
			TElXMLDataObjectFormat DOF;
			string S = null;

			base.LoadFromXML(Element);
			if (FVersion == 1)
				FID = "";
			else
				FID = Element["Id"];

			try 
			{
				for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
				{
					if (Node.NodeType == SBXMLCore.TXMLNodeType.Element)
					{
						S = SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName);
						if (S == "commitmenttypeindication")
						{
							// A failed item is released before the exception propagates; items
							// loaded before it stay in their lists.
							CTI = new TElXMLCommitmentTypeIndication(FVersion);
							try
							{
								CTI.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
								FCommitmentTypeIndications.Add(CTI);
							}
							catch
							{
								FreeAndNil(ref CTI);
								throw;
							}
						}
						else if (S == "dataobjectformat")
						{
							DOF = new TElXMLDataObjectFormat(FVersion);
							try
							{
								DOF.LoadFromXML(Node as SBXMLCore.TElXMLDOMElement);
								FDataObjectFormats.Add(DOF);
							}
							catch
							{
								FreeAndNil(ref DOF);
								throw;
							}
						}
						else if (S == "alldataobjectstimestamp")
						{
							// Both timestamp kinds go through __Global.LoadTimestamp with the
							// target list, the node, the version and the element name.
							__Global.LoadTimestamp(FAllDataObjectsTimestamps, Node as SBXMLCore.TElXMLDOMElement, FVersion, "AllDataObjectsTimeStamp");
						}
						else if (S == "individualdataobjectstimestamp")
						{
							__Global.LoadTimestamp(FIndividualDataObjectsTimestamps, Node as SBXMLCore.TElXMLDOMElement, FVersion, "IndividualDataObjectsTimeStamp");
						}
						else
							throw new SBXMLDefs.EElXMLAdESError(725012, "Unexpected XML element: {0}", Node.NodeName);
					}
				}
			}
			finally
			{
				// Runs on both normal exit and an exception, releasing the last lowered name.
				SBUtils.__Global.ReleaseString(ref S);
			}
		}

		/// <summary>
		/// Writes DataObjectFormats first, then CommitmentTypeIndications, then both timestamp
		/// groups, whatever order they had in the loaded XML.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			int I;
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);

			if (FID != null && FID.Length > 0)
				Result["Id"] = FID;

			for (I = 0; I <= FDataObjectFormats.Count - 1; I++)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FDataObjectFormats[I], Document);

			for (I = 0; I <= FCommitmentTypeIndications.Count - 1; I++)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FCommitmentTypeIndications[I], Document);

			if (FAllDataObjectsTimestamps != null)
			{
				for (I = 0; I <= FAllDataObjectsTimestamps.Count - 1; I++)
				{
					// Each timestamp's element name is set here before writing, so it is saved
					// under "AllDataObjectsTimeStamp" whatever name it carried before.
					FAllDataObjectsTimestamps[I].FName = "AllDataObjectsTimeStamp";
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FAllDataObjectsTimestamps[I], Document);
				}
			}

			if (FIndividualDataObjectsTimestamps != null)
			{
				for (I = 0; I <= FIndividualDataObjectsTimestamps.Count - 1; I++)
				{
					// Same renaming for the individual timestamps, so they are saved under
					// "IndividualDataObjectsTimeStamp".
					FIndividualDataObjectsTimestamps[I].FName = "IndividualDataObjectsTimeStamp";
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FIndividualDataObjectsTimestamps[I], Document);
				}
			}

			return Result;
		}

		/// <summary>
		/// Contains the list of XAdES 
		/// &lt;xades:DataObjectFormat&gt; elements.
		/// </summary>
		/// <seealso cref="TElXMLDataObjectFormat"/>
		public TElXMLDataObjectFormatList DataObjectFormats
		{
			get
			{
				return FDataObjectFormats;
			}
		}

		/// <summary>
		/// Contains the list of XAdES 
		/// &lt;xades:CommitmentTypeIndication&gt; elements.
		/// </summary>
		/// <seealso cref="TElXMLCommitmentTypeIndication" />
		public TElXMLCommitmentTypeIndicationList CommitmentTypeIndications
		{
			get
			{
				return FCommitmentTypeIndications;
			}
		}

		/// <summary>
		/// Contains the list of XAdES 
		/// &lt;xades:AllDataObjectsTimeStamp&gt; elements.
		/// </summary>
		/// <seealso cref="TElXMLCustomTimestampList"/>
		public TElXMLCustomTimestampList AllDataObjectsTimestamps
		{
			// May return null when the element was built with a version other than 1 to 4.
			get
			{
				return FAllDataObjectsTimestamps;
			}
		}

		/// <summary>
		/// Contains the list of XAdES 
		/// &lt;xades:IndividualDataObjectsTimeStamp&gt; elements.
		/// </summary>
		/// <seealso cref="TElXMLCustomTimestampList"/>
		public TElXMLCustomTimestampList IndividualDataObjectsTimestamps
		{
			get
			{
				return FIndividualDataObjectsTimestamps;
			}
		}

		/// <summary>
		/// Allows to get/set the ID attribute of this element.
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				TElXMLSignedDataObjectProperties This = this;
				This.SetID(value);
			}
		}
		
		public override TElXMLAdESElement.MetaClass GetMetaClass()  
		{
			return TElXMLSignedDataObjectProperties.MetaClass.Instance; 
		}

		/** metaclass.
		*/
		public class MetaClass : TElXMLAdESElement.MetaClass
		{
			/** Metaclass constructor.
			*/
			protected MetaClass() : base()
			{
			}
			/**
			*
			*  A singleton instance of this metaclass object.
			*  @returns instance object of the underlying class.
			*/
			public static readonly MetaClass Instance;

			/// <summary>
			/// Creates the single Instance once, before first use.
			/// </summary>
			static MetaClass() 
			{ 
				Instance = new MetaClass(); 
			}
			public override Type ActualType() { return typeof(TElXMLSignedDataObjectProperties); }
			public object @new(short AVersion)
			{
				return new TElXMLSignedDataObjectProperties(AVersion); 
			}
			public object @new(short AVersion, string AName)
			{
				return new TElXMLSignedDataObjectProperties(AVersion, AName); 
			}
			/// <summary>
			/// Only this three-argument factory overrides the base metaclass; the shorter overloads
			/// are reachable only through this derived type.
			/// </summary>
			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLSignedDataObjectProperties(AVersion, AName, SupportedV141); 
			}
			
		} /* class MetaClass */
	}
}
