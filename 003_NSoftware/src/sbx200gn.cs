// The SSH terminal glue object: the SSHTerm wrapper names it SSHTermImpl, its list InternalSSHTerm / SSHTermInternalList
// (the typed glue list SecureBlackbox.sbx200i9, "SSHTermList" of "SSHTerm").
global using SSHTermImpl = global::sbx200gn;
global using InternalSSHTerm = global::sbx200gn;
global using SSHTermInternalList = global::SecureBlackbox.sbx200i9;

using System;

/// <summary>
/// The glue's SSH terminal object ("SSHTerm"): a view of the terminal settings of a live SSH client, reached through the
/// terminal settings interface sbx200vh (the SSH client core hands it its sbx200vf with a(object)). Written after its
/// readable twin SBxSSHTerm (SecureBlackbox/sbsharpSSHTerm.cs, other framework): with no settings behind it every value
/// reads 0 / "" / false / empty and writes are dropped. The interface lists the settings in the twin's order: columns,
/// rows, pixel width, pixel height, environment, opcodes (modes), protocol (terminal type), request pty, EOL characters.
/// A copy views the same settings as its source.
/// </summary>
[sbx200jd("SSHTerm", 2384, "")]
public class sbx200gn : sbx200hl
{
	protected sbx200vh termInfo;

	public sbx200gn()
	{
		termInfo = null;
	}

	public override sbx200hl i()
	{
		return new sbx200gn();
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200gn))
			sbx200jo.c();
		termInfo = ((sbx200gn)A_0).termInfo;
	}

	public override void cj()
	{
		termInfo = null;
		base.cj();
	}

	/// <summary>Sets the terminal settings this object shows (anything but a terminal settings object leaves none).</summary>
	public void a(object A_0)
	{
		o();
		if (A_0 is sbx200vh)
			termInfo = (sbx200vh)A_0;
	}

	/// <summary>Lets go of the terminal settings.</summary>
	public void o()
	{
		termInfo = null;
	}

	public int GetCols() { return termInfo != null ? termInfo.cq() : 0; }
	public void SetCols(int A_0) { if (termInfo != null) termInfo.cr(A_0); }
	public int GetRows() { return termInfo != null ? termInfo.cs() : 0; }
	public void SetRows(int A_0) { if (termInfo != null) termInfo.ct(A_0); }
	public int GetWidth() { return termInfo != null ? termInfo.cu() : 0; }
	public void SetWidth(int A_0) { if (termInfo != null) termInfo.cv(A_0); }
	public int GetHeight() { return termInfo != null ? termInfo.cw() : 0; }
	public void SetHeight(int A_0) { if (termInfo != null) termInfo.cx(A_0); }
	public string GetEnvironment() { return termInfo != null ? termInfo.cy() : ""; }
	public void SetEnvironment(string A_0) { if (termInfo != null) termInfo.cz(A_0); }
	public string GetOpcodes() { return termInfo != null ? termInfo.c0() : ""; }
	public void SetOpcodes(string A_0) { if (termInfo != null) termInfo.c1(A_0); }
	public string GetProtocol() { return termInfo != null ? termInfo.c2() : ""; }
	public void SetProtocol(string A_0) { if (termInfo != null) termInfo.c3(A_0); }
	public bool GetRequestPty() { return termInfo != null && termInfo.c4(); }
	public void SetRequestPty(bool A_0) { if (termInfo != null) termInfo.c5(A_0); }
	public byte[] GetEOLChar() { return termInfo != null ? termInfo.c6() : sbx200jo.h(); }
	public void SetEOLChar(byte[] A_0) { if (termInfo != null) termInfo.c7(A_0); }

	public int Cols { get { return GetCols(); } set { SetCols(value); } }
	public int Rows { get { return GetRows(); } set { SetRows(value); } }
	public int Width { get { return GetWidth(); } set { SetWidth(value); } }
	public int Height { get { return GetHeight(); } set { SetHeight(value); } }
	public string Environment { get { return GetEnvironment(); } set { SetEnvironment(value); } }
	public string Opcodes { get { return GetOpcodes(); } set { SetOpcodes(value); } }
	public string Protocol { get { return GetProtocol(); } set { SetProtocol(value); } }
	public bool RequestPty { get { return GetRequestPty(); } set { SetRequestPty(value); } }
	public byte[] EOLChar { get { return GetEOLChar(); } set { SetEOLChar(value); } }
}
