using System;

namespace SBWebDAVServer
{
  public delegate void TSBWebDAVPropertyAfterReadValueEvent(object Sender, string URL, string NS, string Name, 
    ref string Value, SBXMLCore.TElXMLDOMElement Element);
  /// <summary>
  /// Value may be rewritten before storage; leaving Success false reports the write as failed.
  /// </summary>
  public delegate void TSBWebDAVPropertyBeforeWriteValueEvent(object Sender, string URL, string NS, string Name, 
    ref string Value, ref bool Success);
  public delegate void TSBWebDAVPropertyReadExValueEvent(object Sender, string URL, string NS, string Name, 
    ref string Value, SBXMLCore.TElXMLDOMElement Element, object Param, ref bool Success);
  public delegate void TSBWebDAVPropertyReadValueEvent(object Sender, string URL, string NS, string Name, 
    ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success);
  public delegate void TSBWebDAVPropertyRemoveEvent(object Sender, string URL, string NS, string Name, ref bool Success);
  public delegate void TSBWebDAVPropertyWriteValueEvent(object Sender, string URL, string NS, string Name, string Value, ref bool Success);
}
