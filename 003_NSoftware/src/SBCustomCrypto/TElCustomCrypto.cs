using System.Net.Sockets;
using SBUtils;
using SBConstants;
using SBTypes;
using SBBaseClasses;
#if NETPORTABLE
#endif
namespace SBCustomCrypto
{
    [PopulateAsyncMethods(true)]
    public class TElCustomCrypto : SBBaseClasses.TSBDisposableBase
    {
        public TElCustomCrypto() : base()
        {

        }


    }
}
