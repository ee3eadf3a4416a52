/*
 * Keeps an editable table that pairs object identifiers with short attribute names such as CN,
 * plus a separate rank list, and uses both to turn a TElRelativeDistinguishedName into DN text and
 * back. SetCompatibilityMode refills the table and ranks from a fixed set. Add, SetOrder and the
 * clear and remove methods edit them directly and put the mode back to Custom. SaveToDNString
 * orders attributes by GetOrder and names them with FindDescriptor. LoadFromDNString splits text
 * on the separator and resolves names with FindOID, and Separator and ReverseOrder affect both
 * directions.
 */
using System;

using SBBaseClasses;
using SBConstants;
using SBLists;
using SBRDN;
using SBStringList;
using SBUtils;
using SBASN1Tree;
using SBStrUtils;
using SBXMLDefs;
using SBXMLUtils;
using static SBConstants.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBRDN.__Global;
using static SBXMLDefs.__Global;

namespace SBXMLSec
{
public class TElXMLDescriptorMap : TSBDisposableBase
{
	/// <summary>
	/// Parallel lists: FOIDs[i] and FDescriptors[i] form one entry, so every add or remove touches
	/// both at the same index; one OID may appear several times under different names.
	/// </summary>
	protected TElByteArrayList FOIDs;
	/// <summary>
	/// The position of an OID in this list is its output rank in SaveToDNString, and empty arrays
	/// fill unused positions.
	/// </summary>
	protected TElByteArrayList FOrders;
	protected TElStringList FDescriptors;
	protected TElXMLRDNCompatibilityMode FCompatibilityMode;
	protected string FSeparator;
	protected bool FReverseOrder;

	/* TElXMLDescriptorMap.GetCount */
	protected int GetCount()
	{
		int Result;
		Result = FOIDs.Count;
		return Result;
	}

	/* TElXMLDescriptorMap.SetCompatibilityMode */
	protected void SetCompatibilityMode(TElXMLRDNCompatibilityMode Value)
	{
		// Reapplying the current mode does nothing; a mode with no case below only clears both
		// lists.
		if (FCompatibilityMode == Value)
			return;
		ClearOIDs();
		ClearOrders();
		switch (Value)
		{
			case TElXMLRDNCompatibilityMode.RFC:
				Add(SB_CERT_OID_COMMON_NAME, "CN");
				Add(SB_CERT_OID_COUNTRY, "C");
				Add(SB_CERT_OID_ORGANIZATION, "O");
				Add(SB_CERT_OID_ORGANIZATION_UNIT, "OU");
				Add(SB_CERT_OID_EMAIL, "E");
				Add(SB_CERT_OID_EMAIL, "EMAIL");
				Add(SB_CERT_OID_EMAIL, "EMAILADDRESS");
				Add(SB_CERT_OID_LOCALITY, "L");
				Add(SB_CERT_OID_STATE_OR_PROVINCE, "ST");
				Add(SB_CERT_OID_STATE_OR_PROVINCE, "S");
				Add(SB_CERT_OID_STREET_ADDRESS, "STREET");
				Add(SB_CERT_OID_USER_ID, "UID");
				Add(SB_CERT_OID_DOMAIN_COMPONENT, "DC");
				break;
			// Same entries as RFC except that S is added before ST, plus ranks that write email
			// first and country last (ranks 0 to 6).
			case TElXMLRDNCompatibilityMode.Microsoft:
				Add(SB_CERT_OID_COMMON_NAME, "CN");
				Add(SB_CERT_OID_COUNTRY, "C");
				Add(SB_CERT_OID_ORGANIZATION, "O");
				Add(SB_CERT_OID_ORGANIZATION_UNIT, "OU");
				Add(SB_CERT_OID_EMAIL, "E");
				Add(SB_CERT_OID_EMAIL, "EMAIL");
				Add(SB_CERT_OID_EMAIL, "EMAILADDRESS");
				Add(SB_CERT_OID_LOCALITY, "L");
				Add(SB_CERT_OID_STATE_OR_PROVINCE, "S");
				Add(SB_CERT_OID_STATE_OR_PROVINCE, "ST");
				Add(SB_CERT_OID_STREET_ADDRESS, "STREET");
				Add(SB_CERT_OID_USER_ID, "UID");
				Add(SB_CERT_OID_DOMAIN_COMPONENT, "DC");
				SetOrder(0, SB_CERT_OID_EMAIL);
				SetOrder(1, SB_CERT_OID_COMMON_NAME);
				SetOrder(2, SB_CERT_OID_ORGANIZATION_UNIT);
				SetOrder(3, SB_CERT_OID_ORGANIZATION);
				SetOrder(4, SB_CERT_OID_LOCALITY);
				SetOrder(5, SB_CERT_OID_STATE_OR_PROVINCE);
				SetOrder(6, SB_CERT_OID_COUNTRY);
				break;
		}
		// Set last because every clear, Add and SetOrder call above resets the mode to Custom.
		FCompatibilityMode = Value;
	}

	/* TElXMLDescriptorMap.GetOID */
	public byte[] GetOID(int Index)
	{
		byte[] Result;
		if ((Index >= 0) && (Index < FOIDs.Count))
			Result = FOIDs[Index];
		else
			throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
		return Result;
	}

	/* TElXMLDescriptorMap.GetDescriptor */
	public string GetDescriptor(int Index)
	{
		string Result;
		if ((Index >= 0) && (Index < FDescriptors.Count))
			Result = FDescriptors[Index];
		else
			throw new EElXMLError(724995, "Index out of bounds ({0}).", Index);
		return Result;
	}

	public TElXMLDescriptorMap() : base()
	{
		FOIDs = new TElByteArrayList();
		FOrders = new TElByteArrayList();
		FDescriptors = new TElStringList();
		// Starting from Custom makes the next call differ from the current mode, so the RFC table
		// is actually loaded.
		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		SetCompatibilityMode(TElXMLRDNCompatibilityMode.RFC);
		FReverseOrder = true;
		FSeparator = ", ";
	}

	public override void Destroy()
	{
		object tempObject;

		tempObject = FOIDs;
		FreeAndNil(ref tempObject);
		FOIDs = (TElByteArrayList)tempObject;
		tempObject = FOrders;
		FreeAndNil(ref tempObject);
		FOrders = (TElByteArrayList)tempObject;
		tempObject = FDescriptors;
		FreeAndNil(ref tempObject);
		FDescriptors = (TElStringList)tempObject;
		ReleaseString(ref FSeparator);
		base.Destroy();
	}

	/* TElXMLDescriptorMap.Add */
	public void Add(byte[] OID, string Descriptor)
	{
		// Null or empty OIDs are ignored, duplicates are accepted, and the result of CloneArray is
		// stored rather than the caller's array.
		if (OID == null || OID.Length == 0)
			return;
		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		FOIDs.Add(CloneArray(OID));
		FDescriptors.Add(Descriptor);
	}

	/* TElXMLDescriptorMap.ClearOID */
	public void ClearOID(byte[] OID)
	{
		int i;

		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		// Walks backwards so that RemoveAt shifting later entries cannot skip an unvisited match;
		// every entry for the OID goes, whatever its descriptor.
		for (i = FOIDs.Count - 1; i >= 0; i--)
		{
			if (CompareContent(FOIDs[i], OID))
				RemoveAt(i);
		}
	}

	/* TElXMLDescriptorMap.RemoveAt */
	public void RemoveAt(int Index)
	{
		if (Index >= 0)
		{
			FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
			FOIDs.Delete(Index);
			FDescriptors.RemoveAt(Index);
		}
	}

	/* TElXMLDescriptorMap.FindDescriptor */
	public string FindDescriptor(byte[] OID)
	{
		string Result;
		int i;
		// Only the descriptor at the index IndexOf reports is returned, even when the OID has
		// several names.
		i = FOIDs.IndexOf(OID);
		if (i >= 0)
			Result = FDescriptors[i];
		else
			Result = EmptyXMLString;
		return Result;
	}

	/* TElXMLDescriptorMap.FindOID */
	public byte[] FindOID(string Descriptor)
	{
		byte[] Result;
		int i;
		// Returns EmptyArray() when no entry has this descriptor; LoadFromDNString then tries to
		// read the text as a dotted OID.
		i = FDescriptors.IndexOf(Descriptor);
		if (i >= 0)
			Result = FOIDs[i];
		else
			Result = EmptyArray();
		return Result;
	}

	/* TElXMLDescriptorMap.ClearOIDs */
	public void ClearOIDs()
	{
		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		FOIDs.Clear();
		FDescriptors.Clear();
	}

	/* TElXMLDescriptorMap.ClearOrders */
	public void ClearOrders()
	{
		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		FOrders.Clear();
	}

	/* TElXMLDescriptorMap.GetOrder */
	public int GetOrder(byte[] OID)
	{
		int Result;
		int i;
		// The rank is the first matching position in FOrders; -1 means unranked, and
		// SaveToDNString places such attributes after all ranked ones.
		Result = -1;
		for (i = 0; i <= FOrders.Count - 1; i++)
		{
			if (CompareContent(FOrders[i], OID))
			{
				Result = i;
				break;
			}
		}
		return Result;
	}

	/* TElXMLDescriptorMap.SetOrder */
	public void SetOrder(int Index, byte[] OID)
	{
		int i;
		if (OID == null || OID.Length == 0)
			return;
		FCompatibilityMode = TElXMLRDNCompatibilityMode.Custom;
		// A negative Index drops every copy and appends the OID, giving it the last rank.
		if (Index < 0)
		{
			for (i = FOrders.Count - 1; i >= 0; i--)
			{
				if (CompareContent(FOrders[i], OID))
					FOrders.Delete(i);
			}
			FOrders.Add(OID);
			Index = FOrders.Count - 1;
		}
		else if (Index < FOrders.Count)
		{
			// Within range, an existing match is left alone, an empty placeholder is overwritten,
			// and any other OID is pushed down by an insert. Example: [B, A] with SetOrder(0, B)
			// inserts to give [B, A, B], then the final loop deletes the copy at 2, leaving [B,
			// A].
			if (!CompareContent(FOrders[Index], OID))
			{
				if (CompareContent(FOrders[Index], EmptyArray()))
					FOrders[Index] = OID;
				else
					FOrders.Insert(Index, OID);
			}
		}
		else
		{
			// Past the end, placeholders pad the list so the OID lands at Index: with Count 2 and
			// Index 4, two empty arrays are added and then the OID at position 4. A gap of 256 or
			// more appends the OID with no padding.
			if (Index - FOrders.Count < 256)
			{
				for (i = 0; i <= Index - FOrders.Count - 1; i++)
					FOrders.Add(EmptyArray());
			}
			FOrders.Add(OID);
		}
		// A negative Index has been moved to the appended slot, so this loop only removes copies
		// placed after the identifier's position.
		for (i = FOrders.Count - 1; i >= Index + 1; i--)
		{
			if (CompareContent(FOrders[i], OID))
				FOrders.Delete(i);
		}
	}

	/* TElXMLDescriptorMap.SaveToDNString */
	public string SaveToDNString(TElRelativeDistinguishedName RDN)
	{
		string Result;
		string descriptor = null;
		string value = null;
		string valueString = null;
		int i;
		int j;
		int fst;
		int lst;
		int k;
		int[] arr = null;
		int[] arrOrders = null;
		bool hasOID;
		TElASN1SimpleTag temp;
		byte[] buf = null;
		int pos;

		Result = "";
		SetLength(ref arr, RDN.Count);
		SetLength(ref arrOrders, RDN.Count);

		try
		{
			// fst and lst bound the ranks in use. With no ranked attribute, fst stays int.MaxValue
			// and the rank loop below runs zero times.
			fst = int.MaxValue;
			lst = 0;

			if (arr != null)
			{
				for (i = 0; i < arr.Length; i++)
				{
					arrOrders[i] = GetOrder(RDN.get_OIDs(i));
					if (arrOrders[i] >= 0 && arrOrders[i] < fst)
						fst = arrOrders[i];
					if (arrOrders[i] > lst)
						lst = arrOrders[i];
				}
			}

			k = 0;
			// Ranked attributes come first, in rank order, and attributes sharing a rank keep
			// their RDN order. Example in Microsoft mode: RDN [C, O, CN] has ranks 6, 3, 1, so arr
			// becomes [2, 1, 0] and the text starts with CN.
			for (i = fst; i <= lst; i++)
			{
				if (arrOrders != null)
				{
					for (j = 0; j < arrOrders.Length; j++)
					{
						if (arrOrders[j] == i)
						{
							arr[k] = j;
							k++;
						}
					}
				}
			}

			// ReverseOrder only affects unranked attributes, which are appended last to first; the
			// RFC table sets no ranks, so in that mode the whole RDN is reversed.
			if (ReverseOrder)
			{
				if (arrOrders != null)
				{
					for (i = arrOrders.Length - 1; i >= 0; i--)
					{
						if (arrOrders[i] == -1)
						{
							arr[k] = i;
							k++;
						}
					}
				}
			}
			else
			{
				if (arrOrders != null)
				{
					for (i = 0; i < arrOrders.Length; i++)
					{
						if (arrOrders[i] == -1)
						{
							arr[k] = i;
							k++;
						}
					}
				}
			}

			if (arr != null)
			{
				for (i = 0; i < arr.Length; i++)
				{
					descriptor = FindDescriptor(RDN.get_OIDs(arr[i]));
					// hasOID is true when the map supplied a name. Otherwise the dotted OID from
					// OIDToStr becomes the name and the value is written in hex form. An attribute
					// with neither is skipped without adding a separator.
					hasOID = !string.IsNullOrEmpty(descriptor);
					if (string.IsNullOrEmpty(descriptor))
						descriptor = OIDToStr(RDN.get_OIDs(arr[i]));
					if (!string.IsNullOrEmpty(descriptor))
					{
						if (Result.Length > 0)
							Result += Separator;
						if (hasOID)
						{
							value = GetRDNStringValue(RDN, arr[i]);
							if (value == null)
								value = "";
							// fst and lst are reused to count leading and trailing characters with
							// codes up to 32; these are hex-escaped, so they survive the Trim that
							// LoadFromDNString applies before unescaping.
							fst = 0;
							for (j = 0; j <= value.Length - 1; j++)
							{
								if (value[j] > 32)
									break;
								fst++;
							}
							lst = 0;
							for (j = value.Length - 1; j >= 0; j--)
							{
								if (value[j] > 32)
									break;
								lst++;
							}
							valueString = "";
							for (j = 0; j <= value.Length - 1; j++)
							{
								// Example: the value ' a,b ' is written as \20a\,b\20. A leading #
								// gets a backslash so it is not read as the hex form, and , = + <
								// > \ ; " are each preceded by a backslash.
								if ((j < fst) || (value.Length - 1 - j < lst) ||
									(value[j] < 32))
								{
									valueString = valueString + @"\" + ((int)value[j]).ToString("X2");
								}
								else if ((j == 0) && (value[j] == '#'))
								{
									valueString = valueString + @"\" + new string(value[j], 1);
								}
								else if ((value[j] == ',') ||
									(value[j] == '=') ||
									(value[j] == '+') ||
									(value[j] == '<') ||
									(value[j] == '>') ||
									(value[j] == '\\') ||
									(value[j] == ';') ||
									(value[j] == '"'))
								{
									valueString = valueString + @"\" + new string(value[j], 1);
								}
								else
								{
									valueString += new string(value[j], 1);
								}
							}
						}
						else
						{
							// The value is re-encoded as a simple tag with its stored tag number
							// and content, then written as '#' plus BinaryToString of that
							// encoding, the form LoadFromDNString decodes.
							temp = new TElASN1SimpleTag();
							try
							{
								temp.TagId = RDN.get_Tags(arr[i]);
								temp.Content = RDN[arr[i]];
								pos = 0;
								SetLength(ref buf, 0);
								temp.SaveToBuffer(ref buf, 0, ref pos);
								SetLength(ref buf, pos);
								temp.SaveToBuffer(ref buf, 0, ref pos);
								SetLength(ref buf, pos);
								valueString = "#" + BinaryToString(buf);
							}
							finally
							{
								object tempObject;

								tempObject = temp;
								FreeAndNil(ref tempObject);
								temp = (TElASN1SimpleTag)tempObject;
							}
						}
						Result += descriptor + "=" + valueString;
					}
				}
			}
		}
		finally
		{
			ReleaseArray(ref arr);
			ReleaseArray(ref arrOrders);
			ReleaseString(ref descriptor);
			ReleaseString(ref value);
			ReleaseString(ref valueString);
		}
		return Result;
	}

	/// <summary>
	/// The reverse of SaveToDNString: reads "descriptor=value" pairs separated by the separator,
	/// ',', ';' or '+', with backslash escapes (a character, or two hex digits) and "#hex" values
	/// holding a BER-encoded string. Descriptors are looked up in the map or read as dotted OIDs
	/// (an "OID." prefix is allowed). Text values are added as UTF8String; with ReverseOrder the
	/// pairs are added last to first.
	/// </summary>
	public void LoadFromDNString(TElRelativeDistinguishedName RDN, string S)
	{
		System.Collections.Generic.List<string> Pairs = new System.Collections.Generic.List<string>();
		System.Text.StringBuilder Cur = new System.Text.StringBuilder();
		string Sep = FSeparator ?? "";
		bool InQuotes = false;
		// An escaped character is copied together with its backslash so it never splits a pair,
		// and double quotes turn splitting off until they close.
		for (int i = 0; S != null && i < S.Length; i++)
		{
			char C = S[i];
			if (C == '\\' && i + 1 < S.Length)
			{
				Cur.Append(C).Append(S[i + 1]);
				i++;
				continue;
			}
			if (C == '"')
				InQuotes = !InQuotes;
			// The full separator is tested before the single characters, so the default ', ' is
			// consumed in one step; a null Separator leaves only ',', ';' and '+' as split points.
			if (!InQuotes && Sep.Length > 0 && string.CompareOrdinal(S, i, Sep, 0, Sep.Length) == 0)
			{
				Pairs.Add(Cur.ToString());
				Cur.Clear();
				i += Sep.Length - 1;
				continue;
			}
			if (!InQuotes && (C == ',' || C == ';' || C == '+'))
			{
				Pairs.Add(Cur.ToString());
				Cur.Clear();
				continue;
			}
			Cur.Append(C);
		}
		// A blank tail, as after a trailing separator, adds no pair.
		if (Cur.ToString().Trim().Length > 0)
			Pairs.Add(Cur.ToString());
		if (FReverseOrder)
			Pairs.Reverse();
		foreach (string Pair in Pairs)
		{
			int Eq = Pair.IndexOf('=');
			// Pairs without '=' or with nothing before it are skipped, as are names that resolve
			// to no OID.
			if (Eq <= 0)
				continue;
			string Descriptor = Pair.Substring(0, Eq).Trim();
			string Value = Pair.Substring(Eq + 1).Trim();
			byte[] OID = FindOID(Descriptor);
			if (OID == null || OID.Length == 0)
			{
				// The prefix check ignores case, so oid.1.2.3 is read as 1.2.3.
				string Dotted = Descriptor.StartsWith("OID.", StringComparison.OrdinalIgnoreCase) ? Descriptor.Substring(4) : Descriptor;
				OID = StrToOID(Dotted);
			}
			if (OID == null || OID.Length == 0)
				continue;
			if (Value.Length > 1 && Value[0] == '#')
			{
				// Hex digits pair into bytes and an odd last digit is dropped; a non-hex digit
				// makes Convert.ToByte throw a FormatException.
				byte[] Ber = new byte[(Value.Length - 1) / 2];
				for (int k = 0; k < Ber.Length; k++)
					Ber[k] = Convert.ToByte(Value.Substring(1 + k * 2, 2), 16);
				// Ber[0] is taken as the tag and Ber[1] as the length; a length byte with the high
				// bit set, e.g. 0x82, means the next 2 bytes hold the length. Example: #0C03616263
				// gives tag 0x0C and content 61 62 63.
				if (Ber.Length >= 2)
				{
					int Len = Ber[1];
					int Start = 2;
					if ((Len & 0x80) != 0)
					{
						int N = Len & 0x7F;
						Len = 0;
						for (int k = 0; k < N && Start < Ber.Length; k++)
							Len = (Len << 8) | Ber[Start++];
					}
					// The length is clamped to the bytes actually present, so an overstated length
					// truncates instead of throwing; with fewer than 2 bytes nothing is added.
					Len = Math.Max(0, Math.Min(Len, Ber.Length - Start));
					byte[] Content = new byte[Len];
					Array.Copy(Ber, Start, Content, 0, Len);
					RDN.Add(OID, Content, Ber[0]);
				}
				continue;
			}
			if (Value.Length >= 2 && Value[0] == '"' && Value[Value.Length - 1] == '"')
				Value = Value.Substring(1, Value.Length - 2);
			System.Text.StringBuilder Plain = new System.Text.StringBuilder();
			for (int k = 0; k < Value.Length; k++)
			{
				if (Value[k] == '\\' && k + 1 < Value.Length)
				{
					// Two hex digits after a backslash give one character with that code, so \20
					// is a space; any other escaped character is taken literally.
					if (k + 2 < Value.Length && Uri.IsHexDigit(Value[k + 1]) && Uri.IsHexDigit(Value[k + 2]))
					{
						Plain.Append((char)Convert.ToByte(Value.Substring(k + 1, 2), 16));
						k += 2;
					}
					else
					{
						Plain.Append(Value[k + 1]);
						k++;
					}
				}
				else
					Plain.Append(Value[k]);
			}
			RDN.Add(OID, System.Text.Encoding.UTF8.GetBytes(Plain.ToString()), 0x0C);
		}
	}

	public TElXMLRDNCompatibilityMode CompatibilityMode
	{
		get { return FCompatibilityMode; }
		// Setting a different mode discards all entries and ranks and loads that mode's table.
		set { SetCompatibilityMode(value); }
	}

	public bool ReverseOrder
	{
		get { return FReverseOrder; }
		set { FReverseOrder = value; }
	}

	public string Separator
	{
		// Joins pairs in SaveToDNString and is an extra split string in LoadFromDNString.
		get { return FSeparator; }
		set { FSeparator = value; }
	}

	/* TElXMLDescriptorMap.Count */
	public int Count
	{
		// Counts OID-descriptor entries, not ranks.
		get { return GetCount(); }
	}

	/* TElXMLDescriptorMap.OID */
	[System.Runtime.CompilerServices.IndexerName("OID")]
	public byte[] this[int Index]
	{
		get { return GetOID(Index); }
	}

	/* TElXMLDescriptorMap.Descriptor */
	public string get_Descriptor(int Index)
	{
		return GetDescriptor(Index);
	}

}
}
