/*
 * Typed list of sbx200id items over sbx200jp: a() and b() hand the base a new list of this type
 * and a new element, and the read-only Attachments indexer returns stored items as sbx200id.
 */
using System.Collections;
using System.Collections.Generic;

namespace SecureBlackbox
{
	public class sbx200cr : sbx200jp, IList
	{
		protected internal sbx200id a(int index)
		{
			sbx200cr list = this;
			// The cast throws if an item of another type was stored.
			sbx200id item = (sbx200id)(list.j(index));
			return item;
		}
		public override sbx200jp a()
		{
			sbx200jp result = new sbx200cr();
			return (sbx200jp)result;
		}
		public override sbx200hl b()
		{
			sbx200hl result = new sbx200id();
			return (sbx200hl)result;
		}
		public sbx200cr()
			: base()
		{
		}
		public override void cj()
		{
			base.cj();
		}
		[System.Runtime.CompilerServices.IndexerName("Attachments")]
		public new sbx200id this[int index]
		{
			get
			{
				sbx200cr list = this;
				return list.a(index);
			}
		}
	}
}
