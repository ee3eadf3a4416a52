/*
 * Declares the callback that TElDictionary invokes with each value it discards.
 */
using SBUtils;
	
namespace SBDictionary 
{
	public delegate void TSBDictionaryDeleteValueEvent(object Sender, object Value);
}
