/*
 * Represents one HTTP cookie. ParseServerCookie fills its fields from a server cookie string,
 * AssembleClientCookie turns them back into the client header form, and SaveToXMLNode and
 * LoadFromXMLNode round-trip them through an XML element. FIncluded is the state these methods
 * share: parsing sets one bit per attribute it accepts, saving writes only the attributes whose
 * bit is set plus the mask itself, and loading restores the mask. FFormat, set by parsing, chooses
 * quoted $-prefixed or plain attribute syntax on output. CompareTo orders cookies by path depth,
 * deepest first, and then by name and domain.
 */
namespace SBCookieMgr
{
	using System;
	using System.IO;
	using System.Text;

	using SBStringTable;
	using SBStringList;
	using SBUtils;
	using SBConstants;
	using SBSharedResource;
	using SBXMLCore;
	using SBXMLDefs;
	using SBEncoding;
	using SBMD5;
	using SBStrUtils;
	using SBTypes;
	using SBHTTPSCommon;
	using SBBaseClasses;

	public class TElCookie : IComparable, IDisposable, SBBaseClasses.IElDisposalTarget
	{
		protected internal SBBaseClasses.TElDisposalHelper FDisposalHelper;
		/// <summary>
		/// Bit mask of the attributes present: 1 Comment, 2 CommentURL, 4 Expires (also set by
		/// Max-Age), 8 Discard, 16 Domain, 32 Path, 64 Port, 128 Secure, 256 Version, 512 HostOnly,
		/// 1024 HttpOnly, 2048 Format.
		/// </summary>
		protected internal int FIncluded;
		/// <summary>
		/// Output syntax read by AssembleClientCookie: 2 and 3 give quoted $-prefixed attributes, 4
		/// and above give plain ones, and 1 or less gives only name=value. Parsing starts at 4, a
		/// Version attribute moves 4 to 2, and a CommentURL sets 3.
		/// </summary>
		protected internal int FFormat;
		protected internal string FName;
		protected internal string FValue;
		/// <summary>
		/// Stays EmptyDateTime unless an Expires or nonzero Max-Age attribute, the Expires property
		/// or an XML load supplies a value.
		/// </summary>
		protected internal System.DateTime FExpires;
		protected internal string FPath;
		protected internal bool FHostOnly;
		protected internal string FDomain;
		protected internal string FComment;
		protected internal bool FSecure;
		protected internal bool FDiscard;
		protected internal int FVersion;
		protected internal string FPort;
		protected internal string FCommentURL;
		protected internal bool FHttpOnly;
		/// <summary>
		/// Defaults to true in the constructor, and neither XML method reads or writes it.
		/// </summary>
		protected internal bool FPersistent;
		/// <summary>
		/// Returns -1 when this cookie's path has more folders than Obj's, so deeper paths sort
		/// first; an empty path counts as one folder. Ties fall to names and then to domains,
		/// compared with Obj's value as the first argument, so those sort in descending order. Obj
		/// must be a TElCookie.
		/// </summary>
		protected internal int CompareTo(object Obj)
		{
			int result = 0;
			TElCookie self = this;

			int v1;
			if (!SBStrUtils.__Global.StringIsEmpty(self.FPath))
			{
				v1 = SBStrUtils.__Global.CountFoldersInPath(self.FPath);
			}
			else
			{
				v1 = 1;
			}

			int v2;
			if (!SBStrUtils.__Global.StringIsEmpty((Obj as TElCookie).FPath))
			{
				v2 = SBStrUtils.__Global.CountFoldersInPath((Obj as TElCookie).FPath);
			}
			else
			{
				v2 = 1;
			}

			if (v1 > v2)
				result = -1;
			else if (v1 < v2)
				result = 1;
			else
				result = 0;

			if (result == 0)
			{
				result = String.Compare((Obj as TElCookie).FName, self.FName);
				// Math.Sign folds String.Compare's result of any size into -1, 0 or 1, so callers
				// see only those three values.
				result = Math.Sign(result);
			}

			if (result == 0)
			{
				result = String.Compare((Obj as TElCookie).FDomain, self.FDomain);
				result = Math.Sign(result);
			}

			return result;
		}

		int IComparable.CompareTo(object Obj)
		{
			return this.CompareTo(Obj);
		}

		/// <summary>
		/// Writes Name URL-encoded and every other attribute as it is, but only the attributes
		/// whose FIncluded bit is set; the cookie value becomes the element text. Discard and
		/// Persistent are not written.
		/// </summary>
		protected internal void SaveToXMLNode(SBXMLCore.TElXMLDOMElement CookieNode)
		{
			TElCookie self = this;
			CookieNode["Name"] = SBEncoding.__Global.URLEncode(self.FName);
			if ((self.FIncluded & 1) == 1)
			{
				CookieNode["Comment"] = self.FComment;
			}

			if ((self.FIncluded & 2) == 2)
			{
				CookieNode["CommentURL"] = self.FCommentURL;
			}

			if ((self.FIncluded & 16) == 16)
			{
				CookieNode["Domain"] = self.FDomain;
			}

			if ((self.FIncluded & 32) == 32)
			{
				CookieNode["Path"] = self.FPath;
			}

			if ((self.FIncluded & 4) == 4)
			{
				CookieNode["Expires"] = SBUtils.__Global.DateTimeToGeneralizedTime(self.FExpires);
			}

			if ((self.FIncluded & 512) == 512)
			{
				CookieNode["HostOnly"] = SBConstants.__Global.BooleanStrings[self.FHostOnly ? 1 : 0];
			}

			if ((self.FIncluded & 1024) == 1024)
			{
				CookieNode["HttpOnly"] = SBConstants.__Global.BooleanStrings[self.FHttpOnly ? 1 : 0];
			}

			if ((self.FIncluded & 2048) == 2048)
			{
				CookieNode["Format"] = SBStrUtils.__Global.IntToStr(self.FFormat);
			}

			if ((self.FIncluded & 64) == 64)
			{
				CookieNode["Port"] = self.FPort;
			}

			if ((self.FIncluded & 128) == 128)
			{
				CookieNode["Secure"] = SBConstants.__Global.BooleanStrings[self.FSecure ? 1 : 0];
			}

			if ((self.FIncluded & 256) == 256)
			{
				CookieNode["Version"] = SBStrUtils.__Global.IntToStr(self.FVersion);
			}

			// Written every time, so LoadFromXMLNode can rebuild the mask even when no optional
			// attribute was saved.
			CookieNode["Included"] = SBStrUtils.__Global.IntToStr(self.FIncluded);

			CookieNode.TextContent = self.FValue;
		}

		/// <summary>
		/// Reads back what SaveToXMLNode wrote. Each numeric attribute is parsed only when it is
		/// non-empty. If parsing throws and DefaultExceptionHandler returns false, the field falls
		/// back to 0, while a true result rethrows. A bad Expires falls back to the current UTC
		/// time instead. An empty Included keeps the previous mask, and Discard and Persistent keep
		/// their current values.
		/// </summary>
		protected internal void LoadFromXMLNode(SBXMLCore.TElXMLDOMElement CookieNode)
		{
			string v;

			TElCookie self = this;
			self.FName = CookieNode["Name"];
			v = CookieNode["Included"];
			if (!SBStrUtils.__Global.StringIsEmpty(v))
			{
				try
				{
					FIncluded = int.Parse(v);
				}
				catch (Exception E)
				{
					bool tmpBool;
					tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
					if (tmpBool)
					{
						throw;
					}

					FIncluded = 0;
				}
			}

			FComment = CookieNode["Comment"];
			FCommentURL = CookieNode["CommentURL"];
			FDomain = CookieNode["Domain"];
			FPath = CookieNode["Path"];
			FPort = CookieNode["Port"];
			v = CookieNode["Version"];
			if (!SBStrUtils.__Global.StringIsEmpty(v))
			{
				try
				{
					FVersion = int.Parse(v);
				}
				catch (Exception E)
				{
					bool tmpBool;
					tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
					if (tmpBool)
					{
						throw;
					}

					FVersion = 0;
				}
			}

			v = CookieNode["Format"];
			if (!SBStrUtils.__Global.StringIsEmpty(v))
			{
				try
				{
					FFormat = int.Parse(v);
				}
				catch (Exception E)
				{
					bool tmpBool;
					tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
					if (tmpBool)
					{
						throw;
					}

					FFormat = 0;
				}
			}

			// A boolean is true only when its text lower-cases to "true"; any other text gives
			// false.
			self.FHostOnly = CookieNode["HostOnly"].ToLower() == "true";
			self.FHttpOnly = CookieNode["HttpOnly"].ToLower() == "true";
			self.FSecure = CookieNode["Secure"].ToLower() == "true";
			v = CookieNode["Expires"];
			if (!SBStrUtils.__Global.StringIsEmpty(v))
			{
				try
				{
					self.FExpires = SBUtils.__Global.GeneralizedTimeToDateTime(v);
				}
				catch (Exception E)
				{
					bool tmpBool;
					tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
					if (tmpBool)
					{
						throw;
					}

					self.FExpires = SBUtils.__Global.UTCNow();
				}
			}

			self.FValue = CookieNode.TextContent;
			v = "";
		}

		/// <summary>
		/// Copies every cookie field from Source, including the FIncluded mask and FFormat, but
		/// keeps this instance's own disposal helper.
		/// </summary>
		protected internal void Assign(TElCookie Source)
		{
			TElCookie self = this;
			self.FComment = Source.FComment;
			self.FCommentURL = Source.FCommentURL;
			self.FDomain = Source.FDomain;
			self.FHostOnly = Source.FHostOnly;
			self.FHttpOnly = Source.FHttpOnly;
			self.FPath = Source.FPath;
			self.FPort = Source.FPort;
			self.FSecure = Source.FSecure;
			self.FVersion = Source.FVersion;
			self.FDiscard = Source.FDiscard;
			self.FExpires = Source.FExpires;
			self.FName = Source.FName;
			self.FValue = Source.FValue;
			FIncluded = Source.FIncluded;
			self.FFormat = Source.FFormat;
			self.FPersistent = Source.FPersistent;
		}

		/// <summary>
		/// Returns a new cookie object with the same field values, which the caller then owns.
		/// </summary>
		protected internal TElCookie Clone()
		{
			TElCookie result = new TElCookie();
			result.Assign(this);
			return result;
		}

		protected internal bool Discard
		{
			get { return FDiscard; }
			set { FDiscard = value; }
		}

		/// <summary>
		/// Starts with empty strings, no bits set in FIncluded and Persistent true; HostOnly,
		/// HttpOnly and Format keep their default values of false and 0.
		/// </summary>
		public TElCookie()
		{
			TElCookie self = this;
			FDisposalHelper = new SBBaseClasses.TElDisposalHelper();
			self.FComment = "";
			self.FCommentURL = "";
			self.FDomain = "";
			self.FPath = "";
			self.FPort = "";
			self.FSecure = false;
			self.FVersion = 0;
			self.FDiscard = false;
			self.FExpires = SBUtils.__Global.EmptyDateTime();
			self.FName = "";
			self.FValue = "";
			FIncluded = 0;
			FPersistent = true;
		}

		/// <summary>
		/// Clears only the string fields; flags, dates and the disposal helper stay as they are.
		/// </summary>
		public virtual void Destroy()
		{
			TElCookie self = this;
			self.FComment = "";
			self.FCommentURL = "";
			self.FDomain = "";
			self.FPath = "";
			self.FPort = "";
			self.FName = "";
			self.FValue = "";
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		/// <summary>
		/// Assembles the client cookie according to the specified format.
		/// </summary>
		/// <remarks>
		/// <p>The method assembles http header according to the standard.
		/// </p>
		/// </remarks>
		/// <param name="Format">			The format that should be used when
		/// 							generating the client cookies.
		/// 							</param>
		public string AssembleClientCookie(int Format)
		{
			TElCookie self = this;
			// Example with Name sid, Value 42 and Path /: Format 2 gives sid="42"; $Path="/",
			// Format 4 gives sid=42; Path=/, and Format 1 gives only sid=42, because attributes
			// are added only when Format is above 1.
			StringBuilder sb = new StringBuilder();
			sb.Append(FName);
			// Formats 2 and 3 quote the value; every other format leaves it bare.
			if (Format > 1 && Format < 4)
			{
				sb.Append('=');
				sb.Append('\"');
			}
			else
			{
				sb.Append('=');
			}

			sb.Append(FValue);
			if (Format > 1 && Format < 4)
			{
				sb.Append('\"');
			}

			if (Format > 1)
			{
				if (!SBStrUtils.__Global.StringIsEmpty(self.FPath))
				{
					if (Format < 4)
					{
						sb.Append("; $Path=\"");
					}
					else
					{
						sb.Append("; Path=");
					}

					sb.Append(self.FPath);
					if (Format < 4)
					{
						sb.Append('\"');
					}
				}

				if (!SBStrUtils.__Global.StringIsEmpty(self.FDomain))
				{
					if (Format < 4)
					{
						sb.Append("; $Domain=\"");
					}
					else
					{
						sb.Append("; Domain=");
					}

					sb.Append(self.FDomain);
					if (Format < 4)
					{
						sb.Append('\"');
					}
				}

				// Port is sent only when Version is above 0; this method never writes Version
				// itself.
				if ((self.FVersion > 0) && (!SBStrUtils.__Global.StringIsEmpty(self.FPort)))
				{
					if (Format < 4)
					{
						sb.Append("; $Port=\"");
					}
					else
					{
						sb.Append("; Port=");
					}

					sb.Append(self.FPort);
					if (Format < 4)
					{
						sb.Append('\"');
					}
				}
			}

			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// Parses the given cookie string, initializes the fields accordingly.
		/// </summary>
		/// <param name="ACookie">			Cookie string to parse
		/// 							</param>
		/// <param name="ReceivedAt">		Reception timestamp. Used to set the expiry date.
		/// 							</param>
		/// <param name="DiscardCookie">	Will be true if the Max-Age=0 has been encountered.
		/// 							</param>
		public void ParseServerCookie(string ACookie, System.DateTime ReceivedAt, ref bool DiscardCookie)
		{
			TElStringList vals;
			TElStringTokenizer Tok;
			string Id = null, Val = null;
			int i, j;
			int AgeInSeconds = 0;
			int Ver = 0;

			TElCookie self = this;
			// Resets the parsed attributes and the FIncluded mask, so a reused object keeps none
			// of them from an earlier parse; HostOnly, HttpOnly and Persistent are left untouched.
			self.FFormat = 4;
			FComment = "";
			FCommentURL = "";
			self.FDiscard = false;
			FDomain = "";
			self.FExpires = SBUtils.__Global.EmptyDateTime();
			self.FPath = "";
			FPort = "";
			self.FSecure = false;
			FVersion = 0;
			FIncluded = 0;
			DiscardCookie = false;
			string SourceCookie = ACookie;
			// Finds the first Expires attribute, matched case-insensitively but only with exactly
			// one space after the semicolon. A comma inside its value is replaced by a space here,
			// and archiver keeps the comma's offset within the value so the EXPIRES branch below
			// can put it back.
			i = SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToUpper(SourceCookie),
				"; EXPIRES=");
			System.Text.StringBuilder buf;
			int archiver = 0;
			if ((i >= 0) && ((SourceCookie != null ? SourceCookie.Length : 0) > (i + 13)))
			{
				buf = new System.Text.StringBuilder(SourceCookie);
				// i + 13 is the fourth character of the value, because '; EXPIRES=' is 10
				// characters long; a comma there sets archiver to 3, as in a value that starts
				// with a three-letter day name and a comma.
				if (SourceCookie[i + 13] == ',')
				{
					// Something wrong - remove this comma
					buf[i + 13] = ' ';
					SourceCookie = buf.ToString();
					archiver = 3;
				}
				else
				{
					// Otherwise the loop scans the value up to the next ';' and blanks only the
					// first comma it finds. archiver becomes that comma's offset from the start of
					// the value, for example 9 for a comma after a nine-letter day name.
					i += 10;
					for (j = i; j <= (SourceCookie != null ? SourceCookie.Length : 0) - 1; j++)
					{
						if (SourceCookie[j] == ';')
						{
							break;
						}

						if (SourceCookie[j] == ',')
						{
							buf[j] = ' ';
							SourceCookie = buf.ToString();
							archiver = j - i;
							break;
						}
					}
				}

			}

			// The first pass splits on ';', keeps double-quoted text and its quotes intact, and
			// drops empty pieces. The second pass below splits each piece on '=' and strips the
			// quotes.
			Tok = new SBStringList.TElStringTokenizer();
			try
			{
				Tok.Delimiters = ";";
				Tok.OpeningQuote = '"';
				Tok.ClosingQuote = '"';
				Tok.TrimQuotes = false;
				Tok.TrimSpaces = true;
				Tok.ReturnEmptyTokens = false;

				Tok.SourceString = SourceCookie;
				vals = Tok.GetAll();
				try
				{
					Tok.Reset();
					Tok.Delimiters = "=";
					Tok.TrimQuotes = true;
					Tok.ReturnEmptyTokens = true;

					FIncluded = 0;
					// The first piece is name=value: GetNext takes the text before the first '='
					// as the name, and GetRest takes what follows as the value.
					Tok.SourceString = vals[0];
					Tok.GetNext(ref FName);
					Tok.GetRest(ref FValue);

					Tok.Reset();
					for (i = 1; i < vals.Count; i++)
					{
						Tok.SourceString = vals[i];
						if (Tok.GetNext(ref Id))
						{
							Id = SBStrUtils.__Global.StringToUpper(Id);
							if (!Tok.GetRest(ref Val))
							{
								Val = "";
							}
						}

						Tok.Reset();
						// Each branch accepts only the first occurrence of its attribute, because
						// it checks its FIncluded bit and then sets it; later repeats are ignored.
						if ((Id == "COMMENT") && ((FIncluded & 1) == 0))
						{
							if (FFormat == 1)
							{
								FFormat = 2;
							}

							FComment = Val;
							FIncluded = FIncluded | 1;
						}
						else if ((Id == "COMMENTURL") && ((FIncluded & 2) == 0))
						{
							FFormat = 3;
							FCommentURL = Val;
							FIncluded = FIncluded | 2;
						}
						else if ((Id == "DISCARD") && ((FIncluded & 8) == 0))
						{
							self.FDiscard = true;
							FIncluded = FIncluded | 8;
						}
						else if ((Id == "DOMAIN") && ((FIncluded & 16) == 0))
						{
							// A leading dot is dropped and the domain is lower-cased, so
							// .Shop.Test becomes shop.test.
							if ((Val != null ? Val.Length : 0) > 0 && Val[0] == '.')
							{
								Val = SBStrUtils.__Global.StringRemove(Val, 0, 1);
							}

							FDomain = Val.ToLower();
							FIncluded = FIncluded | 16;
						}
						else if ((Id == "EXPIRES") && ((FIncluded & 4) == 0))
						{
							buf = new StringBuilder(Val);
							// Puts back what the pre-scan blanked. With archiver 3 the value reads
							// day name, comma, space, two-digit day, '-', month, '-', year. Index
							// 3 gets its comma back, and index 7 and then index 11 (or 10) turn
							// the dashes into spaces, so Wed, 09-Jun-... becomes Wed, 09 Jun ...
							// before conversion.
							if (archiver == 3)
							{
								buf[3] = ',';
								buf[7] = ' ';
								if (buf[11] == '-')
								{
									buf[11] = ' ';
								}
								else
								{
									if (buf[10] == '-')
									{
										buf[10] = ' ';
									}
								}
							}
							else
							{
								// For any other offset, the comma is restored only when the offset
								// is above 3.
								if (archiver > 3)
								{
									buf[archiver] = ',';
								}
							}

							Val = buf.ToString();
							// If conversion fails and DefaultExceptionHandler returns false, bit 4
							// stays clear, so a later Max-Age can still set the expiry.
							try
							{
								FExpires = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(Val);
								FIncluded = FIncluded | 4;
							}
							catch (Exception E)
							{
								bool tmpBool;
								tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
								if (tmpBool)
								{
									throw;
								}
							}

						}
						else if ((Id == "MAX-AGE") && ((FIncluded & 4) == 0))
						{
							if (FFormat == 1)
							{
								FFormat = 2;
							}

							// Max-Age shares bit 4 with Expires, so whichever of the two is
							// accepted first wins; j records whether parsing succeeded (0) or
							// failed (-1).
							try
							{
								AgeInSeconds = int.Parse(Val);
								j = 0;
							}
							catch (Exception E)
							{
								bool tmpBool;
								tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
								if (tmpBool)
								{
									throw;
								}

								j = -1;
							}

							if (j == 0)
							{
								// Max-Age 0 only sets DiscardCookie and sets no expiry. Any other
								// value adds its seconds to ReceivedAt, so Max-Age=3600 expires
								// one hour after ReceivedAt.
								if (AgeInSeconds == 0)
								{
									DiscardCookie = true;
								}
								else
								{
									FExpires = ReceivedAt.AddSeconds((double)AgeInSeconds);
									FIncluded = FIncluded | 4;
								}
							}

						}
						else if ((Id == "PATH") && ((FIncluded & 32) == 0))
						{
							FPath = Val;
							FIncluded = FIncluded | 32;
						}
						else if ((Id == "PORT") && ((FIncluded & 64) == 0))
						{
							FPort = Val;
							FIncluded = FIncluded | 64;
						}
						else if ((Id == "SECURE") && ((FIncluded & 128) == 0))
						{
							self.FSecure = true;
							FIncluded = FIncluded | 128;
						}
						else if ((Id == "VERSION") && ((FIncluded & 256) == 0))
						{
							// A Version attribute switches the default plain format 4 to the
							// quoted format 2; a format 3 set earlier by CommentURL is kept.
							if (FFormat == 4)
							{
								FFormat = 2;
							}

							try
							{
								Ver = int.Parse(Val);
								j = 0;
							}
							catch (Exception E)
							{
								bool tmpBool;
								tmpBool = SBBaseClasses.__Global.DefaultExceptionHandler(E, "");
								if (tmpBool)
								{
									throw;
								}

								j = -1;
							}

							// A Version that cannot be parsed leaves FVersion at 0 and bit 256
							// clear.
							if (j == 0)
							{
								FVersion = Ver;
								FIncluded = FIncluded | 256;
							}
						}


					} //for.
				}
				finally
				{
					// Frees the piece list here and the tokenizer in the outer finally, even when
					// a handler rethrows.
					Object tempObject4;
					tempObject4 = vals;
					SBUtils.__Global.FreeAndNil(ref tempObject4);
					vals = (TElStringList)tempObject4;
				}

			}
			finally
			{
				Object tempObject5;
				tempObject5 = Tok;
				SBUtils.__Global.FreeAndNil(ref tempObject5);
				Tok = (SBStringList.TElStringTokenizer)tempObject5;
				Id = "";
				Val = "";
				SourceCookie = "";
			}
		}

		/// <summary>
		/// Has no setter; within this class the mask changes only through ParseServerCookie,
		/// LoadFromXMLNode and Assign.
		/// </summary>
		public int Included
		{
			get { return FIncluded; }
		}

		public bool Persistent
		{
			get { return FPersistent; }
			set { FPersistent = value; }
		}

		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}

		public string Comment
		{
			get { return FComment; }
			set { FComment = value; }
		}

		public string CommentURL
		{
			get { return FCommentURL; }
			set { FCommentURL = value; }
		}

		public string Domain
		{
			get { return FDomain; }
			set { FDomain = value; }
		}

		public System.DateTime Expires
		{
			get { return FExpires; }
			set { FExpires = value; }
		}

		public int Format
		{
			get { return FFormat; }
			set { FFormat = value; }
		}

		public bool HostOnly
		{
			get { return FHostOnly; }
			set { FHostOnly = value; }
		}

		public bool HTTPOnly
		{
			get { return FHttpOnly; }
			set { FHttpOnly = value; }
		}

		public string Path
		{
			get { return FPath; }
			set { FPath = value; }
		}

		public string Port
		{
			get { return FPort; }
			set { FPort = value; }
		}

		public bool Secure
		{
			get { return FSecure; }
			set { FSecure = value; }
		}

		public int Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

	} // TElCookie.
}
