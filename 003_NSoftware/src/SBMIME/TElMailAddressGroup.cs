using System;
using SBBaseClasses;
using SBLists;
using SBUtils;

namespace SBMIME
{
	/// <summary>
	/// The class representing an address group, i.e. a named list of e-mail addresses allowing quick
	/// access to them.
	/// </summary>
	public class TElMailAddressGroup : TSBDisposableBase
	{
		protected internal ArrayList fAddresses;
		protected internal string fName;

		/// <summary>
		/// Adds an e-mail address to the group.
		/// </summary>
		protected internal void AddAddress(TElMailAddress AAddress)
		{
			// A null address is ignored, so the list never gains a null entry through this
			// overload.
			if (AAddress != null)
				fAddresses.Add(AAddress);
		}

		/// <summary>
		/// Adds and e-mail address to the group.
		/// </summary>
		/// <param name="AAlias">The alias, or display name, of this address.</param>
		/// <param name="AAddress">The actual e-mail address.</param>
		/// <returns>The object representing the new mail address.</returns>
		public TElMailAddress AddAddress(string AAlias, string AAddress)
		{
			TElMailAddress Address = new TElMailAddress(AAlias, AAddress);
			fAddresses.Add(Address);
			return Address;
		}

		/// <summary>
		/// Returns the number of addresses in this group.
		/// </summary>
		protected internal int GetAddressesCount()
		{
			int Result = fAddresses.Count;
			return Result;
		}

		/// <summary>
		/// Returns the address by index.
		/// </summary>
		/// <returns>An object representing the address, or null if the index is out of range.</returns>
		public TElMailAddress GetAddress(int Index)
		{
			TElMailAddress Result;
			// An out-of-range index gives null rather than an exception, e.g. index 3 in a group
			// of 3 addresses.
			if ((Index >= 0) && (Index < fAddresses.Count))
				Result = fAddresses[Index] as TElMailAddress;
			else
				Result = null;
			return Result;
		}

		/// <summary>
		/// The constructor of the <see cref="TElMailAddressGroup">TElMailAddressGroup</see> class.
		/// </summary>
		public TElMailAddressGroup() : base()
		{
			// The list owns its TElMailAddress items: Clear, DeleteAddress and Destroy free them,
			// so an address must not be shared with another group.
			this.fAddresses = new ArrayList();
			this.fName = "";
		}

		public override void Destroy()
		{
			// Clear must run before the list is freed, because it walks fAddresses to free each
			// held address; after FreeAndNil the list is null.
			this.Clear();
			object tmpFAddresses = this.fAddresses;
			SBUtils.__Global.FreeAndNil(ref tmpFAddresses);
			this.fAddresses = (ArrayList)tmpFAddresses;
			SBUtils.__Global.ReleaseString(ref this.fName);
			base.Destroy();
		}

		/// <summary>
		/// Clears the address group.
		/// </summary>
		public void Clear()
		{
			// Clear also resets the name to an empty string, not just the address list.
			this.fName = "";
			if (this.fAddresses != null)
			{
				// Each slot is set to null before its address is freed, so the list never holds a
				// freed object while the loop runs.
				for (int i = this.fAddresses.Count - 1; i >= 0; i--)
				{
					TElMailAddress addr = this.fAddresses[i] as TElMailAddress;
					this.fAddresses[i] = null;
					object tmpaddr = addr;
					SBUtils.__Global.FreeAndNil(ref tmpaddr);
					addr = (TElMailAddress)tmpaddr;
				}
				this.fAddresses.Clear();
			}
		}

		/// <summary>
		/// Returns a clone of the address group.
		/// </summary>
		public TElMailAddressGroup Clone()
		{
			int i;
			TElMailAddress addr;
			TElMailAddressGroup result = new TElMailAddressGroup();
			result.Name = this.Name;
			for (i = 0; i <= this.fAddresses.Count - 1; i++)
			{
				addr = this.fAddresses[i] as TElMailAddress;
				if (addr == null)
					continue;
				// Each address is cloned, so the new group owns separate copies and disposing
				// either group leaves the other intact; null entries are skipped.
				addr = addr.Clone();
				result.AddAddress(addr);
			}
			return result;
		}

		/// <summary>
		/// Deletes the given address by its index in the group.
		/// </summary>
		public void DeleteAddress(int Index)
		{
			// There is no range check here, unlike GetAddress; an index outside 0..Count-1 throws
			// from the ArrayList.
			TElMailAddress tmpAddr = fAddresses[Index] as TElMailAddress;
			fAddresses.RemoveAt(Index);
			object tmpAddrVal = tmpAddr;
			SBUtils.__Global.FreeAndNil(ref tmpAddrVal);
			tmpAddr = (TElMailAddress)tmpAddrVal;
		}

		/// <summary>
		/// Returns the index of the given address in the group.
		/// </summary>
		/// <param name="AAddress">The object representing the sought-after mail address.</param>
		/// <returns>The 0-based index of the address in the group. Method returns -1 in case the
		/// address is not found.</returns>
		public int IndexOfAddress(TElMailAddress AAddress)
		{
			int Result;
			// IndexOf matches by the list's own equality rules; -1 means not found.
			Result = fAddresses.IndexOf(AAddress);
			return Result;
		}

		/// <summary>
		/// Name of this group of addresses.
		/// </summary>
		public string Name
		{
			get { return fName; }
			set { fName = value ; }
		}
		/// <summary>
		/// Number of items in the group.
		/// </summary>
		public int AddressesCount
		{
			get { TElMailAddressGroup _Inst = this;
				return _Inst.GetAddressesCount(); }
		}
		/// <summary>
		/// The access to the components of this group.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Address")]
		public TElMailAddress this[int Index]
		{
			get { TElMailAddressGroup _Inst = this;
				return _Inst.GetAddress(Index); }
		}
	}
}
