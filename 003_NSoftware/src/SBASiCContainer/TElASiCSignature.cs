/*
 * Serves as the base for all ASiC signature kinds (CAdES, XAdES, timestamp): it holds the
 * signature file's raw contents, name, ZIP entry, validity and the manifest it is linked to.
 * Subclasses set FSignatureType in their constructors. UpdateSignature is the shared way to
 * invalidate a computed signature: it empties the contents and removes the old file from the
 * archive.
 */
using System;

using SBUtils;
using SBArcZip;
using SBBaseClasses;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{

	public class TElASiCSignature : TSBDisposableBase
	{
		protected internal byte[] FContents;

		/// <summary>
		/// Not set here; each subclass constructor assigns it.
		/// </summary>
		protected internal TSBASiCSignatureType FSignatureType;

		protected internal string FFileName;

		protected internal TElZipArchiveDirectoryEntry FFileEntry;

		protected internal TSBASiCSignatureValidity FValidity;

		protected internal TElASiCManifest FManifest;

		/// <summary>
		/// For example, null or a zero-length array gives false, and any non-empty contents give
		/// true.
		/// </summary>
		protected internal bool GetIsCalculated()
		{
			bool Result;

			Result = (FContents != null) && (((Array)FContents).Length > 0);
			return Result;
		}

		public TElASiCSignature() : base()
		{
			FFileEntry = null;
			FFileName = "";
			FManifest = null;
			FContents = SBUtils.__Global.EmptyArray();
			FValidity = TSBASiCSignatureValidity.asvUnknown;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FContents);
			SBUtils.__Global.ReleaseString(ref FFileName);
			base.Destroy();
		}

		/// <summary>
		/// Called after signers change, so that a stale signature file is not left in the archive;
		/// it assumes the stored entry has a non-null Parent.
		/// </summary>
		public void UpdateSignature()
		{

			FContents = new byte[0];

			if (FFileEntry != null)
			{
				FFileEntry.Parent.RemoveEntry(FFileEntry);
				// Cleared after removal so that a second call does nothing to the archive.
				FFileEntry = null;
			}
		}

		public bool IsCalculated { get { return this.GetIsCalculated();} }

		public byte[] Contents
		{
			get { return FContents;}
			set { FContents = value;}
		}

		public TSBASiCSignatureType SignatureType { get { return FSignatureType;} }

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

		public TSBASiCSignatureValidity Validity
		{
			get { return FValidity;}
			set { FValidity = value;}
		}

		/// <summary>
		/// Stores only this side; TElASiCManifest.Signature sets both sides of the link.
		/// </summary>
		public TElASiCManifest Manifest
		{
			get { return FManifest;}
			set { FManifest = value;}
		}
	}

}
