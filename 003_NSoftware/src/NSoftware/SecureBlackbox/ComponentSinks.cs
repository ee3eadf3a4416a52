namespace nsoftware.SecureBlackbox
{
	/// <summary>A component (the object its core fires events on) as the component files name it.</summary>
	public interface IComponentCore
	{
	}

	/// <summary>The core side of a component: takes an error a component event handler raised.</summary>
	public interface ICoreErrorSink
	{
		void ReportError(sbx200n error);
	}

	/// <summary>The events the Rnd core fires on its component.</summary>
	public interface IRndEventSink : sbx200p
	{
		void FireError(int errorCode, string description);
		void FireNotification(string eventID, string eventParam);
	}
}
