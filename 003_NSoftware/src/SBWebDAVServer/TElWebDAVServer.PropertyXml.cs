/*
 * Builds DAV response and propstat elements for property requests, and streams request bodies into
 * storage. The three property builders follow one pattern: a response with an href, then a 200
 * propstat holding the properties whose Read succeeded, then optional 403 and 404 propstats for
 * refused and unknown names. The two collection variants also gate acl and
 * current-user-privilege-set on privilege bits. ProppatchXmlProperties writes values in list order
 * and stops at the first failure. ReceiveDataStream copies a stream into the file in FCurrentFile
 * through FFSAdapter and feeds FCurrentHash as it goes, while GetCalendarFromEvaluation reads
 * caldav or carddav data for one URL and parses it.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using SBASN1Tree;
using SBSharedResource;
using SBASN1;
using SBASN1Templates;
using SBBinaryTreeCommon;
using SBMIMECommon;
using SBRDNOID;
using SBRDNSN;
using Errors;
using SBRDN;
using SBX509;
using SBCustomCertStorage;
using SBUtils;
using SBStrUtils;
using SBTypes;
using SBHTTPServer;
using SBKeyStorage;
using SBURIUtils;
using SBLists;
using SBCharset;
using SBConverter;
using SBInternetCache;
using SBSocket;
using SBStringList;
using SBUTF16;
using SBHTTPHeaderProcessSoc;
using SBHTTPHeaderProcessor;
using SBHashTable;
using SBWebDAVCommon;
using System.Security.Cryptography;
using SBVCard;
using SBGZip;
using SBDeflate;
using SBZDEFL;
using SBHTTPCommon;
using SBBaseClasses;
using SBTransactionBase;
using SBAlgorithm;
using SBCache;
using SBHashFunction;
using SBMessages;
using SBJSONValue;
using SBJSON;
using SBCustomFSAdapter;
using SBXMLCore;


namespace SBWebDAVServer
{
	#region TElWebDAVServer

	public partial class TElWebDAVServer  : TElTransportControlBase
	{
		/// <summary>
		/// Returns one DAV response element for URL. List holds the TElWebDAVProperty objects to
		/// read. NotFound holds TElWebDAVPropertyInfo entries that are only echoed back by name,
		/// and it may be null. Properties whose Read fails are gathered in the local Bad list,
		/// which is freed in the finally block even when an exception escapes.
		/// </summary>
		public TElXMLDOMElement PropFindXmlProperties(TElXMLDOMDocument Doc, string URL, SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			TElWebDAVServer lpThis = this;
			SBLists.ArrayList Bad;
			TElWebDAVProperty Prop;
			TElWebDAVPropertyInfo PropInfo;
			TElXMLDOMElement Root, RespElem, TmpElem;
			string Value = null;
			Bad = new SBLists.ArrayList();
			int i;
			TElXMLDOMElement result;
			try
			{
				result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "response"));
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "href"));
				RespElem.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				result.AppendChild(RespElem);
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
				result.AppendChild(RespElem);
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
				RespElem.AppendChild(Root);
				// Counted loop over 0..Count-1 that is skipped when the list is empty. For Count
				// 3, stop becomes 2 and then 3, so i takes the values 0, 1 and 2 before ++i equals
				// stop.
				int stop = List.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						Prop = List[i] as TElWebDAVProperty;
						// The element is created and attached before Read is called, because Read
						// receives it and can fill it directly.
						TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
						Root.AppendChild(TmpElem);
						// A false result puts the property in Bad, so its name is listed again
						// under the 403 propstat.
						if (!Prop.Read(URL, ref Value, TmpElem, null))
						{
							Bad.Add(Prop);
						}
						else
						{
							// When AsXML is set, nothing more is written here, and the element
							// stays as Read left it. Otherwise the returned string becomes its
							// content.
							if (!Prop.AsXML)
							{
								// Only DAV:displayname goes through AddTextToXMLElement. Every
								// other string value is assigned as the element's InnerXML.
								if (SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "displayname"))
								{
									SBXMLUtils.__Global.AddTextToXMLElement(Value, TmpElem);
								}
								else
								{
									TmpElem.InnerXML = Value;
								}
							}
						}
						// Value is passed by ref to Read. Releasing it after each property means
						// the next Read does not start with the previous property's string.
						SBUtils.__Global.ReleaseString(ref Value);
					}
					while (++i != stop);
				}
				// The 200 status is appended whatever the number of properties that succeeded, so
				// this propstat is present even when List is empty.
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
				Root.InnerXML = "HTTP/1.1 200 OK";
				RespElem.AppendChild(Root);
				// Refused properties are echoed as empty elements carrying only their namespace
				// and name.
				if (Bad.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = Bad.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							Prop = Bad[i] as TElWebDAVProperty;
							TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 403 Forbidden";
					RespElem.AppendChild(Root);
				}
				// A null NotFound is accepted and simply produces no 404 propstat.
				if (NotFound != null && NotFound.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = NotFound.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							PropInfo = NotFound[i] as TElWebDAVPropertyInfo;
							TmpElem = Doc.CreateElementNS(PropInfo.NS, lpThis.AppendPrefix(PropInfo.NS, PropInfo.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 404 Not Found";
					RespElem.AppendChild(Root);
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the list goes through an object variable
				// and is copied back afterwards.
				object safeObj = Bad;
				SBUtils.__Global.FreeAndNil(ref safeObj);
				Bad = (SBLists.ArrayList)safeObj;
			}
			return result;
		}

		/// <summary>
		/// Same output as PropFindXmlProperties, with two differences. A property that fails a
		/// privilege check or a Read is removed from the 200 prop, so it appears only under 403. A
		/// negative Privileges value turns the privilege checks off.
		/// </summary>
		public TElXMLDOMElement PropFindColsXmlProperties(TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			TElWebDAVServer lpThis = this;
			SBLists.ArrayList Bad;
			TElWebDAVProperty Prop;
			TElWebDAVPropertyInfo PropInfo;
			TElXMLDOMElement Root, RespElem, TmpElem;
			string Value = null;
			Bad = new SBLists.ArrayList();
			int i;
			TElXMLDOMElement result;
			try
			{
				result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "response"));
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "href"));
				RespElem.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				result.AppendChild(RespElem);
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
				result.AppendChild(RespElem);
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
				RespElem.AppendChild(Root);
				int stop = List.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						Prop = List[i] as TElWebDAVProperty;
						TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
						Root.AppendChild(TmpElem);
						if (Privileges >= 0)
						{
							// current-user-privilege-set is refused unless bit 64 is set in
							// Privileges. For example, Privileges 32 gives 32 & 64 = 0, so the
							// property is refused.
							if ((SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "current-user-privilege-set")) && (Privileges & 64) != 64)
							{
								Bad.Add(Prop);
								// continue in a do-while jumps to the ++i != stop test, so the
								// index still advances and Read is never called for this property.
								Root.RemoveChild(TmpElem);
								continue;
							}
							// DAV:acl needs bit 32. For example, Privileges 64 gives 64 & 32 = 0,
							// so it goes to Bad.
							if ((SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "acl")) && (Privileges & 32) != 32)
							{
								Bad.Add(Prop);
								Root.RemoveChild(TmpElem);
								continue;
							}
						}
						if (!Prop.Read(URL, ref Value, TmpElem, null))
						{
							Bad.Add(Prop);
							Root.RemoveChild(TmpElem);
						}
						else
						{
							if (!Prop.AsXML)
							{
								if (SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "displayname"))
								{
									SBXMLUtils.__Global.AddTextToXMLElement(Value, TmpElem);
								}
								else
								{
									TmpElem.InnerXML = Value;
								}
							}
						}
					}
					while (++i != stop);
				}
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
				Root.InnerXML = "HTTP/1.1 200 OK";
				RespElem.AppendChild(Root);
				if (Bad.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = Bad.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							Prop = Bad[i] as TElWebDAVProperty;
							TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 403 Forbidden";
					RespElem.AppendChild(Root);
				}
				if (NotFound != null && NotFound.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = NotFound.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							PropInfo = NotFound[i] as TElWebDAVPropertyInfo;
							TmpElem = Doc.CreateElementNS(PropInfo.NS, lpThis.AppendPrefix(PropInfo.NS, PropInfo.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 404 Not Found";
					RespElem.AppendChild(Root);
				}
			}
			finally
			{
				object safeObj = Bad;
				SBUtils.__Global.FreeAndNil(ref safeObj);
				Bad = (SBLists.ArrayList)safeObj;
			}
			return result;
		}

		/// <summary>
		/// Returns true when the property's value for URL contains S, ignoring case, and false when
		/// Read fails. For example, a value of "Team Meeting" with S "MEET" becomes "team meeting"
		/// and "meet", which gives an index of 5 and so true.
		/// </summary>
		public bool MatchResourceXML(string URL, TElWebDAVProperty Prop, string S)
		{
			string Value = null;
			bool result = false;
			if (!Prop.Read(URL, ref Value))
			{
				return result;
			}
			Value = SBStrUtils.__Global.StringToLower(Value);
			S = SBStrUtils.__Global.StringToLower(S);
			result = SBStrUtils.__Global.StringIndexOf(Value, S) >= 0;
			return result;
		}

		/// <summary>
		/// Produces exactly the same elements, step for step, as PropFindColsXmlProperties,
		/// including the privilege bit checks and the removal of refused properties from the 200
		/// prop.
		/// </summary>
		public TElXMLDOMElement QueryColsXmlProperties(TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList List, SBLists.ArrayList NotFound)
		{
			TElWebDAVServer lpThis = this;
			SBLists.ArrayList Bad;
			TElWebDAVProperty Prop;
			TElWebDAVPropertyInfo PropInfo;
			TElXMLDOMElement Root, RespElem, TmpElem;
			string Value = null;
			Bad = new SBLists.ArrayList();
			int i;
			TElXMLDOMElement result;
			try
			{
				result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "response"));
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "href"));
				RespElem.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				result.AppendChild(RespElem);
				RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
				result.AppendChild(RespElem);
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
				RespElem.AppendChild(Root);
				int stop = List.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						Prop = List[i] as TElWebDAVProperty;
						TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
						Root.AppendChild(TmpElem);
						if (Privileges >= 0)
						{
							if ((SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "current-user-privilege-set")) && (Privileges & 64) != 64)
							{
								Bad.Add(Prop);
								Root.RemoveChild(TmpElem);
								continue;
							}
							if ((SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "acl")) && (Privileges & 32) != 32)
							{
								Bad.Add(Prop);
								Root.RemoveChild(TmpElem);
								continue;
							}
						}
						if (!Prop.Read(URL, ref Value, TmpElem, null))
						{
							Bad.Add(Prop);
							Root.RemoveChild(TmpElem);
						}
						else
						{
							if (!Prop.AsXML)
							{
								if (SBStrUtils.__Global.StringEquals(Prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(Prop.Name, "displayname"))
								{
									SBXMLUtils.__Global.AddTextToXMLElement(Value, TmpElem);
								}
								else
								{
									TmpElem.InnerXML = Value;
								}
							}
						}
					}
					while (++i != stop);
				}
				Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
				Root.InnerXML = "HTTP/1.1 200 OK";
				RespElem.AppendChild(Root);
				if (Bad.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = Bad.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							Prop = Bad[i] as TElWebDAVProperty;
							TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 403 Forbidden";
					RespElem.AppendChild(Root);
				}
				if (NotFound != null && NotFound.Count > 0)
				{
					RespElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "propstat"));
					result.AppendChild(RespElem);
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
					RespElem.AppendChild(Root);
					stop = NotFound.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							PropInfo = NotFound[i] as TElWebDAVPropertyInfo;
							TmpElem = Doc.CreateElementNS(PropInfo.NS, lpThis.AppendPrefix(PropInfo.NS, PropInfo.Name));
							Root.AppendChild(TmpElem);
						}
						while (++i != stop);
					}
					Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
					Root.InnerXML = "HTTP/1.1 404 Not Found";
					RespElem.AppendChild(Root);
				}
			}
			finally
			{
				object safeObj = Bad;
				SBUtils.__Global.FreeAndNil(ref safeObj);
				Bad = (SBLists.ArrayList)safeObj;
			}
			return result;
		}

		/// <summary>
		/// Builds a fixed response for URL with status 507, a DAV:error containing
		/// number-of-matches-within-limits, and an English response description.
		/// </summary>
		public TElXMLDOMElement DoStat507(TElXMLDOMDocument Doc, string URL)
		{
			TElWebDAVServer lpThis = this;
			TElXMLDOMElement Section, TmpElem;
			TElXMLDOMElement result;
			result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "response"));
			Section = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "href"));
			Section.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
			result.AppendChild(Section);
			Section = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
			Section.TextContent = "HTTP/1.1 507 Insufficient Storage";
			result.AppendChild(Section);
			Section = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "error"));
			result.AppendChild(Section);
			TmpElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "number-of-matches-within-limits"));
			Section.AppendChild(TmpElem);
			Section = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "responsedescription"));
			Section.TextContent = "Only limited number of matching records were returned";
			// xml:lang is set in the W3C XML namespace, so the description is tagged as English.
			Section.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", "en");
			result.AppendChild(Section);
			return result;
		}

		/// <summary>
		/// Writes NewValues[i] to List[i] in order and reports the outcome as one propstat element.
		/// The two lists are paired by index, so NewValues needs at least List.Count entries.
		/// </summary>
		public TElXMLDOMElement ProppatchXmlProperties(TElXMLDOMDocument Doc, string URL, SBLists.ArrayList List, TElStringList NewValues)
		{
			TElWebDAVServer lpThis = this;
			TElWebDAVProperty Prop;
			TElXMLDOMElement Root, TmpElem;
			int FailedProp;
			FailedProp = -1;
			int i;
			TElXMLDOMElement result = null;
			try
			{
				int stop = List.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						Prop = List[i] as TElWebDAVProperty;
						// Protect is tested first and the || short-circuits, so a protected
						// property is never passed to Write. The first failure records its index
						// and ends the loop.
						if (Prop.Protect || !Prop.Write(URL, NewValues[i]))
						{
							FailedProp = i;
							break;
						}
					}
					while (++i != stop);
				}
			}
			finally
			{
				{
					// The element is built in finally, so this code runs even when Write throws.
					// In that case the exception still propagates and the element is not returned.
					result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "propstat"));
					// On full success there is a single prop listing every name, followed by one
					// 200 status.
					if (FailedProp == -1)
					{
						Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
						result.AppendChild(Root);
						int stop = List.Count - 1;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								Prop = List[i] as TElWebDAVProperty;
								TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
								Root.AppendChild(TmpElem);
							}
							while (++i != stop);
						}
						Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
						Root.InnerXML = "HTTP/1.1 200 OK";
						result.AppendChild(Root);
					}
					else
					{
						// On failure each property gets its own prop with a status inside it. With
						// three properties and the second failing while not protected, the
						// statuses are 424, 409 and 424. The first property was already written,
						// and it is still reported as 424.
						int stop = List.Count - 1;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								Root = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "prop"));
								result.AppendChild(Root);
								Prop = List[i] as TElWebDAVProperty;
								TmpElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
								Root.AppendChild(TmpElem);
								TmpElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
								Root.AppendChild(TmpElem);
								if (i == FailedProp)
								{
									if ((List[FailedProp] as TElWebDAVProperty).Protect)
									{
										TmpElem.InnerXML = "HTTP/1.1 403 Forbidden";
									}
									else
									{
										TmpElem.InnerXML = "HTTP/1.1 409 Conflict";
									}
								}
								else
								{
									TmpElem.InnerXML = "HTTP/1.1 424 Failed Dependency";
								}
							}
							while (++i != stop);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Overwrites FCurrentFile from offset 0 with the whole stream and updates FCurrentHash
		/// with every chunk that was fully written. The file must already be open in FFSAdapter and
		/// the hash must already be set up by the caller. On failure it sets a status through
		/// DoStatusCode and returns early.
		/// </summary>
		public void ReceiveDataStream(Stream Strm)
		{
			TElWebDAVServer lpThis = this;
			byte[] Buffer = null;
			int Size;
			int Capacity;
			int Written;
			int Skipped = 0;
			// The stream length is cast to int, and it is used only for the truncation check. The
			// copy loop itself stops on end of stream.
			Size = (int)Strm.Length;
			Capacity = (int)FFSAdapter.FileGetSize(FCurrentFile);
			// An existing file longer than the new body is cut to the body's length, so no old
			// bytes remain past the end of the new data.
			if (Capacity > Size)
			{
				FFSAdapter.FileSetSize(FCurrentFile, Size);
			}
			FFSAdapter.FileSeek(FCurrentFile, 0L, TSBFileSeekOrigin.sfsoBegin);
			// The data is copied in chunks of 10240 bytes. Size is reused to hold each read count,
			// and the loop ends when Read returns 0.
			SBUtils.__Global.SetLength(ref Buffer, 10240);
			do
			{
				Size = Strm.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0);
				if (Size > 0)
				{
					Written = FFSAdapter.FileWrite(FCurrentFile, Buffer, 0, Size, ref Skipped);
					// This specific skip code gives status 507 with a DAV error body in FRespXML.
					// The rest of the stream is left unread.
					if (Skipped == 103456)
					{
						lpThis.DoStatusCode(507);
						FRespXML = @"<?xml version=""1.0""?><error xmlns=""DAV:""><quota-not-exceeded/></error>";
						return;
					}
					else if (Skipped != 0 || Written != Size)
					{
						// Any other nonzero skip count, or a short write, gives status 500 without
						// a response body.
						lpThis.DoStatusCode(500);
						return;
					}
					else
					{
						// The hash is updated only after a full and clean write, so it covers
						// exactly the bytes that were stored.
						FCurrentHash.Update(Buffer, 0, Size);
					}
				}
			}
			while (Size > 0);
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Builds the same fixed 507 response as DoStat507, with the same error element and
		/// description.
		/// </summary>
		public TElXMLDOMElement MultiPutPropCollection(TElXMLDOMDocument Doc, string URL)
		{
			TElWebDAVServer lpThis = this;
			TElXMLDOMElement Dst, TmpElem;
			TElXMLDOMElement result;
			result = Doc.CreateElementNS("DAV:", lpThis.AppendPrefix("DAV:", "response"));
			Dst = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "href"));
			Dst.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
			result.AppendChild(Dst);
			Dst = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "status"));
			Dst.TextContent = "HTTP/1.1 507 Insufficient Storage";
			result.AppendChild(Dst);
			Dst = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "error"));
			result.AppendChild(Dst);
			TmpElem = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "number-of-matches-within-limits"));
			Dst.AppendChild(TmpElem);
			Dst = Doc.CreateElement(lpThis.AppendPrefix("DAV:", "responsedescription"));
			Dst.TextContent = "Only limited number of matching records were returned";
			Dst.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", "en");
			result.AppendChild(Dst);
			return result;
		}

		/// <summary>
		/// Reads the calendar-data or address-data property for URL into a temporary element and,
		/// when NeedResult is true, parses that element's text as a TElVCalendar. Skip is set from
		/// the request's EvaluationResult. When Skip is true the parsed object is freed and null is
		/// returned.
		/// </summary>
		public TElVCalendar GetCalendarFromEvaluation(TElXMLDOMDocument Doc, string URL, object Param, bool NeedResult, ref bool Skip)
		{
			TElWebDAVServer lpThis = this;
			string NS, Name;
			TElWebDAVProperty Prop;
			TElXMLDOMElement CalElem;
			string Value = null;
			TElVCalendar result = null;
			// The type of Param chooses the property: a TElWebDAVAddressBookRequest selects
			// carddav address-data, a TElWebDAVCalendarRequest selects caldav calendar-data, and
			// any other type throws.
			if (Param is TElWebDAVAddressBookRequest)
			{
				NS = "urn:ietf:params:xml:ns:carddav";
				Name = "address-data";
			}
			else if (Param is TElWebDAVCalendarRequest)
			{
				NS = "urn:ietf:params:xml:ns:caldav";
				Name = "calendar-data";
			}
			else
			{
				throw new EElWebDAVError("Internal error");
			}
			// The chosen property must be registered on the server, otherwise an EElWebDAVError is
			// thrown before any element is created.
			Prop = lpThis.GetProperty(NS, Name);
			if (Prop == null)
			{
				throw new EElWebDAVError("Internal error");
			}
			// This element is never attached to Doc. It only receives the output of Read and is
			// freed in the finally block.
			CalElem = Doc.CreateElementNS(Prop.NS, lpThis.AppendPrefix(Prop.NS, Prop.Name));
			try
			{
				// When NeedResult is false, Read still runs with Param but nothing is parsed, and
				// the result stays null.
				if (Prop.Read(URL, ref Value, CalElem, Param) && NeedResult)
				{
					result = new TElVCalendar();
					result.LoadFromString(CalElem.TextContent);
				}
			}
			finally
			{
				object safeObj = CalElem;
				SBUtils.__Global.FreeAndNil(ref safeObj);
				CalElem = (TElXMLDOMElement)safeObj;
			}
			// Param is cast to TElWebDAVExtendedRequest and its EvaluationResult is read after
			// Read has run. A false value sets Skip to true.
			Skip = !(Param as TElWebDAVExtendedRequest).EvaluationResult;
			// A skipped match discards the calendar that was parsed above, so the caller receives
			// null together with Skip set to true.
			if (Skip && NeedResult)
			{
				object safeObj = result;
				SBUtils.__Global.FreeAndNil(ref safeObj);
				result = (TElVCalendar)safeObj;
			}
			return result;
		}
	}

	#endregion

}
