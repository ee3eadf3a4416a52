using System;
using System.IO;

namespace SBPDFCore
{
	public partial class TElPDFFile
	{
		TSBPDFCreateTemporaryStreamEvent FOnCreateTemporaryStream;

		/// <summary>Asked for the stream a whole rewrite of the file is assembled in (memory when no handler gives one).</summary>
		public event TSBPDFCreateTemporaryStreamEvent OnCreateTemporaryStream
		{
			add { FOnCreateTemporaryStream += value; }
			remove { FOnCreateTemporaryStream -= value; }
		}

		/// <summary>A handler's stream (freed after use only when it says so), else a memory stream freed after use.</summary>
		Stream CreateTemporaryStream(out bool FreeOnClose)
		{
			Stream s = null;
			FreeOnClose = false;
			if (FOnCreateTemporaryStream != null)
				FOnCreateTemporaryStream(this, ref s, ref FreeOnClose);
			if (s == null)
			{
				s = new MemoryStream();
				FreeOnClose = true;
			}
			return s;
		}
	}
}
