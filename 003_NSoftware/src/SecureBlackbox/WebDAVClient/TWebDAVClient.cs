using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace SecureBlackbox.WebDAVClient
{
	using System;
	using SBHTTPCommon;
	using SBHTTPSClient;
	using SBWebDAVCommon;
	using SBHTTPConnectionCommon;
	using SBHTTPClientTypes;
	using SBWebDAVClient;
	using SBWebDAV;
	using SBXMLCore;
	using SBHTTPSWebDAVClient;
	using SBHTTPSWebDAV;
	using SBTypes;
	using SBUtils;
	using SBCustomCertStorage;
	using SBXMLUtils;
	using SBBlackboxCommon;
	using SBStrUtils;
	using SBStringList;
	using SBX509;
	using SBConstants;

#if MONODROID
    using Mono.Android;
    using Runtime = Java.Lang.JavaSystem;
#endif

#if !SBNOLINQ
    using System.Linq;
#endif

	[SBAttributes.ComponentClass("WebDAVClient", 2049, "")]
	/// <summary>
	/// WebDAVClient class.
	/// </summary>
	public class TWebDAVClient : TBaseComponentWithProps
	{
		protected const int ErrorInvalidParameter = 1048577;
		protected const int ErrorInvalidState = 1048579;
		protected const int ProxyTypeTunnel = 3;

		protected TSBWebDAVProgressEvent FOnProgress;
		protected TSBWebDAVCertificateValidateEvent FOnCertificateValidate;
		protected TSBWebDAVListEntryEvent FOnListEntry;
		protected TWebDAVClientComponent FOwner = null;
		protected SBWebDAVClient.TElWebDAVClient FInternalClient = null;
		protected SBHTTPSWebDAVClient.TElHTTPSWebDAVClient FHTTPSClient = null;
		protected TWebDAVListEntry FListEntryObject = null;
		protected int FErrorOrigin;
		protected int FErrorSeverity;
		protected bool FTempPathShared = false;
		protected string FCertificate = "";
		protected string FPrivateKey = "";
		protected string FTempPath = "";
		protected int FLockScope;
		protected int FLockDepth;
		protected int FLockTimeout;
		protected SBWebDAVClient.TElWebDAVLockList FLockList;
		protected bool FOverwriteOnMove;
		protected bool FOverwriteOnCopy;
		protected bool FMoveToRename;

		[SBAttributes.ComponentEvent("Progress")]
		public event TSBWebDAVProgressEvent OnProgress {
			add {
            FOnProgress += value;
        }
			remove {
            FOnProgress -= value;
        }
		}
		[SBAttributes.ComponentEvent("CertificateValidate")]
		public event TSBWebDAVCertificateValidateEvent OnCertificateValidate {
			add {
            FOnCertificateValidate += value;
        }
			remove {
            FOnCertificateValidate -= value;
        }
		}
		[SBAttributes.ComponentEvent("ListEntry")]
		public event TSBWebDAVListEntryEvent OnListEntry {
			add {
            FOnListEntry += value;
        }
			remove {
            FOnListEntry -= value;
        }
		}

		protected void CheckActive()
		{
			if (!FHTTPSClient.Active) {
            ComponentUtils.RaiseError(ErrorInvalidState, "The client is not connected");
        }
		}
#region Helpers
		protected void ClearInternal()
		{
			FErrorCode = 0;
			FErrorInformation.Clear();
			ResetAuthSchemes();
		}
#endregion
#region Event handlers
		protected override void DoCertificateValidate(string DomainName, bool[] Accept)
		{
			if (FOwner != null)
				FOwner.FireCertificateValidate(DomainName, Accept);
		}

		protected override void DoExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data,
			string[] SignedData)
		{
			if (FOwner != null)
				FOwner.FireExternalSign(OperationId, HashAlgorithm, Pars, Data, SignedData);
		}
		protected void _FHTTPSClient_OnError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (Fatal) {
            FErrorSeverity = 2;
        } else {
            FErrorSeverity = 1;
        }
			if (Remote) {
            FErrorOrigin = 1;
        } else {
            FErrorOrigin = 0;
        }
			if (FOwner != null)
				FOwner.FireError(ErrorCode, "");
		}

		protected void _FHTTPSClient_OnProgress(object Sender, long Progress, long Total, ref bool Cancel)
		{
			if (FOwner != null) {
            bool[] CancelRef = ComponentUtils.BoolToArray(Cancel);
            FOwner.FireProgress(Progress, Total, CancelRef);
            Cancel = ComponentUtils.ArrayToBool(CancelRef);
        }
		}

		protected void _FInternalClient_onOperationError(SBWebDAVClient.TElWebDAVErrorList Sender)
		{
			int i;
			if (Sender != null) {
            for (i = 0; i < (Sender.Count); i++) {
                if (FOwner != null)
					FOwner.FireOperationError(Sender[i].URL, Sender[i].Status, Sender[i].Error, Sender[i].Description);
            }
        }
		}
#endregion
		protected SBWebDAVCommon.TElWebDAVLock LockFromStr(string Str)
		{
			SBXMLCore.TElXMLDOMDocument XMLDOMDocument = new SBXMLCore.TElXMLDOMDocument();
			try {
            SBXMLCore.TElXMLDOMElement LockXML = SBXMLUtils.__Global.ParseElementFromXMLString(Str, XMLDOMDocument);
            return SBWebDAVCommon.TElWebDAVLock.LoadFromXML(LockXML);
        } finally {
            XMLDOMDocument = null;
        }
		}

		protected string ListInternal(string URL, bool Recursive, bool IncludeFiles, bool IncludeDirs)
		{
			string result = "";
			SBWebDAVClient.TElWebDAVObjectList List = null;
			SBWebDAVClient.TElWebDAVStorageObject Object = null;
			SBWebDAVCommon.TSBWebDAVDepth Depth;
			string LMDate = "";
			int i;
			CheckActive();
			ClearInternal();
			List = new SBWebDAVClient.TElWebDAVObjectList();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeListDirectory.WebDAVClient", FInternalClient);
            if (Recursive) {
                Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
            } else {
                Depth = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
            }
            FInternalClient.List(URL, List, Depth);
            for (i = 0; i < (List.Count); i++) {
                Object = List[i];
                if ((Object.Collection && (!IncludeDirs))) {
                    continue;
                }
                if (((!Object.Collection) && (!IncludeFiles))) {
                    continue;
                }
                result = result + Object.FullURL;
                if (i < (List.Count - 1)) {
                    result = result + "\r\n";
                }
                if (FOwner != null) {
                    LMDate = SBUtils.__Global.DateTimeToUTCTime(Object.LastModified, false);
                    FListEntryObject = new TWebDAVListEntry(Object.DisplayName, LMDate, LMDate, LMDate, Object.ContentType, Object.Collection, Object.ETag, Object.FullURL, Object.ParentURL, Object.ContentLength, Object.SupportsExclusiveLock, Object.SupportsSharedLock, Object.URL);
                    try {
                        FOwner.FireListEntry(FListEntryObject.ToEventData());
                    } finally {
                        FListEntryObject = null;
                    }
                }
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Failed to enumerate directory");
        } finally {
            List = null;
        }
			return result;
		}

		protected SBWebDAVCommon.TSBWebDAVDepth DepthFromInt(int Value)
		{
			SBWebDAVCommon.TSBWebDAVDepth result;
			if (Value == 0) {
            result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
        } else if (Value == 1) {
            result = SBWebDAVCommon.TSBWebDAVDepth.wddOne;
        } else if (Value == 2) {
            result = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
        } else {
            result = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
            ComponentUtils.RaiseError(ErrorInvalidParameter, "Invalid SAML binding type: ");
        }
			return result;
		}

		protected SBWebDAVCommon.TSBWebDAVLockScope LockScopeFromInt(int Value)
		{
			SBWebDAVCommon.TSBWebDAVLockScope result;
			if (Value == 0) {
            result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
        } else if (Value == 1) {
            result = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
        } else {
            result = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
            ComponentUtils.RaiseError(ErrorInvalidParameter, "Invalid SAML binding type: ");
        }
			return result;
		}

		protected string GetPropertyInfoList(SBWebDAVCommon.TElWebDAVPropertyInfoList List)
		{
			int i;
			string result = "";
			for (i = 0; i < (List.Count); i++) {
            result = result + string.Format("<ns>{0}</ns><name>{1}</name><value>{2}</value><status>{3}</status>", List[i].NS, List[i].Name, List[i].Value, List[i].Status) + "\r\n";
        }
			return result;
		}

		protected SBWebDAVCommon.TElWebDAVPropertyInfoList StrToPropertyInfoList(string Str)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVPropertyInfoList result = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			oThis.StrToPropertyInfoList(Str, result, null);
			return result;
		}

		protected void StrToPropertyInfoList(string Str, SBWebDAVCommon.TElWebDAVPropertyInfoList List,
			SBWebDAVCommon.TElWebDAVPropertyInfoList OperList)
		{
			TElWebDAVPropertyInfo Info = null;
			TElXMLDOMDocument XMLDOMDocument = null;
			TElXMLDOMElement PropXML = null;
			TElXMLDOMElement Elm = null;

			SBStringList.TElStringList Props = new SBStringList.TElStringList();
			XMLDOMDocument = new TElXMLDOMDocument();
			try {
            string Prop;
            string NS;
            string Name;
            string Value;
            bool Ret;
            int i;
            Props.Text = Str;
            for (i = 0; i < (Props.Count); i++) {
                Prop = Props[i];
                Ret = (ComponentUtils.Pos(Prop, "-") == ComponentUtils.StringStartOffset());
                if (Ret) {
                    Prop = ComponentUtils.CopyFrom(Prop, ComponentUtils.StringStartOffset() + 1);
                }
                PropXML = SBXMLUtils.__Global.ParseElementFromXMLString("<prop>" + Prop + "</prop>", XMLDOMDocument);
                Elm = SBXMLUtils.__Global.FindChildElementByLocalName(PropXML, "ns");
                if (Elm != null) {
                    NS = Elm.TextContent;
                }
                else {
                    NS = "";
                }
                Elm = SBXMLUtils.__Global.FindChildElementByLocalName(PropXML, "name");
                if (Elm != null) {
                    Name = Elm.TextContent;
                }
                else {
                    Name = "";
                }
                Elm = SBXMLUtils.__Global.FindChildElementByLocalName(PropXML, "value");
                if (Elm != null) {
                    Value = Elm.TextContent;
                }
                else {
                    Value = "";
                }
                if ((SBStrUtils.__Global.StringIsEmpty(Name) || SBStrUtils.__Global.StringIsEmpty(NS)))
                {
                    ComponentUtils.RaiseError(ErrorInvalidParameter,
						"Wrong input data format");
                }
                Info = new TElWebDAVPropertyInfo(NS, Name, Value);
                if (Ret && OperList != null) {
                    OperList.Add(Info);
                }
                else {
                    List.Add(Info);
                }
            }
        } finally {
            XMLDOMDocument = null;
            Props = null;
        }
		}

		protected string PerformReadProperties(string URL, string StrXMLProps)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVPropertyInfoList Props = null;
			try {
            if (SBStrUtils.__Global.StringIsEmpty(StrXMLProps)) {
                Props = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
                FInternalClient.ReadAllProperties(URL, Props);
            } else {
                Props = oThis.StrToPropertyInfoList(StrXMLProps);
                FInternalClient.ReadProperties(URL, Props);
            }
            return oThis.GetPropertyInfoList(Props);
        } finally {
            Props = null;
        }
		}

		protected string PerformChangeProperties(string URL, string StrXMLProps)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVPropertyInfoList NewList = null;
			SBWebDAVCommon.TElWebDAVPropertyInfoList OperList = null;
			string result = "";

			NewList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			OperList = new SBWebDAVCommon.TElWebDAVPropertyInfoList();
			try {
            oThis.StrToPropertyInfoList(StrXMLProps, NewList, OperList);
            FInternalClient.ChangeProperties(URL, NewList, OperList, FLockList);
        } finally {
            NewList = null;
            OperList = null;
        }
			return result;
		}

		protected void UpdateConnectionInfo()
		{
			if (FHTTPSettings.ProxyType == ProxyTypeTunnel) {
            FHTTPSettings.ResponseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
            FHTTPSettings.ResponseBody = FHTTPSClient.WebTunnelResponseBody;
        }
			FHTTP.CopySettings(FHTTPSClient.ConnectionInfo);
		}

		public string Username {
			get { return FInternalClient.HTTPSWebDAVClient.RequestParameters.Username; }
			set { FInternalClient.HTTPSWebDAVClient.RequestParameters.Username = value; }
		}
		public string Password {
			get { return FInternalClient.HTTPSWebDAVClient.RequestParameters.Password; }
			set { FInternalClient.HTTPSWebDAVClient.RequestParameters.Password = value; }
		}
		public string Owner {
			get { return FInternalClient.Owner; }
			set { FInternalClient.Owner = value; }
		}
		public string BaseURL {
			get { return FInternalClient.BaseURL; }
		}
		public int LockScope {
			get { return FLockScope; }
			set { FLockScope = value; }
		}
		public int LockDepth {
			get { return FLockDepth; }
			set { FLockDepth = value; }
		}
		public int LockTimeout {
			get { return FLockTimeout; }
			set { FLockTimeout = value; }
		}
		public string LockList {
			get {
            int i = 0;
            string S = "";
            string Result = "";
            if (FLockList == null) {
                return Result;
            }
            for (i = 0; i < (FLockList.Count); i++) {
                S = FLockList[i].ToXML(true, "", true, FInternalClient.AllowHashSignInURL);
                Result = Result + S;
                if (i < (FLockList.Count - 1)) {
                    Result = Result + "\r\n";
                }
            }
            return Result;
        }
			set {
            SBStringList.TElStringList StringList = null;
            SBWebDAVCommon.TElWebDAVLock Lock = null;
            int i = 0;
            FLockList = null;
            if (ComponentUtils.IsEmpty(value)) {
                return;
            }
            StringList = new SBStringList.TElStringList(value);
            try {
                if (StringList.Count == 0) {
                    return;
                }
                FLockList = new SBWebDAVClient.TElWebDAVLockList();
                for (i = 0; i < (StringList.Count); i++) {
                    Lock = LockFromStr(StringList[i]);
                    FLockList.Add(Lock);
                }
            } finally {
                StringList = null;
            }
        }
		}

		public TWebDAVListEntry CurrentListEntry => FListEntryObject;

		public bool Connected => FInternalClient.HTTPSWebDAVClient.Active;

		[SBAttributes.PropertyType("ErrorOriginType")]
		[SBAttributes.ComponentProperty]
		protected int ErrorOrigin {
			get { return FErrorOrigin; }
			set { FErrorOrigin = value; }
		}

		[SBAttributes.ComponentProperty]
		[SBAttributes.PropertyType("ErrorSeverityType")]
		protected int ErrorSeverity {
			get { return FErrorSeverity; }
			set { FErrorSeverity = value; }
		}
		[SBAttributes.ComponentProperty]
		protected string TempPath {
			get { return FTempPath; }
			set { FTempPath = value; }
		}
		public bool EncodeURL {
			get { return FInternalClient.EncodeURL; }
			set { FInternalClient.EncodeURL = value; }
		}

		public bool MoveToRename {
			get { return FMoveToRename; }
			set { FMoveToRename = value; }
		}

		public bool OverwriteOnCopy {
			get { return FOverwriteOnCopy; }
			set { FOverwriteOnCopy = value; }
		}

		public bool OverwriteOnMove {
			get { return FOverwriteOnMove; }
			set { FOverwriteOnMove = value; }
		}

		protected override string InternalGetValue(string PropName)
		{
			TWebDAVClient oThis = this;
			string result;
			if (SBStrUtils.__Global.StringEquals(PropName, "ErrorOrigin", true)) {
            result = TClassInfo.Instance.IntegerToStr((long)oThis.ErrorOrigin);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "ErrorSeverity", true)) {
            result = TClassInfo.Instance.IntegerToStr((long)oThis.ErrorSeverity);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true)) {
            result = TClassInfo.Instance.StringToStr(oThis.TempPath);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "MoveToRename", true)) {
            result = TClassInfo.Instance.BooleanToStr(FMoveToRename);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "OverwriteOnCopy", true)) {
            result = TClassInfo.Instance.BooleanToStr(FOverwriteOnCopy);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "OverwriteOnMove", true)) {
            result = TClassInfo.Instance.BooleanToStr(FOverwriteOnMove);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "UseOptionsForExistenceCheck", true)) {
            result = TClassInfo.Instance.BooleanToStr(FInternalClient.UseOptionsForExistenceCheck);
        } else {
            result = base.InternalGetValue(PropName);
        }
			return result;
		}

		protected override void InternalSetValue(string PropName, string PropValue)
		{
			TWebDAVClient oThis = this;
			if (SBStrUtils.__Global.StringEquals(PropName, "ErrorOrigin", true)) {
            oThis.ErrorOrigin = TClassInfo.Instance.StrToIntegerDef(PropValue, oThis.ErrorOrigin);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "ErrorSeverity", true)) {
            oThis.ErrorSeverity = TClassInfo.Instance.StrToIntegerDef(PropValue, oThis.ErrorSeverity);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true)) {
            oThis.TempPath = TClassInfo.Instance.StrToString(PropValue);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "MoveToRename", true)) {
            FMoveToRename = TClassInfo.Instance.StrToBoolean(PropValue, true);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "OverwriteOnCopy", true)) {
            FOverwriteOnCopy = TClassInfo.Instance.StrToBoolean(PropValue, false);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "OverwriteOnMove", true)) {
            FOverwriteOnMove = TClassInfo.Instance.StrToBoolean(PropValue, false);
        } else if (SBStrUtils.__Global.StringEquals(PropName, "UseOptionsForExistenceCheck", true)) {
            FInternalClient.UseOptionsForExistenceCheck = TClassInfo.Instance.StrToBoolean(PropValue,
				false);
        } else {
            base.InternalSetValue(PropName, PropValue);
        }
		}
		public TWebDAVClient(object AOwner, object AParentForComponent) : base(AOwner, AParentForComponent)
		{
			TWebDAVClient oThis = this;
			if (AOwner is TWebDAVClientComponent) {
            FOwner = (TWebDAVClientComponent)AOwner;
        }

			// TElHTTPSWebDAVClient
			FHTTPSClient = new SBHTTPSWebDAVClient.TElHTTPSWebDAVClient();

			// TElWebDAVClient
			FInternalClient = new SBWebDAVClient.TElWebDAVClient();
			FInternalClient.HTTPSWebDAVClient = FHTTPSClient;

			RegisterSSLClient(FHTTPSClient);

			FHTTPSClient.OnError += _FHTTPSClient_OnError;
			FHTTPSClient.OnProgress += _FHTTPSClient_OnProgress;

			FTempPathShared = false;
			FLockList = null;

			FLockScope = 0;
			FLockDepth = 0;
			FLockTimeout = 1000000;

			FMoveToRename = true;
			FOverwriteOnCopy = false;
			FOverwriteOnMove = false;

			FCertificate = "";
			FPrivateKey = "";
			FTempPath = "";
		}

		public override void Dispose()
		{
			FInternalClient = null;
			FHTTPSClient = null;
			FLockList = null;
			base.Dispose();
		}

		public static void RegisterComponent()
		{
			RegisterClass(TClassInfo.Instance);
		}

		public static void UnregisterComponent()
		{
			UnregisterClass(TClassInfo.Instance);
		}
#region Methods
		/// <summary>
		/// Establishes a connection to the WebDAV server.
		/// </summary>
		/// <param name="URL"> 
		/// WebDAV URL to connect to. The URL specified must be a full URL to the WebDAV folder containing. For example: 
		/// http://server.example/dav/. Please note that WebDAV URLs must have a trailing slash. 
		/// </param>
		[SBAttributes.ComponentMethod("Connect")]
		public void Connect(string URL)
		{
			TWebDAVClient oThis = this;

			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			if (FHTTPSClient.Active) {
            ComponentUtils.RaiseError(ErrorInvalidState,
				"The component is already connected");
        }
			oThis.SetSSLParams(FHTTPSClient);
			oThis.ResetAuthSchemes();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeOpenConnection.WebDAVClient", FInternalClient);
            FInternalClient.BaseURL = URL;
            oThis.UpdateConnectionInfo();
            FErrorInformation.Clear();
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Connection failed");
        } finally {
            if (FHTTPSettings.ProxyType == ProxyTypeTunnel) {
                FHTTPSettings.ResponseHeaders = FHTTPSClient.WebTunnelResponseHeaders.Text;
                FHTTPSettings.ResponseBody = FHTTPSClient.WebTunnelResponseBody;
            }
        }
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		[SBAttributes.ComponentMethod("Disconnect")]
		public void Disconnect()
		{
			TWebDAVClient oThis = this;
			try {
            if (!FHTTPSClient.Active) {
                return;
            }
            try {
                FInternalClient.CancelRequest();
                FHTTPSClient.Close(true);
            } catch (Exception E) {
                ExceptionUtils.ProcessUnexpected(E, "Disconnect failed");
            }
        } finally {
            oThis.ResetAsyncState();
        }
		}

		/// <summary>
		/// Uploads a local file to the server.
		/// </summary>
		/// <param name="LocalFileName"> 
		/// Name of the file to be uploaded. 
		/// </param>
		/// <param name="URL"> 
		/// Specifies the URL to create on the server. 
		/// </param>
		[SBAttributes.ComponentMethod("UploadFile")]
		public void UploadFile(string LocalFileName, string URL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(LocalFileName)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter, "Local filename is empty");
        }
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeUploadFile.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.UploadFile(LocalFileName, URL, FLockList, Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Failed to upload the file");
        }
		}

		/// <summary>
		/// Uploads a stream to the remote file.
		/// </summary>
		/// <param name="LocalStream"> 
		/// Specifies the stream to upload data from. 
		/// </param>
		/// <param name="URL"> 
		/// Specifies the URL to create on the server. 
		/// </param>
		[SBAttributes.ComponentMethod("UploadStream")]
		public void UploadStream(Stream LocalStream, string URL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (LocalStream == null) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"No local stream has been provided");
        }
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeUploadStream.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.UploadStream(LocalStream, URL, SBTypes.TSBFileTransferMode.ftmOverwrite, -1, FLockList,
					Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Failed to upload the file");
        }
		}

		/// <summary>
		/// Downloads the file from the server.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of the file to download. 
		/// </param>
		/// <param name="LocalFileName"> 
		/// Name of the file to store the downloaded data in. 
		/// </param>
		[SBAttributes.ComponentMethod("DownloadFile")]
		public void DownloadFile(string URL, string LocalFileName)
		{
			TWebDAVClient oThis = this;
			if (ComponentUtils.IsEmpty(LocalFileName)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter, "Local filename is empty");
        }
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", FInternalClient);
            FInternalClient.DownloadFile(URL, LocalFileName);
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Failed to download the file");
        }
		}

		/// <summary>
		/// Downloads a stream from the remote file.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of the file to download. 
		/// </param>
		/// <param name="LocalStream"> 
		/// Specifies the stream to store downloaded data to. 
		/// </param>
		[SBAttributes.ComponentMethod("DownloadStream")]
		public void DownloadStream(string URL, Stream LocalStream)
		{
			TWebDAVClient oThis = this;
			if (LocalStream == null) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"No local stream has been provided");
        }
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDownloadFile.WebDAVClient", FInternalClient);
            FInternalClient.DownloadStream(URL, LocalStream, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Failed to download the file");
        }
		}

		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of the file to delete. 
		/// </param>
		[SBAttributes.ComponentMethod("DeleteFile")]
		public void DeleteFile(string URL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDeleteFile.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.DeleteObject(URL, FLockList, Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Deletes the specified directory.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of the directory to delete. 
		/// </param>
		[SBAttributes.ComponentMethod("DeleteDir")]
		public void DeleteDir(string URL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDeleteDir.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.DeleteObject(URL, FLockList, Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Returns true if the specified directory exists on the server, and false otherwise.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the directory URL to check. 
		/// </param>
		[SBAttributes.ComponentMethod("DirExists")]
		public bool DirExists(string URL)
		{
			bool result;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDirExists.WebDAVClient", FInternalClient);
            result = FInternalClient.DirectoryExists(URL);
        } catch (Exception E) {
            result = false;
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
			return result;
		}

		/// <summary>
		/// Returns true if the specified file exists on the server, and false otherwise.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the file URL to check. 
		/// </param>
		[SBAttributes.ComponentMethod("FileExists")]
		public bool FileExists(string URL)
		{
			bool result;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeFileExists.WebDAVClient", FInternalClient);
            result = FInternalClient.FileExists(URL);
        } catch (Exception E) {
            result = false;
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
			return result;
		}

		/// <summary>
		/// Returns file size.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the file URL to get size of. 
		/// </param>
		[SBAttributes.ComponentMethod("GetFileSize")]
		public long GetFileSize(string URL)
		{
			long result;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeGetFileSize.WebDAVClient", FInternalClient);
            result = FInternalClient.GetFileSize(URL);
        } catch (Exception E) {
            result = -1;
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
			return result;
		}

		/// <summary>
		/// Lists directory contents.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of directory to query. 
		/// </param>
		[SBAttributes.ComponentMethod("ListDir")]
		public string ListDir(string URL, bool IncludeFiles, bool IncludeDirs)
		{
			TWebDAVClient oThis = this;
			string result = ListInternal(URL, false, IncludeFiles, IncludeDirs);
			return result;
		}

		/// <summary>
		/// Lists directory contents recursively.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of directory to query. 
		/// </param>
		[SBAttributes.ComponentMethod("ListDirRecursive")]
		public string ListDirRecursive(string URL, bool IncludeFiles, bool IncludeDirs)
		{
			TWebDAVClient oThis = this;
			string result = ListInternal(URL, true, IncludeFiles, IncludeDirs);
			return result;
		}

		/// <summary>
		/// Creates a directory.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL of the directory to create. 
		/// </param>
		[SBAttributes.ComponentMethod("MakeDir")]
		public void MakeDir(string URL)
		{
			TWebDAVClient oThis = this;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeMakeDir.WebDAVClient", FInternalClient);
            FInternalClient.CreateCollection(URL, FLockList);
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Renames a directory or a file.
		/// </summary>
		/// <param name="SourceURL"> 
		/// Specifies the URL of the object which must be renamed. 
		/// </param>
		/// <param name="DestinationURL"> 
		/// Specifies the new URL of the object. 
		/// </param>
		[SBAttributes.ComponentMethod("Rename")]
		public void Rename(string SourceURL, string DestinationURL)
		{
			TWebDAVClient oThis = this;
			if (ComponentUtils.IsEmpty(SourceURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The source URL is empty");
        }
			if (ComponentUtils.IsEmpty(DestinationURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The destination URL is not set");
        }
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FInternalClient);
            FInternalClient.Rename(SourceURL, DestinationURL, FMoveToRename, FLockList);
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Copies a directory or a file.
		/// </summary>
		/// <param name="SourceURL"> 
		/// Set this property to the URL of the directory or file to copy. 
		/// </param>
		/// <param name="DestinationURL"> 
		/// Set this property to the URL to copy directory or file to. 
		/// </param>
		[SBAttributes.ComponentMethod("Copy")]
		public void Copy(string SourceURL, string DestinationURL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(SourceURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The source URL is empty");
        }
			if (ComponentUtils.IsEmpty(DestinationURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The destination URL is not set");
        }
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.CopyObject(SourceURL, DestinationURL, FOverwriteOnCopy, FLockList, Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Moves a directory or a file.
		/// </summary>
		/// <param name="SourceURL"> 
		/// Set this property to the URL of the directory or file to move. 
		/// </param>
		/// <param name="DestinationURL"> 
		/// Set this property to the URL to move directory or file to. 
		/// </param>
		[SBAttributes.ComponentMethod("Move")]
		public void Move(string SourceURL, string DestinationURL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(SourceURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The source URL is empty");
        }
			if (ComponentUtils.IsEmpty(DestinationURL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The destination URL is not set");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeRenameFile.WebDAVClient", FInternalClient);
            Errors = new SBWebDAVClient.TElWebDAVErrorList();
            try {
                FInternalClient.MoveObject(SourceURL, DestinationURL, FOverwriteOnMove, FLockList, Errors);
                oThis._FInternalClient_onOperationError(Errors);
            } finally {
                Errors = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Creates and returns a lock for the specified URL. If the URL points to a directory, the WebDAV server may lock the entire directory. 
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL to lock. 
		/// </param>
		[SBAttributes.ComponentMethod("Lock")]
		public string Lock(string URL)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVLock Lock;
			string result = "";
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDownloadFile.Lock", FInternalClient);
            Lock = FInternalClient.Lock(URL, FInternalClient.Owner, oThis.LockScopeFromInt(FLockScope), oThis.DepthFromInt(FLockDepth),
				FLockTimeout);
            try {
                result = Lock.ToXML(true, "", true, FInternalClient.AllowHashSignInURL);
            } finally {
                Lock = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
			return result;
		}

		/// <summary>
		/// Removes a lock. 
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the URL to unlock. 
		/// </param>
		/// <param name="LockStr"> 
		/// Specifies the lock that will be removed. 
		/// </param>
		[SBAttributes.ComponentMethod("Unlock")]
		public void Unlock(string URL, string LockStr)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVLock Lock = null;
			SBWebDAVClient.TElWebDAVErrorList Errors;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			if (ComponentUtils.IsEmpty(LockStr)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"No lock string specified");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDownloadFile.Unlock", FInternalClient);
            Lock = oThis.LockFromStr(LockStr);
            try {
                Errors = new SBWebDAVClient.TElWebDAVErrorList();
                try {
                    FInternalClient.Unlock(URL, Lock, Errors);
                    oThis._FInternalClient_onOperationError(Errors);
                } finally {
                    Errors = null;
                }
            } finally {
                Lock = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Refreshes the specified lock on the server.
		/// </summary>
		/// <param name="URL"> 
		/// Specifies the locked URL. 
		/// </param>
		/// <param name="LockStr"> 
		/// Specifies the lock that will be refreshed. 
		/// </param>
		[SBAttributes.ComponentMethod("RefreshLock")]
		public void RefreshLock(string URL, string LockStr)
		{
			TWebDAVClient oThis = this;
			SBWebDAVCommon.TElWebDAVLock Lock = null;
			if (ComponentUtils.IsEmpty(URL)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"The URL is empty");
        }
			if (ComponentUtils.IsEmpty(LockStr)) {
            ComponentUtils.RaiseError(ErrorInvalidParameter,
				"No lock string specified");
        }
			CheckActive();
			ClearInternal();
			try {
            DoOnBeginOperation(0, "WebDAVClient.BeforeDownloadFile.RefreshLock", FInternalClient);
            Lock = oThis.LockFromStr(LockStr);
            try {
                FInternalClient.RefreshLock(URL, Lock);
            } finally {
                Lock = null;
            }
        } catch (Exception E) {
            ExceptionUtils.ProcessUnexpected(E, "Operation failed");
        }
		}

		/// <summary>
		/// Sends a custom WebDAV request.
		/// </summary>
		/// <param name="URL"> 
		/// WebDAV object URL. 
		/// </param>
		/// <param name="Method"> 
		/// Specifies request method. 
		/// </param>
		/// <param name="StrXMLProps"> 
		/// Specifies the request data in XML format. 
		/// </param>
		[SBAttributes.ComponentMethod("CustomRequest")]
		public string CustomRequest(string URL, string Method, string StrXMLProps)
		{
			TWebDAVClient oThis = this;
			string result = "";
			if (SBStrUtils.__Global.StringEquals("PROPFIND", Method, true)) {
            result = PerformReadProperties(URL, StrXMLProps);
        }
			else if (SBStrUtils.__Global.StringEquals("PROPPATCH", Method, true)) {
            result = PerformChangeProperties(URL, StrXMLProps);
        } else {
            ComponentUtils.RaiseError(ErrorInvalidParameter, "No input data");
        }
			return result;
		}
#endregion
#region Class registration
		public override TComponentRegistry.TClassEntry GetClassEntry()
		{
			return TClassInfo.Instance;
		}

		public static void RegisterClass(TComponentRegistry.TClassEntry Entry)
		{
			TBaseComponentWithProps.RegisterClass(Entry);
		}

		public static void UnregisterClass(TComponentRegistry.TClassEntry Entry)
		{
			TBaseComponentWithProps.UnregisterClass(Entry);
		}

		public class TClassInfo : TBaseComponentWithProps.TPropsClassEntry
		{
			public static readonly TClassInfo Instance;

			protected TClassInfo()
			{
			}

			static TClassInfo()
			{
				Instance = new TClassInfo();
			}

			public override Type GetComponentType()
			{
				return typeof(TWebDAVClient);
			}

			public override object CreateComponent(object AOwner, object AParentForComponent)
			{
				return new TWebDAVClient(AOwner, AParentForComponent);
			}

			public override void Register()
			{
				TWebDAVClient.RegisterClass(this);
			}

			public override void Unregister()
			{
				TWebDAVClient.UnregisterClass(this);
			}
		}
#endregion
	}
}
