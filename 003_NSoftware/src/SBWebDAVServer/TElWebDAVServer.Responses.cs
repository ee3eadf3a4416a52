/*
 * Builds the DAV:response and DAV:propstat XML elements that go into multistatus replies, and
 * reads, writes and removes values through TElWebDAVProperty objects. CreatePropFindResponse sorts
 * the requested properties into 200, 403 and 404 propstat blocks and can run one pass per
 * recurrence instance through the CalDAV expand callback. CreatePropPatchResponse and
 * CreateWritePropStat apply new values in list order and stop at the first failure. They mark that
 * property 403 or 409 and the others 424, and CreatePropPatchResponse also restores the old
 * values. Smaller helpers normalise URL paths, name ACL errors and detect the well-known CardDAV
 * and CalDAV URLs.
 */
using SBWebDAVServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;


namespace SBWebDAVServer
{
	/// <summary>
	/// Class: TElWebDAVServer
	/// </summary>	
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// List holds the properties to report and NotFound the names known to be missing. A
		/// negative Privileges turns the privilege checks off. With WithValues false only element
		/// names are written.
		/// </summary>
		public SBXMLCore.TElXMLDOMElement CreatePropFindResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, int Privileges, SBLists.ArrayList List, SBLists.ArrayList NotFound, bool WithValues, bool CheckExistence, System.Object Param)
		{
			SBXMLCore.TElXMLDOMElement response = default;
			TElWebDAVServer self = this;
			SBLists.ArrayList forbidden;
			TElWebDAVProperty prop;
			SBWebDAVCommon.TElWebDAVPropertyInfo info;
			SBXMLCore.TElXMLDOMElement outerElem, innerElem, propElem;
			string value = null;
			bool resourceFlag = false;
			bool failed;
			int idx, dataIdx, instance, instanceCount;
			bool expand;
			SBVCard.TElVCalendar calendar = null;
			
			failed = false;
			// Expansion needs a TElWebDAVCalendarRequest with an Expand value and an expand
			// handler. Only then is the calendar fetched once and up to MaxRecurrenceInstances
			// passes run.
			expand =  (Param != null ) &&  (Param is TElWebDAVCalendarRequest ) && ( (Param as TElWebDAVCalendarRequest).Expand != null ) && (CalDAVOptions.FOnExpandCalendar != null);
			if (expand)
			{
				instanceCount = CalDAVOptions.MaxRecurrenceInstances;
				calendar = GetCalendarFromEvaluation(Doc, URL, Param, true, ref failed);
				if (failed)
					return response;
			}
			else
				instanceCount = 1;

			SBVCard.TElVCalendar expanded;
			int lastInstance = instanceCount - 1;
			// Each pass builds a fresh response into the same variable, so the element returned
			// comes from the last pass that ran.
			for (instance = 0; instance <= lastInstance; instance++)
			{
				forbidden = new SBLists.ArrayList();
				try
				{
					response = Doc.CreateElementNS("DAV:", self.AppendPrefix("DAV:", "response"));
					failed = false;

					outerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "href"));
					outerElem.TextContent = SBWebDAVCommon.__Global.URLEncodeEx(URL);
					response.AppendChild(outerElem);

					// The 404 reply is used when ResourceExists returns false, or when it returns
					// true and sets resourceFlag. The finally block still frees the forbidden
					// list.
					if ( (CheckExistence && !expand) && ((self.ResourceExists(URL, ref resourceFlag)) ? resourceFlag : true))
					{
						outerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						outerElem.TextContent = "HTTP/1.1 404 Resource Not Found";
						response.AppendChild(outerElem);

						return response;
					}
	
					outerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
					response.AppendChild(outerElem);
	
					innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
					outerElem.AppendChild(innerElem);
	
					// The address-data or calendar-data property is written first, and dataIdx
					// records its index so the second loop skips it.
					dataIdx = -1;
					for (idx = 0; idx < List.Count; idx++)
					{
						prop = List[idx] as TElWebDAVProperty;
						if (!(SBStrUtils.__Global.StringEquals(prop.NS, "urn:ietf:params:xml:ns:carddav") && SBStrUtils.__Global.StringEquals(prop.Name, "address-data") || SBStrUtils.__Global.StringEquals(prop.NS, "urn:ietf:params:xml:ns:caldav") && SBStrUtils.__Global.StringEquals(prop.Name, "calendar-data")))
							continue;
							
						dataIdx = idx;
						propElem = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						innerElem.AppendChild(propElem);
	
						if (!WithValues)
							continue;
						
						// The handler builds this instance's calendar. Its text becomes the
						// element content, and the calendar is freed even if SaveToString throws.
						if (expand)
						{
							expanded = CalDAVOptions.FOnExpandCalendar(this, URL, calendar, (Param as TElWebDAVCalendarRequest).Expand, instance, instanceCount);
							try
							{
								propElem.TextContent = expanded.SaveToString();
							}
							finally
							{
								object calTemp = expanded;
								SBUtils.__Global.FreeAndNil(ref calTemp);
								expanded = (SBVCard.TElVCalendar)calTemp;
							}
						}
						else
						{
							prop.Read(URL, ref value, propElem, Param);
							// A false EvaluationResult ends the pass with failed set, so the
							// finally block frees the response.
							if ( (Param != null) &&  !(Param as TElWebDAVExtendedRequest).EvaluationResult )
							{
								failed = true;
								break;
							}
						}
					}

					if (failed)
						break;

					// When no data property was requested, evaluation still runs so that a failing
					// resource is dropped the same way.
					if ( (dataIdx < 0) && (Param != null))
					{
						GetCalendarFromEvaluation(Doc, URL, Param, false, ref failed);
						if (failed)
							break;
					}
	
					for (idx = 0; idx < List.Count; idx++)
					{
						if (dataIdx >= 0 && (dataIdx == idx))
							continue;
							
						prop = List[idx] as TElWebDAVProperty;
						propElem = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						innerElem.AppendChild(propElem);
	
						if (!WithValues)
							continue;
						
						// Bit 64 is needed to return current-user-privilege-set and bit 32 to
						// return acl. For example, Privileges = 64 keeps the first and moves acl
						// to the 403 block, while 96 allows both.
						if (Privileges >= 0)
						{
							if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "current-user-privilege-set") && !((Privileges & 64) == 64))
							{
								forbidden.Add(prop);
								innerElem.RemoveChild(propElem);
								continue;
							}
		
							if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") && SBStrUtils.__Global.StringEquals(prop.Name, "acl") && !((Privileges & 32) == 32))
							{
								forbidden.Add(prop);
								innerElem.RemoveChild(propElem);
								continue;
							}
						}
	
						// A property that cannot be read is taken out of the 200 block and listed
						// under 403 instead.
						if (!prop.Read(URL, ref value, propElem, Param))
						{
							forbidden.Add(prop);
							innerElem.RemoveChild(propElem);
						}
						else
							if (!prop.AsXML)
							{
								if (SBStrUtils.__Global.StringEquals(prop.NS, "DAV:") &&  SBStrUtils.__Global.StringEquals(prop.Name, "displayname"))
								{
									SBXMLUtils.__Global.AddTextToXMLElement(value, propElem);
									
								}
								else
									propElem.InnerXML = value;
							}
					}

					// The 200 status is added even when every property moved to 403, which leaves
					// an empty prop element.
					innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
					innerElem.InnerXML = "HTTP/1.1 200 OK";
					outerElem.AppendChild(innerElem);
	
					if (forbidden.Count > 0)
					{
						outerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
						response.AppendChild(outerElem);
	
						innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
						outerElem.AppendChild(innerElem);
	
						for (idx = 0; idx < forbidden.Count; idx++)
						{
							prop = forbidden[idx] as TElWebDAVProperty;
							propElem = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
							innerElem.AppendChild(propElem);
						}
	
						innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						innerElem.InnerXML = "HTTP/1.1 403 Forbidden";
						outerElem.AppendChild(innerElem);
					}
	
					// NotFound holds TElWebDAVPropertyInfo items, which are listed under 404
					// without reading any value.
					if ((NotFound != null) && (NotFound.Count > 0))
					{
						outerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
						response.AppendChild(outerElem);
	
						innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
						outerElem.AppendChild(innerElem);
	
						for (idx = 0; idx < NotFound.Count; idx++)
						{
							info = NotFound[idx] as SBWebDAVCommon.TElWebDAVPropertyInfo;
							propElem = Doc.CreateElementNS(info.NS, self.AppendPrefix(info.NS, info.Name));
							innerElem.AppendChild(propElem);
						}
	
						innerElem = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						innerElem.InnerXML = "HTTP/1.1 404 Not Found";
						outerElem.AppendChild(innerElem);
					}
				}
				finally
				{
					// The forbidden list belongs to one pass and is freed after it. The response
					// is freed only when the pass failed.
					object temp = forbidden;
					SBUtils.__Global.FreeAndNil(ref temp);
					forbidden = (SBLists.ArrayList)temp;
					if (failed)
					{
						temp = response;
						SBUtils.__Global.FreeAndNil(ref temp);
						response = (SBXMLCore.TElXMLDOMElement)temp;
					}
				}
			} // for instance

			return response;
		}
		/// <summary>
		/// The first NewValues.Count entries of List are written with the matching new values and
		/// the rest are removed, so NewValues.Count must not exceed List.Count. Old values are
		/// captured first so that a failure can roll every property back.
		/// </summary>
		public SBXMLCore.TElXMLDOMElement CreatePropPatchResponse(SBXMLCore.TElXMLDOMDocument Doc, string URL, SBLists.ArrayList List, SBStringList.TElStringList NewValues, SBLists.TSBDisposableObjectList NotFound)
		{
			TElWebDAVServer self = this;
			TElWebDAVProperty prop;
			SBXMLCore.TElXMLDOMElement statNode, propNode, itemNode;
			string[] oldValues = null;
			string value = null;
			int failedIdx, idx, newCount;
			SBXMLCore.TElXMLDOMElement response = null;

			failedIdx = -1;
			newCount = NewValues.Count;
			SBUtils.__Global.SetLength(ref oldValues, List.Count);
			try
			{
				for (idx = 0; idx < List.Count; idx++)
				{
					// A property without a value yet (a new dead property) has no old value; a
					// rollback removes it again.
					value = null;
					oldValues[idx] = (List[idx] as TElWebDAVProperty).Read(URL, ref value) ? value : null;
				}
	
				// Writing stops at the first protected property or failed write. The set failedIdx
				// then also skips the removal loop.
				for (idx = 0; (failedIdx == -1) && (idx < newCount); idx++)
				{
					prop = List[idx] as TElWebDAVProperty;
					if ((prop.Protect) || !prop.Write(URL, NewValues[idx]))
					{
						failedIdx = idx;
						break;
					}
				}
	
				for (idx = newCount; (failedIdx == -1) && (idx < List.Count); idx++)
				{
					prop = List[idx] as TElWebDAVProperty;
					if ((prop.Protect) || !(List[idx] as TElWebDAVProperty).Remove(URL))
					{
						failedIdx = idx;
						break;
					}
				}
			}
			finally
			{
				// The response is built in the finally block, after the changes, with one propstat
				// per property in List order.
				response = Doc.CreateElementNS("DAV:", self.AppendPrefix("DAV:", "response"));
	
				statNode = Doc.CreateElement(self.AppendPrefix("DAV:", "href"));
				statNode.InnerXML = SBWebDAVCommon.__Global.URLEncodeEx(URL);
				response.AppendChild(statNode);
	
				
				if (failedIdx == -1)
				{
					for (idx = 0; idx < List.Count; idx++)
					{
						statNode = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
						response.AppendChild(statNode);
	
						propNode = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
						statNode.AppendChild(propNode);
			
						prop = List[idx] as TElWebDAVProperty;
						itemNode = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						propNode.AppendChild(itemNode);
		
						itemNode = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						itemNode.InnerXML = "HTTP/1.1 200 OK";
						propNode.AppendChild(itemNode);
					}
				}
				else
				{
					// Rollback writes back each captured value and removes properties that had
					// none. If a restore fails, failedIdx moves to it, so that property gets the
					// 403 or 409 status instead. Example: three properties where the write at
					// index 1 fails are all restored, and their statuses are 424, 409 and 424.
					for (idx = 0; idx < List.Count; idx++)
						if (!(oldValues[idx] == null ? (List[idx] as TElWebDAVProperty).Remove(URL) : (List[idx] as TElWebDAVProperty).Write(URL, oldValues[idx])))
						{
							failedIdx = idx;
							break;
						}
	
					for (idx = 0; idx < List.Count; idx++)
					{
						statNode = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
						response.AppendChild(statNode);
	
						propNode = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
						statNode.AppendChild(propNode);
		
						prop = List[idx] as TElWebDAVProperty;
						itemNode = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						propNode.AppendChild(itemNode);
		
						itemNode = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						propNode.AppendChild(itemNode);
		
						// The failing property is 403 when protected and 409 otherwise. The others
						// are 424 because they were undone with it.
						if (idx == failedIdx)
						{
							if ((List[failedIdx] as TElWebDAVProperty).Protect)
								itemNode.InnerXML = "HTTP/1.1 403 Forbidden";
							else
								itemNode.InnerXML = "HTTP/1.1 409 Conflict";
						}
						else
							itemNode.InnerXML = "HTTP/1.1 424 Failed Dependency";
					}
				}
				
				// Here the NotFound items are read as TElWebDAVProperty objects.
				if ((NotFound != null) && (NotFound.Count > 0))
				{
					statNode = Doc.CreateElement(self.AppendPrefix("DAV:", "propstat"));
					response.AppendChild(statNode);
	
					propNode = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
					statNode.AppendChild(propNode);
		
					for (idx = 0; idx < NotFound.Count; idx++)
					{
						prop = NotFound[idx] as TElWebDAVProperty;
						itemNode = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						propNode.AppendChild(itemNode);
					}
	
					propNode = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
					propNode.InnerXML = "HTTP/1.1 404 Not Found";
					statNode.AppendChild(propNode);
				}
	
				SBUtils.__Global.SetLength(ref oldValues, 0);

				oldValues = null;
				SBUtils.__Global.ReleaseString(ref value);
			}

			return response;
		}
		/// <summary>
		/// Creates a property with the given namespace and name, a null first argument and every
		/// flag false. Nothing here keeps a reference to it.
		/// </summary>
		public TElWebDAVProperty CreateProperty(string NS, string Name)
		{
			TElWebDAVProperty prop = new TElWebDAVProperty(null, NS, Name, false, false, false, false, false, false, false, false);

			return prop;
		}
		/// <summary>
		/// Removes each "..", together with the slash after it when there is one, until none
		/// remain. The segment before it is kept. Example: "/a/../b" has ".." at index 3 followed
		/// by '/', so three characters go and the result is "/a/b".
		/// </summary>
		private static string NormalizeURLPath(string URL)
		{
			int pos, len;
			string path = SBWebDAVCommon.__Global.URLExtractPath(SBWebDAVCommon.__Global.URLFixSlashes(URL));
	
			pos = SBStrUtils.__Global.StringIndexOf(path, "..");
			while (pos >= 0)
			{
				if ((pos + 2 <= path.Length - 1) && (path[ pos + 2] == '/'))
					len = 3;
				else
					len = 2;
				path = SBStrUtils.__Global.StringRemove(path, pos, len);
				pos = SBStrUtils.__Global.StringIndexOf(path, "..");
			}

			return path;
		}
		/// <summary>
		/// Maps an ACL precondition code to its element name. Any other code gives null.
		/// </summary>
		private static string ACLErrorToString(SBWebDAVCommon.TSBWebDAVACLError ErrorCode)
		{
			string result;
			switch (ErrorCode)
			{
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoACEConflict :
				{
					result = "no-ace-conflict";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoProtectedACEConflict :
				{
					result = "no-protected-ace-conflict";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoInheritedACEConflict :
				{
					result = "no-inherited-ace-conflict";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeLimitedNumberOfACEs :
				{
					result = "limited-number-of-aces";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeDenyBeforeGrant :
				{
					result = "deny-before-grant";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeGrantOnly :
				{
					result = "grant-only";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoInvert :
				{
					result = "no-invert";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoAbstract :
				{
					result = "no-abstract";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeNoSupportedPrivilege :
				{
					result = "not-supported-privilege";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeMissingRequiredPrincipal :
				{
					result = "missing-required-principal";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.waeRecognizedPrincipal :
				{
					result = "recognized-principal";
					break;
				}
				case SBWebDAVCommon.TSBWebDAVACLError.wasAllowedPrincipal :
				{
					result = "allowed-principal";
					break;
				}
					default: result = null; break;                
			}
			return result;
		}
		/// <summary>
		/// Writes List entries in order with matching NewValues, so NewValues needs at least
		/// List.Count items. Returns null when every write succeeds; otherwise returns one propstat
		/// with 403 or 409 for the failed property and 424 for the rest. Earlier writes are not
		/// undone.
		/// </summary>
		public SBXMLCore.TElXMLDOMElement CreateWritePropStat(SBXMLCore.TElXMLDOMDocument Doc, string URL, SBLists.ArrayList List, SBStringList.TElStringList NewValues)
		{
			TElWebDAVServer self = this;
			TElWebDAVProperty prop;
			SBXMLCore.TElXMLDOMElement propNode, itemNode;
			int failedIdx, idx;
			SBXMLCore.TElXMLDOMElement propStat = null;
		
			failedIdx = -1;
			try
			{
				for (idx = 0; idx < List.Count; idx++)
				{
					prop = List[idx] as TElWebDAVProperty;
					if (prop.Protect || !prop.Write(URL, NewValues[idx]))
					{
						failedIdx = idx;
						break;
					}
				}
			}
			finally
			{
				if (failedIdx >= 0)
				{
					propStat = Doc.CreateElementNS("DAV:", self.AppendPrefix("DAV:", "propstat"));

					for (idx = 0; idx < List.Count; idx++)
					{
						propNode = Doc.CreateElement(self.AppendPrefix("DAV:", "prop"));
						propStat.AppendChild(propNode);
			
						prop = List[idx] as TElWebDAVProperty;
						itemNode = Doc.CreateElementNS(prop.NS, self.AppendPrefix(prop.NS, prop.Name));
						propNode.AppendChild(itemNode);
		
						itemNode = Doc.CreateElement(self.AppendPrefix("DAV:", "status"));
						propNode.AppendChild(itemNode);
		
						if (idx == failedIdx)
						{
							if ((List[failedIdx] as TElWebDAVProperty).Protect)
								itemNode.InnerXML = "HTTP/1.1 403 Forbidden";
							else
								itemNode.InnerXML = "HTTP/1.1 409 Conflict";
						}
						else
							itemNode.InnerXML = "HTTP/1.1 424 Failed Dependency";
					}
				}
			}

			return propStat;
		}
		/// <summary>
		/// Compares the current request URL with both well-known paths, sets the matching flag and
		/// returns true when either matched.
		/// </summary>
		public bool IsWellKnownURL(ref bool CardDAVURL, ref bool CalDAVURL)
		{
			CardDAVURL = SBStrUtils.__Global.StringEquals(FCurrentRequest.URL, "/.well-known/carddav");
			CalDAVURL = SBStrUtils.__Global.StringEquals(FCurrentRequest.URL, "/.well-known/caldav");
			bool result = (!CardDAVURL) ? CalDAVURL : true;
			return result;
		}
		private struct IfHeaderContext
		{
			public TElWebDAVServer Server;
			public TElWebDAVIfHeader Header;
		}
	}
}
