/// <summary>
/// PDF permissions glue object ("PDFPermissions" 2052): the eight permission flags of a protected document, all granted
/// at first; copied onto the library's TElPDFPermissions of a security handler. Readable twin: SecureBlackbox/PDFPermissions.cs
/// (another framework's component base).
/// </summary>
[sbx200jd("PDFPermissions", 2052, "")]
public class sbx200ea : sbx200hl
{
	protected bool annotations = true;
	protected bool assemble = true;
	protected bool modify = true;
	protected bool extract = true;
	protected bool extractAcc = true;
	protected bool fillInForms = true;
	protected bool lowQualityPrint = true;
	protected bool highQualityPrint = true;

	public override sbx200hl i()
	{
		return new sbx200ea();
	}

	public override void j(sbx200hl source)
	{
		if (!(source is sbx200ea)) sbx200jo.c();
		sbx200ea s = (sbx200ea)source;
		annotations = s.annotations;
		assemble = s.assemble;
		modify = s.modify;
		extract = s.extract;
		extractAcc = s.extractAcc;
		fillInForms = s.fillInForms;
		lowQualityPrint = s.lowQualityPrint;
		highQualityPrint = s.highQualityPrint;
	}

	public bool c() { return annotations; }
	public void a(bool value) { annotations = value; }
	public bool e() { return assemble; }
	public void b(bool value) { assemble = value; }
	public bool f() { return modify; }
	public void c(bool value) { modify = value; }
	public bool g() { return extract; }
	public void d(bool value) { extract = value; }
	public bool h() { return extractAcc; }
	public void e(bool value) { extractAcc = value; }
	public bool j() { return fillInForms; }
	public void f(bool value) { fillInForms = value; }
	public bool k() { return lowQualityPrint; }
	public void g(bool value) { lowQualityPrint = value; }
	public bool m() { return highQualityPrint; }
	public void h(bool value) { highQualityPrint = value; }

	/// <summary>Copies the flags onto the library's permissions (of the security handler that encrypts).</summary>
	public void a(SBPDFUtils.TElPDFPermissions permissions)
	{
		permissions.Annotations = annotations;
		permissions.Assemble = assemble;
		permissions.Modify = modify;
		permissions.Extract = extract;
		permissions.ExtractAcc = extractAcc;
		permissions.FillInForms = fillInForms;
		permissions.LowQualityPrint = lowQualityPrint;
		permissions.HighQualityPrint = highQualityPrint;
	}
}
