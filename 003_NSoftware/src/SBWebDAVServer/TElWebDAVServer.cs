/*
 * Implements core helpers of a WebDAV server built on an HTTPS server component: it checks
 * If-header lock conditions, looks up locks held in a shared global lock list, classifies a URL as
 * file, directory, ACL principal, address book or calendar, and deletes, copies, moves or creates
 * resources through a pluggable file-system adapter. Request-scoped state such as the current
 * request lives in fields, so CreateEmptyFile depends on FCurrentRequest being set for the request
 * being handled. Resource operations return the adapter's integer codes, where zero means success,
 * while CreateEmptyFile and UnlockURL report HTTP status codes. Stored DAV properties are written
 * or removed per URL through property objects. Most methods trace their inputs and results to a
 * global debug dumper when one is installed and its level is not none.
 */
using System;
using SBAlgReg;
using SBArrayUtils;
using SBCustomFSAdapter;
using SBCustomFSAdapterFileStream;
using SBCertificateParser;
using SBDataTranslator;
using SBPKCSUtils;
using SBPKCS8;
using SBKeyedHash;
using SBMD5;
using SBSHA;
using SBConstants;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBHTTPSServerLogger;
using SBStrUtils;
using SBUTF8;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBBlowfishCommon;
using SBDSA;
using SBECC;
using SBRSA;
using SBRandom;
using SBRandomRSA;
using SBHashFunction;
using SBPrivateKeyInfo;
using SBPublicKeyInfo;
using SBPDFCore;
using SBUtils;
using SBX509;
using SBX509Utils;
using SBSSLCommon;
using SBSocket;
using SBStringList;
using SBUserAuth;
using SBBaseClasses;
using SBCustomCertStorageMemory;
using SBSocketBase;
using SBSocketStream;
using SBSSLServer;
using SBHTTPServer;
using SBHTTPServerLogger;
using SBWebDAVCommon;
using SBLists;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		protected internal bool FSendHeaders;

		/// <summary>
		/// Adapter through which every existence check, delete, copy, move, directory creation and
		/// file open in these helpers runs; they dereference it without a null check, so it has to
		/// be assigned before any of them is called.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFSAdapter;

		protected internal SBHTTPSServer.TElHTTPSServer FHTTPSServer;

		/// <summary>
		/// Lock list shared across requests. URLLocked treats a null list as meaning no lock, and
		/// enters and releases the list around its search; UnlockURL calls FindAll on it directly.
		/// </summary>
		protected internal TElWebDAVCustomLockList FGlobalLockList;

		/// <summary>
		/// Namespace-to-prefix map that AppendPrefix reads to qualify XML element names.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVNamespacePrefixMap FNSMap;

		/// <summary>
		/// Maps a URL extension to a content type; when the lookup yields an empty value,
		/// CreateEmptyFile uses the request's own Content-Type header instead.
		/// </summary>
		protected internal SBStringList.TElStringList FMIMETypesMap;

		protected internal string FResponseContentType;

		protected internal bool FMSCompatible;

		protected internal string FServerName;

		/// <summary>
		/// Request currently being served; CreateEmptyFile takes the target URL and the
		/// Content-Type and Content-Language headers from it.
		/// </summary>
		protected internal SBHTTPSServer.TElHTTPServerRequestParams FCurrentRequest;

		protected internal SBHTTPSServer.TElHTTPServerResponseParams FCurrentResponse;

		protected internal SBWebDAVCommon.TElWebDAVLock FCurrentLock;

		protected internal object FCurrentFile;

		protected internal SBHashFunction.TElHashFunction FCurrentHash;

		protected internal long FUploaded;

		protected internal long FUploadLimit;

		protected internal bool FSkipData;

		protected internal bool FPutStarted;

		protected internal string FPutURL;

		protected internal bool FPutVCard;

		protected internal bool FPutCal;

		protected internal System.IO.MemoryStream FData;

		protected internal System.IO.MemoryStream FResponse;

		protected internal string FRespXML;

		protected internal int FSendBufferSize;

		protected internal long FDefaultLockTimeout;

		protected internal bool FAllowInfinity;

		protected internal SBLists.ArrayList FPropList;

		protected internal bool FPublishExclusiveLocks;

		protected internal bool FPublishSharedLocks;

		protected internal bool FDeleteWithProperties;

		protected internal object FTag;

		protected internal TSBWebDAVBeforeRequestEvent FOnBeforeRequest;

		protected internal TSBWebDAVRequestEvent FOnRequest;

		protected internal TSBWebDAVResponseEvent FOnResponse;

		protected internal TSBWebDAVStatusCodeEvent FOnStatusCode;

		protected internal TSBWebDAVBeforeUploadEvent FOnBeforeUpload;

		protected internal TSBWebDAVBeforeDownloadEvent FOnBeforeDownload;

		protected internal TSBWebDAVTransferFinishedEvent FOnTransferFinished;

		protected internal SBHTTPSServer.TSBGetUserDigestAuthInfoEvent FOnGetUserDigestAuthInfo;

		protected internal SBHTTPSServer.TSBVerifyUserAuthInfoEvent FOnVerifyUserAuthInfo;

		protected internal TSBWebDAVQueryQuotaEvent FOnQueryQuota;

		protected internal SBSSLServer.TSBServerSrpDbNeededEvent FSRPDbNeeded;

		protected internal SBUtils.TSBSendEvent FOnSend;

		protected internal SBUtils.TSBReceiveEvent FOnReceive;

		protected internal SBUtils.TSBOpenConnectionEvent FOnOpenConnection;

		protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;

		protected internal SBUtils.TSBErrorEvent FOnSSLError;

		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;

		protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;

		protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;

		protected internal SBSSLServer.TSBServerKeyNeededEvent FOnKeyNeeded;

		protected internal SBSSLCommon.TSBRenegotiationStartEvent FOnRenegotiationStart;

		protected internal SBSSLServer.TSBCertificateURLsEvent FOnCertificateURLs;

		protected internal SBUtils.TSBCloseConnectionEvent FOnCloseConnection;

		protected internal string FUsername;

		protected internal TElWebDAVPrincipal FPrincipal;

		protected internal TElWebDAVACLOptions FACLOptions;

		protected internal TElCardDAVOptions FCardDAVOptions;

		protected internal TElCalDAVOptions FCalDAVOptions;

		protected internal bool FUseWellKnownURIs;

		protected internal bool FRedirectToCalendar;

		protected internal bool FRedirectToAddressBook;

		protected internal SBLists.ArrayList FExpandedList;

		/// <summary>
		/// Treats the lists of the If header as alternatives: it returns true as soon as one list
		/// evaluates true in EvaluateIfHeaderList, and false when none does, including when the
		/// header holds zero lists.
		/// </summary>
		protected internal bool EvaluateIfHeader(TElWebDAVIfHeader Header)
		{
			// The context struct carries this server and the header, and is passed by reference to
			// EvaluateIfHeaderList for each list so that every list evaluation shares the same
			// context.
			IfHeaderContext Locals = default(IfHeaderContext);
			Locals.Server = this;
			Locals.Header = Header;
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Locals.Header != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", String.Concat("Header URL: ", Locals.Header.URL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", String.Concat("Header Count: ", SBStrUtils.__Global.IntToStr(Locals.Header.Count)));
			}
			bool TmpH = false;
			int Count = Locals.Header.Count;
			for (int I = 0; I < Count; I++)
			{
				TmpH = EvaluateIfHeaderList(ref Locals, Locals.Header[I]);
				// The first true list ends the search, so the trailing result trace is only
				// written on the path where no list matched.
				if (TmpH)
				{
					return TmpH;
				}
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "EvaluateIfHeader", String.Concat("Result: ", SBUtils.__Global.SBBoolToStr(TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Searches the If header for a token that names one of the locks in LockList and applies
		/// to URL. Only lists whose URI matches URL under URLComparePaths are examined, and within
		/// them only conditions whose type value is zero are looked up as tokens with
		/// FindLockInList. The first lock found is returned at once; with no match the result is
		/// null.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVLock UnlockTokenProvided(string URL, TElWebDAVIfHeader IfHeader, SBLists.ArrayList LockList)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("URL: ", URL));
				if (IfHeader != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("IfHeader URL: ", IfHeader.URL));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("IfHeader Count: ", SBStrUtils.__Global.IntToStr(IfHeader.Count)));
				}
				if (LockList != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("LockList Count: ", SBStrUtils.__Global.IntToStr(LockList.Count)));
				}
			}
			SBWebDAVCommon.TElWebDAVLock TmpH = null;
			int ListCount = IfHeader.Count;
			for (int I = 0; I < ListCount; I++)
			{
				if (SBWebDAVCommon.__Global.URLComparePaths(IfHeader[I].URI, URL))
				{
					int ConditionCount = IfHeader[I].Count;
					for (int J = 0; J < ConditionCount; J++)
					{
						if ((int)IfHeader[I][J].AType == 0)
						{
							TmpH = __Global.FindLockInList(LockList, IfHeader[I][J].Value);
							if (TmpH != null)
							{
								return TmpH;
							}
						}
					}
				}
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && TmpH != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("Result URL: ", TmpH.URL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("Result Token: ", TmpH.Token));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockTokenProvided", String.Concat("Result Scope: ", SBStrUtils.__Global.IntToStr((int)TmpH.Scope)));
			}
			return TmpH;
		}

		/// <summary>
		/// Returns the first lock the global list reports for URL, or null when there is none or
		/// when no global list is assigned.
		/// </summary>
		protected internal SBWebDAVCommon.TElWebDAVLock URLLocked(string URL)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", String.Concat("URL: ", URL));
			}
			System.Object Iter = default(System.Object);
			SBWebDAVCommon.TElWebDAVLock TmpH;
			if (FGlobalLockList != null)
			{
				// The list is entered before FindFirst, and the finally block closes the iterator
				// and calls Done. This means the list is released even if the search throws, and
				// the iterator is closed even when nothing was found.
				FGlobalLockList.Enter(true);
				try
				{
					Iter = null;
					// Only the first match is taken; the iterator is never advanced, so other
					// locks on the same URL are not examined here.
					TmpH = FGlobalLockList.FindFirst(ref Iter, URL);
				}
				finally
				{
					FGlobalLockList.FindClose(Iter);
					FGlobalLockList.Done();
				}
			}
			else
			{
				TmpH = null;
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && TmpH != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", String.Concat("Result URL: ", TmpH.URL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", String.Concat("Result Token: ", TmpH.Token));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "URLLocked", String.Concat("Result Scope: ", SBStrUtils.__Global.IntToStr((int)TmpH.Scope)));
			}
			return TmpH;
		}

		/// <summary>
		/// A URL counts as existing if the adapter sees a file or a directory there, or, with ACL
		/// enabled, if the principal backend has a collection or a principal at it. IsPrincipal is
		/// set true only when the principal lookup is the check that succeeded. For example, a URL
		/// that is both a directory and a principal reports IsPrincipal false.
		/// </summary>
		protected internal bool ResourceExists(string URL, ref bool IsPrincipal)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", String.Concat("URL: ", URL));
			}
			IsPrincipal = false;
			bool TmpH = FFSAdapter.FileExists(URL) || FFSAdapter.DirectoryExists(URL);
			// Short-circuit evaluation keeps the principal backend from being queried when the
			// file system already matched or when ACL is off.
			TmpH = TmpH || (ACLOptions.UseACL && ACLOptions.PrincipalBackend.CollectionExists(URL));
			if (!TmpH && ACLOptions.UseACL)
			{
				TmpH = ACLOptions.PrincipalBackend.PrincipalExists(URL);
				IsPrincipal = TmpH;
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", String.Concat("IsPrincipal: ", SBUtils.__Global.SBBoolToStr(IsPrincipal)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceExists", String.Concat("Result: ", SBUtils.__Global.SBBoolToStr(TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Classifies a URL by the file system alone. It checks for a file before a directory, so a
		/// path reported as both counts as sftFile; anything else is sftUnknown.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("URL: ", URL));
			}
			SBCustomFSAdapter.TSBFileType TmpH;
			if (FFSAdapter.FileExists(URL))
				TmpH = SBCustomFSAdapter.TSBFileType.sftFile;
			else
				if (FFSAdapter.DirectoryExists(URL))
					TmpH = SBCustomFSAdapter.TSBFileType.sftDirectory;
				else
					TmpH = SBCustomFSAdapter.TSBFileType.sftUnknown;
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("Result: ", SBStrUtils.__Global.IntToStr((int)TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Convenience overload that discards the address-book and calendar flags.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal)
		{
			bool IsAddressBook = false;
			SBCustomFSAdapter.TSBFileType TmpH = ResourceType(URL, ref IsPrincipal, ref IsAddressBook);
			return TmpH;
		}

		/// <summary>
		/// Convenience overload that discards the calendar flag.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal, ref bool IsAddressBook)
		{
			bool IsCalendar = false;
			SBCustomFSAdapter.TSBFileType TmpH = ResourceType(URL, ref IsPrincipal, ref IsAddressBook, ref IsCalendar);
			return TmpH;
		}

		/// <summary>
		/// Adds principal, address-book and calendar flags on top of the file-system type,
		/// resetting all three flags first. The principal lookup runs only for sftUnknown with ACL
		/// on, and the collection checks run only for directories. The calendar handler is
		/// consulted only when the URL was not found to be an address book, so at most one of
		/// IsAddressBook and IsCalendar comes out true.
		/// </summary>
		protected internal SBCustomFSAdapter.TSBFileType ResourceType(string URL, ref bool IsPrincipal, ref bool IsAddressBook, ref bool IsCalendar)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("URL: ", URL));
			}
			SBCustomFSAdapter.TSBFileType TmpH = ResourceType(URL);
			IsPrincipal = false;
			IsAddressBook = false;
			IsCalendar = false;
			if (TmpH == SBCustomFSAdapter.TSBFileType.sftUnknown && ACLOptions.UseACL)
			{
				IsPrincipal = ACLOptions.PrincipalBackend.PrincipalExists(URL);
			}
			if (TmpH == SBCustomFSAdapter.TSBFileType.sftDirectory && (CardDAVOptions.UseCardDAV || CalDAVOptions.UseCalDAV))
			{
				if (CardDAVOptions.UseCardDAV)
				{
					// The configured address-book URL list is consulted before the
					// OnCheckIfAddressBook handler; the handler is only asked when the list gives
					// no match.
					IsAddressBook = CardDAVOptions.AddressBookURLs.IndexOf(URL) >= 0;
					if (!IsAddressBook && CardDAVOptions.FOnCheckIfAddressBook != null)
					{
						CardDAVOptions.FOnCheckIfAddressBook(this, URL, ref IsAddressBook);
					}
				}
				// There is no built-in calendar URL list, so IsCalendar can only become true
				// through the OnCheckIfCalendar handler.
				if (!IsAddressBook && CalDAVOptions.UseCalDAV && CalDAVOptions.FOnCheckIfCalendar != null)
				{
					CalDAVOptions.FOnCheckIfCalendar(this, URL, ref IsCalendar);
				}
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("IsPrincipal: ", SBUtils.__Global.SBBoolToStr(IsPrincipal)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("IsAddressBook: ", SBUtils.__Global.SBBoolToStr(IsAddressBook)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("IsCalendar: ", SBUtils.__Global.SBBoolToStr(IsCalendar)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceType", String.Concat("Result: ", SBStrUtils.__Global.IntToStr((int)TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Deletes a file or removes a directory through the adapter and returns the adapter's
		/// code, where zero means success. A URL that is neither a file nor a directory yields
		/// 104448 without touching the file system.
		/// </summary>
		protected internal int ResourceDelete(string URL)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceDelete", String.Concat("URL: ", URL));
			}
			TElWebDAVProperty P;
			int TmpH;
			if (FFSAdapter.FileExists(URL))
				TmpH = FFSAdapter.FileDelete(URL);
			else
				if (FFSAdapter.DirectoryExists(URL))
					TmpH = FFSAdapter.DirectoryRemove(URL);
				else
					TmpH = 104448;
			// Stored properties are removed only when the file or directory delete succeeded,
			// so a resource that still exists keeps its metadata.
			if (DeleteWithProperties && TmpH == 0)
			{
				// Every registered property is asked to drop its value for URL, whether or not it
				// holds one. For example, with three properties registered, Remove is called three
				// times.
				int Count = PropertiesCount;
				for (int I = 0; I < Count; I++)
				{
					P = GetPropertyByIndex(I);
					P.Remove(URL);
				}
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceDelete", String.Concat("Result: ", SBStrUtils.__Global.IntToStr(TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Copies or moves a single resource without its children. For a file with Overwrite set,
		/// an existing destination is deleted first, and a failing delete code is returned before
		/// any copy is attempted; after that, FileCopy or FileMove runs. For a directory, only the
		/// destination directory is created when it is missing, and on a move the source URL is
		/// appended to ToDelete rather than removed here. Stored DAV properties are not touched.
		/// Any other type returns 104448, the same code ResourceDelete uses.
		/// </summary>
		protected internal int ResourceCopy(string SrcURL, string DestURL, bool MoveOp, SBStringList.TElStringList ToDelete, bool Overwrite)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceCopy", String.Concat("SrcURL: ", SrcURL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceCopy", String.Concat("DestURL: ", DestURL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceCopy", String.Concat("MoveOp: ", SBUtils.__Global.SBBoolToStr(MoveOp)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceCopy", String.Concat("Overwrite: ", SBUtils.__Global.SBBoolToStr(Overwrite)));
			}
			int TmpH;
			switch (ResourceType(SrcURL))
			{
				case SBCustomFSAdapter.TSBFileType.sftFile:
					// Without Overwrite, an existing destination file is left in place, and the
					// outcome depends on how the adapter's FileCopy or FileMove handles it.
					if (Overwrite && (FFSAdapter.FileExists(DestURL)))
					{
						TmpH = FFSAdapter.FileDelete(DestURL);
						if (TmpH != 0)
						{
							return TmpH;
						}
					}
					if (!MoveOp)
						TmpH = FFSAdapter.FileCopy(SrcURL, DestURL);
					else
						TmpH = FFSAdapter.FileMove(SrcURL, DestURL);
					break;
				case SBCustomFSAdapter.TSBFileType.sftDirectory:
					// An existing destination directory counts as success (0), even when Overwrite
					// is false.
					if (!FFSAdapter.DirectoryExists(DestURL))
						TmpH = FFSAdapter.DirectoryMake(DestURL);
					else
						TmpH = 0;
					// ToDelete is only used for directory moves, so it must be non-null in that
					// case; for files and copies it is ignored.
					if (MoveOp)
					{
						ToDelete.Add(SrcURL);
					}
					break;
				default:
					TmpH = 104448;
					break;
			}
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ResourceCopy", String.Concat("Result: ", SBStrUtils.__Global.IntToStr(TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Creates the file at the current request URL with no content and seeds its DAV
		/// properties. It returns 201 Created, or 500 when the adapter refuses to open the file, in
		/// which case no properties are written.
		/// </summary>
		protected internal int CreateEmptyFile()
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "CreateEmptyFile", "Creating empty file");
			}
			TElWebDAVProperty P;
			System.Object TmpF = null;
			string S;
			int TmpH;
			try
			{
				// The file is opened only to bring it into existence; the finally block closes the
				// handle before any property is written.
				if (FFSAdapter.FileOpen(FCurrentRequest.URL, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref TmpF) != 0)
				{
					if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "CreateEmptyFile", "Result: 500");
					}
					TmpH = 500;
					return TmpH;
				}
			}
			finally
			{
				FFSAdapter.FileClose(TmpF);
			}
			// The content type comes from the extension map first. For example, an extension
			// missing from the map gives an empty value, and the client's Content-Type header is
			// stored instead.
			S = FMIMETypesMap.Value(SBWebDAVCommon.__Global.URLExtractExtension(FCurrentRequest.URL));
			if (string.IsNullOrEmpty(S))
			{
				S = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Type");
			}
			P = GetProperty("DAV:", "getcontenttype");
			P.Write(FCurrentRequest.URL, S);
			P = GetProperty("DAV:", "getetag");
			// A new random string from GenerateRandomStr(20) becomes the ETag, so recreating the
			// same URL produces a different ETag each time.
			P.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.GenerateRandomStr(20));
			P = GetProperty("DAV:", "displayname");
			// The display name is the resource name extracted from the URL.
			P.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));
			P = GetProperty("DAV:", "getcontentlanguage");
			// Content-Language is stored exactly as the client sent it, and is empty when the
			// header is absent.
			P.Write(FCurrentRequest.URL, SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
			TmpH = 201;
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "CreateEmptyFile", String.Concat("Result: ", SBStrUtils.__Global.IntToStr(TmpH)));
			}
			return TmpH;
		}

		/// <summary>
		/// Decides whether URL may be unlocked with the given token, resetting Lock, StatusCode and
		/// XMLStr first. A non-empty token is parsed as an If header bound to URL; a parse failure
		/// gives 400 and a failed evaluation gives 412, and both return false. When no locks exist
		/// on URL, the result is true. Otherwise the token must name one of those locks and no lock
		/// may be InUse yet not Unlocked. If that fails, including whenever the token is empty,
		/// XMLStr receives a 207 multistatus.
		/// </summary>
		protected internal bool UnlockURL(string URL, string Token, ref SBLists.ArrayList LockList, ref SBWebDAVCommon.TElWebDAVLock Lock, ref int StatusCode, ref string XMLStr)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("URL: ", URL));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("Token: ", Token));
			}
			TElWebDAVIfHeader IfH;
			int I;
			int Count;
			bool TmpH = false;
			Lock = null;
			StatusCode = 0;
			XMLStr = "";
			// The If header object is freed in the finally block on every path, including the
			// early 400 and 412 returns.
			IfH = new TElWebDAVIfHeader(URL);
			try
			{
				if (!__Global.EmptyLockToken(Token))
				{
					if (!IfH.Process(Token))
					{
						StatusCode = 400;
						return TmpH;
					}
					else
					{
						if (!EvaluateIfHeader(IfH))
						{
							StatusCode = 412;
							return TmpH;
						}
					}
				}
				// LockList is replaced by the locks found for URL and handed back to the caller
				// through the ref parameter.
				LockList = FGlobalLockList.FindAll(URL);
				if (LockList.Count == 0)
				{
					TmpH = true;
					return TmpH;
				}
				if (!__Global.EmptyLockToken(Token))
				{
					Lock = UnlockTokenProvided(URL, IfH, LockList);
					// Lock keeps the matched lock even if the InUse check below turns the result
					// false, so the caller can see which lock the token named.
					TmpH = !(Lock == null);
					if (TmpH)
					{
						Count = LockList.Count;
						for (I = 0; I < Count; I++)
						{
							// For example, with two locks on URL where the token matches one but
							// the other is InUse and not Unlocked, the result becomes false and
							// both URLs appear in the 207 body.
							if (((SBWebDAVCommon.TElWebDAVLock) LockList[I]).InUse && (!((SBWebDAVCommon.TElWebDAVLock) LockList[I]).Unlocked))
							{
								TmpH = false;
								break;
							}
						}
					}
				}
				if (!TmpH)
				{
					Count = LockList.Count;
					for (I = 0; I < Count; I++)
					{
						// Each lock on URL becomes its own response element with status 423 Locked
						// and a lock-token-submitted error, listing every lock rather than only
						// the blocking ones.
						XMLStr = String.Concat(XMLStr, "<d:response><d:href>", ((SBWebDAVCommon.TElWebDAVLock) LockList[I]).URL, "</d:href><d:status>HTTP/1.1 423 Locked</d:status><d:error><d:lock-token-submitted/></d:error></d:response>");
					}
					// The XML declaration and the multistatus wrapper binding prefix d to DAV: are
					// added after the loop, so they enclose every response element.
					XMLStr = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><d:multistatus xmlns:d=\"DAV:\">" + XMLStr + "</d:multistatus>";
					StatusCode = 207;
				}
			}
			finally
			{
				{
					object IfHObject = IfH;
					SBUtils.__Global.FreeAndNil(ref IfHObject);
					IfH = (TElWebDAVIfHeader)IfHObject;
				}
				// Tracing sits in the finally block, so the early-return paths are logged as well.
				if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (LockList != null)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("LockList: ", SBStrUtils.__Global.IntToStr(LockList.Count)));
						Count = LockList.Count;
						for (I = 0; I < Count; I++)
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("Item URL: ", ((SBWebDAVCommon.TElWebDAVLock) LockList[I]).URL));
						}
					}
					if (Lock != null)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("Lock URL: ", Lock.URL));
					}
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("StatusCode: ", SBStrUtils.__Global.IntToStr(StatusCode)));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("XMLStr: ", XMLStr));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "UnlockURL", String.Concat("Result: ", SBUtils.__Global.SBBoolToStr(TmpH)));
				}
			}
			return TmpH;
		}

		/// <summary>
		/// Qualifies Name with the prefix that FNSMap holds for NS. For example, if NS maps to
		/// prefix d, the name href becomes d:href. An unmapped namespace, or one whose prefix is
		/// empty, leaves Name unprefixed.
		/// </summary>
		protected internal string AppendPrefix(string NS, string Name)
		{
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", String.Concat("NS: ", NS));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", String.Concat("Name: ", Name));
			}
			string TNS = FNSMap.GetPrefix(NS);
			string TmpH;
			if (!string.IsNullOrEmpty(TNS))
				TmpH = TNS + ":" + Name;
			else
				TmpH = Name;
			SBUtils.__Global.ReleaseString(ref TNS);
			if ((SBDumper.__Global.Dumper != null) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "AppendPrefix", String.Concat("Result: ", TmpH));
			}
			return TmpH;
		}
	}
}
