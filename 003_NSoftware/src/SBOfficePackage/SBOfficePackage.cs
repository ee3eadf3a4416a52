/*
 * Callbacks that supply a stream for a package path through a ref parameter, and that close such a
 * stream.
 */
using System.IO;

namespace SBOfficePackage
{
    public delegate void TSBOfficeCloseDataStreamEvent(object Sender, Stream Stream);
    public delegate void TSBOfficeGetDataStreamEvent(object Sender, string Path, ref Stream Stream);
}
