/// <summary>
/// The glue's plain notification event (sender only): PDF signature's OnRefreshBackgroundData (sbx200ef), the HTTP
/// client core's OnHeadersReceived/OnHeadersPrepared/OnDocumentBegin/OnDocumentEnd (sbx200b5).
/// </summary>
public delegate void sbx200md(object Sender);
