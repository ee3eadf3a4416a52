/*
 * Describes one data object covered by a signature or manifest: the ZIP directory entry it points
 * to, a hash algorithm identifier, hash bytes and a media type. Manifests and XAdES signature
 * entries create these objects and copy their own hash algorithm into them when a reference is
 * added.
 */
using SBUtils;
using SBArcZip;
using SBStrUtils;
using SBBaseClasses;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{
	public class TElASiCDataObjectReference : TSBDisposableBase
	{
		protected internal int FHashAlgorithm;

		protected internal byte[] FHash;

		/// <summary>
		/// Starts false and can only be read through HashValid.
		/// </summary>
		protected internal bool FHashValid;

		protected internal TElZipArchiveDirectoryEntry FEntry;

		protected internal string FMediaType;

		public TElASiCDataObjectReference() : base()
		{
			FHashAlgorithm = 0;
			FHash = SBUtils.__Global.EmptyArray();
			FHashValid = false;
			FEntry = null;
			FMediaType = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			// The ZIP entry is only unlinked, not freed, because the archive owns it.
			SBUtils.__Global.ReleaseArray(ref FHash);
			SBUtils.__Global.ReleaseString(ref FMediaType);
			this.Entry = null;
			base.Destroy();
		}

		public TElZipArchiveDirectoryEntry Entry
		{
			get { return FEntry;}
			set { FEntry = value;}
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm;}
			set { FHashAlgorithm = value;}
		}

		public byte[] Hash
		{
			get { return FHash;}
			set { FHash = value;}
		}

		/// <summary>
		/// Read-only, so callers cannot mark a hash valid through this property.
		/// </summary>
		public bool HashValid { get { return FHashValid;} }

		public string MediaType
		{
			get { return FMediaType;}
			set { FMediaType = value;}
		}
	}

}
