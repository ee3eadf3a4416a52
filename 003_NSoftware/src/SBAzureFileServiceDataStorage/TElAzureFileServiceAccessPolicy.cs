/*
 * Holds an ordered list of stored access policies for an Azure file share and converts it to and
 * from the SignedIdentifiers XML body. The list owns each entry, a
 * TElAzureFileServiceSingleAccessPolicy: AddPolicy creates it, and RemovePolicy, Clear and Dispose
 * dispose it. LoadFromXml clears the list and adds one entry per SignedIdentifier element,
 * dropping an entry whose parsing fails when the default handler does not ask for a rethrow.
 * SaveToXml first gives every entry an ID, then writes Start and Expiry only when they are set.
 */
using System;
using SBConstants;
using SBUtils;
using SBLists;
using SBEncoding;
using System.IO;
using SBXMLCore;
using SBStrUtils;

namespace SBAzureFileServiceDataStorage
{
	public partial class TElAzureFileServiceAccessPolicy : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Owned entries; elements come only from AddPolicy, so the as-casts below expect
		/// TElAzureFileServiceSingleAccessPolicy.
		/// </summary>
		protected SBLists.ArrayList FPolicies;
		/// <summary>
		/// When true, SaveToXml URL-encodes the Start and Expiry times; IDs and permissions are
		/// written unchanged either way.
		/// </summary>
		protected bool FUseURLEncoding;
		protected string OptionalURLEncode(string S)
		{
			string Result;
			if (FUseURLEncoding)
				Result = SBEncoding.__Global.URLEncode(S);
			else
				Result = S;
			return Result;
		}
		protected override void Dispose(bool Disposing)
		{
			TElAzureFileServiceAccessPolicy tempVar = this;
			// fxg marks the object as already disposed, so a second call skips the cleanup; it is
			// set only after the entries and the list have been released.
			if (!fxg)
			{
				try
				{
					if (Disposing)
					{
						// Clear disposes every entry before the list container itself is released.
						tempVar.Clear();
                        object tempObj = FPolicies;
                        SBUtils.__Global.FreeAndNil(ref tempObj);
                        FPolicies = (SBLists.ArrayList)tempObj;
				    }
					fxg = true;
				} 
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		protected TElAzureFileServiceSingleAccessPolicy GetAccessPolicy(int Index)
		{
			TElAzureFileServiceSingleAccessPolicy Result = FPolicies[Index] as TElAzureFileServiceSingleAccessPolicy;
			return Result;
		}
		protected int GetCount()
		{
			int Result = FPolicies.Count;
			return Result;
		}
		public  TElAzureFileServiceAccessPolicy()
		{
			FPolicies = new SBLists.ArrayList();
			FUseURLEncoding = false;
		}
		/// <summary>
		/// Appends a fresh policy, already reset by its constructor, and returns its index so the
		/// caller can fill it through the indexer.
		/// </summary>
		public  int AddPolicy()
		{
			int Result = FPolicies.Add(new TElAzureFileServiceSingleAccessPolicy());
			return Result;
		}
		/// <summary>
		/// The entry is disposed before it leaves the list, so any reference to it held elsewhere
		/// must not be used afterwards.
		/// </summary>
		public  void RemovePolicy(int Index)
		{
			(FPolicies[Index] as TElAzureFileServiceSingleAccessPolicy).Dispose();
			FPolicies.RemoveAt(Index);
		}
		public  void Clear()
		{
			int I;
			int stop = FPolicies.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					(FPolicies[I] as TElAzureFileServiceSingleAccessPolicy).Dispose();
					I++;
				} while (I != stop);
			}
			FPolicies.Clear();
		}
		public  void LoadFromXml(string Xml)
		{
			TElAzureFileServiceAccessPolicy tempVar = this;
			System.IO.MemoryStream MS = new System.IO.MemoryStream();
			try
			{
				// The text is converted to UTF-8 and copied into a memory stream so the stream
				// overload can parse it; a null byte array writes zero bytes.
				byte[] V = SBStrUtils.__Global.StrToUTF8(Xml);
                System.IO.MemoryStream tempVar2 = MS;
                byte[] tempArray = V;
                int tempInt = 0;
                byte[] V_0 = V;
                int tempInt3;
                if (V != null)
                    tempInt3 = V_0.Length;
                else
                    tempInt3 = 0;
                tempVar2.Write(tempArray, tempInt, tempInt3);
				// Rewinds so parsing starts at the first byte rather than at the end position left
				// by Write.
				MS.Position = 0;
				tempVar.LoadFromXml((System.IO.Stream)MS);
			} 
			finally
			{
                object tempObj = MS;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                MS = (System.IO.MemoryStream)tempObj;
			}
		}
		public  void LoadFromXml(System.IO.Stream Stream)
		{
			TElAzureFileServiceAccessPolicy tempVar3 = this;
			SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Doc.LoadFromStream(Stream, false, 4, "utf-8", false);
				// A document whose root is not SignedIdentifiers is rejected before Clear runs, so
				// the current entries survive a wrong body.
				if (SBUtils.__Global.CompareStr(Doc.DocumentElement.LocalName, "SignedIdentifiers") != 0)
					throw new EElAzureFileServiceDataStorageError(129035, "Unexpected message");
				tempVar3.Clear();
				if (Doc.DocumentElement.ChildNodes != null)
				{
					int I;
					int J;
					int stop = Doc.DocumentElement.ChildNodes.Length - 1;
					I = 0;
					if (I <= stop)
					{
						stop++;
						do
						{
							// Text, comments and other non-element children, and elements with any
							// other name, are skipped.
							if ((Doc.DocumentElement.ChildNodes[I] is SBXMLCore.TElXMLDOMElement) && SBUtils.__Global.CompareStr(Doc.DocumentElement.ChildNodes[I].LocalName, "SignedIdentifier") == 0)
							{
								J = tempVar3.AddPolicy();
								try
								{
									tempVar3.GetAccessPolicy(J).LoadFromXml((Doc.DocumentElement.ChildNodes[I] as SBXMLCore.TElXMLDOMElement));
								} 
								catch (System.Exception E)
								{
									// If the default handler asks for a rethrow the exception
									// propagates with the new entry still in the list; otherwise
									// that entry is removed and parsing moves on to the next
									// child.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
									tempVar3.RemovePolicy(J);
								}
							}
							I++;
						} while (I != stop);
					}
				}
			} 
			finally
			{
                object tempObj = Doc;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                Doc = (SBXMLCore.TElXMLDOMDocument)tempObj;
			}
		}
		public  string SaveToXml()
		{
			// With no entries the result is just the XML declaration followed by an empty
			// SignedIdentifiers element.
			string Result = "";
			TElAzureFileServiceAccessPolicy tempVar = this;
			int I;
			Result += "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
			Result += "<SignedIdentifiers>";
			int stop = tempVar.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Result += "<SignedIdentifier><Id>";
					// PrepareID assigns a random ID to an entry whose ID is empty, so saving can
					// change an entry's ID as a side effect.
					tempVar[I].PrepareID();
					Result += tempVar[I].ID;
					Result += "</Id><AccessPolicy>";
					// A time equal to the zero OA date counts as unset and its element is omitted;
					// the entry's Reset uses this same value.
					if (tempVar[I].StartTime != SBUtils.__Global.DateTimeFromOADate(0))
						Result += "<Start>" + tempVar.OptionalURLEncode(SBUtils.__Global.DateTimeToISO8601Time(tempVar[I].StartTime, false)) + "</Start>";
					if (tempVar[I].ExpiryTime != SBUtils.__Global.DateTimeFromOADate(0))
						Result += "<Expiry>" + tempVar.OptionalURLEncode(SBUtils.__Global.DateTimeToISO8601Time(tempVar[I].ExpiryTime, false)) + "</Expiry>";
					// A null or empty permission string omits the Permission element.
					if ((tempVar[I].Permissions != null ? tempVar[I].Permissions.Length : 0) > 0)
						Result += "<Permission>" + tempVar[I].Permissions + "</Permission>";
					Result += "</AccessPolicy></SignedIdentifier>";
					I++;
				} while (I != stop);
			}
			Result += "</SignedIdentifiers>";
			return Result;
		}
		public  void SaveToXml(System.IO.Stream Stream)
		{
			TElAzureFileServiceAccessPolicy tempVar = this;
			string S = tempVar.SaveToXml();
			// The UTF-8 bytes are written at the stream's current position; the stream is neither
			// rewound nor closed here.
			byte[] V = SBStrUtils.__Global.StrToUTF8(S);
			Stream.Write(V, 0, (V != null ? V.Length : 0));
		}
		/// <summary>
		/// IndexerName makes the indexer appear as AccessPolicies to languages that use named
		/// indexed properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AccessPolicies")]
		public TElAzureFileServiceSingleAccessPolicy this[int Index]
		{
			get
			{
				TElAzureFileServiceAccessPolicy tempVar = this;
				return tempVar.GetAccessPolicy(Index);
			}
		}
		public  int Count
		{
			get
			{
				TElAzureFileServiceAccessPolicy tempVar = this;
				return tempVar.GetCount();
			}
		}
		public  bool UseURLEncoding
		{
			get { return FUseURLEncoding; }
			set { FUseURLEncoding = value; }
		}
	}
}
