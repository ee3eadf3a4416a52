/*
 * Sets the extension type to 0x16 on top of TElZipEntitySignatureExtension and otherwise only adds
 * a type check to Assign.
 */
using System.IO;
using SBUtils;
using SBZipUtils;
using SBZipConstants;
using SBZip;
using SBZipFile;
using SBZipEntities;
using SBZipStore;

namespace SBZipEntities
{
	// Represents Central Directory Signature extension in Zip.
	public class TElZipEntityCentralDirSignatureExtension : TElZipEntitySignatureExtension
	{
		public TElZipEntityCentralDirSignatureExtension()
		{
			FExtensionType = 0x16;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityCentralDirSignatureExtension)) {
				throw new EElZipError("Invalid type cast");
			}
		}
	}
}
