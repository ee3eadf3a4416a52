/*
 * Wraps a byte array in a struct that converts implicitly from strings, single bytes, chars and
 * byte arrays, and back to byte arrays and strings, so byte data can be built with string-like
 * syntax. The constructors, the byte[] conversions and every + operator build a new array, and the
 * byte[] routes clone their input. The string conversions differ: the string constructor encodes
 * as UTF-8, while the implicit string conversion and the char indexer keep only the low byte of
 * each UTF-16 unit. For example, "é" (U+00E9) becomes 0xC3 0xA9 through the constructor but the
 * single byte 0xE9 through the implicit conversion.
 */
using SBUtils;
using System;
using System.Text;

namespace SBConstants
{

	public struct TByteArrayConst 
    {
       /// <summary>
       /// Null in a default-constructed struct. Copying the struct copies only this reference, so
       /// writes through one copy's indexer or set_Bytes are seen by every copy.
       /// </summary>
       public byte[] Data;

       private byte get_Byte(int index)
       {
           byte result;

           result = Data[index];
           return result;
       }

       private void set_Byte(int index, byte value)
       {
           Data[index] = value;
       }

       private byte get_AnsiChar(int index)
       {
           byte result;

           result = Data[index];
           return result;
       }

       private void set_AnsiChar(int index, byte value)
       {
           Data[index] = value;
       }

       /// <summary>
       /// Widens the stored byte to a char in the range 0 to 255, so byte 0x41 reads back as 'A'.
       /// </summary>
       private char get_Char(int index) 
       {
           char result;

           result = (char)Data[index];
           return result;
       }

       /// <summary>
       /// Keeps only the low 8 bits, so writing U+0100 stores 0x00.
       /// </summary>
       private void set_Char(int index, char value) 
       {
           Data[index] = (byte)value;
       }

       public TByteArrayConst(string AData) 
       {
           // Multi-byte UTF-8 sequences make Length() exceed the string's Length for any character
           // above U+007F.
           Data = System.Text.Encoding.UTF8.GetBytes(AData);
       }

       public TByteArrayConst(byte[] AData) 
       {
           // Cloned, so later changes to the caller's array do not reach this value.
           Data = SBUtils.__Global.CloneArray(AData);
       }

       public TByteArrayConst(int ALength) 
       {
           Data = new byte[ALength];
       }

       public int Length()
       {
           int result;

           result = Data.Length;
           return result;
       }

       /// <summary>
       /// Under this attribute the indexer is exposed as "Chars" to other .NET languages rather
       /// than the default "Item".
       /// </summary>
       [System.Runtime.CompilerServices.IndexerName("Chars")]
       public char this[int index]
       {
          get
          {
             return get_Char(index);
          }
          set
          {
             set_Char(index, value);
          }
       }

       public byte get_Bytes(int index)
       {
           return get_Byte(index);
       }

       public void set_Bytes(int index, byte value)
       {
           set_Byte(index, value);
       }

       public static implicit operator TByteArrayConst(string Value)
       {
           int szValue;
           TByteArrayConst result;

           // A null string becomes an empty array rather than leaving Data null.
           if (Value != null) 
           {
               szValue = Value.Length;
               result.Data = new byte[szValue];
               int _stop = szValue - 1;
               for (int i = 0; i <= _stop; i++) 
               {
                   // Truncates each UTF-16 unit to one byte; this is not the UTF-8 encoding that
                   // the string constructor uses.
                   result.Data[i] = (byte)Value[i];
               }
           } 
           else 
           {
               result.Data = SBUtils.__Global.EmptyArray();
           }
           return result;
       }

       public static implicit operator TByteArrayConst(byte Value)
       {
           TByteArrayConst result;

           result.Data = new byte[1];
           result.Data[0] = Value;
           return result;
       }

       public static implicit operator TByteArrayConst(char Value)
       {
           TByteArrayConst result;

           result.Data = new byte[1];
           result.Data[0] = (byte)Value;
           return result;
       }

       public static implicit operator byte[](TByteArrayConst Value)
       {
           byte[] result;

           if (Value.Data != null) 
           {
               // Returns a copy, so changing the returned array leaves this value's Data
               // unchanged. A default struct with null Data yields an empty array.
               result = SBUtils.__Global.CloneArray(Value.Data);
           } 
           else 
           {
               result = SBUtils.__Global.EmptyArray();
           }
           return result;
       }

       public static implicit operator string(TByteArrayConst Value)
       {
           char[] str;
           string result;

           str = SBUtils.__Global.ByteArrayToCharArray(Value.Data);
           result = new string(str);
           return result;
       }

       public static implicit operator TByteArrayConst(byte[] Value) 
       {
           TByteArrayConst result;

           result.Data = SBUtils.__Global.CloneArray(Value);
           return result;
       }

       public static TByteArrayConst operator +(TByteArrayConst Left, TByteArrayConst Right) 
       {
           int szLeft;
           int szRight;
           TByteArrayConst result;

           // Starts empty, so a result from two empty or null operands is a zero-length array, not
           // null.
           result.Data = SBUtils.__Global.EmptyArray();
           // Null Data counts as length 0, so default-constructed operands are accepted.
           szLeft = ((Left.Data == null) ? (0) : (Left.Data.Length));
           szRight = ((Right.Data == null) ? (0) : (Right.Data.Length));
           if (szRight > 0 || szLeft > 0) 
           {
               SBUtils.__Global.SetLength(ref result.Data, szLeft + szRight);
               if (szLeft > 0) 
               {
                   Buffer.BlockCopy(Left.Data, 0, result.Data,
                       0, szLeft);
               }
               if (szRight > 0) 
               {
                   // Right is placed right after Left. For example, "ab" + {0x01} gives szLeft 2,
                   // and the byte 0x01 lands at index 2, giving 0x61 0x62 0x01.
                   Buffer.BlockCopy(Right.Data, 0, result.Data,
                       szLeft, szRight);
               }
           }
           return result;
       }

       public static TByteArrayConst operator +(TByteArrayConst Left, string Right) 
       {
           TByteArrayConst result;

           // The cast uses the byte-truncating implicit conversion, not UTF-8.
           result = Left + (TByteArrayConst)Right;
           return result;
       }

       public static TByteArrayConst operator +(string Left, TByteArrayConst Right) 
       {
           TByteArrayConst result;

           result = (TByteArrayConst)Left + Right;
           return result;
       }

       public static TByteArrayConst operator +(TByteArrayConst Left, char Right) 
       {
           int szLeft;
           TByteArrayConst result;

           szLeft = Left.Length();
           result.Data = new byte[szLeft + 1];
           Buffer.BlockCopy(Left.Data, 0, result.Data, 0, szLeft);
           // Only the char's low byte is appended.
           result.Data[szLeft] = (byte)Right;
           return result;
       }

       public static TByteArrayConst operator +(TByteArrayConst Left, byte[] Right) 
       {
           TByteArrayConst result;

           result = Left + (TByteArrayConst)Right;
           return result;
       }

       public static TByteArrayConst operator +(byte[] Left, TByteArrayConst Right) 
       {
           TByteArrayConst result;

           result = (TByteArrayConst)Left + Right;
           return result;
       }

    }
}
