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
	/// Implementaton of UsernameToken element class
	/// </summary>

	public class TElXMLWSSEUsernameToken : TElXMLWSSEBaseToken
	{
		protected internal TElXMLWSSETextElement FUsername;
		protected internal TElXMLWSSEPassword FPassword;
		protected internal TElXMLWSSENonce FNonce;
		/// <summary>
		/// Each child wrapper is null until it is created or loaded. Only one instance of each is
		/// allowed, and the Create* methods enforce that.
		/// </summary>
		protected internal TElXMLWSUDateTime FCreated;

		protected internal DateTime GetCreatedUTC()
		{
			DateTime a;
			if (FCreated != null)
			{
				a = FCreated.ValueUTC;
			}
			else
			{
				// When there is no Created element, DateTime.MinValue stands for "absent", so
				// callers cannot tell a missing element from a real MinValue.
				a = DateTime.MinValue;
			}
			return a;
		}

		protected internal void SetCreatedUTC(DateTime Value)
		{
			TElXMLWSSEUsernameToken a = this;
			if (FCreated == null)
			{
				// Setting CreatedUTC creates the Created element on demand. After that,
				// CreateCreated would throw, because the field is no longer null.
				a.CreateCreated();
			}
			FCreated.ValueUTC = Value;
		}

		/// <summary>
		/// Creates the Username Token
		/// With default Name as "UsernameToken"
		/// </summary>
		public TElXMLWSSEUsernameToken() : this("UsernameToken")
		{
		}

		/// <summary>
		/// Creates the Username Token with a custom name.
		/// This may be nessesary in case of creating an object whilst loading
		/// the Username Token element is named differently.
		/// </summary>
		public TElXMLWSSEUsernameToken(string AName) : base(AName)
		{
		}

		/// <summary>
		/// Creates the Username Token from the specified XML, using the default
		/// name "UsernameToken"
		/// </summary>
		public TElXMLWSSEUsernameToken(SBXMLCore.TElXMLDOMElement ParentElement) : this(ParentElement, "UsernameToken")
		{
		}

		/// <summary>
		/// Creates the Username Token in the specified parent element.
		/// </summary>
		public TElXMLWSSEUsernameToken(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{
		}

		/// <summary>
		/// Frees the child wrappers before the base, since they point at DOM nodes under the
		/// token's element.
		/// </summary>
		public override void Destroy()
		{
			object a = FUsername;
			SBUtils.__Global.FreeAndNil(ref a);
			FUsername = (TElXMLWSSETextElement)a;
			a = FPassword;
			SBUtils.__Global.FreeAndNil(ref a);
			FPassword = (TElXMLWSSEPassword)a;
			a = FNonce;
			SBUtils.__Global.FreeAndNil(ref a);
			FNonce = (TElXMLWSSENonce)a;
			a = FCreated;
			SBUtils.__Global.FreeAndNil(ref a);
			FCreated = (TElXMLWSUDateTime)a;
			base.Destroy();
		}

		public override void Clear()
		{
			// The base is cleared first, then the wrappers are freed; afterwards every child
			// property reads as null.
			base.Clear();
			object a = FUsername;
			SBUtils.__Global.FreeAndNil(ref a);
			FUsername = (TElXMLWSSETextElement)a;
			a = FPassword;
			SBUtils.__Global.FreeAndNil(ref a);
			FPassword = (TElXMLWSSEPassword)a;
			a = FNonce;
			SBUtils.__Global.FreeAndNil(ref a);
			FNonce = (TElXMLWSSENonce)a;
			a = FCreated;
			SBUtils.__Global.FreeAndNil(ref a);
			FCreated = (TElXMLWSUDateTime)a;
		}

		/// <summary>
		/// Creates the "Username"	 Element inside the XML Document where the UsernameToken element
		/// is linked to.
		/// There can be only one Username element inside the UsernameToken element.
		/// That is why the method checks if a Username element already exists.
		/// If it does, an exception is thrown.
		/// </summary>
		public void CreateUsername()
		{
			TElXMLWSSEUsernameToken a = this;
			if (FUsername != null)
			{
				throw new EElXMLWSSError(729355, "UsernameToken element already contains a Username element");
			}
			// The child is appended under XMLElement, so the token must already be bound to a DOM
			// element when this is called.
			FUsername = new TElXMLWSSETextElement(a.XMLElement, "Username");
		}

		/// <summary>
		/// Creates the "Password"	 Element inside the XML Document where the UsernameToken element
		/// is linked to.
		/// There can be only one Password element inside the UsernameToken element.
		/// That is why the method checks if a Password element already exists.
		/// If it does, an exception is thrown.
		/// </summary>
		public void CreatePassword()
		{
			TElXMLWSSEUsernameToken a = this;
			if (FPassword != null)
			{
				throw new EElXMLWSSError(729354, "UsernameToken element already contains a Password element");
			}
			FPassword = new TElXMLWSSEPassword(a.XMLElement, "Password");
		}

		/// <summary>
		/// Creates the "Nonce"	 Element inside the XML Document where the UsernameToken element
		/// is linked to.
		/// There can be only one Nonce element inside the UsernameToken element.
		/// That is why the method checks if a Nonce element already exists.
		/// If it does, an exception is thrown.
		/// </summary>
		public void CreateNonce()
		{
			TElXMLWSSEUsernameToken a = this;
			if (FNonce != null)
			{
				throw new EElXMLWSSError(729353, "UsernameToken element already contains a Nonce element");
			}
			FNonce = new TElXMLWSSENonce(a.XMLElement, "Nonce");
		}

		public void CreateCreated()
		{
			TElXMLWSSEUsernameToken a = this;
			if (FCreated != null)
			{
				throw new EElXMLWSSError(729359, "UsernameToken element already contains a Created element");
			}
			FCreated = new TElXMLWSUDateTime(a.XMLElement, "Created");
		}

		/// <summary>
		/// Loads the Username Token from an XML element.
		/// </summary>
		/// <param name="Element">A valid WebSignature xml</param>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			// The base load runs first. Children that are absent from the XML leave their fields
			// null, and Username, Password and Nonce are looked up in the secext namespace.
			base.LoadFromXML(Element);

			SBXMLCore.TElXMLDOMElement a = SBXMLUtils.__Global.FindChildElement(Element, "Username", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "");
			if (a != null)
			{
				FUsername = new TElXMLWSSETextElement("Username");
				FUsername.LoadFromXML(a);
			}
			a = SBXMLUtils.__Global.FindChildElement(Element, "Password", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "");
			if (a != null)
			{
				FPassword = new TElXMLWSSEPassword("Password");
				FPassword.LoadFromXML(a);
			}
			a = SBXMLUtils.__Global.FindChildElement(Element, "Nonce", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "");
			if (a != null)
			{
				FNonce = new TElXMLWSSENonce("Nonce");
				FNonce.LoadFromXML(a);
			}
			// Created is looked up in the utility namespace, not secext, which matches the
			// namespace TElXMLWSUDateTime uses.
			a = SBXMLUtils.__Global.FindChildElement(Element, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "");
			if (a != null)
			{
				FCreated = new TElXMLWSUDateTime("Created");
				FCreated.LoadFromXML(a);
			}
		}


		/// <summary>
		/// Returns the Username element object, created for the usernametoken object.
		/// If the username element isn't available because it wasn't created
		/// or the username element object showing an existing
		/// Username element isn't created, returns NULL
		/// </summary>
		public TElXMLWSSETextElement Username
		{
			get
			{
				return FUsername;
			}
		}

		public TElXMLWSSEPassword Password
		{
			get
			{
				return FPassword;
			}
		}

		public TElXMLWSSENonce Nonce
		{
			get
			{
				return FNonce;
			}
		}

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
				TElXMLWSSEUsernameToken a = this;
				return a.GetCreatedUTC();
			}
			set
			{
				TElXMLWSSEUsernameToken a = this;
				a.SetCreatedUTC(value);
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
				return typeof(TElXMLWSSEUsernameToken);
			}
			public object @new()
			{
				return new TElXMLWSSEUsernameToken();
			}
			public override object @new(string AName)
			{
				return new TElXMLWSSEUsernameToken(AName);
			}
			public object @new(SBXMLCore.TElXMLDOMElement ParentElement)
			{
				// Uses the default element name "UsernameToken".
				return new TElXMLWSSEUsernameToken(ParentElement);
			}
			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName)
			{
				return new TElXMLWSSEUsernameToken(ParentElement, AName);
			}
		}

		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSSEUsernameToken.MetaClass.Instance;
		}
	}
}
