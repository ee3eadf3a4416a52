/*
 * Defines the AdES-specific XML security exception and TElVersionURI, which decides whether a URI
 * string matches a known namespace version. A root TElVersionURI holds a default URI, a latest URI
 * and a list of accepted version URIs. A derived one is built from a base plus an anchor suffix,
 * and its URIs are the base's URIs with the anchor appended. IsEqual matches a derived URI by
 * checking for the anchor at the end and then passing the remaining prefix to the base. The base
 * object is only referenced, so it must stay alive for as long as any derived object is used.
 */
using SBXMLDefs;
using SBUtils;
using SBStrUtils;

namespace SBXMLDefs
{
    using System;
    using SBConstants;

    /// <summary>
    /// Indicates a (XML) Security exception.
    /// </summary>
    public class EElXMLAdESError : EElXMLSecurityError
    {
        /// <summary>
        /// Every overload passes its arguments unchanged to the matching EElXMLSecurityError
        /// constructor and adds no state of its own.
        /// </summary>
        public EElXMLAdESError(string AMessage)
            : base(AMessage)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        // format strings
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElXMLAdESError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElXMLAdESError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    public class TElVersionURI : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Builds a root matcher with no base and an empty anchor, so IsEqual takes the branch that
        /// checks the version list. The array reference is stored as given, not copied.
        /// </summary>
        public TElVersionURI(String ADefaultVersion, String ALatestVersion, String[] AVersions)
        {
            FBaseURI = null;
            FAnchor = SBStrUtils.__Global.EmptyString;

            FDefaultVersion = ADefaultVersion;
            FLatestVersion = ALatestVersion;
            FVersions = AVersions;
        }

        /// <summary>
        /// Builds a derived matcher. The base must already have a non-empty DefaultVersion, because
        /// its last character is read. With base default "a#" and anchor "#x", the trailing '#' is
        /// dropped and the default becomes "a#x". With base default "a", it becomes "a#x" by plain
        /// concatenation.
        /// </summary>
        public TElVersionURI(TElVersionURI ABaseURI, String AAnchor)
        {
            FBaseURI = ABaseURI;
            FAnchor = AAnchor;
            
            // The latest URI is never trimmed; the anchor is appended to the base's latest value
            // as it stands.
            FLatestVersion = FBaseURI.LatestVersion + FAnchor;
            if (FBaseURI.DefaultVersion[(FBaseURI.DefaultVersion != null ? FBaseURI.DefaultVersion.Length : 0) - 1] == '#')
                FDefaultVersion = SBStrUtils.__Global.StringSubstring(FBaseURI.DefaultVersion, 0, (FBaseURI.DefaultVersion != null ? FBaseURI.DefaultVersion.Length : 0) - 1) + FAnchor;
            else
                FDefaultVersion = FBaseURI.DefaultVersion + FAnchor;

            FVersions = new String[0];
            // Copies the base's version URIs element by element into a new array of the same
            // length, so the two arrays are independent.
            SBUtils.__Global.SetLength(ref FVersions, ABaseURI.FVersions != null ? ABaseURI.FVersions.Length : 0);
            int t_count = (FVersions != null ? FVersions.Length : 0) - 1;
            for (int i = 0; i <= t_count; i++)
                FVersions[i] = ABaseURI.FVersions[i];
        }

        public override void Destroy()
        {
            // Only the reference to the base is cleared; the base object is not destroyed here.
            FBaseURI = null;
            SBUtils.__Global.ReleaseString(ref FAnchor);
            SBUtils.__Global.ReleaseString(ref FLatestVersion);
            SBUtils.__Global.ReleaseString(ref FDefaultVersion);
            SBUtils.__Global.ReleaseArray(ref FVersions);

            base.Destroy();
        }

        /// <summary>
        /// Checks whether URI names this version. An exact match with the default URI wins at once.
        /// Otherwise a derived object strips its anchor and asks the base, while a root object
        /// checks the latest URI and then its version list.
        /// </summary>
        public bool IsEqual(String URI)
        {
            String t_URI;
            int aStart, t_count;
            bool t_result;

            if (URI == FDefaultVersion)
            {
                t_result = true;
                return t_result;
            }

            if (FBaseURI != null)
            {
                t_result = true;
                
                // aStart is where the anchor would begin in URI. For "v1#x" with anchor "#x",
                // aStart is 2. A URI no longer than the anchor gives 0 or less and is rejected.
                aStart = (URI != null ? URI.Length : 0) - (FAnchor != null ? FAnchor.Length : 0);
                if (aStart <= 0)
                {
                    t_result = false;
                    return t_result;
                }
                t_count = (FAnchor != null ? FAnchor.Length : 0) - 1;
                for (int i = 0; i <= t_count; i++)
                {
                    if (URI[i + aStart] != FAnchor[i])
                    {
                        t_result = false;
                        break;
                    }
                }

                // Only the prefix before the anchor, "v1" in the example, is checked against the
                // base, so the match can recurse through several levels of anchors.
                if (t_result)
                    t_result = FBaseURI.IsEqual(SBStrUtils.__Global.StringSubstring(URI, 0, aStart));
            }
            else
            {
                t_result = (URI == FLatestVersion);
                if (!t_result && ((URI != null ? URI.Length : 0) > 0))
                {
                    t_URI = URI;
                    // One trailing '#' is removed before comparing, so "v1#" matches a listed
                    // "v1". An empty URI skips this branch and matches only if the latest URI is
                    // also empty.
                    if (t_URI[(t_URI != null ? t_URI.Length : 0) - 1] == '#')
                        SBUtils.__Global.SetLength(ref t_URI, (t_URI != null ? t_URI.Length : 0) - 1);
                    t_count = (FVersions != null ? FVersions.Length : 0) - 1;
                    for (int i = 0; i <= t_count; i++)
                    {
                        if (t_URI == FVersions[i])
                        {
                            t_result = true;
                            break;
                        }
                    }
                    
                    SBUtils.__Global.ReleaseString(ref t_URI);
                }
            }
    
            return t_result;
        }

        public String DefaultVersion
        {
            get
            {
                return FDefaultVersion;
            }
            set
            {
                FDefaultVersion = value;
            }
        }

        public String LatestVersion
        {
            get 
            {
                return FLatestVersion;
            }
        }

        private String FDefaultVersion;
        private String FLatestVersion;
        private String[] FVersions;
        private TElVersionURI FBaseURI;
        private String FAnchor;
    }
}
