/*
 * Keeps an ordered list that owns its Override entries: items passed to Add or Insert are freed by
 * Delete, Clear and Destroy.
 */
using System;
using SBBaseClasses;
using SBLists;
using SBUtils;
using SBOfficeCommon;
namespace SBOfficeXMLCore {
public class TElOfficeOpenXMLOverrideList : TSBDisposableBase {
protected ArrayList FOverrides;
protected int GetCount() {
	int Result;
	Result = FOverrides.Count;
	return Result;
}

protected TElOfficeOpenXMLOverride GetOverride(int Index) {
	TElOfficeOpenXMLOverride Result;
	// Valid indexes run from 0 to Count-1; any other index raises EElOfficeXMLError carrying that
	// index.
	if (Index >= 0 && Index < Count)
	Result = ((TElOfficeOpenXMLOverride)(FOverrides[Index]));
	else
	throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
	return Result;
}

public TElOfficeOpenXMLOverrideList() : base()
{
	FOverrides = new ArrayList();
}

public override void Destroy() {
	Object TempObj;
	Clear();
	TempObj = FOverrides;
	SBUtils.__Global.FreeAndNil(ref TempObj);
	FOverrides = (ArrayList)TempObj;
	base.Destroy();
}

/// <summary>
/// Returns the new item's index, or returns -1 and adds nothing when the item is null.
/// </summary>
public int Add(TElOfficeOpenXMLOverride AOverride) {
	int Result;
	if (AOverride != null)
	Result = FOverrides.Add(AOverride);
	else
	Result = -1;
	return Result;
}

/// <summary>
/// The index is not checked here. The ArrayList accepts 0 to Count, where Count appends, and throws
/// its own exception for anything else.
/// </summary>
public void Insert(int Index, TElOfficeOpenXMLOverride AOverride) {
	FOverrides.Insert(Index, AOverride);
}

public void Delete(int Index) {
	if (Index >= 0 && Index < Count) {
		((TElOfficeOpenXMLOverride)(FOverrides[Index])).Free();
		FOverrides.RemoveAt(Index);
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
		int stop = FOverrides.Count - 1;
		i = 0;
		if (i <= stop)
		do {
			((TElOfficeOpenXMLOverride)(FOverrides[i])).Free();
			FOverrides[i] = null;
i++;
		} while (i != stop + 1);
	}
	FOverrides.Clear();
}

public int Count {
	get {
		return GetCount();
	}
}

[System.Runtime.CompilerServices.IndexerName("OverrideItems")]
public TElOfficeOpenXMLOverride this[int Index] {
	get {
		return GetOverride(Index);
	}
}

}
}
