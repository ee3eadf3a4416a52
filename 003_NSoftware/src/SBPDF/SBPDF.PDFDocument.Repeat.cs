namespace SBPDF
{
    public partial class TElPDFDocument
    {
    public bool Encrypted
    {
        get {
            return GetEncrypted();
        }
    }
    }
}
