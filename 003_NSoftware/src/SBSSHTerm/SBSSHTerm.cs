using System;
using SBUtils;

#pragma warning disable SA1123
#pragma warning disable SA1401
#pragma warning disable SA1649

namespace SBSSHTerm
{
    /// <summary>
    /// Terminal change notification event handler.
    /// </summary>
    /// <param name="Sender"></param>
    public delegate void TSBTerminalChangeNotificationEvent(Object Sender);
}
