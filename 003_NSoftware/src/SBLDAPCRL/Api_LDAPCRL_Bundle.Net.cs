/*
 * Fetches certificate revocation lists from LDAP directories for the CRL manager. The factory says
 * which distribution point names it can handle and creates retrievers. A retriever turns a
 * location into one or more LDAP URLs and searches them in order. It parses the first usable
 * revocation-list attribute value as DER or, failing that, as PEM. Each search reuses one owned
 * LDAP client, setting its address and port, binding, searching and unbinding. Registration goes
 * through one lazily created, process-wide factory.
 */
using System;
using System.IO;

namespace SBLDAPCRL
{
	public class TElLDAPCRLRetriever : SBCRLStorage.TElCustomCRLRetriever
	{
		/// <summary>
		/// Owned by the retriever and freed in Destroy; exposed read-only through LDAPSClient so
		/// callers can configure it before fetching.
		/// </summary>
		protected SBLDAPSClient.TElLDAPSClient FLDAPSClient;
		/// <summary>
		/// Base server URLs used only when a location is not itself an LDAP URL; Destroy frees
		/// whatever list is current, including one assigned through ServerList.
		/// </summary>
		protected SBStringList.TElStringList FServerList;
		/// <summary>
		/// Attribute name tried after the four standard revocation-list names; an empty or null
		/// value skips that lookup.
		/// </summary>
		protected string FCustomAttributeName;
		/// <summary>
		/// Parses the URL, copies its attribute names into an array, then binds, searches and
		/// unbinds. Returns null when the client is not active after Bind. The caller frees the
		/// returned response.
		/// </summary>
		protected SBLDAPSClient.TElLDAPResponse SearchURL(string URL)
		{
			SBLDAPSClient.TElLDAPURL Uri;
			string[] Arr = null;
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "SearchURL", "URL: " + URL);
			};
			SBLDAPSClient.TElLDAPResponse Res = null;
			Uri = new SBLDAPSClient.TElLDAPURL(URL);
			try
			{
				// Overwrites the settings left by any previous URL, since one client serves every
				// candidate.
				FLDAPSClient.Address = Uri.Host;
				FLDAPSClient.Port = (int)Uri.Port;
				SBUtils.__Global.SetLength(ref Arr, Uri.Attributes.Count);
				// Copies indexes 0 to Count-1; a URL with no attributes yields an empty array.
				for(int i = 0; i <= (int)(-1) + Uri.Attributes.Count; i++)
					Arr[i] = Uri.Attributes[i];
				FLDAPSClient.Bind();
				try
				{
					if(FLDAPSClient.Active)
						Res = FLDAPSClient.Search(Uri.DN, Uri.Scope, Uri.Filter, Arr, false);
				}
				finally
				{
					// Runs even when Search throws, so a failed search never leaves the client
					// bound.
					FLDAPSClient.Unbind();
				};
			}
			finally
			{
				object Tmp = Uri;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Uri = (SBLDAPSClient.TElLDAPURL)Tmp;
				SBUtils.__Global.ReleaseArray(ref Arr);
			};
			if(((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone)) && (Res != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "SearchURL", "Result Count: " + SBStrUtils.__Global.IntToStr(Res.Count));
			};
			return Res;
		}
		
		public TElLDAPCRLRetriever()
		{
			FLDAPSClient = new SBLDAPSClient.TElLDAPSClient();
			FServerList = new SBStringList.TElStringList();
			FCustomAttributeName = "";
		}
		
		public override void Destroy()
		{
			object Tmp = FServerList;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FServerList = (SBStringList.TElStringList)Tmp;
			Tmp = FLDAPSClient;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FLDAPSClient = (SBLDAPSClient.TElLDAPSClient)Tmp;
			SBUtils.__Global.ReleaseString(ref FCustomAttributeName);
			base.Destroy();

		}
		
		/// <summary>
		/// True for a URI whose text starts with "LDAP" in any case, so "ldaps" also matches, or
		/// for any directory name regardless of location. &amp;&amp; binds tighter than ||, so a
		/// directory name with a null location still returns true.
		/// </summary>
		public override bool Supports(SBX509Ext.TSBGeneralName NameType, string Location)
		{
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "NameType: " + SBStrUtils.__Global.IntToStr((int)NameType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "Location: " + Location);
			};
			bool Result = ((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) && (Location != null)) && (Location.ToUpper().IndexOf("LDAP") == 0) || (NameType == SBX509Ext.TSBGeneralName.gnDirectoryName);
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "Supports", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			};
			return Result;
		}
		
		public override SBCRL.TElAbstractCRL GetCRL(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location)
		{
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "NameType: " + SBStrUtils.__Global.IntToStr((int)NameType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "Location: " + Location);
			};
			MemoryStream Stream;
			SBLDAPSClient.TElLDAPResponse Res;
			SBLDAPSCore.TElLDAPPartialAttribute Attribute;
			byte[] Val;
			SBStringList.TElStringList SL;
			int Flag;
			object Tmp;
			SBCRL.TElAbstractCRL Result = null;
			// Any other name type, or a null or empty location, skips everything and returns null.
			if(((NameType == SBX509Ext.TSBGeneralName.gnDirectoryName) || (NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)) && !SBStrUtils.__Global.StringIsEmpty(Location))
			{
				try
				{
					SL = new SBStringList.TElStringList();
					try
					{
						// An LDAP URL is used as-is. Otherwise each server gives one candidate,
						// e.g. server "S" and location "cn=CA" give "S/cn=CA". With an empty
						// server list there are no candidates and the result is null.
						if(Location.ToUpper().IndexOf("LDAP") == 0)
							SL.Add(Location);
						else
						{
							for(int i = 0; i <= FServerList.Count - 1; i++)
								SL.Add(BuildServerURL(FServerList[i], Location));
						};
						for(int i = 0; i <= SL.Count - 1; i++)
						{
							try
							{
								Res = SearchURL(SL[i]);
							}
							catch(Exception E)
							{
								// The global handler decides: true rethrows, false moves on to the
								// next candidate URL.
								if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;
								continue;
							};
							// Accepts only a response with exactly one message whose Code is 100;
							// zero or several messages skip this candidate.
							if((Res != null) && (Res.Count == 1) && Res[0].Code == 100)
							{
								try
								{
									// Looks up names in a fixed order: binary CRL, binary ARL,
									// plain ARL, plain CRL, then the custom name.
									Attribute = ((SBLDAPSCore.TElLDAPSearchEntryMessage)(Res[0])).get_ByType("certificateRevocationList;binary");
									if(Attribute == null)
									{
										Attribute = ((SBLDAPSCore.TElLDAPSearchEntryMessage)(Res[0])).get_ByType("authorityRevocationList;binary");
									};
									
									if(Attribute == null)
									{
										Attribute = ((SBLDAPSCore.TElLDAPSearchEntryMessage)(Res[0])).get_ByType("authorityRevocationList");
									};
									if(Attribute == null)
									{
										Attribute = ((SBLDAPSCore.TElLDAPSearchEntryMessage)(Res[0])).get_ByType("certificateRevocationList");
									};
									if((FCustomAttributeName != null ? FCustomAttributeName.Length : 0) > 0 && (Attribute == null))
									{
										Attribute = ((SBLDAPSCore.TElLDAPSearchEntryMessage)(Res[0])).get_ByType(FCustomAttributeName);
									};
									// A missing or empty attribute moves to the next candidate;
									// the finally below still frees Res.
									if((Attribute == null) || (Attribute.Count == 0))
										continue;
									// Only the first value of the attribute is parsed.
									Val = Attribute[0].Value;
									if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", "Value:");
										SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCRL", "TElLDAPCRLRetriever", "GetCRL", Val, 0, (Val != null ? Val.Length : 0));
									};
									Stream = new MemoryStream(Val);
									try
									{
										Result = new SBCRL.TElCertificateRevocationList();
										try
										{
											// A nonzero flag means DER parsing failed. The stream
											// is rewound and read as PEM with an empty passphrase.
											// If that also fails, the object is freed and Result
											// becomes null.
											Flag = Result.LoadFromStream(Stream, 0);
											if(Flag != 0)
											{
												Stream.Position = 0;
												Flag = Result.LoadFromStreamPEM(Stream, "", 0);
												if(Flag != 0)
												{
													Tmp = Result;
													SBUtils.__Global.FreeAndNil(ref Tmp);
													Result = (SBCRL.TElAbstractCRL)Tmp;
												};
											};
											// Returns even when both parses failed, so such a
											// value ends the search with null instead of trying
											// later candidates. The enclosing finally blocks still
											// free Stream and Res.
											return Result;
										}
										catch(Exception E)
										{
											// An exception while parsing frees the partial CRL
											// and, unless rethrown, continues with the next
											// candidate.
											if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
												throw;
											Tmp = Result;
											SBUtils.__Global.FreeAndNil(ref Tmp);
											Result = (SBCRL.TElAbstractCRL)Tmp;
										};
									}
									finally
									{
										Tmp = Stream;
										SBUtils.__Global.FreeAndNil(ref Tmp);
										Stream = (MemoryStream)Tmp;
									};
								}
								finally
								{
									Tmp = Res;
									SBUtils.__Global.FreeAndNil(ref Tmp);
									Res = (SBLDAPSClient.TElLDAPResponse)Tmp;
								};
							};
						};
					}
					finally
					{
						Tmp = SL;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						SL = (SBStringList.TElStringList)Tmp;
					};
				}
				catch(Exception E)
				{
					// Swallowed errors leave Result as it was, normally null.
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				};
			};
			return Result;
		}
		
		public SBLDAPSClient.TElLDAPSClient LDAPSClient { get { return FLDAPSClient; } }
		
		public SBStringList.TElStringList ServerList
		{
			get { return FServerList;  }
			set { FServerList = value;  }
		}
		
		public string CustomAttributeName
		{
			get { return FCustomAttributeName;  }
			set { FCustomAttributeName = value;  }
		}
		
		/// <summary>
		/// An empty server gives an empty string. Otherwise a slash is appended when missing before
		/// the directory text is joined on; the length check is safe because the server is known to
		/// be non-empty here.
		/// </summary>
		private static string BuildServerURL(string Server, string Directory)
		{
			string Result = "";
			if(!SBStrUtils.__Global.StringIsEmpty(Server))
			{
				if(Server[(Server != null ? Server.Length : 0) - 1] != '/')
					Server += "/";
				Result = Server + Directory;
			};
			return Result;
		}
		
	}
	
	public class __Global
	{
		
		/// <summary>
		/// Shared factory created on first use by DefaultLDAPCRLRetrieverFactory and registered as
		/// a global object.
		/// </summary>
		internal static TElLDAPCRLRetrieverFactory G_Factory;
		
		/// <summary>
		/// Registers the shared factory with the manager returned by CRLManagerAddRef.
		/// </summary>
		public static void RegisterLDAPCRLRetrieverFactory()
		{
			TElLDAPCRLRetrieverFactory Factory;
			Factory = DefaultLDAPCRLRetrieverFactory();
			SBCRLStorage.__Global.CRLManagerAddRef().RegisterCRLRetrieverFactory(Factory);
		}
		
		/// <summary>
		/// Checks twice: the unlocked check avoids locking once created, and the locked check stops
		/// two threads from both creating a factory.
		/// </summary>
		internal static TElLDAPCRLRetrieverFactory DefaultLDAPCRLRetrieverFactory()
		{
			if(G_Factory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if(G_Factory == null)
					{
						G_Factory = new TElLDAPCRLRetrieverFactory();
						SBUtils.__Global.RegisterGlobalObject(G_Factory);
					};
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				};
			};
			return G_Factory;
		}
	}
	
	public class TElLDAPCRLRetrieverFactory : SBCRLStorage.TElCustomCRLRetrieverFactory
	{
		/// <summary>
		/// Uses the same rule as the retriever's Supports, so the manager can choose this factory
		/// before any retriever exists.
		/// </summary>
		public override bool Supports(SBX509Ext.TSBGeneralName NameType, string Location)
		{
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "NameType: " + SBStrUtils.__Global.IntToStr((int)NameType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "Location: " + Location);
			};
			bool Result = ((NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier) && (Location != null)) && (Location.ToUpper().IndexOf("LDAP") == 0) || (NameType == SBX509Ext.TSBGeneralName.gnDirectoryName);
			if((SBDumper.__Global.Dumper != null) && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumpLevel.dmpNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPCRL", "TElLDAPCRLRetrieverFactory", "Supports", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			};
			return Result;
		}
		
		/// <summary>
		/// Validator is ignored; each call returns a fresh retriever with an empty server list and
		/// no custom attribute.
		/// </summary>
		public override SBCRLStorage.TElCustomCRLRetriever GetRetrieverInstance(object Validator)
		{
			SBCRLStorage.TElCustomCRLRetriever Result = new TElLDAPCRLRetriever();
			return Result;
		}
	}
	
	/// <summary>
	/// Makes the __Global static members reachable through this name by inheritance.
	/// </summary>
	public class Unit : __Global
	{
	}
}
