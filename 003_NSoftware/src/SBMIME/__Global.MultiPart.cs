/*
 * Declares a constant multipart notice string and a public shared System.Random instance.
 */
using System;
using SBUtils;
using SBConstants;

namespace SBMIME
{
    public partial class __Global {
        internal static readonly SBConstants.TByteArrayConst cCapMultiPart = (SBConstants.TByteArrayConst)"This is a multi-part message in MIME format.";

        public static System.Random Random = new System.Random();
    }
}
