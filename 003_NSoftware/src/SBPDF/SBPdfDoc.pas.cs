/*
 * Prepares the PDF object tree for the next signature that has not been calculated yet, before the
 * signature value itself is computed. It checks that the signature entries are in a valid order,
 * makes sure the catalog has an AcroForm with Fields, DA and SigFlags, and then builds or reuses a
 * signature field and widget annotation for that entry. It also adds the widget to page Annots
 * arrays and creates the signature dictionary that every field built in this pass points to
 * through V. Helpers such as gwe, gwf, gwg, CreateSignatureWidgetAppearance and
 * FillSignatureDictionary share one aec value, PCStrings, which is passed to them by ref.
 */
using System;
#pragma warning disable 1591

namespace SBPDF
{
	public partial class TElPDFDocument
	{
		
		/// <summary>
		/// Handles at most one signature entry per call: the first one whose FCalculated is false.
		/// The work runs in a fixed order (checks, AcroForm setup, widget creation, page placement,
		/// Annots insertion, signature dictionary), because later steps read objects and numbers
		/// produced by earlier ones.
		/// </summary>
		protected internal void PreCalculateSignatures(bool IncrementalUpdate)
		{
			int i = 0;
			int j = 0;
			int k = 0;
			
			SBPDFCore.TElPDFObject Fields = null;
			SBPDFCore.TElPDFObject Root = null;

			// PCStrings is assigned field by field after default(aec), so aec is a struct; passing
			// it by ref lets the helpers update AcroForm, Page and the widget size in this local
			// copy.
			aec PCStrings = default(aec);
			PCStrings.gwo = this;

			// CreateIndirectObject writes the object and generation numbers of each new object
			// into r and g, and each later call overwrites them. CreateReference(r, g) must
			// therefore come right after the object it should point to is created. r is also
			// reused as scratch space further down.
			int r = 0;
			int g = 0;
			
			string S = null;
			SBPDFCore.TElPDFObject[] XObjects = null;
			int XObjectCount = 0;

			// When this pass builds a new annotation, W is a reference to it and is later added to
			// page Annots arrays. It stays null when an existing field object is reused, and near
			// the end it is reused to hold each page's Annots.
			SBPDFCore.TElPDFObject W = null;
			SBPDFCore.TElPDFObject AnnotsCopy = null;

			PCStrings.FirstChar = 32;
			SBUtils.__Global.SetLength(ref PCStrings.EncodingDiff, 128);
			
			// Collects every field dictionary built or reused for the current signature across
			// repeated widget passes; all of them get the same V reference at the end.
			SBLists.ArrayList LockedFields = new SBLists.ArrayList();
			int prev_iteration_bound;
			int inner_iteration_bound;
			int annot_iteration_bound;
			try {
				FPDFFile.NewLine = "\r\n";
				
				// Finds the index of the first entry whose SignatureType is 1 or 2. If there is
				// none, i ends at Count and the check that follows does nothing.
				i = 0;
				while ((i < FSignatureEntries.Count) && (((TElPDFSignature) FSignatureEntries[i]).SignatureType != 2) && (((TElPDFSignature) FSignatureEntries[i]).SignatureType != 1)) {
					i = (i + 1);
				}

				// After that first typed entry, any uncalculated entry of type 2 raises the error.
				// For example, types [1, 2] with the second not yet calculated throws, while [2,
				// 1] passes.
				prev_iteration_bound = FSignatureEntries.Count - 1;
				j = (i + 1);
				if (j <= prev_iteration_bound) do {
					
					if ((((TElPDFSignature) FSignatureEntries[j]).SignatureType == 2) && !(FSignatureEntries[j] as TElPDFSignature).FCalculated) throw new SBPDFCore.EElPDFError(721181, "There is only one MDP signature allowed (it should be a first signature over a document)");
					j = (j + 1);
				} while (!(j > prev_iteration_bound));

				// The trailer's Root must be a reference that resolves to a dictionary; any other
				// form ends in the "Invalid ROOT entry" error.
				Root = FPDFFile.Trailer.GetItemByName("Root");
				
				if ((Root != null) && (Root is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) Root).Obj != null) && (((SBPDFCore.TElPDFRef) Root).Obj.Obj is SBPDFCore.TElPDFDictionary)) {
					
					((SBPDFCore.TElPDFRef) Root).Obj.XrefAdd();

					Root = ((SBPDFCore.TElPDFRef) Root).Obj.Obj;
					((SBPDFCore.TElPDFDictionary) Root).Render = true;
					
					// There are three AcroForm cases. A missing entry, or a reference with no
					// target, is replaced by a new indirect dictionary linked from Root, and the
					// dangling entry is removed first so that it is not duplicated. A reference to
					// a dictionary is resolved to that dictionary. A direct dictionary is used as
					// it is. Anything else throws.
					PCStrings.AcroForm = ((SBPDFCore.TElPDFDictionary) Root).GetItemByName("AcroForm");
					if ((PCStrings.AcroForm == null) || ((PCStrings.AcroForm is SBPDFCore.TElPDFRef && ((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj == null))) {
						
						if ((PCStrings.AcroForm is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj == null))
						{
							((SBPDFCore.TElPDFDictionary) Root).RemoveItemByName("AcroForm");
						}

						PCStrings.AcroForm = new SBPDFCore.TElPDFDictionary(FPDFFile);
						CreateIndirectObject(PCStrings.AcroForm, ref r, ref g);
						
						((SBPDFCore.TElPDFDictionary) Root).Add(SBUtils.__Global.BytesOfString("AcroForm"), CreateReference(r, g));
						((SBPDFCore.TElPDFDictionary) Root).Render = true;
						
					}
					else if ((PCStrings.AcroForm is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj != null) && ((((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj.Obj is SBPDFCore.TElPDFDictionary)))
					{
						
						((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj.XrefAdd();
						PCStrings.AcroForm = ((SBPDFCore.TElPDFRef) PCStrings.AcroForm).Obj.Obj;
					}
					else if (!(PCStrings.AcroForm is SBPDFCore.TElPDFDictionary)) throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");

					
					((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).Render = true;
					
					// Adds a default DA string only when the existing DA is absent or is not a
					// string object; an existing string is left unchanged.
					if (!(((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).GetItemByName("DA") is SBPDFCore.TElPDFString))
					{
						SBPDFCore.__Global.AddStringObjectToDictionary(((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm), "DA",  SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "), SBPDFCore.TPDFStringEncoding.seBinary);
					}

					// Fields follows the same pattern as AcroForm. If it is missing, a new
					// indirect array is created and referenced. A reference to an array is
					// resolved to it. A direct array is kept. Any other value throws "Invalid
					// AcroForm entry".
					Fields = ((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).GetItemByName("Fields");
					
					if (Fields == null)
					{
						Fields = new SBPDFCore.TElPDFArray(FPDFFile);
						CreateIndirectObject(Fields, ref r, ref g);
						
						((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).Add(SBUtils.__Global.BytesOfString("Fields"), CreateReference(r, g));
					}
					else if ((Fields is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) Fields).Obj != null) && ((((SBPDFCore.TElPDFRef) Fields).Obj.Obj is SBPDFCore.TElPDFArray)))
					{
						
						((SBPDFCore.TElPDFRef) Fields).Obj.XrefAdd();
						Fields = ((SBPDFCore.TElPDFRef) Fields).Obj.Obj;
					}
					else if (Fields is SBPDFCore.TElPDFArray) {
						((SBPDFCore.TElPDFArray) Fields).Render = true;
					} else throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");


					((SBPDFCore.TElPDFArray) Fields).Between = SBUtils.__Global.BytesOfString(" ");
					((SBPDFCore.TElPDFArray) Fields).Render = true;
					
					// SigFlags is forced to 3 whether it was absent or already held a number; a
					// non-numeric value throws.
					SBPDFCore.TElPDFObject SigFlags = ((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).GetItemByName("SigFlags");
					if (SigFlags == null)
					{
						SigFlags = new SBPDFCore.TElPDFReal(FPDFFile);
						((SBPDFCore.TElPDFReal) SigFlags).IntValue = 3;
						((SBPDFCore.TElPDFDictionary) PCStrings.AcroForm).Add(SBUtils.__Global.BytesOfString("SigFlags"), SigFlags);
					}
					else if (SigFlags is SBPDFCore.TElPDFReal)
					{
						((SBPDFCore.TElPDFReal) SigFlags).IntValue = 3;
					}
					else throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");

					
					// gwe is called only when bit 1 of AssemblyOptions is set.
					if ((AssemblyOptions & 1) == 1) gwe(ref PCStrings, (SBPDFCore.TElPDFDictionary) PCStrings.AcroForm);
					
				} else throw new EElPDFDocumentError(720970, "Invalid ROOT entry");


				// Main pass: scans entries in order and handles only the first uncalculated one.
				// The break at the end of the branch stops the scan after it.
				prev_iteration_bound = FSignatureEntries.Count - 1;
				j = 0;
				if (j <= prev_iteration_bound) do {
					
					if ((FSignatureEntries[j] as TElPDFSignature).FCalculated == false) {
						
						TElPDFSignature Signature = (TElPDFSignature) FSignatureEntries[j];
						
						// Entries marked FEmptyField skip the handler checks and, later, the
						// signature dictionary; only the field and widget are prepared for them.
						if (!Signature.FEmptyField)
						{
							if (Signature.Handler == null) throw new EElPDFDocumentError(721157, "Security handler is not assigned");
							if (!Signature.Handler.IsSignatureHandler()) throw new EElPDFDocumentError(721162, "Security handler not intended for signing");
							Signature.Handler.PreInitializeSigning(FPDFFile);
						}

						bool Continue;
						// The widget loop repeats while the OnPrepareSignatureWidget handler
						// leaves Continue false, so one signature can get several fields. Each
						// pass adds one field object to LockedFields.
						do {
							
							// On every pass after the first, FObject and the name are cleared so
							// that a fresh field is created instead of editing the previous one.
							if (LockedFields.Count > 0) {
								Signature.FObject = null;
								Signature.SignatureName = "";
							}
							
							Continue = true;
							if (FOnPrepareSignatureWidget != null) FOnPrepareSignatureWidget(this, Signature, ref Continue);
							// A type 2 signature may not go through a second widget pass; if
							// LockedFields already has an entry, this throws. The break at the end
							// of the loop normally prevents that.
							if ((LockedFields.Count > 0) && (Signature.SignatureType == 2)) throw new SBPDFCore.EElPDFError(721181, "There is only one MDP signature allowed (it should be a first signature over a document)");
							
							SBPDFCore.TElPDFDictionary Annot = null;
							// A new field dictionary is made indirect and referenced from Fields.
							// The same reference is kept in W and appended to XObjects.
							if (Signature.FObject == null)
							{
								
								Annot = new SBPDFCore.TElPDFDictionary(FPDFFile);
								Annot.Render = true;
								CreateIndirectObject(Annot, ref r, ref g);
								
								((SBPDFCore.TElPDFArray) Fields).Add((SBPDFCore.TElPDFObject) CreateReference(r, g));
								Array.Resize(ref XObjects, XObjectCount + 1);
								
								W = CreateReference(r, g);
								XObjects[XObjectCount] = W;
								XObjectCount++;					
								
								Signature.FObject = Annot;
							} else {
								
								// For an existing field object, Fields gets a reference to its
								// indirect parent only when gwg returns false for it, which keeps
								// one field from being listed twice.
								Annot = Signature.FObject as SBPDFCore.TElPDFDictionary;
								W = null;
								
								if ((Annot.Parent is SBPDFCore.TElPDFIndirect) && (!gwg(ref PCStrings, Fields, Annot))) {
									((SBPDFCore.TElPDFArray) Fields).Add(CreateReference(((SBPDFCore.TElPDFIndirect) Annot.Parent).ObjNumber, ((SBPDFCore.TElPDFIndirect) Annot.Parent).GenNumber));
								}

								if (Annot.Parent is SBPDFCore.TElPDFIndirect)
								{
									((SBPDFCore.TElPDFIndirect) Annot.Parent).XrefAdd();
								}
							}

							Annot.Render = true;
							
							S = Signature.FSignatureName;
							// Without FPreserveFieldInfo, the field dictionary is emptied and
							// rebuilt with FT Sig and a T name; an empty name is replaced by one
							// from CreateUniqueSignatureName.
							if (!Signature.FPreserveFieldInfo) {
								
								Annot.Clear();
								SBPDFCore.__Global.AddNameObjectToDictionary(Annot, "FT", "Sig");
								if ((S == null) || (S.Length == 0))
								{
									S = CreateUniqueSignatureName(ref PCStrings);
									Signature.FSignatureName = S;
								}

								SBPDFCore.__Global.AddStringObjectToDictionary(Annot, "T", SBPDFCore.__Global.EncodeTextString(S), SBPDFCore.TPDFStringEncoding.seBinary);
							} else {
								
								// With FPreserveFieldInfo, the stored T and the requested name are
								// reconciled. A non-empty requested name overwrites T. An empty
								// one adopts T: for T "Sig1" and an empty name, S becomes "Sig1".
								// If both are empty, a unique name is generated and written.
								string FieldName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Annot, "T", false));
								if (FieldName != S)
								{
									if ((S != null) && (S.Length > 0))
									{
										SBPDFCore.__Global.AddStringObjectToDictionary(Annot, "T", SBPDFCore.__Global.EncodeTextString(S), SBPDFCore.TPDFStringEncoding.seBinary, true);
									}
									else
									{
										S = FieldName;
										Signature.FSignatureName = S;
									}
								}
								else if ((S == null) || (S.Length == 0))
								{
									S = CreateUniqueSignatureName(ref PCStrings);
									Signature.FSignatureName = S;
									SBPDFCore.__Global.AddStringObjectToDictionary(Annot, "T", SBPDFCore.__Global.EncodeTextString(S), SBPDFCore.TPDFStringEncoding.seBinary, true);
								}

							}
							
							// The first null or empty slot in LockFields is filled with this
							// field's own name; only one slot is filled.
							inner_iteration_bound = Signature.LockFields.Count - 1;
							i = 0;
							if (i <= inner_iteration_bound) do {
								if ((Signature.LockFields[i] == null) || (Signature.LockFields[i].Length == 0))
								{
									Signature.LockFields[i] = S;
									break;
								}

								i = (i + 1);
							} while (!(i > inner_iteration_bound));

							
							SBPDFCore.TElPDFObject fl = null;
							// Builds an optional lock dictionary. For type 2 it uses action 2 with
							// this field's name when LockAction is 255, otherwise LockAction and
							// LockFields. An explicit element signature uses action 1 with P 1.
							// For type 1 a lock dictionary is built only when LockAction is not
							// 255, with P taken from AllowedChangesToPermission.
							if (Signature.SignatureType == 2) {
								
								fl = new SBPDFCore.TElPDFDictionary(FPDFFile);
								if (!Signature.FExplicitElementSignature)
								{
									if (Signature.LockAction == 255) {
										__Global.AddFieldMDPActionToDictionary((SBPDFCore.TElPDFDictionary) fl, 2);
										__Global.AddFieldMDPFieldsToDictionary(this, (SBPDFCore.TElPDFDictionary) fl, Signature.FSignatureName);
									} else {
										__Global.AddFieldMDPActionToDictionary((SBPDFCore.TElPDFDictionary) fl, Signature.LockAction);
										__Global.AddFieldMDPFieldsToDictionary(this, (SBPDFCore.TElPDFDictionary) fl, Signature.LockFields);
									}
								}
								else
								{
									__Global.AddFieldMDPActionToDictionary((SBPDFCore.TElPDFDictionary) fl, 1);
									SBPDFCore.__Global.AddIntObjectToDictionary((SBPDFCore.TElPDFDictionary) fl, "P",  1);
								}
							} else if ((Signature.SignatureType == 1) && (Signature.LockAction != 255)) {
								
								fl = new SBPDFCore.TElPDFDictionary(FPDFFile);
								__Global.AddFieldMDPActionToDictionary((SBPDFCore.TElPDFDictionary) fl, Signature.LockAction);
								__Global.AddFieldMDPFieldsToDictionary(this, (SBPDFCore.TElPDFDictionary) fl, Signature.LockFields);
								SBPDFCore.__Global.AddIntObjectToDictionary((SBPDFCore.TElPDFDictionary) fl, "P",  AllowedChangesToPermission(ref PCStrings, Signature.LockAllowedChanges));
							}

							// The lock dictionary becomes an indirect object, and any old Lock
							// entry is removed before the new reference is added, so the field
							// never carries two Lock keys.
							if (fl != null)
							{
								SBPDFCore.__Global.AddNameObjectToDictionary((SBPDFCore.TElPDFDictionary) fl, "Type", "SigFieldLock");
								((SBPDFCore.TElPDFDictionary) fl).Render = true;
								
								CreateIndirectObject(fl, ref r, ref g);
								
								SBPDFCore.TElPDFObject TmpObject3 = Annot.GetItemByName("Lock");
								if (TmpObject3 != null)
								{
									Annot.Remove(TmpObject3);
								}

								SBPDFCore.__Global.AddReferenceToDictionary(Annot, "Lock", (SBPDFCore.TElPDFRef) CreateReference(r, g));
							}

							
							// A preserved field takes its page from the EmptySignatureFields entry
							// whose FAnnotObject is the same object as FObject.
							if (Signature.FPreserveFieldInfo) {
								
								inner_iteration_bound = EmptySignatureFieldCount - 1;
								i = 0;
								if (i <= inner_iteration_bound) do {
									if ((object) get_EmptySignatureFields(i).FAnnotObject == (object) Signature.FObject)
									{
										Signature.Page = get_EmptySignatureFields(i).Page;
										break;
									}

									i = (i + 1);
								} while (!(i > inner_iteration_bound));
							}

							// CorrectPage
							if (Signature.Page < 0) Signature.Page = 0;
							// Clamps the page index into range. With 5 pages, 7 becomes 4 and -3
							// becomes 0. With no pages it ends at -1, which leaves info and Page
							// null below.
							if (Signature.Page >= PageInfoCount) Signature.Page = PageInfoCount - 1;



							TElPDFPageInfo info = null;
							if ((Signature.Page >= 0) && (Signature.Page < PageInfoCount))
							{
								info = this[Signature.Page];
								PCStrings.Page = info.FPageObj;
								// The page object's parent is kept only when it is an indirect
								// wrapper, since its object and generation numbers are needed for
								// the widget's P reference.
								PCStrings.Page = PCStrings.Page.Parent;
								if (!(PCStrings.Page is SBPDFCore.TElPDFIndirect))
								{
									PCStrings.Page = null;
								}
							}
							else {
								info = null;
								PCStrings.Page = null;
							}

							// gwf receives the chosen page unless the widget is shown on several
							// pages, except that type 2 signatures always go through gwf.
							if (!Signature.WidgetProps.ShowOnMoreThanOnePage() || Signature.SignatureType == 2)
							{
								gwf(ref PCStrings, PCStrings.Page);
							}

							// The widget is rebuilt only when a page was resolved. For a preserved
							// field this also requires FIgnoreExistingAppearance; otherwise the
							// existing widget is left as it is.
							if ((PCStrings.Page != null) && (Signature.FPreserveFieldInfo ? Signature.WidgetProps.FIgnoreExistingAppearance : true))
							{
								
								SBPDFCore.TElPDFDictionary widget = Annot;
								// A preserved field whose Type is not Annot is treated as a parent
								// field. The first kid that resolves to a dictionary of Type Annot
								// becomes the widget edited from here on, and its indirect parent
								// is passed to XrefAdd.
								if ((Signature.FPreserveFieldInfo) && (SBPDFCore.__Global.GetNameObjectFromDictionary(widget, "Type", "", false) != "Annot")) {
									
									fl = SBPDFCore.__Global.GetArrayObjectFromDictionary(widget, "Kids", false);
									if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null)) {
										fl = ((SBPDFCore.TElPDFRef) fl).Obj.Obj;
									}

									if (fl is SBPDFCore.TElPDFArray) {
										inner_iteration_bound = (int)(((SBPDFCore.TElPDFArray) fl).Count - 1);
										i = 0;
										if (i <= inner_iteration_bound) do {
											
											SBPDFCore.TElPDFObject KidWidget = ((SBPDFCore.TElPDFArray) fl)[i];
											if ((KidWidget is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) KidWidget).Obj != null))
											{
												KidWidget = ((SBPDFCore.TElPDFRef) KidWidget).Obj.Obj;
											}


											if ((KidWidget is SBPDFCore.TElPDFDictionary) && (SBPDFCore.__Global.GetNameObjectFromDictionary((SBPDFCore.TElPDFDictionary) KidWidget, "Type", "", false) == "Annot")) {
												widget = (SBPDFCore.TElPDFDictionary) KidWidget;
												if (KidWidget.Parent is SBPDFCore.TElPDFIndirect) {
													((SBPDFCore.TElPDFIndirect) KidWidget.Parent).XrefAdd();
												}

												break;
											}

											i = (i + 1);
										} while (!(i > inner_iteration_bound));
									}
								}

								// Type and Subtype are written with the trailing true argument,
								// which is also passed when existing keys are overwritten
								// elsewhere.
								SBPDFCore.__Global.AddNameObjectToDictionary(widget, "Type", "Annot", true);
								SBPDFCore.__Global.AddNameObjectToDictionary(widget, "Subtype", "Widget", true);							
								
								// When an earlier entry, index 0, is of type 2, only newly built
								// fields get F. With the compatibility flag set the widget must be
								// invisible and gets F 128; a visible one throws. Otherwise F
								// comes from WidgetPropsToFlags.
								if ((j > 0) && (((TElPDFSignature) FSignatureEntries[0]).FSignatureType == 2)) {
									
									if (Signature.FPreserveFieldInfo == false) {
										if (FAdobe8Compatibility) {
											if (Signature.Invisible)
											{
												SBPDFCore.__Global.AddIntObjectToDictionary(widget, "F", 128, true);
											}
											else throw new EElPDFSignatureError(721182, "Current signature settings will make existent MDP signature invalid in Adobe Acrobat 8 and lower. Please either disable compatibility mode (Adobe8Compatibility property) or make signature invisible.");
										}
										else {
											SBPDFCore.__Global.AddIntObjectToDictionary(widget, "F", (int) WidgetPropsToFlags(ref PCStrings, Signature.WidgetProps), true);
										}
									}
								}
								else if ((j == 0) || (!Signature.FPreserveFieldInfo))
								{
									// Without an earlier type 2 entry, F is written for the first
									// entry or for any non-preserved field; a preserved field at a
									// later index keeps its existing F.
									SBPDFCore.__Global.AddIntObjectToDictionary(widget, "F", (int) WidgetPropsToFlags(ref PCStrings, Signature.WidgetProps), true);
								}


								// The widget's P entry points back to the indirect page object
								// resolved above.
								fl = CreateReference(((SBPDFCore.TElPDFIndirect) PCStrings.Page).ObjNumber, ((SBPDFCore.TElPDFIndirect) PCStrings.Page).GenNumber);
								
								SBPDFCore.__Global.AddReferenceToDictionary((SBPDFCore.TElPDFDictionary) widget, "P", (SBPDFCore.TElPDFRef) fl, true);
								
								double LX = 0;
								double LY = 0;
								double RX = 0;
								double RY = 0;
								
								if (!Signature.Invisible) {
									
									// AutoSize with AutoFontSize gives a fixed 70 by 70 box.
									// Without AutoFontSize the box is square, and its side is
									// derived from the three font sizes.
									if (Signature.WidgetProps.AutoSize) {
										
										if (Signature.WidgetProps.AutoFontSize) {
											PCStrings.WidgetWidth = 70;
											PCStrings.WidgetHeight = 70;
										} else {
											// With TitleFontSize 10, SectionTitleFontSize 8 and
											// SectionTextFontSize 7, the legacy formula gives
											// 20+16+42+8 = 86. The other formula gives 4 +
											// 78*66/59 ≈ 91.25, which rounds up to 92. Width is
											// then set equal to height.
											double dWidgetHeight;
											
											// Change widget height depending on font size
											if (Signature.WidgetProps.UseLegacyVisualStyle) dWidgetHeight = 2 * Math.Ceiling(Signature.WidgetProps.TitleFontSize) + 2 * Math.Ceiling(Signature.WidgetProps.SectionTitleFontSize) + 6 * Math.Ceiling(Signature.WidgetProps.SectionTextFontSize) + 8;
											else dWidgetHeight = 4d + (2 * Signature.WidgetProps.TitleFontSize + 2 * Signature.WidgetProps.SectionTitleFontSize + 6 * Signature.WidgetProps.SectionTextFontSize) * 66d / 59d;

											PCStrings.WidgetHeight = Convert.ToInt32(Math.Ceiling(dWidgetHeight));
											PCStrings.WidgetWidth = PCStrings.WidgetHeight;
										}
									}
									else 
									{
										PCStrings.WidgetWidth = Signature.WidgetProps.Width;
										PCStrings.WidgetHeight = Signature.WidgetProps.Height;
									}

									
									// AutoRotate counter-rotates against the page: page Rotate 90
									// gives 270, and page Rotate 0 gives 360.
									if (Signature.WidgetProps.AutoRotate)
									{
										Signature.WidgetProps.Rotate = 360 - info.Rotate;
									}

									// Rotations of 90 or 270 (mod 180 equals 90) swap width and
									// height. For example, 100x50 becomes 50x100.
									if (Signature.WidgetProps.Rotate % 180 == 90)
									{
										// swap width and height
										r = PCStrings.WidgetWidth;
										PCStrings.WidgetWidth = PCStrings.WidgetHeight;
										PCStrings.WidgetHeight = r;
									}


									// Runs after the swap, so a stored EmptySignatureFields size
									// is used exactly as recorded, not rotated.
									if ((Signature.FPreserveFieldInfo && Signature.WidgetProps.AutoSize) && Signature.WidgetProps.UseExistingSize)
									{
										inner_iteration_bound = EmptySignatureFieldCount - 1;
										i = 0;
										if (i <= inner_iteration_bound) do {
											if ((object) get_EmptySignatureFields(i).FAnnotObject == (object) Signature.FObject)
											{
												PCStrings.WidgetWidth = get_EmptySignatureFields(i).Width;
												PCStrings.WidgetHeight = get_EmptySignatureFields(i).Height;
												break;
											}

											i = (i + 1);
										} while (!(i > inner_iteration_bound));
									}

									
									double UserSpaceWidth;
									double UserSpaceHeight;
									// Positions are measured against the page Width and Height, or
									// against the crop box's upper-right coordinates when a crop
									// box is set.
									if (info.CropBoxEmpty()) {
										UserSpaceWidth = info.Width;
										UserSpaceHeight = info.Height;
									} else {
										UserSpaceWidth = info.CropURX;
										UserSpaceHeight = info.CropURY;
									}


									// Calulate position depending on anchor and offset
									TSBPDFWidgetPositionAnchor Anchor = TSBPDFWidgetPositionAnchor.ppaDefault;
									double OffsetX = 0;
									double OffsetY = 0;
									// AutoPos without AutoRotate keeps the default anchor and
									// computes offsets from the far edges. With AutoRotate it uses
									// bottom-left offsets of 55 and 45 instead.
									if (Signature.WidgetProps.AutoPos) {
										// AutoPos
										if (!Signature.WidgetProps.AutoRotate) {
											// Set default to the Bottom-Right corner of the visible page area
											Anchor = TSBPDFWidgetPositionAnchor.ppaDefault;
											if (info.CropBoxEmpty())
											{
												// For a 612x792 page and a 70x70 widget this gives
												// OffsetX 487 and OffsetY 677. The default anchor
												// then places the box from (487,677) to (557,747):
												// 55 units from the right edge and 45 from the top.
												// Offsets are clamped at 0 on small pages.
												OffsetX = SBUtils.__Global.Max(0L, (long)(info.Width - PCStrings.WidgetWidth - 55));
												OffsetY = SBUtils.__Global.Max(0L, (long)(info.Height - PCStrings.WidgetHeight - 45));
											}
											else {
												OffsetX = SBUtils.__Global.Max(0L, (long)((int)Math.Round(info.CropURX) - PCStrings.WidgetWidth - 55));
												OffsetY = SBUtils.__Global.Max(0L, (long)((int)Math.Round(info.CropURY) - PCStrings.WidgetHeight - 45));
											}

										} else {
											Anchor = TSBPDFWidgetPositionAnchor.ppaBottomLeft;
											OffsetX = 55;
											OffsetY = 45;
										}
									}
									else {
										Anchor = Signature.WidgetProps.PositionAnchor;
										OffsetX = Signature.WidgetProps.OffsetX;
										OffsetY = Signature.WidgetProps.OffsetY;
									}

									
									// Correct anchor and offset depending on page rotation
									switch (Anchor) {
										// Remaps the anchor so that it names the corner that
										// appears at the requested position once the page rotation
										// is applied. For example, bottom-left on a page rotated
										// 90 becomes bottom-right.
										case TSBPDFWidgetPositionAnchor.ppaBottomLeft: {
											switch (info.Rotate) {
												case 90: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomRight;
													break;
												}
												case 180: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopRight;
													break;
												}
												case 270: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopLeft;
													break;
												}
											}
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaBottomRight: {
											switch (info.Rotate) {
												case 90: {
													// rotate clockwise so that the top-right point will appear at the bottom-right position
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopRight;
													break;
												}
												case 180: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopLeft;
													break;
												}
												case 270: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomLeft;
													break;
												}
											}
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaTopLeft: {
											switch (info.Rotate) {
												case 90: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomLeft;
													break;
												}
												case 180: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomRight;
													break;
												}
												case 270: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopRight;
													break;
												}
											}
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaTopRight: {
											switch (info.Rotate) {
												case 90: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaTopLeft;
													break;
												}
												case 180: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomLeft;
													break;
												}
												case 270: {
													Anchor = TSBPDFWidgetPositionAnchor.ppaBottomRight;
													break;
												}
											}
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaCenter: {
											// correct offset for rotated pages
											switch (info.Rotate) {
												// A centred widget keeps its anchor but has offsets
												// negated to match the rotation: Y for 90, both for
												// 180, and X for 270.
												case 90: {
													OffsetY = - OffsetY;
													break;
												}
												case 180: {
													OffsetX = - OffsetX;
													OffsetY = - OffsetY;
													break;
												}
												case 270: {
													OffsetX = - OffsetX;
													break;
												}
											}
											break;
										}
										default:
										{
											break;
										}
									}

									// swap offsets if needed
									if (Anchor != TSBPDFWidgetPositionAnchor.ppaDefault && info.Rotate % 180 == 90)
									{
										// For any non-default anchor on a page rotated 90 or 270,
										// X and Y offsets are exchanged. LX is only borrowed as
										// temporary storage here.
										LX = OffsetX;
										OffsetX = OffsetY;
										OffsetY = LX;
									}

									
									// Converts anchor and offsets into the lower-left corner. For
									// a 612x792 page, a 100x50 widget and offsets 10,20: top-right
									// gives (502,722), and centre gives (266,391). Results are
									// clamped at 0; the default case uses the offsets directly.
									switch(Anchor) {
										case TSBPDFWidgetPositionAnchor.ppaBottomRight: {
											LX = SBUtils.__Global.Max(0d, UserSpaceWidth - PCStrings.WidgetWidth - OffsetX);
											LY = OffsetY;
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaTopLeft: {
											LX = OffsetX;
											LY = SBUtils.__Global.Max(0d, UserSpaceHeight - PCStrings.WidgetHeight - OffsetY);
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaTopRight: {
											LX = SBUtils.__Global.Max(0d, UserSpaceWidth - PCStrings.WidgetWidth - OffsetX);
											LY = SBUtils.__Global.Max(0d, UserSpaceHeight - PCStrings.WidgetHeight - OffsetY);
											break;
										}
										case TSBPDFWidgetPositionAnchor.ppaCenter: {
											LX = SBUtils.__Global.Max(0d, (UserSpaceWidth - PCStrings.WidgetWidth)/2d + OffsetX);
											LY = SBUtils.__Global.Max(0d, (UserSpaceHeight - PCStrings.WidgetHeight)/2d + OffsetY);
											break;
										}
										default:
										{
											LX = OffsetX;
											LY = OffsetY;
											break;
										}
									}

									// The upper-right corner is the lower-left corner plus the
									// widget size (already swapped for rotation). These four
									// values form the Rect written below.
									RX = LX + PCStrings.WidgetWidth;
									RY = LY + PCStrings.WidgetHeight;
									
									// CreateSignatureWidgetAppearance builds the widget's
									// appearance. A newly built field also receives the same
									// default DA string as the AcroForm.
									CreateSignatureWidgetAppearance(ref PCStrings, Signature, widget);

									if (!Signature.FPreserveFieldInfo)
									{
										SBPDFCore.__Global.AddStringObjectToDictionary(widget, "DA",  SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "), SBPDFCore.TPDFStringEncoding.seBinary);
									}

									
									// An empty MK dictionary is added only when the widget has
									// none.
									if (widget.GetItemByName("MK") == null) {
										fl = new SBPDFCore.TElPDFDictionary(FPDFFile);
										((SBPDFCore.TElPDFDictionary) fl).Render = true;
										widget.Add(SBUtils.__Global.BytesOfString("MK"), fl);
									}

								} else {
									// Invisible widgets go through ResetWidgetAppearance instead,
									// and LX to RY stay 0, so any Rect written below is [0 0 0 0].
									ResetWidgetAppearance(ref PCStrings, widget);
								}

								// The widget is linked into page Annots when it is visible or bit
								// 2 of Options is set.
								if ((Signature.Invisible == false) || ((2 & Signature.Options) == 2)) {
									// Add form widget to specified page
									if ((W != null) && (PCStrings.Page != null)) {
										// If Annots is missing or is a reference with no target, a
										// new direct array holding only W replaces it.
										fl = ((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).GetItemByName("Annots");
										if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj == null)) {
											((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).RemoveItemByName("Annots");
											fl = null;
										}

										if (fl == null) {
											fl = new SBPDFCore.TElPDFArray(FPDFFile);
											((SBPDFCore.TElPDFArray) fl).Add(W);
											((SBPDFCore.TElPDFArray) fl).Render = true;
											((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).Add(SBUtils.__Global.BytesOfString("Annots"), fl);
										} else {
											// A referenced Annots array is copied and the copy
											// stored directly in the page, so W is appended to
											// that copy rather than to the shared referenced
											// array. A non-array target becomes an empty array.
											if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null)) {
												fl = ((SBPDFCore.TElPDFRef) fl).Obj.Obj;
												if (fl is SBPDFCore.TElPDFArray) {
													AnnotsCopy = ((SBPDFCore.TElPDFArray) fl).CreateCopy();
												} else {
													AnnotsCopy = new SBPDFCore.TElPDFArray(FPDFFile);
												}

												((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).RemoveItemByName("Annots");
												((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).Add(SBUtils.__Global.BytesOfString("Annots"), AnnotsCopy);
												fl = AnnotsCopy;
											}

											if (fl is SBPDFCore.TElPDFArray) {
												((SBPDFCore.TElPDFArray) fl).Add(W);
												((SBPDFCore.TElPDFArray) fl).Render = true;
												if ((fl.Parent != null) && (fl.Parent is SBPDFCore.TElPDFIndirect)) {
													((SBPDFCore.TElPDFIndirect) fl.Parent).XrefAdd();
												}

											}
										}

										if (fl is SBPDFCore.TElPDFArray) {
											((SBPDFCore.TElPDFArray) fl).Between = SBUtils.__Global.BytesOfString(" ");
										}

									} else if (PCStrings.Page != null) {
										// For a reused field (W is null) nothing is appended, but
										// a referenced Annots array is still replaced by a direct
										// copy in the page.
										fl = ((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).GetItemByName("Annots");
										if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null)) {
											fl = ((SBPDFCore.TElPDFRef) fl).Obj.Obj;
											
											if (fl is SBPDFCore.TElPDFArray) {
												AnnotsCopy = ((SBPDFCore.TElPDFArray) fl).CreateCopy();
											} else {
												AnnotsCopy = new SBPDFCore.TElPDFArray(FPDFFile);
											}

											((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).RemoveItemByName("Annots");
											((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).Add(SBUtils.__Global.BytesOfString("Annots"), AnnotsCopy);
											((SBPDFCore.TElPDFArray) AnnotsCopy).Between = SBUtils.__Global.BytesOfString(" ");
										}
									}
								}

								// Rect is replaced unless a preserved field uses AutoPos, in which
								// case its stored position is kept.
								if ((Signature.FPreserveFieldInfo == false) || (Signature.WidgetProps.AutoPos == false))
								{
									// Adjust widget placement
									if (widget.GetItemByName("Rect") != null)
									{
										widget.RemoveItemByName("Rect");
									}

									SBPDFCore.__Global.AddRealRectangleObjectToDictionary(widget, "Rect", LX, LY, RX, RY);
								}

								
								((SBPDFCore.TElPDFIndirect) PCStrings.Page).XrefAdd();
							}

							// For multi-page widgets, W is also added to every other page whose
							// flag in WidgetProps is set. PageAnnotList records arrays that
							// already received W so that no array gets it twice.
							if (Signature.WidgetProps.ShowOnMoreThanOnePage())
							{
								
								SBLists.ArrayList PageAnnotList = new SBLists.ArrayList();
								try {
									
									fl = ((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) PCStrings.Page).Obj)).GetItemByName("Annots");
									if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null))
									{
										PageAnnotList.Add(((SBPDFCore.TElPDFRef) fl).Obj.Obj);
									}

									inner_iteration_bound = PageInfoCount - 1;
									i = 0;
									if (i <= inner_iteration_bound) do {
										if (Signature.WidgetProps[i]) {
											
											SBPDFCore.TElPDFObject pg = this[i].FPageObj;

											pg = pg.Parent;
											
											if (((object) pg != (object) PCStrings.Page) && (pg is SBPDFCore.TElPDFIndirect)) {
												
												if (W != null) {
													fl = ((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) pg).Obj)).GetItemByName("Annots");
													if (fl == null) {
														fl = new SBPDFCore.TElPDFArray(FPDFFile);
														((SBPDFCore.TElPDFArray) fl).Add(W);
														((SBPDFCore.TElPDFArray) fl).Render = true;
														((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) pg).Obj)).Add(SBUtils.__Global.BytesOfString("Annots"), fl);
													} else {
														if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null)) {
															fl = ((SBPDFCore.TElPDFRef) fl).Obj.Obj;
															
															if (fl is SBPDFCore.TElPDFArray) {
																AnnotsCopy = ((SBPDFCore.TElPDFArray) fl).CreateCopy();
															} else {
																AnnotsCopy = new SBPDFCore.TElPDFArray(FPDFFile);
															}

															((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) pg).Obj)).RemoveItemByName("Annots");
															((SBPDFCore.TElPDFDictionary) (((SBPDFCore.TElPDFIndirect) pg).Obj)).Add(SBUtils.__Global.BytesOfString("Annots"), AnnotsCopy);
															fl = AnnotsCopy;
														}

														// IndexOf locates fl in PageAnnotList; r is reused
														// here as scratch, not as an object number.
														r = PageAnnotList.IndexOf(fl);
														if ((fl is SBPDFCore.TElPDFArray) && (r < 0)) {
															((SBPDFCore.TElPDFArray) fl).Add(W);
															((SBPDFCore.TElPDFArray) fl).Render = true;
															if ((fl.Parent != null) && (fl.Parent is SBPDFCore.TElPDFIndirect)) {
																((SBPDFCore.TElPDFIndirect) fl.Parent).XrefAdd();
															}

															PageAnnotList.Add(fl);
														}

													}

													if (fl is SBPDFCore.TElPDFArray) {
														((SBPDFCore.TElPDFArray) fl).Between = SBUtils.__Global.BytesOfString(" ");
													}

												}

												((SBPDFCore.TElPDFIndirect) pg).XrefAdd();
											}

										}
										
										i = (i + 1);
									} while (!(i > inner_iteration_bound));
									
								} finally {
									// FreeAndNil runs on a local object variable, and the result
									// is written back so that PageAnnotList ends up null even if
									// an exception occurred.
									object TmpList = PageAnnotList;
									SBUtils.__Global.FreeAndNil(ref TmpList);
									PageAnnotList = (SBLists.ArrayList) TmpList;
								}
							}

							// Each pass's field object is stored; all of them receive the
							// signature dictionary as V after the loop.
							LockedFields.Add(Signature.FObject);
							
							// Type 2 signatures leave after one pass whatever Continue holds.
							if (Signature.SignatureType == 2) break;
						} while (!Continue);
						
						// The signature dictionary is filled by FillSignatureDictionary and made
						// indirect. Its r and g are read right away, before anything else can
						// overwrite them.
						if (!(Signature.FEmptyField)) {
							SBPDFCore.TElPDFDictionary WaitForIt = new SBPDFCore.TElPDFDictionary(FPDFFile);
							WaitForIt.Render = true;
							FillSignatureDictionary(ref PCStrings, Signature, WaitForIt);
							CreateIndirectObject(WaitForIt, ref r, ref g);
							
							// Every field from the widget passes gets a V entry pointing to the
							// same signature dictionary.
							inner_iteration_bound = LockedFields.Count - 1;
							i = 0;
							if (i <= inner_iteration_bound) do {
								(LockedFields[i] as SBPDFCore.TElPDFDictionary).Add(SBUtils.__Global.BytesOfString("V"), CreateReference(r, g));

								i = (i + 1);
							} while (!(i > inner_iteration_bound));

							// Type 1 clears stored byte ranges. Type 2 instead registers the
							// signature dictionary as DocMDP under Root's Perms, creating Perms
							// when missing.
							if (Signature.SignatureType == 1) {
								Signature.ClearByteRanges();
							} else if (Signature.SignatureType == 2) {
								
								SBPDFCore.TElPDFDictionary Perms = SBPDFCore.__Global.GetDictionaryObjectFromDictionary((SBPDFCore.TElPDFDictionary) Root, "Perms", false);
								if (Perms != null) {
									Perms.Add(SBUtils.__Global.BytesOfString("DocMDP"), CreateReference(r, g));
									Perms.Render = true;
								} else {
									Perms = new SBPDFCore.TElPDFDictionary(FPDFFile);
									Perms.Add(SBUtils.__Global.BytesOfString("DocMDP"), CreateReference(r, g));
									Perms.Render = true;
									((SBPDFCore.TElPDFDictionary) Root).Add(SBUtils.__Global.BytesOfString("Perms"), Perms);
								}


								// For type 2, every page annotation that is not a signature field
								// and has no NM, or an empty one, gets a GUID as NM, and its
								// indirect parent is passed to XrefAdd.
								inner_iteration_bound = PageInfoCount - 1;
								i = 0;
								if (i <= inner_iteration_bound) do {
									
									W = this[i].FPageObj.GetItemByName("Annots");
									if ((W is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) W).Obj != null)) {
										W = ((SBPDFCore.TElPDFRef) W).Obj.Obj;
									}

									if (W is SBPDFCore.TElPDFArray) {
										
										annot_iteration_bound = (int)(((SBPDFCore.TElPDFArray) W).Count - 1);
										k = 0;
										if (k <= annot_iteration_bound) do {
											
											SBPDFCore.TElPDFObject fl = ((SBPDFCore.TElPDFArray) W)[k];
											
											if ((fl is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef) fl).Obj != null)) {
												fl = ((SBPDFCore.TElPDFRef) fl).Obj.Obj;
											}

											if ((SBPDFCore.__Global.GetNameObjectFromDictionary(fl as SBPDFCore.TElPDFDictionary, "FT", "", false) != "Sig") && (fl is SBPDFCore.TElPDFDictionary) && ((SBPDFCore.__Global.GetStringObjectFromDictionary((SBPDFCore.TElPDFDictionary) fl, "NM", false) == null) || (SBPDFCore.__Global.GetStringObjectFromDictionary((SBPDFCore.TElPDFDictionary) fl, "NM", false).Length == 0))) {
												
												SBPDFCore.TElPDFObject NameString = SBPDFCore.__Global.AddStringObjectToDictionary((SBPDFCore.TElPDFDictionary) fl, "NM", SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID()), SBPDFCore.TPDFStringEncoding.seBinary);
												if ((fl.Parent is SBPDFCore.TElPDFIndirect))
												{
													((SBPDFCore.TElPDFIndirect) fl.Parent).XrefAdd();
												}

												// The new NM string is passed to EncryptCallback
												// when FSignAndEncrypt or FDecrypted is set.
												if (FSignAndEncrypt || FDecrypted)
												{
													EncryptCallback(NameString);
												}
											}

											k = (k + 1);
										} while (!(k > annot_iteration_bound));
									}


									i = (i + 1);
								} while (!(i > inner_iteration_bound));
							}
						}


						// Ends the scan after the first uncalculated entry, so later uncalculated
						// entries need another call.
						break;
					}

					j = (j + 1);
				} while (!(j > prev_iteration_bound));
			} finally {
				// Cleanup always runs: LockedFields is freed and nulled, and the EncodingDiff
				// array and the S string are released.
				object TmpLocked = LockedFields;
				SBUtils.__Global.FreeAndNil(ref TmpLocked);
				LockedFields = (SBLists.ArrayList) TmpLocked;
				SBUtils.__Global.ReleaseArray(ref PCStrings.EncodingDiff);
				SBUtils.__Global.ReleaseString(ref S);
			}
		}
	}
}
