/*
 * Represents one MIME header field: parsing turns raw header bytes into a name, a value, comments
 * and a list of name/value parameters, and Assemble writes them back out as encoded bytes. Parse
 * first joins folded lines with Unfold, then calls the DoParse state machine over the joined
 * string until the state reaches psEnd, and finally tidies the results with TrimFields.
 * GetLexToken is the only reader of the text; it advances the shared TElParseContext that every
 * DoParse state and SetBodyPosition work on. The raw text after the colon is kept in fBody, and
 * every mutator outside parsing clears it so Assemble rebuilds the field instead of reusing stale
 * text.
 */
using System;

using SBLists;
using SBMIMEStream;
using SBUtils;

namespace SBMIME
{
		/// <summary>
		/// Parameters are TElFieldParam values, which are copied out of the ArrayList and must be
		/// written back after each change, as the methods below do.
		/// </summary>
		public class TElMessageHeaderField : SBBaseClasses.TSBDisposableBase
		{
			/// <summary>
			/// When false, Assemble starts each parameter on a new line with CRLF plus TAB; when
			/// true it uses a single space. Also passed to every AssemblePart call.
			/// </summary>
			protected internal bool fAllowLongHeaderLines;
			/// <summary>
			/// Raw text after the colon, captured by SetBodyPosition while parsing. Assemble emits
			/// it verbatim only for address-list fields when it is not empty; any mutator called
			/// outside parsing empties it.
			/// </summary>
			protected internal string fBody;
			protected internal string fComments;
			protected internal bool FEncodedWords;
			/// <summary>
			/// When true, Assemble wraps each encoded parameter value with SetInQuotationMarks.
			/// </summary>
			protected internal bool FQuotedParams;
			protected internal string fName;
			/// <summary>
			/// Items are copies of TElFieldParam, so changing a Name or Value takes a read, a
			/// change and a store back into the same index.
			/// </summary>
			protected internal ArrayList fParams; // of SBMIME.TElFieldParam
			/// <summary>
			/// True only inside Parse, so the setters used during parsing do not discard the body
			/// that SetBodyPosition is capturing.
			/// </summary>
			protected internal bool fParsing;
			protected internal string fValue;

			protected internal int GetParamsCount()
			{	
				int result = fParams.Count;
				return result;
			}

			/// <summary>
			/// Emptying fBody here, and in the other setters below, makes Assemble regenerate the
			/// field from name, value, comments and params.
			/// </summary>
			protected internal void SetComments(string AValue)
			{
				if (!fParsing)
				{
					fBody = "";
				}
				fComments = AValue;
			}

			protected internal void SetName(string AValue)
			{
				if (!fParsing)
				{
					fBody = "";
				}
				fName = AValue;
			}

			protected internal void SetValue(string AValue)
			{
				if (!fParsing)
				{
					fBody = "";
				}
				fValue = AValue;
			}

			/// <summary>
			/// Runs one state of the parser and returns, usually after switching Context.State;
			/// Parse keeps calling it until psEnd. psQuotedString is also entered by recursion from
			/// the value states, which read its result from Context.tmpStr. LastChar and Buffer are
			/// local, so they restart empty on every call.
			/// </summary>
			protected internal void DoParse(ref TElParseContext Context, string Charset, bool IgnoreNativeCharset, ref int ParseResult)
			{
			    TElLexToken LexToken = TElLexToken.ltEos;
			    int TokenPos = 0;
			    TElFieldParam Param = new TElFieldParam();
			    Boolean IsParam = false;
			    string Buffer = "";
			    string tmp = "";
			    char LastChar = '\0';
			    switch(Context.State)
			    {
			        case TElParseState.psMain:
			            {
			                // psMain: each character before the first colon is appended to fName.
			                LexToken = GetLexToken(ref Context, ref TokenPos);
			                while (LexToken != TElLexToken.ltEos)
			                {
			                    // A colon at absolute position 0 is not taken as the separator,
			                    // because TokenPos 0 also means end of input.
			                    if((TokenPos > 0) & (Context.Source[TokenPos] == ':'))
			                    {
			                        // Offset has already moved past the colon, so the body start
			                        // recorded here is the character right after it.
			                        SetBodyPosition(ref Context, true, Context.SouceOffset + Context.Offset);
			                        Context.State = TElParseState.psFieldValue;
			                        return;
			                    }
			                    else
			                    {
			                        fName += new String(Context.Source[TokenPos], 1);
			                    }
			                    LexToken = GetLexToken(ref Context, ref TokenPos);
			                }
			                // Input that ends without any colon yields an empty name and ends
			                // parsing; this path returns before the body capture at the end of the
			                // method.
			                if(LexToken == TElLexToken.ltEos)
			                {
			                    fName = "";
			                    Context.State = TElParseState.psEnd;
			                }
			                return;
			            }
			        case TElParseState.psFieldValue:
			            {
			                // psFieldValue: characters go to fValue until a ';' switches to
			                // parameter mode, after which they collect in Buffer as a pending
			                // parameter name.
			                IsParam = false;
			                while (true)
			                {
			                    LexToken = GetLexToken(ref Context, ref TokenPos);
			                    if (LexToken == TElLexToken.ltEos || TokenPos == 0)
			                        break;

			                    char tokenChar = Context.Source[TokenPos];
			                    switch(tokenChar)
			                    {
			                        // The ';' itself is appended afterwards, so Buffer always
			                        // begins with ';'. A second ';' with no '=' in between flushes
			                        // the pending text into fValue, so a segment such as ";
			                        // flowed" stays part of the value. Unstructured fields never
			                        // enter parameter mode.
			                        case ';': //parse new param
			                            {
			                                if (IsParam)
			                                {
			                                    fValue += Buffer;
			                                    Buffer = "";
			                                }
			                                else    // Unstructured-field as described in RFC 2822 acting like a parameter
			                                    IsParam = !__Global.IsUnstructuredField(fName);
			                                break;
			                            }
			                        case '=':
			                            {
			                                // For Buffer "; charset" the leading ';' and spaces
			                                // are removed, giving the name "charset". The new
			                                // parameter gets an empty value, and the next DoParse
			                                // call in psParamValue fills it. An '=' outside
			                                // parameter mode is an ordinary value character.
			                                if (IsParam)
			                                {
			                                    Context.State = TElParseState.psParamValue;
			                                    if (SBStrUtils.__Global.StringStartsWith(Buffer, ";"))
			                                        Buffer = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Buffer, 1));
			                                    Param.Name = Buffer;
				    	                        SBUtils.__Global.ReleaseString(ref Buffer);
			                                    Param.Value = "";
			                                    fParams.Add(Param);
			                                    return;
			                                }
			                                break;
			                            }
			                        default:
			                            {
			                                switch(tokenChar)
			                                {
			                                    case '\t':
			                                    case ' ':
			                                        {
			                                            // LastChar is still zero only before the first kept
			                                            // character, so whitespace right after the colon is
			                                            // dropped.
			                                            if (LastChar == '\0')
			                                                continue; // Ignore WSP after colon
			                                            // In address-list fields whitespace after
			                                            // whitespace, '@' or '.' is dropped. With the rule
			                                            // for '.' and '@' below, "john . doe @ host" becomes
			                                            // "john.doe@host".
			                                            if (__Global.IsAddressListField(fName, false) && (SBStrUtils.__Global.StringIndexOf("\0\t @.", LastChar) >= 0))
			                                                continue; // Ignore whitespace
			                                            break;
			                                        }
			                                    case '.':
			                                    case '@':
			                                        {
			                                            // A '.' or '@' that follows a kept space removes
			                                            // that space from whichever text is collecting,
			                                            // Buffer in parameter mode or fValue otherwise.
			                                            if (LastChar == '\t' || LastChar == ' ')
			                                            {
			                                                if (IsParam)
			                                                {
			                                                    SBUtils.__Global.SetLength(ref Buffer, ((Buffer == null) ? 0 : Buffer.Length) - 1);
			                                                }
			                                                else
			                                                {
			                                                    SBUtils.__Global.SetLength(ref fValue, ((fValue == null) ? 0 : fValue.Length) - 1);
			                                                }
			                                            }
			                                            break;
			                                        }
			                                    default:
			                                        {
			                                            // An unescaped quote in a non-address field is
			                                            // handed to psQuotedString. The quoted text comes
			                                            // back with its quotes in Context.tmpStr and is
			                                            // added to fValue even in parameter mode. In
			                                            // address-list fields quotes are ordinary
			                                            // characters.
			                                            if (((Context.Source[TokenPos] == '"') && (LastChar != '\\')) && !__Global.IsAddressListField(fName, false))
			                                            {
			                                                Context.State = TElParseState.psQuotedString;
			                                                DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
			                                                Context.State = TElParseState.psFieldValue;
			                                                fValue += Context.tmpStr;
			                                                Context.tmpStr = "";
			                                                LastChar = '"';
			                                                continue;
			                                            }
			                                            break;
			                                        }
			                                }
			                                break;
			                            }
			                    }
			                    // CRLF tokens contribute nothing in parameter mode. Any other
			                    // token becomes LastChar and is appended to Buffer or to fValue.
			                    if ((LexToken == TElLexToken.ltCRLF) && IsParam)
			                    {
			                        // nothing
			                    }
			                    else
			                    {
			                        LastChar = Context.Source[TokenPos];
			                        if (IsParam)
			                        {
			                            Buffer += new String(LastChar, 1);
			                        }
			                        else
			                        {
			                            fValue += new String(LastChar, 1);
			                        }
			                    }
			                }
			                // At end of input a pending segment without '=' is kept in the value
			                // unless it is just ";". For example, " text/plain; flowed" yields the
			                // value "text/plain; flowed", while "text/plain;" drops the ';'.
			                if (((LexToken == TElLexToken.ltEos) & IsParam) && (!SBStrUtils.__Global.StringIsEmpty(Buffer)) &&
			                    (Buffer != ";"))
			                {
			                    fValue += Buffer;
			                }
			                break;
			            }
			        // psQuotedString: the caller has already consumed the opening quote, so tmp
			        // starts with one. Text is collected up to the first quote whose preceding
			        // collected character is not a backslash; escaped quotes and their backslashes
			        // stay in the text. If input ends first, nothing is stored in tmpStr.
			        case TElParseState.psQuotedString:
			            {
			                tmp = "\"";
			                while(true)
			                {
			                    LexToken = GetLexToken(ref Context, ref TokenPos);
			                    if (LexToken == TElLexToken.ltEos || TokenPos == 0)
			                        break;
			                    if (Context.Source[TokenPos] != '"')
			            	        tmp += new String(Context.Source[TokenPos], 1);
			                    else
			                    {
			                        if (tmp[tmp.Length - 1] != '\\')
			                        {
			                            tmp += "\"";
			                            Context.tmpStr = tmp;
			                            SBUtils.__Global.ReleaseString(ref tmp);
			                            return;
			                        }
			                        tmp += "\"";
			                    }
			                }
			                break;
			            }
			        case TElParseState.psParamValue:
			            {
			                // psParamValue works on a copy of the last parameter, the one just
			                // added at '='; the copy is stored back before leaving this state.
			                Boolean hasParams = fParams.Count > 0;
			                if (hasParams)
			                    Param = (TElFieldParam) fParams[fParams.Count - 1];
			                if (hasParams)
			                {
			                    IsParam = false;
			                    while(true)
			                    {
			                        LexToken = GetLexToken(ref Context, ref TokenPos);
			                        if(LexToken == TElLexToken.ltEos || TokenPos == 0)
			                            break;
			                        char tokenChar = Context.Source[TokenPos];
			                        switch(tokenChar)
			                        {
			                            case ';': //parse new param
			                                {
			                                    // As in psFieldValue, a ';' starts a pending name in
			                                    // Buffer, and a second ';' with no '=' folds that
			                                    // pending text into the current value.
			                                    if (IsParam)
			                                    {
			                                        Param.Value = Param.Value + Buffer;
			                                        Buffer = "";
			                                    }
			                                    IsParam = true;
			                                    break;
			                                }
			                            case '=':
			                                {
			                                    if (IsParam)
			                                    {
			                                        // The finished value is stored first, because Param
			                                        // is then reused as the new parameter. State stays
			                                        // psParamValue, so the next call fills the parameter
			                                        // added here.
			                                        fParams[fParams.Count - 1] = Param;
			                                        Context.State = TElParseState.psParamValue;
			                                        if (SBStrUtils.__Global.StringStartsWith(Buffer, ";"))
			                                            Buffer = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Buffer, 1));
			                                        Param.Name = Buffer;
			                                        SBUtils.__Global.ReleaseString(ref Buffer);
			                				        Param.Value = "";
			                                        fParams.Add(Param);
			                                        return;
			                                    }
			                                    break;
			                            }
			                            default:
			                                {
			                                    switch(tokenChar)
			                                    {
			                                        case '(': //start comment
			                                            {
			                                                Context.State = TElParseState.psComment;
			                                                DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
			                                                Context.State = TElParseState.psFieldValue;
			                                                continue;
			                                            }
			                                        case '\t':
			                                        case ' ':
			                                            {
			                                                // Unlike psFieldValue, whitespace after whitespace,
			                                                // '@', '.' or at the start of the value is dropped
			                                                // for every field, so "charset= utf-8" gives
			                                                // "utf-8".
			                                                if (SBStrUtils.__Global.StringIndexOf("\0\t @.", LastChar) >= 0)
			                                                    continue;
			                                                break;
			                                            }
			                                        case '.':
			                                        case '@':
			                                            {
			                                                if (LastChar == '\t' || LastChar == ' ')
			                                                {
			                                                    if (IsParam)
			                                                    {
			                                                        SBUtils.__Global.SetLength(ref Buffer, ((Buffer == null) ? 0 : Buffer.Length) - 1);
			                                                    }
			                                                    else
			                                                    {
			                                                        SBUtils.__Global.SetLength(ref Param.Value, ((Param.Value == null) ? 0 : Param.Value.Length) - 1);
			                                                    }
			                                                }
			                                                break;
			                                            }
			                                        default:
			                                            {
			                                                //quoted string.. building
			                                                if ((Context.Source[TokenPos] == '"') && (LastChar != '\\'))
			                                                {
			                                                    Context.State = TElParseState.psQuotedString;
			                                                    DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);
			                                                    Context.State = TElParseState.psFieldValue;
			                                                    if (IsParam)
			                                                        Buffer += Context.tmpStr;
			                                                    else
			                                                        Param.Value = Param.Value + Context.tmpStr;
			                                                    Context.tmpStr = "";
			                                                    LastChar = '"';
			                                                    continue;
			                                                }
			                                                break;
			                                            }
			                                    }
			                                    break;
			                                }
			                        }
			                        //save last symbol
			                        if ((LexToken == TElLexToken.ltCRLF) && IsParam)
			                        {
			                            //nothing
			                        }
			                        else
			                        {
			                            LastChar = Context.Source[TokenPos];
			                            if (IsParam)
			                                Buffer += new string(LastChar, 1);
			                            else
			                                Param.Value = Param.Value + new string(LastChar, 1);
			                        }
			                    }
			                    // A trailing name with no '=' becomes a parameter with an empty
			                    // value. For example, "text/x; a=1; flag" yields a = "1" and flag
			                    // = "". An empty name after trimming adds nothing.
			                    if (LexToken == TElLexToken.ltEos)
			                    {
			                        if (IsParam)
			                        {
			                            if (SBStrUtils.__Global.StringStartsWith(Buffer, ";"))
			                            {
			                                fParams[fParams.Count - 1] = Param;
			                                Buffer = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Buffer, 1));
									        if (Buffer.Length != 0)
									        {
									        	Param.Name = Buffer;
			    	                            SBUtils.__Global.ReleaseString(ref Buffer);
										        Param.Value = "";
									        	fParams.Add(Param);
									        } 
			                            }
			                            else
			                                Param.Value = Param.Value + Buffer;
			                        }
			                    }
			                    // Commits whatever Param holds into the last slot: the value just
			                    // collected, or the flag parameter added above.
			                    fParams[fParams.Count - 1] = Param;
			                }
			                break;
			            }
			        case TElParseState.psEnd:
			            {
                            return;
			            }
			    }
			    // Reached when a state ran out of input: parsing ends and fBody is captured from
			    // the recorded start up to the end of the text.
			    if(LexToken == TElLexToken.ltEos)
			    {
			        Context.State = TElParseState.psEnd;
			        SetBodyPosition(ref Context, false, Context.SouceOffset + Context.Offset);
			    }
			}

			/// <summary>
			/// Lets GetLexToken work on a local copy of the context and hand it to IsCRLFAtPosition
			/// by reference.
			/// </summary>
			private struct ContextHolder
			{
				public TElParseContext Context;
			}

			/// <summary>
			/// Returns the next token and its absolute index (SouceOffset plus Offset) in TokenPos.
			/// Offset advances by 1 for a character and by 2 for a CR LF pair. At end of input
			/// TokenPos is 0; a real token at absolute index 0 also reports 0, and the value states
			/// stop on it.
			/// </summary>
			protected internal TElLexToken GetLexToken(ref TElParseContext Context, ref int TokenPos)
			{
				ContextHolder holder = default(ContextHolder);
				holder.Context = Context;
				try
				{
					if (holder.Context.SouceOffset + holder.Context.Offset > (holder.Context.Length - 1))
					{
						TokenPos = 0;
						return TElLexToken.ltEos;
					}
					else if (holder.Context.Source[holder.Context.SouceOffset + holder.Context.Offset] == '\r')
					{
						// A CR not followed by LF, or any CR while in psUnstructuredField, is
						// returned as a plain character.
						if (!IsCRLFAtPosition(ref holder) || (holder.Context.State == TElParseState.psUnstructuredField))
						{
							TokenPos = holder.Context.SouceOffset + holder.Context.Offset;
							holder.Context.Offset += 1;
							return TElLexToken.ltChar;
						}
						else
						{
							TokenPos = holder.Context.SouceOffset + holder.Context.Offset;
							holder.Context.Offset += 2;
							return TElLexToken.ltCRLF;
						}
					}
					else
					{
						TokenPos = holder.Context.SouceOffset + holder.Context.Offset;
						holder.Context.Offset += 1;
						return TElLexToken.ltChar;
					}
				}
				finally { Context = holder.Context; }
			}

			/// <summary>
			/// Runs after the state machine. Name, value and comments are trimmed for every field;
			/// unstructured fields stop there, so their quote characters survive. Other fields also
			/// pass the value and each trimmed parameter name and value through
			/// DeleteQuotationMarks.
			/// </summary>
			protected internal void TrimFields()
			{
				fName = SBStrUtils.__Global.StringTrim(fName);
				fValue = SBStrUtils.__Global.StringTrim(fValue);
				fComments = SBStrUtils.__Global.StringTrim(fComments);
				if (__Global.IsUnstructuredField(fName))
				{
					return;
				}
				__Global.DeleteQuotationMarks(ref fValue);
				int i;
				TElFieldParam Param = new TElFieldParam();
				int stop = 0;
				i = fParams.Count - 1;
				if (i >= stop)
				{
					stop -= 1;
					do
					{
						Param = (TElFieldParam)fParams[i];
						Param.Name = SBStrUtils.__Global.StringTrim(Param.Name);
						Param.Value = SBStrUtils.__Global.StringTrim(Param.Value);
						__Global.DeleteQuotationMarks(ref Param.Value);
						// Store back the changed copy; see fParams.
						fParams[i] = Param;
						i += -1;
					} while (!(i == stop));
				}
			}

			/// <summary>
			/// Joins one header line and its folded continuation lines from Offset into a single
			/// byte string, and moves Offset past each CRLF it consumes. It stops at the first line
			/// that does not begin with a space or tab, leaving Offset at that line. Only
			/// CRLF-terminated lines are taken. A null source or an out-of-range Offset gives an
			/// empty result with Offset unchanged.
			/// </summary>
			protected internal byte[] Unfold(byte[] ASource, ref int Offset)
			{
				int i, start, len;
				byte[] Buffer2 = null;
				byte[] Result = SBUtils.__Global.EmptyAnsiString();
				if ((ASource == null) || ((Offset < 0) || (Offset > Math.Max(ASource.Length - 1, -1))))
				{
					return Result;
				}
				int LenData = Math.Max(ASource.Length - 1, -1);
				for (; ;)
				{
					// A result that is not positive ends the join and returns what has been
					// collected so far.
					i = SBStrUtils.__Global.PosExSafe((byte[])SBConstants.__Global.CRLFByteArray, ASource, Offset, -1);
					if (i <= 0)
					{
						return Result;
					}
					// For the first line, trailing spaces and tabs before the CRLF are cut. For
					// "Subject: Hi \r\n there\r\nX: y", the CRLF is at 12, the copy runs from 0 to
					// 10 ("Subject: Hi"), and Offset becomes 14.
					if (Result.Length == 0)
					{
						start = i - 1;
						while ((start > Offset - 1) && ((ASource[start] == 9) || (ASource[start] == 32)))
						{
							start--;
						}
						Result = SBStrUtils.__Global.SBCopy(ASource, Offset, start - Offset + 1);
					}
					else
					{
						// A continuation must start with a space or tab. Its leading whitespace is
						// replaced by one space. In the example, " there" adds " there", the
						// result is "Subject: Hi there", and Offset becomes 22; the next pass sees
						// 'X' and returns with Offset pointing at "X: y".
						start = Offset;
						if ((ASource[start] != 9) && (ASource[start] != 32))
						{
							return Result;
						}
						bool done;
						do
						{
							start++;
							done = (start == LenData) || ((ASource[start] != 9) && (ASource[start] != 32));
						} while (!(done));

						Buffer2 = Result;
						Result = SBStrUtils.__Global.SBConcatAnsiStrings(Buffer2, (byte)32);
						SBUtils.__Global.ReleaseString(ref Buffer2);

					
						byte[] Buffer1 = SBStrUtils.__Global.SBCopy(ASource,start, i - start);
						Buffer2 = Result;
						Result = SBStrUtils.__Global.SBConcatAnsiStrings(Buffer2, Buffer1);
						SBUtils.__Global.ReleaseString(ref Buffer2);
						SBUtils.__Global.ReleaseString(ref Buffer1);
					}
					Offset = i + 2;
				}
			}

			/// <summary>
			/// Converts the value and then each parameter value with ConvertString, using the given
			/// charset; the reference counter it fills is ignored.
			/// </summary>
			protected internal void ConvertNonAsciiValues(string Charset, Boolean IgnoreEmbeddedCharset)
			{
				int i;
				string convertedString;
				int unused = 0;
				fValue = __Global.ConvertString(fValue, Charset, IgnoreEmbeddedCharset, ref unused);
				int stop = ParamsCount - 1;
				i = 0;
				if (i <= stop)
				{
					stop += 1;
					do
					{
						convertedString = __Global.ConvertString(GetParamValue(i), Charset, IgnoreEmbeddedCharset, ref unused);
						SetParamValue(i, convertedString);
						SBUtils.__Global.ReleaseString(ref convertedString);
						i++;
					} while (!(i == stop));
				}
			}

			/// <summary>
			/// Decodes parameters in the RFC 2231 style and converts the value and plain parameters
			/// with DefaultCharset. Extended or split parameters are removed and rebuilt as one
			/// parameter named without '*', appended at the end of the list. Because removal shifts
			/// later items into slot i, i advances only when nothing at i was removed.
			/// </summary>
			protected internal void CombineParameters(string DefaultCharset, Boolean IgnoreEmbeddedCharset)
			{
				int i, ps, cnt, j;
				TElFieldParam tmpParam;
				string Name, Val, Tmp_param;
				Boolean IsFound, IsRemoved;

				string DefaultLangCode = SBStrUtils.__Global.EmptyString;
				string[] Arr = { };
				int unused = 0;
				fValue = __Global.ConvertString(fValue, DefaultCharset, IgnoreEmbeddedCharset, ref unused);

				i = 0;

				for (; ;)
				{
					if (i >= fParams.Count)
						break;

					tmpParam = (TElFieldParam)fParams[i];
					Name = tmpParam.Name;

					Val = SBStrUtils.__Global.EmptyString;
					IsRemoved = false;
					ps = SBStrUtils.__Global.StringIndexOf(Name, '*');

					// A name without '*' is treated as plain: its value is only passed through
					// ConvertString.
					if (ps < 0)
					{		// Plain ASCII param. No transformations required.
						Val = __Global.ConvertString(tmpParam.Value, DefaultCharset, IgnoreEmbeddedCharset, ref unused);
						SetParamValue(i, Val);
						SBUtils.__Global.ReleaseString(ref Val);
						++i;
					}
					else
					{
						// A name ending in '*' carries an extended value. If splitting on the
						// apostrophe gives one part, that part is URL-decoded. With three parts,
						// the first goes to DefaultLangCode and the third is decoded. Any other
						// part count leaves the parameter untouched.
						if (ps == Name.Length - 1)
						{		// Last symbol. This indicates that the charset spec.is provided
							Name = SBStrUtils.__Global.StringRemove(Name, Name.Length - 1);
							Arr = SBStrUtils.__Global.StringSplit(tmpParam.Value, '\'');

							if (Arr.Length == 1)
							{
								DefaultLangCode = SBStrUtils.__Global.EmptyString;
								Val = SBEncoding.__Global.URLDecode(Arr[0], false);
							}
							else if (Arr.Length == 3)
							{
								DefaultLangCode = Arr[0];
								Val = SBEncoding.__Global.URLDecode(Arr[2], "-none", false);
							}
							else
							{
								++i;
								continue;
							}

							fParams.RemoveAt(i);
							IsRemoved = true;
							tmpParam.Dispose();
						}
						else
						{

							// A '*' inside the name marks numbered sections. Name keeps the text
							// before the first '*', and ps counts the sections "Name*0", "Name*1"
							// and so on, each with or without a trailing '*'.
							Name = SBStrUtils.__Global.StringSubstring(Name, 0, ps - 0);
				            ps = 0;

			                for(;;)
			                {
			                    Tmp_param = Name + "*" + SBStrUtils.__Global.IntToStr(ps);
			                    string TWC_param = Tmp_param + "*";

			                    IsFound = false;

				                int stop = fParams.Count - 1;
				                j = i;
				                // Searches from slot i onward, ignoring case. The first match for
				                // the current section number is consumed and the search moves to
				                // the next number; the first missing number ends the whole loop.
				                if (j <= stop)
				                {
					                stop += 1;
					                do
					                {
						                tmpParam = (TElFieldParam)fParams[j];
					                    if (SBStrUtils.__Global.StringEquals(tmpParam.Name, Tmp_param, true) || SBStrUtils.__Global.StringEquals(tmpParam.Name, TWC_param, true))
					                    {
					                        Arr = SBStrUtils.__Global.StringSplit(tmpParam.Name, '*', false);

					                        cnt = Arr.Length;
					                        // Splitting "title*0*" on '*' gives three parts, with
					                        // "0" as the section number, which must equal ps;
					                        // plain "title*1" gives two parts.
					                        if ((cnt >= 2) && (cnt <= 3) && SBStrUtils.__Global.TryStrToInt(Arr[1], out cnt) && (cnt == ps))
					                        {
					                            if (Arr.Length == 3)
					                            {
					                                // Section 0 of an extended value may start with a
					                                // charset'language' prefix, handled as in the
					                                // single-parameter case above; later extended
					                                // sections are just URL-decoded. Plain sections have
					                                // their quotes removed and are appended as they are.
					                                if (ps == 0)
					                                {
					                                    Arr = SBStrUtils.__Global.StringSplit(tmpParam.Value, '\'', false);

					                                    if (Arr.Length == 1)
					                                    {
					                                        DefaultLangCode = SBStrUtils.__Global.EmptyString;
					                                        Val = Val + SBEncoding.__Global.URLDecode(Arr[0], "-none", false);
					                                    }
					                                    else if (Arr.Length == 3)
					                                    {
					                                        DefaultLangCode = Arr[0];
					                                        Val = Val + SBEncoding.__Global.URLDecode(Arr[2], "-none", false);
					                                    }

					                                }
					                                else
					                                {
					                                    Val = Val + SBEncoding.__Global.URLDecode(tmpParam.Value, "-none", false);
					                                }
					                            }
					                            else
					                            {
					                                Tmp_param = tmpParam.Value;
					                                __Global.DeleteQuotationMarks(ref Tmp_param);
					                                Val = Val + Tmp_param;
					                            }

					                            fParams.RemoveAt(j);
					                            if (j == i)
					                                IsRemoved = true;
					                            tmpParam.Dispose();

					                            IsFound = true;
					                            break;
					                        }
					                    }

					                    ++j;
					                } while (!(j == stop));
				                }

						        if(!IsFound)
			                        break;
						        ++ps;
					        }
					    }


			            // For example, title*0*=us-ascii'en'This%20is followed by title*1 gives
			            // Val "This is" plus the second section, with DefaultLangCode "us-ascii".
			            // If nothing decoded to text, no rebuilt parameter is added, although the
			            // originals may have been removed.
			            if(!SBStrUtils.__Global.StringIsEmpty(Val))
			            {
			                tmpParam.Name = Name;

			                // With no embedded charset, or when it is to be ignored,
			                // DefaultCharset is used, or "iso-8859-1" if that is empty.
			                if(IgnoreEmbeddedCharset || SBStrUtils.__Global.StringIsEmpty(DefaultLangCode))
			                {
			                    if(SBStrUtils.__Global.StringIsEmpty(DefaultCharset))
			                    {
			                        DefaultLangCode = "iso-8859-1";
			                    }
			                    else
			                    {
			                        DefaultLangCode = DefaultCharset;
			                    }
			                }

							unused = 0;
							tmpParam.Value = __Global.ConvertString(Val, DefaultLangCode, ref unused);

			                fParams.Add(tmpParam);
			            }
			            if (!IsRemoved)
			                i++;
			        }
			    }
			}

			/// <summary>
			/// Serializes the field into sResult as "Name: " plus content plus CRLF. The returned
			/// code comes from AssemblePart. When a later part (comments or a parameter) returns 0,
			/// the code from the value part is reported instead.
			/// </summary>
			protected internal int Assemble(ref byte[] sResult, string Charset, TElHeaderEncoding Encoding)
			{
				int result;
				// Address-list fields that still hold their parsed body are written verbatim and
				// report 0, without re-encoding.
				if ((__Global.IsAddressListField(this.fName, false))&& !SBStrUtils.__Global.StringIsEmpty(this.fBody))
				{
				    sResult = SBUtils.__Global.AnsiStringOfString(this.fName + ": ");
				    byte[] bodyBuf = SBUtils.__Global.AnsiStringOfString(fBody);
				    byte[] lineBuf = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, bodyBuf);
				    sResult = SBStrUtils.__Global.SBConcatAnsiStrings(lineBuf, (byte[])SBConstants.__Global.CRLFByteArray);
				    SBUtils.__Global.ReleaseString(ref bodyBuf);
				    SBUtils.__Global.ReleaseString(ref lineBuf);
		    		return 0;
				}
		
				sResult = SBUtils.__Global.AnsiStringOfString(fName + ": ");
		    
				TElConverter conv = null;
			    TWideStringMIMEStream strm = new TWideStringMIMEStream(0L);
			    try
				{
			        // One converter from UTF-16 to the target charset and one stream are reused
			        // for the value, the comments and every parameter, and both are freed in
			        // finally.
			        conv = new TElConverter("utf-16", Charset);
					strm.WideData = fValue;
				    result = __Global.AssemblePart(strm, ref sResult, Charset, conv, Encoding, fAllowLongHeaderLines);
				    int tmp_result = result;
			        // Comments are written after a space and wrapped in parentheses before
			        // encoding.
			        if ((fComments != null) && (fComments.Length > 0))
					{
						byte[] commentsPrev = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(commentsPrev, (byte)32);
						SBUtils.__Global.ReleaseString(ref commentsPrev);
						string sBuf2 = "(" + fComments + ")";
						strm.WideData = sBuf2;
						result = __Global.AssemblePart(strm, ref sResult, Charset, conv, Encoding, fAllowLongHeaderLines);
						SBUtils.__Global.ReleaseString(ref sBuf2);
						if (result == 0)
							result = tmp_result;
					}
					// Params
			        if (fParams.Count != 0)
					{
						byte[] paramsPrev = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(paramsPrev, (byte)0x3b);
						SBUtils.__Global.ReleaseString(ref paramsPrev);
			            int stop = fParams.Count - 1;
						int i;
						i = 0;
						if (i <= stop)
						{
							stop += 1;
							do
							{
								TElFieldParam Param = (TElFieldParam)fParams[i];
								byte[] prevBuf = sResult;
								byte[] nameBuf = SBUtils.__Global.AnsiStringOfString(Param.Name);
								byte[] pad;
			                    if (!fAllowLongHeaderLines)
			                        pad = (byte[])SBConstants.__Global.CRLFTABByteArray;
			                    else
			                        pad = (byte[])SBConstants.__Global.SpaceByteArray;
			                    
			                    sResult = SBStrUtils.__Global.SBConcatAnsiStrings(new byte[][] { prevBuf, pad, nameBuf, (byte[])SBConstants.__Global.EqualCharByteArray });
								SBUtils.__Global.ReleaseString(ref prevBuf);
								SBUtils.__Global.ReleaseString(ref nameBuf);

								string paramValue = Param.Value;
								strm.WideData = paramValue;
								byte[] sParamValue = SBUtils.__Global.EmptyAnsiString();
								// Each value is encoded into its own buffer first, so the
								// quotation marks added below wrap the encoded form.
								result = __Global.AssemblePart(strm, ref sParamValue, Charset, conv, Encoding, fAllowLongHeaderLines);
								paramValue = SBUtils.__Global.StringOfAnsiString(sParamValue);
								SBUtils.__Global.ReleaseString(ref sParamValue);
			                    
								if (FQuotedParams)
									__Global.SetInQuotationMarks(ref paramValue);
								prevBuf = sResult;
								byte[] valueBuf = SBUtils.__Global.AnsiStringOfString(paramValue);
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(prevBuf, valueBuf);
								SBUtils.__Global.ReleaseString(ref prevBuf);
								SBUtils.__Global.ReleaseString(ref valueBuf);
								SBUtils.__Global.ReleaseString(ref paramValue);
			                    
			                    if (result == 0)
			                        result = tmp_result;
			                    if (i < fParams.Count - 1)
			                    {
									byte[] separatorPrev = sResult;
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(separatorPrev, (byte)59);
									SBUtils.__Global.ReleaseString(ref separatorPrev);
			                    }
			                    
								i++;
							} while (!(i == stop));

			            }

					}

					{
						byte[] tailBuf = sResult;
						sResult = SBStrUtils.__Global.SBConcatAnsiStrings(tailBuf, (byte[])SBConstants.__Global.CRLFByteArray);
						SBUtils.__Global.ReleaseString(ref tailBuf);
					}
				}
			    finally
				{
					object convObj = conv;
					SBUtils.__Global.FreeAndNil(ref convObj);
					conv = (TElConverter)convObj;
					object strmObj = strm;
					SBUtils.__Global.FreeAndNil(ref strmObj);
					strm = (TWideStringMIMEStream)strmObj;
				}
		
				return result;
			}

			/// <summary>
			/// Replaces the field's contents with one header line read from ASource at Offset, and
			/// leaves Offset at the next unconsumed line. Always returns 0.
			/// </summary>
			protected internal int Parse(byte[] ASource, ref int Offset, string Charset, Boolean IgnoreNativeCharset = false)
			{
				int result;
				byte[] src;
				string szSrc = "";
				TElParseContext Context = new TElParseContext();
				int ParseResult = 0;
				
			    result = 0;
			    szSrc = "";
			    // Clear runs before fParsing is set, so the previous body is also emptied.
			    Clear();
			    fParsing = true;
				// fill context
				src = Unfold(ASource, ref Offset);
				szSrc = SBUtils.__Global.StringOfAnsiString(src);
				SBUtils.__Global.ReleaseString(ref src);
				// The context indexes the unfolded string, so body positions refer to the joined
				// text, not to ASource.
				__Global.InitParseContext(ref Context, szSrc, 0);

			    while(Context.State != TElParseState.psEnd)
			        DoParse(ref Context, Charset, IgnoreNativeCharset, ref ParseResult);

			    if (!SBStrUtils.__Global.StringIsEmpty(fComments))
			    {
			        int n = 0;
			        while (n <= fComments.Length - 1)
			        {
						char c = fComments[n];
						if (c == '(' || c == ')')
			                SBStrUtils.__Global.StringRemove(fComments, n, 1);
			            else
			                n++;
			    	}
				}
			    TrimFields();

			    // From here on, setters again empty fBody.
			    fParsing = false;
				return 0;
			}

			/// <summary>
			/// Defaults: long header lines off, encoded words on, quoted parameter values on.
			/// </summary>
			public TElMessageHeaderField()
			{
				this.fParams = new ArrayList();
				this.fAllowLongHeaderLines = false;
				this.FEncodedWords = true;
				this.FQuotedParams = true;
				this.fParsing = false;
			}

			/// <summary>
			/// Goes through the property setters, so fBody starts empty and Assemble builds the
			/// field from its parts.
			/// </summary>
			public TElMessageHeaderField(string AName, string AValue) : this()
			{
				this.Name = AName;
				this.Value = AValue;
			}

			/// <summary>
			/// Parses one header line from Source; Offset is advanced past the lines that were
			/// consumed.
			/// </summary>
			public TElMessageHeaderField(byte[] Source, ref int Offset, string Charset, bool IgnoreNativeCharset = false) : this()
			{
				this.Parse(Source, ref Offset, Charset, IgnoreNativeCharset);
			}
			 
			public override void Destroy()
			{
				// Clear runs first, while fParams still exists, so the list is emptied before it
				// is freed.
				this.Clear();
				{
					object paramsObj = this.fParams;
					SBUtils.__Global.FreeAndNil(ref paramsObj);
					this.fParams = (ArrayList)paramsObj;
				}
				SBUtils.__Global.ReleaseString(ref this.fBody);
				SBUtils.__Global.ReleaseString(ref this.fComments);
				SBUtils.__Global.ReleaseString(ref this.fName);
				SBUtils.__Global.ReleaseString(ref this.fValue);
				base.Destroy();
			}

			public void Clear()
			{
				this.fName = "";
				this.fValue = "";
				this.fComments = "";
				this.ClearParams();
			}

			/// <summary>
			/// Creates a new field and copies the name, body, value, comments and the long-line
			/// setting. Each parameter is unboxed and added again, so the clone gets its own
			/// TElFieldParam copies.
			/// </summary>
			public TElMessageHeaderField Clone()
			{
				int i;
				TElFieldParam tmpParam;
				TElMessageHeaderField result = new TElMessageHeaderField();
				result.fName = this.fName;
				result.fBody = this.fBody;
				result.fValue = this.fValue;
				result.fComments = this.fComments;
				result.fAllowLongHeaderLines = this.fAllowLongHeaderLines;
				int stop = this.fParams.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop += 1;
					do
					{
						tmpParam = (TElFieldParam)this.fParams[i];
						result.fParams.Add(tmpParam);
						i++;
					} while (!(i == stop));
				}
				return result;
			}

			/// <summary>
			/// Appends without checking for an existing name; SetParamValue(string, string) updates
			/// an existing parameter instead.
			/// </summary>
			public void AddParam(string ParamName, string ParamValue)
			{
				TElFieldParam Param;
				if (!this.fParsing)
				{
					this.fBody = "";
				}
				Param.Name = ParamName;
				Param.Value = ParamValue;
				this.fParams.Add(Param);
			}

			public void ClearParams()
			{
				int i;
				// The null check covers a parameter list that has already been freed.
				if (this.fParams != null)
				{
					int stop = 0;
					i = this.fParams.Count - 1;
					if (i >= stop)
					{
						stop -= 1;
						do
						{
							this.fParams[i] = null;
							i += -1;
						} while (!(i == stop));
					}
					this.fParams.Clear();
				}
				if (!this.fParsing)
				{
					this.fBody = "";
				}
			}

			/// <summary>
			/// The index is not checked, so a bad index makes the ArrayList throw before anything
			/// changes. The removed parameter is disposed.
			/// </summary>
			public void DeleteParam(int Index)
			{
				TElFieldParam tmpParam = (TElFieldParam)this.fParams[Index];
				if (!this.fParsing)
				{
					this.fBody = "";
				}
				this.fParams.RemoveAt(Index);
				tmpParam.Dispose();
			}

			/// <summary>
			/// Removes only the first parameter whose name matches by WideSameText. fBody is
			/// emptied only when a match is found.
			/// </summary>
			public void DeleteParam(string ParamName)
			{
				int i;
				TElFieldParam Param;
				int stop = this.fParams.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop += 1;
					do
					{
						Param = (TElFieldParam)this.fParams[i];
						if (__Global.WideSameText(Param.Name, ParamName))
						{
							if (!this.fParsing)
							{
								this.fBody = "";
							}
							this.fParams.RemoveAt(i);
							Param.Dispose();
							break;
						}
						i++;
					} while (!(i == stop));
				}
			}

			/// <summary>
			/// Returns the index of the first parameter whose name matches under the configured
			/// compare option, or -1.
			/// </summary>
			public int GetParamIndexByName(string ParamName)
			{
				int i;
				TElFieldParam Param;
				int result = -1;
				int stop = this.fParams.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop += 1;
					do
					{
						Param = (TElFieldParam)this.fParams[i];
						if (string.Compare(Param.Name, ParamName, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
						{
							result = i;
							return result;
						}
						i++;
					} while (!(i == stop));
				}
				return result;
			}

			public string GetParamName(int Index)
			{
				TElFieldParam Param;
				string result;
				// Only the upper bound is checked: indexes at or beyond Count give "", while a
				// negative index reaches the ArrayList indexer.
				if (Index < this.fParams.Count)
				{
					Param = (TElFieldParam)this.fParams[Index];
					result = Param.Name;
				}
				else
				{
					result = "";
				}
				return result;
			}

			public string GetParamValue(int Index)
			{
				TElFieldParam Param;
				string result;
				if (Index < this.fParams.Count)
				{
					Param = (TElFieldParam)this.fParams[Index];
					result = Param.Value;
				}
				else
				{
					result = "";
				}
				return result;
			}

			/// <summary>
			/// Returns the first match by WideSameText, or "" when none matches; ParamExists tells
			/// a missing parameter from an empty one.
			/// </summary>
			public string GetParamValue(string ParamName)
			{
				int i;
				TElFieldParam Param;
				string result = "";
				int stop = this.fParams.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop += 1;
					do
					{
						Param = (TElFieldParam)this.fParams[i];
						if (__Global.WideSameText(Param.Name, ParamName))
						{
							result = Param.Value;
							return result;
						}
						i++;
					} while (!(i == stop));
				}
				return result;
			}

			public bool ParamExists(string ParamName)
			{
				bool result = this.GetParamIndexByName(ParamName) >= 0;
				return result;
			}

			public void SetParamValue(int Index, string wsValue)
			{
				// An index out of range is ignored without error. Otherwise the copy is changed
				// and stored back into the same slot.
				if ((Index >= 0) && (Index < this.fParams.Count))
				{
					if (!this.fParsing)
					{
						this.fBody = "";
					}
					TElFieldParam Param = (TElFieldParam)this.fParams[Index];
					Param.Value = wsValue;
					this.fParams[Index] = Param;
				}
			}

			/// <summary>
			/// Updates the parameter if the name is found, or appends a new one otherwise.
			/// </summary>
			public void SetParamValue(string ParamName, string wsValue)
			{
				int idx;
				idx = this.GetParamIndexByName(ParamName);
				if (idx >= 0)
				{
					this.SetParamValue(idx, wsValue);
				}
				else
				{
					this.AddParam(ParamName, wsValue);
				}
			}

			public string Body
			{
				get
				{
					return fBody;
				}
				// Writes fBody directly. For address-list fields a non-empty value here is what
				// Assemble emits after "Name: ".
				set
				{
					this.fBody = value;
				}
			}

			public string Comments
			{
				get
				{
					return fComments;
				}
				set
				{
					this.SetComments(value);
				}
			}

			public bool EncodedWords
			{
				get
				{
					return this.FEncodedWords;
				}
				set
				{
					this.FEncodedWords = value;
				}
			}

			public bool QuotedParams
			{
				get
				{
					return this.FQuotedParams;
				}
				set
				{
					this.FQuotedParams = value;
				}
			}

			public string Name
			{
				get
				{
					return this.fName;
				}
				set
				{
					this.SetName(value);
				}
			}

			public int ParamsCount
			{
				get
				{
					return this.GetParamsCount();
				}
			}

			public string Value
			{
				get
				{
					return this.fValue;
				}
				set
				{
					this.SetValue(value);
				}
			}
			/// <summary>
			/// With bBodyPosBegin it only records where the body starts. Otherwise it copies from
			/// that start up to Position, skipping one leading space. For the text "To: a@b", the
			/// start is 3, moved to 4 past the space, and Position is 7, so the body is "a@b". A
			/// start outside the source gives an empty body.
			/// </summary>
			public void SetBodyPosition(ref TElParseContext Context, bool bBodyPosBegin, int Position)
			{
				if (bBodyPosBegin)
				{
					Context.FirstBodyIndex = Position;
					return;
				}
				if ((Context.FirstBodyIndex >= 0) && (Context.FirstBodyIndex <= Math.Max(((Context.Source == null) ? 0 : Context.Source.Length) - 1, -1)))
				{
					if (Context.Source[Context.FirstBodyIndex] == ' ')
					{
						Context.FirstBodyIndex = Context.FirstBodyIndex + 1;
					}
					this.fBody = SBStrUtils.__Global.StringSubstring(Context.Source, Context.FirstBodyIndex, Position - Context.FirstBodyIndex);
				}
				else
				{
					this.fBody = "";
				}
			}
			/// <summary>
			/// Checks, through IsCRLF, for a CR LF pair at the current absolute position, within
			/// the context's Length.
			/// </summary>
			private static bool IsCRLFAtPosition(ref TElMessageHeaderField.ContextHolder holder)
			{
				bool result = __Global.IsCRLF(holder.Context.Source, holder.Context.SouceOffset + holder.Context.Offset, holder.Context.Length);
				return result;
			}
		}
}
