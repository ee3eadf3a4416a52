/*
 * Exception for a failed charset conversion; its message starts with the charset's description,
 * names encoding or decoding from the flag, then appends the given text.
 */
using System;
using System.Text;
using SBChSConvBase;

namespace SBChSConv
{
    public class EPlConvError : Exception
    {
        public EPlConvError (bool Encoding, IPlCharset Charset, string ErrorMessage)
            : base (String.Format (Encoding ? "{0} ecoding error: {1}" : "{0} decoding error: {1}", Charset.GetDescription (), ErrorMessage))
        {
        }

    }
}
