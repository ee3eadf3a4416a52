using System;

/// <summary>
/// sbx200gt (the TLS client core) hands its TLS client to the component before the session opens as
/// FireReserved0(0, "TLSClient.BeforeOpenSession.TLSClient", client): the supercore interception of the component
/// (FireSupercoreIntercept(opId, id, object), the same shape), which Tlsclient declares as sbx200p, not as a member
/// of its event interface sbx200gs.
/// </summary>
public static class sbx200gsReserved
{
	public static void FireReserved0(this sbx200gs sink, int opId, string id, object sbbObj)
	{
		sbx200p host = sink as sbx200p;
		if (host != null) {
			host.FireSupercoreIntercept(opId, id, sbbObj);
		}
	}
}
