/*
 * Typed list of sbx200h8 items. b() returns a new sbx200h8, a() returns a new empty sbx200cg, and
 * the read-only Mailboxes indexer fetches items through j(index). The indexer uses an as cast, so
 * any stored item that is not an sbx200h8 reads as null.
 */
using System.Collections;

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
	public class sbx200cg : sbx200jp, IList
	{
		protected internal sbx200h8 a(int index)
		{
			sbx200h8 result = j(index) as sbx200h8;
			return result;
		}
		
		public sbx200cg()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public override sbx200hl b()
		{
			sbx200hl result = new sbx200h8();
			return result;
		}

		public override sbx200jp a()
		{
			sbx200jp result = new sbx200cg();
			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Mailboxes")]
		public sbx200h8 this[int index]
		{
			get
			{
				return a(index);
			}
		}
	}
}

#pragma warning restore 1591
