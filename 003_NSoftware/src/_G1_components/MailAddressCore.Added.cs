using System;
using SBMIME;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The core of the MailAddress wrapper: an e-mail address with its display name (the MIME layer's
	/// TElMailAddress: Address and Alias) and the name of the address group it is listed under (RFC 5322 group
	/// syntax, "Group: a@b, c@d;"; empty when the address stands alone).
	/// </summary>
	public class MailAddressCore : IDisposable
	{
		TElMailAddress address;
		string groupName = "";

		public MailAddressCore(string address) : this("", address)
		{
		}

		public MailAddressCore(string displayName, string address)
		{
			this.address = new TElMailAddress(displayName ?? "", address ?? "");
		}

		MailAddressCore(TElMailAddress address, string groupName)
		{
			this.address = address;
			this.groupName = groupName;
		}

		public string GetAddress()
		{
			return address.Address;
		}

		public void SetAddress(string value)
		{
			address.Address = value ?? "";
		}

		public string GetDisplayName()
		{
			return address.Alias;
		}

		public void SetDisplayName(string value)
		{
			address.Alias = value ?? "";
		}

		public string GetGroupName()
		{
			return groupName;
		}

		public void SetGroupName(string value)
		{
			groupName = value ?? "";
		}

		/// <summary>An independent copy (the wrapper's Clone).</summary>
		public object Duplicate()
		{
			return new MailAddressCore(address.Clone(), groupName);
		}

		public void Dispose()
		{
			if (address != null)
			{
				address.Dispose();
				address = null;
			}
		}
	}
}
