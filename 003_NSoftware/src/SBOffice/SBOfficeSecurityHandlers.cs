/*
 * Provides placeholder signature handlers for Open XML and Open Office documents, a record of an
 * XPS signature spot, and a reader that turns an XPS fixed-document part into a list of page
 * entries. Each handler class is paired with a nested MetaClass singleton, built once by its
 * static constructor, whose two @new overloads mirror the handler's two constructors. GetMetaClass
 * returns that singleton, and NewInstance returns a fresh handler with no owner.
 * TElOfficeOpenXPSFixedDocument.ExtractPageInfos looks up the part named by FURI, which the
 * constructor leaves empty, so FURI must be assigned before extraction. The fixed document owns
 * the page entries it creates and frees them in Destroy; neither class frees the package it refers
 * to.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using SBUtils;
using SBXMLUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBXMLCore;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;

namespace SBOffice
{
/// <summary>
/// Supplies only an identity (name, metaclass and blank copy); all signing and verification
/// behaviour comes from the base handler.
/// </summary>
public class TElOfficeOpenXMLUnsupportedSignatureHandler : TElOfficeOpenXMLCustomSignatureHandler
{
	/// 
	/// <summary>Returns an empty instance of a class implementing this interface.</summary>
	/// <returns>An empty instance of a class implementing this interface.</returns>
	/// 
	protected internal override TElOfficeCustomSecurityHandler NewInstance()
	{
		// The parameterless constructor is used, so the copy never inherits this handler's owner.
		TElOfficeCustomSecurityHandler Result = new TElOfficeOpenXMLUnsupportedSignatureHandler();
		return Result;
	}
	
	/// <summary>Returns symbolic name of this class.</summary>
	public override string GetName()
	{
		string Result = "Unsupported Open XML Signature Handler";
		return Result;
	}
	
	public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
	{
		return TElOfficeOpenXMLUnsupportedSignatureHandler.MetaClass.Instance;
	}
	public TElOfficeOpenXMLUnsupportedSignatureHandler(TSBComponentBase Owner) : base(Owner)
	{
	}

	public TElOfficeOpenXMLUnsupportedSignatureHandler()
	{
	}

	/// <summary>
	/// 'new' hides the base nested MetaClass, so a reference typed as this class reaches the
	/// derived Instance, while GetMetaClass still returns it as the base type.
	/// </summary>
	public new class MetaClass : TElOfficeOpenXMLCustomSignatureHandler.MetaClass
	{
		public static readonly TElOfficeOpenXMLUnsupportedSignatureHandler.MetaClass Instance;
		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElOfficeOpenXMLUnsupportedSignatureHandler.MetaClass();
		}
		public override Type ActualType()
		{
			return typeof(TElOfficeOpenXMLUnsupportedSignatureHandler);
		}
		public override object @new(TSBComponentBase Owner)
		{
			return new TElOfficeOpenXMLUnsupportedSignatureHandler(Owner);
		}
		public override object @new()
		{
			return new TElOfficeOpenXMLUnsupportedSignatureHandler();
		}
	}
}

/// <summary>
/// The Open Office counterpart of the unsupported Open XML handler, differing only in base class
/// and name.
/// </summary>
public class TElOpenOfficeUnsupportedSignatureHandler : TElOpenOfficeCustomSignatureHandler
{
	/// 
	/// <summary>Returns an empty instance of a class implementing this interface.</summary>
	/// <returns>An empty instance of a class implementing this interface.</returns>
	/// 
	protected internal override TElOfficeCustomSecurityHandler NewInstance()
	{
		TElOfficeCustomSecurityHandler Result = new TElOpenOfficeUnsupportedSignatureHandler();
		return Result;
	}
	
	/// <summary>Returns symbolic name of this class.</summary>
	public override string GetName()
	{
		string Result = "Unsupported Open Office Signature Handler";
		return Result;
	}
	
	public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
	{
		return TElOpenOfficeUnsupportedSignatureHandler.MetaClass.Instance;
	}
	public TElOpenOfficeUnsupportedSignatureHandler(TSBComponentBase Owner) : base(Owner)
	{
	}

	public TElOpenOfficeUnsupportedSignatureHandler()
	{
	}

	public new class MetaClass : TElOpenOfficeCustomSignatureHandler.MetaClass
	{
		public static readonly TElOpenOfficeUnsupportedSignatureHandler.MetaClass Instance;
		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElOpenOfficeUnsupportedSignatureHandler.MetaClass();
		}
		public override Type ActualType()
		{
			return typeof(TElOpenOfficeUnsupportedSignatureHandler);
		}
		public override object @new(TSBComponentBase Owner)
		{
			return new TElOpenOfficeUnsupportedSignatureHandler(Owner);
		}
		public override object @new()
		{
			return new TElOpenOfficeUnsupportedSignatureHandler();
		}
	}
}

/// <summary>
/// Adds an error message to the Open Office handler; the public property is read-only, so only code
/// in this assembly can write FErrorMessage.
/// </summary>
public class TElOpenOfficeInvalidSignatureHandler : TElOpenOfficeCustomSignatureHandler
{
	internal string FErrorMessage;
	
	/// 
	/// <summary>Returns an empty instance of a class implementing this interface.</summary>
	/// <returns>An empty instance of a class implementing this interface.</returns>
	/// 
	protected internal override TElOfficeCustomSecurityHandler NewInstance()
	{
		TElOfficeCustomSecurityHandler Result = new TElOpenOfficeInvalidSignatureHandler();
		return Result;
	}
	
	public override void Destroy()
	{
		// The string is released before base.Destroy, so the handler's own state is gone before
		// the base tears down.
		SBUtils.__Global.ReleaseString(ref FErrorMessage);
		base.Destroy();
	}
	
	public override void Reset()
	{
		// Base state is reset first and the message cleared afterwards, so ErrorMessage reads as
		// empty after every Reset.
		base.Reset();
		FErrorMessage = "";
	}
	
	/// <summary>Returns symbolic name of this class.</summary>
	public override string GetName()
	{
		string Result = "Invalid Open Office Signature Handler";
		return Result;
	}
	
	public string ErrorMessage
	{
		get
		{
			return FErrorMessage;
		}
	}
	
	public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
	{
		return TElOpenOfficeInvalidSignatureHandler.MetaClass.Instance;
	}
	public TElOpenOfficeInvalidSignatureHandler(TSBComponentBase Owner) : base(Owner)
	{
	}

	public TElOpenOfficeInvalidSignatureHandler()
	{
	}

	public new class MetaClass : TElOpenOfficeCustomSignatureHandler.MetaClass
	{
		public static readonly TElOpenOfficeInvalidSignatureHandler.MetaClass Instance;
		protected MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElOpenOfficeInvalidSignatureHandler.MetaClass();
		}
		public override Type ActualType()
		{
			return typeof(TElOpenOfficeInvalidSignatureHandler);
		}
		public override object @new(TSBComponentBase Owner)
		{
			return new TElOpenOfficeInvalidSignatureHandler(Owner);
		}
		public override object @new()
		{
			return new TElOpenOfficeInvalidSignatureHandler();
		}
	}
}

/// <summary>
/// Holds the properties of one XPS signature spot; SignBy is kept as an XML date-time string and
/// parsed on every read, while the other text values are stored as given.
/// </summary>
public class TElOfficeOpenXPSSignatureDefinition : TElOfficeOpenXMLSignatureView
{
	internal string FSpotID;
	internal string FIntent;
	internal string FPageURI;
	internal string FSignBy;
	internal string FSigningLocation;
	internal string FSignerName;
	internal double FStartX;
	internal double FStartY;
	
	internal DateTime GetSignByUTC()
	{
		// Parsing happens on each read; nothing is cached, so changing FSignBy takes effect at
		// once.
		DateTime Result = SBXMLUtils.__Global.XMLStringToDateTime(FSignBy);
		return Result;
	}
	
	internal Guid GetSpotIdGUID()
	{
		// new Guid(string) throws FormatException on an empty or malformed string. Because the
		// constructor empties FSpotID, reading SpotIDGUID before a spot ID is set throws.
		Guid Result = new Guid(FSpotID);
		return Result;
	}
	
	internal void SetSpotID(string Value)
	{
		FSpotID = Value;
	}
	
	internal void SetSpotIdGUID(Guid Value)
	{
		// Format "D" gives 32 hex digits in hyphenated 8-4-4-4-12 groups with no braces, and
		// ToLowerInvariant keeps the stored text lower-case whatever the culture.
		FSpotID = Value.ToString("D").ToLowerInvariant();
	}
	
	internal void SetIntent(string Value)
	{
		FIntent = Value;
	}
	
	internal void SetPageURI(string Value)
	{
		FPageURI = Value;
	}
	
	internal void SetSignByUTC(DateTime Value)
	{
		// Writes the XML form with fractional seconds, which is the only way FSignBy can be
		// changed through the public API.
		FSignBy = SBXMLUtils.__Global.DateTimeToXMLString(Value, TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction);
	}
	
	internal void SetSigningLocation(string Value)
	{
		FSigningLocation = Value;
	}
	
	internal void SetSignerName(string Value)
	{
		FSignerName = Value;
	}
	
	internal void SetStartX(double Value)
	{
		FStartX = Value;
	}
	
	internal void SetStartY(double Value)
	{
		FStartY = Value;
	}
	
	public TElOfficeOpenXPSSignatureDefinition(TElOfficeOpenXMLPackage APackage) : base(APackage)
	{
		// All text fields start empty and both coordinates start at 0.
		SBUtils.__Global.SetLength(ref FSpotID, 0);
		SBUtils.__Global.SetLength(ref FIntent, 0);
		SBUtils.__Global.SetLength(ref FPageURI, 0);
		SBUtils.__Global.SetLength(ref FSignBy, 0);
		SBUtils.__Global.SetLength(ref FSigningLocation, 0);
		SBUtils.__Global.SetLength(ref FSignerName, 0);
		FStartX = 0;
		FStartY = 0;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSpotID);
		SBUtils.__Global.ReleaseString(ref FIntent);
		SBUtils.__Global.ReleaseString(ref FPageURI);
		SBUtils.__Global.ReleaseString(ref FSignBy);
		SBUtils.__Global.ReleaseString(ref FSigningLocation);
		SBUtils.__Global.ReleaseString(ref FSignerName);
		base.Destroy();
	}
	
	public string Intent
	{
		get
		{
			return FIntent;
		}
		set
		{
			SetIntent(value);
		}
	}
	
	public string PageURI
	{
		get
		{
			return FPageURI;
		}
		set
		{
			SetPageURI(value);
		}
	}
	
	/// <summary>
	/// Read-only view of the stored text; to change it, assign SignByUTC.
	/// </summary>
	public string SignBy
	{
		get
		{
			return FSignBy;
		}
	}
	
	public DateTime SignByUTC
	{
		get
		{
			return GetSignByUTC();
		}
		set
		{
			SetSignByUTC(value);
		}
	}
	
	public string SigningLocation
	{
		get
		{
			return FSigningLocation;
		}
		set
		{
			SetSigningLocation(value);
		}
	}
	
	public string SignerName
	{
		get
		{
			return FSignerName;
		}
		set
		{
			SetSignerName(value);
		}
	}
	
	public string SpotID
	{
		get
		{
			return FSpotID;
		}
		set
		{
			SetSpotID(value);
		}
	}
	
	public Guid SpotIDGUID
	{
		get
		{
			return GetSpotIdGUID();
		}
		set
		{
			SetSpotIdGUID(value);
		}
	}
	
	public double StartX
	{
		get
		{
			return FStartX;
		}
		set
		{
			SetStartX(value);
		}
	}
	
	public double StartY
	{
		get
		{
			return FStartY;
		}
		set
		{
			SetStartY(value);
		}
	}
}

/// <summary>
/// One page of a fixed document. Its fields are internal and are filled only by ExtractPageInfos,
/// so the public properties are read-only.
/// </summary>
public class TElOfficeOpenXPSPageContent : TSBDisposableBase
{
	internal TElOfficeOpenXMLPackage FPackage;
	internal string FSource;
	internal int FHeight;
	internal int FWidth;
	
	public TElOfficeOpenXPSPageContent(TElOfficeOpenXMLPackage APackage) : base()
	{
		FPackage = APackage;
		FSource = SBStrUtils.__Global.EmptyString;
		FHeight = 0;
		FWidth = 0;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSource);
		// The package is borrowed rather than owned, so the reference is dropped, not freed.
		FPackage = null;
		base.Destroy();
	}
	
	public TElOfficeOpenXMLPackage Package
	{
		get
		{
			return FPackage;
		}
	}
	
	public string Source
	{
		get
		{
			return FSource;
		}
	}
	
	public int Width
	{
		get
		{
			return FWidth;
		}
	}
	
	public int Height
	{
		get
		{
			return FHeight;
		}
	}
}

/// <summary>
/// Reads a fixed-document part and keeps one page entry per page found, in document order.
/// </summary>
public class TElOfficeOpenXPSFixedDocument : TSBDisposableBase
{
	internal TElOfficeOpenXMLPackage FPackage;
	internal ArrayList FPageContents;
	internal string FURI;
	
	internal void ExtractPageInfos()
	{
		// Package.Package is the inner part container of the Open XML package; a missing part
		// raises error 733233 before any stream is opened.
		TElOfficePackagePart Part = Package.Package.GetPart(URI);
		if(Part == null)
		{
			throw new EElOfficeDocumentError(733233, "Fixed Document part not found");
		}
		Stream InStream = Part.GetStream();
		try
		{
			// The stream is rewound so parsing starts at byte 0 even if it was read earlier.
			InStream.Position = 0;
			TElXMLDOMDocument Document = new TElXMLDOMDocument();
			TElOfficeXMLFixedDocument FixedDocument = new TElOfficeXMLFixedDocument();
			try
			{
				Document.LoadFromStream(InStream);
				FixedDocument.LoadFromXML(Document.DocumentElement);
				TElOfficeOpenXPSPageContent PageInfo;
				int i = 0;
				// The loop bound is inclusive and then incremented: with 3 pages stop becomes 2
				// and then 3, and i runs 0, 1, 2. With 0 pages stop is -1, the check fails, and
				// nothing is added.
				int stop = FixedDocument.Count - 1;
				if(i <= stop)
				{
					stop++;
					do
					{
						PageInfo = new TElOfficeOpenXPSPageContent(FPackage);
						// The page source is first passed through ConvertPartIRIToURI, then
						// resolved by ResolveRelativePartURI against GetPartURIPath of this part's
						// URI, so FSource holds the resolved part URI.
						PageInfo.FSource = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FixedDocument[i].Source));
						PageInfo.FHeight = FixedDocument[i].Height;
						PageInfo.FWidth = FixedDocument[i].Width;
						// Entries are appended and the list is never cleared here, so a second
						// call adds duplicate pages.
						FPageContents.Add(PageInfo);
						i++;
					}
					while(i != stop);
				}
			}
			finally
			{
				// FreeAndNil takes an object by reference, hence the temporary. Both objects are
				// freed even when loading throws: the fixed-document wrapper first, then the DOM
				// it was read from.
				object o;
				o = FixedDocument;
				SBUtils.__Global.FreeAndNil(ref o);
				FixedDocument = (TElOfficeXMLFixedDocument)o;
				o = Document;
				SBUtils.__Global.FreeAndNil(ref o);
				Document = (TElXMLDOMDocument)o;
			}
		}
		finally
		{
			// CloseStream runs even if parsing fails, so the part's stream never stays open after
			// an error.
			Part.CloseStream();
		}
	}
	
	internal int GetCount()
	{
		int Result = FPageContents.Count;
		return Result;
	}
	
	internal TElOfficeOpenXPSPageContent GetPageContent(int Index)
	{
		TElOfficeOpenXPSPageContent Result;
		// Valid indexes are 0 to Count-1; with 2 pages, Index 2 throws error 733187 with the index
		// in the message.
		if(Index >= 0 && Index < FPageContents.Count)
		{
			Result = (TElOfficeOpenXPSPageContent)FPageContents[Index];
		}
		else
		{
			throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
		}
		return Result;
	}
	
	public TElOfficeOpenXPSFixedDocument(TElOfficeOpenXMLPackage APackage) : base()
	{
		FPackage = APackage;
		FPageContents = new ArrayList();
		FURI = "";
	}
	
	public override void Destroy()
	{
		// Each page entry is freed and its slot cleared before the list itself is freed, because
		// the list does not free its items.
		int i = 0;
		int stop = FPageContents.Count - 1;
		if(i <= stop)
		{
			stop++;
			do
			{
				((TElOfficeOpenXPSPageContent)FPageContents[i]).Free();
				FPageContents[i] = null;
				i++;
			}
			while(i != stop);
		}
		object o;
		o = FPageContents;
		SBUtils.__Global.FreeAndNil(ref o);
		FPageContents = (ArrayList)o;
		SBUtils.__Global.ReleaseString(ref FURI);
		FPackage = null;
		base.Destroy();
	}
	
	public TElOfficeOpenXMLPackage Package
	{
		get
		{
			return FPackage;
		}
	}
	
	public string URI
	{
		get
		{
			return FURI;
		}
	}
	
	public int Count
	{
		get
		{
			return GetCount();
		}
	}
	
	/// <summary>
	/// IndexerName exposes the indexer as PageContents to other .NET languages;
	/// get_PageContentsDefault goes through the same bounds check.
	/// </summary>
	[IndexerName("PageContents")]
	public TElOfficeOpenXPSPageContent this[int Index]
	{
		get
		{
			return GetPageContent(Index);
		}
	}
	
	[SpecialName]
	public TElOfficeOpenXPSPageContent get_PageContentsDefault(int Index)
	{
		return GetPageContent(Index);
	}
}

/// <summary>
/// A single static metaclass slot with no initializer, so it reads as null until some code assigns
/// it.
/// </summary>
internal static class TElOfficeSecurityHandlerClass
{
	public static TElOfficeCustomSecurityHandler.MetaClass gud;
}
}
