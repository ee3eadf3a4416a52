/*
 * Stores an IMAP client's capability data. a(client) resets the fields, joins the client's
 * capability strings with single spaces, and copies its IdleSupported and LoginDisabled flags. The
 * properties are read-only, so the values change only through a(client), c() or j(source), which
 * copies another sbx200cj.
 */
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
	public class sbx200cj : sbx200hl
	{
		protected internal string btv;
		protected internal bool b;
		protected internal bool btw;
		
		protected internal void c()
		{
			btv = sbx200jo.i();
			b = false;
			btw = false;
		}
		
		/// <summary>
		/// A null client leaves the reset defaults in place. The first capability is taken as is
		/// and each later one is appended after a space, so IMAP4rev1 followed by IDLE gives
		/// "IMAP4rev1 IDLE".
		/// </summary>
		protected internal void a(SBIMAPClient.TElIMAPClient client)
		{
			c();
			if (client == null)
			{
				return;
			}
			int count = client.Capabilities.Count;
			for (int index = 0; index < count; index++)
			{
				string capability = client.Capabilities[index];
				if (sbx200jo.y(btv))
				{
					btv = capability;
				}
				else
				{
					btv = btv + " " + capability;
				}
			}
			b = client.IdleSupported;
			btw = client.LoginDisabled;
		}

		public sbx200cj()
		{
			c();
		}
		
		public override void cj()
		{
			base.cj();
		}

		public override void j(sbx200hl source)
		{
			if (source == null)
			{
				c();
				return;
			}
			if (!((object) source is sbx200cj))
			{
				sbx200jo.c();
			}
			base.j(source);
			btv = ((object) source as sbx200cj).btv;
			b = ((object) source as sbx200cj).b;
			btw = ((object) source as sbx200cj).btw;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new sbx200cj();
			return result;
		}

		public string e()
		{
			string result = btv;
			return result;
		}
		
		public bool f()
		{
			bool result = b;
			return result;
		}
		
		public bool g()
		{
			bool result = btw;
			return result;
		}

        public string Capabilities
        {
            get
            {
                return e();
            }
        }

        public bool IdleSupported
        {
            get
            {
                return f();
            }
        }

        public bool LoginDisabled
        {
            get
            {
                return g();
            }
        }
    }
}

#pragma warning restore 1591
