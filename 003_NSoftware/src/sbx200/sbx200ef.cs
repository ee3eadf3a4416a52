/*
 * Holds the settings and the validation results of one PDF signature. Most settings live on an
 * owned SBPDF.TElPDFSignature in cno, and the rest are kept in this object's own fields. The two a
 * overloads that take a TElPDFSignature move data in opposite directions: one reads a library
 * signature into this object and derives the level, coverage, page list and signature contents,
 * and the other writes the stored settings onto a target signature, resolving negative offsets and
 * the page list text against the target document. Public properties forward to short named getter
 * and setter methods, several of which convert or normalize values. j copies another instance
 * through those same setters and then copies the read-only result fields directly, and
 * OnRefreshBackgroundData fires whenever background data is set through the BackgroundData setter.
 */
using System;
namespace sbx200
{
/// <summary>
/// Configuration settings for PDF signature creation.
/// </summary>
[sbx200jd("PDFSignature", 2049, "")]

  public class sbx200ef  : sbx200hl
  {
    /// <summary>
    /// Internal object.
    /// </summary>
    public sbx200md cnn;
    /// <summary>
    /// Internal object.
    /// </summary>
    public SBPDF.TElPDFSignature cno;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cnp;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int cnq;
    /// <summary>
    /// Internal object.
    /// </summary>
    public bool cnr;
    /// <summary>
    /// Internal object.
    /// </summary>
    public byte[] cns;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cnu;
    /// <summary>
    /// Internal object.
    /// </summary>
    public byte[] cnv;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int cnw;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cnx;
    /// <summary>
    /// Internal object.
    /// </summary>
    public System.DateTime cny;
    /// <summary>
    /// Internal object.
    /// </summary>
    public bool cnz;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string coa;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cob;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int coc;
    /// <summary>
    /// Internal object.
    /// </summary>
    public SBX509.TSBCertificateValidity cod;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int coe;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cof;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int cog;
    /// <summary>
    /// Internal object.
    /// </summary>
    public bool coh;
    /// <summary>
    /// Internal object.
    /// </summary>
    public int coi;
    /// <summary>
    /// Internal object.
    /// </summary>
    public bool coj;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string cok;
    /// <summary>
    /// Internal object.
    /// </summary>
    public string col;
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(SBPDF.TElPDFSignature signature)
    {
      // Reads the source signature's document-level text and flag fields onto the owned native
      // object. A null signature argument fails with a NullReferenceException on this first member
      // access, before anything else is changed.
      cno.AuthorName = signature.AuthorName;
      cno.Invisible = signature.Invisible;
      cno.Location = signature.Location;
      cno.Reason = signature.Reason;
      cno.SignatureName = signature.SignatureName;
      cno.FullSignatureName = signature.FullSignatureName;
      cno.ContactInfo = signature.ContactInfo;
      cno.AllowedChanges = signature.AllowedChanges;
      cno.EmptyField = signature.EmptyField;
      // Byte arrays moved between the two signature objects go through CloneArray instead of a
      // plain assignment; the same holds for the background data and custom appearance further
      // down.
      cno.CustomData = SBUtils.__Global.CloneArray(signature.CustomData);
      cno.SigningTime = signature.SigningTime;
      // CoverageEndsAt is read inside a try block. If reading or casting it throws, the coverage
      // is recorded as -1 instead of the exception reaching the caller, so CoverageEndsAt on this
      // object then reports -1.
      try {
        cnw = (int) signature.CoverageEndsAt;
      } catch (System.Exception) {
        cnw = -1;
      }
      // The certification flag is derived, not copied: only a SignatureType of exactly 2 sets cnr,
      // and any other type clears it. The apply overload writes type 2 back only when cnr is set.
      cnr = signature.SignatureType == 2;
      cno.WidgetProps.AlgorithmInfo = signature.WidgetProps.AlgorithmInfo;
      cno.WidgetProps.AutoText = signature.WidgetProps.AutoText;
      cno.WidgetProps.AutoFontSize = signature.WidgetProps.AutoFontSize;
      cno.WidgetProps.AutoSize = signature.WidgetProps.AutoSize;
      cno.WidgetProps.AutoPos = signature.WidgetProps.AutoPos;
      cno.WidgetProps.AutoStretchBackground = signature.WidgetProps.AutoStretchBackground;
      cno.WidgetProps.Header = signature.WidgetProps.Header;
      cno.WidgetProps.Height = signature.WidgetProps.Height;
      cno.WidgetProps.Width = signature.WidgetProps.Width;
      cno.WidgetProps.Locked = signature.WidgetProps.Locked;
      cno.WidgetProps.LockedContents = signature.WidgetProps.LockedContents;
      cno.WidgetProps.NoRotate = signature.WidgetProps.NoRotate;
      cno.WidgetProps.NoView = signature.WidgetProps.NoView;
      cno.WidgetProps.NoZoom = signature.WidgetProps.NoZoom;
      cno.WidgetProps.Print = signature.WidgetProps.Print;
      cno.WidgetProps.ReadOnly = signature.WidgetProps.ReadOnly;
      cno.WidgetProps.ToggleNoView = signature.WidgetProps.ToggleNoView;
      cno.WidgetProps.ShowTimestamp = signature.WidgetProps.ShowTimestamp;
      cno.WidgetProps.SignerInfo = signature.WidgetProps.SignerInfo;
      cno.WidgetProps.OffsetX = signature.WidgetProps.OffsetX;
      cno.WidgetProps.OffsetY = signature.WidgetProps.OffsetY;
      cno.WidgetProps.TitleFontSize = signature.WidgetProps.TitleFontSize;
      cno.WidgetProps.TimestampFontSize = signature.WidgetProps.TimestampFontSize;
      cno.WidgetProps.SectionTitleFontSize = signature.WidgetProps.SectionTitleFontSize;
      cno.WidgetProps.SectionTextFontSize = signature.WidgetProps.SectionTextFontSize;
      // The background image fields are copied one by one, with the data array passed through
      // CloneArray; BackgroundStyle follows as a separate setting.
      cno.WidgetProps.Background.ImageType = signature.WidgetProps.Background.ImageType;
      cno.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(signature.WidgetProps.Background.Data);
      cno.WidgetProps.Background.Width = signature.WidgetProps.Background.Width;
      cno.WidgetProps.Background.Height = signature.WidgetProps.Background.Height;
      cno.WidgetProps.BackgroundStyle = signature.WidgetProps.BackgroundStyle;
      cno.WidgetProps.StretchX = signature.WidgetProps.StretchX;
      cno.WidgetProps.StretchY = signature.WidgetProps.StretchY;
      cno.WidgetProps.Rotate = signature.WidgetProps.Rotate;
      cno.WidgetProps.SignerCaption = signature.WidgetProps.SignerCaption;
      cno.WidgetProps.AlgorithmCaption = signature.WidgetProps.AlgorithmCaption;
      cno.WidgetProps.DateCaptionFormat = signature.WidgetProps.DateCaptionFormat;
      cno.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(signature.WidgetProps.CustomAppearance);
      cno.WidgetProps.HideDefaultText = signature.WidgetProps.HideDefaultText;
      cno.WidgetProps.CompressWidgetData = signature.WidgetProps.CompressWidgetData;
      cno.WidgetProps.CustomBackgroundContentStream = signature.WidgetProps.CustomBackgroundContentStream;
      cno.WidgetProps.ShowVisualStatus = signature.WidgetProps.ShowVisualStatus;
      cno.WidgetProps.CustomVisualStatusMatrix = signature.WidgetProps.CustomVisualStatusMatrix;
      cno.WidgetProps.IgnoreExistingAppearance = signature.WidgetProps.IgnoreExistingAppearance;
      // CustomText is transferred with Assign instead of an assignment, so the collection object
      // on cno is never replaced; it receives the source's entries.
      cno.WidgetProps.CustomText.Assign(signature.WidgetProps.CustomText);
      // Page and ShowOnAllPages are kept in coi and coj instead of on cno. The apply overload
      // reads them back when it writes the target's page and its placement flags.
      coi = signature.Page;
      coj = signature.WidgetProps.ShowOnAllPages;
      // cok is rebuilt from scratch on every call. It stays empty when the widget shows on all
      // pages or when the widget reports no placement flags.
      cok = "";
      if (!coj && signature.WidgetProps.PagesToPlaceOnCount > 0) {
        int index;
        // The loop covers indexes 0 through count-2 inclusive: last starts at count-2 and is
        // raised by one to act as the exclusive end. With a count of 4, the loop visits 0, 1 and
        // 2, and index 3 is handled by the separate check after the loop.
        int last = signature.WidgetProps.PagesToPlaceOnCount - 2;
        index = 0;
        // When the count is 1, last is -1, so the loop body is skipped and only the final-index
        // check below runs.
        if (index <= last) {
          last++;
          do {
            if (signature.WidgetProps[index]) {
              // Each flagged index adds its sbx200jo.a text followed by a comma, so text built by
              // the loop alone ends in a comma until the final step below.
              cok = cok + sbx200jo.a(index) + ",";
            }
            index++;
          } while (index != last);
        }
        // The final index is appended only when its flag is set; otherwise the trailing comma is
        // dropped. With three pages and only page 0 flagged, this produces "0".
        if (signature.WidgetProps[signature.WidgetProps.PagesToPlaceOnCount - 1]) {
          cok = cok + sbx200jo.a(signature.WidgetProps.PagesToPlaceOnCount - 1);
        } else if (cok.Length > 0) {
          cok = cok.Substring(0, cok.Length - 1);
        }
      }
      // col, the simple font name, is cleared on each call, so a font name set earlier on this
      // object does not survive a read from a library signature.
      col = "";
      // Signature contents and level come only from a public-key security handler. With any other
      // handler, cob becomes empty and cnq keeps whatever value it had.
      if (signature.Handler is SBPDFSecurity.TElPDFPublicKeySecurityHandler) {
        // The handler's SignatureContents bytes are converted with BinaryToString and kept in cob,
        // which j later copies between instances.
        cob = SBUtils.__Global.BinaryToString((signature.Handler as SBPDFSecurity.TElPDFPublicKeySecurityHandler).SignatureContents);
        if (signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) {
          // Level codes assigned here: 0 for a basic PAdES signature or a plain public-key
          // handler, 1 or 2 for an enhanced one, and 4 for a document timestamp. Any other PAdES
          // type leaves cnq unchanged.
          if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic) {
            cnq = 0;
          } else if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastEnhanced) {
            // An enhanced signature counts as level 2 only when the CMS holds at least one
            // signature and the first one's policy is marked Included. The count check comes
            // first, and the && short-circuits, so CMS[0] is never read on an empty CMS.
            if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS.SignatureCount > 0 
               && (signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).CMS[0].SignaturePolicy.Included) {
              cnq = 2;
            } else {
              cnq = 1;
            }
          } else if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp) {
            cnq = 4;
          }
        } else {
          cnq = 0;
        }
      } else {
        cob = "";
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(SBPDF.TElPDFSignature signature, SBPDF.TElPDFDocument document, bool adjustOffsets)
    {
      // Writes the stored settings onto a target signature. Text fields and flags come from cno,
      // while Page comes from coi and not from the native object.
      signature.AuthorName = cno.AuthorName;
      signature.Invisible = cno.Invisible;
      signature.Location = cno.Location;
      signature.Reason = cno.Reason;
      signature.SignatureName = cno.SignatureName;
      signature.ContactInfo = cno.ContactInfo;
      signature.AllowedChanges = cno.AllowedChanges;
      signature.Page = coi;
      signature.EmptyField = cno.EmptyField;
      // CustomData is passed through CloneArray before it is stored on the target.
      signature.CustomData = SBUtils.__Global.CloneArray(cno.CustomData);
      signature.SigningTime = cno.SigningTime;
      // SignatureType is only raised to 2 here. When cnr is false, the target's existing type is
      // left as it is and is not reset.
      if (cnr) {
        signature.SignatureType = 2;
      }
      signature.WidgetProps.AlgorithmInfo = cno.WidgetProps.AlgorithmInfo;
      signature.WidgetProps.AutoText = cno.WidgetProps.AutoText;
      signature.WidgetProps.AutoFontSize = cno.WidgetProps.AutoFontSize;
      signature.WidgetProps.AutoSize = cno.WidgetProps.AutoSize;
      signature.WidgetProps.AutoPos = cno.WidgetProps.AutoPos;
      signature.WidgetProps.AutoStretchBackground = cno.WidgetProps.AutoStretchBackground;
      signature.WidgetProps.Header = cno.WidgetProps.Header;
      signature.WidgetProps.Height = cno.WidgetProps.Height;
      signature.WidgetProps.Width = cno.WidgetProps.Width;
      signature.WidgetProps.Locked = cno.WidgetProps.Locked;
      signature.WidgetProps.LockedContents = cno.WidgetProps.LockedContents;
      signature.WidgetProps.NoRotate = cno.WidgetProps.NoRotate;
      signature.WidgetProps.NoView = cno.WidgetProps.NoView;
      signature.WidgetProps.NoZoom = cno.WidgetProps.NoZoom;
      signature.WidgetProps.Print = cno.WidgetProps.Print;
      signature.WidgetProps.ReadOnly = cno.WidgetProps.ReadOnly;
      signature.WidgetProps.ToggleNoView = cno.WidgetProps.ToggleNoView;
      signature.WidgetProps.ShowTimestamp = cno.WidgetProps.ShowTimestamp;
      signature.WidgetProps.SignerInfo = cno.WidgetProps.SignerInfo;
      // With adjustOffsets set, a negative offset is measured back from the far edge of the
      // document's first page: a page 612 wide with OffsetX -100 gives 512. Without page info only
      // the sign is dropped, so -100 becomes 100. With adjustOffsets false, negative values pass
      // through unchanged.
      if (cno.WidgetProps.OffsetX < 0 && adjustOffsets) {
        if (document.PageInfoCount > 0) {
          signature.WidgetProps.OffsetX = document[0].Width + cno.WidgetProps.OffsetX;
        } else {
          signature.WidgetProps.OffsetX = -cno.WidgetProps.OffsetX;
        }
      } else {
        signature.WidgetProps.OffsetX = cno.WidgetProps.OffsetX;
      }
      // OffsetY follows the same rule against the first page's height: a height of 792 with
      // OffsetY -50 gives 742, and with no page info -50 becomes 50.
      if (cno.WidgetProps.OffsetY < 0 && adjustOffsets) {
        if (document.PageInfoCount > 0) {
          signature.WidgetProps.OffsetY = document[0].Height + cno.WidgetProps.OffsetY;
        } else {
          signature.WidgetProps.OffsetY = -cno.WidgetProps.OffsetY;
        }
      } else {
        signature.WidgetProps.OffsetY = cno.WidgetProps.OffsetY;
      }
      signature.WidgetProps.TitleFontSize = cno.WidgetProps.TitleFontSize;
      signature.WidgetProps.TimestampFontSize = cno.WidgetProps.TimestampFontSize;
      signature.WidgetProps.SectionTitleFontSize = cno.WidgetProps.SectionTitleFontSize;
      signature.WidgetProps.SectionTextFontSize = cno.WidgetProps.SectionTextFontSize;
      signature.WidgetProps.Background.ImageType = cno.WidgetProps.Background.ImageType;
      signature.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(cno.WidgetProps.Background.Data);
      signature.WidgetProps.Background.Width = cno.WidgetProps.Background.Width;
      signature.WidgetProps.Background.Height = cno.WidgetProps.Background.Height;
      signature.WidgetProps.BackgroundStyle = cno.WidgetProps.BackgroundStyle;
      signature.WidgetProps.StretchX = cno.WidgetProps.StretchX;
      signature.WidgetProps.StretchY = cno.WidgetProps.StretchY;
      signature.WidgetProps.Rotate = cno.WidgetProps.Rotate;
      signature.WidgetProps.SignerCaption = cno.WidgetProps.SignerCaption;
      signature.WidgetProps.AlgorithmCaption = cno.WidgetProps.AlgorithmCaption;
      signature.WidgetProps.DateCaptionFormat = cno.WidgetProps.DateCaptionFormat;
      signature.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(cno.WidgetProps.CustomAppearance);
      signature.WidgetProps.HideDefaultText = cno.WidgetProps.HideDefaultText;
      signature.WidgetProps.CompressWidgetData = cno.WidgetProps.CompressWidgetData;
      signature.WidgetProps.CustomBackgroundContentStream = cno.WidgetProps.CustomBackgroundContentStream;
      signature.WidgetProps.ShowVisualStatus = cno.WidgetProps.ShowVisualStatus;
      signature.WidgetProps.CustomVisualStatusMatrix = cno.WidgetProps.CustomVisualStatusMatrix;
      signature.WidgetProps.IgnoreExistingAppearance = cno.WidgetProps.IgnoreExistingAppearance;
      signature.WidgetProps.CustomText.Assign(cno.WidgetProps.CustomText);
      // The background mask is copied only when its data is non-empty, and its width, height and
      // image type move together with it. With no mask data, the target's existing mask is left
      // untouched.
      byte[] maskData = cno.WidgetProps.Background.MaskImage.Data;
      int maskLength;
      if (maskData != null) {
        maskLength = maskData.Length;
      } else {
        maskLength = 0;
      }
      if (maskLength > 0) {
        signature.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(cno.WidgetProps.Background.MaskImage.Data);
        signature.WidgetProps.Background.MaskImage.Width = cno.WidgetProps.Background.MaskImage.Width;
        signature.WidgetProps.Background.MaskImage.Height = cno.WidgetProps.Background.MaskImage.Height;
        signature.WidgetProps.Background.MaskImage.ImageType = cno.WidgetProps.Background.MaskImage.ImageType;
      }
      string pageSpec;
      int[] pageIndexes;
      SBPDF.TElPDFSimpleFont font;
      // Page placement: when coj is set, the target is told to show on all pages and cok is
      // ignored; otherwise cok is read as a page list.
      if (!coj) {
        int index;
        bool placed;
        int upper;
        // The word "all" in any letter case marks every placement flag on the target but leaves
        // its ShowOnAllPages value as it was.
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(cok, "all")) {
          upper = signature.WidgetProps.PagesToPlaceOnCount - 1;
          index = 0;
          if (index <= upper) {
            upper++;
            do {
              signature.WidgetProps[index] = true;
              index++;
            } while (index != upper);
          }
        } else {
          // The list is lowercased first so the keywords match in any case. "first" then becomes 0
          // and "last" becomes the final index. With PagesToPlaceOnCount 5, "First,LAST" becomes
          // "0,4" before it is handed to sbx200jo.u, whose int array result drives the flags.
          pageSpec = SBStrUtils.__Global.StringToLower(cok);
          pageSpec = SBStrUtils.__Global.StringReplace(pageSpec, "first", "0");
          pageSpec = SBStrUtils.__Global.StringReplace(pageSpec, "last", SBStrUtils.__Global.IntToStr(signature.WidgetProps.PagesToPlaceOnCount - 1));
          pageIndexes = sbx200jo.u(pageSpec);
          int[] indexes = pageIndexes;
          int indexCount;
          // A null result counts as zero indexes, so it takes the same path as an empty array.
          if (pageIndexes != null) {
            indexCount = indexes.Length;
          } else {
            indexCount = 0;
          }
          // Once at least one index is returned, every existing flag is cleared first, so only the
          // listed pages end up marked.
          if (indexCount > 0) {
            upper = signature.WidgetProps.PagesToPlaceOnCount - 1;
            index = 0;
            if (index <= upper) {
              upper++;
              do {
                signature.WidgetProps[index] = false;
                index++;
              } while (index != upper);
            }
            // Indexes outside 0 to PagesToPlaceOnCount-1 are skipped without an error: with 3
            // pages, indexes 1, 7 and -2 mark only page 1. placed records whether any index
            // landed.
            placed = false;
            if (pageIndexes != null)
              for (index = 0; index < pageIndexes.Length; index++) {
                if (pageIndexes[index] >= 0 && pageIndexes[index] < signature.WidgetProps.PagesToPlaceOnCount) {
                  signature.WidgetProps[pageIndexes[index]] = true;
                  placed = true;
                }
              }
            // If no index was in range, the target is set not to show on all pages. Because every
            // flag was cleared above, it ends with no page marked.
            if (!placed) {
              signature.WidgetProps.ShowOnAllPages = false;
            }
          } else {
            // An empty index list also sets ShowOnAllPages to false, but here the existing flags
            // are left as they were.
            signature.WidgetProps.ShowOnAllPages = false;
          }
        }
      } else {
        signature.WidgetProps.ShowOnAllPages = true;
      }
      // A font is added only when sbx200jo.y returns false for col. The new TElPDFSimpleFont takes
      // col as its BaseFont, and AutoAdjustEncoding is switched on first. Each call adds another
      // font object to the target's widget.
      if (!sbx200jo.y(col)) {
        signature.WidgetProps.AutoAdjustEncoding = true;
        font = new SBPDF.TElPDFSimpleFont();
        font.BaseFont = col;
        signature.WidgetProps.AddFont(font);
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public override sbx200hl i()
    {
      // Returns a new instance that carries only the constructor defaults. Copying a particular
      // source's values is left to j.
      sbx200hl result = new sbx200ef();
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public override void j(sbx200hl source)
    {
      // Copies another instance into this one. A source that is not an sbx200ef triggers
      // sbx200jo.c before any copying starts.
      sbx200ef self = this;
      if (!(source is sbx200ef)) {
        sbx200jo.c();
      }
      // Most values go through this class's own setters instead of field writes, so their rules
      // apply again. AllowedChanges is masked, PolicyID is parsed back from its text form, and
      // font sizes and stretch values round-trip through their string conversions.
      self.a((source as sbx200ef).AuthorName);
      self.a((source as sbx200ef).Invisible);
      self.b((source as sbx200ef).Location);
      self.c((source as sbx200ef).Reason);
      // FilterName is the cnp field of this object, not a property of cno.
      self.d((source as sbx200ef).FilterName);
      self.e((source as sbx200ef).SignatureName);
      self.a((source as sbx200ef).Level);
      self.f((source as sbx200ef).ContactInfo);
      self.b((source as sbx200ef).AllowedChanges);
      self.c((source as sbx200ef).Page);
      self.b((source as sbx200ef).EmptyField);
      // The CustomData setter passes the source's array through CloneArray before storing it on
      // this instance.
      self.a((source as sbx200ef).CustomData);
      self.c((source as sbx200ef).Certification);
      // PolicyID travels as text: u turns the source's OID bytes into a string, and g converts
      // them back, reporting through sbx200jo.b if the conversion throws.
      self.g((source as sbx200ef).PolicyID);
      self.h((source as sbx200ef).PolicyHashAlgorithm);
      // PolicyHash likewise goes out through w and back through i. If i cannot convert the text,
      // the hash falls back to sbx200jo.h() instead of failing.
      self.i((source as sbx200ef).PolicyHash);
      self.l((source as sbx200ef).AlgorithmInfo);
      self.d((source as sbx200ef).AutoText);
      self.e((source as sbx200ef).AutoFontSize);
      self.f((source as sbx200ef).AutoSize);
      self.g((source as sbx200ef).AutoPos);
      self.h((source as sbx200ef).AutoStretchBackground);
      self.m((source as sbx200ef).Header);
      self.d((source as sbx200ef).Height);
      self.e((source as sbx200ef).Width);
      self.i((source as sbx200ef).Locked);
      self.j((source as sbx200ef).LockedContents);
      self.k((source as sbx200ef).NoRotate);
      self.l((source as sbx200ef).NoView);
      self.m((source as sbx200ef).NoZoom);
      self.n((source as sbx200ef).Print);
      self.o((source as sbx200ef).ReadOnly);
      self.p((source as sbx200ef).ToggleNoView);
      self.q((source as sbx200ef).ShowTimestamp);
      self.n((source as sbx200ef).SignerInfo);
      self.f((source as sbx200ef).OffsetX);
      self.g((source as sbx200ef).OffsetY);
      self.o((source as sbx200ef).TitleFontSize);
      self.p((source as sbx200ef).TimestampFontSize);
      self.q((source as sbx200ef).SectionTitleFontSize);
      self.r((source as sbx200ef).SectionTextFontSize);
      self.i((source as sbx200ef).BackgroundImageType);
      // Setting BackgroundData can switch BackgroundStyle between default and custom and fires
      // OnRefreshBackgroundData. The source's own style is applied three lines later and overrides
      // that automatic choice.
      self.c((source as sbx200ef).BackgroundData);
      // The width and height setters also size the mask image, so the mask copied next ends up
      // with the background's dimensions.
      self.j((source as sbx200ef).BackgroundWidth);
      self.k((source as sbx200ef).BackgroundHeight);
      self.l((source as sbx200ef).BackgroundStyle);
      // The mask setter may force the mask type to pitMask. InvertMask is applied right after, so
      // the source's inversion choice decides the final mask type.
      self.b((source as sbx200ef).BackgroundMask);
      self.r((source as sbx200ef).InvertMask);
      self.s((source as sbx200ef).StretchX);
      self.t((source as sbx200ef).StretchY);
      self.m((source as sbx200ef).Rotate);
      self.u((source as sbx200ef).SignerCaption);
      self.v((source as sbx200ef).AlgorithmCaption);
      self.x((source as sbx200ef).DateCaptionFormat);
      self.d((source as sbx200ef).CustomAppearance);
      self.s((source as sbx200ef).HideDefaultText);
      self.t((source as sbx200ef).CompressWidgetData);
      self.y((source as sbx200ef).CustomBackgroundContentStream);
      self.u((source as sbx200ef).ShowVisualStatus);
      self.z((source as sbx200ef).CustomVisualStatusMatrix);
      self.v((source as sbx200ef).IgnoreExistingAppearance);
      // ShowOnAllPages and PagesToPlaceOn are copied as stored, without interpretation. They are
      // resolved only when the apply overload writes them to a target.
      self.w((source as sbx200ef).ShowOnAllPages);
      self.aa((source as sbx200ef).PagesToPlaceOn);
      // Result fields with no setter are copied directly. These are the coverage, subject RDN,
      // validated signing time, timestamp flag, hash algorithm, signature contents, validation
      // results and log. coa bypasses k here, so the SHA256 fallback does not apply.
      cnw = (source as sbx200ef).cnw;
      cnx = (source as sbx200ef).cnx;
      // The claimed signing time is copied straight from the source's native signature, skipping
      // the string conversion used by ClaimedSigningTime.
      cno.SigningTime = (source as sbx200ef).NativeSignature.SigningTime;
      cny = (source as sbx200ef).cny;
      cnz = (source as sbx200ef).cnz;
      coa = (source as sbx200ef).coa;
      cob = (source as sbx200ef).cob;
      coc = (source as sbx200ef).coc;
      cof = (source as sbx200ef).cof;
      cod = (source as sbx200ef).cod;
      coe = (source as sbx200ef).coe;
      cog = (source as sbx200ef).cog;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string c()
    {
      string result = cno.AuthorName;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(string value)
    {
      cno.AuthorName = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool e()
    {
      bool result = cno.Invisible;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(bool value)
    {
      cno.Invisible = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string f()
    {
      string result = cno.Location;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void b(string value)
    {
      cno.Location = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string g()
    {
      string result = cno.Reason;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void c(string value)
    {
      cno.Reason = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string h()
    {
      string result = cnp;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void d(string value)
    {
      cnp = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string j()
    {
      string result = cno.SignatureName;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void e(string value)
    {
      cno.SignatureName = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string k()
    {
      string result = cno.FullSignatureName;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int m()
    {
      int result = cnq;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a([sbx200jl("PDFSignatureLevel")]  int value)
    {
      cnq = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string n()
    {
      string result = cno.ContactInfo;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void f(string value)
    {
      cno.ContactInfo = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int o()
    {
      int result = cno.AllowedChanges;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void b([sbx200jl("PDFSignatureAllowedChange")]  int value)
    {
      // Only bits 1 and 2 of value are kept, and every other bit is dropped. Passing 7 stores 3,
      // and passing 4 stores 0.
      short changes = 0;
      if ((value & 1) != 0) {
        changes |= 1;
      }
      if ((value & 2) != 0) {
        changes |= 2;
      }
      cno.AllowedChanges = changes;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int p()
    {
      int result = coi;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void c(int value)
    {
      // Page lives in coi instead of on cno. It reaches a target signature only through the apply
      // overload, which writes it to the target's Page.
      coi = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool r()
    {
      bool result = cno.EmptyField;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void b(bool value)
    {
      cno.EmptyField = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public byte[] s()
    {
      byte[] result = cno.CustomData;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(byte[] value)
    {
      cno.CustomData = SBUtils.__Global.CloneArray(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void a(byte[] data, int start, int count)
    {
      // Stores count bytes of data, starting at start, as the new CustomData. The range is handed
      // to CloneArray as given, with no bounds check in this method.
      cno.CustomData = SBUtils.__Global.CloneArray(data, start, count);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool t()
    {
      bool result = cnr;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void c(bool value)
    {
      // cnr is the Certification flag. The apply overload turns it into SignatureType 2 on the
      // target.
      cnr = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string u()
    {
      // PolicyID is held as OID bytes in cns. A null or empty array reads back as an empty string,
      // and anything else goes through OIDToStr.
      byte[] policyOid = cns;
      int length;
      if (policyOid != null) {
        length = policyOid.Length;
      } else {
        length = 0;
      }
      string result;
      if (length > 0) {
        result = SBStrUtils.__Global.OIDToStr(cns);
      } else {
        result = "";
      }
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void g(string value)
    {
      // A null or empty value resets cns to sbx200jo.h(), and other text is converted with
      // StrToOID. If the conversion throws, cns is not assigned, so it keeps its earlier value
      // while sbx200jo.b is called with the error message.
      try {
        string policyId = value;
        int length;
        if (value != null) {
          length = policyId.Length;
        } else {
          length = 0;
        }
        if (length == 0) {
          cns = sbx200jo.h();
        } else {
          cns = SBStrUtils.__Global.StrToOID(value);
        }
      } catch (System.Exception) {
        sbx200jo.b(1048580, "Invalid PolicyID value");
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string v()
    {
      string result = cnu;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void h(string value)
    {
      cnu = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string w()
    {
      // The whole hash array is passed to sbx200jo.b with start 0 and its own length, and a null
      // cnv counts as length 0.
      byte[] hash = cnv;
      int start = 0;
      byte[] hashCopy = cnv;
      int length;
      if (hashCopy != null) {
        length = hashCopy.Length;
      } else {
        length = 0;
      }
      string result = sbx200jo.b(hash, start, length);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void i(string value)
    {
      // Any exception while converting value is caught, and the hash is replaced by sbx200jo.h(),
      // so text that cannot be converted does not leave the old hash in place.
      try {
        cnv = sbx200jo.e(value);
      } catch (System.Exception) {
        cnv = sbx200jo.h();
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void b(byte[] data, int start, int count)
    {
      // Binary overload for the policy hash: count bytes from start are stored through CloneArray,
      // skipping the text conversion in i.
      cnv = SBUtils.__Global.CloneArray(data, start, count);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int x()
    {
      // Returns cnw as read by the last a(signature) call. It is -1 when reading CoverageEndsAt
      // threw there, and 0 before any read.
      int result = cnw;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string y()
    {
      string result = cnx;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string z()
    {
      // ClaimedSigningTime is stored on cno.SigningTime. It passes through sbx200jo.d on the way
      // out and through sbx200jo.w in j(string) on the way in.
      string result = sbx200jo.d(cno.SigningTime);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void j(string value)
    {
      cno.SigningTime = sbx200jo.w(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string aa()
    {
      // ValidatedSigningTime comes from cny. The constructor sets it to EmptyDateTime, and within
      // this class only j changes it.
      string result = sbx200jo.d(cny);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ab()
    {
      bool result = cnz;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ac()
    {
      string result = coa;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void k(string value)
    {
      // When sbx200jo.y returns true for value, HashAlgorithm falls back to "SHA256", the same
      // value the constructor sets.
      if (sbx200jo.y(value)) {
        coa = "SHA256";
      } else {
        coa = value;
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int ad()
    {
      // ChainValidationDetails is not coe itself but the result that sbx200kj.q gives for it. ae
      // likewise passes cod through sbx200kj.a.
      int result = sbx200kj.q(coe);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int ae()
    {
      int result = sbx200kj.a(cod);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int af()
    {
      // coc starts at 1 in the constructor, and within this class only j changes it.
      int result = coc;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ag()
    {
      string result = cof;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ah()
    {
      string result = cno.WidgetProps.AlgorithmInfo;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void l(string value)
    {
      cno.WidgetProps.AlgorithmInfo = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ai()
    {
      bool result = cno.WidgetProps.AutoText;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void d(bool value)
    {
      cno.WidgetProps.AutoText = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool aj()
    {
      bool result = cno.WidgetProps.AutoFontSize;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void e(bool value)
    {
      cno.WidgetProps.AutoFontSize = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool al()
    {
      bool result = cno.WidgetProps.AutoSize;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void f(bool value)
    {
      cno.WidgetProps.AutoSize = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool am()
    {
      bool result = cno.WidgetProps.AutoPos;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void g(bool value)
    {
      cno.WidgetProps.AutoPos = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ao()
    {
      bool result = cno.WidgetProps.AutoStretchBackground;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void h(bool value)
    {
      cno.WidgetProps.AutoStretchBackground = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string @as()
    {
      string result = cno.WidgetProps.Header;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void m(string value)
    {
      cno.WidgetProps.Header = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int at()
    {
      int result = cno.WidgetProps.Height;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void d(int value)
    {
      cno.WidgetProps.Height = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int au()
    {
      int result = cno.WidgetProps.Width;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void e(int value)
    {
      cno.WidgetProps.Width = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool av()
    {
      bool result = cno.WidgetProps.Locked;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void i(bool value)
    {
      cno.WidgetProps.Locked = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool aw()
    {
      bool result = cno.WidgetProps.LockedContents;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void j(bool value)
    {
      cno.WidgetProps.LockedContents = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ax()
    {
      bool result = cno.WidgetProps.NoRotate;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void k(bool value)
    {
      cno.WidgetProps.NoRotate = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ay()
    {
      bool result = cno.WidgetProps.NoView;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void l(bool value)
    {
      cno.WidgetProps.NoView = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool az()
    {
      bool result = cno.WidgetProps.NoZoom;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void m(bool value)
    {
      cno.WidgetProps.NoZoom = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool a0()
    {
      bool result = cno.WidgetProps.Print;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void n(bool value)
    {
      cno.WidgetProps.Print = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool a1()
    {
      bool result = cno.WidgetProps.ReadOnly;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void o(bool value)
    {
      cno.WidgetProps.ReadOnly = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool a2()
    {
      bool result = cno.WidgetProps.ToggleNoView;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void p(bool value)
    {
      cno.WidgetProps.ToggleNoView = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool a3()
    {
      bool result = cno.WidgetProps.ShowTimestamp;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void q(bool value)
    {
      cno.WidgetProps.ShowTimestamp = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string a6()
    {
      string result = cno.WidgetProps.SignerInfo;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void n(string value)
    {
      cno.WidgetProps.SignerInfo = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int a7()
    {
      int result = cno.WidgetProps.OffsetX;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void f(int value)
    {
      cno.WidgetProps.OffsetX = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int a9()
    {
      int result = cno.WidgetProps.OffsetY;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void g(int value)
    {
      cno.WidgetProps.OffsetY = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string bb()
    {
      // Font sizes are numeric on the widget and exposed as text through sbx200jo.c on the way out
      // and sbx200jo.g on the way in. The same pair handles StretchX and StretchY.
      string result = sbx200jo.c(cno.WidgetProps.TitleFontSize);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void o(string value)
    {
      cno.WidgetProps.TitleFontSize = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string bc()
    {
      string result = sbx200jo.c(cno.WidgetProps.TimestampFontSize);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void p(string value)
    {
      cno.WidgetProps.TimestampFontSize = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string bd()
    {
      string result = sbx200jo.c(cno.WidgetProps.SectionTitleFontSize);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void q(string value)
    {
      cno.WidgetProps.SectionTitleFontSize = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string be()
    {
      string result = sbx200jo.c(cno.WidgetProps.SectionTextFontSize);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void r(string value)
    {
      cno.WidgetProps.SectionTextFontSize = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int bg()
    {
      int result;
      // JPEG2000 maps to 0 and JPEG to 1. Every other image type, pitCustom included, maps to 2.
      SBPDF.TSBPDFImageType imageType = cno.WidgetProps.Background.ImageType;
      if (imageType == SBPDF.TSBPDFImageType.pitJPEG2000) {
        result = 0;
      } else if (imageType == SBPDF.TSBPDFImageType.pitJPEG) {
        result = 1;
      } else {
        result = 2;
      }
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void i([sbx200jl("PDFWidgetImageType")]  int value)
    {
      // This is the inverse of bg for codes 0 to 2. Any other code goes to sbx200jo.b with an
      // error message, and the image type is not changed. Because bg maps every non-JPEG type to
      // 2, a type set elsewhere may read back as 2 even though it is not pitCustom.
      switch (value) {
        case 0:
          cno.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
          break;
        case 1:
          cno.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
          break;
        case 2:
          cno.WidgetProps.Background.ImageType = SBPDF.TSBPDFImageType.pitCustom;
          break;
        default:
          sbx200jo.b(1048580, "Unsupported background image type");
          break;
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public byte[] bo()
    {
      byte[] result = cno.WidgetProps.Background.MaskImage.Data;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void b(byte[] value)
    {
      // The mask bytes are stored first. A non-empty mask whose type is neither pitMask nor
      // pitMaskInverted is set to pitMask, so an existing inverted setting survives. An empty or
      // null mask leaves the type alone.
      cno.WidgetProps.Background.MaskImage.Data = SBUtils.__Global.CloneArray(value);
      byte[] mask = value;
      int length;
      if (value != null) {
        length = mask.Length;
      } else {
        length = 0;
      }
      if (length > 0 && !(cno.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted) && !(cno.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMask)) {
        cno.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void c(byte[] data, int start, int count)
    {
      // Slices the range out with CloneArray and routes it through b, so the mask-type rule above
      // applies to ranges too.
      sbx200ef self = this;
      self.b(SBUtils.__Global.CloneArray(data, start, count));
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool bp()
    {
      // InvertMask reads true only for pitMaskInverted. Any other mask type reads false.
      bool result = cno.WidgetProps.Background.MaskImage.ImageType == SBPDF.TSBPDFImageType.pitMaskInverted;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void r(bool value)
    {
      // Writes the mask type directly, whether or not mask data exists: true gives pitMaskInverted
      // and false gives pitMask.
      if (value) {
        cno.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMaskInverted;
      } else {
        cno.WidgetProps.Background.MaskImage.ImageType = SBPDF.TSBPDFImageType.pitMask;
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public byte[] bq()
    {
      byte[] result = cno.WidgetProps.Background.Data;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void c(byte[] value)
    {
      // Background data set here keeps BackgroundStyle in step: non-empty data moves pbsDefault to
      // pbsCustom, and empty or null data moves pbsCustom back to pbsDefault. pbsNoBackground is
      // left alone in both cases. The second check re-reads the length from the stored array.
      cno.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(value);
      byte[] data = cno.WidgetProps.Background.Data;
      int length;
      if (data != null) {
        length = data.Length;
      } else {
        length = 0;
      }
      if (length > 0 && cno.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault) {
        cno.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
      }
      byte[] currentData = cno.WidgetProps.Background.Data;
      int currentLength;
      if (currentData != null) {
        currentLength = currentData.Length;
      } else {
        currentLength = 0;
      }
      if (currentLength == 0 && cno.WidgetProps.BackgroundStyle == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom) {
        cno.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
      }
      // Handlers on OnRefreshBackgroundData run last, after both the data and the style are
      // settled, and they receive this object.
      if (cnn != null) {
        cnn(this);
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void d(byte[] data, int start, int count)
    {
      // This range overload only stores the bytes. It neither adjusts BackgroundStyle nor raises
      // OnRefreshBackgroundData.
      cno.WidgetProps.Background.Data = SBUtils.__Global.CloneArray(data, start, count);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int br()
    {
      int result = cno.WidgetProps.Background.Width;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void j(int value)
    {
      // The background width is mirrored onto the mask image so the two stay the same size; k does
      // the same for height.
      cno.WidgetProps.Background.Width = value;
      cno.WidgetProps.Background.MaskImage.Width = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int bs()
    {
      int result = cno.WidgetProps.Background.Height;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void k(int value)
    {
      cno.WidgetProps.Background.Height = value;
      cno.WidgetProps.Background.MaskImage.Height = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int bt()
    {
      int result;
      // pbsNoBackground reads as 1 and pbsCustom as 2. pbsDefault, or any other style, reads as 0.
      SBPDF.TSBPDFWidgetBackgroundStyle style = cno.WidgetProps.BackgroundStyle;
      if (style == SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground) {
        result = 1;
      } else if (style == SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom) {
        result = 2;
      } else {
        result = 0;
      }
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void l([sbx200jl("PDFWidgetBackgroundStyle")]  int value)
    {
      // Codes 0 to 2 select default, no background and custom. Any other code goes to sbx200jo.b
      // with an error message, and the style stays as it was.
      switch (value) {
        case 0:
          cno.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsDefault;
          break;
        case 1:
          cno.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsNoBackground;
          break;
        case 2:
          cno.WidgetProps.BackgroundStyle = SBPDF.TSBPDFWidgetBackgroundStyle.pbsCustom;
          break;
        default:
          sbx200jo.b(1048580, "Unsupported widget background style");
          break;
      }
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string bw()
    {
      string result = sbx200jo.c(cno.WidgetProps.StretchX);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void s(string value)
    {
      cno.WidgetProps.StretchX = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string b1()
    {
      string result = sbx200jo.c(cno.WidgetProps.StretchY);
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void t(string value)
    {
      cno.WidgetProps.StretchY = sbx200jo.g(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int b8()
    {
      int result = cno.WidgetProps.Rotate;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void m(int value)
    {
      cno.WidgetProps.Rotate = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ca()
    {
      string result = cno.WidgetProps.SignerCaption;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void u(string value)
    {
      cno.WidgetProps.SignerCaption = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string cb()
    {
      string result = cno.WidgetProps.AlgorithmCaption;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void v(string value)
    {
      cno.WidgetProps.AlgorithmCaption = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string cc()
    {
      string result = cno.WidgetProps.DateCaptionFormat;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void x(string value)
    {
      cno.WidgetProps.DateCaptionFormat = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public byte[] ce()
    {
      byte[] result = cno.WidgetProps.CustomAppearance;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void d(byte[] value)
    {
      cno.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(value);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void e(byte[] data, int start, int count)
    {
      cno.WidgetProps.CustomAppearance = SBUtils.__Global.CloneArray(data, start, count);
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool cf()
    {
      bool result = cno.WidgetProps.HideDefaultText;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void s(bool value)
    {
      cno.WidgetProps.HideDefaultText = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool cg()
    {
      bool result = cno.WidgetProps.CompressWidgetData;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void t(bool value)
    {
      cno.WidgetProps.CompressWidgetData = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ch()
    {
      string result = cno.WidgetProps.CustomBackgroundContentStream;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void y(string value)
    {
      cno.WidgetProps.CustomBackgroundContentStream = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool ci()
    {
      bool result = cno.WidgetProps.ShowVisualStatus;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void u(bool value)
    {
      cno.WidgetProps.ShowVisualStatus = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string ck()
    {
      string result = cno.WidgetProps.CustomVisualStatusMatrix;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void z(string value)
    {
      cno.WidgetProps.CustomVisualStatusMatrix = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool cl()
    {
      bool result = cno.WidgetProps.IgnoreExistingAppearance;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void v(bool value)
    {
      cno.WidgetProps.IgnoreExistingAppearance = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public bool cm()
    {
      bool result = coj;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void w(bool value)
    {
      coj = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string co()
    {
      string result = cok;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void aa(string value)
    {
      cok = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public string cp()
    {
      string result = col;
      return result;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public void ab(string value)
    {
      col = value;
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public int cq()
    {
      int result = cog;
      return result;
    }
    /// <summary>
    /// Initializes a new instance of the PDFSignature type.
    /// </summary>
    public sbx200ef()
    {
      // The owned native signature is created with a null argument and backs most properties.
      // a(signature) overwrites its values, and cj hands it to sbx200jo.a.
      cno = new SBPDF.TElPDFSignature(null);
      cnp = "";
      cnq = 0;
      cnr = false;
      // PolicyID starts as an empty OID array, so its getter returns an empty string until it is
      // set.
      cns = SBUtils.__Global.EmptyArray();
      cnu = "";
      cnv = SBUtils.__Global.EmptyArray();
      cnw = 0;
      cnx = "";
      cny = SBUtils.__Global.EmptyDateTime();
      cnz = false;
      // HashAlgorithm defaults to SHA256. The signature validation result coc starts at 1, and the
      // chain validity cod starts as cvChainUnvalidated.
      coa = "SHA256";
      cob = "";
      coc = 1;
      cof = "";
      cod = SBX509.TSBCertificateValidity.cvChainUnvalidated;
      coe = 0;
      cog = 0;
      coh = false;
      coi = 0;
      // By default placement is by list (coj false) with an empty list, and no simple font is
      // added.
      coj = false;
      cok = "";
      col = "";
    }
    /// <summary>
    /// Used internally
    /// </summary>
    public override void cj()
    {
      // cno is passed by reference through an object variable, because a ref argument must match
      // the parameter type exactly. Whatever sbx200jo.a leaves in that variable is cast back and
      // stored in cno before the base class step runs.
      object instance = cno;
      sbx200jo.a(ref instance);
      cno = (SBPDF.TElPDFSignature) instance;
      base.cj();
    }
    /// <summary>
    /// Each public property only forwards to its matching getter and setter method; the conversion
    /// and validation rules live in those methods.
    /// </summary>
    public string AuthorName
    {
      get
      {
        sbx200ef self = this;
        return self.c();
      }
      set
      {
        sbx200ef self = this;
        self.a(value);
      }
    }

    public bool Invisible
    {
      get
      {
        sbx200ef self = this;
        return self.e();
      }
      set
      {
        sbx200ef self = this;
        self.a(value);
      }
    }

    public string Location
    {
      get
      {
        sbx200ef self = this;
        return self.f();
      }
      set
      {
        sbx200ef self = this;
        self.b(value);
      }
    }

    public string Reason
    {
      get
      {
        sbx200ef self = this;
        return self.g();
      }
      set
      {
        sbx200ef self = this;
        self.c(value);
      }
    }

    public string FilterName
    {
      get
      {
        sbx200ef self = this;
        return self.h();
      }
      set
      {
        sbx200ef self = this;
        self.d(value);
      }
    }

    public string SignatureName
    {
      get
      {
        sbx200ef self = this;
        return self.j();
      }
      set
      {
        sbx200ef self = this;
        self.e(value);
      }
    }

    public string FullSignatureName
    {
      get
      {
        sbx200ef self = this;
        return self.k();
      }
    }

    public int Level
    {
      get
      {
        sbx200ef self = this;
        return self.m();
      }
      set
      {
        sbx200ef self = this;
        self.a(value);
      }
    }

    public string ContactInfo
    {
      get
      {
        sbx200ef self = this;
        return self.n();
      }
      set
      {
        sbx200ef self = this;
        self.f(value);
      }
    }

    /// <summary>
    /// The setter keeps only bits 1 and 2, so setting 6 and reading it back gives 2.
    /// </summary>
    public int AllowedChanges
    {
      get
      {
        sbx200ef self = this;
        return self.o();
      }
      set
      {
        sbx200ef self = this;
        self.b(value);
      }
    }

    /// <summary>
    /// Page is kept in coi and is written to the target only by the apply overload.
    /// </summary>
    public int Page
    {
      get
      {
        sbx200ef self = this;
        return self.p();
      }
      set
      {
        sbx200ef self = this;
        self.c(value);
      }
    }

    public bool EmptyField
    {
      get
      {
        sbx200ef self = this;
        return self.r();
      }
      set
      {
        sbx200ef self = this;
        self.b(value);
      }
    }

    public byte[] CustomData
    {
      get
      {
        sbx200ef self = this;
        return self.s();
      }
      set
      {
        sbx200ef self = this;
        self.a(value);
      }
    }

    /// <summary>
    /// Certification reads cnr, which a(signature) sets from SignatureType 2 and the apply overload
    /// writes back as SignatureType 2.
    /// </summary>
    public bool Certification
    {
      get
      {
        sbx200ef self = this;
        return self.t();
      }
      set
      {
        sbx200ef self = this;
        self.c(value);
      }
    }

    /// <summary>
    /// Setting an OID string that StrToOID rejects makes the setter report through sbx200jo.b, and
    /// the stored OID is not replaced.
    /// </summary>
    public string PolicyID
    {
      get
      {
        sbx200ef self = this;
        return self.u();
      }
      set
      {
        sbx200ef self = this;
        self.g(value);
      }
    }

    public string PolicyHashAlgorithm
    {
      get
      {
        sbx200ef self = this;
        return self.v();
      }
      set
      {
        sbx200ef self = this;
        self.h(value);
      }
    }

    /// <summary>
    /// If the setter cannot convert the text, the hash becomes sbx200jo.h() instead of keeping its
    /// earlier bytes.
    /// </summary>
    public string PolicyHash
    {
      get
      {
        sbx200ef self = this;
        return self.w();
      }
      set
      {
        sbx200ef self = this;
        self.i(value);
      }
    }

    /// <summary>
    /// Backed by cno.SigningTime, which j copies directly from the source's native signature.
    /// </summary>
    public string ClaimedSigningTime
    {
      get
      {
        sbx200ef self = this;
        return self.z();
      }
      set
      {
        sbx200ef self = this;
        self.j(value);
      }
    }

    /// <summary>
    /// Values for which sbx200jo.y returns true are stored as "SHA256".
    /// </summary>
    public string HashAlgorithm
    {
      get
      {
        sbx200ef self = this;
        return self.ac();
      }
      set
      {
        sbx200ef self = this;
        self.k(value);
      }
    }

    public string AlgorithmInfo
    {
      get
      {
        sbx200ef self = this;
        return self.ah();
      }
      set
      {
        sbx200ef self = this;
        self.l(value);
      }
    }

    public bool AutoText
    {
      get
      {
        sbx200ef self = this;
        return self.ai();
      }
      set
      {
        sbx200ef self = this;
        self.d(value);
      }
    }

    public bool AutoFontSize
    {
      get
      {
        sbx200ef self = this;
        return self.aj();
      }
      set
      {
        sbx200ef self = this;
        self.e(value);
      }
    }

    public bool AutoSize
    {
      get
      {
        sbx200ef self = this;
        return self.al();
      }
      set
      {
        sbx200ef self = this;
        self.f(value);
      }
    }

    public bool AutoPos
    {
      get
      {
        sbx200ef self = this;
        return self.am();
      }
      set
      {
        sbx200ef self = this;
        self.g(value);
      }
    }

    public bool AutoStretchBackground
    {
      get
      {
        sbx200ef self = this;
        return self.ao();
      }
      set
      {
        sbx200ef self = this;
        self.h(value);
      }
    }

    public string Header
    {
      get
      {
        sbx200ef self = this;
        return self.@as();
      }
      set
      {
        sbx200ef self = this;
        self.m(value);
      }
    }

    public int Height
    {
      get
      {
        sbx200ef self = this;
        return self.at();
      }
      set
      {
        sbx200ef self = this;
        self.d(value);
      }
    }

    public int Width
    {
      get
      {
        sbx200ef self = this;
        return self.au();
      }
      set
      {
        sbx200ef self = this;
        self.e(value);
      }
    }

    public bool Locked
    {
      get
      {
        sbx200ef self = this;
        return self.av();
      }
      set
      {
        sbx200ef self = this;
        self.i(value);
      }
    }

    public bool LockedContents
    {
      get
      {
        sbx200ef self = this;
        return self.aw();
      }
      set
      {
        sbx200ef self = this;
        self.j(value);
      }
    }

    public bool NoRotate
    {
      get
      {
        sbx200ef self = this;
        return self.ax();
      }
      set
      {
        sbx200ef self = this;
        self.k(value);
      }
    }

    public bool NoView
    {
      get
      {
        sbx200ef self = this;
        return self.ay();
      }
      set
      {
        sbx200ef self = this;
        self.l(value);
      }
    }

    public bool NoZoom
    {
      get
      {
        sbx200ef self = this;
        return self.az();
      }
      set
      {
        sbx200ef self = this;
        self.m(value);
      }
    }

    public bool Print
    {
      get
      {
        sbx200ef self = this;
        return self.a0();
      }
      set
      {
        sbx200ef self = this;
        self.n(value);
      }
    }

    public bool ReadOnly
    {
      get
      {
        sbx200ef self = this;
        return self.a1();
      }
      set
      {
        sbx200ef self = this;
        self.o(value);
      }
    }

    public bool ToggleNoView
    {
      get
      {
        sbx200ef self = this;
        return self.a2();
      }
      set
      {
        sbx200ef self = this;
        self.p(value);
      }
    }

    public bool ShowTimestamp
    {
      get
      {
        sbx200ef self = this;
        return self.a3();
      }
      set
      {
        sbx200ef self = this;
        self.q(value);
      }
    }

    public string SignerInfo
    {
      get
      {
        sbx200ef self = this;
        return self.a6();
      }
      set
      {
        sbx200ef self = this;
        self.n(value);
      }
    }

    /// <summary>
    /// A negative OffsetX is resolved against the first page's width only when the apply overload
    /// runs with adjustOffsets set.
    /// </summary>
    public int OffsetX
    {
      get
      {
        sbx200ef self = this;
        return self.a7();
      }
      set
      {
        sbx200ef self = this;
        self.f(value);
      }
    }

    /// <summary>
    /// A negative OffsetY is resolved against the first page's height under the same condition.
    /// </summary>
    public int OffsetY
    {
      get
      {
        sbx200ef self = this;
        return self.a9();
      }
      set
      {
        sbx200ef self = this;
        self.g(value);
      }
    }

    public string TitleFontSize
    {
      get
      {
        sbx200ef self = this;
        return self.bb();
      }
      set
      {
        sbx200ef self = this;
        self.o(value);
      }
    }

    public string TimestampFontSize
    {
      get
      {
        sbx200ef self = this;
        return self.bc();
      }
      set
      {
        sbx200ef self = this;
        self.p(value);
      }
    }

    public string SectionTitleFontSize
    {
      get
      {
        sbx200ef self = this;
        return self.bd();
      }
      set
      {
        sbx200ef self = this;
        self.q(value);
      }
    }

    public string SectionTextFontSize
    {
      get
      {
        sbx200ef self = this;
        return self.be();
      }
      set
      {
        sbx200ef self = this;
        self.r(value);
      }
    }

    /// <summary>
    /// Codes 0, 1 and 2 stand for JPEG2000, JPEG and custom; other codes are reported through
    /// sbx200jo.b.
    /// </summary>
    public int BackgroundImageType
    {
      get
      {
        sbx200ef self = this;
        return self.bg();
      }
      set
      {
        sbx200ef self = this;
        self.i(value);
      }
    }

    /// <summary>
    /// Setting non-empty mask data switches a non-mask type to pitMask while keeping an inverted
    /// type.
    /// </summary>
    public byte[] BackgroundMask
    {
      get
      {
        sbx200ef self = this;
        return self.bo();
      }
      set
      {
        sbx200ef self = this;
        self.b(value);
      }
    }

    /// <summary>
    /// Setting this overwrites the mask type even when no mask data is present.
    /// </summary>
    public bool InvertMask
    {
      get
      {
        sbx200ef self = this;
        return self.bp();
      }
      set
      {
        sbx200ef self = this;
        self.r(value);
      }
    }

    /// <summary>
    /// Setting this can flip BackgroundStyle between default and custom and raises
    /// OnRefreshBackgroundData.
    /// </summary>
    public byte[] BackgroundData
    {
      get
      {
        sbx200ef self = this;
        return self.bq();
      }
      set
      {
        sbx200ef self = this;
        self.c(value);
      }
    }

    /// <summary>
    /// Setting the width also sets the mask image's width; BackgroundHeight does the same for
    /// height.
    /// </summary>
    public int BackgroundWidth
    {
      get
      {
        sbx200ef self = this;
        return self.br();
      }
      set
      {
        sbx200ef self = this;
        self.j(value);
      }
    }

    public int BackgroundHeight
    {
      get
      {
        sbx200ef self = this;
        return self.bs();
      }
      set
      {
        sbx200ef self = this;
        self.k(value);
      }
    }

    /// <summary>
    /// Codes 0, 1 and 2 stand for default, no background and custom; other codes are reported
    /// through sbx200jo.b.
    /// </summary>
    public int BackgroundStyle
    {
      get
      {
        sbx200ef self = this;
        return self.bt();
      }
      set
      {
        sbx200ef self = this;
        self.l(value);
      }
    }

    public string StretchX
    {
      get
      {
        sbx200ef self = this;
        return self.bw();
      }
      set
      {
        sbx200ef self = this;
        self.s(value);
      }
    }

    public string StretchY
    {
      get
      {
        sbx200ef self = this;
        return self.b1();
      }
      set
      {
        sbx200ef self = this;
        self.t(value);
      }
    }

    public int Rotate
    {
      get
      {
        sbx200ef self = this;
        return self.b8();
      }
      set
      {
        sbx200ef self = this;
        self.m(value);
      }
    }

    public string SignerCaption
    {
      get
      {
        sbx200ef self = this;
        return self.ca();
      }
      set
      {
        sbx200ef self = this;
        self.u(value);
      }
    }

    public string AlgorithmCaption
    {
      get
      {
        sbx200ef self = this;
        return self.cb();
      }
      set
      {
        sbx200ef self = this;
        self.v(value);
      }
    }

    public string DateCaptionFormat
    {
      get
      {
        sbx200ef self = this;
        return self.cc();
      }
      set
      {
        sbx200ef self = this;
        self.x(value);
      }
    }

    public byte[] CustomAppearance
    {
      get
      {
        sbx200ef self = this;
        return self.ce();
      }
      set
      {
        sbx200ef self = this;
        self.d(value);
      }
    }

    public bool HideDefaultText
    {
      get
      {
        sbx200ef self = this;
        return self.cf();
      }
      set
      {
        sbx200ef self = this;
        self.s(value);
      }
    }

    public bool CompressWidgetData
    {
      get
      {
        sbx200ef self = this;
        return self.cg();
      }
      set
      {
        sbx200ef self = this;
        self.t(value);
      }
    }

    public string CustomBackgroundContentStream
    {
      get
      {
        sbx200ef self = this;
        return self.ch();
      }
      set
      {
        sbx200ef self = this;
        self.y(value);
      }
    }

    public bool ShowVisualStatus
    {
      get
      {
        sbx200ef self = this;
        return self.ci();
      }
      set
      {
        sbx200ef self = this;
        self.u(value);
      }
    }

    public string CustomVisualStatusMatrix
    {
      get
      {
        sbx200ef self = this;
        return self.ck();
      }
      set
      {
        sbx200ef self = this;
        self.z(value);
      }
    }

    public bool IgnoreExistingAppearance
    {
      get
      {
        sbx200ef self = this;
        return self.cl();
      }
      set
      {
        sbx200ef self = this;
        self.v(value);
      }
    }

    /// <summary>
    /// a(signature) reads this from the widget. When it is true, the apply overload ignores
    /// PagesToPlaceOn and shows the widget on all pages.
    /// </summary>
    public bool ShowOnAllPages
    {
      get
      {
        sbx200ef self = this;
        return self.cm();
      }
      set
      {
        sbx200ef self = this;
        self.w(value);
      }
    }

    /// <summary>
    /// This is the comma-separated text built by a(signature). On apply it also accepts "all", plus
    /// "first" and "last" in any letter case.
    /// </summary>
    public string PagesToPlaceOn
    {
      get
      {
        sbx200ef self = this;
        return self.co();
      }
      set
      {
        sbx200ef self = this;
        self.aa(value);
      }
    }

    /// <summary>
    /// Cleared by every a(signature) call. On apply, a font with this BaseFont is added unless
    /// sbx200jo.y returns true for the name.
    /// </summary>
    public string SimpleFontName
    {
      get
      {
        sbx200ef self = this;
        return self.cp();
      }
      set
      {
        sbx200ef self = this;
        self.ab(value);
      }
    }

    /// <summary>
    /// Reports -1 when reading the library's coverage value threw during a(signature).
    /// </summary>
    public int CoverageEndsAt
    {
      get
      {
        sbx200ef self = this;
        return self.x();
      }
    }

    /// <summary>
    /// There is no setter; within this class cnx changes only in the constructor and in j.
    /// </summary>
    public string SubjectRDN
    {
      get
      {
        sbx200ef self = this;
        return self.y();
      }
    }

    public string ValidatedSigningTime
    {
      get
      {
        sbx200ef self = this;
        return self.aa();
      }
    }

    /// <summary>
    /// There is no setter; within this class cnz changes only in the constructor and in j.
    /// </summary>
    public bool Timestamped
    {
      get
      {
        sbx200ef self = this;
        return self.ab();
      }
    }

    /// <summary>
    /// Validation results have no setters. Within this class their fields are set only by the
    /// constructor and by j.
    /// </summary>
    [sbx200jl("SignatureValidity")]
    public int SignatureValidationResult
    {
      get
      {
        sbx200ef self = this;
        return self.af();
      }
    }

    public string ValidationLog
    {
      get
      {
        sbx200ef self = this;
        return self.ag();
      }
    }

    [sbx200jl("ChainValidity")]
    public int ChainValidationResult
    {
      get
      {
        sbx200ef self = this;
        return self.ae();
      }
    }

    /// <summary>
    /// The value is computed through sbx200kj.q from coe on each read.
    /// </summary>
    public int ChainValidationDetails
    {
      get
      {
        sbx200ef self = this;
        return self.ad();
      }
    }

    /// <summary>
    /// cog starts at 0 in the constructor, and within this class only j copies it from another
    /// instance.
    /// </summary>
    [sbx200jl("QualifiedStatus")]
    public int Qualified
    {
      get
      {
        sbx200ef self = this;
        return self.cq();
      }
    }

    /// <summary>
    /// Exposes the owned cno itself, so changes made through this object are seen by the properties
    /// that read cno.
    /// </summary>
    [sbx200je(false)]
    public SBPDF.TElPDFSignature NativeSignature
    {
      get 
      { 
        return cno; 
      }
    }
    /// <summary>
    /// Occurs when the background data has been changed.
    /// </summary>
    public event sbx200md OnRefreshBackgroundData
    {
      // Handlers are combined onto cnn. The BackgroundData setter invokes cnn with this object
      // when it is not null.
      add
      {
        cnn = (sbx200md) System.Delegate.Combine(cnn, value);
      }
      // Removes a handler; once the last one is removed, Delegate.Remove returns null and the
      // BackgroundData setter stops raising the event.
      remove
      {
        cnn = (sbx200md) System.Delegate.Remove(cnn, value);
      }
    }

  }
}
