namespace SBAzureFileServiceDataStorage
{
/// <summary>
/// Kind of entry a storage object stands for; otUnknown is the first member, so a
/// default-initialised value of this type reads as unknown rather than as a folder or file.
/// </summary>
public enum TSBAzureFileServiceDataStorageObjectType
{
	otUnknown,
	otFolder,
	otFile
}

}
