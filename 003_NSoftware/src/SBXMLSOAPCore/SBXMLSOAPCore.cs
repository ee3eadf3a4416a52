/*
 * Defines an abstract SOAP element that is tied to a SOAP version and a namespace URI, a
 * process-wide registry of SOAP parameter classes, and the SOAP exception types. An element either
 * binds to an existing DOM element through LoadFromXML, which checks its local name and namespace,
 * or builds a new DOM element under a given parent. The registry is created lazily under the
 * global lock and starts with eight built-in parameter metaclasses. It keeps names, namespace URIs
 * and metaclasses in three parallel lists that share one index. Each exception constructor passes
 * its arguments unchanged to its base class.
 */
using SBUtils;

namespace SBXMLSOAPCore
{
	using System;
	using SBXMLCore;
	#region Class TElXMLSOAPElement
	/// <summary>
	/// Abstract base for SOAP elements. FName and FNamespaceURI decide which DOM element
	/// LoadFromXML accepts, and which element the DOM-building constructor creates.
	/// </summary>
	public abstract class TElXMLSOAPElement : TElXMLCustomElement
	{
		/// <summary>
		/// Local name that LoadFromXML compares against. The DOM-building constructor also passes
		/// it as the qualified name to CreateElementNS.
		/// </summary>
		protected internal string FName;
		protected internal string FNamespaceURI;
		/// <summary>
		/// SOAP version number. When a constructor gets no namespace URI, this value picks the
		/// default one.
		/// </summary>
		protected internal short FVersion;
		
		/// <summary>
		/// Chains to the three-argument constructor with an empty name, so FName stays empty unless
		/// a derived class sets it.
		/// </summary>
		public TElXMLSOAPElement(short AVersion, string ANamespaceURI) : this(AVersion, ANamespaceURI, "")
		{
		}
		
		public TElXMLSOAPElement(short AVersion, string ANamespaceURI, string AName)
		{
			FVersion = AVersion;
			FName = AName;
			// A null or empty namespace falls back to the version's default URI from
			// GetSOAPNamespaceURI. The DOM-building constructor repeats this fallback, so both
			// must be changed together.
			if (string.IsNullOrEmpty(ANamespaceURI)) {
				FNamespaceURI = __Global.GetSOAPNamespaceURI(FVersion);
			} else 
				FNamespaceURI = ANamespaceURI;
		}
		
		public TElXMLSOAPElement(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
		{
			throw new EElXMLSOAPError(729093, "This operation is not supported");
		}
		
		/// <summary>
		/// Creates a new DOM element and attaches it to ParentElement. The parent is checked first
		/// and a null parent raises 725003, because the parent's OwnerDocument is needed to create
		/// the node.
		/// </summary>
		public TElXMLSOAPElement(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
		{
			if (ParentElement == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			FVersion = AVersion;
			FName = AName;
			if (string.IsNullOrEmpty(ANamespaceURI)) {
				FNamespaceURI = __Global.GetSOAPNamespaceURI(FVersion);
			} else 
				FNamespaceURI = ANamespaceURI;
			// The namespace has already been resolved at this point. With an unprefixed FName, the
			// new node therefore has the LocalName and NamespaceURI that LoadFromXML later checks.
			FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
			// A null BeforeChild appends the new element as the last child; otherwise it is
			// inserted in front of BeforeChild.
			if (BeforeChild == null) {
				ParentElement.AppendChild(FXMLElement);
			} else 
				ParentElement.InsertBefore(FXMLElement, BeforeChild);
		}
		
		/// <summary>
		/// Releases this class's strings first and calls base.Destroy last, so the base teardown
		/// runs after the derived fields are gone.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			base.Destroy();
		}
		
		/// <summary>
		/// Clear runs before any check, so the earlier state is already cleared even when the
		/// element is then rejected.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			// Both the local name and the namespace URI must match exactly. An element with the
			// right local name but a different namespace URI raises 725009.
			if (Element.LocalName != FName || Element.NamespaceURI != FNamespaceURI)
				throw new EElXMLSOAPError(725009, "Invalid XML element.");
			// Keeps a reference to the caller's DOM element rather than a copy, so later changes
			// to the DOM are visible through this object.
			FXMLElement = Element;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			throw new EElXMLSOAPError(729093, "This operation is not supported");
		}
		
		/// <summary>
		/// Read-only; returns the version given at construction.
		/// </summary>
		public short SOAPVersion
		{
			get
			{
				return FVersion;
			}
		}
		
		public string NamespaceURI
		{
			get
			{
				return FNamespaceURI;
			}
		}
		
		public class MetaClass
		{
			
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			/// <summary>
			/// The static constructor runs once, before Instance is first accessed, so Instance is
			/// never read while still unset.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			
			public virtual Type ActualType()
			{
				return typeof(TElXMLSOAPElement);
			}
			
			public object @new(short AVersion, string ANamespaceURI)
			{
				throw new Exception("abstract method");
			}
			
			public virtual object @new(short AVersion, string ANamespaceURI, string AName)
			{
				throw new Exception("abstract method");
			}
			
			public object @new(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
			{
				throw new Exception("abstract method");
			}
			
			public virtual object @new(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
			{
				throw new Exception("abstract method");
			}
		}
		
		/// <summary>
		/// Virtual, so a derived element can return its own metaclass in place of this shared
		/// Instance.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
	#endregion
}
namespace SBXMLSOAPClient
{
	using System;
	using System.Runtime.CompilerServices;
	using SBBaseClasses;
	using SBStringList;
	using SBLists;
	using SBXMLSOAPCore;
	using SBXMLCore;
	#region Unit procs&funcs and vars&consts
	/// <summary>
	/// Holds response-type aliases, message templates and the lazily created parameters manager.
	/// The templates with {0} take a single value, such as the HTTP status code.
	/// </summary>
	public class __Global
	{
		public const TSBXMLSOAPResponseType None = TSBXMLSOAPResponseType.None;
		public const TSBXMLSOAPResponseType Stream = TSBXMLSOAPResponseType.Stream;
		public const TSBXMLSOAPResponseType XMLDocument = TSBXMLSOAPResponseType.XMLDocument;
		public const TSBXMLSOAPResponseType SOAPMessage = TSBXMLSOAPResponseType.SOAPMessage;
		internal const string SSOAPInvalidParameterName = "Invalid parameter name";
		internal const string SSOAPNoHTTPClient = "HTTPClient is missing";
		internal const string SSOAPInvalidPartsListParameter = "Invalid PartsList parameter";
		internal const string SSOAPInvalidBooleanValue = "Invalid boolean value";
		internal const string SSOAPUnsupportedOperation = "This operation is not supported";
		internal const string SSOAPParamNotANumber = "Parameter value '{0}' is not a number";
		internal const string SSOAPParamNotABase64 = "Parameter value '{0}' is not a Base64 encoded binary";
		internal const string SSOAPParamNotADateTime = "Parameter value '{0}' is not a properly formatted DateTime";
		internal const string SSOAPUnexpectedHTTPStatusCode = "Unexpected HTTP status code: {0}";
		
		internal static TElXMLSOAPParametersManager G_SOAPParametersManager = null;

		/// <summary>
		/// Double-checked creation. The first null test skips the lock once the manager exists. The
		/// second test, inside the lock, stops two threads that both saw null from creating two
		/// managers.
		/// </summary>
		public static TElXMLSOAPParametersManager SOAPParametersManager()
		{
			if (G_SOAPParametersManager == null) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
					if (G_SOAPParametersManager == null) {
						G_SOAPParametersManager = new TElXMLSOAPParametersManager();
						// Registers the new manager with the global object list, inside the lock
						// and straight after creation.
						SBUtils.__Global.RegisterGlobalObject(G_SOAPParametersManager);
					}
				}
				finally {
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_SOAPParametersManager;
		}
	}
	#endregion
	
	#region Class TElXMLSOAPParametersManager
	/// <summary>
	/// Registry of parameter classes kept in three parallel lists. Index i in FParamNames,
	/// FParamNamespaceURIs and FParamClasses describes the same entry, because Add and RemoveAt
	/// always change all three together.
	/// </summary>
	public class TElXMLSOAPParametersManager : TSBDisposableBase
	{
		private ArrayList FParamClasses;
		private TElStringList FParamNames;
		private TElStringList FParamNamespaceURIs;
		
		private void ClearParams()
		{
			FParamNames.Clear();
			FParamNamespaceURIs.Clear();
			FParamClasses.Clear();
		}
		
		/// <summary>
		/// Counts FParamClasses only, which is valid because the three lists stay the same length.
		/// </summary>
		private int GetCount()
		{
			int Result = FParamClasses.Count;
			return Result;
		}

		/// <summary>
		/// Bounds-checked lookup. With the eight default entries, valid indexes are 0 to 7, and
		/// index 8 raises 724995 with 8 formatted into the message.
		/// </summary>
		public string GetParamName(int Index)
		{
			string Result;
			if (Index >= 0 && Index < FParamNames.Count)
				Result = FParamNames[Index];
			else
				throw new EElXMLSOAPParameterError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		public string GetParamNamespaceURI(int Index)
		{
			string Result;
			if (Index >= 0 && Index < FParamNamespaceURIs.Count)
				Result = FParamNamespaceURIs[Index];
			else
				throw new EElXMLSOAPParameterError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		public TElXMLSOAPCustomParameter.MetaClass GetParamClass(int Index)
		{
			TElXMLSOAPCustomParameter.MetaClass Result;
			if (Index >= 0 && Index < FParamClasses.Count)
				Result = FParamClasses[Index] as TElXMLSOAPCustomParameter.MetaClass;
			else
				throw new EElXMLSOAPParameterError(724995, "Index out of bounds ({0}).", Index);
			return Result;
		}

		/// <summary>
		/// Registers the built-in parameter metaclasses in a fixed order, which fixes their
		/// indexes: the compound class is 0 and the Base64 binary class is 7. Each entry gets an
		/// EmptyXMLString name and namespace through the one-argument Add.
		/// </summary>
		public TElXMLSOAPParametersManager()
		{
			TElXMLSOAPParametersManager _this = this;
			FParamNames = new TElStringList();
			FParamNamespaceURIs = new TElStringList();
			FParamClasses = new ArrayList();
			_this.Add(TElXMLSOAPCompoundParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPStringParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPBooleanParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPDoubleParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPInt64Parameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPIntegerParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPDateTimeParameter.MetaClass.Instance);
			_this.Add(TElXMLSOAPBase64BinaryParameter.MetaClass.Instance);
		}
		
		/// <summary>
		/// Clears the lists, then frees each one. FreeAndNil takes an object by ref, so each field
		/// is copied to tempObject, freed and set back from it.
		/// </summary>
		public override void Destroy()
		{
			TElXMLSOAPParametersManager _this = this;
			_this.ClearParams();
			object tempObject;
			tempObject = FParamClasses;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FParamClasses = (ArrayList)tempObject;
			tempObject = FParamNamespaceURIs;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FParamNamespaceURIs = (TElStringList)tempObject;
			tempObject = FParamNames;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FParamNames = (TElStringList)tempObject;
			base.Destroy();
		}
		
		/// <summary>
		/// A null class is ignored without error. Otherwise the class is registered under
		/// EmptyXMLString for both name and namespace.
		/// </summary>
		public void Add(TElXMLSOAPCustomParameter.MetaClass AParamClass)
		{
			TElXMLSOAPParametersManager _this = this;
			if (AParamClass == null) 
				return;
			_this.Add(SBXMLDefs.__Global.EmptyXMLString, SBXMLDefs.__Global.EmptyXMLString, AParamClass);
		}

		/// <summary>
		/// Appends to the three lists in the same order, with no duplicate check, so registering
		/// the same class twice gives it two indexes. A null class adds nothing, which keeps the
		/// lists aligned.
		/// </summary>
		public void Add(string AParamName, string AParamNamespaceURI, TElXMLSOAPCustomParameter.MetaClass AParamClass)
		{
			if (AParamClass == null) 
				return;
			FParamNames.Add(AParamName);
			FParamNamespaceURIs.Add(AParamNamespaceURI);
			FParamClasses.Add(AParamClass);
		}
		
		/// <summary>
		/// A negative index does nothing. Any other index is removed from all three lists, which
		/// shifts the later entries down by one in each list.
		/// </summary>
		public void RemoveAt(int Index)
		{
			if (Index >= 0) 
			{
				FParamNames.RemoveAt(Index);
				FParamNamespaceURIs.RemoveAt(Index);
				FParamClasses.RemoveAt(Index);
			}
		}
		
		public int Count
		{
			get
			{
				TElXMLSOAPParametersManager _this = this;
				return _this.GetCount();
			}
		}
		
		/// <summary>
		/// The IndexerName attribute exposes this indexer under the metadata name ParamNames.
		/// Lookups go through GetParamName, so out-of-range indexes raise 724995.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ParamNames")]
		public string this[int Index]
		{
			get
			{
				TElXMLSOAPParametersManager _this = this;
				return _this.GetParamName(Index);
			}
		}
		
		/// <summary>
		/// SpecialName marks this get_ method as an accessor-style member for callers that
		/// recognize the convention. The bounds check is in GetParamNamespaceURI.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_ParamNamespaceURIs(int Index)
		{
			TElXMLSOAPParametersManager _this = this;
			return _this.GetParamNamespaceURI(Index);
		}
		
		/// <summary>
		/// Returns the registered metaclass at Index, with the range check done in GetParamClass.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElXMLSOAPCustomParameter.MetaClass get_ParamClasses(int Index)
		{
			TElXMLSOAPParametersManager _this = this;
			return _this.GetParamClass(Index);
		}
	}
	#endregion

	#region Unit initialization
	/// <summary>
	/// Inherits all of __Global's constants and its SOAPParametersManager accessor and adds nothing
	/// of its own.
	/// </summary>
	public class Unit : __Global
	{
	 	public Unit()
		{
		}
	}
	#endregion

	/// <summary>
	/// Derives from EElXMLSOAPError, so a handler that catches EElXMLSOAPError also receives
	/// parameter errors. The manager's index errors use this type with code 724995.
	/// </summary>
	public class EElXMLSOAPParameterError : EElXMLSOAPError
	{
		public EElXMLSOAPParameterError(string AMessage) : 
				base(AMessage)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Format overloads pass the message format and its values to the base, as used by the
		/// "Index out of bounds ({0})." errors.
		/// </summary>
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
namespace SBXMLSOAPCore
{
	using System;
	using SBUtils;
	using SBXMLDefs;
	
	#region Class EElXMLSOAPError
	/// <summary>
	/// SOAP-level error derived from EElXMLSecurityError, so handlers for that type also catch SOAP
	/// errors. Element errors such as 725003, 725009 and 729093 use this type.
	/// </summary>
	public class EElXMLSOAPError : EElXMLSecurityError
	{
		public EElXMLSOAPError(string AMessage) : 
				base(AMessage)
		{
		}
		
		/// <summary>
		/// Pairs a numeric error code with a fixed message. This overload is the one used by the
		/// element constructors and LoadFromXML.
		/// </summary>
		public EElXMLSOAPError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// Overloads that take ASupplErrorCode carry a second code next to AErrorCode and pass both
		/// to the base unchanged.
		/// </summary>
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElXMLSOAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	#endregion
}
