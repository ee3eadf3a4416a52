using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBHTTPSClient;
using SBXMLCore;
using SBWebDAVCommon;
using SBStringList;
using Unit = SBUtils.__Global;

namespace SBHTTPSWebDAVClient
{
#region Public types

    /// <summary>
	/// HTTP(S) client with WebDAV (RFC2518) extensions support.
	/// </summary>
	/// <remarks>
	/// <para><b>Brief operation description</b></para>
	/// <para>The <see cref="SBHTTPSWebDAVClient.TElHTTPSWebDAVClient.PropFind"/> method tells the server to return 
	/// all properties defined for the resource or a certain subset of properties (depending on the 
	/// <i>Depth</i> parameter) in the form of a server response. Properties selection is performed 
	/// in the methods, which can be called without parameters (actually, a similar result can 
	/// be obtained by calling the methods and passing a list of required properties there).
	/// All overloads of <i>PropFind</i> allow specifying
	/// the custom properties inquiry depth.
	/// </para>
	/// <para>
	/// Optional parameters include the 
	/// <see cref="SBWebDAVCommon.TElWebDAVPropertyInfoList">list of properties</see> and the 
	/// <i>Depth</i> parameter, influencing the search depth in folders.
	/// </para>
	/// <para>To retrieve the remote file system information a client may call the 
	/// <see cref="SBHTTPSWebDAVClient.TElHTTPSWebDAVClient.PropFind"/> method to obtain certain properties or a group
	/// of properties to extract all available data. A general call pattern is shown below:
	/// </para>
	/// <para><example>
	/// <code>
	/// SecureBlackbox.WebDAVClient client;
	/// SecureBlackbox.WebDAVPropertyInfoList props;
	/// // set the client up for further work - set the automatic 
	/// // redirection to follow, etc.
	/// // build the set of required properties. It is not necessary to load 
	/// // new data from a remote source for each property set to extract
	/// // all properties at once - both Depth and Filter parameters may be 
	/// // changed in the same request.
	/// props = new WebDAVPropertyInfoList();
	/// props.Add ("displayname","DAV:");
	/// props.Add ("getlastmodified","DAV:");
	/// props.Add ("getcontentlength","DAV:");
	/// // perform the query
	/// result = client.PropFind (props, false, WebDAVDepth.wddOne);
	/// // process the result
	/// if (result == 207)
	/// {
	///    for (int i = 0; i &lt; props.Count; i++) 
	///    {
	///       printf ("status for %i = %s", i, client.Get(i));
	///    }
	/// }
	/// </code>
	/// </example></para>
	/// </remarks> 
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElHTTPSWebDAVClient : TElHTTPSClient
    {
		private const string DAV_NS = "DAV:";
		private const string CALDAV_CARDDAV_NS = "urn:ietf:params:xml:ns:carddav";

		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Obj = (T)tmp;
		}

		private static bool DumperActive()
		{
			return (SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0);
		}

		private void DumpDebug(string MethodName, string Msg)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVClient", "SBHTTPSWebDAVClient", "TElHTTPSWebDAVClient", MethodName, Msg);
		}

		protected internal bool IsURL(string S)
		{
			if (DumperActive())
				DumpDebug("IsURL", "S: " + S);

			// A string counts as a URL when "://" appears after its first character or when it
			// starts with '/'. A null or empty string is never a URL.
			return ((S != null) && (S.Length > 0) && ((SBStrUtils.__Global.StringIndexOf(S, "://") > 0) || (S[0] == (char)(47))));
		}

        protected internal int PropFindAll(string URL, TElWebDAVPropertyInfoList Properties, TSBWebDAVDepth Depth)
        {
            if (DumperActive())
            {
                DumpDebug("PropFindAll", "URL: " + URL);
                if (Properties != null)
                {
                    DumpDebug("PropFindAll", "Properties: " + SBStrUtils.__Global.IntToStr(Properties.Count));
                    for (int k = 0; k < Properties.Count; k++)
                    {
                        DumpDebug("PropFindAll", "Name : " + Properties[k].Name);
                        DumpDebug("PropFindAll", "Value : " + Properties[k].Value);
                        DumpDebug("PropFindAll", "Status : " + Properties[k].Status);
                    }
                }
                DumpDebug("PropFindAll", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
            }

            // Custom headers are cleared at the start of every request because they are shared
            // with the base client; without this, headers from an earlier call such as If or
            // Destination would be sent again.
            FRequestParameters.CustomHeaders.Clear();

            FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));

            var data = new System.IO.MemoryStream();

            byte[] resStr = null;

            int Result;

            try
            {
                // This allprop skeleton is sent as it is when Properties is empty. Properties must
                // not be null here, because its Count is read without a check.
                resStr = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?><A:propfind xmlns:A=\"DAV:\"><A:allprop/></A:propfind>");

                data.Write(resStr, 0, resStr is null ? 0 : (int)(@resStr.Length));
                data.Position = 0;

                if (Properties.Count > 0)
                {
					var mp = new TElWebDAVNamespacePrefixMap(true);

					var doc = new TElXMLDOMDocument();
					var codec = new SBXMLCharsets.TElXMLUTF8Codec();
					codec.WriteBOM = false;
					try
					{
						// The skeleton is parsed back so that an "include" element holding the
						// extra property names can be appended under propfind, after allprop.
						doc.LoadFromStream(data);
						TElXMLDOMNode resNode = doc.DocumentElement;
						var valueEl = doc.CreateElementNS("DAV:", "include");
						// resNode now points at the include element, so the property elements
						// below become its children and not siblings of allprop.
						resNode = resNode.AppendChild(valueEl);

						int i;
						// All namespaces are registered before any element is built so that every
						// element gets a prefix from the complete map. The same ordering is used
						// in each builder that follows.
						for (i = 0; i < Properties.Count; i++)
						{
							mp.AddNS(Properties[i].NS);
						}
						for (i = 0; i < Properties.Count; i++)
						{
							valueEl = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS)
							+ ":" + Properties[i].Name);
							resNode.AppendChild(valueEl);
						}
						// The stream still holds the skeleton read by LoadFromStream, so it is
						// emptied before the new document is saved. Otherwise the old bytes would
						// stay ahead of it.
						data.SetLength(0);
						doc.SaveToStream(data, 0, "utf-8");
						data.Position = 0;
					}
					finally
					{
						FreeAndNil(ref doc);
						FreeAndNil(ref codec);
						FreeAndNil(ref mp);
					}
                }

                Result = CustomRequest(URL, "PROPFIND", data, false);
            }
            finally
            {
                FreeAndNil(ref data);
                SBUtils.__Global.ReleaseArray(ref resStr);
            }

            if (DumperActive())
                DumpDebug("PropFindAll", "Result: " + SBStrUtils.__Global.IntToStr(Result));

            return Result;
        }

        /// <summary>
		/// Creates a new instance of the component.
		/// </summary>
        public TElHTTPSWebDAVClient()
			: base()
        {
            // Every XML body built by this class is sent with this content type; it is set once
            // here and is not set again per request.
            FRequestParameters.ContentType = "application/xml";
        }

        /// <summary>
		/// Destroys the component.
		/// </summary>
        public override void Destroy()
        {
			base.Destroy();
        }

        /// <summary>
		/// Retrieves all properties of the resource.
		/// </summary>
		/// <param name="URL">The URL of the resource.</param>
        /// <param name="Depth">Resource search depth.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>
        /// This method returns the entire set of registered properties and their values for the 
		/// given resource and all its descendants, depending on the <i>Depth</i> parameter. The result 
		/// may be huge if <i>Depth</i> = <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddInfinity">infinity</see>,
		/// and the client receives the values of properties from the server.
		/// </remarks>
        public int PropFind(string URL, TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
        {
            FRequestParameters.CustomHeaders.Clear();

            FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
            
            var data = new System.IO.MemoryStream();

            byte[] resStr = null;

            try
            {
                // This asks only for property names, not values. The element is unprefixed because
                // the default namespace is DAV:.
                resStr = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?><propfind xmlns=\"DAV:\"><propname/></propfind>");
                data.Write(resStr, 0, resStr is null ? 0 : (int)(@resStr.Length));
                data.Position = 0;
                
				return CustomRequest(URL, "PROPFIND", data, false);
            }
            finally
            {
                FreeAndNil(ref data);
                SBUtils.__Global.ReleaseArray(ref resStr);
            }
        }

		/// <summary>
		/// Executes <i>PROPFIND</i> request against the resource.
		/// </summary>
		/// <param name="URL">The URL of the resource.</param>
		/// <param name="Properties">List of XML elements of properties to get.</param>
        /// <param name="All">Specifies whether to get all properties of the resource.
        /// If this parameter is True, all properties of the resource is returned.
        /// In this case <i>Properties</i> list is ignored.</param>
		/// <param name="Depth">Resource search depth.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>
		/// This method returns the entire set of registered properties and their values for the 
		/// given resource and all its descendants, depending on the <i>Depth</i> parameter. The result 
		/// may be huge if <i>Depth</i> = <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddInfinity">infinity</see>,
		/// and the client receives the values of properties from the server.
		/// </remarks>
        public int PropFind(string URL, TElWebDAVPropertyInfoList Properties, bool All = false, TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
        {
            // With All set, the allprop body is built and Properties only adds include entries.
            // The documented claim that the list is ignored does not match this path.
            if (All)
            {
                var Result = PropFindAll(URL, Properties, Depth);
                return Result;
            }

            FRequestParameters.CustomHeaders.Clear();
            FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));

            var data = new System.IO.MemoryStream();

            try
            {
                var mp = new TElWebDAVNamespacePrefixMap(true);

                var doc = new TElXMLDOMDocument();
				var codec = new SBXMLCharsets.TElXMLUTF8Codec();
				codec.WriteBOM = false;
                
                try
				{
					// The root uses the DAV: prefix from a map built with true, while "prop" is
					// created without a prefix, in the same namespace as the root.
					TElXMLDOMNode resNode = doc.CreateElementNS("DAV:", mp.GetPrefix("DAV:") + ":propfind");
					doc.AppendChild(resNode);
					var valueEl = doc.CreateElementNS(resNode.NamespaceURI,"prop");
					resNode = resNode.AppendChild(valueEl);

					int i;
					// Properties is read without a null check, so this overload needs a list. An
					// empty list produces an empty prop element.
					for (i = 0; i < Properties.Count; i++)
					{
						mp.AddNS(Properties[i].NS);
					}

					for (i = 0; i < Properties.Count; i++)
					{
						valueEl = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS)
							+ ":" + Properties[i].Name);
						resNode.AppendChild(valueEl);
					}

					doc.SaveToStream(data, 0, codec);
				}
				finally
				{
                   FreeAndNil(ref doc);
                   FreeAndNil(ref codec);
                   FreeAndNil(ref mp);
                }

				data.Position = 0;

				return CustomRequest(URL, "PROPFIND", data, false);
            }
            finally
            {
                FreeAndNil(ref data);
            }
        }

        /// <summary>
		/// Generates a multi-resource operation report.
		/// </summary>
		/// <param name="URL">The URL of the resource.</param>
		/// <param name="Properties">Well-known properties of a resource considered required in the request.</param>
		/// <param name="AddressDataProps">Well-known non-hierarchical properties of the individual records that 
		/// the server is requested to return.</param>
		/// <param name="Filter">Filter to use for filtering electronic business cards in the address book.</param>
		/// <param name="Limit">Defines the maximal number of address book records that can be returned in the result.</param>
		/// <param name="Hrefs">List of resources to apply the operation to.</param>
		/// <param name="All">Specifies whether to request all resource properties or only those specified 
		/// in the <i>Properties</i> parameter.</param>
        /// <param name="Depth">Resource search depth.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>
		///  This request must be accompanied by a Depth header with a value of "0", "1", or "infinity".
        /// This method does not return the whole set of properties and their values for the 
		/// given resource, only the specified properties. If <i>Depth</i> is not specified, it is considered to equal <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddInfinity">infinity</see>.
		/// <para>Must be called to access a remote WebDAV addressbook resource. This method fetches the 
		/// element properties and values specified by the user to the client buffer. The number of records 
		/// in response to the query may be limited explicitly by the Limit parameter, otherwise the effect
		/// of a potentially huge data transfer is possible.</para>
		/// <para>The method may specify the list of elements to return (in <i>Properties</i>) and a filter
		/// to apply to the results. It is also possible to specify the list of resources to process by
		/// specifying the resource addresses in the <i>Hrefs</i> (this parameter corresponds to 
		/// CARDDAV:addressbook-multiget in the specification). In the latter case, the <i>Filter</i> and 
		/// <i>Limit</i> parameters are ignored.</para>
        /// <para>Check out the result of the method in the server response. For a successfully completed request,
		/// the web server returns code 207 with further details of request processing. The method should not 
		/// be assumed to complete successfully even if the web server returned code 207 - additional diagnostic 
		/// data should be investigated so that the client is made sure that the intended operation completed in 
		/// full.</para>
        /// </remarks>
        public int AddressBookReport(string URL, TElWebDAVPropertyInfoList Properties, TElStringList AddressDataProps, TElCardDavFilter Filter, int Limit, TElStringList Hrefs, bool All = false, TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
        {
            FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));

            var data = new System.IO.MemoryStream();

            try
            {
                var mp = new TElWebDAVNamespacePrefixMap(true);
				
				var doc = new TElXMLDOMDocument();
				var codec = new SBXMLCharsets.TElXMLUTF8Codec();
				codec.WriteBOM = false;
				try
				{					
					TElXMLDOMElement resNode;
					// A non-empty Hrefs list switches the root to addressbook-multiget. A null or
					// empty list gives addressbook-query.
					var isMultiget = (Hrefs is object) && Hrefs.Count != 0;					
					if (!isMultiget)
						resNode = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS) + ":addressbook-query");
					else
						resNode = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS) + ":addressbook-multiget");

					doc.AppendChild(resNode);

					// When All is false, Properties and AddressDataProps are both read without
					// null checks and must be supplied.
					if (!All)
					{
						var valueEl = doc.CreateElementNS("DAV:", mp.GetPrefix("DAV:") + ":prop");
						resNode.AppendChild(valueEl);

						int i;
						for (i = 0; i < Properties.Count; i++)
						{
							mp.AddNS(Properties[i].NS);
						}
						for (i = 0; i < Properties.Count; i++)
						{
							var valueEl2 = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS) + ":" + Properties[i].Name);
							valueEl.AppendChild(valueEl2);
						}

						var dataEl = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS)
							+ ":address-data");
						valueEl.AppendChild(dataEl);
						// Named vCard properties restrict the address-data returned. With an empty
						// list, allprop asks for every vCard property.
						if (AddressDataProps.Count > 0)
						{
							for (i = 0; i < AddressDataProps.Count; i++)
							{
								var propEl = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS)
									+ ":prop");
								propEl.SetAttribute("name", AddressDataProps[i]);
								dataEl.AppendChild(propEl);
							}
						}
						else
						{
							var propEl = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS)
								+ ":allprop");
							dataEl.AppendChild(propEl);
						}
					}
					else
					{
						var allEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":allprop");
						resNode.AppendChild(allEl);
					}

					// Filter and limit elements are added only when a filter is given. For a
					// multiget request they are still emitted if Filter is set, and the href
					// elements follow them.
					if (Filter != null)
					{
						var filterEl = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS) + ":filter");
						resNode.AppendChild(filterEl);

						Filter.SaveToXML(filterEl);

						// A Limit of zero or below leaves the limit element out. Otherwise a Limit
						// of 50 produces nresults with the text "50".
						if (Limit > 0)
						{
							var limitEl = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS) + ":limit");
							resNode.AppendChild(limitEl);

							var nresults = doc.CreateElementNS(CALDAV_CARDDAV_NS, mp.GetPrefix(CALDAV_CARDDAV_NS) + ":nresults");
							nresults.TextContent = SBStrUtils.__Global.IntToStr(Limit);
							limitEl.AppendChild(nresults);
						}
                    }
                    
                    if (isMultiget)
                    {
						int i;
						for (i = 0; i < Hrefs.Count; i++)
						{
							var hrefEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":href");
							hrefEl.TextContent = Hrefs[i];

							resNode.AppendChild(hrefEl);
						}
                    }

					doc.SaveToStream(data, 0, codec);
				}
				finally
				{
					FreeAndNil(ref doc);
					FreeAndNil(ref codec);
					FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "REPORT", data, false); 
            }
            finally
            {
                FreeAndNil(ref data);
            }
        }

        public int AclPrincipalPropSetReport(string URL, TElWebDAVPropertyInfoList Properties)
        {
            FRequestParameters.CustomHeaders.Clear();
			// These principal reports are always sent with Depth 0, whatever the target.
			FRequestParameters.CustomHeaders.Add("Depth: 0");

            var data = new System.IO.MemoryStream();

			try
			{
				var mp = new TElWebDAVNamespacePrefixMap(true);

				var doc = new TElXMLDOMDocument();
                var codec = new SBXMLCharsets.TElXMLUTF8Codec();
                codec.WriteBOM = false;
                try
				{
					var resNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":acl-principal-prop-set");
					doc.AppendChild(resNode);
					var valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":prop");
					resNode.AppendChild(valueEl);

					int i;
					for (i = 0; i < Properties.Count; i++)
					{
						mp.AddNS(Properties[i].NS);
					}

					for (i = 0; i < Properties.Count; i++)
					{
						var valueEl2 = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS)
						+ ":" + Properties[i].Name);
						valueEl.AppendChild(valueEl2);
					}

					doc.SaveToStream(data, 0, codec);
				}
                finally
				{
					FreeAndNil(ref doc);
					FreeAndNil(ref codec);
					FreeAndNil(ref mp);
                }

                data.Position = 0;

				return CustomRequest(URL, "REPORT", data, false);        
            }
            finally
            {
				FreeAndNil(ref data);
            }
        }

        public int AclPrincipalMatchReport(string URL, TElWebDAVPropertyInfo PrincipalProperty, TElWebDAVPropertyInfoList Properties)
        {
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");

            var data = new System.IO.MemoryStream();

            try
            {
				var mp = new TElWebDAVNamespacePrefixMap(true);

				var doc = new TElXMLDOMDocument();
				var codec = new SBXMLCharsets.TElXMLUTF8Codec();
				codec.WriteBOM = false;
				try
				{
					var resNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":principal-match");
					doc.AppendChild(resNode);

					// A null PrincipalProperty matches the requesting principal itself, using the
					// self element, instead of matching a named property.
					if (PrincipalProperty is object)
					{
                        mp.AddNS(PrincipalProperty.NS);
						
						var valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":principal-property");
						resNode.AppendChild(valueEl);

						var valueEl2 = doc.CreateElementNS(PrincipalProperty.NS, mp.GetPrefix(PrincipalProperty.NS) + ":" + PrincipalProperty.Name);
						valueEl.AppendChild(valueEl2);
                    }
                    else
                    {
						var valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":self");
						resNode.AppendChild(valueEl);
                    }

					// Properties is optional here. When it is null, no prop element is written.
					if (Properties is object)
					{						
						int i;
						for (i = 0; i < Properties.Count; i++)
						{
							mp.AddNS(Properties[i].NS);
                        }

						var valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":prop");
						resNode.AppendChild(valueEl);

						for (i = 0; i < Properties.Count; i++)
						{
							var valueEl2 = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS)
								+ ":" + Properties[i].Name);
							valueEl.AppendChild(valueEl2);
                        }
                    }


					doc.SaveToStream(data, 0, codec);
				}
                finally
				{
					FreeAndNil(ref doc);
					FreeAndNil(ref codec);
					FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "REPORT", data, false);
            }
            finally
			{
				FreeAndNil(ref data);
            }
        }

        public int PrincipalSearchPropertySetReport(string URL)
        {
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");

            var data = new System.IO.MemoryStream();

            try
            {
                var mp = new TElWebDAVNamespacePrefixMap(true);

                var doc = new TElXMLDOMDocument();
                var codec = new SBXMLCharsets.TElXMLUTF8Codec();
                codec.WriteBOM = false;
                try
                {
                    var resNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":principal-search-property-set");
                    doc.AppendChild(resNode);

                    doc.SaveToStream(data, 0, codec);
                }
                finally
                {
                    FreeAndNil(ref doc);
                    FreeAndNil(ref codec);
                    FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "REPORT", data, false);
            }
            finally
            {
                FreeAndNil(ref data);
            }
        }

        public int PrincipalPropertySearchReport(string URL, TElWebDAVPropertyInfoList MatchProperties, TElStringList Matches, TElWebDAVPropertyInfoList Properties, bool ApplyToPrincipalCollectionSet)
        {
            // Each match property pairs with the Matches entry at the same index, so the counts
            // must be equal. For example, 2 properties with 3 strings throws before any request
            // state is touched. Both lists must be non-null.
            if (MatchProperties.Count != Matches.Count)
                throw new EElWebDAVClientError("Invalid method parameters");

			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: 0");

            var data = new System.IO.MemoryStream();

            try
            {
				var mp = new TElWebDAVNamespacePrefixMap(true);

				var doc = new TElXMLDOMDocument();
				var codec = new SBXMLCharsets.TElXMLUTF8Codec();
				codec.WriteBOM = false;
				try
				{
					int i;
					for (i = 0; i < MatchProperties.Count; i++)
					{
						mp.AddNS(MatchProperties[i].NS);
					}

					// Properties is read without a null check and must be supplied, even if it is
					// empty.
					for (i = 0; i < Properties.Count; i++)
					{
						mp.AddNS(Properties[i].NS);
					}

					var resNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":principal-property-search");
					doc.AppendChild(resNode);

					var valueEl = default(TElXMLDOMElement);
					var valueEl2 = default(TElXMLDOMElement);
					for (i = 0; i < MatchProperties.Count; i++)
					{
						valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":property-search");
						resNode.AppendChild(valueEl);

						valueEl2 = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":prop");
						valueEl.AppendChild(valueEl2);

						var valueEl3 = doc.CreateElementNS(MatchProperties[i].NS, mp.GetPrefix(MatchProperties[i].NS) + ":" + MatchProperties[i].Name);
						valueEl2.AppendChild(valueEl3);

						valueEl2 = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":match");
						valueEl2.TextContent = Matches[i];
						valueEl.AppendChild(valueEl2);
                    }

					valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":prop");
					resNode.AppendChild(valueEl);

					for (i = 0; i < Properties.Count; i++)
					{
						valueEl2 = doc.CreateElementNS(Properties[i].NS, mp.GetPrefix(Properties[i].NS) + ":" + Properties[i].Name);
						valueEl.AppendChild(valueEl2);
                    }

					// When this flag is set, the element is appended after the prop element.
					if (ApplyToPrincipalCollectionSet)
                    {
						valueEl = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":apply-to-principal-collection-set");
						resNode.AppendChild(valueEl);
                    }

					doc.SaveToStream(data, 0, codec);
				}
                finally
				{
					FreeAndNil(ref doc);
					FreeAndNil(ref codec);
					FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "REPORT", data, false);
            }
            finally
            {
				FreeAndNil(ref data);
            }
        }

        /// <summary>
        /// Custom headers left over from an earlier call are cleared, so none go out with the ACL
        /// request. NewAcl must be non-null.
        /// </summary>
        public int Acl(string URL, TElWebDAVACL NewAcl)
        {
            FRequestParameters.CustomHeaders.Clear();

            var data = new System.IO.MemoryStream();
            try
            {
                var mp = new TElWebDAVNamespacePrefixMap(true);

                var doc = new TElXMLDOMDocument();
                var codec = new SBXMLCharsets.TElXMLUTF8Codec();
                codec.WriteBOM = false;
                try
                {
                    var resNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":acl");
                    doc.AppendChild(resNode);

                    NewAcl.SaveToXML(resNode);

                    doc.SaveToStream(data, 0, codec);
                }
                finally
                {
                    FreeAndNil(ref doc);
                    FreeAndNil(ref codec);
                    FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "ACL", data, false);
            }
            finally
            {
                FreeAndNil(ref data);
            }
        }

        /// <summary>
        /// Sets properties of the resource/collection.
        /// </summary>
        /// <param name="URL">URL of the resource/collection.</param>
        /// <param name="SetProperties">List of the properties to set.</param>
        /// <param name="RemoveProperties">List of the properties to remove.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
        /// <returns>Web server status code.</returns>
        public int PropPatch(string URL, TElWebDAVPropertyInfoList SetProperties, TElWebDAVPropertyInfoList RemoveProperties, string IfHeader = "")
        {
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

            var data = new System.IO.MemoryStream();

            try
            {

				// The prefix map is built with false here, unlike the other builders, which use
				// true.
				var mp = new TElWebDAVNamespacePrefixMap(false);

				var doc = new TElXMLDOMDocument();
				var codec = new SBXMLCharsets.TElXMLUTF8Codec();
				codec.WriteBOM = false;
				try
				{
					if (SetProperties != null)
					{
						int i;
						for (i = 0; i < SetProperties.Count; i++)
						{
							mp.AddNS(SetProperties[i].NS);
						}
					}

					if (RemoveProperties != null)
					{
						int i;
						for (i = 0; i < RemoveProperties.Count; i++)
						{
							mp.AddNS(RemoveProperties[i].NS);
						}
					}
					var valueEl = default(TElXMLDOMElement);
					var updNode = doc.CreateElementNS(DAV_NS, mp.GetPrefix(DAV_NS) + ":propertyupdate");
					doc.AppendChild(updNode);
					TElXMLDOMNode resNode = updNode;
					// The set and remove sections are each written only when their list has
					// entries. With both lists empty or null, only an empty propertyupdate is
					// sent.
					if (SetProperties is object && SetProperties.Count > 0)
					{
						valueEl = doc.CreateElementNS(updNode.NamespaceURI, "set");
						resNode = resNode.AppendChild(valueEl);
						valueEl = doc.CreateElementNS(resNode.NamespaceURI, "prop");
						resNode = resNode.AppendChild(valueEl);
						int i;
						for (i = 0; i < SetProperties.Count; i++)
						{
							valueEl = doc.CreateElementNS(SetProperties[i].NS,
                                                        mp.GetPrefix(SetProperties[i].NS) + ":" +
                                                        SetProperties[i].Name);
                            // Value is inserted as inner XML, so a property value can carry nested
                            // markup. A value that is not well-formed XML can make this call fail.
                            valueEl.InnerXML = SetProperties[i].Value;
							resNode.AppendChild(valueEl);
						}
					}

					// The cursor is reset to the root so that the remove element becomes a sibling
					// of set and not a child of its prop.
					resNode = updNode;
					if (RemoveProperties is object && RemoveProperties.Count > 0)
					{
						valueEl = doc.CreateElementNS(resNode.NamespaceURI, "remove");
						resNode = resNode.AppendChild(valueEl);
						valueEl = doc.CreateElementNS(resNode.NamespaceURI, "prop");
						resNode = resNode.AppendChild(valueEl);
						int i;
						for (i = 0; i < RemoveProperties.Count; i++)
						{
							valueEl = doc.CreateElementNS(RemoveProperties[i].NS,
								mp.GetPrefix(RemoveProperties[i].NS) + ":" + RemoveProperties[i].Name);
							resNode.AppendChild(valueEl);
						}
					}

					doc.SaveToStream(data, 0, codec);
				}
				finally
				{
					FreeAndNil(ref doc);
					FreeAndNil(ref codec);
					FreeAndNil(ref mp);
                }

                data.Position = 0;

                return CustomRequest(URL, "PROPPATCH", data, false);
            }
            finally
			{
				FreeAndNil(ref data);
            }
        }

        /// <summary>
		/// Creates a new collection at the specified URL.
		/// </summary>
		/// <param name="URL">The URL of the new collection to create.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
        /// <returns>The web server status code.</returns>
        public int MkCol(string URL, string IfHeader = "")
        {
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			var Result = CustomRequest(URL, "MKCOL");

			return Result;
        }

		public int MkColEx(string URL, string DisplayName, string Description, string Lang, string IfHeader = "")
		{
			var data = new System.IO.MemoryStream();

			try
			{
				var doc = new TElXMLDOMDocument();

				try
				{
					// This body uses the fixed prefixes D and C rather than a prefix map. It
					// always creates an address-book collection.
					var res = doc.CreateElementNS("DAV:", "D:mkcol");
					doc.AppendChild(res);

					var valueEl = doc.CreateElementNS("DAV:", "D:set");
                    res.AppendChild(valueEl);

					var propEl = doc.CreateElementNS("DAV:", "D:prop");
					valueEl.AppendChild(propEl);

					var resourceTypeEl = doc.CreateElementNS("DAV:", "D:resourcetype");
					resourceTypeEl.AppendChild(doc.CreateElementNS("DAV:", "D:collection"));
					resourceTypeEl.AppendChild(doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "C:addressbook"));
                    propEl.AppendChild(resourceTypeEl);

					var displayNameEl = doc.CreateElementNS("DAV:", "D:displayname");
					displayNameEl.TextContent = DisplayName;
                    propEl.AppendChild(displayNameEl);

					var descriptionEl = doc.CreateElementNS("urn:ietf:params:xml:ns:carddav", "C:addressbook-description");
					// The lang attribute is set in the XML namespace, which makes it xml:lang on
					// the description.
					descriptionEl.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", Lang);
					descriptionEl.TextContent = Description;
					propEl.AppendChild(descriptionEl);

					doc.SaveToStream(data, 0, "utf-8");
					data.Position = 0;
				}
				finally
				{
                   FreeAndNil(ref doc);
                }

				// Headers are set only after the body is built, so a failure while building leaves
				// the previous request's headers in place.
				FRequestParameters.CustomHeaders.Clear();
				if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
					FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

				var Result = CustomRequest(URL, "MKCOL", data, false);
				return Result;
			}
			finally
            {
				FreeAndNil(ref data);
            }
		}

		/// <summary>
		/// Copies the resource to a new URL, while preserving the original one in its initial form.
		/// </summary>
		/// <param name="SrcURL">URL specifying the location of the source resource. 
		///   This can be a remote resource in a subfolder.</param>
		/// <param name="DestURL">URL specifying the target location of the new resource to be created 
		/// in the course of this method call.</param>
		/// <param name="Depth">Defines resource search depth during the operation.</param>
		/// <param name="Overwrite">Specifies whether the copy operation can result in a resource being overwritten.</param>
		/// <param name="IncludeDepth">Specifies if the method call should include the Depth header.</param>
		/// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>
		/// <para>The results of the web server after a <i>COPY</i> request is completed can be viewed throughout the DAV 
		/// error domain and its subsequent StatusCode and StatusStr properties. </para>
		/// <para>The web server may return a status code of 207 to inform the client
		/// about the status of operations with subordinate resources and collections, meaning the server is unable 
		/// to add separate headers with the status of operations with a subordinate resource or collection. It is 
		/// the client's responsibility to parse the response body and correct the situation.</para> 
		/// </remarks>
		public int Copy(string SrcURL, string DestURL, TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity,
			bool Overwrite = false, 
			bool IncludeDepth = true,
			string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Destination: " + DestURL);
            // Depth is sent only when IncludeDepth is true. Overwrite is sent only as "F", so when
            // it is omitted the server applies its own default.
            if (IncludeDepth)
				FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
            // Copy defaults to no overwrite, while Move below defaults to overwrite.
            if (!Overwrite)
				FRequestParameters.CustomHeaders.Add("Overwrite: F");
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			var Result = CustomRequest(SrcURL, "COPY");

			return Result;
		}

		/// <summary>
		/// Moves the resource to a new URL.
		/// </summary>
		/// <param name="SrcURL">URL specifying the location of the source file or folder.</param>
		/// <param name="DestURL">URL specifying the target location of the source file or folder.</param>
		/// <param name="Depth">Defines resource search depth during the operation.</param>
		/// <param name="Overwrite">Specifies whether the move operation can result in a resource being overwritten.</param>
		/// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		public int Move(string SrcURL, string DestURL,
			TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity,
			bool Overwrite = true,
			string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Destination: " + DestURL);
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
            if (!Overwrite)
				FRequestParameters.CustomHeaders.Add("Overwrite: F");
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			var Result = CustomRequest(SrcURL, "MOVE");

			return Result;
		}
		
        /// <summary>
		/// Locks the resource.
		/// </summary>
		/// <param name="URL">The URL of the resource.</param>
		/// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <param name="Owner">Lock owner URL or name.</param>
		/// <param name="Scope">Lock scope (exclusive or shared).</param>
		/// <param name="Depth">Defines resource search depth during the operation. The value of <i>Depth</i> is allowed to 
		/// be set to either <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddZero">zero</see> or <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddInfinity">infinity</see>.
		/// It is not possible to obtain locks on parent resources using <see cref="SBWebDAVCommon.TSBWebDAVDepth.wddInfinity">infinity</see> if there are locked resources under them.</param>
		/// <param name="Timeout">Time in seconds to let the lock live.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>
        /// <para>
        /// On successful lock a Lock-Token parameter is returned with a URI identifying the lock and uniquely 
        /// referencing it throughout the world.
        /// </para>
        /// <para>
		/// To be performed over WebDAV resources or collections, the Lock method inherited from the HTTP protocol should be 
        /// replaced with a call to the <i>Lock</i> implemented in the WebDAV client. <i>Lock</i> is required to indicate 
        /// in the DAV header that the remote host is compliant with WebDAV level 2.
		/// </para>
        /// <para>
		/// <i>Lock</i> specifies a 'no-conflict' lock if a client over-locked the same resource.
		/// </para>
		/// </remarks>
        public int Lock(string URL, string IfHeader = "", string Owner = "", TSBWebDAVLockScope Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, int Timeout = 0)
		{
			byte[] resStr = null;

			SBUtils.__Global.SetLength(ref resStr, 0);

			// Only zero and infinity pass; any other depth throws before any header is changed, so
			// the previous request's custom headers stay in place on that failure.
			if (!(Depth == SBWebDAVCommon.TSBWebDAVDepth.wddZero) && !(Depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity))
				throw new EElWebDAVClientError("Invalid depth parameter");

			FRequestParameters.CustomHeaders.Clear();
			FRequestParameters.CustomHeaders.Add("Depth: " + SBWebDAVCommon.__Global.DepthToStr(Depth));
			FRequestParameters.CustomHeaders.Add("Timeout: " + TElWebDAVLock.TimeoutToString(Timeout));
			// When an If header is given, the LOCK is sent without a body, which is the
			// lock-refresh form; Owner and Scope are then ignored, while Depth and Timeout are
			// still sent.
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
            {
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

                var Result0 = CustomRequest(URL, "LOCK");
                return Result0;
            }
            else
			{
				var data = new System.IO.MemoryStream();

				try
				{
					// The lockinfo skeleton is parsed back into a DOM so that the scope element
					// and the owner content can be added under the parsed DAV: namespace, rather
					// than by splicing strings.
					resStr = SBUtils.__Global.BytesOfString("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + "<A:lockinfo xmlns:A='DAV:'>" + "<A:lockscope></A:lockscope>" + "<A:locktype><A:write/></A:locktype>" + "<A:owner></A:owner></A:lockinfo>");

					data.Write(resStr, 0, resStr is null ? 0 : (int)(@resStr.Length));

					data.Position = 0;

					var doc = new TElXMLDOMDocument();

					var codec = new SBXMLCharsets.TElXMLUTF8Codec();
                    codec.WriteBOM = false;

					try
					{
						doc.LoadFromStream(data);

						var resNode = doc.FirstChild;

						var children = resNode.ChildNodes;

						if (!(children is null))
						{
							int i;
							// Each child is tested against both "lockscope" and "owner"; a node
							// can match at most one of them, so both checks run for every child.
							for (i = 0; i < (int)(children.Length); i++)
							{
								resNode = children[i];
								if (resNode.LocalName == "lockscope")
								{
									// A scope value other than exclusive or shared adds nothing,
									// which leaves an empty lockscope element in the body.
									switch (Scope)
									{
										case SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive:
											{
												var valueEl = doc.CreateElementNS(resNode.NamespaceURI, "exclusive");
												resNode.AppendChild(valueEl);
												break;
											}

										case SBWebDAVCommon.TSBWebDAVLockScope.wlsShared:
											{
												var valueEl = doc.CreateElementNS(resNode.NamespaceURI, "shared");
												resNode.AppendChild(valueEl);
												break;
											}
									}
								}

								if (resNode.LocalName == "owner")
								{
									if (IsURL(Owner))
									{
										var valueEl = doc.CreateElementNS(resNode.NamespaceURI, "href");
										// Owner is assigned as inner XML, not as text, so markup
										// in it is parsed as XML instead of being escaped.
										valueEl.InnerXML = Owner;
                                        resNode.AppendChild(valueEl);
									}
                                    else
                                    {
                                        (resNode as SBXMLCore.TElXMLDOMElement).InnerXML = Owner;
                                    }

								}

							}
                        }

						// The stream still holds the skeleton that was loaded from it, so it is
						// truncated before the finished document is written back.
						data.SetLength(0);
						doc.SaveToStream(data, 0, codec);
					}
                    finally
					{
                        FreeAndNil(ref doc);
                        FreeAndNil(ref codec);
                     }

					data.Position = 0;

					var Result = CustomRequest(URL, "LOCK", data, false);

					return Result;
				}
				finally
				{
					FreeAndNil(ref data);
					SBUtils.__Global.ReleaseArray(ref resStr);
				}
			}
        }

		/// <summary>
		/// Unlocks the resource.
		/// </summary>
		/// <param name="URL">The URL of the resource.</param>
		/// <param name="Token">The lock token received from the server during locking of the resource.</param>
		/// <returns>The web server status code.</returns>
		public int Unlock(string URL, string Token)
		{
			FRequestParameters.CustomHeaders.Clear();
			// Token is sent as given, so any angle brackets the header needs must already be in
			// it.
			FRequestParameters.CustomHeaders.Add("Lock-Token: " + Token);

			var Result = CustomRequest(URL, "UNLOCK");

			return Result;
        }

		/// <summary>
		/// Deletes the resource.
		/// </summary>
		/// <param name="URL">URL of the resource to delete.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		/// <remarks>May be used to delete either a file (document) or a directory.</remarks>
        public new int Delete(string URL, string IfHeader = "")
        {
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			// The If header set above is read by the base request through the shared header list,
			// so the clear-then-add order must happen before this call. The same applies to every
			// Put overload.
			var Result = base.Delete(URL);
			return Result;
		}

		/// <summary>
		/// Sends file data in a body of the PUT request to the server.
		/// </summary>
		/// <param name="URL">URL of the file being sent.</param>
		/// <param name="Content">The body of the request.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		public new int Put(string URL, string Content, string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
            
			var Result = base.Put(URL, Content);

			return Result;
        }

		/// <summary>
		/// Sends file data in a body of the PUT request to the server.
		/// </summary>
		/// <param name="URL">URL of the file being sent.</param>
		/// <param name="Content">The body of the request.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		public new int Put(string URL, byte[] Content, string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			var Result = base.Put(URL, Content);

			return Result;
        }

		/// <summary>
		/// Sends file data in a body of the PUT request to the server.
		/// </summary>
		/// <param name="URL">URL of the file being sent.</param>
		/// <param name="Content">The body of the request.</param>
		/// <param name="StartIndex">Starting index in <i>Content</i>.</param>
		/// <param name="Count">Amount of bytes to send.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		public new int Put(string URL, byte[] Content, int StartIndex, int Count, string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);

			var Result = base.Put(URL, Content, StartIndex, Count);

			return Result;
        }

		/// <summary>
		/// Sends file data in a body of the PUT request to the server.
		/// </summary>
		/// <param name="URL">URL of the file being sent.</param>
		/// <param name="Content">Stream containing data to be sent in the body of the request.</param>
		/// <param name="CloseStream">Specifies whether the content stream should be closed once 
		/// the data have been transferred.</param>
        /// <param name="IfHeader">Specifies the If header of the request.</param>
		/// <returns>The web server status code.</returns>
		public new int Put(string URL, System.IO.Stream Content, bool CloseStream = false, string IfHeader = "")
		{
			FRequestParameters.CustomHeaders.Clear();
			if (!string.ReferenceEquals(IfHeader, null) && IfHeader.Length > 0)
				FRequestParameters.CustomHeaders.Add("If: " + IfHeader);
            
			var Result = base.Put(URL, Content, CloseStream);

			return Result;
		}
			
    }

#endregion Public types
}
