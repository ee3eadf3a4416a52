namespace SBCompoundFile
{
	using System.Security.Cryptography;
	using SBArrayUtils = SecureBlackbox.Base.SBArrayUtils;
	using SBBinarySearchTrees = SecureBlackbox.Base.SBBinarySearchTrees;
	using SBBitConverter = SecureBlackbox.Base.SBBitConverter;
	using SBConstants = SecureBlackbox.Base.SBConstants;
	using SBPDU = SecureBlackbox.Base.SBPDU;
	using SBPersistentComponents = SecureBlackbox.Base.SBPersistentComponents;
	using SBStreams = SecureBlackbox.Base.SBStreams;
	using SBStrUtils = SecureBlackbox.Base.SBStrUtils;
	using SBUtils = SecureBlackbox.Base.SBUtils;
	using SBArray = SecureBlackbox.Base.SBArray;
	using SBBucket = SecureBlackbox.Base.SBBucket;
	using SBBytes = SecureBlackbox.Base.SBBytes;
	using SBCompoundFileBase = SecureBlackbox.CompoundFile.SBCompoundFileBase;
	using SBConsts = SecureBlackbox.CompoundFile.SBConsts;
	using SBBaseClasses = SecureBlackbox.Base.SBBaseClasses;
}
