/*
 * Collects glyph widths for a font and serializes them as a PDF width array. TElPDFMetricW keeps
 * three parallel arrays indexed up to FCount, and Add and AddRange append to all three.
 * CreateWidthArray then walks the entries in insertion order and never sorts them.
 * TElPDFSignatureWidgetText is a separate holder for the text, font and position values of a
 * signature widget.
 */
using SBUtils;
using SBBaseClasses;

namespace SBPDF
{
	/// <summary>
	/// Each entry is either a single CID, marked by a last CID of 0, or an inclusive CID range that
	/// shares one width.
	/// </summary>
	public class TElPDFMetricW : TSBDisposableBase
	{
		protected internal int FCount;
		protected internal int[] FCIDFirst;
		protected internal int[] FCIDLast;
		protected internal int[] FWidth;
		/// <summary>
		/// Builds the array in the form "c [w1 w2 ...] first last w". For example, Add(10,500),
		/// Add(11,600) and AddRange(20,30,1000) give "10 [500 600] 20 30 1000". With no entries the
		/// array is empty.
		/// </summary>
		protected internal SBPDFCore.TElPDFArray CreateWidthArray(TElPDFDocument Doc)
		{
			SBPDFCore.TElPDFArray Result = default(SBPDFCore.TElPDFArray);
			SBPDFCore.TElPDFReal ValW = default(SBPDFCore.TElPDFReal);
			int i = 0;
			int j = 0;
			int TmpCorVariable1 = 0;
			Result = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
			
			Result.Before = SBUtils.__Global.EmptyArray();
			Result.After = SBUtils.__Global.BytesOfString(Doc.FPDFFile.NewLine);
			Result.Between = ((byte[])(SBConstants.__Global.SpaceByteArray));
			// Rendering stays off while elements are added and is switched on at the end.
			Result.Render = false;
			
			
			TmpCorVariable1 = FCount - 1;
			i = 0;
			if (i <= TmpCorVariable1)
			{
				TmpCorVariable1++;
				do 
				{
					// A last CID of 0 marks a single-CID entry, so AddRange with Last 0 is emitted
					// this way too.
					if (FCIDLast[i] == 0)
					{
						ValW = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
						
						ValW.IntValue = FCIDFirst[i];
						ValW.After = SBUtils.__Global.EmptyArray();
						Result.Add(ValW);
						
						SBPDFCore.TElPDFArray ValArray = new SBPDFCore.TElPDFArray(Doc.FPDFFile);
						
						ValArray.Render = true;
						ValArray.Between = ((byte[])(SBConstants.__Global.SpaceByteArray));
						ValArray.Before = SBUtils.__Global.EmptyArray();
						ValArray.After = SBUtils.__Global.EmptyArray();
						SBPDFCore.__Global.AddIntObjectToArray(ValArray, FWidth[i]);
						// Following single entries are merged into the same bracket only while
						// their CIDs rise by exactly one. Out-of-order adds start a new group.
						while (((i + 1 < FCount) && (FCIDLast[i + 1] == 0)) && (FCIDFirst[i + 1] == (FCIDFirst[i] + 1)))
						{
							i++;
							SBPDFCore.__Global.AddIntObjectToArray(ValArray, FWidth[i]);
						}
						{
							int TmpCorVariable0 = (int)((int)(ValArray.Count - 1L));
							j = 0;
							if (j <= TmpCorVariable0)
							{
								TmpCorVariable0++;
								do 
								{
									// Every width in the bracket gets an empty trailing separator,
									// like the values added directly to Result.
									ValArray[j].After = SBUtils.__Global.EmptyArray();
									j++;
								}
								while (j != TmpCorVariable0);
							}
						}
						Result.Add(ValArray);
					}
					else
					{
						// A range entry becomes three plain numbers: first CID, last CID and
						// width.
						ValW = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
						ValW.IntValue = FCIDFirst[i];
						ValW.After = SBUtils.__Global.EmptyArray();
						Result.Add(ValW);
						
						ValW = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
						ValW.IntValue = FCIDLast[i];
						ValW.After = SBUtils.__Global.EmptyArray();
						Result.Add(ValW);
						
						ValW = new SBPDFCore.TElPDFReal(Doc.FPDFFile);
						ValW.IntValue = FWidth[i];
						ValW.After = SBUtils.__Global.EmptyArray();
						Result.Add(ValW);
					}
					i++;
				}
				while (i != TmpCorVariable1);
			}
			
			Result.Render = true;
			return Result;
		}
		
		public TElPDFMetricW()
			: base()
		{
			SBUtils.__Global.SetLength(ref FCIDFirst, 0);
			SBUtils.__Global.SetLength(ref FCIDLast, 0);
			SBUtils.__Global.SetLength(ref FWidth, 0);
			FCount = 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FCIDFirst);
			SBUtils.__Global.ReleaseArray(ref FCIDLast);
			SBUtils.__Global.ReleaseArray(ref FWidth);
			base.Destroy();
		}
		
		public void Add(int CID, int Width)
		{
			// Capacity grows by about a quarter plus one, only when full: 0 becomes 1, and a full
			// 4 becomes 6. The three arrays are resized together so they stay the same length.
			if (FCount >= ((FWidth == null) ? 0 : (FWidth.Length)))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = CID;
			// Zero is the single-entry marker that CreateWidthArray tests.
			FCIDLast[FCount] = 0;
			FWidth[FCount] = Width;
			FCount++;
		}
		
		public void AddRange(int First, int Last, int Width)
		{
			if (FCount >= ((FWidth == null) ? 0 : (FWidth.Length)))
			{
				SBUtils.__Global.SetLength(ref FCIDFirst, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FCIDLast, FCount + (FCount >> 2) + 1);
				SBUtils.__Global.SetLength(ref FWidth, FCount + (FCount >> 2) + 1);
			}
			FCIDFirst[FCount] = First;
			FCIDLast[FCount] = Last;
			FWidth[FCount] = Width;
			FCount++;
		}
	}

	
	/// <summary>
	/// Holds one text item for a signature widget: its string, custom data, font resource name,
	/// font sizes and position. The properties read and write the fields directly, with no checks.
	/// </summary>
	public class TElPDFSignatureWidgetText : TSBDisposableBase
	{
		internal string FText;
		internal string FCustomData;
		internal string FFontResourceName;
		internal double FFontSizeX;
		internal double FFontSizeY;
		internal double FX;
		internal double FY;
		public TElPDFSignatureWidgetText()
			: base()
		{
			FText = SBStrUtils.__Global.EmptyString;
			FCustomData = SBStrUtils.__Global.EmptyString;
			// The font resource name defaults to "T1_0". Sizes and coordinates start at 0.
			FFontResourceName = "T1_0";
			FFontSizeX = 0.0;
			FFontSizeY = 0.0;
			FX = 0.0;
			FY = 0.0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FText);
			SBUtils.__Global.ReleaseString(ref FCustomData);
			SBUtils.__Global.ReleaseString(ref FFontResourceName);
			base.Destroy();
		}
		
		public string Text
		{
			get
			{
				return FText;
			}
			set
			{
				FText = value;
			}
		}
		public double FontSizeX
		{
			get
			{
				return FFontSizeX;
			}
			set
			{
				FFontSizeX = value;
			}
		}
		public double FontSizeY
		{
			get
			{
				return FFontSizeY;
			}
			set
			{
				FFontSizeY = value;
			}
		}
		public double X
		{
			get
			{
				return FX;
			}
			set
			{
				FX = value;
			}
		}
		public double Y
		{
			get
			{
				return FY;
			}
			set
			{
				FY = value;
			}
		}
		public string FontResourceName
		{
			get
			{
				return FFontResourceName;
			}
			set
			{
				FFontResourceName = value;
			}
		}
		public string CustomData
		{
			get
			{
				return FCustomData;
			}
			set
			{
				FCustomData = value;
			}
		}
	}


}
