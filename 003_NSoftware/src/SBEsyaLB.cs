/*
 * Declares groups of integer constants for SSH error codes, DNS modes, key formats and types,
 * action types and close reasons, plus two classes with behaviour. SSHTerminalSettings reads and
 * writes terminal size, terminal type, environment text and the terminal-request flag through an
 * SSH client passed to its constructor and that client's terminal info. When either object is
 * null, its getters return 0, an empty string or false, and its setters do nothing. ListenThread
 * runs its owner's j method on a thread and can be created through its nested MetaClass singleton.
 */
using System;

using SBXMLCore;




// === file: SSHErrorGeneralFailure.cs ===
public class SSHErrorGeneralFailure
{
	public const int SB_SSH_ERROR_GENERAL_FAILURE = 2400;
}


// === file: SSHIOLoop.cs ===
public class SSHIOLoop
{
	public const int SB_SSH_IO_LOOP = 425721856;
}


// === file: DNSMode.cs ===
[sbx200jk("DNSModeEnum")]
public class DNSMode
{
	/// <summary>
	/// The four DNS mode values are distinct selectors numbered 0 to 3.
	/// </summary>
	public const int DnsModeAuto = 0;
	public const int DnsModePlatform = 1;
	public const int DnsModeOwn = 2;
	public const int DnsModeOwnSecure = 3;
}


// === file: SSHTerminalSettings.cs ===
public partial class SSHTerminalSettings : sbx200s, sbx200vh
{
	protected SBSimpleSSH.TElSimpleSSHClient FClient;
	/// <summary>
	/// The terminal info is taken from the client once, at construction, and every later setter
	/// writes to that same object.
	/// </summary>
	protected SBSSHTerm.TElTerminalInfo FTerminalInfo;
	/// <summary>
	/// User data starts as an empty array rather than null.
	/// </summary>
	protected byte[] FUserData;
	public SSHTerminalSettings(SBSimpleSSH.TElSimpleSSHClient AClient)
	{
		FUserData = new byte[0];
		FClient = AClient;
		// A null client is accepted, in which case the terminal info is also left null.
		if (FClient != null)
			FTerminalInfo = FClient.TerminalInfo;
		else
			FTerminalInfo = null;
	}
	/// <summary>
	/// Dropping both references before base cleanup means any accessor called afterwards returns
	/// its default or does nothing.
	/// </summary>
	public override void cj()
	{
		FClient = null;
		FTerminalInfo = null;
		base.cj();
	}
	
	/// <summary>
	/// Example: with no terminal info, GetCols returns 0 and a following SetCols(80) changes
	/// nothing.
	/// </summary>
	public int GetCols()
	{
		int Result;
		if (FTerminalInfo != null)
			Result = FTerminalInfo.Cols;
		else
			Result = 0;
		return Result;
	}
	public void SetCols(int Value)
	{
		if (FTerminalInfo != null)
			FTerminalInfo.Cols = Value;
	}
	public int GetRows()
	{
		int Result;
		if (FTerminalInfo != null)
			Result = FTerminalInfo.Rows;
		else
			Result = 0;
		return Result;
	}
	public void SetRows(int Value)
	{
		if (FTerminalInfo != null)
			FTerminalInfo.Rows = Value;
	}
	public int GetPixWidth()
	{
		int Result;
		if (FTerminalInfo != null)
			Result = FTerminalInfo.Width;
		else
			Result = 0;
		return Result;
	}
	public void SetPixWidth(int Value)
	{
		if (FTerminalInfo != null)
			FTerminalInfo.Width = Value;
	}
	public int GetPixHeight()
	{
		int Result;
		if (FTerminalInfo != null)
			Result = FTerminalInfo.Height;
		else
			Result = 0;
		return Result;
	}
	public void SetPixHeight(int Value)
	{
		if (FTerminalInfo != null)
			FTerminalInfo.Height = Value;
	}
	/// <summary>
	/// Environment text depends only on FClient, not on the terminal info, so it stays usable
	/// whenever a client was supplied.
	/// </summary>
	public string GetEnvironment()
	{
		string Result;
		if (FClient != null)
			Result = FClient.Environment.Text;
		else
			Result = "";
		return Result;
	}
	public void SetEnvironment(string Value)
	{
		if (FClient != null)
			FClient.Environment.Text = Value;
	}
	public string GetModes()
	{
		string Result = default(string);
		return Result;
	}
	public void SetModes(string Value)
	{
	}
	public string GetName()
	{
		string Result;
		if (FTerminalInfo != null)
			Result = FTerminalInfo.TerminalType;
		else
			Result = "";
		return Result;
	}
	public void SetName(string Value)
	{
		if (FTerminalInfo != null)
			FTerminalInfo.TerminalType = Value;
	}
	/// <summary>
	/// Reads the request flag straight from the client, so it falls back to false only when no
	/// client was given.
	/// </summary>
	public bool GetRequested()
	{
		bool Result;
		if (FClient != null)
			Result = FClient.RequestTerminal;
		else
			Result = false;
		return Result;
	}
	public void SetRequested(bool Value)
	{
		if (FClient != null)
			FClient.RequestTerminal = Value;
	}
	/// <summary>
	/// Returns the stored array itself rather than a copy, so a caller that writes into it changes
	/// the stored user data.
	/// </summary>
	public byte[] GetUserData()
	{
		byte[] Result = FUserData;
		return Result;
	}
	public void SetUserData(byte[] Value)
	{
		FUserData = sbx200jo.a(Value);
	}
}


// === file: ListenThread.cs ===
public class ListenThread : SBThreading.TElThread
{
	protected sbx200gm FOwner;
	/// <summary>
	/// Gives ListenThread a type descriptor: ActualType reports ListenThread, and Init builds a new
	/// thread for a given owner.
	/// </summary>
	public class MetaClass : SBThreading.TElThread.MetaClass
	{
		public static readonly MetaClass Instance;
		protected MetaClass()
		{
		}
		static MetaClass()
		{
			// A single descriptor is created in the static constructor and shared by all
			// ListenThread instances.
			Instance = new MetaClass();
		}
		public override System.Type ActualType()
		{
			return typeof(ListenThread);
		}
		public object Init(sbx200gm AOwner)
		{
			return new ListenThread(AOwner);
		}
	}
	protected override void Execute()
	{
		try
		{
			// The thread's whole work is this one call on the owner, so the owner must be set
			// before the thread runs.
			FOwner.j();
		}
		catch (Exception)
		{
		}
	}
	public ListenThread(sbx200gm AOwner) : base(true)
	{
		FOwner = AOwner;
	}
	/// <summary>
	/// Returns the shared singleton, so every ListenThread reports the same MetaClass object.
	/// </summary>
	public override SBThreading.TElThread.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}
}


// === file: ExtendedErrorCodes.cs ===
public class ExtendedErrorCodes
{
	public const int ErrorCode1 = 34603009;
	public const int ErrorCode2 = 34603010;
	public const int ErrorCode3 = 34603011;
}


// === file: SSHKeyFormat.cs ===
[sbx200jk("SSHKeyFormat")]
public class SSHKeyFormat
{
	/// <summary>
	/// Unknown is -1, so it sits outside the 0 to 9 range of the defined formats; 3 to 8 are held
	/// as reserved slots.
	/// </summary>
	public const int SB_SSH_KEY_FORMAT_UNKNOWN = -1;
	public const int SB_SSH_KEY_FORMAT_PEM = 0;
	public const int SB_SSH_KEY_FORMAT_DER = 1;
	public const int SB_SSH_KEY_FORMAT_SB_PRIVATE_KEY_BLOB = 2;
	public const int SB_SSH_KEY_FORMAT_RESERVED1 = 3;
	public const int SB_SSH_KEY_FORMAT_RESERVED2 = 4;
	public const int SB_SSH_KEY_FORMAT_RESERVED3 = 5;
	public const int SB_SSH_KEY_FORMAT_RESERVED4 = 6;
	public const int SB_SSH_KEY_FORMAT_RESERVED5 = 7;
	public const int SB_SSH_KEY_FORMAT_RESERVED6 = 8;
	public const int SB_SSH_KEY_FORMAT_SBB_PRIVATE_KEY_BLOB = 9;
}


// === file: SSHKeyType.cs ===
[sbx200jk("SSHKeyType")]
public class SSHKeyType
{
	public const int SB_SSH_KEY_TYPE_RSA = 0;
	public const int SB_SSH_KEY_TYPE_DSA = 1;
}


// === file: ActionType.cs ===
[sbx200jk("ActionType")]
public class ActionType
{
	public const int ActionType1 = 1;
	public const int ActionType2 = 2;
	public const int ActionType3 = 3;
}


// === file: SSHCloseReason.cs ===
[sbx200jk("SSHCloseReason")]
public class SSHCloseReason
{
	public const int SB_SSH_CLOSE_NORMAL_SHUTDOWN = 0;
	public const int SB_SSH_CLOSE_REMOTE_ABORT = 1;
}


// === file: SSHErrorInvalidPublicKeyFile.cs ===
public class SSHErrorInvalidPublicKeyFile
{
	public const int SB_SSH_ERROR_INVALID_PUBLIC_KEY_FILE = 2352;
}


// === file: SSHErrorUnknownProtocolVersion.cs ===
public class SSHErrorUnknownProtocolVersion
{
	public const int SB_SSH_ERROR_UNKNOWN_PROTOCOL_VERSION = 2368;
}


// === file: SSHErrorUnknownPublicKeyAlgorithm.cs ===
public class SSHErrorUnknownPublicKeyAlgorithm
{
	public const int SB_SSH_ERROR_UNKNOWN_PUBLIC_KEY_ALGORITHM = 2384;
}
