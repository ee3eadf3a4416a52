/*
 * List over sbx200jp whose items are sbx200cu: b() supplies the blank element, a() a new empty
 * list of this type, and the Addresses indexer reads items back typed.
 */
using System.Collections;
using System.Collections.Generic;

namespace SecureBlackbox
{
	public partial class sbx200cs : sbx200jp, IList
	{
		protected internal sbx200cu a(int index)
		{
			sbx200cs list = this;
			// The cast throws if an item of another type was stored.
			sbx200cu item = (sbx200cu)(list.j(index));
			return item;
		}
		public override sbx200jp a()
		{
			sbx200jp result = new sbx200cs();
			return (sbx200jp)result;
		}
		public override sbx200hl b()
		{
			sbx200hl result = new sbx200cu();
			return (sbx200hl)result;
		}
		public sbx200cs()
			: base()
		{
		}
		public override void cj()
		{
			base.cj();
		}
		[System.Runtime.CompilerServices.IndexerName("Addresses")]
		public new sbx200cu this[int index]
		{
			get
			{
				sbx200cs list = this;
				return list.a(index);
			}
		}
	}
}
