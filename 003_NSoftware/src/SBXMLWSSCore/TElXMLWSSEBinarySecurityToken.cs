/*
 * Wraps a BinarySecurityToken XML element that carries one or more certificates as Base64 text.
 * Data, ValueType and EncodingType are read and written straight on the bound element, so every
 * accessor throws while no element is loaded. TokenType is computed from ValueType and
 * EncodingType, and it chooses the decoding path: a single certificate, a PKCS#7 SignedData
 * message, or a PKIPath sequence. The Set methods encode certificates into Data and then write the
 * matching ValueType and EncodingType, so TokenType reflects the new content afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBConstants;
using SBUtils;
using SBXMLUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7;
using SBSettings;
using SBX509;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEC;
using SBXMLSec;

namespace SBXMLWSSCore
{
	#nullable disable
	/// <summary>
	/// The token keeps no copies of its attribute values, and TokenType has no setter. Changing the
	/// format therefore means writing ValueType, which the Set methods do.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public class TElXMLWSSEBinarySecurityToken : TElXMLWSSEBaseToken
	{
      	/// <summary>
      	/// Decodes Data into the caller's Cert. It requires TokenType X509v3, which also covers the
      	/// X509v1 value type. When decoding yields no bytes, Cert is left as it was. The decoded
      	/// buffer is released even if LoadFromBuffer throws.
      	/// </summary>
      	protected internal void ExtractCertificate(TElX509Certificate Cert)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			if (Self.TokenType != TSBXMLWSSETokenType.X509v3)
			{
				throw new EElXMLWSSError(729352, "Invalid value type");
			}
			byte[] B = SBXMLUtils.__Global.ConvertFromBase64String(Self.Data);
			byte[] tempArray_B = B;
			int tempLength_B = tempArray_B == null ? 0 : ((Array)tempArray_B).Length;
			if (tempLength_B > 0)
			{
				try
				{
					Cert.LoadFromBuffer(B, 0, tempLength_B);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref B);
				}
			}
		}
		
		
		/// <summary>
		/// Decodes Data as a PKCS#7 message and exports only its certificate set into CertStorage.
		/// It raises no error when Data is empty, when LoadFromBuffer returns non-zero, or when the
		/// content is not SignedData; CertStorage is simply left unchanged.
		/// </summary>
		protected internal void ExtractCertificatesFromPKCS7(TElCustomCertStorage CertStorage)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			if (Self.TokenType != TSBXMLWSSETokenType.PKCS7)
			{
				throw new EElXMLWSSError(729352, "Invalid value type");
			}
			byte[] B = SBXMLUtils.__Global.ConvertFromBase64String(Self.Data);
			byte[] tempArray_B = B;
			int tempLength_B = tempArray_B == null ? 0 : ((Array)tempArray_B).Length;
			if (tempLength_B == 0)
			{
				return;
			}
			TElPKCS7Message M = new TElPKCS7Message();
			try
			{
				if (M.LoadFromBuffer(B) == 0 && M.ContentType == TSBPKCS7ContentType.ctSignedData)
				{
					M.SignedData.Certificates.ExportTo(CertStorage);
				}
			}
			finally
			{
				object o = M;
				SBUtils.__Global.FreeAndNil(ref o);
				M = (TElPKCS7Message)o;
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}
		
		
		/// <summary>
		/// Decodes Data as a PKIPath, a DER sequence of certificates, and adds each one to
		/// CertStorage in order.
		/// </summary>
		protected internal void ExtractCertificatesFromPKIPath(TElCustomCertStorage CertStorage)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			if (Self.TokenType != TSBXMLWSSETokenType.X509PKIPathv1)
			{
				throw new EElXMLWSSError(729352, "Invalid value type");
			}
			byte[] Buf = SBXMLUtils.__Global.ConvertFromBase64String(Self.Data);
			byte[] tempArray_Buf = Buf;
			int tempLength_Buf = tempArray_Buf == null ? 0 : ((Array)tempArray_Buf).Length;
			if (tempLength_Buf == 0)
			{
				return;
			}
			TElX509Certificate Cert = new TElX509Certificate((TSBComponentBase)null);
			TElASN1ConstrainedTag PKIPath = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// LoadFromBufferSingle returns -1 on failure. The input must then hold exactly one
				// top-level tag, and it must be a constructed sequence (tag 48); otherwise nothing
				// is added.
				int ptr = PKIPath.LoadFromBufferSingle(Buf);
				if (ptr != -1 && PKIPath.Count == 1 && PKIPath.GetField(0).CheckType(48, true))
				{
					TElASN1ConstrainedTag Seq = ((TElASN1ConstrainedTag)(PKIPath.GetField(0)));
					int LastIndex = Seq.Count - 1;
					for (int i = 0; i <= LastIndex; ++i)
					{
						// Each element is handled on its own. When one fails,
						// DefaultExceptionHandler decides whether to rethrow; if it does not, the
						// loop moves on to the next element.
						try
						{
							int Size = 0;
							// Buf is emptied, and the first SaveToBuffer call with Size 0 reports
							// the needed length in Size. Buf is then resized and the call repeated
							// to fill it. This reuse is possible because PKIPath has already
							// parsed the original bytes.
							SBUtils.__Global.SetLength(ref Buf, Size);
							Seq.GetField(i).SaveToBuffer(ref Buf, ref Size);
							SBUtils.__Global.SetLength(ref Buf, Size);
							Seq.GetField(i).SaveToBuffer(ref Buf, ref Size);
							// One Cert instance is reloaded for every element and handed to
							// CertStorage.Add each time; it is freed only in the finally block.
							Cert.LoadFromBuffer(Buf);
							CertStorage.Add(Cert, true);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							{
								throw;
							}
						}
					}
				}
			}
			finally
			{
				object o = PKIPath;
				SBUtils.__Global.FreeAndNil(ref o);
				PKIPath = (TElASN1ConstrainedTag)o;
				o = Cert;
				SBUtils.__Global.FreeAndNil(ref o);
				Cert = (TElX509Certificate)o;
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		
		/// <summary>
		/// Writes every certificate in CertStorage into Data as a PKIPath sequence and sets the
		/// PKIPath value type. An empty storage produces an empty sequence.
		/// </summary>
		protected internal void SetCertificatesToPKIPath(TElCustomCertStorage CertStorage)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			TElX509Certificate Cert = null;
			byte[] Buf = null;
			TElASN1ConstrainedTag PKIPath = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				PKIPath.TagId = 48;
				int LastIndex = CertStorage.Count - 1;
				for (int i = 0; i <= LastIndex; ++i)
				{
					// Each field is added as a simple tag with WriteHeader off, so its Content,
					// the certificate's complete DER encoding, is written as is inside the
					// sequence.
					TElASN1SimpleTag Tag = ((TElASN1SimpleTag)(PKIPath.GetField(PKIPath.AddField(false))));
					Tag.WriteHeader = false;
					Cert = CertStorage[i];
					SBUtils.__Global.SetLength(ref Buf, Cert.CertificateSize);
					SBUtils.__Global.SBMove(Cert.CertificateBinary, 0, Buf, 0, Buf == null ? 0 : Buf.Length);
					// The content is cloned because Buf is resized and overwritten on the next
					// pass of the loop.
					Tag.Content = SBUtils.__Global.CloneArray(Buf);
				}
				int Size = 0;
				// Same two-pass sizing as in the extractor: the first save fills in Size, Buf is
				// sized to it, and the second save writes the bytes. The final SetLength trims Buf
				// to the reported size.
				PKIPath.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				PKIPath.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				// Data is written before the two attributes, and each of the three setters throws
				// if no element is loaded.
				Self.Data = SBXMLUtils.__Global.ConvertToBase64String(Buf);
				Self.ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
				Self.EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			}
			finally
			{
				object o = PKIPath;
				SBUtils.__Global.FreeAndNil(ref o);
				PKIPath = (TElASN1ConstrainedTag)o;
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		
		protected internal string GetData()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729347, "Element is not loaded");
			}
			string S = SBXMLUtils.__Global.GetTextFromXMLElement(FXMLElement);
			return S;
		}
		
		
		/// <summary>
		/// Returns the EncodingType attribute of the bound element and throws while none is loaded.
		/// </summary>
		protected internal string GetEncodingType()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			}
			string S = FXMLElement["EncodingType"];
			return S;
		}
		
		
		/// <summary>
		/// Both value checks require the Base64Binary encoding. For example, the X509v1 value type
		/// with that encoding yields X509v3, while the same value type with any other encoding
		/// yields Unknown. The getters throw before the try block if no element is loaded.
		/// </summary>
		protected internal TSBXMLWSSETokenType GetTokenType()
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			string ValueTypeS = Self.ValueType;
			string EncodingTypeS = Self.EncodingType;
			try
			{
				if ((ValueTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v1" || ValueTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3") && EncodingTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
				{
					return TSBXMLWSSETokenType.X509v3;
				}
				else if (ValueTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7" && EncodingTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
				{
					return TSBXMLWSSETokenType.PKCS7;
				}
				else if (ValueTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1" && EncodingTypeS == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
				{
					return TSBXMLWSSETokenType.X509PKIPathv1;
				}
				else
				{
					return TSBXMLWSSETokenType.Unknown;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref ValueTypeS);
				SBUtils.__Global.ReleaseString(ref EncodingTypeS);
			}
		}
		
		
		protected internal string GetValueType()
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			}
			string S = FXMLElement["ValueType"];
			return S;
		}
		
		
		/// <summary>
		/// Replaces the element's whole text content with Value.
		/// </summary>
		protected internal void SetData(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729347, "Element is not loaded");
			}
			FXMLElement.TextContent = Value;
		}
		
		
		protected internal void SetEncodingType(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			}
			FXMLElement["EncodingType"] = Value;
		}
		
		
		protected internal void SetValueType(string Value)
		{
			if (FXMLElement == null)
			{
				throw new EElXMLWSSError(729348, "BinarySecurityToken is not loaded");
			}
			FXMLElement["ValueType"] = Value;
		}
		
		/// <summary>
		/// Uses "BinarySecurityToken" as the element name when none is given.
		/// </summary>
		public TElXMLWSSEBinarySecurityToken() : this("BinarySecurityToken")
		{
		}
		
		public TElXMLWSSEBinarySecurityToken(string AName) : base(AName)
		{
		}
		
		public TElXMLWSSEBinarySecurityToken(TElXMLDOMElement ParentElement) : this(ParentElement, "BinarySecurityToken")
		{
		}
		
		public TElXMLWSSEBinarySecurityToken(TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{
		}
		
		[DebuggerNonUserCode]
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override void Clear()
		{
			base.Clear();
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
		}
		
		
		/// <summary>
		/// Unknown tokens add nothing. For X509v3, a temporary certificate is filled, added to
		/// CertStorage and freed whether or not the add succeeds.
		/// </summary>
		public void ExtractCertificates(TElCustomCertStorage CertStorage)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			switch (Self.TokenType)
			{
				case TSBXMLWSSETokenType.X509v3:
				{
					TElX509Certificate Cert = new TElX509Certificate((TSBComponentBase)null);
					try
					{
						Self.ExtractCertificate(Cert);
						CertStorage.Add(Cert, true);
					}
					finally
					{
						object o = Cert;
						SBUtils.__Global.FreeAndNil(ref o);
						Cert = (TElX509Certificate)o;
					}
					break;
				}
				case TSBXMLWSSETokenType.PKCS7:
				{
					Self.ExtractCertificatesFromPKCS7(CertStorage);
					break;
				}
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					Self.ExtractCertificatesFromPKIPath(CertStorage);
					break;
				}
			}
		}
		
		
		/// <summary>
		/// Copies CertificateSize bytes of the certificate's DER form, stores them as Base64, and
		/// marks the token as X509v3 with Base64Binary encoding.
		/// </summary>
		public void SetCertificate(TElX509Certificate Cert)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			byte[] S = null;
			SBUtils.__Global.SetLength(ref S, Cert.CertificateSize);
			SBUtils.__Global.SBMove(Cert.CertificateBinary, 0, S, 0, Cert.CertificateSize);
			Self.Data = SBXMLUtils.__Global.ConvertToBase64String(S);
			SBUtils.__Global.ReleaseArray(ref S);
			Self.ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			Self.EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		}
		
		
		/// <summary>
		/// Token types other than PKCS7 and PKIPath, including Unknown, fall back to the
		/// single-certificate form. The two chain formats wrap Cert in a temporary memory storage,
		/// which is freed afterwards.
		/// </summary>
		public void SetCertificate(TElX509Certificate Cert, TSBXMLWSSETokenType TokenType)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			switch (TokenType)
			{
				default:
				{
					Self.SetCertificate(Cert);
					break;
				}
				case TSBXMLWSSETokenType.PKCS7:
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					TElMemoryCertStorage CertStorage = new TElMemoryCertStorage((SBBaseClasses.Component)null);
					try
					{
						CertStorage.Add(Cert, false);
						if (TokenType == TSBXMLWSSETokenType.PKCS7)
						{
							Self.SetCertificates(CertStorage);
						}
						else
						{
							Self.SetCertificatesToPKIPath(CertStorage);
						}
					}
					finally
					{
						object o = CertStorage;
						SBUtils.__Global.FreeAndNil(ref o);
						CertStorage = (TElMemoryCertStorage)o;
					}
					break;
				}
			}
		}
		
		
		/// <summary>
		/// Builds a PKCS#7 SignedData message whose inner content type is the PKCS#7 data OID and
		/// fills in only its certificate set; no signer is added here. The message is serialised
		/// with the two-pass size-then-fill pattern and stored as Base64 with the PKCS7 value type.
		/// </summary>
		public void SetCertificates(TElCustomCertStorage CertStorage)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			TElPKCS7Message M = null;
			byte[] Buf = null;
			M = new TElPKCS7Message();
			try
			{
				M.ContentType = TSBPKCS7ContentType.ctSignedData;
				CertStorage.ExportTo(M.SignedData.Certificates);
				M.SignedData.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
				int Size = 0;
				M.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				M.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				Self.Data = SBXMLUtils.__Global.ConvertToBase64String(Buf);
				Self.ValueType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
				Self.EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			}
			finally
			{
				object o = M;
				SBUtils.__Global.FreeAndNil(ref o);
				M = (TElPKCS7Message)o;
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		
		/// <summary>
		/// The PKCS7 form is the default. X509v3 keeps only the first certificate; with an empty
		/// storage it writes nothing and leaves the token as it was.
		/// </summary>
		public void SetCertificates(TElCustomCertStorage CertStorage, TSBXMLWSSETokenType TokenType)
		{
			TElXMLWSSEBinarySecurityToken Self = this;
			switch (TokenType)
			{
				default:
				{
					Self.SetCertificates(CertStorage);
					break;
				}
				case TSBXMLWSSETokenType.X509PKIPathv1:
				{
					Self.SetCertificatesToPKIPath(CertStorage);
					break;
				}
				case TSBXMLWSSETokenType.X509v3:
				{
					if (CertStorage.Count > 0)
					{
						Self.SetCertificate(CertStorage[0]);
					}
					break;
				}
			}
		}
		
		
		public string Data
		{
			get
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				return Self.GetData();
			}
			set
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				Self.SetData(value);
			}
		}
		
		
		public string EncodingType
		{
			get
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				return Self.GetEncodingType();
			}
			set
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				Self.SetEncodingType(value);
			}
		}
		
		
		public string ValueType
		{
			get
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				return Self.GetValueType();
			}
			set
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				Self.SetValueType(value);
			}
		}
		
		
		/// <summary>
		/// Read-only and recomputed on every read, so it changes whenever ValueType or EncodingType
		/// is written.
		/// </summary>
		public TSBXMLWSSETokenType TokenType
		{
			get
			{
				TElXMLWSSEBinarySecurityToken Self = this;
				return Self.GetTokenType();
			}
		}
		
		/// <summary>
		/// Singleton factory that builds this token type through the same constructor overloads.
		/// </summary>
		public new class MetaClass : TElXMLWSSEBaseToken.MetaClass
		{
			
			public static readonly TElXMLWSSEBinarySecurityToken.MetaClass Instance = new TElXMLWSSEBinarySecurityToken.MetaClass();
			
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElXMLWSSEBinarySecurityToken);
			}
			public new object @new() 
			{
				return new TElXMLWSSEBinarySecurityToken();
			}
			
			public override object @new(string AName) 
			{
				return new TElXMLWSSEBinarySecurityToken(AName);
			}
			
			public object @new(TElXMLDOMElement ParentElement) 
			{
				return new TElXMLWSSEBinarySecurityToken(ParentElement);
			}
			
			public override object @new(TElXMLDOMElement ParentElement, string AName) 
			{
				return new TElXMLWSSEBinarySecurityToken(ParentElement, AName);
			}
		}
		
		/// <summary>
		/// Returns the shared factory instance rather than a new one.
		/// </summary>
		public override TElXMLWSSEElement.MetaClass GetMetaClass() 
		{
			return TElXMLWSSEBinarySecurityToken.MetaClass.Instance;
		}
	}
}
