/*
 * Declares a custom XPath function handler whose ArrayList is passed by ref.
 */
namespace SBXMLPath
{
using SBLists;
public delegate void TSBXPathCustomFunctionEvent(object Sender, string FunctionName, ref ArrayList List);
}
