/*
 * Retrieves X.509 certificates from LDAP directories for the certificate retriever framework.
 * RetrieveCertificate turns a location into LDAP URLs: either the location itself, or each
 * ServerList entry joined with it. It runs SearchURL on each URL in turn. SearchURL points the
 * single shared LDAP client at the URL's host and port, then binds, searches and unbinds, so every
 * search reconfigures that one client. The first attribute value that loads as a certificate is
 * returned, and a failed URL moves the search on to the next. A singleton factory, registered with
 * the retriever manager, hands out new retrievers.
 */
using System;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBX509;
using SBLDAPSCore;
using SBLDAPSClient;
using SBX509Ext;
using SBCustomCertStorage;
using SBCertRetriever;
using SBStringList;
using SBDumper;
using SBASN1Tree;
using SBConstants;

namespace SBLDAPCertRetriever
{
	public class TElLDAPCertificateRetriever : TElCustomCertificateRetriever
	{
		/// <summary>
		/// Shared by every search; SearchURL overwrites its Address and Port each time. Created in
		/// the constructor and freed in Destroy.
		/// </summary>
		protected internal TElLDAPSClient FLDAPSClient;

		/// <summary>
		/// Base addresses that RetrieveCertificate joins with locations not starting with LDAP;
		/// when the list is empty such locations produce no search.
		/// </summary>
		protected internal TElStringList FServerList;

		protected internal TElLDAPResponse SearchURL(string URL)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SearchURL", "URL: " + URL);
			TElLDAPURL LUrl = null;
			string[] LAttributes = null;
			TElLDAPResponse Result = null;
			// Parsing happens before the try, so if the constructor throws, the exception reaches
			// the caller with nothing to free.
			LUrl = new TElLDAPURL(URL);
			try
			{

				FLDAPSClient.Address = LUrl.Host;
				FLDAPSClient.Port = LUrl.Port;
				// Copies the URL's attribute names into the array Search expects; an empty list
				// gives an empty array.
				SBUtils.__Global.SetLength(ref LAttributes, LUrl.Attributes.Count);
				for (int index = 0; index <= LUrl.Attributes.Count - 1; index++)
					LAttributes[index] = LUrl.Attributes[index];
				FLDAPSClient.Bind();
				
				try
				{
					// Search runs only when Bind left the client active, otherwise Result stays
					// null. Unbind runs in the finally whether the search returns or throws.
					if (FLDAPSClient.Active)
						Result = FLDAPSClient.Search(LUrl.DN, LUrl.Scope, LUrl.Filter, LAttributes, false);
				}
				finally
				{
					FLDAPSClient.Unbind();
				}
			}
			finally
			{
				// Frees the parsed URL and the attribute array on every path; the response itself
				// goes back to the caller.
				object LObj = LUrl;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LUrl = (TElLDAPURL)LObj;
				SBUtils.__Global.ReleaseArray(ref LAttributes);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SearchURL", "Result Count: " + SBStrUtils.__Global.IntToStr(Result.Count));
			}
			return Result;

		}

		public TElLDAPCertificateRetriever()
		{
			FLDAPSClient = new TElLDAPSClient();
			FServerList = new TElStringList();
		}

		public override void Destroy()
		{
			object LObj = FServerList;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FServerList = (TElStringList)LObj;
			LObj = FLDAPSClient;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FLDAPSClient = (TElLDAPSClient)LObj;
			base.Destroy();
		}
		
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)(NameType)));
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "URI: " + URI);
			// A URI matches only when it starts with LDAP in any case, so an ldaps scheme matches
			// too. A directory name matches whatever URI is passed, even null.
			bool Result = ((NameType == TSBGeneralName.gnUniformResourceIdentifier) && (URI != null) &&
				(URI.ToUpper().IndexOf("LDAP") == 0)) || (NameType == TSBGeneralName.gnDirectoryName);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "SupportsLocation", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			return Result;

		}
		
		public override TElX509Certificate RetrieveCertificate(TElX509Certificate Certificate, TSBGeneralName NameType, string URL)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)(NameType)));
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "URL: " + URL);
			TElLDAPResponse LResponse = null;
			TElLDAPPartialAttribute LAttribute = null;
			byte[] LCertificate;
			TElStringList LUrls = null;
			TElLDAPSearchEntryMessage LEntry;
			object LObj;
			TElX509Certificate Result = null;
			// Other name types and empty locations skip all work and return null.
			if (((NameType == TSBGeneralName.gnDirectoryName) || (NameType == TSBGeneralName.gnUniformResourceIdentifier)) &&
				!SBStrUtils.__Global.StringIsEmpty(URL))
			{
				try
				{
					LUrls = new TElStringList();
					try
					{
						// A location starting with LDAP in any case is searched as given. Anything
						// else, such as a bare directory name, is appended to each configured
						// server, giving one URL per server.
						if (URL.ToUpper().IndexOf("LDAP") == 0)
							LUrls.Add(URL);
						else
							for (int index = 0; index <= FServerList.Count - 1; index++)
								LUrls.Add(GetCorrectRootLDAPURL(FServerList[index], URL));
						for (int index = 0; index <= LUrls.Count - 1; index++)
						{
							try
							{
								// A failed search goes to DefaultExceptionHandler; when it returns
								// true the exception is rethrown, otherwise the next URL is tried.
								LResponse = SearchURL(LUrls[index]);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;
								/* ignore exception */
								continue;
							}
							// Only a response holding exactly one message with code 100 is
							// examined, and that message is then read as a search entry.
							if ((LResponse != null) && (LResponse.Count == 1) && (LResponse[0].Code == 100))
							{
								try
								{
									LEntry = LResponse[0] as TElLDAPSearchEntryMessage;
									// Walks every value of every attribute in the entry, skipping
									// null or empty values.
									for (int index1 = 0; index1 <= LEntry.Count - 1; index1++)
									{
										LAttribute = LEntry[index1];
										if ((LAttribute != null) && (LAttribute.Count != 0))
											for (int index2 = 0; index2 <= LAttribute.Count - 1; index2++)
											{
												LCertificate = LAttribute[index2].Value;
												if ((LCertificate == null) || (LCertificate.Length == 0))
													continue;
												// The first value that LoadFromBufferAuto accepts is
												// returned at once, and the caller owns that new
												// certificate. A value that fails to load is freed,
												// and the scan moves to the next value unless the
												// handler asks for a rethrow.
												Result = new TElX509Certificate();
												try
												{
													Result.LoadFromBufferAuto(LCertificate, 0, LCertificate.Length, "");
													if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
													{
														SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP",
															"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate", "Result Value:");
														SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP",
															"SBLDAPCertRetriever", "TElLDAPCertificateRetriever", "RetrieveCertificate",
															LCertificate, 0,
																LCertificate.Length);
													}
													return Result;
													
												}
												catch (Exception E)
												{
													if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
														throw;
													LObj = Result;
													SBUtils.__Global.FreeAndNil(ref LObj);
													Result = (TElX509Certificate)LObj;
												}
											}
									}
									
								}
								finally
								{
									// Frees the response even when a certificate is returned from
									// inside the loops.
									LObj = LResponse;
									SBUtils.__Global.FreeAndNil(ref LObj);
									LResponse = (TElLDAPResponse)LObj;
								}
							}
						}
					}
					finally
					{
						LObj = LUrls;
						SBUtils.__Global.FreeAndNil(ref LObj);
						LUrls = (TElStringList)LObj;
					}
				}
				catch (Exception E)
				{
					// Errors outside the per-URL handling, such as those from building the URL
					// list, are swallowed unless DefaultExceptionHandler returns true; Result is
					// then returned as it stands.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;

				}
			}
			return Result;

		}

		/// <summary>
		/// Owned by the retriever and freed in Destroy. Settings other than Address and Port carry
		/// over between searches, since SearchURL replaces only those two.
		/// </summary>
		public TElLDAPSClient LDAPSClient
		{
			get
			{
				return FLDAPSClient;
			}
		}
		

		/// <summary>
		/// Owned by the retriever and freed in Destroy; entries are used in list order, one URL per
		/// entry.
		/// </summary>
		public TElStringList ServerList
		{
			get
			{
				return FServerList;
			}
		}

		/// <summary>
		/// Adds a slash only when the server lacks one: server S with directory D gives S/D, and S/
		/// with D also gives S/D. A null or empty server gives an empty string, which is still
		/// added to the URL list and searched.
		/// </summary>
		private static string GetCorrectRootLDAPURL(string Server, string Directory)
		{
			string Result = "";
			if (Server != null && Server.Length > 0)
			{
				if (Server[Server.Length - 1] != '/')
					Server += "/";
				Result = Server + Directory;
			}
			return Result;
		}
	}

	public class __Global
	{
		internal static TElLDAPCertificateRetrieverFactory G_Factory = null;
		
		public static void RegisterLDAPCertificateRetrieverFactory()
		{
			TElLDAPCertificateRetrieverFactory Factory = DefaultLDAPCertificateRetrieverFactory();
			SBCertRetriever.__Global.CertificateRetrieverManagerAddRef().RegisterCertificateRetrieverFactory(Factory);
		}
		
		internal static TElLDAPCertificateRetrieverFactory DefaultLDAPCertificateRetrieverFactory()
		{
			// Double-checked creation: the unlocked test avoids the global lock once the factory
			// exists, and the retest under the lock ensures only one factory is created and
			// registered as a global object.
			if (G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Factory == null)
					{
						G_Factory = new TElLDAPCertificateRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_Factory;
		}
	}

	public class TElLDAPCertificateRetrieverFactory : TElCustomCertificateRetrieverFactory
	{
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{		
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "",
					"LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory",
					"SupportsLocation", "NameType: " + SBStrUtils.__Global.IntToStr((Int32)(NameType)));
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP",
					"SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory",
					"SupportsLocation", "URI: " + URI);
			// Same matching rule as the retriever's SupportsLocation; logging here uses an empty
			// object ID.
			bool Result = ((NameType == TSBGeneralName.gnUniformResourceIdentifier) && (URI != null) &&
				(URI.ToUpper().IndexOf("LDAP") == 0)) || (NameType == TSBGeneralName.gnDirectoryName);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
					"", "LDAP", "SBLDAPCertRetriever", "TElLDAPCertificateRetrieverFactory",
					"SupportsLocation", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			return Result;
		}

		public override TElCustomCertificateRetriever GetClientInstance(object Validator)
		{
			// Ignores the Validator argument and returns a new retriever, with an empty server
			// list, on every call.
			TElCustomCertificateRetriever Result = new TElLDAPCertificateRetriever();
			return Result;
		}
	}

	public class Unit : __Global
	{
	}
}
