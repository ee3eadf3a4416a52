/*
 * Missing-key callback; the handler may drop the address from the list.
 */
namespace SBPGPMIME
{
    public delegate void TSBPGPKeyNotFoundEvent(object Sender, SBMIME.TElMailAddress Address, ref bool ExcludeFromList);
}
