using System;

namespace SBPKCS11Base
{
  public class TElPKCS11AttributeList : SBBaseClasses.TSBDisposableBase
  {
    /// <summary>
    /// Type codes, stored as boxed uint values at the same indexes as their values in FValues;
    /// GetAttribute unboxes them with a uint cast, so only uint values may be put here.
    /// </summary>
    protected SBLists.ArrayList FAttributes;
    protected SBLists.TElByteArrayList FValues;

    /// <summary>
    /// Layout settings passed to every TPKCS11Attribute built in Serialize; FPlatformLongIntSize
    /// also sets the integer width in Add and Insert and the value alignment in Serialize.
    /// </summary>
    protected int FPlatformAlignment;
    protected int FPlatformPointerSize;
    protected int FPlatformLongIntSize;
    protected bool FAnsiCPaddingMode;

    protected uint GetAttribute(int Index)
    {
      uint result = ((uint)(FAttributes[Index]));
      return result;
    }

    protected void SetAttribute(int Index, uint Value)
    {
      FAttributes[Index] = Value;
    }


    protected byte[] GetValue(int Index)
    {
      byte[] result = FValues[Index];
      return result;
    }

    protected void SetValue(int Index, byte[] Value)
    {
      FValues[Index] = Value;
    }


    protected int GetCount()
    {
      int result = FAttributes.Count;
      return result;
    }

    /// <summary>
    /// Trims entries from the end or appends placeholder entries (type 0xFFFFFFFF, empty value).
    /// Both loops test only FValues.Count, so they rely on the two lists having equal length.
    /// Example: from Count 3, setting 1 removes indexes 2 then 1, and setting 5 appends two
    /// placeholders.
    /// </summary>
    protected void SetCount(int Value)
    {
      while (FValues.Count > Value)
      {
        FValues.Delete(FValues.Count-1);
        FAttributes.RemoveAt(FAttributes.Count-1);
      }
      while (FValues.Count < Value)
      {
        FAttributes.Add((uint)0xFFFFFFFF);
        FValues.Add((byte[])SBUtils.__Global.EmptyArray());
      }
    }

    public TElPKCS11AttributeList(int PlatformAlignment, int PlatformPointerSize, int PlatformLongIntSize, bool AnsiCPaddingMode)
    {
      FAttributes = new SBLists.ArrayList();
      FValues = new SBLists.TElByteArrayList();

      FPlatformAlignment = PlatformAlignment;
      FPlatformPointerSize = PlatformPointerSize;
      FPlatformLongIntSize = PlatformLongIntSize;
      FAnsiCPaddingMode = AnsiCPaddingMode;
    }

    /// <summary>
    /// Passes each list through FreeAndNil and stores the result back into the field before the
    /// base cleanup runs.
    /// </summary>
    public override void Destroy()
    {
      {
        object _ = FAttributes;
        SBUtils.__Global.FreeAndNil(ref _);
        FAttributes = (SBLists.ArrayList)_;
      }
      {
        object _ = FValues;
        SBUtils.__Global.FreeAndNil(ref _);
        FValues = (SBLists.TElByteArrayList)_;
      }
      base.Destroy();
    }

    /// <summary>
    /// Clears this list first, then appends the source entries in order, passing each value through
    /// CloneArray. Because Clear runs before Source.Count is read, calling Assign with this same
    /// object as Source leaves it empty.
    /// </summary>
    public void Assign(TElPKCS11AttributeList Source)
    {
      var __this = this;
      __this.Clear();
      int I = default(int);
      int J = default(int);
      int stop_I = Source.Count - 1;
      I = 0;
      if (I <= stop_I)
        do
        {
          J = __this.Add();
          __this[J] = Source[I];
          __this.set_Values(J, (byte[])SBUtils.__Global.CloneArray(Source.get_Values(I)));
          I++;
        }
        while (I != stop_I+1);
    }


    /// <summary>
    /// Appends a placeholder entry (type 0xFFFFFFFF, empty value) to both lists. The index returned
    /// by FValues.Add is used as the new entry's index in both lists.
    /// </summary>
    public int Add()
    {
      FAttributes.Add((uint)0xFFFFFFFF);
      int result = FValues.Add((byte[])SBUtils.__Global.EmptyArray());
      return result;
    }

    /// <summary>
    /// Adds a placeholder first and then fills in the type and the value, after the value has
    /// passed through CloneArray.
    /// </summary>
    public int Add(uint Attribute, byte[] Value)
    {
      var __this = this;
      int result = __this.Add();
      __this[result] = Attribute;
      __this.set_Values(result, (byte[])SBUtils.__Global.CloneArray(Value));
      return result;
    }

    /// <summary>
    /// Encodes Value little-endian. Example: 0x01020304 becomes 04 03 02 01 when the long size is
    /// 4. With any other long size it becomes 04 03 02 01 00 00 00 00, because a uint widened to
    /// ulong always has zero upper four bytes.
    /// </summary>
    public int Add(uint Attribute, uint Value)
    {
      var __this = this;
      byte[] V1 = null;
      ulong V2 = 0;
      if (FPlatformLongIntSize == 4)
      {
        SBUtils.__Global.SetLength(ref V1, 4);
        V1[0] = (byte)(((uint)(Value)) & (uint)(0xFF));
        V1[1] = (byte)((((uint)(Value)) >> (int)(8)) & 0xFF);
        V1[2] = (byte)((((uint)(Value)) >> (int)(16)) & 0xFF);
        V1[3] = (byte)((((uint)(Value)) >> (int)(24)) & 0xFF);
      }
      else
      {
        SBUtils.__Global.SetLength(ref V1, 8);
        V2 = Value;
        V1[0] = (byte)((uint)(V2) & 0xFF);
        V1[1] = (byte)((V2 >> (int)(8)) & 0xFF);
        V1[2] = (byte)((V2 >> (int)(16)) & 0xFF);
        V1[3] = (byte)((V2 >> (int)(24)) & 0xFF);
        V1[4] = (byte)((V2 >> (int)(32)) & 0xFF);
        V1[5] = (byte)((V2 >> (int)(40)) & 0xFF);
        V1[6] = (byte)((V2 >> (int)(48)) & 0xFF);
        V1[7] = (byte)((V2 >> (int)(56)) & 0xFF);
      }
      int result = __this.Add(Attribute, (byte[])V1);
      // V1 is only a working buffer here; it is released once the entry has been added.
      SBUtils.__Global.ReleaseArray(ref V1);
      return result;
    }

    /// <summary>
    /// Stores a boolean as one byte: 0x01 for true, 0x00 for false.
    /// </summary>
    public int Add(uint Attribute, bool Value)
    {
      var __this = this;
      byte[] V = null;
      SBUtils.__Global.SetLength(ref V, 1);
      if (Value)
        V[0] = 0x01;
      else
        V[0] = 0;
      int result = __this.Add(Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
      return result;
    }

    public int AddByte(uint Attribute, byte Value)
    {
      var __this = this;
      byte[] V = null;
      SBUtils.__Global.SetLength(ref V, 1);
      V[0] = Value;
      int result = __this.Add(Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
      return result;
    }

    /// <summary>
    /// Two bytes, low byte first; for example, 0x1234 is stored as 34 12.
    /// </summary>
    public int AddWord(uint Attribute, ushort Value)
    {
      var __this = this;
      byte[] V = null;
      SBUtils.__Global.SetLength(ref V, 2);
      V[0] = (byte)((uint)(Value) & 255);
      V[1] = (byte)(((uint)(Value) >> 8) & 255);
      int result = __this.Add(Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
      return result;
    }

    /// <summary>
    /// Keeps only the low three bytes, low byte first; for example, 0x12345678 is stored as 78 56
    /// 34 and the top byte 0x12 is dropped.
    /// </summary>
    public int AddThreeByteInteger(uint Attribute, uint Value)
    {
      var __this = this;
      byte[] V = null;
      SBUtils.__Global.SetLength(ref V, 3);
      V[0] = (byte)(((uint)(Value)) & (uint)(0xFF));
      V[1] = (byte)((((uint)(Value)) >> (int)(8)) & 0xFF);
      V[2] = (byte)((((uint)(Value)) >> (int)(16)) & 0xFF);
      int result = __this.Add(Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
      return result;
    }

    /// <summary>
    /// Picks the shortest width that holds Value. For example, 0xFF takes 1 byte, 0x100 and 0xFFFF
    /// take 2, and 0x10000 takes 3. From 0x1000000 up it uses Add(uint, uint), which gives 4 or 8
    /// bytes depending on FPlatformLongIntSize.
    /// </summary>
    public int AddIntegerOptEnc(uint Attribute, uint Value)
    {
      var __this = this;
      int result = default(int);
      if (Value < (uint)0x100)
        result = __this.AddByte(Attribute, (byte)(Value));
      else if ((Value >= (uint)0x100) && (Value < (uint)0x10000))
        result = __this.AddWord(Attribute, (ushort)(Value));
      else if ((Value >= (uint)0x10000) && (Value < (uint)0x1000000))
        result = __this.AddThreeByteInteger(Attribute, Value);
      else
        result = __this.Add(Attribute, Value);
      return result;
    }

    /// <summary>
    /// Inserts a placeholder at Index in both lists, shifting later entries up by one.
    /// </summary>
    public void Insert(int Index)
    {
      FAttributes.Insert(Index, (uint)0xFFFFFFFF);
      FValues.Insert(Index, (byte[])SBUtils.__Global.EmptyArray());
    }

    /// <summary>
    /// Writes to the fields directly after inserting the placeholder; the value passes through
    /// CloneArray, as in Add.
    /// </summary>
    public void Insert(int Index, uint Attribute, byte[] Value)
    {
      var __this = this;
      __this.Insert(Index);
      FAttributes[Index] = Attribute;
      FValues[Index] = ((byte[])SBUtils.__Global.CloneArray(Value));
    }

    /// <summary>
    /// Uses the same little-endian 4 or 8 byte encoding as Add(uint, uint).
    /// </summary>
    public void Insert(int Index, uint Attribute, uint Value)
    {
      var __this = this;
      byte[] V = null;
      if (FPlatformLongIntSize == 4)
      {
        SBUtils.__Global.SetLength(ref V, 4);
        V[0] = (byte)(((uint)(Value)) & (uint)(0xFF));
        V[1] = (byte)((((uint)(Value)) >> (int)(8)) & 0xFF);
        V[2] = (byte)((((uint)(Value)) >> (int)(16)) & 0xFF);
        V[3] = (byte)((((uint)(Value)) >> (int)(24)) & 0xFF);
      }
      else
      {
        SBUtils.__Global.SetLength(ref V, 8);
        ulong V1 = Value;
        V[0] = (byte)((uint)(V1) & 0xFF);
        V[1] = (byte)((V1 >> (int)(8)) & 0xFF);
        V[2] = (byte)((V1 >> (int)(16)) & 0xFF);
        V[3] = (byte)((V1 >> (int)(24)) & 0xFF);
        V[4] = (byte)((V1 >> (int)(32)) & 0xFF);
        V[5] = (byte)((V1 >> (int)(40)) & 0xFF);
        V[6] = (byte)((V1 >> (int)(48)) & 0xFF);
        V[7] = (byte)((V1 >> (int)(56)) & 0xFF);
      }
      __this.Insert(Index, Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
    }

    public void Insert(int Index, uint Attribute, bool Value)
    {
      var __this = this;
      byte[] V = null;
      SBUtils.__Global.SetLength(ref V, 1);
      if (Value)
        V[0] = 0x01;
      else
        V[0] = 0;
      __this.Insert(Index, Attribute, (byte[])V);
      SBUtils.__Global.ReleaseArray(ref V);
    }

    /// <summary>
    /// Removes the entry at Index from both lists so that they stay aligned.
    /// </summary>
    public void Remove(int Index)
    {
      FValues.Delete(Index);
      FAttributes.RemoveAt(Index);
    }

    public void Clear()
    {
      FAttributes.Clear();
      FValues.Clear();
    }

    /// <summary>
    /// Uses a two-call protocol. Called with Size 0, it only stores the needed byte count in Size
    /// and returns. Called with a nonzero Size smaller than that count, it throws error 88080.
    /// Otherwise it writes Count structs back to back from Buffer, followed by the values. Each
    /// struct's pValue points at its value inside the same buffer, and ulValueLen holds that
    /// value's length.
    /// </summary>
    public void Serialize(IntPtr Buffer, ref int Size)
    {
      var __this = this;
      int I = default(int);
      int RequiredSize = default(int);
      IntPtr Ptr = default(IntPtr);
      IntPtr ValuePtr = default(IntPtr);
      byte[] Value = SBUtils.__Global.EmptyArray();
      SBPKCS11Common.TPKCS11Attribute A = new SBPKCS11Common.TPKCS11Attribute(FPlatformAlignment, FPlatformPointerSize, FPlatformLongIntSize, FAnsiCPaddingMode);
      byte[] Data = null;
      int VLen = default(int);
      long Padding = 0;
      // All entries share one struct size, since every TPKCS11Attribute below is built with the
      // same layout settings.
      int StructSize = A.Size;
      RequiredSize = 0;
      int stop_I = __this.Count - 1;
      I = 0;
      if (I <= stop_I)
        do
        {
          // A null value adds only the struct size, because it counts as zero bytes.
          RequiredSize += StructSize;
          byte[] ItemValue = __this.get_Values(I);
          RequiredSize += (ItemValue != null) ? ItemValue.Length : 0;
          I++;
        }
        while (I != stop_I+1);
      // Adds up to one less than the platform long size per item to cover the padding that aligns
      // each value's start below.
      RequiredSize += __this.Count * (FPlatformLongIntSize - 1);
      if ((Size != 0) && (Size < RequiredSize))
        throw new SBBaseClasses.ESecureBlackboxError(88080, "Buffer is too small");
      if (Size == 0)
      {
        Size = RequiredSize;
        return;
      }
      Ptr = Buffer;
      // Values start right after the array of Count structs.
      ValuePtr = new IntPtr(((long)(Ptr)) + (StructSize * __this.Count));
      int stop_I1 = __this.Count - 1;
      I = 0;
      if (I <= stop_I1)
        do
        {
          Value = __this.get_Values(I);
          VLen = (Value != null) ? Value.Length : 0;
          // Moves the value start up to the next multiple of the long size, based on the absolute
          // address. Example: with a long size of 8 and an address where address mod 8 = 3,
          // Padding is 5. When the address is already aligned, Padding equals 8 and the check
          // below skips it.
          Padding = (long)FPlatformLongIntSize - (long)((int)(uint)ValuePtr.ToInt64() % FPlatformLongIntSize);
          if ((Padding > 0) && (Padding < FPlatformLongIntSize))
            ValuePtr = new IntPtr(((long)(ValuePtr)) + Padding);
          // A new struct object is built for each entry, and the finally block frees it even if a
          // copy throws.
          A = new SBPKCS11Common.TPKCS11Attribute(FPlatformAlignment, FPlatformPointerSize, FPlatformLongIntSize, FAnsiCPaddingMode);
          try
          {
            A._type = __this[I];
            A.pValue = ValuePtr;
            A.ulValueLen = (uint)(VLen);
            Data = (byte[])A.Serialize();
            // The serialized struct bytes go at Ptr and the value bytes at ValuePtr; both pointers
            // then move past what was written.
            System.Runtime.InteropServices.Marshal.Copy((byte[])Data, (int)(0), Ptr, (Data != null) ? Data.Length : 0);
            System.Runtime.InteropServices.Marshal.Copy(Value, 0, ValuePtr, VLen);
            SBUtils.__Global.ReleaseArray(ref Data);
            Ptr = new IntPtr(((long)(Ptr)) + StructSize);
            ValuePtr = new IntPtr(((long)(ValuePtr)) + VLen);
          }
          finally
          {
            {
              object _ = A;
              SBUtils.__Global.FreeAndNil(ref _);
              A = (SBPKCS11Common.TPKCS11Attribute)_;
            }
          }
          I++;
        }
        while (I != stop_I1+1);
      // Reports the bytes actually used, from Buffer to the end of the last value. Padding takes
      // at most one less than the long size per entry, which is exactly what RequiredSize allowed,
      // so this result never exceeds the size first reported. For example, two entries with no
      // padding needed leave up to 2 × (long size − 1) bytes unused.
      Size = (int)((uint)ValuePtr.ToInt64() - (uint)Buffer.ToInt64());
    }

    /// <summary>
    /// Builds one "NAME=value" line per entry, each ending in CRLF, with the value formatted by
    /// BinaryToString; an empty list gives an empty string.
    /// </summary>
    public override string ToString()
    {
      var __this = this;
      int I = default(int);
      byte[] Value = null;
      string result = "";
      int stop_I = __this.Count - 1;
      I = 0;
      if (I <= stop_I)
          do
          {
            Value = __this.get_Values(I);
            result = result + GetAttributeName(__this[I]) + "=" + SBUtils.__Global.BinaryToString((byte[])Value) + "\r\n";
            I++;
          }
          while (I != stop_I + 1);
      return result;
    }

    /// <summary>
    /// Maps known type codes to their CKA_ names. Any other code, including the 0xFFFFFFFF
    /// placeholder, gives "UNKNOWN".
    /// </summary>
    private static string GetAttributeName(uint ID)
    {
      string result;
      switch (ID)
      {
        case (uint)(0L):
          result = "CKA_CLASS";
          break;
        case (uint)(1L):
          result = "CKA_TOKEN";
          break;
        case (uint)(2L):
          result = "CKA_PRIVATE";
          break;
        case (uint)(3L):
          result = "CKA_LABEL";
          break;
        case (uint)(16L):
          result = "CKA_APPLICATION";
          break;
        case (uint)(17L):
          result = "CKA_VALUE";
          break;
        case (uint)(18L):
          result = "CKA_OBJECT_ID";
          break;
        case (uint)(128L):
          result = "CKA_CERTIFICATE_TYPE";
          break;
        case (uint)(129L):
          result = "CKA_ISSUER";
          break;
        case (uint)(130L):
          result = "CKA_SERIAL_NUMBER";
          break;
        case (uint)(131L):
          result = "CKA_AC_ISSUER";
          break;
        case (uint)(132L):
          result = "CKA_OWNER";
          break;
        case (uint)(133L):
          result = "CKA_ATTR_TYPES";
          break;
        case (uint)(353L):
          result = "CKA_VALUE_LEN";
          break;
        case (uint)(134L):
          result = "CKA_TRUSTED";
          break;
        case (uint)(135L):
          result = "CKA_CERTIFICATE_CATEGORY";
          break;
        case (uint)(136L):
          result = "CKA_URL";
          break;
        case (uint)(256L):
          result = "CKA_KEY_TYPE";
          break;
        case (uint)(257L):
          result = "CKA_SUBJECT";
          break;
        case (uint)(258L):
          result = "CKA_ID";
          break;
        case (uint)(259L):
          result = "CKA_SENSITIVE";
          break;
        case (uint)(260L):
          result = "CKA_ENCRYPT";
          break;
        case (uint)(261L):
          result = "CKA_DECRYPT";
          break;
        case (uint)(262L):
          result = "CKA_WRAP";
          break;
        case (uint)(263L):
          result = "CKA_UNWRAP";
          break;
        case (uint)(264L):
          result = "CKA_SIGN";
          break;
        case (uint)(265L):
          result = "CKA_SIGN_RECOVER";
          break;
        case (uint)(266L):
          result = "CKA_VERIFY";
          break;
        case (uint)(267L):
          result = "CKA_VERIFY_RECOVER";
          break;
        case (uint)(268L):
          result = "CKA_DERIVE";
          break;
        case (uint)(272L):
          result = "CKA_START_DATE";
          break;
        case (uint)(273L):
          result = "CKA_END_DATE";
          break;
        case (uint)(355L):
          result = "CKA_LOCAL";
          break;
        case (uint)(288L):
          result = "CKA_MODULUS";
          break;
        case (uint)(289L):
          result = "CKA_MODULUS_BITS";
          break;
        case (uint)(290L):
          result = "CKA_PUBLIC_EXPONENT";
          break;
        case (uint)(291L):
          result = "CKA_PRIVATE_EXPONENT";
          break;
        case (uint)(292L):
          result = "CKA_PRIME_1";
          break;
        case (uint)(293L):
          result = "CKA_PRIME_2";
          break;
        case (uint)(294L):
          result = "CKA_EXPONENT_1";
          break;
        case (uint)(295L):
          result = "CKA_EXPONENT_2";
          break;
        case (uint)(296L):
          result = "CKA_COEFFICIENT";
          break;
        case (uint)(304L):
          result = "CKA_PRIME";
          break;
        case (uint)(305L):
          result = "CKA_SUBPRIME";
          break;
        case (uint)(306L):
          result = "CKA_BASE";
          break;
        case (uint)(354L):
          result = "CKA_EXTRACTABLE";
          break;
        case (uint)(356L):
          result = "CKA_NEVER_EXTRACTABLE";
          break;
        case (uint)(357L):
          result = "CKA_ALWAYS_SENSITIVE";
          break;
        case (uint)(368L):
          result = "CKA_MODIFIABLE";
          break;
        case (uint)(528L):
          result = "CKA_WRAP_WITH_TRUSTED";
          break;
        case (uint)(144L):
          result = "CKA_CHECK_VALUE";
          break;
        case (uint)(307L):
          result = "CKA_PRIME_BITS";
          break;
        case (uint)(308L):
          result = "CKA_SUBPRIME_BITS";
          break;
        case (uint)(514L):
          result = "CKA_ALWAYS_AUTHENTICATE";
          break;
        case (uint)(138L):
          result = "CKA_HASH_OF_SUBJECT_PUBLIC_KEY";
          break;
        case (uint)(139L):
          result = "CKA_HASH_OF_ISSUER_PUBLIC_KEY";
          break;
        default:
          result = "UNKNOWN";
          break;
      }
      return result;
    }

    /// <summary>
    /// Indexed access to the type code of an entry, exposed under the name Attributes.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Attributes")]
    public uint this[int Index]
    {
      get
      {
        var __this = this;
        uint result = ((uint)(__this.GetAttribute(Index)));
        return result;
      }
      set
      {
        var __this = this;
        __this.SetAttribute(Index, value);
      }
    }


    /// <summary>
    /// This get_Values and set_Values pair acts as the indexed Values accessor. Assign and Add pass
    /// values through CloneArray before calling set_Values.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public byte[] get_Values(int Index)
    {
      var __this = this;
      byte[] result = __this.GetValue(Index);
      return result;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void set_Values(int Index, byte[] value)
    {
      var __this = this;
      __this.SetValue(Index, value);
    }


    /// <summary>
    /// Setting Count grows or trims both lists through SetCount.
    /// </summary>
    public int Count
    {
      get
      {
        var __this = this;
        int result = __this.GetCount();
        return result;
      }
      set
      {
        var __this = this;
        __this.SetCount(value);
      }
    }

  }
}
