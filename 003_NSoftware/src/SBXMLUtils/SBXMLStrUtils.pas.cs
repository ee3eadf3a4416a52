/*
 * Static helpers that convert between XML text and binary, big-integer and date values, and that
 * build, read and search DOM element trees. Base64 and big-integer conversions hand the arithmetic
 * to SBEncoding and SBMath; the Base64 calls run twice, first to learn the output size and then to
 * fill a buffer of that size. Text is written into an element as a run of text nodes and
 * entity-reference nodes, and the Get*Text methods join those runs back into one string. Id and
 * name lookups walk the tree depth first, and small private structs carry the search key through
 * the recursion by reference. Date helpers write and parse xsd-style date-time strings, and two
 * methods map canonicalization codes to their URIs and back.
 */
using System;
using System.Text;

namespace SBXMLUtils
{
	// -- Conversion Utils --

	public partial class __Global
	{
		/// <summary>
		/// Copies each TSBXMLDateTimeFormat member to __Global, so callers can name a format
		/// without the enum type.
		/// </summary>
		public const TSBXMLDateTimeFormat
			xdfYear = TSBXMLDateTimeFormat.xdfYear,
			xdfYearMonth = TSBXMLDateTimeFormat.xdfYearMonth,
			xdfFullDate = TSBXMLDateTimeFormat.xdfFullDate,
			xdfDateHoursMinutes = TSBXMLDateTimeFormat.xdfDateHoursMinutes,
			xdfDateTimeWithSeconds = TSBXMLDateTimeFormat.xdfDateTimeWithSeconds,
			xdfDateTimeWithSecondFraction = TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction,
			xdfFullDateTime = TSBXMLDateTimeFormat.xdfFullDateTime;

		/// <summary>
		/// Passing this value as the TimeZoneOffset of DateTimeToXMLString leaves the zone
		/// designator out. As minutes it is -16:40, which is past the ±14:00 (840 minutes) that
		/// real offsets stay within, so it cannot match a real offset.
		/// </summary>
		public const int SB_XML_DATETIME_SKIP_TIMEZONE = -1000;

		/// <summary>
		/// Messages for the EElXMLError and EElXMLSecurityError exceptions thrown below. Each pairs
		/// with its own numeric code at the throw site.
		/// </summary>
		internal const string
			SXMLFailedBase64Encode = @"Encode to Base64 failed.",
			SXMLFailedBase64Decode = @"Decode from Base64 failed.",
			SXMLFailedIdExtract = @"Failed to extract Id (bad local URI).",
			SXMLBadCanonicalizationMethod = @"Bad canonicalization method.",
			SXMLUnsupportedDateTimeFormat = @"Unsupported date time format";


		/// <summary>
		/// Returns the element only when Data parses to exactly one top-level node and that node is
		/// an element. Text around the element, several elements, or no content at all gives null.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement ParseElementFromXMLString(string Data, SBXMLCore.TElXMLDOMDocument Document)
		{
            // A scratch element named " " gives the fragment a parent to parse into. Its name is
            // never written out, because only its children are used.
            SBXMLCore.TElXMLDOMElement Parent = Document.CreateElement(" ");
            try
			{
				Parent.InnerXML = Data;
				// The wrapper is released in finally, so the caller gets a deep clone of the
				// parsed child and not the child itself, which still hangs off the wrapper.
				if (((Parent.FirstChild != null) && (Parent.FirstChild.NextSibling == null)) && (Parent.FirstChild is SBXMLCore.TElXMLDOMElement))
					return Parent.FirstChild.CloneNode(true) as SBXMLCore.TElXMLDOMElement;
				return null;
			}
			finally
			{
				System.Object TempObject = Parent;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Parent = (SBXMLCore.TElXMLDOMElement)TempObject;
			}
		}

		/// <summary>
		/// Unlike ParseElementFromXMLString, this keeps the scratch parent alive whenever it has
		/// children, because the returned node list is built over that parent.
		/// </summary>
		public static SBXMLCore.TElXMLDOMNodeList ParseNodeListFromXMLString(string Data, SBXMLCore.TElXMLDOMDocument Document)
		{
			SBXMLCore.TElXMLDOMNodeList Result;
			SBXMLCore.TElXMLDOMElement Parent = Document.CreateElement(" ");
			Parent.InnerXML = Data;
			// Any child counts, including a lone text node. The scratch parent is released only on
			// the empty path, and that path returns null rather than an empty list.
			if (Parent.HasChildNodes())
				Result = new SBXMLCore.TElXMLDOMNodeList(Parent, true);
			else
			{
				System.Object TempObject = Parent;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				Parent = (SBXMLCore.TElXMLDOMElement)TempObject;
				Result = null;
			}
			return Result;
		}

		/// <summary>
		/// Null and empty input both return "" without calling the encoder.
		/// </summary>
		public static string ConvertToBase64String(byte[] Buf)
		{
			string Result = default(string);
			byte[] DestBuf = null;
			try
			{
				int DestLen = default(int);
				if ((Buf == null ? 0 : Buf.Length) == 0)
				{
					Result = @"";
					return Result;
				}

                // The first Base64Encode call runs with no buffer and a length of 0, only so that
                // it reports the size the output needs in DestLen. Its result is ignored. The
                // buffer is then sized and the call repeated for real.
                DestLen = 0;
                SBEncoding.__Global.Base64Encode(Buf, ref DestBuf, ref DestLen, false);
                SBUtils.__Global.SetLength(ref DestBuf, DestLen);
                if (!SBEncoding.__Global.Base64Encode(Buf, ref DestBuf, ref DestLen, false))
                    throw new SBXMLDefs.EElXMLError(725249, SXMLFailedBase64Encode);
                // The second call may write fewer bytes than the size it first reported, so the
                // buffer is cut to the length actually written before it becomes a string.
                SBUtils.__Global.SetLength(ref DestBuf, DestLen);
                Result = SBUtils.__Global.StringOfBytes(DestBuf);
            }
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DestBuf);
			}
			return Result;
		}

		/// <summary>
		/// Null or empty S returns an empty array. Any other input that the decoder rejects raises
		/// EElXMLError 725250.
		/// </summary>
		public static byte[] ConvertFromBase64String(string S)
		{
			byte[] Buf = null;
			int J = default(int), Len = default(int);
			byte[] Result = (byte[])SBUtils.__Global.EmptyArray();
			if ((S == null ? 0 : S.Length) == 0)
				return Result;
			// Buf starts at the full input length because filtering can only drop characters. For
			// example, "QU Jj\r\n" becomes the four bytes of "QUJj" and the buffer is then trimmed
			// to J = 4.
			SBUtils.__Global.SetLength(ref Buf, (S == null ? 0 : S.Length));
			try
			{
				J = 0;
				// Each character whose low byte is 32 or less is skipped: spaces, tabs, line
				// breaks and other control characters. Wrapped or indented Base64 therefore
				// decodes the same as a single line.
				for (int stop_3 = ((S == null ? 0 : S.Length) - 1), I_3 = 0; I_3 <= stop_3; I_3++)
				{
					if (((byte)(S[I_3])) > 32)
					{
						Buf[J] = (byte)(S[I_3]);
						J = J + 1;
					}
				}

				SBUtils.__Global.SetLength(ref Buf, J);
                Len = 0;
                // Same two-pass pattern as encoding. The first Base64Decode only reports the
                // needed length in Len, and the second call does the work. A nonzero return from
                // the second call is a failure.
                SBEncoding.__Global.Base64Decode(Buf, ref Result, ref Len);
                SBUtils.__Global.SetLength(ref Result, Len);
                if (SBEncoding.__Global.Base64Decode(Buf, ref Result, ref Len) != 0)
                    throw new SBXMLDefs.EElXMLError(725250, SXMLFailedBase64Decode);
                SBUtils.__Global.SetLength(ref Result, Len);
            }
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			return Result;
		}

		/// <summary>
		/// Turns a big-endian byte string into a decimal string. Null or empty Buf gives "0".
		/// </summary>
		public static string ConvertBinaryToBigInt(byte[] Buf, bool AllowNegativeNumbers)
		{
			string Result = "";
			SBMath.TLInt I = new SBMath.TLInt(), alias_base = new SBMath.TLInt(), QuotientPart = new SBMath.TLInt();
			byte[] Intermediate = null;

			SBMath.__Global.LCreate(out I);
			SBMath.__Global.LCreate(out alias_base);
			SBMath.__Global.LCreate(out QuotientPart);

			try
			{
				if ((Buf == null ? 0 : Buf.Length) > 0)
				{
					// With negatives disallowed, a first byte of 128 or more gets a zero byte
					// placed in front of it. For example {0x80} is passed to PointerToLInt as
					// {0x00, 0x80}, so the top bit is read as part of the magnitude.
					if ((!AllowNegativeNumbers) && (Buf[0] >= 128))
					{
						SBUtils.__Global.SetLength(ref Intermediate, (Buf == null ? 0 : Buf.Length) + 1);
						Intermediate[0] = 0;
						SBUtils.__Global.SBMove(Buf, 0, Intermediate, 1, (Buf == null ? 0 : Buf.Length));
						SBUtils.__Global.PointerToLInt(ref I, Intermediate);
						SBUtils.__Global.ReleaseArray(ref Intermediate);
					}
					else
						SBUtils.__Global.PointerToLInt(ref I, Buf);
				}

				alias_base.Length = 1;
				alias_base.Digits[0] = 10;

				while (!SBMath.__Global.LNull(I))
				{
					SBMath.__Global.LDivSh(I, 1000000000, alias_base, QuotientPart);
					SBMath.__Global.LCopy(ref I, alias_base);
					if (!SBMath.__Global.LNull(I))
					{
						// A chunk with more digits left above it is padded to nine places, so
						// inner zeros survive. For 1234000000056, the first pass gives chunk 56,
						// written as "000000056". The next pass gives 1234 with nothing left above
						// it, written unpadded, for "1234000000056".
						long J = QuotientPart.Length == 1 ? (((int)(QuotientPart.Digits[0]))) : 0;

						Result = J.ToString("D9") + Result;
					}
					else
					if (QuotientPart.Length == 1)
						Result = SBStrUtils.__Global.IntToStr(((int)(QuotientPart.Digits[0]))) + Result;
				}

				// A false Sign on I, as it stands after the loop, marks a negative value and adds
				// the minus sign.
				if (!I.Sign)
					Result = "-" + Result;
				// A zero value never enters the loop body, so the string is still empty here and
				// becomes "0".
				if ((Result == null ? 0 : Result.Length) == 0)
					Result = "0";
			}
			finally
			{
				SBMath.__Global.LDestroy(ref QuotientPart);
				SBMath.__Global.LDestroy(ref alias_base);
				SBMath.__Global.LDestroy(ref I);
			}
			return Result;
		}

		/// <summary>
		/// Parses a decimal string, optionally signed, into big-endian bytes with redundant leading
		/// zero bytes removed. With AllowHexNumbers, a string starting with '0', or a decimal parse
		/// that fails, is handed to LInit instead.
		/// </summary>
		public static byte[] ConvertBigIntToBinary(string Value, bool AllowHexNumbers)
		{
			byte[] Result = default(byte[]);
			SBMath.TLInt BN = new SBMath.TLInt(), BN10e = new SBMath.TLInt(), BNPart = new SBMath.TLInt(), BNIntermediate = new SBMath.TLInt();
			byte[] Buf = null;
			SBMath.__Global.LCreate(out BN);
			SBMath.__Global.LCreate(out BN10e);
			SBMath.__Global.LCreate(out BNPart);
			SBMath.__Global.LCreate(out BNIntermediate);
			string Source;
			int i;
			try
			{
				// An empty Value, or a '0'-prefixed Value when hex is allowed, skips the decimal
				// loop and goes straight to LInit.
				if (((Value == null ? 0 : Value.Length) == 0) || (AllowHexNumbers && (Value[0] == '0')))
					SBMath.__Global.LInit(ref BN, Value);
				else
				{
					try
					{
						bool Sign;
						// Sign true means non-negative. A leading '-' is stripped before the
						// digits are read and recorded as Sign = false.
						if (Value[0] == '-')
						{
							Source = SBStrUtils.__Global.StringSubstring(Value, 1);
							Sign = false;
						}
						else
						{
							Source = Value;
							Sign = true;
						}

						SBMath.__Global.LZero(ref BN);
						BN10e.Length = 1;
						BN10e.Digits[0] = 10;
						BNPart.Length = 1;
						// Horner's rule, one digit at a time: BN = BN * 10 + digit. "123" runs
						// 0*10+1 = 1, 1*10+2 = 12, 12*10+3 = 123. A character that StrToInt cannot
						// read throws and lands in the catch below.
						if (Source != null)
							for (i = 0; i < Source.Length; i++)
							{
								SBMath.__Global.LMult(BN, BN10e, ref BNIntermediate);
								BNPart.Digits[0] = ((uint)(SBStrUtils.__Global.StrToInt(new String(Source[i + 0], 1))));
								SBMath.__Global.LAdd(BNIntermediate, BNPart, ref BN);
							}

						BN.Sign = Sign;
                        SBUtils.__Global.ReleaseString(ref Source);
                    }
					catch (System.Exception E)
					{
						// The exception is rethrown when hex is not allowed, or when
						// DefaultExceptionHandler returns true. Only otherwise is Value retried
						// through LInit.
						if (!AllowHexNumbers || SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						SBMath.__Global.LInit(ref BN, Value);
					}
				}

				SBUtils.__Global.LIntToPointer(BN, ref Buf);
            }
			finally
			{
				SBMath.__Global.LDestroy(ref BNIntermediate);
				SBMath.__Global.LDestroy(ref BNPart);
				SBMath.__Global.LDestroy(ref BN10e);
				SBMath.__Global.LDestroy(ref BN);
			}
			// Strips leading zero bytes, but only while the byte after a zero is below 128, so a
			// zero that keeps the top bit from looking like a sign stays. {00,00,80} stops at i =
			// 1 and yields {00,80}, while {00,00,7F} reaches i = 2 and yields {7F}.
			i = 0;
			while ((i + 1 < (Buf == null ? 0 : Buf.Length)) && (Buf[i] == 0) && (Buf[i + 1] < 128u))
				i++;
			if (i > 0)
			{
				SBUtils.__Global.SetLength(ref Result, ((Buf == null ? 0 : Buf.Length)) - i);
				SBUtils.__Global.SBMove(Buf, i, Result, 0, (Result == null ? 0 : Result.Length));
			}
			else
				Result = Buf;
			SBUtils.__Global.ReleaseArray(ref Buf);
			return Result;
		}

		/// <summary>
		/// All parsing is left to LInit. Whatever LInit accepts or rejects for Value decides the
		/// result or the exception.
		/// </summary>
		public static byte[] ConvertHexToBinary(string Value)
		{
			SBMath.TLInt BN = new SBMath.TLInt();
			SBMath.__Global.LCreate(out BN);
			byte[] Result = default(byte[]);
			try
			{
				SBMath.__Global.LInit(ref BN, Value);
				SBUtils.__Global.LIntToPointer(BN, ref Result);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref BN);
			}
			return Result;
		}

		/// <summary>
		/// Appends Text to Element as text nodes, with every '&lt;', '&amp;' and NUL character
		/// turned into its own entity-reference node. For example, "a&lt;b" becomes text "a",
		/// entity lt, then text "b". Null or empty Text adds nothing.
		/// </summary>
		public static void AddTextToXMLElement(string Text, SBXMLCore.TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			SBXMLCore.TElXMLDOMDocument Doc = Element.OwnerDocument;
			// Each pass emits the text before the next special character, then that character as
			// an entity, and continues with the rest. A run with no special character ends the
			// loop.
			while ((Text == null ? 0 : Text.Length) > 0)
			{
				int N = 0;
				// N stops at the first NUL, '<' or '&', or at the end of the string.
				while (N < ((Text == null ? 0 : Text.Length)) && (Text[N + 0] != (char)(0)) && (Text[N + 0] != '<') && (Text[N + 0] != '&'))
					N++;
				if (N >= ((Text == null ? 0 : Text.Length)))
				{
					SBXMLCore.TElXMLDOMNode TextNode = Doc.CreateTextNode(Text);
					Text = "";
					Element.AppendChild(TextNode);
				}
				else
				{
					if (N > 0)
					{
						SBXMLCore.TElXMLDOMNode TextNode = Doc.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, N - 0));
						Element.AppendChild(TextNode);
					}

					char C = Text[N + 0];
					Text = SBStrUtils.__Global.StringSubstring(Text, (N + 0) + 1);
					// The entity reference is created under the placeholder name " ", and its real
					// name is then set through NodeValue.
					SBXMLCore.TElXMLDOMNode EntityRef = Doc.CreateEntityReference(" ");
					// '<' becomes lt and '&' becomes amp. The only other character that can reach
					// this point is NUL, whose name is its code as a decimal string, "0".
					if (C == '<')
						EntityRef.NodeValue = @"lt";
					else
					if (C == '&')
						EntityRef.NodeValue = @"amp";
					else
						EntityRef.NodeValue = SBStrUtils.__Global.IntToStr((int)(C));
					Element.AppendChild(EntityRef);
				}
			}
		}

		/// <summary>
		/// Same splitting as AddTextToXMLElement, but each piece is inserted before Ref. Because
		/// every insert lands just ahead of Ref, the pieces keep their original order.
		/// </summary>
		public static void InsertTextBeforeXMLElement(string Text, SBXMLCore.TElXMLDOMElement Element, SBXMLCore.TElXMLDOMNode Ref)
		{
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			SBXMLCore.TElXMLDOMDocument Doc = Element.OwnerDocument;
			while ((Text == null ? 0 : Text.Length) > 0)
			{
				int N = 0;
				while (N < ((Text == null ? 0 : Text.Length)) && (Text[N + 0] != (char)(0)) && (Text[N + 0] != '<') && (Text[N + 0] != '&'))
					N++;
				if (N >= ((Text == null ? 0 : Text.Length)))
				{
					SBXMLCore.TElXMLDOMNode TextNode = Doc.CreateTextNode(Text);
					Text = "";
					Element.InsertBefore(TextNode, Ref);
				}
				else
				{
					if (N > 0)
					{
						SBXMLCore.TElXMLDOMNode TextNode = Doc.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, N - 0));
						Element.InsertBefore(TextNode, Ref);
					}

					char C = Text[N + 0];
					Text = SBStrUtils.__Global.StringSubstring(Text, (N + 0) + 1);
					SBXMLCore.TElXMLDOMNode EntityRef = Doc.CreateEntityReference(" ");
					if (C == '<')
						EntityRef.NodeValue = @"lt";
					else
					if (C == '&')
						EntityRef.NodeValue = @"amp";
					else
						EntityRef.NodeValue = SBStrUtils.__Global.IntToStr((int)(C));
					Element.InsertBefore(EntityRef, Ref);
				}
			}
		}

		/// <summary>
		/// Joins the direct text and CDATA children of Element and decodes entity-reference
		/// children. Child elements, comments and other nodes are skipped without recursion. A null
		/// Element gives "".
		/// </summary>
		public static string GetTextFromXMLElement(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			string EntityName = null;
			string DecodedEntity = null;
			bool TextTransient;
			string Result = "";
			if (Element == null)
				return Result;
			try
			{
				Current = Element.FirstChild;
				while (Current != null)
				{
					if ((Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntText) || (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntCData))
					{
						TextTransient = false;
						// Character data that is not loaded is loaded only for this read and
						// unloaded right after, so the node is left as it was found.
						if (!((Current as SBXMLCore.TElXMLDOMCharacterData).Loaded))
						{
							(Current as SBXMLCore.TElXMLDOMCharacterData).ReloadData(7);
							TextTransient = true;
						}

						Result = Result + (Current as SBXMLCore.TElXMLDOMCharacterData).Data;
						if (TextTransient)
							(Current as SBXMLCore.TElXMLDOMCharacterData).UnloadData(7);
					}
					else
					if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntEntityReference)
					{
						// The five predefined entities decode to their characters. A name that
						// reads as a non-negative integer is taken as a character code, so "60"
						// gives '<'. Any other name is written back as "&name;".
						EntityName = Current.NodeValue;
						if (EntityName == @"apos")
							DecodedEntity = @"'";
						else
						if (EntityName == @"amp")
							DecodedEntity = @"&";
						else
						if (EntityName == @"lt")
							DecodedEntity = @"<";
						else
						if (EntityName == @"gt")
							DecodedEntity = @">";
						else
						if (EntityName == @"quot")
							DecodedEntity = @"""";
						else
						if (SBStrUtils.__Global.StrToIntDef(EntityName, -1) >= 0)
							DecodedEntity = new String((char)(SBStrUtils.__Global.StrToInt(EntityName)), 1);
						else
							DecodedEntity = @"&" + EntityName + @";";

						Result = Result + DecodedEntity;
					}

					Current = Current.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref EntityName);
				SBUtils.__Global.ReleaseString(ref DecodedEntity);
			}
			return Result;
		}

		/// <summary>
		/// Same joining and decoding as GetTextFromXMLElement, except that a null Element throws,
		/// and so does any child that is not text, CDATA, an entity reference or a comment.
		/// </summary>
		public static string GetStrictTextFromXMLElement(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			string EntityName = null;
			string DecodedEntity = null;
			string Result = "";
			bool TextTransient;
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			try
			{
				Current = Element.FirstChild;
				while (Current != null)
				{
					if ((Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntText) || (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntCData))
					{
						TextTransient = false;
						if (!((Current as SBXMLCore.TElXMLDOMCharacterData).Loaded))
						{
							(Current as SBXMLCore.TElXMLDOMCharacterData).ReloadData(7);
							TextTransient = true;
						}

						Result = Result + (Current as SBXMLCore.TElXMLDOMCharacterData).Data;
						if (TextTransient)
							(Current as SBXMLCore.TElXMLDOMCharacterData).UnloadData(7);
					}
					else
					if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntEntityReference)
					{
						EntityName = Current.NodeValue;
						if (EntityName == @"apos")
							DecodedEntity = @"'";
						else
						if (EntityName == @"amp")
							DecodedEntity = @"&";
						else
						if (EntityName == @"lt")
							DecodedEntity = @"<";
						else
						if (EntityName == @"gt")
							DecodedEntity = @">";
						else
						if (EntityName == @"quot")
							DecodedEntity = @"""";
						else
						if (SBStrUtils.__Global.StrToIntDef(EntityName, -1) >= 0)
							DecodedEntity = new String((char)(SBStrUtils.__Global.StrToInt(EntityName)), 1);
						else
							DecodedEntity = @"&" + EntityName + @";";

						Result = Result + DecodedEntity;
					}
					else
					if (Current.NodeType != (int)SBXMLCore.TElXMLNodeType.ntComment)
						throw new SBXMLDefs.EElXMLError(725009, @"Invalid XML element.");

					Current = Current.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref EntityName);
				SBUtils.__Global.ReleaseString(ref DecodedEntity);
			}
			return Result;
		}

		/// <summary>
		/// Looks only at direct children and compares local names exactly, ignoring namespace and
		/// prefix. Returns the first match, or null.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindChildElementByLocalName(SBXMLCore.TElXMLDOMElement Element, string LocalName)
		{
			SBXMLCore.TElXMLDOMNode Node = default(SBXMLCore.TElXMLDOMNode);
			SBXMLCore.TElXMLDOMElement Result = null;
			if (Element == null)
				return Result;
			Node = Element.FirstChild;
			
			while (Node != null)
			{
				if ((Node.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement) && (Node.LocalName == LocalName))
				{
					Result = Node as SBXMLCore.TElXMLDOMElement;
					break;
				}

				Node = Node.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Returns the first direct child element whose local name equals Name ignoring case and
		/// whose namespace is NamespaceURI. A child also matches when DefaultPrefix resolves to no
		/// URI at Element and the child carries that prefix.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindChildElement(SBXMLCore.TElXMLDOMElement Element, string Name, string NamespaceURI, string DefaultPrefix)
		{
			SBXMLCore.TElXMLDOMNode Node;
			bool Match;
			SBXMLCore.TElXMLDOMElement Result = null;
			string DefNSUri = null;
			if (Element == null)
				return Result;
			// DefNSUri is what Element resolves for DefaultPrefix. When it is empty, matching by
			// prefix stands in for matching by namespace.
			DefNSUri = Element.GetCurrentNSURI(DefaultPrefix);
			string LowerName = SBStrUtils.__Global.StringToLowerInvariant(Name);
			try
			{
				Node = Element.FirstChild;
				while (Node != null)
				{
					if ((Node.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement) && (SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == LowerName) &&
						((Node.NamespaceURI == NamespaceURI) || (((DefNSUri == null ? 0 : DefNSUri.Length) == 0) && (Node.Prefix == DefaultPrefix))))
						Match = true;
					else
						Match = false;
					if (Match)
					{
						Result = Node as SBXMLCore.TElXMLDOMElement;
						break;
					}

					Node = Node.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref DefNSUri);
				SBUtils.__Global.ReleaseString(ref LowerName);
			}
			return Result;
		}


		/// <summary>
		/// Calls the four-argument overload with EmptyXMLString as the default prefix.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindChildElement(SBXMLCore.TElXMLDOMElement Element, string Name, string NamespaceURI)
		{
			SBXMLCore.TElXMLDOMElement Result = FindChildElement(Element, Name, NamespaceURI, SBXMLDefs.__Global.EmptyXMLString);
			return Result;
		}

		/// <summary>
		/// Carries the sought ID by reference through the recursive search.
		/// </summary>
		private struct IdLookup
		{
			public string ID;
		}

		/// <summary>
		/// Searches the descendants of Element depth first in document order. Each element is
		/// tested before its own subtree, and that subtree is searched before the next sibling, so
		/// the first match in document order wins. Element itself is not tested; the public caller
		/// does that.
		/// </summary>
		private static SBXMLCore.TElXMLDOMNode _FindElementById(ref IdLookup _WithVar, SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			SBXMLCore.TElXMLDOMNode Result = null;
			Current = Element.FirstChild;
			while (Current != null)
			{
				if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement)
				{
					// An element matches when its Id, id or ID attribute equals the sought value.
					// The three spellings are checked in that order through the element indexer.
					if (((Current as SBXMLCore.TElXMLDOMElement)["Id"] == _WithVar.ID) || ((Current as SBXMLCore.TElXMLDOMElement)["id"] == _WithVar.ID) || ((Current as SBXMLCore.TElXMLDOMElement)["ID"] == _WithVar.ID))
					{
						Result = Current;
						return Result;
					}

					Result = _FindElementById(ref _WithVar, Current);
					if (Result != null)
						return Result;
				}

				Current = Current.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Returns RootElement or its first descendant whose Id, id or ID attribute equals ID,
		/// ignoring attribute namespaces. A null root or an empty ID gives null without searching.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindElementById(SBXMLCore.TElXMLDOMElement RootElement, string ID)
		{
			IdLookup _WithVar = new IdLookup();
			SBXMLCore.TElXMLDOMElement Result;
			_WithVar.ID = ID;
			if ((RootElement == null) || ((_WithVar.ID == null ? 0 : _WithVar.ID.Length) == 0))
			{
				Result = null;
				return Result;
			}

			if ((RootElement["Id"] == _WithVar.ID) || (RootElement["id"] == _WithVar.ID) || (RootElement["ID"] == _WithVar.ID))
				Result = RootElement;
			else
				Result = _FindElementById(ref _WithVar, RootElement) as SBXMLCore.TElXMLDOMElement;
			return Result;
		}

		/// <summary>
		/// Search key for the namespace-aware Id lookup. IdAttrNamespaceURI "*" accepts an
		/// attribute in any namespace.
		/// </summary>
		private struct IdNamespaceLookup
		{
			public string IdAttrNamespaceURI;
			public string ID;
		}

		/// <summary>
		/// True when Element has an attribute named Id, ID or id, in the wanted namespace or under
		/// the "*" wildcard, whose value equals ID. Attributes are walked by index, so prefixes
		/// play no part.
		/// </summary>
		private static bool _IdMatch(ref IdNamespaceLookup _WithVar, SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMNode Attr;
			int i;

			bool Result = false;

			for (i = 0; i <= Element.Attributes.Count - 1; i++)
			{
				Attr = Element.Attributes[i];

				if ((Attr.NodeType == (int)SBXMLCore.TElXMLNodeType.ntAttribute) && ((Attr.LocalName == @"Id") || (Attr.LocalName == @"ID") || (Attr.LocalName == @"id")) && ((Attr.NamespaceURI == _WithVar.IdAttrNamespaceURI) || (_WithVar.IdAttrNamespaceURI == @"*")) && (Attr.NodeValue == _WithVar.ID))
				{
					Result = true;
					return Result;
				}
			}

			return Result;
		}

		/// <summary>
		/// The same depth-first, document-order walk as the IdLookup overload, but each element is
		/// tested with the namespace-aware _IdMatch.
		/// </summary>
		private static SBXMLCore.TElXMLDOMNode _FindElementById(ref IdNamespaceLookup _WithVar, SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			SBXMLCore.TElXMLDOMNode Result = null;
			Current = Element.FirstChild;
			while (Current != null)
			{
				if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement)
				{
					if (_IdMatch(ref _WithVar, Current as SBXMLCore.TElXMLDOMElement))
					{
						Result = Current;
						return Result;
					}

					Result = _FindElementById(ref _WithVar, Current);
					if (Result != null)
						return Result;
				}

				Current = Current.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Like the two-argument FindElementById, but the Id attribute must also sit in
		/// IdAttrNamespaceURI, or anywhere when that is "*".
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindElementById(SBXMLCore.TElXMLDOMElement RootElement, string ID, string IdAttrNamespaceURI)
		{
			SBXMLCore.TElXMLDOMElement Result;
			IdNamespaceLookup _WithVar = new IdNamespaceLookup();
			_WithVar.IdAttrNamespaceURI = IdAttrNamespaceURI;
			_WithVar.ID = ID;
			if ((RootElement == null) || ((_WithVar.ID == null ? 0 : _WithVar.ID.Length) == 0))
			{
				Result = null;
				return Result;
			}

			if (_IdMatch(ref _WithVar, RootElement))
				Result = RootElement;
			else
				Result = _FindElementById(ref _WithVar, RootElement) as SBXMLCore.TElXMLDOMElement;
			return Result;
		}

		/// <summary>
		/// Search key for the lookup by a caller-chosen attribute name. IdLocalAttrName holds only
		/// the local part of that name.
		/// </summary>
		private struct IdAttrLookup
		{
			public string IdLocalAttrName;
			public string IdAttrNamespaceURI;
			public string ID;
		}

		/// <summary>
		/// When a name is given, the attribute's local name must equal it exactly. When no name is
		/// given, or the name matches "Id" per StringEquals, the usual spellings Id, ID and id are
		/// also accepted. The namespace and the value must match in every case.
		/// </summary>
		private static bool _IdMatch(ref IdAttrLookup _WithVar, SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMNode Attr;
			int i;
			bool Result = false;
			for (i = 0; i <= Element.Attributes.Count - 1; i++)
			{
				Attr = Element.Attributes[i];
				if ((Attr.NodeType == (int)SBXMLCore.TElXMLNodeType.ntAttribute) && (
					(((_WithVar.IdLocalAttrName == null ? 0 : _WithVar.IdLocalAttrName.Length) != 0) && (Attr.LocalName == _WithVar.IdLocalAttrName)) ||
					((((_WithVar.IdLocalAttrName == null ? 0 : _WithVar.IdLocalAttrName.Length) == 0) || SBStrUtils.__Global.StringEquals(_WithVar.IdLocalAttrName, @"Id", true)) &&
					((Attr.LocalName == @"Id") || (Attr.LocalName == @"ID") || (Attr.LocalName == @"id")))) &&
					((Attr.NamespaceURI == _WithVar.IdAttrNamespaceURI) || (_WithVar.IdAttrNamespaceURI == @"*")) && (Attr.NodeValue == _WithVar.ID))
				{
					Result = true;
					return Result;
				}
			}
			return Result;
		}

		/// <summary>
		/// The same depth-first walk once more, this time testing each element with the
		/// attribute-name-aware _IdMatch.
		/// </summary>
		private static SBXMLCore.TElXMLDOMNode _FindElementById(ref IdAttrLookup _WithVar, SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			SBXMLCore.TElXMLDOMNode Result = null;
			Current = Element.FirstChild;
			while (Current != null)
			{
				if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement)
				{
					if (_IdMatch(ref _WithVar, Current as SBXMLCore.TElXMLDOMElement))
					{
						Result = Current;
						return Result;
					}

					Result = _FindElementById(ref _WithVar, Current);
					if (Result != null)
						return Result;
				}

				Current = Current.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Like the three-argument overload, but IdAttrName chooses the attribute to compare.
		/// Leaving IdAttrName empty falls back to the Id, ID and id spellings.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindElementById(SBXMLCore.TElXMLDOMElement RootElement, string ID, string IdAttrName, string IdAttrNamespaceURI)
		{
			SBXMLCore.TElXMLDOMElement Result;
			IdAttrLookup _WithVar = new IdAttrLookup();
			_WithVar.IdAttrNamespaceURI = IdAttrNamespaceURI;
			_WithVar.ID = ID;
			if ((RootElement == null) || ((_WithVar.ID == null ? 0 : _WithVar.ID.Length) == 0))
			{
				Result = null;
				return Result;
			}

			// Only the local part of IdAttrName takes part in matching, after XMLGetLocalName, so
			// any prefix in the argument has no effect.
			_WithVar.IdLocalAttrName = SBXMLCore.__Global.XMLGetLocalName(IdAttrName);

			if (_IdMatch(ref _WithVar, RootElement))
				Result = RootElement;
			else
				Result = _FindElementById(ref _WithVar, RootElement) as SBXMLCore.TElXMLDOMElement;
			return Result;
		}

		/// <summary>
		/// Local name and namespace URI that the recursive name search compares against.
		/// </summary>
		private struct NameLookup
		{
			public string Name;
			public string NamespaceURI;
		}

		/// <summary>
		/// Depth-first, document-order search of the descendants for an element with exactly this
		/// local name and namespace URI.
		/// </summary>
		private static SBXMLCore.TElXMLDOMNode _FindElementByName(ref NameLookup _WithVar, SBXMLCore.TElXMLDOMNode Element)
		{
			SBXMLCore.TElXMLDOMNode Current;
			SBXMLCore.TElXMLDOMNode Result = null;
			Current = Element.FirstChild;
			while (Current != null)
			{
				if (Current.NodeType == (int)SBXMLCore.TElXMLNodeType.ntElement)
				{
					if ((Current.LocalName == _WithVar.Name) && (Current.NamespaceURI == _WithVar.NamespaceURI))
					{
						Result = Current;
						return Result;
					}

					Result = _FindElementByName(ref _WithVar, Current);
					if (Result != null)
						return Result;
				}

				Current = Current.NextSibling;
			}

			return Result;
		}

		/// <summary>
		/// Returns RootElement itself when it matches, else the first matching descendant. A null
		/// root or an empty Name gives null.
		/// </summary>
		public static SBXMLCore.TElXMLDOMElement FindElementByName(SBXMLCore.TElXMLDOMElement RootElement, string Name, string NamespaceURI)
		{
			SBXMLCore.TElXMLDOMElement Result;
			NameLookup _WithVar = new NameLookup();
			_WithVar.Name = Name;
			_WithVar.NamespaceURI = NamespaceURI;
			if ((RootElement == null) || ((_WithVar.Name == null ? 0 : _WithVar.Name.Length) == 0))
			{
				Result = null;
				return Result;
			}

			if ((RootElement.LocalName == _WithVar.Name) && (RootElement.NamespaceURI == _WithVar.NamespaceURI))
				Result = RootElement;
			else
				Result = _FindElementByName(ref _WithVar, RootElement) as SBXMLCore.TElXMLDOMElement;
			return Result;
		}

		/// <summary>
		/// Turns a same-document reference into a bare Id. "#abc" gives "abc", and
		/// "#xpointer(id('abc'))" also gives "abc". An empty URI gives "", and a URI not starting
		/// with '#' throws.
		/// </summary>
		public static string ExtractIdFromLocalURI(string URI)
		{
			string Result = "";

			int Temp;

			if ((URI == null ? 0 : URI.Length) == 0)
				return Result;
			if (URI[0] != '#')
				throw new SBXMLDefs.EElXMLError(725251, SXMLFailedIdExtract);
			Result = SBStrUtils.__Global.StringSubstring(URI, 1);
			if (SBStrUtils.__Global.StringStartsWith(Result, @"xpointer(id("))
			{
				Temp = SBStrUtils.__Global.StringIndexOf(Result, ')');
				if (Temp < 0)
					throw new SBXMLDefs.EElXMLError(725251, SXMLFailedIdExtract);
				// "xpointer(id(" is 12 characters long, so the Id starts at index 12 and runs to
				// just before the first ')'. For "xpointer(id('abc'))", Temp is 17 and the length
				// is 17 - 13 + 1 = 5, which gives "'abc'".
				Result = SBStrUtils.__Global.StringSubstring(Result, 12, Temp - 13 + 1);
				if ((Result == null ? 0 : Result.Length) == 0)
					throw new SBXMLDefs.EElXMLError(725251, SXMLFailedIdExtract);

				// The quotes around the Id are removed in three steps: single quotes, then
				// backslash-escaped double quotes, then plain double quotes.
				Result = Result.Replace("'", "");
				Result = Result.Replace("\\\"", "");
				Result = Result.Replace("\"", "");
			}

			return Result;
		}

		/// <summary>
		/// The same extraction as the single-argument overload, but a bad URI returns false instead
		/// of throwing. Id is "" whenever the result is false.
		/// </summary>
		public static bool ExtractIdFromLocalURI(string URI, out string Id)
		{
			string Buf = null;
			int I;
			bool Result = false;

			Id = "";
			if ((URI == null ? 0 : URI.Length) == 0)
				return Result;
			if ((URI[0] != '#'))
				return Result;
			Buf = SBStrUtils.__Global.StringSubstring(URI, 1);
			if (SBStrUtils.__Global.StringStartsWith(Buf, @"xpointer(id("))
			{
				I = SBStrUtils.__Global.StringIndexOf(Buf, ')');
				Buf = SBStrUtils.__Global.StringSubstring(Buf, 12, I - 13 + 1);
				if ((Buf == null ? 0 : Buf.Length) == 0)
					return Result;

				Buf = Buf.Replace("'", "");
				Buf = Buf.Replace("\\\"", "");
				Buf = Buf.Replace("\"", "");
			}

			Id = Buf;
			Result = true;
			return Result;
		}

		/// <summary>
		/// Returns the first non-empty value among the Id, ID and id attributes, checked in that
		/// order.
		/// </summary>
		public static string GetElementId(SBXMLCore.TElXMLDOMElement Element)
		{
			string Result;
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			Result = Element[@"Id"];
			if ((Result == null ? 0 : Result.Length) == 0)
			{
				Result = Element[@"ID"];
				if ((Result == null ? 0 : Result.Length) == 0)
					Result = Element[@"id"];
			}

			return Result;
		}


		/// <summary>
		/// Overwrites the first attribute spelled Id, ID or id that has no namespace. Only when
		/// there is none does it add a new "Id" attribute, so an existing spelling is kept.
		/// </summary>
		public static void SetElementId(SBXMLCore.TElXMLDOMElement Element, string Value)
		{
			SBXMLCore.TElXMLDOMNode Attr;
			int i;
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			for (i = 0; i <= Element.Attributes.Count - 1; i++)
			{
				Attr = Element.Attributes[i];
				if ((Attr.NodeType == (int)SBXMLCore.TElXMLNodeType.ntAttribute) && ((Attr.LocalName == @"Id") || (Attr.LocalName == @"ID") || (Attr.LocalName == @"id")) && SBStrUtils.__Global.StringIsEmpty(Attr.NamespaceURI))
				{
					Attr.NodeValue = Value;

					return;
				}
			}

			Element[@"Id"] = Value;
		}

		/// <summary>
		/// Percent-encodes only the non-ASCII part of an IRI. The string is converted to UTF-8,
		/// each byte of 128 or more becomes '%' plus two hex digits, and ASCII bytes are copied
		/// unchanged. For example, 'é' (UTF-8 bytes 0xC3 0xA9) turns into two %-escapes.
		/// </summary>
		public static string ConvertIRIToURI(string IRI)
		{
			byte[] TempBuf = SBStrUtils.__Global.StrToUTF8(IRI);
			try
			{
				System.Text.StringBuilder StrBld = new System.Text.StringBuilder((TempBuf == null ? 0 : TempBuf.Length));
				if (TempBuf != null)
					for (int I = 0; I < TempBuf.Length; I++)
					{
						if (TempBuf[I] < 128)
							StrBld.Append((char)(TempBuf[I]));
						else
						{
							StrBld.Append('%');
							StrBld.Append(SBUtils.__Global.IntToHex(TempBuf[I], 2));
						}
					}

				return StrBld.ToString();
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Maps the numeric canonicalization codes 1 to 7 to their algorithm URIs. Every URI except
		/// code 5 comes from the default version of a SBXMLDefs entry. Any other code throws
		/// EElXMLSecurityError 725057.
		/// </summary>
		public static string CanonicalizationMethodToURI(short ACanonicalizationMethod)
		{
			string Result;
			switch (ACanonicalizationMethod)
			{
				case 1:
					Result = SBXMLDefs.__Global.xmlCanonicalization.DefaultVersion;
					break;
				case 2:
					Result = SBXMLDefs.__Global.xmlCanonicalizationWithComments.DefaultVersion;
					break;
				case 6:
					Result = SBXMLDefs.__Global.xmlCanonicalization_v1_1.DefaultVersion;
					break;
				case 7:
					Result = SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.DefaultVersion;
					break;
				case 5:
					Result = @"http://www.w3.org/2000/09/xmldsig#minimal";
					break;
				case 3:
					Result = SBXMLDefs.__Global.xmlCanonicalizationExcl.DefaultVersion;
					break;
				case 4:
					Result = SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.DefaultVersion;
					break;
				default:
					throw new SBXMLDefs.EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
			}
			return Result;
		}

		/// <summary>
		/// The reverse of CanonicalizationMethodToURI, and it keeps the same code for each URI. An
		/// empty URI is taken as code 1. The minimal URI is compared as an exact string, and the
		/// others through IsEqual.
		/// </summary>
		public static short URIToCanonicalizationMethod(string AURI)
		{
			short Result;
			if ((AURI == null ? 0 : AURI.Length) == 0 || SBXMLDefs.__Global.xmlCanonicalization.IsEqual(AURI))
				Result = 1;
			else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments.IsEqual(AURI))
				Result = 2;
			else if (SBXMLDefs.__Global.xmlCanonicalization_v1_1.IsEqual(AURI))
				Result = 6;
			else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.IsEqual(AURI))
				Result = 7;
			else if (AURI == @"http://www.w3.org/2000/09/xmldsig#minimal")
				Result = 5;
			else if (SBXMLDefs.__Global.xmlCanonicalizationExcl.IsEqual(AURI))
				Result = 3;
			else if (SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.IsEqual(AURI))
				Result = 4;
			else
				throw new SBXMLDefs.EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
			return Result;
		}

		/// <summary>
		///	Parses prefix string by prefixes and adds xmlns:* attibute for all them.
		///	</summary>
		/// <param name="Prefixes">Prefix string divided by space symbol.</param>
		public static void AddPrefixes(SBXMLCore.TElXMLDOMElement Element, string Prefixes, string NamespaceURI)
		{
			string S = null;
			string Prefix = null;
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, @"No XML element available.");
			S = Prefixes;
			try
			{
				while ((S == null ? 0 : S.Length) > 0)
				{
					int N = 0;
					// Tokens are split on single spaces and trimmed, and empty tokens are skipped,
					// so repeated spaces do no harm. "#default" declares the default namespace:
					// "ds #default" sets both xmlns:ds and xmlns to NamespaceURI.
					while ((N <= ((S == null ? 0 : S.Length)) - 1) && !(S[N] == ' '))
						N++;
					Prefix = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(S, 0, N - 0));
					S = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(S, N + 1));
					if ((Prefix == null ? 0 : Prefix.Length) == 0)
						continue;
					if (Prefix == "#default")
						Element.SetAttributeNS("", "xmlns", NamespaceURI);
					else
						Element.SetAttributeNS("", "xmlns:" + Prefix, NamespaceURI);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
				SBUtils.__Global.ReleaseString(ref Prefix);
			}
		}

		/// <summary>
		/// Returns Str unchanged.
		/// </summary>
		public static string XMLStringToString(string Str)
		{

			string Result = Str;
			return Result;
		}

		/// <summary>
		/// With NormalizeString set, each tab, LF and CR becomes one space. Runs are not collapsed
		/// and the length stays the same, so "a\r\nb" becomes "a  b".
		/// </summary>
		public static string XMLStringToString(string Str, bool NormalizeString)
		{
            string Result;
			StringBuilder Buffer;
			if (NormalizeString)
			{
				Buffer = new StringBuilder(Str);
				for (int I = 0; I <= (Buffer.Length - 1); I++)
				{
					char C = Buffer[I];
					if ((C == '\t') || (C == '\n') || (C == '\r'))
						Buffer[I] = ' ';
				}

				Result = Buffer.ToString();
			}
			else
				Result = Str;
			return Result;
		}

		/// <summary>
		/// Returns Str unchanged, matching the one-argument XMLStringToString.
		/// </summary>
		public static string StringToXMLString(string Str)
		{
			return Str;
		}

		// Converts .NET DateTime to xsd:dateTime
		public static string DateTimeToXMLString(System.DateTime Value)
		{
			// An empty DateTime gives EmptyXMLString. Otherwise the value is written as given with
			// a "Z" suffix; no time-zone conversion happens here.
			string Result = default(string), Year = default(string), Month = default(string), Day = default(string), Milliseconds = default(string);
			ushort Y, M, D;
			if (SBUtils.__Global.IsEmptyDateTime(Value))
			{
				Result = SBXMLDefs.__Global.EmptyXMLString;
				return Result;
			}
			Y = (ushort)(Value.Year);
			M = (ushort)(Value.Month);
			D = (ushort)(Value.Day);
			M = (ushort)(M % 100);
			D = (ushort)(D % 100);
			try
			{
				// The year is padded to four digits (987 becomes "0987"), month and day to two
				// digits.
				Year = Y.ToString();
				while ((Year == null ? 0 : Year.Length) < 4)
					Year = "0" + Year;
				Month = M.ToString();
				if ((Month == null ? 0 : Month.Length) == 1)
					Month = "0" + Month;
				Day = D.ToString();
				if ((Day == null ? 0 : Day.Length) == 1)
					Day = "0" + Day;
				Result = Year + "-" + Month + "-" + Day;
				// The Year, Month and Day strings are reused for the hour, minute and second once
				// the date part is built. Milliseconds is padded to three digits, so 9:05:07.042
				// is written as "T09:05:07.042Z".
				Year = Value.Hour.ToString();
				Month = Value.Minute.ToString();
				Day = Value.Second.ToString();
				Milliseconds = Value.Millisecond.ToString();
				if ((Year == null ? 0 : Year.Length) == 1)
					Year = "0" + Year;
				if ((Month == null ? 0 : Month.Length) == 1)
					Month = "0" + Month;
				if ((Day == null ? 0 : Day.Length) == 1)
					Day = "0" + Day;
				while ((Milliseconds == null ? 0 : Milliseconds.Length) < 3)
					Milliseconds = "0" + Milliseconds;
				Result = Result + @"T" + Year + @":" + Month + @":" + Day + @"."
					 + Milliseconds + @"Z";
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Year);
				SBUtils.__Global.ReleaseString(ref Month);
				SBUtils.__Global.ReleaseString(ref Day);
				SBUtils.__Global.ReleaseString(ref Milliseconds);
			}
			return Result;
		}

		/// <summary>
		/// Uses a time-zone offset of 0, so every format that includes a time ends in "Z".
		/// </summary>
		public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format)
		{
			string Result = DateTimeToXMLString(Value, Format, 0);
			return Result;
		}

		// Converts .NET DateTime to an XML date time string of the given format and time zone offset (in minutes)
		public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format, int TimeZoneOffset)
		{
			// TimeZoneOffset is in minutes and only chooses the zone designator; the clock fields
			// of Value are written unchanged.
			string Result = default(string), Year = default(string), Month = default(string), Day = default(string), Milliseconds = default(string), TZ = default(string);
			ushort Y, M, D;
			if (SBUtils.__Global.IsEmptyDateTime(Value))
			{
				Result = SBXMLDefs.__Global.EmptyXMLString;
				return Result;
			}
			Y = (ushort)(Value.Year);
			M = (ushort)(Value.Month);
			D = (ushort)(Value.Day);
			M = (ushort)(M % 100);
			D = (ushort)(D % 100);
			try
			{
				Year = Y.ToString();
				while ((Year == null ? 0 : Year.Length) < 4)
					Year = "0" + Year;
				Month = M.ToString();
				if ((Month == null ? 0 : Month.Length) == 1)
					Month = "0" + Month;
				Day = D.ToString();
				if ((Day == null ? 0 : Day.Length) == 1)
					Day = "0" + Day;
				// xdfYear and xdfYearMonth stop after the year or after the month. xdfFullDate
				// stops after the day, and only the remaining formats add a time and a zone
				// designator.
				if (Format == TSBXMLDateTimeFormat.xdfYear)
				{
					Result = Year;
				} else if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
				{
					Result = Year + @"-" + Month;
				} else
				{
					Result = Year + @"-" + Month + @"-" + Day;
					if (Format != TSBXMLDateTimeFormat.xdfFullDate)
					{
						// An offset of 0 is written as "Z", SB_XML_DATETIME_SKIP_TIMEZONE writes
						// no designator, and any other offset is written as ±hh:mm.
						if (TimeZoneOffset == 0)
							TZ = "Z";
						else
						if (TimeZoneOffset == SB_XML_DATETIME_SKIP_TIMEZONE)
							TZ = "";
						else
						{
							// The sign is taken first and the offset made positive, so -330
							// becomes "-05:30" and 90 becomes "+01:30". The hour is reduced modulo
							// 24.
							if (TimeZoneOffset < 0)
							{
								TZ = "-";
								TimeZoneOffset = -TimeZoneOffset;
							}
							else
								TZ = "+";
							Year = SBStrUtils.__Global.IntToStr((TimeZoneOffset / 60) % 24);
							Month = SBStrUtils.__Global.IntToStr(TimeZoneOffset % 60);
							if ((Year == null ? 0 : Year.Length) == 1)
								Year = "0" + Year;
							if ((Month == null ? 0 : Month.Length) == 1)
								Month = "0" + Month;
							TZ = TZ + Year + ":" + Month;
						}
						// The Year, Month and Day strings are reused here for hour, minute and
						// second, padded as in the one-argument overload.
						Year = Value.Hour.ToString();
						Month = Value.Minute.ToString();
						Day = Value.Second.ToString();
						Milliseconds = Value.Millisecond.ToString();
						if ((Year == null ? 0 : Year.Length) == 1)
							Year = "0" + Year;
						if ((Month == null ? 0 : Month.Length) == 1)
							Month = "0" + Month;
						if ((Day == null ? 0 : Day.Length) == 1)
							Day = "0" + Day;
						while ((Milliseconds == null ? 0 : Milliseconds.Length) < 3)
							Milliseconds = "0" + Milliseconds;
						if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
						{
							Result = Result + @"T" + Year + @":" + Month + TZ;
						} else if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
						{
							Result = Result + @"T" + Year + @":" + Month + @":" + Day + TZ;
						} else
						{
							// xdfDateTimeWithSecondFraction keeps only the first millisecond
							// digit, which is tenths of a second: "042" becomes "0".
							// xdfFullDateTime keeps all three digits.
							if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction)
								Milliseconds = SBStrUtils.__Global.StringSubstring(Milliseconds, 0, 1);
							Result = Result + @"T" + Year + @":" + Month + @":" + Day + @"."
								+ Milliseconds + TZ;
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Year);
				SBUtils.__Global.ReleaseString(ref Month);
				SBUtils.__Global.ReleaseString(ref Day);
				SBUtils.__Global.ReleaseString(ref Milliseconds);
			}
			return Result;
		}

		// Converts xsd:dateTime to .NET DateTime
		public static System.DateTime XMLStringToDateTime(string Value)
		{
			string Milliseconds = null;
			string S = null;
			ushort Y = default(ushort), M = default(ushort), D = default(ushort), H = default(ushort), Mi = default(ushort), Sec = default(ushort), Ms = default(ushort);
			int N;
			bool Plus;
			System.DateTime Result;
			// Empty or null input gives DateTime.MinValue. Every other parse error, including an
			// out-of-range field rejected by the DateTime constructor, is rethrown as EElXMLError
			// 725252 with the input and the reason.
			if ((Value == null ? 0 : Value.Length) == 0)
			{
				Result = System.DateTime.MinValue;
				return Result;
			}
			try
			{
				// The year runs up to the first '-' after index 0, so the first character always
				// belongs to the year.
				N = 1;
				while (!(N > ((Value == null ? 0 : Value.Length) - 1) || (Value[N + 0] == '-')))
					N++;
				Y = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(Value, 0, N - 0))));
				S = SBStrUtils.__Global.StringSubstring(Value, N + 1);
				// Fields missing from the string keep these defaults, so a year-only string gives
				// the first day of that year at midnight.
				M = (ushort)(1);
				D = (ushort)(1);
				H = (ushort)(0);
				Mi = (ushort)(0);
				Sec = (ushort)(0);
				Ms = (ushort)(0);
				if ((S == null ? 0 : S.Length) > 0)
				{
					N = 1;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == '-')))
						N++;
					M = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 0, N - 0))));
					S = SBStrUtils.__Global.StringSubstring(S, N + 1);
				}

				if ((S == null ? 0 : S.Length) > 0)
				{
					// The day runs up to 'T'. If there is no 'T', it runs to the end of the
					// string.
					N = 0;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == 'T')))
						N++;
					if (N > 0)
					{
						D = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 0, N - 0))));
						S = SBStrUtils.__Global.StringSubstring(S, N + 1);
					}
				}

				if ((S == null ? 0 : S.Length) > 0)
				{
					// The hour runs up to the next ':'.
					N = 1;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == ':')))
						N++;
					H = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 0, N - 0))));
					S = SBStrUtils.__Global.StringSubstring(S, N + 1);
				}

				if ((S == null ? 0 : S.Length) > 0)
				{
					N = 1;
					// The minutes end at ':', a zone marker or a fraction separator. A ':' is
					// consumed because seconds follow it, while 'Z', '+', '-', '.' or ',' is left
					// in S for the next steps.
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == ':') || (S[N + 0] == 'Z') || (S[N + 0] == '+') || (S[N + 0] == '-') || (S[N + 0] == '.') || (S[N + 0] == ',')))
						N++;
					Mi = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 0, N - 0))));
					if (N <= ((S == null ? 0 : S.Length) - 1))
					{
						if (S[N] == ':')
							S = SBStrUtils.__Global.StringSubstring(S, N + 1);
						else
							S = SBStrUtils.__Global.StringSubstring(S, N);
					}
					else
						S = "";
				}

				if ((S == null ? 0 : S.Length) > 0)
				{
					// The seconds run up to a zone marker or to the fraction separator. A string
					// that ends after the minutes leaves Sec at 0.
					N = 0;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == 'Z') || (S[N + 0] == '+') || (S[N + 0] == '-') || (S[N + 0] == '.') || (S[N + 0] == ',')))
						N++;
					if (N > 0)
					{
						Sec = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 0, N - 0))));
						S = SBStrUtils.__Global.StringSubstring(S, N);
					}
				}

				// The fraction is right-padded or cut to three digits and read as milliseconds:
				// ".5" gives 500 and ".123456" gives 123. A bare '.' with no digits counts as 0.
				if ((S == null ? 0 : S.Length) > 0 && (S[0] == '.' || (S[0] == ',')))
				{
					N = 1;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == 'Z') || (S[N + 0] == '+') || (S[N + 0] == '-') || (S[N + 0] == '.') || (S[N + 0] == ',')))
						N++;
					if (N > 1)
					{
						Milliseconds = SBStrUtils.__Global.StringSubstring(S, 1, N - 1 - 0);
						S = SBStrUtils.__Global.StringSubstring(S, N);
					}
					else
						Milliseconds = "";

					while ((Milliseconds == null ? 0 : Milliseconds.Length) < 3)
						Milliseconds = Milliseconds + "0";
					if ((Milliseconds == null ? 0 : Milliseconds.Length) > 3)
						Milliseconds = SBStrUtils.__Global.StringSubstring(Milliseconds, 0, 3);
					Ms = ((ushort)(SBStrUtils.__Global.StrToInt(Milliseconds)));
				}

				// The DateTime is built from the parsed fields, so its Kind is Unspecified. A
				// trailing "Z" and a missing zone both leave the time as written.
				Result = new DateTime(Y, M, D, H, Mi, Sec, Ms);
				// A numeric offset is removed to bring the time to UTC: "T10:00:00+02:00" gives
				// 08:00, while a '-' offset adds its hours and minutes instead.
				if (((S == null ? 0 : S.Length) != 0) && (S[0] != 'Z'))
				{
					Plus = S[0] == '+';
					// The scan for ':' starts past the sign and the first hour digit. For
					// "+05:30", N stops at 3, the hours come from Substring(1, 2) = "05", and the
					// minutes are "30".
					N = 2;
					while (!(N > ((S == null ? 0 : S.Length) - 1) || (S[N + 0] == ':')))
						N++;
					H = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, 1, (N + 1) - 2))));
					Mi = ((ushort)(SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(S, N + 1))));
					if (Plus)
						Result = Result - new TimeSpan(H, Mi, 0);
					else
						Result = Result + new TimeSpan(H, Mi, 0);
				}
			}
			catch (System.Exception E)
			{
				SBUtils.__Global.ReleaseString(ref S);
				SBUtils.__Global.ReleaseString(ref Milliseconds);
				throw new SBXMLDefs.EElXMLError(725252, @"Failed to parse XML date time: " + Value
					 + @", Error: " + E.Message);
			}
			SBUtils.__Global.ReleaseString(ref S);
			SBUtils.__Global.ReleaseString(ref Milliseconds);
			return Result;
		}

		/// <summary>
		/// Returns a human-readable pattern for a format. xdfDateTimeWithSecondFraction and
		/// xdfFullDateTime share one pattern, and any other value throws EElXMLError 725253.
		/// </summary>
		public static string DateTimeFormatToString(TSBXMLDateTimeFormat Format)
		{
			string Result;
			if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction || (Format == TSBXMLDateTimeFormat.xdfFullDateTime))
				Result = @"YYYY-MM-DDThh:mm:ss.sTZD";
			else if (Format == TSBXMLDateTimeFormat.xdfFullDate)
				Result = @"YYYY-MM-DD";
			else if (Format == TSBXMLDateTimeFormat.xdfYear)
				Result = @"YYYY";
			else if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
				Result = @"YYYY-MM";
			else if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
				Result = @"YYYY-MM-DDThh:mmTZD";
			else if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
				Result = @"YYYY-MM-DDThh:mm:ssTZD";
			else
				throw new SBXMLDefs.EElXMLError(725253, SXMLUnsupportedDateTimeFormat);
			return Result;
		}

		/// <summary>
		/// Decodes the five predefined entities and numeric character references. Anything it
		/// cannot decode is copied back as "&amp;name;", and an '&amp;' with no closing ';' is
		/// copied as-is with everything after it.
		/// </summary>
		public static string DecodeXMLEntities(string Str)
		{
			StringBuilder StrBld = new StringBuilder((Str == null ? 0 : Str.Length));
			string TempStr = null;
			try
			{
				int I;
				// Start holds the index of a pending '&', or -1 when the scanner is outside a
				// reference. Characters between '&' and ';', even another '&', become the entity
				// name: "a & b; c" yields the name " b", which is written back unchanged.
				int Start = -1;
				for (I = 0; I <= ((Str == null ? 0 : Str.Length) - 1); I++)
				{
					if (Start < 0)
					{
						if (Str[I] == '&')
							Start = I;
						else
							StrBld.Append(Str[I]);
					}
					else
					if (Str[I] == ';')
					{
						TempStr = SBStrUtils.__Global.StringSubstring(Str, Start + 1, I - Start - 1);
						if (TempStr == @"apos")
							StrBld.Append('\'');
						else if (TempStr == @"amp")
							StrBld.Append('&');
						else if (TempStr == @"lt")
							StrBld.Append('<');
						else if (TempStr == @"gt")
							StrBld.Append('>');
						else if (TempStr == @"quot")
							StrBld.Append('"');
						else if ((TempStr == null ? 0 : TempStr.Length) > 0 && TempStr[0] == '#')
						{
							// Start is reused here to hold the character code. Each 'x' is
							// replaced by '$' before StrToIntDef reads the number, so "#x41" is
							// passed as "$41" and "#65" as "65". A value that does not parse
							// leaves the reference as written.
							Start = SBStrUtils.__Global.StrToIntDef(TempStr.Substring(1).Replace('x', '$'), -1);
							if (Start >= 0)
								StrBld.Append((char)(Start));
							else
							{
								StrBld.Append('&');
								StrBld.Append(TempStr);
								StrBld.Append(';');
							}
						}
						else
						{
							StrBld.Append('&');
							StrBld.Append(TempStr);
							StrBld.Append(';');
						}

						Start = -1;
					}
				}

				// An '&' with no later ';' is left pending, so the tail from that '&' onward is
				// copied unchanged.
				if (Start >= 0)
					StrBld.Append(SBStrUtils.__Global.StringSubstring(Str, Start));
				return StrBld.ToString();
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref TempStr);
			}
		}

		/// <summary>
		/// Escapes the double quote, '&amp;', '&lt;' and '&gt;' with their named entities. The
		/// apostrophe and all characters from 32 up are copied as they are.
		/// </summary>
		public static string EncodeXMLEntities(string Str)
		{
			StringBuilder StrBld = new StringBuilder((Str == null ? 0 : Str.Length));
			for (int I = 0; I <= ((Str == null ? 0 : Str.Length) - 1); I++)
			{
				// Control characters are written as uppercase hex character references. A tab, for
				// example, becomes "&#x9;".
				if (Str[I] < (char)32)
				{
					StrBld.Append(@"&#x");
					StrBld.Append(SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.IntToHex(Str[I], 0)));
					StrBld.Append(';');
				}
				else
				if (Str[I] == '"')
					StrBld.Append(@"&quot;");
				else if (Str[I] == '&')
					StrBld.Append(@"&amp;");
				else if (Str[I] == '<')
					StrBld.Append(@"&lt;");
				else if (Str[I] == '>')
					StrBld.Append(@"&gt;");
				else
					StrBld.Append(Str[I]);
			}
			string Result = StrBld.ToString();
			StrBld = null;
			return Result;
		}


		/// <summary>
		/// True for ASCII letters, digits and the marks - . _ ~, the unreserved characters of URI
		/// syntax.
		/// </summary>
		internal static bool is_unreserved(char c)
		{
			return (c == '-') || (c == '.') || ((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'Z')) ||
				((c >= 'a') && (c <= 'z')) || (c == '_') || (c == '~');
		}

		/// <summary>
		/// True for the hex digits 0-9, A-F and a-f.
		/// </summary>
		internal static bool is_hexchar(char c)
		{
			return ((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'F')) || ((c >= 'a') && (c <= 'f'));
		}
	}
}
