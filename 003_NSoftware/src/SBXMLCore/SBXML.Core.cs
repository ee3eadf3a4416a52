/*
 * Defines several XML DOM node kinds and the character-level parser they read through. The parser
 * keeps one current character in fLast. It pulls characters from the document's codec or, ahead of
 * that, from a stack of pushed strings, and it can seek back to rewind. Each node's
 * ParseFromStream reaches the parser through Parser(), records where it started (fPosInStream) and
 * how far it read (fLenInStream), and can later seek back there to reload. Comment and CDATA nodes
 * may skip their text on first parse and reload it only when saving or cloning. Saving goes
 * through the parser's Write overloads, which target the output codec when one is set and the
 * document codec otherwise.
 */
using System;
using SBBaseClasses;
using SBXMLTypes;
using SBUtils;
using SBXMLCharsets;
using SBLists;

namespace SBXMLCore
{
	/// <summary>
	/// A node type with no text form: parsing reports failure and saving writes nothing.
	/// </summary>
	public class TElXMLDOMDocumentFragment : TElXMLDOMNode
	{
		protected internal override int GetNodeType()
		{
			return ((int)(EBaseNodeType.ntDocumentFragment));
		}
		
		protected internal override string GetLocalName()
		{
			return "#document-fragment";
		}
		
		protected internal TElXMLDOMDocumentFragment(TElXMLDOMDocument aOwner) : base(aOwner)
		{
		}
		
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			return false;
		}
		
		protected internal override void InternalSaveToStream(short aMethod)
		{
		}
	}
	/// <summary>
	/// Reads the document's decoded characters one at a time, holding the current one in fLast.
	/// LastPos is the codec position just before that character was read, so seeking to LastPos and
	/// calling NextChar delivers it again; the lookahead helpers rewind this way.
	/// </summary>
	public class TElXMLParser : TSBDisposableBase
	{
		protected internal TElXMLDOMDocument fDoc;
		protected internal char fLast;
		/// <summary>
		/// Scratch buffer shared by bufInit, bufAddChar and bufFlush, so only one accumulating read
		/// can run at a time.
		/// </summary>
		protected internal char[] fBuf;
		protected internal int fBufPtr;
		protected internal long fLastPos;
		/// <summary>
		/// Stack of TPushedData strings that NextChar reads before the codec, searching from the
		/// last entry down; it stays null until the first PushData.
		/// </summary>
		protected internal ArrayList FPushedList;
		protected internal bool FNormalizeNEL;
		/// <summary>
		/// Set when a read loop stops because the stream hit EOF after taking the current
		/// character.
		/// </summary>
		protected internal bool FLastCharUsed;
		/// <summary>
		/// Optional output codec; when null, the Write methods write to fDocEnc.
		/// </summary>
		protected internal TElXMLCodec fOEnc;
		protected internal TElXMLCodec fDocEnc;
		
		protected internal virtual long getSPos()
		{
			return fDocEnc.sPos;
		}
		
		protected internal virtual void setSPos(long aPos)
		{
			fDocEnc.sPos = aPos;
		}
		
		/// <summary>
		/// Frees every pushed entry and empties the list but keeps the list object.
		/// </summary>
		protected internal void ClearPushedList()
		{
			int i;
			int upper;
			upper = FPushedList.Count - 1;
			i = 0;
			if (i <= upper)
			{
				upper++;
				do 
				{
					((TPushedData) FPushedList[i]).Free();
					FPushedList[i] = null;
					i++;
				}
				while (i != upper);
			}
			FPushedList.Clear();
		}
		
		public TElXMLParser(TElXMLDOMDocument aDoc, bool DoInitStream = true, string DefaultEncoding = "", bool NormNEL = true)
		{
			// The character-property table is built once per process before any class test runs.
			if (!__Global.XMLCharPropsInitialized)
				__Global.InitializeXMLCharProps();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			// fDocEnc must be taken from the document before InitStream, which replaces it.
			fDoc = aDoc;
			fOEnc = null;
			fDocEnc = aDoc.fEnc;
			FNormalizeNEL = NormNEL;
			SBUtils.__Global.SetLength(ref fBuf, 0);
			fBufPtr = 0;
			fLastPos = 0;
			FLastCharUsed = false;
			FPushedList = null;
			if (DoInitStream)
				InitStream(DefaultEncoding);
		}
		
		/// <summary>
		/// Drops its references to the document and both codecs without freeing them; only the
		/// pushed list and the buffer are released here.
		/// </summary>
		public override void Destroy()
		{
			if (FPushedList != null)
			{
				ClearPushedList();
				object TempObj = FPushedList;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FPushedList = (ArrayList) TempObj;
			}
			SBUtils.__Global.ReleaseArray(ref fBuf);
			fDoc = null;
			fOEnc = null;
			fDocEnc = null;
			base.Destroy();
		}
		
		public void RaiseExc(string aMsg)
		{
			// Always throws; the message gives the current codec position in decimal and in hex.
			throw new EXMLDOMSyntax(725042, (int) this.fDocEnc.sPos, "XML parse error at position " + (SBStrUtils.__Global.IntToStr(this.fDocEnc.sPos)) + " (0x" + SBUtils.__Global.IntToHex((int) this.fDocEnc.sPos, 0) + "): " + aMsg);
		}
		
		/// <summary>
		/// Asks the current codec to detect the encoding and hands its state over to the new codec.
		/// It frees the old codec and points both the parser and the document at the new one. The
		/// final NextChar loads the first character, so fLast is valid as soon as this returns.
		/// </summary>
		public void InitStream(string DefaultEncoding = "")
		{
			TElXMLCodec NewEnc = fDocEnc.Detect(DefaultEncoding);
			NewEnc.Stream = null;
			this.fDocEnc.MigrateTo(NewEnc);
			this.fDocEnc = null;
			object TempObj = fDoc.fEnc;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			fDoc.fEnc = (TElXMLCodec) TempObj;
			this.fDocEnc = NewEnc;
			fDoc.fEnc = NewEnc;
			NextChar();
		}
		
		/// <summary>
		/// Starts an accumulation: sizes the buffer to 10240 chars and empties the result string.
		/// </summary>
		public void bufInit(ref string aArg)
		{
			SBUtils.__Global.SetLength(ref fBuf, 10240);
			fBufPtr = 0;
			aArg = "";
		}
		
		/// <summary>
		/// When the buffer is full, its contents are first appended to aArg. For example, 10241
		/// added characters cause one automatic flush plus the caller's final bufFlush.
		/// </summary>
		public void bufAddChar(ref string aArg, char c)
		{
			if (fBufPtr >= (fBuf != null ? fBuf.Length : 0))
				bufFlush(ref aArg);
			this.fBuf[fBufPtr] = c;
			fBufPtr++;
		}
		
		/// <summary>
		/// Callers must call this after their last bufAddChar, or up to a buffer's worth of text is
		/// lost.
		/// </summary>
		public void bufFlush(ref string aArg)
		{
			aArg = aArg + new string(fBuf, 0, fBufPtr);
			fBufPtr = 0;
		}
		
		public void bufFree()
		{
			SBUtils.__Global.SetLength(ref fBuf, 0);
			fBufPtr = 0;
		}
		
		public bool sEOF()
		{
			return fDocEnc.sEOF;
		}
		
		/// <summary>
		/// A pushed entry with unread data supplies the next character first, and its LastPos is
		/// saved so CheckFor and CheckForMulti can rewind within it. Exhausted entries stay in the
		/// list and are passed over. Only when no entry has data is the codec read, with fLastPos
		/// captured beforehand.
		/// </summary>
		public void NextChar()
		{
			TPushedData pDat;
			long tempPos;
			if (FPushedList != null)
			{
				int i;
				int lower;
				lower = 0;
				i = FPushedList.Count - 1;
				if (i >= lower)
				{
					lower--;
					do 
					{
						pDat = ((TPushedData) FPushedList[i]) as TPushedData;
						pDat.LastPos = pDat.Pos;
						if (pDat.Pos < (pDat.Data != null ? pDat.Data.Length : 0))
						{
							this.fLast = pDat.Data[pDat.Pos + 0];
							pDat.Pos = pDat.Pos + 1;
							return;
						}
						i--;
					}
					while (i != lower);
				}
			}
			fLastPos = fDocEnc.sPos;
			this.fLast = fDocEnc.NextChar();
			this.FLastCharUsed = false;
			// With normalization on, CR LF is read as one LF and a lone CR becomes LF. In the
			// lone-CR case the codec is sought back so that the character after the CR is read
			// next.
			if (FNormalizeNEL)
			{
				if (this.fLast == '\r')
				{
					if (!sEOF())
					{
						tempPos = sPos;
						this.fLast = fDocEnc.NextChar();
						if (this.fLast != '\n')
							sPos = tempPos;
					}
					this.fLast = '\n';
				}
			}
		}
		
		public void PushData(string Data)
		{
			PushData(Data, "");
		}
		
		/// <summary>
		/// Makes Data the next text to be read. It returns false, pushing nothing, when Marker is
		/// non-empty and already belongs to an entry that still has unread data.
		/// </summary>
		public bool PushData(string Data, string Marker)
		{
			bool result = false;
			TPushedData pDat;
			int i;
			int j;
			result = true;
			if (FPushedList == null)
				FPushedList = new ArrayList();
			j = FPushedList.Count;
			// Skips trailing entries that are fully read, so j ends just past the last entry still
			// in use.
			while ((j > 0) && (((TPushedData) FPushedList[j - 1]).Pos >= (((TPushedData) FPushedList[j - 1]).Data != null ? ((TPushedData) FPushedList[j - 1]).Data.Length : 0)))
				j--;
			if ((Marker != null ? Marker.Length : 0) > 0)
			{
				int upper;
				upper = j - 1;
				i = 0;
				if (i <= upper)
				{
					upper++;
					do 
					{
						if (((TPushedData) FPushedList[i]).Marker == Marker)
						{
							result = false;
							return result;
						}
						i++;
					}
					while (i != upper);
				}
			}
			// If no entry is exhausted, a new one is appended. Otherwise the exhausted tail is
			// trimmed to a single entry, which is reused.
			if (j == FPushedList.Count)
			{
				pDat = new TPushedData();
				pDat.Data = Data;
				pDat.Marker = Marker;
				pDat.Pos = 0;
				FPushedList.Add(pDat);
			}
			else
			{
				while (j < FPushedList.Count - 1)
				{
					((TPushedData) FPushedList[FPushedList.Count - 1]).Free();
					FPushedList.RemoveAt(FPushedList.Count - 1);
				}
				pDat = ((TPushedData) FPushedList[FPushedList.Count - 1]) as TPushedData;
				pDat.Data = Data;
				pDat.Marker = Marker;
				pDat.Pos = 0;
				pDat.LastPos = 0;
				pDat.StoredPos = 0;
			}
			// Seeks the codec back to the current character, then lets NextChar take the first
			// pushed character instead. The replaced character is read again once the pushed data
			// runs out.
			this.sPos = fLastPos;
			NextChar();
			return result;
		}
		
		public void Write(string aArg)
		{
			int i;
			int upper;
			upper = (aArg != null ? aArg.Length : 0) - 1;
			i = 0;
			if (i <= upper)
			{
				upper++;
				do 
				{
					if (fOEnc != null)
						this.fOEnc.WriteChar(aArg[i]);
					else
					{
						this.fDocEnc.WriteChar(aArg[i]);
					}
					i++;
				}
				while (i != upper);
			}
		}
		
		public void Write(char c)
		{
			if (fOEnc != null)
				this.fOEnc.WriteChar(c);
			else
			{
				this.fDocEnc.WriteChar(c);
			}
		}
		
		public void WriteTextElement(string aArg)
		{
			if (fOEnc != null)
				this.fOEnc.WriteTextElement(aArg);
			else
			{
				this.fDocEnc.WriteTextElement(aArg);
			}
		}
		
		/// <summary>
		/// Returns true only if at least one blank was consumed. A blank that is the stream's final
		/// character stops the loop without being consumed or counted.
		/// </summary>
		public bool SkipBlank()
		{
			bool result = false;
			while (__Global.isXMLblank(fLast))
			{
				if (sEOF())
					break;
				NextChar();
				result = true;
			}
			return result;
		}
		
		public void ExpectBlank()
		{
			if (!SkipBlank())
				RaiseExc("blanks expected");
		}
		
		public void ExpectString(string aArg)
		{
			if (!CheckFor(aArg, false))
				RaiseExc("got unexpected string instead of '" + aArg + "'");
		}
		
		/// <summary>
		/// Returns the text before aArg and leaves the character after aArg current, or the first
		/// character of aArg when LeaveString is set. If EOF comes first, it rewinds to where it
		/// began but still returns everything it read. For example, with "--&gt;" and input
		/// "a---&gt;b" the result is "a" and 'b' is current.
		/// </summary>
		public string UntilString(string aArg, bool LeaveString = false)
		{
			string result = default;
			int tempCurPos;
			int tempCutPoint;
			string tempData;
			bufInit(ref result);
			int cnt;
			tempCurPos = (int) LastPos;
			tempCutPoint = -1;
			cnt = 0;
			tempData = "";
			do 
			{
				// cnt is how many characters of aArg are matched so far, and tempData holds them.
				if (this.fLast == aArg[cnt + 0])
				{
					if (cnt == 0)
						tempCutPoint = (int) LastPos;
					tempData = (tempData + new string(fLast, 1));
					cnt++;
				}
				else if ((tempData != null ? tempData.Length : 0) > 0)
				{
					tempData = (tempData + new string(fLast, 1));
					while ((tempData != null ? tempData.Length : 0) > 0)
					{
						tempData = SBStrUtils.__Global.StringSubstring(tempData, 1);
						if (SBStrUtils.__Global.StringStartsWith(aArg, tempData))
							break;
						cnt--;
					}
				}
				else
					cnt = 0;
				if (cnt < 0)
					cnt = 0;
				bufAddChar(ref result, fLast);
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			while (cnt < (aArg != null ? aArg.Length : 0));
			bufFlush(ref result);
			if (cnt < (aArg != null ? aArg.Length : 0))
			{
				sPos = tempCurPos;
				NextChar();
			}
			else
			{
				// Removes the terminator, which was added to the buffer together with the text.
				SBUtils.__Global.SetLength(ref result, (result != null ? result.Length : 0) - (aArg != null ? aArg.Length : 0));
				if (LeaveString && (tempCutPoint > -1))
				{
					sPos = tempCutPoint;
					NextChar();
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same terminator search as UntilString, without collecting text; on EOF it rewinds to the
		/// start.
		/// </summary>
		public void UntilStringSkip(string aArg)
		{
			int cnt;
			int tempCurPos;
			string tempData;
			tempCurPos = (int) LastPos;
			cnt = 0;
			tempData = "";
			do 
			{
				if (this.fLast != aArg[cnt + 0])
				{
					if ((tempData != null ? tempData.Length : 0) > 0)
					{
						tempData = (tempData + new string(fLast, 1));
						while ((tempData != null ? tempData.Length : 0) > 0)
						{
							tempData = SBStrUtils.__Global.StringSubstring(tempData, 1);
							if (SBStrUtils.__Global.StringStartsWith(aArg, tempData))
								break;
							cnt--;
						}
					}
					else
						cnt = 0;
				}
				// After a mismatch is resolved, the same character is tested against the new match
				// position, so it can extend the restarted match.
				if (cnt < 0)
					cnt = 0;
				if (this.fLast == aArg[cnt + 0])
				{
					tempData = (tempData + new string(fLast, 1));
					cnt++;
				}
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			while (cnt < (aArg != null ? aArg.Length : 0));
			if (cnt < (aArg != null ? aArg.Length : 0))
			{
				sPos = tempCurPos;
				NextChar();
			}
		}
		
		/// <summary>
		/// Matches the input against several entries of ExpectationsArray at once and returns the
		/// index of the longest one found, or -1. Bit i of cnt marks Expect[i] as still possible.
		/// For two candidates cnt starts at 3 (binary 11). A bit is cleared when its string
		/// mismatches, runs out, or completes, and a completion records result and fndPos.
		/// </summary>
		public int CheckForMulti(int[] Expect, bool Recall)
		{
			int result = 0;
			long initPos;
			long fndPos;
			int cnt;
			int charIndex;
			int maxCnt;
			int i;
			int i2;
			bool FF;
			result = -1;
			maxCnt = (Expect != null ? Expect.Length : 0);
			cnt = (1 << maxCnt) - 1;
			initPos = LastPos;
			fndPos = 0;
			// Remembers each pushed entry's current-character index so a rewind can replay pushed
			// data too.
			if (FPushedList != null)
			{
				int upper;
				upper = FPushedList.Count - 1;
				i2 = 0;
				if (i2 <= upper)
				{
					upper++;
					do 
					{
						((TPushedData) FPushedList[i2]).StoredPos = ((TPushedData) FPushedList[i2]).LastPos;
						i2++;
					}
					while (i2 != upper);
				}
			}
			result = -1;
			charIndex = 0;
			while (cnt > 0)
			{
				FF = false;
				int upper;
				upper = maxCnt - 1;
				i = 0;
				if (i <= upper)
				{
					upper++;
					do 
					{
						if ((cnt & (1 << i)) > 0)
						{
							if ((charIndex > __Global.ExpectationLengthArray[Expect[i]] - 1) || (__Global.ExpectationsArray[Expect[i]][charIndex] != fLast))
								cnt -= 1 << i;
							else
							{
								FF = true;
								if (charIndex == (__Global.ExpectationLengthArray[Expect[i]] - 1))
								{
									cnt -= 1 << i;
									result = Expect[i];
									fndPos = sPos;
								}
							}
						}
						i++;
					}
					while (i != upper);
				}
				// Stops once no candidate matched this character or the stream is at EOF.
				if (!FF || sEOF())
					break;
				charIndex++;
				NextChar();
			}
			// With Recall set or nothing found, this rewinds so the original current character is
			// current again and nothing is consumed.
			if (Recall || (result == -1))
			{
				sPos = initPos;
				if (FPushedList != null)
				{
					int upper;
					upper = FPushedList.Count - 1;
					i = 0;
					if (i <= upper)
					{
						upper++;
						do 
						{
							((TPushedData) FPushedList[i]).Pos = ((TPushedData) FPushedList[i]).StoredPos;
							i++;
						}
						while (i != upper);
					}
				}
				NextChar();
			}
			else if ((result > -1) && (fndPos < LastPos))
			{
				sPos = fndPos;
				NextChar();
			}
			return result;
		}
		
		/// <summary>
		/// Returns true if the input continues with aArg and, unless Recall is set, consumes it so
		/// that the following character is current. Any mismatch or a false result rewinds to the
		/// starting character. An empty aArg returns false.
		/// </summary>
		public bool CheckFor(string aArg, bool Recall = false)
		{
			bool result = false;
			long initPos;
			int i;
			initPos = LastPos;
			int upper;
			if (FPushedList != null)
			{
				upper = FPushedList.Count - 1;
				i = 0;
				if (i <= upper)
				{
					upper++;
					do 
					{
						((TPushedData) FPushedList[i]).StoredPos = ((TPushedData) FPushedList[i]).LastPos;
						i++;
					}
					while (i != upper);
				}
			}
			upper = (aArg != null ? aArg.Length : 0) - 1;
			i = 0;
			if (i <= upper)
			{
				upper++;
				do 
				{
					result = false;
					if (this.fLast != aArg[i])
						break;
					// At EOF the match counts only if this was aArg's last character, since
					// nothing further can be read.
					if (sEOF())
					{
						if (i == ((aArg != null ? aArg.Length : 0) - 1))
						{
							FLastCharUsed = true;
							result = true;
						}
						break;
					}
					result = true;
					NextChar();
					i++;
				}
				while (i != upper);
			}
			if (Recall || !result)
			{
				sPos = initPos;
				if (FPushedList != null)
				{
					upper = FPushedList.Count - 1;
					i = 0;
					if (i <= upper)
					{
						upper++;
						do 
						{
							((TPushedData) FPushedList[i]).Pos = ((TPushedData) FPushedList[i]).StoredPos;
							i++;
						}
						while (i != upper);
					}
				}
				NextChar();
			}
			return result;
		}
		
		/// <summary>
		/// Accumulates characters while aFunc accepts them; the first rejected character stays
		/// current.
		/// </summary>
		public string GetWhile(TElXMLValidationFunc aFunc)
		{
			string result = default;
			bufInit(ref result);
			while (aFunc(fLast))
			{
				bufAddChar(ref result, fLast);
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			bufFlush(ref result);
			return result;
		}
		
		/// <summary>
		/// Same as the delegate form, but the test is a bit mask checked against the character's
		/// XMLCharProps entry.
		/// </summary>
		public string GetWhile(int aCharKind)
		{
			string result = default;
			bufInit(ref result);
			while ((__Global.XMLCharProps[fLast] & aCharKind) > 0)
			{
				bufAddChar(ref result, fLast);
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			bufFlush(ref result);
			return result;
		}
		
		/// <summary>
		/// Accumulates characters until aFunc accepts one, which stays current; at EOF the last
		/// character is included.
		/// </summary>
		public string GetUntil(TElXMLValidationFunc aFunc)
		{
			string result = default;
			bufInit(ref result);
			while (!aFunc(fLast))
			{
				bufAddChar(ref result, fLast);
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			bufFlush(ref result);
			return result;
		}
		
		public string GetUntil(int aCharKind)
		{
			string result = default;
			bufInit(ref result);
			while ((__Global.XMLCharProps[fLast] & aCharKind) == 0)
			{
				bufAddChar(ref result, fLast);
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
			bufFlush(ref result);
			return result;
		}
		
		/// <summary>
		/// Advances without collecting until aFunc accepts the current character or EOF is reached.
		/// </summary>
		public void GetUntilSkip(TElXMLValidationFunc aFunc)
		{
			while (!aFunc(fLast))
			{
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
		}
		
		public void GetUntilSkip(int aCharKind)
		{
			while ((__Global.XMLCharProps[fLast] & aCharKind) == 0)
			{
				if (sEOF())
				{
					FLastCharUsed = true;
					break;
				}
				NextChar();
			}
		}
		
		/// <summary>
		/// Returns false and leaves aArg unchanged when the current character fails isXMLnmtok1.
		/// Otherwise aArg gets that character plus the following run whose XMLCharProps include bit
		/// 128.
		/// </summary>
		public bool GetNMtok(ref string aArg)
		{
			bool result = false;
			if (!__Global.isXMLnmtok1(fLast))
				return result;
			aArg = new string(fLast, 1);
			NextChar();
			aArg = aArg + GetWhile(128);
			result = true;
			return result;
		}
		
		/// <summary>
		/// The document codec's read position, routed through the virtual getSPos and setSPos;
		/// setting it only moves the codec and does not change fLast.
		/// </summary>
		public long sPos
		{
			get
			{
				return getSPos();
			}
			
			set
			{
				setSPos(value);
			}
			
		}
		
		public long LastPos
		{
			get
			{
				return fLastPos;
			}
		}
		
		public char Last
		{
			get
			{
				return fLast;
			}
		}
		
		public bool NormalizeNEL
		{
			get
			{
				return FNormalizeNEL;
			}
			
			set
			{
				FNormalizeNEL = value;
			}
			
		}
		
		public TElXMLCodec OEnc
		{
			get
			{
				return fOEnc;
			}
			
			set
			{
				fOEnc = value;
			}
			
		}
	}
	
	
	/// <summary>
	/// A processing instruction, which keeps its target, its text, and the whitespace between them
	/// so saving in mode 0 can reproduce the source.
	/// </summary>
	public class TElXMLDOMProcessingInstruction : TElXMLDOMNode
	{
		protected internal string fNodeName;
		protected internal string fNodeValue;
		protected internal string FWhitespace;
		
		protected internal override int GetNodeType()
		{
			return ((int)(EBaseNodeType.ntProcessingInstruction));
		}
		
		protected internal override string GetLocalName()
		{
			return fNodeName;
		}
		
		protected internal override string GetNodeValue()
		{
			return fNodeValue;
		}
		
		protected internal override void SetNodeValue(string aValue)
		{
			fNodeValue = aValue;
		}
		
		protected internal TElXMLDOMProcessingInstruction(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fNodeValue = SBXMLDefs.__Global.EmptyXMLString;
			FWhitespace = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		/// <summary>
		/// On reload it seeks to the recorded start and reads again, and on first parse it records
		/// the start. The target must be a name and any case of "xml" is rejected. For "&lt;?a
		/// b?&gt;" the target is "a", Whitespace is two spaces and the text is "b". Text with no
		/// preceding whitespace raises an error.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool result = false;
			if (aReload)
			{
				this.Parser().sPos = fPosInStream;
				this.Parser().NextChar();
			}
			else
				fPosInStream = (int) this.Parser().LastPos;
			if (this.Parser().CheckFor("<?", false))
			{
				if (!this.Parser().GetNMtok(ref fNodeName))
					this.Parser().RaiseExc("TElXMLDOMProcessingInstruction: name missed");
				if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLowerInvariant(fNodeName), "xml"))
					this.Parser().RaiseExc("you can't use \"<?xml\" here");
				FWhitespace = this.Parser().GetWhile(1);
				fNodeValue = this.Parser().UntilString("?>", false);
				if ((((fNodeValue != null ? fNodeValue.Length : 0) > 0) && (FWhitespace != null ? FWhitespace.Length : 0) == 0))
					this.Parser().RaiseExc("TElXMLDOMProcessingInstruction: blank expected");
				result = true;
			}
			else
				this.Parser().RaiseExc("TElXMLDOMProcessingInstruction: invalid PI signature");
			fLenInStream = (int) (this.Parser().LastPos - fPosInStream);
			return result;
		}
		
		/// <summary>
		/// Mode 0 writes the stored whitespace, or one space if none was kept and text exists.
		/// Other modes write a single space and add a line break on the side facing the document
		/// element when the instruction sits at the document's top level.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
		{
			TElXMLDOMElement prnt;
			if ((object) ParentNode is TElXMLDOMDocument)
				prnt = (ParentNode as TElXMLDOMDocument).DocumentElement;
			else
				prnt = null;
			if ((aMethod != 0) && (prnt != null) && (prnt.RelativeIndex < RelativeIndex))
				this.Parser().Write('\n');
			this.Parser().Write("<?");
			this.Parser().Write(fNodeName);
			if (aMethod == 0)
			{
				if ((FWhitespace != null ? FWhitespace.Length : 0) > 0)
					this.Parser().Write(FWhitespace);
				if ((fNodeValue != null ? fNodeValue.Length : 0) > 0)
				{
					if ((FWhitespace != null ? FWhitespace.Length : 0) == 0)
						this.Parser().Write(' ');
					this.Parser().Write(fNodeValue);
				}
			}
			else
			{
				if ((fNodeValue != null ? fNodeValue.Length : 0) > 0)
				{
					this.Parser().Write(' ');
					this.Parser().Write(fNodeValue);
				}
			}
			this.Parser().Write("?>");
			if ((aMethod != 0) && (prnt != null) && (prnt.RelativeIndex > RelativeIndex))
				this.Parser().Write('\n');
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref fNodeValue);
			SBUtils.__Global.ReleaseString(ref fNodeName);
			SBUtils.__Global.ReleaseString(ref FWhitespace);
			base.Destroy();
		}
		
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMNode result = new TElXMLDOMProcessingInstruction(aCloneOwner);
			(result as TElXMLDOMProcessingInstruction).fNodeName = fNodeName;
			(result as TElXMLDOMProcessingInstruction).fNodeValue = fNodeValue;
			(result as TElXMLDOMProcessingInstruction).FWhitespace = FWhitespace;
			return result;
		}
		
		public string Target
		{
			get
			{
				return GetLocalName();
			}
		}
		
		public string Data
		{
			get
			{
				return GetNodeValue();
			}
		}
		
		public string Whitespace
		{
			get
			{
				return FWhitespace;
			}
			
			set
			{
				FWhitespace = value;
			}
			
		}
	}
	
	
	public class TElXMLDOMComment : TElXMLDOMCharacterData
	{
		protected internal override int GetNodeType()
		{
			return ((int)(EBaseNodeType.ntComment));
		}
		
		protected internal override string GetLocalName()
		{
			return "#comment";
		}
		
		protected internal override short GetDelayLoadModeType()
		{
			return (short) TDelayedLoadModes.dlmCommentDelayedLoad;
		}
		
		protected internal TElXMLDOMComment(TElXMLDOMDocument aOwner) : base(aOwner)
		{
		}
		
		/// <summary>
		/// Without the comment delayed-load bit in Mode, the first parse skips the text and leaves
		/// fLoaded false. A reload without that bit returns true and does nothing. With the bit,
		/// the text up to "--&gt;" is read into fNodeValue.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool result = false;
			if (aReload)
			{
				if ((Mode & (short) TDelayedLoadModes.dlmCommentDelayedLoad) != (short) TDelayedLoadModes.dlmCommentDelayedLoad)
				{
					result = true;
					return result;
				}
				this.Parser().sPos = fPosInStream;
				this.Parser().NextChar();
			}
			else
				fPosInStream = (int) this.Parser().LastPos;
			if (this.Parser().CheckFor("<!--", false))
			{
				if ((Mode & (short) TDelayedLoadModes.dlmCommentDelayedLoad) != (short) TDelayedLoadModes.dlmCommentDelayedLoad)
				{
					this.Parser().UntilStringSkip("-->");
					fLoaded = false;
				}
				else
				{
					fNodeValue = this.Parser().UntilString("-->", false);
					fLoaded = true;
				}
				result = true;
			}
			else
				this.Parser().RaiseExc("TElXMLDOMComment: invalid comment signature");
			fLenInStream = (int) (this.Parser().LastPos - fPosInStream);
			return result;
		}
		
		protected internal override void InternalSaveToStream(short aMethod)
		{
			TElXMLDOMElement prnt;
			bool WiL;
			// Only these five methods write comments; any other method writes nothing for this
			// node.
			if ((aMethod == 0) || (aMethod == 5) || (aMethod == 2) || (aMethod == 7) || (aMethod == 4))
			{
				WiL = false;
				// If the text was skipped at parse time, it is reloaded from the stream for this
				// write and cleared again afterwards, so the node stays unloaded.
				if (!fLoaded)
				{
					ReloadData(7);
					WiL = true;
				}
				if ((object) ParentNode is TElXMLDOMDocument)
					prnt = (ParentNode as TElXMLDOMDocument).DocumentElement;
				else
					prnt = null;
				if ((aMethod != 0) && (prnt != null) && (prnt.RelativeIndex < RelativeIndex))
					this.Parser().Write('\n');
				this.Parser().Write("<!--");
				this.Parser().Write(fNodeValue);
				this.Parser().Write("-->");
				if ((aMethod != 0) && (prnt != null) && (prnt.RelativeIndex > RelativeIndex))
					this.Parser().Write('\n');
				if (WiL)
				{
					fNodeValue = "";
					fLoaded = false;
				}
			}
		}
		
		/// <summary>
		/// Reloads skipped text just long enough to copy it into the clone, then discards it again.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMNode result = null;
			bool WiL;
			WiL = false;
			if (!fLoaded)
			{
				ReloadData(7);
				WiL = true;
			}
			result = new TElXMLDOMComment(aCloneOwner);
			(result as TElXMLDOMComment).fNodeValue = fNodeValue;
			if (WiL)
			{
				fNodeValue = "";
				fLoaded = false;
			}
			return result;
		}
	}
	
	
	/// <summary>
	/// Holds entity name, identifiers and notation name; it does not parse and writes nothing
	/// itself.
	/// </summary>
	public class TElXMLDOMEntity : TElXMLDOMNode
	{
		protected internal string fNodeName;
		protected internal string fPublicID;
		protected internal string fSystemID;
		protected internal string fNotationName;
		
		protected internal override int GetNodeType()
		{
			return ((int)(EBaseNodeType.ntEntity));
		}
		
		protected internal override string GetLocalName()
		{
			return fNodeName;
		}
		
		protected internal TElXMLDOMEntity(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fPublicID = SBXMLDefs.__Global.EmptyXMLString;
			fSystemID = SBXMLDefs.__Global.EmptyXMLString;
			fNotationName = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			return false;
		}
		
		protected internal override void InternalSaveToStream(short aMethod)
		{
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref fNodeName);
			SBUtils.__Global.ReleaseString(ref fPublicID);
			SBUtils.__Global.ReleaseString(ref fSystemID);
			SBUtils.__Global.ReleaseString(ref fNotationName);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the four string fields into a new entity owned by aCloneOwner; Deep has no
		/// effect.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMEntity result = new TElXMLDOMEntity(aCloneOwner);
			result.fNodeName = this.fNodeName;
			result.fPublicID = this.fPublicID;
			result.fSystemID = this.fSystemID;
			result.fNotationName = this.fNotationName;
			TElXMLDOMNode node = result;
			return node;
		}
		
		public string PublicID
		{
			get
			{
				return this.fPublicID;
			}
		}
		
		public string SystemID
		{
			get
			{
				return this.fSystemID;
			}
		}
		
		public string NotationName
		{
			get
			{
				return this.fNotationName;
			}
		}
	}
	
	
	public class TElXMLDOMCDATASection : TElXMLDOMText
	{
		
		protected internal override int GetNodeType()
		{
			return ((int)(EBaseNodeType.ntCDATA));
		}
		
		protected internal override string GetLocalName()
		{
			return "#CDATA-section";
		}
		
		protected internal override short GetDelayLoadModeType()
		{
			return (short) TDelayedLoadModes.dlmCDATADelayedLoad;
		}
		
		protected internal TElXMLDOMCDATASection(TElXMLDOMDocument aOwner) : base(aOwner)
		{
		}
		
		/// <summary>
		/// Same scheme as comments, using the CDATA delayed-load bit and the "&lt;![CDATA[" and
		/// "]]&gt;" delimiters.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			bool result = false;
			if (aReload)
			{
				if ((Mode & (short) TDelayedLoadModes.dlmCDATADelayedLoad) != (short) TDelayedLoadModes.dlmCDATADelayedLoad)
				{
					result = true;
					return result;
				}
				this.Parser().sPos = fPosInStream;
				this.Parser().NextChar();
			}
			else
				fPosInStream = (int) this.Parser().LastPos;
			if (this.Parser().CheckFor("<![CDATA[", false))
			{
				if ((Mode & (short) TDelayedLoadModes.dlmCDATADelayedLoad) != (short) TDelayedLoadModes.dlmCDATADelayedLoad)
				{
					this.Parser().UntilStringSkip("]]>");
					fLoaded = false;
				}
				else
				{
					fNodeValue = this.Parser().UntilString("]]>", false);
					fLoaded = true;
				}
				result = true;
			}
			else
				this.Parser().RaiseExc("TElXMLDOMCDATASection: invalid CDATA signature");
			fLenInStream = (int) (this.Parser().LastPos - fPosInStream);
			return result;
		}
		
		protected internal override void InternalSaveToStream(short aMethod)
		{
			bool WiL;
			
			WiL = false;
			if (!fLoaded)
			{
				ReloadData(7);
				WiL = true;
			}
			// Methods 0 and 5 keep the CDATA wrapper. Every other method hands the raw text to
			// NormalizeAndSaveTextToStream, so it is written as ordinary text.
			if ((aMethod == 0) || (aMethod == 5))
			{
				this.Parser().Write("<![CDATA[");
				this.Parser().Write(fNodeValue);
				this.Parser().Write("]]>");
			}
			else
				NormalizeAndSaveTextToStream(fNodeValue, aMethod);
			if (WiL)
			{
				fNodeValue = "";
				fLoaded = false;
			}
		}
		
		/// <summary>
		/// Like the comment clone: skipped text is reloaded, copied into the clone, then dropped
		/// from this node.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMNode result = null;
			bool WiL;
			WiL = false;
			if (!fLoaded)
			{
				ReloadData(7);
				WiL = true;
			}
			result = new TElXMLDOMCDATASection(aCloneOwner);
			(result as TElXMLDOMCDATASection).fNodeValue = fNodeValue;
			if (WiL)
			{
				fNodeValue = "";
				fLoaded = false;
			}
			return result;
		}
	}
	internal class tRandomData2 : tRandomData
	{
		internal string s3;
		/// <summary>
		/// Releases s3 before the base class releases its own fields.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref s3);
			base.Destroy();
		}
	}
}
