/*
 * Shows the stream's bytes as a string through Data. Reading converts the storage with
 * WideStringOf. Writing stores WideBytesOf of the value, rewinds to position zero and sets the
 * size to the byte count.
 */
using System;

using DateTime = System.DateTime;

namespace SBChSConv
{
	
    public class TPlWideStringStream : TPlCustomStringStream
    {

		protected string GetData()
	{
		string Result = SBUtils.__Global.WideStringOf(fData);
		return Result;
	}
		protected void SetData(string Value)
	{
		fData = SBUtils.__Global.WideBytesOf(Value);
		fPosition = 0;
            fSize = SBUtils.__Global.GetLength(fData);
	}

#pragma warning disable 109
        new public string Data
        {
            get
            {
                TPlWideStringStream T = this;
                return T.GetData();
            }
            set
            {
                TPlWideStringStream T = this;
                T.SetData(value);
            }
        }
#pragma warning restore 109
	}
}
