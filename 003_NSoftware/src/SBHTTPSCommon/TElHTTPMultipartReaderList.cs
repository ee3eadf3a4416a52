/*
 * Turns a multipart body into an ordered list of parts, either from a byte buffer (Parse) or
 * directly from a stream (ParseStream). Both paths repeatedly find the next "--" boundary and
 * parse the bytes before it as a TElHTTPMultipartReaderPart. When a part is itself multipart, it
 * is copied into a new list through Assign and that list is parsed recursively with the part's own
 * boundary, so the result is a tree. The list owns the parts it holds and frees them in Destroy.
 */
using System;
using SBStrUtils;
using System.IO;
using SBUtils;
using SBLists;
using SBStreams;

namespace SBHTTPSCommon
{
	#pragma warning disable 1591
	public class TElHTTPMultipartReaderList : TElHTTPMultipartReaderPart
	{
	protected ArrayList FList;
	/// <summary>
	/// Boundary arrives bare and gets its "--" prefix here. The header delimiter found first is
	/// used to skip the line break after each boundary.
	/// </summary>
	protected void IntParse(byte[] Buffer, int Index, int Size, string Boundary)
	{
		int M;
		TElHTTPMultipartReaderPart p;
		TElHTTPMultipartReaderList l;
		int LDlmLen = 0;
		byte[] Delimiter = null, LHdrs = null;
		if (!__Global.HTTPHeaderGetDelimiter(Buffer, Index, Size, ref Delimiter, ref LHdrs, ref LDlmLen))
			throw new EElHTTPSContentError("Error parsing multipart content.");
		string LBoundary = Boundary;
		// Example: boundary "abc" becomes "--abc", and a match at M=10 with a CRLF delimiter moves
		// Index to 10+5+2=17, the first header byte of the next part.
		if (Boundary?.Length > 0)
			Boundary = "--" + Boundary;
		// Loops until no further boundary is found or Index reaches Size.
		do
		{
			M = SBStrUtils.__Global.SBPos(Boundary, Buffer, Index);
			// A match exactly at Index, as for the opening boundary, has nothing before it, so no
			// part is created for it.
			if ((M >= 0) && (M - Index > 0))
			{
				p = new TElHTTPMultipartReaderPart();
				p.Parse(Buffer, Index, M - Index);
				if (p.IsMultipart)
				{
					l = new TElHTTPMultipartReaderList();
					l.Assign(p);
					object tempp = p;
					SBUtils.__Global.FreeAndNil(ref tempp);
					p = (TElHTTPMultipartReaderPart)tempp;
					// The nested list parses only the content taken from the part, from offset 0,
					// using the part's own boundary rather than the outer one.
					l.IntParse(l.FContent, 0, (l.FContent != null) ? (l.FContent.Length) :  0, l.FBoundary);
					FList.Add(l);
				}
				else
					FList.Add(p);
			}
			Index = M + ((Boundary?.Length) ?? 0) + ((Delimiter != null) ? (Delimiter.Length) :  0);
		}
		while (!((M < 0) | (Index >= Size)));
		SBUtils.__Global.ReleaseArray(ref Delimiter);
	}

	/// <summary>
	/// Boundary here already carries the "--" prefix. Each round seeks back to LPos, because a
	/// nested parse moves the stream.
	/// </summary>
	protected void InternalParseStream(Stream Stream, string Boundary)
	{
		TElHTTPMultipartReaderPart p;
		TElHTTPMultipartReaderList l;
		long LPos, LEnd;
		// A positive ContentSize means this list was built from a nested part, so parsing must
		// stop at that part's end rather than at the end of the stream.
		if (ContentSize > 0)
			LEnd = ContentStartPos + ContentSize;
		else
			LEnd = SBStreams.__Global.StreamSize(Stream);
		LPos = Stream.Position;
		do
		{
			SBStreams.__Global.StreamSetPosition(Stream, LPos);
			p = new TElHTTPMultipartReaderPart();
			object tempp;
			// A part that fails to parse is freed before the exception propagates, so no
			// half-built part is left behind.
			try
			{
				p.ParseStream(Stream, Boundary);
			}
			catch (Exception)
			{
				tempp = p;
                SBUtils.__Global.FreeAndNil(ref tempp);
				p = (TElHTTPMultipartReaderPart)tempp;
				throw;
			}
			if (p.IsMultipart)
			{
				l = new TElHTTPMultipartReaderList();
				try
				{
					l.Assign(p);
					tempp = p;
                    SBUtils.__Global.FreeAndNil(ref tempp);
					p = (TElHTTPMultipartReaderPart)tempp;
					Stream.Position = l.ContentStartPos;
					l.InternalParseStream(Stream, "--" + l.FBoundary);
				}
				catch (Exception)
				{
					tempp = l;
                    SBUtils.__Global.FreeAndNil(ref tempp);
					l = (TElHTTPMultipartReaderList)tempp;
					throw;
				}
				FList.Add(l);
			}
			else
				FList.Add(p);
            p = FList[FList.Count - 1] as TElHTTPMultipartReaderPart;
			// The next part starts after the content, two header-delimiter lengths and the
			// boundary. Example: start 200, size 50, CRLF and a 12-character boundary give
			// 200+50+4+12=266. The loop stops once one more boundary would not fit before LEnd.
			LPos = p.ContentStartPos + p.ContentSize + p.FHeaderDelimLen * 2 + ((Boundary != null) ? (Boundary.Length) : 0);
		}
		while (!(LPos + ((Boundary != null) ? (Boundary.Length) : 0) > LEnd));
	}

	/// <summary>
	/// Throws EElHTTPSContentError unless both "multipart/" and "boundary=" occur. It skips the 9
	/// characters of "boundary=" and one opening quote if present, then collects characters until
	/// IsBoundaryChar rejects one or the string ends.
	/// </summary>
	protected string GetBoundary(string ContentType)
	{
		int I = SBStrUtils.__Global.StringIndexOf(ContentType, "multipart/");
		if (I < 0)

			throw new EElHTTPSContentError("Error parsing multipart content.");

		I = SBStrUtils.__Global.StringIndexOf(ContentType, "boundary=");
		if (I < 0)

			throw new EElHTTPSContentError("Error parsing multipart content.");

		I += 9;
		if ((I < ContentType.Length) && (ContentType[I] == '"'))
			I++;
		string S = "";
		while ((I <= ((ContentType != null) ? (ContentType.Length) :  0) - 1) && (__Global.IsBoundaryChar(ContentType[I])))
		{
			S += new string(ContentType[I], 1);
			I++;
		}
		return S;
	}

	/// <summary>
	/// Returns the first part whose non-empty Name equals Name exactly (case-sensitive). A null
	/// Name or no match yields null. Nested lists match only on their own name and are not
	/// searched.
	/// </summary>
	protected TElHTTPMultipartReaderPart GetValueByName(string Name)
	{
		TElHTTPMultipartReaderPart ValueByName = null;
		if (Name == null)	return ValueByName;
		int LLast = FList.Count - 1;
		TElHTTPMultipartReaderPart p;
		for (int i = 0; i <= LLast; i++)
		{
			p = FList[i] as TElHTTPMultipartReaderPart;
			if (p.Name?.Length > 0 && Name.Equals(p.Name))
			{
				ValueByName = p;
				return ValueByName;
			}
		}

		return ValueByName;
	}

	/// <summary>
	/// Same search as GetValueByName, compared against FileName instead.
	/// </summary>
	protected TElHTTPMultipartReaderPart GetValueByFileName(string Name)
	{
		TElHTTPMultipartReaderPart ValueByName = null;
		if (Name == null)	return ValueByName;
		int LLast = FList.Count - 1;
		TElHTTPMultipartReaderPart p;
		for (int i = 0; i <= LLast; i++)
		{
			p = FList[i] as TElHTTPMultipartReaderPart;
			if (p.FileName?.Length > 0 && Name.Equals(p.FileName))
			{
				ValueByName = p;
				return ValueByName;
			}
		}

		return ValueByName;
	}


	/// <summary>
	/// An out-of-range index returns null instead of throwing.
	/// </summary>
	protected TElHTTPMultipartReaderPart GetValueByIndex(int Idx)
	{
		TElHTTPMultipartReaderPart ValueByIndex = null;
		if ((Idx >= 0) && (Idx < FList.Count))
			ValueByIndex = FList[Idx] as TElHTTPMultipartReaderPart;
		return ValueByIndex;
	}


	protected int GetCount()
	{
		int Count = FList.Count;
		return Count;
	}

	
	public TElHTTPMultipartReaderList()
	{
		FList = new ArrayList();
	}

	/// <summary>
	/// Frees every child, including nested lists, before the list itself, since the list owns them.
	/// </summary>
	public override void Destroy()
	{
		TElHTTPMultipartReaderPart p;
		int LLast = FList.Count - 1;
		for (int i = 0; i <= LLast; i++)
		{
			p = FList[i] as TElHTTPMultipartReaderPart;
			object tempp = p;
            SBUtils.__Global.FreeAndNil(ref tempp);
			p = (TElHTTPMultipartReaderPart)tempp;
		}
		object temp = FList;
		SBUtils.__Global.FreeAndNil(ref temp);
		FList = (ArrayList)temp;
		base.Destroy();
	}

	/// <summary>
	/// Takes over every parsed field of Src so a multipart part can be replaced by a list. FStream
	/// is a shared reference, so both objects read the same stream.
	/// </summary>
	public void Assign(TElHTTPMultipartReaderPart Src)
	{
		FContent = SBStrUtils.__Global.SBCopy(Src.FContent);
		FHeaders.Assign(Src.FHeaders);
		FIsMultipart = Src.FIsMultipart;
		FBoundary = Src.FBoundary;
		FName = Src.FName;
		FFileName = Src.FFileName;
		FContentStartPos = Src.FContentStartPos;
		FContentSize = Src.FContentSize;
		FHeaderDelimLen = Src.FHeaderDelimLen;
		FStream = Src.FStream;
	}

	/// <summary>
	/// In the buffer path, FStream is set to null, so parts keep their bytes in memory. When the
	/// first "--" boundary is found, any preamble before it is skipped.
	/// </summary>
	public void Parse(string ContentType, byte[] Buffer, int Index, int Size)
	{
		FStream = null;
		string LBoundary = GetBoundary(ContentType);
		int M = SBStrUtils.__Global.SBPos("--" + LBoundary, Buffer, Index);
		if (M >= 0)
			Index = M;
		IntParse(Buffer, Index, Size, LBoundary);
        SBUtils.__Global.ReleaseString(ref LBoundary);
	}

	/// <summary>
	/// In the stream path, every part later reads its Content from this stream, so it must stay
	/// open. Parsing begins at the offset FindNextBoundary returns.
	/// </summary>
	public void ParseStream(string ContentType, Stream Stream)
	{
		FStream = Stream;
		string LBoundary = "--" + GetBoundary(ContentType);
		long LEnd = FindNextBoundary(Stream, LBoundary);
		SBStreams.__Global.StreamSetPosition(Stream, LEnd);
		InternalParseStream(Stream, LBoundary);
        SBUtils.__Global.ReleaseString(ref LBoundary);
	}

	[System.Runtime.CompilerServices.IndexerName("ValuesByName")]
	public TElHTTPMultipartReaderPart this[string Name] 
	{
		get
		{
			return GetValueByName(Name);
		}
	}
	
	public TElHTTPMultipartReaderPart get_ValuesByFileName(string Name)
	{
			return GetValueByFileName(Name);
	}
	
	public TElHTTPMultipartReaderPart get_ValuesByIndex(int Idx)
	{
			return GetValueByIndex(Idx);
	}
	
	public int Count 
	{
		get
		{
			return GetCount();
		}
	}
	}
	#pragma warning restore 1591
}
