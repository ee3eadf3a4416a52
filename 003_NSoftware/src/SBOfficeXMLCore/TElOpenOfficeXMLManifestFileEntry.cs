/*
 * Represents one file-entry of an OpenDocument manifest: path, media type, optional view mode,
 * size and version attributes, plus an owned encryption-data child. LoadFromXML clears the entry,
 * checks the element, reads attributes through GetManifestAttribute and loads encryption-data when
 * that child exists. SaveToXML writes the required attributes, the optional ones only when set,
 * and the encryption child only when IsEncrypted. Setters raise FModified, and the modified state
 * also counts edits to the encryption data, so a container can ask the entry alone whether
 * anything changed.
 */
using System.Runtime.CompilerServices;
using SBOfficeCommon;
using SBXMLCore;

namespace SBOfficeXMLCore
{
	public class TElOpenOfficeXMLManifestFileEntry : TElOfficeOpenXMLElement
	{
		#region Fields

		/// <summary>
		/// Created in the constructor and kept for the object's lifetime; Clear resets it in place,
		/// so a reference obtained from EncryptionData stays valid until Destroy frees it.
		/// </summary>
		private TElOpenOfficeXMLManifestEncryptionData FEncryptionData;
		public TElOpenOfficeXMLManifestEncryptionData EncryptionData => FEncryptionData;

		private string FFullPath;

		private string FMediaType;

		private string FPreferredViewMode;

		/// <summary>
		/// -1 marks an absent size: it is the default, the fallback for a missing or non-numeric
		/// size attribute, and the value SaveToXML skips.
		/// </summary>
		private int FSize;

		private string FVersion;

		#endregion

		#region Private methods

		#region Getters

		/// <summary>
		/// Returns True if the encryption data is set for the item
		/// </summary>
		/// <returns>True if the encryption data is set</returns>
		private bool GetIsEncrypted()
		{
			// A null algorithm name makes the lifted comparison false, so both a null and an empty
			// name count as not encrypted.
			bool Result = 
				EncryptionData.Algorithm.AlgorithmName?.Length > 0;
			return Result;
		}

		#endregion

		#region Setters

		private void SetFullPath(string Value)
		{
			FFullPath = Value;
			FModified = true;
		}

		private void SetMediaType(string Value)
		{
			FMediaType = Value;
			FModified = true;
		}

		private void SetPreferredViewMode(string Value)
		{
			FPreferredViewMode = Value;
			FModified = true;
		}

		private void SetSize(int Value)
		{
			FSize = Value;
			FModified = true;
		}

		private void SetVersion(string Value)
		{
			FVersion = Value;
			FModified = true;
		}

		#endregion

		#endregion

		#region Protected methods

		/// <summary>
		/// Reports true if this entry's own flag is set or, failing that, if the encryption data
		/// reports a change.
		/// </summary>
		protected override bool GetIsModified()
		{
			bool Result = base.GetIsModified();
			if (Result)
				return Result;
			Result = FEncryptionData.IsModified;
			return Result;
		}

		/// <summary>
		/// Only a reset to false is pushed down to the encryption data; setting true marks just
		/// this entry.
		/// </summary>
		protected override void SetIsModified(bool Value)
		{
			base.SetIsModified(Value);
			if (Value)
				return;
			FEncryptionData.IsModified = false;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes TElOpenOfficeXMLManifestFileEntry instance
		/// </summary>
		public TElOpenOfficeXMLManifestFileEntry()
		{
			FEncryptionData = new TElOpenOfficeXMLManifestEncryptionData();
			FFullPath = SBXMLDefs.__Global.EmptyXMLString;
			FMediaType = SBXMLDefs.__Global.EmptyXMLString;
			FPreferredViewMode = SBXMLDefs.__Global.EmptyXMLString;
			FVersion = SBXMLDefs.__Global.EmptyXMLString;
			FSize = -1;
		}

		/// <summary>
		/// Frees all the used resources and deinitializes the object
		/// </summary>
		public override void Destroy()
		{
			// FreeAndNil leaves the field null, so the entry must not be used after Destroy.
			object __temp = FEncryptionData;
			SBUtils.__Global.FreeAndNil(ref __temp);
			FEncryptionData = (TElOpenOfficeXMLManifestEncryptionData)__temp;
			SBUtils.__Global.ReleaseString(ref FFullPath);
			SBUtils.__Global.ReleaseString(ref FMediaType);
			SBUtils.__Global.ReleaseString(ref FPreferredViewMode);
			SBUtils.__Global.ReleaseString(ref FVersion);

			base.Destroy();
		}

		/// <summary>
		/// Clears the file entry data
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// The encryption data is cleared rather than replaced, keeping the object created in
			// the constructor.
			FEncryptionData.Clear();
			FFullPath = SBXMLDefs.__Global.EmptyXMLString;
			FMediaType = SBXMLDefs.__Global.EmptyXMLString;
			FPreferredViewMode = SBXMLDefs.__Global.EmptyXMLString;
			FVersion = SBXMLDefs.__Global.EmptyXMLString;
			FSize = -1;
		}

		/// <summary>
		/// Loads the file entry from a XML element
		/// </summary>
		/// <param name="Element">The XML document element</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			// Only a file-entry element in the manifest namespace is accepted; Clear has already
			// run, so a rejected element leaves the entry empty.
			if (!(Element is TElXMLDOMElement && !(Element.LocalName != "file-entry") && !(Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;

			FFullPath = __Global.GetManifestAttribute(Element, "full-path");
			FMediaType = __Global.GetManifestAttribute(Element, "media-type");
			FPreferredViewMode = __Global.GetManifestAttribute(Element, "preferred-view-mode");
			// StrToIntDef falls back to -1: size="1024" gives 1024, while a missing or non-numeric
			// value such as "abc" gives -1.
			FSize = SBStrUtils.__Global.StrToIntDef(__Global.GetManifestAttribute(Element, "size"), -1);
			FVersion = __Global.GetManifestAttribute(Element, "version");
			// Without an encryption-data child the encryption data stays as cleared above, so
			// IsEncrypted reports false.
			TElXMLDOMElement AElement = SBXMLUtils.__Global.FindChildElement(Element, "encryption-data", "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "manifest");
			if (AElement != null)
				FEncryptionData.LoadFromXML(AElement);
		}

		/// <summary>
		/// Saves the file entry in a XML element
		/// </summary>
		/// <param name="Document">The XML document for creating new elements</param>
		/// <param name="Formatter">The XML formatter describing formatting details for producing XML text</param>
		/// <returns>The created XML element</returns>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "file-entry");
			FXMLElement = Result;
			
			// full-path and media-type are always written, even when empty.
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "full-path", FullPath); 
			Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "media-type", FMediaType);
			// Optional attributes are written only when they hold text, and size only when it is
			// zero or more.
			if (FPreferredViewMode != null && FPreferredViewMode.Length > 0)
				Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "preferred-view-mode", FPreferredViewMode);
			if (FSize >= 0)
				Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "size", SBStrUtils.__Global.IntToStr(FSize));
			if (FVersion != null && FVersion.Length > 0)
				Result.SetAttributeNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "version", FVersion);
			
			// The encryption-data child is appended only when an algorithm name is set, so
			// encryption data without an algorithm is not saved.
			if (IsEncrypted)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FEncryptionData, Document);

			return Result;
		}

		#endregion

		#region Properties

		public bool IsEncrypted => GetIsEncrypted();

		public string FullPath
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FFullPath;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetFullPath(value);
		}

		public string MediaType
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FMediaType;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetMediaType(value);
		}

		public string PreferredViewMode
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FPreferredViewMode;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetPreferredViewMode(value);
		}

		public int Size
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FSize;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetSize(value);
		}

		public string Version
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => FVersion;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set => SetVersion(value);
		}
		#endregion
	}
}
