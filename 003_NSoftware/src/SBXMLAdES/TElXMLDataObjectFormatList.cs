/*
 * Keeps TElXMLDataObjectFormat items in an ArrayList that owns them. Delete, Clear and Destroy
 * call Free on the stored objects. Assign empties this list first and then adds a clone of each
 * source item, so the two lists never share objects. Index reads and deletes throw EElXMLAdESError
 * 724995 outside 0..Count-1.
 */
using System;
using System.Collections;

using SBSimpleSerial;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBlowfish;
using SBTwofish;
using SBCustomCertStorage;
using SBRDN;
using SBEncryptedPK;
using SBPKCS12;
using SBPublicKeyCert;
using SBAES;
using SBHMAC;
using SBRSA;
using SBUtils;
using SBConstants;
using SBRijndael;
using SBPGPKeys;
using SBPGPKR;
using SBPGPKeyHkp;

using SBMD;

using SBSHA;
using SBPK11897;
using SBDSA;
using SBPGPKeyB64;

using SBNameSpaceManager;

using SBRandomBase;

using SBCRC;

using SBECC;

using SBSSLCommon;

using SBASN1Template;

using SBDHKR;

using SBALKHelpers;

using SBDSACommon;

using SBXMLAHelpers;

using SBTimestampAPI;

using SBXMLBase;

using SBXMLUtils;

using SBXMLDefs;

using SBXMLEnc;

using SBXMLCore;
using SBLists;

namespace SBXMLAdES
{
	/// <summary>
	/// A typesafe list on DataObjectFormat items.
	/// </summary>
	public class TElXMLDataObjectFormatList : SBBaseClasses.TSBDisposableBase
	{

		/// <summary>
		/// Every non-null entry is owned by this list and freed when it is removed.
		/// </summary>
		protected SBLists.ArrayList FDataObjectFormats;

		protected int GetCount()
		{
			int a = FDataObjectFormats.Count;
			return a;
		}

		protected TElXMLDataObjectFormat GetDataObjectFormat(int Index)
		{
			TElXMLDataObjectFormatList c = this;
			TElXMLDataObjectFormat a;
			// Accepts 0 through Count-1. With Count 2, index 2 or -1 throws.
			if (Index < 0 ? false : Index < c.Count)
			{
				a = FDataObjectFormats[Index] as TElXMLDataObjectFormat;
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
			return a;
		}

		public TElXMLDataObjectFormatList()
		{
			FDataObjectFormats = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			TElXMLDataObjectFormatList b = this;
			b.Clear();
			object a = FDataObjectFormats;
			SBUtils.__Global.FreeAndNil(ref a);
			// FreeAndNil works on an object reference, so the result is copied back to leave the
			// field null after destruction.
			FDataObjectFormats = (SBLists.ArrayList)a;
			base.Destroy();
		}

		/// <summary>
		/// Assigns the items from another DataObjectFormatList
		/// </summary>
		public void Assign(TElXMLDataObjectFormatList Source)
		{
			TElXMLDataObjectFormatList c = this;
			// Clearing first frees the current items. If Source has no items, the loop is skipped
			// and the list ends up empty.
			c.Clear();
			int a;
			int b = Source.Count - 1;
			a = 0;
			if (a <= b)
			{
				b++;
				do{
					// Each item is cloned so that the source list keeps ownership of its own
					// objects.
					c.Add((TElXMLDataObjectFormat)(object)(Source.FDataObjectFormats[a] as TElXMLDataObjectFormat).Clone());
					a++;
				} while(a != b);
			}
		}

		/// <summary>
		/// Transfers an item to the list. The object become
		/// owned by the list and will be deallocated when the list is cleared or destroyed.
		/// </summary>
		public int Add(TElXMLDataObjectFormat ADataObjectFormat)
		{
			int a;
			// A null item is not stored, and -1 is returned in place of an index.
			if (ADataObjectFormat != null)
			{
				a = FDataObjectFormats.Add(ADataObjectFormat);
			}
			else
			{
				a = -1;
			}
			return a;
		}

		public void Insert(int Index, TElXMLDataObjectFormat ADataObjectFormat)
		{
			FDataObjectFormats.Insert(Index, ADataObjectFormat);
		}

		public void Delete(int Index)
		{
			TElXMLDataObjectFormatList b = this;
			if (Index < 0 ? false : Index < b.Count)
			{
				(FDataObjectFormats[Index] as TElXMLDataObjectFormat).Free();
				FDataObjectFormats.RemoveAt(Index);
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		/// <summary>
		/// Deallocates all contained objects and clears the list
		/// </summary>
		public void Clear()
		{
			int a;
			// The loop visits 0 through Count-1. With Count 3, b goes from 2 to 3 and a takes 0, 1
			// and 2. With Count 0 the body never runs.
			int b = FDataObjectFormats.Count - 1;
			a = 0;
			if (a <= b)
			{
				b++;
				do{
					(FDataObjectFormats[a] as TElXMLDataObjectFormat).Free();
					FDataObjectFormats[a] = null;
					a++;
				} while(a != b);
			}
			FDataObjectFormats.Clear();
		}

		/// <summary>
		/// Specifies the number of items currently stored in the list.
		/// </summary>
		public int Count
		{
			get
			{
				TElXMLDataObjectFormatList a = this;
				return a.GetCount();
			}
		}
		/// <summary>
		/// Retrieves the item by its index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DataObjectFormat")]
		public TElXMLDataObjectFormat this[int Index]
		{
			get
			{
				TElXMLDataObjectFormatList a = this;
				return a.GetDataObjectFormat(Index);
			}
		}
	}
}
