using System.IO;

/// <summary>
/// The Office base's fields under the names its derived cores use (the quick signer sbx200ds,
/// SBXMLAdES.OfficeSigner, the root OfficeVerifier sbx200dw): cfa the work/document stream, cfb the input
/// file, cfc the input bytes, cfd the input stream, cfe the temporary directory ("TempPath").
/// </summary>
public partial class sbx200do
{
	protected Stream cfa
	{
		get { return documentStream; }
		set { documentStream = value; }
	}

	protected string cfb
	{
		get { return inputFile; }
		set { inputFile = value; }
	}

	protected byte[] cfc
	{
		get { return inputBytes; }
		set { inputBytes = value; }
	}

	protected Stream cfd
	{
		get { return inputStream; }
		set { inputStream = value; }
	}

	protected string cfe
	{
		get { return tempPath; }
		set { tempPath = value; }
	}
}
