/*
 * Checks DKIM-Signature header fields on a mail message. Reset empties the state. ProcessHeader
 * turns each usable signature field into a TElDKSignature and feeds the header fields it names to
 * that signature's header hash. ProcessBodyLine then feeds each canonicalized body line to one
 * signature's body hash. Verify adds the signature field itself to the header hash, asks the
 * signature to check against a DNS key record, and then applies identity checks. FState enforces
 * this order. ProcessMessage runs the whole sequence from a stream, and calls and getters return
 * small integer codes.
 */
using System;
using System.IO;
using System.Text;
using SBDomainKeysInternals;

namespace SBDomainKeys
{
		
	public class TElDomainKeysVerifier : TElDomainKeysClass
	{
		private bool FDisposed;
		
		/// <summary>
		/// Accepted signatures in the order their fields appear in the header; ProcessBodyLine,
		/// Verify and the indexer all address them by position in this array.
		/// </summary>
		private TElDKSignature[] FSignatures;

		/// <summary>
		/// Per-signature count of empty body lines not yet hashed. It is sized in ProcessHeader to
		/// match FSignatures and is set to null by Reset.
		/// </summary>
		private int[] FSigEmptyLines;
		/// <summary>
		/// Holds sdkvsafter_init until ProcessHeader succeeds and sdkvsafter_header afterwards;
		/// ProcessHeader and ProcessBodyLine each refuse to run in the other state.
		/// </summary>
		private short FState;

		private SBMIME.TElMessageHeader FParsedHeader;
		/// <summary>
		/// Raw copy of the header lines, kept so that Verify can hash the signature field later.
		/// </summary>
		private SBStringList.TElStringList FHeaders;

		/// <summary>
		/// d= and i= of the most recently examined signature field; each new field overwrites them.
		/// </summary>
		private string FDomain;
		private string FUserIdentity;			
		
		private TElDKSignature FReadSignature(int Index)
		{
			// Any index at or past the end of the array yields null instead of an exception.
			TElDKSignature result = (Index + 1 > (FSignatures != null ? FSignatures.Length : 0)) ? null : FSignatures[Index];
			return result;
		}

		private int FGetSignaturesCount()
		{
			int result = FSignatures != null ? FSignatures.Length : 0;
			return result;
		}
		
		protected bool ExtractAddressDomain(string FieldBody, out string Domain, out string Addr)
		{
			bool result = false;
			Domain = "";
			Addr = "";
			SBMIME.TElMailAddressList addr = new SBMIME.TElMailAddressList();
            try
            {
                if (addr.Parse(FieldBody) != 0)
                    return result;

                if (addr.Count == 0)
                    return result;

                Domain = addr.GetAddress(0).Address.ToLower();
                Addr = Domain;
            }
            finally
            {
                // The object-typed temporary is needed because FreeAndNil takes a ref parameter,
                // which must match the variable's type exactly.
                object tmp = addr; SBUtils.__Global.FreeAndNil(ref tmp); addr = (SBMIME.TElMailAddressList)tmp;
            }
			
			int p = SBStrUtils.__Global.StringIndexOf(Domain, '@');
			if (p < 0)
				return result;
			
			Domain = Domain.Substring(p + 1);
			result = true;
			return result;
		}


		/// <summary>
		/// Builds a copy of the header with folded lines joined. For each name in the signature's
		/// h= list, it takes the lowest remaining field with that name, removes it from the copy,
		/// and hashes its canonical form into the header hash.
		/// </summary>
		protected void HashHeader(SBStringList.TElStringList Header, TElDKSignature Signature)
		{
			int i;
			int k;
			string fname_w_col;
			string ss;
			{
				SBStringList.TElStringList joinedHdr =new SBStringList.TElStringList();
				joinedHdr.Clear();
				joinedHdr.Assign(Header);
				
				// k indexes the current logical field and i the next raw line; a line starting
				// with a tab or space is appended to field k with its CRLF. ["Subject: a", " b",
				// "To: x"] becomes ["Subject: a\r\n b", "To: x"].
				i = 1; k = 0;
				
				while (i < joinedHdr.Count)
				{
					if (i <= joinedHdr.Count - 1 && (joinedHdr[i] != null ? joinedHdr[i].Length : 0) > 0
							&& (joinedHdr[i].StartsWith("\t") || joinedHdr[i].StartsWith(" ") ))
					{
						joinedHdr[k] = joinedHdr[k] + "\r\n" + joinedHdr[i];
						joinedHdr.RemoveAt(i);
					}
					else
					{
						k++;
						i++;
					}
				}
				
				String[] Fields = SBStrUtils.__Global.StringSplit(Signature.FHeaderFields, ':', true);
				if (Fields != null)
				{
					for (k=0; k < Fields.Length; k++) 
					{
						fname_w_col = Fields[k] + ":";
						// The search runs bottom-up and matches the "name:" prefix ignoring case.
						for (i=joinedHdr.Count-1; i >=0; i--)
						{
							ss = joinedHdr[i];
							if (SBStrUtils.__Global.StringStartsWith(ss, fname_w_col, true))
							{
								// Because the matched field is removed, a name listed twice in h=
								// hashes the next instance further up, and a name with no
								// remaining instance adds nothing.
								joinedHdr.RemoveAt(i);
								
								if (Signature.HeaderCanonicalization == TSBDKCanonicalizationAlgorithm.ica_simple)
								{
									// In simple mode the field is hashed exactly as it appears,
									// folds included, followed by CRLF.
									ss += "\r\n";
									AddHash(Signature, SBUtils.__Global.BytesOfString(ss), false);
								}
								else
								{
									// The value starts right after the colon; the relaxed form is
									// then the lowercased name, the value with whitespace runs
									// collapsed, and a CRLF.
									ss = __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringSubstring(ss, ( fname_w_col!=null ? fname_w_col.Length : 0 )));
									// A leading space left after canonicalization is dropped; an
									// empty value is kept as is.
									if (!SBStrUtils.__Global.StringIsEmpty(ss) && ss[0] == ' ')
										ss = SBStrUtils.__Global.StringSubstring(ss, 1);

									// For example, "SUBJECT:  Hi  there" hashes as "subject:Hi
									// there\r\n".
									ss = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringToLower(fname_w_col)) + ss + "\r\n";
									AddHash(Signature, SBUtils.__Global.BytesOfString(ss), false);
								}
								// Only one instance is consumed for each listed name.
								break;
							}
						}
					}
				}
				SBUtils.__Global.ReleaseArray(ref Fields);
			}
		}
		
		/// <summary>
		/// Unfolds the header the same way HashHeader does and finds the signature field by its b=
		/// value. It hashes that field with the b= value cut out and no trailing CRLF, then marks
		/// the signature as Hashed.
		/// </summary>
		protected void HashSignature(SBStringList.TElStringList Header, TElDKSignature Signature)
		{
			SBStringList.TElStringList JoinedHeader;
			{
				JoinedHeader = new SBStringList.TElStringList();
				JoinedHeader.Clear();
				JoinedHeader.Assign(Header);
				
				int i = 1; int k = 0;
				
				while (i < JoinedHeader.Count)
				{
					if (i <= JoinedHeader.Count - 1 && (JoinedHeader[i] != null ? JoinedHeader[i].Length : 0) > 0
							&& (JoinedHeader[i].StartsWith("\t") || JoinedHeader[i].StartsWith(" ") ))
					{
						JoinedHeader[k] = JoinedHeader[k] + "\r\n" + JoinedHeader[i];
						JoinedHeader.RemoveAt(i);
					}
					else
					{
						k++;
						i++;
					}
				}


				if (Signature.FSignatureField != null)
				{
					string s;
					
					string sig = Signature.FSignatureField.GetParamValue("b");
					
					i = 0;
					// The whitespace-stripped line is searched for the b= value; if no line
					// contains it, the method returns and Hashed stays false.
					while (i < JoinedHeader.Count && SBStrUtils.__Global.StringIndexOf(__Global.RemoveWhiteSpaces(JoinedHeader[i]), sig) < 0)
						i++;
					if (i >= JoinedHeader.Count)
						return;
					
					string fname_w_col = "DKIM-Signature:";
					if (Signature.HeaderCanonicalization == TSBDKCanonicalizationAlgorithm.ica_simple)
						s = JoinedHeader[i];
					else
					{
						// The cut assumes the line begins with a name exactly as long as
						// "DKIM-Signature:".
						s = __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringSubstring(JoinedHeader[i], ( fname_w_col!=null ? fname_w_col.Length : 0 ), ( JoinedHeader[i]!=null ? JoinedHeader[i].Length : 0 )));
						if (!SBStrUtils.__Global.StringIsEmpty(s) && s[0] == ' ')
							s = SBStrUtils.__Global.StringSubstring(s, 1, s.Length);

						s = __Global.LowerCase(fname_w_col) + s;
					}
					// Removing the value means the hash covers the field as if b= were empty.
					s = s.Replace(sig, "");
					AddHash(Signature, SBUtils.__Global.BytesOfString(s), false);

					Signature.Hashed = true;
				}
			}
		}

		
		/// <summary>
		/// An empty body line adds just CRLF to the hash.
		/// </summary>
		protected void HashEmptyLine(TElDKSignature Signature, bool BodyHash)
		{
			AddHash(Signature, (byte[])SBConstants.__Global.CRLFByteArray, BodyHash);
		}

		/// <summary>
		/// BodyHash selects between the body hash (the _L objects) and the header hash of the
		/// signature's digest; any other algorithm value adds nothing.
		/// </summary>
		protected void AddHash(TElDKSignature Signature, byte[] Data, bool BodyHash)
		{
			switch (Signature.DigestAlgorithm)
			{
				case TSBDKDigestAlgorithm.SHA1:
					if (BodyHash)
						Signature.FHashSHA1_L.Update(Data);
					else
						Signature.FHashSHA1.Update(Data);
					break;
				case TSBDKDigestAlgorithm.SHA256:
					if (BodyHash)
						Signature.FHashSHA256_L.Update(Data);
					else
						Signature.FHashSHA256.Update(Data);
					break;
			}
		}

		/// <summary>
		/// Frees the parsed header, the raw header list and every signature once; FDisposed makes
		/// repeated calls return early, and the base class is disposed even if freeing throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (FDisposed)
				return;

			try
			{
				if (Disposing)
				{
					object tmp = FParsedHeader; SBUtils.__Global.FreeAndNil(ref tmp); FParsedHeader = (SBMIME.TElMessageHeader)tmp;
					tmp = FHeaders; SBUtils.__Global.FreeAndNil(ref tmp); FHeaders = (SBStringList.TElStringList)tmp;
					for (int i = 1, count = ((FSignatures != null ? FSignatures.Length : 0)); i <= count; i++)
					{
						tmp = FSignatures[i - 1]; SBUtils.__Global.FreeAndNil(ref tmp); FSignatures[i - 1] = (TElDKSignature)tmp;
					}
				}
				
				FDisposed = true;
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}
		
		/// <summary>
		/// Creates the header holders with address parsing turned off, then calls Reset so the
		/// verifier starts with state sdkvsafter_init and no signatures.
		/// </summary>
		public TElDomainKeysVerifier(SBBaseClasses.TSBComponentBase AOwner)
		{
            FHeaders = new SBStringList.TElStringList();
            FParsedHeader = new SBMIME.TElMessageHeader();
            FParsedHeader.ParseAddresses = false;
			
			FDisposed = false;
			
			FSignatures = new TElDKSignature[0]; Reset();
		}
		
		/// <summary>
		/// Returns 1 if the state is wrong, 2 if the header cannot be parsed, 9 if t= or x= is
		/// non-numeric, 4 if no signature was accepted, and 0 on success. This succeeds only once
		/// per Reset, because success moves the state on.
		/// </summary>
		public int ProcessHeader(SBStringList.TElStringList Header)
		{
			int result;
			SBMIME.TElMessageHeaderField Field;
			int i, k;
			string keyword;
			SBStringList.TElStringList keywords;
			string s;
			TElDKSignature tmpsig;
			
			if (FState != TSBDomainKeysVerifierState.sdkvsafter_init)
			{
				result = 1;
				return result;
			}

			try
			{
				FHeaders.Assign(Header);
			
				s = "us-ascii";
				if (FParsedHeader.Parse(SBUtils.__Global.AnsiStringOfString(Header.Text), ref s, false) != 0)
				{
					result = 2;
					return result;
				}
				
				// The loop visits field indexes 0 to Count-1: k becomes Count and the loop stops
				// when i reaches it.
				k = FParsedHeader.HeaderFields.Count - 1;
				i = 0;
				if (i <= k)
				{
					k++;
					do
					{
						Field = FParsedHeader.GetField(i); if (Field != null && string.Compare(Field.Name, "DKIM-Signature", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
						{
							StringBuilder t = new StringBuilder(__Global.ExtractParamValue(Field, "h"));
							
							FDomain = __Global.ExtractParamValue(Field, "d");
							// A field without d= is skipped. The i++ here is needed because
							// continue in a do-while jumps to the condition and bypasses the later
							// increment.
							if (SBStrUtils.__Global.StringIsEmpty(FDomain))
							{
								i++;
								continue;
							}
							
							FUserIdentity = __Global.ExtractParamValue(Field, "i");
							// With no i=, the identity defaults to "@" plus the domain, so
							// d=example.com gives "@example.com".
							if (SBStrUtils.__Global.StringIsEmpty(FUserIdentity))
								FUserIdentity = "@" + FDomain;

							// The h= value is split on ':' and each part is trimmed, so "from :
							// to:subject" gives from, to and subject; a field with an empty h= is
							// skipped.
							if (t.Length > 0)
							{
								keywords = new SBStringList.TElStringList();
								while (t!=null && t.Length > 0)
								{
									int q = t.ToString().IndexOf(':');
									if (q < 0)
									{
										keyword = t.ToString();
										t = null;
									}
									else
									{
										keyword = t.ToString().Substring(0, q - 0);
										t = t.Remove(0, q + 1);
									}
									keywords.Add(SBStrUtils.__Global.StringTrim(keyword));
									
								}
								if (keywords.Count > 0)
								{
									keywords.Sort();
									tmpsig = new TElDKSignature();
									// A nonzero result from ParseSignature frees the candidate and
									// leaves the array unchanged.
									result = __Global.ParseSignature(Field, tmpsig);
									
									if (result == 0)
									{
										object sigs = FSignatures;
										// The array grows by one for each accepted signature.
										SBUtils.__Global.SetLength(ref sigs, (FSignatures != null ? FSignatures.Length : 0) + 1);
										FSignatures = (TElDKSignature[])sigs;
										FSignatures[(FSignatures != null ? FSignatures.Length : 0) - 1] = tmpsig;
										tmpsig.FAvailable = true;
										tmpsig.FIndex = i;
										tmpsig.BodyHashLimit = __Global.ExtractParamValue(Field, "l");
										tmpsig.VerifierBodyHashLimit = __Global.ExtractParamValue(Field, "bh");
										tmpsig.FSignatureField = Field.Clone();
										tmpsig.Domain = FDomain;
										
										s = __Global.ExtractParamValue(Field, "t");
										// t= and x= are read only when non-empty and at most 12
										// characters long. A non-numeric value returns 9 at once,
										// before any header hashing, and signatures already added
										// stay in the array.
										if (s != "" && (s != null ? s.Length : 0) <= 12)
										{
											if (!__Global.IsNumeric(s))
											{
												result = 9;
												return result;
											}
											tmpsig.SignatureTime = __Global.GetDateTimeFromSecondsCount((uint)SBStrUtils.__Global.StrToInt64(s));
										}
										
										s = __Global.ExtractParamValue(Field, "x");
										if (s != "" && (s != null ? s.Length : 0) <= 12)
										{
											if (!__Global.IsNumeric(s))
											{
												result = 9;
												return result;
											}
											tmpsig.SignatureExpired = __Global.GetDateTimeFromSecondsCount((uint)SBStrUtils.__Global.StrToInt64(s));
										}
									}
									else
									{
										object tmp = tmpsig; SBUtils.__Global.FreeAndNil(ref tmp); tmpsig = (TElDKSignature)tmp;
									}
								}
							}
						}
						i++;
					} while (i != k);
				}
				if ((FSignatures != null ? FSignatures.Length : 0) == 0)
				{
					result = 4;
					return result;
				}
			}
			finally
			{}
		
			// Header hashing is done only after every signature field has been collected, and each
			// signature's h= list is applied to the full original header.
			k = (FSignatures != null ? FSignatures.Length : 0) - 1;
			i = 0;
			if (i <= k)
			{
				k++;
				do
				{
					HashHeader(Header, FSignatures[i]);
					i++;
				} while (i != k);
			}
			FSigEmptyLines = new int[FSignatures.Length];
			FState = TSBDomainKeysVerifierState.sdkvsafter_header;

			result = 0;
			return result;
		}
		
		/// <summary>
		/// Splits the text into lines through the list's Text property, runs the list overload, and
		/// frees the list on every path.
		/// </summary>
		public int ProcessHeader(string Source)
		{
			int result;
			SBStringList.TElStringList h = new SBStringList.TElStringList();
            try
            {
                h.Text = Source;
                result = ProcessHeader(h);
            }
            finally
            {
                object tmp = h; SBUtils.__Global.FreeAndNil(ref tmp); h = (SBStringList.TElStringList)tmp;
            }
			
			return result;
		}
		
		/// <summary>
		/// Returns 1 before the header has been processed and 4 for an index past the end. Empty
		/// lines are only counted. They are hashed as CRLFs just before the next non-empty line, so
		/// empty lines at the end are never hashed: "a","","","b" hashes "a\r\n\r\n\r\nb\r\n".
		/// </summary>
		public int ProcessBodyLine(string S, int SignatureIndex)
		{
			int result;
			string NormalizedLine;
			StringBuilder SLSimple;
			StringBuilder SLRelaxed;
			SBMath.TLInt MaxBytesToHash;
			int c;
			byte[] Dat = null;
			
			if (FState != TSBDomainKeysVerifierState.sdkvsafter_header)
			{
				result = 1;
				return result;
			}
		
			if (SignatureIndex + 1 > (FSignatures != null ? FSignatures.Length : 0))
			{
				result = 4;
				return result;
			}
			
			if (FSignatures[SignatureIndex].BodyCanonicalization == TSBDKCanonicalizationAlgorithm.ica_relaxed)
				NormalizedLine = __Global.RemoveWhiteSpaces(S);
			else
				NormalizedLine = S;
			

			// A line holding only CRLF counts as empty.
			if (NormalizedLine == "\r\n")
				NormalizedLine = "";

			
			SBUtils.__Global.SetLength(ref Dat, 0);
			SBMath.__Global.LCreate(out MaxBytesToHash);
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(NormalizedLine))
				{
					FSigEmptyLines[SignatureIndex]++;
				}
				else
				{
					while (FSigEmptyLines[SignatureIndex] > 0)
					{
						// With an l= limit, each pending CRLF is hashed only if done+2 stays
						// within the limit; the count drops either way.
						if (!SBMath.__Global.LNull(FSignatures[SignatureIndex].FBodyHashLimit))
						{
							SBMath.__Global.LInit(ref MaxBytesToHash, "2");
							SBMath.__Global.LAdd(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashDone, ref MaxBytesToHash);
							if (!SBMath.__Global.LGreater(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashLimit))
							{
								SBMath.__Global.LInit(ref MaxBytesToHash, "2");
								SBMath.__Global.LAdd(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashDone, ref FSignatures[SignatureIndex].FBodyHashDone);
								HashEmptyLine(FSignatures[SignatureIndex], true);
							}
						}
						else
							HashEmptyLine(FSignatures[SignatureIndex], true);
						
						FSigEmptyLines[SignatureIndex]--;
					}
					
					// SLSimple holds the whitespace-reduced text and feeds relaxed mode; SLRelaxed
					// holds the raw text and feeds simple mode. Both end with CRLF.
					SLSimple = new StringBuilder(__Global.RemoveWhiteSpaces(S));
					SLSimple.Append("\r\n");

					SLRelaxed = new StringBuilder(S);
					SLRelaxed.Append("\r\n");

					// c becomes the byte length of the canonical line including its CRLF.
					switch (FSignatures[SignatureIndex].BodyCanonicalization)
					{
						case TSBDKCanonicalizationAlgorithm.ica_simple:
							c = SLRelaxed.Length;
							break;
						case TSBDKCanonicalizationAlgorithm.ica_relaxed:
							c = SLSimple.Length;
							break;
						default:
							c = 0;
							break;
					}
					
					// The length arithmetic uses big integers initialised from hex strings;
					// DecToHex and HexToInt convert back and forth. If done+c would pass the
					// limit, c is cut to limit-done. With limit 100, done 95 and a 10-byte line, c
					// becomes 5 and done becomes 100. Later lines then hash zero bytes.
					if (!SBMath.__Global.LNull(FSignatures[SignatureIndex].FBodyHashLimit))
					{
						SBMath.__Global.LInit(ref MaxBytesToHash, SBMath.__Global.DecToHex((uint)c));
						SBMath.__Global.LAdd(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashDone, ref MaxBytesToHash);
						if (SBMath.__Global.LGreater(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashLimit))
						{
							SBMath.__Global.LSub(FSignatures[SignatureIndex].FBodyHashLimit, FSignatures[SignatureIndex].FBodyHashDone, ref MaxBytesToHash);
							c = __Global.HexToInt(SBMath.__Global.LToStr(MaxBytesToHash));
						}

						SBMath.__Global.LInit(ref MaxBytesToHash, SBMath.__Global.DecToHex((uint)c));
						SBMath.__Global.LAdd(MaxBytesToHash, FSignatures[SignatureIndex].FBodyHashDone, ref FSignatures[SignatureIndex].FBodyHashDone);
					}

					switch (FSignatures[SignatureIndex].BodyCanonicalization)
					{
						case TSBDKCanonicalizationAlgorithm.ica_simple:
							Dat = SBUtils.__Global.BytesOfString(SLRelaxed.ToString());
							// Truncates the bytes to c; without a limit c is the full length, so
							// nothing is cut.
							SBUtils.__Global.SetLength(ref Dat, c);
							AddHash(FSignatures[SignatureIndex], Dat, true);
							break;
						case TSBDKCanonicalizationAlgorithm.ica_relaxed:
							Dat = SBUtils.__Global.BytesOfString(SLSimple.ToString());
							SBUtils.__Global.SetLength(ref Dat, c);
							AddHash(FSignatures[SignatureIndex], Dat, true);
							break;
					}
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref MaxBytesToHash);
			}
			
			result = 0;
			return result;
		}
		
		/// <summary>
		/// Calls Reset, reads the stream in 1024-byte chunks and splits the text on CRLF. Lines up
		/// to and including the first empty line go to ProcessHeader; every later line goes to
		/// ProcessBodyLine for every signature. A failing call's code is returned at once.
		/// </summary>
		public int ProcessMessage(Stream Stream)
		{
			int result;
			StringBuilder FStrEol;
			byte[] b;
			string s;
			long POS;
			int c, l;
			SBStringList.TElStringList hdr;
			int i;
			
			result = 7;

			Reset();

			POS = Stream.Position;
			hdr = new SBStringList.TElStringList();
			
			try
			{
				FStrEol = new StringBuilder();

				while (true)
				{
					b = new byte[1024];
					c = Stream.Read(b, 0, (b!=null ? b.Length : 0));
					SBUtils.__Global.SetLength(ref b, c);
					
					if (c == 0)
					{
						// A zero-byte read counts as the end only at Stream.Length; otherwise the
						// method returns 7.
						if (Stream.Position == Stream.Length)
							break;
						else
							return result;
					}
					
					FStrEol.Append(SBUtils.__Global.StringOfBytes(b));
			
					do
					{
						l = FStrEol.ToString().IndexOf("\r\n");
						if (l >= 0)
						{
							s = FStrEol.ToString(0, l - 0);

							// Removes the line together with its two CRLF characters.
							FStrEol.Remove(0, l + 1 + 1);

							if (FState == TSBDomainKeysVerifierState.sdkvsafter_init)
							{
								// The blank line that ends the header is added before
								// ProcessHeader runs. From then on the state is sdkvsafter_header,
								// so later lines take the body branch.
								hdr.Add(s);
								
								if (SBStrUtils.__Global.StringIsEmpty(s))
								{
									result = ProcessHeader(hdr);
									if (result != 0)
										return result;
								}
							}
							else
							{
								for (int n = 0, last = (FSignatures != null ? FSignatures.Length : 0) - 1; n <= last; n++)
								{
									i = n;
									result = ProcessBodyLine(s, i);
									if (result != 0)
										return result;
								}
							}
						}
						else if (FStrEol.Length > 1024)
						{
							// More than 1024 buffered characters without a CRLF returns 2.
							result = 2;
							return result;
						}
					} while (l >= 0);
				}

				result = 0;
				return result;
			}
			finally
			{
				// The stream position is restored on every exit, including early returns and
				// exceptions.
				Stream.Position = POS;
			}
		}
		
		/// <summary>
		/// Returns sdkvserror for an index past the end. It hashes the signature field on first
		/// use, then lets the signature check itself against DNSRec. A valid result can still
		/// become sdkvserr_domain_check in exact mode if the identity's domain is not d= or one of
		/// its subdomains, or sdkvserr_keygran_check if the key granularity does not match the
		/// identity.
		/// </summary>
		public short Verify(int SigIndex, TElDKDNSRecord DNSRec)
		{
			short result;
			result = TSBDomainKeysVerifierSignature.sdkvserror;

			if (SigIndex + 1 > (FSignatures != null ? FSignatures.Length : 0))
			{
				return result;
			}
		
			if (!FSignatures[SigIndex].Hashed)
				HashSignature(FHeaders, FSignatures[SigIndex]);


			result = FSignatures[SigIndex].Verify(DNSRec);

			string sigDomain = FSignatures[SigIndex].Domain;
			string sigIdentity = "";
			if (FSignatures[SigIndex].FSignatureField != null)
				sigIdentity = __Global.ExtractParamValue(FSignatures[SigIndex].FSignatureField, "i");
			if (SBStrUtils.__Global.StringIsEmpty(sigIdentity))
				sigIdentity = "@" + sigDomain;

			if (result == TSBDomainKeysVerifierSignature.sdkvsvalid && DNSRec.ExactMode && !__Global.SameDomainOrSubdomain(sigDomain, sigIdentity, true))
				result = TSBDomainKeysVerifierSignature.sdkvserr_domain_check;

			if (result == TSBDomainKeysVerifierSignature.sdkvsvalid && !__Global.MatchMail(DNSRec.KeyGranularity, sigIdentity))
				result = TSBDomainKeysVerifierSignature.sdkvserr_keygran_check;

			return result;
		}
		
		/// <summary>
		/// Frees every signature, empties the array and both header holders, and returns the state
		/// to sdkvsafter_init. A second message needs this call first; ProcessMessage makes it
		/// itself.
		/// </summary>
		public void Reset()
		{
			FSigEmptyLines = null;
			FState = TSBDomainKeysVerifierState.sdkvsafter_init;

			FDomain = "";
			FUserIdentity = "";
			object tmp;
			for (int i = 0, last = (FSignatures != null ? FSignatures.Length : 0) - 1; i <= last; i++)
			{
				tmp = FSignatures[i]; SBUtils.__Global.FreeAndNil(ref tmp); FSignatures[i] = (TElDKSignature)tmp;
			}
			
			tmp = FSignatures;
			SBUtils.__Global.SetLength(ref tmp, 0);
			FSignatures = (TElDKSignature[])tmp;
			FParsedHeader.Clear();
            FHeaders.Clear();
		}

		/// <summary>
		/// Exposed under the name Signatures and returns null past the end.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerNameAttribute("Signatures")]
		public TElDKSignature this[int Index]
		{
			get
			{
				return FReadSignature(Index);
			}
		}
		
		public int SignaturesCount
		{
			get
			{
				return FGetSignaturesCount();
			}
		}

	}
	
	/// <summary>
	/// These static classes stand in for enumerations: each has a short Value field, and some also
	/// define named short constants.
	/// </summary>
	internal static class TSBDKPublicKeyType {
		public static short Value;
	}

	internal static class TSBDKCanonicalizationAlgorithm {
		public static short Value;

		/// <summary>
		/// Selects the canonicalization that HashHeader, HashSignature and ProcessBodyLine branch
		/// on.
		/// </summary>
		public const short ica_simple = 0;
		public const short ica_relaxed = 1;
	}

	internal static class TSBDKDigestAlgorithm {
		public static short Value;

		/// <summary>
		/// Selects which pair of hash objects AddHash updates.
		/// </summary>
		public const short SHA1 = 0;
		public const short SHA256 = 1;
	}

	internal static class TSBDKQueryType {
		public static short Value;
	}

	internal static class TSBDKStatus {
		public static short Value;
	}

	internal static class TSBDomainKeysVerifierState {
		public static short Value;

		/// <summary>
		/// The two values FState moves between.
		/// </summary>
		public const short sdkvsafter_init = 0;
		public const short sdkvsafter_header = 1;
	}

	internal static class TSBDomainKeysVerifierSignature {
		public static short Value;

		/// <summary>
		/// Results of Verify; 1 is returned only when every check passes.
		/// </summary>
		public const short sdkvsvalid = 1;
		public const short sdkvserror = 5;
		public const short sdkvserr_domain_check = 9;
		public const short sdkvserr_keygran_check = 10;
	}
}
