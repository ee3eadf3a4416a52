// The MailAddress wrapper's core is the glue's mail address (the one the mail writer core and the simple message block
// hand out): one class under both names.
global using MailAddressCore = global::SecureBlackbox.sbx200cu;

namespace SecureBlackbox
{
	/// <summary>The MailAddress wrapper's names of the glue address's accessors and copy.</summary>
	public partial class sbx200cu
	{
		public string GetAddress()
		{
			return f();
		}

		public void SetAddress(string value)
		{
			a(value);
		}

		public string GetDisplayName()
		{
			return g();
		}

		public void SetDisplayName(string value)
		{
			b(value);
		}

		public string GetGroupName()
		{
			return h();
		}

		public void SetGroupName(string value)
		{
			c(value);
		}

		/// <summary>An independent copy (the wrapper's Clone).</summary>
		public object Duplicate()
		{
			return ex();
		}
	}
}
