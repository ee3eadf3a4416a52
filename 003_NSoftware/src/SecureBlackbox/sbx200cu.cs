/*
 * Holds an address, a display name and a group name. Constructors and setters store each one after
 * the same steps: trim, pass through sbx200me.c for the address or sbx200me.d for names, then trim
 * again. Only the Address setter then checks the result with sbx200jo.y and reports an error. c()
 * resets all three fields and backs the constructors, j(null) and cj().
 */
namespace SecureBlackbox
{
	public partial class sbx200cu : sbx200hl
	{
		protected internal string bxg;
		protected internal string bxh;
		protected internal string bxi;
		protected internal void c()
		{
			bxg = sbx200jo.i();
			bxh = sbx200jo.i();
			bxi = sbx200jo.i();
		}
		/// <summary>
		/// Unlike sbx200ct.j, this does not call base.j, so only the three strings are taken from
		/// source.
		/// </summary>
		public override void j(sbx200hl source)
		{
			sbx200cu entry = this;
			if ((source == null))
			{
				entry.c();
				return;
			}
			if (((object)source as sbx200cu == null))
			{
				sbx200jo.c();
			}
			entry.bxg = ((object)source as sbx200cu).bxg;
			entry.bxh = ((object)source as sbx200cu).bxh;
			entry.bxi = ((object)source as sbx200cu).bxi;
		}
		public override sbx200hl i()
		{
			sbx200hl result = new sbx200cu();
			return (sbx200hl)result;
		}
		public sbx200cu()
			: base()
		{
			sbx200cu entry = this;
			entry.c();
		}
		/// <summary>
		/// Normalises the address the same way as the Address setter, but without its sbx200jo.y
		/// check.
		/// </summary>
		public sbx200cu(string address)
			: base()
		{
			sbx200cu entry = this;
			entry.c();
			entry.bxg = SBStrUtils.__Global.StringTrim(sbx200me.c(SBStrUtils.__Global.StringTrim(address)));
		}
		public sbx200cu(string displayName, string address)
			: base()
		{
			sbx200cu entry = this;
			entry.c();
			entry.bxh = SBStrUtils.__Global.StringTrim(sbx200me.d(SBStrUtils.__Global.StringTrim(displayName)));
			entry.bxg = SBStrUtils.__Global.StringTrim(sbx200me.c(SBStrUtils.__Global.StringTrim(address)));
		}
		/// <summary>
		/// Clears the three strings before the base clears its own state.
		/// </summary>
		public override void cj()
		{
			sbx200cu entry = this;
			entry.c();
			base.cj();
		}
		/// <summary>
		/// True only when sbx200jo.y holds for both address and display name, the same test the
		/// Address setter treats as a missing address.
		/// </summary>
		public bool e()
		{
			bool result = sbx200jo.y(bxg) && sbx200jo.y(bxh);
			return result;
		}
		public string f()
		{
			string result = bxg;
			return result;
		}
		public string g()
		{
			string result = bxh;
			return result;
		}
		public string h()
		{
			string result = bxi;
			return result;
		}
		/// <summary>
		/// Normalises first and then checks; when the check hits, sbx200jo.b is called with code
		/// 1048577 before bxg is assigned.
		/// </summary>
		public void a(string address)
		{
			string normalized = SBStrUtils.__Global.StringTrim(sbx200me.c(SBStrUtils.__Global.StringTrim(address)));
			if (sbx200jo.y(normalized))
			{
				sbx200jo.b(1048577, "A mail address is required");
			}
			bxg = normalized;
		}
		public void b(string displayName)
		{
			bxh = SBStrUtils.__Global.StringTrim(sbx200me.d(SBStrUtils.__Global.StringTrim(displayName)));
		}
		/// <summary>
		/// Group names use the same sbx200me.d step as display names, and no check follows.
		/// </summary>
		public void c(string groupName)
		{
			bxi = SBStrUtils.__Global.StringTrim(sbx200me.d(SBStrUtils.__Global.StringTrim(groupName)));
		}
		public string Address
		{
			get
			{
				sbx200cu entry = this;
				return entry.f();
			}
			set
			{
				sbx200cu entry = this;
				entry.a(value);
			}
		}
		public string DisplayName
		{
			get
			{
				sbx200cu entry = this;
				return entry.g();
			}
			set
			{
				sbx200cu entry = this;
				entry.b(value);
			}
		}
		public string GroupName
		{
			get
			{
				sbx200cu entry = this;
				return entry.h();
			}
			set
			{
				sbx200cu entry = this;
				entry.c(value);
			}
		}
	}
}
