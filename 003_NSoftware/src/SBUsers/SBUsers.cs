/*
 * Factory delegate returning a TElCustomUser; a multicast call yields only the last handler's
 * result.
 */
namespace SBUsers
{
  public delegate TElCustomUser TSBOnCreateNewUserEvent();
}
