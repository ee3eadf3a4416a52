/*
 * Represents one part of an Office package and passes all stream work to the owning package. It
 * holds the part's package, path, URI and content type. The part's content stream is opened on
 * first request and cached until CloseStream. Its relationships are loaded from the package on
 * first access and written back through GetRelationshipsStream once modified. Destroy closes the
 * cached stream before it frees the relationships.
 */
namespace SBOfficePackage
{
	using System.IO;
	
	using SBConstants;
	using SBUtils;
	using SBMath;

	using SBOfficeCommon;
	using SBOfficeXMLCore;
	
	public class TElOfficePackagePart : SBBaseClasses.TSBDisposableBase
	{
		private TElOfficePackage FPackage;
		private string FContentType;
		private string FURI;
		private Stream FStream;
		private int FPieceCount;
		private bool FIsInterleavedPart;
		private bool FIsStreamReadOnly;
		/// <summary>
		/// Stays null until the first Relationships access, and GetRelationshipsStream then treats
		/// it as having nothing to flush.
		/// </summary>
		protected internal TElOfficeOpenXMLRelationships FRelationships;
		
		protected internal string FPath;
		
		private TElOfficeOpenXMLRelationships GetRelationships()
		{
			TElOfficeOpenXMLRelationships result = null;
			// The package is read only when it lists the relationships content type for this
			// part's relationship URI; otherwise the part starts with a new, empty set.
			if (FRelationships == null)
			{
				FRelationships = new TElOfficeOpenXMLRelationships();
				if ((FPackage.GetContentType(SBOfficeXMLCore.__Global.GetRelationshipURI(this.URI)) == "application/vnd.openxmlformats-package.relationships+xml"))
					FPackage.ReadRelationships(FPath, FRelationships);
			}
			result = FRelationships;
			return result;
		}
		
		protected internal TElOfficePackagePart(TElOfficePackage APackage, string APath, string AURI, string AContentType, int NumberOfPieces) : base()
		{
			FPackage = APackage;
			FPath = APath;
			FURI = AURI;
			FContentType = AContentType;
			// A piece count of zero or less marks a part that is not interleaved, with PieceCount
			// 0; a count of 3 gives IsInterleavedPart true and PieceCount 3.
			if (NumberOfPieces > 0)
			{
				FIsInterleavedPart = true;
				FPieceCount = NumberOfPieces;
			}
			else
			{
				FIsInterleavedPart = false;
				FPieceCount = 0;
			}
		}
		
		public override void Destroy()
		{
            object TempObj = null;
            CloseStream();
			TempObj = FRelationships;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FRelationships = (TElOfficeOpenXMLRelationships) TempObj;
			base.Destroy();
		}
		
		public Stream GetStream()
		{
			Stream result = null;
			if (FStream == null)
				FStream = FPackage.GetStream(FPath);
			result = FStream;
			// Any cached stream is reused here, even one opened writable, and is then marked
			// read-only, so a later GetStream(false) reopens it.
			FIsStreamReadOnly = true;
			return result;
		}
		
		public Stream GetStream(bool ReadOnly)
		{
			Stream result = null;
			// A cached stream is reopened only when it is marked read-only and a writable one is
			// wanted; a writable cached stream also serves a read-only request.
			if (FStream == null || (FIsStreamReadOnly && !ReadOnly))
				FStream = FPackage.GetStream(FPath, ReadOnly);
			result = FStream;
			FIsStreamReadOnly = ReadOnly;
			return result;
		}
		
		public void CloseStream()
		{
			if (FStream != null)
			{
				FPackage.CloseStream(FStream);
				FStream = null;
			}
		}
		
		public Stream GetRelationshipsStream()
		{
			Stream result = null;
			string path = null;
			
			// Pending edits are written first: a non-empty set is flushed to the relationships
			// path and its content type registered, while an empty set deletes that stream.
			if (FRelationships != null && FRelationships.IsModified)
			{
				path = FPackage.GetRelationshipsPath(FPath);
				if (FRelationships.Count > 0)
				{
					FPackage.FlushXMLElement(FRelationships, path);
					FPackage.SetContentType(SBOfficeXMLCore.__Global.GetRelationshipURI(this.URI), "application/vnd.openxmlformats-package.relationships+xml");
				}
				else
					FPackage.DeleteStream(path);
				SBUtils.__Global.ReleaseString(ref path);
				FRelationships.IsModified = false;
			}
			
			// The returned stream comes from the package, not from the part's cache, and
			// CloseRelationshipsStream releases it by path.
			if ((FPackage.GetContentType(SBOfficeXMLCore.__Global.GetRelationshipURI(this.URI)) == "application/vnd.openxmlformats-package.relationships+xml"))
				result = FPackage.GetStream(FPackage.GetRelationshipsPath(FPath));
			else
				result = null;
			return result;
		}
		
		public void CloseRelationshipsStream()
		{
			FPackage.CloseStream(FPackage.GetRelationshipsPath(FPath));
		}
		
		public TElOfficePackage Package
		{
			get
			{
				return FPackage;
			}
		}
		
		public TElOfficeOpenXMLRelationships Relationships
		{
			get
			{
				return this.GetRelationships();
			}
		}
		
		public string ContentType
		{
			get
			{
				return FContentType;
			}
		}
		
		public string URI
		{
			get
			{
				return FURI;
			}
		}
		
		public bool IsInterleavedPart
		{
			get
			{
				return FIsInterleavedPart;
			}
		}
		
		public int PieceCount
		{
			get
			{
				return FPieceCount;
			}
		}

	}

}
