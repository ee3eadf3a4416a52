/*
 * Exposes the SFTP client's settings and event handlers as .NET properties and events over its
 * private fields, and holds the routine that ends a session when the protocol version cannot be
 * used. Most settings store the assigned value directly. Tunnel, SftpBufferSize, RemoteCharset and
 * ExtendedProperties instead pass the value through a setter method, so any checks or side effects
 * in those setters apply. Each event keeps one multicast delegate field, which handlers are added
 * to with Delegate.Combine and removed from with Delegate.Remove.
 */
namespace SBSftp
{

	public partial class TElSftpClient : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Both reading and writing go through GetTunnel and SetTunnel rather than a field, so a
		/// read returns whatever GetTunnel produces.
		/// </summary>
		public SBSSHCommon.TElCustomSSHTunnel Tunnel {
			get {
				TElSftpClient client = this;
				return client.GetTunnel();
			}
			set {
				TElSftpClient client = this;
				client.SetTunnel(value);
			}
		}
		/// <summary>
		/// Reading returns the field directly, but writing goes through SetSftpBufferSize. Any
		/// value that setter adjusts or rejects therefore shows up on the next read instead of the
		/// assigned one.
		/// </summary>
		public int SftpBufferSize {
			get {
				return FSftpBufferSize;
			}
			set {
				TElSftpClient client = this;
				client.SetSftpBufferSize(value);
			}
		}
		/// <summary>
		/// UseUTF8, UseUTF8OnV3 and CustomEncoding are stored as given with no check. Their effect
		/// comes only where the fields are later read, not at the moment of assignment.
		/// </summary>
		public bool UseUTF8 {
			get {
				return FUseUTF8;
			}
			set {
				FUseUTF8 = value;
			}
		}
		public bool UseUTF8OnV3 {
			get {
				return FUseUTF8OnV3;
			}
			set {
				FUseUTF8OnV3 = value;
			}
		}
		public System.Text.Encoding CustomEncoding {
			get {
				return FCustomEncoding;
			}
			set {
				FCustomEncoding = value;
			}
		}
		/// <summary>
		/// Writes go through SetRemoteCharset, while reads return the stored field.
		/// </summary>
		public string RemoteCharset {
			get {
				return FRemoteCharset;
			}
			set {
				TElSftpClient client = this;
				client.SetRemoteCharset(value);
			}
		}
		/// <summary>
		/// Stored as given, with no range or bit check in the setter.
		/// </summary>
		public short Versions {
			get {
				return FVersions;
			}
			set {
				FVersions = value;
			}
		}
		/// <summary>
		/// Assignment goes through SetExtendedProperties, so the object given is handed to that
		/// method rather than simply stored in the field.
		/// </summary>
		public SBSftpCommon.TElSftpExtendedProperties ExtendedProperties {
			get {
				return FExtendedProperties;
			}
			set {
				TElSftpClient client = this;
				client.SetExtendedProperties(value);
			}
		}
		/// <summary>
		/// UploadBlockSize, DownloadBlockSize and PipelineLength have no range check here, so zero
		/// or negative values reach their fields unchanged.
		/// </summary>
		public int UploadBlockSize {
			get {
				return FUploadBlockSize;
			}
			set {
				FUploadBlockSize = value;
			}
		}
		public int DownloadBlockSize {
			get {
				return FDownloadBlockSize;
			}
			set {
				FDownloadBlockSize = value;
			}
		}
		public int PipelineLength {
			get {
				return FPipelineLength;
			}
			set {
				FPipelineLength = value;
			}
		}
		public bool AutoAdjustTransferBlock {
			get {
				return FAutoAdjustTransferBlock;
			}
			set {
				FAutoAdjustTransferBlock = value;
			}
		}
		/// <summary>
		/// Stored as given. The setter does not validate the enum value.
		/// </summary>
		public SBTypes.TSBOperationErrorHandling OperationErrorHandling {
			get {
				return FOperationErrorHandling;
			}
			set {
				FOperationErrorHandling = value;
			}
		}
		/// <summary>
		/// Delegate.Combine with a null field returns the new handler, so the first add simply
		/// stores it. Removing the last handler returns null, so code that raises the event must
		/// test the field for null. The same pattern repeats for every event below.
		/// </summary>
		public event SBTypes.TNotifyEvent OnOpenConnection {
			add {
				FOnOpenConnection = System.Delegate.Combine(FOnOpenConnection, value) as SBTypes.TNotifyEvent;
			}
			remove {
				FOnOpenConnection = System.Delegate.Remove(FOnOpenConnection, value) as SBTypes.TNotifyEvent;
			}
		}
		public event SBTypes.TNotifyEvent OnCloseConnection {
			add {
				FOnCloseConnection = System.Delegate.Combine(FOnCloseConnection, value) as SBTypes.TNotifyEvent;
			}
			remove {
				FOnCloseConnection = System.Delegate.Remove(FOnCloseConnection, value) as SBTypes.TNotifyEvent;
			}
		}
		public event SBSftpCommon.TSBSftpFileOpenEvent OnOpenFile {
			add {
				FOnOpenFile = System.Delegate.Combine(FOnOpenFile, value) as SBSftpCommon.TSBSftpFileOpenEvent;
			}
			remove {
				FOnOpenFile = System.Delegate.Remove(FOnOpenFile, value) as SBSftpCommon.TSBSftpFileOpenEvent;
			}
		}
		public event SBSftpCommon.TSBSftpErrorEvent OnError {
			add {
				FOnError = System.Delegate.Combine(FOnError, value) as SBSftpCommon.TSBSftpErrorEvent;
			}
			remove {
				FOnError = System.Delegate.Remove(FOnError, value) as SBSftpCommon.TSBSftpErrorEvent;
			}
		}
		public event SBSftpCommon.TSBSftpSuccessEvent OnSuccess {
			add {
				FOnSuccess = System.Delegate.Combine(FOnSuccess, value) as SBSftpCommon.TSBSftpSuccessEvent;
			}
			remove {
				FOnSuccess = System.Delegate.Remove(FOnSuccess, value) as SBSftpCommon.TSBSftpSuccessEvent;
			}
		}
		public event SBSftpCommon.TSBSftpDirectoryListingEvent OnDirectoryListing {
			add {
				FOnDirectoryListing = System.Delegate.Combine(FOnDirectoryListing, value) as SBSftpCommon.TSBSftpDirectoryListingEvent;
			}
			remove {
				FOnDirectoryListing = System.Delegate.Remove(FOnDirectoryListing, value) as SBSftpCommon.TSBSftpDirectoryListingEvent;
			}
		}
		public event SBSftpCommon.TSBSftpFileAttributesEvent OnFileAttributes {
			add {
				FOnFileAttributes = System.Delegate.Combine(FOnFileAttributes, value) as SBSftpCommon.TSBSftpFileAttributesEvent;
			}
			remove {
				FOnFileAttributes = System.Delegate.Remove(FOnFileAttributes, value) as SBSftpCommon.TSBSftpFileAttributesEvent;
			}
		}
		public event SBSftpCommon.TSBSftpDataEvent OnData {
			add {
				FOnData = System.Delegate.Combine(FOnData, value) as SBSftpCommon.TSBSftpDataEvent;
			}
			remove {
				FOnData = System.Delegate.Remove(FOnData, value) as SBSftpCommon.TSBSftpDataEvent;
			}
		}
		public event SBSftpCommon.TSBSftpAbsolutePathEvent OnAbsolutePath {
			add {
				FOnAbsolutePath = System.Delegate.Combine(FOnAbsolutePath, value) as SBSftpCommon.TSBSftpAbsolutePathEvent;
			}
			remove {
				FOnAbsolutePath = System.Delegate.Remove(FOnAbsolutePath, value) as SBSftpCommon.TSBSftpAbsolutePathEvent;
			}
		}
		public event SBSftpCommon.TSBSftpBlockTransferPreparedEvent OnBlockTransferPrepared {
			add {
				FOnBlockTransferPrepared = System.Delegate.Combine(FOnBlockTransferPrepared, value) as SBSftpCommon.TSBSftpBlockTransferPreparedEvent;
			}
			remove {
				FOnBlockTransferPrepared = System.Delegate.Remove(FOnBlockTransferPrepared, value) as SBSftpCommon.TSBSftpBlockTransferPreparedEvent;
			}
		}
		/// <summary>
		/// This event uses the same TSBSftpDataEvent type as OnData but keeps its own field, so
		/// adding a handler to one does not add it to the other.
		/// </summary>
		public event SBSftpCommon.TSBSftpDataEvent OnExtendedReply {
			add {
				FOnExtendedReply = System.Delegate.Combine(FOnExtendedReply, value) as SBSftpCommon.TSBSftpDataEvent;
			}
			remove {
				FOnExtendedReply = System.Delegate.Remove(FOnExtendedReply, value) as SBSftpCommon.TSBSftpDataEvent;
			}
		}
		public event SBSftpCommon.TSBSftpVersionSelectEvent OnVersionSelect {
			add {
				FOnVersionSelect = System.Delegate.Combine(FOnVersionSelect, value) as SBSftpCommon.TSBSftpVersionSelectEvent;
			}
			remove {
				FOnVersionSelect = System.Delegate.Remove(FOnVersionSelect, value) as SBSftpCommon.TSBSftpVersionSelectEvent;
			}
		}
		public event SBSftpCommon.TSBSftpFileHashEvent OnFileHash {
			add {
				FOnFileHash = System.Delegate.Combine(FOnFileHash, value) as SBSftpCommon.TSBSftpFileHashEvent;
			}
			remove {
				FOnFileHash = System.Delegate.Remove(FOnFileHash, value) as SBSftpCommon.TSBSftpFileHashEvent;
			}
		}
		public event SBSftpCommon.TSBSftpAvailableSpaceEvent OnAvailableSpace {
			add {
				FOnAvailableSpace = System.Delegate.Combine(FOnAvailableSpace, value) as SBSftpCommon.TSBSftpAvailableSpaceEvent;
			}
			remove {
				FOnAvailableSpace = System.Delegate.Remove(FOnAvailableSpace, value) as SBSftpCommon.TSBSftpAvailableSpaceEvent;
			}
		}
		public event SBSftpCommon.TSBSftpNameEvent OnName {
			add {
				FOnName = System.Delegate.Combine(FOnName, value) as SBSftpCommon.TSBSftpNameEvent;
			}
			remove {
				FOnName = System.Delegate.Remove(FOnName, value) as SBSftpCommon.TSBSftpNameEvent;
			}
		}
		public event SBSftpCommon.TSBSftpTransferCompletedEvent OnTransferCompleted {
			add {
				FOnTransferCompleted = System.Delegate.Combine(FOnTransferCompleted, value) as SBSftpCommon.TSBSftpTransferCompletedEvent;
			}
			remove {
				FOnTransferCompleted = System.Delegate.Remove(FOnTransferCompleted, value) as SBSftpCommon.TSBSftpTransferCompletedEvent;
			}
		}
		public event SBTypes.TSBProgressEvent OnProgress {
			add {
				FOnProgress = System.Delegate.Combine(FOnProgress, value) as SBTypes.TSBProgressEvent;
			}
			remove {
				FOnProgress = System.Delegate.Remove(FOnProgress, value) as SBTypes.TSBProgressEvent;
			}
		}
		public event SBSftpCommon.TSBSftpStatvfsEvent OnStatVFS {
			add {
				FOnStatVFS = System.Delegate.Combine(FOnStatVFS, value) as SBSftpCommon.TSBSftpStatvfsEvent;
			}
			remove {
				FOnStatVFS = System.Delegate.Remove(FOnStatVFS, value) as SBSftpCommon.TSBSftpStatvfsEvent;
			}
		}
		public void TerminateOnUnsupportedVersion()
		{
			TElSftpClient client = this;
			// Logging happens only when a global dumper exists and its level is not zero. The
			// message is written at debug detail.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseVersion", "The version offered by the server is disabled or we do not support it. Terminating SFTP talk.");
			}
			// The error and the close notification are raised while FTunnelConnection is still
			// open, since the tunnel connection is closed only after them.
			client.DoError(100, "Unsupported Protocol Version");
			client.DoCloseConnection();
			// The tunnel connection is closed last, after the error and close events have run.
			FTunnelConnection.Close(false);
		}
	}
}
