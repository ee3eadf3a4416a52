namespace SBPDF
{
  using System;
  using System.IO;
  using System.Runtime.InteropServices;
  using SBSharedResource;
  using System.Collections;
  using SBBaseClasses;
  using SBConstants;
  using SBTypes;
  using SBUtils;
  using SBPDFIRefr;
  using SBPDFCore;
  using SBMimeUtils;
  using static SBPDFCore.__Global;
  using static SBUtils.__Global;
  /// <summary>Contains information about PDF image.</summary>
  public partial class TElPDFImage : TSBDisposableBase
  {
    /// <summary>
    /// Contains a value defining the image type (JPEG, JPEG2000, etc.)
    /// </summary><remarks>
    /// Contains a value defining the image type (JPEG, JPEG2000, etc.)
    /// </remarks>
    protected internal TSBPDFImageType FImageType;
    /// <summary>Contains image data (JPEG or JPEG2000).</summary>
    /// <remarks>Contains image data (JPEG or JPEG2000).</remarks>
    protected internal byte[] FData;
    /// <summary>Contains image width (in pixels).</summary>
    /// <remarks>Contains image width (in pixels).</remarks>
    protected internal int FWidth;
    /// <summary>Contains image height (in pixels).</summary>
    /// <remarks>Contains image height (in pixels).</remarks>
    protected internal int FHeight;
    /// <summary>Contains base image mask (if any).</summary>
    /// <remarks>Contains base image mask (if any).</remarks>
    protected internal TElPDFImage FMaskImage;

    /// <summary>
    /// Contains resource name to be used when adding this image to the document.
    /// </summary><remarks>
    /// Contains resource name to be used when adding this image to the document.
    /// </remarks>
    protected internal string FResourceName;
    /// <summary>
    /// Contains color components range for color based transparency.
    /// </summary><remarks>
    /// Contains color components range for color based transparency.
    /// </remarks>
    protected internal SBLists.ArrayList FMaskColorComponents;
    /// <summary>Bits per color component for lossless images.</summary>
    /// <remarks>Bits per color component for lossless images.</remarks>
    protected internal int FBitsPerComponent;
    /// <summary>
    /// Contains a color space type to be written into image for lossless images.
    /// </summary><remarks>
    /// Contains a color space type to be written into image for lossless images.
    /// </remarks>
    protected internal TSBPDFColorSpaceType FColorSpaceType;
    /// <summary>Used for setting the interpolate value.</summary>
    /// <remarks>Used for setting the interpolate value.</remarks>
    protected internal bool FInterpolate;

    // Controls object number and gen number assignment for the stream
    // when it is written into the file.
    protected internal int FObjNum;
    protected internal int FGenNum;

    internal protected TElPDFIndirect AddToDocument(TElPDFDocument Doc)
    {
      bool _temp_bo;
      TElPDFStream Img = null;
      TElPDFDictionary Dict;
      TElPDFArray Decode; 
      int i, i_ = 0;
      string ss = null;

      TElPDFIndirect Result = null;
      TElPDFIndirect PdfMaskImage;

      // The document must be opened before any object is created in it.
      if (!Doc.Opened)
      {
        
        throw new EElPDFError(720967, "Document is not opened");
      }

      // Check for image type
      if (!(FImageType == TSBPDFImageType.pitJPEG2000 || FImageType == TSBPDFImageType.pitJPEG ||
        FImageType == TSBPDFImageType.pitCustom || FImageType == TSBPDFImageType.pitBitmask ||
        FImageType == TSBPDFImageType.pitBitmap))
      {
        
        throw new EElPDFError(720981, "Unsupported image type");
      }

      // A mask image counts only when it has non-empty data. An empty mask, such as one created
      // just by reading MaskImage, is left out.
      if (FMaskImage != null)
        _temp_bo = (FMaskImage.FData != null ? FMaskImage.FData.Length : 0) > 0;
      else
        _temp_bo = false;

      // A mask, whether a mask image with data or color ranges, is accepted only on pitJPEG2000,
      // pitJPEG or pitCustom images. The mask image must be pitBitmask or pitBitmap. That type
      // test runs whenever FMaskImage exists, even when it holds no data. A mask created by
      // reading MaskImage keeps the default pitJPEG2000 type, so it makes color ranges fail here
      // unless its type is changed.
      if ((_temp_bo || (FMaskColorComponents != null && FMaskColorComponents.Count > 0)) &&
        (!(FImageType == TSBPDFImageType.pitJPEG2000 || FImageType == TSBPDFImageType.pitJPEG ||
        FImageType == TSBPDFImageType.pitCustom) ||
        (FMaskImage != null && !(FMaskImage.FImageType == TSBPDFImageType.pitBitmask ||
        FMaskImage.FImageType == TSBPDFImageType.pitBitmap))))
      {
        
        throw new EElPDFError(720982, "Unsupported mask image type");
      }

      // create an image stream
      Img = CreateStream(Doc.FPDFFile);
      Dict = Img.Dict;

      // preload the stream with dictionary entries

      // Image = XObject
      AddNameObjectToDictionary(Dict, "Type", "XObject");
      AddNameObjectToDictionary(Dict, "Subtype", "Image");
      AddIntObjectToDictionary(Dict, "Width", FWidth);
      AddIntObjectToDictionary(Dict, "Height", FHeight);
      if (FImageType == TSBPDFImageType.pitJPEG2000)
      {
        AddNameObjectToDictionary(Dict, "Filter", "JPXDecode");
      }
      if (FImageType == TSBPDFImageType.pitJPEG)
      {
        AddNameObjectToDictionary(Dict, "Filter", "DCTDecode");
        // Plain JPEG gets BitsPerComponent 8 only when none is set. Otherwise the check below
        // writes the set value, so the key is never added twice.
        if (FBitsPerComponent <= 0)
          AddIntObjectToDictionary(Dict, "BitsPerComponent", 8);
      }
      // Only RGB, CMYK and Gray map to a name. Any other non-None value throws, and that happens
      // after the stream has already been created.
      if (FColorSpaceType != TSBPDFColorSpaceType.pcstNone)
      {
        
        if (FColorSpaceType == TSBPDFColorSpaceType.pcstRGB)
        {
          ss = "DeviceRGB";
        }
        else if (FColorSpaceType == TSBPDFColorSpaceType.pcstCMYK)
        {
          ss = "DeviceCMYK";
        }
        else if (FColorSpaceType == TSBPDFColorSpaceType.pcstGray)
        {
          ss = "DeviceGray";
        }
        else
        {
          
          throw new EElPDFError(720983, "Unsupported color space type");
        }
        AddNameObjectToDictionary(Dict, "ColorSpace", ss);
        ReleaseString(ref ss);
      }
      if (FBitsPerComponent > 0)
      {
        AddIntObjectToDictionary(Dict, "BitsPerComponent", FBitsPerComponent);
      }
      if (FInterpolate)
      {
        // Set interpolate entry into the dictionary.
        AddBooleanObjectToDictionary(Dict, "Interpolate", true);
      }

      // Bitmask and bitmap images are written as stencil masks. Their Decode arrays are reversed
      // relative to each other: [0 1] keeps the default PDF mapping, in which sample 0 paints, and
      // [1 0] makes sample 1 paint.
      if (FImageType == TSBPDFImageType.pitBitmask || FImageType == TSBPDFImageType.pitBitmap)
      {
        AddBooleanObjectToDictionary(Dict, "ImageMask", true);
        Decode = new TElPDFArray(Doc.FPDFFile);
        if (FImageType == TSBPDFImageType.pitBitmask)
        {
          AddIntObjectToArray(Decode, 0);
          AddIntObjectToArray(Decode, 1);
        }
        else
        {
          AddIntObjectToArray(Decode, 1);
          AddIntObjectToArray(Decode, 0);
        }
        Decode.Render = true;
        Dict.Add(BytesOfString("Decode"), Decode);
      }

      // Check mask
      if (FMaskImage != null)
        _temp_bo = (FMaskImage.FData != null ? FMaskImage.FData.Length : 0) > 0;
      else
        _temp_bo = false;
      // The mask image wins over color ranges, so only one Mask entry is ever written. The mask
      // image is added to the document first, which gives it the object and generation numbers
      // that the reference needs.
      if (_temp_bo)
      {
        PdfMaskImage = FMaskImage.AddToDocument(Doc);
        AddReferenceToDictionary(Dict, "Mask", Doc.CreateReference(PdfMaskImage.ObjNumber, PdfMaskImage.GenNumber));
      }
      else if (FMaskColorComponents != null && FMaskColorComponents.Count > 0)
      {
        // This builds a color key mask as a flat list of min,max pairs in the order they were
        // added. For example, AddMaskColorComponent(200,255) called three times for RGB gives [200
        // 255 200 255 200 255].
        Decode = new TElPDFArray(Doc.FPDFFile);
        i = FMaskColorComponents.Count - 1;
        i_ = 0;
        // The guard skips the loop for an empty list; without it the do-while would run once.
        // Incrementing i makes the loop run exactly Count times.
        if (i_ <= i)
        {
          i++;
          do
          {
            AddIntObjectToArray(Decode, (int)FMaskColorComponents[i_]);
            i_++;
          } while (i_ != i);
        }
        Decode.Render = true;
        Dict.Add(BytesOfString("Mask"), Decode);
      }

      // Put image data on to the stream
      Img.Stream = FData;

      // JPEG and JPEG2000 data already carries its own filter and is stored as is. All other types
      // are passed to CompressStream.
      if (!(FImageType == TSBPDFImageType.pitJPEG || FImageType == TSBPDFImageType.pitJPEG2000))
      {
        CompressStream(Img, false);
      }


      // finally, close dictionary and stream
      Dict.Render = true;

      // after the Dictionary is closed we write out the Stream
      Result = Doc.CreateIndirectObject(Img, ref FObjNum, ref FGenNum);

      return Result;
    }

    protected internal int GetMaskColorComponentCount()
    {
      // Each mask color component takes two list entries, min and max, so 6 entries give 3
      // components.
      int result = FMaskColorComponents != null ? FMaskColorComponents.Count >> 1 : 0;
      return result;
    }

    protected internal TElPDFImage GetMaskImage()
    {
      TElPDFImage result;
      if (FMaskImage == null)
      {
        // The mask image is created on first access with constructor defaults: pitJPEG2000 type
        // and no data.
        FMaskImage = new TElPDFImage();
      }
      result = FMaskImage;
      return result;
    }

    protected internal void SetImageType(TSBPDFImageType Value)
    {
      FImageType = Value;
      // Changing the image type resets ColorSpaceType and BitsPerComponent, so set ImageType first
      // and override those two afterwards. Setting it later discards the overrides.
      if (FImageType == TSBPDFImageType.pitJPEG || FImageType == TSBPDFImageType.pitCustom)
      {
        FColorSpaceType = TSBPDFColorSpaceType.pcstRGB;
      }
      else
      {
        FColorSpaceType = TSBPDFColorSpaceType.pcstNone;
      }
      // ImageType reads FImageType, which is already assigned above. pitJPEG2000 gets 0, so no
      // BitsPerComponent entry is written for it. Bitmask and bitmap images get 1, and every other
      // type gets 8.
      switch (ImageType)
      {
        case TSBPDFImageType.pitJPEG2000:
          FBitsPerComponent = 0;
          break;
        case TSBPDFImageType.pitBitmask:
        case TSBPDFImageType.pitBitmap:
          FBitsPerComponent = 1;
          break;
        default:
          FBitsPerComponent = 8;
          break;
      }
    }

    /// <summary>
    /// Creates an instance of TElPDFImage class.
    /// </summary>
    public TElPDFImage()
      : base()
    {
      FObjNum = 0;
      FGenNum = 0;

      // These defaults match what SetImageType(pitJPEG2000) would produce: no color space and 0
      // bits per component.
      FImageType = TSBPDFImageType.pitJPEG2000;
      FColorSpaceType = TSBPDFColorSpaceType.pcstNone;
      FBitsPerComponent = 0;

      FResourceName = SBStrUtils.__Global.EmptyString;

      FInterpolate = false;

      FMaskColorComponents = null;
      FMaskImage = null;
      SetLength(ref FData, 0);
      FWidth = 0;
      FHeight = 0;
    }

    /// <summary>
    /// Destroys an instance of TElPDFImage class.
    /// </summary>
    public override void Destroy()
    {
      Object tempObj;
      // The mask image and the color range list are owned by this image and are freed with it. The
      // temporary object variable lets FreeAndNil take the field by reference.
      tempObj = FMaskImage; FreeAndNil(ref tempObj); FMaskImage = (TElPDFImage)tempObj;
      tempObj = FMaskColorComponents; FreeAndNil(ref tempObj); FMaskColorComponents = (SBLists.ArrayList)tempObj;
      

      ReleaseString(ref FResourceName);
      

      ReleaseArray(ref FData);
      base.Destroy();
    }

    /// <summary>
    /// Adds color component range for image mask (color based transparency).
    /// </summary>
    public int AddMaskColorComponent(int MinCC, int MaxCC)
    {
      int result;
      if (FMaskColorComponents == null)
      {
        FMaskColorComponents = new SBLists.ArrayList();
      }
      // Returns the index of the new component pair, which is the number of pairs before it. The
      // third call returns 2.
      result = FMaskColorComponents.Count >> 1;
      FMaskColorComponents.Add(MinCC);
      FMaskColorComponents.Add(MaxCC);
      return result;
    }

    /// <summary>
    /// Contain a type of image - JPEG2000, JPEG, etc.
    /// </summary>
    public TSBPDFImageType ImageType
    {
      get
      {
        TSBPDFImageType result;
        result = FImageType;
        return result;
      }

      set
      {
        TSBPDFImageType Value = (TSBPDFImageType)value;
        SetImageType(Value);
      }
    } // publ get_ImageType set_ImageType property definition

    /// <summary>
    /// Contains actual image data.
    /// </summary>
    /// <remarks>
    /// The image data should be in plain DeviceColor space.
    /// It could either be jpeg or jpeg2000 compressed or uncompressed (RGB,
    /// Gray and CMYK formats supported).
    /// </remarks>
    public byte[] Data
    {
      get
      {
        byte[] result;
        result = FData;
        return result;
      }
      set
      {
        FData = value;
      }
    } // publ get_Data set_Data property definition

    /// <summary>Contains image width (in pixels).</summary>
    public int Width
    {
      get
      {
        int result;
        result = FWidth;
        return result;
      }

      set
      {
        int Value = (int)value;
        FWidth = Value;
      }
    } // publ get_Width set_Width property definition

    public int Height
    {
      get
      {
        int result;
        result = FHeight;
        return result;
      }

      set
      {
        int Value = (int)value;
        FHeight = Value;
      }
    } // publ get_Height set_Height property definition

    /// <summary>Returns the image (soft) mask (if any).</summary><remarks><para> The image
    /// (soft) mask is a smaller bitmap providing control on transparency mask for this
    /// image. Image masks can only be specified for the entire image - no pixel- or
    /// component-based mask specification is allowed. Moreover, image mask and mask
    /// colors cannot be specified simultaneously: only one can be present (set) at a
    /// time.</para><para></para><para> Image mask bitmap must be pitBitmap or pitBitmask
    /// type, and as such, has any bit resolution (this property will be ignored for image
    /// mask, as such). The other properties (for example, height and width) must match
    /// the ones of the base image.</para></remarks>
    public TElPDFImage MaskImage
    {
      get
      {
        TElPDFImage result;
        result = this.GetMaskImage();
        return result;
      }
    } // publ get_MaskImage property definition

    public int MaskColorComponentCount
    {
      get
      {
        int result;
        result = this.GetMaskColorComponentCount();
        return result;
      }
    } // publ get_MaskColorComponentCount property definition

    [System.Runtime.CompilerServices.IndexerName("MaskColorComponentsMin")]
    public int this[int Index]
    {
      get
      {
        int result;
        result = this.GetMaskColorComponentsMin(Index);
        return result;
      }
    } // publ get_MaskColorComponentsMin property definition

    public int get_MaskColorComponentsMax(int Index)
    {
      int result;
      result = this.GetMaskColorComponentsMax(Index);
      return result;
    } // publ get_MaskColorComponentsMax property definition

    /// <summary>Contains bits per color component for uncompressed (lossless) images.</summary>
    /// <remarks>
    /// <para> Contains a number of bits per color component for uncompressed (lossless)
    /// images (a JPEG year image has variable bits/pixel). The default value of <b>0 </b>
    /// means that number of bits is to be preset according to image type.</para><para></para><para>Only
    /// <b>1 </b>(for Bitmask and Bitmap images),<b> 8 </b>(for Greyscale and RGB images)
    /// and <b>16 </b>(for Greyscale, RGB and CMYK images) make sense for uncompressed
    /// images.</para><para></para><para>For pitJPEG2000 and pitJPEG images, this property
    /// is optional.</para>
    /// </remarks>
    public int BitsPerComponent
    {
      get
      {
        int result;
        result = FBitsPerComponent;
        return result;
      }

      set
      {
        int Value = (int)value;
        FBitsPerComponent = Value;
      }
    } // publ get_BitsPerComponent set_BitsPerComponent property definition

    /// <summary>Contains actual color space type for uncompressed (lossless) images.</summary>
    /// <remarks><para> Normally, the color space type is selected automatically, so you only
    /// need to set this property if you are <i>overriding</i> the color space
    /// selection. This overriding is usually needed when target color space is
    /// DeviceGray.</para><para></para><para>Specified color space also does not cause
    /// color space transformations to occur: you need to load the graphics data in proper
    /// device colors for this property to make any sense. Also only DeviceRGB, DeviceGray
    /// and DeviceCMYK colors are supported.</para></remarks>
    public TSBPDFColorSpaceType ColorSpaceType
    {
      get
      {
        TSBPDFColorSpaceType result;
        result = FColorSpaceType;
        return result;
      }

      set
      {
        TSBPDFColorSpaceType Value = (TSBPDFColorSpaceType)value;
        FColorSpaceType = Value;
      }
    } // publ get_ColorSpaceType set_ColorSpaceType property definition

    /// <summary>Contains the interpolation preference for the image.</summary>
    /// <remarks><para>When enabled, image interpolation is performed in addition to the
    /// image resampling, which normally occurs. This interpolation may lead to smoother
    /// and thus better-looking images when displaying or printing at lower
    /// resolutions.</para><para></para><para> Interpolation may have no effect if the
    /// source image is already at the screen (or printing) resolution or higher, as there
    /// will be no interpolated data to draw. If the Interpolate flag is not specified,
    /// reader software typically chooses to use different image resampling techniques,
    /// Nearest Neighbor is a common technique for speed purposes, which may encounter
    /// alias artifacts on the rendered image.</para></remarks>
    public bool Interpolate
    {
      get
      {
        bool result;
        result = FInterpolate;
        return result;
      }

      set
      {
        bool Value = (bool)value;
        FInterpolate = Value;
      }
    } // publ get_Interpolate set_Interpolate property definition

    public string ResourceName
    {
      get
      {
        string result;
        result = FResourceName;
        return result;
      }

      set
      {
        FResourceName = value;
      }
    } // publ get_ResourceName set_ResourceName property definition

  }    //  TElPDFImage

  public class TElPDFSignatureWidgetTextList : TSBDisposableBase
  {
    protected SBLists.ArrayList FTextDataList;

    protected int GetCount()
    {
      int result = 0;
      result = FTextDataList.Count;
      return result;
    }

    protected TElPDFSignatureWidgetText GetTextData(int Index)
    {
      TElPDFSignatureWidgetText result;
      // An index outside 0..Count-1 raises EElPDFError rather than a list exception.
      if ((Index >= 0) && (Index < Count))
        result = FTextDataList[Index] as TElPDFSignatureWidgetText;
      else
        
        throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
      return result;
    }

    /// <summary>Contains a constructor for the TElPDFSignatureWidgetTextList class.</summary>
    /// <remarks>Call this method to create an instance of the
    /// TElPDFSignatureWidgetTextList class.</remarks>
    public TElPDFSignatureWidgetTextList()
      : base()
    {
      FTextDataList = new SBLists.ArrayList();
    }

    /// <summary>Contains a destructor of the TElPDFSignatureWidgetTextList class.</summary>
    /// <remarks>Call this method to destroy an instance of the
    /// TElPDFSignatureWidgetTextList class.</remarks>
    public override void Destroy()
    {
      // Elements are freed before the list itself, because freeing only the list would leave them
      // alive.
      Clear();
      Object tempObj;
      tempObj = FTextDataList; FreeAndNil(ref tempObj); FTextDataList = (SBLists.ArrayList)tempObj;
      base.Destroy();
    }

    public void Assign(TElPDFSignatureWidgetTextList Source)
    {
      int NewElemIdx;
      int i, i_ = 0;
      // Clear runs before Source is read, so passing this list as Source leaves it empty.
      Clear();
      i = Source.Count - 1;
      i_ = 0;
      // Each source element is copied field by field into a new element instead of being shared,
      // because each list frees its own elements.
      if (i_ <= i)
      {
        i++;
        do
        {
          // Add returns the index of the new element, which is then filled through the indexer.
          NewElemIdx = Add();
          this[NewElemIdx].Text = Source[i_].Text;
          this[NewElemIdx].FontSizeX = Source[i_].FontSizeX;
          this[NewElemIdx].FontSizeY = Source[i_].FontSizeY;
          this[NewElemIdx].X = Source[i_].X;
          this[NewElemIdx].Y = Source[i_].Y;
          this[NewElemIdx].FontResourceName = Source[i_].FontResourceName;
          this[NewElemIdx].CustomData = Source[i_].CustomData;
          i_++;
        } while (i_ != i);
      }
    }

    /// <summary>Adds a new text element to the list.</summary>
    /// <param name="Text">Text to add.</param>
    /// <param name="X">The text X location.</param>
    /// <param name="Y">
    /// The text Y location. The text font is specified via Visual Appearance.
    /// </param>
    /// <param name="FontSize">Font size to be used for the appended text.</param>
    /// <returns>The index of the created element.</returns>
    /// <remarks><para> This method adds a new text element to the TElPDFSignatureWidgetTextList.
    /// This list defines appended text to the signature widget.</para><para></para><para>
    /// <c>Text</c> parameter sets the displaying text.</para><para></para><para>
    /// <c>X</c> parameter of the method defines the text X location where it will be
    /// drawn.</para><para></para><para> <c>Y</c> parameter of the method defines the text
    /// Y location.</para><para></para><para> In fact, X and Y values define the text
    /// translation table parameters (TW1 and TW2 values).</para><para></para><para>
    /// <c>FontSize</c> parameter defines the font size to be used for the appended
    /// text.</para></remarks>
    public int Add(string Text, double X, double Y, double FontSize)
    {
      int result;
      // The single size is used for both the X and Y font sizes.
      result = Add(Text, X, Y, FontSize, FontSize);
      return result;
    }

    /// <summary>Adds a new text element to the list.</summary>
    /// <param name="Text">Text to add.</param>
    /// <param name="X">The text X location.</param>
    /// <param name="Y">
    /// The text Y location. The text font is specified via Visual Appearance.
    /// </param>
    /// <param name="FontSizeX">
    /// Font size to be used for the appended text (along the X axe).
    /// </param>
    /// <param name="FontSizeY">
    /// Font size to be used for the appended text (along the Y axe).
    /// </param>
    /// <returns>The index of the created element.</returns>
    /// <remarks><para> This method adds a new text element to the TElPDFSignatureWidgetTextList.
    /// This list defines appended text to the signature widget.</para><para></para><para>
    /// <c>Text</c> parameter sets the displaying text.</para><para></para><para>
    /// <c>X</c> parameter of the method defines the text X location where it will be
    /// drawn.</para><para></para><para> <c>Y</c> parameter of the method defines the text
    /// Y location.</para><para></para><para> In fact, X and Y values define the text
    /// translation table parameters (TW1 and TW2 values).</para><para></para><para>
    /// <c>FontSizeX</c> parameter defines the font size (along the X axe) to be used for the appended
    /// text.</para><para></para><para> <c>FontSizeY</c> parameter defines the font size (along the Y axe) to be used for the appended
    /// text.</para></remarks>
    public int Add(string Text, double X, double Y, double FontSizeX, double FontSizeY)
    {
      int result;
      TElPDFSignatureWidgetText NewElem;
      NewElem = new TElPDFSignatureWidgetText();
      NewElem.Text = Text;
      NewElem.X = X;
      NewElem.Y = Y;
      NewElem.FontSizeX = FontSizeX;
      NewElem.FontSizeY = FontSizeY;

      result = Add(NewElem);
      return result;
    }

    /// <summary>Adds a new text element to the list.</summary>
    /// <param name="ATextData">Text data element to add.</param>
    /// <returns>The index of the created element.</returns>
    /// <remarks><para> <c>ATextData</c> parameter of the method
    /// defines the text data properties.</para></remarks>
    public int Add(TElPDFSignatureWidgetText ATextData)
    {
      int result;
      // A null element is not stored and returns -1. A stored element is owned by the list and is
      // freed by Delete, Clear or Destroy, so it must not be freed elsewhere or added to a second
      // list.
      if (ATextData != null)
      {
        result = FTextDataList.Add(ATextData);
      }
      else
      {
        result = -1;
      }
      return result;
    }

    /// <summary>Adds a new empty text element to the list.</summary>
    /// <returns>The index of the created element.</returns>
    /// <remarks><para> The procedure creates a new empty text element to the
    /// TElPDFSignatureWidgetTextList.</para></remarks>
    public int Add()
    {
      int result;
      result = FTextDataList.Add(new TElPDFSignatureWidgetText());
      return result;
    }

    /// <summary>Deletes text item from the list by its index.</summary>
    /// <param name="Index">
    /// A zero-based integer that contains index of the item to be removed.
    /// </param>
    /// <remarks><para> The procedure deletes a specified text item from the list by its
    /// index.</para><para></para><para> <c>Index</c> parameter specifies the index of the
    /// item to be removed.</para></remarks>
    public void Delete(int Index)
    {
      // Any index outside 0..Count-1 raises EElPDFError and nothing is freed.
      if ((Index >= 0) && (Index < Count))
      {
        (FTextDataList[Index] as TElPDFSignatureWidgetText).Free();
        // The element is freed before its slot is removed, because the list owns it.
        FTextDataList.RemoveAt(Index);
      }
      else
        
        throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
    }

    /// <summary>Deletes all text items from the list.</summary>
    /// <remarks>The procedure deletes all text items from the list.</remarks>
    public void Clear()
    {
      int i_ = 0, n;
      n = FTextDataList.Count - 1;
      i_ = 0;
      if (i_ <= n)
      {
        n++;
        do
        {
          (FTextDataList[i_] as TElPDFSignatureWidgetText).Free();
          // Each slot is nulled after its element is freed, so no freed element remains in the
          // list before the final Clear.
          FTextDataList[i_] = null;
          i_++;
        } while (i_ != n);
      }
      FTextDataList.Clear();
    }

    /// <summary>Contains a count of the text data items in the list.</summary>
    /// <remarks>This property of the TElPDFSignatureWidgetTextList class gets the count of the
    /// text data items in the list. The count is used with the
    /// TElPDFSignatureWidgetTextList.TextData property to enumerate all items.</remarks>
    public int Count
    {
      get
      {
        int result;
        result = this.GetCount();
        return result;
      }
    } // publ get_Count property definition

    /// <summary>Contains text data items.</summary>
    /// <remarks>This property of the TElPDFSignatureWidgetTextList class contains text data items.
    /// Use the TElPDFSignatureWidgetTextList.Count property to determine the number of
    /// items.</remarks>
    [System.Runtime.CompilerServices.IndexerName("TextData")]
    public TElPDFSignatureWidgetText this[int Index]
    {
      get
      {
        TElPDFSignatureWidgetText result;
        result = this.GetTextData(Index);
        return result;
      }
    } // publ get_TextData property definition

  }    //  TElPDFSignatureWidgetTextList

}    //  namespace SBPDF
