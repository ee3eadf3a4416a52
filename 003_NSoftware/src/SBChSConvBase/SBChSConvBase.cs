/*
 * Declares the charset and buffer interfaces character conversion is built on, each tagged with a
 * fixed GUID. An IPlCharset is handed an IPlConvBuffer through SetBuffer and converts between its
 * encoding and UCS code points; the buffer reads bytes, 16-bit and 32-bit values from a stream,
 * can return bytes for re-reading, and collects output until Flush. Registration delegates pair a
 * charset class with a factory that creates its instances.
 */
using System;
using System.IO;
using List = System.Collections.Generic.List<object>;
using List1 = System.Collections.Generic.List<System.Collections.Generic.List<int>>;
using List2 = System.Collections.Generic.List<SBChSConvBase.TPlUCSToMultiByteItem>;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SBStrUtils;
using SBChSConvBase;
using SBDCLBase;
using SBChSConv;

namespace SBChSConvBase
{
	[Guid("A098F214-B230-480F-8206-6D7526B7428F")]
	public interface IPlCharset
	{
	  void SetBuffer(IPlConvBuffer Value);
	  string GetAliases();
	  uint GetDefaultChar();
	  void Reset();
	  uint WriteDefaultChar();
	  uint WriteFileHeader();
	  uint WriteLineBegin();
	  uint WriteLineEnd();
	  uint WriteString(byte[] Str);
	  bool CanConvert(uint Char);
	  int ConvertFromUCS(uint Char);
	  int ConvertToUCS(System.IO.Stream Stream, out uint Char);
	  int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char);
	  /// <summary>
	  /// DstBuffer and DstCount are ref, so an implementation may replace the destination array and
	  /// report how many chars it holds.
	  /// </summary>
	  int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, ref char[] DstBuffer, int DstOffset, ref int DstCount);
	  string GetCategory();
	  string GetDescription();
	  string GetName();
	}

	[Guid("F1D596A5-FF12-4670-A350-E9F15B107ED0")]
	public interface IPlConvBuffer
	{
	  /// <summary>
	  /// LeaveUnprocessedData defaults to false, so a plain Clear() call discards any unread input
	  /// as well.
	  /// </summary>
	  void Clear(bool LeaveUnprocessedData = false);
	  void Restart();
	  bool CheckString(System.IO.Stream Stream, byte[] Str, int Shift = 0);
	  byte GetByte(System.IO.Stream Stream, ref bool Exists);
	  ushort GetWide(System.IO.Stream Stream, ref bool Exists);
	  uint GetLong(System.IO.Stream Stream, ref bool Exists);
	  void ReturnByte();
	  void ReturnByte(byte Value);
	  void ReturnBytes(int Count);
	  void Flush(System.IO.Stream Stream);
	  void Put(byte[] Data, int Offset, int Count);
	  void PutByte(byte Value);
	  void PutWordLE(ushort Value);
	  byte RevokeByte();
	}

	public delegate IPlCharset TCharsetCreateProc(TPlCharset.MetaClass Handle);
	public delegate void TCharsetLibraryRegProc(string Category, string Description, string Aliases, TPlCharset.MetaClass Handle, TCharsetCreateProc CreateProc);
	/// <summary>
	/// Pairs a page byte with a character byte for one UCS-to-multibyte mapping entry.
	/// </summary>
	public struct TPlUCSToMultiByteItem {
	  public byte Page;
	  public byte Char;
	}
	/// <summary>
	/// Pairs a cached object with a lock count and the time it was last unlocked.
	/// </summary>
	public struct THashItem {
	  public object fDataRef;
	  public int fLockCount;
	  public DateTime fUnLockedTime;
	}
}
