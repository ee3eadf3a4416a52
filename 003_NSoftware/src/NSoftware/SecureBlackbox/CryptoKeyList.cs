/*
 * A read-only typed view of CryptoKey objects on top of ObjectList: the factory overrides make the
 * base build CryptoKeyList and CryptoKey instances.
 */
using System.Runtime.CompilerServices;
using System.Collections;

using System.Collections.Generic;

using static nsoftware.SecureBlackbox.SBUtils;


#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS1587
#pragma warning disable CS1570
#pragma warning disable CS0067
#pragma warning disable CS0108
#pragma warning disable CS3016

namespace nsoftware.SecureBlackbox {
using nsoftware.obnovia20;
using nsoftware.obnovia20.Domain;
[ListType("CryptoKeyList", "CryptoKey")]
public class CryptoKeyList : ObjectList, IList
	{

		public override ObjectList CreateList() {
			ObjectList list = new CryptoKeyList();
			return list;
		}

		public override ListItemObject CreateItem() {
			ListItemObject item = new CryptoKey();
			return item;
		}

		public CryptoKey GetKey(int index) {
			CryptoKeyList list = this;
			// The explicit cast throws InvalidCastException for a stored object of another type
			// instead of returning null.
			CryptoKey key = (CryptoKey)list.GetObject(index);
			return key;
		}

		public CryptoKeyList()
			: base() {
		}

		public override void Reset() {
			base.Reset();
		}

		public override void Assign(ObjectList source)
		{
			// A null source also fails this is test.
			if (!(source is CryptoKeyList)) {
				Errors.RaiseInvalidListType();
			}
			base.Assign(source);
		}
		/// <summary>
		/// Other .NET languages see this read-only indexer as Keys.
		/// </summary>
		[IndexerName("Keys")]
		public CryptoKey this[int index] => this.GetKey(index);
	}
}
