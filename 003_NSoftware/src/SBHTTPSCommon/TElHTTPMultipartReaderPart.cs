/*
 * Represents one part of a multipart body: its header lines, the Content-Type and
 * Content-Disposition facts drawn from them, and where its content lies. ParseStream reads the
 * header block, stores it through SplitHeaders and interprets it through ProcessHeader. It then
 * measures the content up to the next boundary and leaves the stream just past that boundary. A
 * stream-backed part keeps only offsets and rereads its bytes on each Content access, while a
 * buffer-built part holds them in FContent.
 */
using System;
using SBStrUtils;
using SBStringList;
using System.IO;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBStreams;

namespace SBHTTPSCommon
{
	#pragma warning disable 1591
	public partial class TElHTTPMultipartReaderPart : TSBDisposableBase
	{
	protected internal byte[] FContent;
	protected internal TElStringList FHeaders;
	protected internal bool FIsMultipart;
	/// <summary>
	/// Absolute stream offset of the first content byte, just after the blank line that ends the
	/// headers.
	/// </summary>
	protected internal long FContentStartPos;
	protected internal long FContentSize;
	/// <summary>
	/// Length of one header line break: 2 for CRLF, 1 for LF. ParseStream and the list's position
	/// arithmetic both depend on it.
	/// </summary>
	protected internal int FHeaderDelimLen;
	protected internal string FName;
	protected internal string FFileName;
	protected internal string FBoundary;
	/// <summary>
	/// Non-null means the part is stream-backed, and Content reads from here using FContentStartPos
	/// and FContentSize.
	/// </summary>
	protected internal Stream FStream;
	/// <summary>
	/// Splits the raw header bytes at each Delimiter and stores each line as "NAME=value", with the
	/// name trimmed and upper-cased and the value trimmed. A line without ':' is stored upper-cased
	/// as a whole. Example: "Content-Type: text/plain" becomes "CONTENT-TYPE=text/plain".
	/// ProcessHeader's upper-case name comparisons depend on this.
	/// </summary>
	protected internal void SplitHeaders(byte[] Hdrs, byte[] Delimiter)
	{
        int M, L;
        string N, V, T;
		FHeaders.Clear();
		int LLen = (Hdrs != null) ? (Hdrs.Length) :  0;
		int LDelimLen = (Delimiter != null) ? (Delimiter.Length) :  0;
		M = 0;
		do
		{
			L = M;
			M = SBStrUtils.__Global.SBPos(Delimiter, Hdrs, M);
			// With no further delimiter, the rest of the buffer is taken as the last line, and M
			// stays -1, which ends the loop.
			if (M == -1)
				T = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Hdrs, L, LLen - L));
			else
			{
				T = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Hdrs, L, M - L));
				M += LDelimLen;
			}
			if (SBStrUtils.__Global.StringSplitPV(T, out N, out V, ':'))
			{
				N = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(N));
				V = SBStrUtils.__Global.StringTrim(V);
				FHeaders.Add(N + '=' + V);
			}
			else
			{
				N = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(T));
				FHeaders.Add(N);
			}
		}
		while (M != -1);
        SBUtils.__Global.ReleaseString(ref T);
        SBUtils.__Global.ReleaseString(ref N);
        SBUtils.__Global.ReleaseString(ref V);
	}

	/// <summary>
	/// Headers are visited in order, so a later matching header overwrites results taken from an
	/// earlier one.
	/// </summary>
	protected internal void ProcessHeader()
	{
        int L, I;
        string T, V;
        bool HasEqual;
        TElStringTokenizer LTkz;
        TElStringList LStrList;
        int LLast = FHeaders.Count - 1;
		for (int i = 0; i <= LLast; i++)
		{
			if (FHeaders.Name(i).Equals("CONTENT-TYPE"))
			{
				T = FHeaders.Value(i);
				
				// A multipart Content-Type marks the part as multipart even without "boundary=",
				// in which case FBoundary stays empty.
				if (SBStrUtils.__Global.StringIndexOf(T, "multipart/") >= 0)
				{
					FIsMultipart = true;
					
					I  = SBStrUtils.__Global.StringIndexOf(T, "boundary=");
					if (I >= 0)
					{
						I += 9;
						if ((I < T.Length) && (T[I] == '"'))
							I++;
						V = "";
						
						while ((I <= ((T != null) ? (T.Length) :  0) - 1) && (__Global.IsBoundaryChar(T[I])))
						{
							V += new string(T[I], 1);
							I++;
						}
						FBoundary = V;
					}
				}
			}
			else if (FHeaders.Name(i).Equals("CONTENT-DISPOSITION"))
			{
				T = FHeaders.Value(i);
				
				// The tokenizer is set to split at ';', trim spaces, drop empty tokens and treat
				// double quotes as quoting.
				LTkz = new TElStringTokenizer();
                try
                {
                    LTkz.SourceString = T;
                    LTkz.ReturnEmptyTokens = false;
                    LTkz.Delimiters = ";";
                    LTkz.TrimSpaces = true;
                    LTkz.OpeningQuote = '\"';
                    LTkz.ClosingQuote = '\"';
                    LStrList = LTkz.GetAll();
                    int LLastToken = LStrList.Count - 1;
                    for (int j = 0; j <= LLastToken; j++)
                    {
                        V = LStrList[j];
					
						// Example: for name="f1", the quote at index 5 moves L to 6 and the
						// trailing quote is removed, giving f1. An unquoted name=f1 also gives f1,
						// with no quote stripping.
						if (SBStrUtils.__Global.StringStartsWith(V, "name="))
						{
							L = 5;
							HasEqual = (V?.Length ?? 0) - 1 >= L && V[L] == '"';
							if (HasEqual)
								L++;
							V = SBStrUtils.__Global.StringSubstring(V, L);
							if (HasEqual && (V?.Length ?? 0) > 0 && V[(V?.Length ?? 0) - 1] == '\"')
								V = SBStrUtils.__Global.StringRemove(V, (V?.Length ?? 0) - 1, 1);
							FName = V;
						}
                        // Same quote handling as for name=, using the 9-character prefix.
                        if (SBStrUtils.__Global.StringStartsWith(V, "filename="))
						{
							L = 9;
							HasEqual = (V?.Length ?? 0) - 1 >= L && V[L] == '"';
							if (HasEqual)
								L++;
							V = SBStrUtils.__Global.StringSubstring(V, L);
							if (HasEqual && (V?.Length ?? 0) > 0 && V[(V?.Length ?? 0) - 1] == '\"')
								V = SBStrUtils.__Global.StringRemove(V, (V?.Length ?? 0) - 1, 1);
							FFileName = V;
						}
					}
                    object tempLStrList = LStrList;
                    SBUtils.__Global.FreeAndNil(ref tempLStrList);
                    LStrList = (TElStringList)tempLStrList;
                }
                finally
                {
                    object tempLTkz = LTkz;
                    SBUtils.__Global.FreeAndNil(ref tempLTkz);
                    LTkz = (TElStringTokenizer)tempLTkz;
                }
            }
		}
	}

	/// <summary>
	/// Reads the stream in 1024-byte steps through a 1028-byte window until the blank line ending
	/// the headers is found, trying CRLFCRLF before LFLF. The last 4 bytes of each window are
	/// carried to its front, so a terminator split across two reads is still found. Example: "A:
	/// b\r\n\r\n" gives P=4, LBufB "A: b\r\n" (6 bytes) and a content start of LStart+8.
	/// </summary>
	protected internal void ReadHeaderFromStream(Stream Stream)
	{
        byte[] LDelimiter, LBufA = null, LBufB = null;
		int LRead;
		long P, LStart, LLeft;
        LDelimiter = SBUtils.__Global.EmptyArray();
		LStart = SBStreams.__Global.StreamPosition(Stream);
		LLeft = SBStreams.__Global.StreamSize(Stream) - LStart;
		SBUtils.__Global.SetLength(ref LBufA, 1024 + 4);
		LRead = (int) SBUtils.__Global.Min(LLeft, ((long) (LBufA != null ? LBufA.Length :  0)));
		SBStreams.__Global.StreamRead(Stream, ref LBufA, 0, LRead);
		do
		{
			P = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, LBufA, 0);
			// A match counts only if it starts within the bytes read this round, since the window
			// can still hold older bytes past LRead.
			if ((P >= 0) && (P <= LRead))
				LDelimiter = SBConstants.__Global.CRLFByteArray;
			else
			{
				P = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, LBufA, 0);
				if ((P >= 0) && (P <= LRead))
					LDelimiter = SBConstants.__Global.LFByteArray;
			}
			if ((P >= 0) && (P <= LRead))
			{
				SBUtils.__Global.SetLength(ref LBufB, (int)((((LBufB != null) ? (LBufB.Length) :  0) + P) + ((((LDelimiter != null) ? (LDelimiter.Length) :  0)))));
				SBUtils.__Global.SBMove(LBufA, 0, LBufB, (int)(((LBufB != null) ? (LBufB.Length) :  0) - P - ((((LDelimiter != null) ? (LDelimiter.Length) :  0)))), (int)(P + ((((LDelimiter != null) ? (LDelimiter.Length) :  0)))));
			}
			else
			{
				// With no terminator found and at most one window of data left, the header block
				// cannot be completed, so parsing fails.
				if (LLeft <= 1024)

					throw new EElHTTPSContentError("Error parsing multipart content.");

				SBUtils.__Global.SetLength(ref LBufB, (LBufB != null ? LBufB.Length : 0) + 1024);
				SBUtils.__Global.SBMove(LBufA, 0, LBufB, (LBufB != null ? LBufB.Length : 0) - 1024, 1024);
				LBufA[0] = LBufA[1024];
				LBufA[1] = LBufA[1025];
				LBufA[2] = LBufA[1026];
				LBufA[3] = LBufA[1027];
				LLeft -= LRead;
				LRead = (int) SBUtils.__Global.Min(LLeft, ((long) (LBufA != null ? LBufA.Length :  0) - 4));
				SBStreams.__Global.StreamRead(Stream, ref LBufA, 4, LRead);
			}
		}
		while ((P < 0) || (P > LRead));
		// Leaves the stream positioned on the first content byte.
		FHeaderDelimLen = (LDelimiter?.Length ?? 0);
		SplitHeaders(LBufB, LDelimiter);
		FContentStartPos = LStart + ((LBufB != null) ? (LBufB.Length) :  0) + (((LDelimiter != null) ? (LDelimiter.Length) :  0));
		SBStreams.__Global.StreamSetPosition(
            Stream, FContentStartPos);
	}

	protected internal bool GetIsStream()
	{
		bool IsStream = FStream != null;
		return IsStream;
	}

	
	private TElStringList GetHeaders()
	{
        TElStringList Headers = FHeaders;
		return Headers;
	}
	
	/// <summary>
	/// For a stream-backed part, every access reads FContentSize bytes from FContentStartPos into a
	/// new array and then restores the caller's stream position. Otherwise the stored FContent
	/// array itself is returned.
	/// </summary>
	private byte[] GetContent()
	{
		byte[] Content;
        Content = null;
		long P;
		if (IsStream)
		{
			P = FStream.Position;
			FStream.Position = FContentStartPos;
			SBUtils.__Global.SetLength(ref Content, (int)(FContentSize));
			SBStreams.__Global.StreamRead(FStream, ref Content, 0, (int)(FContentSize));
			FStream.Position = P;
		}
		else
			Content = FContent;
		return Content;
	}
	
	private bool GetIsMultipart()
	{
		bool IsMultipart = FIsMultipart;
		return IsMultipart;
	}
	
	private string GetName()
	{
		string Name = FName;
		return Name;
	}
	
	private string GetFileName()
	{
		string FileName = FFileName;
		return FileName;
	}
	
	/// <summary>
	/// Empty strings let the list's lookups test Name and FileName lengths safely. A null FStream
	/// means buffer mode until ParseStream sets it.
	/// </summary>
	public TElHTTPMultipartReaderPart()
	{
		FContent = SBUtils.__Global.EmptyArray();
		FHeaders = new TElStringList();
		FIsMultipart = false;
		FName = "";
		FFileName = "";
		FBoundary = "";
		FStream = null;
	}

	public override void Destroy()
	{
		object temp = FHeaders;
        SBUtils.__Global.FreeAndNil(ref temp);
		FHeaders = (TElStringList)temp;
        SBUtils.__Global.ReleaseArray(ref FContent);
		FName = "";
		FFileName = "";
		FBoundary = "";
		base.Destroy();
	}

	/// <summary>
	/// Boundary must already include "--". The content ends one line break before the next
	/// boundary. Example: content at 100, an offset of 150 from FindNextBoundary and CRLF give
	/// FContentSize 48, and the stream is then set to 100+48+2 plus the boundary length.
	/// </summary>
	public void ParseStream(Stream Stream, string Boundary)
	{
		FStream = Stream;
		ReadHeaderFromStream(Stream);
		ProcessHeader();
		FContentSize = FindNextBoundary(Stream, Boundary) - FContentStartPos - FHeaderDelimLen;
		SBStreams.__Global.StreamSetPosition(Stream, FContentStartPos + FContentSize + FHeaderDelimLen + ((Boundary != null) ? (Boundary.Length) : 0));
	}


	public TElStringList Headers 
	{
		get
		{
			return GetHeaders();
		}
	}
	
	public byte[] Content 
	{
		get
		{
			return GetContent();
		}
	}
	
	public long ContentStartPos
	{
		get { return FContentStartPos; }
	}

	public long ContentSize
	{
		get { return FContentSize; }
	}

	public bool IsMultipart 
	{
		get
		{
			return GetIsMultipart();
		}
	}
	
	public string Name 
	{
		get
		{
			return GetName();
		}
	}
	
	public string FileName 
	{
		get
		{
			return GetFileName();
		}
	}
	
	public bool IsStream 
	{
		get
		{
			return GetIsStream();
		}
	}
	
	}
	#pragma warning restore 1591
}
