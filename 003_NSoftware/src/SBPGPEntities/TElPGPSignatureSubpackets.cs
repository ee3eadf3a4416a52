/*
 * Holds a list of signature subpackets and finds, counts or removes them by SubpacketType,
 * counting matches of one type in list order. Removal disposes the item first. Clear frees every
 * item before emptying the list, so the list owns its entries.
 */
using System;
using System.Security;

using SBUtils;
using SBConstants;
using SBTypes;
using SBPGPCommon;
using System.Security.Cryptography.X509Certificates;
using SBPGPKeys;
using SBPGPEncoding;
using System.Collections;
using SBLists;
using SBBaseClasses;

namespace SBPGPEntities
{
	public class TElPGPSignatureSubpackets : SBLists.ArrayList, System.IDisposable ,SBBaseClasses.IElDisposalTarget
	{

		SBBaseClasses.TElDisposalHelper FDisposalHelper; 
		public TElPGPSignatureSubpackets()
		{
			FDisposalHelper = new SBBaseClasses.TElDisposalHelper();
		}

		public virtual void Destroy()
		{
			Clear();
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		/// <summary>
		/// StartFrom picks which match to return, counting from zero. For types [2, 16, 2],
		/// GetSubpacket(2, 1) skips index 0 and returns index 2. With fewer matches it returns
		/// null, and null entries are skipped.
		/// </summary>
		public TElPGPSignatureSubpacket GetSubpacket(byte SubpacketType, int StartFrom = 0)
		{
			int i;
			int t;
			t = StartFrom;
			i = 0;
			int stop = Count-1;
			if (i <= stop)
			{
				stop++;
				do
				{
					if ((this[i] != null) && ((this[i] as TElPGPSignatureSubpacket).SubpacketType == SubpacketType))
					{
						if (t == 0)
						{
							return (this[i]  as TElPGPSignatureSubpacket);
						}
						else
						{
							t--;
						}
					}
					i++;
				} while (!(i == stop));
			}
			return null;
		}

		public int GetSubpacketCount(byte SubpacketType)
		{
			int i;
			int t;
			t = 0;
			i = 0;
			int stop = Count-1;
			if (i <= stop)
			{
				stop++;
				do
				{
					if ((this[i] != null) && ((this[i] as TElPGPSignatureSubpacket).SubpacketType == SubpacketType))
					{
						t++;
					}
					i++;
				} while (!(i == stop));
			}
			return t;
		}


		public virtual int Add(TElPGPSignatureSubpacket Item)
		{
			int result = base.Add(Item);
			return result;
		}

		/// <summary>
		/// Removes only the StartIndex-th match, counted as in GetSubpacket, and returns false when
		/// there are not that many matches.
		/// </summary>
		public bool RemoveSubpacket(byte SubpacketType, int StartIndex = 0)
		{
			int i;
			bool result = false;

			int stop = Count - 1;

			TElPGPSignatureSubpackets self = this; 
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if ((this[i] != null) && ((this[i] as TElPGPSignatureSubpacket).SubpacketType == SubpacketType))
					{
						if (StartIndex > 0)
						{
							--StartIndex;
						}
						else
						{
							result = self.RemoveSubpacketByIndex(i);
							break;
						}
					}
					i++;
				} while (!(i == stop));
			}

			return result ;
		}

		/// <summary>
		/// Out-of-range indices and null entries return false, and a null entry stays in the list.
		/// </summary>
		public bool RemoveSubpacketByIndex(int Index)
		{
			bool result = false;
			if (Index < 0 || Index >= Count)
				return result;

			if (this[Index] != null)
			{
				if (this[Index] is IDisposable)
				{
					(this[Index] as IDisposable).Dispose();
				}
				RemoveAt(Index);
				result = true;
			}

			return result;
		}


		/// <summary>
		/// Frees every entry before the base list drops them.
		/// </summary>
		public override void Clear()
		{
			int i;
			int stop = Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					(this[i] as TElPGPSignatureSubpacket).Free();
					i++;
				} while (!(i == stop));
			}
			base.Clear();
		}
	}
}
