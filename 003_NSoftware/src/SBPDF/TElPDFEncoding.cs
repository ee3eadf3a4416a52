/*
 * Models a PDF font encoding as an optional base encoding name plus 256 per-code glyph name
 * overrides. It renders these into an Encoding dictionary whose Differences array lists only the
 * codes that are set.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBPDFCore;

namespace SBPDF
{
	public class TElPDFEncoding : TElPDFCustomFontObject
	{
		protected internal string FBaseEncoding;
		protected internal string[] FDifferences;

		/// <summary>
		/// BaseEncoding is written only when non-empty, and Differences only if some entry is
		/// non-empty. Each run of consecutive non-empty codes starts with its first code number,
		/// followed by the names. With entries 65="A1", 66="B1" and 70="C", the array is [65 /A1
		/// /B1 70 /C].
		/// </summary>
		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFDictionary result = new TElPDFDictionary(Doc.FPDFFile);
			result.Render = true;
			SBPDFCore.Unit.AddNameObjectToDictionary(result, "Type", "Encoding");
			if (((FBaseEncoding != null) ? (FBaseEncoding.Length) : (0)) > 0)
			{
				SBPDFCore.Unit.AddNameObjectToDictionary(result, "BaseEncoding", FBaseEncoding);
			}
			bool hasdifferences = false;
			int i = 0;
			int stop = ((FDifferences != null) ? (((string[])(FDifferences)).Length) : (0)) - 1;
			if (i <= stop)
			{
				do
				{
					if ((((FDifferences[i] != null) ? (FDifferences[i].Length) : (0))) > 0)
					{
						hasdifferences = true;
						break;
					}
					i++;
				}
				while (i <= stop);
			}
			if (hasdifferences)
			{
				TElPDFArray NewArray = new TElPDFArray(Doc.FPDFFile);
				NewArray.Render = true;
				result.Add(SBUtils.Unit.BytesOfString("Differences"), NewArray);
				// From here on, hasdifferences means "inside a run"; an empty entry ends the run,
				// so the next non-empty code emits its number again.
				hasdifferences = false;
				int k = 0;
				int stopK = ((FDifferences != null) ? (((string[])(FDifferences)).Length) : (0)) - 1;
				if (k <= stopK)
				{
					do
					{
						if ((((FDifferences[k] != null) ? (FDifferences[k].Length) : (0))) > 0)
						{
							if (!hasdifferences)
							{
								SBPDFCore.Unit.AddIntObjectToArray(NewArray, k);
								hasdifferences = true;
							}
							SBPDFCore.Unit.AddNameObjectToArray(NewArray, FDifferences[k]);
						}
						else
						{
							hasdifferences = false;
						}
						k++;
					}
					while (k <= stopK);
				}
			}
			return result;
		}

		protected internal string GetDifference(int Index)
		{
			string result;
			// Valid indexes are 0 to 255, as sized by the constructor; any other index raises
			// error 720899.
			if ((Index >= 0) && (Index < ((FDifferences != null) ? (((string[])(FDifferences)).Length) : (0))))
			{
				result = FDifferences[Index];
			}
			else
			{
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
			}
			return result;
		}

		protected internal void SetDifference(int Index, string Name)
		{
			if ((Index >= 0) && (Index < ((FDifferences != null) ? (((string[])(FDifferences)).Length) : (0))))
			{
				// Storing null or an empty string clears the override, since CreateDict skips such
				// entries.
				FDifferences[Index] = Name;
			}
			else
			{
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
			}
		}

		public TElPDFEncoding() 
			: base()
		{
			FBaseEncoding = SBStrUtils.Unit.EmptyString;
			// One slot per character code 0 to 255; a null or empty slot means no override for
			// that code.
			FDifferences = new string[256];
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FDifferences);
			SBUtils.Unit.ReleaseString(ref FBaseEncoding);
			base.Destroy();
		}

		public string BaseEncoding
		{
			get
			{
				return FBaseEncoding;
			}

			set
			{
				FBaseEncoding = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Differences")]
		public string this[int Index]
		{
			get
			{
				return GetDifference(Index);
			}

			set
			{
				SetDifference(Index, value);
			}
		}
	}

}
