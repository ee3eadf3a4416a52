/*
 * Defines the base collation used by text-match filtering and a factory that maps a collation enum
 * value to a concrete subclass. The base comparison methods all throw, so strings can only be
 * compared through subclasses that override them, such as those CreateInstance returns.
 */
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBBaseClasses;
using SBDumper;

using SBWebDAVMessages;
using SBWebDAVAPI;
using SBWebDAVCommon;
using SBWebDAVServer;

using SBCustomCertStorage;
using SBHTTPCommon;
using SBHTTPServer;
using SBStringList;

using SBXMLCore;
using SBXMLUtils;

using static SBUtils.__Global;

namespace SBWebDAVServer
{
	public class TElWebDAVCollation : TSBDisposableBase
	{
        protected internal string FName;

		public TElWebDAVCollation() {
			FName = SBStrUtils.__Global.EmptyString;
		}

        public override void Destroy()
		{
			ReleaseString(ref FName);
			base.Destroy();
		}

        /// <summary>
        /// wdfcAscii, wdfcUnicode and wdfcOctet each map to their own class; any other value throws
        /// EElWebDAVError.
        /// </summary>
        public static TElWebDAVCollation CreateInstance(TSBWebDAVFilterTextMatchCollation Collation)
		{
			TElWebDAVCollation ret;
			if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcAscii)
			{
				ret = new TElWebDAVAsciiCollation();
            }
            else if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcUnicode)
            {
                ret = new TElWebDAVUnicodeCollation();
            }
            else if (Collation == TSBWebDAVFilterTextMatchCollation.wdfcOctet)
            {
                ret = new TElWebDAVOctetCollation();
			}
			else
			{
				throw new EElWebDAVError("Unsupported collation");
			}
			return ret;
		}

		/// <summary>
		/// Each comparison member here throws until a subclass overrides it.
		/// </summary>
		public virtual int Compare(string S1, string S2)
		{
			throw new EElWebDAVError("Not implemented");
		}

		public virtual bool StartsWith(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented");
		}

		public virtual bool EndsWith(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented");
		}

		public virtual bool Equals(string S1, string S2)
		{
			throw new EElWebDAVError("Not implemented");
		}

		public virtual int IndexOf(string S, string SubS)
		{
			throw new EElWebDAVError("Not implemented");
		}

	}
}
