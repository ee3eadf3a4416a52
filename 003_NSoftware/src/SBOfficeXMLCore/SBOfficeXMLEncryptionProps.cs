/*
 * Models the XML that describes how a package's encryption keys and parameters are stored. It has
 * two families: a list of key encryptors, whose password encryptor holds hash, cipher, salt and
 * encrypted verifier data, and a manifest encryption-data element built from algorithm,
 * key-derivation and start-key-generation parts. Each type follows the same cycle: LoadFromXML
 * clears the object, checks the element's local name and namespace, then reads attributes,
 * decoding byte data from Base64; SaveToXML creates a fresh element in the given document and
 * writes the fields back. Both methods store the element they worked on in FXMLElement, container
 * types free the children they own in Destroy, and the manifest types record edits through
 * FModified.
 */
using System;

using SBUtils;
using SBOfficeCommon;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// Ordered collection of key encryptors that owns its entries: Delete, Clear and Destroy free
	/// them. Callers must not free an encryptor after adding it, and must not keep using one after
	/// it is removed.
	/// </summary>
	public class TElOfficeXMLKeyEncryptors : SBXMLCore.TElXMLCustomElement
	{
		/// <summary>
		/// Add refuses null, while Insert passes its argument through unchecked; every other member
		/// treats each slot as a TElOfficeXMLKeyEncryptor.
		/// </summary>
		protected SBLists.ArrayList FKeyEncryptors;

		protected int GetCount()
		{
			var Result = FKeyEncryptors.Count;
			return Result;
		}

		/// <summary>
		/// Bounds are checked against Count before the list is touched, so an index of -1 or of
		/// Count raises EElOfficeXMLError rather than whatever the underlying list would throw.
		/// </summary>
		protected TElOfficeXMLKeyEncryptor GetKeyEncryptor(int Index)
		{
			TElOfficeXMLKeyEncryptor Result;
			if (Index >= 0 && Index < Count)
				Result = FKeyEncryptors[Index] as TElOfficeXMLKeyEncryptor;
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);

			return Result;
		}
		public TElOfficeXMLKeyEncryptors()
		{
			FKeyEncryptors = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clear must run first so every entry is freed while the list still exists. The list is
		/// then released through an object temporary, because FreeAndNil takes a ref object and the
		/// field has a narrower type.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object t_FKeyEncryptors;
			t_FKeyEncryptors = FKeyEncryptors;
			SBUtils.__Global.FreeAndNil(ref t_FKeyEncryptors);
			FKeyEncryptors = (SBLists.ArrayList)t_FKeyEncryptors;
			base.Destroy();
		}

		/// <summary>
		/// Returns -1 and leaves the list unchanged when AKeyEncryptor is null; otherwise the
		/// result comes from the list's own Add.
		/// </summary>
		public int Add(TElOfficeXMLKeyEncryptor AKeyEncryptor)
		{
			int Result;
			if (AKeyEncryptor == null)
				Result = -1;
			else
				Result = FKeyEncryptors.Add(AKeyEncryptor);

			return Result;
		}

		/// <summary>
		/// There is no null or range check here. The list takes ownership just as with Add, so the
		/// inserted encryptor is later freed by Delete or Clear.
		/// </summary>
		public void Insert(int Index, TElOfficeXMLKeyEncryptor AKeyEncryptor)
		{
			FKeyEncryptors.Insert(Index, AKeyEncryptor);
		}

		/// <summary>
		/// Frees the encryptor before removing its slot, so the entry at Index is destroyed rather
		/// than handed back to the caller.
		/// </summary>
		public void Delete(int Index)
		{
			if (Index >= 0 && Index < Count)
			{
				(FKeyEncryptors[Index] as TElOfficeXMLKeyEncryptor).Free();

				FKeyEncryptors.RemoveAt(Index);
			}
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
		}

		/// <summary>
		/// Runs the base Clear first, then frees each entry and nulls its slot before emptying the
		/// list. This means no freed object stays reachable through the indexer in between.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			for (int i = 0, loopTo = FKeyEncryptors.Count - 1; i <= loopTo; i++)
			{
				(FKeyEncryptors[i] as TElOfficeXMLKeyEncryptor).Free();
				FKeyEncryptors[i] = null;
			}

			FKeyEncryptors.Clear();
		}

		/// <summary>
		/// Rebuilds the list from a keyEncryptors element. Clear runs before the null and name
		/// checks, so even a rejected call leaves the collection empty.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "keyEncryptors"
				|| Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/encryption")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");

			FXMLElement = Element;
			// Walks direct children only. NodeType 1 is the DOM element node type, so text,
			// comments and elements with other names are skipped.
			for (SBXMLCore.TElXMLDOMNode C = Element.FirstChild; C != null; C = C.NextSibling)
			{
				if (C.NodeType == 1 && C.LocalName == "keyEncryptor")
				{
					// Every keyEncryptor child is parsed as a password encryptor. Its LoadFromXML
					// rejects any uri attribute other than its own, and that aborts the whole
					// load.
					TElOfficeXMLKeyEncryptor KeyEncryptor = new TElOfficeXMLPasswordKeyEncryptor();
					// If parsing throws, the new encryptor is freed and the exception rethrown.
					// Entries loaded from earlier siblings stay in the list, so a failed load can
					// leave a partial collection.
					try
					{
						KeyEncryptor.LoadFromXML(C as SBXMLCore.TElXMLDOMElement);
						FKeyEncryptors.Add(KeyEncryptor);
					}
					catch
					{
						object t_KeyEncryptor;
						t_KeyEncryptor = KeyEncryptor;
						SBUtils.__Global.FreeAndNil(ref t_KeyEncryptor);
						KeyEncryptor = (TElOfficeXMLKeyEncryptor)t_KeyEncryptor;
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh keyEncryptors element and appends each entry's saved form, in index
		/// order, through the formatter; an empty collection produces an empty element.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/encryption", "keyEncryptors");
			FXMLElement = Result;
			for (int i = 0, loopTo = Count - 1; i <= loopTo; i++)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, this[i], Document);

			return Result;
		}

		public int Count
		{
			get
			{
				var _with1 = this;
				return _with1.GetCount();
			}
		}

		/// <summary>
		/// IndexerName gives the indexer the metadata name KeyEncryptors instead of the default
		/// Item, which is the name languages without C# indexer syntax see. Reads go through
		/// GetKeyEncryptor and share its bounds check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("KeyEncryptors")]
		public TElOfficeXMLKeyEncryptor this[int Index]
		{
			get
			{
				var _with2 = this;
				return _with2.GetKeyEncryptor(Index);
			}
		}
	}

	/// <summary>
	/// Base for a single key encryptor entry; it carries only the uri that identifies the encryptor
	/// kind. FURI is internal so subclasses can set it in their constructors, while the public URI
	/// property stays read-only.
	/// </summary>
	public abstract class TElOfficeXMLKeyEncryptor : SBXMLCore.TElXMLCustomElement
	{
		internal string FURI;

		public TElOfficeXMLKeyEncryptor()
		{
			// Starts empty; a subclass constructor runs after this one and overwrites it with its
			// own uri.
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURI);
			base.Destroy();
		}

		public string URI
		{
			get
			{
				return FURI;
			}
		}
	}

	/// <summary>
	/// Password-based key encryptor. Its fields mirror the attributes of one encryptedKey child in
	/// the password key-encryptor namespace, and LoadFromXML and SaveToXML read and write them as a
	/// block.
	/// </summary>
	public class TElOfficeXMLPasswordKeyEncryptor : TElOfficeXMLKeyEncryptor
	{
		/// <summary>
		/// The four byte arrays hold decoded Base64 attribute values, and both the constructor and
		/// Clear set them to length 0.
		/// </summary>
		private byte[] FEncryptedVerifierHashInput;
		private byte[] FEncryptedKeyValue;

		private byte[] FSaltValue;

		private byte[] FEncryptedVerifierHashValue;
		private int FHashSize;
		/// <summary>
		/// SpinCount uses -1 for unset, while the size fields use 0; the constructor, Clear and
		/// LoadFromXML must agree on these defaults.
		/// </summary>
		private int FSpinCount;
		private int FBlockSize;
		private int FSaltSize;
		private int FKeyBits;
		private string FHashAlgorithm;
		private string FCipherAlgorithm;
		private string FCipherChaining;
		/// <summary>
		/// The byte-array setters store whatever CloneArray returns, but the getters hand back the
		/// field itself. A caller who writes into an array obtained from a getter therefore changes
		/// this object's state.
		/// </summary>
		private void SetSaltValue(byte[] Value)
		{
			FSaltValue = SBUtils.__Global.CloneArray(Value);
		}

		private void SetEncryptedVerifierHashInput(byte[] Value)
		{
			FEncryptedVerifierHashInput = SBUtils.__Global.CloneArray(Value);
		}

		private void SetEncryptedVerifierHashValue(byte[] Value)
		{
			FEncryptedVerifierHashValue = SBUtils.__Global.CloneArray(Value);
		}

		private void SetEncryptedKeyValue(byte[] Value)
		{
			FEncryptedKeyValue = SBUtils.__Global.CloneArray(Value);
		}

		public TElOfficeXMLPasswordKeyEncryptor()
		{
			FURI = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
			SBUtils.__Global.SetLength(ref FSaltValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHashInput, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHashValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedKeyValue, 0);

			FHashSize = 0;
			FKeyBits = 0;
			FSaltSize = 0;
			FBlockSize = 0;

			// -1 matches the default that LoadFromXML passes to StrToIntDef for spinCount.
			FSpinCount = -1;

			FHashAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherChaining = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSaltValue);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHashInput);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHashValue);
			SBUtils.__Global.ReleaseArray(ref FEncryptedKeyValue);

			SBUtils.__Global.ReleaseString(ref FHashAlgorithm);
			SBUtils.__Global.ReleaseString(ref FCipherAlgorithm);
			SBUtils.__Global.ReleaseString(ref FCipherChaining);

			base.Destroy();
		}

		/// <summary>
		/// Resets every field to the constructor's defaults; keep this block and the constructor
		/// identical so that a cleared object saves the same attributes as a new one.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			SBUtils.__Global.SetLength(ref FSaltValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHashInput, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHashValue, 0);
			SBUtils.__Global.SetLength(ref FEncryptedKeyValue, 0);

			FHashSize = 0;
			FKeyBits = 0;
			FSaltSize = 0;
			FBlockSize = 0;

			FSpinCount = -1;

			FHashAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherAlgorithm = SBXMLDefs.__Global.EmptyXMLString;
			FCipherChaining = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Clear runs before validation, so a rejected element still wipes the previous values.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "keyEncryptor"
				|| Element.NamespaceURI != "http://schemas.microsoft.com/office/2006/encryption")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");

			// The uri attribute must equal the uri set by the constructor. This check is what
			// makes the collection's LoadFromXML fail for any other encryptor kind.
			if (Element["uri"] != FURI)
				throw new EElOfficeXMLParseError(734213, "Invalid key encryptor XML element");

			FXMLElement = Element;

			// Looks up the encryptedKey child by local name and namespace, passing the last
			// argument as the prefix. Every parameter below is read from that one child, none from
			// the keyEncryptor element itself.
			SBXMLCore.TElXMLDOMElement E = SBXMLUtils.__Global.FindChildElement(Element, "encryptedKey",
				"http://schemas.microsoft.com/office/2006/keyEncryptor/password", "p");

			// Numeric attributes are parsed with StrToIntDef, whose second argument is the
			// default: 0 for the sizes and -1 for spinCount, matching Clear.
			FHashSize = SBStrUtils.__Global.StrToIntDef(E["hashSize"], 0);
			FKeyBits = SBStrUtils.__Global.StrToIntDef(E["keyBits"], 0);
			FSaltSize = SBStrUtils.__Global.StrToIntDef(E["saltSize"], 0);
			FBlockSize = SBStrUtils.__Global.StrToIntDef(E["blockSize"], 0);

			FSpinCount = SBStrUtils.__Global.StrToIntDef(E["spinCount"], -1);

			FHashAlgorithm = E["hashAlgorithm"];
			FCipherAlgorithm = E["cipherAlgorithm"];
			FCipherChaining = E["cipherChaining"];

			// Byte attributes arrive Base64 encoded and are stored decoded; SaveToXML re-encodes
			// them with ConvertToBase64String.
			FSaltValue = SBXMLUtils.__Global.ConvertFromBase64String(E["saltValue"]);

			FEncryptedVerifierHashInput = SBXMLUtils.__Global.ConvertFromBase64String(E["encryptedVerifierHashInput"]);
			FEncryptedVerifierHashValue = SBXMLUtils.__Global.ConvertFromBase64String(E["encryptedVerifierHashValue"]);
			FEncryptedKeyValue = SBXMLUtils.__Global.ConvertFromBase64String(E["encryptedKeyValue"]);
		}

		/// <summary>
		/// Writes the outer keyEncryptor element with its uri attribute and a single encryptedKey
		/// child that carries every parameter. Unlike the manifest types, nothing is omitted: a
		/// spinCount left at -1 is written through IntToStr, and empty arrays are still passed to
		/// ConvertToBase64String.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Child;
			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/encryption", "keyEncryptor");
			FXMLElement = Result;
			Result["uri"] = FURI;

			Child = Document.CreateElementNS("http://schemas.microsoft.com/office/2006/keyEncryptor/password", "encryptedKey");
			Child["hashSize"] = SBStrUtils.__Global.IntToStr(FHashSize);
			Child["keyBits"] = SBStrUtils.__Global.IntToStr(FKeyBits);
			Child["saltSize"] = SBStrUtils.__Global.IntToStr(FSaltSize);
			Child["blockSize"] = SBStrUtils.__Global.IntToStr(FBlockSize);

			Child["spinCount"] = SBStrUtils.__Global.IntToStr(FSpinCount);

			Child["hashAlgorithm"] = FHashAlgorithm;
			Child["cipherAlgorithm"] = FCipherAlgorithm;
			Child["cipherChaining"] = FCipherChaining;

			Child["saltValue"] = SBXMLUtils.__Global.ConvertToBase64String(FSaltValue);
			Child["encryptedVerifierHashInput"] = SBXMLUtils.__Global.ConvertToBase64String(FEncryptedVerifierHashInput);
			Child["encryptedVerifierHashValue"] = SBXMLUtils.__Global.ConvertToBase64String(FEncryptedVerifierHashValue);
			Child["encryptedKeyValue"] = SBXMLUtils.__Global.ConvertToBase64String(FEncryptedKeyValue);
			// The child is appended only after all of its attributes are set; this call passes no
			// document, unlike the one the collection uses for its entries.
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, Child);

			return Result;
		}

		/// <summary>
		/// The size and spin-count setters write the fields directly with no range check, so any
		/// int, including a negative one, is saved as given.
		/// </summary>
		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				FSaltSize = value;
			}
		}

		public int BlockSize
		{
			get
			{
				return FBlockSize;
			}
			set
			{
				FBlockSize = value;
			}
		}

		public int KeyBits
		{
			get
			{
				return FKeyBits;
			}
			set
			{
				FKeyBits = value;
			}
		}

		public int HashSize
		{
			get
			{
				return FHashSize;
			}
			set
			{
				FHashSize = value;
			}
		}

		public string CipherAlgorithm
		{
			get
			{
				return FCipherAlgorithm;
			}
			set
			{
				FCipherAlgorithm = value;
			}
		}

		public string CipherChaining
		{
			get
			{
				return FCipherChaining;
			}
			set
			{
				FCipherChaining = value;
			}
		}

		public string HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		public byte[] SaltValue
		{
			get
			{
				return FSaltValue;
			}
			set
			{
				var _with3 = this;
				_with3.SetSaltValue(value);
			}
		}

		public int SpinCount
		{
			get
			{
				return FSpinCount;
			}
			set
			{
				FSpinCount = value;
			}
		}

		public byte[] EncryptedVerifierHashInput
		{
			get
			{
				return FEncryptedVerifierHashInput;
			}
			set
			{
				var _with4 = this;
				_with4.SetEncryptedVerifierHashInput(value);
			}
		}

		public byte[] EncryptedVerifierHashValue
		{
			get
			{
				return FEncryptedVerifierHashValue;
			}
			set
			{
				var _with5 = this;
				_with5.SetEncryptedVerifierHashValue(value);
			}
		}

		public byte[] EncryptedKeyValue
		{
			get
			{
				return FEncryptedKeyValue;
			}
			set
			{
				var _with6 = this;
				_with6.SetEncryptedKeyValue(value);
			}
		}
	}

	/// <summary>
	/// Composite for a manifest encryption-data element: it owns one algorithm part, one
	/// key-derivation part and one start-key-generation part, plus its own checksum and checksum
	/// type. The three parts are created in the constructor and never reassigned before Destroy, so
	/// the read-only part properties never return null while the object is alive.
	/// </summary>
	public class TElOpenOfficeXMLManifestEncryptionData : TElOfficeOpenXMLElement
	{
		private TElOpenOfficeXMLManifestAlgorithm FAlgorithm;
		private TElOpenOfficeXMLManifestKeyDerivation FKeyDerivation;
		private TElOpenOfficeXMLManifestStartKeyGeneration FStartKeyGeneration;
		private byte[] FChecksum;
		private string FChecksumType;
		/// <summary>
		/// These setters mark the element modified; fields assigned by LoadFromXML or Clear bypass
		/// them and leave the flag alone.
		/// </summary>
		private void SetChecksum(byte[] Value)
		{
			FChecksum = SBUtils.__Global.CloneArray(Value);
			FModified = true;
		}

		private void SetChecksumType(string Value)
		{
			FChecksumType = Value;
			FModified = true;
		}

		/// <summary>
		/// Reports a change if this element or any of its three parts changed; the base result is
		/// checked first and short-circuits the rest.
		/// </summary>
		protected override bool GetIsModified()
		{
			bool Result;
			Result = base.GetIsModified();
			if (Result)
				return Result;

			Result = FAlgorithm.IsModified || FKeyDerivation.IsModified || FStartKeyGeneration.IsModified;
			return Result;
		}

		/// <summary>
		/// Setting true marks only this element, while setting false also clears the flag on each
		/// part, so a reset reaches the whole tree.
		/// </summary>
		protected override void SetIsModified(bool Value)
		{
			base.SetIsModified(Value);
			if (Value)
				return;

			FAlgorithm.IsModified = false;
			FKeyDerivation.IsModified = false;
			FStartKeyGeneration.IsModified = false;
		}
		public TElOpenOfficeXMLManifestEncryptionData()
		{
			FAlgorithm = new TElOpenOfficeXMLManifestAlgorithm();
			FKeyDerivation = new TElOpenOfficeXMLManifestKeyDerivation();
			FStartKeyGeneration = new TElOpenOfficeXMLManifestStartKeyGeneration();
			SBUtils.__Global.SetLength(ref FChecksum, 0);
			FChecksumType = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Frees the parts in the reverse of their creation order, each through an object temporary
		/// because FreeAndNil takes a ref object. It then releases the checksum data before the
		/// base teardown.
		/// </summary>
		public override void Destroy()
		{
			object t_FStartKeyGeneration;
			t_FStartKeyGeneration = FStartKeyGeneration;
			SBUtils.__Global.FreeAndNil(ref t_FStartKeyGeneration);
			FStartKeyGeneration = (TElOpenOfficeXMLManifestStartKeyGeneration)t_FStartKeyGeneration;
			object t_FKeyDerivation;
			t_FKeyDerivation = FKeyDerivation;
			SBUtils.__Global.FreeAndNil(ref t_FKeyDerivation);
			FKeyDerivation = (TElOpenOfficeXMLManifestKeyDerivation)t_FKeyDerivation;
			object t_FAlgorithm;
			t_FAlgorithm = FAlgorithm;
			SBUtils.__Global.FreeAndNil(ref t_FAlgorithm);
			FAlgorithm = (TElOpenOfficeXMLManifestAlgorithm)t_FAlgorithm;
			SBUtils.__Global.ReleaseArray(ref FChecksum);
			SBUtils.__Global.ReleaseString(ref FChecksumType);
			base.Destroy();
		}

		/// <summary>
		/// Clears each part in place rather than replacing it, so references obtained from the
		/// Algorithm, KeyDerivation and StartKeyGeneration properties stay valid.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FAlgorithm.Clear();
			FKeyDerivation.Clear();
			FStartKeyGeneration.Clear();
			SBUtils.__Global.SetLength(ref FChecksum, 0);
			FChecksumType = SBXMLDefs.__Global.EmptyXMLString;
		}

		/// <summary>
		/// Rebuilds from an encryption-data element in the OpenDocument manifest namespace, reading
		/// attributes through GetManifestAttribute. Each part is loaded only when its child element
		/// is found, so a missing child leaves that part as Clear left it.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "encryption-data"
				|| Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");

			FXMLElement = Element;
			FChecksumType = __Global.GetManifestAttribute(Element, "checksum-type");
			FChecksum = SBXMLUtils.__Global.ConvertFromBase64String(__Global.GetManifestAttribute(Element, "checksum"));
			SBXMLCore.TElXMLDOMElement C;
			C = SBXMLUtils.__Global.FindChildElement(Element, "algorithm", "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "manifest");
			if (C != null)
				FAlgorithm.LoadFromXML(C);

			C = SBXMLUtils.__Global.FindChildElement(Element, "key-derivation", "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "manifest");
			if (C != null)
				FKeyDerivation.LoadFromXML(C);

			C = SBXMLUtils.__Global.FindChildElement(Element, "start-key-generation", "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "manifest");
			if (C != null)
				FStartKeyGeneration.LoadFromXML(C);
		}

		/// <summary>
		/// The algorithm and key-derivation children are always written, even when cleared, whereas
		/// start-key-generation is written only when it has a name.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "encryption-data");
			FXMLElement = Result;
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "checksum-type", FChecksumType);
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "checksum", SBXMLUtils.__Global.ConvertToBase64String(FChecksum));
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FAlgorithm, Document);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FKeyDerivation, Document);
			// A null name and an empty name both give length 0, so the element is omitted. For
			// example, a part that was just cleared is skipped, while one whose name came from a
			// loaded file is written back.
			string strName = FStartKeyGeneration.StartKeyGenerationName;
			int strLen = strName?.Length ?? 0;
			if (strLen > 0)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FStartKeyGeneration, Document);

			return Result;
		}

		public byte[] Checksum
		{
			get
			{
				return FChecksum;
			}
			set
			{
				var _with7 = this;
				_with7.SetChecksum(value);
			}
		}

		public string ChecksumType
		{
			get
			{
				return FChecksumType;
			}
			set
			{
				var _with8 = this;
				_with8.SetChecksumType(value);
			}
		}

		public TElOpenOfficeXMLManifestAlgorithm Algorithm
		{
			get
			{
				return FAlgorithm;
			}
		}

		public TElOpenOfficeXMLManifestKeyDerivation KeyDerivation
		{
			get
			{
				return FKeyDerivation;
			}
		}

		public TElOpenOfficeXMLManifestStartKeyGeneration StartKeyGeneration
		{
			get
			{
				return FStartKeyGeneration;
			}
		}
	}

	/// <summary>
	/// Manifest algorithm element: an algorithm name and an initialisation vector, stored decoded
	/// and written back as Base64 attributes.
	/// </summary>
	public class TElOpenOfficeXMLManifestAlgorithm : TElOfficeOpenXMLElement
	{
		private byte[] FIV;
		private string FAlgorithmName;
		private void SetAlgorithmName(string Value)
		{
			FAlgorithmName = Value;
			FModified = true;
		}

		private void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
			FModified = true;
		}
		public TElOpenOfficeXMLManifestAlgorithm()
		{
			FAlgorithmName = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FIV, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FIV);
			SBUtils.__Global.ReleaseString(ref FAlgorithmName);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FAlgorithmName = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FIV, 0);
		}

		/// <summary>
		/// Clears first, then validates; attribute values come from GetManifestAttribute, and the
		/// IV is Base64-decoded.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "algorithm"
				|| Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");

			FXMLElement = Element;
			FAlgorithmName = __Global.GetManifestAttribute(Element, "algorithm-name");
			FIV = SBXMLUtils.__Global.ConvertFromBase64String(__Global.GetManifestAttribute(Element, "initialisation-vector"));
		}

		/// <summary>
		/// Both attributes are always written, so a cleared object yields an empty name and the
		/// Base64 form of an empty IV.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "algorithm");
			FXMLElement = Result;
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "algorithm-name", FAlgorithmName);
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "initialisation-vector", SBXMLUtils.__Global.ConvertToBase64String(FIV));

			return Result;
		}

		public string AlgorithmName
		{
			get
			{
				return FAlgorithmName;
			}
			set
			{
				var _with9 = this;
				_with9.SetAlgorithmName(value);
			}
		}

		public byte[] IV
		{
			get
			{
				return FIV;
			}
			set
			{
				var _with10 = this;
				_with10.SetIV(value);
			}
		}
	}

	/// <summary>
	/// Manifest start-key-generation element: an optional key size and a generation name, where a
	/// key size of -1 means absent.
	/// </summary>
	public class TElOpenOfficeXMLManifestStartKeyGeneration : TElOfficeOpenXMLElement
	{
		private int FKeySize;
		private string FStartKeyGenerationName;
		private void SetKeySize(int Value)
		{
			FKeySize = Value;
			FModified = true;
		}

		private void SetStartKeyGenerationName(string Value)
		{
			FStartKeyGenerationName = Value;
			FModified = true;
		}
		public TElOpenOfficeXMLManifestStartKeyGeneration()
		{
			// -1 marks the key size as unset, and SaveToXML omits key-size for any negative value.
			FKeySize = -1;
			FStartKeyGenerationName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FStartKeyGenerationName);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FKeySize = -1;
			FStartKeyGenerationName = SBXMLDefs.__Global.EmptyXMLString;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "start-key-generation"
				|| Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");

			FXMLElement = Element;
			// -1 is given to StrToIntDef as the default so that it matches the unset marker used
			// by the constructor and Clear.
			FKeySize = SBStrUtils.__Global.StrToIntDef(__Global.GetManifestAttribute(Element, "key-size"), -1);
			FStartKeyGenerationName = __Global.GetManifestAttribute(Element, "start-key-generation-name");
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "start-key-generation");
			FXMLElement = Result;
			// Negative sizes count as unset: KeySize -1 writes no key-size attribute, while
			// KeySize 32 writes key-size 32. The name attribute is always written.
			if (FKeySize >= 0)
				Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "key-size", SBStrUtils.__Global.IntToStr(FKeySize));

			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "start-key-generation-name", FStartKeyGenerationName);

			return Result;
		}

		public int KeySize
		{
			get
			{
				return FKeySize;
			}
			set
			{
				var _with11 = this;
				_with11.SetKeySize(value);
			}
		}

		public string StartKeyGenerationName
		{
			get
			{
				return FStartKeyGenerationName;
			}
			set
			{
				var _with12 = this;
				_with12.SetStartKeyGenerationName(value);
			}
		}
	}

	/// <summary>
	/// Manifest key-derivation element: a derivation name, an iteration count, an optional key size
	/// and a salt. IterationCount defaults to 0, while KeySize uses -1 for unset, as the
	/// start-key-generation part does.
	/// </summary>
	public class TElOpenOfficeXMLManifestKeyDerivation : TElOfficeOpenXMLElement
	{
		private byte[] FSalt;
		private int FKeySize;
		private int FIterationCount;
		private string FKeyDerivationName;
		/// <summary>
		/// Each setter sets FModified; LoadFromXML and Clear assign the fields directly and leave
		/// the flag as it is.
		/// </summary>
		private void SetIterationCount(int Value)
		{
			FIterationCount = Value;
			FModified = true;
		}

		private void SetKeyDerivationName(string Value)
		{
			FKeyDerivationName = Value;
			FModified = true;
		}

		private void SetKeySize(int Value)
		{
			FKeySize = Value;
			FModified = true;
		}

		private void SetSalt(byte[] Value)
		{
			FSalt = SBUtils.__Global.CloneArray(Value);
			FModified = true;
		}

		public TElOpenOfficeXMLManifestKeyDerivation()
		{
			FIterationCount = 0;
			FKeyDerivationName = SBXMLDefs.__Global.EmptyXMLString;
			FKeySize = -1;
			SBUtils.__Global.SetLength(ref FSalt, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseString(ref FKeyDerivationName);
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FIterationCount = 0;
			FKeyDerivationName = SBXMLDefs.__Global.EmptyXMLString;
			FKeySize = -1;
			SBUtils.__Global.SetLength(ref FSalt, 0);
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");

			if (!(Element is SBXMLCore.TElXMLDOMElement) || (Element as SBXMLCore.TElXMLDOMElement).LocalName != "key-derivation"
				|| Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;
			// The defaults given to StrToIntDef, 0 for iteration-count and -1 for key-size, match
			// the values Clear sets.
			FIterationCount = SBStrUtils.__Global.StrToIntDef(__Global.GetManifestAttribute(Element, "iteration-count"), 0);
			FKeyDerivationName = __Global.GetManifestAttribute(Element, "key-derivation-name");
			FKeySize = SBStrUtils.__Global.StrToIntDef(__Global.GetManifestAttribute(Element, "key-size"), -1);
			FSalt = SBXMLUtils.__Global.ConvertFromBase64String(__Global.GetManifestAttribute(Element, "salt"));
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");

			SBXMLCore.TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "key-derivation");
			FXMLElement = Result;
			// iteration-count is written even when 0; only key-size is dropped when negative. For
			// example, KeySize -1 leaves key-size out, while KeySize 16 writes 16. The salt is
			// always written, in Base64.
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "iteration-count", SBStrUtils.__Global.IntToStr(FIterationCount));
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "key-derivation-name", FKeyDerivationName);
			if (FKeySize >= 0)
				Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "key-size", SBStrUtils.__Global.IntToStr(FKeySize));

			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "salt", SBXMLUtils.__Global.ConvertToBase64String(FSalt));

			return Result;
		}

		public int IterationCount
		{
			get
			{
				return FIterationCount;
			}
			set
			{
				var _with13 = this;
				_with13.SetIterationCount(value);
			}
		}

		public string KeyDerivationName
		{
			get
			{
				return FKeyDerivationName;
			}
			set
			{
				var _with14 = this;
				_with14.SetKeyDerivationName(value);
			}
		}

		public int KeySize
		{
			get
			{
				return FKeySize;
			}
			set
			{
				var _with15 = this;
				_with15.SetKeySize(value);
			}
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				var _with16 = this;
				_with16.SetSalt(value);
			}
		}
	}
}
