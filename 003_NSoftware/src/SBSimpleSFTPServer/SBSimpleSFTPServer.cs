/*
 * Defines shared message strings and two disposable holders: a listing cursor pairing an entry
 * information list with a current index, and a record bundling a handle, an action code, modes,
 * user data and a path. Neither class does work beyond storing values, except that the cursor
 * releases its list when destroyed.
 */
using System;

using SBUtils;
using SBCustomFSAdapter; 
using SBBaseClasses;
using System.IO;
using System.Security.Cryptography;

namespace SBSimpleSFTPServer
{
	public class __Global
	{
		public const string DefaultRemainingAuthTypes = "default";
		public const string SFileNotFound = "File not found";
		public const string SPermissionDenied = "Permission denied";
		public const string SOperationFailed = "Operation failed";
		public const string SFileWriteOpFailed = "Write operation failed";
		public const string SFileReadOpFailed = "Read operation failed";
	}
	/// <summary>
	/// Inherits every constant of __Global, so each string is reachable through either class name.
	/// </summary>
	public class Unit : __Global
	{}
	public class TElSimpleSSHsftpSearchRec : TSBDisposableBase
	{
		protected internal int FCurrent;

		protected internal TElVFSEntryInformationList FInfoList;

		public int Current
		{
			get
			{
				return FCurrent;
			}
			set
			{
				FCurrent = value;
			}
		}

		public TElVFSEntryInformationList InfoList
		{
			get
			{
				return FInfoList;
			}
			set
			{
				FInfoList = value;
			}
		}

		public override void Destroy()
		{
			// FreeAndNil takes its argument by ref as object, so the list goes through an object
			// local and the result is cast back into the field, before the base cleanup runs.
			object o = FInfoList; SBUtils.__Global.FreeAndNil(ref o); FInfoList = (TElVFSEntryInformationList)o;
			base.Destroy();
		}
	}
	public class TElSFTPOperationState : TSBDisposableBase
	{
		protected internal string FHandle;
		protected internal int FAction;
		protected internal int FModes;
		protected internal object FUserData;

		protected internal string FPath;

		/// <summary>
		/// Action starts at 1 and Modes at 0, handle and path start empty rather than null, and
		/// UserData stays null until set.
		/// </summary>
		public TElSFTPOperationState()
		{
			FHandle = "";
			FAction = 1;
			FModes = 0;
			FUserData = null;
			FPath = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public string Handle
		{
			get
			{
				return FHandle;
			}
			set
			{
				FHandle = value;
			}
		}

		public int Action
		{
			get
			{
				return FAction;
			}
			set
			{
				FAction = value;
			}
		}

		public int Modes
		{
			get
			{
				return FModes;
			}
			set
			{
				FModes = value;
			}
		}

		public object UserData
		{
			get
			{
				return FUserData;
			}
			set
			{
				FUserData = value;
			}
		}

		public string Path
		{
			get
			{
				return FPath;
			}
			set
			{
				FPath = value;
			}
		}
	}
}
