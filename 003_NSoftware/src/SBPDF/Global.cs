/*
 * Keeps process-wide lists of registered security handler and encoding handler instances, each
 * paired with a shared-resource synchronizer that the lookups hold for reading. Lookups scan a
 * list in order and return the metaclass of the first match. The Get functions then create a
 * handler through that metaclass's @new or throw EElPDFError. The remaining helpers write FieldMDP
 * Action and Fields entries into PDF dictionaries, format a scale-and-translate matrix string, and
 * read glyph widths and glyph names from packed ushort tables.
 */
namespace SBPDF
{
	using System;
	using SBUtils;
	using SBPDFCore;
	using SBLists;
	using SBSharedResource;
	using SBStringList;
	public partial class __Global
	{
		/* constants */
		internal static readonly string[] GlyphNamesStr;
		internal static readonly ushort[] GlyphNamesIdx;
		/* variables */
		internal static ArrayList KnownSecurityHandlers;
		/// <summary>
		/// Lookups take this for reading around the whole scan of KnownSecurityHandlers.
		/// </summary>
		internal static TElSharedResource KnownSecurityHandlersSynchronizer;
		internal static ArrayList KnownEncodingHandlers;
		/// <summary>
		/// Guards KnownEncodingHandlers in the same way, for reading, in FindEncodingHandlerClass.
		/// </summary>
		internal static TElSharedResource KnownEncodingHandlersSynchronizer;
		/* routines */
		internal static TElPDFSecurityHandler.MetaClass FindSecurityHandlerClass(string Name, bool EncryptionHandler, bool SignatureHandler)
		{
			TElPDFSecurityHandler.MetaClass rv = null;
			// The lock is released in the finally block, so an exception from a handler's GetName
			// or capability check still frees it.
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try
			{
				int i;
				// With an empty list, stop is -1, the do-while is skipped and null is returned.
				int stop = KnownSecurityHandlers.Count - 1;
				i = 0;
				if(i <= stop) do
				{
					// A match needs both an exact name (CompareStr returns 0) and one of the roles
					// the caller asked for. If both flags are false, nothing ever matches.
					if(SBUtils.__Global.CompareStr(((TElPDFSecurityHandler) KnownSecurityHandlers[i]).GetName(), Name) == 0 && ((((TElPDFSecurityHandler) KnownSecurityHandlers[i]).IsSignatureHandler() && SignatureHandler) || (((TElPDFSecurityHandler) KnownSecurityHandlers[i]).IsEncryptionHandler() && EncryptionHandler)))
					{
						rv = ((TElPDFSecurityHandler) KnownSecurityHandlers[i]).GetMetaClass();
						break;
					}
					i++;
				} while(i <= stop);
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
			return rv;
		}

		internal static TElPDFSecurityHandler.MetaClass FindSecurityHandlerClassBySubFilter(string SubFilter, bool EncryptionHandler, bool SignatureHandler)
		{
			TElPDFSecurityHandler.MetaClass rv = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try
			{
				int i;
				int stop = KnownSecurityHandlers.Count - 1;
				i = 0;
				if(i <= stop) do
				{
					// Name plays no part here. The first handler claiming the SubFilter for an
					// allowed role wins, so registration order decides between handlers that
					// support the same format.
					if((SignatureHandler && ((TElPDFSecurityHandler) KnownSecurityHandlers[i]).IsSignatureFormatSupported(SubFilter)) || (EncryptionHandler && ((TElPDFSecurityHandler) KnownSecurityHandlers[i]).IsEncryptionFormatSupported(SubFilter)))
					{
						rv = ((TElPDFSecurityHandler) KnownSecurityHandlers[i]).GetMetaClass();
						break;
					}
					i++;
				} while(i <= stop);
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
			return rv;
		}

		internal static TElPDFSecurityHandler GetEncryptionSecurityHandler(string Name, string SubFilterName = "")
		{
			// The name lookup comes first. The SubFilter lookup runs only when no encryption
			// handler has that name and SubFilterName is non-empty; null counts as empty.
			TElPDFSecurityHandler.MetaClass Cls = FindSecurityHandlerClass(Name, true, false);
			TElPDFSecurityHandler rv;
			if(Cls != null)
				rv = (TElPDFSecurityHandler)Cls.@new();
			else
			{
				if((SubFilterName != null ? SubFilterName.Length : 0) > 0)
					Cls = FindSecurityHandlerClassBySubFilter(SubFilterName, true, false);
				// If both lookups fail, EElPDFError is raised with code 721154. On success, the
				// handler comes from the metaclass's @new, not from the registered list entry.
				if(Cls != null)
					rv = (TElPDFSecurityHandler)Cls.@new();
				else
					throw new EElPDFError(721154, SPDFSecurityHandlerNotFound);
			}
			return rv;
		}

		internal static TElPDFSecurityHandler GetSignatureSecurityHandler(string Name, string SubFilterName = "")
		{
			// Same two-step lookup as GetEncryptionSecurityHandler, but restricted to handlers
			// that report themselves as signature handlers.
			TElPDFSecurityHandler.MetaClass Cls = FindSecurityHandlerClass(Name, false, true);
			TElPDFSecurityHandler rv;
			if(Cls != null)
				rv = (TElPDFSecurityHandler)Cls.@new();
			else
			{
				if((SubFilterName != null ? SubFilterName.Length : 0) > 0)
					Cls = FindSecurityHandlerClassBySubFilter(SubFilterName, false, true);
				if(Cls != null)
					rv = (TElPDFSecurityHandler)Cls.@new();
				else
					throw new EElPDFError(721154, SPDFSecurityHandlerNotFound);
			}
			return rv;
		}

		internal static TElPDFEncodingHandler.MetaClass FindEncodingHandlerClass(string Name)
		{
			TElPDFEncodingHandler.MetaClass rv = null;
			KnownEncodingHandlersSynchronizer.WaitToRead();
			try
			{
				int i;
				int stop = KnownEncodingHandlers.Count - 1;
				i = 0;
				if(i <= stop) do
				{
					if(SBUtils.__Global.CompareStr(((TElPDFEncodingHandler) KnownEncodingHandlers[i]).GetName(), Name) == 0)
					{
						rv = ((TElPDFEncodingHandler) KnownEncodingHandlers[i]).GetMetaClass();
						break;
					}
					i++;
				} while(i <= stop);
			}
			finally
			{
				KnownEncodingHandlersSynchronizer.Done();
			}
			return rv;
		}

		internal static TElPDFEncodingHandler GetEncodingHandler(string Name)
		{
			// There is no fallback here: an unknown name raises EElPDFError with code 720984.
			TElPDFEncodingHandler.MetaClass Cls = FindEncodingHandlerClass(Name);
			TElPDFEncodingHandler rv;
			if(Cls != null)
				rv = (TElPDFEncodingHandler)Cls.@new();
			else
				throw new EElPDFError(720984, SPDFEncodingHandlerNotFound);
			return rv;
		}

		internal static void AddFieldMDPActionToDictionary(TElPDFDictionary Dict, short Action)
		{
			// Action 1 writes All, 2 writes Include and 3 writes Exclude; any other value leaves
			// Dict without an Action entry.
			if(Action == 2)
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "Include");
			else if(Action == 3)
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "Exclude");
			else if(Action == 1)
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "All");
		}

		internal static void AddFieldMDPFieldsToDictionary(TElPDFDocument Doc, TElPDFDictionary Dict, TElStringList Fields)
		{
			TElPDFArray Arr;
			int i;
			// An empty list adds no Fields key at all, rather than an empty array.
			if(Fields.Count == 0)
				return;
			Arr = new TElPDFArray(Doc.PDFFile);
			int stop = Fields.Count - 1;
			i = 0;
			if(i <= stop) do
			{
				// Each field name is converted with EncodeTextString and stored as a binary
				// string.
				SBPDFCore.__Global.AddStringObjectToArray(Arr, SBPDFCore.__Global.EncodeTextString(Fields[i]), TPDFStringEncoding.seBinary);
				i++;
			} while(i <= stop);
			Arr.Render = true;
			Dict.Add(SBUtils.__Global.BytesOfString("Fields"), Arr);
		}

		/// <summary>
		/// Single-name overload: it always writes a one-element Fields array and has no empty
		/// check.
		/// </summary>
		internal static void AddFieldMDPFieldsToDictionary(TElPDFDocument Doc, TElPDFDictionary Dict, string Field)
		{
			TElPDFArray Arr;
			Arr = new TElPDFArray(Doc.PDFFile);
			SBPDFCore.__Global.AddStringObjectToArray(Arr, SBPDFCore.__Global.EncodeTextString(Field), TPDFStringEncoding.seBinary);
			Arr.Render = true;
			Dict.Add(SBUtils.__Global.BytesOfString("Fields"), Arr);
		}

		/// <summary>
		/// Uses a fixed "." separator and two decimals whatever the current culture is. For
		/// example, (100, 50, 10.5, 20) gives "100.00 0 0 50.00 10.50 20.00", a matrix with zero
		/// skew terms.
		/// </summary>
		internal static string FormatTransformationMatrix(double SizeX, double SizeY, double X, double Y)
		{
			string rv;
			System.Globalization.NumberFormatInfo Fmt;
			Fmt = new System.Globalization.NumberFormatInfo();
			Fmt.NumberDecimalSeparator = ".";
			Fmt.NumberDecimalDigits = 2;
			rv = string.Format(Fmt, "{0:F} 0 0 {1:F} {2:F} {3:F}", SizeX, SizeY, X, Y);
			return rv;
		}

		/// <summary>
		/// WidthsData[0] is the default width. Runs follow from index 1 as first, last, then one
		/// width per code in first..last, with runs in ascending order. For {500, 32, 34, 250, 333,
		/// 408, 65, 65, 722}: UCS 33 gives N=1+33-32+2=3, so 333. UCS 65 skips to i=1+34-32+3=6,
		/// then N=8, so 722. UCS 40 is below 65, so it falls back to 500.
		/// </summary>
		internal static ushort GetFontGlyphWidth(ushort[] WidthsData, uint UCS)
		{
			ushort rv = 0;
			int i, N;
			// A null or empty table yields 0, not a default width.
			if((WidthsData != null ? WidthsData.Length : 0) == 0)
			{
				rv = 0;
				return rv;
			}
			i = 1;
			while(i + 1 < (WidthsData != null ? WidthsData.Length : 0))
			{
				if(UCS >= WidthsData[i])
				{
					if(UCS <= WidthsData[i + 1])
					{
						N = i + (int)UCS - WidthsData[i] + 2;
						// A run that claims more widths than the array holds falls back to the
						// default instead of reading past the end.
						if(N >= (WidthsData != null ? WidthsData.Length : 0))
							break;
						rv = WidthsData[N];
						return rv;
					}
					i = i + WidthsData[i + 1] - WidthsData[i] + 3;
				}
				else
					break;
			}
			rv = WidthsData[0];
			return rv;
		}

		/// <summary>
		/// GlyphNamesIdx holds triples (start, count, offset) in ascending start order. A code in
		/// start..start+count-1 maps to GlyphNamesStr[UCS-offset]. For the triple (65, 26, 60), UCS
		/// 66 gives index 6. Codes in gaps or past the last triple return "".
		/// </summary>
		internal static string GetGlyphNameByUCS(int UCS)
		{
			string rv = "";
			int i, j, N;
			N = (GlyphNamesIdx != null ? GlyphNamesIdx.Length : 0) / 3;
			int stop = N - 1;
			i = 0;
			if(i <= stop) do
			{
				// Because starts ascend, the scan stops as soon as a triple begins above UCS.
				if(GlyphNamesIdx[i * 3] > (uint)UCS)
					return rv;
				if(UCS < GlyphNamesIdx[i * 3] + GlyphNamesIdx[i * 3 + 1])
				{
					j = UCS - GlyphNamesIdx[i * 3 + 2];
					rv = GlyphNamesStr[j];
					return rv;
				}
				i++;
			} while(i <= stop);
			return rv;
		}

		/// <summary>
		/// Both hooks are empty here, so the registries are neither filled nor cleared by this
		/// code.
		/// </summary>
		internal static void InternalInitialize()
		{
		}

		internal static void InternalFinalize()
		{
		}
	}

	public class Unit : __Global
	{
	}
}
