/*
 * Describes options for listing Azure storage containers or blobs, tracks a paged listing across
 * calls, and models a container's stored access policies. TElWinAzureObjectListParams passes
 * listing options into a request. TElWinAzureDataStorageListState keeps its own copies of those
 * options plus a continuation marker, and reports completion once a call has run and no marker
 * remains. TElWinAzureAccessPolicy owns a list of TElWinAzureSingleAccessPolicy entries and
 * disposes them when they are removed or cleared. It reads the SignedIdentifiers XML by handing
 * each SignedIdentifier element to a new entry. It writes that XML by string concatenation, giving
 * entries without an ID a random one first.
 */
using System;
using SBWinAzureDataStorage;
using SBXMLDefs;
using SBBaseClasses;
using SBLists;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using System.IO;
using SBSimpleBaseClasses;
using SBStringList;
using SBXMLPath;
using SBDumper;
using SBEncoding;


namespace SBWinAzureDataStorage
{
	/// <summary>
	/// The two constructors without a marker start from an empty marker and set FListAll. The
	/// constructor taking LastMarker resumes from that marker and clears FListAll.
	/// </summary>
	internal class TElWinAzureObjectListParams: TElWinAzureBaseParams
	{
		protected internal string FPrefix;

		protected internal string FDelimiter;

		protected internal int FMaxKeys;

		protected internal bool FIncludeSnapshots;

		protected internal bool FIncludeMetadata;

		protected internal bool FIncludeUncommittedBlobs;

		/// <summary>
		/// Stored by reference as passed in, unlike the list state, which copies prefixes into a
		/// list of its own.
		/// </summary>
		protected internal TElStringList FPrefixes;

		protected internal string FLastMarker;

		protected internal bool FListAll;

		public TElWinAzureObjectListParams(string ContainerName, string Name, string Prefix, string Delimiter, int MaxKeys, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers): base(ContainerName, Name, Headers)
		{

			FPrefix = Prefix;
			FMaxKeys = MaxKeys;
			FDelimiter = Delimiter;
			FIncludeSnapshots = IncludeSnapshots;
			FIncludeMetadata = IncludeMetadata;
			FIncludeUncommittedBlobs = IncludeUncommittedBlobs;
			FPrefixes = Prefixes;
			FLastMarker = "";
			FListAll = true;
		}

		public TElWinAzureObjectListParams(string ContainerName, string Name, string SharedAccessSignature, string Prefix, string Delimiter, int MaxKeys, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers): base(ContainerName, Name, SharedAccessSignature, Headers)
		{

			FPrefix = Prefix;
			FMaxKeys = MaxKeys;
			FDelimiter = Delimiter;
			FIncludeSnapshots = IncludeSnapshots;
			FIncludeMetadata = IncludeMetadata;
			FIncludeUncommittedBlobs = IncludeUncommittedBlobs;
			FPrefixes = Prefixes;
			FLastMarker = "";
			FListAll = true;
		}

		/// <summary>
		/// Same options as the signature constructor, but resumes from the given LastMarker instead
		/// of an empty one.
		/// </summary>
		public TElWinAzureObjectListParams(string ContainerName, string Name, string SharedAccessSignature, string Prefix, string Delimiter, int MaxKeys, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers, string LastMarker): base(ContainerName, Name, SharedAccessSignature, Headers)
		{

			FPrefix = Prefix;
			FMaxKeys = MaxKeys;
			FDelimiter = Delimiter;
			FIncludeSnapshots = IncludeSnapshots;
			FIncludeMetadata = IncludeMetadata;
			FIncludeUncommittedBlobs = IncludeUncommittedBlobs;
			FPrefixes = Prefixes;
			FLastMarker = LastMarker;
			FListAll = false;
		}

		public string Prefix
		{
			get
			{
				return FPrefix;
			}
		}

		public string Delimiter
		{
			get
			{
				return FDelimiter;
			}
		}

		public int MaxKeys
		{
			get
			{
				return FMaxKeys;
			}
		}

		public bool IncludeSnapshots
		{
			get
			{
				return FIncludeSnapshots;
			}
		}

		public bool IncludeMetadata
		{
			get
			{
				return FIncludeMetadata;
			}
		}

		public bool IncludeUncommittedBlobs
		{
			get
			{
				return FIncludeUncommittedBlobs;
			}
		}

		public TElStringList Prefixes
		{
			get
			{
				return FPrefixes;
			}
		}
	}

	public partial class TElWinAzureDataStorageListState: TSBDisposableBase
	{
		protected internal string FContainerName;

		protected internal string FSharedAccessSignature;

		protected internal string FPrefix;

		protected internal string FDelimiter;

		protected internal TElStringList FPrefixes;

		protected internal bool FIncludeSnapshots;

		protected internal bool FIncludeMetadata;

		protected internal bool FIncludeUncommittedBlobs;

		protected internal TElStringList FHeaders;

		/// <summary>
		/// Not set by the constructor, so it starts as null; Completed treats null the same as an
		/// empty marker.
		/// </summary>
		protected internal string FLastMarker;

		/// <summary>
		/// Stays false until a listing call sets it, so a fresh state whose marker is empty is
		/// still not reported as completed.
		/// </summary>
		protected internal bool FExecuted;

		/// <summary>
		/// Frees only the two lists this object created in its constructor; references held by the
		/// caller are not touched.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{

			if (!fxg)
				try
				{
					if (Disposing)
					{


						// FreeAndNil takes an object by reference, so each field goes through an
						// object variable and the result (nil) is cast back into the field.
						object oo1 = FPrefixes;

						SBUtils.__Global.FreeAndNil(ref oo1);

						FPrefixes = (TElStringList)oo1;

						oo1 = FHeaders;

						SBUtils.__Global.FreeAndNil(ref oo1);

						FHeaders = (TElStringList)oo1;

					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
		}

		/// <summary>
		/// Prefixes and Headers are copied into new lists, so the caller may free its own lists
		/// afterwards. A null argument gives an empty list rather than a null field.
		/// </summary>
		public TElWinAzureDataStorageListState(string ContainerName, string SharedAccessSignature, string Prefix, string Delimiter, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) 
		{

			FContainerName = ContainerName;
			FSharedAccessSignature = SharedAccessSignature;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FPrefixes = new TElStringList();
			if (Prefixes != null)
			{
				FPrefixes.Assign(Prefixes);
			}
			FIncludeSnapshots = IncludeSnapshots;
			FIncludeMetadata = IncludeMetadata;
			FIncludeUncommittedBlobs = IncludeUncommittedBlobs;
			FHeaders = new TElStringList();
			if (Headers != null)
			{
				FHeaders.Assign(Headers);
			}
			FExecuted = false;
		}

		/// <summary>
		/// Executed with marker "" or null gives true; executed with marker "abc" gives false; not
		/// yet executed gives false whatever the marker holds.
		/// </summary>
		public bool Completed()
		{
			bool result;

			if (FExecuted)

				result = FLastMarker == null || FLastMarker.Length == 0;
			
			else
			
				result = false;

			
			return result;
		}
	}

	public partial class TElWinAzureAccessPolicy: TSBDisposableBase
	{
		/// <summary>
		/// Holds TElWinAzureSingleAccessPolicy entries that this object owns and disposes in
		/// RemovePolicy, Clear and Dispose.
		/// </summary>
		protected ArrayList FPolicies;

		protected bool FUseURLEncoding;

		/// <summary>
		/// Used by SaveToXml for the Start and Expiry values only; the input and the result are
		/// logged when a dumper is active and not silenced.
		/// </summary>
		protected string OptionalURLEncode(string S)
		{
			string result;

            if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlTotalSilence))
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBWinAzureDataStorage", "TElWinAzureAccessPolicy", 
                    "OptionalURLEncode", "S: " + S);

            if (FUseURLEncoding)
				result = SBEncoding.__Global.URLEncode(S);
			else
				result = S;

            if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlTotalSilence))
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBWinAzureDataStorage", "TElWinAzureAccessPolicy", 
                    "OptionalURLEncode", "Result: " + result);
			return result;


		}

		/// <summary>
		/// Clear disposes every entry before the list itself is freed. fxg is then set so a
		/// repeated Dispose call skips this body and only reaches the base call.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			TElWinAzureAccessPolicy Self = this;


			if (!fxg)
				try
				{
					if (Disposing)
					{
						Self.Clear();

						object oo1 = FPolicies;

						SBUtils.__Global.FreeAndNil(ref oo1);

						FPolicies = (ArrayList)oo1;


					}

					fxg = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
		}

		/// <summary>
		/// The as cast yields null for an element of another type; an index outside 0..Count-1
		/// raises the ArrayList range error.
		/// </summary>
		protected TElWinAzureSingleAccessPolicy GetAccessPolicy(int Index)
		{
			TElWinAzureSingleAccessPolicy result = FPolicies[Index] as TElWinAzureSingleAccessPolicy;
			return result;


		}

		protected int GetCount()
		{
			int result = FPolicies.Count;
			return result;


		}

		public TElWinAzureAccessPolicy()
		{
			FPolicies = new ArrayList();
			FUseURLEncoding = false;
		}

		/// <summary>
		/// Returns the new entry's index, which equals Count before the call, e.g. 0 for the first
		/// policy.
		/// </summary>
		public int AddPolicy()
		{
			int result = FPolicies.Add(new TElWinAzureSingleAccessPolicy());
			return result;


		}

		/// <summary>
		/// Disposes the entry before removing it; every later entry's index then drops by one.
		/// </summary>
		public void RemovePolicy(int Index)
		{
			(FPolicies[Index] as TElWinAzureSingleAccessPolicy).Dispose();

			FPolicies.RemoveAt(Index);

		}

		public void Clear()
		{
            int LoopCount, i;
			LoopCount = FPolicies.Count - 1;

            
			for (i = 0; i <= LoopCount; i++)
			{
				(FPolicies[i] as TElWinAzureSingleAccessPolicy).Dispose();
			}

			FPolicies.Clear();
		}

		/// <summary>
		/// The string is UTF-8 encoded into a memory stream and rewound to position 0, so the
		/// stream overload parses from the start; the stream is freed even when parsing throws.
		/// </summary>
		public void LoadFromXml(string Xml)
		{
			TElWinAzureAccessPolicy Self = this;
			MemoryStream Stream = new MemoryStream();




			try
			{
				byte[] tmp1 = SBStrUtils.__Global.StrToUTF8(Xml);

				Stream.Write(tmp1, 0, tmp1 != null ? tmp1.Length : 0);
				Stream.Position = 0;
				Self.LoadFromXml(Stream);
			}
			finally
			{
				object oo1 = Stream;

				SBUtils.__Global.FreeAndNil(ref oo1);

				Stream = (MemoryStream)oo1;


			}

		}

		/// <summary>
		/// Throws unless the root is SignedIdentifiers. Existing policies are cleared only after
		/// that check, so a wrong root leaves them intact.
		/// </summary>
		public void LoadFromXml(Stream Stream)
		{
			TElWinAzureAccessPolicy Self = this;
			TElXMLDOMDocument Document = new TElXMLDOMDocument();




			int i, Index;
			TElXMLDOMNodeList List;
			try
			{
				Document.LoadFromStream(Stream, false, 4, "utf-8", false);
				if (SBUtils.__Global.CompareStr(Document.DocumentElement.LocalName, "SignedIdentifiers") != 0)
					throw new EElWinAzureDataStorageError(129035, "Unexpected message");
				Self.Clear();
				List = Document.DocumentElement.ChildNodes;
				if (List != null)
				{
                    

                    int LoopCount;
					LoopCount = List.Length - 1;

					
					for (i = 0; i <= LoopCount; i++)
					{
						// Text nodes, comments and elements with other names are skipped without
						// error.
						if (List[i] is TElXMLDOMElement && SBUtils.__Global.CompareStr(List[i].LocalName, "SignedIdentifier") == 0)
						{
							// The entry is added before loading. If loading fails and
							// DefaultExceptionHandler returns false, the partly filled entry is
							// removed and the loop goes on to the next element; if it returns
							// true, the exception is rethrown.
							Index = Self.AddPolicy();
                            try
                            {
                                Self.GetAccessPolicy(Index).LoadFromXml(List[i] as TElXMLDOMElement);
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                    throw;
                                Self.RemovePolicy(Index);
                            }
						}
					}
				}
			}
			finally
			{
				object oo1 = Document;

				SBUtils.__Global.FreeAndNil(ref oo1);

				Document = (TElXMLDOMDocument)oo1;


			}
		}

		/// <summary>
		/// One entry with no ID, both times unset and Permissions "r" adds
		/// "&lt;SignedIdentifier&gt;&lt;Id&gt;" + 32 random hex digits +
		/// "&lt;/Id&gt;&lt;AccessPolicy&gt;&lt;Permission&gt;r&lt;/Permission&gt;&lt;/AccessPolicy&gt;&lt;/SignedIdentifier&gt;".
		/// With no entries the result is the XML declaration followed by an empty SignedIdentifiers
		/// element.
		/// </summary>
		public string SaveToXml()
		{
			TElWinAzureAccessPolicy Self = this;




			int i;
			string Xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><SignedIdentifiers>";
            int LoopCount = Self.Count - 1;
            
			for (i = 0; i <= LoopCount; i++)
			{
				Xml = Xml + "<SignedIdentifier><Id>";
				// Saving changes entries: an entry with an empty ID gets a random one here, and
				// keeps it for later saves.
				Self[i].PrepareID();
				Xml = Xml + Self[i].ID;
				Xml = Xml + "</Id><AccessPolicy>";
				// The OADate 0 value is what Reset stores, so it marks an unset time; unset times
				// are left out of the XML.
				if (Self[i].StartTime != SBUtils.__Global.DateTimeFromOADate(0))
					Xml = Xml + "<Start>" + Self.OptionalURLEncode(SBUtils.__Global.DateTimeToISO8601Time(Self[i].StartTime, false)) + "</Start>";


				if (Self[i].ExpiryTime != SBUtils.__Global.DateTimeFromOADate(0))
					Xml = Xml + "<Expiry>" + Self.OptionalURLEncode(SBUtils.__Global.DateTimeToISO8601Time(Self[i].ExpiryTime, false)) + "</Expiry>";


				
				// An empty or null permission string omits the Permission element entirely.
				if (Self[i].Permissions != null && Self[i].Permissions.Length > 0)
					Xml = Xml + "<Permission>" + Self[i].Permissions + "</Permission>";
				Xml = Xml + "</AccessPolicy></SignedIdentifier>";
			}
			Xml = Xml + "</SignedIdentifiers>";
			return Xml;
		}

		/// <summary>
		/// Writes the UTF-8 bytes at the stream's current position and leaves the stream open and
		/// unrewound.
		/// </summary>
		public void SaveToXml(Stream Stream)
		{
			TElWinAzureAccessPolicy Self = this;
			string Xml = Self.SaveToXml();
			byte[] tmp1 = SBStrUtils.__Global.StrToUTF8(Xml);

			Stream.Write(tmp1, 0, tmp1 != null ? tmp1.Length : 0);
		}

        /// <summary>
        /// Exposes the indexer under the name AccessPolicies to languages that use named indexers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AccessPolicies")]
		public TElWinAzureSingleAccessPolicy this[int Index]
		{
			get
			{
				TElWinAzureAccessPolicy Self = this;

                TElWinAzureSingleAccessPolicy ret__val = Self.GetAccessPolicy(Index);

                return ret__val;
            }
		}

		public int Count
		{
			get
			{
				TElWinAzureAccessPolicy Self = this;


                var ret__val = Self.GetCount();


                return ret__val;
            }
		}

		public bool UseURLEncoding
		{
			get
			{
                bool ret__val = FUseURLEncoding;

                return ret__val;
            }
			set
			{
				FUseURLEncoding = value;
			}
		}
	}

	public class TElWinAzureSingleAccessPolicy: TSBDisposableBase
	{
		protected internal string FID;

		protected internal DateTime FStartTime;

		protected internal DateTime FExpiryTime;

		protected internal string FPermissions;

		/// <summary>
		/// The element must be a SignedIdentifier or an error is thrown. Reset runs first, so
		/// without an AccessPolicy child the entry keeps unset times and empty permissions, with
		/// only the ID read.
		/// </summary>
		protected internal void LoadFromXml(TElXMLDOMElement Elem)
		{
			TElWinAzureSingleAccessPolicy Self = this;
            

            if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlTotalSilence))
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBWinAzureDataStorage", "TElWinAzureSingleAccessPolicy",
                    "LoadFromXml", "Elem: " + Elem.TextContent);

			TElXMLDOMNode Node;
			string nTextContent;
			if (SBUtils.__Global.CompareStr(Elem.LocalName, "SignedIdentifier") != 0)
				throw new EElWinAzureDataStorageError(129035, "Unexpected message");
			Self.Reset();
			Node = Elem.FindNode("Id");
			FID = __Global.GetNodeText(Node);
			Node = Elem.FindNode("AccessPolicy");
			if (Node != null)
			{
				TElXMLDOMNode Node2 = Node.FindNode("Start");
				nTextContent = __Global.GetNodeText(Node2);
				// Times are URL-decoded before ISO 8601 parsing, matching the optional encoding
				// that SaveToXml applies.
				FStartTime = SBUtils.__Global.ISO8601TimeToDateTime(SBEncoding.__Global.URLDecode(nTextContent, false));
				Node2 = Node.FindNode("Expiry");
				nTextContent = __Global.GetNodeText(Node2);
				FExpiryTime = SBUtils.__Global.ISO8601TimeToDateTime(SBEncoding.__Global.URLDecode(nTextContent, false));
				Node2 = Node.FindNode("Permission");
				FPermissions = __Global.GetNodeText(Node2);
			}
		}

		protected override void Dispose(bool Disposing)
		{
			base.Dispose(Disposing);
		}

		public TElWinAzureSingleAccessPolicy()
		{
			TElWinAzureSingleAccessPolicy Self = this;

			Self.Reset();
		}

		/// <summary>
		/// Empty ID, OADate 0 times and empty permissions are the unset values that SaveToXml and
		/// PrepareID test for.
		/// </summary>
		public void Reset()
		{
			SBUtils.__Global.SetLength(ref FID, 0);
			FStartTime = SBUtils.__Global.DateTimeFromOADate(0);
			FExpiryTime = SBUtils.__Global.DateTimeFromOADate(0);
			FPermissions = "";
		}

		/// <summary>
		/// An existing non-empty ID is kept as it is. Otherwise 16 random bytes are each appended
		/// as two hex digits, giving a 32-character ID; for instance a byte of 10 adds "0A".
		/// </summary>
		public void PrepareID()
		{
			byte[] TmpID = null;
            
          
            
			if (FID == null || FID.Length == 0)
			{
				
                
				SBUtils.__Global.SetLength(ref TmpID, 16);
				SBRandom.__Global.SBRndGenerate(TmpID, 0, TmpID != null ? TmpID.Length : 0);
                int LoopCount = TmpID != null ? TmpID.Length : 0;

                
				for (int i = 0; i < LoopCount; i++)
				{
					FID = FID + SBUtils.__Global.IntToHex(TmpID[i], 2);
				}
			}

		}

		public string ID
		{
			get
			{
                string ret__val = FID;

                return ret__val;
            }
			set
			{
				FID = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
                DateTime ret__val = FStartTime;

                return ret__val;
            }
			set
			{
				FStartTime = value;
			}
		}

		public DateTime ExpiryTime
		{
			get
			{
                DateTime ret__val = FExpiryTime;

                return ret__val;
            }
			set
			{
				FExpiryTime = value;
			}
		}

		public string Permissions
		{
			get
			{
                string ret__val = FPermissions;


                return ret__val;
            }
			set
			{
				FPermissions = value;
			}
		}
	}
}
