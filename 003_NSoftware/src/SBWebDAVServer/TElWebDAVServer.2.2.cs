using System.Net.Security;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using _root_ = SecureBlackbox;
using _sysint_ = System.Int32;
using _sysl_ = System.Int64;
using _sysi_ = System.Int16;
using _sysb_ = System.Byte;
using _sysui_ = System.UInt16;
using _sysul_ = System.UInt64;
using _sysui8_ = System.UInt16;
using _sysb8_ = System.Byte;
using _sysptruint_ = System.UIntPtr;
using _sysptrint_ = System.IntPtr;
using _sysptrb_ = System.IntPtr;
using _sysbool_ = System.Boolean;
using _sysp_ = System.IntPtr;
using syss_ = System.String;
using SBArrayList_ = SBLists.ArrayList;
using TElCustomFileSystemAdapter_ = SBCustomFSAdapter.TElCustomFileSystemAdapter;

namespace SBWebDAVServer
{
public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
{
}

}
