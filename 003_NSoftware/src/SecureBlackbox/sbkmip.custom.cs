/*
 * A typed list of KMIPObject items: it overrides factory methods to create new lists and items,
 * casts stored entries back to KMIPObject on read, and finds an item's position by its unique
 * identifier.
 */
using KMIPObject = SBUserStorage.sbx200ic;
namespace SecureBlackbox
{
	[sbx200jf("KMIPObjectList", "KMIPObject")]
	public class KMIPObjectList : sbx200jp, System.Collections.IList 
	{
		/// <summary>
		/// Returns item with the specified index reference. You can obtain this value by using 
		/// <see cref="KMIPObjectList.Lookup">Lookup</see> method.
		/// <seealso cref="KMIPObjectList.Lookup">Lookup</seealso>
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public KMIPObject this[int i]
		{
		    get
		    {
		        return this.get(i);
		    }
		}

		public override sbx200jp a()
		{
			return new KMIPObjectList();
		}

		public override sbx200hl b()
		{
			return new KMIPObject();
		}

        public KMIPObject get(int A_0)
        {
            // An explicit cast, so an entry that is not a KMIPObject throws InvalidCastException.
            var val = (KMIPObject) this.j(A_0);
            return val;
        }
        public KMIPObjectList ()
        {
        }

        public override void cj()
        {
    		base.cj();
        }

        public override void c(sbx200jp src)
        {
    		if (!(src is KMIPObjectList))
    			sbx200jo.c();
    		base.c(src);
        }

        public int Lookup(string UID)
        {
    		var index = -1;
    		var count = this.Count;
    		int i;
    		var __cnt0 = count - 1;
    		// The bound is count - 1, so an empty list skips the loop and returns -1.
    		for ( i=0; i<=__cnt0; i++ )
    		{
    			// The first match wins. With a duplicate identifier, the lower index is returned.
    			if (SBStrUtils.__Global.StringEquals(this.get(i).UniqueIdentifier, UID, true))
    			{
    				index = i;
    				break;
    			}
    		}
    		return index;
        }
	}
}
