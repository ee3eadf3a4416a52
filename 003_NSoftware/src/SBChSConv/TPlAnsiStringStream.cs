/*
 * Shows the stream's stored bytes as a byte array through Data. Reading converts the storage with
 * AnsiStringOfBytes. Writing replaces the storage, rewinds to position zero and sets the size to
 * the new length.
 */
using System;
using DateTime = System.DateTime;

namespace SBChSConv
{
    public class TPlAnsiStringStream : TPlCustomStringStream
    {

		protected byte[] GetData()
	    {
		    byte[] Result = SBUtils.__Global.AnsiStringOfBytes(fData);
		    return Result;
	    }
        protected void SetData(byte[] Value)
	    {
		    fData = SBUtils.__Global.BytesOfAnsiString(Value);
		    fPosition = 0;
		    fSize = SBUtils.__Global.GetLength(fData);
        }
        protected override void internalSetSize(long NewSize)
	    {
		    // A negative size is clamped to zero before the storage is resized, so the base class
		    // gets the same value.
		    if (NewSize < 0L)
			    NewSize = 0L;
		    SBUtils.__Global.SetLength(ref fData, (int) NewSize);
		    base.internalSetSize(NewSize);
        }

#pragma warning disable 109
        new public byte[] Data
        {
            get
            {
                TPlAnsiStringStream T = this;
                return T.GetData();
            }
            set
            {
                TPlAnsiStringStream T = this;
                T.SetData(value);
            }
        }
#pragma warning restore 109
	}
}
