using System;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage
	{
		protected internal TSBDropboxMetadataLocation FMetadataLocation;
		protected internal String FMetadataExtension;
		protected internal String FMetadataDirName;
		public long ChunkedUploadThreshold { get; set; }

		public long ChunkedUploadChunkSize { get; set; }

		public override bool Overwrite { get; set; }
	}
}
