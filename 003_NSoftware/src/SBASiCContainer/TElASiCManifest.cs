/*
 * Represents an ASiC manifest: a list of data object references to ZIP entries, the manifest's own
 * file name, ZIP entry and raw contents, and a link to the signature that covers it. The manifest
 * owns and frees its references. The signature link is kept two-way through SetSignature, which
 * also updates the signature's back-pointer. Each new reference takes a copy of the manifest's
 * hash algorithm at the moment it is added.
 */
using System;

using SBLists;
using SBUtils;
using SBArcZip;
using SBStrUtils;
using SBBaseClasses;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{

	public class TElASiCManifest : TSBDisposableBase
	{
		/// <summary>
		/// Not set or used by any code in this class.
		/// </summary>
		protected internal TElASiCContainer FOwner;

		protected internal ArrayList FReferences;

		protected internal byte[] FContents;

		protected internal string FFileName;

		protected internal TElZipArchiveDirectoryEntry FFileEntry;

		protected internal TElASiCSignature FSignature;

		/// <summary>
		/// Set by the constructor and copied into each reference that is added; changing it later
		/// leaves existing references as they are.
		/// </summary>
		protected internal int FHashAlgorithm;

		protected internal void ClearReferences()
		{
			int i;
			int stop;

			stop = FReferences.Count - 1;
			for (i = 0; i <= stop; i++)
				((TElASiCDataObjectReference)((TElASiCDataObjectReference)FReferences[i])).Free();
			FReferences.Clear();
		}

		protected internal int GetReferenceCount()
		{
			int Result;

			Result = FReferences.Count;
			return Result;
		}

		/// <summary>
		/// Returns null for indexes outside 0 to Count - 1.
		/// </summary>
		protected internal TElASiCDataObjectReference GetReferences(int Index)
		{
			TElASiCDataObjectReference Result;

			if ((Index >= 0) && (Index < FReferences.Count))
				Result = (TElASiCDataObjectReference)((TElASiCDataObjectReference)FReferences[Index]);
			else
				Result = null;
			return Result;
		}

		/// <summary>
		/// Keeps both sides of the link in step: the old signature's back-pointer is cleared only
		/// if it still points at this manifest, so a signature already moved to another manifest
		/// keeps its link.
		/// </summary>
		protected internal void SetSignature(TElASiCSignature Signature)
		{

			if ((FSignature != null) && (FSignature.Manifest == this))
				FSignature.FManifest = null;

			FSignature = Signature;

			// Passing null only detaches, leaving FSignature null.
			if (Signature != null)
				FSignature.FManifest = this;
		}

		public TElASiCManifest() : base()
		{
			FReferences = new ArrayList();
			FContents = new byte[0];
			FFileName = ""; 
			FFileEntry = null;
			FSignature = null;
			FHashAlgorithm = 0x7101;
		}

		public override void Destroy()
		{
			object o;
			// References are freed, but the signature link is left as it is, so a signature may
			// still point back to this object.
			ClearReferences();
			o = FReferences; SBUtils.__Global.FreeAndNil(ref o); FReferences = (ArrayList)o;
			SBUtils.__Global.ReleaseArray(ref FContents);
			SBUtils.__Global.ReleaseString(ref FFileName);
			// Only unlinked; the ZIP entry belongs to the archive.
			FFileEntry = null;
			base.Destroy();
		}

		/// <summary>
		/// Adds the reference with an empty media type.
		/// </summary>
		public int AddReference(TElZipArchiveDirectoryEntry Entry)
		{
			int Result;

			Result = AddReference(Entry, SBStrUtils.__Global.EmptyString);
			return Result;
		}

		/// <summary>
		/// Returns the new reference's position, which can then be read back through the References
		/// indexer.
		/// </summary>
		public int AddReference(TElZipArchiveDirectoryEntry Entry, string MediaType)
		{
			int Result;
			TElASiCDataObjectReference NewRef;

			NewRef = new TElASiCDataObjectReference();
			NewRef.Entry = Entry;
			NewRef.HashAlgorithm = FHashAlgorithm;
			NewRef.MediaType = MediaType;
			Result = FReferences.Add(NewRef);
			return Result;
		}

		public string FileName
		{
			get { return FFileName;}
			set { FFileName = value;}
		}

		public TElZipArchiveDirectoryEntry FileEntry
		{
			get { return FFileEntry;}
			set { FFileEntry = value;}
		}

		public byte[] Contents
		{
			get { return FContents;}
			set { FContents = value;}
		}

		public int ReferenceCount
		{
			get { return this.GetReferenceCount();}
		}

		[System.Runtime.CompilerServices.IndexerName("References")]
		public TElASiCDataObjectReference this[int Index]
		{
			get { return this.GetReferences(Index);}
		}

		/// <summary>
		/// Setting this goes through SetSignature, unlike TElASiCSignature.Manifest, which stores
		/// only its own field.
		/// </summary>
		public TElASiCSignature Signature
		{
			get { return FSignature;}
			set { this.SetSignature(value);}
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm;}
			set { FHashAlgorithm = value;}
		}
	}

}
