using System;

/// <summary>
/// The glue's FTP directory listing entry (item of "FTPListEntryList"): name, path, size, entry type (1..6, else 0),
/// modification time as ISO 8601 text ("" for none), listing format (1..3, else 0) and the raw listing line. Built from a
/// parsed listing line of the FTP client (TElFTPFileInfo's fields) and read by the FTP server core and the
/// directory-entry lists.
/// </summary>
[sbx200jd("FTPListEntry", 1026, "")]
public class sbx200bw : sbx200hl
{
	protected internal string name;
	protected internal string path;
	protected internal long size;
	protected internal int fileType;
	protected internal string fileDate;
	protected internal int entryFormat;
	protected internal string rawData;

	public sbx200bw()
	{
		name = "";
		path = "";
		fileDate = "";
		rawData = "";
	}

	public sbx200bw(string name, string path, long size, short type, DateTime date, short format, string rawData)
		: this()
	{
		this.name = name;
		this.path = path;
		this.size = size;
		this.fileType = (type >= 1 && type <= 6) ? type : 0;
		this.fileDate = sbx200jo.d(date);
		this.entryFormat = (format >= 1 && format <= 3) ? format : 0;
		this.rawData = rawData;
	}

	public override void j(sbx200hl source)
	{
		if (!(source is sbx200bw))
			sbx200jo.c();
		sbx200bw s = (sbx200bw)source;
		name = s.name;
		path = s.path;
		size = s.size;
		fileType = s.fileType;
		fileDate = s.fileDate;
		entryFormat = s.entryFormat;
		rawData = s.rawData;
	}

	public override sbx200hl i()
	{
		return new sbx200bw();
	}

	public string GetName() { return name; }
	public void SetName(string value) { name = value; }
	public string GetPath() { return path; }
	public void SetPath(string value) { path = value; }
	public long GetSize() { return size; }
	public void SetSize(long value) { size = value; }
	public int GetFileType() { return fileType; }
	public void SetFileType(int value) { fileType = value; }
	public string GetFileDate() { return fileDate; }
	public void SetFileDate(string value) { fileDate = value; }
	public int GetEntryFormat() { return entryFormat; }
	public void SetEntryFormat(int value) { entryFormat = value; }
	public string GetRawData() { return rawData; }
	public void SetRawData(string value) { rawData = value; }

	public string Name { get { return name; } set { name = value; } }
	public string Path { get { return path; } set { path = value; } }
	public long Size { get { return size; } set { size = value; } }
	public int FileType { get { return fileType; } set { fileType = value; } }
	public string FileDate { get { return fileDate; } set { fileDate = value; } }
	public int EntryFormat { get { return entryFormat; } set { entryFormat = value; } }
	public string RawData { get { return rawData; } set { rawData = value; } }
}
