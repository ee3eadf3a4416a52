/*
 * Models a WS-Security utility Timestamp element with optional Created and Expires children. Both
 * children are TElXMLWSUDateTime objects owned by the timestamp. A Create method adds each child
 * to the DOM once. The UTC setters create the child if it is missing and then write the date,
 * while the UTC getters return DateTime.MinValue when the child is absent. LoadFromXML wraps
 * existing children found in the utility namespace, and Clear and Destroy free both wrappers.
 */
using System;

using SBSimpleSerial;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBlowfish;
using SBTwofish;
using SBCustomCertStorage;
using SBRDN;
using SBEncryptedPK;
using SBPKCS12;
using SBPublicKeyCert;
using SBAES;
using SBHMAC;
using SBRSA;
using SBUtils;
using SBConstants;
using SBRijndael;
using SBPGPKeys;
using SBPGPKR;
using SBPGPKeyHkp;

using SBMD;

using SBSHA;
using SBPK11897;
using SBDSA;
using SBPGPKeyB64;

using SBNameSpaceManager;

using SBRandomBase;

using SBCRC;

using SBECC;

using SBSSLCommon;

using SBASN1Template;

using SBDHKR;

using SBALKHelpers;

using SBDSACommon;

using SBXMLAHelpers;

using SBTimestampAPI;

using SBXMLBase;

using SBXMLUtils;

using SBXMLDefs;

using SBXMLEnc;

using SBXMLCore;
namespace SBXMLWSSCore
{
	/// <summary>
	/// Implementaton of Timestamp element class
	/// </summary>
	public class TElXMLWSUTimestamp : TElXMLWSSEBaseToken
	{

		protected internal TElXMLWSUDateTime FCreated;
		protected internal TElXMLWSUDateTime FExpires;

		/// <summary>
		/// An absent Created child reads as DateTime.MinValue, so that value also stands for "not
		/// set" to callers.
		/// </summary>
		protected internal DateTime GetCreatedUTC()
		{
			DateTime a;
			if (FCreated != null)
			{
				a = FCreated.ValueUTC;
			}
			else
			{
				a = DateTime.MinValue;
			}
			return a;
		}

		protected internal DateTime GetExpiresUTC()
		{
			DateTime a;
			if (FExpires != null)
			{
				a = FExpires.ValueUTC;
			}
			else
			{
				a = DateTime.MinValue;
			}
			return a;
		}

		/// <summary>
		/// Setting a value creates the Created child first when it is missing. CreateCreated needs
		/// this object to have an XML element, because the child is appended to it.
		/// </summary>
		protected internal void SetCreatedUTC(DateTime Value)
		{
			TElXMLWSUTimestamp a = this;
			if (FCreated == null)
			{
				a.CreateCreated();
			}
			FCreated.ValueUTC = Value;
		}

		protected internal void SetExpiresUTC(DateTime Value)
		{
			TElXMLWSUTimestamp a = this;
			if (FExpires == null)
			{
				a.CreateExpires();
			}
			FExpires.ValueUTC = Value;
		}

		/// <summary>
		/// Creates the Timestamp Token
		/// With default Name as "Timestamp"
		/// </summary>
		public TElXMLWSUTimestamp() : this("Timestamp")
		{}

		/// <summary>
		/// Creates the Timestamp with a custom name.
		/// This may be nessesary in case of creating an object whilst loading
		/// the Timestamp element is named differently.
		/// </summary>
		public TElXMLWSUTimestamp(string AName) : base(AName)
		{
			// The utility namespace is set after the base constructor runs and replaces whatever
			// the base assigned.
			FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		}

		/// <summary>
		/// Creates the Timestamp from the specified XML, using the default
		/// name "Timestamp"
		/// </summary>
		public TElXMLWSUTimestamp(SBXMLCore.TElXMLDOMElement ParentElement) : this(ParentElement, "Timestamp")
		{}

		/// <summary>
		/// Creates the Timestamp in the specified parent element. 
		/// </summary>
		public TElXMLWSUTimestamp(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : this(AName)
		{
			// This constructor builds a new DOM element in the parent's document and appends it,
			// so the timestamp exists in the XML immediately.
			if (ParentElement == null)
			{
				throw new EElXMLWSSError(725003, "No XML element available.");
			}
			FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
			ParentElement.AppendChild(FXMLElement);
		}

		public override void Destroy()
		{
			object a = FCreated;
			SBUtils.__Global.FreeAndNil(ref a);
			FCreated = (TElXMLWSUDateTime)a;
			a = FExpires;
			SBUtils.__Global.FreeAndNil(ref a);
			FExpires = (TElXMLWSUDateTime)a;
			base.Destroy();
		}

		public override void Clear()
		{
			// The base state is reset first, then both date wrappers are freed and set to null so
			// they can be created again.
			base.Clear();
			object a = FCreated;
			SBUtils.__Global.FreeAndNil(ref a);
			FCreated = (TElXMLWSUDateTime)a;
			a = FExpires;
			SBUtils.__Global.FreeAndNil(ref a);
			FExpires = (TElXMLWSUDateTime)a;
		}

		public void CreateCreated()
		{
			TElXMLWSUTimestamp a = this;
			// Each Timestamp holds at most one Created child, and a second call throws error
			// 729357.
			if (FCreated != null)
			{
				throw new EElXMLWSSError(729357, "Timestamp element already contains a Created element");
			}
			FCreated = new TElXMLWSUDateTime(a.XMLElement, "Created");
		}

		public void CreateExpires()
		{
			TElXMLWSUTimestamp a = this;
			if (FExpires != null)
			{
				throw new EElXMLWSSError(729358, "Timestamp element already contains a Expires element");
			}
			FExpires = new TElXMLWSUDateTime(a.XMLElement, "Expires");
		}

		// Loads the Timestamp from an XML element.
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// The base load runs first. Each child is then looked up by name in the utility
			// namespace. If a child is missing, its field is left as it was.
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLDOMElement a = SBXMLUtils.__Global.FindChildElement(Element, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "");
			if (a != null)
			{
				// The wrapper is created by name only and then bound to the existing child
				// element, so no new DOM node is added.
				FCreated = new TElXMLWSUDateTime("Created");
				FCreated.LoadFromXML(a);
			}
			a = SBXMLUtils.__Global.FindChildElement(Element, "Expires", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "");
			if (a != null)
			{
				FExpires = new TElXMLWSUDateTime("Expires");
				FExpires.LoadFromXML(a);
			}
		}

		/// <summary>
		/// Returns the Created element object created for the TElXMLWSUTimestamp.
		/// If the created element isn't available,, returns NULL
		/// </summary>
		public TElXMLWSUDateTime Created
		{
			get
			{
				return FCreated;
			}
		}

		public DateTime CreatedUTC
		{
			get
			{
				TElXMLWSUTimestamp a = this;
				return a.GetCreatedUTC();
			}
			set
			{
				TElXMLWSUTimestamp a = this;
				a.SetCreatedUTC(value);
			}
		}
		/// <summary>
		/// Similar to Created.
		/// </summary>
		public TElXMLWSUDateTime Expires
		{
			get
			{
				return FExpires;
			}
		}

		public DateTime ExpiresUTC
		{
			get
			{
				TElXMLWSUTimestamp a = this;
				return a.GetExpiresUTC();
			}
			set
			{
				TElXMLWSUTimestamp a = this;
				a.SetExpiresUTC(value);
			}
		}
		public new class MetaClass : TElXMLWSSEBaseToken.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSUTimestamp);
			}
			/// <summary>
			/// This overload and the single-parent one are declared without override. They are
			/// reached only through this nested MetaClass type, and the single-parent overload
			/// passes "Timestamp" as the name.
			/// </summary>
			public object @new()
			{
				return new TElXMLWSUTimestamp();
			}
			public override object @new(string AName)
			{
				return new TElXMLWSUTimestamp(AName);
			}
			public object @new(SBXMLCore.TElXMLDOMElement ParentElement)
			{
				return new TElXMLWSUTimestamp(ParentElement);
			}
			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName)
			{
				return new TElXMLWSUTimestamp(ParentElement, AName);
			}
		}

		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSUTimestamp.MetaClass.Instance;
		}
	}
}
