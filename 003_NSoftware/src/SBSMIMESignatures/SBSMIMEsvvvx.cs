/*
 * Adds S/MIME handling on top of the base message verifier and signer. The verifier runs the base
 * verification, unwraps output that is a DER SEQUENCE into its inner content, then reads the
 * signed attributes to record the signing time and to check the message-digest attribute against a
 * fresh hash. The signer never signs on its own: each Sign call builds a temporary
 * TElMessageSigner, copies its settings and attributes into it, forces S/MIME-related signing
 * options, and adds default content-type and capabilities attributes when they are absent. The
 * __Global helpers hold the attribute OIDs, the result codes and the DER builders for those
 * default attributes.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using SBUtils;
using System.Diagnostics.CodeAnalysis;
using SBConstants;
using SBSMIMECore;
using SBRandom;
using SBTypes;
using SBBaseClasses;
using SBMessages;
using SBCrlStorage;
using SBPKCS7Utils;
using SBASN1;
using SBASN1Tree;
using SBHashFunction;
using static SBMessages.__Global;
using SBX509;
using SBCustomCertStorage;
using SBHTTPSClient;

namespace SBSMIMESignatures
{
	[PopulateAsyncMethods(true)]
	public class TElSMIMEMessageVerifier : TElMessageVerifier
	{
		/// <summary>
		/// Converts a DER time value into a DateTime. The first byte is the tag, 0x17 for UTCTime
		/// or 0x18 for GeneralizedTime, and the next byte is taken as a one-byte length, so the
		/// text starts at offset 2. Empty input and any other tag give the empty date. For example,
		/// a 15-byte value with tag 0x17 passes a 13-character string to UTCTimeToDateTime.
		/// </summary>
		private DateTime ProcessTime(byte[] Time)
		{
			byte TimeType;
			byte[] InnerTime = null;
			if (__Global.ArrayLength(Time) == 0)
			{
				return SBUtils.__Global.EmptyDateTime();
			}

			TimeType = Time[0];
			SBUtils.__Global.SetLength(ref InnerTime, __Global.ArrayLength(Time) - 2);
			SBUtils.__Global.SBMove(Time, 2, InnerTime, 0, __Global.ArrayLength(InnerTime));
			DateTime T;
			if (TimeType == ((byte)(0x17)))
			{
				T = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(InnerTime), false);
			}
			else
			{
				if (TimeType == ((byte)(0x18)))
				{
					T = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(InnerTime));
				}
				else
				{
					T = SBUtils.__Global.EmptyDateTime();
				}
			}


			SBUtils.__Global.ReleaseArray(ref InnerTime);
			return T;
		}

		/// <summary>
		/// Returns the base result unchanged when it is nonzero. Otherwise the extracted content is
		/// unwrapped, hashed with HashAlgorithm and compared with the signed message-digest
		/// attribute. The result is 0 on a match, SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST on a
		/// mismatch, SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST when there are no attributes or no
		/// digest, and 8200 when the hash object cannot be created. FSigningTime is set as a side
		/// effect when a signing-time attribute has a value.
		/// </summary>
		public override int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int Result;
			TElSMIMEMessageVerifier self = this;

			Result = base.Verify(InBuffer, ref OutBuffer, ref OutSize);
			if (Result != 0)
			{
				return Result;
			}

			// Output that begins with 0x30 (a DER SEQUENCE) is parsed. If its first element is
			// constructed, that element's children are written back over OutBuffer without their
			// own headers, so the hash below covers only the inner content bytes.
			if ((OutSize != 0) && (OutBuffer[0] == 0x30))
			{
				TElASN1ConstrainedTag SD = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (SD.LoadFromBuffer(OutBuffer))
					{
						if ((SD.Count > 0) && (SD.GetField(0).IsConstrained))
						{
							TElASN1ConstrainedTag ECI = (SD.GetField(0) as TElASN1ConstrainedTag);
							int offset = 0;
							for (int I = 0, stop_I = ECI.Count - 1; I <= stop_I; I++)
							{
								// TS is the room left in OutBuffer after what is already written;
								// SaveToBuffer updates it to the number of bytes it actually
								// wrote.
								int TS = OutSize - offset;
								TElASN1CustomTag Fld = ECI.GetField(I);

								/* 
								 * This value should be set to 'false' to mark the ASN.1 tag as embedded into another one. 
								 */
								Fld.WriteHeader = false;
								// A child that fails to save is skipped and adds nothing to
								// offset.
								if (Fld.SaveToBuffer(ref OutBuffer, offset, ref TS))
								{
									offset += TS;
								}
							}

							// OutSize shrinks to the unwrapped length. If parsing fails, OutBuffer
							// and OutSize stay as the base verifier produced them.
							OutSize = offset;
						}
					}
				}
				finally
				{
					// FreeAndNil takes a ref object, so the tag is passed through a temporary and
					// the local is set back from it.
					object __tmpSD = SD;
					SBUtils.__Global.FreeAndNil(ref __tmpSD);
					SD = (TElASN1ConstrainedTag)__tmpSD;
				}
			}

			byte[] ExpectedMessageDigest = SBUtils.__Global.EmptyArray();
			if (Attributes.Count > 0)
			{
				// If several message-digest attributes appear, the last one wins. A signing time
				// is read only when its value list is non-empty.
				for (int I = 0, stop_I = Attributes.Count - 1; I <= stop_I; I++)
				{
					if (SBUtils.__Global.CompareContent(Attributes[I], __Global.OID_MESSAGE_DIGEST))
					{
						ExpectedMessageDigest = SBUtils.__Global.CloneArray(Attributes.get_Values(I)[0]);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(Attributes[I], __Global.OID_SIGNING_TIME) && (Attributes.get_Values(I).Count > 0))
						{
							FSigningTime = self.ProcessTime(Attributes.get_Values(I)[0]);
						}
					}
				}
			}

			// The base result was 0 at this point, so a missing digest is reported as a warning
			// code rather than as a failure.
			if ((Attributes.Count == 0) || (__Global.ArrayLength(ExpectedMessageDigest) == 0))
			{
				Result = __Global.SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST;
				SBUtils.__Global.ReleaseArray(ref ExpectedMessageDigest);
				return Result;
			}

			byte[] ComputedDigest;
			TElHashFunction Hash;
			try
			{
				Hash = new TElHashFunction(self.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			catch (Exception E)
			{
				// When the default handler asks for it, the exception propagates; otherwise it
				// becomes result 8200.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
				{
					/* We should somehow process out of memory exception but this problem should be resolved globally. For the moment the error code seems to be quite appropriate */
					throw;
				}

				Result = 8200;
				SBUtils.__Global.ReleaseArray(ref ExpectedMessageDigest);
				return Result;
			}

			try
			{
				Hash.Update(OutBuffer, 0, OutSize);
				ComputedDigest = Hash.Finish();
			}
			finally
			{
				object __tmpHash = Hash;
				SBUtils.__Global.FreeAndNil(ref __tmpHash);
				Hash = (TElHashFunction)__tmpHash;
			}

			Result = __Global.SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST;
			// The attribute value is a full DER OCTET STRING, tag 4 plus a one-byte length, so it
			// must be exactly two bytes longer than the digest. With a 20-byte digest the expected
			// value is 22 bytes and starts 0x04 0x14, and bytes 2 to 21 are compared.
			if ((__Global.ArrayLength(ExpectedMessageDigest) == __Global.ArrayLength(ComputedDigest) + 2) && (ExpectedMessageDigest[0] == 4) && (ExpectedMessageDigest[1] == (byte)__Global.ArrayLength(ComputedDigest)))
			{
				if (SBUtils.__Global.CompareMem(ExpectedMessageDigest, 2, ComputedDigest, 0, __Global.ArrayLength(ComputedDigest)))
				{
					Result = 0;
				}
			}

			SBUtils.__Global.ReleaseArray(ref ExpectedMessageDigest);
			SBUtils.__Global.ReleaseArray(ref ComputedDigest);
			return Result;
		}

		/// <summary>
		/// Checks a detached signature. After the base check succeeds, the attributes are scanned
		/// as in Verify, and when any attributes exist Buffer itself is hashed and compared with
		/// the message-digest attribute. With no attributes, the base result 0 is returned without
		/// a digest check. With attributes but no message-digest attribute, the expected value has
		/// length 0, so the check fails with the invalid-digest code. An empty hash output gives
		/// 8200.
		/// </summary>
		public override int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
			int Result;
			TElSMIMEMessageVerifier self = this;
			byte[] SignatureCopy = null;
			byte[] ExpectedMessageDigest = null;
			byte[] __tempsbBuffer = SBUtils.__Global.EmptyArray();

			int I;
			int tmp;
			try
			{
				tmp = __Global.ArrayLength(Signature);
				SBUtils.__Global.SetLength(ref SignatureCopy, tmp);

				Result = base.VerifyDetached(Buffer, Signature);
				if (Result != 0)
				{
					return Result;
				}

				for (I = 0; I <= Attributes.Count - 1; I++)
				{
					if (SBUtils.__Global.CompareContent(Attributes[I], __Global.OID_MESSAGE_DIGEST))
					{
						ExpectedMessageDigest = Attributes.get_Values(I)[0];
					}
					else if (SBUtils.__Global.CompareContent(Attributes[I], __Global.OID_SIGNING_TIME) && (Attributes.get_Values(I).Count > 0))
					{
						FSigningTime = self.ProcessTime(Attributes.get_Values(I)[0]);
					}
				}

				if (Attributes.Count > 0)
				{
					TElHashFunction Hash = new TElHashFunction(self.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						Hash.Update(Buffer, 0, __Global.ArrayLength(Buffer));
						__tempsbBuffer = Hash.Finish();
					}
					finally
					{
						object __tmpHash = Hash;
						SBUtils.__Global.FreeAndNil(ref __tmpHash);
						Hash = (TElHashFunction)__tmpHash;
					}

					if (__Global.ArrayLength(__tempsbBuffer) > 0)
					{
						Result = __Global.SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST;
						// This is the same OCTET STRING framing check as in Verify: the length
						// must be the digest length plus 2, and the value must start with 0x04
						// followed by the digest length.
						if ((__Global.ArrayLength(ExpectedMessageDigest) == __Global.ArrayLength(__tempsbBuffer) + 2) && (ExpectedMessageDigest[0] == 4) && (ExpectedMessageDigest[1] == (byte)__Global.ArrayLength(__tempsbBuffer)))
						{
							if (SBUtils.__Global.CompareMem(ExpectedMessageDigest, 2, __tempsbBuffer, 0, __Global.ArrayLength(__tempsbBuffer)))
							{
								Result = 0;
							}
						}
					}
					else
					{
						Result = 8200;
					}

				}
			}
			finally
			{
				// The finally block also runs on the early return after a failed base check.
				SBUtils.__Global.ReleaseArray(ref ExpectedMessageDigest);
				SBUtils.__Global.ReleaseArray(ref __tempsbBuffer);
				SBUtils.__Global.ReleaseArray(ref SignatureCopy);
			}

			return Result;
		}

		/// <summary>
		/// Both constructors only forward to the base verifier.
		/// </summary>
		public TElSMIMEMessageVerifier(Component AOwner) : base(AOwner)
		{
		}

		public TElSMIMEMessageVerifier() : base()
		{
		}
	}

}

namespace SBSMIMESignatures
{
	[PopulateAsyncMethods(true)]
	public class TElSMIMEMessageSigner : TElMessageSigner
	{
		/// <summary>
		/// Copies this signer's configuration into Signer, the throwaway instance used by Sign, so
		/// signing leaves this object's own properties unchanged. Option bits 1 and 16 are always
		/// added to whatever SigningOptions holds.
		/// </summary>
		protected void UpdateSigner(TElMessageSigner Signer)
		{
			byte[] b;
			TElSMIMEMessageSigner self = this;

			Signer.CertStorage = self.CertStorage;
			Signer.ContentType = self.ContentType;
			Signer.DigestEncryptionAlgorithm = self.DigestEncryptionAlgorithm;
			Signer.ExtraSpace = self.ExtraSpace;
			Signer.HashAlgorithm = self.HashAlgorithm;
			Signer.IncludeCertificates = self.IncludeCertificates;
			Signer.IncludeChain = self.IncludeChain;
			Signer.MacAlgorithm = self.MacAlgorithm;
			Signer.RecipientCerts = self.RecipientCerts;
			Signer.SignatureType = self.SignatureType;
			Signer.SigningOptions = (short)(self.SigningOptions | 1 /* evsInclusiveSignerIdentifier */ | 16 /* evsFormatSignatureForSMIME */);
			Signer.TSPClient = self.TSPClient;
			Signer.UsePSS = self.UsePSS;
			Signer.UseUndefSize = self.UseUndefSize;

			if (SBUtils.__Global.IsEmptyDateTime(self.SigningTime))
			{
				// An unset SigningTime means the current UTC time is used, so each call without an
				// explicit time gets a fresh timestamp.
				Signer.SigningTime = SBUtils.__Global.DateTimeUtcNow();
			}
			else
			{
				Signer.SigningTime = self.SigningTime;
			}

			/* CMS signing time-compatible with SMIME from 1.1.1950! */
			if (SBUtils.__Global.DateTimeGetYear(Signer.SigningTime) < 2050)
			{
				// Years below 2050 fit the two-digit UTCTime form, so the full-timestamp bit 32 is
				// cleared. A time in 2049 clears the bit, while 2050 takes the other branch and
				// sets it.
				Signer.SigningOptions &= unchecked((short)(~32)) /* evsIncludeFullTimestamp */;
			}
			else
			{
				Signer.SigningOptions |= 32 /* evsIncludeFullTimestamp */;
			}

			// The attributes are copied before the checks below, so a content-type or capabilities
			// attribute supplied by the caller is kept and no default is added in its place.
			self.AuthenticatedAttributes.Copy(Signer.AuthenticatedAttributes);
			self.UnauthenticatedAttributes.Copy(Signer.UnauthenticatedAttributes);

			if (Signer.AuthenticatedAttributes.FindAttribute((byte[])__Global.OID_CONTENT_TYPE) < 0)
			{
				b = __Global.FormatContentType();
				__Global.AddAttribute(Signer.AuthenticatedAttributes, (byte[])__Global.OID_CONTENT_TYPE, b);
				SBUtils.__Global.ReleaseArray(ref b);
			}

			if (Signer.AuthenticatedAttributes.FindAttribute((byte[])__Global.OID_SMIME_CAPABILITIES) < 0)
			{
				b = __Global.FormatSMIMECapabilities();
				__Global.AddAttribute(Signer.AuthenticatedAttributes, (byte[])__Global.OID_SMIME_CAPABILITIES, b);
				SBUtils.__Global.ReleaseArray(ref b);
			}
		}

		/// <summary>
		/// Each call signs through a new TElMessageSigner configured by UpdateSigner and freed in
		/// finally, even when signing throws. The returned code is the inner signer's.
		/// </summary>
		public override int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			int __tempsbResult;
			TElSMIMEMessageSigner self = this;
			TElMessageSigner Signer = new TElMessageSigner((Component)null);
			try
			{
				self.UpdateSigner(Signer);
				__tempsbResult = Signer.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached);
			}
			finally
			{
				object __tmpSigner = Signer;
				SBUtils.__Global.FreeAndNil(ref __tmpSigner);
				Signer = (TElMessageSigner)__tmpSigner;
			}

			return __tempsbResult;
		}

		/// <summary>
		/// The stream overload follows the same pattern, and InCount is passed through unchanged.
		/// </summary>
		public override int Sign(Stream InStream, Stream OutStream, bool Detached = false, long InCount = 0)
		{
			int __tempsbResult;
			TElSMIMEMessageSigner self = this;
			TElMessageSigner Signer = new TElMessageSigner((Component)null);
			try
			{
				self.UpdateSigner(Signer);
				__tempsbResult = Signer.Sign(InStream, OutStream, Detached, InCount);
			}
			finally
			{
				object __tmpSigner = Signer;
				SBUtils.__Global.FreeAndNil(ref __tmpSigner);
				Signer = (TElMessageSigner)__tmpSigner;
			}

			return __tempsbResult;
		}

		public TElSMIMEMessageSigner(Component AOwner) : base(AOwner)
		{
		}

		public TElSMIMEMessageSigner() : base()
		{
		}
	}

	public class __Global
	{

		/// <summary>
		/// These OID constants hold raw content bytes without a tag or length.
		/// FormatSMIMECapabilities places them inside OBJECT IDENTIFIER tags, and the verifier
		/// compares attribute names against them.
		/// </summary>
		internal static readonly TByteArrayConst OID_DES_EDE3_CBC = "\u002A\u0086Hۍ\u0003\u0007";
		internal static TByteArrayConst OID_RC2_CBC = "\u002A\u0086Hۍ\u0003\u0002";
		/// <summary>
		/// Result codes returned by the verifier for a digest mismatch and for a missing digest
		/// attribute.
		/// </summary>
		public const int SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST = 8272;
		public const int SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST = 8273;
		internal static readonly TByteArrayConst OID_CONTENT_TYPE = "\u002A\u0086H\u0086\u000D\u0001\t\u0003";
		internal static readonly TByteArrayConst OID_SIGNING_TIME = "\u002A\u0086H\u0086\u000D\u0001\t\u0005";
		internal static readonly TByteArrayConst OID_MESSAGE_DIGEST = "\u002A\u0086H\u0086\u000D\u0001\t\u0004";
		internal static readonly TByteArrayConst OID_SMIME_CAPABILITIES = "\u002A\u0086H\u0086\u000D\u0001\t\u000F";
		internal static readonly TByteArrayConst OID_DES_CBC = "\u002B\u000E\u0003\u0002\t";

		/// <summary>
		/// Null counts as length 0, so callers can pass arrays that were never set.
		/// </summary>
		internal static int ArrayLength(byte[] A)
		{
			return A != null ? A.Length : 0;
		}

		/// <summary>
		/// Appends one attribute: Count grows by one, the new slot gets Name, and Value is added to
		/// that slot's value list. No duplicate check is made here; the signer calls FindAttribute
		/// first.
		/// </summary>
		internal static void AddAttribute(TElPKCS7Attributes Attributes, byte[] Name, byte[] Value)
		{
			int I = Attributes.Count;
			Attributes.Count = I + 1;
			Attributes[I] = Name;
			Attributes.get_Values(I).Add(Value);
		}

		/// <summary>
		/// Builds a full DER OBJECT IDENTIFIER for the data content type: tag 0x06, a one-byte
		/// length, then the OID bytes. A single length byte is short-form DER only for OIDs under
		/// 128 bytes.
		/// </summary>
		internal static byte[] FormatContentType()
		{
			byte[] H = SBUtils.__Global.GetByteArrayFromByte(0x6);
			byte[] L = SBUtils.__Global.GetByteArrayFromByte((byte)(SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_PKCS7_DATA)));
			byte[] Result = SBUtils.__Global.SBConcatArrays(H, L, (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA);
			SBUtils.__Global.ReleaseArray(ref H);
			SBUtils.__Global.ReleaseArray(ref L);
			return Result;
		}

		/// <summary>
		/// Builds the DER value of the S/MIME capabilities attribute. It is an outer SEQUENCE
		/// holding one SEQUENCE per algorithm, each with an OBJECT IDENTIFIER and, for the two RC2
		/// entries, an INTEGER parameter. Entries are encoded in the order they are added here.
		/// </summary>
		internal static byte[] FormatSMIMECapabilities()
		{
			TElASN1ConstrainedTag Cap = TElASN1ConstrainedTag.CreateInstance();
			TElASN1SimpleTag EP;
			try
			{
				TElASN1ConstrainedTag Algo;
				Cap.TagId = 0x30;

				/* CAP may contain several algorithms and several parameters for each algorithm. */
				/* We'll add all the algorithms we can. */
				/* Additional attributes will be added for anything that needs an extra parameter. */
				/* Add candidate encryption algo  */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])OID_DES_EDE3_CBC;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])OID_RC2_CBC;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x2;
				// The INTEGER content bytes are 0x00 0x80; the leading zero keeps the high bit
				// from making the DER value negative.
				EP.Content = SBUtils.__Global.BytesOfString("\u0000\u0080");

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES128_CBC;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES192_CBC;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES256_CBC;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])OID_RC2_CBC;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x2;
				// The single-byte INTEGER content 0x40 needs no leading zero because its high bit
				// is clear.
				EP.Content = SBUtils.__Global.GetByteArrayFromByte(0x40);

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])OID_DES_CBC;

				/* Add candidate signature algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_SHA1_RSA;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES128_GCM;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES192_GCM;

				/* Add candidate encryption algo */
				Algo = (Cap.GetField(Cap.AddField(true)) as TElASN1ConstrainedTag);
				Algo.TagId = 0x30;
				EP = (Algo.GetField(Algo.AddField(false)) as TElASN1SimpleTag);
				EP.TagId = 0x6;
				EP.Content = (byte[])SBConstants.__Global.SB_OID_AES256_GCM;
				int tmp2 = 0;
				byte[] Result = SBUtils.__Global.EmptyArray();
				// The first SaveToBuffer call, with an empty buffer and size 0, is used to get the
				// needed size in tmp2. The buffer is then sized, written, and trimmed to the
				// length the second call reports.
				Cap.SaveToBuffer(ref Result, ref tmp2);
				SBUtils.__Global.SetLength(ref Result, tmp2);
				Cap.SaveToBuffer(ref Result, ref tmp2);
				SBUtils.__Global.SetLength(ref Result, tmp2);
				return Result;
			}
			finally
			{
				// Cap is freed even if building the structure throws; Result is already a separate
				// array by the time this runs.
				object __tmpCap = Cap;
				SBUtils.__Global.FreeAndNil(ref __tmpCap);
				Cap = (TElASN1ConstrainedTag)__tmpCap;
			}
		}
	}

	/// <summary>
	/// Derives from __Global and adds no members of its own.
	/// </summary>
	public class Unit : __Global
	{
	}

}
