/*
 * Defines an abstract Open Packaging Conventions container that keeps parts, package-level
 * relationships, content types and core properties in memory, and leaves stream storage to
 * subclasses through abstract create, get, delete and close methods. Opening runs
 * ExtractPackageInfo, which loads relationships, content types, parts and core properties in that
 * order. Edits change the in-memory objects and set their IsModified flags. The Flush methods
 * serialise only the modified objects back through FlushXMLElement. Close flushes, then frees
 * every part and empties the shared collections, so the same instance can be opened again.
 */
namespace SBOfficePackage {
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	using SBBaseClasses;
	using SBCustomCertStorage;
	using SBOfficeCommon;
	using SBOfficeXMLCore;
	using SBStrUtils;
	using SBUtils;
	using SBXMLCore;
	using SBXMLDefs;
	using SBLists;
	using SBTypes;

	/// <summary>
	/// Base for concrete package storages; subclasses supply the stream layer, ReadParts, Flush and
	/// the zip stream accessors, and set FOpened and FIsReadOnly.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public abstract class TElOfficePackage : TSBDisposableBase
	{
		/// <summary>
		/// Default and Override entries read from and written to "[Content_Types].xml";
		/// GetContentType and SetContentType are the only lookups into it.
		/// </summary>
		private TElOfficeOpenXMLContentTypes FContentTypes;
		private TElOfficeOpenXMLCoreProperties FCoreProperties;
		private TElOfficeOpenXMLRelationships FRelationships;
		/// <summary>
		/// Part the core properties were loaded from; FlushCoreProperties writes nothing while this
		/// is null.
		/// </summary>
		private TElOfficePackagePart FCorePropertiesPart;
		private TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
		private TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;

		/// <summary>
		/// Holds TElOfficePackagePart objects owned by the package; Close and DeletePart free them,
		/// so callers must not keep references after those calls.
		/// </summary>
		protected internal ArrayList FParts;
		/// <summary>
		/// Starts true in the constructor, which makes CreatePart and DeletePart throw until a
		/// subclass clears it.
		/// </summary>
		protected internal bool FIsReadOnly;
		protected internal bool FOpened;

		private int GetPartCount()
		{
			int result;
			result = FParts.Count;
			return result;
		}

		/// <summary>
		/// Throws EElOfficePackageError instead of returning null when Index is outside 0..Count-1.
		/// </summary>
		private TElOfficePackagePart GetPartByIndex( int Index)
		{
			TElOfficePackagePart result;
			if (( Index >= 0 ) && ( Index < FParts.Count ))
				result = FParts[Index] as TElOfficePackagePart;
			else
				throw new EElOfficePackageError(733187, "Index out of bounds ({0})", Index);
			return result;
		}

		protected internal abstract Stream CreateStream( string Path, long ExpectedStreamSize);

		protected internal abstract Stream GetStream( string Path, bool ReadOnly);

		protected internal Stream GetStream( string Path)
		{
			Stream result;
			result = GetStream(Path, true );
			return result;
		}

		protected internal abstract void DeleteStream( string Path);

		protected internal abstract void CloseStream( Stream Stream);

		protected internal abstract void CloseStream( string Path);

		protected internal abstract string GetPathFromURI( string URI);

		protected internal abstract string GetRelationshipsPath( string PartPath);

		/// <summary>
		/// Writes the content types document only when something changed since the last load or
		/// flush, then clears the flag so a repeated flush does nothing.
		/// </summary>
		protected internal void FlushContentTypes()
		{
			if (FContentTypes.IsModified)
			{
				FlushXMLElement(FContentTypes, "[Content_Types].xml");
				FContentTypes.IsModified = false;
			}
		}

		/// <summary>
		/// Package relationships live at the path GetRelationshipsPath returns for the empty part
		/// path; an empty set deletes that stream instead of writing an empty document.
		/// </summary>
		protected internal void FlushPackageRelationships()
		{
			string Path = null;
			if (FRelationships.IsModified)
			{
				Path = GetRelationshipsPath("");
				if (FRelationships.Count > 0)
					FlushXMLElement(FRelationships, Path);
				else
					DeleteStream(Path);
				FRelationships.IsModified = false;
				SBUtils.__Global.ReleaseString(ref Path);
			}
		}

		/// <summary>
		/// Reads the part's FRelationships field before touching the Relationships property, so
		/// parts whose relationships were never accessed are skipped. Each non-empty set is written
		/// and gets a content type entry for its relationships URI; an emptied set has its stream
		/// deleted.
		/// </summary>
		protected internal void FlushRelationships()
		{
			string Path = null;
			int I;
			for (I = 0; I <= (FParts.Count - 1); ++I)
			{
				if (
                        ( ( ( FParts[I] as TElOfficePackagePart ).FRelationships != null ) 
                        && ( ( FParts[I] as TElOfficePackagePart ).Relationships.IsModified ) ) )
				{
					Path = GetRelationshipsPath((FParts[I] as TElOfficePackagePart).FPath);
					if ((FParts[I] as TElOfficePackagePart).Relationships.Count > 0)
					{
						FlushXMLElement((FParts[I] as TElOfficePackagePart).Relationships, Path);
						SetContentType(SBOfficeXMLCore.__Global.GetRelationshipURI((FParts[I] as TElOfficePackagePart).URI), "application/vnd.openxmlformats-package.relationships+xml");
					}
					else
						DeleteStream(Path);
					(FParts[I] as TElOfficePackagePart).Relationships.IsModified = false;
				}
			}
			SBUtils.__Global.ReleaseString(ref Path);
		}

		/// <summary>
		/// Serialises Element into a fresh DOM document and writes it over the existing stream, or
		/// over a new one created with a 65536 byte size hint when GetStream returns null.
		/// </summary>
		protected internal void FlushXMLElement( TElXMLCustomElement Element, string Path)
		{
			TElXMLDOMDocument Document = new TElXMLDOMDocument();
            try {
				Document.AppendChild((TElXMLDOMNode)Element.SaveToXML(Document));
				Stream Stream = GetStream(Path, false );
				if (Stream == null)
					Stream = CreateStream(Path, 65536);
				try
				{
					Document.SaveToStream(Stream);
					// Truncates to the written length so shorter content does not leave old bytes
					// behind; for example, a 6000 byte document written over a 10000 byte stream
					// leaves 6000 bytes, not 10000.
					Stream.SetLength(Stream.Position);
				}
				finally
				{
					CloseStream(Stream);
				}
			}
			finally
			{
				object o = Document;
				SBUtils.__Global.FreeAndNil(ref o);
				Document = (TElXMLDOMDocument)o;
			}
		}

        protected internal string GetContentType(string URI) {
            bool Found = false;
            string stringResult = GetContentType(URI, ref Found);
            return stringResult;
        }

		/// <summary>
		/// Override entries, which match a whole part URI, are checked before Default entries,
		/// which match only the extension. An unmatched URI, or one without an extension, returns
		/// "" with Found false.
		/// </summary>
		protected internal string GetContentType( string URI, ref bool Found)
		{
			string result;
			string Extension;
			int I;
			result = "";
			Found = false;
			for (I = 0; I <= (FContentTypes.Overrides.Count - 1); ++I)
			{
				// Override part names are stored as IRIs, so each one is converted and normalised
				// before the comparison with URI.
				if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.NormalizePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Overrides[I].PartName)), URI) == 0)
				{
					result = FContentTypes.Overrides[I].ContentType;
					Found = true;
					return result;
				}
			}
			Extension = SBOfficeXMLCore.__Global.GetPartURIExtension(URI);
			if (((Extension != null) ? Extension.Length : 0) == 0)
				return result;
			for (I = 0; I <= (FContentTypes.Defaults.Count - 1); ++I)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Defaults[I].Extension), Extension) == 0)
				{
					result = FContentTypes.Defaults[I].ContentType;
					Found = true;
					break;
				}
			}
			SBUtils.__Global.ReleaseString(ref Extension);
			return result;
		}

		/// <summary>
		/// With an extension and no Default for it, a new Default is added and no Override is made.
		/// If a Default exists with the same type, nothing changes. If it exists with a different
		/// type, or the URI has no extension, an Override is updated or added. Example: with a
		/// Default "xml" = A, setting "/a/b.xml" to A is a no-op, while setting it to B adds an
		/// Override for "/a/b.xml".
		/// </summary>
		protected internal void SetContentType( string URI, string ContentType)
		{
			TElOfficeOpenXMLDefault TypeDefault;
			TElOfficeOpenXMLOverride TypeOverride;
            string Extension = SBOfficeXMLCore.__Global.GetPartURIExtension(URI);
            try 
            {
                if (((Extension != null) ? Extension.Length : 0) > 0) 
                {
                    bool DefaultFound = false;
                    int I;
                    for (I = 0; I <= (FContentTypes.Defaults.Count - 1); ++I) 
                    {
                        if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Defaults[I].Extension), Extension) == 0) 
                        {
                            if (ContentType == FContentTypes.Defaults[I].ContentType)
							    return;
                            DefaultFound = true;
                            break;
                        }
                    }
                    if (!DefaultFound) 
                    {
                        TypeDefault = new TElOfficeOpenXMLDefault();
                        TypeDefault.Extension = Extension;
                        TypeDefault.ContentType = ContentType;
                        FContentTypes.Defaults.Add(TypeDefault);
                        return;
                    }
                }
                int J;
                for (J = 0; J <= (FContentTypes.Overrides.Count - 1); ++J) 
                {
                    if (SBOfficeXMLCore.__Global.ComparePartURI(SBOfficeXMLCore.__Global.NormalizePartURI(SBOfficeXMLCore.__Global.ConvertPartIRIToURI(FContentTypes.Overrides[J].PartName)), URI) == 0) 
                    {
                        FContentTypes.Overrides[J].ContentType = ContentType;
                        return;
                    }
                }
                TypeOverride = new TElOfficeOpenXMLOverride();
                // Overrides are stored in IRI form, the reverse of the conversion applied when
                // they are compared.
                TypeOverride.PartName = SBOfficeXMLCore.__Global.ConvertPartURIToIRI(URI);
                TypeOverride.ContentType = ContentType;
                FContentTypes.Overrides.Add(TypeOverride);
            }
            finally 
            {
                SBUtils.__Global.ReleaseString(ref Extension);
            }
        }

		/// <summary>
		/// The license check runs before any stream is read. The order matters: ReadCoreProperties
		/// needs both the package relationships and the parts list loaded first.
		/// </summary>
		protected internal virtual void ExtractPackageInfo()
		{
			SBUtils.__Global.CheckLicenseKey();
			if ( ( SBUtils.__Global.SwSLicenseKeySet() ) && ( (!SBUtils.__Global.SwSPackageIncluded(21)) ) )
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			ReadRelationships("/", FRelationships);
			ReadContentTypes();
			ReadParts();
			ReadCoreProperties();
		}

		/// <summary>
		/// Unlike relationships, the content types stream is mandatory, and its absence aborts
		/// opening with an exception.
		/// </summary>
		protected internal void ReadContentTypes()
		{
			Stream stream = null;
			stream = GetStream("[Content_Types].xml");
			if (stream == null)
				throw new EElOfficePackageError(733703, "Content Types stream not found");
			try
			{
				TElXMLDOMDocument document = new TElXMLDOMDocument();
				try
				{
					document.LoadFromStream(stream);
					FContentTypes.LoadFromXML(document.DocumentElement);
				}
				finally
				{
					object o = document;
					SBUtils.__Global.FreeAndNil(ref o);
					document = (TElXMLDOMDocument)o;
					// The DOM document has just been freed, so the element reference into it is
					// cleared.
					FContentTypes.XMLElement = null;
				}
			}
			finally
			{
				CloseStream(stream);
			}
		}

		/// <summary>
		/// Rels is cleared first so reloading never merges entries. A missing relationships stream
		/// simply leaves the set empty.
		/// </summary>
		protected internal void ReadRelationships( string PartPath, TElOfficeOpenXMLRelationships Rels)
		{
			Stream stream = null;
			Rels.Clear();
			stream = GetStream(GetRelationshipsPath(PartPath));
			if (stream == null)
				return;
			try
			{
				TElXMLDOMDocument document = new TElXMLDOMDocument();
				try
				{
					document.LoadFromStream(stream);
					Rels.LoadFromXML(document.DocumentElement);
				}
				finally
				{
					object o = document;
					SBUtils.__Global.FreeAndNil(ref o);
					document = (TElXMLDOMDocument)o;
					Rels.XMLElement = null;
				}
			}
			finally
			{
				CloseStream(stream);
			}
		}

		protected internal abstract void ReadParts();

		/// <summary>
		/// The part is found through the package core-properties relationship first, if it is
		/// internal, non-empty and targets a part whose content type is core-properties. Otherwise
		/// the first part with that content type in FParts is used. When no part is found, or it
		/// has no stream, the properties stay cleared and FCorePropertiesPart is left unset.
		/// </summary>
		protected internal void ReadCoreProperties()
		{
			Stream stream = null;
			TElOfficeOpenXMLRelationship Rel = null;
			TElOfficePackagePart Part = null;
			FCoreProperties.Clear();
			Rel = FRelationships.GetRelationshipByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
			if (( (Rel != null) && ( Rel.TargetMode == TSBOfficeXMLTargetMode.xtmInternal ) ) && ( ((Rel.Target != null) ? Rel.Target.Length : 0) > 0 ))
			{
				// Relationship targets are IRIs relative to the package root, so they are
				// converted and resolved against "/" before the lookup.
				Part = GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Rel.Target)));
				if ((Part != null) && (Part.ContentType != "application/vnd.openxmlformats-package.core-properties+xml"))
					Part = null;
			}
			if (Part == null)
			{
				int I;
				for (I = 0; I <= (FParts.Count - 1); ++I)
				{
					if ((FParts[I] as TElOfficePackagePart).ContentType == "application/vnd.openxmlformats-package.core-properties+xml")
					{
						Part = FParts[I] as TElOfficePackagePart;
						break;
					}
				}
			}
			if (Part == null)
				return;
			stream = Part.GetStream();
			if (stream == null)
				return;
			try
			{
				TElXMLDOMDocument document = new TElXMLDOMDocument();
				try
				{
					document.LoadFromStream(stream);
					FCoreProperties.LoadFromXML(document.DocumentElement);
				}
				finally
				{
					object o = document;
					SBUtils.__Global.FreeAndNil(ref o);
					document = (TElXMLDOMDocument)o;
					FCoreProperties.XMLElement = null;
				}
			}
			finally
			{
				Part.CloseStream();
			}
			// Recorded only after a successful load, so FlushCoreProperties later writes back to
			// the same part.
			FCorePropertiesPart = Part;
		}

        /// <summary>
        /// Lets a subscriber supply the storage and decide whether it is freed on close. If the
        /// handler leaves Stream null, a MemoryStream is used and FreeOnClose is forced to true,
        /// because that stream has no other owner.
        /// </summary>
        protected internal void DoCreateTemporaryStream(long ExpectedSize, ref Stream Stream, ref bool FreeOnClose) 
        {
            Stream = null;
            FreeOnClose = true;
            if (FOnCreateTemporaryStream != null) 
            {
                FOnCreateTemporaryStream(this, ExpectedSize, ref Stream, ref FreeOnClose);
            }
            if (Stream == null) 
            {
                Stream = new MemoryStream();
                FreeOnClose = true;
            }
        }

		/// <summary>
		/// Streams owned by the package are freed here and the close event is not raised; the event
		/// fires only for handler-owned streams, so the subscriber can release them itself.
		/// </summary>
		protected internal void DoCloseTemporaryStream( Stream Stream, bool FreeOnClose)
		{
            if (FreeOnClose) 
            {
                object tmpOb = Stream;
                SBUtils.__Global.FreeAndNil(ref tmpOb);
                Stream = (Stream)tmpOb;
                return;
            }
            if (FOnCloseTemporaryStream != null)
				FOnCloseTemporaryStream(this, Stream);
		}

		public TElOfficePackage()
		{
			FParts = new ArrayList();
			FRelationships = new TElOfficeOpenXMLRelationships();
			FContentTypes = new TElOfficeOpenXMLContentTypes();
			FCoreProperties = new TElOfficeOpenXMLCoreProperties();
			FCorePropertiesPart = null;
			FOpened = false;
			FIsReadOnly = true;
		}

		/// <summary>
		/// Close runs first when the package is open, so pending changes are flushed before the
		/// collections they would be written from are freed.
		/// </summary>
		public override void Destroy()
		{
			if (FOpened)
				Close();
			object o = FCoreProperties;
			SBUtils.__Global.FreeAndNil(ref o);
			FCoreProperties = (TElOfficeOpenXMLCoreProperties)o;
			o = FContentTypes;
			SBUtils.__Global.FreeAndNil(ref o);
			FContentTypes = (TElOfficeOpenXMLContentTypes)o;
			o = FRelationships;
			SBUtils.__Global.FreeAndNil(ref o);
			FRelationships = (TElOfficeOpenXMLRelationships)o;
			o = FParts;
			SBUtils.__Global.FreeAndNil(ref o);
			FParts = (ArrayList)o;
			FCorePropertiesPart = null;
			base.Destroy();
		}

		/// <summary>
		/// Flush must run before the parts and collections are cleared, since it serialises them.
		/// Calling Close on a package that is not open does nothing.
		/// </summary>
		public virtual void Close()
		{
			int I;
			if (!FOpened)
				return;
			Flush();
			FOpened = false;
			for (I = 0; I <= (FParts.Count - 1); ++I)
			{
				(FParts[I] as TElOfficePackagePart).Free();
				FParts[I] = null;
			}
			FParts.Clear();
			FRelationships.Clear();
			FContentTypes.Clear();
			FCoreProperties.Clear();
			FCorePropertiesPart = null;
		}

		public abstract void Flush();

		/// <summary>
		/// Public, so a caller can persist edited core properties without a full Flush; it does
		/// nothing when no core properties part was found on open.
		/// </summary>
		public void FlushCoreProperties()
		{
			if ((FCoreProperties.IsModified) && (FCorePropertiesPart != null))
				FlushXMLElement(FCoreProperties, FCorePropertiesPart.FPath);
		}

        /// <summary>
        /// Passes -1 as the expected size, meaning no size hint.
        /// </summary>
        public TElOfficePackagePart CreatePart(string URI, string ContentType) {
            TElOfficePackagePart stringResult = CreatePart(URI, ContentType, -1);
            return stringResult;
        }

		/// <summary>
		/// Rejects a URI that equals an existing part URI, or where either URI lies below the other
		/// as a path segment. Example: with "/word/doc.xml" present, "/word/doc.xml/x" is longer,
		/// so its first 14 characters are compared with "/word/doc.xml/" and match, which throws.
		/// The part stream is created and the content type recorded before the part object is
		/// added.
		/// </summary>
		public TElOfficePackagePart CreatePart( string URI, string ContentType, long ExpectedStreamSize)
		{
			TElOfficePackagePart result;
			string PartURI = null;
			string Path = null;
			int I;
			result = null;
			if (FIsReadOnly)
				throw new EElOfficePackageError(733698, "Failed to create part (package is read-only)");
			try
			{
				PartURI = SBOfficeXMLCore.__Global.NormalizePartURI(URI);
				// The trailing slash ensures only whole segments count, so "/a" conflicts with
				// "/a/b" but not with "/ab".
				Path = PartURI + "/";
				for (I = 0; I <= (FParts.Count - 1); ++I)
				{
					result = FParts[I] as TElOfficePackagePart;
					int NewLength = (PartURI != null) ? PartURI.Length : 0;
					int ExistingLength = (result.URI != null) ? result.URI.Length : 0;
					if (((NewLength == ExistingLength) && (SBOfficeXMLCore.__Global.ComparePartURI(PartURI, result.URI) == 0))
                        || ((NewLength < ExistingLength) && (SBOfficeXMLCore.__Global.ComparePartURI(Path, SBStrUtils.__Global.StringSubstring(result.URI,
                                    0, Path.Length)) == 0))
                        || ((NewLength > ExistingLength) && (SBOfficeXMLCore.__Global.ComparePartURI(result.URI + "/", SBStrUtils.__Global.StringSubstring(PartURI, 0, ExistingLength + 1)) == 0)))
						throw new EElOfficePackageError(733697, "Cannot create part ({0}) the part {{1}} already exists", PartURI, (FParts[I] as TElOfficePackagePart).URI);
				}
				Path = GetPathFromURI(PartURI);
				CreateStream(Path, ExpectedStreamSize);
				SetContentType(PartURI, ContentType);
				result = new TElOfficePackagePart(this, Path, PartURI, ContentType, 0);
				FParts.Add(result);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref PartURI);
				SBUtils.__Global.ReleaseString(ref Path);
			}
			return result;
		}

		/// <summary>
		/// Removes the part's data stream and its relationships stream, then drops it from FParts
		/// and frees it; any reference the caller still holds becomes invalid.
		/// </summary>
		public void DeletePart( string URI)
		{
			if (FIsReadOnly)
				throw new EElOfficePackageError(733699, "Failed to delete part (package is read-only)");
			TElOfficePackagePart part = GetPart(URI);
			part.CloseStream();
			DeleteStream(part.FPath);
			DeleteStream(GetRelationshipsPath(part.FPath));
			int Index = FParts.IndexOf(part);
			FParts.RemoveAt(Index);
			object o = part;
			SBUtils.__Global.FreeAndNil(ref o);
			part = (TElOfficePackagePart)o;
		}

		/// <summary>
		/// Linear search using ComparePartURI for the match; returns null when no part matches.
		/// </summary>
		public TElOfficePackagePart GetPart( string URI)
		{
			int I;
			TElOfficePackagePart result = null;
			for (I = 0; I <= (FParts.Count - 1); ++I)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI((FParts[I] as TElOfficePackagePart).URI, URI) == 0)
				{
					result = FParts[I] as TElOfficePackagePart;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the first package relationship of RelType; external or empty targets give null,
		/// as does a target with no loaded part.
		/// </summary>
		public TElOfficePackagePart GetPackageRelatedPartByType( string RelType)
		{
			TElOfficeOpenXMLRelationship Relation;
			TElOfficePackagePart result = null;
			if (FRelationships == null)
				return result;
			Relation = FRelationships.GetRelationshipByType(RelType);
			if ((Relation == null) || (Relation.TargetMode != TSBOfficeXMLTargetMode.xtmInternal) || (((Relation.Target != null) ? Relation.Target.Length : 0) == 0))
				return result;
			result = GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relation.Target)));
			return result;
		}

		/// <summary>
		/// Targets of a part's relationships are resolved relative to that part's folder
		/// (GetPartURIPath), not the package root, unlike GetPackageRelatedPartByType.
		/// </summary>
		public TElOfficePackagePart GetRelatedPartByType( TElOfficePackagePart Part, string RelType)
		{
			TElOfficeOpenXMLRelationship Relation;
			TElOfficePackagePart result = null;
			if (Part == null)
				return result;
			Relation = Part.Relationships.GetRelationshipByType(RelType);
			if ((Relation == null) || (Relation.TargetMode != TSBOfficeXMLTargetMode.xtmInternal) || (((Relation.Target != null) ? Relation.Target.Length : 0) == 0))
				return result;
			result = GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(Part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relation.Target)));
			return result;
		}

		/// <summary>
		/// Pending package relationship changes are flushed first, so the returned stream matches
		/// the in-memory set. The caller should release it with ClosePackageRelationshipsStream.
		/// </summary>
		public Stream GetPackageRelationshipsStream()
		{
			Stream result;
			string Path = null;
			if ((FRelationships != null) && FRelationships.IsModified)
			{
				Path = GetRelationshipsPath("");
				if (FRelationships.Count > 0)
					FlushXMLElement(FRelationships, Path);
				else
					DeleteStream(Path);
				FRelationships.IsModified = false;
			}
			result = GetStream(GetRelationshipsPath(""));
			SBUtils.__Global.ReleaseString(ref Path);
			return result;
		}

		/// <summary>
		/// Closes by path, matching the stream handed out by GetPackageRelationshipsStream.
		/// </summary>
		public void ClosePackageRelationshipsStream()
		{
			CloseStream(GetRelationshipsPath(""));
		}

		public abstract Stream GetZipPackageStream();

		public abstract void CloseZipPackageStream();

        public bool IsReadOnly {
            get {
                return FIsReadOnly;
            }
        }

		public TElOfficeOpenXMLContentTypes ContentTypes
		{
			get { return FContentTypes; }
		}

		public TElOfficeOpenXMLCoreProperties CoreProperties
		{
			get { return FCoreProperties; }
		}

		public TElOfficeOpenXMLRelationships Relationships
		{
			get { return FRelationships; }
		}

		public int PartCount
        {
            get 
            {
				TElOfficePackage _ = this;
				return _.GetPartCount();
			}
        }

		/// <summary>
		/// Exposed under the name "Parts"; goes through GetPartByIndex, so an invalid index throws
		/// rather than returning null.
		/// </summary>
		[IndexerName("Parts")]
		public TElOfficePackagePart this[int Index]
        {
            get 
            {
				TElOfficePackage _ = this;
				return _.GetPartByIndex(Index);
			}
        }

		/// <summary>
		/// Handlers are combined as a multicast delegate, but DoCreateTemporaryStream passes the
		/// same ref arguments along the chain, so the last handler's stream choice wins.
		/// </summary>
		public event TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream {
            add {
                FOnCreateTemporaryStream = (TSBOfficeCreateTemporaryStreamEvent)Delegate.Combine(FOnCreateTemporaryStream, value);
            }
            remove {
                FOnCreateTemporaryStream = (TSBOfficeCreateTemporaryStreamEvent)Delegate.Remove(FOnCreateTemporaryStream, value);
            }
        }

		public event TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream {
            add {
                FOnCloseTemporaryStream = (TSBOfficeCloseTemporaryStreamEvent)Delegate.Combine(FOnCloseTemporaryStream, value);
            }
            remove {
                FOnCloseTemporaryStream = (TSBOfficeCloseTemporaryStreamEvent)Delegate.Remove(FOnCloseTemporaryStream, value);
            }
        }

        public virtual MetaClass GetMetaClass() {
            return MetaClass.Instance;
        }

	    public class MetaClass {
		    public static readonly MetaClass Instance = new MetaClass();

		    protected MetaClass() {
		    }

		    public virtual Type ActualType() {
				return typeof(TElOfficePackage);
		    }

		    public virtual object @new() {
			    throw new System.Exception("abstract method");
		    }
	    }
	
	}
}
