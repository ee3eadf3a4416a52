/*
 * Describes one SFTP server handle: whether it is allocated, its name, a file-information object,
 * flags for directory and end of file, and an arbitrary data object. The handle creates its own
 * TElSftpFileInfo and frees it in Destroy.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using System.IO;
using SBBaseClasses;
using SBSftpCommon;
using SBSSHConstants;
using SBSSHTypes;
using SBSftpFileSecurityTypes;
using SBSftpLongnameFormat;
using SBSftpReceiveIOHandler;
using SBSftpSendIOHandler;
using SBSftpTransferLimits;
using SBSftpVersionAdaptor;
using SBSftpServer;
using SBUtils;
using SBStrUtils;
using SBVariantMap;
using SBVariantUtil;
using SBVariantMapInternals;
using SBVariantUtils2;
using SBVariantUtils;

namespace SBSftpServer
{
	public class TSBSftpHandle : TSBDisposableBase
	{
		protected internal bool FAllocated;
		protected internal string FName;
		protected internal TElSftpFileInfo FInfo;
		protected internal bool FInfoUsed;
		protected internal bool FEof;
		/// <summary>
		/// Destroy does not free this object; it is left to whatever code stored it.
		/// </summary>
		protected internal Object FData;
		protected internal bool FDirectory;
		
		public TSBSftpHandle()
			: base()
		{
			FAllocated = false;
			FInfoUsed = false;
			FInfo = new TElSftpFileInfo();
			FEof = false;
			FDirectory = false;
		}
		
		public override void Destroy()
		{
			object info = FInfo;
			SBUtils.__Global.FreeAndNil(ref info);
			FInfo = (TElSftpFileInfo)info;
			base.Destroy();
		}

		public bool Allocated
		{
			get { return FAllocated; }
			set { FAllocated = value; }
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public TElSftpFileInfo Info
		{
			get { return FInfo; }
			// Destroy frees whatever object Info holds at that moment. An object assigned here
			// therefore becomes the handle's to free, and this setter does not free the one it
			// replaces.
			set { FInfo = value; }
		}

		public bool InfoUsed
		{
			get { return FInfoUsed; }
			set { FInfoUsed = value; }
		}

		public bool Eof
		{
			get { return FEof; }
			set { FEof = value; }
		}

		public Object Data
		{
			get { return FData; }
			set { FData = value; }
		}

		public bool Directory
		{
			get { return FDirectory; }
			set { FDirectory = value; }
		}
	}
}
