/*
 * Declares a processor that runs against an ITcp client and returns T.
 */
using IRP.Net;

namespace IRP.Common.Interface
{
    interface IRequestProcessor<T>
    {
        T Execute(ITcp client);
    }
}
