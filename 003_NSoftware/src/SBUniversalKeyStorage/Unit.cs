/*
 * Holds this unit's message texts and error codes. 151552 is the facility base, and the four
 * ERROR_KS_ codes are that base plus 1 to 4. TElUniversalKeyStorage raises 151554 and 151556 as
 * literals and repeats several of these messages inline.
 */
using System;

namespace SBUniversalKeyStorage
{
public class __Global
{
internal const string SCannotChangeCPContainerOpen = "Cannot change the cryptoprovider for an opened storage";
internal const string SStorageNotOpen = "Storage is not opened";
internal const string SStorageAlreadyOpen = "Storage is already open";
internal const string SCryptoProviderNotFound = "Cryptoprovider not found";
internal const string SKeyNotFound = "Key not found";
internal const string SUnsupportedKeyType = "Unsupported key type";
internal const string SObjectNotFound = "Object not found";
internal const string SFailedToAddObject = "Failed to add object";
public const int ERROR_FACILITY_KEYSTORAGE = 151552;
public const int ERROR_KS_KEY_NOT_FOUND = 151553;
public const int ERROR_KS_UNSUPPORTED_KEY_TYPE = 151554;
public const int ERROR_KS_OBJECT_NOT_FOUND = 151555;
public const int ERROR_KS_FAILED_TO_ADD_OBJECT = 151556;
}

	public class Unit : __Global
	{
	} // Unit
} // SBUniversalKeyStorage
