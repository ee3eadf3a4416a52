/*
 * Keeps the mailbox entries and named groups of one address header, parses header text into them,
 * and assembles them back into header bytes. Parse initialises a TElParseContext and calls DoParse
 * repeatedly until the state becomes psEnd. DoParse's main state reads one character at a time
 * through GetLexToken and, on special characters, sets Context.State and recurses into the
 * comment, quoted-string, encoded-word, group or address sub-states. These sub-states share the
 * same context offset and extend the caller's ref string. Assemble writes "FieldName:", then loose
 * addresses separated by commas, then each group as "Name: a, b;", folding lines at 81 characters.
 * The list owns its entries and groups: Clear, the Delete methods and Destroy free them.
 */
using System;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBBaseClasses;
using SBLists;
using SBMIMEDataTypes;
using SBMIMEStream;
using SBMIMECommon;

namespace SBMIME
{

	public class TElMailAddressList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Top-level entries that belong to no group; owned by the list.
		/// </summary>
		protected internal SBLists.ArrayList fAddresses;
		protected internal string fFieldName;
		/// <summary>
		/// TElMailAddressGroup entries in parse or insertion order; owned by the list.
		/// </summary>
		protected internal SBLists.ArrayList fGroups;
		
		protected internal int GetCount()
		{
			int result;
			if (fAddresses == null)
				result = 0;
			else
				result = fAddresses.Count;

			return result;
		}		
		
		protected internal int GetGroupsCount()
		{
			int result;
			if (fGroups == null)
				result = 0;
			else
				result = fGroups.Count;
			return result;
		}

		/// <summary>
		/// Counts loose entries plus every group's AddressesCount; for example, 2 loose entries and
		/// groups of 3 and 1 give 6. Both lists must be non-null, as the constructors ensure.
		/// </summary>
		protected internal int GetTotalCount()
		{
			int result;
			int i;
			TElMailAddressGroup Group;

			result = fAddresses.Count;
			int _stop = fGroups.Count - 1;
			for (i = 0; i <= _stop; i++)
			{
				Group = fGroups[i] as TElMailAddressGroup;
				if (Group != null)
					result = result + Group.AddressesCount;
			}
			return result;
		}

		/// <summary>
		/// Runs one state of the parser, chosen by Context.State. Callers set the state before
		/// recursing, and each sub-state returns with wsParseStr extended by what it read.
		/// ParseResult is set to 1 for malformed input, but parsing continues.
		/// </summary>
		protected internal void DoParse(ref TElParseContext Context, ref string wsParseStr, ref int ParseResult, string Charset, bool IgnoreNativeCharset)
		{
			char ParseChar;
			TElMailAddress Address;
			TElMailAddressGroup Group;
			TElLexToken lexToken;
			int Offset;
			char prevChar;
			string AttrParsedPart;
			int CommentDeep;
			bool AddrParsed;

			Offset = 0;
			prevChar = (char)0;
			Address = null;
			AddrParsed = false;
			switch (Context.State)
			{
				case TElParseState.psMain:
				{
					// The main state starts with an empty accumulator; the recursive sub-states
					// build on the text the main state hands them.
					wsParseStr = "";
					lexToken = TElLexToken.ltEos;
					while (true)
					{
						lexToken = this.GetLexToken(ref Context, ref Offset);
						// GetLexToken reports position 0 at end of input, so a real position is at
						// least 1 and the consumed character is read at Source[Offset-1].
						if ((lexToken == TElLexToken.ltEos) || (Offset == 0))
							break;
						ParseChar = Context.Source[Offset-1];
						
						// A colon turns the text gathered so far into a group name; the group
						// state consumes everything up to the closing ';'.
						if (ParseChar == ':')
						{
							Context.State = TElParseState.psGroup;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							wsParseStr = "";
						}
						else if (ParseChar == '"')
						{
							// An unescaped quote starts a quoted string. Earlier text is saved and
							// rejoined with a space, so Doe "John" becomes Doe "John" rather than
							// Doe"John".
							if (prevChar != '\\')
							{
								Context.State = TElParseState.psQuotedString;
								AttrParsedPart = wsParseStr;
								wsParseStr = "\"";
								DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								if (((AttrParsedPart != null) ? AttrParsedPart.Length : 0) != 0)
								{
									wsParseStr = AttrParsedPart + " " + wsParseStr;
									SBUtils.__Global.ReleaseString(ref AttrParsedPart);
								}
							}
							else
								wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						else if (ParseChar == '?')
						{
							// "=?" starts an encoded word. The '=' was already appended as an
							// ordinary character, so the prefix is joined without a space, keeping
							// "=?...?=" intact for ConvertString.
							if (prevChar == '=')
							{
								Context.State = TElParseState.psEncodedWord;
								AttrParsedPart = wsParseStr;
								wsParseStr = "?";
								DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
								if (((AttrParsedPart != null) ? AttrParsedPart.Length : 0) != 0)
								{
									wsParseStr = AttrParsedPart + wsParseStr;
									SBUtils.__Global.ReleaseString(ref AttrParsedPart);
								}
							}
							else
								wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						else if (ParseChar == '@')
						{
							wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr) + "@";
							Context.State = TElParseState.psNameAddr;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							prevChar = wsParseStr[((wsParseStr != null) ? wsParseStr.Length : 0)-1];
							Offset = Context.Offset;
							AddrParsed = true;
							if (prevChar == ',' || prevChar == ';' || prevChar == '>')
							{	
								AddrParsed = false;						
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
							}
							Address = new TElMailAddress();
							fAddresses.Add(Address);
							Address.fAddress = wsParseStr;
							wsParseStr = "";
						}
						else if (ParseChar == '<')
						{
							// If an address was just read without brackets, it is reused as the
							// alias of this bracketed entry; otherwise a new entry is created with
							// the preceding unquoted text as its alias.
							if (AddrParsed && fAddresses.Count != 0)
							{
								Address = fAddresses[fAddresses.Count - 1] as TElMailAddress;
								if (!SBStrUtils.__Global.StringIsEmpty(Address.fAddress))
								{
									Address.fAlias = __Global.ConvertString(Address.fAddress, Charset, IgnoreNativeCharset, ref ParseResult);
									Address.fAddress = SBStrUtils.__Global.EmptyString;
								}
								AddrParsed = false;
							}
							else
							{
								// creating new address
								Address = new TElMailAddress();
								fAddresses.Add(Address);
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
								if (__Global.IsInQuotationMarks(wsParseStr))
									__Global.DeleteQuotationMarks(ref wsParseStr);
								if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
								{
									Address.Alias = __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
								}
							}
							
							wsParseStr = "";
							Context.State = TElParseState.psNameAddr;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							// The last character shows how the bracketed address ended. With '>'
							// it is stripped. With ';' it is stripped, the next character is
							// peeked, and the offset is stepped back unless that character is '>'.
							// With anything else, such as ',' or end of input, ParseResult is set
							// to 1, although the address is still stored.
							if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
								prevChar = wsParseStr[((wsParseStr != null) ? wsParseStr.Length : 0)-1];
							else
								prevChar = (char)0;
							if (prevChar == '>')
							{
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
							}
							else if (prevChar == ';')
							{
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
								lexToken = this.GetLexToken(ref Context, ref Offset);
								if ((lexToken != TElLexToken.ltEos && Offset != 0) && Context.Source[Offset - 1] != '>')
								{
									Context.Offset = Context.Offset - 1;
								}
							}
							else
							{
								ParseResult = 1;
							}
							Address.fAddress = wsParseStr;
							wsParseStr = "";								
						}
						else if (ParseChar == ';')
						{	
							// Text left before a ';' is appended to the current entry's alias, and
							// the next text starts a fresh entry.
							if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
							{								
								if (Address != null)
								{
									if (((Address.Alias != null) ? Address.Alias.Length : 0) > 0)
										Address.Alias = Address.Alias + wsParseStr;
									else
										Address.Alias = wsParseStr;
								}
								wsParseStr = "";
								Address = null;
							}
						}
						else if (ParseChar == '(')
						{
							// The comment text is collected separately. If no entry exists yet,
							// one is created with the preceding text as its alias. Repeated
							// comments on one entry are joined with CRLF, so (c1) (c2) gives "c1",
							// CRLF, "c2".
							Context.State = TElParseState.psComment;
							AttrParsedPart = SBStrUtils.__Global.EmptyString;
							DoParse(ref Context, ref AttrParsedPart, ref ParseResult, Charset, IgnoreNativeCharset);
							if (Address == null)
							{
								Address = new TElMailAddress();
								fAddresses.Add(Address);								
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
								if (((wsParseStr != null) ? wsParseStr.Length : 0) != 0)
								{
									Address.fAlias = __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
									SBUtils.__Global.ReleaseString(ref wsParseStr);
									AddrParsed = true;
								}
							}
							wsParseStr = __Global.ConvertString(AttrParsedPart, Charset, IgnoreNativeCharset, ref ParseResult);
							SBUtils.__Global.ReleaseString(ref AttrParsedPart);
							if (((Address.Comments != null) ? Address.Comments.Length : 0) == 0)
								Address.Comments = wsParseStr;
							else
								Address.Comments = Address.Comments + (char)0xD + (char)0xA + wsParseStr;
							SBUtils.__Global.ReleaseString(ref wsParseStr);
							Offset = Context.Offset;
						}
						else if (__Global.IsTabOrSpace(ParseChar))
						{
							// Whitespace is collapsed and dropped at the start or after '.' or
							// ':', so "a   b" accumulates as "a b".
							if (((wsParseStr != null) ? wsParseStr.Length : 0) != 0 && prevChar != '.' && prevChar != ':' && !__Global.IsTabOrSpace(prevChar))
								wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						else if (ParseChar == ',')
						{
							// A comma ends the current entry, so a following '<' starts a new one
							// instead of reusing the last address.
							AddrParsed = false;
						}
						else
						{
							wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						if (Offset != 0)
							prevChar = Context.Source[Offset - 1];
					}
					// At end of input, leftover text is appended to the current entry's alias. If
					// no entry exists, it becomes a new raw-mode entry whose address is that text,
					// for example an input with no '@', '<' or ':' at all.
					if (lexToken == TElLexToken.ltEos)
					{
						Context.State = TElParseState.psEnd;
						if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
						{
							if (Address != null)
							{
								if (((Address.Alias != null) ? Address.Alias.Length : 0) > 0)
									Address.Alias = Address.Alias + wsParseStr;
								else
									Address.Alias = wsParseStr;
							}
							else								
							{
								Address = new TElMailAddress();
								fAddresses.Add(Address);
								Address.fAddress = wsParseStr;
								Address.FRawMode = true;
							}
							wsParseStr = "";
						}
					}
				}
				break;
				case TElParseState.psComment:
				{
					// Tracks nesting depth, so for "(a(b)c)" the text "a(b)c" is collected; only
					// the parenthesis that brings the depth back to 0 is left out.
					CommentDeep = 1;
					while (true)
					{
						lexToken = GetLexToken(ref Context, ref Offset);
						if ((lexToken == TElLexToken.ltEos) || (Offset == 0))
							break;
						prevChar = Context.Source[Offset-1];
						if (prevChar == ')')
						{
							CommentDeep--;
							if (CommentDeep == 0)
								break;
						}
						else
						if (prevChar == '(')
						{
							CommentDeep++;
						}						
						wsParseStr = wsParseStr + new string(prevChar, 1);
					}
				}
				break;
				case TElParseState.psQuotedString:
				{
					// Reads up to the next quote not preceded by a backslash and appends the
					// closing quote. Runs of whitespace keep only their first character, and
					// prevChar starts at 0 in each call.
					while (true)
					{	
						lexToken = GetLexToken(ref Context, ref Offset);
						if ((lexToken == TElLexToken.ltEos) || (Offset == 0))
							break;
						if (Context.Source[Offset-1]  == '"'  &&  prevChar != '\\')
						{
							wsParseStr = wsParseStr + (char)34;
							break;
						}
						else
						if (__Global.IsTabOrSpace(Context.Source[Offset - 1]))
						{
							if (!__Global.IsTabOrSpace(prevChar))
								wsParseStr = wsParseStr + new string(Context.Source[Offset - 1], 1);
						}
						else
						{
							wsParseStr = wsParseStr + new string(Context.Source[Offset - 1], 1);
						}
						prevChar = Context.Source[Offset - 1];
					}
				}
				break;
				case TElParseState.psEncodedWord:
				{
					// Copies characters until "?=" is seen; the '?' is already in the text, so
					// only the closing '=' is added.
					while (true)
					{
						lexToken = GetLexToken(ref Context, ref Offset);
						if ((lexToken == TElLexToken.ltEos) || (Offset == 0))
							break;
						if (Context.Source[Offset-1]  =='='  &&  prevChar == '?')
						{
							wsParseStr = wsParseStr + '=';
							break;
						}
						else
						{
							prevChar = Context.Source[Offset - 1];
							wsParseStr = wsParseStr + new string(prevChar, 1);
						}						
					}
				}
				break;
				case TElParseState.psGroup:
				{
					// prevChar starts as ':' so the first whitespace is skipped. The group is
					// named from the text before the colon, and the loop ends at ';' or at end of
					// input.
					prevChar = ':';
					Group = new TElMailAddressGroup();
					fGroups.Add(Group);
					Group.Name = __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
					SBUtils.__Global.ReleaseString(ref wsParseStr);
					while (true)
					{
						// The '@' and '<' branches use continue and skip the prevChar update at
						// the bottom, so an address that ended in ';' leaves prevChar as ';' and
						// closes the group here.
						if (prevChar == ';')
							break;
						lexToken = this.GetLexToken(ref Context, ref Offset);
						// A ';' read directly also ends the group and is consumed.
						if ((lexToken == TElLexToken.ltEos || Offset == 0) || prevChar == ';' || Context.Source[Offset - 1] == ';')
							break;
						ParseChar = Context.Source[Offset-1];
						if (ParseChar == ';')
						{
							break;
						}
						else if (ParseChar == '"')
						{
							if (prevChar != '\\')
							{
								Context.State = TElParseState.psQuotedString;
								wsParseStr = wsParseStr + '"';
								DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							}
							else 
								wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);							
						}
						else if (ParseChar == '@')
						{
							wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr) + "@";
							Context.State = TElParseState.psNameAddr;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							prevChar = wsParseStr[((wsParseStr != null) ? wsParseStr.Length : 0)-1];
							AddrParsed = true;
							if (prevChar == ',' || prevChar == ';' || prevChar == '>')
							{
								AddrParsed = false;
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
							}
							// Group members go to the group's own list, not to fAddresses, so
							// GetAddress does not see them; GetAddressFromAll does.
							Address = new TElMailAddress();
							Group.fAddresses.Add(Address);
							Address.Address = wsParseStr;
							wsParseStr = "";
							continue;
						}
						else if (ParseChar == '<')
						{
							if (AddrParsed && Group.fAddresses.Count != 0)
							{
								Address = Group.fAddresses[Group.fAddresses.Count - 1] as TElMailAddress;
								if (!SBStrUtils.__Global.StringIsEmpty(Address.fAddress))
								{
									Address.fAlias = __Global.ConvertString(Address.fAddress, Charset, IgnoreNativeCharset, ref ParseResult);
									Address.fAddress = SBStrUtils.__Global.EmptyString;
								}
								AddrParsed = false;
							}
							else
							{
								Address = new TElMailAddress();
								Group.fAddresses.Add(Address);
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
								if (__Global.IsInQuotationMarks(wsParseStr))
									__Global.DeleteQuotationMarks(ref wsParseStr);
								if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
								{
									Address.Alias =  __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
								}
							}
							wsParseStr = "";
							Context.State = TElParseState.psNameAddr;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							if (((wsParseStr != null) ? wsParseStr.Length : 0) > 0)
								prevChar = wsParseStr[((wsParseStr != null) ? wsParseStr.Length : 0)-1];
							else
								prevChar = (char)0;
							if (prevChar == '>')
							{
							
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
							}
							else
							if (prevChar == ';')
							{
								SBUtils.__Global.SetLength(ref wsParseStr, ((wsParseStr != null) ? wsParseStr.Length : 0) - 1);
								lexToken = this.GetLexToken(ref Context, ref Offset);
								if ((lexToken != TElLexToken.ltEos && Offset != 0) && Context.Source[Offset - 1] != '>')
								{
									Context.Offset = Context.Offset-1;
								}
							}
							else
							{
								ParseResult = 1;
							}
							Address.fAddress = wsParseStr;
							wsParseStr = "";
							continue;
						}
						else if (ParseChar == '(')
						{
							Context.State = TElParseState.psComment;
							AttrParsedPart = "";
							DoParse(ref Context, ref AttrParsedPart, ref ParseResult, Charset, IgnoreNativeCharset);
							if (Address == null)
							{
								Address = new TElMailAddress();
								Group.fAddresses.Add(Address);								
								wsParseStr = SBStrUtils.__Global.WideTrimRight(wsParseStr);
								if (((wsParseStr != null) ? wsParseStr.Length : 0) != 0)
								{
									Address.fAlias = __Global.ConvertString(wsParseStr, Charset, IgnoreNativeCharset, ref ParseResult);
									SBUtils.__Global.ReleaseString(ref wsParseStr);
									AddrParsed = true;
								}
							}
							wsParseStr = __Global.ConvertString(AttrParsedPart, Charset, IgnoreNativeCharset, ref ParseResult);
							SBUtils.__Global.ReleaseString(ref AttrParsedPart);
							if (((Address.Comments != null) ? Address.Comments.Length : 0) == 0)
								Address.Comments = wsParseStr;
							else
								Address.Comments = Address.Comments + (char)0xD + (char)0xA + wsParseStr;
							SBUtils.__Global.ReleaseString(ref wsParseStr);
							Offset = Context.Offset;
						}
						else
						if (__Global.IsTabOrSpace(Context.Source[Offset-1]))
						{
							if (((wsParseStr != null) ? wsParseStr.Length : 0) != 0 &&  prevChar != '.' &&  prevChar != ':'  &&  !__Global.IsTabOrSpace(prevChar))
								wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						else
						if (ParseChar == ',')
						{
							AddrParsed = false;
						}
						else
						{
							wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
						}
						prevChar = Context.Source[Offset - 1];
					}
				}
				break;
				// Reads an address up to a space, ',', ';' or '>'. A plain space is pushed back by
				// decrementing Context.Offset so the caller sees it, while the other terminators
				// are appended for the caller to inspect and strip. Quoted segments are read by
				// psQuotedString, and then the state is restored.
				case TElParseState.psNameAddr:
				{
					while (true)
					{	
						lexToken = GetLexToken(ref Context, ref Offset);
						if ((lexToken == TElLexToken.ltEos) || (Offset == 0))
							break;
	
						if (Context.Source[Offset-1] == ' ')
						{
							Context.Offset = Context.Offset-1;
							break;
						}
						else
						if (Context.Source[Offset - 1] == '"')
						{
							wsParseStr = wsParseStr + (char)34;
							Context.State = TElParseState.psQuotedString;
							DoParse(ref Context, ref wsParseStr, ref ParseResult, Charset, IgnoreNativeCharset);
							Context.State = TElParseState.psNameAddr;
						}
						else
						if (Context.Source[Offset-1] == ',' || Context.Source[Offset-1] == ';' || Context.Source[Offset-1] == '>')
						{
							wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
							break;
						}
						else
						if (__Global.IsTabOrSpace(Context.Source[Offset - 1]))
						{
							if (prevChar == '@' || prevChar == '.')
							{
								ParseResult = 1;
							}
							prevChar = Context.Source[Offset - 1];
						}
						else
						{
							if (__Global.IsTabOrSpace(prevChar))
								ParseResult = 1;
							wsParseStr = wsParseStr + new string(Context.Source[Offset-1], 1);
							prevChar = Context.Source[Offset - 1];
						}						
					}		
				}	
				break;
				// Any other state only sets the error code and leaves Context.State unchanged.
				default:
					ParseResult = 1;
					break;
			}
		}

		/// <summary>
		/// Consumes one character by advancing Context.Offset and reports its position as
		/// SouceOffset plus the old offset. At the end it returns ltEos with position 0, which
		/// callers test together.
		/// </summary>
		protected internal TElLexToken GetLexToken(ref TElParseContext Context, ref int TokenPos)
		{
			TElLexToken result;
			if (Context.Length != Context.Offset)
			{
				TokenPos = Context.SouceOffset + Context.Offset;
				Context.Offset = Context.Offset + 1;
				result = TElLexToken.ltChar;
			}
			else
			{
				TokenPos = 0;
				result = TElLexToken.ltEos;
			}
			return result;
		}

		/// <summary>
		/// List-level form of TElMailAddress.Assemble with its own quoting rule. With heNone, text
		/// that IsEncodingRequired rejects is quoted and written as he8bit; otherwise it is left to
		/// the helper with heNone. With other encodings, text is quoted for he8bit or when no
		/// encoding is required. Encoding is a value parameter, so the switch affects only this
		/// address.
		/// </summary>
		protected internal int AssembleAddress(SBMIMEStream.TWideStringMIMEStream smWideStr, TElMailAddress Address, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding,
			bool AllowLongHeaderLines = false)
		{
			int result, TempRes;
			string can;
			// Returns 1 without writing when IsAddress finds nothing; IsAddress may swap the
			// entry's stored alias and address.
			if (!Address.IsAddress())
			{
				result = 1;
				return result;
			}
			else
			{
				byte[] tb;
				result = 0;
				if (Address.RawMode)
				{
					if ((__Global.GetCharCount(sResult) + ((Address.Address != null) ? Address.Address.Length : 0)) > 81)
					{
						tb = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tb, SBConstants.__Global.CRLFSPACEByteArray);
						SBUtils.__Global.ReleaseString(ref tb);
					}
					// if we should use q-printable encoding and have bit set - do the encoding
					// if we should use 8 bits and encoding is not required - enquote					
					can = Address.Address;
					if (Encoding == TElHeaderEncoding.heNone)
					{
						if (!__Global.IsEncodingRequired(can))
						{
							Encoding = TElHeaderEncoding.he8bit;
							__Global.SetInQuotationMarks(ref can);
						}
					}
					else if ((Encoding == TElHeaderEncoding.he8bit) || !__Global.IsEncodingRequired(can))
						__Global.SetInQuotationMarks(ref can);
					smWideStr.WideData = can;
					SBUtils.__Global.ReleaseString(ref can);

					result = __Global.AssemblePart(smWideStr, ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
					return result;
				}
				else
				{
					if (Address.IsAlias())
					{
						if ((__Global.GetCharCount(sResult) + ((Address.Alias != null) ? Address.Alias.Length : 0)) > 81)
						{
							tb = sResult;
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tb, SBConstants.__Global.CRLFSPACEByteArray);
							SBUtils.__Global.ReleaseString(ref tb);
						}
						// if we should use q-printable encoding and have bit set - do the encoding
						// if we should use 8 bits and encoding is not required - enquote
						can = Address.Alias;
						if (Encoding == TElHeaderEncoding.heNone)
						{
							if (!__Global.IsEncodingRequired(can))
							{
								Encoding = TElHeaderEncoding.he8bit;
								__Global.SetInQuotationMarks(ref can);
							}
						}
						else if ((Encoding == TElHeaderEncoding.he8bit) || !__Global.IsEncodingRequired(can))
							__Global.SetInQuotationMarks(ref can);
						smWideStr.WideData = can;
						SBUtils.__Global.ReleaseString(ref can);

						TempRes = __Global.AssemblePart(smWideStr, ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
						if (result == 0)
							result = TempRes;
					}
					// Either fold before the address or insert a single separating space unless
					// the output already ends in byte 32.
					if ((__Global.GetCharCount(sResult) + ((Address.Address != null) ? Address.Address.Length : 0)) > 81)
					{
						tb = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tb, SBConstants.__Global.CRLFSPACEByteArray);
						SBUtils.__Global.ReleaseString(ref tb);
					}
					else
					{
						if (((sResult != null) ? sResult.Length : 0) > 0 && (sResult[(sResult != null) ? sResult.Length-1 : 0] != 32))
						{
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, (byte)32);
						}
					}
					string partStr;
					if (Address.IsAlias())
						partStr = "<" + Address.Address + ">";
					else
						partStr = Address.Address;
					// The address text is appended as bytes directly, without the converter.
					tb = SBUtils.__Global.BytesOfString(partStr);
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, tb);
				}
			}
			return result;
		}

		/// <summary>
		/// Both lists are always created here; counting, cloning and assembling rely on them being
		/// non-null.
		/// </summary>
		public TElMailAddressList()
		{
			fAddresses = new SBLists.ArrayList();
			fGroups = new SBLists.ArrayList();
		}

		/// <summary>
		/// The status returned by Parse is discarded here.
		/// </summary>
		public TElMailAddressList(string Source) : this()
		{
			Parse(Source);
		}

		/// <summary>
		/// Clear frees every entry and group before the lists themselves are freed.
		/// </summary>
		public override void Destroy()
		{
			object tempObject;
			Clear();
			tempObject = fAddresses;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			fAddresses = (SBLists.ArrayList)tempObject;
			tempObject = fGroups;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			fGroups = (SBLists.ArrayList)tempObject;
			SBUtils.__Global.ReleaseString(ref fFieldName);
			base.Destroy();
		}

		public void Clear()
		{
			int i;
			TElMailAddress Address;
			TElMailAddressGroup Group;
			int _stop;
			object tempObject;
			if (fAddresses != null)
			{
				_stop = fAddresses.Count - 1;
				for (i = 0; i <= _stop; i++)
				{
					// Each slot is cleared before its object is freed, and the list is emptied
					// afterwards.
					Address = fAddresses[i] as TElMailAddress;
					fAddresses[i] = null;
					tempObject = Address;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Address = (TElMailAddress)tempObject;
				}
				fAddresses.Clear();
			}
			if (fGroups != null)
			{
				_stop = fGroups.Count - 1;
				for (i = 0; i <= _stop; i++)
				{
					Group = fGroups[i] as TElMailAddressGroup;
					fGroups[i] = null;
					tempObject = Group;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Group = (TElMailAddressGroup)tempObject;
				}
				fGroups.Clear();
			}			
		}

		/// <summary>
		/// Deep copy: every entry and group is cloned through its own Clone, and slots holding null
		/// or another type are skipped.
		/// </summary>
		public TElMailAddressList Clone()
		{
			TElMailAddressList result;
			int i;
			TElMailAddress Address;
			TElMailAddressGroup Group;

			result = new TElMailAddressList();
			result.FieldName = this.FieldName;

			if(fAddresses.Count > 0)
			{
				int _stop = (fAddresses.Count - 1);

			
				for (i = 0; i <= _stop; i++)
				{
					Address = fAddresses[i] as TElMailAddress;
					if (Address == null) continue;
					else
					{
						Address = Address.Clone();
						result.fAddresses.Add(Address);
					}
				}

			}

			if(fGroups.Count > 0)
			{
			
				int _stop0 = fGroups.Count - 1;
				for (i = 0; i <= _stop0; i++)
				{
					Group = fGroups[i] as TElMailAddressGroup;
					if (Group == null) continue;
					else
					{
						Group = Group.Clone();
						result.fGroups.Add(Group);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Output has the shape "To: A1, A2, G: B1, B2;" plus CRLF, where each item is produced by
		/// AssembleAddress. The incoming sResult is replaced, and a fresh converter is always
		/// created and freed in finally. After each call, a zero status restores the previous one,
		/// so the result is the last nonzero status reported.
		/// </summary>
		public int Assemble(string FieldName, ref byte[] sResult, string Charset, TElHeaderEncoding Encoding, bool AllowLongHeaderLines)
		{
			int Result;
			// assemble each address in List separated with commas and spaces
			int i, j, ByteBufferLength;
			TElConverter Converter;
			SBMIMEStream.TWideStringMIMEStream smTempWideStream;			
			string sTempStr;
			TElMailAddressGroup tempGroup;
			byte[] byteBuf;

			Result = 0;
			sResult = SBUtils.__Global.EmptyAnsiString();
			byteBuf = SBUtils.__Global.AnsiStringOfString(FieldName);
			sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)':');
			SBUtils.__Global.ReleaseString(ref byteBuf);

			ByteBufferLength = 0;
			//field-name:
			//mailbox = addr-spec "<" rountg ":" addr-spec ">"
			smTempWideStream = null;
			Converter = new TElConverter("utf-16", Charset);
			try
			{
				smTempWideStream = new SBMIMEStream.TWideStringMIMEStream(0);
				int _stop = fAddresses.Count-1;
				for(i = 0; i <= _stop; i++)
				{
					byteBuf = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)32);
					SBUtils.__Global.ReleaseString(ref byteBuf);
					ByteBufferLength = Result;
					Result = AssembleAddress(smTempWideStream, fAddresses[i] as TElMailAddress, ref sResult,
					Charset, Converter, Encoding, AllowLongHeaderLines);
					if (Result == 0)
						Result = ByteBufferLength;
					// A comma follows every loose address except the last, unless groups are
					// written after it.
					if (i < fAddresses.Count-1 || fGroups.Count > 0)
					{
						byteBuf = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)',');
						SBUtils.__Global.ReleaseString(ref byteBuf);
					}
				}

				int _stop0 = fGroups.Count - 1;
				for (i = 0; i <= _stop0; i++)
				{
					byteBuf = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)32);
					SBUtils.__Global.ReleaseString(ref byteBuf);
					tempGroup = fGroups[i] as TElMailAddressGroup;
					if (((tempGroup.Name != null) ? tempGroup.Name.Length : 0) > 0)
					{	
						sTempStr = tempGroup.Name;
						// The group name is quoted unless quoted-printable or Base64 is selected
						// and IsEncodingRequired says the name needs encoding. A group with an
						// empty name gets no "Name:" prefix, only its members and the ';'.
						if (!((Encoding == TElHeaderEncoding.heQuotedPrintable) || (Encoding == TElHeaderEncoding.heBase64)) || !__Global.IsEncodingRequired(sTempStr))
							__Global.SetInQuotationMarks(ref sTempStr);
						smTempWideStream.WideData = sTempStr;
						SBUtils.__Global.ReleaseString(ref sTempStr);
						if ((((tempGroup.Name != null) ? tempGroup.Name.Length : 0) + __Global.GetCharCount(sResult)) > 81)
						{
							byteBuf = sResult;
							sResult = 
								SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, SBConstants.__Global.CRLFSPACEByteArray);
							SBUtils.__Global.ReleaseString(ref byteBuf);
						}
						Result = __Global.AssemblePart(smTempWideStream, ref sResult,
							Charset, Converter, Encoding, false);
						if (Result == 0)
							Result = ByteBufferLength;
						byteBuf = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)':');
						SBUtils.__Global.ReleaseString(ref byteBuf);
					}

					int _stop1 = tempGroup.AddressesCount - 1;
					for (j = 0; j <= _stop1; j++)
					{
						byteBuf = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)32);
						SBUtils.__Global.ReleaseString(ref byteBuf);
						ByteBufferLength = Result;
						Result = AssembleAddress(smTempWideStream, tempGroup[j], ref sResult, Charset, 
							Converter, Encoding, AllowLongHeaderLines);
						if (Result == 0)
							Result = ByteBufferLength;
						// Members of a group are separated by commas, and the group is closed with
						// ';'.
						if (j != tempGroup.AddressesCount - 1)
						{
							byteBuf = sResult;
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)',');
							SBUtils.__Global.ReleaseString(ref byteBuf);
						}
					}
					byteBuf = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)';');
					SBUtils.__Global.ReleaseString(ref byteBuf);
					// Puts a comma after every group except the last one.
					if (i < fGroups.Count-1)
					{
						byteBuf = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, (byte)',');
						SBUtils.__Global.ReleaseString(ref byteBuf);
					}
				}
				// The closing CRLF is written only when a field name was given.
				if (((FieldName != null) ? FieldName.Length : 0) > 0)
				{
					byteBuf = sResult;
					sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, SBConstants.__Global.CRLFByteArray);
					SBUtils.__Global.ReleaseString(ref byteBuf);
				}
			}
			finally
			{
				object tempObject;
				tempObject = Converter;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Converter = (TElConverter)tempObject;
				tempObject = smTempWideStream;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				smTempWideStream = (SBMIMEStream.TWideStringMIMEStream)tempObject;
			}
			return Result;
		}
		
		// generates list of recognized addresses 
		public int Parse(string wsSource)
		{
			int Result;
			Result = Parse(wsSource, SBStrUtils.__Global.EmptyString, false);
			return Result;
		}

		/// <summary>
		/// Parsed items are appended to any already in the list; nothing is cleared first. Returns
		/// 0 or the nonzero ParseResult produced during parsing.
		/// </summary>
		public int Parse(string wsSource, string Charset, bool IgnoreNativeCharset)
		{
			TElParseContext Context = default(TElParseContext);
			string AttrParsedPart;
			TElMailAddressGroup tempGroup;
			TElMailAddress tempAddress;
			int i, j;
			int Result = 0;
			__Global.InitParseContext(ref Context, wsSource, 1);
			AttrParsedPart = "";
			// DoParse keeps returning to the main state until it reaches the end of input and sets
			// psEnd.
			while (Context.State != TElParseState.psEnd)
			{
				DoParse(ref Context, ref AttrParsedPart, ref Result, Charset, IgnoreNativeCharset);
			}
			// Fallback used only when parsing reported no error, produced no loose entry and left
			// text in the accumulator containing '@' at a position greater than 0.
			if (((Result == 0) && (fAddresses.Count == 0)) &&  (((AttrParsedPart != null) ? AttrParsedPart.Length : 0) > 0))
			{				
				if (SBStrUtils.__Global.StringIndexOf(AttrParsedPart, '@') > 0)
				{
					tempAddress = new TElMailAddress();
					tempAddress.Address = AttrParsedPart;
					fAddresses.Add(tempAddress);
				}
			}
			// Quotes are removed from group names and group member aliases here; top-level aliases
			// were already unquoted when their '<' was parsed.
			int _stop = fGroups.Count - 1;
			for (i = 0; i <= _stop; i++)
			{
				tempGroup = fGroups[i] as TElMailAddressGroup;
				AttrParsedPart = tempGroup.Name;
				__Global.DeleteQuotationMarks(ref AttrParsedPart);
				tempGroup.Name = AttrParsedPart;
				SBUtils.__Global.ReleaseString(ref AttrParsedPart);
	
				int _stop0 = tempGroup.AddressesCount - 1;
				for (j = 0; j <= _stop0; j++)
				{
					tempAddress = tempGroup[j];
					AttrParsedPart = tempAddress.Alias;
					__Global.DeleteQuotationMarks(ref AttrParsedPart);
					tempAddress.Alias = AttrParsedPart;
					SBUtils.__Global.ReleaseString(ref AttrParsedPart);
				}
			}
			return Result;
		}

		/// <summary>
		/// The new entry is owned by the list and freed by Clear, DeleteAddress or Destroy.
		/// </summary>
		public TElMailAddress AddAddress(string Alias, string Address)
		{
			TElMailAddress result;
			result = new TElMailAddress(Alias, Address);
			this.fAddresses.Add(result);
			return result;
		}

		/// <summary>
		/// Removes the entry and frees it, so any reference the caller still holds must not be
		/// used.
		/// </summary>
		public void DeleteAddress(int Index)
		{
			TElMailAddress Address;
			Address = fAddresses[Index] as TElMailAddress;
			fAddresses.RemoveAt(Index);
			object tempObject;
			tempObject = Address;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			Address = (TElMailAddress)tempObject;
		}

		public TElMailAddress GetAddress(int Index)
		{
			TElMailAddress result;
			if (Index >= 0 && Index < fAddresses.Count)
				result = fAddresses[Index] as TElMailAddress;
			else
				result = null;
			return result;
		}

		public int IndexOfAddress(TElMailAddress Address)
		{
			int result;
			result = fAddresses.IndexOf(Address);
			return result;
		}

		/// <summary>
		/// Without bMakeCopy, the caller's group object becomes owned by the list and is freed with
		/// it.
		/// </summary>
		public TElMailAddressGroup AddGroup(TElMailAddressGroup Group, bool bMakeCopy)
		{
			TElMailAddressGroup result;
			if (bMakeCopy)
				result = Group.Clone();
			else
				result = Group;
			fGroups.Add(result);
			return result;
		}

		public void DeleteGroup(int Index)
		{
			TElMailAddressGroup Group;
			Group = fGroups[Index] as TElMailAddressGroup;
			fGroups.RemoveAt(Index);
			object tempObject;
			tempObject = Group;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			Group = (TElMailAddressGroup)tempObject;
		}

		/// <summary>
		/// Only the first group whose name matches under WideSameText is removed and freed.
		/// </summary>
		public void DeleteGroup(string GroupName)
		{
			int i;
			TElMailAddressGroup tempGroup;
			int _stop = fGroups.Count - 1;
			for (i = 0; i <= _stop; i++)
			{
				tempGroup = fGroups[i] as TElMailAddressGroup;
				if (__Global.WideSameText(tempGroup.Name, GroupName))
				{
					fGroups.RemoveAt(i);
					object tempObject;
					tempObject = tempGroup;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					tempGroup = (TElMailAddressGroup)tempObject;
					break;
				}
			}
		}

		/// <summary>
		/// An out-of-range index gives null rather than an exception; GetGroupName gives ""
		/// instead.
		/// </summary>
		public TElMailAddressGroup GetGroup(int Index)
		{
			TElMailAddressGroup result;
			if (Index >= 0 && Index < fGroups.Count)
			{
				result = fGroups[Index] as TElMailAddressGroup;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string GetGroupName(int Index)
		{
			string result;
			if (Index >= 0 && Index < fGroups.Count)
			{
				result = (fGroups[Index] as TElMailAddressGroup).Name;
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Flat indexing over loose entries first, then groups in order. With 2 loose entries and
		/// groups of 3 and 1, index 4 maps to group 0, member 2, and index 5 maps to group 1,
		/// member 0. Negative or too-large indexes give null.
		/// </summary>
		public TElMailAddress GetAddressFromAll(int Index)
		{
			int i, FromIndex;
			TElMailAddressGroup Group;
			TElMailAddress result;

			result = null;
			if (Index < 0)
				return result;
			if (Index < fAddresses.Count)
			{
				result = fAddresses[Index] as TElMailAddress;
			}
			else
			if (Index < this.TotalCount)
			{
				FromIndex = fAddresses.Count;
				int _stop = fGroups.Count - 1;
				for (i = 0; i <= _stop; i++)
				{
					Group = fGroups[i] as TElMailAddressGroup;
					if (Group.AddressesCount > Index - FromIndex)
					{
						result = Group[Index-FromIndex];
						break;
					}
					FromIndex = FromIndex + Group.AddressesCount;
				}
			}
			return result;
		}
		
		public int Count
		{ 
			get { return GetCount(); }
		}
		
		public string FieldName
		{
			get { return fFieldName;	}
			set { fFieldName = value; }
		}

		public int GroupsCount
		{ 
			get { return GetGroupsCount(); }
		}
		
		public int TotalCount
		{ 
			get { return GetTotalCount(); }
		}
	
	}

}
