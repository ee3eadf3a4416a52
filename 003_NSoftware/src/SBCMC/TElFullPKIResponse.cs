/*
 * Builds and reads a signed, optionally encrypted CMC PKI response. Parts are added to an inner
 * TElPKIResponse as control attributes, CMS content or other messages, and each gets a body part
 * id one above its list index. SaveToBuffer serializes that response, signs it with every signing
 * certificate, optionally encrypts it and optionally Base64-armors it. LoadFromBuffer goes the
 * other way: it tries decryption, opens the signed message, collects the signers' certificates and
 * CRLs, then parses the content and rebuilds the control attribute wrappers. FControlAttributes is
 * kept index-parallel to the response's ControlSequence, and the remove methods rely on that.
 */
#define SB_USE_CLASS_IMPLEMENTATION
#define SB_USE_CLASS_TELFULLPKIRESPONSE_IMPL
#define SB_USE_CLASS_TELPKIRESPONSE_IMPL
#define SB_USE_CLASS_TELTAGGEDATTRIBUTE_IMPL
#define SB_USE_CLASS_TELTAGGEDCONTENTINFO_IMPL
#define SB_USE_CLASS_TELOTHERMSG_IMPL

using System;
using System.IO;
using System.Collections;

using SBPKCS10;


namespace SBCMC
{
	using SBBaseClasses;
	using SBUtils;
	using SBASN1Tree;
	using SBX509;
	using SBPKCS7;
	using SBCMS;
	using SBConstants;
	using SBInternalConstants;
	using SBStreams;
	using SBStrUtils;

	/// <summary>
	/// Owns the inner response, the issued-certificate and CRL storages, and the control attribute
	/// wrappers. The signing and encryption storages are only referenced, and Destroy never frees
	/// them.
	/// </summary>
	public class TElFullPKIResponse : TSBDisposableBase
	{
		/// <summary>
		/// Holds the three part lists (control, CMS, other message) that are actually serialized
		/// and parsed.
		/// </summary>
		private TElPKIResponse FPKIResponse;
		
		private SBCustomCertStorage.TElCustomCertStorage FSigningCertificates;
		
		private SBCustomCertStorage.TElCustomCertStorage FEncryptionCertificates;
		
		private SBCustomCertStorage.TElCustomCertStorage FIssuedCertificates;
		
		private SBCRLStorage.TElMemoryCRLStorage FIssuerCRLs;
		
		private TSBFullPKISignatureEvent FOnSignature;
		
		private TSBFullPKIFormat FStoreFormat;
		
		/// <summary>
		/// Decoded wrappers for ControlSequence, in the same order and count. An entry may be null
		/// when the factory returned no instance during loading.
		/// </summary>
		private SBLists.ArrayList FControlAttributes;
		
		private int GetControlAttributeCount()
		{
			int result = default(int);
			result = FControlAttributes.Count;
			return result;
		}
		
		private int GetCMSCount()
		{
			int result = default(int);
			result = FPKIResponse.CMSSequence.Count;
			return result;
		}
		
		private int GetOtherMessageCount()
		{
			int result = default(int);
			result = FPKIResponse.OtherMsgSequence.Count;
			return result;
		}
		
		private TElControlAttribute GetControlAttribute(int Index)
		{
			TElControlAttribute result = default(TElControlAttribute);
			// Casting to uint folds the negative case into the same test: -1 becomes 4294967295,
			// which is never below Count.
			if ((((uint)Index) >= ((uint)FControlAttributes.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			result = FControlAttributes[Index] as SBCMC.TElControlAttribute;
			return result;
		}
		
		private TElContentInfo GetCMS(int Index)
		{
			TElContentInfo result = default(TElContentInfo);
			if ((((uint)Index) >= ((uint)FPKIResponse.CMSSequence.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			// Returns the ContentInfo inside the tagged wrapper, not the wrapper that carries the
			// body part id.
			result = (FPKIResponse.CMSSequence[Index] as TElTaggedContentInfo).ContentInfo;
			return result;
		}
		
		private TElOtherMsg GetOtherMessage(int Index)
		{
			TElOtherMsg result = default(TElOtherMsg);
			if ((((uint)Index) >= ((uint)FPKIResponse.OtherMsgSequence.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			result = FPKIResponse.OtherMsgSequence[Index] as SBCMC.TElOtherMsg;
			return result;
		}
		
		/// <summary>
		/// Only the issued-certificate and CRL storages are created here. SigningCertificates must
		/// be assigned before saving, and EncryptionCertificates only when encryption or decryption
		/// is wanted.
		/// </summary>
		public TElFullPKIResponse() : base()
		{
			FPKIResponse = new TElPKIResponse();
			FIssuedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			FStoreFormat = TSBFullPKIFormat.fpfBinary;
			FControlAttributes = new SBLists.ArrayList();
			FIssuerCRLs = new SBCRLStorage.TElMemoryCRLStorage();
		}
		
		public override void Destroy()
		{
			TElControlAttribute attr = default(TElControlAttribute);
			int i = 0;
			attr = default(TElControlAttribute);
			// Wrappers are freed one by one before the list that holds them.
			for (i = 0; i <= (FControlAttributes.Count - 1); i++)
			{
				attr = FControlAttributes[i] as SBCMC.TElControlAttribute;
				{
					object __temp_object86 = attr;
					SBUtils.__Global.FreeAndNil(ref __temp_object86);
					attr = (TElControlAttribute)__temp_object86;
				}
			}

			{
				object __temp_object87 = FControlAttributes;
				SBUtils.__Global.FreeAndNil(ref __temp_object87);
				FControlAttributes = (SBLists.ArrayList)__temp_object87;
			}
			
			{
				object __temp_object88 = FPKIResponse;
				SBUtils.__Global.FreeAndNil(ref __temp_object88);
				FPKIResponse = (TElPKIResponse)__temp_object88;
			}
			
			{
				object __temp_object89 = FIssuedCertificates;
				SBUtils.__Global.FreeAndNil(ref __temp_object89);
				FIssuedCertificates = (SBCustomCertStorage.TElCustomCertStorage)__temp_object89;
			}
			
			{
				object __temp_object89a = FIssuerCRLs;
				SBUtils.__Global.FreeAndNil(ref __temp_object89a);
				FIssuerCRLs = (SBCRLStorage.TElMemoryCRLStorage)__temp_object89a;
			}
			
			base.Destroy();
		}
		
		/// <summary>
		/// Returns false with Size set to the needed length when the final output is larger than
		/// Size, so the caller can retry with more room. Signing and encryption run on every call,
		/// so a retry repeats the whole pipeline.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result = default(bool);
			SBCMS.TElSignedCMSMessage signedCMS = default(SBCMS.TElSignedCMSMessage);
			SBMessages.TElMessageEncryptor encryptor = default(SBMessages.TElMessageEncryptor);
			SBCustomCertStorage.TElMemoryCertStorage memorys = default(SBCustomCertStorage.TElMemoryCertStorage);
			MemoryStream ms = default(MemoryStream), es = default(MemoryStream);
			byte[] buff = null;
			string armored;
			int i = 0;
			int l = 0;

			SBUtils.__Global.SetLength(ref buff, 0);
			result = false;
			l = 0;
			// Size query: with an empty buffer and l = 0, the first call reports the needed length
			// in l, and the second call fills the resized buffer.
			FPKIResponse.SaveToBuffer(ref buff, 0, ref l);
			SBUtils.__Global.SetLength(ref buff, l);
			FPKIResponse.SaveToBuffer(ref buff, 0, ref l);
			if (((buff != null) ? (((System.Array)buff).Length) : (0)) != l)
				SBUtils.__Global.SetLength(ref buff, l);
			try
			{
				signedCMS = new SBCMS.TElSignedCMSMessage();
				try
				{
					memorys = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
					try
					{
						// Certificates are gathered into a temporary storage, so a missing
						// SigningCertificates and an empty one both end in the same error.
						if (FSigningCertificates != null)
							FSigningCertificates.ExportTo(memorys);
						if (memorys.Count == 0)
							throw new SBPKCS10.EElCertificateRequestError("No signing certificates specified");
						signedCMS.CreateNew(buff, 0, ((buff != null) ? (((System.Array)buff).Length) : (0)));
						signedCMS.ContentType = (byte[])SBConstants.__Global.SB_CMC_OID_PKI_RESPONSE;
						signedCMS.UseUndefSize = false;
						// Adds one signature per signing certificate, in storage order.
						// AddSignature returns the index used to reach the new signer.
						for (i = 0; i <= (memorys.Count - 1); i++)
						{
							l = signedCMS.AddSignature();
							signedCMS[l].Sign(memorys.CertificateList[i] as SBX509.TElX509Certificate, FIssuedCertificates);
						}

						ms = new MemoryStream();
						try
						{
							signedCMS.Save(ms);
							ms.Position = 0;
							// Encryption is skipped when no encryption storage is set or it is
							// empty, which leaves the plain signed message.
							if ((FEncryptionCertificates != null) && (FEncryptionCertificates.Count > 0))
							{
								encryptor = new SBMessages.TElMessageEncryptor();
								try
								{
									es = new MemoryStream();
									try
									{
										encryptor.CertStorage = FEncryptionCertificates;
										i = encryptor.Encrypt(ms, es, 0);
										// Any nonzero encryptor code aborts the save, and the code
										// is put in the exception message.
										if (i != 0)
											throw new SBPKCS10.EElCertificateRequestError(string.Format("Encryption error {0}", i));
										es.Position = 0;
										SBStreams.__Global.CopyStream(es, ms, 0, es.Length, true);
										ms.Position = 0;
									}
									finally
									{
										object __temp_object90 = es;
										SBUtils.__Global.FreeAndNil(ref __temp_object90);
										es = (MemoryStream)__temp_object90;
									}
									
								}
								finally
								{
									object __temp_object91 = encryptor;
									SBUtils.__Global.FreeAndNil(ref __temp_object91);
									encryptor = (SBMessages.TElMessageEncryptor)__temp_object91;
								}
								
							}

							SBUtils.__Global.SetLength(ref buff, (int)ms.Length);
							ms.Read(buff, 0, ((buff != null) ? (((System.Array)buff).Length) : (0)));
						}
						finally
						{
							object __temp_object92 = ms;
							SBUtils.__Global.FreeAndNil(ref __temp_object92);
							ms = (MemoryStream)__temp_object92;
						}
						
					}
					finally
					{
						object __temp_object93 = memorys;
						SBUtils.__Global.FreeAndNil(ref __temp_object93);
						memorys = (SBCustomCertStorage.TElMemoryCertStorage)__temp_object93;
					}
					
				}
				finally
				{
					object __temp_object94 = signedCMS;
					SBUtils.__Global.FreeAndNil(ref __temp_object94);
					signedCMS = (SBCMS.TElSignedCMSMessage)__temp_object94;
				}
				
				// Armoring happens after signing and encryption, so the Base64 text covers the
				// final binary. It is framed by header and footer lines ending in CRLF and stored
				// as UTF-8 bytes.
				if (FStoreFormat == TSBFullPKIFormat.fpfBase64)
				{
					armored = "-----BEGIN CERTIFICATE RESPONSE-----\r\n" + SBEncoding.__Global.Base64EncodeArray(buff, true) + "\r\n" + "-----END CERTIFICATE RESPONSE-----" + "\r\n";
					SBUtils.__Global.ReleaseArray(ref buff);
					buff = SBStrUtils.__Global.StrToUTF8(armored);
				}

				if (((buff != null) ? (((System.Array)buff).Length) : (0)) > Size)
				{
					Size = ((buff != null) ? (((System.Array)buff).Length) : (0));
					result = false;
				}
				else
				{
    				// Output is written starting at StartIndex. Only Size is checked, so the
    				// caller's Size must describe the room available from StartIndex.
    				SBUtils.__Global.SBMove(buff, 0, Buffer, StartIndex, ((buff != null) ? (((System.Array)buff).Length) : (0)));
					Size = ((buff != null) ? (((System.Array)buff).Length) : (0));
					result = true;
				}
				
				return result;
			}
			finally
			{
				// The working buffer is released on every path, including exceptions thrown while
				// signing or encrypting.
				SBUtils.__Global.ReleaseArray(ref buff);
			}
		}
		
		/// <summary>
		/// Accepts either an encrypted envelope around the signed message or the signed message
		/// alone.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int i = 0;
			SBCMS.TElSignedCMSMessage signedCMS = default(SBCMS.TElSignedCMSMessage);
			SBMessages.TElMessageDecryptor decryptor = default(SBMessages.TElMessageDecryptor);
			MemoryStream ms = default(MemoryStream);
			int l = 0;
			bool res = false;
			byte[] buf = SBUtils.__Global.EmptyArray();
			decryptor = new SBMessages.TElMessageDecryptor();
			try
			{
    			decryptor.CertStorage = FEncryptionCertificates;
				res = false;
				SBUtils.__Global.SetLength(ref buf, 0);
				i = 0;
				// Uses the same size query as saving: a null output buffer yields the plaintext
				// length in i.
				decryptor.Decrypt(Buffer, StartIndex, Size, null, 0, ref i);
				SBUtils.__Global.SetLength(ref buf, i);
				l = decryptor.Decrypt(Buffer, StartIndex, Size, buf, 0, ref i);
				// Codes 0 and 8193 are tolerated and any other code throws. Only 0 marks the input
				// as decrypted.
				if ((l != 0) && (l != 8193))
					throw new EElCertificateRequestError(String.Format("Decryption error {0}", l));
				SBUtils.__Global.SetLength(ref buf, i);
				res = (l == 0);
			}
			finally
			{
				object __temp_object79 = decryptor;
				SBUtils.__Global.FreeAndNil(ref __temp_object79);
				decryptor = (SBMessages.TElMessageDecryptor)__temp_object79;
			}

			// When decryption did not return 0, the input bytes are used unchanged as the signed
			// message.
			if (!(res))
			{
				SBUtils.__Global.SetLength(ref buf, Size);
				SBUtils.__Global.SBMove(Buffer, StartIndex, buf, 0, Size);
			}

			ms = new MemoryStream();
			try
			{
				ms.Write(buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)));
				ms.Position = 0;
				signedCMS = new SBCMS.TElSignedCMSMessage();
				try
				{
					signedCMS.CertStorage = FSigningCertificates;
					signedCMS.Open(ms, null, 0, 0);
					// Issued certificates from earlier loads are cleared, then refilled with each
					// signer's certificate values.
					FIssuedCertificates.Clear();
					bool FreshCert = true;
					for (i = 0; i <= (signedCMS.SignatureCount - 1); i++)
					{
						signedCMS[i].CertificateValues.ExportTo(FIssuedCertificates);
						// The handler can set the flag to false to stop after the current signer.
						// The certificates of later signers are then not collected.
						if (FOnSignature != null)
						{
							FOnSignature(this, signedCMS[i], ref FreshCert);
							if (!(FreshCert))
								break;
						}
					}

					// CRLs from a previous load are discarded before collecting the new ones.
					FIssuerCRLs.Clear();
					signedCMS.CRLs.ExportTo(FIssuerCRLs);
					// The encapsulated content replaces buf and is what FPKIResponse parses below.
					SBUtils.__Global.SetLength(ref buf, (int)signedCMS.Content.Size);
					signedCMS.Content.Read(ref buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)), 0);
				}
				finally
				{
					object __temp_object84 = signedCMS;
					SBUtils.__Global.FreeAndNil(ref __temp_object84);
					signedCMS = (SBCMS.TElSignedCMSMessage)__temp_object84;
				}
				
			}
			finally
			{
				object __temp_object85 = ms;
				SBUtils.__Global.FreeAndNil(ref __temp_object85);
				ms = (MemoryStream)__temp_object85;
			}
			
			TElTaggedAttribute armor = default(TElTaggedAttribute);
			TElControlAttribute cntrlAttr = default(TElControlAttribute);
			FPKIResponse.LoadFromBuffer(buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)));
			// Old wrappers are removed from the end and freed before new ones are built from the
			// freshly parsed ControlSequence.
			while (FControlAttributes.Count > 0)
			{
				cntrlAttr = FControlAttributes[FControlAttributes.Count - 1] as SBCMC.TElControlAttribute;
				FControlAttributes.RemoveAt(FControlAttributes.Count - 1);
				object __temp_object86a = cntrlAttr;
				SBUtils.__Global.FreeAndNil(ref __temp_object86a);
				cntrlAttr = (TElControlAttribute)__temp_object86a;
			}
			for (i = 0; i <= (FPKIResponse.ControlSequence.Count - 1); i++)
			{
				armor = FPKIResponse.ControlSequence[i] as SBCMC.TElTaggedAttribute;
				cntrlAttr = (SBCMC.TElControlAttribute.MetaClass.Instance.CreateInstance(armor));
				// A null from the factory is still added, so FControlAttributes stays
				// index-aligned with ControlSequence.
				if (cntrlAttr != null)
					cntrlAttr.LoadFromTagged(armor);
				FControlAttributes.Add(cntrlAttr);
			}

			SBUtils.__Global.ReleaseArray(ref buf);
		}
		
		/// <summary>
		/// Reads Strm.Length bytes from the current position with a single Read call.
		/// </summary>
		public void LoadFromStream(Stream Strm)
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, (int)Strm.Length);
			Strm.Read(buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)));
			LoadFromBuffer(buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)));
			SBUtils.__Global.ReleaseArray(ref buf);
		}
		
		/// <summary>
		/// Relies on the size query of SaveToBuffer. The first call, with l = 0, fails and reports
		/// the length, so signing and any encryption run twice.
		/// </summary>
		public void SaveToStream(Stream Strm)
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, 0);
			int l = 0;
			SaveToBuffer(ref buf, 0, ref l);
			SBUtils.__Global.SetLength(ref buf, l);
			SaveToBuffer(ref buf, 0, ref l);
			SBUtils.__Global.SetLength(ref buf, l);
			Strm.Write(buf, 0, ((buf != null) ? (((System.Array)buf).Length) : (0)));
			SBUtils.__Global.ReleaseArray(ref buf);
		}
		
		/// <summary>
		/// FileMode.Create truncates an existing file of that name.
		/// </summary>
		public void SaveToFile(string FileName)
		{
			FileStream m = default(FileStream);
			m = new FileStream(FileName, FileMode.Create);
			try
			{
				SaveToStream(m);
			}
			finally
			{
				object __temp_object96 = m;
				SBUtils.__Global.FreeAndNil(ref __temp_object96);
				m = (FileStream)__temp_object96;
			}
			
		}
		
		public void LoadFromFile(string FileName)
		{
			FileStream m = default(FileStream);
			m = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				LoadFromStream(m);
			}
			finally
			{
				object __temp_object97 = m;
				SBUtils.__Global.FreeAndNil(ref __temp_object97);
				m = (FileStream)__temp_object97;
			}
			
		}
		
		/// <summary>
		/// Serializes Attr into a new tagged attribute appended to ControlSequence, then builds a
		/// separate wrapper by decoding that tagged attribute. Attr itself is not stored, so this
		/// class never frees it.
		/// </summary>
		public int AddControlAttribute(TElControlAttribute Attr)
		{
			int result = default(int);
			TElTaggedAttribute armor = default(TElTaggedAttribute);
			TElControlAttribute cntrlAttr = default(TElControlAttribute);
			byte[] buf = null;
			int i = 0, j = 0;

			SBUtils.__Global.SetLength(ref buf, 0);
			i = 0;
			Attr.SaveToBuffer(ref buf, 0, ref i);
			SBUtils.__Global.SetLength(ref buf, i);
			Attr.SaveToBuffer(ref buf, 0, ref i);
			SBUtils.__Global.SetLength(ref buf, i);
			armor = new SBCMC.TElTaggedAttribute();
			j = FPKIResponse.ControlSequence.Add(armor);
			// The body part id is the list index plus one: the first attribute gets index 0 and id
			// 1. Ids are set once and are not renumbered when earlier parts are removed.
			armor.BodyPartId = (uint)(j + 1);
			armor.AttrType = Attr.OID;
			armor.AttrValues.Add(new TElAttributeValue(buf));
			cntrlAttr = (SBCMC.TElControlAttribute.MetaClass.Instance.CreateInstance(armor));
			cntrlAttr.LoadFromTagged(armor);
			FControlAttributes.Add(cntrlAttr);
			// Returns the list index, not the body part id.
			result = j;
			return result;
		}
		
		public void RemoveControlAttribute(int Index)
		{
			TElTaggedAttribute armor = default(TElTaggedAttribute);
			TElControlAttribute cntrlAttr = default(TElControlAttribute);
			// Index is checked against ControlSequence and then also used for FControlAttributes,
			// which relies on the two lists staying parallel.
			if ((((uint)Index) >= ((uint)FPKIResponse.ControlSequence.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			armor = FPKIResponse.ControlSequence[Index] as SBCMC.TElTaggedAttribute;
			FPKIResponse.ControlSequence.RemoveAt(Index);
			{
				object __temp_object98 = armor;
				SBUtils.__Global.FreeAndNil(ref __temp_object98);
				armor = (TElTaggedAttribute)__temp_object98;
			}
			
			cntrlAttr = FControlAttributes[Index] as SBCMC.TElControlAttribute;
			FControlAttributes.RemoveAt(Index);
			{
				object __temp_object99 = cntrlAttr;
				SBUtils.__Global.FreeAndNil(ref __temp_object99);
				cntrlAttr = (TElControlAttribute)__temp_object99;
			}
			
		}
		
		/// <summary>
		/// Stores the bytes and the content type as given in a new tagged content info. The
		/// returned index is one below its body part id.
		/// </summary>
		public int AddCMS(byte[] CMS, byte[] ContentType)
		{
			int result = default(int);
			TElTaggedContentInfo taggedContentInfo = default(TElTaggedContentInfo);
			int i = 0;
			taggedContentInfo = new SBCMC.TElTaggedContentInfo();
			i = FPKIResponse.CMSSequence.Add(taggedContentInfo);
			taggedContentInfo.BodyPartId = (uint)(i + 1);
			taggedContentInfo.ContentInfo.ContentType = ContentType;
			taggedContentInfo.ContentInfo.Content = CMS;
			result = i;
			return result;
		}
		
		public void RemoveCMS(int Index)
		{
			TElTaggedContentInfo armor = default(TElTaggedContentInfo);
			if ((((uint)Index) >= ((uint)FPKIResponse.CMSSequence.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			armor = FPKIResponse.CMSSequence[Index] as SBCMC.TElTaggedContentInfo;
			FPKIResponse.CMSSequence.RemoveAt(Index);
			{
				object __temp_object100 = armor;
				SBUtils.__Global.FreeAndNil(ref __temp_object100);
				armor = (TElTaggedContentInfo)__temp_object100;
			}
			
		}
		
		/// <summary>
		/// Same scheme as AddCMS. ContentType becomes MsgType, and the returned index is one below
		/// the body part id.
		/// </summary>
		public int AddOtherMsg(byte[] Msg, byte[] ContentType)
		{
			int result = default(int);
			TElOtherMsg otherMsg = default(TElOtherMsg);
			int i = 0;
			otherMsg = new SBCMC.TElOtherMsg();
			i = FPKIResponse.OtherMsgSequence.Add(otherMsg);
			otherMsg.BodyPartId = (uint)(i + 1);
			otherMsg.MsgType = ContentType;
			otherMsg.MsgValue = Msg;
			result = i;
			return result;
		}
		
		public void RemoveOtherMsg(int Index)
		{
			TElOtherMsg armor = default(TElOtherMsg);
			if ((((uint)Index) >= ((uint)FPKIResponse.OtherMsgSequence.Count)))
			{
				throw new ArgumentOutOfRangeException("Index out of range");
			}

			armor = FPKIResponse.OtherMsgSequence[Index] as SBCMC.TElOtherMsg;
			FPKIResponse.OtherMsgSequence.RemoveAt(Index);
			{
				object __temp_object101 = armor;
				SBUtils.__Global.FreeAndNil(ref __temp_object101);
				armor = (TElOtherMsg)__temp_object101;
			}
			
		}
		
		/// <summary>
		/// Finds a part by content rather than by reference and returns its body part id. It
		/// returns -1 when nothing matches or when Part is of an unsupported type. Matching uses
		/// byte equality, so among duplicates the first entry wins.
		/// </summary>
		public int GetBodyPartID(object Part)
		{
			int result = default(int);
			TElControlAttribute ctrl = default(TElControlAttribute), tmpCtrl = default(TElControlAttribute);
			byte[] a = SBUtils.__Global.EmptyArray();
			byte[] b = SBUtils.__Global.EmptyArray();
			TElFullPKIRequest req = default(TElFullPKIRequest);
			TElTaggedContentInfo ci = default(TElTaggedContentInfo);
			TElOtherMsg om = default(TElOtherMsg);
			int i = 0, j = 0;

			result = -1;
			if (Part is TElControlAttribute)
			{
				ctrl = Part as SBCMC.TElControlAttribute;
				SBUtils.__Global.SetLength(ref a, 0);
				j = 0;
				ctrl.SaveToBuffer(ref a, 0, ref j);
				SBUtils.__Global.SetLength(ref a, j);
				ctrl.SaveToBuffer(ref a, 0, ref j);
				SBUtils.__Global.SetLength(ref a, j);
				for (i = 0; i <= (FPKIResponse.ControlSequence.Count - 1); i++)
				{
					// Each stored tagged attribute is decoded and re-encoded so that both sides
					// are compared in the same encoding.
					tmpCtrl = (SBCMC.TElControlAttribute.MetaClass.Instance.CreateInstance(FPKIResponse.ControlSequence[i] as SBCMC.TElTaggedAttribute));
					if (tmpCtrl != null)
					{
						try
						{
							tmpCtrl.LoadFromTagged(FPKIResponse.ControlSequence[i] as SBCMC.TElTaggedAttribute);
							SBUtils.__Global.SetLength(ref b, 0);
							j = 0;
							tmpCtrl.SaveToBuffer(ref b, 0, ref j);
							SBUtils.__Global.SetLength(ref b, j);
							tmpCtrl.SaveToBuffer(ref b, 0, ref j);
							SBUtils.__Global.SetLength(ref b, j);
							if (SBUtils.__Global.CompareMem(a, b))
							{
								result = (int)(FPKIResponse.ControlSequence[i] as SBCMC.TElTaggedAttribute).BodyPartId;
								return result;
							}
						}
						finally
						{
							object __temp_object102 = tmpCtrl;
							SBUtils.__Global.FreeAndNil(ref __temp_object102);
							tmpCtrl = (TElControlAttribute)__temp_object102;
						}
						
					}
				}

			}
			else
			{
				// A request matches the CMS entry whose raw Content equals the request's saved
				// bytes.
				if (Part is TElFullPKIRequest)
				{
					req = Part as SBCMC.TElFullPKIRequest;
					SBUtils.__Global.SetLength(ref a, 0);
					j = 0;
					req.SaveToBuffer(ref a, 0, ref j);
					SBUtils.__Global.SetLength(ref a, j);
					req.SaveToBuffer(ref a, 0, ref j);
					SBUtils.__Global.SetLength(ref a, j);
					for (i = 0; i <= (FPKIResponse.CMSSequence.Count - 1); i++)
					{
						ci = FPKIResponse.CMSSequence[i] as SBCMC.TElTaggedContentInfo;
						if (ci != null)
						{
							b = ci.ContentInfo.Content;
							if (SBUtils.__Global.CompareMem(a, b))
							{
								result = (int)(FPKIResponse.CMSSequence[i] as SBCMC.TElTaggedContentInfo).BodyPartId;
                                return result;                                
							}
						}
					}
				}
				else
				{
					// Other messages are matched on MsgValue only; MsgType is not compared.
					if (Part is TElOtherMsg)
					{
						om = Part as SBCMC.TElOtherMsg;
						a = om.MsgValue;
						for (i = 0; i <= (FPKIResponse.OtherMsgSequence.Count - 1); i++)
						{
							om = FPKIResponse.OtherMsgSequence[i] as SBCMC.TElOtherMsg;
							if (om != null)
							{
								b = om.MsgValue;
								if (SBUtils.__Global.CompareMem(a, b))
        						{
									result = (int)(FPKIResponse.OtherMsgSequence[i] as SBCMC.TElOtherMsg).BodyPartId;
                                    return result;
								}
							}
						}
					}
				}
			}

			SBUtils.__Global.ReleaseArray(ref a);
			SBUtils.__Global.ReleaseArray(ref b);
			return result;
		}
		
		/// <summary>
		/// Read-only default indexer named ControlAttributes, with the bounds rule shown in
		/// GetControlAttribute.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ControlAttributes")]
		public TElControlAttribute this[int Index] { get {
			return GetControlAttribute(Index); } }
		
		/// <summary>
		/// Accessor methods stand in for indexed properties for the CMS and other message entries.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElContentInfo get_CMSs(int Index){ return GetCMS(Index); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public TElOtherMsg get_OtherMessages(int Index){ return GetOtherMessage(Index); }
		
		public int ControlAttributeCount { get {
			return GetControlAttributeCount(); } }
		
		public int CMSCount { get {
			return GetCMSCount(); } }
		
		public int OtherMessageCount { get {
			return GetOtherMessageCount(); } }
		
		/// <summary>
		/// Read only by SaveToBuffer; loading does not consult it.
		/// </summary>
		public TSBFullPKIFormat StoreFormat { get {
			return FStoreFormat; } set {
			FStoreFormat = value; } }
		
		/// <summary>
		/// Required for saving. When loading, it is handed to the signed message as its certificate
		/// storage.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage SigningCertificates { get {
			return FSigningCertificates; } set {
			FSigningCertificates = value; } }
		
		/// <summary>
		/// Used as the encryptor's certificate storage when saving and as the decryptor's when
		/// loading.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage EncryptionCertificates { get {
			return FEncryptionCertificates; } set {
			FEncryptionCertificates = value; } }
		
		/// <summary>
		/// Filled by LoadFromBuffer from the signers' certificate values. When saving, it is passed
		/// to each Sign call.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage IssuedCertificates { get {
			return FIssuedCertificates; } }
		
		/// <summary>
		/// Replaced on each load with the CRLs of the signed message.
		/// </summary>
		public SBCRLStorage.TElMemoryCRLStorage IssuerCRLs { get {
			return FIssuerCRLs; } }
		
		/// <summary>
		/// Raised once per signer during loading, in signer order.
		/// </summary>
		public event TSBFullPKISignatureEvent OnSignature
		{
			add
			{
				FOnSignature = (TSBFullPKISignatureEvent)TSBFullPKISignatureEvent.Combine(FOnSignature, value);
			}

			remove
			{
				FOnSignature = (TSBFullPKISignatureEvent)TSBFullPKISignatureEvent.Remove(FOnSignature, value);
			}

		}
		
	}

}

