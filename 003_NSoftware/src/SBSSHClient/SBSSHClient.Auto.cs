namespace SBSSHClient
{
    public partial class TElSSHClient : SBSSHCommon.TElSSHClass
    {
    }
}
