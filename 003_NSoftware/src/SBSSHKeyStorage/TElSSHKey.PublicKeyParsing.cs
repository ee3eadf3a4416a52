/*
 * Parses SSH public keys from text into this key's fields, and separately tries several binary
 * private-key encodings. ParsePublicKey first clears any previous key state, then picks a parser
 * by the leading bytes: an IETF begin marker goes to ParseIETFEnvelopedKey, a PEM marker goes to
 * ParsePublicKeyPEM, otherwise the SSH1 parser is tried, and last comes the one-line OpenSSH form
 * "algorithm base64 comment". The text parsers base64-decode the key body and pass the binary blob
 * to the per-algorithm parsers such as ParsePublicKeyRSA. TryParseBinaryPrivateKey tries DSA, RSA
 * and EC decoders in turn and returns 0 on success.
 */
using System;
using SBX509;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Algorithm codes kept in FAlgorithm. 65535 marks a key whose algorithm was not
		/// recognised, and every parse starts from that value.
		/// </summary>
		private const int SB_SSH_KEY_ALGORITHM_RSA = 0;
		private const int SB_SSH_KEY_ALGORITHM_DSA = 1;
		private const int SB_SSH_KEY_ALGORITHM_ECDSA = 2;
		private const int SB_SSH_KEY_ALGORITHM_EDDSA = 3;
		private const int SB_SSH_KEY_ALGORITHM_UNKNOWN = 65535;
		/// <summary>
		/// Curve indices into SSH2CurveIdentifierStrings and SSH2EllipticCurvesConversionTable. The
		/// curve scans try indices 0 to 13, and indices 12 and 13 select EdDSA rather than ECDSA.
		/// </summary>
		private const int SSH_CURVE_ED25519 = 12;
		private const int SSH_CURVE_ED448 = 13;
		private const int SSH2_ELLIPTIC_CURVES_COUNT = 14;
		/// <summary>
		/// A binary private key of exactly this many bytes is taken as a raw Ed25519 key when no
		/// structured decoder accepts it.
		/// </summary>
		private const int SSH2_ED25519_KEY_SIZE = 32;
		/// <summary>
		/// Returned by TryParseBinaryPrivateKey when no decoder and no size rule matches.
		/// </summary>
		private const int SB_SSH_E_KEY_FORMAT_UNSUPPORTED = 3330;

		protected internal bool ParsePublicKey(byte[] Buffer, int Size)
		{
			var Result = default(bool);
			int i = 0;
			int sp = 0;
			int si = 0;
			int i1 = 0;
			byte[] Data = null;
			byte[] key = null;
			object cert = null;
			
			// Clear all earlier results first, so a failed parse cannot leave fields from a
			// previous key beside the new unknown algorithm.
			SBUtils.__Global.SetLength(ref FKeyBlob, 0);
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			FIsPrivate = false;
			FIsPublic = false;
			FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
			SBUtils.__Global.SetLength(ref FComment, 0);
			SBUtils.__Global.SetLength(ref FSubject, 0);
			FHeaders.Clear();
			// FreeAndNil takes an object by ref, so the certificate goes through an object local
			// and the nulled value is cast back into FCert.
			if (FCert != null)
			{
				cert = FCert;
				SBUtils.__Global.FreeAndNil(ref cert);
				FCert = (TElX509Certificate)cert;
			}

			Result = false;
			// Input shorter than the DSS prefix is rejected before any marker comparison, so every
			// CompareMem below reads within that length.
			if (Size < SBSSHConstants.__Global.DSS_ID_SPACE.Length)
				return Result;
			try
			{
				if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.BEGIN_MARKER, 0, SBSSHConstants.__Global.BEGIN_MARKER.Length))
					Result = ParsePublicKeyIETF(Buffer, Size);
				else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.BEGIN_MARKER_PEM, 0, SBSSHConstants.__Global.BEGIN_MARKER_PEM.Length))
					Result = ParsePublicKeyPEM(Buffer, Size);
				else if (ParsePublicKeySSH1(Buffer, Size))
					Result = true;
				else
				{
					// From here on the buffer is treated as a single OpenSSH line. FKeyFormat is
					// set before the algorithm is known, so it stays set even when this branch
					// fails.
					FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
					if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.DSS_ID_SPACE, 0, SBSSHConstants.__Global.DSS_ID_SPACE.Length))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_DSA;
						// For both the DSS and RSA prefixes, the base64 payload is taken to start
						// at byte 8.
						i = 8;
					}
					else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.RSA_ID_SPACE, 0, SBSSHConstants.__Global.RSA_ID_SPACE.Length))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
						i = 8;
					}
					else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID.Length))
					{
						try{
						FCurveID = -1;
						for (i1 = 0; i1 < SSH2_ELLIPTIC_CURVES_COUNT; i1++)
						{
							// The curve name is matched together with a trailing space, so a name
							// that is only a prefix of the text cannot match. The first of the 14
							// identifiers that matches wins.
							Data = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i1] + " ");
							if (SBUtils.__Global.CompareMem(Buffer, SBSSHConstants.__Global.SSH_ECDSA_ID.Length, Data, 0, Data.Length))
							{
								FCurveID = i1;
								break;
							}
						}
						if (FCurveID == -1)
						{
							FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
							return Result;
						}
						FAlgorithm = SB_SSH_KEY_ALGORITHM_ECDSA;
						// The payload starts after the ECDSA prefix and the matched "name " bytes.
						// Data still holds the matched name here because the loop broke on it.
						i = SBSSHConstants.__Global.SSH_ECDSA_ID.Length + Data.Length;
						}
						finally{	SBUtils.__Global.ReleaseArray(ref Data);}
					}
					else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.SSH_ED25519_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID)))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_EDDSA;
						FCurveID = SSH_CURVE_ED25519;
						// The +1 skips the single space that follows the Ed25519 or Ed448
						// identifier.
						i = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID) + 1;
					}
					else if (SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.SSH_ED448_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_ID)))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_EDDSA;
						FCurveID = SSH_CURVE_ED448;
						i = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_ID) + 1;
					}
					else
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
						return Result;
					}
					// The base64 text runs from i up to the next space, or to Size if there is
					// none. i1 then marks where the comment begins.
					for (i1 = i; i1 < Size; i1++)
						if (Buffer[i1] == 0x20)
							break;
					sp = i1 - i;
					// Decoded base64 is shorter than its text, so a buffer of the text length is
					// big enough. Base64Decode replaces sp with the decoded length, and a nonzero
					// result rejects the key.
					SBUtils.__Global.SetLength(ref Data, sp);
					SBUtils.__Global.SetLength(ref key, i1 - i);
					SBUtils.__Global.SBMove(Buffer, i, key, 0, i1 - i);
					if (SBEncoding.__Global.Base64Decode(key, ref Data, ref sp) != 0)
						return Result;
					SBUtils.__Global.SetLength(ref Data, sp);
					if (FAlgorithm == SB_SSH_KEY_ALGORITHM_DSA)
						Result = ParsePublicKeyDSS(Data, sp);
					else if (FAlgorithm == SB_SSH_KEY_ALGORITHM_RSA)
						Result = ParsePublicKeyRSA(Data, sp);
					else
						Result = ParsePublicKeyECDSA(Data, sp);
					SBUtils.__Global.ReleaseArray(ref Data);
					if (Result)
					{
						// The comment is the bytes after the separating space, up to the first CR
						// or LF. For "ssh-rsa AAAA user@host\n" it is "user@host". With no space,
						// i1 equals Size and the comment length works out to 0.
						si = i1 + 1;
						while (si < Size && Buffer[si] != '\r' && Buffer[si] != '\n')
							si++;
						if (si > i1)
						{
							SBUtils.__Global.SetLength(ref FComment, si - i1 - 1);
							SBUtils.__Global.SBMove(Buffer, i1 + 1, FComment, 0, si - i1 - 1);
						}
						else
							SBUtils.__Global.SetLength(ref FComment, 0);
					}
				}
			}
			finally
			{
				// FIsPublic always reflects the outcome, even when a nested parser throws.
				FIsPublic = Result;
			}

			return Result;
		}
		
		protected internal bool ParsePublicKeyIETF(byte[] Buffer, int Size)
		{
			// The public flag and the empty passphrase passed here are only defaults, because
			// ParseIETFEnvelopedKey resets IsPublicKey from whichever begin marker it finds.
			bool Result = ParseIETFEnvelopedKey(Buffer, Size, true, "");
			return Result;
		}
		
		protected internal bool ParsePublicKeyPEM(byte[] Buffer, int Size)
		{
		    
			int Sz = 0;
			string Alg = String.Empty;
			byte[] PKCS1 = null;
			byte[] PKCS8 = null;
			int lPKCS1 = 0;
			int lPKCS8 = 0;
			byte[] Mod = null;
			byte[] Exp = null;
			bool Result = false;

			Alg = "";
			Sz = 0;
			Sz = Size;
			// The PEM body decodes to no more bytes than the input, so Size is used as the
			// capacity. Sz then returns the actual length, and Alg receives a string that is later
			// stored as the subject.
			SBUtils.__Global.SetLength(ref PKCS1, Sz);
			int DecodeResult = SBPEM.__Global.Decode(SBUtils.__Global.CloneArray(Buffer, 0, Size), ref PKCS1, "", ref Sz, ref Alg);
			if (DecodeResult != 0)
				return Result;
			SBUtils.__Global.SetLength(ref PKCS1, Sz);
			lPKCS1 = 0;
			lPKCS8 = 0;
			// The first DecodePublicKey call only reports the modulus and exponent lengths through
			// lPKCS1 and lPKCS8, which reuse the PKCS names. The second call fills buffers sized
			// from those lengths.
			SBRSA.__Global.DecodePublicKey(PKCS1, ref Mod, ref lPKCS1, ref Exp, ref lPKCS8, ref PKCS8, false);
			SBUtils.__Global.SetLength(ref Mod, lPKCS1);
			SBUtils.__Global.SetLength(ref Exp, lPKCS8);
			if (SBRSA.__Global.DecodePublicKey(PKCS1, ref Mod, ref lPKCS1, ref Exp, ref lPKCS8, ref PKCS8, false))
			{
				FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
				FRSAPublicModulus = SBUtils.__Global.CloneArray(Mod, 0, lPKCS1);
				FRSAPublicExponent = SBUtils.__Global.CloneArray(Exp, 0, lPKCS8);
				Result = true;
			}

			if (Result)
			{
				TrimParams();
				// Only an RSA public key in PKCS#1 form is accepted from PEM, and a successful
				// parse is tagged as the binary format.
				FKeyFormat = TSBSSHKeyFormat.kfBinary;
				FSubject = SBStrUtils.__Global.StrToUTF8(Alg);
			}
			return Result;
		}
		
		protected internal bool ParseIETFEnvelopedKey(byte[] Buffer, int Size, bool IsPublicKey = true, string PassPhrase = "")
		{
			int offset = 0;
			int i = 0;
			int i1 = 0;
			int line = 0;
			bool last = false;
			bool lineFlag = false;
			byte[] blob = null;
			byte[] lineBuf = null;
			byte[] decoded = null;
			byte[] curve = null;

			bool Result = false;
			// The private begin marker's length serves as the minimum input size for both public
			// and private envelopes.
			if (Size < SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER))
				return Result;

			// The marker decides the key kind and overrides the IsPublicKey argument. offset and
			// Size then track the unread part of the buffer.
			if (SBUtils.__Global.CompareMem(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER, 0, Buffer, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER)))
			{
				offset = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER);
				Size = Size - SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_BEGIN_MARKER);
				IsPublicKey = true;
			}
			else if (SBUtils.__Global.CompareMem(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER, 0, Buffer, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER)))
			{
				offset = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER);
				Size = Size - SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_BEGIN_MARKER);
				IsPublicKey = false;
			}
			else
				return Result;
			// line is a small state: 0 starts a header or the body, 1 continues a header whose
			// previous line ended in a backslash, and 2 collects body lines.
			line = 0;
			last = false;
			try
			{
				while (Size > 0)
				{
					__Global.SkipEOL(Buffer, ref offset, ref Size);
					// i is the length of the current line. The end-marker test uses the marker
					// that matches the key kind found at the start.
					i = __Global.GetLine(Buffer, offset, Size, ref lineFlag);
					if (IsPublicKey && i >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_END_MARKER) && SBUtils.__Global.CompareMem(Buffer, offset, SBSSHConstants.__Global.SSHKEY_END_MARKER, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_END_MARKER)) || !IsPublicKey && i >= SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER) && SBUtils.__Global.CompareMem(Buffer, offset, SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PRIVATE_END_MARKER)))
					{
						last = true;
						break;
					}
					switch (line)
					{
						case 0:
						case 1:
							if (line == 0)
							{
								SBUtils.__Global.SetLength(ref blob, 0);
								// If lineFlag is false at state 0, the line is the first body
								// line. It starts blob, state 2 follows, and later lines are
								// appended until the end marker.
								if (!lineFlag)
								{
									line = 2;
									SBUtils.__Global.SetLength(ref lineBuf, i);
									SBUtils.__Global.SBMove(Buffer, offset, lineBuf, 0, i);
									blob = SBUtils.__Global.SBConcatArrays(blob, lineBuf);

									offset = offset + i;
									Size = Size - i;
									continue;
								}
							}
							if (i > 0)
							{
								// A trailing backslash (0x5c) continues the header. The backslash
								// is dropped and the text accumulates in blob, so "Comment: ab\"
								// followed by "cd" becomes the header "Comment: abcd".
								if (Buffer[offset + i - 1] == 0x5c)
								{
									SBUtils.__Global.SetLength(ref lineBuf, i - 1);
									SBUtils.__Global.SBMove(Buffer, offset, lineBuf, 0, i - 1);
									blob = SBUtils.__Global.SBConcatArrays(blob, lineBuf);
									line = 1;
								}
								else
								{
									SBUtils.__Global.SetLength(ref lineBuf, i);
									SBUtils.__Global.SBMove(Buffer, offset, lineBuf, 0, i);
									blob = SBUtils.__Global.SBConcatArrays(blob, lineBuf);
									// A finished header is stored as a UTF-8 string. State 0 then
									// resets blob before the next line.
									FHeaders.Add(SBStrUtils.__Global.UTF8ToStr(blob));
									line = 0;
								}
							}
							break;
						case 2:
							SBUtils.__Global.SetLength(ref lineBuf, i);
							SBUtils.__Global.SBMove(Buffer, offset, lineBuf, 0, i);
							blob = SBUtils.__Global.SBConcatArrays(blob, lineBuf);
							break;
					}
					offset = offset + i;
					Size = Size - i;
				}
				// Without the end marker the envelope is incomplete and the parse fails.
				if (!last)
					return Result;
				if (blob != null)
					i = blob.Length;
				else
					i = 0;

				// blob holds the base64 body only, so its length is enough room for the decoded
				// key, and i becomes the decoded length.
				SBUtils.__Global.SetLength(ref decoded, i);
				if (SBEncoding.__Global.Base64Decode(blob, ref decoded, ref i) != 0)
					return Result;
				SBUtils.__Global.SetLength(ref decoded, i);
				if (IsPublicKey)
				{
					// Anything shorter than the RSA prefix is rejected before the prefix
					// comparisons below.
					if ((decoded != null ? decoded.Length : 0) < SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA))
						return Result;
					if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
						Result = ParsePublicKeyRSA(decoded, i);
					}
					else if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS)))
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_DSA;
						Result = ParsePublicKeyDSS(decoded, i);
					}
					else if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA)) || SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519)))
					{
						try
						{
							FCurveID = -1;
							for (i1 = 0; i1 < SSH2_ELLIPTIC_CURVES_COUNT; i1++)
							{
								curve = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i1]);
								// The curve name is compared right after either ECDSA prefix, and
								// the first of the 14 names that matches sets FCurveID. No match
								// leaves -1, which fails the parse.
								if (SBUtils.__Global.CompareMem(decoded, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA), curve, 0, curve.Length) || SBUtils.__Global.CompareMem(decoded, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519), curve, 0, curve.Length))
								{
									FCurveID = i1;
									break;
								}
							}
							if (FCurveID == -1)
							{
								FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
								Result = false;
							}
							else
							{
								FAlgorithm = SB_SSH_KEY_ALGORITHM_ECDSA;
								Result = ParsePublicKeyECDSA(decoded, i);
							}
						}
						finally{	SBUtils.__Global.ReleaseArray(ref curve);}
					}
					else if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519)) || SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED448)))
					{
						if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519)))
						{
							FCurveID = SSH_CURVE_ED25519;
						} 
						else if (SBUtils.__Global.CompareMem(decoded, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_ED448)))
						{
							FCurveID = SSH_CURVE_ED448;
						}
						else
						{
							FCurveID = -1;
						}
						if (FCurveID == -1)
						{
							FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
							Result = false;
						}
						else
						{
							FAlgorithm = SB_SSH_KEY_ALGORITHM_EDDSA;
							// EdDSA keys also go to ParsePublicKeyECDSA, with FCurveID set to 12
							// or 13 beforehand.
							Result = ParsePublicKeyECDSA(decoded, i);
						}
					}
					else
					{
						FAlgorithm = SB_SSH_KEY_ALGORITHM_UNKNOWN;
						Result = false;
					}
				}
				else
				{
					// The private body is tried as SSH.com format first and as PKCS#8 second, both
					// with the caller's passphrase.
					Result = ParsePrivateKeySSHCOM(decoded, i, PassPhrase);
					if (!Result)
						Result = ParsePrivateKeyPKCS8(decoded, i, PassPhrase);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref decoded);
				SBUtils.__Global.ReleaseArray(ref blob);
				SBUtils.__Global.ReleaseArray(ref lineBuf);
			}

			if (Result)
			{
				// Headers are applied only after a successful parse. Both "Subject: " and
				// "Comment: " are nine characters long, hence Substring(9), and a later header of
				// the same kind replaces an earlier one.
				FIsPrivate = !IsPublicKey;
				FKeyFormat = TSBSSHKeyFormat.kfIETF;
				for (line = 0; line < FHeaders.Count; line++)
				{
					if (SBStrUtils.__Global.StringStartsWith(FHeaders[line], "Subject: "))
						FSubject = SBStrUtils.__Global.StrToUTF8(FHeaders[line].Substring(9));
					else if (SBStrUtils.__Global.StringStartsWith(FHeaders[line], "Comment: "))
						FComment = SBStrUtils.__Global.StrToUTF8(FHeaders[line].Substring(9));
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Tries DSA, then RSA, then EC decoding, and each returns early on success. Every decoder
		/// runs in two passes: the first with null buffers only reports the field lengths, and the
		/// second fills buffers of those sizes. Exceptions from a decoder are swallowed, so the
		/// next one is still tried.
		/// </summary>
		protected internal int TryParseBinaryPrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			int Result = 0;
			int i = 0;
			int lp = 0;
			int lq = 0;
			int le = 0;
			int ly = 0;
			int lx = 0;
			byte[] dp = null;
			byte[] dq = null;
			object material = null;
			SBPublicKeyCrypto.TElRSAKeyMaterial RSAKM = null;
			SBPublicKeyCrypto.TElDSAKeyMaterial DSSKM = new SBPublicKeyCrypto.TElDSAKeyMaterial();
			SBPublicKeyCrypto.TElECKeyMaterial CmpEC = null;

			try
			{
				lp = 0;
				lq = 0;
				le = 0;
				ly = 0;
				lx = 0;
				try
				{
					byte[] dummy = null;
					DSSKM.DecodePrivateKey(Buffer, 0, Size, ref dummy, 0, ref lp, ref dummy, 0, ref lq, ref dummy, 0, ref le, ref dummy, 0, ref ly, ref dummy, 0, ref lx);
					// Every DSA component must have a nonzero length before the buffers are sized.
					// A buffer of another type normally fails here and falls through to RSA.
					if (lp > 0 && lq > 0 && le > 0 && ly > 0 && lx > 0)
					{
						SBUtils.__Global.SetLength(ref FDSSP, lp);
						SBUtils.__Global.SetLength(ref FDSSQ, lq);
						SBUtils.__Global.SetLength(ref FDSSG, le);
						SBUtils.__Global.SetLength(ref FDSSY, ly);
						SBUtils.__Global.SetLength(ref FDSSX, lx);
						if (DSSKM.DecodePrivateKey(Buffer, 0, Size, ref FDSSP, 0, ref lp, ref FDSSQ, 0, ref lq, ref FDSSG, 0, ref le, ref FDSSY, 0, ref ly, ref FDSSX, 0, ref lx))
						{
							FAlgorithm = SB_SSH_KEY_ALGORITHM_DSA;
							// On success the whole input is kept in FKeyBlob as the raw private
							// key.
							SBUtils.__Global.SetLength(ref FKeyBlob, Size);
							SBUtils.__Global.SBMove(Buffer, 0, FKeyBlob, 0, Size);
							Result = 0;
							return Result;
						}
					}
				}
				catch(Exception)
				{
				}
			}
			finally
			{
				material = DSSKM;
				SBUtils.__Global.FreeAndNil(ref material);
				DSSKM = (SBPublicKeyCrypto.TElDSAKeyMaterial)material;
			}

			RSAKM = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			try
			{
				try
				{
					byte[] dummy = null;
					int lMod = 0;
					int lPubExp = 0;
					int lPrivExp = 0;
					int lP = 0;
					int lQ = 0;
					int lDP = 0;
					int lDQ = 0;
					int lIQMP = 0;
					RSAKM.DecodePrivateKey(Buffer, 0, Size, ref dummy, 0, ref lMod, ref dummy, 0, ref lPubExp, ref dummy, 0, ref lPrivExp, ref dummy, 0, ref lP, ref dummy, 0, ref lQ, ref dummy, 0, ref lDP, ref dummy, 0, ref lDQ, ref dummy, 0, ref lIQMP);
					if (lMod > 0 && lPubExp > 0 && lPrivExp > 0 && lP > 0 && lQ > 0 && lDP > 0 && lDQ > 0 && lIQMP > 0)
					{
						SBUtils.__Global.SetLength(ref FRSAPublicModulus, lMod);
						SBUtils.__Global.SetLength(ref FRSAPublicExponent, lPubExp);
						SBUtils.__Global.SetLength(ref FRSAPrivateExponent, lPrivExp);
						SBUtils.__Global.SetLength(ref FRSAP, lP);
						SBUtils.__Global.SetLength(ref FRSAQ, lQ);
						SBUtils.__Global.SetLength(ref dp, lDP);
						SBUtils.__Global.SetLength(ref dq, lDQ);
						SBUtils.__Global.SetLength(ref FRSAIQMP, lIQMP);
						// dp and dq are decoded into locals and are not kept in any field. The
						// other lengths are reapplied after the second pass in case it returned
						// fewer bytes than the first.
						if (RSAKM.DecodePrivateKey(Buffer, 0, Size, ref FRSAPublicModulus, 0, ref lMod, ref FRSAPublicExponent, 0, ref lPubExp, ref FRSAPrivateExponent, 0, ref lPrivExp, ref FRSAP, 0, ref lP, ref FRSAQ, 0, ref lQ, ref dp, 0, ref lDP, ref dq, 0, ref lDQ, ref FRSAIQMP, 0, ref lIQMP))
						{
							SBUtils.__Global.SetLength(ref FRSAPublicModulus, lMod);
							SBUtils.__Global.SetLength(ref FRSAPublicExponent, lPubExp);
							SBUtils.__Global.SetLength(ref FRSAPrivateExponent, lPrivExp);
							SBUtils.__Global.SetLength(ref FRSAP, lP);
							SBUtils.__Global.SetLength(ref FRSAQ, lQ);
							SBUtils.__Global.SetLength(ref FRSAIQMP, lIQMP);
							FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
							TrimParams();
							SBUtils.__Global.SetLength(ref FKeyBlob, Size);
							SBUtils.__Global.SBMove(Buffer, 0, FKeyBlob, 0, Size);
							Result = 0;
							return Result;
						}
					}
				}
				catch(Exception)
				{
				}
			}
			finally
			{
				material = RSAKM;
				SBUtils.__Global.FreeAndNil(ref material);
				RSAKM = (SBPublicKeyCrypto.TElRSAKeyMaterial)material;
			}

			CmpEC = new SBPublicKeyCrypto.TElECKeyMaterial();
			try
			{
				byte[] dummy = null;
				int lD = 0;
				int lQX = 0;
				int lQY = 0;
				int curveOID = 0;
				// curveOID comes back from the decoder and is mapped to an SSH curve index by its
				// position in SSH2EllipticCurvesConversionTable. An EC key whose curve is not in
				// the table is not accepted.
				CmpEC.DecodePrivateKey(Buffer, 0, Size, ref dummy, 0, ref lD, ref dummy, 0, ref lQX, ref dummy, 0, ref lQY, ref curveOID);
				if (lQX > 0 && lQY > 0 && lD > 0)
				{
					SBUtils.__Global.SetLength(ref FECCD, lD);
					SBUtils.__Global.SetLength(ref FECCQX, lQX);
					SBUtils.__Global.SetLength(ref FECCQY, lQY);
					if (CmpEC.DecodePrivateKey(Buffer, 0, Size, ref FECCD, 0, ref lD, ref FECCQX, 0, ref lQX, ref FECCQY, 0, ref lQY, ref curveOID))
					{
						FCurveID = -1;
						for (i = 0; i < SSH2_ELLIPTIC_CURVES_COUNT; ++i)
						{
							if (curveOID == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
							{
								FCurveID = i;
								break;
							}
						}
						if (FCurveID != -1)
						{
							// Table index 12 (Ed25519) is treated as EdDSA and keeps a copy of the
							// blob as FECEdPrivate. Every other listed curve is ECDSA.
							if (FCurveID == SSH_CURVE_ED25519)
							{
								FAlgorithm = SB_SSH_KEY_ALGORITHM_EDDSA;
							} 
							else 
							{
								FAlgorithm = SB_SSH_KEY_ALGORITHM_ECDSA;
							}

							TrimParams();
							SBUtils.__Global.SetLength(ref FKeyBlob, Size);
							SBUtils.__Global.SBMove(Buffer, 0, FKeyBlob, 0, Size);
							if (FAlgorithm == SB_SSH_KEY_ALGORITHM_EDDSA)
								FECEdPrivate = SBStrUtils.__Global.SBCopy(FKeyBlob);
							Result = 0;
							return Result;
						}
					}
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				material = CmpEC;
				SBUtils.__Global.FreeAndNil(ref material);
				CmpEC = (SBPublicKeyCrypto.TElECKeyMaterial)material;
			}

			// This is the last resort: exactly 32 unparsed bytes are taken as a raw Ed25519
			// private key.
			if (Size == SSH2_ED25519_KEY_SIZE)
			{
				FAlgorithm = SB_SSH_KEY_ALGORITHM_EDDSA;
				FCurveID = SSH_CURVE_ED25519;
				TrimParams();
				SBUtils.__Global.SetLength(ref FKeyBlob, Size);
				SBUtils.__Global.SBMove(Buffer, 0, FKeyBlob, 0, Size);
				FECEdPrivate = SBStrUtils.__Global.SBCopy(FKeyBlob);
				Result = 0;
				return Result;
			}

			Result = SB_SSH_E_KEY_FORMAT_UNSUPPORTED;

			return Result;
		}
		
		protected internal bool ParsePublicKeyRSA(byte[] Buffer, int Size)
		{
			int Offset = 0;
			int LengthRead = 0;
			bool Result = false;
			try
			{
				SBUtils.__Global.SetLength(ref FRSAPublicModulus, 0);
				SBUtils.__Global.SetLength(ref FRSAPublicExponent, 0);

				if (!SBUtils.__Global.CompareMem(Buffer, 0, SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSHKEY_PREFIX_RSA)))
					return Result;

				// The layout assumed here is an 11-byte prefix, then each field as a 4-byte length
				// followed by its bytes. The exponent length is read at byte 11 and its data
				// starts at byte 15.
				if (Size < 11)
					return Result;

				Offset = ReadLength(Buffer, Size - 11, 11);
				// ReadLength returning a negative value, or an exponent longer than the bytes
				// after byte 15, rejects the key. For example, an exponent length of 3 puts the
				// exponent at bytes 15 to 17 and the modulus length at byte 18.
				if (Offset < 0 || Size - 15 < Offset)
					return Result;

				SBUtils.__Global.SetLength(ref FRSAPublicExponent, Offset);
				SBUtils.__Global.SBMove(Buffer, 15, FRSAPublicExponent, 0, Offset);
				LengthRead = ReadLength(Buffer, Size - 15 - Offset, 15 + Offset);

				// The modulus data starts at 19 + Offset, which is byte 22 in that example, and
				// must fit in the remaining Size - 19 - Offset bytes.
				if (LengthRead < 0 || Size - 19 - Offset < LengthRead)
					return Result;

				SBUtils.__Global.SetLength(ref FRSAPublicModulus, LengthRead);
				SBUtils.__Global.SBMove(Buffer, 19 + Offset, FRSAPublicModulus, 0, LengthRead);
				TrimParams();
				Result = true;
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether to rethrow. Otherwise the result stays
				// false, and the exponent may already be filled in.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			return Result;
		}
	}
}
