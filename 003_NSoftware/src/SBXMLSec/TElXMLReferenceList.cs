using System;
using System.Collections;

using SBSHA1;
using SBSHA2;
using SBXMLDefs;
using SBXMLSec;
using SBProviderInterface;
using SBXMLEnc;
using SBHMAC;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBXMLCore;
using SBConstants;


namespace SBXMLSec
{
    /// <summary>
    /// Represents the XML Electronic Signature ReferenceList element.
    /// </summary>
    public class TElXMLReferenceList : TSBDisposableBase
    {
        protected SBLists.ArrayList FRefs;

        protected int GetCount()
        {
            int Result = FRefs.Count;
			return Result;
        }

        protected TElXMLReference GetReference(int Index)
        {
            if ((Index < 0) || (Index > this.Count - 1))
				throw new EElXMLError((int) 724995, @"Index out of bounds ({0}).", Index);

			return FRefs[Index] as TElXMLReference;
        }

        /// <summary>
        /// Creates an empty instance of RefList.
        /// </summary>
        public TElXMLReferenceList()
        {
            FRefs = new SBLists.ArrayList();
        }

        /// <summary>
        /// Clear frees every reference before the list itself is released, because the list owns
        /// its items.
        /// </summary>
        public override void Destroy()
        {
            Clear();
            // The typed field goes through a local because FreeAndNil takes an object by ref;
            // afterwards FRefs is null.
            object RefsObj = FRefs;
            SBUtils.__Global.FreeAndNil(ref RefsObj);
            FRefs = (SBLists.ArrayList) RefsObj;
			base.Destroy(); 
        }

        /// <summary>
        /// Adds a new empty TElXMLReference to the list.
        /// </summary>
        /// <returns>The index of an added reference.</returns>
        public int Add()
        {
            // The list owns the new reference and frees it on Delete, Clear or Destroy.
            int Result = FRefs . Add (new TElXMLReference());
			return Result;
        }

        /// <summary>
        /// Adds the specified TElXMLReference to the list.
        /// </summary>
        /// <param name="AReference">The reference to be added.</param>
        /// <returns>The index of an added reference.</returns>
        public int Add(TElXMLReference AReference)
        {
			// A null reference is ignored and -1 is returned.
			if (AReference != null)
				return FRefs . Add (AReference);
			
			return -1;
        }

        /// <summary>
        /// Inserts the specified TElXMLReference to the list.
        /// </summary>
        public void Insert(int Index, TElXMLReference AReference)
        {
    		// A null reference is ignored silently. Index is not range-checked here.
    		if (AReference != null)
            	FRefs.Insert(Index, AReference);
        }

        /// <summary>
        /// Deletes the reference with the specified index from the list.
        /// </summary>
        /// <param name="Index">The index of the reference to be deleted.</param>
        public void Delete(int Index)
        {
            // Valid indexes are 0 to Count - 1, so an empty list rejects every index.
            if ((Index < 0) || (Index > this.Count - 1))
				throw new EElXMLError((int) 724995, @"Index out of bounds ({0}).", Index);
			
			((TElXMLReference) FRefs[Index]).Free();
            // The reference has already been freed, so callers must not keep using it.
            FRefs.RemoveAt(Index);
        }

        /// <summary>
        /// Clears the data structure.
        /// </summary>
        public virtual void Clear()
        {
            for (int i = 0; i <= FRefs.Count - 1; i++)
            {
                ((TElXMLReference) FRefs[i]).Free();
                // The slot is nulled so the freed reference is not reachable before the list is
                // cleared.
                FRefs[i] = null;
            }

            FRefs.Clear();
        }

        /// <summary>
        /// Returns an index of the specified reference.
        /// </summary>
        /// <param name="AReference">The reference to be searched for.</param>
        public int IndexOf(TElXMLReference AReference)
        {
            // The reference is matched against the list contents and -1 is returned when it is not
            // found.
            int Result = FRefs.IndexOf(AReference);
			return Result;
        }

        /// <summary>
        /// Returns the number of references in the list.
        /// </summary>
        public int Count
        {
            get { return GetCount(); }
        }

        /// <summary>
        /// Returns the reference corresponding to the specified index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Reference")]
        public TElXMLReference this[int Index]
        {
            get { return GetReference(Index); }
        }

        /// <summary>
        /// The default indexed property as a method.
        /// </summary>
        public TElXMLReference get_ReferenceDefault(int Index)
        {
            return GetReference(Index);
        }

    }
}
