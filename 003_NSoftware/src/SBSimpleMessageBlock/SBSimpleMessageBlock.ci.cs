/*
 * Typed list of sbx200ia items, built the same way as the mailbox list. b() returns a new
 * sbx200ia, and the read-only Messages indexer fetches through j(index) with an as cast, so an
 * item of another type reads as null.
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
	public class sbx200ci : sbx200jp, IList
	{
		protected internal sbx200ia a(int index)
		{
			sbx200ia result = j(index) as sbx200ia;
			return result;
		}
		
		public sbx200ci()
		{
		}

        #region Public members

        public override void cj()
		{
			base.cj();
		}

		public override sbx200hl b()
		{
			sbx200hl result = new sbx200ia();
			return result;
		}

		/// <summary>
		/// Returns a new sbx200ci, this message list type.
		/// </summary>
		public override sbx200jp a()
		{
			sbx200jp result = new sbx200ci();
			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Messages")]
		public sbx200ia this[int index]
		{
			get
			{
				return a(index);
			}
		}

		#endregion
	}
}

#pragma warning restore 1591
