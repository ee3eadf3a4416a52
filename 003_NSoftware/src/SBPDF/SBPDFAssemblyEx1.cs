/*
 * Builds PDF objects for assembly from in-memory data, and reads some of them back. TElPDFMetricW2
 * collects per-CID metrics and turns them into a flat PDF array. TElPDFBuildData and its two
 * subclasses keep build properties that CreateDict writes into a PDF dictionary and LoadFromDict
 * reads back out of one. Clear and IsEmpty agree on the default state. The small classes at the
 * end each hold only a static DefaultValue.
 */
using System;

namespace SBPDF
{
/// <summary>
/// Pairs a PDF string with a PDF object, holding both by reference as given.
/// </summary>
internal class TElPDFNameValuePair : SBBaseClasses.TSBDisposableBase
{
	protected internal SBPDFCore.TElPDFString FName;
	protected internal SBPDFCore.TElPDFObject FValue;
	public TElPDFNameValuePair(SBPDFCore.TElPDFString Name, SBPDFCore.TElPDFObject Obj)
	{
		FName = Name;
		FValue = Obj;
	}

	/// <summary>
	/// Only clears the two references; the objects themselves are not destroyed here.
	/// </summary>
	public override void Destroy()
	{
		FName = null;
		FValue = null;
		base.Destroy();
	}
}

/// <summary>
/// Keeps metrics in five parallel arrays indexed alike, and every grow step resizes all five
/// together so they always share one length.
/// </summary>
public class TElPDFMetricW2 : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Starts with zero-length arrays, so the first Add or AddRange grows each array to length 1.
	/// </summary>
	public TElPDFMetricW2()
	{
		SBUtils.__Global.SetLength(ref FCIDFirst, 0);
		SBUtils.__Global.SetLength(ref FCIDLast, 0);
		SBUtils.__Global.SetLength(ref FWidth, 0);
		SBUtils.__Global.SetLength(ref FVX, 0);
		SBUtils.__Global.SetLength(ref FVY, 0);
		FCount = 0;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseArray(ref FCIDFirst);
		SBUtils.__Global.ReleaseArray(ref FCIDLast);
		SBUtils.__Global.ReleaseArray(ref FWidth);
		SBUtils.__Global.ReleaseArray(ref FVX);
		SBUtils.__Global.ReleaseArray(ref FVY);
		base.Destroy();
	}

	/// <summary>
	/// Number of slots in use; the arrays can be longer than this after growth.
	/// </summary>
	protected internal int FCount;
	protected internal int[] FCIDFirst;
	/// <summary>
	/// A value of 0 marks a single-CID entry written by Add rather than a range.
	/// </summary>
	protected internal int[] FCIDLast;
	protected internal int[] FWidth;
	protected internal int[] FVX;
	protected internal int[] FVY;
	/// <summary>
	/// Emits one entry per used slot, in insertion order, into a new array bound to Doc.FPDFFile.
	/// Numbers are stored as TElPDFReal through IntValue.
	/// </summary>
	protected internal SBPDFCore.TElPDFArray CreateWidthArray(TElPDFDocument Doc)
	{
		SBPDFCore.TElPDFArray _Result = new SBPDFCore.TElPDFArray((Doc.FPDFFile));
		_Result.Render = false;
		SBPDFCore.TElPDFArray arr;
		SBPDFCore.TElPDFReal num;
		int i;
		int stop;
		// With FCount 0, stop is -1 and the body never runs, giving an empty array; otherwise the
		// do-while covers indexes 0 to FCount-1.
		stop = FCount - 1;
		i = 0;
		if (i <= stop)
		{
			stop++;
			do
			{
				// A single entry becomes the CID followed by a nested array of width, VX and VY.
				// For example, CID 5 with 1000, 500 and 880 gives 5 [1000 500 880]. An AddRange
				// whose Last is 0 also takes this branch.
				if (FCIDLast[i] == 0)
				{
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FCIDFirst[i];
					_Result.Add(num);
					arr = new SBPDFCore.TElPDFArray((Doc.FPDFFile));
					arr.Render = true;
					SBPDFCore.__Global.AddIntObjectToArray(arr, FWidth[i]);
					SBPDFCore.__Global.AddIntObjectToArray(arr, FVX[i]);
					SBPDFCore.__Global.AddIntObjectToArray(arr, FVY[i]);
					_Result.Add(arr);
				}
				else
				{
					// A range is written flat as five numbers: first, last, width, VX, VY. For
					// example, 10 20 1000 500 880.
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FCIDFirst[i];
					_Result.Add(num);
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FCIDLast[i];
					_Result.Add(num);
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FWidth[i];
					_Result.Add(num);
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FVX[i];
					_Result.Add(num);
					num = new SBPDFCore.TElPDFReal((Doc.FPDFFile));
					num.IntValue = FVY[i];
					_Result.Add(num);
				}

				i++;
			}
			while (i != stop);
		}

		_Result.Render = true;
		return _Result;
	}

	/// <summary>
	/// Appends a single-CID entry and sets its last CID to 0, which CreateWidthArray reads as the
	/// single form.
	/// </summary>
	public void Add(int CID, int Width, int VX, int VY)
	{
		// Grows only when full, to FCount plus a quarter plus one. From 0 the arrays reach 1, from
		// 4 they reach 6, and from 8 they reach 11.
		if (FCount >= ((int)((FWidth == null) ? 0 : ((FWidth.Length)))))
		{
			SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FVX, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FVY, FCount + (FCount >> 2) + 1);
		}

		FCIDFirst[FCount] = CID;
		FCIDLast[FCount] = 0;
		FWidth[FCount] = Width;
		FVX[FCount] = VX;
		FVY[FCount] = VY;
		FCount++;
	}

	/// <summary>
	/// Same growth and append as Add, but it stores Last so the entry is written as a range.
	/// </summary>
	public void AddRange(int First, int Last, int Width, int VX, int VY)
	{
		if (FCount >= ((int)((FWidth == null) ? 0 : ((FWidth.Length)))))
		{
			SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FVX, FCount + (FCount >> 2) + 1);
			SBUtils.__Global.SetLength(ref FVY, FCount + (FCount >> 2) + 1);
		}

		FCIDFirst[FCount] = First;
		FCIDLast[FCount] = Last;
		FWidth[FCount] = Width;
		FVX[FCount] = VX;
		FVY[FCount] = VY;
		FCount++;
	}
}

/// <summary>
/// Each boolean has a companion IsSet flag, so a value left at its default is told apart from one
/// that was set explicitly. Only set booleans are written to the dictionary.
/// </summary>
public class TElPDFBuildData : SBBaseClasses.TSBDisposableBase
{
	public TElPDFBuildData()
	{
		FModuleName = SBStrUtils.__Global.EmptyString;
		FOSes = new SBStringList.TElStringList();
		FBuildDate = SBUtils.__Global.EmptyDateTime();
		FRevisionNumber = 0;
		FMinVersionNumber = 0;
		FPreRelease = false;
		FPreReleaseIsSet = false;
		FNonEFontNoWarn = true;
		FNonEFontNoWarnIsSet = false;
		FTrustedMode = false;
		FTrustedModeIsSet = false;
	}

	/// <summary>
	/// FreeAndNil takes a ref object, and C# will not pass the typed field by ref as object. The
	/// list therefore goes through a local, and the result is written back.
	/// </summary>
	public override void Destroy()
	{
		object o;
		o = FOSes;
		SBUtils.__Global.FreeAndNil(ref o);
		FOSes = (SBStringList.TElStringList) o;
		SBUtils.__Global.ReleaseString(ref FModuleName);
		base.Destroy();
	}

	protected internal string FModuleName;
	public string ModuleName
	{
		get
		{
			return FModuleName;
		}

		set
		{
			FModuleName = value;
		}

	}

	protected internal DateTime FBuildDate;
	public DateTime BuildDate
	{
		get
		{
			return FBuildDate;
		}

		set
		{
			FBuildDate = value;
		}

	}

	protected internal int FRevisionNumber;
	public int RevisionNumber
	{
		get
		{
			return FRevisionNumber;
		}

		set
		{
			FRevisionNumber = value;
		}

	}

	protected internal int FMinVersionNumber;
	public int MinimumVersionNumber
	{
		get
		{
			return FMinVersionNumber;
		}

		set
		{
			FMinVersionNumber = value;
		}

	}

	/// <summary>
	/// Read-only: callers edit the list this object created, but cannot replace it.
	/// </summary>
	protected internal SBStringList.TElStringList FOSes;
	public SBStringList.TElStringList OSes
	{
		get
		{
			return FOSes;
		}

	}

	protected internal bool FPreRelease;
	protected internal bool FPreReleaseIsSet;
	/// <summary>
	/// Marks the flag as set even when Value equals the default, so CreateDict will then write it.
	/// </summary>
	protected internal void SetPreRelease(bool Value)
	{
		FPreRelease = Value;
		FPreReleaseIsSet = true;
	}

	public bool PreRelease
	{
		get
		{
			return FPreRelease;
		}

		set
		{
			SetPreRelease(value);
		}

	}

	protected internal bool FTrustedModeIsSet;
	protected internal bool FTrustedMode;
	protected internal void SetTrustedMode(bool Value)
	{
		FTrustedMode = Value;
		FTrustedModeIsSet = true;
	}

	public bool TrustedMode
	{
		get
		{
			return FTrustedMode;
		}

		set
		{
			SetTrustedMode(value);
		}

	}

	protected internal bool FNonEFontNoWarnIsSet;
	protected internal bool FNonEFontNoWarn;
	protected internal void SetNonEFontNoWarn(bool Value)
	{
		FNonEFontNoWarn = Value;
		FNonEFontNoWarnIsSet = true;
	}

	public bool NonEmbeddedFontsNoWarn
	{
		get
		{
			return FNonEFontNoWarn;
		}

		set
		{
			SetNonEFontNoWarn(value);
		}

	}

	/// <summary>
	/// Adds each key only when its value differs from the cleared state, so a fresh object yields
	/// an empty dictionary.
	/// </summary>
	protected internal virtual SBPDFCore.TElPDFDictionary CreateDict(TElPDFDocument Doc)
	{
		SBPDFCore.TElPDFDictionary _Result = new SBPDFCore.TElPDFDictionary((Doc.PDFFile));
		if ((FModuleName != null) && (FModuleName.Length > 0))
			SBPDFCore.__Global.AddNameObjectToDictionary(_Result, "Name", FModuleName);
		// The second argument to EncodePDFDate is whether bit value 2 is set in
		// Doc.AssemblyOptions.
		if (!(SBUtils.__Global.IsEmptyDateTime(FBuildDate)))
			SBPDFCore.__Global.AddStringObjectToDictionary(_Result, "Date", SBPDFCore.__Global.EncodeTextString(SBPDFCore.__Global.EncodePDFDate(FBuildDate, ((2 & Doc.AssemblyOptions) == 2))), SBPDFCore.TPDFStringEncoding.seBinary);
		if (FRevisionNumber != 0)
			SBPDFCore.__Global.AddIntObjectToDictionary(_Result, "R", FRevisionNumber);
		if (FPreReleaseIsSet)
			SBPDFCore.__Global.AddBooleanObjectToDictionary(_Result, "PreRelease", FPreRelease);
		// Writes OS only when there is at least one entry, each as a PDF name, in list order.
		if (FOSes.Count > 0)
		{
			SBPDFCore.TElPDFArray arr;
			arr = new SBPDFCore.TElPDFArray((Doc.PDFFile));
			int i, stop;
			stop = FOSes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					SBPDFCore.__Global.AddNameObjectToArray(arr, FOSes[i]);
					i++;
				}
				while (i != stop);
			}

			arr.Render = true;
			_Result.Add("OS", arr);
		}

		if (FNonEFontNoWarnIsSet)
			SBPDFCore.__Global.AddBooleanObjectToDictionary(_Result, "NonEFontNoWarn", FNonEFontNoWarn);
		if (FTrustedModeIsSet)
			SBPDFCore.__Global.AddBooleanObjectToDictionary(_Result, "TrustedMode", FTrustedMode);
		if (FMinVersionNumber != 0)
			SBPDFCore.__Global.AddIntObjectToDictionary(_Result, "V", FMinVersionNumber);
		_Result.Render = true;
		return _Result;
	}

	/// <summary>
	/// Absent or wrongly typed keys leave the defaults from Clear in place. A null Dict leaves the
	/// object cleared.
	/// </summary>
	protected internal virtual void LoadFromDict(SBPDFCore.TElPDFDictionary Dict)
	{
		// Clear must run first so values from earlier loads or sets do not survive into this one.
		Clear();
		if (Dict == null)
			return;
		FModuleName = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Name", "", false);
		FBuildDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Date", false)));
		FRevisionNumber = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "R", 0, false);
		FMinVersionNumber = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "V", 0, false);
		SBPDFCore.TElPDFObject t;
		// Only a real TElPDFBoolean sets the value and its IsSet flag; any other type is ignored.
		t = Dict.GetItemByName("PreRelease");
		if (t is SBPDFCore.TElPDFBoolean)
		{
			FPreRelease = ((SBPDFCore.TElPDFBoolean) t).Bool;
			FPreReleaseIsSet = true;
		}

		t = Dict.GetItemByName("NonEFontNoWarn");
		if (t is SBPDFCore.TElPDFBoolean)
		{
			FNonEFontNoWarn = ((SBPDFCore.TElPDFBoolean) t).Bool;
			FNonEFontNoWarnIsSet = true;
		}

		t = Dict.GetItemByName("TrustedMode");
		if (t is SBPDFCore.TElPDFBoolean)
		{
			FTrustedMode = ((SBPDFCore.TElPDFBoolean) t).Bool;
			FTrustedModeIsSet = true;
		}

		t = Dict.GetItemByName("OS");
		if (t is SBPDFCore.TElPDFArray)
		{
			SBPDFCore.TElPDFArray arr;
			arr = (SBPDFCore.TElPDFArray) t;
			int i, stop;
			stop = (int) (arr.Count - 1);
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// Entries that are not names are skipped, so FOSes can end up shorter than the
					// array.
					t = arr[i];
					if (t is SBPDFCore.TElPDFName)
						FOSes.Add(((SBPDFCore.TElPDFName) t).Name);
					i++;
				}
				while (i != stop);
			}

		}

	}

	/// <summary>
	/// Restores exactly the constructor's state, including NonEFontNoWarn true with its IsSet
	/// false.
	/// </summary>
	protected internal virtual void Clear()
	{
		FOSes.Clear();
		FModuleName = SBStrUtils.__Global.EmptyString;
		FBuildDate = SBUtils.__Global.EmptyDateTime();
		FRevisionNumber = 0;
		FMinVersionNumber = 0;
		FPreRelease = false;
		FPreReleaseIsSet = false;
		FNonEFontNoWarn = true;
		FNonEFontNoWarnIsSet = false;
		FTrustedMode = false;
		FTrustedModeIsSet = false;
	}

	/// <summary>
	/// True only when nothing would be written by CreateDict. NonEFontNoWarn counts through its
	/// IsSet flag, not its value.
	/// </summary>
	protected internal virtual bool IsEmpty()
	{
		bool _Result;
		_Result = ((FModuleName == null) || (FModuleName.Length == 0)) && (FOSes.Count == 0) && SBUtils.__Global.IsEmptyDateTime(FBuildDate) && (FRevisionNumber == 0) && (FMinVersionNumber == 0) && !FPreReleaseIsSet && !FNonEFontNoWarnIsSet && !FTrustedModeIsSet;
		return _Result;
	}

}

/// <summary>
/// Adds a free-form text revision stored under REx on top of the base build data.
/// </summary>
public class TElPDFApplicationBuildData : TElPDFBuildData
{
	public TElPDFApplicationBuildData()
	{
		FRevisionNumberEx = SBStrUtils.__Global.EmptyString;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FRevisionNumberEx);
		base.Destroy();
	}

	protected internal string FRevisionNumberEx;
	public string RevisionNumberEx
	{
		get
		{
			return FRevisionNumberEx;
		}

		set
		{
			FRevisionNumberEx = value;
		}

	}

	protected internal override SBPDFCore.TElPDFDictionary CreateDict(TElPDFDocument Doc)
	{
		SBPDFCore.TElPDFDictionary _Result;
		_Result = base.CreateDict(Doc);
		// REx is written only when non-empty, as an encoded text string.
		if ((FRevisionNumberEx != null) && (FRevisionNumberEx.Length > 0))
			SBPDFCore.__Global.AddStringObjectToDictionary(_Result, "REx", SBPDFCore.__Global.EncodeTextString(FRevisionNumberEx), SBPDFCore.TPDFStringEncoding.seBinary);
		return _Result;
	}

	protected internal override void LoadFromDict(SBPDFCore.TElPDFDictionary Dict)
	{
		base.LoadFromDict(Dict);
		// Read after the base has cleared and loaded, so a missing REx replaces any earlier value.
		FRevisionNumberEx = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "REx", false));
	}

	protected internal override void Clear()
	{
		base.Clear();
		FRevisionNumberEx = SBStrUtils.__Global.EmptyString;
	}

	protected internal override bool IsEmpty()
	{
		bool _Result;
		_Result = base.IsEmpty();
		_Result = _Result && ((FRevisionNumberEx == null) || (FRevisionNumberEx.Length == 0));
		return _Result;
	}

}

/// <summary>
/// Adds one optional Preview boolean with the same set-flag rule as the base booleans.
/// </summary>
public class TElPDFSigQBuildData : TElPDFBuildData
{
	protected internal bool FPreview;
	protected internal bool FPreviewIsSet;
	protected internal void SetPreview(bool Value)
	{
		FPreview = Value;
		FPreviewIsSet = true;
	}

	public bool Preview
	{
		get
		{
			return FPreview;
		}

		set
		{
			SetPreview(value);
		}

	}

	/// <summary>
	/// Preview is written only when its IsSet flag is true.
	/// </summary>
	protected internal override SBPDFCore.TElPDFDictionary CreateDict(TElPDFDocument Doc)
	{
		SBPDFCore.TElPDFDictionary _Result;
		_Result = base.CreateDict(Doc);
		if (FPreviewIsSet)
			SBPDFCore.__Global.AddBooleanObjectToDictionary(_Result, "Preview", FPreview);
		return _Result;
	}

	protected internal override void LoadFromDict(SBPDFCore.TElPDFDictionary Dict)
	{
		base.LoadFromDict(Dict);
		SBPDFCore.TElPDFObject t;
		// Runs after base.LoadFromDict and, like the base, returns early on a null Dict.
		if (Dict == null)
			return;
		t = Dict.GetItemByName("Preview");
		if (t is SBPDFCore.TElPDFBoolean)
		{
			FPreview = ((SBPDFCore.TElPDFBoolean) t).Bool;
			FPreviewIsSet = true;
		}

	}

	protected internal override void Clear()
	{
		base.Clear();
		FPreview = false;
		FPreviewIsSet = false;
	}

	/// <summary>
	/// Also requires Preview to be unset, so setting Preview alone makes the object non-empty.
	/// </summary>
	protected internal override bool IsEmpty()
	{
		bool _Result;
		_Result = base.IsEmpty();
		_Result = _Result && !FPreviewIsSet;
		return _Result;
	}

}

/// <summary>
/// The private constructor stops instances from being created outside the class, and the only
/// member is the static DefaultValue. The classes down to TSBPDFAssociatedFileRelationship share
/// this shape.
/// </summary>
internal class TSBPDFSignatureType
{
	public static short DefaultValue;
	TSBPDFSignatureType()
	{
	}

}

internal class TSBPDFTransformMethod
{
	public static short DefaultValue;
	TSBPDFTransformMethod()
	{
	}

}

internal class TSBPDFDigestMethod
{
	public static short DefaultValue;
	TSBPDFDigestMethod()
	{
	}

}

internal class TSBPDFFieldMDPAction
{
	public static short DefaultValue;
	TSBPDFFieldMDPAction()
	{
	}

}

internal class TSBPDFDecryptionMode
{
	public static short DefaultValue;
	TSBPDFDecryptionMode()
	{
	}

}

internal class TSBPDFSignatureRemoveOption
{
	public static short DefaultValue;
	TSBPDFSignatureRemoveOption()
	{
	}

}

internal class TSBPDFSignatureAllowedChange
{
	public static short DefaultValue;
	TSBPDFSignatureAllowedChange()
	{
	}

}

internal class TSBPDFSignatureAllowedChanges
{
	public static short DefaultValue;
	TSBPDFSignatureAllowedChanges()
	{
	}

}

/// <summary>
/// Same shape as the classes above, but DefaultValue here is an int.
/// </summary>
internal class TSBPDFSignatureOption
{
	public static int DefaultValue;
	TSBPDFSignatureOption()
	{
	}

}

internal class TSBPDFSignatureOptions
{
	public static int DefaultValue;
	TSBPDFSignatureOptions()
	{
	}

}

internal class TSBSVDConstraint
{
	public static int DefaultValue;
	TSBSVDConstraint()
	{
	}

}

internal class TSBSVDConstraints
{
	public static int DefaultValue;
	TSBSVDConstraints()
	{
	}

}

internal class TSBPDFFieldFlag
{
	public static int DefaultValue;
	TSBPDFFieldFlag()
	{
	}

}

internal class TSBPDFFieldFlags
{
	public static int DefaultValue;
	TSBPDFFieldFlags()
	{
	}

}

/// <summary>
/// Here DefaultValue is a TElPDFSecurityHandler.MetaClass rather than a number.
/// </summary>
internal class TElPDFSecurityHandlerClass
{
	public static TElPDFSecurityHandler.MetaClass DefaultValue;
	TElPDFSecurityHandlerClass()
	{
	}

}

/// <summary>
/// DefaultValue is a TElPDFEncodingHandler.MetaClass.
/// </summary>
internal class TElPDFEncodingHandlerClass
{
	public static TElPDFEncodingHandler.MetaClass DefaultValue;
	TElPDFEncodingHandlerClass()
	{
	}

}

/// <summary>
/// Same shape again, with a short DefaultValue.
/// </summary>
internal class TSBPDFAssociatedFileRelationship
{
	public static short DefaultValue;
	TSBPDFAssociatedFileRelationship()
	{
	}

}

/// <summary>
/// Same shape with an int DefaultValue.
/// </summary>
internal class TSBPDFAssemblyOption
{
	public static int DefaultValue;
	TSBPDFAssemblyOption()
	{
	}

}

/// <summary>
/// Same shape with an int DefaultValue.
/// </summary>
internal class TSBPDFAssemblyOptions
{
	public static int DefaultValue;
	TSBPDFAssemblyOptions()
	{
	}

}

}
