using System;

/// <summary>
/// The glue's SSH authentication info object (item of "AuthInfoList", SBSSHKeyUtils.sbx200hw): user ID, the saved
/// authentication state, the chosen method and its parameters, completed and remaining methods, and the result and
/// message of the last attempt (-1 and "" until one is recorded).
/// </summary>
[sbx200jd("AuthInfo", 9729, "")]
public class sbx200ao : sbx200hl
{
	protected internal string userID;
	protected internal string state;
	protected internal string authMethod;
	protected internal string authMethodPars;
	protected internal string completedMethods;
	protected internal string remainingMethods;
	protected internal int lastAuthResult;
	protected internal string lastAuthMessage;

	public sbx200ao()
	{
		userID = "";
		state = "";
		authMethod = "";
		authMethodPars = "";
		completedMethods = "";
		remainingMethods = "";
		lastAuthResult = -1;
		lastAuthMessage = "";
	}

	public override void j(sbx200hl source)
	{
		if (!(source is sbx200ao))
		{
			sbx200jo.c();
		}
		sbx200ao s = (sbx200ao) source;
		userID = s.userID;
		state = s.state;
		authMethod = s.authMethod;
		authMethodPars = s.authMethodPars;
		completedMethods = s.completedMethods;
		remainingMethods = s.remainingMethods;
		lastAuthResult = s.lastAuthResult;
		lastAuthMessage = s.lastAuthMessage;
	}

	public override sbx200hl i()
	{
		return new sbx200ao();
	}

	public override void cj()
	{
		base.cj();
	}

	public string GetUserID() { return userID; }
	public string GetState() { return state; }
	public string GetAuthMethod() { return authMethod; }
	public string GetAuthMethodPars() { return authMethodPars; }
	public string GetCompletedMethods() { return completedMethods; }
	public string GetRemainingMethods() { return remainingMethods; }
	public int GetLastAuthResult() { return lastAuthResult; }
	public string GetLastAuthMessage() { return lastAuthMessage; }
}
