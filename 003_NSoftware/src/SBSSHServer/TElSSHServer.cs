/*
 * Runs the server side of SSH2 algorithm negotiation, host key lookup, Diffie-Hellman group
 * selection and channel messaging. SSH2ChooseAlgorithms reads the peer's eight comma-separated
 * name lists and stores each chosen id both in FSSH2Params and in the matching F* field.
 * FindKeyByAlgorithm and FindSuitableDHGroup pick a key and a DH group for the negotiated choices.
 * The channel methods keep FChannels and FLastChannelIndex, and every send method writes its
 * message-type byte at FOutBuffer[5] and its fields from offset 6. They then pass the payload
 * length, counting that type byte, to SSH2SendOnTransportLayer.
 */
namespace SBSSHServer
{
	using System;
	using SBSSHCommon;
	using SBSSHKeyStorage;
	using SBConstants;
	using SBUtils;
	using SBSSHUtils;
	using SBSSHConstants;
	using SBStrUtils;
	using SBStringList;
	using SBBlowfish;
	using SBMath;
	using SBPublicKeyCrypto;
	using SBDSA;
	using SBRSA;
	using SBEcc;
	using SBX509;
	using SBRandom;
	using SBMessages;
	using SBDiffieHellman;
	using SBSHA2;
	using SBUtilityFunctions;

	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// KexLines is indexed 0 to 7 in this order: key exchange, host key, cipher C-&gt;S, cipher
		/// S-&gt;C, MAC C-&gt;S, MAC S-&gt;C, compression C-&gt;S, compression S-&gt;C. For each
		/// list the first token in the peer's order that maps to an index and is enabled locally
		/// wins. When a list has no match, DoError(6) and CloseByError run and the method returns
		/// at once. Fields for lists not yet reached then keep their earlier values.
		/// </summary>
		protected internal void SSH2ChooseAlgorithms(SBStringList.TElStringList KexLines)
		{
			TElSSHServer server = this;
			string token = null;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ChooseAlgorithms", "");
			}
			int found;
			int index;
			// One tokenizer is reused for every list by resetting SourceString, and the finally
			// block frees it on every path, early returns included.
			SBStringList.TElStringTokenizer tokenizer = new SBStringList.TElStringTokenizer();
			try
			{
				tokenizer.Delimiters = ",";
				tokenizer.ReturnEmptyTokens = false;
				tokenizer.TrimSpaces = true;
				tokenizer.SourceString = KexLines[0];
				found = -1;
				// A token that matches is kept by the break. Only rejected tokens are released
				// before the next GetNext.
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetKexByName(token);
					if (index != -1 && FKexAlgorithms[index])
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				if (found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.KexAlgorithm = found;
				// The choice is stored twice, in FSSH2Params.KexAlgorithm and as Int16 in
				// FKexAlgorithm. The hash mapping below reads both, and they hold the same value
				// here.
				FKexAlgorithm = (System.Int16)found;
				string dump;
				System.Int16 alg;
				// This chain maps the key exchange id to a hash id. Ids 3, 6, 9, 10-13, 18, 19 and
				// 24 give 28932. Ids 7 and 14 give 28933. Ids 8, 15-17, 20 and 25-28 give 28934,
				// and any other id falls through to 28929. For example, kex 14 fails the first
				// group and then matches the second, so it gets 28933.
				if (FKexAlgorithm == 3)
				{
					FSSH2Params.HashAlgorithm = 28932;
				}
				else
				{
					alg = FKexAlgorithm;
					bool hashGroup1;
					switch (alg)
					{
						case 6:
							hashGroup1 = true;
							break;
						case 9:
							hashGroup1 = true;
							break;
						default:
							hashGroup1 = alg == 10 || alg == 11 || alg == 12 || alg == 13 || alg == 18;
							break;
					}
					if (hashGroup1)
					{
						FSSH2Params.HashAlgorithm = 28932;
					}
					else
					{
						alg = FKexAlgorithm;
						bool hashGroup2;
						switch (alg)
						{
							case 7:
								hashGroup2 = true;
								break;
							case 14:
								hashGroup2 = true;
								break;
							default:
								hashGroup2 = false;
								break;
						}
						if (hashGroup2)
						{
							FSSH2Params.HashAlgorithm = 28933;
						}
						else
						{
							alg = FKexAlgorithm;
							bool hashGroup3;
							switch (alg)
							{
								case 8:
									hashGroup3 = true;
									break;
								case 15:
									hashGroup3 = true;
									break;
								default:
									hashGroup3 = alg == 16 || alg == 17;
									break;
							}
							if (hashGroup3)
							{
								FSSH2Params.HashAlgorithm = 28934;
							}
							else if (FKexAlgorithm == 19)
							{
								FSSH2Params.HashAlgorithm = 28932;
							}
							else if (FSSH2Params.KexAlgorithm == 20)
							{
								FSSH2Params.HashAlgorithm = 28934;
							}
							else if (FSSH2Params.KexAlgorithm == 24)
							{
								FSSH2Params.HashAlgorithm = 28932;
							}
							else
							{
								bool hashGroup4;
								int kexId = FSSH2Params.KexAlgorithm;
								switch (kexId)
								{
									case 25:
										hashGroup4 = true;
										break;
									case 26:
										hashGroup4 = true;
										break;
									case 27:
										hashGroup4 = true;
										break;
									default:
										hashGroup4 = kexId == 28;
										break;
								}
								if (hashGroup4)
								{
									FSSH2Params.HashAlgorithm = 28934;
								}
								else
								{
									FSSH2Params.HashAlgorithm = 28929;
								}
							}
						}
					}
				}
				// Extension support is set only when the global switch is on and the raw key
				// exchange line contains "ext-info-c" anywhere as a substring. The check does not
				// go token by token.
				FClientSupportsExtensions = __Global.G_SendSSHServerExtensions && !(SBStrUtils.__Global.StringIndexOf(KexLines[0], "ext-info-c") < 0);
				tokenizer.SourceString = KexLines[1];
				found = -1;
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetPublicKeyAlgorithmByName(token);
					// A host key algorithm must be known, enabled and backed by a usable key
					// (PublicKeyAvailable). An enabled algorithm with no stored key is skipped,
					// and the search moves on to the peer's next name.
					if (index != -1 && server.get_PublicKeyAlgorithms((System.Int16)index) && server.PublicKeyAvailable(index))
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				if (found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.ServerHostKeyAlgorithm = found;
				FPublicKeyAlgorithm = (System.Int16)found;
				tokenizer.SourceString = KexLines[2];
				found = -1;
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetEncryptionAlgorithmByName(token);
					if (index != -1 && server.get_EncryptionAlgorithms((System.Int16)index))
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				if (found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.EncryptionAlgorithmCS = found;
				FEncryptionAlgorithmCS = (System.Int16)found;
				tokenizer.SourceString = KexLines[3];
				found = -1;
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetEncryptionAlgorithmByName(token);
					if (index != -1 && server.get_EncryptionAlgorithms((System.Int16)index))
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				if (found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.EncryptionAlgorithmSC = found;
				FEncryptionAlgorithmSC = (System.Int16)found;
				// Cipher ids 31/33, 32/34 and 35/36 carry their own integrity, so the MAC id is
				// set to 16, 17 or 18 and the C->S MAC list (KexLines[4]) is not read at all.
				alg = FEncryptionAlgorithmCS;
				bool csAeadA;
				switch (alg)
				{
					case 31:
						csAeadA = true;
						break;
					case 33:
						csAeadA = true;
						break;
					default:
						csAeadA = false;
						break;
				}
				if (csAeadA)
				{
					found = 16;
				}
				else
				{
					alg = FEncryptionAlgorithmCS;
					bool csAeadB;
					switch (alg)
					{
						case 32:
							csAeadB = true;
							break;
						case 34:
							csAeadB = true;
							break;
						default:
							csAeadB = false;
							break;
					}
					if (csAeadB)
					{
						found = 17;
					}
					else
					{
						alg = FEncryptionAlgorithmCS;
						bool csAeadC;
						switch (alg)
						{
							case 35:
								csAeadC = true;
								break;
							case 36:
								csAeadC = true;
								break;
							default:
								csAeadC = false;
								break;
						}
						if (csAeadC)
						{
							found = 18;
						}
						else
						{
							// Only an ordinary cipher reaches this point, so here the MAC is
							// negotiated from the list. A failed MAC match closes the session
							// before MacAlgorithmCS is written.
							tokenizer.SourceString = KexLines[4];
							found = -1;
							while (tokenizer.GetNext(ref token))
							{
								index = server.SSH2GetMacAlgorithmByName(token);
								if (index != -1 && server.get_MacAlgorithms((System.Int16)index))
								{
									found = index;
									break;
								}
								SBUtils.__Global.ReleaseString(ref token);
							}
							if (found == -1)
							{
								server.DoError(6);
								server.CloseByError(2, "Invalid packet");
								return;
							}
							// Choosing MAC 16, 17 or 18 with an ordinary cipher overrides the
							// cipher with the matching paired id (18: chacha20-poly1305, 35).
							if (found == 16)
							{
								FSSH2Params.EncryptionAlgorithmCS = 31;
								FEncryptionAlgorithmCS = 31;
							}
							if (found == 17)
							{
								FSSH2Params.EncryptionAlgorithmCS = 32;
								FEncryptionAlgorithmCS = 32;
							}
							if (found == 18)
							{
								FSSH2Params.EncryptionAlgorithmCS = 35;
								FEncryptionAlgorithmCS = 35;
							}
						}
					}
				}
				// found holds either the paired id from the cipher checks or the negotiated MAC
				// index. Both paths end here.
				FSSH2Params.MacAlgorithmCS = found;
				FMacAlgorithmCS = (System.Int16)found;
				// The server-to-client direction repeats the same cipher/MAC pairing on its own,
				// using EncryptionAlgorithmSC and KexLines[5]. The two directions can therefore
				// end up with different pairs.
				alg = FEncryptionAlgorithmSC;
				bool scAeadA;
				switch (alg)
				{
					case 31:
						scAeadA = true;
						break;
					case 33:
						scAeadA = true;
						break;
					default:
						scAeadA = false;
						break;
				}
				if (scAeadA)
				{
					found = 16;
				}
				else
				{
					alg = FEncryptionAlgorithmSC;
					bool scAeadB;
					switch (alg)
					{
						case 32:
							scAeadB = true;
							break;
						case 34:
							scAeadB = true;
							break;
						default:
							scAeadB = false;
							break;
					}
					if (scAeadB)
					{
						found = 17;
					}
					else
					{
						alg = FEncryptionAlgorithmSC;
						bool scAeadC;
						switch (alg)
						{
							case 35:
								scAeadC = true;
								break;
							case 36:
								scAeadC = true;
								break;
							default:
								scAeadC = false;
								break;
						}
						if (scAeadC)
						{
							found = 18;
						}
						else
						{
							tokenizer.SourceString = KexLines[5];
							found = -1;
							while (tokenizer.GetNext(ref token))
							{
								index = server.SSH2GetMacAlgorithmByName(token);
								if (index != -1 && server.get_MacAlgorithms((System.Int16)index))
								{
									found = index;
									break;
								}
								SBUtils.__Global.ReleaseString(ref token);
							}
							if (found == -1)
							{
								server.DoError(6);
								server.CloseByError(2, "Invalid packet");
								return;
							}
							if (found == 16)
							{
								FSSH2Params.EncryptionAlgorithmSC = 31;
								FEncryptionAlgorithmSC = 31;
							}
							if (found == 17)
							{
								FSSH2Params.EncryptionAlgorithmSC = 32;
								FEncryptionAlgorithmSC = 32;
							}
							if (found == 18)
							{
								FSSH2Params.EncryptionAlgorithmSC = 35;
								FEncryptionAlgorithmSC = 35;
							}
						}
					}
				}
				FSSH2Params.MacAlgorithmSC = found;
				FMacAlgorithmSC = (System.Int16)found;
				tokenizer.SourceString = KexLines[6];
				found = -1;
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetCompressionAlgorithmByName(token);
					if (index != -1 && server.get_CompressionAlgorithms((System.Int16)index))
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				// On the client-to-server side an unmatched compression list is rejected only when
				// FRequestCompression is set. Otherwise -1 is stored as CompAlgorithmCS.
				if (FRequestCompression && found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.CompAlgorithmCS = found;
				FCompressionAlgorithmCS = (System.Int16)found;
				tokenizer.SourceString = KexLines[7];
				found = -1;
				while (tokenizer.GetNext(ref token))
				{
					index = server.SSH2GetCompressionAlgorithmByName(token);
					if (index != -1 && server.get_CompressionAlgorithms((System.Int16)index))
					{
						found = index;
						break;
					}
					SBUtils.__Global.ReleaseString(ref token);
				}
				// The server-to-client compression list must always match, whatever
				// FRequestCompression says.
				if (found == -1)
				{
					server.DoError(6);
					server.CloseByError(2, "Invalid packet");
					return;
				}
				FSSH2Params.CompAlgorithmSC = found;
				FCompressionAlgorithmSC = (System.Int16)found;
				// Only numeric ids are logged, and only when a dumper with a nonzero level is
				// attached. The string is built only in that case.
				if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
				{
					dump = "Negotiated algorithms: \r\n";
					dump = dump + "KEX: " + SBStrUtils.__Global.IntToStr(FSSH2Params.KexAlgorithm) + "\r\n";
					dump = dump + "Server host key: " + SBStrUtils.__Global.IntToStr(FSSH2Params.ServerHostKeyAlgorithm) + "\r\n";
					dump = dump + "Encryption C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.EncryptionAlgorithmCS) + "\r\n";
					dump = dump + "Encryption S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.EncryptionAlgorithmSC) + "\r\n";
					dump = dump + "MAC C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.MacAlgorithmCS) + "\r\n";
					dump = dump + "MAC S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.MacAlgorithmSC) + "\r\n";
					dump = dump + "Compression C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.CompAlgorithmCS) + "\r\n";
					dump = dump + "Compression S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.CompAlgorithmSC) + "\r\n";
					dump = dump + "Hash: " + SBStrUtils.__Global.IntToStr(FSSH2Params.HashAlgorithm) + "\r\n";
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ChooseAlgorithms", dump);
				}
			}
			finally
			{
				object obj = tokenizer;
				SBUtils.__Global.FreeAndNil(ref obj);
				tokenizer = (SBStringList.TElStringTokenizer) obj;
			}
		}
		
		/// <summary>
		/// Returns an index into KeyStorage, or -1 when there is no storage or no entry fits.
		/// </summary>
		protected internal int FindKeyByAlgorithm(System.Int16 KeyAlgorithm)
		{
			TElSSHServer server = this;
			int i;
			TElSSHAuthHandler handler;
			int result = -1;
			bool done;
			if (server.KeyStorage == null)
			{
				return result;
			}
			// Each auth handler is asked in turn, from index 0 up, until GetAuthHandler returns
			// null or a handler reports a match. The first null handler ends the search, so
			// handlers after a gap are never asked.
			i = 0;
			do
			{
				handler = server.GetAuthHandler(i);
				i++;
				if (handler != null)
				{
					result = handler.FindKeyByAlgorithm(server.KeyStorage, KeyAlgorithm);
				}
				done = handler == null || result != -1;
			}
			while (!done);
			// When no handler matches, the storage is scanned directly. Entries with KeyFormat 4
			// are judged by their Certificate's PublicKeyAlgorithm, and other entries by their own
			// Algorithm.
			if (result == -1)
			{
				int last = server.KeyStorage.Count - 1;
				i = 0;
				if (i <= last)
				{
					// last is raised to Count, so the do-while visits indices 0 to Count-1. The
					// guard above skips the loop when the storage is empty.
					last++;
					do
					{
						// The first entry meeting any clause wins. One certificate clause casts
						// KeyMaterial to TElRSAKeyMaterial and requires at least 2048 bits. The
						// elliptic clauses require the requested id to equal the id derived from
						// the entry's CurveID, through SSH2EllipticCurvesPublickKeyTable for ids
						// 8-20 and through SSHCurveIDToAlgID for ids 24-36.
						if ((int)server.KeyStorage[i].KeyFormat != 4 && server.KeyStorage[i].Algorithm == 0 && (KeyAlgorithm == 1 || KeyAlgorithm == 39 || KeyAlgorithm == 40) || server.KeyStorage[i].Algorithm == 1 && KeyAlgorithm == 0 || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 0 && (KeyAlgorithm == 1 || KeyAlgorithm == 39 || KeyAlgorithm == 40) || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 0 && KeyAlgorithm == 2 || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 0 && KeyAlgorithm == 21 || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 0 && KeyAlgorithm == 23 && ((TElRSAKeyMaterial) (server.KeyStorage[i].Certificate.KeyMaterial)).Bits >= 2048 || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 4 && KeyAlgorithm == 3 || (int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Certificate.PublicKeyAlgorithm == 4 && KeyAlgorithm == 22 || (int)server.KeyStorage[i].KeyFormat != 4 && server.KeyStorage[i].Algorithm == 2 && KeyAlgorithm >= 8 && KeyAlgorithm <= 20 && KeyAlgorithm == SBSSHConstants.__Global.SSH2EllipticCurvesPublickKeyTable[server.KeyStorage[i].CurveID] || (int)server.KeyStorage[i].KeyFormat != 4 && server.KeyStorage[i].Algorithm == 3 && (KeyAlgorithm == 37 || KeyAlgorithm == 38) || ((int)server.KeyStorage[i].KeyFormat == 4 && server.KeyStorage[i].Algorithm == 2 && KeyAlgorithm >= 24 && KeyAlgorithm <= 36) && KeyAlgorithm == server.SSHCurveIDToAlgID(server.KeyStorage[i].CurveID))
						{
							result = i;
							break;
						}
						i++;
					}
					while (i != last);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Fills P from SSH_MODULI and G with a one-digit generator from SSH_GENERATORS at the
		/// chosen index. It returns false when the requested size range cannot be met, and in that
		/// case P and G are left untouched.
		/// </summary>
		protected internal bool FindSuitableDHGroup(TLInt P, TLInt G)
		{
			int first;
			int last;
			int next;
			int index;
			int minSize;
			int maxSize;
			// When both dhNMi and dhNMa are 0, only the single size dhN is asked for, as an exact
			// min = max range.
			if (dhNMi == 0 && dhNMa == 0)
			{
				minSize = dhN;
				maxSize = dhN;
			}
			else
			{
				minSize = dhNMi;
				maxSize = dhNMa;
			}
			// Positive global limits can only narrow the range. For example, a request of min =
			// max = 2048 with G_MinDHGroupSize 3072 gives min 3072 > max 2048, so the method
			// returns false.
			if (__Global.G_MinDHGroupSize > 0 && __Global.G_MinDHGroupSize > minSize)
			{
				minSize = __Global.G_MinDHGroupSize;
			}
			if (__Global.G_MaxDHGroupSize > 0 && __Global.G_MaxDHGroupSize < maxSize)
			{
				maxSize = __Global.G_MaxDHGroupSize;
			}
			bool found;
			// The table is read as sorted ascending over 228 entries (0-227). A range wholly above
			// the last size or wholly below the first cannot be met.
			if (minSize > __Global.SSH_MODULI_SIZES[227] || maxSize < __Global.SSH_MODULI_SIZES[0])
			{
				found = false;
			}
			else if (minSize > maxSize)
			{
				found = false;
			}
			else
			{
				// A configured custom index is used only if its size falls inside the range.
				// Otherwise the table is searched.
				if (__Global.G_CustomDHGroupIndex >= 0 && __Global.SSH_MODULI_SIZES[__Global.G_CustomDHGroupIndex] >= minSize && __Global.SSH_MODULI_SIZES[__Global.G_CustomDHGroupIndex] <= maxSize)
				{
					index = __Global.G_CustomDHGroupIndex;
				}
				else
				{
					// first becomes the first entry at least minSize. last stops at the first
					// entry above maxSize, or at 228 if none is, and is then stepped back one.
					for (first = 0; first <= 227; first++)
					{
						if (__Global.SSH_MODULI_SIZES[first] >= minSize)
						{
							break;
						}
					}
					for (last = first + 1; last <= 227; last++)
					{
						if (__Global.SSH_MODULI_SIZES[last] > maxSize)
						{
							break;
						}
					}
					last--;
					if (first > 227)
					{
						first = 0;
					}
					if (last > 227)
					{
						last = first;
					}
					// next runs to the end of the block of entries sharing the size at first. The
					// random pick below therefore chooses among groups of the smallest acceptable
					// size only.
					for (next = first; next <= last && __Global.SSH_MODULI_SIZES[next] == __Global.SSH_MODULI_SIZES[first]; next++) {}
					index = first + (int) SBRandom.__Global.SBRndGenerate((uint) (next - first));
					// An index outside 0-227 falls back to entry 0.
					if (index < 0 || index > 227)
					{
						index = 0;
					}
				}
				SBMath.__Global.LInit(ref P, SBSSHConstants.__Global.SSH_MODULI[index]);
				G.Length = 1;
				G.Digits[0] = (uint) __Global.SSH_GENERATORS[index];
				found = true;
			}
			return found;
		}
		
		/// <summary>
		/// Used as a decompression output callback. Each call appends Size bytes from Buffer to
		/// FDecompressionBuffer and always reports success. For example, a 10-byte buffer and Size
		/// 5 give a 15-byte buffer, with the new bytes copied to offsets 10-14.
		/// </summary>
		protected internal bool DecomprFunc(byte[] Buffer, int Size, object Param)
		{
			byte[] current = this.FDecompressionBuffer;
			int length;
			if (current != null)
			{
				length = current.Length;
			}
			else
			{
				length = 0;
			}
			int oldLength = length;
			SBUtils.__Global.SetLength(ref this.FDecompressionBuffer, oldLength + Size);
			SBUtils.__Global.SBMove(Buffer, 0, this.FDecompressionBuffer, oldLength, Size);
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Linear scan that returns the first connection whose LocalChannel matches, or null. Every
		/// FChannels entry is cast, so a non-TElSSHServerTunnelConnection entry would throw
		/// InvalidCastException.
		/// </summary>
		protected internal TElSSHServerTunnelConnection SSH2GetTunnelConnectionByLocalChannel(uint Channel)
		{
			int i;
			TElSSHServerTunnelConnection result;
			result = null;
			int last  = (this.FChannels.Count - 1);
			for (i = 0; i <= last; i++)
			{
				if (((TElSSHServerTunnelConnection) (this.FChannels[i])).LocalChannel == Channel)
				{
					result = ((TElSSHServerTunnelConnection) (this.FChannels[i]));
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same scan as the local lookup, but matched on RemoteChannel. The first match wins.
		/// </summary>
		protected internal TElSSHServerTunnelConnection SSH2GetTunnelConnectionByRemoteChannel(uint Channel)
		{
			int i;
			TElSSHServerTunnelConnection result;
			result = null;
			int last  = (this.FChannels.Count - 1);
			for (i = 0; i <= last; i++)
			{
				if (((TElSSHServerTunnelConnection) (this.FChannels[i])).RemoteChannel == Channel)
				{
					result = ((TElSSHServerTunnelConnection) (this.FChannels[i]));
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Any connection passed in is freed first, and Connection then refers to a fresh object
		/// that is already registered in FChannels.
		/// </summary>
		protected internal void SSH2CreateChannel(TElCustomSSHTunnel Tunnel, ref TElSSHServerTunnelConnection Connection)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SSH2CreateChannel", 2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2CreateChannel", "");
			}
			if (Connection != null)
			{
				object obj = Connection;
				SBUtils.__Global.FreeAndNil(ref obj);
				Connection = (TElSSHServerTunnelConnection) obj;
			}
			Connection = new TElSSHServerTunnelConnection();
			Connection.FServerPF = false;
			Connection.FX11F = false;
			Connection.FSessionRequested = false;
			Connection.FSessionCompleted = false;
			Connection.Tunnel = Tunnel;
			Connection.Parent = this;
			Connection.LocalChannelClosed = false;
			Connection.RemoteChannelClosed = false;
			// Local channel ids come from FLastChannelIndex, which is raised only after the
			// connection has been added. Each call therefore hands out the next id in sequence.
			Connection.LocalChannel = (uint) server.FLastChannelIndex;
			// RemoteChannel starts at uint.MaxValue. A lookup by remote channel for that value can
			// match any connection still carrying it.
			Connection.RemoteChannel = uint.MaxValue;
			Connection.InternalType = 0;
			Connection.InternalState = 0;
			Connection.FAppDataCachedDuringKeyRenegotiation = false;
			Connection.MinWindowSize = server.FMinWindowSize;
			Connection.DefaultWindowSize = server.FDefaultWindowSize;
			// The local window starts at the default size, and the same value is kept as
			// DefaultWindowSize.
			Connection.LocalWindowSize = server.FDefaultWindowSize;
			server.FChannels.Add(Connection);
			if (Tunnel != null)
			{
				// The connection is added to FChannels before the tunnel is told about it. A null
				// Tunnel skips that step.
				Connection.Tunnel.AddConnection(Connection);
			}
			server.FLastChannelIndex++;
		}
		
		protected internal void SSH2SendChannelClose(uint Channel)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SSH2SendChannelClose", 2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendChannelClose", "");
			}
			// The payload is the type byte plus the 4-byte channel number, hence the size 5 passed
			// below.
			server.FOutBuffer[5] = (byte) 97;
			byte[] channelBytes = SBUtils.__Global.GetBytes32(Channel);
			SBUtils.__Global.SBMove(channelBytes, 0, server.FOutBuffer, 6, 4);
			try
			{
				server.SSH2SendOnTransportLayer(5);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref channelBytes);
			}
		}
		
		protected internal void SSH2SendChannelOpenConfirmation(uint RemoteChannel, uint LocalChannel, int WinSize, int MaxPacketSize)
		{
			TElSSHServer server = this;
			byte[] packet;
			byte[][] parts  = null;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendChannelOpenConfirmation", "");
			}
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SSH2SendChannelOpenConfirmation", 2);
			}
			// The payload holds four 32-bit fields in order: remote channel, local channel, window
			// size and maximum packet size. That is 16 bytes, sent as 17 with the type byte.
			server.FOutBuffer[5] = (byte) 91;
			SBUtils.__Global.SetLength(ref parts, 4);
			parts[0] = SBUtils.__Global.GetBytes32(RemoteChannel);
			parts[1] = SBUtils.__Global.GetBytes32(LocalChannel);
			// Negative ints are cast to uint and so wrap to large unsigned values on the wire.
			parts[2] = SBUtils.__Global.GetBytes32((uint) WinSize);
			parts[3] = SBUtils.__Global.GetBytes32((uint) MaxPacketSize);
			packet = SBUtils.__Global.SBConcatMultipleArrays(parts);
			int i;
			int length;
			int last  = 3;
			for (i = 0; i <= last; i++)
			{
				SBUtils.__Global.ReleaseArray(ref parts[i]);
			}
			if (packet != null)
			{
				length = packet.Length;
			}
			else
			{
				length = 0;
			}
			// The concatenated bytes are copied from offset 6 and the temporary arrays are
			// released before sending. Only the length is needed after that.
			SBUtils.__Global.SBMove(packet, 0, server.FOutBuffer, 6, length);
			SBUtils.__Global.ReleaseArray(ref packet);
			server.SSH2SendOnTransportLayer(1 + length);
		}
		
		protected internal void SSH2SendChannelOpenFailure(uint RemoteChannel, int ReasonCode, byte[] Comment, byte[] LanguageTag)
		{
			TElSSHServer server = this;
			byte[] packet;
			byte[][] parts  = null;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendChannelOpenFailure", "");
			}
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SSH2SendChannelOpenFailure", 2);
			}
			// The layout is remote channel, reason code, then the comment and language tag, each
			// encoded by WriteString. The variable-length strings are why the size is taken from
			// the concatenated result.
			server.FOutBuffer[5] = (byte) 92;
			SBUtils.__Global.SetLength(ref parts, 4);
			parts[0] = SBUtils.__Global.GetBytes32(RemoteChannel);
			parts[1] = SBUtils.__Global.GetBytes32((uint) ReasonCode);
			parts[2] = SBSSHUtils.__Global.WriteString(Comment, false);
			parts[3] = SBSSHUtils.__Global.WriteString(LanguageTag, false);
			packet = SBUtils.__Global.SBConcatMultipleArrays(parts);
			int i;
			int length;
			int last  = 3;
			for (i = 0; i <= last; i++)
			{
				SBUtils.__Global.ReleaseArray(ref parts[i]);
			}
			if (packet != null)
			{
				length = packet.Length;
			}
			else
			{
				length = 0;
			}
			SBUtils.__Global.SBMove(packet, 0, server.FOutBuffer, 6, length);
			SBUtils.__Global.ReleaseArray(ref packet);
			server.SSH2SendOnTransportLayer(1 + length);
		}
		
		/// <summary>
		/// Logs the call and delegates to SSH2SendTunnelData with ExtData false, which gives the
		/// plain data message.
		/// </summary>
		protected internal override void SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SendTunnelData", 2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SendTunnelData", "");
			}
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Sending " + SBStrUtils.__Global.IntToStr(Size) + " bytes to channel " + SBStrUtils.__Global.IntToStr((System.Int64) RemoteChannel), 2);
			}
			server.SSH2SendTunnelData(RemoteChannel, Buffer, Offset, Size);
		}
		
		/// <summary>
		/// Same as SendTunnelData, but with ExtData true. Each packet then carries a 32-bit type
		/// field of 1 between the channel number and the length.
		/// </summary>
		protected internal void SendTunnelExtendedData(uint RemoteChannel, byte[] Buffer, int Offset, int Size)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SendTunnelExtendedData", "");
				server.DoDebug("Executing SendTunnelExtendedData", 2);
				server.DoDebug("Sending " + SBStrUtils.__Global.IntToStr(Size) + " bytes to channel " + SBStrUtils.__Global.IntToStr((System.Int64) RemoteChannel), 2);
			}
			server.SSH2SendTunnelData(RemoteChannel, Buffer, Offset, Size, true);
		}
		
		protected internal override void SendTunnelSignal(uint RemoteChannel, byte[] Signal){}
		
		/// <summary>
		/// Splits Buffer[Offset..Offset+Size) into packets of at most 131944 data bytes. Nothing is
		/// sent when Size is 0 or negative. For example, Size 300000 goes out as 131944, 131944 and
		/// 36112 bytes.
		/// </summary>
		protected internal void SSH2SendTunnelData(uint RemoteChannel, byte[] Buffer, int Offset, int Size, bool ExtData = false)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				server.DoDebug("Executing SSH2SendTunnelData", 2);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendTunnelData", "");
			}
			server.SSH2GetTunnelConnectionByRemoteChannel(RemoteChannel);
			byte[] header;
			byte[] channelBytes;
			byte[] sizeBytes;
			byte[] typeBytes;
			int chunk;
			int sent = 0;
			// Size counts down while sent moves the read position in Buffer forward. Both change
			// only after a packet has been handed to the transport layer.
			while (Size > 0)
			{
				if (ExtData)
				{
					server.FOutBuffer[5] = (byte) 95;
				}
				else
				{
					server.FOutBuffer[5] = (byte) 94;
				}
				chunk = Size;
				if (chunk > 131944)
				{
					chunk = 131944;
				}
				channelBytes = SBUtils.__Global.GetBytes32(RemoteChannel);
				sizeBytes = SBUtils.__Global.GetBytes32((uint) chunk);
				if (ExtData)
				{
					typeBytes  = SBUtils.__Global.GetBytes32(1);
					// The extended header is channel, type and length, 12 bytes in total. The
					// plain header is channel and length, 8 bytes.
					header  = SBUtils.__Global.SBConcatArrays(channelBytes, typeBytes, sizeBytes);
					SBUtils.__Global.ReleaseArray(ref typeBytes);
				}
				else
				{
					header = SBUtils.__Global.SBConcatArrays(channelBytes, sizeBytes);
				}
				SBUtils.__Global.ReleaseArray(ref channelBytes);
				SBUtils.__Global.ReleaseArray(ref sizeBytes);
				try
				{
					int headerLength;
					if (header != null)
					{
						headerLength = header.Length;
					}
					else
					{
						headerLength = 0;
					}
					SBUtils.__Global.SBMove(header, 0, server.FOutBuffer, 6, headerLength);
					SBUtils.__Global.SBMove(Buffer, Offset + sent, server.FOutBuffer, 6 + headerLength, chunk);
					// The size counts the type byte, the header and the chunk. A full plain packet
					// is 1 + 8 + 131944 = 131953 bytes.
					server.SSH2SendOnTransportLayer(1 + headerLength + chunk);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref header);
				}
				Size -= chunk;
				sent += chunk;
			}
		}
		
		protected internal override void SendTunnelEOF(uint RemoteChannel)
		{
			TElSSHServer server = this;
			if (!(SBDumper.__Global.Dumper == null) && !(SBDumper.__Global.Dumper.Level == 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SendTunnelEOF", "");
			}
			// The EOF message is sent only when FVersion is 2. For any other version the call does
			// nothing.
			if (FVersion == 2)
			{
				server.SSH2SendChannelEOF(RemoteChannel);
			}
		}
	}
}
