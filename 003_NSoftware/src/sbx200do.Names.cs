/// <summary>
/// The Office component base (sbx200do.cs, written with readable names) under the names its derived cores use: the
/// document (cez) and the open/close of the input document (dy/dz).
/// </summary>
public partial class sbx200do
{
	protected SBOffice.TElOfficeDocument cez
	{
		get { return document; }
		set { document = value; }
	}

	protected void dy()
	{
		OpenDocument();
	}

	protected void dz()
	{
		CloseDocument();
	}
}
