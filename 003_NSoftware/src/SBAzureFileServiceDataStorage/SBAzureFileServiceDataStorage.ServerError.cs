using System;
using System.IO;
using SBXMLCore;
using SBXMLDefs;
using SBXMLParser;

namespace SBAzureFileServiceDataStorage
{
	public partial class EElAzureFileServiceServerError
	{
		/// <summary>
		/// The error of a failed request whose reply body (an XML &lt;Error&gt; with &lt;Code&gt; and
		/// &lt;Message&gt;) is in ErrorData; ServerCode and ServerMessage take those elements.
		/// The stream is read from its current position and left there.
		/// </summary>
		public EElAzureFileServiceServerError(int HttpStatus, string HttpMessage, Stream ErrorData)
			: base(129029, HttpStatus, FormatKeepingPosition(HttpStatus, HttpMessage, ErrorData))
		{
			this.FHttpStatus = HttpStatus;
			this.FHttpMessage = HttpMessage;
			this.FServerCode = SBStrUtils.__Global.EmptyString;
			this.FServerMessage = SBStrUtils.__Global.EmptyString;
			if (ErrorData == null)
			{
				return;
			}
			long Start = ErrorData.CanSeek ? ErrorData.Position : -1;
			TElXMLDOMDocument Xml = new TElXMLDOMDocument();
			try
			{
				Xml.LoadFromStream(ErrorData, false, TSBXMLParserMode.pmStrict, "utf-8", false);
				if (SBUtils.__Global.CompareStr(Xml.DocumentElement.LocalName, __Global.CError) == 0)
				{
					this.FServerCode = __Global.GetNodeText(Xml.DocumentElement.FindNode(__Global.CCode));
					this.FServerMessage = __Global.GetNodeText(Xml.DocumentElement.FindNode(__Global.CMessage));
				}
			}
			catch (Exception)
			{
				// a body that is no XML error leaves both empty, as FormatWithJson does
			}
			finally
			{
				object XmlObj = Xml;
				SBUtils.__Global.FreeAndNil(ref XmlObj);
				if (Start >= 0)
				{
					ErrorData.Position = Start;
				}
			}
		}

		private static string FormatKeepingPosition(int HttpStatus, string HttpMessage, Stream ErrorData)
		{
			long Start = (ErrorData != null && ErrorData.CanSeek) ? ErrorData.Position : -1;
			try
			{
				return __Global.FormatWithJson(HttpStatus, HttpMessage, ErrorData);
			}
			finally
			{
				if (Start >= 0)
				{
					ErrorData.Position = Start;
				}
			}
		}
	}

	public partial class TElAzureFileServiceDataStorageShareList
	{
		private bool __destroyed;
	}

	public partial class TElAzureFileServiceDataStorageShare
	{
		private bool fxg;
	}

	public partial class TElAzureFileServiceDataStorageListState
	{
		private bool fxg;
	}

	public partial class TElAzureFileServiceAccessPolicy
	{
		private bool fxg;
	}
}
