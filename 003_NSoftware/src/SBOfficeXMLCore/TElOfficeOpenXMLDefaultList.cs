/*
 * Keeps an ordered list that owns its Default entries: items passed to Add or Insert are freed by
 * Delete, Clear and Destroy.
 */
using System;
using SBBaseClasses;
using SBLists;
using SBUtils;
using SBOfficeCommon;
namespace SBOfficeXMLCore {
public class TElOfficeOpenXMLDefaultList : TSBDisposableBase {
protected ArrayList FDefaults;
protected int GetCount() {
	int Result;
	Result = FDefaults.Count;
	return Result;
}

protected TElOfficeOpenXMLDefault GetDefault(int Index) {
	TElOfficeOpenXMLDefault Result;
	// Valid indexes run from 0 to Count-1; any other index raises EElOfficeXMLError carrying that
	// index.
	if (Index >= 0 && Index < Count)
	Result = ((TElOfficeOpenXMLDefault)(FDefaults[Index]));
	else
	throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
	return Result;
}

public TElOfficeOpenXMLDefaultList() : base()
{
	FDefaults = new ArrayList();
}

public override void Destroy() {
	Object TempObj;
	Clear();
	TempObj = FDefaults;
	SBUtils.__Global.FreeAndNil(ref TempObj);
	FDefaults = (ArrayList)TempObj;
	base.Destroy();
}

/// <summary>
/// Returns the new item's index, or returns -1 and adds nothing when the item is null.
/// </summary>
public int Add(TElOfficeOpenXMLDefault ADefault) {
	int Result;
	if (ADefault != null)
	Result = FDefaults.Add(ADefault);
	else
	Result = -1;
	return Result;
}

/// <summary>
/// The index is not checked here. The ArrayList accepts 0 to Count, where Count appends, and throws
/// its own exception for anything else.
/// </summary>
public void Insert(int Index, TElOfficeOpenXMLDefault ADefault) {
	FDefaults.Insert(Index, ADefault);
}

public void Delete(int Index) {
	if (Index >= 0 && Index < Count) {
		((TElOfficeOpenXMLDefault)(FDefaults[Index])).Free();
		FDefaults.RemoveAt(Index);
	}
	else
	throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
}

/// <summary>
/// Frees every item and nulls its slot before emptying the list.
/// </summary>
public void Clear() {
	int i;
	{
		int stop = FDefaults.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			((TElOfficeOpenXMLDefault)(FDefaults[i])).Free();
			FDefaults[i] = null;
i++;
		} while (i != stop + 1);
	}
	FDefaults.Clear();
}

public int Count {
	get {
		return GetCount();
	}
}

[System.Runtime.CompilerServices.IndexerName("DefaultItems")]
public TElOfficeOpenXMLDefault this[int Index] {
	get {
		return GetDefault(Index);
	}
}

}
}
