/*
 * Holds the settings for how a PDF signature widget looks and where it goes: flags, captions,
 * sizes, offsets, font sizes, rotation, background options, and one placement flag per page. It
 * also owns lists of fonts, font objects and images; Destroy and the Clear methods free every item
 * in them. The constructor sizes the per-page flag array from FOwner.FOwner.PageInfoCount.
 * ShowOnAllPages, ShowOnMoreThanOnePage and the PagesToPlaceOn indexer all read or change that one
 * array. AddFont can switch string encoding, and the placed form of AddImage also appends a
 * drawing entry to CustomText.
 */
using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBLists;
using SBPDFCore;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBRandom.__Global;
using static SBPDF.__Global;

namespace SBPDF
{
#region (ElPDFSignatureWidgetProps.pas)
// -- Types ------------------------------------------------
public class TElPDFSignatureWidgetProps : TSBDisposableBase
{
	/// <summary>
	/// Owning signature; may be null. The constructor reads FOwner.FOwner.PageInfoCount through it
	/// to size FPagesToPlaceOn, and falls back to an empty array when either link is null.
	/// </summary>
	internal TElPDFSignature FOwner;
	
	//  Print/preview options
	internal bool FPrint;
	
	internal bool FNoZoom;
	
	internal bool FNoRotate;
	
	internal bool FNoView;
	
	internal bool FReadOnly;
	
	internal bool FLocked;
	
	internal bool FToggleNoView;
	
	internal bool FLockedContents;
	
	internal bool FShowTimestamp;
	
	internal string FHeader;
	
	internal string FSignerInfo;
	
	internal string FAlgoInfo;
	
	internal bool FAutoAdjustEncoding;
	
	internal bool FAutoText;
	
	internal bool FAutoFontSize;
	
	internal bool FAutoSize;
	
	internal bool FAutoPos;
	
	internal bool FAutoStretchBackground;
	
	internal bool FAutoRotate;
	
	internal int FWidth;
	
	internal int FHeight;
	
	internal int FOffsetX;
	
	internal int FOffsetY;
	
	internal TSBPDFWidgetPositionAnchor FPositionAnchor;
	
	internal double FTitleFontSize;
	
	internal double FTimestampFontSize;
	
	internal double FSectionTitleFontSize;
	
	internal double FSectionTextFontSize;
	
	internal TElPDFImage FBackground;
	
	internal TSBPDFWidgetBackgroundStyle FBackgroundStyle;
	
	internal TSBPDFWidgetBackgroundPosition FBackgroundPosition;
	
	internal double FStretchX;
	
	internal double FStretchY;
	
	internal double FBackgroundOffsetX;
	
	internal double FBackgroundOffsetY;
	
	internal int FRotate;
	
	internal string FSignerCaption;
	
	internal string FAlgorithmCaption;
	
	internal string FDateCaptionFormat;
	
	internal byte[] FCustomAppearance;
	
	internal bool FIgnoreExistingAppearance;
	
	internal bool FUseExistingSize;
	
	/// <summary>
	/// Fonts handed to AddFont; ClearFonts and Destroy free each entry, so the list owns them.
	/// </summary>
	internal ArrayList FFontList;
	
	/// <summary>
	/// Font objects handed to AddFontObject; owned and freed the same way as FFontList.
	/// </summary>
	internal ArrayList FFontObjectList;
	
	/// <summary>
	/// Images handed to either AddImage overload; owned and freed by ClearImages and Destroy.
	/// </summary>
	internal ArrayList FImageList;
	
	//  Text settings
	internal TElPDFSignatureWidgetTextList FCustomText;
	
	/// <summary>
	/// One flag per page, with its length fixed in the constructor; nothing in this class resizes
	/// it, so the indexer's valid range is 0 to PageInfoCount-1 at construction time.
	/// </summary>
	internal bool[] FPagesToPlaceOn;
	
	//  Unicode (UTF-16BE) vs ANSI encoding settings
	internal bool FSaveStringsInUnicodeEncoding;
	
	internal bool FHideDefaultText;
	
	internal bool FCompressWidgetData;
	
	internal string FCustomBackgroundContentStream;
	
	//  Digsig settings
	internal bool FShowVisualStatus;
	
	internal string FCustomVisualStatusMatrix;
	
	internal DateTime FSigningTime;
	
	internal bool FUseLegacyVisualStyle;
	
	internal TSBPDFConvertStringToAnsiEvent FOnConvertStringToAnsi;
	
	internal TSBPDFLookupGlyphNameEvent FOnLookupGlyphName;
	
	internal TSBPDFLookupGlyphWidthEvent FOnLookupGlyphWidth;
	
	/// <summary>
	/// Returns false at the first page whose flag is clear, otherwise true; for [true,false,true]
	/// it stops at index 1. An empty or null array also gives true because the loop never runs.
	/// </summary>
	internal bool GetShowOnAllPages()
	{
		bool result;
		int i;
		int Stop;
		bool[] tempArray = FPagesToPlaceOn;
		int tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
		Stop = tempLength - 1;
		i = 0;
		// Stop starts as the last index and is bumped to an exclusive bound before the do-while,
		// so a zero-length array skips the loop entirely instead of running it once.
		if (i <= Stop)
		{
			Stop++;
			do
			{
				if (!FPagesToPlaceOn[i])
				{
					result = false;
					return result;
				}
				i++;
			}
			while (i != Stop);
		}
		result = true;
		return result;
	}
	
	/// <summary>
	/// True sets every flag. False keeps only the first page that was set and clears the rest, so
	/// [false,true,true] becomes [false,true,false]. If no flag was set and pages exist, page 0 is
	/// chosen, so [false,false] becomes [true,false]; turning this off never leaves a non-empty
	/// array with no page selected.
	/// </summary>
	internal void SetShowOnAllPages(bool Value)
	{
		int i;
		int j;
		int Stop;
		if (Value)
		{
			bool[] tempArray = FPagesToPlaceOn;
			int tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
			Stop = tempLength - 1;
			i = 0;
			if (i <= Stop)
			{
				Stop++;
				do
				{
					FPagesToPlaceOn[i] = true;
					i++;
				}
				while (i != Stop);
			}
		}
		else
		{
			j = -1;
			bool[] tempArray2 = FPagesToPlaceOn;
			int tempLength2 = ((tempArray2 == null) ? (0) : (tempArray2.Length));
			Stop = tempLength2 - 1;
			i = 0;
			if (i <= Stop)
			{
				Stop++;
				do
				{
					// j captures the index of the first set flag only; every later flag is
					// cleared, and clear flags before j are simply rewritten as false.
					if ((j < 0) && FPagesToPlaceOn[i])
					{
						j = i;
					}
					else
					{
						FPagesToPlaceOn[i] = false;
					}
					i++;
				}
				while (i != Stop);
			}
			bool checkResult;
			{
				// The fallback to page 0 applies only when no flag was set and the array is
				// non-empty; with zero pages there is no slot to set.
				if (j < 0)
				{
					bool[] tempArray3 = FPagesToPlaceOn;
					int tempLength3 = ((tempArray3 == null) ? (0) : (tempArray3.Length));
					checkResult = tempLength3 > 0;
				}
				else
				{
					checkResult = false;
				}
			}
			if (checkResult)
			{
				FPagesToPlaceOn[0] = true;
			}
		}
	}
	
	/// <summary>
	/// Normalises the angle into 0..359 before checking it. C# % keeps the sign, so -90 gives -90,
	/// then +360 gives 270; 450 gives 90 and 720 gives 0. Anything not a multiple of 90, such as
	/// 45, throws and leaves FRotate unchanged.
	/// </summary>
	internal void SetRotate(int Value)
	{
		Value %= 360;
		if (Value < 0)
		{
			Value += 360;
		}
		if (Value != 0 && Value != 90 && Value != 180 && Value != 270)
		{
			throw new EElPDFError(720900, "The number of degrees must be a multiple of 90.");
		}
		FRotate = Value;
	}
	
	/// <summary>
	/// Counts set flags and returns true as soon as a second one appears, so [true,false,true]
	/// returns true at index 2. Zero or one set flag, or an empty array, gives false.
	/// </summary>
	internal bool ShowOnMoreThanOnePage()
	{
		bool result;
		int i;
		int TrueFlagsCount;
		int Stop;
		TrueFlagsCount = 0;
		bool[] tempArray = FPagesToPlaceOn;
		int tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
		Stop = tempLength - 1;
		i = 0;
		if (i <= Stop)
		{
			Stop++;
			do
			{
				if (FPagesToPlaceOn[i])
				{
					if (TrueFlagsCount > 0)
					{
						result = true;
						return result;
					}
					else
					{
						++TrueFlagsCount;
					}
				}
				i++;
			}
			while (i != Stop);
		}
		result = false;
		return result;
	}
	
	/// <summary>
	/// Length of the per-page array, or 0 when it is null.
	/// </summary>
	internal int GetPagesToPlaceOnCount()
	{
		int result;
		bool[] tempArray = FPagesToPlaceOn;
		int tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
		result = tempLength;
		return result;
	}
	
	/// <summary>
	/// Null is treated as length 0, so every index then throws; negative or too-large indices also
	/// throw instead of raising the runtime's own index exception.
	/// </summary>
	internal bool GetPagesToPlaceOn(int Index)
	{
		bool result;
		bool checkResult;
		{
			if (Index >= 0)
			{
				int tempLength;
				bool[] tempArray = FPagesToPlaceOn;
				tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
				checkResult = Index < tempLength;
			}
			else
			{
				checkResult = false;
			}
		}
		if (checkResult)
		{
			result = FPagesToPlaceOn[Index];
		}
		else
		{
			throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
		}
		return result;
	}
	
	/// <summary>
	/// Same bounds rule as GetPagesToPlaceOn; a rejected index throws before anything is written.
	/// </summary>
	internal void SetPagesToPlaceOn(int Index, bool Value)
	{
		bool checkResult;
		{
			if (Index >= 0)
			{
				int tempLength;
				bool[] tempArray = FPagesToPlaceOn;
				tempLength = ((tempArray == null) ? (0) : (tempArray.Length));
				checkResult = Index < tempLength;
			}
			else
			{
				checkResult = false;
			}
		}
		if (checkResult)
		{
			FPagesToPlaceOn[Index] = Value;
		}
		else
		{
			throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
		}
	}
	
	/// <summary>
	/// Sets defaults: printing and locking on, automatic text, size, position, font size, encoding
	/// and background stretching on, a 70 by 70 widget, legacy visual style, and English signer and
	/// algorithm captions. The background image and the three lists are created here and owned by
	/// this instance.
	/// </summary>
	public TElPDFSignatureWidgetProps(TElPDFSignature Owner)
	{
		this.FOwner = Owner;
		FPrint = true;
		FLocked = true;
		FNoZoom = false;
		FNoRotate = false;
		FNoView = false;
		FReadOnly = false;
		FToggleNoView = false;
		FLockedContents = false;
		FHeader = EmptyString;
		FSignerInfo = EmptyString;
		FAlgoInfo = EmptyString;
		FAutoAdjustEncoding = true;
		FAutoText = true;
		FAutoFontSize = true;
		FAutoSize = true;
		FAutoPos = true;
		FAutoStretchBackground = true;
		FAutoRotate = false;
		FShowTimestamp = true;
		FWidth = 70;
		FHeight = 70;
		FOffsetX = 0;
		FOffsetY = 0;
		FPositionAnchor = TSBPDFWidgetPositionAnchor.ppaDefault;
		FTitleFontSize = 8.77;
		FTimestampFontSize = 4.89;
		FSectionTitleFontSize = 7;
		FSectionTextFontSize = 5;
		FBackground = new TElPDFImage();
		FBackgroundStyle = TSBPDFWidgetBackgroundStyle.pbsDefault;
		FStretchX = 66;
		FStretchY = 66;
		FBackgroundPosition = TSBPDFWidgetBackgroundPosition.pbpCenter;
		FBackgroundOffsetX = 0;
		FBackgroundOffsetY = 0;
		FRotate = 0;
		FSignerCaption = "Signer:";
		FAlgorithmCaption = "Public key:";
		FDateCaptionFormat = EmptyString;
		SetLength(ref FCustomAppearance, 0);
		FIgnoreExistingAppearance = false;
		FUseExistingSize = false;
		FFontList = new ArrayList();
		FFontObjectList = new ArrayList();
		FImageList = new ArrayList();
		// Without both owner links there are no pages: ShowOnAllPages then reports true,
		// ShowOnMoreThanOnePage false, and every indexer access throws.
		if (FOwner != null && FOwner.FOwner != null)
		{
			SetLength(ref FPagesToPlaceOn, FOwner.FOwner.PageInfoCount);
		}
		else
		{
			SetLength(ref FPagesToPlaceOn, 0);
		}
		FSaveStringsInUnicodeEncoding = false;
		FCustomText = new TElPDFSignatureWidgetTextList();
		FHideDefaultText = false;
		FCompressWidgetData = false;
		FCustomBackgroundContentStream = EmptyString;
		FShowVisualStatus = false;
		FCustomVisualStatusMatrix = EmptyString;
		FSigningTime = EmptyDateTime();
		FUseLegacyVisualStyle = true;
	}
	
	/// <summary>
	/// Each Clear call must come before its list is released, because it walks that list to free
	/// the items. The temp-object pattern exists because FreeAndNil takes a ref object; its result
	/// is cast back into the typed field.
	/// </summary>
	public override void Destroy()
	{
		object tempObj = FCustomText;
		FreeAndNil(ref tempObj);
		FCustomText = (TElPDFSignatureWidgetTextList)tempObj;
		object tempObj2 = FBackground;
		FreeAndNil(ref tempObj2);
		FBackground = (TElPDFImage)tempObj2;
		ClearFonts();
		object tempObj3 = FFontList;
		FreeAndNil(ref tempObj3);
		FFontList = (ArrayList)tempObj3;
		ClearFontObjects();
		object tempObj4 = FFontObjectList;
		FreeAndNil(ref tempObj4);
		FFontObjectList = (ArrayList)tempObj4;
		ClearImages();
		object tempObj5 = FImageList;
		FreeAndNil(ref tempObj5);
		FImageList = (ArrayList)tempObj5;
		ReleaseString(ref FHeader);
		ReleaseString(ref FSignerInfo);
		ReleaseString(ref FAlgoInfo);
		ReleaseString(ref FSignerCaption);
		ReleaseString(ref FAlgorithmCaption);
		ReleaseString(ref FDateCaptionFormat);
		ReleaseArray(ref FCustomAppearance);
		ReleaseArray(ref FPagesToPlaceOn);
		ReleaseString(ref FCustomBackgroundContentStream);
		ReleaseString(ref FCustomVisualStatusMatrix);
		base.Destroy();
	}
	
	/// <summary>
	/// Adding a CID font forces Unicode string encoding and turns AutoAdjustEncoding off,
	/// overriding earlier settings. Setting those properties after the call overrides them again,
	/// so call order matters.
	/// </summary>
	public void AddFont(TElPDFCustomFont Font)
	{
		FFontList.Add(Font);
		if (Font is TElPDFCIDFont)
		{
			FSaveStringsInUnicodeEncoding = true;
			FAutoAdjustEncoding = false;
		}
	}
	
	/// <summary>
	/// Stores the object in the owned list; it is freed by ClearFontObjects or Destroy.
	/// </summary>
	public void AddFontObject(TElPDFCustomFontObject FontObject)
	{
		FFontObjectList.Add(FontObject);
	}
	
	/// <summary>
	/// Registers the image only; nothing is drawn for it unless something else references its
	/// resource name.
	/// </summary>
	public void AddImage(TElPDFImage Image)
	{
		FImageList.Add(Image);
	}
	
	/// <summary>
	/// Registers the image and adds a CustomText entry that draws it. An image with a null or empty
	/// ResourceName gets "ImgRes" followed by a number from SBRndGenerate, so the drawing command
	/// has a name to refer to.
	/// </summary>
	public void AddImage(TElPDFImage Image, double X, double Y, double SizeX, double SizeY)
	{
		FImageList.Add(Image);
		string tempStr = Image.ResourceName;
		int tempLength;
		if (tempStr != null)
		{
			tempLength = tempStr.Length;
		}
		else
		{
			tempLength = 0;
		}
		if (tempLength == 0)
		{
			Image.ResourceName = "ImgRes" + IntToStr((long)SBRndGenerate((uint)(1000000000)));
		}
		// CustomText.Add returns the new entry's index, which is then used to set its raw content.
		int Index = CustomText.Add();
		// Builds a PDF content-stream fragment. q saves the graphics state, cm applies the matrix
		// built from size and position, Do paints the named image, and Q restores the state, so
		// the matrix does not affect later drawing. For an image named Img1 the text is "q
		// <matrix> cm /Img1 Do Q".
		CustomText[Index].CustomData = string.Format("q {0} cm /{1} Do Q\r\n", new object[]{FormatTransformationMatrix(SizeX, SizeY, X, Y), Image.ResourceName});
	}
	
	/// <summary>
	/// Frees every font and nulls its slot before emptying the list; fonts passed to AddFont must
	/// not be used after this call.
	/// </summary>
	public void ClearFonts()
	{
		int i;
		int Stop;
		Stop = FFontList.Count - 1;
		i = 0;
		if (i <= Stop)
		{
			Stop++;
			do
			{
				(FFontList[i] as TElPDFCustomFont).Free();
				FFontList[i] = null;
				i++;
			}
			while (i != Stop);
		}
		FFontList.Clear();
	}
	
	/// <summary>
	/// Same free-then-clear sequence as ClearFonts, applied to the font objects.
	/// </summary>
	public void ClearFontObjects()
	{
		int i;
		int Stop;
		Stop = FFontObjectList.Count - 1;
		i = 0;
		if (i <= Stop)
		{
			Stop++;
			do
			{
				(FFontObjectList[i] as TElPDFCustomFontObject).Free();
				FFontObjectList[i] = null;
				i++;
			}
			while (i != Stop);
		}
		FFontObjectList.Clear();
	}
	
	/// <summary>
	/// Same free-then-clear sequence, applied to the images; this includes images added through the
	/// placed AddImage, whose CustomText entries still name them.
	/// </summary>
	public void ClearImages()
	{
		int i;
		int Stop;
		Stop = FImageList.Count - 1;
		i = 0;
		if (i <= Stop)
		{
			Stop++;
			do
			{
				(FImageList[i] as TElPDFImage).Free();
				FImageList[i] = null;
				i++;
			}
			while (i != Stop);
		}
		FImageList.Clear();
	}
	
	public string AlgorithmInfo
	{
		get
		{
			return FAlgoInfo;
		}
		set
		{
			FAlgoInfo = value;
		}
	}
	
	public bool AutoAdjustEncoding
	{
		get
		{
			return FAutoAdjustEncoding;
		}
		set
		{
			FAutoAdjustEncoding = value;
		}
	}
	
	public bool AutoText
	{
		get
		{
			return FAutoText;
		}
		set
		{
			FAutoText = value;
		}
	}
	
	public bool AutoFontSize
	{
		get
		{
			return FAutoFontSize;
		}
		set
		{
			FAutoFontSize = value;
		}
	}
	
	public bool AutoSize
	{
		get
		{
			return FAutoSize;
		}
		set
		{
			FAutoSize = value;
		}
	}
	
	public bool AutoPos
	{
		get
		{
			return FAutoPos;
		}
		set
		{
			FAutoPos = value;
		}
	}
	
	public bool AutoStretchBackground
	{
		get
		{
			return FAutoStretchBackground;
		}
		set
		{
			FAutoStretchBackground = value;
		}
	}
	
	public string Header
	{
		get
		{
			return FHeader;
		}
		set
		{
			FHeader = value;
		}
	}
	
	public int Height
	{
		get
		{
			return FHeight;
		}
		set
		{
			FHeight = value;
		}
	}
	
	public bool Locked
	{
		get
		{
			return FLocked;
		}
		set
		{
			FLocked = value;
		}
	}
	
	public bool LockedContents
	{
		get
		{
			return FLockedContents;
		}
		set
		{
			FLockedContents = value;
		}
	}
	
	public bool NoRotate
	{
		get
		{
			return FNoRotate;
		}
		set
		{
			FNoRotate = value;
		}
	}
	
	public bool NoView
	{
		get
		{
			return FNoView;
		}
		set
		{
			FNoView = value;
		}
	}
	
	public bool NoZoom
	{
		get
		{
			return FNoZoom;
		}
		set
		{
			FNoZoom = value;
		}
	}
	
	public bool Print
	{
		get
		{
			return FPrint;
		}
		set
		{
			FPrint = value;
		}
	}
	
	public bool ReadOnly
	{
		get
		{
			return FReadOnly;
		}
		set
		{
			FReadOnly = value;
		}
	}
	
	public bool ToggleNoView
	{
		get
		{
			return FToggleNoView;
		}
		set
		{
			FToggleNoView = value;
		}
	}
	
	public bool ShowTimestamp
	{
		get
		{
			return FShowTimestamp;
		}
		set
		{
			FShowTimestamp = value;
		}
	}
	
	public string SignerInfo
	{
		get
		{
			return FSignerInfo;
		}
		set
		{
			FSignerInfo = value;
		}
	}
	
	public int Width
	{
		get
		{
			return FWidth;
		}
		set
		{
			FWidth = value;
		}
	}
	
	public int OffsetX
	{
		get
		{
			return FOffsetX;
		}
		set
		{
			FOffsetX = value;
		}
	}
	
	public int OffsetY
	{
		get
		{
			return FOffsetY;
		}
		set
		{
			FOffsetY = value;
		}
	}
	
	public TSBPDFWidgetPositionAnchor PositionAnchor
	{
		get
		{
			return FPositionAnchor;
		}
		set
		{
			FPositionAnchor = value;
		}
	}
	
	public double TitleFontSize
	{
		get
		{
			return FTitleFontSize;
		}
		set
		{
			FTitleFontSize = value;
		}
	}
	
	public double TimestampFontSize
	{
		get
		{
			return FTimestampFontSize;
		}
		set
		{
			FTimestampFontSize = value;
		}
	}
	
	public double SectionTitleFontSize
	{
		get
		{
			return FSectionTitleFontSize;
		}
		set
		{
			FSectionTitleFontSize = value;
		}
	}
	
	public double SectionTextFontSize
	{
		get
		{
			return FSectionTextFontSize;
		}
		set
		{
			FSectionTextFontSize = value;
		}
	}
	
	/// <summary>
	/// No setter: the image is created in the constructor and freed in Destroy, so callers
	/// configure it in place.
	/// </summary>
	public TElPDFImage Background
	{
		get
		{
			return FBackground;
		}
	}
	
	public TSBPDFWidgetBackgroundStyle BackgroundStyle
	{
		get
		{
			return FBackgroundStyle;
		}
		set
		{
			FBackgroundStyle = value;
		}
	}
	
	public double StretchX
	{
		get
		{
			return FStretchX;
		}
		set
		{
			FStretchX = value;
		}
	}
	
	public double StretchY
	{
		get
		{
			return FStretchY;
		}
		set
		{
			FStretchY = value;
		}
	}
	
	public TSBPDFWidgetBackgroundPosition BackgroundPosition
	{
		get
		{
			return FBackgroundPosition;
		}
		set
		{
			FBackgroundPosition = value;
		}
	}
	
	public double BackgroundOffsetX
	{
		get
		{
			return FBackgroundOffsetX;
		}
		set
		{
			FBackgroundOffsetX = value;
		}
	}
	
	public double BackgroundOffsetY
	{
		get
		{
			return FBackgroundOffsetY;
		}
		set
		{
			FBackgroundOffsetY = value;
		}
	}
	
	/// <summary>
	/// The setter goes through SetRotate, so only multiples of 90 are accepted, and they are stored
	/// in the range 0 to 270.
	/// </summary>
	public int Rotate
	{
		get
		{
			return FRotate;
		}
		set
		{
			SetRotate(value);
		}
	}
	
	public bool AutoRotate
	{
		get
		{
			return FAutoRotate;
		}
		set
		{
			FAutoRotate = value;
		}
	}
	
	public string SignerCaption
	{
		get
		{
			return FSignerCaption;
		}
		set
		{
			FSignerCaption = value;
		}
	}
	
	public string AlgorithmCaption
	{
		get
		{
			return FAlgorithmCaption;
		}
		set
		{
			FAlgorithmCaption = value;
		}
	}
	
	public string DateCaptionFormat
	{
		get
		{
			return FDateCaptionFormat;
		}
		set
		{
			FDateCaptionFormat = value;
		}
	}
	
	/// <summary>
	/// The setter stores the caller's array reference itself; later changes to that array show
	/// through here.
	/// </summary>
	public byte[] CustomAppearance
	{
		get
		{
			return FCustomAppearance;
		}
		set
		{
			FCustomAppearance = value;
		}
	}
	
	/// <summary>
	/// No setter: the list is created in the constructor, filled by callers and by the placed
	/// AddImage, and freed in Destroy.
	/// </summary>
	public TElPDFSignatureWidgetTextList CustomText
	{
		get
		{
			return FCustomText;
		}
	}
	
	public bool HideDefaultText
	{
		get
		{
			return FHideDefaultText;
		}
		set
		{
			FHideDefaultText = value;
		}
	}
	
	public bool CompressWidgetData
	{
		get
		{
			return FCompressWidgetData;
		}
		set
		{
			FCompressWidgetData = value;
		}
	}
	
	public string CustomBackgroundContentStream
	{
		get
		{
			return FCustomBackgroundContentStream;
		}
		set
		{
			FCustomBackgroundContentStream = value;
		}
	}
	
	public bool ShowVisualStatus
	{
		get
		{
			return FShowVisualStatus;
		}
		set
		{
			FShowVisualStatus = value;
		}
	}
	
	public string CustomVisualStatusMatrix
	{
		get
		{
			return FCustomVisualStatusMatrix;
		}
		set
		{
			FCustomVisualStatusMatrix = value;
		}
	}
	
	public DateTime SigningTime
	{
		get
		{
			return FSigningTime;
		}
		set
		{
			FSigningTime = value;
		}
	}
	
	public bool UseLegacyVisualStyle
	{
		get
		{
			return FUseLegacyVisualStyle;
		}
		set
		{
			FUseLegacyVisualStyle = value;
		}
	}
	
	public bool IgnoreExistingAppearance
	{
		get
		{
			return FIgnoreExistingAppearance;
		}
		set
		{
			FIgnoreExistingAppearance = value;
		}
	}
	
	public bool UseExistingSize
	{
		get
		{
			return FUseExistingSize;
		}
		set
		{
			FUseExistingSize = value;
		}
	}
	
	/// <summary>
	/// Not stored: computed from and written into the per-page flags, with the behaviour of
	/// GetShowOnAllPages and SetShowOnAllPages.
	/// </summary>
	public bool ShowOnAllPages
	{
		get
		{
			return GetShowOnAllPages();
		}
		set
		{
			SetShowOnAllPages(value);
		}
	}
	
	public int PagesToPlaceOnCount
	{
		get
		{
			return GetPagesToPlaceOnCount();
		}
	}
	
	/// <summary>
	/// IndexerName exposes this indexer as PagesToPlaceOn to languages that use named indexed
	/// properties; reads and writes are bounds-checked.
	/// </summary>
	[IndexerName("PagesToPlaceOn")]
	public bool this[int Index]
	{
		get
		{
			return GetPagesToPlaceOn(Index);
		}
		set
		{
			SetPagesToPlaceOn(Index, value);
		}
	}
	
	/// <summary>
	/// AddFont sets this to true when a CID font is added; it can be set back afterwards.
	/// </summary>
	public bool SaveStringsInUnicodeEncoding
	{
		get
		{
			return FSaveStringsInUnicodeEncoding;
		}
		set
		{
			FSaveStringsInUnicodeEncoding = value;
		}
	}
	
	/// <summary>
	/// Custom accessors use Delegate.Combine and Remove, so several handlers can be attached and
	/// each one removed separately.
	/// </summary>
	public event TSBPDFConvertStringToAnsiEvent OnConvertStringToAnsi
	{
		add
		{
			FOnConvertStringToAnsi = (TSBPDFConvertStringToAnsiEvent)Delegate.Combine(FOnConvertStringToAnsi, value);
		}
		remove
		{
			FOnConvertStringToAnsi = (TSBPDFConvertStringToAnsiEvent)Delegate.Remove(FOnConvertStringToAnsi, value);
		}
	}
	
	public event TSBPDFLookupGlyphNameEvent OnLookupGlyphName
	{
		add
		{
			FOnLookupGlyphName = (TSBPDFLookupGlyphNameEvent)Delegate.Combine(FOnLookupGlyphName, value);
		}
		remove
		{
			FOnLookupGlyphName = (TSBPDFLookupGlyphNameEvent)Delegate.Remove(FOnLookupGlyphName, value);
		}
	}
	
	public event TSBPDFLookupGlyphWidthEvent OnLookupGlyphWidth
	{
		add
		{
			FOnLookupGlyphWidth = (TSBPDFLookupGlyphWidthEvent)Delegate.Combine(FOnLookupGlyphWidth, value);
		}
		remove
		{
			FOnLookupGlyphWidth = (TSBPDFLookupGlyphWidthEvent)Delegate.Remove(FOnLookupGlyphWidth, value);
		}
	}
}
#endregion

}
