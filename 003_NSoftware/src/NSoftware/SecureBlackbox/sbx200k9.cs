using System;

using System.IO;
using SBStrUtils;
using SBDC;
using SBDCXMLEnc;
using SBDCJSONEnc;

#pragma warning disable CS0219
#pragma warning disable CS0535
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
	#if DOCUMENTINTERNALS
	/// <include file="Help.xml" path="Docs/internals_class/code[@lang='cs']/node()"/>
	#else
	/// <exclude/>
	#endif
	public class sbx200k9
	{

		public static string b(string state, bool json)
		{
			int statePos;
			int collectionPos;
			string lower = SBStrUtils.__Global.StringToLower(state);
			string result;
			if (json)
			{
				if (SBStrUtils.__Global.StringIndexOf(lower, "\"secureblackboxasyncstatecollection\"") > -1)
				{
					statePos = SBStrUtils.__Global.StringIndexOf(lower, "{\"secureblackboxasyncstate\":");
					result = SBStrUtils.__Global.StringRemove(state, 0, (statePos + 1 + 28));
					result = "{\"SecureBlackboxAsyncState\":" + result;
					result = SBStrUtils.__Global.StringReplace(result, "}},{\"Type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
					result = SBStrUtils.__Global.StringReplace(result, "}},{\"type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
					result = SBStrUtils.__Global.StringReplace(result, "]}}}", "}");
				}
				else
				{
					result = state;
				}
			}
			else
			{
				collectionPos = SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstatecollection>");
				if (collectionPos > -1)
				{
					statePos = SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstate>");
					result = SBStrUtils.__Global.StringRemove(state, collectionPos, (statePos + 1 - collectionPos));
					lower = SBStrUtils.__Global.StringToLower(result);
					statePos = SBStrUtils.__Global.StringIndexOf(lower, "</states>");
					result = SBStrUtils.__Global.StringRemove(result, (statePos + 1));
				}
				else
				{
					result = state;
				}
			}
			return result;
		}

		public static string a(string state, bool json)
		{
			int pos;
			int declPos;
			string lower = SBStrUtils.__Global.StringToLower(state);
			string rest;
			string result;
			if (json)
			{
				if ((((SBStrUtils.__Global.StringIndexOf(lower, "\"secureblackboxasyncstatecollection\"") == -1)) && ((SBStrUtils.__Global.StringIndexOf(state, "}{") > -1))))
				{
					rest = state;
					result = "{\"SecureBlackboxAsyncStateCollection\":{\"Type\":\"StateCollection.Generic\",\"UserData\":\"\",\"States\":{\"SecureBlackboxAsyncState\":[";
					do
					{
						pos = SBStrUtils.__Global.StringIndexOf(rest, "}{");
						result = result + SBStrUtils.__Global.StringSubstring(rest, 28, (pos + 1 - 28 - 1)) + ",";
						rest = SBStrUtils.__Global.StringRemove(rest, 0, (pos + 1));
					} while(SBStrUtils.__Global.StringIndexOf(rest, "}{") != -1);
					result += SBStrUtils.__Global.StringSubstring(rest, 28);
					string trimmed = result;
					string measured = result;
					int length;
					if (result != null)
					{
						length = measured.Length;
					}
					else
					{
						length = 0;
					}
					result = SBStrUtils.__Global.StringRemove(trimmed, (length - 1));
					result += "]}}}";
				}
				else
				{
					result = state;
				}
			}
			else
			{
				if (((((SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstatecollection>") == -1)) && ((SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstate>") > -1))) && ((SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstate>", (SBStrUtils.__Global.StringIndexOf(lower, "<secureblackboxasyncstate>") + 1)) > -1))))
				{
					result = state;
					declPos = SBStrUtils.__Global.StringIndexOf(result, "<?xml ");
					pos = SBStrUtils.__Global.StringIndexOf(result, "?>");
					while(((declPos > -1) && (pos > -1)))
					{
						result = SBStrUtils.__Global.StringRemove(result, declPos, (pos - declPos + 2));
						declPos = SBStrUtils.__Global.StringIndexOf(result, "<?xml ");
						pos = SBStrUtils.__Global.StringIndexOf(result, "?>");
					}
					result = "<SecureBlackboxAsyncStateCollection><Type>StateCollection.Generic</Type><UserData></UserData><States>" + result + "</States></SecureBlackboxAsyncStateCollection>";
				}
				else
				{
					result = state;
				}
			}
			return result;
		}

		public static SBDC.TElDCAsyncState a(string state, string documentID, bool json)
		{
			int index;
			string data = a(state, json);
			byte[] bytes;
			System.IO.MemoryStream stream;
			SBDC.TElDCAsyncStateCollection collection;
			SBDC.TElDCBaseMessage response;
			SBDC.TElDCOperationRequestMessage request;
			bool isCollection = false;
			if (SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToLower(data), "secureblackboxasyncstatecollection") > -1)
			{
				isCollection = true;
			}
			stream = new System.IO.MemoryStream();
			SBDC.TElDCAsyncState result;
			int last;
			object obj;
			try
			{
				bytes = SBStrUtils.__Global.StrToUTF8(data);
				System.IO.MemoryStream target = stream;
				byte[] buffer = bytes;
				int offset = 0;
				byte[] source = bytes;
				int count;
				if (bytes != null)
				{
					count = ((System.Array)source).Length;
				}
				else
				{
					count = 0;
				}
				target.Write(buffer, offset, count);
				stream.Position = 0L;
				if (isCollection)
				{
					if (SBStrUtils.__Global.StringIsEmpty(documentID))
					{
						sbx200jo.b(28311584, "Async document ID is empty");
					}
					collection = new SBDC.TElDCAsyncStateCollection(true);
					try
					{
						if (json)
						{
							collection.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							collection.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						result = null;
						last = (collection.Count - 1);
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								response = collection[index].FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
								if (((response != null) && (response.OriginalMessage is SBDC.TElDCOperationRequestMessage)))
								{
									request = (response.OriginalMessage as SBDC.TElDCOperationRequestMessage);
									if (SBStrUtils.__Global.StringEquals(request.DocumentID, documentID))
									{
										result = collection[index].Clone();
										break ;
									}
								}
								index++;
							} while(index != last);
						}
						if (result == null)
						{
							sbx200jo.b(28311585, "Invalid async document ID");
						}
					}
					finally
					{
						obj = collection;
						sbx200jo.a(ref obj);
						collection = (SBDC.TElDCAsyncStateCollection)obj;
					}
				}
				else
				{
					result = new SBDC.TElDCAsyncState();
					if (json)
					{
						result.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					}
					else
					{
						result.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					}
				}
			}
			finally
			{
				obj = stream;
				sbx200jo.a(ref obj);
				stream = (System.IO.MemoryStream)obj;
			}
			return result;
		}
	}
}
