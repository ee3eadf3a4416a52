/*
 * Encrypts XML content, one XML element, external bytes or only a symmetric key, following the XML
 * Encryption layout, and writes the resulting document to a file, a stream or a byte array.
 * Settings are held in fields that the accessor methods, the public properties and the name-based
 * config hooks cb/cc all read and write. Encrypt (ao) validates them and loads the input through
 * LoadDocument. It then drives a TElXMLEncryptor, splices the result into the loaded DOM and
 * writes it out through SaveDocument. While it runs, HandleFormatText and HandleFormatElement
 * apply the formatting settings and pass each piece of text to the owner component's handlers.
 */
using System;
using System.IO;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSec;
using SBX509;
using SBXMLUtils;
using SBUtils;

namespace DevClr
{
	/// <summary>
	/// XMLEncryptor component
	/// </summary>
	[sbx200jc("XMLEncryptor", 1800, "")]
	public partial class sbx200hj : sbx200kg
	{
		/// <summary>
		/// Values handed to TElXMLEncryptor.EncryptionMethod; Encrypt picks one from
		/// encryptionMethod and switches AES to the GCM value when useGCM is set.
		/// </summary>
		private const short MethodTripleDES = 0;
		private const short MethodAES = 1;
		private const short MethodCamellia = 2;
		private const short MethodDES = 3;
		private const short MethodRC4 = 4;
		private const short MethodSEED = 5;
		private const short MethodAESGCM = 6;

		/// <summary>
		/// Match the values kept in encryptedDataType: 0 replaces an element, 1 replaces a node's
		/// content, 2 encrypts ExternalData or only a key.
		/// </summary>
		private const short DataTypeElement = 0;
		private const short DataTypeContent = 1;
		private const short DataTypeExternal = 2;

		/// <summary>
		/// keyEncryptionType value under which the key is encrypted with keyEncryptionCertificate;
		/// any other value uses keyEncryptionKey instead.
		/// </summary>
		private const short KeyEncryptionTransport = 0;

		/// <summary>
		/// Descriptor class for this component: ce reports its type, cf constructs an instance from
		/// owner and context, and cg/ch pass the descriptor to the static b/a registration helpers.
		/// </summary>
		public class pw : sbx200kg.li
		{
			/// <summary>
			/// Only instance of the descriptor, created by the static constructor; cb/cc use it to
			/// convert config values and cd returns it.
			/// </summary>
			public static readonly sbx200hj.pw a;

			protected pw()
			{
			}

			static pw()
			{
				a = new sbx200hj.pw();
			}

			public override System.Type ce()
			{
				return typeof(sbx200hj);
			}

			public override object cf(object A_0, object A_1)
			{
				return new sbx200hj(A_0, A_1);
			}

			public override void cg()
			{
				sbx200hj.b((sbx200t.lj)this);
			}

			public override void ch()
			{
				sbx200hj.a((sbx200t.lj)this);
			}
		}

		/// <summary>
		/// Set only when the owner passed to the constructor is an sbx200hi; the format handlers
		/// forward text to it only when it is non-null.
		/// </summary>
		protected sbx200hi ownerComponent;
		protected sbx200u8 formatTextHandler;
		protected sbx200u9 formatElementHandler;
		protected SBXMLCore.TElXMLDOMDocument document;
		protected string inputFile;
		protected string outputFile;
		protected System.IO.Stream inputStream;
		protected System.IO.Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected string keyName;
		protected string mimeType;
		protected bool writeBOM;
		protected string tempPath;
		protected string encoding;
		protected byte[] externalData;
		protected string xmlNode;
		protected sbx200ge xpathNamespaces;
		protected sbx200ge assignedNamespaces;
		/// <summary>
		/// Numeric code from sbx200kj.g; Encrypt maps it to a cipher and key size and rejects any
		/// value its switch does not list.
		/// </summary>
		protected int encryptionMethod;
		protected short encryptedDataType;
		protected bool useGCM;
		protected bool encryptKey;
		protected short keyEncryptionType;
		protected short keyTransportMethod;
		protected short keyWrapMethod;
		protected byte[] encryptionKey;
		protected byte[] keyEncryptionKey;
		protected sbx200w keyEncryptionCertificate;
		protected sbx200va formatting;
		protected string encryptedDataID;
		protected string encryptedKeyID;
		protected string keyInfoID;
		protected string encryptedKeyInfoID;
		protected string keyInfoCustomXML;
		protected string encryptedKeyInfoCustomXML;
		protected string encryptionPrefix;
		protected string signaturePrefix;
		protected string encryptedKeyXMLElement;
		protected bool encryptedKeyOnly;

		/// <summary>
		/// All string settings start empty, so Encrypt treats them as not given; the byte-array
		/// settings start from sbx200jo.h().
		/// </summary>
		public sbx200hj(object owner, object context) : base(owner, context)
		{
			this.SetOwner(owner);
			this.inputFile = "";
			this.outputFile = "";
			this.inputStream = null;
			this.outputStream = null;
			this.externalData = sbx200jo.h();
			this.xmlNode = "";
			this.encoding = "";
			this.keyName = "";
			this.mimeType = "";
			this.writeBOM = true;
			this.tempPath = "";
			// The Encrypt switch maps this default to AES with a 32-byte key.
			this.encryptionMethod = 28679;
			this.useGCM = false;
			this.encryptedDataType = 0;
			this.encryptKey = true;
			this.keyEncryptionType = 0;
			this.keyTransportMethod = 0;
			this.keyWrapMethod = 6;
			this.encryptionKey = sbx200jo.h();
			this.keyEncryptionKey = sbx200jo.h();
			this.keyEncryptionCertificate = null;
			this.xpathNamespaces = new sbx200ge();
			this.assignedNamespaces = null;
			this.document = null;
			this.formatting = new sbx200va();
			this.encryptedDataID = "";
			this.encryptedKeyID = "";
			this.keyInfoID = "";
			this.encryptedKeyInfoID = "";
			this.keyInfoCustomXML = "";
			this.encryptedKeyInfoCustomXML = "";
			this.encryptionPrefix = "xenc";
			this.signaturePrefix = "ds";
			this.encryptedKeyXMLElement = "";
			this.encryptedKeyOnly = false;
			sbx200k8.a().j();
		}

		/// <summary>
		/// Releases the objects this component owns through sbx200jo.a and keeps what each call
		/// leaves behind, then lets the base class do its own cleanup.
		/// </summary>
		public override void cj()
		{
			object item = this.document;
			sbx200jo.a(ref item);
			this.document = (SBXMLCore.TElXMLDOMDocument)item;
			item = this.xpathNamespaces;
			sbx200jo.a(ref item);
			this.xpathNamespaces = (sbx200ge)item;
			item = this.keyEncryptionCertificate;
			sbx200jo.a(ref item);
			this.keyEncryptionCertificate = (sbx200w)item;
			item = this.formatting;
			sbx200jo.a(ref item);
			this.formatting = (sbx200va)item;
			base.cj();
		}

		/// <summary>
		/// Any other owner type leaves ownerComponent null, which turns off forwarding in both
		/// format handlers.
		/// </summary>
		protected void SetOwner(object owner)
		{
			if (owner is sbx200hi)
			{
				this.ownerComponent = (sbx200hi)owner;
			}
		}

		[sbx200jj("FormatText")]
		public event sbx200u8 OnFormatText
		{
			add
			{
				this.formatTextHandler = (sbx200u8)Delegate.Combine(this.formatTextHandler, value);
			}
			remove
			{
				this.formatTextHandler = (sbx200u8)Delegate.Remove(this.formatTextHandler, value);
			}
		}

		/// <summary>
		/// Hooked to the encryptor and to the key-only formatter, so every text fragment they write
		/// passes through here before it is emitted.
		/// </summary>
		protected void HandleFormatText(object sender, ref string text, short textType, int level, string path)
		{
			// The built-in formatting runs first, so the owner's handler sees text that is already
			// formatted and may still replace it.
			this.formatting.a(ref text, textType, level, path);
			if (this.ownerComponent != null)
			{
				// The text is wrapped in a string array so the owner's handler can replace it, and
				// the possibly changed value is read back into the ref parameter.
				string[] textRef = sbx200jo.p(text);
				this.ownerComponent.FireFormatText(textRef, textType, level, path);
				text = sbx200jo.a(textRef);
			}
		}

		[sbx200jj("FormatElement")]
		public event sbx200u9 OnFormatElement
		{
			add
			{
				this.formatElementHandler = (sbx200u9)Delegate.Combine(this.formatElementHandler, value);
			}
			remove
			{
				this.formatElementHandler = (sbx200u9)Delegate.Remove(this.formatElementHandler, value);
			}
		}

		/// <summary>
		/// Runs the built-in element formatting and then the owner's handler, both of which may
		/// rewrite the text written before and after the element.
		/// </summary>
		protected void HandleFormatElement(object sender, SBXMLCore.TElXMLDOMElement element, int stage, string path, ref string startText, ref string endText)
		{
			this.formatting.a(element, stage, path, ref startText, ref endText);
			if (this.ownerComponent != null)
			{
				string[] startRef = sbx200jo.p(startText);
				string[] endRef = sbx200jo.p(endText);
				this.ownerComponent.FireFormatElement(startRef, endRef, stage, path, sbx200ky.a(element));
				startText = sbx200jo.a(startRef);
				endText = sbx200jo.a(endRef);
			}
			// A null startText counts as length 0, so no text is inserted below.
			int textLength = startText != null ? startText.Length : 0;
			// At stage 1, non-empty start text is placed into the DOM directly whenever
			// formatting.a accepts it; the flag passed tells it whether external data is being
			// encrypted.
			if (stage == 1 && textLength > 0 && this.formatting.a(this.encryptedDataType == 2))
			{
				// With no element parent the text goes to the document itself; otherwise it goes
				// in front of a trailing text node whose value passes the emptiness check, or is
				// appended at the end.
				if (!(this.formatting.ParentNode is SBXMLCore.TElXMLDOMElement))
				{
					element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startText));
				}
				else if (this.formatting.ParentNode.LastChild != null && this.formatting.ParentNode.LastChild.NodeType == 3 && sbx200jo.y(sbx200jo.v(this.formatting.ParentNode.LastChild.NodeValue)))
				{
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(startText, this.formatting.ParentNode as SBXMLCore.TElXMLDOMElement, this.formatting.ParentNode.LastChild);
				}
				else
				{
					SBXMLUtils.__Global.AddTextToXMLElement(startText, this.formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
				}
			}
		}

		/// <summary>
		/// Source order: InputFile when non-empty, else InputStream, else a stream built from
		/// InputBytes. Each failure is rethrown through sbx200ki.a with a load message.
		/// </summary>
		protected void LoadDocument()
		{
			try
			{
				this.a(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", (object)this.document);
				if (!sbx200jo.y(this.inputFile))
				{
					this.document.LoadFromFile(this.inputFile, this.encoding, true);
				}
				else
				{
					System.IO.Stream stream;
					// Only a stream built here from inputBytes is released afterwards; a caller's
					// InputStream stays open and owned by the caller.
					if (this.inputStream == null)
						stream = sbx200ki.b(this.inputBytes);
					else
						stream = this.inputStream;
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
							stream = (System.IO.Stream)item;
						}
					}
				}
				this.a(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", (object)this.document);
			}
			catch (System.Exception e)
			{
				sbx200ki.a(e, "Failed to load the file");
			}
		}

		/// <summary>
		/// Target order mirrors LoadDocument: OutputFile, else OutputStream, else a MemoryStream
		/// whose contents become OutputBytes.
		/// </summary>
		protected void SaveDocument()
		{
			try
			{
				this.a(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", (object)this.document);
				this.document.WriteBOM = this.writeBOM;
				if (!sbx200jo.y(this.outputFile))
				{
					this.document.SaveToFile(this.outputFile, 0, this.encoding);
				}
				else
				{
					System.IO.Stream stream;
					if (this.outputStream == null)
						stream = new System.IO.MemoryStream();
					else
						stream = this.outputStream;
					try
					{
						this.document.SaveToStream(stream, 0, this.encoding);
						// OutputBytes must be taken from the stream here, before the finally block
						// releases the temporary stream.
						if (this.outputStream == null)
							this.outputBytes = sbx200ki.b(stream);
					}
					finally
					{
						// The caller's OutputStream is not released; only the MemoryStream made
						// above is.
						if (stream != this.outputStream)
						{
							object item = stream;
							sbx200jo.a(ref item);
							stream = (System.IO.Stream)item;
						}
					}
				}
			}
			catch (System.Exception e)
			{
				sbx200ki.a(e, "Failed to save the file");
			}
		}

		public string h()
		{
			return this.inputFile;
		}

		public void a(string A_0)
		{
			this.inputFile = A_0;
		}

		public string j()
		{
			return this.outputFile;
		}

		public void b(string A_0)
		{
			this.outputFile = A_0;
		}

		public System.IO.Stream k()
		{
			return this.inputStream;
		}

		public void a(System.IO.Stream A_0)
		{
			this.inputStream = A_0;
		}

		public System.IO.Stream m()
		{
			return this.outputStream;
		}

		public void b(System.IO.Stream A_0)
		{
			this.outputStream = A_0;
		}

		public byte[] n()
		{
			return this.inputBytes;
		}

		public void a(byte[] A_0)
		{
			this.inputBytes = sbx200jo.a(A_0);
		}

		public byte[] o()
		{
			return this.outputBytes;
		}

		public string p()
		{
			return this.keyName;
		}

		public void c(string A_0)
		{
			this.keyName = A_0;
		}

		public string r()
		{
			return this.mimeType;
		}

		public void d(string A_0)
		{
			this.mimeType = A_0;
		}

		public bool s()
		{
			return this.writeBOM;
		}

		public void a(bool A_0)
		{
			this.writeBOM = A_0;
		}

		public string t()
		{
			return this.tempPath;
		}

		public void e(string A_0)
		{
			this.tempPath = A_0;
		}

		public byte[] u()
		{
			return this.externalData;
		}

		public void b(byte[] A_0)
		{
			this.externalData = sbx200jt.a(A_0);
		}

		public string v()
		{
			return this.encoding;
		}

		public void f(string A_0)
		{
			this.encoding = A_0;
		}

		public string w()
		{
			return this.xmlNode;
		}

		public void g(string A_0)
		{
			this.xmlNode = A_0;
		}

		public sbx200ge x()
		{
			return this.assignedNamespaces;
		}

		/// <summary>
		/// The given namespaces are copied into the owned xpathNamespaces, which all lookups use;
		/// the getter then returns that owned collection. Passing null clears it and makes the
		/// getter return null again.
		/// </summary>
		public void a(sbx200ge A_0)
		{
			// Passing back the collection the getter returned is a no-op, which avoids copying the
			// collection into itself.
			if ((object)A_0 != (object)this.assignedNamespaces)
			{
				if (A_0 != null)
				{
					this.xpathNamespaces.c((sbx200jp)A_0);
					this.assignedNamespaces = this.xpathNamespaces;
				}
				else
				{
					this.xpathNamespaces.Clear();
					this.assignedNamespaces = null;
				}
			}
		}

		/// <summary>
		/// Reports only 0, 1 or 2; the setter below stores any other input as 0.
		/// </summary>
		public int y()
		{
			switch (this.encryptedDataType)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				default:
					return 0;
			}
		}

		public void a([sbx200jl("XMLEncryptedDataType")] int A_0)
		{
			switch (A_0)
			{
				case 1:
					this.encryptedDataType = 1;
					break;
				case 2:
					this.encryptedDataType = 2;
					break;
				default:
					this.encryptedDataType = 0;
					break;
			}
		}

		/// <summary>
		/// The name is converted to and from the numeric code by sbx200kj, so only names it knows
		/// give a method the Encrypt switch accepts.
		/// </summary>
		public string z()
		{
			return sbx200kj.e(this.encryptionMethod);
		}

		public void h(string A_0)
		{
			this.encryptionMethod = sbx200kj.g(A_0);
		}

		public bool aa()
		{
			return this.useGCM;
		}

		public void b(bool A_0)
		{
			this.useGCM = A_0;
		}

		public bool ab()
		{
			return this.encryptKey;
		}

		public void c(bool A_0)
		{
			this.encryptKey = A_0;
		}

		/// <summary>
		/// Any stored value other than 1 is reported as 0, and the setter stores out-of-range input
		/// as 0 too.
		/// </summary>
		public int ac()
		{
			if (this.keyEncryptionType == 1)
				return 1;
			return 0;
		}

		public void b([sbx200jl("XMLKeyEncryptionType")] int A_0)
		{
			switch (A_0)
			{
				case 0:
					this.keyEncryptionType = 0;
					break;
				case 1:
					this.keyEncryptionType = 1;
					break;
				default:
					this.keyEncryptionType = 0;
					break;
			}
		}

		public int ad()
		{
			if (this.keyTransportMethod == 1)
				return 1;
			return 0;
		}

		public void c([sbx200jl("XMLKeyTransportMethod")] int A_0)
		{
			switch (A_0)
			{
				case 0:
					this.keyTransportMethod = 0;
					break;
				case 1:
					this.keyTransportMethod = 1;
					break;
				default:
					this.keyTransportMethod = 0;
					break;
			}
		}

		/// <summary>
		/// The wrap method is kept as a short code converted by sbx200ky; the constructor starts it
		/// at 6.
		/// </summary>
		public string ae()
		{
			return sbx200ky.k(this.keyWrapMethod);
		}

		public void i(string A_0)
		{
			this.keyWrapMethod = (short)sbx200ky.f(A_0);
		}

		public byte[] af()
		{
			return this.encryptionKey;
		}

		public void c(byte[] A_0)
		{
			this.encryptionKey = sbx200jt.a(A_0);
		}

		public sbx200w ag()
		{
			return this.keyEncryptionCertificate;
		}

		/// <summary>
		/// The previous certificate is released and a new sbx200w receives a clone of the given
		/// native certificate, so later changes to the caller's object are not seen here. Setting
		/// the held object again does nothing.
		/// </summary>
		public void a(sbx200w A_0)
		{
			if ((object)A_0 == (object)this.keyEncryptionCertificate)
				return;
			object item = this.keyEncryptionCertificate;
			sbx200jo.a(ref item);
			this.keyEncryptionCertificate = (sbx200w)item;
			if (A_0 != null)
			{
				this.keyEncryptionCertificate = new sbx200w();
				A_0.NativeCertificate.Clone((SBX509.TElX509Certificate)this.keyEncryptionCertificate.NativeCertificate, true);
			}
		}

		public byte[] ah()
		{
			return this.keyEncryptionKey;
		}

		public void d(byte[] A_0)
		{
			this.keyEncryptionKey = sbx200jt.a(A_0);
		}

		/// <summary>
		/// Reads a setting by name, compared through StringEquals with its last argument true, and
		/// converts it to a string through the descriptor. Unknown names go to the base class.
		/// </summary>
		protected override string cb(string A_0)
		{
			string result;
			if (SBStrUtils.__Global.StringEquals(A_0, "KeyName", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.KeyName);
			else if (SBStrUtils.__Global.StringEquals(A_0, "MimeType", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.MimeType);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedDataID", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedDataID);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyID", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedKeyID);
			else if (SBStrUtils.__Global.StringEquals(A_0, "KeyInfoID", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.keyInfoID);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyInfoID", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedKeyInfoID);
			else if (SBStrUtils.__Global.StringEquals(A_0, "KeyInfoCustomXML", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.keyInfoCustomXML);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyInfoCustomXML", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedKeyInfoCustomXML);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptionPrefix", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptionPrefix);
			else if (SBStrUtils.__Global.StringEquals(A_0, "SignaturePrefix", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.signaturePrefix);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyXMLElement", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedKeyXMLElement);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyOnly", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.encryptedKeyOnly);
			else if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(A_0, "XMLFormatting", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.formatting.a());
			else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
				result = ((sbx200kg.li)sbx200hj.pw.a).a(this.TempPath);
			else
				result = base.cb(A_0);
			return result;
		}

		/// <summary>
		/// Writes a setting by name. Boolean settings keep their current value as the fallback
		/// passed to the descriptor's parser, and XMLFormatting is handed to the formatting object.
		/// Unknown names go to the base class.
		/// </summary>
		protected override void cc(string A_0, string A_1)
		{
			if (SBStrUtils.__Global.StringEquals(A_0, "KeyName", true))
				this.KeyName = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "MimeType", true))
				this.MimeType = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedDataID", true))
				this.encryptedDataID = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyID", true))
				this.encryptedKeyID = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "KeyInfoID", true))
				this.keyInfoID = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyInfoID", true))
				this.encryptedKeyInfoID = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "KeyInfoCustomXML", true))
				this.keyInfoCustomXML = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyInfoCustomXML", true))
				this.encryptedKeyInfoCustomXML = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptionPrefix", true))
				this.encryptionPrefix = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "SignaturePrefix", true))
				this.signaturePrefix = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyXMLElement", true))
				this.encryptedKeyXMLElement = sbx200hj.pw.a.b(A_1);
			else if (SBStrUtils.__Global.StringEquals(A_0, "EncryptedKeyOnly", true))
				this.encryptedKeyOnly = ((sbx200kg.li)sbx200hj.pw.a).a(A_1, this.encryptedKeyOnly);
			else if (SBStrUtils.__Global.StringEquals(A_0, "WriteBOM", true))
				this.WriteBOM = ((sbx200kg.li)sbx200hj.pw.a).a(A_1, this.WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(A_0, "XMLFormatting", true))
				this.formatting.a(sbx200hj.pw.a.b(A_1));
			else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
				this.TempPath = sbx200hj.pw.a.b(A_1);
			else
				base.cc(A_0, A_1);
		}

		[sbx200ji]
		protected string KeyName
		{
			get
			{
				return this.p();
			}
			set
			{
				this.c(value);
			}
		}

		[sbx200ji]
		protected string MimeType
		{
			get
			{
				return this.r();
			}
			set
			{
				this.d(value);
			}
		}

		[sbx200ji]
		protected bool WriteBOM
		{
			get
			{
				return this.s();
			}
			set
			{
				this.a(value);
			}
		}

		[sbx200ji]
		protected string TempPath
		{
			get
			{
				return this.t();
			}
			set
			{
				this.e(value);
			}
		}

		/// <summary>
		/// Both pass the shared descriptor to the static helpers, which forward it to sbx200t.
		/// </summary>
		public static void e()
		{
			b((sbx200t.lj)sbx200hj.pw.a);
		}

		public static void c()
		{
			a((sbx200t.lj)sbx200hj.pw.a);
		}

		/// <summary>
		/// Fails fast on conflicting inputs, a bad key or a missing key-encryption source. It then
		/// builds the encryptor, loads the input, encrypts into a fresh DOM and saves. The finally
		/// block releases every helper and restores encryptedDataType.
		/// </summary>
		[sbx200jg("Encrypt")]
		public void ao()
		{
			SBXMLEnc.TElXMLEncryptor encryptor;
			SBXMLSec.TElXMLFormatter formatter;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyData;
			SBXMLSec.TElXMLKeyInfoSymmetricData kekData;
			SBXMLSec.TElXMLKeyInfoX509Data certData;
			int keySize;
			int ivSize;
			short method;
			SBXMLCore.TElXMLDOMNode node;
			SBXMLCore.TElXMLDOMElement element;

			// Any document left from an earlier call is released before validation, so a
			// validation failure does not keep stale content.
			object item = this.document;
			sbx200jo.a(ref item);
			this.document = (SBXMLCore.TElXMLDOMDocument)item;

			// An input source is required unless external data is encrypted with no XMLNode; in
			// that case the encrypted data may become the whole document. A file together with a
			// stream is rejected.
			if (this.encryptedDataType != DataTypeExternal || !sbx200jo.y(this.xmlNode))
			{
				int inputLength = this.inputBytes != null ? this.inputBytes.Length : 0;
				if (sbx200jo.y(this.inputFile) && this.inputStream == null && inputLength == 0)
					sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
				if (!sbx200jo.y(this.inputFile) && this.inputStream != null)
					sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!sbx200jo.y(this.inputFile) && !System.IO.File.Exists(this.inputFile))
				sbx200jo.b(39845889, "The input file does not exist");
			if (!sbx200jo.y(this.outputFile) && this.outputStream != null)
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			// Key-only output cannot be combined with the external data type.
			if (this.encryptedKeyOnly && this.encryptedDataType == DataTypeExternal)
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");

			// Example: the default code selects AES with keySize 32, so below ivSize is 16, a
			// missing key is generated as 256 bits, and a 24-byte key is rejected.
			method = MethodTripleDES;
			keySize = 0;
			switch (this.encryptionMethod)
			{
				case 28677:
					method = MethodAES;
					keySize = 16;
					break;
				case 28678:
					method = MethodAES;
					keySize = 24;
					break;
				case 28679:
					method = MethodAES;
					keySize = 32;
					break;
				case 28697:
					method = MethodCamellia;
					keySize = 16;
					break;
				case 28698:
					method = MethodCamellia;
					keySize = 24;
					break;
				case 28699:
					method = MethodCamellia;
					keySize = 32;
					break;
				case 28674:
					method = MethodDES;
					keySize = 8;
					break;
				case 28675:
					method = MethodTripleDES;
					keySize = 24;
					break;
				case 28673:
					method = MethodRC4;
					keySize = 16;
					break;
				case 28704:
					method = MethodSEED;
					keySize = 16;
					break;
				default:
					sbx200jo.b(1048578, "Unsupported encryption algorithm");
					break;
			}

			// DES and TripleDES use an 8-byte IV; every other method here uses 16 bytes.
			if (method == MethodTripleDES || method == MethodDES)
				ivSize = 8;
			else
				ivSize = 16;

			// An empty key is allowed only when EncryptKey is set, because a key is then generated
			// and wrapped into the output.
			int keyLength = this.encryptionKey != null ? this.encryptionKey.Length : 0;
			if (keyLength == 0)
			{
				if (!this.encryptKey)
					sbx200jo.b(1048578, "No encryption key provided");
			}
			else if (method == MethodRC4)
			{
				if (keyLength > 32)
					sbx200jo.b(1048578, "Encryption key has invalid length, or invalid encryption method is used");
			}
			else if (keyLength != keySize)
			{
				sbx200jo.b(1048578, "Encryption key has invalid length, or invalid encryption method is used");
			}

			// The length check above has already run against plain AES; GCM only changes the
			// method value, and any non-AES method with GCM fails.
			if (this.useGCM)
			{
				if (method == MethodAES)
					method = MethodAESGCM;
				else
					sbx200jo.b(1048578, "The chosen encryption method does not support GCM");
			}

			// Transport mode needs a certificate; the other mode needs a non-empty key-encryption
			// key.
			if (this.encryptKey)
			{
				if (this.keyEncryptionType == KeyEncryptionTransport)
				{
					if (this.keyEncryptionCertificate == null)
						sbx200jo.b(1048578, "No key encryption certificate has been provided");
				}
				else
				{
					int kekLength = this.keyEncryptionKey != null ? this.keyEncryptionKey.Length : 0;
					if (kekLength == 0)
						sbx200jo.b(1048578, "Key encryption key is empty");
				}
			}

			// OutputBytes is cleared first, so after a failed run it does not hold the result of
			// an earlier one.
			this.outputBytes = sbx200jo.h();
			kekData = null;
			certData = null;
			// Key-only mode overwrites encryptedDataType, so the caller's value is saved here and
			// restored in the finally block.
			short savedDataType = this.encryptedDataType;
			// A new empty document is used, and LoadDocument fills it only when input is present.
			this.document = new SBXMLCore.TElXMLDOMDocument();
			keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
			encryptor = new SBXMLEnc.TElXMLEncryptor((SBBaseClasses.Component)null);
			try
			{
				encryptor.EncryptionMethod = method;
				encryptor.EncryptKey = this.encryptKey;
				encryptor.KeyName = this.keyName;
				encryptor.EncryptedDataType = this.encryptedDataType;
				int currentKeyLength = this.encryptionKey != null ? this.encryptionKey.Length : 0;
				// A generated key is written back to encryptionKey so the caller can read it
				// afterwards; a later call then reuses it instead of generating a new one.
				if (currentKeyLength == 0)
				{
					keyData.Key.Generate(keySize * 8);
					this.encryptionKey = keyData.Key.Key;
				}
				else
				{
					keyData.Key.Key = this.encryptionKey;
				}
				// A new IV is generated on every call, even when the key is supplied.
				keyData.Key.GenerateIV(ivSize * 8);
				encryptor.KeyData = keyData;
				if (this.encryptKey)
				{
					encryptor.KeyEncryptionType = this.keyEncryptionType;
					encryptor.KeyTransportMethod = this.keyTransportMethod;
					encryptor.KeyWrapMethod = this.keyWrapMethod;
					// The certificate is cloned into the key-info object, so releasing certData in
					// the finally block leaves keyEncryptionCertificate intact.
					if (this.keyEncryptionType == KeyEncryptionTransport)
					{
						certData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
						certData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
						this.keyEncryptionCertificate.NativeCertificate.Clone(certData.Certificate, true);
						encryptor.KeyEncryptionKeyData = certData;
					}
					else
					{
						kekData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
						kekData.Key.Key = this.keyEncryptionKey;
						encryptor.KeyEncryptionKeyData = kekData;
					}
				}
				// Both hooks see the encryptor's output while Save builds the XML, so formatting
				// and owner callbacks run during the branches below.
				encryptor.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);
				encryptor.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);

				bool loadInput;
				// The input is loaded unless external data is encrypted with no XMLNode, file or
				// stream, and InputBytes is empty. Then the document stays empty and
				// DocumentElement is null below.
				if (this.encryptedDataType != DataTypeExternal || !sbx200jo.y(this.xmlNode) || !sbx200jo.y(this.inputFile) || this.inputStream != null)
				{
					loadInput = true;
				}
				else
				{
					int inputLength = this.inputBytes != null ? this.inputBytes.Length : 0;
					loadInput = inputLength != 0;
				}
				if (loadInput)
					this.LoadDocument();

				try
				{
					// Only an EncryptedKey is produced here: the data type is forced to external
					// with empty data, and the key element is inserted under
					// EncryptedKeyXMLElement. The component's EncryptedDataType is restored
					// afterwards.
					if (this.encryptedKeyOnly)
					{
						if (!this.encryptKey)
							sbx200jo.b(1048578, "Encryption key has invalid length, or invalid encryption method is used");
						// The element that will receive the EncryptedKey is looked up by
						// EncryptedKeyXMLElement using the XPath namespaces; a miss raises an
						// error naming the expression.
						node = sbx200ky.c(this.document, this.encryptedKeyXMLElement, this.xpathNamespaces);
						if (node == null)
							sbx200jo.b(39845896, "XML element not found: " + this.encryptedKeyXMLElement);
						this.formatting.a(node, (SBXMLCore.TElXMLDOMNode)null);
						this.encryptedDataType = DataTypeExternal;
						encryptor.EncryptedDataType = DataTypeExternal;
						// Encrypting an empty array still prepares the EncryptedKey that carries
						// the content key.
						encryptor.Encrypt(SBUtils.__Global.EmptyArray());
						// IDs and prefixes must be set before the key element is built so that
						// they appear in it.
						this.a(encryptor.EncryptedData);
						formatter = new SBXMLSec.TElXMLFormatter();
						formatter.OnFormatText = new SBXMLSec.TSBXMLFormatTextEvent(this.HandleFormatText);
						formatter.OnFormatElement = new SBXMLSec.TSBXMLFormatElementEvent(this.HandleFormatElement);
						try
						{
							// Only the EncryptedKey child is written, through its own formatter,
							// so the same format handlers still apply; the namespace prefixes are
							// then declared on that element.
							element = SBXMLCore.TElXMLCustomFormatter.AppendElement(formatter, (SBXMLCore.TElXMLDOMElement)null, (SBXMLCore.TElXMLCustomElement)encryptor.EncryptedData.EncryptedKey, this.document);
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
							if (!sbx200jo.y(this.encryptedKeyInfoCustomXML))
								sbx200ky.a(element, this.encryptedKeyInfoCustomXML);
						}
						finally
						{
							item = formatter;
							sbx200jo.a(ref item);
							formatter = (SBXMLSec.TElXMLFormatter)item;
						}
						// The new element goes in front of a trailing text node whose value passes
						// the emptiness check, so any closing indentation stays last; otherwise it
						// is appended.
						if (node.LastChild != null && node.LastChild.NodeType == 3 && sbx200jo.y(sbx200jo.v(node.LastChild.NodeValue)))
							node.InsertBefore(element, node.LastChild);
						else
							node.AppendChild(element);
					}
					else if (encryptor.EncryptedDataType == DataTypeExternal)
					{
						// Without XMLNode the encrypted data is attached to the root element, or
						// to the document itself when there is none.
						if (!sbx200jo.y(this.xmlNode))
						{
							node = sbx200ky.c(this.document, this.xmlNode, this.xpathNamespaces);
							if (node == null)
								sbx200jo.b(39845896, "XML element not found: " + this.xmlNode);
						}
						else
						{
							node = this.document.DocumentElement;
						}
						this.formatting.a(node, (SBXMLCore.TElXMLDOMNode)null);
						encryptor.MimeType = this.mimeType;
						encryptor.Encrypt(this.externalData);
						// IDs and prefixes must be applied before Save builds the XML; b runs only
						// after Save, because it moves and extends the saved elements.
						this.a(encryptor.EncryptedData);
						element = encryptor.Save(this.document);
						this.b(encryptor.EncryptedData);
						if (node == null)
						{
							this.document.AppendChild(element);
						}
						else if (node.LastChild != null && node.LastChild.NodeType == 3 && sbx200jo.y(sbx200jo.v(node.LastChild.NodeValue)))
						{
							node.InsertBefore(element, node.LastChild);
						}
						else
						{
							node.AppendChild(element);
						}
					}
					else
					{
						// Element mode looks up an element and replaces it; content mode looks up
						// any node through sbx200ky.b and replaces what it holds.
						if (encryptor.EncryptedDataType == DataTypeElement)
						{
							node = sbx200ky.c(this.document, this.xmlNode, this.xpathNamespaces);
							if (node == null)
								sbx200jo.b(39845896, "XML element not found: " + this.xmlNode);
							this.formatting.a(node.ParentNode, node);
						}
						else
						{
							// In content mode formatting is anchored on the node itself, while
							// element mode above anchors it on the parent with the node as
							// reference.
							node = sbx200ky.b(this.document, this.xmlNode, this.xpathNamespaces);
							if (node == null)
								sbx200jo.b(39845896, "XML node not found: " + this.xmlNode);
							this.formatting.a(node, (SBXMLCore.TElXMLDOMNode)null);
						}
						encryptor.Encrypt(node);
						this.a(encryptor.EncryptedData);
						element = encryptor.Save(this.document);
						this.b(encryptor.EncryptedData);
						// Content of an element is replaced by removing every child and appending
						// the EncryptedData; a non-element node is swapped out in its parent.
						if (encryptor.EncryptedDataType == DataTypeElement)
						{
							node.ParentNode.ReplaceChild(element, node);
						}
						else if (node is SBXMLCore.TElXMLDOMElement)
						{
							while (node.LastChild != null)
							{
								node.RemoveChild(node.LastChild);
							}
							node.AppendChild(element);
						}
						else
						{
							node.ParentNode.ReplaceChild(element, node);
						}
					}
				}
				catch (sbx200n)
				{
					// Errors of type sbx200n pass through unchanged; every other exception is
					// wrapped with an encryption-failure message.
					throw;
				}
				catch (System.Exception e)
				{
					sbx200ki.a(e, "Failed to encrypt data");
				}
				// Runs only when no exception left the encryption branches, so nothing is written
				// after a failure.
				this.SaveDocument();
			}
			finally
			{
				// Each helper is passed to sbx200jo.a, even on failure; kekData or certData may
				// still be null when that mode was not used.
				item = keyData;
				sbx200jo.a(ref item);
				keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)item;
				item = kekData;
				sbx200jo.a(ref item);
				kekData = (SBXMLSec.TElXMLKeyInfoSymmetricData)item;
				item = certData;
				sbx200jo.a(ref item);
				certData = (SBXMLSec.TElXMLKeyInfoX509Data)item;
				item = encryptor;
				sbx200jo.a(ref item);
				encryptor = (SBXMLEnc.TElXMLEncryptor)item;
				// Restoring here undoes the key-only override whether or not the call succeeded.
				this.encryptedDataType = savedDataType;
				item = this.document;
				sbx200jo.a(ref item);
				this.document = (SBXMLCore.TElXMLDOMDocument)item;
			}
		}

		public string InputFile
		{
			get
			{
				return this.h();
			}
			set
			{
				this.a(value);
			}
		}

		public string OutputFile
		{
			get
			{
				return this.j();
			}
			set
			{
				this.b(value);
			}
		}

		public System.IO.Stream InputStream
		{
			get
			{
				return this.k();
			}
			set
			{
				this.a(value);
			}
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				return this.m();
			}
			set
			{
				this.b(value);
			}
		}

		public byte[] InputBytes
		{
			get
			{
				return this.n();
			}
			set
			{
				this.a(value);
			}
		}

		public byte[] OutputBytes
		{
			get
			{
				return this.o();
			}
		}

		public byte[] ExternalData
		{
			get
			{
				return this.u();
			}
			set
			{
				this.b(value);
			}
		}

		public string XMLNode
		{
			get
			{
				return this.w();
			}
			set
			{
				this.g(value);
			}
		}

		public sbx200ge XPathNamespaces
		{
			get
			{
				return this.x();
			}
			set
			{
				this.a(value);
			}
		}

		public string Encoding
		{
			get
			{
				return this.v();
			}
			set
			{
				this.f(value);
			}
		}

		[sbx200jl("XMLEncryptedDataType")]
		public int EncryptedDataType
		{
			get
			{
				return this.y();
			}
			set
			{
				this.a(value);
			}
		}

		public string EncryptionMethod
		{
			get
			{
				return this.z();
			}
			set
			{
				this.h(value);
			}
		}

		public bool UseGCM
		{
			get
			{
				return this.aa();
			}
			set
			{
				this.b(value);
			}
		}

		public bool EncryptKey
		{
			get
			{
				return this.ab();
			}
			set
			{
				this.c(value);
			}
		}

		[sbx200jl("XMLKeyEncryptionType")]
		public int KeyEncryptionType
		{
			get
			{
				return this.ac();
			}
			set
			{
				this.b(value);
			}
		}

		[sbx200jl("XMLKeyTransportMethod")]
		public int KeyTransportMethod
		{
			get
			{
				return this.ad();
			}
			set
			{
				this.c(value);
			}
		}

		public string KeyWrapMethod
		{
			get
			{
				return this.ae();
			}
			set
			{
				this.i(value);
			}
		}

		public byte[] EncryptionKey
		{
			get
			{
				return this.af();
			}
			set
			{
				this.c(value);
			}
		}

		public sbx200w KeyEncryptionCertificate
		{
			get
			{
				return this.ag();
			}
			set
			{
				this.a(value);
			}
		}

		public byte[] KeyEncryptionKey
		{
			get
			{
				return this.ah();
			}
			set
			{
				this.d(value);
			}
		}

		public override sbx200t.lj cd()
		{
			return sbx200hj.pw.a;
		}

		public static void b(sbx200t.lj A_0)
		{
			sbx200t.b(A_0);
		}

		public static void a(sbx200t.lj A_0)
		{
			sbx200t.a(A_0);
		}

		/// <summary>
		/// Copies the prefixes and any non-empty ID settings onto the encrypted-data object; empty
		/// ID strings leave the encryptor's own values untouched.
		/// </summary>
		public void a(SBXMLEnc.TElXMLEncryptedData A_0)
		{
			A_0.EncryptionPrefix = sbx200ky.a(this.encryptionPrefix);
			A_0.SignaturePrefix = sbx200ky.a(this.signaturePrefix);
			if (!sbx200jo.y(this.encryptedDataID))
				A_0.ID = this.encryptedDataID;
			if (!sbx200jo.y(this.encryptedKeyID))
				A_0.EncryptedKey.ID = this.encryptedKeyID;
			if (!sbx200jo.y(this.keyInfoID))
				A_0.KeyInfo.ID = this.keyInfoID;
			if (!sbx200jo.y(this.encryptedKeyInfoID))
				A_0.EncryptedKey.KeyInfo.ID = this.encryptedKeyInfoID;
		}

		/// <summary>
		/// Must run after Save has built the XML elements. It moves the EncryptedKey element and
		/// appends the configured custom XML to the saved elements.
		/// </summary>
		public void b(SBXMLEnc.TElXMLEncryptedData A_0)
		{
			// The EncryptedKey element is detached from its place in the EncryptedData and
			// appended under the element found through EncryptedKeyXMLElement in the same
			// document.
			if (!sbx200jo.y(this.encryptedKeyXMLElement) && A_0.EncryptedKey.XMLElement != null)
			{
				SBXMLCore.TElXMLDOMNode target = sbx200ky.c(this.document, this.encryptedKeyXMLElement, this.xpathNamespaces);
				if (target == null)
					sbx200jo.b(39845896, "XML element not found: " + this.encryptedKeyXMLElement);
				target.AppendChild(A_0.EncryptedKey.XMLElement.ParentNode.DetachChild(A_0.EncryptedKey.XMLElement));
			}
			// Custom KeyInfo XML goes to the EncryptedData element and custom encrypted-key XML to
			// the EncryptedKey element, each only when that element exists.
			if (A_0.XMLElement != null && !sbx200jo.y(this.keyInfoCustomXML))
				sbx200ky.a(A_0.XMLElement, this.keyInfoCustomXML);
			if (A_0.EncryptedKey.XMLElement != null && !sbx200jo.y(this.encryptedKeyInfoCustomXML))
				sbx200ky.a(A_0.EncryptedKey.XMLElement, this.encryptedKeyInfoCustomXML);
		}
	}
}
