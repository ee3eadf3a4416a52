/*
 * Declares enums and event signatures for data storage objects, covering operations, features,
 * digest placement and security handler hooks. Its start and progress events let a handler cancel
 * through a ref flag.
 */
using SBASN1Tree;
using SBDataStorageConst;
using System.IO;
using SBMessages;
using SBSignData;

namespace SBDataStorage
{
	/// <summary>
	/// The handler may replace Stream and set ReleaseStreamAfterUse to say whether that stream is
	/// to be released afterwards.
	/// </summary>
	public delegate void TSBDataStorageCreateTemporaryStreamEvent(object Sender, ref Stream Stream, ref bool ReleaseStreamAfterUse);

	public enum TSBDSDataAuthInfoType
	{
		aitNone,
		aitBasic,
		aitExtended,
	}

	public enum TSBDSDataStorageFeature
	{
		dsfObjectRead,
		dsfObjectWrite,
		dsfBlockRead,
		dsfBlockWrite,
		dsfMetadataGet,
		dsfMetadataSet,
		dsfCopy,
		dsfDelete,
	}

	public enum TSBDSDigestLocation
	{
		dlLocal,
		dlAppended,
		dlEmbedded,
	}

	/// <summary>
	/// Each value is set explicitly from 0 to 11, so the numbers stay the same even if members are
	/// reordered.
	/// </summary>
	public enum TSBDataStorageOperation
	{
		dsoNone				= 0,
		dsoRead				= 1,
		dsoWrite			= 2,
		dsoList				= 3,
		dsoDelete			= 4,
		dsoCopy				= 5,
		dsoRename			= 6,
		dsoReadInfo			= 7,
		dsoWriteInfo		= 8,
		dsoOther			= 9,
		dsoLock				= 10,
		dsoUnlock			= 11,
	}

	public delegate void TSBDataStorageOperationFinishEvent(object Sender, TSBDataStorageOperation Operation);
	public delegate void TSBDataStorageOperationStartEvent(object Sender, TSBDataStorageOperation Operation, ref bool Cancel);
	/// <summary>
	/// Total and Current are 64-bit, so sizes above 2 GB can be reported. Setting Cancel asks for
	/// the operation to stop.
	/// </summary>
	public delegate void TSBDataStorageProgressEvent(object Sender, TSBDataStorageOperation Operation, long Total, long Current, ref bool Cancel);

	/// <summary>
	/// Callback form of the progress event: it has no Sender and takes an object Data argument
	/// instead.
	/// </summary>
	public delegate void TSBDataStorageProgressFunc(TSBDataStorageOperation Operation, long Total, long Current, object Data, ref bool Cancel);

	public delegate void TSBDataStorageSecHandlerSignatureFoundEvent(object Sender, bool Success, int ErrorCode, TElMessageVerifier Verifier, ref bool TryAgain);
	public delegate void TSBDataStorageSecHandlerSigningPreparedEvent(object Sender, TElMessageSigner Signer);

	public enum TSBEncodingHandlerFeature
	{
		ehfObjectEncoding		= 0,
		ehfObjectDecoding		= 1,
		ehfRandomAccessEncoding		= 2,
		ehfRandomAccessDecoding	= 3
	}

	public delegate void TSBFDSSecurityHandlerCreatedEvent(object Sender, TElCustomDataStorageObject Obj, object Data, TElCustomDataStorageSecurityHandler Handler);
	public delegate void TSBFDSSecurityHandlerNeededEvent(object Sender, TElCustomDataStorageObject Obj, object Data, ref TElCustomDataStorageSecurityHandler Handler);
}
