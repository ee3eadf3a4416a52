/*
 * Declares disposal and transport interfaces and the destinations trace output can be sent to.
 */
using System.Security.Cryptography;
using SBUtils;
using SBBaseClasses;

namespace SBBaseClasses
{
    public interface IElDisposalTarget
    {
        void Destroy();
    }
    public interface IElDisposalTargetEx : IElDisposalTarget
    {
        /// <summary>
        /// The new modifier hides the inherited Destroy, so an implementer can give
        /// IElDisposalTarget.Destroy and this one separate explicit implementations.
        /// </summary>
        new void Destroy();
        void DestroyUnmanaged();
    }


    public interface IElTransport
    {
        void Open();
        void DataAvailable();
        void Close(bool Silent);
        bool GetActive();
    }
    public enum TSBTraceDestination 
    { 
        tdDefault,
        tdDebug,
        tdTrace, 
        tdStdErr,
        tdStdOut,
        tdFile,
        tdNone,
        tdProc
    }
}
