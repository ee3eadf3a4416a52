/*
 * Records an IMAP mailbox's state under a name. a(state) takes a full snapshot: it converts Flags
 * and PermanentFlags with sbx200me.a and inverts ReadWrite into the read-only flag. b(state)
 * refreshes only the counters, the UID values and the unseen count. The int setters and settable
 * properties update counters one at a time, while the flags and the read-only state have getters
 * only.
 */
using System;

using SBConstants;
using SBMail;
using SBMailMessage;
using SBMailReceiver;
using SBMailSender;
using SBMessageContent;
using SBStrUtils;
using SBUtils;
using static SBUtils.Unit;
using SecureBlackbox;
using SBUserStorage;

#pragma warning disable 1591

namespace SBSimpleMessageBlock
{
	public class sbx200cf : sbx200hl
	{
		protected internal int bso;
		protected internal string bsp;
		protected internal int bsq;
		protected internal int bsr;
		protected internal bool bss;
		protected internal int bst;
		protected internal int bsu;
		protected internal int bsv;
		protected internal int bsw;
		
		/// <summary>
		/// Zeroes every count and flag but leaves the name bsp, so a reset or a null copy source
		/// keeps the mailbox name.
		/// </summary>
		protected internal void c()
		{
			bso = 0;
			bsq = 0;
			bsr = 0;
			bss = false;
			bst = 0;
			bsu = 0;
			bsv = 0;
			bsw = 0;
		}

		/// <summary>
		/// A null state resets everything except the name. The unseen count bsw is not written here
		/// and keeps its previous value; b(state) is the path that sets it.
		/// </summary>
		protected internal void a(SBIMAPClient.TElIMAPMailBoxState state)
		{
			if (state == null)
			{
				c();
				return;
			}
			bso = sbx200me.a(state.Flags);
			bsq = state.NextUID;
			bsr = sbx200me.a(state.PermanentFlags);
			bss = !state.ReadWrite;
			bst = state.RecentMessages;
			bsu = state.TotalMessages;
			bsv = state.UIDValidity;
		}

		/// <summary>
		/// Partial refresh. A null state is ignored, and the flags, permanent flags, read-only
		/// state and name are left untouched.
		/// </summary>
		protected internal void b(SBIMAPClient.TElIMAPMailBoxState state)
		{
			if (state == null)
				return;
			bsq = state.NextUID;
			bst = state.RecentMessages;
			bsu = state.TotalMessages;
			bsv = state.UIDValidity;
			bsw = state.UnseenMessages;
		}

		protected internal void a(int value)
		{
			bsq = value;
		}

		protected internal void b(int value)
		{
			bst = value;
		}

		protected internal void c(int value)
		{
			bsu = value;
		}

		protected internal void d(int value)
		{
			bsv = value;
		}

		protected internal void e(int value)
		{
			bsw = value;
		}

		/// <summary>
		/// bsp is set before c() because c() does not initialise it; the name overload then
		/// overwrites it.
		/// </summary>
		public sbx200cf()
		{
			bsp = sbx200jo.i();
			c();
		}
		
		public sbx200cf(string name) : this()
		{
			bsp = name;
		}

		public override void cj()
		{
			base.cj();
		}

		/// <summary>
		/// A null source calls c(), which keeps this object's name. Otherwise all nine fields are
		/// copied, including the name.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (source == null)
			{
				c();
				return;
			}
			if (!((object)source is sbx200cf))
			{
				sbx200jo.c();
			}
			base.j(source);
			bso = ((object)source as sbx200cf).bso;
			bsp = ((object)source as sbx200cf).bsp;
			bsq = ((object)source as sbx200cf).bsq;
			bsr = ((object)source as sbx200cf).bsr;
			bss = ((object)source as sbx200cf).bss;
			bst = ((object)source as sbx200cf).bst;
			bsu = ((object)source as sbx200cf).bsu;
			bsv = ((object)source as sbx200cf).bsv;
			bsw = ((object)source as sbx200cf).bsw;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200cf();
			return result;
		}

		public int e()
		{
			int result = bso;
			return result;
		}

		public string f()
		{
			string result = bsp;
			return result;
		}

		public int g()
		{
			int result = bsq;
			return result;
		}

		public int h()
		{
			int result = bsr;
			return result;
		}

		public bool j()
		{
			bool result = bss;
			return result;
		}

		public int k()
		{
			int result = bst;
			return result;
		}

		public int m()
		{
			int result = bsu;
			return result;
		}

		public int n()
		{
			int result = bsv;
			return result;
		}

		public int o()
		{
			int result = bsw;
			return result;
		}

		public int MessageFlags
		{
			get
			{
				return e();
			}
		}

		public string Name
		{
			get
			{
				return f();
			}
			set
			{
				bsp = value;
			}
		}

		public int NextUID
		{
			get
			{
				return g();
			}
			set
			{
				a(value);
			}
		}

		public int PermanentFlags
		{
			get
			{
				return h();
			}
		}

		public bool ReadOnly
		{
			get
			{
				return j();
			}
		}

		public int RecentMessages
		{
			get
			{
				return k();
			}
			set
			{
				b(value);
			}
		}

		public int TotalMessages
		{
			get
			{
				return m();
			}
			set
			{
				c(value);
			}
		}

		public int UIDValidity
		{
			get
			{
				return n();
			}
			set
			{
				d(value);
			}
		}

		public int UnseenMessages
		{
			get
			{
				return o();
			}
			set
			{
				e(value);
			}
		}
	}
}

#pragma warning restore 1591
