namespace nsoftware.SecureBlackbox
{
	// The wrapper classes (Certificate, MailAddress, SSHKey ...) expose their core's descriptive properties (the
	// names of the properties that describe the object, and whether it is worth serializing) when the core offers
	// them; each wrapper family names the interface differently.

	public interface IDescriptiveObject
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescriptiveProps
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescriptiveSerializable
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescriptive
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescribable
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescriptiveProperties
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	public interface IDescriptivePropsProvider
	{
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}
