/*
 * Assembly modes, string encodings, xref entry kinds and callback types used by PDF document
 * processing.
 */
namespace SBPDFCore
{
    public enum TPDFAssembleType { atAppendChanges, atReassemble }

    /// <summary>
    /// seHex and seBinaryOctets equal seHexadecimal (1) and seOctal (2), so each alias compares
    /// equal to its partner.
    /// </summary>
    public enum TPDFStringEncoding { seBinary, seHexadecimal, seOctal,
	// other names the callers use
	seHex = seHexadecimal,
	seBinaryOctets = seOctal }

    public enum TPDFXrefEntryType { etGeneric, etObjStream }

    public delegate bool TSBPDFCallbackFunc(TElPDFObject Obj);

    public delegate void TSBPDFCreateTemporaryStreamEvent(object Sender, ref System.IO.Stream Stream, ref bool FreeOnClose);

    public delegate void TSBPDFDecryptionInfoNeededEvent(object Sender);

    public delegate void TSBPDFProgressEvent(object Sender, int Percent, ref bool Cancel);

    public delegate bool fcnd(byte c);
}
