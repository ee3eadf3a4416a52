using System;
using SBPDFCore;
using SBStringList;
using SBTypes;
using SBUtils;
using SBPDFSecurity;
using Unit=System.Byte;
using SBX509;
using SBPKCS7;
using SBStrUtils;
using SBSS;
using SBASN1Tree;
using SBASN1;
using SBASN1Utils;
using SBSharedResource;
using SBTimestamping;
using SBCMP;
using SBCMPTypes;
using SBBaseClasses;
using SBCRLCommon;
using SBRandom;
using SBPGPKeys;
using SBSystem;
using SBWinCert;
using SBLDAP;
using static SBPDFCore.__Global;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBPDF
{
	public partial class TElPDFDocument : TSBControlBase
	{
#if !SB_PDF_EXCLUDE_SIGNATURE

		private static void CreateSignatureWidgetAppearance(ref aec aState, TElPDFSignature Sig, TElPDFDictionary V)
		{
			TElPDFDictionary NormalAP, ResDict, Res2Dict;
			TElPDFStream NormalApStream, n0, n1, n2, n3;
			
			int ObjNum = 0, GenNum = 0;
			
			TElPDFArray Matrix, BBox, ProcSet;
			
			TElPDFIndirect Ref;
			
			TElPDFDictionary TempFontDict;
			
			TElPDFCustomFont Font;
			
			TElPDFSimpleFont SimpleFont;
			
			TElPDFEncoding Enc;
			
			TElPDFImage Im;

			String SignerInfo = null;

			String AlgInfo = null;

			String Header = null;

			
			int i;
			
			try
			{
				NormalAP = new TElPDFDictionary(aState.Document.FPDFFile);
				NormalAP.Render = true;
				
				if (V.GetItemByName("AP") != null)
					V.RemoveItemByName("AP");
				
				V.Add(BytesOfString("AP"), NormalAP);
				
				NormalApStream = CreateStream(aState.Document.FPDFFile);
				aState.Document.CreateIndirectObject(NormalApStream, ref ObjNum, ref GenNum);
				NormalAP.Add(BytesOfString("N"), aState.Document.CreateReference(ObjNum, GenNum));

				/* actual signature appearance */
				AddNameObjectToDictionary(NormalApStream.Dict, "Subtype", "Form");

				Matrix = new TElPDFArray(aState.Document.FPDFFile);
				AddRealObjectToArray(Matrix, 1);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 1);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 0);

				NormalApStream.Dict.Add(BytesOfString("Matrix"), Matrix);
				AddNameObjectToDictionary(NormalApStream.Dict, "Type", "XObject");

				BBox = new TElPDFArray(aState.Document.FPDFFile);
				AddRealObjectToArray(BBox, 0);
				AddRealObjectToArray(BBox, 0);
				AddRealObjectToArray(BBox, aState.WidgetWidth);
				AddRealObjectToArray(BBox, aState.WidgetHeight);
				NormalApStream.Dict.Add(BytesOfString("BBox"), BBox);
				AddIntObjectToDictionary(NormalApStream.Dict, "FormType", 1);

				ResDict = new TElPDFDictionary(aState.Document.FPDFFile);
				ResDict.Render = true;
				NormalApStream.Dict.Add(BytesOfString("Resources"), ResDict);

				Res2Dict = new TElPDFDictionary(aState.Document.FPDFFile);
				TElPDFStream FrmStream = CreateStream(aState.Document.FPDFFile);
				aState.Document.CreateIndirectObject(FrmStream, ref ObjNum, ref GenNum);
				Res2Dict.Add(BytesOfString("FRM"), aState.Document.CreateReference(ObjNum, GenNum));
				Res2Dict.Render = true;
				
				ResDict.Add(BytesOfString("XObject"), Res2Dict);

				ProcSet = new TElPDFArray(aState.Document.FPDFFile);
				AddNameObjectToArray(ProcSet, "PDF");
				ResDict.Add(BytesOfString("ProcSet"), ProcSet);

				NormalApStream.Stream = BytesOfString("q 1 0 0 1 0 0 cm /FRM Do Q\r\n");

				/* xobject "avatar" form	*/
				AddNameObjectToDictionary(FrmStream.Dict, "Subtype", "Form");

				Matrix = new TElPDFArray(aState.Document.FPDFFile);
				AddRealObjectToArray(Matrix, 1);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 1);
				AddRealObjectToArray(Matrix, 0);
				AddRealObjectToArray(Matrix, 0);

				FrmStream.Dict.Add(BytesOfString("Matrix"), Matrix);
				AddNameObjectToDictionary(FrmStream.Dict, "Type", "XObject");

				BBox = new TElPDFArray(aState.Document.FPDFFile);
				AddRealObjectToArray(BBox, 0);
				AddRealObjectToArray(BBox, 0);
				AddRealObjectToArray(BBox, aState.WidgetWidth);
				AddRealObjectToArray(BBox, aState.WidgetHeight);

				FrmStream.Dict.Add(BytesOfString("BBox"), BBox);
				AddIntObjectToDictionary(FrmStream.Dict, "FormType", 1);

				ResDict = new TElPDFDictionary(aState.Document.FPDFFile);
				ResDict.Render = true;
				
				FrmStream.Dict.Add(BytesOfString("Resources"), ResDict);

				Res2Dict = new TElPDFDictionary(aState.Document.FPDFFile);

				/* n0 - blank form */

				n0 = CreateStatusForm(ref aState);

				aState.Document.CreateIndirectObject(n0, ref ObjNum, ref GenNum);
				Res2Dict.Add(BytesOfString("n0"), aState.Document.CreateReference(ObjNum, GenNum));

				/* n1 - valid form */

				if (Sig.WidgetProps.ShowVisualStatus)
				{
					n1 = CreateStatusForm(ref aState);

					aState.Document.CreateIndirectObject(n1, ref ObjNum, ref GenNum);
					Res2Dict.Add(BytesOfString("n1"), aState.Document.CreateReference(ObjNum, GenNum));

					n1.Stream = BytesOfString("% DSBlank\r\n\r\n");
				}

				/* n2 - signature appearance */

				n2 = CreateStream(aState.Document.FPDFFile);

				aState.Document.CreateIndirectObject(n2, ref ObjNum, ref GenNum);
				Res2Dict.Add(BytesOfString("n2"), aState.Document.CreateReference(ObjNum, GenNum));

				/* n3 - invalid form */

				if (Sig.WidgetProps.ShowVisualStatus)
				{
					n3 = CreateStatusForm(ref aState);

					aState.Document.CreateIndirectObject(n3, ref ObjNum, ref GenNum);
					Res2Dict.Add(BytesOfString("n3"), aState.Document.CreateReference(ObjNum, GenNum));

					n3.Stream = BytesOfString("% DSUnknown\r\n\r\n");
				}

				Res2Dict.Render = true;
				
				ResDict.Add(BytesOfString("XObject"), Res2Dict);

				ProcSet = new TElPDFArray(aState.Document.FPDFFile);
				AddNameObjectToArray(ProcSet, "PDF");
				ResDict.Add(BytesOfString("ProcSet"), ProcSet);
				
				if (Sig.WidgetProps.ShowVisualStatus)
				{
					string Matrix_;
					if ((Sig.WidgetProps.CustomVisualStatusMatrix?.Length ?? 0) > 0)
					{
						Matrix_ = Sig.WidgetProps.CustomVisualStatusMatrix;
					}
					else
					{
						Matrix_ = "0.25 0 0 0.25 0 0";
					}

					FrmStream.Stream = BytesOfString("q 1 0 0 1 0 0 cm /n0 Do Q\r\n" 
						+ "q " + Matrix_ + " cm /n1 Do Q\r\n" 
						+ "q 1 0 0 1 0 0 cm /n2 Do Q\r\n" 
						+ "q " + Matrix_ + " cm /n3 Do Q\r\n\r\n");
				}
				else
				{
					FrmStream.Stream = BytesOfString("q 1 0 0 1 0 0 cm /n0 Do Q\r\n" 
						+ "q 1 0 0 1 0 0 cm /n2 Do Q\r\n\r\n");
				}

				n0.Stream = BytesOfString("% DSBlank\r\n\r\n");

				/* n2 appearance */
				AddNameObjectToDictionary(n2.Dict, "Subtype", "Form");

				Matrix = new TElPDFArray(aState.Document.FPDFFile);
				if (Sig.WidgetProps.Rotate == 90)
				{
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, -1);
					AddRealObjectToArray(Matrix, 1);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, aState.WidgetHeight);
				}
				else if (Sig.WidgetProps.Rotate == 180)
				{
					AddRealObjectToArray(Matrix, -1);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, -1);
					AddRealObjectToArray(Matrix, aState.WidgetWidth);
					AddRealObjectToArray(Matrix, aState.WidgetHeight);
				}
				else if (Sig.WidgetProps.Rotate == 270)
				{
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 1);
					AddRealObjectToArray(Matrix, -1);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, aState.WidgetWidth);
					AddRealObjectToArray(Matrix, 0);
				}
				else
				{
					AddRealObjectToArray(Matrix, 1);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 1);
					AddRealObjectToArray(Matrix, 0);
					AddRealObjectToArray(Matrix, 0);
				}
				n2.Dict.Add(BytesOfString("Matrix"), Matrix);
				AddNameObjectToDictionary(n2.Dict, "Type", "XObject");

				BBox = new TElPDFArray(aState.Document.FPDFFile);
				if (Sig.WidgetProps.UseLegacyVisualStyle)
				{
					AddRealObjectToArray(BBox, 1);
					AddRealObjectToArray(BBox, 1);
					if (Sig.WidgetProps.Rotate % 180 == 90)
					{
						AddRealObjectToArray(BBox, aState.WidgetHeight - 1);
						AddRealObjectToArray(BBox, aState.WidgetWidth - 1);
					}
					else
					{
						AddRealObjectToArray(BBox, aState.WidgetWidth - 1);
						AddRealObjectToArray(BBox, aState.WidgetHeight - 1);
					}
				}
				else
				{
					AddRealObjectToArray(BBox, 0);
					AddRealObjectToArray(BBox, 0);
					if (Sig.WidgetProps.Rotate % 180 == 90)
					{
						AddRealObjectToArray(BBox, aState.WidgetHeight);
						AddRealObjectToArray(BBox, aState.WidgetWidth);
					}
					else
					{
						AddRealObjectToArray(BBox, aState.WidgetWidth);
						AddRealObjectToArray(BBox, aState.WidgetHeight);
					}
				}
				n2.Dict.Add(BytesOfString("BBox"), BBox);
				AddIntObjectToDictionary(n2.Dict, "FormType", 1);

				ResDict = new TElPDFDictionary(aState.Document.FPDFFile);
				ResDict.Render = true;
				
				n2.Dict.Add(BytesOfString("Resources"), ResDict);

				for (i = 0; i <= Sig.WidgetProps.FFontObjectList.Count - 1; i++)
				{
					(Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).FObjNum = 0;
				}
				
				for (i = 0; i <= Sig.WidgetProps.FFontList.Count - 1; i++)
				{
					(Sig.WidgetProps.FFontList[i] as TElPDFCustomFont).FObjNum = 0;
				}
				
				if (
					Sig.WidgetProps.FFontList.Count == 0
						&& (
							!Sig.WidgetProps.HideDefaultText
							|| Sig.WidgetProps.CustomText.Count > 0
						)

				)
				{
					SimpleFont = new TElPDFSimpleFont();
					SimpleFont.BaseFont = "Helvetica";
					Sig.WidgetProps.AddFont(SimpleFont);
				}
				
				if (
					Sig.WidgetProps.AutoAdjustEncoding 
						&& Sig.WidgetProps.FFontList.Count > 0
						&& Sig.WidgetProps.FFontList[0] as TElPDFCustomFont is TElPDFSimpleFont
						&& (Sig.WidgetProps.FFontList[0] as TElPDFSimpleFont).EncodingObject == null
				)
				{
					aState.EncodingCount = 0;
					CollectEncodingChars(ref aState, Sig.WidgetProps.SignerCaption);
					CollectEncodingChars(ref aState, Sig.WidgetProps.AlgorithmCaption);

					if (!Sig.WidgetProps.AutoText)
					{
						CollectEncodingChars(ref aState, Sig.WidgetProps.Header);
						CollectEncodingChars(ref aState, StringReplace(Sig.WidgetProps.SignerInfo, "\r\n", ""));
						CollectEncodingChars(ref aState, Sig.WidgetProps.AlgorithmInfo);
					}
					else if (Sig.Handler != null && Sig.Handler.GetSignatureInfo(ref Header, ref SignerInfo, ref AlgInfo))
					{
						CollectEncodingChars(ref aState, Header);
						CollectEncodingChars(ref aState, StringReplace(SignerInfo, "\r\n", ""));
						CollectEncodingChars(ref aState, AlgInfo);
					}

					for (i = 0; i <= Sig.WidgetProps.CustomText.Count - 1; i++)
					{
						CollectEncodingChars(ref aState, Sig.WidgetProps.CustomText[i].Text);
					}
					
					if (aState.EncodingCount > 0)
					{
						Enc = new TElPDFEncoding();
						Sig.WidgetProps.AddFontObject(Enc);

						Enc.BaseEncoding = "WinAnsiEncoding";
						
						for (i = 0; i <= aState.EncodingCount - 1; i++)
						{
							String GlyphName = "";
							if (Sig.WidgetProps.FOnLookupGlyphName != null) {
								GlyphName = Sig.WidgetProps.FOnLookupGlyphName(aState.Document, (int)aState.EncodingDiff[i]);
							}
							if (String.IsNullOrEmpty(GlyphName))
							{
								GlyphName = __Global.GetGlyphNameByUCS((int)aState.EncodingDiff[i]);
							}
							if (String.IsNullOrEmpty(GlyphName))
							{
								GlyphName = "uni" + IntToHex((int)aState.EncodingDiff[i], 4);
							}
							Enc[128 + i] = GlyphName;
						}

						for (i = 0; i <= Sig.WidgetProps.FFontList.Count - 1; i++)
						{
							if (Sig.WidgetProps.FFontList[i] as TElPDFCustomFont is TElPDFSimpleFont)
							{
								SimpleFont = Sig.WidgetProps.FFontList[i] as TElPDFSimpleFont;
								
								if (SimpleFont.EncodingObject == null)
								{
									SimpleFont.EncodingObject = Enc;
									gvx(ref aState, Sig, SimpleFont);
								}
							}
						}
					}
				}
				else
				{
					Sig.WidgetProps.AutoAdjustEncoding = false;
				}
				
				if (Sig.WidgetProps.FFontList.Count > 0)
				{
					for (i = 0; i <= Sig.WidgetProps.FFontObjectList.Count - 1; i++)
					{
						if ((Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).FObjNum == 0)
						{
							(Sig.WidgetProps.FFontObjectList[i] as TElPDFCustomFontObject).AddToDocument(aState.Document);
						}
					}
					
					TempFontDict = new TElPDFDictionary(aState.Document.FPDFFile);
					TempFontDict.Render = true;
					
					bool HasFonts = false;
					
					for (i = 0; i <= Sig.WidgetProps.FFontList.Count - 1; i++)
					{
						Font = Sig.WidgetProps.FFontList[i] as TElPDFCustomFont;
						
						if (Font.FObjNum == 0)
							Font.AddToDocument(aState.Document);

						if (Font is TElPDFCIDFont)
						{
							aState.Document.FPDFFile.Version = (int)Max((long)(aState.Document.FPDFFile.Version), 130);
						}

						if ((Font.FResourceName?.Length ?? 0) > 0)
						{
							AddReferenceToDictionary(TempFontDict, Font.ResourceName, aState.Document.CreateReference(Font.FObjNum, Font.FGenNum));
							HasFonts = true;
						}
					}
					
					if (!HasFonts)
					{
						Font = Sig.WidgetProps.FFontList[0] as TElPDFCustomFont;
						Font.FResourceName = "T1_0";
						AddReferenceToDictionary(TempFontDict, Font.ResourceName, aState.Document.CreateReference(Font.FObjNum, Font.FGenNum));
					}

					ResDict.Add(BytesOfString("Font"), TempFontDict);
				}
				
				ProcSet = new TElPDFArray(aState.Document.FPDFFile);
				AddNameObjectToArray(ProcSet, "PDF");
				AddNameObjectToArray(ProcSet, "Text");
				ResDict.Add(BytesOfString("ProcSet"), ProcSet);

				if (Sig.WidgetProps.FImageList.Count > 0 || Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsCustom)
				{
					TempFontDict = new TElPDFDictionary(aState.Document.FPDFFile);
					
					if (Sig.WidgetProps.BackgroundStyle == TSBPDFWidgetBackgroundStyle.pbsCustom)
					{
						Ref = Sig.WidgetProps.Background.AddToDocument(aState.Document);
						AddReferenceToDictionary(TempFontDict, "SBBgImg", aState.Document.CreateReference(Ref.ObjNumber, Ref.GenNumber));
					}

					for (i = 0; i <= Sig.WidgetProps.FImageList.Count - 1; i++)
					{
						Im = Sig.WidgetProps.FImageList[i] as TElPDFImage;
						
						Im.AddToDocument(aState.Document);
						if ((Im.ResourceName?.Length ?? 0) > 0)
							AddReferenceToDictionary(TempFontDict, Im.ResourceName, aState.Document.CreateReference(Im.FObjNum, Im.FGenNum));
					}
					
					TempFontDict.Render = true;
					
					ResDict.Add(BytesOfString("XObject"), TempFontDict);
				}

				if (Sig.WidgetProps.CustomAppearance == null || Sig.WidgetProps.CustomAppearance.Length == 0)
				{
					if (Sig.WidgetProps.UseLegacyVisualStyle)
					{
						n2.Stream = BytesOfString(gvy(ref aState, Sig, "q\r\n" 
							+ "{0:F} 0 0 {1:F} 1 1 cm\r\n" 
							+ "{2}" 
							+ "Q\r\n" 
							+ "q\r\n" 
							+ "{3:F} 0 0 {4:F} 1 1 cm\r\n" 
							+ "1 1 {5:F} {6:F} re\r\n" 
							+ "W* n\r\n" 
							+ "q\r\n" 
							+ "1 0 0 1 1 1 cm\r\n" 
							+ "0 0 {5:F} {6:F} re\r\n" 
							+ "W n\r\n" 
							+ "1 0 0 1 -1 -1 cm\r\n" 
							+ "0 g\r\n" 
							+ "1 i\r\n",
							"Q\r\nQ\r\n\r\n",
							"q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {0} Tm\r\n{1}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {2} Tm\r\n{3}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {4} Tm\r\n{5}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {6} Tm\r\n0 -1.2 TD\r\n{7}ET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {8} Tm\r\n{9}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {10} Tm\r\n{11}Tj\r\nET\r\nQ\r\n",
							"q\r\nBT\r\n/{0} 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {1} Tm\r\n{2}Tj\r\nET\r\nQ\r\n"));
					}
					else
					{
						n2.Stream = BytesOfString(gvz(ref aState, Sig, "q\r\n" 
							+ "{0:F} 0 0 {1:F} {2:F} {3:F} cm\r\n" 
							+ "{4}" 
							+ "Q\r\n" 
							+ "q\r\n" 
							+ "1 0 0 1 0 0 cm\r\n" 
							+ "0 0 {5:F} {6:F} re\r\n" 
							+ "W* n\r\n" 
							+ "q\r\n" 
							+ "1 0 0 1 1 1 cm\r\n" 
							+ "0 0 {5:F} {6:F} re\r\n" 
							+ "W n\r\n" 
							+ "1 0 0 1 -1 -1 cm\r\n" 
							+ "0 g\r\n" 
							+ "1 i\r\n",
							"Q\r\nQ\r\n\r\n",
							"q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {0} Tm\r\n{1}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {2} Tm\r\n{3}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {4} Tm\r\n{5}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {6} Tm\r\n0 -1.2 TD\r\n{7}ET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {8} Tm\r\n{9}Tj\r\nET\r\nQ\r\n"
							+ "q\r\nBT\r\n/T1_0 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {10} Tm\r\n{11}Tj\r\nET\r\nQ\r\n",
							"q\r\nBT\r\n/{0} 1 Tf\r\n0 Tc 0 Tw 0 Ts 100 Tz 0 Tr {1} Tm\r\n{2}Tj\r\nET\r\nQ\r\n"));
					}
				}
				else
				{
					n2.Stream = Sig.WidgetProps.CustomAppearance;
				}

				if (Sig.WidgetProps.CompressWidgetData)
					CompressStream(n2 , false);
			}
			finally
			{
				ReleaseString(ref Header);
				ReleaseString(ref SignerInfo);
				ReleaseString(ref AlgInfo);
			}
		}

		private static TElPDFStream CreateStatusForm(ref aec aState)
        {
			TElPDFDictionary ResDict;
			TElPDFArray Matrix, BBox, ProcSet;

			TElPDFStream o = CreateStream(aState.Document.FPDFFile);
			AddNameObjectToDictionary(o.Dict, "Subtype", "Form");

			Matrix = new TElPDFArray(aState.Document.FPDFFile);
			AddRealObjectToArray(Matrix, 1);
			AddRealObjectToArray(Matrix, 0);
			AddRealObjectToArray(Matrix, 0);
			AddRealObjectToArray(Matrix, 1);
			AddRealObjectToArray(Matrix, 0);
			AddRealObjectToArray(Matrix, 0);

			o.Dict.Add(BytesOfString("Matrix"), Matrix);
			AddNameObjectToDictionary(o.Dict, "Type", "XObject");

			BBox = new TElPDFArray(aState.Document.FPDFFile);
			AddRealObjectToArray(BBox, 0);
			AddRealObjectToArray(BBox, 0);
			AddRealObjectToArray(BBox, 100);
			AddRealObjectToArray(BBox, 100);
			o.Dict.Add(BytesOfString("BBox"), BBox);
			AddIntObjectToDictionary(o.Dict, "FormType", 1);

			ResDict = new TElPDFDictionary(aState.Document.FPDFFile);
			ResDict.Render = true;
			o.Dict.Add(BytesOfString("Resources"), ResDict);

			ProcSet = new TElPDFArray(aState.Document.FPDFFile);
			AddNameObjectToArray(ProcSet, "PDF");
			ResDict.Add(BytesOfString("ProcSet"), ProcSet);

			return o;
		}

		private static void ResetWidgetAppearance(ref aec aState, TElPDFDictionary V)
        {
			TElPDFDictionary NormalAP = new TElPDFDictionary(aState.Document.FPDFFile);
			NormalAP.Render = true;

			if (V.GetItemByName("AP") != null)
				V.RemoveItemByName("AP");

			V.Add(BytesOfString("AP"), NormalAP);
		}

		private static String CreateUniqueSignatureName(ref aec aState)
		{
			String Result = default;
			String Name = default;

			try
			{
				int I = 1;

				while (true)
				{
					Name = "Signature" + IntToStr(I);

					if (aState.Document.FUsedSignatureNames.IndexOf(Name) == -1)
					{
						Result = Name;
						aState.Document.FUsedSignatureNames.Add(Name);
						break;
					}

					I++;
				}
			}
			finally
			{
				ReleaseString(ref Name);
			}

			return Result;
		}

#endif
	} /* TElPDFDocument */
}
