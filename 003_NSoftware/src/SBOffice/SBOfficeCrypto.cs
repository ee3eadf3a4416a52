/*
 * Keeps a process-wide list of security handler prototypes and hands out new handler instances
 * from it. Lookups take KnownSecurityHandlersSynchronizer with WaitToRead, and registration and
 * removal take it with WaitToWrite; each releases it with Done in a finally block.
 * RegisterSecurityHandler creates an instance of a handler class and stores it. Each Get*Handler
 * function scans the list in registration order and asks each prototype whether it supports a
 * version or signature type for a document format. The first match supplies a fresh object through
 * NewInstance, which is then cast to the abstract base for that format. The rest gives display
 * names for format and type enums, detects shared workbooks in compound files, and defines
 * abstract encryption and signature handler bases whose metaclasses refuse to create instances.
 */
using System;
using SBConstants;
using SBUtils;
using SBSharedResource;
using SBOfficeCommon;
using SBLists;
using SBOfficeXMLCore;
using SBOfficePackage;
using SBXMLCore;
using SBXMLDefs;

namespace SBOffice
{
	public partial class __Global
	{
				/// <summary>
				/// These constants repeat the TSBOfficeWorkbookCalculationMode members on the
				/// global class, with the same values as the enum members.
				/// </summary>
				public const TSBOfficeWorkbookCalculationMode Unknown = TSBOfficeWorkbookCalculationMode.Unknown;
				public const TSBOfficeWorkbookCalculationMode Manual = TSBOfficeWorkbookCalculationMode.Manual;
				public const TSBOfficeWorkbookCalculationMode Auto = TSBOfficeWorkbookCalculationMode.Auto;
				public const TSBOfficeWorkbookCalculationMode AutoNoTable = TSBOfficeWorkbookCalculationMode.AutoNoTable;
				public const TSBOfficeWorkbookCalculationMode FullCalculationOnLoad = TSBOfficeWorkbookCalculationMode.FullCalculationOnLoad;

		/// <summary>
		/// TickCounter advances this counter by one on each call; the long type gives it a very
		/// large range before it wraps.
		/// </summary>
		internal static long G_TickCounter = 0;

		/// <summary>
		/// Holds prototype handler instances in registration order. Lookups return on the first
		/// match, so when two handlers support the same version or type, the one registered earlier
		/// wins. The list owns these objects, and UnregisterSecurityHandler frees the one it
		/// removes.
		/// </summary>
		internal static SBLists.ArrayList KnownSecurityHandlers = new SBLists.ArrayList();

		/// <summary>
		/// Guards KnownSecurityHandlers. Readers bracket their scans with WaitToRead and Done, and
		/// RegisterSecurityHandler and UnregisterSecurityHandler use WaitToWrite and Done.
		/// </summary>
		internal static SBSharedResource.TElSharedResource KnownSecurityHandlersSynchronizer = new SBSharedResource.TElSharedResource();

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// Scans the prototypes in order, comparing Name with each GetName through CompareStr,
		/// where 0 means equal. It returns the metaclass of the first match, or null when nothing
		/// matches or the list is empty. RegisterSecurityHandler uses it to reject a second handler
		/// with the same name.
		/// </summary>
		internal static TElOfficeCustomSecurityHandler.MetaClass FindSecurityHandlerClassByName(string Name) 
		{
			TElOfficeCustomSecurityHandler.MetaClass Result = null;
			// The lock is released in the finally block, so an exception from GetName or the
			// comparison does not leave it held.
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if (SBUtils.__Global.CompareStr(Name, ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).GetName())) == 0) 
					{
						Result = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).GetMetaClass();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			return Result;
		}

		/// <summary>
		/// Returns a new instance from the first prototype that supports Version for the binary
		/// format, or null when none does. The instance is not added to the list, so the caller
		/// owns it and must free it.
		/// </summary>
		internal static TElOfficeBinaryCustomEncryptionHandler GetBinaryEncryptionHandler(TSBOfficeVersion Version) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsEncryptionVersionSupported(Version, TSBOfficeDocumentFormat.Binary)) 
					{
						// NewInstance runs while the read lock is still held; the cast below runs
						// after the lock is released.
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			// A prototype can report support and still return an object of another class. In that
			// case the explicit cast throws InvalidCastException, and the catch frees the new
			// object before it is lost.
			try 
			{
				return (TElOfficeBinaryCustomEncryptionHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				// A bare throw rethrows the cast failure with its original stack trace.
				throw  ;
			}
		}

		/// <summary>
		/// Follows the same steps as GetBinaryEncryptionHandler, but matches on the OpenXML format
		/// and casts to TElOfficeOpenXMLCustomEncryptionHandler. It returns null when no prototype
		/// supports Version, and on a failed cast it frees the instance and rethrows.
		/// </summary>
		internal static TElOfficeOpenXMLCustomEncryptionHandler GetOpenXMLEncryptionHandler(TSBOfficeVersion Version) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsEncryptionVersionSupported(Version, TSBOfficeDocumentFormat.OpenXML)) 
					{
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			try 
			{
				return (TElOfficeOpenXMLCustomEncryptionHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				throw  ;
			}
		}

		/// <summary>
		/// Follows the same lookup for the OpenDocument format and returns a
		/// TElOpenOfficeCustomEncryptionHandler, or null when nothing matches.
		/// </summary>
		internal static TElOpenOfficeCustomEncryptionHandler GetOpenDocumentEncryptionHandler(TSBOfficeVersion Version) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsEncryptionVersionSupported(Version, TSBOfficeDocumentFormat.OpenDocument)) 
					{
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			try 
			{
				return (TElOpenOfficeCustomEncryptionHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				throw  ;
			}
		}

		/// <summary>
		/// Matches prototypes on IsSignatureTypeSupported with SigType and the binary format. The
		/// caller owns the returned TElOfficeBinaryCustomSignatureHandler; the result is null when
		/// nothing matches.
		/// </summary>
		internal static TElOfficeBinaryCustomSignatureHandler GetBinarySignatureHandler(string SigType) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsSignatureTypeSupported(SigType, TSBOfficeDocumentFormat.Binary)) 
					{
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			try 
			{
				return (TElOfficeBinaryCustomSignatureHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				throw  ;
			}
		}

		/// <summary>
		/// Unlike the other lookups, the format to match comes from the DocumentFormat argument
		/// rather than a fixed value. The result is still cast to the OpenXML signature base, so a
		/// match that creates any other class throws after the new object is freed.
		/// </summary>
		internal static TElOfficeOpenXMLCustomSignatureHandler GetOpenXMLSignatureHandler(string RelType, TSBOfficeDocumentFormat DocumentFormat) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsSignatureTypeSupported(RelType, DocumentFormat)) 
					{
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			try 
			{
				return (TElOfficeOpenXMLCustomSignatureHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				throw  ;
			}
		}

		/// <summary>
		/// Runs the signature lookup for the OpenDocument format and returns a new
		/// TElOpenOfficeCustomSignatureHandler, or null when no prototype accepts SigType.
		/// </summary>
		internal static TElOpenOfficeCustomSignatureHandler GetOpenDocumentSignatureHandler(string SigType) 
		{
			TElOfficeCustomSecurityHandler H = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).IsSignatureTypeSupported(SigType, TSBOfficeDocumentFormat.OpenDocument)) 
					{
						H = (KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).NewInstance();
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}

			if (H == null) 
			{
				return null;
			}

			try 
			{
				return (TElOpenOfficeCustomSignatureHandler)H;
			}
			catch (System.Exception)
			{
				Object TempObject = H;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				H = (TElOfficeCustomSecurityHandler)TempObject;
				throw  ;
			}
		}


		public static void RegisterSecurityHandler(TElOfficeCustomSecurityHandler.MetaClass HandlerClass) 
		{
			TElOfficeCustomSecurityHandler Inst = HandlerClass.@new() as TElOfficeCustomSecurityHandler;
			if (FindSecurityHandlerClassByName(Inst.GetName()) != null) 
			{
				throw new SBOfficeCommon.EElOfficeSecurityError(733198, "Security handler already registered");
			}

			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try 
			{
				// Add appends, so this handler is consulted after every handler registered before
				// it.
				KnownSecurityHandlers.Add(Inst);
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}

		/// <summary>
		/// Finds the entry to remove by name. A temporary instance of HandlerClass is created only
		/// to read GetName, and it is freed in finally even when GetName throws. The first list
		/// entry with that name is then removed and freed under the write lock; an unregistered
		/// name leaves the list unchanged.
		/// </summary>
		public static void UnregisterSecurityHandler(TElOfficeCustomSecurityHandler.MetaClass HandlerClass) 
		{
			// Does nothing when the list or its lock is null.
			if ((KnownSecurityHandlers == null) || (KnownSecurityHandlersSynchronizer == null)) 
			{
				return;
			}

			TElOfficeCustomSecurityHandler Inst = HandlerClass.@new() as TElOfficeCustomSecurityHandler;
			string Name;
			try 
			{
				Name = Inst.GetName();
			}
			finally 
			{
				Object TempObject = Inst;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Inst = (TElOfficeCustomSecurityHandler)TempObject;
			}

			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try 
			{
				int I = 0;
				while (I <= KnownSecurityHandlers.Count - 1) 
				{
					if (SBUtils.__Global.CompareStr(Name, ((KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler).GetName())) == 0) 
					{
						// Inst now refers to the stored prototype. It is removed from the list
						// before it is freed, so the list never holds a freed object.
						Inst = KnownSecurityHandlers[I] as TElOfficeCustomSecurityHandler;
						KnownSecurityHandlers.RemoveAt(I);
						Object TempObject2 = Inst;
						SBUtils.__Global.FreeAndNil(ref TempObject2);
						Inst = (TElOfficeCustomSecurityHandler)TempObject2;
						// Only the first match is removed; RegisterSecurityHandler already keeps
						// names unique.
						break;
					}

					I++;	
				}
			}
			finally 
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}

		/// <summary>
		/// Returns a display name for a document format. Any value without a case here gives
		/// "Unknown".
		/// </summary>
		public static string DocumentFormatToString(TSBOfficeDocumentFormat DocumentFormat) 
		{
			string Result;
			switch (DocumentFormat) 
			{
				case SBOfficeCommon.TSBOfficeDocumentFormat.Binary:  
				{
					Result = "Binary";
					break;
				}

				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML:  
				{
					Result = "Office Open XML";
					break;
				}

				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS:  
				{
					Result = "Office Open XPS";
					break;
				}

				case SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument:  
				{
					Result = "OpenDocument";
					break;
				}

				default:  
				{
					Result = "Unknown";
					break;
				}

			}

			return Result;
		}

		/// <summary>
		/// Returns the display name of a binary document type. Any value other than Document,
		/// Spreadsheet or Presentation gives "Unknown".
		/// </summary>
		public static string BinaryDocumentTypeToString(TSBOfficeBinaryDocumentType DocumentType) 
		{
			string Result;
			switch (DocumentType) 
			{
				case SBOfficeCommon.TSBOfficeBinaryDocumentType.Document:  
				{
					Result = "Document";
					break;
				}

				case SBOfficeCommon.TSBOfficeBinaryDocumentType.Spreadsheet:  
				{
					Result = "Spreadsheet";
					break;
				}

				case SBOfficeCommon.TSBOfficeBinaryDocumentType.Presentation:  
				{
					Result = "Presentation";
					break;
				}

				default:  
				{
					Result = "Unknown";
					break;
				}

			}

			return Result;
		}

		/// <summary>
		/// Maps each Open XML document type to a spaced display name; for example, SpreadsheetAddIn
		/// becomes "Spreadsheet Add-In". Values without a case give "Unknown".
		/// </summary>
		public static string OpenXMLDocumentTypeToString(TSBOfficeOpenXMLDocumentType DocumentType) 
		{
			string Result;
			switch (DocumentType) 
			{
				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Document:  
				{
					Result = "Document";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.DocumentTemplate:  
				{
					Result = "Document Template";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Spreadsheet:  
				{
					Result = "Spreadsheet";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetTemplate:  
				{
					Result = "Spreadsheet Template";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetBinary:  
				{
					Result = "Spreadsheet Binary";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetAddIn:  
				{
					Result = "Spreadsheet Add-In";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Presentation:  
				{
					Result = "Presentation";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationTemplate:  
				{
					Result = "Presentation Template";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationSlideshow:  
				{
					Result = "Presentation Slideshow";
					break;
				}

				case SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationAddIn:  
				{
					Result = "Presentation Add-In";
					break;
				}

				default:  
				{
					Result = "Unknown";
					break;
				}

			}

			return Result;
		}

		/// <summary>
		/// Gives display names for OpenDocument types; for example, TextMaster becomes "Text
		/// Master". Any value without a case gives "Unknown".
		/// </summary>
		public static string OpenDocumentTypeToString(TSBOpenOfficeDocumentType DocumentType) 
		{
			string Result;
			switch (DocumentType) 
			{
				case SBOfficeCommon.TSBOpenOfficeDocumentType.Text:  
				{
					Result = "Text";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.TextTemplate:  
				{
					Result = "Text Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.TextMaster:  
				{
					Result = "Text Master";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.TextWeb:  
				{
					Result = "Text Web";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Spreadsheet:  
				{
					Result = "Spreadsheet";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.SpreadsheetTemplate:  
				{
					Result = "Spreadsheet Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Drawing:  
				{
					Result = "Drawing";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.DrawingTemplate:  
				{
					Result = "Drawing Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Presentation:  
				{
					Result = "Presentation";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.PresentationTemplate:  
				{
					Result = "Presentation Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Chart:  
				{
					Result = "Chart";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.ChartTemplate:  
				{
					Result = "Chart Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Image:  
				{
					Result = "Image";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.ImageTemplate:  
				{
					Result = "Image Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Formula:  
				{
					Result = "Formula";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.FormulaTemplate:  
				{
					Result = "Formula Template";
					break;
				}

				case SBOfficeCommon.TSBOpenOfficeDocumentType.Database:  
				{
					Result = "Database";
					break;
				}

				default:  
				{
					Result = "Unknown";
					break;
				}

			}

			return Result;
		}

		/// <summary>
		/// Returns true only when the root storage holds both a "Workbook" stream and a "User
		/// Names" stream; a "Workbook" stream alone gives false. Storage and its RootEntry are
		/// dereferenced directly, so both must be non-null.
		/// </summary>
		public static bool IsSharedWorkbook(SBCompoundFile.TElCompoundFileStorage Storage) 
		{
			bool Result = Storage.RootEntry.StreamExists("Workbook") && Storage.RootEntry.StreamExists("User Names");
			return Result;
		}

		public __Global()
		{
		}

	}


	/// <summary>
	/// Defines the contract for binary-format encryption handlers returned by
	/// GetBinaryEncryptionHandler. Implementations load and save their settings per document type
	/// and report which streams or storages are encrypted. They also decrypt and encrypt data in
	/// blocks; ResetBlock takes a block number, default 0, and an AutoIncrementBlock flag, default
	/// true.
	/// </summary>
	public abstract class TElOfficeBinaryCustomEncryptionHandler : TElOfficeCustomEncryptionHandler 
	{
		protected internal abstract void LoadFromStream(System.IO.Stream Stream, TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract void SaveToStream(System.IO.Stream Stream, TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract bool CanEncrypt(TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract bool IsStreamEncrypted(string Path, TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract bool IsStreamEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract bool IsStorageEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType);

		protected internal abstract void ResetBlock(TSBOfficeBinaryDocumentType DocumentType, uint BlockNumber = 0, bool AutoIncrementBlock = true);

		protected internal abstract void DecryptBlock(System.IO.Stream Source, System.IO.Stream Dest, long Count, bool IgnoreData = false);

		protected internal abstract void EncryptBlock(System.IO.Stream Source, System.IO.Stream Dest, long Count, bool IgnoreData = false);

		protected internal abstract TSBOfficeVersion GetEncryptionVersionInfo();

		/// <summary>
		/// Concrete subclasses override this so that FindSecurityHandlerClassByName returns their
		/// own metaclass rather than this abstract one.
		/// </summary>
		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() 
		{
			return TElOfficeBinaryCustomEncryptionHandler.MetaClass.Instance;
		}

		protected TElOfficeBinaryCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected TElOfficeBinaryCustomEncryptionHandler() 
		{
		}


		public class MetaClass : TElOfficeCustomEncryptionHandler.MetaClass 
		{
			/// <summary>
			/// A single shared instance; the protected constructor still lets subclass metaclasses
			/// derive from this class.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType() 
			{
				return typeof(TElOfficeBinaryCustomEncryptionHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner) 
			{
				throw new Exception("abstract method");
			}

			public override object @new() 
			{
				throw new Exception("abstract method");
			}
		}
	}


	/// <summary>
	/// Defines the contract for Open XML encryption handlers returned by
	/// GetOpenXMLEncryptionHandler. Implementations load and save their settings from a stream,
	/// transform whole streams, and write transform information to a stream.
	/// </summary>
	public abstract class TElOfficeOpenXMLCustomEncryptionHandler : TElOfficeCustomEncryptionHandler 
	{
		protected internal abstract void LoadFromStream(System.IO.Stream Stream);

		protected internal abstract void SaveToStream(System.IO.Stream Stream);

		protected internal abstract void DecryptStream(System.IO.Stream Source, System.IO.Stream Dest);

		protected internal abstract void EncryptStream(System.IO.Stream Source, System.IO.Stream Dest);

		protected internal abstract TSBOfficeVersion GetEncryptionVersionInfo();

		protected internal abstract void WriteEncryptionTransformInfo(System.IO.Stream Stream);

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() 
		{
			return TElOfficeOpenXMLCustomEncryptionHandler.MetaClass.Instance;
		}

		protected TElOfficeOpenXMLCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected TElOfficeOpenXMLCustomEncryptionHandler() 
		{
		}


		public class MetaClass : TElOfficeCustomEncryptionHandler.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType() 
			{
				return typeof(TElOfficeOpenXMLCustomEncryptionHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner) 
			{
				throw new Exception("abstract method");
			}

			public override object @new() 
			{
				throw new Exception("abstract method");
			}
		}
	}


	/// <summary>
	/// Defines the contract for OpenDocument encryption handlers. Settings come from the package
	/// manifest, and each stream is decrypted or encrypted using its own manifest file entry.
	/// </summary>
	public abstract class TElOpenOfficeCustomEncryptionHandler : TElOfficeCustomEncryptionHandler 
	{
		protected internal abstract void LoadFromManifest(TElOpenOfficeXMLManifest Manifest, SBOfficePackage.TElOpenOfficePackage Package);

		protected internal abstract void DecryptStream(System.IO.Stream Source, System.IO.Stream Dest, TElOpenOfficeXMLManifestFileEntry FileEntry);

		protected internal abstract void EncryptStream(System.IO.Stream Source, System.IO.Stream Dest, TElOpenOfficeXMLManifestFileEntry FileEntry);

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() 
		{
			return TElOpenOfficeCustomEncryptionHandler.MetaClass.Instance;
		}

		protected TElOpenOfficeCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected TElOpenOfficeCustomEncryptionHandler() 
		{
		}


		public class MetaClass : TElOfficeCustomEncryptionHandler.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType() 
			{
				return typeof(TElOpenOfficeCustomEncryptionHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner) 
			{
				throw new Exception("abstract method");
			}

			public override object @new() 
			{
				throw new Exception("abstract method");
			}
		}
	}


	/// <summary>
	/// Base for OpenDocument signature handlers. After LoadFromXML it holds the signature element,
	/// that element's owner document, the package and the signature path. FOwnXMLDocument decides
	/// whether Reset and Destroy free the document or only drop the reference.
	/// </summary>
	public abstract class TElOpenOfficeCustomSignatureHandler : TElOfficeCustomSignatureHandler 
	{
		protected internal SBOfficePackage.TElOpenOfficePackage FPackage;
		protected internal string FSignaturePath;
		protected internal TElXMLDOMDocument FXMLDocument;
		protected internal TElXMLDOMElement FXMLElement;
		/// <summary>
		/// True only when this handler must free FXMLDocument. LoadFromXML always sets it to false,
		/// because the document there belongs to the element passed in.
		/// </summary>
		protected internal bool FOwnXMLDocument;

		/// <summary>
		/// Calls Reset first, so a document owned from before is freed before the fields are
		/// overwritten. A null AElement leaves FXMLDocument null, as Reset left it. At the end, the
		/// inherited FCalculated flag is set to true.
		/// </summary>
		protected internal virtual void LoadFromXML(TElXMLDOMElement AElement, SBOfficePackage.TElOpenOfficePackage APackage, string ASignaturePath) 
		{
			Reset();
			FXMLElement = AElement;
			if (AElement != null) 
			{
				FXMLDocument = AElement.OwnerDocument;
			}

			FPackage = APackage;
			FSignaturePath = ASignaturePath;
			FOwnXMLDocument = false;
			FCalculated = true;
		}

		/// <summary>
		/// Frees FXMLDocument only when this handler owns it and otherwise just drops the
		/// reference. It then releases the path string and clears the other references before
		/// base.Destroy runs.
		/// </summary>
		public override void Destroy() 
		{
			if (FOwnXMLDocument) 
			{
				Object TempObject = FXMLDocument;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				FXMLDocument = (TElXMLDOMDocument)TempObject;
			}
			else 
			{
				FXMLDocument = null;
			}

			SBUtils.__Global.ReleaseString(ref FSignaturePath);
			FPackage = null;
			FXMLElement = null;
			base.Destroy();
		}

		/// <summary>
		/// base.Reset runs first; then every field is cleared. FOwnXMLDocument is cleared only
		/// after the check that uses it, so an owned document is still freed.
		/// </summary>
		public override void Reset() 
		{
			base.Reset();
			FPackage = null;
			FSignaturePath = "";
			FXMLElement = null;
			if (FOwnXMLDocument) 
			{
				Object TempObject = FXMLDocument;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				FXMLDocument = (TElXMLDOMDocument)TempObject;
			}
			else 
			{
				FXMLDocument = null;
			}

			FOwnXMLDocument = false;
		}

		public SBOfficePackage.TElOpenOfficePackage Package 
		{
			get 
			{
				return FPackage;
			}
		}

		public TElXMLDOMElement XMLElement 
		{
			get 
			{
				return FXMLElement;
			}
		}

		public string SignaturePath 
		{
			get 
			{
				return FSignaturePath;
			}
		}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() 
		{
			return TElOpenOfficeCustomSignatureHandler.MetaClass.Instance;
		}

		protected TElOpenOfficeCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected TElOpenOfficeCustomSignatureHandler() 
		{
		}

		public class MetaClass : TElOfficeCustomSignatureHandler.MetaClass 
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType() 
			{
				return typeof(TElOpenOfficeCustomSignatureHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner) 
			{
				throw new Exception("abstract method");
			}

			public override object @new() 
			{
				throw new Exception("abstract method");
			}
		}
	}


	/// <summary>
	/// Derives from __Global, so its public static functions and constants can also be reached
	/// through the name Unit.
	/// </summary>
	public class Unit : __Global 
	{

		public Unit() 
		{
		}
	}
}
