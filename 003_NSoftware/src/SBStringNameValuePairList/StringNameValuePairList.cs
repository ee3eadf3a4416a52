/*
 * Keeps an ordered list of string name/value pairs, each stored as an SBUserStorage.sbx200h4 item
 * and exposed through IList. Add wraps a name and value in a new pair, GetPair and the Pairs
 * indexer read a pair back by position, and GetValue searches by name.
 */
using System;
using SBCLBase;

using SBUtils;
using SBConstants;

using SBDERTags;
using SBASN1Tree;
using SBCustomCertStorage;
using SBX509Enums;
using SBX509Exts;
using SBX509;

#pragma warning disable 219, 278

namespace SBStringNameValuePairList
{
	[sbx200jf("CStringNameValuePairList","CStringNameValuePair")]
	public class StringNameValuePairList : sbx200jp, System.Collections.IList
	{
		/// <summary>
		/// Returns a new, empty list of this same type.
		/// </summary>
		public override sbx200jp a()
		{
			sbx200jp result = new StringNameValuePairList() as sbx200jp;
			return result;
		}

		/// <summary>
		/// Returns a new, empty sbx200h4 pair.
		/// </summary>
		public override sbx200hl b()
		{
			sbx200hl result = new SBUserStorage.sbx200h4() as sbx200hl;
			return result;
		}

		public SBUserStorage.sbx200h4 GetPair(int index)
		{
			StringNameValuePairList p = this;
			// An item that is not an sbx200h4 makes this cast throw InvalidCastException.
			SBUserStorage.sbx200h4 result = (SBUserStorage.sbx200h4) p.j(index); return result;
		}

		public StringNameValuePairList() : base()
		{
		}

		public override void cj()
		{
			base.cj();
		}

		public string GetValue(string name)
		{
			StringNameValuePairList p = this;
			string result = "";
			
			int num1 = 0;
			int num2 = p.Count - 1;
			int index;
			// Scans from 0 up to Count-1 and stops at the first matching name, so with duplicate
			// names the earliest wins; an empty list or no match returns the empty string.
			if (num1 <= num2)
			{
				checked {
					do
					{
						index = num1;
						if (SBStrUtils.__Global.StringEquals(p.GetPair(index).Name, name, true))
						{
							result = p.GetPair(index).Value;
							break;
						}
						num1 = unchecked(index + 1);
					}
					while (index != num2);
				}
			}
			return result;
		}

		public int Add(string name, string value)
		{
			StringNameValuePairList p = this;
			// Wraps name and value in a new pair and returns what d returns.
			int result = p.d(new SBUserStorage.sbx200h4(name, value)); return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Pairs")]
		public SBUserStorage.sbx200h4 this[int Index]
		{
			get
			{
				StringNameValuePairList p = this;
				{ var withTemp = p;
					return withTemp.GetPair(Index);
				}
			}
		}
	}
}
