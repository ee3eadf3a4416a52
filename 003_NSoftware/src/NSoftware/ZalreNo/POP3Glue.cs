// The POP3 side of the glue. The message info object the POP3 core (nsoftware.SecureBlackbox.POP3.sbx200ev) fills from
// the server's LIST/UIDL answers (sbx200ij) is the readable glue object MessageInfo of SBOpenPGPImpl.cs (index, size,
// UID); the typed list of server infos (sbx200ik) the POP3ServerInfoList wrapper stands on is its ExItemList (items
// sbx200ex, the POP3 core file's server info). Below: the names the POP3 wrappers give these objects.
global using sbx200ij = global::nsoftware.SecureBlackbox.MessageInfo;
global using sbx200ik = global::nsoftware.SecureBlackbox.ExItemList;
global using POP3MessageInfoImpl = global::nsoftware.SecureBlackbox.MessageInfo;
global using POP3MessageInfoCore = global::nsoftware.SecureBlackbox.MessageInfo;
global using POP3MessageInfoCoreList = global::nsoftware.SecureBlackbox.POP3.sbx200ew;
global using POP3ServerInfoImpl = global::nsoftware.SecureBlackbox.POP3.sbx200ex;
global using sbx200ex = global::nsoftware.SecureBlackbox.POP3.sbx200ex;
global using sbx200ew = global::nsoftware.SecureBlackbox.POP3.sbx200ew;
global using sbx200ev = global::nsoftware.SecureBlackbox.POP3.sbx200ev;
// The wrapper lists copy their items into a plain list of item wrappers (as other list wrappers do into ObjectList).
global using ObjectHolderList = global::nsoftware.SecureBlackbox.ObjectList;

using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The copy name the POP3 message info wrapper calls on its glue object.</summary>
	internal static class POP3ItemCoreNames
	{
		// POP3 message info (MessageInfo: GetSize/GetUID are its own)
		public static sbx200hl CloneObject(this MessageInfo o) { return o.ex(); }
	}
}

namespace nsoftware.ZalreNo
{
	/// <summary>The GetXxx and copy names the POP3 server info wrapper (namespace nsoftware.ZalreNo) calls on sbx200ex.</summary>
	internal static class POP3ServerInfoCoreNames
	{
		public static bool GetApopSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.ApopSupported; }
		public static bool GetAvailable(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.Available; }
		public static int GetExpirationPeriod(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.ExpirationPeriod; }
		public static bool GetExpireSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.ExpireSupported; }
		public static bool GetImplementationSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.ImplementationSupported; }
		public static int GetLoginDelay(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.LoginDelay; }
		public static bool GetLoginDelaySupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.LoginDelaySupported; }
		public static bool GetRespCodesSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.RespCodesSupported; }
		public static bool GetSaslSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.SaslSupported; }
		public static string GetServerDetails(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.p(); }
		public static bool GetTopSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.TopSupported; }
		public static bool GetUidlSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.UidlSupported; }
		public static bool GetUserSupported(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.UserSupported; }
		public static sbx200hl CloneImpl(this global::nsoftware.SecureBlackbox.POP3.sbx200ex o) { return o.ex(); }
	}
}
