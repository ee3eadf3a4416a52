using System;
using System.Globalization;
using SBUtils;
using SBConstants;
using SBPDFCore;
using SBFont;
using SBEMFMetaFile;
using SBWMFMetaFile;
using SBWholeChain;
using SBXMLTags;
using SBX509;
using SBX509Crt;
using static SBUtils.Unit;
using SBTypes;
using SBPKCS7;
using SBArchiveUtils;
using SBWinCertStore;
using SBCustomCertStorage;
using SBPKCS12;
using SBRevocationStorage;
using SBPKCS11;
using static SBPDF.TElPDFDocument;
namespace SBPDF
{
    public partial class TElPDFDocument :
	#if !MBDECOMP
	SBBaseClasses.TSBControlBase
	#else
	object
	#endif
	{
		private static string gvw(ref TElPDFDocument.aec a, string Str, TElPDFSignatureWidgetProps P)
		{
			string Result = default;
			string Tmp = default;
			uint Ch = 0;
			int Diff = 0;
			int I = 0;
			int Index = 0;
			Result = SBStrUtils.__Global.EmptyString;
			try
			{
				if (P.AutoAdjustEncoding)
				{
					Tmp = Str;
					Index = 0;
					while (Index <= (Tmp?.Length ?? 0) - 1 && a.EncodingCount < (a.EncodingDiff?.Length ?? 0))
					{
						Ch = __Global.UTF16ToUCS(Tmp, ref Index);
						if (Ch == 0xFFFFu)
						{
						}
						else if (Ch < 128u)
						{
							Result = Result + (char) Ch;
						}
						else
							{
							Diff = a.EncodingCount - (1);
							I = 0;
							if (I <= Diff)
							do
							{
								if (a.EncodingDiff[I] == Ch)
								{
									Result = Result + (char)(128 + I);
								}
								I++;
							} while (I != Diff + 1);
						}
					}
					Result = Result.Replace("\\", "\\\\");
					Result = Result.Replace("(", "\\(");
					Result = Result.Replace(")", "\\)");
					Result = "(" + Result + ")";
					return Result;
				}
				if (!P.FSaveStringsInUnicodeEncoding)
				{
					if (P.FOnConvertStringToAnsi != null)
					{
						Result = SBUtils.__Global.StringOfBytes(P.FOnConvertStringToAnsi(a.gwo, Str));
					}
					else
					{
						Result = Str;
					}
					Result = Result.Replace("\\", "\\\\");
					Result = Result.Replace("(", "\\(");
					Result = Result.Replace(")", "\\)");
					Result = "(" + Result + ")";
					return Result;
				}
				Tmp = Str;
				for (I = 0; I <= (Tmp?.Length ?? 0) - 1; I += 1)
				{
					Result = Result + SBUtils.__Global.IntToHex(Tmp[I], 4);
				}
				Result = "<" + Result + ">";
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Tmp);
			}
			return Result;
		}
		private static void gvx(ref TElPDFDocument.aec a, TElPDFSignature Sig, TElPDFSimpleFont SimpleFont)
		{
			int[] Widths = new int[]{};
			ushort[] Metrics = default;
			int I = 0;
			int W = 0;
			int Limit = 0;
			TSBPDFStandardType1Font T1Font = __Global.GetPDFStandardType1Font(SimpleFont.BaseFont);
			if (T1Font == TSBPDFStandardType1Font.psfSymbol || T1Font == TSBPDFStandardType1Font.psfZapfDingbats || T1Font == TSBPDFStandardType1Font.psfUnknown)
			{
				if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
				{
					SimpleFont.FirstChar = a.FirstChar;
					SimpleFont.LastChar = 127 + a.EncodingCount;
					SBUtils.__Global.SetLength(ref Widths, a.EncodingCount + (128 - a.FirstChar));
					I = a.FirstChar;
					if (I <= 127)
					do
					{
						W = 0;
						Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, I, ref W);
						Widths[I - a.FirstChar] = W;
						I++;
					} while (I != 127 + 1);
					I = 0;
					Limit = a.EncodingCount - 1;
					if (I <= Limit)
					do
					{
						W = 0;
						Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, (int)a.EncodingDiff[I], ref W);
						Widths[128 + I - a.FirstChar] = W;
						I++;
					} while (I != Limit + 1);
					SimpleFont.Widths = Widths;
				}
			}
			else
				{
				SimpleFont.FirstChar = a.FirstChar;
				SimpleFont.LastChar = 127 + a.EncodingCount;
				SBUtils.__Global.SetLength(ref Widths, a.EncodingCount + (128 - a.FirstChar));
				if (T1Font == TSBPDFStandardType1Font.psfCourier || T1Font == TSBPDFStandardType1Font.psfCourierBold || T1Font == TSBPDFStandardType1Font.psfCourierOblique || T1Font == TSBPDFStandardType1Font.psfCourierBoldOblique)
				{
					I = a.FirstChar;
					if (I <= 127)
					do
					{
						W = 600;
						if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
						{
							Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, I, ref W);
						}
						Widths[I - a.FirstChar] = W;
						I++;
					} while (I != 127 + 1);
					I = 0;
					Limit = a.EncodingCount - 1;
					if (I <= Limit)
					do
					{
						W = 600;
						if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
						{
							Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, (int)a.EncodingDiff[I], ref W);
						}
						Widths[128 + I - a.FirstChar] = W;
						I++;
					} while (I != Limit + 1);
				}
				else
					{
					switch (T1Font)
					{
						case TSBPDFStandardType1Font.psfHelvetica:
							Metrics = __Global.Helvetica_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfHelveticaBold:
							Metrics = __Global.HelveticaBold_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfHelveticaOblique:
							Metrics = __Global.HelveticaOblique_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfHelveticaBoldOblique:
							Metrics = __Global.HelveticaBoldOblique_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfTimesRoman:
							Metrics = __Global.TimesRoman_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfTimesBold:
							Metrics = __Global.TimesBold_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfTimesItalic:
							Metrics = __Global.TimesItalic_FontGlyphWidths;
							break;
						case TSBPDFStandardType1Font.psfTimesBoldItalic:
							Metrics = __Global.TimesBoldItalic_FontGlyphWidths;
							break;
						default:
							Metrics = null;
							break;
					}
					I = a.FirstChar;
					if (I <= 127)
					do
					{
						W = __Global.GetFontGlyphWidth(Metrics, (uint)I);
						if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
						{
							Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, I, ref W);
						}
						Widths[I - a.FirstChar] = W;
						I++;
					} while (I != 127 + 1);
					I = 0;
					Limit = a.EncodingCount - 1;
					if (I <= Limit)
					do
					{
						W = __Global.GetFontGlyphWidth(Metrics, a.EncodingDiff[I]);
						if (Sig.WidgetProps.FOnLookupGlyphWidth != null)
						{
							Sig.WidgetProps.FOnLookupGlyphWidth(a.gwo, (int)a.EncodingDiff[I], ref W);
						}
						Widths[128 + I - a.FirstChar] = W;
						I++;
					} while (I != Limit + 1);
				}
				SimpleFont.Widths = Widths;
			}
		}
		private static string gvy(ref TElPDFDocument.aec a, TElPDFSignature Sig, string TemplateBegin, string TemplateEnd, string TemplateMainText, string TemplateCustomText)
		{
			string Result = SBStrUtils.__Global.EmptyString;
			string Header = default;
			string DateCaption = default;
			string SignerInfo = default;
			string AlgInfo = default;
			string Background = default;
			string SignerCaption = default;
			string AlgCaption = default;
			string HeaderTransform = default;
			string DateTransformation = default;
			string SignerTransform = default;
			string SignerInfoTransform = default;
			string AlgTransform = default;
			string AlgInfoTransform = default;
			string AddCaption = default;
			string AddTransformation = default;
			string Chr = null;
			double TitleFontSize = 0.0;
			double TimestampFontSize = 0.0;
			double SectionTitleFontSize = 0.0;
			double SectionTextFontSize = 0.0;
			int Height = 0;
			int Width = 0;
			int I = 0;
			int Limit = 0;
			string W = null;
			double StretchX = 0.0;
			double StretchY = 0.0;
			double BgWidth = 0.0;
			double BgHeight = 0.0;
			double FFontSize = 0.0;
			double ScaleX = 0.0;
			double ScaleY = 0.0;
			int FontSize = 0;
			Result = SBStrUtils.__Global.EmptyString;
			try
			{
				if (Sig.WidgetProps.Rotate % 180 == 90)
				{
					Height = a.WidgetWidth;
					Width = a.WidgetHeight;
				}
				else
					{
					Height = a.WidgetHeight;
					Width = a.WidgetWidth;
				}
				if (!Sig.WidgetProps.AutoText)
				{
					Header = Sig.WidgetProps.Header;
					SignerInfo = Sig.WidgetProps.SignerInfo;
					AlgInfo = Sig.WidgetProps.AlgorithmInfo;
				}
				else if (Sig.Handler == null || !Sig.Handler.GetSignatureInfo(ref Header, ref SignerInfo, ref AlgInfo))
				{
					Header = "UNKNOWN SIGNER";
					SignerInfo = "Not available";
					AlgInfo = "Unknown";
				}
				if (Sig.WidgetProps.AutoFontSize)
				{
					TitleFontSize = 8.77;
					TimestampFontSize = 4.89;
					SectionTitleFontSize = 7.0;
					SectionTextFontSize = 5.0;
					if (Sig.WidgetProps.AutoSize)
					{
						ScaleX = 1.0;
						ScaleY = 1.0;
					}
					else
					{
						ScaleX = 1.0 * Width / 67;
						ScaleY = 1.0 * Height / 70;
					}
					if (Sig.WidgetProps.AutoStretchBackground)
					{
						StretchX = ScaleX;
						StretchY = ScaleY;
					}
					else
						{
						StretchX = (double)Sig.WidgetProps.StretchX / 70;
						StretchY = (double)Sig.WidgetProps.StretchY / 70;
					}
					BgWidth = 66;
					BgHeight = 66;
					FontSize = 70;
					FFontSize = 70;
				}
				else
					{
					TitleFontSize = Sig.WidgetProps.TitleFontSize;
					TimestampFontSize = Sig.WidgetProps.TimestampFontSize;
					SectionTitleFontSize = Sig.WidgetProps.SectionTitleFontSize;
					SectionTextFontSize = Sig.WidgetProps.SectionTextFontSize;
					ScaleX = 1.0;
					ScaleY = 1.0;
					if (Sig.WidgetProps.AutoStretchBackground)
					{
						StretchX = 1.0 * Width / 70;
						StretchY = 1.0 * Height / 70;
					}
					else
						{
						StretchX = (double)Sig.WidgetProps.StretchX / 70;
						StretchY = (double)Sig.WidgetProps.StretchY / 70;
					}
					BgWidth = 66.0 * Width / 67;
					BgHeight = 66.0 * Height / 70;
					FontSize = System.Convert.ToInt32(Math.Floor(66.0 * Width / 67));
					FFontSize = System.Convert.ToInt32(Math.Floor(66.0 * Height / 70));
				}
				FFontSize = FFontSize - System.Convert.ToInt32(Math.Ceiling(TitleFontSize)) - 1;
				HeaderTransform = __Global.FormatTransformationMatrix(TitleFontSize, TitleFontSize, 1.0, FFontSize);
				if (Sig.WidgetProps.ShowTimestamp)
				{
					DateTime T = default;
					if (!SBUtils.__Global.IsEmptyDateTime(Sig.WidgetProps.SigningTime))
						T = Sig.WidgetProps.SigningTime;
					else if (!SBUtils.__Global.IsEmptyDateTime(Sig.SigningTime))
						T = Sig.SigningTime;
					else
						T = SBUtils.__Global.DateTimeUtcNow();
					W = Sig.WidgetProps.DateCaptionFormat;
					if (SBStrUtils.__Global.StringEquals(W, "L", true))
					{
						T = SBUtils.__Global.UTCTimeToLocalTime(T);
						W = "";
					}
					else if (SBStrUtils.__Global.StringStartsWith(W, "L:", true))
					{
						T = SBUtils.__Global.UTCTimeToLocalTime(T);
						W = SBStrUtils.__Global.StringSubstring(W, 2);
					}
					if ((W?.Length ?? 0) == 0)
						DateCaption = FormatSignatureDate(ref a, T);
					else
						DateCaption = T.ToString(W);
					DateTransformation = __Global.FormatTransformationMatrix(TimestampFontSize, TimestampFontSize, FontSize - 10 * TimestampFontSize, FFontSize - TimestampFontSize - 1.1);
				}
				else
					{
					DateCaption = SBStrUtils.__Global.EmptyString;
					DateTransformation = "0 0 0 0 0 0";
				}
				FFontSize = FFontSize - System.Convert.ToInt32(Math.Ceiling(TitleFontSize)) - System.Convert.ToInt32(Math.Ceiling(SectionTitleFontSize)) - 1;
				SignerTransform = __Global.FormatTransformationMatrix(SectionTitleFontSize, SectionTitleFontSize, 1.0, FFontSize);
				FFontSize -= 2;
				SignerInfoTransform = __Global.FormatTransformationMatrix(SectionTextFontSize, SectionTextFontSize, SectionTextFontSize, FFontSize);
				AddCaption = SBStrUtils.__Global.EmptyString;
				I = 0;
				while ((SignerInfo?.Length ?? 0) > 0)
				{
					var index = SBStrUtils.__Global.StringIndexOf(SignerInfo, "\r\n");
					if (index >= 0)
					{
						Chr = SBStrUtils.__Global.StringSubstring(SignerInfo, 0, index - 0);
						SignerInfo = SBStrUtils.__Global.StringSubstring(SignerInfo, index + 2, (SignerInfo?.Length ?? 0) - index - 0);
					}
					else
						{
						Chr = SignerInfo;
						SignerInfo = SBStrUtils.__Global.EmptyString;
					}
					AddCaption = AddCaption + gvw(ref a, Chr, Sig.WidgetProps) + "Tj\r\n";
					I++;
					if (I == 4 || (SignerInfo?.Length ?? 0) == 0)
						break;
					AddCaption += "T*\r\n";
				}
				switch (Sig.WidgetProps.BackgroundStyle)
				{
					case TSBPDFWidgetBackgroundStyle.pbsNoBackground:
						Background = SBStrUtils.__Global.EmptyString;
						break;
					case TSBPDFWidgetBackgroundStyle.pbsCustom:
						if ((Sig.WidgetProps.CustomBackgroundContentStream?.Length ?? 0) > 0)
						{
							Background = Sig.WidgetProps.CustomBackgroundContentStream;
						}
						else
							{
							Background = "q 66 0 0 66 0 0 cm /SBBgImg Do Q\r\n";
						}
						break;
					default:
						Background = "q\r\n1.5 1 66.001 66.001 re\r\nW* n\r\nq\r\n0.6666718 0 0 0.6666718 1.4997559 0.3330841 cm\r\n0.83 0.9 0.9 rg\r\n0 i\r\n48.0 1.0 m\r\n96.0 48.0 l\r\n48.0 96.0 l\r\n1.0 48.0 l\r\n48.0 1.0 l\r\n55.0 16.0 m\r\n87.0 48.0 l\r\n55.0 80.0 l\r\n24.0 48.0 l\r\n55.0 16.0 l\r\nh\r\nf*\r\n55.0 26.0 m\r\n77.0 48.0 l\r\n55.0 70.0 l\r\n47.0 62.0 l\r\n61.5 48.0 l\r\n47.0 34.0 l\r\n55.0 26.0 l\r\nh\r\nf\r\nQ\r\nQ\r\n\r\n";
						break;
				}
				SignerCaption = Sig.WidgetProps.SignerCaption;
				AlgCaption = Sig.WidgetProps.AlgorithmCaption;
				FFontSize = FFontSize - System.Convert.ToInt32(5 * Math.Ceiling(SectionTextFontSize)) - System.Convert.ToInt32(Math.Ceiling(SectionTitleFontSize)) - 1;
				AlgTransform = __Global.FormatTransformationMatrix(SectionTitleFontSize, SectionTitleFontSize, 1.0, FFontSize);
				FFontSize = FFontSize - System.Convert.ToInt32(Math.Ceiling(SectionTextFontSize)) - 2;
				AlgInfoTransform = __Global.FormatTransformationMatrix(SectionTextFontSize, SectionTextFontSize, SectionTextFontSize, FFontSize);
				{
					var FormatPara = new NumberFormatInfo();

					FormatPara.NumberDecimalSeparator = ".";
					FormatPara.NumberDecimalDigits = 2;

					Result = string.Format(FormatPara, TemplateBegin, StretchX, StretchY, Background, ScaleX, ScaleY, BgWidth, BgHeight);
					if (!Sig.WidgetProps.HideDefaultText)
						Result += string.Format(FormatPara, TemplateMainText, HeaderTransform, gvw(ref a, Header, Sig.WidgetProps), DateTransformation, gvw(ref a, DateCaption, Sig.WidgetProps), SignerTransform, gvw(ref a, SignerCaption, Sig.WidgetProps), SignerInfoTransform, AddCaption, AlgTransform, gvw(ref a, AlgCaption, Sig.WidgetProps), AlgInfoTransform, gvw(ref a, AlgInfo, Sig.WidgetProps));
					Limit = Sig.WidgetProps.CustomText.Count - 1;
					I = 0;
					if (I <= Limit)
					{
						do
						{
							var tmpValue = Sig.WidgetProps.CustomText[I];
							if ((tmpValue.CustomData?.Length ?? 0) > 0)
								Result += tmpValue.CustomData;
							if ((tmpValue.Text?.Length ?? 0) > 0)
								Result += string.Format(FormatPara, TemplateCustomText, tmpValue.FontResourceName, __Global.FormatTransformationMatrix(tmpValue.FontSizeX, tmpValue.FontSizeY, tmpValue.X, tmpValue.Y), gvw(ref a, tmpValue.Text, Sig.WidgetProps));
							I++;
						}
						while (I != Limit + 1);
						}
					Result += TemplateEnd;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Header);
				SBUtils.__Global.ReleaseString(ref DateCaption);
				SBUtils.__Global.ReleaseString(ref SignerInfo);
				SBUtils.__Global.ReleaseString(ref AddCaption);
				SBUtils.__Global.ReleaseString(ref AlgInfo);
				SBUtils.__Global.ReleaseString(ref Background);
				SBUtils.__Global.ReleaseString(ref SignerCaption);
				SBUtils.__Global.ReleaseString(ref AlgCaption);
				SBUtils.__Global.ReleaseString(ref HeaderTransform);
				SBUtils.__Global.ReleaseString(ref DateTransformation);
				SBUtils.__Global.ReleaseString(ref SignerTransform);
				SBUtils.__Global.ReleaseString(ref SignerInfoTransform);
				SBUtils.__Global.ReleaseString(ref AlgTransform);
				SBUtils.__Global.ReleaseString(ref AlgInfoTransform);
				SBUtils.__Global.ReleaseString(ref Chr);
				SBUtils.__Global.ReleaseString(ref AddTransformation);
			}
			return Result;
		}
		private static string gvz(ref TElPDFDocument.aec a, TElPDFSignature Sig, string TemplateBegin, string TemplateEnd, string TemplateMainText, string TemplateCustomText)
		{
			string Result = SBStrUtils.__Global.EmptyString;
			string Header = default;
			string DateCaption = default;
			string SignerInfo = default;
			string AlgInfo = default;
			string Background = default;
			string SignerCaption = default;
			string AlgCaption = default;
			string HeaderTransform = default;
			string DateTransformation = default;
			string SignerTransform = default;
			string SignerInfoTransform = default;
			string AlgTransform = default;
			string AlgInfoTransform = default;
			string AddCaption = default;
			string AddTransformation = default;
			string Chr = null;
			double TitleFontSize = 0.0;
			double TimestampFontSize = 0.0;
			double SectionTitleFontSize = 0.0;
			double SectionTextFontSize = 0.0;
			double Scale = 0.0;
			int Height = 0;
			int Width = 0;
			int I = 0;
			int Limit = 0;
			string W = null;
			double StretchX = 0.0;
			double StretchY = 0.0;
			double FFontSize = 0.0;
			double BgX = 0.0;
			double BgY = 0.0;
			TElPDFSignatureWidgetText CustomText;
			double Padding = 0;
			Result = SBStrUtils.__Global.EmptyString;
			try
			{
				if (Sig.WidgetProps.Rotate % 180 == 90)
				{
					Height = a.WidgetWidth;
					Width = a.WidgetHeight;
				}
				else
					{
					Height = a.WidgetHeight;
					Width = a.WidgetWidth;
				}
				if (!Sig.WidgetProps.AutoText)
				{
					Header = Sig.WidgetProps.Header;
					SignerInfo = Sig.WidgetProps.SignerInfo;
					AlgInfo = Sig.WidgetProps.AlgorithmInfo;
				}
				else
					if (Sig.Handler == null || !Sig.Handler.GetSignatureInfo(ref Header, ref SignerInfo, ref AlgInfo))
				{
					Header = "UNKNOWN SIGNER";
					SignerInfo = "Not available";
					AlgInfo = "Unknown";
				}
				Padding = 2.0;
				Scale = 1.0 * (Height - 2 * Padding) / (70 - 2 * Padding);
				if (Sig.WidgetProps.AutoFontSize)
				{
					TitleFontSize = 8.4 * Scale;
					TimestampFontSize = 4.7 * Scale;
					SectionTitleFontSize = 6.7 * Scale;
					SectionTextFontSize = 4.8 * Scale;
				}
				else
					{
					TitleFontSize = Sig.WidgetProps.TitleFontSize;
					TimestampFontSize = Sig.WidgetProps.TimestampFontSize;
					SectionTitleFontSize = Sig.WidgetProps.SectionTitleFontSize;
					SectionTextFontSize = Sig.WidgetProps.SectionTextFontSize;
				}
				switch (Sig.WidgetProps.BackgroundStyle)
				{
					case TSBPDFWidgetBackgroundStyle.pbsPadlockBackgroundS1:
					{
						BgX = 2;
						BgY = 2;
						StretchX = 1.0 * (Width - 4) / 97;
						StretchY = 1.0 * (Height - 4) / 97;
						break;
					}
					case TSBPDFWidgetBackgroundStyle.pbsCustom:
					{
						if (Sig.WidgetProps.AutoStretchBackground)
						{
							BgX = 0;
							BgY = 0;
							if (Sig.WidgetProps.Background.Width > 0 && Sig.WidgetProps.Background.Height > 0)
							{
								StretchX = 1.0 * Width / Sig.WidgetProps.Background.Width;
								StretchY = 1.0 * Height / Sig.WidgetProps.Background.Height;
							}
							else
								{
								StretchX = 1;
								StretchY = 1;
							}
						}
						else
							{
							if (Sig.WidgetProps.BackgroundPosition == TSBPDFWidgetBackgroundPosition.pbpCenter)
							{
								BgX = (1.0 * Width - Sig.WidgetProps.StretchX) / 2.0;
								BgY = (1.0 * Height - Sig.WidgetProps.StretchY) / 2.0;
							}
							else
								{
								BgX = Sig.WidgetProps.BackgroundOffsetX;
								BgY = Sig.WidgetProps.BackgroundOffsetY;
							}
							StretchX = Sig.WidgetProps.Background.Width > 0 ? 1.0 * Sig.WidgetProps.StretchX / Sig.WidgetProps.Background.Width : 1;
							StretchY = Sig.WidgetProps.Background.Height > 0 ? 1.0 * Sig.WidgetProps.StretchY / Sig.WidgetProps.Background.Height : 1;
						}
						break;
					}
					default:
					{
						BgX = 0;
						BgY = 0;
						StretchX = 1;
						StretchY = 1;
						break;
					}
				}
				FFontSize = Height - TitleFontSize - Padding;
				HeaderTransform = __Global.FormatTransformationMatrix(TitleFontSize, TitleFontSize, Padding, FFontSize);
				if (Sig.WidgetProps.ShowTimestamp)
				{
					DateTime T = default;
					if (!SBUtils.__Global.IsEmptyDateTime(Sig.WidgetProps.SigningTime))
						T = Sig.WidgetProps.SigningTime;
					else if (!SBUtils.__Global.IsEmptyDateTime(Sig.SigningTime))
						T = Sig.SigningTime;
					else
						T = SBUtils.__Global.DateTimeUtcNow();
					W = Sig.WidgetProps.DateCaptionFormat;
					if (SBStrUtils.__Global.StringEquals(W, "L", true))
					{
						T = SBUtils.__Global.UTCTimeToLocalTime(T);
						W = "";
					}
					else if (SBStrUtils.__Global.StringStartsWith(W, "L:", true))
					{
						T = SBUtils.__Global.UTCTimeToLocalTime(T);
						W = SBStrUtils.__Global.StringSubstring(W, 2);
					}
					if ((W?.Length ?? 0) == 0)
						DateCaption = FormatSignatureDate(ref a, T);
					else
						DateCaption = T.ToString(W);
					DateTransformation = __Global.FormatTransformationMatrix(TimestampFontSize, TimestampFontSize, Width - Padding - ((DateCaption?.Length ?? 0) + 1) * TimestampFontSize / 2.0, FFontSize - TimestampFontSize - Scale * 1.1);
				}
				else
					{
					DateCaption = SBStrUtils.__Global.EmptyString;
					DateTransformation = "0 0 0 0 0 0";
				}
				FFontSize = FFontSize - TitleFontSize - SectionTitleFontSize - Scale;
				SignerTransform = __Global.FormatTransformationMatrix(SectionTitleFontSize, SectionTitleFontSize, Padding, FFontSize);
				FFontSize -= 2 * Scale;
				SignerInfoTransform = __Global.FormatTransformationMatrix(SectionTextFontSize, SectionTextFontSize, Padding + SectionTextFontSize, FFontSize);
				AddCaption = SBStrUtils.__Global.EmptyString;
				I = 0;
				while ((SignerInfo?.Length ?? 0) > 0)
				{
					var index = SBStrUtils.__Global.StringIndexOf(SignerInfo, "\r\n");
					if (index >= 0)
					{
						Chr = SBStrUtils.__Global.StringSubstring(SignerInfo, 0, index - 0);
						SignerInfo = SBStrUtils.__Global.StringSubstring(SignerInfo, index + 2, (SignerInfo?.Length ?? 0) - index - 0);
					}
					else
						{
						Chr = SignerInfo;
						SignerInfo = SBStrUtils.__Global.EmptyString;
					}
					AddCaption = AddCaption + gvw(ref a, Chr, Sig.WidgetProps) + "Tj\r\n";
					I++;
					if (I == 4 || (SignerInfo?.Length ?? 0) == 0)
						break;
					AddCaption += "T*\r\n";
				}

				switch (Sig.WidgetProps.BackgroundStyle)
				{
					case TSBPDFWidgetBackgroundStyle.pbsNoBackground:
						Background = SBStrUtils.__Global.EmptyString;
						break;
					case TSBPDFWidgetBackgroundStyle.pbsCustom:
						if ((Sig.WidgetProps.CustomBackgroundContentStream?.Length ?? 0) > 0)
						{
							Background = Sig.WidgetProps.CustomBackgroundContentStream;
						}
						else
							{
							Background = "q " + Sig.WidgetProps.Background.Width + " 0 0 " + Sig.WidgetProps.Background.Height + " 0 0 cm /SBBgImg Do Q\r\n";
						}
						break;
					default:
						Background = "q\r\n0 0 97.0 97.0 re\r\nW* n\r\nq\r\n0.83 0.9 0.9 rg\r\n0 i\r\n48.0 1.0 m\r\n96.0 48.0 l\r\n48.0 96.0 l\r\n1.0 48.0 l\r\n48.0 1.0 l\r\n55.0 16.0 m\r\n87.0 48.0 l\r\n55.0 80.0 l\r\n24.0 48.0 l\r\n55.0 16.0 l\r\nh\r\nf*\r\n55.0 26.0 m\r\n77.0 48.0 l\r\n55.0 70.0 l\r\n47.0 62.0 l\r\n61.5 48.0 l\r\n47.0 34.0 l\r\n55.0 26.0 l\r\nh\r\nf\r\nQ\r\nQ\r\n\r\n";
						break;
				}
				SignerCaption = Sig.WidgetProps.SignerCaption;
				AlgCaption = Sig.WidgetProps.AlgorithmCaption;
				FFontSize = FFontSize - 5 * SectionTextFontSize - SectionTitleFontSize - Scale;
				AlgTransform = __Global.FormatTransformationMatrix(SectionTitleFontSize, SectionTitleFontSize, Padding, FFontSize);
				FFontSize = FFontSize - SectionTextFontSize - 2 * Scale;
				AlgInfoTransform = __Global.FormatTransformationMatrix(SectionTextFontSize, SectionTextFontSize, Padding + SectionTextFontSize, FFontSize);
				{
					var FormatPara = new NumberFormatInfo();

					FormatPara.NumberDecimalSeparator = ".";
					FormatPara.NumberDecimalDigits = 3;

					Result = string.Format(FormatPara, TemplateBegin, StretchX, StretchY, BgX, BgY, Background, Width * 1.0, Height * 1.0);
					if (!Sig.WidgetProps.HideDefaultText)
						Result += string.Format(FormatPara, TemplateMainText, HeaderTransform, gvw(ref a, Header, Sig.WidgetProps), DateTransformation, gvw(ref a, DateCaption, Sig.WidgetProps), SignerTransform, gvw(ref a, SignerCaption, Sig.WidgetProps), SignerInfoTransform, AddCaption, AlgTransform, gvw(ref a, AlgCaption, Sig.WidgetProps), AlgInfoTransform, gvw(ref a, AlgInfo, Sig.WidgetProps));
					Limit = Sig.WidgetProps.CustomText.Count - 1;
					I = 0;
					if (I <= Limit)
					{
						do
						{
							CustomText = Sig.WidgetProps.CustomText[I];
							if ((CustomText.CustomData?.Length ?? 0) > 0)
								Result += CustomText.CustomData;
							if ((CustomText.Text?.Length ?? 0) > 0)
								Result += string.Format(FormatPara, TemplateCustomText, CustomText.FontResourceName, __Global.FormatTransformationMatrix(CustomText.FontSizeX, CustomText.FontSizeY, CustomText.X, CustomText.Y), gvw(ref a, CustomText.Text, Sig.WidgetProps));
							I++;
						}
						while (I != Limit + 1);
					}
					Result += TemplateEnd;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Header);
				SBUtils.__Global.ReleaseString(ref DateCaption);
				SBUtils.__Global.ReleaseString(ref SignerInfo);
				SBUtils.__Global.ReleaseString(ref AddCaption);
				SBUtils.__Global.ReleaseString(ref AlgInfo);
				SBUtils.__Global.ReleaseString(ref Background);
				SBUtils.__Global.ReleaseString(ref SignerCaption);
				SBUtils.__Global.ReleaseString(ref AlgCaption);
				SBUtils.__Global.ReleaseString(ref HeaderTransform);
				SBUtils.__Global.ReleaseString(ref DateTransformation);
				SBUtils.__Global.ReleaseString(ref SignerTransform);
				SBUtils.__Global.ReleaseString(ref SignerInfoTransform);
				SBUtils.__Global.ReleaseString(ref AlgTransform);
				SBUtils.__Global.ReleaseString(ref AlgInfoTransform);
				SBUtils.__Global.ReleaseString(ref Chr);
				SBUtils.__Global.ReleaseString(ref AddTransformation);
			}
			return Result;
		}
	}
}
