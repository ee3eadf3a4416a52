/*
 * Declares an event signature that receives a value being deleted.
 */
namespace SBDictionary
{
	public delegate void TSBDictionaryDeleteValueEvent(object Sender, object Value);
}
