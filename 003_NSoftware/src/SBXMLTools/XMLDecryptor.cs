/*
 * Decrypts the XML Encryption EncryptedData elements in a document and writes the result back out.
 * Decrypt checks the input and output settings, loads the document through LoadDocument, and
 * selects the elements to process. For each element it reads the element's parameters into this
 * component's fields and collects its KeyInfo, then asks the event handler for key material and
 * retries on two specific failure codes. Each element is replaced by its decrypted content, or
 * removed when the content is external data. SaveDocument runs only if a root element remains, and
 * the document is freed again before Decrypt returns.
 */
using System;
using System.IO;
using SBX509;
using SBXMLCore;
using SBXMLSec;
using SBXMLEnc;
namespace SBXMLTools {
	/// <summary>
	/// Decrypts the xenc:EncryptedData elements of an XML document read from a file, a stream or a byte array.
	/// </summary>
	[SBJavaImplementation("XMLDecryptor", 1801, "")]
	public class XMLDecryptor : SBXMLBase {
		/// <summary>
		/// Singleton registry entry that lets ComponentRegistry create XMLDecryptor instances and
		/// report their type. The constructor is protected, so Instance is the only object of this
		/// class.
		/// </summary>
		public class DecryptorClassInfo : SBXMLBase.ComponentClassInfo {
			public static readonly DecryptorClassInfo Instance = new DecryptorClassInfo();
			
			protected DecryptorClassInfo() {
			}
			public override Type GetComponentType() {
				return typeof( XMLDecryptor );
			}
			public override Object CreateComponent( Object owner, Object context ) {
				return new XMLDecryptor( owner, context );
			}
			public override void RegisterClass() {
				XMLDecryptor.RegisterClassInfo( (ComponentRegistry.ClassInfo) this );
			}
			public override void UnregisterClass() {
				XMLDecryptor.UnregisterClassInfo( (ComponentRegistry.ClassInfo) this );
			}
		}
		
		/// <summary>
		/// An owner that does not implement IXMLDecryptor leaves eventHandler null. In that case no
		/// events fire, and RequestDecryptionInfo always reports cancel, so the first decryption
		/// failure is final.
		/// </summary>
		protected void AssignEvents( Object owner ) {
			if ( owner is IXMLDecryptor ) {
				eventHandler = (IXMLDecryptor) owner;
			}
		}
		
		/// <summary>
		/// A non-empty InputFile takes precedence over InputStream and InputBytes. Decrypt already
		/// rejects a file and a stream set together, but a file together with bytes is allowed and
		/// the bytes are then ignored.
		/// </summary>
		protected void LoadDocument() {
			try {
				DoInternalEvent( 0, "XMLDecryptor.BeforeOpenDocument.XMLDocument", (Object) document );
				if ( !CommonUtils.IsEmpty( inputFile ) ) {
					document.LoadFromFile( inputFile, encoding, true );
				}
				else {
					Stream input;
					if ( inputStream == null ) {
						input = ComponentUtils.OpenBytesStream( inputBytes );
					}
					else {
						input = inputStream;
					}
					try {
						document.LoadFromStream( input, encoding, true );
					}
					finally {
						// Only the temporary stream built from InputBytes is freed here; a stream
						// supplied by the caller is left open and stays owned by the caller.
						if (( (Object) input != (Object) inputStream )) {
							Object obj = input;
							CommonUtils.FreeAndNil( ref obj );
							input = (Stream) obj;
						}
					}
					
				}
				DoInternalEvent( 0, "XMLDecryptor.AfterLoadDocument.XMLDocument", (Object) document );
				
			}
			catch ( Exception ex ) {
				// Any load failure is rethrown wrapped with this message, so the AfterLoadDocument
				// event is skipped.
				ComponentUtils.RaiseWrapped( ex, "Failed to load the file" );
			}
			
		}
		
		/// <summary>
		/// Output goes to OutputFile if it is set, otherwise to OutputStream. If neither is set,
		/// the document goes to a temporary MemoryStream whose contents become OutputBytes.
		/// </summary>
		protected void SaveDocument() {
			try {
				DoInternalEvent( 0, "XMLDecryptor.BeforeSaveDocument.XMLDocument", (Object) document );
				document.WriteBOM = writeBOM;
				if ( !CommonUtils.IsEmpty( outputFile ) ) {
					document.SaveToFile( outputFile, (short)0, encoding );
				}
				else {
					Stream output;
					if ( outputStream == null ) {
						output = new MemoryStream();
					}
					else {
						output = outputStream;
					}
					try {
						document.SaveToStream( output, (short)0, encoding );
						// OutputBytes is filled only in the MemoryStream case; when a file or a
						// caller's stream is used, it keeps the empty array that Decrypt assigned.
						if ( outputStream == null ) {
							outputBytes = ComponentUtils.ReadStreamBytes( output );
						}
					}
					finally {
						if (( (Object) output != (Object) outputStream )) {
							Object obj = output;
							CommonUtils.FreeAndNil( ref obj );
							output = (Stream) obj;
						}
					}
					
				}
				
			}
			catch ( Exception ex ) {
				ComponentUtils.RaiseWrapped( ex, "Failed to save the file" );
			}
			
		}
		
		/// <summary>
		/// Rebuilds both the KeyInfo list and KeyInfoCertificates from the given KeyInfo, so they
		/// describe only the element being decrypted. Certificates come from the Certificate and
		/// CertStorage of every X509Data item; items of other kinds add nothing here.
		/// </summary>
		protected void LoadKeyInfo( TElXMLKeyInfo source ) {
			keyInfo.LoadFromKeyInfo( source );
			keyInfoCertificates.Clear();
			TElXMLKeyInfoItem item;
			TElXMLKeyInfoX509Data x509Data;
			int i;
			int lastIndex = (int)( source.Count - 1 );
			for ( i = 0; i <= lastIndex; ++i ) {
				item = source[ i ];
				if ( item is TElXMLKeyInfoX509Data ) {
					x509Data = ( item as TElXMLKeyInfoX509Data );
					if ( x509Data.Certificate != null ) {
						CertificateUtils.AddCertificates( x509Data.Certificate, keyInfoCertificates, false, true );
					}
					if ( x509Data.CertStorage != null ) {
						CertificateUtils.AddCertificates( x509Data.CertStorage, keyInfoCertificates, false, true );
					}
				}
			}
			
		}
		
		
		/// <summary>
		/// Returns the cancel flag for the retry loop in Decrypt. The flag starts as true, so a
		/// handler that does not change it makes the next failure raise. A handler that sets it to
		/// false, normally after setting new key properties, allows another attempt.
		/// </summary>
		protected bool RequestDecryptionInfo() {
			Boolean[] cancelRef;
			Boolean result;
			if ( eventHandler == null ) {
				result = true;
				return result;
			}
			cancelRef = CommonUtils.CreateBoolRef( true );
			eventHandler.FireDecryptionInfoNeeded( cancelRef );
			result = CommonUtils.GetBoolRef( cancelRef );
			return result;
		}
		
		public string GetInputFile() {
			String result = inputFile;
			return result;
		}
		
		public void SetInputFile( string value ) {
			inputFile = value;
		}
		
		public string GetOutputFile() {
			String result = outputFile;
			return result;
		}
		
		public void SetOutputFile( string value ) {
			outputFile = value;
		}
		
		public Stream GetInputStream() {
			Stream result = inputStream;
			return result;
		}
		
		public void SetInputStream( Stream value ) {
			inputStream = value;
		}
		
		public Stream GetOutputStream() {
			Stream result = outputStream;
			return result;
		}
		
		public void SetOutputStream( Stream value ) {
			outputStream = value;
		}
		
		public byte[] GetInputBytes() {
			Byte[] result = inputBytes;
			return result;
		}
		
		public void SetInputBytes( byte[] value ) {
			// Input bytes are stored through CommonUtils.CloneArray, unlike the plain reference
			// assignment used for the streams.
			inputBytes = CommonUtils.CloneArray( value );
		}
		
		public byte[] GetOutputBytes() {
			Byte[] result = outputBytes;
			return result;
		}
		
		public string GetKeyName() {
			String result = keyName;
			return result;
		}
		
		public string GetMimeType() {
			String result = mimeType;
			return result;
		}
		
		public bool GetWriteBOM() {
			Boolean result = writeBOM;
			return result;
		}
		
		public void SetWriteBOM( bool value ) {
			writeBOM = value;
		}
		
		public string GetTempPath() {
			String result = tempPath;
			return result;
		}
		
		public void SetTempPath( string value ) {
			tempPath = value;
		}
		
		public byte[] GetExternalData() {
			Byte[] result = externalData;
			return result;
		}
		
		public void SetExternalData( byte[] value ) {
			externalData = ByteUtils.Clone( value );
		}
		
		public string GetEncoding() {
			String result = encoding;
			return result;
		}
		
		public void SetEncoding( string value ) {
			encoding = value;
		}
		
		public string GetXMLElement() {
			String result = xmlElement;
			return result;
		}
		
		public void SetXMLElement( string value ) {
			xmlElement = value;
		}
		
		public XMLNamespaces GetXPathNamespaces() {
			XMLNamespaces result = xpathNamespaces;
			return result;
		}
		
		/// <summary>
		/// A new non-null value is loaded into the internally owned namespaces object, and
		/// xpathNamespaces then points at that object, not the caller's. Passing back the object
		/// returned by the getter is therefore a no-op. Null clears the internal map, so selection
		/// by XMLElement then uses no prefixes.
		/// </summary>
		public void SetXPathNamespaces( XMLNamespaces value ) {
			if (( (Object) value != (Object) xpathNamespaces )) {
				if ( value != null ) {
					namespaces.Assign( value );
					xpathNamespaces = namespaces;
				}
				else {
					namespaces.Clear();
					xpathNamespaces = null;
				}
			}
			
		}
		
		/// <summary>
		/// Normalises the stored type to 0, 1 or 2; any other value reads as 0. Decrypt treats 2 as
		/// external data and 1 as a node list.
		/// </summary>
		public int GetEncryptedDataType() {
			switch ( encryptedDataType ) {
				case 1: 
					return 1;
				case 2: 
					return 2;
				default: 
					return 0;
			}
		}
		
		public string GetEncryptionMethod() {
			string result = AlgorithmUtils.GetEncryptionMethodName( encryptionAlgorithm );
			return result;
		}
		
		public bool GetUseGCM() {
			Boolean result = useGCM;
			return result;
		}
		
		public bool GetEncryptKey() {
			Boolean result = encryptKey;
			return result;
		}
		
		/// <summary>
		/// Only 1 is passed through; any other stored value reads as 0. In Decrypt, 0 selects the
		/// certificate path and any other value the symmetric key path.
		/// </summary>
		public int GetKeyEncryptionType() {
			if ( keyEncryptionType == 1 ) {
				return 1;
			}
			return 0;
		}
		
		
		public int GetKeyTransportMethod() {
			if ( keyTransportMethod == 1 ) {
				return 1;
			}
			return 0;
		}
		
		
		public string GetKeyWrapMethod() {
			string result = XMLUtils.GetKeyWrapMethodName( keyWrapMethod );
			return result;
		}
		
		public XMLKeyInfoList GetKeyInfo() {
			XMLKeyInfoList result = keyInfo;
			return result;
		}
		
		public XMLkeyInfoCertificates GetKeyInfoCertificates() {
			XMLkeyInfoCertificates result = keyInfoCertificates;
			return result;
		}
		
		public byte[] GetDecryptionKey() {
			Byte[] result = decryptionKey;
			return result;
		}
		
		public void SetDecryptionKey( byte[] value ) {
			decryptionKey = ByteUtils.Clone( value );
		}
		
		public XMLCertificate GetKeyDecryptionCertificate() {
			XMLCertificate result = keyDecryptionCertificate;
			return result;
		}
		
		
		/// <summary>
		/// Setting the same instance that is already held does nothing. Otherwise the held
		/// certificate is freed, and a non-null value is cloned into a new XMLCertificate that this
		/// component owns. Null leaves no certificate.
		/// </summary>
		public void SetKeyDecryptionCertificate( XMLCertificate value ) {
			if (( (Object) value == (Object) keyDecryptionCertificate )) {
				return;
			}
			Object obj = keyDecryptionCertificate;
			CommonUtils.FreeAndNil( ref obj );
			keyDecryptionCertificate = (XMLCertificate) obj;
			if ( value != null ) {
				keyDecryptionCertificate = new XMLCertificate();
				value.NativeCertificate.Clone( (TElX509Certificate) keyDecryptionCertificate.NativeCertificate, true );
			}
			
		}
		
		public byte[] GetKeyDecryptionKey() {
			Byte[] result = keyDecryptionKey;
			return result;
		}
		
		public void SetKeyDecryptionKey( byte[] value ) {
			keyDecryptionKey = ByteUtils.Clone( value );
		}
		
		public XMLCrypto GetExternalCrypto() {
			XMLCrypto result = externalCrypto;
			return result;
		}
		
		/// <summary>
		/// Reserved data always reads as an empty array, and its setter ignores the value.
		/// </summary>
		public byte[] GetReservedData() {
			Byte[] result = CommonUtils.EmptyArray();
			return result;
		}
		
		public void SetReservedData( byte[] value ) {
			
		}
		
		
		
		/// <summary>
		/// Exposes four settings by name through the configuration interface and hands all other
		/// names to the base class. KeyName and MimeType can only be read here, since
		/// SetConfigProperty handles only WriteBOM and TempPath.
		/// </summary>
		protected override string GetConfigProperty( string name ) {
			string result;
			if ( SBStrUtils.__Global.StringEquals( name, "KeyName", true) ) {
				result = DecryptorClassInfo.Instance.FormatString( KeyName );
			}
			else if ( SBStrUtils.__Global.StringEquals( name, "MimeType", true) ) {
				result = DecryptorClassInfo.Instance.FormatString( MimeType );
			}
			else if ( SBStrUtils.__Global.StringEquals( name, "WriteBOM", true) ) {
				result = DecryptorClassInfo.Instance.FormatBool( WriteBOM );
			}
			else if ( SBStrUtils.__Global.StringEquals( name, "TempPath", true) ) {
				result = DecryptorClassInfo.Instance.FormatString( TempPath );
			}
			else {
				result = base.GetConfigProperty( name );
			}
			
			return result;
		}
		
		
		protected override void SetConfigProperty( string name, string value ) {
			if ( SBStrUtils.__Global.StringEquals( name, "WriteBOM", true) ) {
				WriteBOM = DecryptorClassInfo.Instance.ParseBool( value, WriteBOM );
			}
			else if ( SBStrUtils.__Global.StringEquals( name, "TempPath", true) ) {
				TempPath = DecryptorClassInfo.Instance.ParseString( value );
			}
			else {
				base.SetConfigProperty( name, value );
			}
			
		}
		
		[SBPropertyTag]
		protected string KeyName {
			get {
				return GetKeyName();
			}
		}
		
		[SBPropertyTag]
		protected string MimeType {
			get {
				return GetMimeType();
			}
		}
		
		[SBPropertyTag]
		protected bool WriteBOM {
			get {
				return GetWriteBOM();
			}
			set {
				SetWriteBOM( value );
			}
		}
		
		[SBPropertyTag]
		protected string TempPath {
			get {
				return GetTempPath();
			}
			set {
				SetTempPath( value );
			}
		}
		/// <summary>
		/// The constructor sets the defaults that Decrypt later overwrites per element. The initial
		/// encryptionAlgorithm is the same value that Decrypt assigns for the AES-256 CBC and GCM
		/// URIs. The license check runs last, after every field is initialised.
		/// </summary>
		public XMLDecryptor(Object owner, Object context) : base(owner, context) {
			AssignEvents( owner );
			inputFile = "";
			outputFile = "";
			inputStream = null;
			outputStream = null;
			externalData = CommonUtils.EmptyArray();
			xmlElement = "";
			encoding = "";
			keyName = "";
			mimeType = "";
			writeBOM = true;
			tempPath = "";
			encryptionAlgorithm = 28679;
			useGCM = false;
			encryptedDataType = 0;
			encryptKey = false;
			keyEncryptionType = 0;
			keyTransportMethod = 0;
			keyWrapMethod = 6;
			decryptionKey = CommonUtils.EmptyArray();
			keyDecryptionKey = CommonUtils.EmptyArray();
			keyDecryptionCertificate = null;
			namespaces = new XMLNamespaces();
			xpathNamespaces = null;
			document = null;
			keyInfo = new XMLKeyInfoList();
			keyInfoCertificates = new XMLkeyInfoCertificates();
			externalCrypto = new XMLCrypto();
			LicenseManager.GetInstance().CheckLicense();
		}
		
		/// <summary>
		/// Frees every object this component owns, including a document left over from a failed
		/// run, before the base class is destroyed.
		/// </summary>
		public override void Destroy() {
			object obj = keyInfoCertificates;
			CommonUtils.FreeAndNil( ref obj );
			keyInfoCertificates = (XMLkeyInfoCertificates) obj;
			obj = keyInfo;
			CommonUtils.FreeAndNil( ref obj );
			keyInfo = (XMLKeyInfoList) obj;
			obj = document;
			CommonUtils.FreeAndNil( ref obj );
			document = (TElXMLDOMDocument) obj;
			obj = namespaces;
			CommonUtils.FreeAndNil( ref obj );
			namespaces = (XMLNamespaces) obj;
			obj = keyDecryptionCertificate;
			CommonUtils.FreeAndNil( ref obj );
			keyDecryptionCertificate = (XMLCertificate) obj;
			obj = externalCrypto;
			CommonUtils.FreeAndNil( ref obj );
			externalCrypto = (XMLCrypto) obj;
			base.Destroy();
		}
		
		public static void Register() {
			RegisterClassInfo( (ComponentRegistry.ClassInfo) DecryptorClassInfo.Instance );
		}
		
		public static void Unregister() {
			UnregisterClassInfo( (ComponentRegistry.ClassInfo) DecryptorClassInfo.Instance );
		}
		
		[SBMethodTag("Decrypt")]
		public void Decrypt() {
			TElXMLDecryptor decryptor;
			TElXMLKeyInfoSymmetricData keyData, keyEncryptionKeyData;
			TElXMLKeyInfoX509Data certificateData;
			TElXMLDOMNode node;
			TElXMLDOMElement element;
			TElXMLNamespaceMap namespaceMap;
			TElXMLNodeSet nodes;
			string algorithm;
			int i, result, j;
			bool cancel;
			// Frees any document kept from an earlier call, so each run starts with a new DOM.
			Object obj = document;
			CommonUtils.FreeAndNil( ref obj );
			document = (TElXMLDOMDocument) obj;
			// Zero-length InputBytes counts as no input. With InputFile empty, InputStream null
			// and InputBytes empty, this raises before anything is loaded.
			if ( CommonUtils.IsEmpty( inputFile ) && inputStream == null && ( inputBytes == null || inputBytes.Length == 0 ) ) {
				CommonUtils.RaiseError( 1048578, "Neither input filename nor an input stream have been provided" );
			}
			if ( CommonUtils.IsEmpty( inputFile ) == false && ( inputStream != null ) ) {
				CommonUtils.RaiseError( 1048578, "Either input filename or input stream should be specified, but not both" );
			}
			if ( CommonUtils.IsEmpty( inputFile ) == false && !System.IO.File.Exists( inputFile ) ) {
				CommonUtils.RaiseError( 39845889, "The input file does not exist" );
			}
			if ( CommonUtils.IsEmpty( outputFile ) == false && ( outputStream != null ) ) {
				CommonUtils.RaiseError( 1048578, "Either output filename or output stream should be specified, but not both" );
			}
			// Reset before loading so that OutputBytes never holds a previous run's result.
			outputBytes = CommonUtils.EmptyArray();
			nodes = null;
			document = new TElXMLDOMDocument();
			try {
				LoadDocument();
				try {
					// With no XMLElement, every EncryptedData element in the XML Encryption
					// namespace is selected, using a namespace map that exists only for this
					// query. Otherwise XMLElement is evaluated with the prefixes held in
					// namespaces.
					if ( CommonUtils.IsEmpty( xmlElement ) ) {
						namespaceMap = new TElXMLNamespaceMap();
						try {
							namespaceMap.AddNamespace( "xenc",  "http://www.w3.org/2001/04/xmlenc#" );
							nodes = document.SelectNodes( "//xenc:EncryptedData", namespaceMap );
						}
						finally {
							obj = namespaceMap;
							CommonUtils.FreeAndNil( ref obj );
							namespaceMap = (TElXMLNamespaceMap) obj;
						}
						
					}
					else {
						nodes = XMLUtils.SelectNodes( document, xmlElement, namespaces );
					}
					// An empty result raises the same "no EncryptedData" error even when a custom
					// XMLElement expression was used.
					if (( (Object) nodes == null || nodes.Count == 0 )) {
						CommonUtils.RaiseError( 39845896, "XML document contains no xenc:EncryptedData element" );
					}
					int lastIndex = (int)( nodes.Count - 1 );
					for ( i = 0; i <= lastIndex; ++i ) {
						node = nodes[ i ];
						// Selected nodes that are not elements, such as attributes or text, are
						// skipped without error.
						if ( !( node is TElXMLDOMElement ) ) {
							continue;
						}
						element = ( node as TElXMLDOMElement );
						keyData = null;
						keyEncryptionKeyData = null;
						certificateData = null;
						// A fresh low-level decryptor is used for each element. Its parameters are
						// copied into the public fields, so after Decrypt those fields describe
						// the last element processed.
						decryptor = new TElXMLDecryptor( (SBBaseClasses.Component) null );
						try {
							decryptor.Load( element );
							externalData = CommonUtils.EmptyArray();
							encryptedDataType = decryptor.EncryptedDataType;
							keyName = decryptor.KeyName;
							mimeType = decryptor.MimeType;
							encryptKey = decryptor.EncryptKey;
							keyEncryptionType = decryptor.KeyEncryptionType;
							keyTransportMethod = decryptor.KeyTransportMethod;
							keyWrapMethod = decryptor.KeyWrapMethod;
							algorithm = decryptor.EncryptedData.EncryptionMethod.Algorithm;
							// The GCM URIs map to the same algorithm values as the CBC URIs of the
							// same key size, and only UseGCM tells them apart. For example,
							// aes128-gcm sets encryptionAlgorithm to 28677 and useGCM to true. Any
							// URI not listed raises.
							useGCM = false;
							if ( algorithm == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc" ) {
								encryptionAlgorithm = 28675;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmlenc#aes128-cbc" ) {
								encryptionAlgorithm = 28677;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmlenc#aes192-cbc" ) {
								encryptionAlgorithm = 28678;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmlenc#aes256-cbc" ) {
								encryptionAlgorithm = 28679;
							}
							else if ( algorithm == "http://www.w3.org/2009/xmlenc11#aes128-gcm" ) {
								encryptionAlgorithm = 28677;
								useGCM = true;
							}
							else if ( algorithm == "http://www.w3.org/2009/xmlenc11#aes192-gcm" ) {
								encryptionAlgorithm = 28678;
								useGCM = true;
							}
							else if ( algorithm == "http://www.w3.org/2009/xmlenc11#aes256-gcm" ) {
								encryptionAlgorithm = 28679;
								useGCM = true;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmlenc#des-cbc" ) {
								encryptionAlgorithm = 28674;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc" ) {
								encryptionAlgorithm = 28697;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc" ) {
								encryptionAlgorithm = 28698;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc" ) {
								encryptionAlgorithm = 28699;
							}
							else if ( algorithm == "http://www.w3.org/2001/04/xmldsig-more#arcfour" ) {
								encryptionAlgorithm = 28673;
							}
							else if ( algorithm == "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc" ) {
								encryptionAlgorithm = 28704;
							}
							else {
								CommonUtils.RaiseError( 39845895, "Unsupported encryption algorithm" );
							}
							// KeyInfo is loaded before the handler is called, so the handler can
							// use KeyInfo and KeyInfoCertificates to pick a key. When the data key
							// is itself encrypted, that is the KeyInfo of the EncryptedKey, not of
							// the data.
							if ( encryptKey ) {
								LoadKeyInfo( decryptor.EncryptedData.EncryptedKey.KeyInfo );
							}
							else {
								LoadKeyInfo( decryptor.EncryptedData.KeyInfo );
							}
							// Each pass first calls the handler, then reads the key properties
							// again, so any key set by the handler is used in the next attempt.
							while ( true ) {
								cancel = RequestDecryptionInfo();
								if ( encryptKey ) {
									// When the key is encrypted, key encryption type 0 takes the
									// key-decryption certificate, cloned into X509 key data. Any
									// other type takes KeyDecryptionKey as symmetric key data.
									// When the key is not encrypted, DecryptionKey is used
									// directly.
									if ( keyEncryptionType == 0 ) {
										certificateData = new TElXMLKeyInfoX509Data( true );
										certificateData.Certificate = new TElX509Certificate( (SBBaseClasses.TSBComponentBase) null );
										keyDecryptionCertificate.NativeCertificate.Clone( certificateData.Certificate, true );
										decryptor.KeyEncryptionKeyData = certificateData;
									}
									else {
										keyEncryptionKeyData = new TElXMLKeyInfoSymmetricData( true );
										keyEncryptionKeyData.Key.Key = keyDecryptionKey;
										decryptor.KeyEncryptionKeyData = keyEncryptionKeyData;
									}
									
								}
								else {
									keyData = new TElXMLKeyInfoSymmetricData( true );
									keyData.Key.Key = decryptionKey;
									decryptor.KeyData = keyData;
								}
								result = decryptor.Decrypt( document );
								if ( result == 0 ) {
									break;
								}
								// Only result 34096 with a direct key, or 34128 with an encrypted
								// key, leads to another attempt, and only if the handler cleared
								// cancel. Every other nonzero result raises with that code.
								if ( cancel || !( ( !decryptor.EncryptKey && result == 34096 ) || ( decryptor.EncryptKey && result == 34128 ) ) ) {
									CommonUtils.RaiseError( result, "Failed to decrypt data" );
								}
							}
							// External data is not put back into the tree. Its bytes go to
							// ExternalData and to the SaveExternalData event, and the
							// EncryptedData element is removed.
							if ( decryptor.EncryptedDataType == 2 ) {
								externalData = ByteUtils.Clone( decryptor.DecryptedData );
								if ( eventHandler != null ) {
									eventHandler.FireSaveExternalData( decryptor.DecryptedData );
								}
								element.ParentNode.RemoveChild( element );
							}
							else if ( decryptor.DecryptedNode != null ) {
								element.ParentNode.ReplaceChild( decryptor.DecryptedNode, element );
								// The decryptor's reference to the node is cleared once the node
								// has been placed in the document, before the decryptor is freed
								// below.
								decryptor.DecryptedNode = null;
							}
							else if ( decryptor.EncryptedDataType == 1 && decryptor.DecryptedNodeList != null ) {
								node = element.ParentNode;
								int lastNodeIndex = (int)( decryptor.DecryptedNodeList.Length - 1 );
								// Clones of the decrypted nodes are inserted in order before the
								// EncryptedData element, which is then removed. For example, nodes
								// A and B end up where the element was, in the order A, B.
								for ( j = 0; j <= lastNodeIndex; ++j ) {
									node.InsertBefore( decryptor.DecryptedNodeList[ j ].CloneNode( true ), element );
								}
								node.RemoveChild( element );
							}
							
						}
						finally {
							// Per-element helpers are freed even when decryption raises. If the
							// handler causes several retries, only the key data object from the
							// last attempt is still referenced here.
							obj = keyData;
							CommonUtils.FreeAndNil( ref obj );
							keyData = (TElXMLKeyInfoSymmetricData) obj;
							obj = keyEncryptionKeyData;
							CommonUtils.FreeAndNil( ref obj );
							keyEncryptionKeyData = (TElXMLKeyInfoSymmetricData) obj;
							obj = certificateData;
							CommonUtils.FreeAndNil( ref obj );
							certificateData = (TElXMLKeyInfoX509Data) obj;
							obj = decryptor;
							CommonUtils.FreeAndNil( ref obj );
							decryptor = (TElXMLDecryptor) obj;
						}
						
					}
				}
				catch ( SBComponentException ) {
					throw;
				}
				catch ( Exception ex ) {
					ComponentUtils.RaiseWrapped( ex, "Failed to decrypt data" );
				}
				
				// Nothing is written if removing an element left the document without a root, for
				// example when the root itself held external data.
				if ( document.DocumentElement != null ) {
					SaveDocument();
				}
			}
			finally {
				// The node set and the document are freed whether or not decryption succeeded, so
				// document is null after Decrypt returns.
				obj = nodes;
				CommonUtils.FreeAndNil( ref obj );
				nodes = (TElXMLNodeSet) obj;
				obj = document;
				CommonUtils.FreeAndNil( ref obj );
				document = (TElXMLDOMDocument) obj;
			}
			
		}
		
		public string InputFile {
			get {
				return GetInputFile();
			}
			set {
				SetInputFile( value );
			}
		}
		
		public string OutputFile {
			get {
				return GetOutputFile();
			}
			set {
				SetOutputFile( value );
			}
		}
		
		public Stream InputStream {
			get {
				return GetInputStream();
			}
			set {
				SetInputStream( value );
			}
		}
		
		public Stream OutputStream {
			get {
				return GetOutputStream();
			}
			set {
				SetOutputStream( value );
			}
		}
		
		public byte[] InputBytes {
			get {
				return GetInputBytes();
			}
			set {
				SetInputBytes( value );
			}
		}
		
		public byte[] OutputBytes {
			get {
				return GetOutputBytes();
			}
		}
		
		public byte[] ExternalData {
			get {
				return GetExternalData();
			}
			set {
				SetExternalData( value );
			}
		}
		
		public string XMLElement {
			get {
				return GetXMLElement();
			}
			set {
				SetXMLElement( value );
			}
		}
		
		public XMLNamespaces XPathNamespaces {
			get {
				return GetXPathNamespaces();
			}
			set {
				SetXPathNamespaces( value );
			}
		}
		
		public string Encoding {
			get {
				return GetEncoding();
			}
			set {
				SetEncoding( value );
			}
		}
		
		[SBEnumType("XMLEncryptedDataType")]
		public int EncryptedDataType {
			get {
				return GetEncryptedDataType();
			}
		}
		
		public string EncryptionMethod {
			get {
				return GetEncryptionMethod();
			}
		}
		
		public bool UseGCM {
			get {
				return GetUseGCM();
			}
		}
		
		public bool EncryptKey {
			get {
				return GetEncryptKey();
			}
		}
		
		[SBEnumType("XMLKeyEncryptionType")]
		public int KeyEncryptionType {
			get {
				return GetKeyEncryptionType();
			}
		}
		
		[SBEnumType("XMLKeyTransportMethod")]
		public int KeyTransportMethod {
			get {
				return GetKeyTransportMethod();
			}
		}
		
		public string KeyWrapMethod {
			get {
				return GetKeyWrapMethod();
			}
		}
		
		public byte[] DecryptionKey {
			get {
				return GetDecryptionKey();
			}
			set {
				SetDecryptionKey( value );
			}
		}
		
		public XMLKeyInfoList KeyInfo {
			get {
				return GetKeyInfo();
			}
		}
		
		public XMLkeyInfoCertificates KeyInfoCertificates {
			get {
				return GetKeyInfoCertificates();
			}
		}
		
		public XMLCrypto ExternalCrypto {
			get {
				return GetExternalCrypto();
			}
		}
		
		public XMLCertificate KeyDecryptionCertificate {
			get {
				return GetKeyDecryptionCertificate();
			}
			set {
				SetKeyDecryptionCertificate( value );
			}
		}
		
		public byte[] KeyDecryptionKey {
			get {
				return GetKeyDecryptionKey();
			}
			set {
				SetKeyDecryptionKey( value );
			}
		}
		
		[SBEventTag("OnDecryptionInfoNeeded")]
		public event EOnDecryptionInfoNeeded OnDecryptionInfoNeeded {
			add {
				onDecryptionInfoNeeded = Delegate.Combine( (Delegate) onDecryptionInfoNeeded, (Delegate) value ) as EOnDecryptionInfoNeeded;
			}
			remove {
				onDecryptionInfoNeeded = Delegate.Remove( (Delegate) onDecryptionInfoNeeded, (Delegate) value ) as EOnDecryptionInfoNeeded;
			}
		}
		[SBEventTag("OnSaveExternalData")]
		public event EOnSaveExternalData OnSaveExternalData {
			add {
				onSaveExternalData = Delegate.Combine( (Delegate) onSaveExternalData, (Delegate) value ) as EOnSaveExternalData;
			}
			remove {
				onSaveExternalData = Delegate.Remove( (Delegate) onSaveExternalData, (Delegate) value ) as EOnSaveExternalData;
			}
		}
		public override ComponentRegistry.ClassInfo GetClassInfo() {
			return XMLDecryptor.DecryptorClassInfo.Instance;
		}
		
		public static void RegisterClassInfo( ComponentRegistry.ClassInfo classInfo ) {
			ComponentRegistry.Register( classInfo );
		}
		
		public static void UnregisterClassInfo( ComponentRegistry.ClassInfo classInfo ) {
			ComponentRegistry.Unregister( classInfo );
		}
		
		/// <summary>
		/// Receives the DecryptionInfoNeeded and SaveExternalData notifications; it is set only
		/// when the owner implements IXMLDecryptor.
		/// </summary>
		protected IXMLDecryptor eventHandler = null;
		
		protected TElXMLDOMDocument document = null;
		
		protected string inputFile = null;
		
		protected string outputFile = null;
		
		protected Stream inputStream = null;
		
		protected Stream outputStream = null;
		
		protected byte[] inputBytes = null;
		
		protected byte[] outputBytes = null;
		
		protected string keyName = null;
		
		protected string mimeType = null;
		
		protected Boolean writeBOM = false;
		
		protected string tempPath = null;
		
		protected string encoding = null;
		
		protected byte[] externalData = null;
		
		protected string xmlElement = null;
		
		/// <summary>
		/// Owned namespace map that SetXPathNamespaces assigns into and that selection by
		/// XMLElement reads. xpathNamespaces is either this object or null.
		/// </summary>
		protected XMLNamespaces namespaces = null;

		protected XMLNamespaces xpathNamespaces = null;
		
		/// <summary>
		/// Algorithm value decoded from the last processed element's EncryptionMethod URI;
		/// GetEncryptionMethod turns it back into a name.
		/// </summary>
		protected int encryptionAlgorithm = 0;
		
		protected short encryptedDataType = (short)0;
		
		protected Boolean useGCM = false;
		
		protected Boolean encryptKey = false;
		
		protected short keyEncryptionType = (short)0;
		
		protected short keyTransportMethod = (short)0;
		
		protected short keyWrapMethod = (short)0;
		
		protected Byte[] decryptionKey = null;

		protected Byte[] keyDecryptionKey = null;
		
		/// <summary>
		/// Owned copy created by SetKeyDecryptionCertificate; it is used when an encrypted key has
		/// key encryption type 0.
		/// </summary>
		protected XMLCertificate keyDecryptionCertificate = null;
		
		protected XMLKeyInfoList keyInfo = null;
		
		protected XMLkeyInfoCertificates keyInfoCertificates = null;

		protected XMLCrypto externalCrypto = null;
		
		protected EOnDecryptionInfoNeeded onDecryptionInfoNeeded = null;
		
		protected EOnSaveExternalData onSaveExternalData = null;
	}
}
