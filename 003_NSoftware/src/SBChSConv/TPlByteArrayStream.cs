/*
 * Abstract stream base with only a protected empty constructor.
 */
using System;
using DateTime = System.DateTime;

namespace SBChSConv
{
    public abstract class TPlByteArrayStream : System.IO.Stream
    {
        protected TPlByteArrayStream()
        {
        }
    }
}
