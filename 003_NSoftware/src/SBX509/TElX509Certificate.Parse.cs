/*
 * Works out which encoding a certificate or key buffer uses, and turns the DER structures of an
 * X.509 certificate into this object's fields. The format detectors try candidates in a fixed
 * order (PEM markers, a PKCS#12 format check, then the remaining loaders) on a scratch certificate
 * that is freed afterwards, and report a small integer code. ParseTBSCertificate walks the
 * to-be-signed sequence field by field, calling ParseRDN for issuer and subject, ParseTime for
 * validity and ParseSubjectPublicKeyInfo for the key. Along the way it fills FtbsCertificate, the
 * RDN and name fields, FEncodedIssuer and FPublicKeyBlob. ParseSignatureAlgorithm replaces the
 * outer signature algorithm, and ComputePasswordHMAC keys an HMAC with a password.
 */
namespace SBX509
{
	using System;
	using System.IO;

	using SBConstants;
	using SBBaseClasses;
	using SBUtils;
	using SBStrUtils;
	using SBTypes;
	using SBHashFunction;
	using SBAlgorithmIdentifier;
	using SBPKCS12;
	using SBRDN;
	using SBASN1Tree;
	using SBCryptoProv;
	using SBX509Ext;

	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Returns 2 for a buffer that has both PEM markers and loads (or loads with code 7426),
		/// and 3 when the PKCS#12 format check gives 0, 7955 or 7959. It returns 1 when the plain
		/// loader does not throw, 4 when the SPC loader returns 0 with a non-empty certificate, and
		/// otherwise whatever DetectCertFileFormatOld reports. An exception that
		/// DefaultExceptionHandler does not rethrow leaves the result at whatever it held when the
		/// exception was raised.
		/// </summary>
		public static int DetectCertFileFormat(TElX509Certificate.MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			int result = 0;
			try
			{
				// Scratch certificate used for the trial loads; the outer finally frees it on
				// every path.
				TElX509Certificate x509 = new TElX509Certificate(null);

				try
				{
					// Both markers are searched anywhere inside Index..Index+Size; the check below
					// treats a negative position as not found.
					int start = SBStrUtils.__Global.MemPos(SBX509Ext.__Global.PEM_BEGIN_LINE, 0, (SBX509Ext.__Global.PEM_BEGIN_LINE.Data != null) ? SBX509Ext.__Global.PEM_BEGIN_LINE.Data.Length : 0, Buffer, Index, Size);
					int finish = SBStrUtils.__Global.MemPos(SBX509Ext.__Global.PEM_END_LINE, 0, (SBX509Ext.__Global.PEM_END_LINE.Data != null) ? SBX509Ext.__Global.PEM_END_LINE.Data.Length : 0, Buffer, Index, Size);

					if ((start >= 0) && (finish >= 0))
					{
						// An empty password is passed; a load that leaves a non-zero
						// CertificateSize counts as PEM, and so does the return code 7426.
						int r = x509.LoadFromBufferPEM(Buffer, Index, Size, "");

						if ((r == 7426) || (x509.CertificateSize > 0))
						{
							result = 2;
						}
					}
					else
					{
						SBPKCS12.TElPKCS12Message Pkcs12 = new SBPKCS12.TElPKCS12Message();

						int r;

						try
						{
							// The buffer is cloned so the PKCS#12 parser sees just the Index..Size
							// slice starting at offset zero.
							Pkcs12.CheckFormatOnly = true;
							r = Pkcs12.LoadFromBuffer(SBUtils.__Global.CloneArray(Buffer, Index, Size));
						}
						finally
						{
							object disposed = Pkcs12;
							SBUtils.__Global.FreeAndNil(ref disposed);
							Pkcs12 = (SBPKCS12.TElPKCS12Message)disposed;
						}

						// All three of these return codes are taken as a PKCS#12 match, not just
						// success.
						if (((r == 7955) || (r == 7959)) || (r == 0))
						{
							result = 3;
						}
						else
						{
							bool loadedCertificate = false;

							try
							{
								// LoadFromBuffer reports failure by throwing, so success is
								// recorded by reaching the next line rather than by a return code.
								x509.LoadFromBuffer(Buffer, Index, Size);
								loadedCertificate = true;
							}
							catch (System.Exception ex)
							{
								System.Exception p = ex;
								// Errors the handler chooses not to rethrow fall through to the
								// SPC attempt below.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(p, ""))
									throw;
							}

							if (loadedCertificate)
							{
								result = 1;
							}
							else
							{
								// The SPC result counts only if it returns 0 and actually produced
								// certificate bytes.
								r = x509.LoadFromBufferSPC(Buffer, Index, Size);

								if (r == 0)
								{
									if (x509.CertificateSize > 0)
									{
										result = 4;
									}
								}
							}
						}
					}

					if (result == 0)
					{
						// Anything none of the probes recognised is handed to the older detector
						// through the metaclass.
						result = Meta.DetectCertFileFormatOld(Buffer, Index, Size);
					}
				}
				finally
				{
					object disposed = x509;
					SBUtils.__Global.FreeAndNil(ref disposed);
					x509 = (TElX509Certificate)disposed;
				}
			}
			catch (System.Exception ex)
			{
				System.Exception e = ex;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
			}
			return result;
		}

		/// <summary>
		/// Reads everything from the current position to the end into memory, detects the format
		/// from that buffer, then restores Position so the caller's stream is left where it was.
		/// Position and remaining length are cast to int before use.
		/// </summary>
		public static int DetectKeyFileFormat(TElX509Certificate.MetaClass Meta, System.IO.Stream Stream, string Password)
		{
			byte[] Buffer = null;
			int l;
			int oldPos = (int)Stream.Position;
			l = (int)(Stream.Length - Stream.Position);
			SBUtils.__Global.SetLength(ref Buffer, l);
			Stream.Read(Buffer, 0, l);
			Stream.Position = oldPos;
			int result = Meta.DetectKeyFileFormat(Buffer, 0, l, Password);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}

		/// <summary>
		/// Opens the file read-only with shared read access and delegates to the stream overload.
		/// The stream is closed even if detection throws, and an exception the handler swallows
		/// leaves the result at 0.
		/// </summary>
		public static int DetectKeyFileFormat(TElX509Certificate.MetaClass Meta, string FileName, string Password)
		{
			int result = 0;

			try
			{
				System.IO.FileStream F = new FileStream(FileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					result = Meta.DetectKeyFileFormat(F, Password);
				}
				finally
				{
					F.Close();
				}
			}
			catch (System.Exception ex)
			{
				System.Exception e = ex;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
			}
			return result;
		}

		/// <summary>
		/// Probes in order: PEM markers (2), PKCS#12 (3), PVK (4), PKCS#8 (6), then the .NET loader
		/// (5). When none match the result is 1, not 0. A PEM match needs only the two markers and
		/// no trial load. Each key loader also accepts one specific non-zero code alongside 0 as a
		/// match.
		/// </summary>
		public static int DetectKeyFileFormat(TElX509Certificate.MetaClass Meta, byte[] Buffer, int Index, int Size, string Password)
		{
			int result = 0;

			TElX509Certificate x509 = new TElX509Certificate(null);
			try
			{
				// Set before any trial load; the same scratch object is then reused by the PVK,
				// PKCS#8 and .NET loaders in turn.
				x509.CheckFormatOnly = true;

				try
				{
					int start = SBStrUtils.__Global.MemPos(SBX509Ext.__Global.PEM_BEGIN_LINE, 0, (SBX509Ext.__Global.PEM_BEGIN_LINE.Data != null) ? SBX509Ext.__Global.PEM_BEGIN_LINE.Data.Length : 0, Buffer, Index, Size);
					int finish = SBStrUtils.__Global.MemPos(SBX509Ext.__Global.PEM_END_LINE, 0, (SBX509Ext.__Global.PEM_END_LINE.Data != null) ? SBX509Ext.__Global.PEM_END_LINE.Data.Length : 0, Buffer, Index, Size);

					if ((start >= 0) && (finish >= 0))
					{
						result = 2;
					}
					else
					{
						SBPKCS12.TElPKCS12Message Pkcs12 = new SBPKCS12.TElPKCS12Message();

						int r;

						try
						{
							Pkcs12.CheckFormatOnly = true;
							r = Pkcs12.LoadFromBuffer(SBUtils.__Global.CloneArray(Buffer, Index, Size));
						}
						finally
						{
							object disposed = Pkcs12;
							SBUtils.__Global.FreeAndNil(ref disposed);
							Pkcs12 = (SBPKCS12.TElPKCS12Message)disposed;
						}

						if (((r == 7955) || (r == 7959)) || (r == 0))
						{
							result = 3;
						}
						else
						{
							r = x509.LoadKeyFromBufferPVK(Buffer, Index, Size, Password);

							if ((r == 0) || (r == 20482))
							{
								result = 4;
							}
							else
							{
								r = x509.LoadKeyFromBufferPKCS8(Buffer, Index, Size, Password);

								if ((r == 0) || (r == 8964))
								{
									result = 6;
								}
								else
								{
									r = x509.LoadKeyFromBufferNET(Buffer, Index, Size, Password);

									if ((r == 0) || (r == 8964))
									{
										result = 5;
									}
									else
									{
										// Falling through every probe yields 1, so the method
										// returns 0 only if an exception is swallowed before a
										// result is assigned.
										result = 1;
									}
								}
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					System.Exception e = ex;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
						throw;
				}
			}
			finally
			{
				object disposed = x509;
				SBUtils.__Global.FreeAndNil(ref disposed);
				x509 = (TElX509Certificate)disposed;
			}

			return result;
		}

		/// <summary>
		/// Fills Name from a Name SEQUENCE whose items are SETs of SEQUENCE{OID, value}. Name is
		/// cleared first, and each attribute is added in order and tagged through set_Groups with
		/// the index of its enclosing SET, so multi-valued RDNs stay grouped. Any structural
		/// mismatch throws EElCertificateError 20493. Example: two SETs, the second holding two
		/// attributes, give three entries with groups 0, 1, 1.
		/// </summary>
		public void ParseRDN(SBASN1Tree.TElASN1ConstrainedTag Seq, SBRDN.TElRelativeDistinguishedName Name)
		{
			int i, j, k;
			SBASN1Tree.TElASN1ConstrainedTag s, t;
			byte[] oid;
			byte[] TT = null;
			Name.Clear();
			int lastSet = Seq.Count - 1;
			i = 0;

			// The end value is computed once, so this do-while behaves like a for loop, and an
			// empty Seq skips it entirely.
			if (i <= lastSet)
			{
				int endSet = lastSet + 1;
				do
				{
					if (!Seq.GetField(i).CheckType(0x31, true))
					{
						throw new SBBaseClasses.EElCertificateError(
							20493, "Invalid certificate data");
					}

					s = ((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(i)));
					int lastAttr = s.Count - 1;
					j = 0;

					if (j <= lastAttr)
					{
						int endAttr = lastAttr + 1;
						do
						{
							if (!s.GetField(j).CheckType(
								0x30, true))
							{
								throw new SBBaseClasses.EElCertificateError(
									20493,
									"Invalid certificate data");
							}

							t = ((SBASN1Tree.TElASN1ConstrainedTag)(s.GetField(j)));
							if ((t.Count != 2) || (!t.GetField(0).CheckType(0x06, false)))
							{
								throw new SBBaseClasses.EElCertificateError(
									20493, 
									"Invalid certificate data");
							}

							oid = ((SBASN1Tree.TElASN1SimpleTag)(t.GetField(0))).Content;
							// A primitive value keeps its content bytes and its own tag id, so the
							// original string type is preserved.
							if (!t.GetField(1).IsConstrained)
							{
								k = Name.Add(oid, ((SBASN1Tree.TElASN1SimpleTag)(t.GetField(1))).Content,
									((SBASN1Tree.TElASN1CustomTag)(t.GetField(1))).TagId);
								Name.set_Groups(k, i);
							}
							else
							{
								// A constructed value is stored as its whole encoding with tag 0.
								// The first SaveToBuffer call, made with size 0, reports the size
								// needed; the buffer is sized and the second call writes into it.
								int TS = 0;
								t.GetField(1).SaveToBuffer(ref TT, ref TS);
								SBUtils.__Global.SetLength(ref TT, (int)TS);
								t.GetField(1).SaveToBuffer(ref TT, ref TS);
								SBUtils.__Global.SetLength(ref TT, (int)TS);
								k = Name.Add(oid, TT, 0);
								Name.set_Groups(k, i);
							}

							j = j + 1;
						}

						while (j != endAttr);
					}

					i = i + 1;
				}

				while (i != endSet);
			}
		}

		/// <summary>
		/// Accepts UTCTime (0x17) or GeneralizedTime (0x18), the two X.509 time choices, converting
		/// the content bytes as text. Any other tag throws 20493.
		/// </summary>
		public System.DateTime ParseTime(SBASN1Tree.TElASN1CustomTag Tag)
		{
			System.DateTime result;
			if (Tag.CheckType(0x17, false))
			{
				result = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content), false);
			}
			else if (Tag.CheckType(0x18, false))
			{
				result = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
			}
			else
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}
			return result;
		}

		/// <summary>
		/// Expects SEQUENCE{AlgorithmIdentifier SEQUENCE, BIT STRING}. It sets the algorithm,
		/// FFullData (the whole SPKI re-encoded), FRawData (the BIT STRING content with its leading
		/// unused-bits byte) and FPublicKeyBlob (that content without the first byte). A failure
		/// the exception handler lets through becomes EElCertificateError 20493, and SPKIASN is
		/// released in all cases.
		/// </summary>
		public void ParseSubjectPublicKeyInfo(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] ff;
			SBASN1Tree.TElASN1ConstrainedTag oi = null;
			byte[] SPKIASN = null;
			try
			{
				if ((Tag.Count == 2) && (Tag.GetField(0).CheckType(0x30, true)) &&
					(Tag.GetField(1).CheckType(0x03, false)))
				{
					try
					{
						try
						{
							// If the handler swallows an algorithm identifier error, FAlgorithm
							// keeps its previous value and parsing continues with the key bytes.
							FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm = 
								SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(
								((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))));
						}
						catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError algError)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(algError, InternalObjectID))
								throw;
						}

						int G = 0;
						// Two-pass encode: the first call learns the size G, SetLength sizes the
						// buffer, and the second call writes into it.
						Tag.SaveToBuffer(ref SPKIASN, 0, ref G);
						SBUtils.__Global.SetLength(ref SPKIASN, (int)G);
						Tag.SaveToBuffer(ref SPKIASN, 0, ref G);
						FtbsCertificate.FSubjectPublicKeyInfo.FFullData = SBUtils.__Global.CloneArray(SPKIASN);

						ff = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(1))).Content;
						// The first content byte is the BIT STRING unused-bits count; it must
						// exist and be 0, so the key is a whole number of bytes.
						if (((ff == null) ? 0 : ff.Length) < 1 || ff[0] != 0)
						{
							throw new SBBaseClasses.EElCertificateError(
								20493,
								"Invalid certificate data");
						}

						FtbsCertificate.FSubjectPublicKeyInfo.FRawData = SBUtils.__Global.CloneArray(ff);

						ff = SBUtils.__Global.CloneArray(ff, 1, ((ff == null) ? 0 : ff.Length) - 1);

						// For EC (certificate id 21) and EdDSA identifiers, the key bytes after the
						// unused-bits byte are stored as they are, without trying to parse them as
						// ASN.1.
						if (__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 21
							|| 
							FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
						{
							SBUtils.__Global.SetLength(ref FPublicKeyBlob, (ff == null) ? 0 : ff.Length);
							SBUtils.__Global.SBMove(ff, 0, FPublicKeyBlob, 0, (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length);
						}
						else
						{
							// For other algorithms the key bytes must parse as ASN.1 unless
							// PublicKeyAlgorithm is 65535 or 32767, which pass unparsed. Either
							// way the blob holds the raw bytes, not the parsed tree.
							oi = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();

							try
							{
								if (((ff == null) ? 0 : ff.Length) == 0 || !oi.LoadFromBuffer(ff))
								{
									if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm != 65535 && 
										FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm != 32767)
									{
										throw new SBBaseClasses.EElCertificateError(
											20493,
											"Invalid certificate data");
									}
								}

								SBUtils.__Global.SetLength(ref FPublicKeyBlob, ((ff == null) ? 0 : ff.Length));
								SBUtils.__Global.SBMove(ff, 0, FPublicKeyBlob, 0, (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length);
							}

							finally
							{
								object disposed = oi;
								SBUtils.__Global.FreeAndNil(ref disposed);
								oi = (SBASN1Tree.TElASN1ConstrainedTag)disposed;
							}
						}
					}
					catch (System.Exception ex)
					{
						System.Exception E = ex;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;

						// Reached when the handler does not ask for a rethrow, so the original
						// error is replaced by a uniform certificate error.
						throw new SBBaseClasses.EElCertificateError(
							20493, "Invalid certificate data");
					}
				}
				else
				{
					throw new SBBaseClasses.EElCertificateError(
						20493, "Invalid certificate data");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref SPKIASN);
			}
		}

		/// <summary>
		/// Walks the TBSCertificate fields in order: optional [0] version, serial, signature
		/// algorithm, issuer, validity, subject and SPKI, then optional [1] and [2] unique IDs and
		/// [3] extensions. i is the index of the next field, and each required step checks i &lt;
		/// Count and the tag before casting. Unless FIgnoreVersion is set, a v1 certificate may not
		/// have fields after the SPKI and a v2 certificate may not have extensions.
		/// </summary>
		public void ParseTBSCertificate(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			FtbsCertificate.Clear();
			int i = 0;
			// Records the position and size of the TBS tag; FEncodedIssuer is later copied out of
			// FPData in the same offset-and-size way.
			FCertificateOffset = (int)Tag.TagOffset;
			FCertificateSize = (int)Tag.TagSize;
			if ((Tag.GetField(i).CheckType(0xA0, true)) && 
				(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).Count == 1) && 
				(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0).CheckType(
				0x02, false)))
			{
				byte[] tmp = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).Content;
				if (((tmp == null) ? 0 : tmp.Length) > 0)
				{
					// The version INTEGER holds v-1, so content byte 1 gives FVersion 2. An absent
					// [0] or an empty integer means version 1, and only the first content byte is
					// read.
					FtbsCertificate.FVersion = (byte)(tmp[0] + 1);
				}
				else
				{
					FtbsCertificate.FVersion = 1;
				}

				i = i + 1;
			}
			else
			{
				FtbsCertificate.FVersion = 1;
			}

			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x02, false))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			byte[] tmp2 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(i))).Content;
			FtbsCertificate.FSerialNumber = SBUtils.__Global.CloneArray(tmp2);
			FNegativeSerial = false;
			// An empty serial INTEGER is stored as a single zero byte.
			if (((FtbsCertificate.FSerialNumber == null) ? 0 : FtbsCertificate.FSerialNumber.Length) < 1)
			{
				SBUtils.__Global.SetLength(ref FtbsCertificate.FSerialNumber, 1);
				FtbsCertificate.FSerialNumber[0] = 0;
			}

			// With NegativeSerialWorkaround on, a serial whose first byte has the high bit set is
			// prefixed with 0 and FNegativeSerial is set. For example, 80 01 becomes 00 80 01 and
			// so reads as positive.
			if ((((FtbsCertificate.FSerialNumber == null) ? 0 : FtbsCertificate.FSerialNumber.Length) >= 1 && FtbsCertificate.FSerialNumber[0] >= 128) && 
				__Global.NegativeSerialWorkaround)
			{
				FtbsCertificate.FSerialNumber = SBUtils.__Global.SBConcatArrays((byte)0, FtbsCertificate.FSerialNumber);
				FNegativeSerial = true;
			}

			i = i + 1;

			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			try
			{
				FtbsCertificate.FSignatureIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(
					((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))));
			}
			catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError ex)
			{
				SBAlgorithmIdentifier.EElAlgorithmIdentifierError E = ex;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}

			i = i + 1;
			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			// Each issuer attribute is also appended to FIssuerName through AddFieldByOID, keeping
			// the RDN order.
			ParseRDN(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))), FIssuerRDN);
			int last = FIssuerRDN.Count - 1;
			int j;

			j = 0;

			if (j <= last)
			{
				int end = last + 1;
				do
				{
					AddFieldByOID(ref FIssuerName, FIssuerRDN.get_OIDs(j), FIssuerRDN.get_Tags(j), FIssuerRDN[j]);
					j = j + 1;
				}

				while (j != end);
			}


			// The issuer's raw encoding is copied from FPData using the issuer tag's offset and
			// size, so FPData has to hold the bytes the tree was built from.
			SBUtils.__Global.SetLength(ref FEncodedIssuer, (int)((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(i))).TagSize);
			SBUtils.__Global.SBMove(FPData, (int)((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(i))).TagOffset, FEncodedIssuer, 0, (FEncodedIssuer == null) ? 0 : FEncodedIssuer.Length);
			i = i + 1;
			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			// Validity must be exactly two time values, notBefore followed by notAfter.
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).Count != 2)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}


			FtbsCertificate.FValidity.NotBefore = ParseTime(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0));
			FtbsCertificate.FValidity.NotAfter = ParseTime(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(1));
			i = i + 1;

			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			ParseRDN(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))), FSubjectRDN);
			last = FSubjectRDN.Count - 1;
			j = 0;

			if (j <= last)
			{
				int end = last + 1;
				do
				{
					AddFieldByOID(ref FSubjectName, FSubjectRDN.get_OIDs(j), FSubjectRDN.get_Tags(j), FSubjectRDN[j]);
					j = j + 1;
				}

				while (j != end);
			}

			i = i + 1;
			if (i >= Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			ParseSubjectPublicKeyInfo(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))));
			i = i + 1;

			// A v1 certificate must end after the SPKI.
			if ((!FIgnoreVersion) && (FtbsCertificate.FVersion <= 1) && (i < Tag.Count))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (i >= Tag.Count)
			{
				return;
			}

			// issuerUniqueID is the primitive [1] field; when its first byte is 0 it is stripped
			// as the unused-bits count.
			if (Tag.GetField(i).CheckType(0x81, false))
			{
				FtbsCertificate.FIssuerUniqueID = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(i))).Content;
				if (((FtbsCertificate.FIssuerUniqueID == null) ? 0 : FtbsCertificate.FIssuerUniqueID.Length) > 0 && FtbsCertificate.FIssuerUniqueID[0] == 0)
				{
					FtbsCertificate.FIssuerUniqueID = SBStrUtils.__Global.SBCopy(FtbsCertificate.FIssuerUniqueID, (int)1,
						((FtbsCertificate.FIssuerUniqueID == null) ? 0 : FtbsCertificate.FIssuerUniqueID.Length - 1));
				}

				i = i + 1;
			}

			if (i >= Tag.Count)
			{
				return;
			}

			if (Tag.GetField(i).CheckType(0x82, false))
			{
				FtbsCertificate.FSubjectUniqueID = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(i))).Content;
				if (((FtbsCertificate.FSubjectUniqueID == null) ? 0 : FtbsCertificate.FSubjectUniqueID.Length) > 0 && FtbsCertificate.FSubjectUniqueID[0] == 0)
				{
					FtbsCertificate.FSubjectUniqueID = SBStrUtils.__Global.SBCopy(FtbsCertificate.FSubjectUniqueID, 1,
						((FtbsCertificate.FSubjectUniqueID == null) ? 0 : FtbsCertificate.FSubjectUniqueID.Length - 1));
				}

				i = i + 1;
			}

			// Only extensions may follow, and only for version 3 or higher unless FIgnoreVersion
			// is set.
			if ((!FIgnoreVersion) && (FtbsCertificate.FVersion <= 2) && (i < Tag.Count))
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			if (i >= Tag.Count)
			{
				return;
			}

			// Any remaining field that is not a [3] holding exactly one SEQUENCE is rejected.
			if (Tag.GetField(i).CheckType(0xA3, true))
			{
				if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).Count == 1) &&
					(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0).CheckType(0x30, true)))
				{
					// The reader stores parsed extensions into FCertificateExtensions under
					// FStrictMode and is freed even if an extension throws.
					SBX509Ext.TElExtensionReader ER = new SBX509Ext.TElExtensionReader(FCertificateExtensions, 
						FStrictMode);
					try
					{
						int lastExt = ((SBASN1Tree.TElASN1ConstrainedTag)(
							((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).Count - 1;
						j = 0;

						if (j <= lastExt)
						{
							int endExt = lastExt + 1;
							do
							{
								if (!((SBASN1Tree.TElASN1ConstrainedTag)(
									((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).GetField(j).CheckType(0x30, true))
								{
									throw new SBBaseClasses.EElCertificateError(
										20493, "Invalid certificate data");
								}

								int v = 0;
								SBASN1Tree.TElASN1ConstrainedTag DS = ((SBASN1Tree.TElASN1ConstrainedTag)(
									((SBASN1Tree.TElASN1ConstrainedTag)(
									((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(i))).GetField(0))).GetField(j)));

								byte[] oid;
								// Each extension is SEQUENCE{OID, optional BOOLEAN critical, OCTET
								// STRING value}. v walks these items, so a missing BOOLEAN leaves
								// v pointing at the value.
								if ((v < DS.Count) && (DS.GetField(v).CheckType(0x06, false)))
								{
									oid = ((SBASN1Tree.TElASN1SimpleTag)(DS.GetField(v))).Content;
								}
								else
								{
									throw new SBBaseClasses.EElCertificateError(
										20493,
										"Invalid certificate data");
								}

								v = v + 1;
								bool critical;
								if ((v < DS.Count) && (DS.GetField(v).CheckType(0x01, false)))
								{
									SBASN1Tree.TElASN1SimpleTag S = ((SBASN1Tree.TElASN1SimpleTag)(DS.GetField(v)));
									// An extension is critical only when the BOOLEAN is exactly
									// one byte 0xFF; any other content, such as 0x01, counts as
									// not critical.
									critical = (((S.Content == null) ? 0 : S.Content.Length) == 1) && 
										(S.Content[0] == 255);
									v = v + 1;
								}
								else
								{
									critical = false;
								}

								byte[] value;
								if ((v < DS.Count) && (DS.GetField(v).CheckType(0x04, false)))
								{
									value = ((SBASN1Tree.TElASN1SimpleTag)(DS.GetField(v))).Content;
								}
								else
								{
									throw new SBBaseClasses.EElCertificateError(
										20493,
										"Invalid certificate data");
								}

								// value is the OCTET STRING content, which holds the extension's
								// own DER encoding.
								ER.ParseExtension(oid, critical, value);

								j = j + 1;
							}

							while (j != endExt);
						}
					}
					finally
					{
						object disposed = ER;
						SBUtils.__Global.FreeAndNil(ref disposed);
						ER = (SBX509Ext.TElExtensionReader)disposed;
					}
				}
				else
				{
					throw new SBBaseClasses.EElCertificateError(
						20493, "Invalid certificate data");
				}
			}
			else
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}

			// The extensions block must be the final field.
			i = i + 1;
			if (i < Tag.Count)
			{
				throw new SBBaseClasses.EElCertificateError(
					20493, "Invalid certificate data");
			}
		}

		/// <summary>
		/// Frees any previous FSignatureAlgorithm before creating the new one. If creation fails
		/// and the handler swallows the error, no new identifier is assigned.
		/// </summary>
		public void ParseSignatureAlgorithm(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			if (FSignatureAlgorithm != null)
			{
				object disposed = FSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref disposed);
				FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)disposed;
			}

			try
			{
				FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag);
			}
			catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError ex)
			{
				SBAlgorithmIdentifier.EElAlgorithmIdentifierError E = ex;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
		}

		/// <summary>
		/// Keys an HMAC with the password's bytes from BytesOfString, using hash constant 0x7301,
		/// and hashes Salt (length 0 when null). It returns the digest from Finish after freeing
		/// both the hash object and the key material.
		/// </summary>
		private static byte[] ComputePasswordHMAC(string Pass, byte[] Salt)
		{
			SBHashFunction.TElHashFunction H;
			SBHashFunction.TElHMACKeyMaterial K = new SBHashFunction.TElHMACKeyMaterial(null);

			K.Key = SBUtils.__Global.BytesOfString(Pass);
			H = new SBHashFunction.TElHashFunction(0x7301, K);
			H.Update(Salt, 0, (Salt == null) ? 0 : Salt.Length);
			byte[] Result = H.Finish();
			object disposed = H;
			SBUtils.__Global.FreeAndNil(ref disposed);
			H = (SBHashFunction.TElHashFunction)disposed;
			disposed = K;
			SBUtils.__Global.FreeAndNil(ref disposed);
			K = (SBHashFunction.TElHMACKeyMaterial)disposed;
			return Result;
		}
	}
}
