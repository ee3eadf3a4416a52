/*
 * Holds, in order, the parts of a multipart body to be written, and owns them: Delete, Clear and
 * Destroy free the parts they remove. Each Add helper creates a part, appends it, then fills its
 * fields. The index it returns comes from ArrayList.Add and shifts when Insert or Delete changes
 * the list.
 */
using System;
using SBUtils;
using System.IO;
using SBBaseClasses;
using SBLists;

namespace SBHTTPSCommon
{
	#pragma warning disable 1591
	public class TElHTTPMultipartWriterList : TSBDisposableBase
	{
	protected internal ArrayList FParts;

	protected internal int GetCount()
	{
		int Count = FParts.Count;
		return Count;
	}

	/// <summary>
	/// Unlike the reader list, an out-of-range index throws EElHTTPSError here instead of returning
	/// null.
	/// </summary>
	protected internal TElHTTPMultipartWriterPart GetPart(int Index)
	{
		TElHTTPMultipartWriterPart Part;
		if ((Index >= 0) && (Index < Count))
			Part = FParts[Index] as TElHTTPMultipartWriterPart;
		else
			throw new EElHTTPSError(string.Format("Index out of bounds ({0}).", Index));
		return Part;
	}

	public TElHTTPMultipartWriterList()
	{
		FParts = new ArrayList();
	}

	public override void Destroy()
	{
		Clear();
		object temp = FParts;
        SBUtils.__Global.FreeAndNil(ref temp);
		FParts = (ArrayList)temp;
		base.Destroy();
	}

	public int AddFormField(string FieldName, string FieldValue)
	{
		TElHTTPMultipartWriterPart Part = new TElHTTPMultipartWriterPart();
		int Ret = FParts.Add(Part);
		Part.FieldName = FieldName;
		Part.FieldValue = FieldValue;
		return Ret;
	}

	/// <summary>
	/// CloseStream is only stored on the part together with the stream; this list never closes it.
	/// </summary>
	public int AddFormFile(string FieldName, string Filename, string ContentType, Stream FileStream, bool CloseStream)
	{
		TElHTTPMultipartWriterPart Part = new TElHTTPMultipartWriterPart();
		int Ret = FParts.Add(Part);
		Part.FieldName = FieldName;
		Part.Filename = Filename;
		Part.ContentType = ContentType;
		Part.Stream = FileStream;
		Part.CloseStream = CloseStream;
		return Ret;
	}

	public int AddContentStream(string ContentID, string ContentType, Stream AStream, bool CloseStream)
	{
		TElHTTPMultipartWriterPart Part = new TElHTTPMultipartWriterPart();
		int Ret = FParts.Add(Part);
		Part.ContentID = ContentID;
		Part.ContentType = ContentType;
		Part.Stream = AStream;
		Part.CloseStream = CloseStream;
		return Ret;
	}

	public int Add()
	{
		int Ret = FParts.Add(new TElHTTPMultipartWriterPart());
		return Ret;
	}

	/// <summary>
	/// A null part is not added and -1 is returned, so check the result before using it as an
	/// index.
	/// </summary>
	public int Add(TElHTTPMultipartWriterPart APart)
	{
		int Ret;
		if (APart != null)
			Ret = FParts.Add(APart);
		else
			Ret = -1;
		return Ret;
	}

	/// <summary>
	/// No checks are made here; ArrayList.Insert applies its own 0-to-Count range rule.
	/// </summary>
	public void Insert(int Index, TElHTTPMultipartWriterPart APart)
	{
		FParts.Insert(Index, APart);
	}

	public void Delete(int Index)
	{
		if ((Index >= 0) && (Index < Count))
		{
			(FParts[Index] as TElHTTPMultipartWriterPart).Free();
			FParts.RemoveAt(Index);
		}
		else
			throw new EElHTTPSError(string.Format("Index out of bounds ({0}).", Index));
	}

	/// <summary>
	/// Each part is freed and its slot set to null before the list is emptied.
	/// </summary>
	public void Clear()
	{
		int LLast = FParts.Count - 1;
		for (int i = 0; i <= LLast; i++)
		{
			(FParts[i] as TElHTTPMultipartWriterPart).Free();
			FParts[i] = null;
		}
		FParts.Clear();
	}

	public int Count 
	{
		get
		{
			return GetCount();
		}
	}
	
	[System.Runtime.CompilerServices.IndexerName("Parts")]
	public TElHTTPMultipartWriterPart this[int Index] 
	{
		get
		{
			return GetPart(Index);
		}
	}
	}
	#pragma warning restore 1591
}
