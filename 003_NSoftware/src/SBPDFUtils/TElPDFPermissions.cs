/*
 * Holds eight PDF access permissions as booleans and converts them to and from the permission
 * integer of PDF encryption. Load decodes an integer and Save encodes one, and both pick the bit
 * layout from the security handler revision (2, or 3 and above) and, for 3 and above, from whether
 * a public-key handler is used. A new instance starts with every permission off.
 */
using SBUtils;
using SBDomainUtils;
using SBPDFUtils;




using SBPDF;
using System.Runtime.CompilerServices;

namespace SBPDFUtils
{
	public class TElPDFPermissions
	{
		private bool FModify = false;
		private bool FExtract = false;
		private bool FAnnotations = false;
		private bool FFillInForms = false;
		private bool FExtractAcc = false;
		private bool FAssemble = false;
		private bool FLowQualityPrint = false;
		private bool FHighQualityPrint = false;

		private void SwitchAll(bool Value)
		{
			FModify = Value;
			FExtract = Value;
			FAnnotations = Value;
			FFillInForms = Value;
			FExtractAcc = Value;
			FAssemble = Value;
			FLowQualityPrint = Value;
			FHighQualityPrint = Value;
		}

		// Public

		public TElPDFPermissions()
		{
			DisableAll();
		}

		/// <summary>
		/// Revision 2 has only four permission bits, so each bit sets a pair of flags: FillInForms
		/// follows Annotations, ExtractAcc follows Extract, Assemble follows Modify, and
		/// HighQualityPrint follows LowQualityPrint. For a revision below 2, no field changes.
		/// </summary>
		public virtual void Load(uint Value, int Revision, bool PubKeyHandler)
		{
			if ( Revision == 2 )
			{
				FModify = ( Value & 8 ) == 8;
				FExtract = ( Value & 16 ) == 16;
				FAnnotations = ( Value & 32 ) == 32;
				FFillInForms = FAnnotations;
				FExtractAcc = FExtract;
				FAssemble = FModify;
				FLowQualityPrint = ( Value & 4 ) == 4;
				FHighQualityPrint = FLowQualityPrint;
			}
			else
			{
				if ( Revision >= 3 )
				{
					if ( PubKeyHandler )
					{
						// Modify and Annotations test the same mask, so they always load as equal.
						// These two and HighQualityPrint need every mask bit set (==), while the
						// others need any bit (> 0). Because 67633152 is 67108864 plus 524288, a
						// true HighQualityPrint implies a true LowQualityPrint.
						FModify = ( Value & 536936448 ) == 536936448;
						FAnnotations = ( Value & 536936448 ) == 536936448;
						FFillInForms = ( Value & 65536 ) > 0;
						FExtract = ( Value & 268435456 ) > 0;
						FExtractAcc = ( Value & 131072 ) > 0;
						FAssemble = ( Value & 262144 ) > 0;
						FLowQualityPrint = ( Value & 67108864 ) > 0;
						FHighQualityPrint = ( Value & 67633152 ) == 67633152;
					}
					else
					{
						FModify = ( Value & 8 ) == 8;
						FExtract = ( Value & 16 ) == 16;
						FAnnotations = ( Value & 32 ) == 32;
						FFillInForms = ( Value & 256 ) == 256;
						FExtractAcc = ( Value & 512 ) == 512;
						FAssemble = ( Value & 1024 ) == 1024;
						FLowQualityPrint = ( Value & 4 ) == 4;
						FHighQualityPrint = ( Value & 2048 ) == 2048;
					}
				}
			}
		}

		/// <summary>
		/// 192 is always set, so for a revision below 2 Save returns just 192. In revision 2, pairs
		/// are OR-ed: for example, only FillInForms true gives 192 | 32 = 224.
		/// </summary>
		public virtual uint Save(int Revision, bool PubKeyHandler)
		{
			uint Result = 0;
			Result = 192;
			if ( Revision == 2 )
			{
				if ( FModify || FAssemble )
					Result |= 8;
				if ( FExtract || FExtractAcc )
					Result |= 16;
				if ( FAnnotations || FFillInForms )
					Result |= 32;
				if ( FLowQualityPrint || FHighQualityPrint )
					Result |= 4;
			}
			else
			{
				if ( Revision >= 3 )
				{
					if ( PubKeyHandler )
					{
						// Set on every public-key value regardless of the flags. Setting
						// HighQualityPrint below also sets LowQualityPrint's bit, matching Load.
						Result |= 16777216;
						#pragma warning disable 162
						if ( FModify )
							Result |= 536936448;
						if ( FExtract )
							Result |= 268435456;
						if ( FAnnotations )
							Result |= 536936448;
						if ( FFillInForms )
							Result |= 65536;
						if ( FExtractAcc )
							Result |= 131072;
						if ( FAssemble )
							Result |= 262144;
						if ( FLowQualityPrint )
							Result |= 67108864;
						if ( FHighQualityPrint )
							Result |= 67633152;
						#pragma warning restore 162
					}
					else
					{
						if ( FModify )
							Result |= 8;
						if ( FExtract )
							Result |= 16;
						if ( FAnnotations )
							Result |= 32;
						if ( FFillInForms )
							Result |= 256;
						if ( FExtractAcc )
							Result |= 512;
						if ( FAssemble )
							Result |= 1024;
						if ( FLowQualityPrint )
							Result |= 4;
						if ( FHighQualityPrint )
							Result |= 2048;
						// 4294963200 is 0xFFFFF000, so bits 12 to 31 are always set. For example,
						// Modify plus LowQualityPrint gives 192 + 8 + 4 + 4294963200 = 4294963404.
						// Load ignores these high bits.
						Result |= 4294963200;
					}
				}
			}
			return Result;
		}

		public void DisableAll()
		{
			SwitchAll(false);
		}

		public void EnableAll()
		{
			SwitchAll(true);
		}

		public bool Modify
		{
			get
			{
				return FModify;
			}
			set
			{
				FModify = value;
			}
		}

		public bool Extract
		{
			get
			{
				return FExtract;
			}
			set
			{
				FExtract = value;
			}
		}

		public bool Annotations
		{
			get
			{
				return FAnnotations;
			}
			set
			{
				FAnnotations = value;
			}
		}

		public bool FillInForms
		{
			get
			{
				return FFillInForms;
			}
			set
			{
				FFillInForms = value;
			}
		}

		public bool ExtractAcc
		{
			get
			{
				return FExtractAcc;
			}
			set
			{
				FExtractAcc = value;
			}
		}

		public bool Assemble
		{
			get
			{
				return FAssemble;
			}
			set
			{
				FAssemble = value;
			}
		}

		public bool LowQualityPrint
		{
			get
			{
				return FLowQualityPrint;
			}
			set
			{
				FLowQualityPrint = value;
			}
		}

		public bool HighQualityPrint
		{
			get
			{
				return FHighQualityPrint;
			}
			set
			{
				FHighQualityPrint = value;
			}
		}
	}
}
