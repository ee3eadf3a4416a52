/*
 * Shared enums, event delegates and a pair struct used across the library; several enums give one
 * value more than one name.
 */
namespace SBTypes
{
  public enum ByRefParamPattern : int
  {
    Reference,
    Copy_,
    Invariable
  }

  public enum ConversionFlags : int
  {
    strictConversion,
    lenientConversion
  }

  public enum ConversionResult : int
  {
    conversionOK,
    sourceExhausted,
    targetExhausted,
    sourceIllegal
  }

  public delegate void TNotifyEvent(object Sender);

  /// <summary>
  /// The cc* names alias sccLower (1) and sccUpper (2); a switch may list only one name per value,
  /// and Enum.ToString on such a value may return either name.
  /// </summary>
  public enum TSBCaseConversion : int
  {
    sccNone,
    sccLower,
    sccUpper,
    ccLower = sccLower,
    ccUpper = sccUpper,
    ccLowerCase = sccLower,
    ccUpperCase = sccUpper
  }

  public enum TSBEOLMarker : int
  {
    emCRLF,
    emCR,
    emLF,
    emNone
  }

  /// <summary>
  /// fcmCopyAndDeleteImmediately equals fcmCopyAndDeleteImmediate (1) and fcmMove equals
  /// fcmCopyAndDeleteOnCompletion (2), so code that compares values cannot tell the aliases apart.
  /// </summary>
  public enum TSBFileCopyMode : int
  {
    fcmCopy,
    fcmCopyAndDeleteImmediate,
    fcmCopyAndDeleteOnCompletion,
    fcmCopyAndDeleteImmediately = fcmCopyAndDeleteImmediate,
    fcmMove = fcmCopyAndDeleteOnCompletion
  }

  /// <summary>
  /// The last four names alias earlier members: ftmCreateNew is 0, ftmPreserveTarget 1, ftmUnique 5
  /// and ftmRename 6.
  /// </summary>
  public enum TSBFileTransferMode : int
  {
    ftmOverwrite,
    ftmSkip,
    ftmAppendToEnd,
    ftmResume,
    ftmOverwriteIfDiffSize,
    ftmSaveWithNewName,
    ftmRenameExistingTarget,
    ftmCreateNew = ftmOverwrite,
    ftmPreserveTarget = ftmSkip,
    ftmUnique = ftmSaveWithNewName,
    ftmRename = ftmRenameExistingTarget
  }

  public enum TSBHostRole : int
  {
    hrNone,
    hrServer,
    hrClient,
    hrBoth,
    berServer = hrServer,
    berClient = hrClient,
    berBoth = hrBoth
  }

  /// <summary>
  /// oehException and oehRaiseException are both 1, the value of oehStopOnFailure, and oehIgnore is
  /// 2.
  /// </summary>
  public enum TSBOperationErrorHandling : int
  {
    oehTryAllItems,
    oehStopOnFailure,
    oehIgnoreErrors,
    oehException = oehStopOnFailure,
    oehRaiseException = oehStopOnFailure,
    oehIgnore = oehIgnoreErrors
  }

  public enum TSBParamQuoteMode : int
  {
    pqmNone,
    pqmWithSpace,
    pqmAll
  }

  /// <summary>
  /// Cancel is passed by reference, so a handler can set it and the raiser sees the new value after
  /// the call.
  /// </summary>
  public delegate void TSBProgressEvent(object Sender, long Total, long Current, ref bool Cancel);


  public delegate void TSBProgressFunc(long Total, long Current, object Data, ref bool Cancel);

  public struct TSBUInt32Pair
  {
    public uint A;
    public uint B;
  }
}
