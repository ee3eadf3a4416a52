/*
 * Defines the shared base for XAdES elements: it keeps the element name, the version and a
 * namespace URI fixed from the version at construction. Clone works by calling CreateInstance for
 * a fresh object, then copying this one into it through Assign, so each subclass must override
 * both. LoadFromXML clears the object and checks that the DOM element has this name and namespace
 * before keeping a reference to it. SaveToXML creates a matching element in the given document and
 * stores it the same way. MetaClass gives type information, and the base factory methods only
 * throw.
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
using SBSHA1;

namespace SBXMLAdES
{
	/// <summary>
	/// Subclasses must implement IsEmpty, and they must override CreateInstance for Clone to work,
	/// because the base version throws EElXMLAdESError.
	/// </summary>
	public abstract class TElXMLAdESElement : SBXMLCore.TElXMLCustomElement
	{
		protected internal string FName;
		protected internal string FNamespaceURI;
		protected internal short FVersion;

		public abstract bool IsEmpty();

		protected virtual TElXMLAdESElement CreateInstance(short AVersion)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}

		public TElXMLAdESElement(short AVersion) : this(AVersion, "", false)
		{}

		public TElXMLAdESElement(short AVersion, string AName) : this(AVersion, AName, false)
		{}

		public TElXMLAdESElement(short AVersion, string AName, bool SupportedV141)
		{
			FVersion = AVersion;
			FName = AName;
			// The namespace comes from the version and the v1.4.1 flag, and nothing in this class
			// changes it later. LoadFromXML and SaveToXML both use this value.
			FNamespaceURI = __Global.GetXAdESNamespaceURI(FVersion, SupportedV141);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			base.Destroy();
		}

		/// <summary>
		/// Assigns the data from another source to current object instance.
		/// </summary>
		public virtual void Assign(TElXMLAdESElement Source)
		{
			// Only the name is copied. The target keeps its own version and namespace, which is
			// how Clone(AVersion) produces a copy for another version.
			FName = Source.FName;
		}

		/// <summary>
		/// Creates an exact deep copy of the current AdES element instance.
		/// Use Clone(Version) to convert newly cloned element to another XAdES version.
		/// </summary>
		public TElXMLAdESElement Clone()
		{
			TElXMLAdESElement a = CreateInstance(FVersion);
			a.Assign(this);
			return a;
		}

		/// <summary>
		/// Creates a deep copy of the current element instance for the specified XAdES version.
		/// </summary>
		public TElXMLAdESElement Clone(short AVersion)
		{
			TElXMLAdESElement a = CreateInstance(AVersion);
			a.Assign(this);
			return a;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// Clear runs before the null check and the name check, so a rejected element still
			// leaves this object reset.
			Clear();

			if (Element == null)
			{
				throw new SBXMLDefs.EElXMLAdESError(725003, "No XML element available.");
			}
			// Throws when the local name differs from FName, ignoring case. When the names match,
			// it throws if the namespace differs at all. For example, "signedproperties" passes
			// for FName "SignedProperties" only when its namespace equals FNamespaceURI.
			if (!((Element is SBXMLCore.TElXMLDOMElement)? SBStrUtils.__Global.StringToLowerInvariant(Element.LocalName) != SBStrUtils.__Global.StringToLowerInvariant(FName) : true) ? Element.NamespaceURI != FNamespaceURI : true)
			{
				throw new SBXMLDefs.EElXMLAdESError(725009, "Invalid XML element: expected {0}:{1} element", __Global.GetXAdESVersionedPrefix(FNamespaceURI), FName);
			}
			FXMLElement = Element;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
			{
				throw new SBXMLDefs.EElXMLAdESError(725002, "No XML document available.");
			}
			// The element is created in the document but not appended anywhere. The caller
			// attaches it, and subclass overrides add attributes and children to it.
			SBXMLCore.TElXMLDOMElement a = Document.CreateElementNS(FNamespaceURI, FName);
			FXMLElement = a;
			return a;
		}

		public short XAdESVersion
		{
			get
			{
				return FVersion;
			}
		}
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
			public virtual Type ActualType()
			{
				return typeof(TElXMLAdESElement);
			}
			/// <summary>
			/// All three base factory overloads throw. A subclass MetaClass has to provide the real
			/// constructors.
			/// </summary>
			public virtual object @new(short AVersion)
			{
				throw new Exception("abstract method");
			}
			public virtual object @new(short AVersion, string AName)
			{
				throw new Exception("abstract method");
			}
			public virtual object @new(short AVersion, string AName, bool SupportedV141)
			{
				throw new Exception("abstract method");
			}
		}

		public virtual TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLAdESElement.MetaClass.Instance;
		}
	}
}
