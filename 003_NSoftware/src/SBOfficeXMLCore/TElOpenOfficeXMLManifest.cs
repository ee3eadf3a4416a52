using System;
using System.Runtime.CompilerServices;
using SBOfficeCommon;
using SBXMLCore;
using SBLists;

namespace SBOfficeXMLCore
{
	/// <summary>
	/// Contains the file entries of an OpenDocument manifest
	/// </summary>
	public class TElOpenOfficeXMLManifest : TElOfficeOpenXMLElement
	{
		#region Fields

		private ArrayList _FileEntries;

		#endregion

		#region Private methods

		#region Getters

		/// <summary>
		/// Returns the count of file entries
		/// </summary>
		/// <returns>The count of file entries in the manifest</returns>
		private int GetCount()
		{
			int Result = _FileEntries.Count;

			return Result;
		}

		/// <summary>
		/// Returns a file entry by index
		/// </summary>
		/// <param name="Index">The index of the file entry. This value can vary from 0 to Count-1</param>
		/// <returns>The file entry</returns>
		private TElOpenOfficeXMLManifestFileEntry GetFileEntry(int Index)
		{
			TElOpenOfficeXMLManifestFileEntry Result;

			if (Index >= 0 && Index < Count)
				Result = _FileEntries[Index] as TElOpenOfficeXMLManifestFileEntry;
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);

			return Result;
		}

		#endregion

		#endregion

		#region Protected methods

		protected override bool GetIsModified()
		{
			bool Result = base.GetIsModified();
			if (Result)
				return Result;
			// Any single modified entry makes the whole manifest count as modified, so the loop
			// stops at the first hit.
			int ii1 = _FileEntries.Count - 1;
			for (int i = 0; i <= ii1; i++)
			{
				if ((_FileEntries[i] as TElOpenOfficeXMLManifestFileEntry).IsModified)
				{
					Result = true;
					break;
				}
			}
			return Result;
		}

		protected override void SetIsModified(bool Value)
		{
			base.SetIsModified(Value);
			// Setting true only marks the manifest itself; setting false also resets every entry
			// so a later check sees no stale changes.
			if (Value)
				return;
			int ii1 = _FileEntries.Count - 1;
			for (int i = 0; i <= ii1; i++)
				(_FileEntries[i] as TElOpenOfficeXMLManifestFileEntry).IsModified = false;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes TElOpenOfficeXMLManifest instance
		/// </summary>
		public TElOpenOfficeXMLManifest()
		{
			_FileEntries = new ArrayList();
		}

		/// <summary>
		/// Frees all the used resources and deinitializes the object
		/// </summary>
		public override void Destroy()
		{
			// Entries must be freed before the list itself is freed, because the list owns them.
			Clear();

			object __temp = _FileEntries;
			SBUtils.__Global.FreeAndNil(ref __temp);
			_FileEntries = (ArrayList)__temp;

			base.Destroy();
		}

		/// <summary>
		/// Adds a new file entry to the end of the list
		/// </summary>
		/// <param name="AFileEntry">The file entry</param>
		/// <returns>The index of the added file entry</returns>
		public int Add(TElOpenOfficeXMLManifestFileEntry AFileEntry)
		{
			int Result;
			// A null entry is not stored and -1 is returned, yet the manifest is still marked as
			// modified.
			if (AFileEntry != null)
				Result = _FileEntries.Add(AFileEntry);
			else
				Result = -1;
			FModified = true;
			return Result;
		}

		public int Add(string FullPath, string MediaType)
		{
			int Result;
			TElOpenOfficeXMLManifestFileEntry fileEntry = new TElOpenOfficeXMLManifestFileEntry();
			fileEntry.FullPath = FullPath;
			fileEntry.MediaType = MediaType;
			Result = Add(fileEntry);
			return Result;
		}
		
		/// <summary>
		/// Inserts a new file entry to a particular position in the list.
		/// </summary>
		/// <param name="Index">The position in the list where the file entry will be inserted</param>
		/// <param name="AFileEntry">The file entry that will be inserted</param>
		public void Insert(int Index, TElOpenOfficeXMLManifestFileEntry AFileEntry)
		{
			// This does not check the index or mark the manifest as modified, unlike Add and
			// Delete.
			_FileEntries.Insert(Index, AFileEntry);
		}

		/// <summary>
		/// Deletes the file entry at the specified position from the list
		/// </summary>
		/// <param name="Index">The position of the file entry that will be deleted</param>
		public void Delete(int Index)
		{
			// The entry is freed before removal because the manifest owns it; callers must not use
			// a deleted entry afterwards.
			if (Index >= 0 && Index < Count)
			{
				(_FileEntries[Index] as TElOpenOfficeXMLManifestFileEntry).Free();
				_FileEntries.RemoveAt(Index);
			}
			else
				throw new EElOfficeXMLError(733187, "Index out of bounds ({0})", Index);
			FModified = true;
		}

		/// <summary>
		/// Clears the manifest
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			int ii1 = _FileEntries.Count - 1;
			for (int i = 0; i <= ii1; i++)
			{
				(_FileEntries[i] as TElOpenOfficeXMLManifestFileEntry).Free();
				// Each slot is nulled after freeing so no freed entry stays reachable before the
				// list is emptied.
				_FileEntries[i] = null;
			}
			_FileEntries.Clear();
		}

		public TElOpenOfficeXMLManifestFileEntry GetFileEntryByFullPath(string FullPath)
		{
			// Both sides are converted to a URI and resolved against the root, so "content.xml"
			// and "/content.xml" compare as the same part; the first match wins.
			string path = __Global.ResolveRelativePartURI("/", __Global.ConvertPartIRIToURI(FullPath));
			TElOpenOfficeXMLManifestFileEntry Result = null;
			int ii1 = _FileEntries.Count - 1;
			for (int i = 0; i <= ii1; i++)
			{
				if (__Global.ComparePartURI(__Global.ResolveRelativePartURI("/", __Global.ConvertPartIRIToURI((_FileEntries[i] as TElOpenOfficeXMLManifestFileEntry).FullPath)), path) == 0)
				{
					Result = _FileEntries[i] as TElOpenOfficeXMLManifestFileEntry;
					break;
				}
			}
			SBUtils.__Global.ReleaseString(ref path);
			return Result;
		}

		/// <summary>
		/// Loads the manifest content from a XML element
		/// </summary>
		/// <param name="Element">The XML document element</param>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			Clear();

			if (Element == null)
				throw new EElOfficeXMLParseError(734211, "No XML element available");
			// Only a manifest element in the OpenDocument manifest namespace is accepted; anything
			// else fails before any entry is read.
			if (!(Element is TElXMLDOMElement && !(Element.LocalName != "manifest") && !(Element.NamespaceURI != "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")))
				throw new EElOfficeXMLParseError(734210, "Invalid XML element");
			FXMLElement = Element;

			// Only element nodes named file-entry become entries; text, comments and other
			// elements are skipped.
			for (TElXMLDOMNode node = Element.FirstChild; node != null; node = node.NextSibling)
			{
				if (node.NodeType == 1 && node.LocalName == "file-entry" && Element.NamespaceURI == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0")
				{
					TElOpenOfficeXMLManifestFileEntry fileEntry = new TElOpenOfficeXMLManifestFileEntry();
					// If an entry fails to load, it is freed and the error is rethrown; entries
					// already added stay in the list.
					try
					{
						fileEntry.LoadFromXML(node as TElXMLDOMElement);
						_FileEntries.Add(fileEntry);
					}
					catch (Exception)
					{
						object __temp = fileEntry;
						SBUtils.__Global.FreeAndNil(ref __temp);
						fileEntry = (TElOpenOfficeXMLManifestFileEntry)__temp;
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Saves the manifest content to a XML element
		/// </summary>
		/// <param name="Document">The XML document for creating new elements</param>
		/// <param name="Formatter">The XML formatter describing formatting details for producing XML text</param>
		/// <returns>The created XML element</returns>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElOfficeXMLError(734212, "No XML document available");
			TElXMLDOMElement Result = Document.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:manifest:1.0", "manifest");
			// The manifest prefix is declared on the root so child attributes are written with the
			// manifest prefix.
			SBXMLUtils.__Global.AddPrefixes(Result, "manifest", "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0");
			FXMLElement = Result;
			int ii1 = Count - 1;
			for (int i = 0; i <= ii1; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, Result, this[i], Document);

			return Result;
		}

		#endregion
		
		#region Properties

		public int Count => GetCount();

		/// <summary>
		/// Returns the file entry with a particular index
		/// </summary>
		/// <param name="Index">The index fo the file entry. This value can vary from 0 to Count - 1</param>
		/// <returns>The file entry</returns>
		[IndexerName("FileEntries")]
		public TElOpenOfficeXMLManifestFileEntry this[int Index]
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get => GetFileEntry(Index);
		}
		#endregion
	}
}
