global using XmldecryptorCore = global::DevClr.sbx200hg;
global using XMLNamespaceListCore = global::sbx200ge;
global using XMLKeyInfoItemListCore = global::sbx200hh;

using System;
using System.IO;

namespace DevClr
{
	/// <summary>
	/// XMLDecryptor component core (as the encryptor's sbx200hj): loads the document, decrypts every
	/// xenc:EncryptedData (or the elements XMLElement selects) through the library's TElXMLDecryptor and saves the
	/// result; the key details of each element are read back (last element wins) and the owner is asked for keys
	/// before every attempt.
	/// </summary>
	[sbx200jc("XMLDecryptor", 1800, "")]
	public class sbx200hg : sbx200kg
	{
		public class pw : sbx200kg.li
		{
			public static readonly sbx200hg.pw a = new sbx200hg.pw();

			protected pw()
			{
			}

			public override System.Type ce()
			{
				return typeof(sbx200hg);
			}

			public override object cf(object A_0, object A_1)
			{
				return new sbx200hg(A_0, A_1);
			}

			public override void cg()
			{
				sbx200t.b((sbx200t.lj)this);
			}

			public override void ch()
			{
				sbx200t.a((sbx200t.lj)this);
			}
		}

		protected sbx200hf ownerComponent;
		protected SBXMLCore.TElXMLDOMDocument document;
		protected string inputFile;
		protected string outputFile;
		protected Stream inputStream;
		protected Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected string keyName;
		protected string mimeType;
		protected bool writeBOM;
		protected string tempPath;
		protected string encoding;
		protected byte[] externalData;
		protected string xmlElement;
		protected sbx200ge xpathNamespaces;
		protected sbx200ge assignedNamespaces;
		protected int encryptionAlgorithm;
		protected bool useGCM;
		protected int encryptedDataType;
		protected bool encryptKey;
		protected int keyEncryptionType;
		protected int keyTransportMethod;
		protected short keyWrapMethod;
		protected byte[] decryptionKey;
		protected byte[] keyDecryptionKey;
		protected sbx200w keyDecryptionCertificate;
		protected sbx200hh keyInfo;
		protected sbx200u keyInfoCertificates;
		protected sbx200ab externalCrypto;

		public sbx200hg(object owner, object context) : base(owner, context)
		{
			if (owner is sbx200hf)
				this.ownerComponent = (sbx200hf)owner;
			this.inputFile = "";
			this.outputFile = "";
			this.externalData = sbx200jo.h();
			this.xmlElement = "";
			this.encoding = "";
			this.keyName = "";
			this.mimeType = "";
			this.writeBOM = true;
			this.tempPath = "";
			// These defaults stand until the first element is read.
			this.encryptionAlgorithm = 28679;
			this.keyWrapMethod = 6;
			this.decryptionKey = sbx200jo.h();
			this.keyDecryptionKey = sbx200jo.h();
			this.xpathNamespaces = new sbx200ge();
			this.keyInfo = new sbx200hh();
			this.keyInfoCertificates = new sbx200u();
			this.externalCrypto = new sbx200ab();
			sbx200k8.a().j();
		}

		public override void cj()
		{
			object item = this.document;
			sbx200jo.a(ref item);
			this.document = null;
			item = this.xpathNamespaces;
			sbx200jo.a(ref item);
			this.xpathNamespaces = null;
			item = this.keyDecryptionCertificate;
			sbx200jo.a(ref item);
			this.keyDecryptionCertificate = null;
			item = this.keyInfo;
			sbx200jo.a(ref item);
			this.keyInfo = null;
			item = this.keyInfoCertificates;
			sbx200jo.a(ref item);
			this.keyInfoCertificates = null;
			base.cj();
		}

		public void Dispose()
		{
			this.cj();
		}

		public override sbx200t.lj cd()
		{
			return sbx200hg.pw.a;
		}

		public string GetInputFile() { return this.inputFile; }
		public void SetInputFile(string value) { this.inputFile = value; }
		public string GetOutputFile() { return this.outputFile; }
		public void SetOutputFile(string value) { this.outputFile = value; }
		public Stream GetInputStream() { return this.inputStream; }
		public void SetInputStream(Stream value) { this.inputStream = value; }
		public Stream GetOutputStream() { return this.outputStream; }
		public void SetOutputStream(Stream value) { this.outputStream = value; }
		public byte[] GetInputBytes() { return this.inputBytes; }
		public void SetInputBytes(byte[] value) { this.inputBytes = value; }
		public byte[] GetOutputBytes() { return this.outputBytes; }
		public byte[] GetExternalData() { return this.externalData; }
		public void SetExternalData(byte[] value) { this.externalData = value; }
		public string GetEncoding() { return this.encoding; }
		public void SetEncoding(string value) { this.encoding = value; }
		public string GetXMLElement() { return this.xmlElement; }
		public void SetXMLElement(string value) { this.xmlElement = value; }
		public int GetEncryptedDataType() { return this.encryptedDataType; }
		public string GetEncryptionMethod() { return sbx200kj.e(this.encryptionAlgorithm); }
		public bool GetUseGCM() { return this.useGCM; }
		public bool GetEncryptKey() { return this.encryptKey; }
		public int GetKeyEncryptionType() { return this.keyEncryptionType; }
		public int GetKeyTransportMethod() { return this.keyTransportMethod; }
		public string GetKeyWrapMethod() { return sbx200ky.k(this.keyWrapMethod); }
		public sbx200hh GetKeyInfo() { return this.keyInfo; }
		public sbx200u GetKeyInfoCertificates() { return this.keyInfoCertificates; }
		public byte[] GetDecryptionKey() { return this.decryptionKey; }
		public void SetDecryptionKey(byte[] value) { this.decryptionKey = value; }
		public byte[] GetKeyDecryptionKey() { return this.keyDecryptionKey; }
		public void SetKeyDecryptionKey(byte[] value) { this.keyDecryptionKey = value; }
		public sbx200w GetKeyDecryptionCertificate() { return this.keyDecryptionCertificate; }
		public sbx200ab GetExternalCrypto() { return this.externalCrypto; }

		/// <summary>The certificate is copied with its private key (it decrypts the session key); null clears it.</summary>
		public void SetKeyDecryptionCertificate(sbx200w value)
		{
			object item = this.keyDecryptionCertificate;
			sbx200jo.a(ref item);
			this.keyDecryptionCertificate = null;
			if (value != null)
			{
				this.keyDecryptionCertificate = new sbx200w();
				this.keyDecryptionCertificate.a(value.NativeCertificate, true);
			}
		}

		public sbx200ge GetXPathNamespaces() { return this.assignedNamespaces; }

		/// <summary>Namespaces are copied into the core's own collection (as the encryptor's); null clears it.</summary>
		public void SetXPathNamespaces(sbx200ge value)
		{
			if ((object)value == (object)this.assignedNamespaces)
				return;
			if (value != null)
			{
				this.xpathNamespaces.c((sbx200jp)value);
				this.assignedNamespaces = this.xpathNamespaces;
			}
			else
			{
				this.xpathNamespaces.Clear();
				this.assignedNamespaces = null;
			}
		}

		protected override string cb(string A_0)
		{
			if (SBStrUtils.__Global.StringEquals(A_0, "KeyName", true))
				return ((sbx200kg.li)sbx200hg.pw.a).a(this.keyName);
			if (SBStrUtils.__Global.StringEquals(A_0, "MimeType", true))
				return ((sbx200kg.li)sbx200hg.pw.a).a(this.mimeType);
			if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
				return ((sbx200kg.li)sbx200hg.pw.a).a(this.writeBOM);
			if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
				return ((sbx200kg.li)sbx200hg.pw.a).a(this.tempPath);
			return base.cb(A_0);
		}

		protected override void cc(string A_0, string A_1)
		{
			if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
				this.writeBOM = sbx200hg.pw.a.a(A_1, this.writeBOM);
			else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
				this.tempPath = sbx200hg.pw.a.b(A_1);
			else
				base.cc(A_0, A_1);
		}

		protected void LoadDocument()
		{
			try
			{
				this.a(0, "XMLDecryptor.BeforeOpenDocument.XMLDocument", (object)this.document);
				if (!sbx200jo.y(this.inputFile))
				{
					this.document.LoadFromFile(this.inputFile, this.encoding, true);
				}
				else
				{
					Stream stream = this.inputStream == null ? sbx200ki.b(this.inputBytes) : this.inputStream;
					try
					{
						this.document.LoadFromStream(stream, this.encoding, true);
					}
					finally
					{
						if (stream != this.inputStream)
						{
							object item = stream;
							sbx200jo.a(ref item);
						}
					}
				}
				this.a(0, "XMLDecryptor.AfterLoadDocument.XMLDocument", (object)this.document);
			}
			catch (Exception e)
			{
				sbx200ki.a(e, "Failed to load the file");
			}
		}

		protected void SaveDocument()
		{
			try
			{
				this.a(0, "XMLDecryptor.BeforeSaveDocument.XMLDocument", (object)this.document);
				this.document.WriteBOM = this.writeBOM;
				if (!sbx200jo.y(this.outputFile))
				{
					this.document.SaveToFile(this.outputFile, 0, this.encoding);
				}
				else
				{
					Stream stream = this.outputStream == null ? new MemoryStream() : this.outputStream;
					try
					{
						this.document.SaveToStream(stream, 0, this.encoding);
						if (this.outputStream == null)
							this.outputBytes = sbx200ki.b(stream);
					}
					finally
					{
						if (stream != this.outputStream)
						{
							object item = stream;
							sbx200jo.a(ref item);
						}
					}
				}
			}
			catch (Exception e)
			{
				sbx200ki.a(e, "Failed to save the file");
			}
		}

		/// <summary>The key info items (issuer/serial, subject, key id of each X509Data) and the certificates it carries.</summary>
		protected void LoadKeyInfo(SBXMLSec.TElXMLKeyInfo source)
		{
			this.keyInfo.Clear();
			this.keyInfoCertificates.Clear();
			if (source == null)
				return;
			for (int i = 0; i < source.Count; i++)
			{
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = source[i] as SBXMLSec.TElXMLKeyInfoX509Data;
				if (x509Data == null)
					continue;
				for (int j = 0; j < x509Data.IssuerSerialCount; j++)
				{
					nsoftware.async.ZalreNo.sbx200jb entry = new nsoftware.async.ZalreNo.sbx200jb();
					entry.egh = x509Data[j].SaveToDNString();
					entry.egi = x509Data.get_SerialNumbers(j);
					this.keyInfo.Add(entry);
				}
				for (int j = 0; j < x509Data.SubjectRDNCount; j++)
				{
					nsoftware.async.ZalreNo.sbx200jb entry = new nsoftware.async.ZalreNo.sbx200jb();
					entry.egj = x509Data.get_SubjectRDNs(j).SaveToDNString();
					this.keyInfo.Add(entry);
				}
				for (int j = 0; j < x509Data.SKICount; j++)
				{
					nsoftware.async.ZalreNo.sbx200jb entry = new nsoftware.async.ZalreNo.sbx200jb();
					entry.egk = x509Data.get_SKIs(j);
					this.keyInfo.Add(entry);
				}
				if (x509Data.Certificate != null)
					sbx200kk.a(x509Data.Certificate, this.keyInfoCertificates, false, true);
				if (x509Data.CertStorage != null)
					sbx200kk.a(x509Data.CertStorage, this.keyInfoCertificates, false, true);
			}
		}

		/// <summary>Asks the owner for keys; cancel starts as true, so without a handler there is one attempt only.</summary>
		protected bool RequestDecryptionInfo()
		{
			if (this.ownerComponent == null)
				return true;
			bool[] cancel = new bool[] { true };
			this.ownerComponent.FireDecryptionInfoNeeded(cancel);
			return cancel[0];
		}

		protected static int AlgorithmCode(string uri, out bool gcm)
		{
			gcm = false;
			switch (uri)
			{
				case "http://www.w3.org/2001/04/xmlenc#tripledes-cbc": return 28675;
				case "http://www.w3.org/2001/04/xmlenc#aes128-cbc": return 28677;
				case "http://www.w3.org/2001/04/xmlenc#aes192-cbc": return 28678;
				case "http://www.w3.org/2001/04/xmlenc#aes256-cbc": return 28679;
				case "http://www.w3.org/2009/xmlenc11#aes128-gcm": gcm = true; return 28677;
				case "http://www.w3.org/2009/xmlenc11#aes192-gcm": gcm = true; return 28678;
				case "http://www.w3.org/2009/xmlenc11#aes256-gcm": gcm = true; return 28679;
				case "http://www.w3.org/2001/04/xmlenc#des-cbc": return 28674;
				case "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc": return 28697;
				case "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc": return 28698;
				case "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc": return 28699;
				case "http://www.w3.org/2001/04/xmldsig-more#arcfour": return 28673;
				case "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc": return 28704;
				default: return 0;
			}
		}

		public void Decrypt()
		{
			object item = this.document;
			sbx200jo.a(ref item);
			this.document = null;
			if (sbx200jo.y(this.inputFile) && this.inputStream == null && (this.inputBytes == null || this.inputBytes.Length == 0))
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			if (!sbx200jo.y(this.inputFile) && this.inputStream != null)
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			if (!sbx200jo.y(this.inputFile) && !File.Exists(this.inputFile))
				sbx200jo.b(39845889, "The input file does not exist");
			if (!sbx200jo.y(this.outputFile) && this.outputStream != null)
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			this.outputBytes = sbx200jo.h();
			SBXMLCore.TElXMLNodeSet nodes = null;
			this.document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				this.LoadDocument();
				try
				{
					if (sbx200jo.y(this.xmlElement))
					{
						SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
						try
						{
							map.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
							nodes = this.document.SelectNodes("//xenc:EncryptedData", map);
						}
						finally
						{
							object m = map;
							sbx200jo.a(ref m);
						}
					}
					else
					{
						nodes = sbx200ky.a(this.document, this.xmlElement, this.xpathNamespaces);
					}
					if ((object)nodes == null || nodes.Count == 0)
						sbx200jo.b(39845896, "XML document contains no xenc:EncryptedData element");
					for (int i = 0; i < nodes.Count; i++)
						this.DecryptElement(nodes[i] as SBXMLCore.TElXMLDOMElement);
				}
				catch (sbx200n)
				{
					throw;
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex, "Failed to decrypt data");
				}
				// Removed external data may leave no root: nothing is saved then.
				if (this.document.DocumentElement != null)
					this.SaveDocument();
			}
			finally
			{
				object n = nodes;
				sbx200jo.a(ref n);
				object d = this.document;
				sbx200jo.a(ref d);
				this.document = null;
			}
		}

		protected void DecryptElement(SBXMLCore.TElXMLDOMElement element)
		{
			// Selected nodes that are not elements (attributes, text) are skipped.
			if (element == null)
				return;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyData = null;
			SBXMLSec.TElXMLKeyInfoSymmetricData kekData = null;
			SBXMLSec.TElXMLKeyInfoX509Data certData = null;
			SBXMLEnc.TElXMLDecryptor decryptor = new SBXMLEnc.TElXMLDecryptor((SBBaseClasses.Component)null);
			try
			{
				decryptor.Load(element);
				this.externalData = sbx200jo.h();
				this.encryptedDataType = decryptor.EncryptedDataType;
				this.keyName = decryptor.KeyName;
				this.mimeType = decryptor.MimeType;
				this.encryptKey = decryptor.EncryptKey;
				this.keyEncryptionType = decryptor.KeyEncryptionType;
				this.keyTransportMethod = decryptor.KeyTransportMethod;
				this.keyWrapMethod = (short)decryptor.KeyWrapMethod;
				bool gcm;
				int code = AlgorithmCode(decryptor.EncryptedData.EncryptionMethod.Algorithm, out gcm);
				if (code == 0)
					sbx200jo.b(39845895, "Unsupported encryption algorithm");
				this.encryptionAlgorithm = code;
				this.useGCM = gcm;
				this.LoadKeyInfo(this.encryptKey ? decryptor.EncryptedData.EncryptedKey.KeyInfo : decryptor.EncryptedData.KeyInfo);
				while (true)
				{
					// Key wrappers are rebuilt from the current fields on every attempt, so keys the handler set count.
					bool cancel = this.RequestDecryptionInfo();
					if (this.encryptKey)
					{
						if (this.keyEncryptionType == 0)
						{
							if (this.keyDecryptionCertificate == null)
								sbx200jo.b(1048578, "No key decryption certificate provided");
							certData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
							certData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
							this.keyDecryptionCertificate.NativeCertificate.Clone(certData.Certificate, true);
							decryptor.KeyEncryptionKeyData = certData;
						}
						else
						{
							kekData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
							kekData.Key.Key = this.keyDecryptionKey;
							decryptor.KeyEncryptionKeyData = kekData;
						}
					}
					else
					{
						keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
						keyData.Key.Key = this.decryptionKey;
						decryptor.KeyData = keyData;
					}
					int result = decryptor.Decrypt(this.document);
					if (result == 0)
						break;
					// Only a key failure is retried (34096 data key, 34128 wrapped key), and only when the handler asked.
					if (cancel || !((!decryptor.EncryptKey && result == 34096) || (decryptor.EncryptKey && result == 34128)))
						sbx200jo.b(result, "Failed to decrypt data");
				}
				if (decryptor.EncryptedDataType == 2)
				{
					this.externalData = sbx200jt.a(decryptor.DecryptedData);
					if (this.ownerComponent != null)
						this.ownerComponent.FireSaveExternalData(decryptor.DecryptedData);
					element.ParentNode.RemoveChild(element);
				}
				else if (decryptor.DecryptedNode != null)
				{
					element.ParentNode.ReplaceChild(decryptor.DecryptedNode, element);
					// The node now belongs to the document.
					decryptor.DecryptedNode = null;
				}
				else if (decryptor.EncryptedDataType == 1 && decryptor.DecryptedNodeList != null)
				{
					SBXMLCore.TElXMLDOMNode parent = element.ParentNode;
					for (int j = 0; j < decryptor.DecryptedNodeList.Length; j++)
						parent.InsertBefore(decryptor.DecryptedNodeList[j].CloneNode(true), element);
					parent.RemoveChild(element);
				}
			}
			finally
			{
				object o = keyData;
				sbx200jo.a(ref o);
				o = kekData;
				sbx200jo.a(ref o);
				o = certData;
				sbx200jo.a(ref o);
				o = decryptor;
				sbx200jo.a(ref o);
			}
		}
	}
}
